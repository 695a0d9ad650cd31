using System;
using UnityEngine;

/// <summary>
/// Scriptable object that stores context about a specific loot.
/// </summary>
[CreateAssetMenu(fileName = "Loot Entry", menuName = "Loot/Loot Entry")]
public class LootEntry : ScriptableObject
{
    [Serializable]
    public struct Loot
    {
        public GameObject LootPrefab;
        /// <summary>
        /// The prefab is spawned this many times when this entry drops.
        /// </summary>
        public int NumberToSpawn;
    }

    public Loot[] LootToDrop;

    [Header("Health Drop Properties")]
    public bool IsHealthDrop;
    public float TimeUntilNextHealth;
    public int KillsUntilNextHealth;
}
