/*
 * One line in a lore list. It shows the entry name once the item has been encountered and "???"
 * before that. A coroutine slides the line and tints it when selection changes.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoreItemText : MonoBehaviour
{
    public TMP_Text textComponent;
    public RectTransform rectT;

    [HideInInspector]
    public LoreItem loreItem;

    public Color selectedColor;

    Coroutine moveRoutine;

    const float SELECT_MOVE_TIME = 0.22f;

    public bool Encountered
    {
        get
        {
            return loreItem.Encountered();
        }
    }

    public void RefreshVisual()
    {
        bool entry = loreItem.Encountered();
        // Unseen items show "???" in grey. Seen items show the localized name in white.
        textComponent.SetLocalizedText(entry ? loreItem.entryName : "???");
        textComponent.color = entry ? Color.white : Color.grey;
    }

    public void SetSelected(bool selected)
    {
        // Stops any routine held in `moveRoutine` before starting a new move.
        this.EnsureCoroutineStopped(ref moveRoutine);
        StartCoroutine(MoveLoreItemForSelection(selected));
    }

    IEnumerator MoveLoreItemForSelection(bool selected)
    {
        Vector2 startPos = rectT.anchoredPosition;
        // A selected line moves to X 6 and an unselected one back to 0. Y stays where it is.
        Vector2 endPos = new Vector2(selected ? 6 : 0, rectT.anchoredPosition.y);
        Color startColor = textComponent.color;
        // On deselect the colour goes back to the encountered or unencountered colour.
        Color endColor = selected ? selectedColor : loreItem.Encountered() ? Color.white : Color.grey;

        float elapsedTime = 0;
        float progress = 0;
        while (progress <= 1)
        {
            // Progress is computed before time is added, so the first frame is at 0. Unscaled time
            // keeps the animation running while the game's time scale is 0.
            progress = elapsedTime / SELECT_MOVE_TIME;
            elapsedTime += Time.unscaledDeltaTime;

            rectT.anchoredPosition = Vector2.Lerp(startPos, endPos, progress);
            textComponent.color = Color.Lerp(startColor, endColor, progress);
            yield return null;
        }

        // Snaps to the exact end values, since the last progress goes past 1.
        rectT.anchoredPosition = endPos;
        textComponent.color = endColor;

        moveRoutine = null;
    }
}
