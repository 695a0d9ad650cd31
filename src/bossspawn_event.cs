using UnityEngine;

/// <summary>
/// Event raised when a boss appears; listeners match it by NAME.
/// </summary>
public class bossspawn_event : EventNotifier.Event {
	public const string NAME = "bossspawn";
	/// <summary>
	/// The game object of the whole boss that was spawned.
	/// </summary>
	public GameObject boss_object;

	/// <summary>
	/// If this boss is spawned as a result of killing a boss, this will be true (ex: secondary emberatom)
	/// </summary>
	public bool IsSecondary;

	/// <summary>
	/// isSecondary defaults to false, so only spawns caused by another boss's death need to pass
	/// it.
	/// </summary>
	public bossspawn_event(GameObject boss_object, bool isSecondary = false) {
		Name = NAME;
		this.boss_object = boss_object;
		IsSecondary = isSecondary;
	}
}
