/*
 * Game-over screen that forwards the chosen action index through ActionCallback. On opening, it
 * shows a one-off assist-info confirmation panel once the total death count is high enough.
 */
using UnityEngine;

public class GameOverScreen : AnimatedScreenState
{
    public const string SCREEN_NAME = "Game Over Screen";

    private const int DEATHS_FOR_ASSIST_INFO = 3;
    private const string DID_SHOW_ASSIST_INFO = "DID_ASSIST_INFO";

    [TextArea]
    public string AssistInfoText;
    public float AssistInfoFontSize = 16f;

    public string AssistInfoConfirmText;

    protected override void Awake()
    {
        base.Awake();
    }

    public void MakeSelection(int selectionIndex)
    {
        // With no callback assigned, a selection is ignored.
        if (ActionCallback != null)
        {
            ActionCallback(selectionIndex);
        }
    }

    protected override void onOpen()
    {
        // Threshold is DEATHS_FOR_ASSIST_INFO minus 1, so with 3 the panel appears once
        // TOTAL_DEATH_COUNT is 2 or more. A missing count entry shows nothing, and the flag key
        // suppresses it after a response.
        if (SaveData.KilledByEnemyCounts.TryGetValue("TOTAL_DEATH_COUNT", out int deathCount) &&
                deathCount >= DEATHS_FOR_ASSIST_INFO - 1 &&
                !SaveData.DeathPersistentKeys.ContainsKey(DID_SHOW_ASSIST_INFO))
        {
            ConfirmationPanelScreen dialog = PushScreen("Confirmation Panel") as ConfirmationPanelScreen;
            dialog.MessageText = AssistInfoText;
            dialog.ConfirmButtonText = AssistInfoConfirmText;
            dialog.messageText.fontSize = AssistInfoFontSize;
            // Any response records the flag, so the panel is not offered again while that key
            // remains in DeathPersistentKeys.
            dialog.ResponseCallback = response =>
            {
                SaveData.DeathPersistentKeys.Add(DID_SHOW_ASSIST_INFO, true);
            };
        }
    }

    public delegate void ActionSelectedDelegate(int selection);
    public ActionSelectedDelegate ActionCallback;
}
