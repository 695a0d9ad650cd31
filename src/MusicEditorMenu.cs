/*
 * Shows the hovered and current brush names in an editor panel and colors the hovered entry by
 * whether the two match. Each update method writes its text and then recolors.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicEditorMenu : MonoBehaviour
{
    public Image HoveredIcon;
    public Text HoveredBrushText;
    public Text CurrentBrushText;

    public Color MatchingColor = Color.blue;
    public Color UnMatchingColor = Color.red;

    private const string NONE = "NONE";

    public void UpdateBrushText(string hoveredBrush, string currentBrush)
    {
        HoveredBrushText.text = getText(hoveredBrush);
        CurrentBrushText.text = getText(currentBrush);

        updateColors();
    }

    public void UpdateHoveredText(string hoveredBrush)
    {
        HoveredBrushText.text = getText(hoveredBrush);
        updateColors();
    }

    public void UpdateCurrentText(string currentBrush)
    {
        CurrentBrushText.text = getText(currentBrush);
        updateColors();
    }

    /// <summary>
    /// Compares the displayed text, not the inputs, so two null or empty brushes both read NONE and
    /// count as matching.
    /// </summary>
    private void updateColors()
    {
        if (HoveredBrushText.text == CurrentBrushText.text)
        {
            HoveredIcon.color = MatchingColor;
            HoveredBrushText.color = MatchingColor;
        }
        else
        {
            HoveredIcon.color = UnMatchingColor;
            HoveredBrushText.color = UnMatchingColor;
        }
    }

    private string getText(string baseText)
    {
        // Null and empty names both display as NONE.
        if (string.IsNullOrEmpty(baseText))
        {
            return NONE;
        }
        return baseText;
    }
}
