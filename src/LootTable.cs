using System;
using UnityEngine;

/// <summary>
/// Scriptable object for a loot table that has multiple tiers of possible drops rolled on a weight.
/// </summary>
[CreateAssetMenu(fileName = "New Objects Table", menuName = "Loot/Loot Table")]
public class LootTable : ScriptableObject
{
    /// <summary>
    /// Every 10 awareness lowers tier minimums by 1. Tier i is never lowered below i * 10.
    /// </summary>
    private const int AWARENESS_WEIGHT_INCREMENT = 10;
    private const int MIN_ROLL_FOR_AWARENESS_APP = 10;
    
    //if player's health is above this since last hit cooldown timers will be reduced
    private const float HEALTH_CHECK_THRESHOLD = .7f;
    private const float MAX_HEALTH_COOLDOWN_REDUCE = .5f;

    /// <summary>
    /// Struct that represents a collection of potential loot at any give roll minimum.
    /// </summary>
    [Serializable]
    public struct Tier
    {
        public string Name;
        public int MinimumRoll;
        public LootEntry[] PossibleLoot;
    }

    /// <summary>
    /// Collection of loot tiers that are weighted by roll values.
    /// </summary>
    public Tier[] LootTiers;

    /// <summary>
    /// Rolls a random value that determines which loot tier we should pull from and returns a random loot object from that set
    /// </summary>
    /// <returns>Loot entry that the loot table result. Null if nothing should drop.</returns>
    public LootEntry RollLoot()
    {
        // With no tiers configured, nothing drops.
        if (LootTiers == null || LootTiers.Length == 0)
        {
            return null;
        }

        // The integer Range excludes its maximum, so the roll is 0 to 99. A minimum of 99 or more
        // can never be passed.
        int lootTierRoll = UnityEngine.Random.Range(0, 100);

        Tier previousTier = LootTiers[0];
        // Integer division, so awareness 259 gives 25. Before a save is loaded, awareness has no
        // effect.
        int minLootChanceMod = SaveData.DataLoaded ? (SaveData.HeroStats.Awareness / AWARENESS_WEIGHT_INCREMENT) : 0;
        int previousRollMinimum = Mathf.Max(0, (previousTier.MinimumRoll - minLootChanceMod));

        // Later tiers override earlier ones. Example: minimums 0, 50, 90 with awareness 250 become
        // 0, 25, 65, so a roll of 70 gives the third tier instead of the second.
        for (int i = 1; i < LootTiers.Length; ++i)
        {
            int currentRollMinimum = LootTiers[i].MinimumRoll;

            //if we are rolling a higher tier than the default tier, we want to prevent awareness from making the roll too easy
            //to obtain so we construct the number we will mod the baseline value by for each tier as tier * the increment of awareness weight
            //if our second value would be less than our minimum roll we use that instead until the roll is high enough to not have to do this math again.
            if (currentRollMinimum > (i * AWARENESS_WEIGHT_INCREMENT))
            {
                currentRollMinimum = Mathf.Max(i * AWARENESS_WEIGHT_INCREMENT, (currentRollMinimum - minLootChanceMod));
            }

            // The roll must be strictly greater than the minimum, so a roll equal to it stays in
            // the lower tier. A tier whose adjusted minimum is not above the previous one is
            // skipped.
            if (currentRollMinimum > previousRollMinimum &&
                lootTierRoll > currentRollMinimum)
            {
                previousTier = LootTiers[i];
            }

            previousRollMinimum = currentRollMinimum;
        }

        // An empty tier is a valid "nothing drops" result.
        if (previousTier.PossibleLoot == null || previousTier.PossibleLoot.Length == 0)
        {
            return null;
        }

        LootEntry pickedLoot = previousTier.PossibleLoot[UnityEngine.Random.Range(0, previousTier.PossibleLoot.Length)];

        //if we didnt trigger a health drop check to see if health drops are dropped more frequently with awareness higher/ player is low on hp?
        if (pickedLoot.IsHealthDrop &&
            SaveData.DataLoaded &&
            ((float)SaveData.HeroStats.CurrentLife / SaveData.HeroStats.MaxLife) > HEALTH_CHECK_THRESHOLD)
        {
            // Both cooldowns have run out, so the drop is allowed and the cooldowns restart,
            // shortened by awareness. For example, awareness 110 gives a 0.2 reduction, so 10 s
            // and 5 kills become 8 s and 4 kills. Awareness of 275 or more gives the full 50% cut.
            if (GlobalStats.globstats.timeuntilnexthealth <= 0 && GlobalStats.globstats.killsuntilnexthealth <= 0)
            {
                float cooldownReduceCheckValue = Mathf.Clamp((SaveData.HeroStats.Awareness / 275f), 0, 1) * MAX_HEALTH_COOLDOWN_REDUCE;
                float globalStatsMod = 1 - cooldownReduceCheckValue;
                GlobalStats.globstats.timeuntilnexthealth = pickedLoot.TimeUntilNextHealth * globalStatsMod;
                GlobalStats.globstats.killsuntilnexthealth = Mathf.RoundToInt(pickedLoot.KillsUntilNextHealth * globalStatsMod);
            }
            else
            {
                // While either cooldown is still running, the drop is suppressed outright and not
                // rerolled.
                return null;
            }
        }

        return pickedLoot;
    }
}
