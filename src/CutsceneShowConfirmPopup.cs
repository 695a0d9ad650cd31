/*
 * Shows a confirmation panel under a tutorial pause tag and, when the deny button is on, branches
 * to the confirm or deny step based on the player's answer.
 */
using UnityEngine;
using NaughtyAttributes;

public class CutsceneShowConfirmPopup : CutsceneBehavior
{
    [TextArea]
    public string MessageText;
    public string ConfirmButtonText;

    public bool ShowDenyButton;
    [ShowIf("ShowDenyButton")]
    public string DenyButtonText;
    [ShowIf("ShowDenyButton")]
    public bool PrioritizeDeny;
    [ShowIf("ShowDenyButton")]
    public Cutscene_steps ConfirmStep;
    [ShowIf("ShowDenyButton")]
    public Cutscene_steps DenyStep;


    /// <summary>
    /// The same tag opens the pause in the begin call and closes it in the end call.
    /// </summary>
    private const string FAKE_TUTORIAL_TAG = "CONFIRM";
    
    
    public override void RunStep()
    {
        PauseController.BeginTutorial(FAKE_TUTORIAL_TAG);

        ConfirmationPanelScreen confirm = (ConfirmationPanelScreen)GameHudScreen.Instance.PushScreen("Confirmation Panel");
        confirm.MessageText = MessageText;
        confirm.ConfirmButtonText = ConfirmButtonText;

        if (ShowDenyButton)
        {
            confirm.DenyButtonText = DenyButtonText;
            confirm.PrioritizeDeny = PrioritizeDeny;
        }

        confirm.ResponseCallback = delegate (bool response)
        {
            PauseController.EndTutorial(FAKE_TUTORIAL_TAG);

            // Without a deny button no step is chosen here, and the callback only ends the pause.
            if (ShowDenyButton)
            {
                chooseStep(response ? ConfirmStep : DenyStep);
            }
        };
    }
}
