/*
 * Extends the lore panel so enemy entries also show a stats panel with a defeat count. The count
 * reads "?????" until the enemy has been encountered. Any other lore item hides the stats panel.
 */
using TMPro;

public class BestiaryController : LorePanelController
{
    public TMP_Text killedText;

    protected override void ShowSelectedLoreItem(LoreItem selectedItem)
    {
        base.ShowSelectedLoreItem(selectedItem);
        if (selectedItem is EnemyType)
        {
            EnemyType enemy = (EnemyType)selectedItem;
            if (enemy.Encountered())
            {
                killedText.text = GetKillInfoText(enemy);
            }
            else
            {
                killedText.text = "?????";
            }
            StatsPanel.SetActive(value: true);
        }
        else
        {
            StatsPanel.SetActive(value: false);
        }
    }

    /// <summary>
    /// Builds the localized "DEFEATED" label, a newline, then the count, so the stat appears on two
    /// lines.
    /// </summary>
    private string GetKillInfoText(EnemyType enemyType)
    {
        return LocalizationManager.GetLocalizedText("DEFEATED", "Bestiary stats panel") + System.Environment.NewLine + enemyType.DefeatedCount();
    }
}
