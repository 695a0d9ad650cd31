/*
 * Asset holding the ordered gem reward tiers, reorderable in the inspector through
 * NaughtyAttributes.
 */
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(fileName = "New Gem Reward Tier Collection", menuName = "Progression/New Gem Reward Tier Collection")]
public class GemRewardTierCollection : ScriptableObject
{
    [ReorderableList]
    public GemRewardTier[] AllRewardTiers;
}
