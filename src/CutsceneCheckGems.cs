/*
 * Picks the next cutscene step by comparing the current world's gem count against the next
 * unclaimed reward tier, branching to the enough, not-enough or no-more-rewards step. The tier
 * index is the count of tiers already reached, so tiers are claimed strictly in array order.
 */
using System;
using UnityEngine;

public class CutsceneCheckGems : CutsceneBehavior
{
    public GemRewardTierCollection RewardTiers;
    public string NotEnoughText = "Come back when you have _COUNT_ more!";

    public Cutscene_steps EnoughStep;
    public Cutscene_steps NotEnoughStep;
    public Cutscene_steps NoMoreRewardsStep;

    public override void RunStep()
    {
        //Can run this ahead of time for picture cutscenes
        if (!SaveData.DataLoaded)
        {
            chooseStep(NoMoreRewardsStep);
            return;
        }

        int rewardsAlreadyGiven = SaveData.GetDataCount(SaveData.DataCountType.GemTiersReached);
        // Once the reached count equals the number of tiers, every tier has been claimed.
        if (rewardsAlreadyGiven >= RewardTiers.AllRewardTiers.Length)
        {
            chooseStep(NoMoreRewardsStep);
            return;
        }

        int numGems = SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.Gem, RoomLoadingManager.GetCurrentWorldName());
        int req = RewardTiers.AllRewardTiers[rewardsAlreadyGiven].GemsNeeded;

        if (numGems >= req)
        {
            chooseStep(EnoughStep);
        }
        else
        {
            // With 7 gems and 10 needed, _COUNT_ in the localized text becomes 3.
            string notEnoughText = LocalizationManager.GetLocalizedText(NotEnoughText, getSource())
                        .Replace("_COUNT_", (req - numGems).ToString());

            //NotEnoughStep assumed to be dialog box, for now
            NotEnoughStep.TextPreLocalized = true;
            // Only the first text entry is overwritten, so the step's text array must already hold
            // at least one entry.
            NotEnoughStep.text_to_display[0] = notEnoughText;

            chooseStep(NotEnoughStep);
        }
    }

    private string getSource()
    {
        return null;
    }
}
