/*
 * Menu whose closing runs either through an Animator trigger or, when CloseTrigger is empty, by
 * invoking OnClose at once; onFixedUpdate runs only between OnOpenComplete and Close.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimatedMenu : MonoBehaviour
{
	public string CloseTrigger = "close";

    public UnityEvent OnClose;

	private bool _running;

	public void Close()
	{
		_running = false;
		// When a trigger is used, OnClose is not fired here; it fires later from OnCloseComplete.
		if (!CloseTrigger.IsEmpty())
		{
			GetComponent<Animator>().SetTrigger(CloseTrigger);
		}
        else if(OnClose != null)
        {
            OnClose.Invoke();
        }
	}
	
	private void FixedUpdate()
	{
		if (_running)
        {
			onFixedUpdate();
        }
    }

    protected virtual void onFixedUpdate()
    {

    }

	protected virtual void OnOpenComplete()
	{
		_running = true;
	}

	protected virtual void OnCloseComplete()
	{
        if (OnClose != null)
        {
            OnClose.Invoke();
        }
    }
}
