/*
 * An EventNotifier event whose only data is its boss_dead name.
 */
using UnityEngine;

public class boss_dead : EventNotifier.Event {
	public const string NAME = "boss_dead";

	public boss_dead() {
		Name = NAME;
	}
}
