using UnityEngine;

/// <summary>
/// The game-wide event bus: one EventNotifier on a persistent object, created on first use.
/// </summary>
public static class GlobalEvents
{
	private static EventNotifier _notifier;

	/// <summary>
	/// False until the bus is first used, and again once its object is gone.
	/// </summary>
	public static bool Exists { get { return _notifier != null; } }

	private static EventNotifier notifier
	{
		get
		{
			if (_notifier == null)
			{
				GameObject go = new GameObject("GlobalEvents");
				Object.DontDestroyOnLoad(go);
				_notifier = go.AddComponent<EventNotifier>();
			}
			return _notifier;
		}
	}

	public static void Listen(string eventName, MonoBehaviour owner, EventNotifier.EventCallback callback)
	{
		notifier.Listen(eventName, owner, callback);
	}

	public static void SendEvent(EventNotifier.Event e, bool includeInactive = false)
	{
		notifier.SendEvent(e, includeInactive);
	}

	public static void RemoveAllListenersForOwner(MonoBehaviour owner)
	{
		if (Exists)
			_notifier.RemoveAllListenersForOwner(owner);
	}

	public static void RemoveListenersForOwnerAndEventName(MonoBehaviour owner, string eventName)
	{
		if (Exists)
			_notifier.RemoveListenersForOwnerAndEventName(owner, eventName);
	}
}
