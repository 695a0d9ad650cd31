/*
 * Event named PLAYER_SPAWN that carries the spawned player's GameObject to its listeners.
 */
using UnityEngine;

public class PlayerSpawnedEvent : EventNotifier.Event {

	public const string NAME = "PLAYER_SPAWN";

	public GameObject PlayerObject;

	public PlayerSpawnedEvent(GameObject playerObject) {
		Name = NAME;

		PlayerObject = playerObject;
	}
}
