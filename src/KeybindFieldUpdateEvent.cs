/*
 * Event carrying a fixed name, which makes each KeybindFieldButtonHelper re-resolve its icon.
 */
using UnityEngine;

public class KeybindFieldUpdateEvent : EventNotifier.Event
{
	public static string NAME = "BIND_FIELD_UPD";

	public KeybindFieldUpdateEvent()
	{
		Name = NAME;
	}

}
