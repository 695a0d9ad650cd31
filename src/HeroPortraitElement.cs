/*
 * Sets the portrait each time the parent menu shows, using the skin whose name matches the saved
 * hero skin.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroPortraitElement : MonoBehaviour
{
	public Image PortraitImage;

	public InspectionMenu ParentMenu;
	public HeroSkinCollection AllSkins;

	private void Awake()
	{
		ParentMenu.OnShowCallback += onShow;
	}

	private void onShow()
	{
		if (SaveData.DataLoaded)
		{
			for (int i = 0; i < AllSkins.AllSkins.Length; ++i)
			{
				if (AllSkins.AllSkins[i].Name == SaveData.HeroStats.HeroSkin)
				{
					// An age below 1 selects Portrait and any other age selects AgedPortrait. With
					// no loaded data or no matching name, the sprite is left as it was.
					PortraitImage.sprite = SaveData.HeroStats.Age < 1 ? AllSkins.AllSkins[i].Portrait : AllSkins.AllSkins[i].AgedPortrait;
					return;
				}
			}
		}
	}
}
