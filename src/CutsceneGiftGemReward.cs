/*
 * Claims the next gem reward tier when the current world holds enough gems: it spends the tier's
 * gem cost, advances the reached-tier count and grants the tier's upgrade and gold. It uses the
 * same tier indexing as the gem-checking step, so both agree on which tier comes next.
 */
using System;
using UnityEngine;

public class CutsceneGiftGemReward : CutsceneBehavior
{
    public GemRewardTierCollection RewardTiers;
    
    public override void RunStep()
    {
        if (!SaveData.DataLoaded)
            return;

        int rewardsAlreadyGiven = SaveData.GetDataCount(SaveData.DataCountType.GemTiersReached);

        if (rewardsAlreadyGiven >= RewardTiers.AllRewardTiers.Length)
            return;

        string currentWorld = RoomLoadingManager.GetCurrentWorldName();
        int numGems = SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.Gem, currentWorld);

        GemRewardTier tier = RewardTiers.AllRewardTiers[rewardsAlreadyGiven];
        int req = RewardTiers.AllRewardTiers[rewardsAlreadyGiven].GemsNeeded;

        if (numGems >= req)
        {
            // Only the tier's cost is removed: 12 gems against a 10-gem tier leaves 2 toward the
            // next tier.
            SaveData.RemoveUpgradesForWorld(UpgradeType.UpgradeCategory.Gem, req, currentWorld);
            SaveData.SetDataCount(SaveData.DataCountType.GemTiersReached, rewardsAlreadyGiven + 1);


            if (tier.UpgradeReward != null)
            {
                ShopData.ApplyUpgrade(tier.UpgradeReward, true);

                // The pickup callback runs only for non-gem rewards that have a sprite, and only
                // when the player inventory exists and has a callback set.
                if (tier.UpgradeReward.Type != UpgradeType.UpgradeCategory.Gem &&
                    tier.UpgradeReward.UISprite != null &&
                    PlayerReference.PlayerScript.Inventory != null &&
                    PlayerReference.PlayerScript.Inventory.FirstItemPickupCallback != null)
                {
                    PlayerReference.PlayerScript.Inventory.FirstItemPickupCallback(tier.UpgradeReward.UISprite);
                }
            }

            if (tier.GoldIncrease != 0)
            {
                GlobalStats.ChangeGold(tier.GoldIncrease, false);
            }
        }
    }
}
