/*
 * Removes a number of upgrades of one category from the current world, a named world or the
 * world-invariant pool, chosen by World.
 */
using UnityEngine;
using NaughtyAttributes;

public class CutsceneRemoveUpgrade : CutsceneBehavior
{
    public UpgradeType.UpgradeCategory UpgradeToRemove;
    public int NumToRemove = 1;


    //These are enumarated in terms of upgrade amount-fetching types and in the order I put them in the UI
    public enum WorldType
    {
        Current, Specific, Invariant
    }
    public WorldType World;

    [ShowIf("IsSpecificWorld")]
    public string WorldName;


    /// <summary>
    /// Used by ShowIf, so WorldName appears in the inspector only for Specific.
    /// </summary>
    public bool IsSpecificWorld()
    {
        return World == WorldType.Specific;
    }

    public override void RunStep()
    {
        switch (World)
        {
            case WorldType.Current:
                SaveData.RemoveUpgradesForWorld(UpgradeToRemove, NumToRemove, RoomLoadingManager.GetCurrentWorldName());
                break;

            case WorldType.Specific:
                SaveData.RemoveUpgradesForWorld(UpgradeToRemove, NumToRemove, WorldName);
                break;

            case WorldType.Invariant:
                // Invariant ignores WorldName and uses a separate removal call.
                SaveData.RemoveWorldInvariantUpgrades(UpgradeToRemove, NumToRemove);
                break;
        }
    }
}
