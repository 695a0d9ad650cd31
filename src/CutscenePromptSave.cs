/*
 * Opens the save screen and waits for the player's decision: resting saves to disk and shows the
 * save text, while declining can autosave instead. The step finishes only in the callback, which
 * marks its unlimited duration complete.
 */
using UnityEngine;
using NaughtyAttributes;

[RequireComponent(typeof(SaveGameText))]
public class CutscenePromptSave : CutsceneBehavior
{
    public bool OverridePromptText;
    [ShowIf("OverridePromptText")]
    public string PromptText;

    public bool OverrideSaveText;
    [ShowIf("OverrideSaveText")]
    public string SaveText;

    public bool OverrideLeaveText;
    [ShowIf("OverrideLeaveText")]
    public string LeaveText;

    public bool AutosaveIfDecline = true;
    public bool RecoverHealth;

    private SaveGameText _saveGameText;

    public override void RunStep()
    {
        // Cached here because the callback runs later and needs it; RequireComponent makes sure it
        // exists.
        _saveGameText = GetComponent<SaveGameText>();

        SaveGameScreen save = (SaveGameScreen)GameHudScreen.Instance.PushScreen("Save Game");
        save.DecisionCallback = onSaveCallback;

        // Each text override applies only when its flag is set; otherwise the screen keeps its own
        // text.
        if (OverridePromptText)
            save.PromptText.SetLocalizedText(PromptText);

        if (OverrideSaveText)
            save.SaveText.SetLocalizedText(SaveText);

        if (OverrideLeaveText)
            save.LeaveText.SetLocalizedText(LeaveText);
    }


    void onSaveCallback(SaveGameScreen.SaveCallbackDecision decision, string param)
    {
        if (decision == SaveGameScreen.SaveCallbackDecision.Rest)
        {
            GlobalEvents.SendEvent(new SaveGameEvent(RecoverHealth, false));
            _saveGameText.ShowText();
            SaveData.SaveToDisk();
        }
        else if(AutosaveIfDecline)
        {
            GlobalEvents.SendEvent(new SaveGameEvent(RecoverHealth, true));
            SaveData.GatherMiscSaveData();
            SaveData.ExclusiveAutosaveToDisk(true, null, null);
        }

        // Runs for every decision, so the cutscene continues even when the player declines without
        // an autosave.
        GetComponent<Cutscene_steps>().MarkUnlimetedDurationComplete();
    }
}
