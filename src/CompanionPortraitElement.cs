/*
 * Each time the parent inspection menu is shown, sets the portrait and uppercase name of the
 * companion whose key is saved in the hero stats.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompanionPortraitElement : MonoBehaviour
{
	public Image PortraitImage;

	public TMPro.TMP_Text NameText;

	public InspectionMenu ParentMenu;

	public CompanionTypeCollection CompanionTypes;

	private void Awake()
	{
		ParentMenu.OnShowCallback += onShow;
	}

	private void onShow()
	{
		// With no saved key, or no matching type, the previous sprite and name stay in place.
		if (!SaveData.HeroStats.CompanionKey.IsEmpty())
		{
			string companionKey = SaveData.HeroStats.CompanionKey;
			for (int i = 0; i < CompanionTypes.CompanionTypes.Length; i++)
			{
				CompanionType companionType = CompanionTypes.CompanionTypes[i];
				if (companionType.CompanionKey == companionKey)
				{
					PortraitImage.sprite = companionType.PortraitSprite;
					NameText.SetLocalizedText(companionType.DisplayName.ToUpperInvariant());
					break;
				}
			}
		}
	}
}
