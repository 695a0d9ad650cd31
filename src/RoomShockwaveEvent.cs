/*
 * Event named SHOCKWAVE that carries a damage amount and the GameObject that sent it.
 */
using UnityEngine;
using Event = EventNotifier.Event;

public class RoomShockwaveEvent : Event
{
	public const string NAME = "SHOCKWAVE";

	public int Damage;
	public GameObject Sender;

	public RoomShockwaveEvent(int damage, GameObject sender)
	{
		Name = NAME;
		Damage = damage;
		Sender = sender;
	}
}
