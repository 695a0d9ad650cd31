/*
 * Supplies the name, description, sprite and label for one achievement entry in an inspection
 * menu, and masks hidden achievements that are still locked. GetElementInfo caches its strings on
 * the first call, while Show reads the unlock state again on every call, so the cached info keeps
 * whatever unlock state held when it was first fetched.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AchievementInspectionElement : InspectionMenuElement
{
    public string AchievementKey;
    public string AchievementName;
    public string AchievementDescription;

    public const string UNKNOWN = "???";

    public bool HiddenAchievement;
    public Sprite LockedSprite;
    public Sprite UnlockedSprite;

    public Image DisplayImage;
    public TMP_Text NameText;

    private bool _infoRetrieved = false;
    private string _achName;
    private string _achDesc;

    public override InspectionMenu.ElementInfo GetElementInfo()
    {
        //If we didn't retrieve the info yet, let us retrieve it now.
        if(!_infoRetrieved)
        {
            _achName = AchievementName;
            _achDesc = AchievementDescription;

            // A locked achievement is masked only when HiddenAchievement is set; a locked
            // achievement that is not hidden keeps its real name and description.
            if (!AchievementManager.CheckAchievementUnlocked(AchievementKey) && HiddenAchievement)
            {
                _achName = UNKNOWN;
                _achDesc = UNKNOWN;
            }

            _infoRetrieved = true;
        }

        return new InspectionMenu.ElementInfo(_achName, _achDesc);
    }

    public override bool IsValid()
    {
        return true;
    }

    public override void Show()
    {
        base.Show();
        bool locked = !AchievementManager.CheckAchievementUnlocked(AchievementKey);

        DisplayImage.sprite = locked ? LockedSprite : UnlockedSprite;

        if (NameText != null)
        {
            NameText.SetLocalizedText((locked && HiddenAchievement) ? UNKNOWN : AchievementName);
        }
    }

    private string getSource()
    {
        return null;
    }
}
