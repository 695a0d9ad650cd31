using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A per-object event bus: listeners register by event name with an owner, and SendEvent calls
/// them in the order they registered. A listener whose owner has been destroyed is dropped and
/// hears nothing more. Listeners whose owner's object is inactive are skipped unless the sender
/// asks to include them; a disabled (paused) owner still hears, so it can resume itself.
/// </summary>
public class EventNotifier : MonoBehaviour
{
	public delegate void EventCallback(Event e);

	public class Event
	{
		public string Name;

		public Event()
		{
		}

		public Event(string name)
		{
			Name = name;
		}
	}

	private class Listener
	{
		public MonoBehaviour Owner;
		public EventCallback Callback;
		public bool Removed;
	}

	private Dictionary<string, List<Listener>> _listeners = new Dictionary<string, List<Listener>>();

	public void Listen(string eventName, MonoBehaviour owner, EventCallback callback)
	{
		List<Listener> list;
		if (!_listeners.TryGetValue(eventName, out list))
		{
			list = new List<Listener>();
			_listeners.Add(eventName, list);
		}
		list.Add(new Listener { Owner = owner, Callback = callback });
	}

	/// <summary>
	/// Listeners added while sending hear the next event, not this one; listeners removed while
	/// sending are not called.
	/// </summary>
	public void SendEvent(Event e, bool includeInactive = false)
	{
		List<Listener> list;
		if (!_listeners.TryGetValue(e.Name, out list))
			return;
		list.RemoveAll(l => l.Owner == null);
		foreach (Listener l in list.ToArray())
		{
			if (!l.Removed && l.Owner != null && (includeInactive || l.Owner.gameObject.activeInHierarchy))
				l.Callback(e);
		}
	}

	public void RemoveAllListenersForOwner(MonoBehaviour owner)
	{
		foreach (List<Listener> list in _listeners.Values)
			remove(list, owner);
	}

	public void RemoveListenersForOwnerAndEventName(MonoBehaviour owner, string eventName)
	{
		List<Listener> list;
		if (_listeners.TryGetValue(eventName, out list))
			remove(list, owner);
	}

	private static void remove(List<Listener> list, MonoBehaviour owner)
	{
		list.RemoveAll(l => l.Removed = ReferenceEquals(l.Owner, owner));
	}
}
