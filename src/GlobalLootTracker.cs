/*
 * Caps how many loot pickups may exist at once, resetting the count on every room switch.
 */
using UnityEngine;

public class GlobalLootTracker : MonoBehaviour
{
	private static GlobalLootTracker _instance;

	[ReadOnly, SerializeField]
	private int _currentLootAvailable;

	private const int MAX_NUM_PICKUPS = 32;

	public static bool CanSpawn()
	{
		// Requires Awake to have set _instance; spawning is allowed while the count is below 32.
		return _instance._currentLootAvailable < MAX_NUM_PICKUPS;
	}

	public static void IncrementLootCount()
	{
		// The step goes through MathExtensions.Approach, using 100000 and 0 as the targets for
		// increment and decrement.
		_instance._currentLootAvailable = MathExtensions.Approach(_instance._currentLootAvailable, 100000, 1);
	}

	public static void DecrementLootCount()
	{
		_instance._currentLootAvailable = MathExtensions.Approach(_instance._currentLootAvailable, 0, 1);
	}

	private void Awake()
	{
		_instance = this;
		GlobalEvents.Listen("POST_ROOM_SWITCH", this, onPostRoomTransition);
	}

	private void onPostRoomTransition(EventNotifier.Event e)
	{
		_currentLootAvailable = 0;
	}
}
