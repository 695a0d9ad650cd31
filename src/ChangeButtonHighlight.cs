/*
 * On focus, turns on HighlightToUse and turns off every other entry in AllHighlights, so only one
 * highlight style is visible at a time.
 */
using UnityEngine;

public class ChangeButtonHighlight : MonoBehaviour
{
    public GameObject[] AllHighlights;

    public GameObject HighlightToUse;

    private void OnFocused()
    {
        for (int i = 0; i < AllHighlights.Length; i++)
        {
            AllHighlights[i].SetActive(AllHighlights[i] == HighlightToUse);
        }
    }
}
