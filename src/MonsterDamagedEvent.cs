using UnityEngine;

/// <summary>
/// Event for when a monster is hurt.
/// </summary>
public class MonsterDamagedEvent : EventNotifier.Event {
	public const string NAME = "EnemyHurt";

    public GameObject Attacker;

    /// <summary>
    /// Every instance has the EnemyHurt name.
    /// </summary>
    public MonsterDamagedEvent()
    {
        Name = NAME;
    }

}
