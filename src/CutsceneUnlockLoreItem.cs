/*
 * Unlocks a lore item from a cutscene step and announces it the first time only. A missing item
 * logs an error instead.
 */
using UnityEngine;

public class CutsceneUnlockLoreItem : CutsceneBehavior
{
    public LoreItem LoreItem;

    public override void RunStep()
    {
        if (LoreItem == null)
        {
            Debug.LogError("Missing Lore Item on cutscene step " + gameObject.name);
            return;
        }

        // Unlocks are keyed by the asset's name, while the notification shows entryName, so repeat
        // runs add no duplicate and show no second notice.
        if (!SaveData.UnlockedLoreItems.Contains(LoreItem.name))
        {
            GlobalEvents.SendEvent(new ScrollTitle.ShowLoreUnlockEvent(LoreItem.entryName));
            SaveData.UnlockedLoreItems.Add(LoreItem.name);
        }
    }
}
