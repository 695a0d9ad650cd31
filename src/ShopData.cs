/*
 * Applies bought or picked-up upgrades to the hero stats held in GlobalStats and records them in
 * SaveData, then checks achievement thresholds. CanPurchase blocks refill-only items the inventory
 * can't take. ApplyUpgrade raises a pickup popup event and changes hearts, stats, life and item
 * capacity. It then refills items, tracks the upgrade per world or across worlds, and last runs
 * the gem and satchel achievement checks, which read the counts just recorded.
 */
using UnityEngine;

public static class ShopData
{
	public static bool CanPurchase(UpgradeType purchaseLoot)
	{
		// Only pure refills, with a refill amount but no capacity increase, are blocked, and only
		// when the player is dead or the inventory can't pick up the item; every other upgrade can
		// be bought.
		if (purchaseLoot.ItemTypeAffected != null && purchaseLoot.AmountToRefill > 0 && purchaseLoot.MaxQuantityIncrease <= 0 &&
			(!PlayerReference.IsAlive || !PlayerReference.GameObject.GetComponent<InventoryController>().CanPickup(purchaseLoot.ItemTypeAffected.name)))
		{
			return false;
		}
		return true;
	}

	public static void ApplyUpgrade(UpgradeType upgradeType, bool displayPopup = true)
	{
		if (upgradeType.Type != UpgradeType.UpgradeCategory.None && displayPopup)
		{
			UpgradePickupEvent eventObj = new UpgradePickupEvent(upgradeType);
			GlobalEvents.SendEvent(eventObj, false);
		}

		SaveData.HeroStatsModel heroStats = GlobalStats.globstats.HeroStats;
		// Read before the stats change, so the ratio below uses the old maximum.
		int prevMaxLife = heroStats.MaxLife;
		// Hearts are capped at MAX_HEARTS: 9 hearts plus an increase of 2 gives 10.
		heroStats.NumHearts = Mathf.Min(UpgradeType.MAX_HEARTS, heroStats.NumHearts + upgradeType.HeartsIncrease);
		heroStats.UpgradeStats.Strength += upgradeType.StrengthIncrease;
		heroStats.UpgradeStats.Defense += upgradeType.DefenseIncrease;
		heroStats.UpgradeStats.Awareness += upgradeType.AwarenessIncrease;

		if (upgradeType.HeartsIncrease > 0)
		{
			heroStats.CurrentLife = heroStats.MaxLife;
		}
		else if (upgradeType.DefenseIncrease > 0)
		{
			// A defense gain keeps the same share of life: 30 of 60 stays at half, so a new
			// MaxLife of 80 gives 40.
			float lifePercentage = heroStats.CurrentLife / (float)prevMaxLife;
			heroStats.CurrentLife = Mathf.Clamp(Mathf.RoundToInt(heroStats.MaxLife * lifePercentage), 0, heroStats.MaxLife);
		}

		if (upgradeType.ItemTypeAffected != null)
		{
			if (upgradeType.MaxQuantityIncrease > 0)
			{
				// Capacity is raised before the refill below, so the refill happens with the new
				// limit in place.
				heroStats.MaxQuantity[upgradeType.ItemTypeAffected.MaxQuantityType] += upgradeType.MaxQuantityIncrease;
				GlobalEvents.SendEvent(new InventoryMaxQuantityChangeEvent(upgradeType.ItemTypeAffected), false);
			}
			if (upgradeType.AmountToRefill > 0)
			{
				PlayerReference.GameObject.GetComponent<InventoryController>().AcquireItem(upgradeType.ItemTypeAffected.name, upgradeType.AmountToRefill, displayPopup);
			}
		}

		// Recorded before the achievement check, so the total upgrade count read there can include
		// this pickup.
		if (upgradeType.Tracked)
		{
			if (upgradeType.TrackInCurrentWorld)
			{
				SaveData.AddUpgradeForWorld(upgradeType.Type, RoomLoadingManager.GetCurrentWorldName());
			}
			else
			{
				SaveData.AddWorldInvariantUpgrade(upgradeType.Type);
			}
		}

		if (upgradeType.UnlocksAchievement)
		{
			if (upgradeType.AchievementKey.IsEmpty())
			{
				Debug.LogWarning("Upgrade " + upgradeType.name + " is marked to unlock an achievement, but no achievement is specified!");
			}
			else
			{
				bool canUnlock = false;
				// Heart upgrades unlock at the heart cap, tracked upgrades once their total count
				// reaches NumReqForAchievement, and all others on every pickup.
				if (upgradeType.HeartsIncrease > 0)
				{
					if (heroStats.NumHearts == UpgradeType.MAX_HEARTS)
					{
						canUnlock = true;
					}
				}
				else if (upgradeType.AchAndTracked())
				{
					if (SaveData.GetTotalUpgradeCount(upgradeType.Type) >= upgradeType.NumReqForAchievement)
					{
						canUnlock = true;
					}
				}
				else
				{
					canUnlock = true;
				}

				if (canUnlock)
				{
					AchievementManager.UnlockAchievement(upgradeType.AchievementKey);
				}
			}
		}

		if (upgradeType.Type == UpgradeType.UpgradeCategory.Gem)
		{
			CheckGemsAchievements(upgradeType.GemTierCollectionRef);
		}
		if (upgradeType.Type == UpgradeType.UpgradeCategory.MaxStone || upgradeType.Type == UpgradeType.UpgradeCategory.MaxSticky || upgradeType.Type == UpgradeType.UpgradeCategory.MaxStinky)
		{
			CheckSatchelUpgradeAchievement();
		}
	}

	/// <summary>
	/// Thresholds nest, so 30 gems unlocks the 10 and 25 achievements but not 51. Each one is
	/// checked first so an unlock isn't repeated.
	/// </summary>
	public static void CheckGemsAchievements(GemRewardTierCollection gemTierCollection)
	{
		int totalGemAmount = getTotalGemsFoundCount(gemTierCollection);
		
		if (totalGemAmount >= 10)
		{
			if (!AchievementManager.CheckAchievementUnlocked("COLLECTION_GEMS_10")) { AchievementManager.UnlockAchievement("COLLECTION_GEMS_10"); }

			if (totalGemAmount >= 25)
			{
				if (!AchievementManager.CheckAchievementUnlocked("COLLECTION_GEMS_25")) { AchievementManager.UnlockAchievement("COLLECTION_GEMS_25"); }

				if (totalGemAmount >= 51)
				{
					if (!AchievementManager.CheckAchievementUnlocked("COLLECTION_GEMS_51")) { AchievementManager.UnlockAchievement("COLLECTION_GEMS_51"); }
				}
			}
		}
	}

	public static void CheckSatchelUpgradeAchievement()
	{
		// Adds pickups across the three satchel categories; for example 4+3+3 reaches the 10 that
		// are needed.
		if ((SaveData.GetTotalUpgradeCount(UpgradeType.UpgradeCategory.MaxStone) + SaveData.GetTotalUpgradeCount(UpgradeType.UpgradeCategory.MaxSticky) + SaveData.GetTotalUpgradeCount(UpgradeType.UpgradeCategory.MaxStinky)) >= 10)
		{
			if (!AchievementManager.CheckAchievementUnlocked("COLLECTION_SATCHEL_10")) { AchievementManager.UnlockAchievement("COLLECTION_SATCHEL_10"); }
		}
	}


	/// <summary>
	/// Adds the GemsNeeded of each reached reward tier to the Gem count: with 2 tiers reached
	/// needing 5 and 10, 15 is added. The loop stops at the end of the array if more tiers are
	/// recorded than exist.
	/// </summary>
	private static int getTotalGemsFoundCount(GemRewardTierCollection gemTierCollection)
	{
		int totalFoundCount = SaveData.GetTotalUpgradeCount(UpgradeType.UpgradeCategory.Gem);
		if (gemTierCollection != null && gemTierCollection.AllRewardTiers.Length > 0)
		{
			int currNumTiersReached = SaveData.GetDataCount(SaveData.DataCountType.GemTiersReached, 0);
			if (currNumTiersReached > 0)
			{
				int numGemsAddedViaTiers = 0;
				for (int i = 0; i < currNumTiersReached && i < gemTierCollection.AllRewardTiers.Length; i++)
				{
					numGemsAddedViaTiers += gemTierCollection.AllRewardTiers[i].GemsNeeded;
				}
				totalFoundCount += numGemsAddedViaTiers;
			}
		}
		return totalFoundCount;
	}
}
