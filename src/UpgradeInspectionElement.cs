/*
 * Shows one upgrade type in an inspection menu: its name and description, a count, and an icon
 * that is dimmed when none are held in the current world. For gems, a grey bracketed total adds
 * the gems from reward tiers already reached. On its first Show, it can also unlock the upgrade's
 * achievement or run the gem achievement checks.
 */
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeInspectionElement : InspectionMenuElement
{
	public bool IsGems() {
		return UpgradeType.Type == UpgradeType.UpgradeCategory.Gem;
	}

	public override InspectionMenu.ElementInfo GetElementInfo()
	{
		return new InspectionMenu.ElementInfo( UpgradeType.DisplayName, UpgradeType.GetCurrentInventoryDescription() );
	}

	public override bool IsValid()
	{
		if ( !SaveData.DataLoaded )
			return false;

		// Gems are valid even with none held, once any gem reward tier has been reached.
		if ( UpgradeType.Type != UpgradeType.UpgradeCategory.Gem )
			return SaveData.GetTotalUpgradeCount( UpgradeType.Type ) > 0;
		else
			return ( SaveData.GetTotalUpgradeCount( UpgradeType.Type ) > 0
				|| ( SaveData.GetDataCount( SaveData.DataCountType.GemTiersReached ) > 0 ) );
	}

	public override void Show()
	{
		base.Show();

		// count is for the current world only and drives the icon tint, while the text may show
		// the total across worlds.
		int count = SaveData.GetUpgradeCountForWorld( UpgradeType.Type, RoomLoadingManager.GetCurrentWorldName() );

		if ( CountText != null)
		{
			int totalCount = UseTotalCount ? SaveData.GetTotalUpgradeCount( UpgradeType.Type ) : count;
			CountText.text = totalCount.ToString();

			if( UpgradeType.Type == UpgradeType.UpgradeCategory.Gem && GemTiers != null && GemTiers.AllRewardTiers.Length > 0)
			{
				int tiersReached = SaveData.GetDataCount( SaveData.DataCountType.GemTiersReached );

				if( tiersReached > 0)
				{
					int collectedGemCount = 0;
					// Sums GemsNeeded over the reached tiers, capped at the array length. For
					// example, 2 tiers needing 10 and 15 with 3 held shows "3(28)".
					for( int i = 0; i < tiersReached && i < GemTiers.AllRewardTiers.Length; i++)
					{
						collectedGemCount += GemTiers.AllRewardTiers[i].GemsNeeded;
					}

					CountText.text = CountText.text + "<#959CA6>(" + ( collectedGemCount + totalCount ) + ")</color>";
				}
			}
		}

		if ( Image != null )
		{
			Image.sprite = UpgradeType.HighResIcon;

			Color color = Image.color;
			float h, s, v;
			Color.RGBToHSV( color, out h, out s, out v );

			// Keeps the image's hue and saturation. An upgrade not held in this world is drawn at
			// value 0.3 and alpha 0.6, and a held one at full value and alpha.
			if( count > 0 )
			{
				color = Color.HSVToRGB( h, s, 1f );
				color.a = 1f;
			}
			else
			{
				color = Color.HSVToRGB( h, s, OTHER_WORLD_V );
				color.a = OTHER_WORLD_ALPHA;
			}

			Image.color = color;
		}

		// _didCheckAchievements limits the achievement check to the first Show call on this
		// instance.
		if( CheckAchievments && !_didCheckAchievements)
		{
			_didCheckAchievements = true;

			if( IsGems())
				ShopData.CheckGemsAchievements( GemTiers );
			else
				checkAchievement();
		}
	}

	private void checkAchievement()
	{
		if( UpgradeType.AchAndTracked()
		   && ( SaveData.GetTotalUpgradeCount( UpgradeType.Type ) >= UpgradeType.NumReqForAchievement )
		   && !AchievementManager.CheckAchievementUnlocked( UpgradeType.AchievementKey ) )
		{
				AchievementManager.UnlockAchievement( UpgradeType.AchievementKey );
		}
	}

	private const float OTHER_WORLD_ALPHA = 0.6f;
	private const float OTHER_WORLD_V = 0.3f;

	public bool UseTotalCount = true;
	
	public UpgradeType UpgradeType;

	public Image Image;
	public TMP_Text CountText;

	/// <summary>
	/// NaughtyAttributes shows this field in the inspector only when IsGems returns true.
	/// </summary>
	[ShowIf("IsGems")]
	public GemRewardTierCollection GemTiers;

	public bool CheckAchievments;

	private bool _didCheckAchievements = false;
}
