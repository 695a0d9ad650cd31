/*
 * Branches on whether the current world holds at least Cutoff upgrades of one category.
 */
using UnityEngine;

public class CutsceneCheckUpgradeCount : CutsceneBehavior
{
    public int Cutoff = 1;
    public UpgradeType.UpgradeCategory UpgradeCategory;
    public Cutscene_steps BelowCutoffStep;
    public Cutscene_steps ReachedCutoffStep;

    public bool WorldInvariant;

    public override void RunStep()
    {
        // Before save data is loaded, the count is not read and the below-cutoff step is taken.
        if (SaveData.DataLoaded && SaveData.GetUpgradeCountForWorld(UpgradeCategory, RoomLoadingManager.GetCurrentWorldName()) >= Cutoff)
        {
            chooseStep(ReachedCutoffStep);
        }
        else
        {
            chooseStep(BelowCutoffStep);
        }
    }
}
