using UnityEngine;

/// <summary>
/// Sent once the player has spawned in a room reached through a scene load.
/// </summary>
public class FreshRoomLoadEvent : EventNotifier.Event
{
	public const string NAME = "ROOM_APPEAR";

	public ScenePersistentLoading.PersistentLoadType LoadType;

	public FreshRoomLoadEvent(ScenePersistentLoading.PersistentLoadType loadType) : base(NAME)
	{
		LoadType = loadType;
	}
}
