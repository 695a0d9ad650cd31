/*
 * At the end of a run, awards the speedrun and no-death achievements, but only when at least one
 * listed global switch is on, or none are listed, and no assists were used.
 */
using UnityEngine;

public class CutsceneCheckEndAchs : CutsceneBehavior
{
    public string[] AllowedGlobalSwitches;
    
    public override void RunStep()
    {
        //Check switches
        bool hasSwitch = AllowedGlobalSwitches.Length == 0;

        for (int ind = 0; ind < AllowedGlobalSwitches.Length; ++ind)
        {
            if (GlobalStats.GetSwitchState(AllowedGlobalSwitches[ind]))
            {
                hasSwitch = true;
                break;
            }
        }

        if (!hasSwitch)
            return;

        //Assist mode invalidates
        if (GlobalStats.AssistsUsed())
            return;

        //Speedrun ach
        if (GlobalStats.globstats.GetGameCompletionTime().TotalMinutes <= 3 * 60)
        {
            AchievementManager.UnlockAchievement("SKILL_SPEEDRUN");
        }

        //No deaths ach
        if (!SaveData.KilledByEnemyCounts.ContainsKey("TOTAL_DEATH_COUNT") || SaveData.KilledByEnemyCounts["TOTAL_DEATH_COUNT"] <= 0)
        {
            AchievementManager.UnlockAchievement("SKILL_NODEATHS");
        }
    }
}
