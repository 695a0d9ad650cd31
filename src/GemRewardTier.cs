using UnityEngine;

/// <summary>
/// One reward step. A new asset needs one gem by default, not zero.
/// </summary>
[CreateAssetMenu(fileName = "New Gem Tier", menuName = "Progression/New Gem Tier")]
public class GemRewardTier : ScriptableObject
{
    //the name of the upgrade that should be awarded when complete.
    public UpgradeType UpgradeReward;
    //the amount of gold that should be awarded when complete.
    public int GoldIncrease;
    //The number of gems needed to reach this tier.
    public int GemsNeeded = 1;
}
