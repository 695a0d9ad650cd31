/*
 * Pages through lore panels. `Show` displays the current page and refreshes the control images.
 * While input is enabled, each `MenuInfo` press hides the current page, shows the next one with
 * wrap-around, and sets the tab title to the next page's name.
 */
using TMPro;
using UnityEngine;

public class LorePanelMaster : MonoBehaviour, MenuController
{
    public LorePanelController[] pages;

    public TMP_Text centerTabText;

    public ControlsImage[] DynamicControlsImages;
    /// <summary>
    /// Not reset by `Show`, so the menu reopens on the page last viewed.
    /// </summary>
    int pageIndex;
    const string SOURCE = null;

    public bool InputEnabled { get; private set; }

    public void EnableInput()
    {
        InputEnabled = true;
    }

    public void DisableInput()
    {
        InputEnabled = false;
    }

    public void Show()
    {
        LorePanelController page = pages[pageIndex];
        centerTabText.text = LocalizationManager.GetLocalizedText(page.panelName, null);
        page.ShowAndResetVisuals();

        foreach (var c in DynamicControlsImages)
            c.Configure();
    }

    public void Hide()
    {
    }

    public void Update()
    {
        if (InputEnabled)
        {
            // With a single page, `MenuInfo` does nothing.
            if (pages.Length > 1)
            {
                if (InputHelper.MenuInfo)
                {
                    // The old index is kept so the old page can be hidden after `pageIndex` has
                    // moved on.
                    int visiblePreviousPageIndex = pageIndex;

                    pageIndex = NextPageIndex(pageIndex);

                    LorePanelController previousPage = pages[visiblePreviousPageIndex];
                    LorePanelController nextPage = pages[pageIndex];
                    previousPage.Hide();
                    nextPage.ShowAndResetVisuals();
                    centerTabText.text = LocalizationManager.GetLocalizedText(nextPage.panelName, null);
                }
            }
        }
    }

    int NextPageIndex(int currentIndex)
    {
        int nextIndex = currentIndex;
        nextIndex++;

        // Wraps to the first page. With three pages, index 2 goes to 0.
        if (nextIndex >= pages.Length)
        {
            nextIndex = 0;
        }

        return nextIndex;
    }
}
