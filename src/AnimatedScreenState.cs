/*
 * Screen state that disables gamepad navigation while its open and close animations play.
 * PopScreen fires the close trigger, and OnCloseComplete then performs the actual pop and invokes
 * ClosedCallback.
 */
using UnityEngine;

public class AnimatedScreenState : ScreenState
{
	public string CloseTrigger = "close";

    public Animator Animator;
	
	public delegate void ClosedDelegate();

	public ClosedDelegate ClosedCallback;
	
	protected virtual void Start()
	{
        if (GamepadNav != null)
        {
            GamepadNav.enabled = false;
        }
	}
	
	public override void PopScreen()
	{
        if (GamepadNav != null)
        {
            GamepadNav.enabled = false;
        }

		Animator.SetTrigger(CloseTrigger);
	}
	
	private void OnOpenComplete()
	{
        if (GamepadNav != null)
        {
            GamepadNav.enabled = true;
            // Assigning Current to itself runs the Current setter again now that navigation is
            // enabled.
            GamepadNav.Current = GamepadNav.Current;
        }

		onOpen();
	}

    protected virtual void onOpen()
    {

    }
	
	
	private void OnCloseComplete()
	{
        // The real pop waits for the close animation, so the screen stays in place while it
        // animates out.
        base.PopScreen();

        if (ClosedCallback != null)
		{
			ClosedCallback();
		}

	}
}
