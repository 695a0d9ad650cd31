using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Invokes OnTriggered when the global event EventName is sent while this object is active.
/// Initialze registers for the current EventName, so it is called again after the name changes.
/// </summary>
public class TriggerOnEvent : MonoBehaviour
{
	public string EventName;
	public UnityEvent OnTriggered;

	private void Start()
	{
		Initialze();
	}

	public void Initialze()
	{
		GlobalEvents.RemoveAllListenersForOwner(this);
		GlobalEvents.Listen(EventName, this, onEvent);
	}

	private void onEvent(EventNotifier.Event e)
	{
		OnTriggered.Invoke();
	}
}
