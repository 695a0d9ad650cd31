/*
 * Pause inventory screen that copies an inspected element's name and description into its title
 * and description texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseInventoryScreen : ScreenState
{
    public Text itemTitle;
    public Text itemDescription;

    public void DisplayPlayerStats()
    {

    }

    public void DisplayElementInfo(InspectionMenu.ElementInfo info)
    {
        itemTitle.text = info.Name;
        itemDescription.text = info.Description;
    }
}
