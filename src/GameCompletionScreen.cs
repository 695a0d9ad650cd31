/*
 * Fills the end-of-game summary from save data: hero portrait, completion time, chest percentage,
 * which companions were saved and which ending was reached. Confirm on the gamepad pops the
 * screen, and the ClosedCallback registered in Awake then loads the main menu scene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class GameCompletionScreen : AnimatedScreenState
{
    public Image CharacterImage;
    public TMP_Text CompletionTimeText;
    public TMP_Text ChestCompletionText;
    public TMP_Text EndingDisplayText;
    public TMP_Text EndingQuoteText;
    public HeroSkinCollection HeroSkins;

    public string EndingADisplay = "Ending A";
    public string EndingBDisplay = "Ending B";
    public string EndingCDisplay = "Ending C";

    /// <summary>
    /// The quotes include literal quotation marks and go through SetLocalizedText like the ending
    /// names.
    /// </summary>
    public string EndingAQuote = "\"Victorious! For now.\"";
    public string EndingBQuote = "\"This story isn't quite right...\"";
    public string EndingCQuote = "\"An easy way out...\"";

    public GameObject TwigsIcon;
    public GameObject DrakeIcon;
    public GameObject FriffleIcon;
    public GameObject NemahIcon;
    public GameObject LamaraIcon;

    /// <summary>
    /// Switch keys read through GlobalStats.GetSwitchState; each icon is active only when its
    /// switch is set.
    /// </summary>
    public string SavedTwigsKey;
    public string SavedDrakeKey;
    public string SavedFriffleKey;
    public string SavedNemahKey;
    public string LamaraDefeatedKey;
    public string EndingAKey;
    public string EndingBKey;

    protected override void Awake()
    {
        base.Awake();

        // Without loaded save data every field keeps its scene value, but the close callback below
        // is still registered.
        if (SaveData.DataLoaded)
        {
            HeroSkinData selectedSkin = null;

            // Linear search by skin name; the first match wins, and no match leaves the portrait
            // sprite unchanged.
            for (int i = 0; i < HeroSkins.AllSkins.Length; ++i)
            {
                if (HeroSkins.AllSkins[i].Name == SaveData.HeroStats.HeroSkin)
                {
                    selectedSkin = HeroSkins.AllSkins[i];
                    break;
                }
            }

            if (selectedSkin != null)
            {
                // Age 1 or more selects the aged portrait; age 0 selects the normal one.
                CharacterImage.sprite = SaveData.HeroStats.Age >= 1 ? selectedSkin.AgedPortrait : selectedSkin.Portrait;
            }

            CompletionTimeText.text = SaveSlotEntry.FormatGameplayTime(GlobalStats.globstats.GetGameCompletionTime(), true);
            ChestCompletionText.text = MapMenuController.GetChestPercentageText();

            TwigsIcon.SetActive(GlobalStats.GetSwitchState(SavedTwigsKey));
            DrakeIcon.SetActive(GlobalStats.GetSwitchState(SavedDrakeKey));
            FriffleIcon.SetActive(GlobalStats.GetSwitchState(SavedFriffleKey));
            LamaraIcon.SetActive(GlobalStats.GetSwitchState(LamaraDefeatedKey));

            // Ending A takes precedence over B, and if neither switch is set ending C is shown.
            // For ending C the Nemah icon stays hidden whatever its saved switch says.
            if (GlobalStats.GetSwitchState(EndingAKey))
            {
                EndingDisplayText.SetLocalizedText(EndingADisplay);
                EndingQuoteText.SetLocalizedText(EndingAQuote);
                NemahIcon.SetActive(GlobalStats.GetSwitchState(SavedNemahKey));
            }
            else if (GlobalStats.GetSwitchState(EndingBKey))
            {
                EndingDisplayText.SetLocalizedText(EndingBDisplay);
                EndingQuoteText.SetLocalizedText(EndingBQuote);
                NemahIcon.SetActive(GlobalStats.GetSwitchState(SavedNemahKey));
            }
            else
            {
                EndingDisplayText.SetLocalizedText(EndingCDisplay);
                EndingQuoteText.SetLocalizedText(EndingCQuote);
                NemahIcon.SetActive(false);
            }
        }
        
        // Registered outside the save-data check, so closing the screen returns to the main menu
        // in either case.
        ClosedCallback += closeComplete;
    }

    private void Update()
    {
        // Uses the single-press Confirm, checked every frame while gamepad navigation is enabled.
        if (GamepadNav.enabled && InputHelper.Confirm)
        {
            PopScreen();
        }
    }

    private void closeComplete()
    {
        SceneManager.LoadScene("MainMenu");
    }
}
