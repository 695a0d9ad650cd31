/*
 * An asset defining one upgrade: its category, display and description texts, stat and item
 * effects, shop cost, and tracking and achievement settings. ShopData reads these fields when
 * applying the upgrade, and the methods here give its name, first-pickup tutorial, filled-in text
 * and world-specific description.
 */
using System;
using NaughtyAttributes;
using UnityEngine;

public class UpgradeType : ScriptableObject
{
	public const int MAX_HEARTS = 10;
	public const int HEALTH_POTION_HEART_RECOVERY_AMT = 5;

	[SerializeField]
	private string _displayName;
	public string DisplayName
	{
		get
		{
			// Falls back to the asset's own name when no display name is set.
			if (_displayName.IsEmpty())
			{
				return name;
			}

			return _displayName;
		}
	}

	[Serializable]
	public enum UpgradeCategory
	{
		None = 0,
		MaxHealth,
		Strength,
		Defense,
		Awareness,
		MaxStone,
		MaxSticky,
		MaxStinky,
		ChargeAttack,
		TeleportAbility,
		ItemRefill,
		MapFragment,
		FireAura,
		IceAura,
		Dash,
		Gem,
		MaxStamina,
		StaminaRecharge,
		CompanionStrength,

		SkeletonKey,
		MysteriousKey,
		HeartSanctuary,
		HeartChtal,
		HeartDrakin,
		HeartNemah,
		HeartWolfmole,
		HeartMerchant,
		HeartGemReward,

		HealthPotion,
		KeyFragment,
		ChestCompass,
		ChestDetection,

		/// <summary>
		/// Because it comes last and values count up from zero, its value equals the number of
		/// categories before it.
		/// </summary>
		NumUpgrades
	}
	public UpgradeCategory Type;

	public Sprite UISprite;
	public Sprite HighResIcon;

	public string PickupTitle = "The Upgrade";
	[TextArea]
	public string Description;

	[TextArea]
	public string InventoryDescription;
	public bool AltDescriptionInNonMainWorld;
	[ShowIf("AltDescriptionInNonMainWorld")]
	public string MainWorldName = "WorldNew";
	[ShowIf("AltDescriptionInNonMainWorld")][TextArea]
	public string AltInventoryDescription;

	public int HeartsIncrease;
	public int StrengthIncrease;
	public int DefenseIncrease;
	public int AwarenessIncrease;
	public ItemType ItemTypeAffected;
	public int AmountToRefill;
	public int MaxQuantityIncrease;
	public MapFragmentType MapFragment;
	public AudioClip FanfareOnPickup;

	public int Cost;

	public bool Tracked;
	[ShowIf("Tracked")]
	public bool TrackInCurrentWorld;
	[ShowIf("Tracked")]
	public TutorialSequenceData FirstPickupTutorial;

	public bool UnlocksAchievement;
	[ShowIf("UnlocksAchievement")]
	public string AchievementKey;
	[ShowIf("AchAndTracked")]
	public int NumReqForAchievement = 1;
	public GemRewardTierCollection GemTierCollectionRef;

	public TutorialSequenceData GetTutorial()
	{
		// Returns the tutorial only for a tracked upgrade whose recorded total is still zero, that
		// is, on the first pickup.
		if (!Tracked || SaveData.GetTotalUpgradeCount(Type) != 0)
		{
			return null;
		}
		return FirstPickupTutorial;
	}

	public string FillInText(string text)
	{
		// With MaxQuantityIncrease at 5, _AMT_ becomes 5; otherwise AmountToRefill is used. _COST_
		// always becomes Cost.
		int amt = MaxQuantityIncrease > 0 ? MaxQuantityIncrease : AmountToRefill;
		return text.Replace("_AMT_", amt.ToString()).Replace("_COST_", Cost.ToString());
	}

	/// <summary>
	/// The ShowIf attribute on NumReqForAchievement refers to this method by name, so renaming it
	/// breaks that inspector condition.
	/// </summary>
	public bool AchAndTracked()
	{
		return Tracked && UnlocksAchievement;
	}

	public string GetCurrentInventoryDescription()
	{
		// The alternative text is used in any world whose name differs from MainWorldName.
		if (AltDescriptionInNonMainWorld && RoomLoadingManager.GetCurrentWorldName() != MainWorldName)
		{
			return AltInventoryDescription;
		}
		else
		{
			return InventoryDescription;
		}
	}
}
