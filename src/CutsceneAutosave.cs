/*
 * When its cutscene step runs, it broadcasts a save event, gathers miscellaneous save data, then
 * writes an autosave.
 */
using UnityEngine;

public class CutsceneAutosave : CutsceneBehavior
{
    public override void RunStep()
    {
        GlobalEvents.SendEvent(new SaveGameEvent(false, true));
        SaveData.GatherMiscSaveData();
        SaveData.ExclusiveAutosaveToDisk(true);
    }
}
