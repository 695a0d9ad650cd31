using UnityEngine;

/// <summary>
/// Carries one load request across a scene load: BeginLoading stores it before the scene switch,
/// and the RoomLoadingManager of the new scene takes it with ConsumeLoad, which clears it.
/// </summary>
public static class ScenePersistentLoading
{
	public enum PersistentLoadType
	{
		Nothing,
		Standard,
		MapTeleport,
		PadTeleport,
		FlashbackEnd,
	}

	public struct LoadInfo
	{
		public string LevelToLoad;
		public string WorldName;
		public PersistentLoadType LoadType;
		public bool ChangedWorlds;
	}

	private static LoadInfo? _pendingLoad;

	public static bool IsLoading { get { return _pendingLoad.HasValue; } }

	/// <summary>
	/// updateIfFalse is recorded as ChangedWorlds: true when the destination is in another world.
	/// </summary>
	public static void BeginLoading(string level, bool useSpawnTag, PersistentLoadType loadType, string world, bool updateIfFalse = false)
	{
		_pendingLoad = new LoadInfo { LevelToLoad = level, WorldName = world, LoadType = loadType, ChangedWorlds = updateIfFalse };
	}

	public static LoadInfo? ConsumeLoad()
	{
		LoadInfo? load = _pendingLoad;
		_pendingLoad = null;
		return load;
	}
}
