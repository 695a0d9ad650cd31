/*
 * Drops loot when an enemy dies. SpawnLoot awards XP if a hero or companion landed a hit, then
 * makes either a luck-based bonus drop or a loot table roll. With the ASSIST_BOOSTLOOT assist, an
 * empty roll is retried once, and two assist items get an extra chance to drop if the roll didn't
 * include them. MarkWasHit records who hit the enemy, and a RESET_ENEMY event clears the hero-kill
 * flag.
 */
using NaughtyAttributes;
using UnityEngine;

public class BonusLootDropper : MonoBehaviour
{
	public const float ASSIST_1_GUARANTEE_CHANCE = 0.1f;

	public const float ASSIST_2_GUARANTEE_CHANCE = 0.075f;

	public bool AwardsXp = true;

	public int Level = 1;

	public int XPWorth = 50;

	public float XpAwardDelay;

	public bool CanSpawnBonusLoot = true;

	public LootTable LootTable;

	public GameObject BonusLootDrop;

	public pickup AssistLoot1;

	public pickup AssistLoot2;

	public bool OverrideXPositionOffset;

	/// <summary>
	/// ShowIf hides these offsets in the inspector unless OverrideXPositionOffset is set.
	/// </summary>
	[ShowIf("OverrideXPositionOffset")]
	public float MinXPosOffset = -0.125f;

	[ShowIf("OverrideXPositionOffset")]
	public float MaxXPosOffset = 0.125f;

	private bool _downedByHero;

	private bool _hitByHeroOrCompanion;

	private const float CHANCE_TO_DROP_BONUS_LOOT = 0.05f;

	public bool HitByHeroOrCompanion => _hitByHeroOrCompanion;

	public bool DownedByHero => _downedByHero;

	private void Awake()
	{
		EventNotifier component = GetComponent<EventNotifier>();
		if (component != null)
		{
			component.Listen("RESET_ENEMY", this, onEnemyReset);
		}
	}

	public void MarkWasHit(string attackerTag)
	{
		// Reflects only the latest hit, so a later non-hero hit clears it; _hitByHeroOrCompanion
		// stays set once any hit is recorded.
		_downedByHero = attackerTag == "heroattack";
		_hitByHeroOrCompanion = true;
	}

	public void SpawnLoot()
	{
		GlobalStats.globstats.killsuntilnexthealth--;
		if (AwardsXp && _hitByHeroOrCompanion)
		{
			GlobalStats.AwardXP(Level, XPWorth, XpAwardDelay);
		}
		// A successful bonus drop replaces the loot table roll entirely.
		if (AttemptBonusDrop())
		{
			return;
		}
		if (!(LootTable == null))
		{
			LootEntry lootEntry = LootTable.RollLoot();
			bool flag = GlobalStats.CheckAssist("ASSIST_BOOSTLOOT");
			if (flag && (lootEntry == null || lootEntry.LootToDrop.Length == 0))
			{
				lootEntry = LootTable.RollLoot();
			}
			bool flag2 = false;
			bool flag3 = false;
			if (lootEntry != null)
			{
				int i = 0;
				for (int num = lootEntry.LootToDrop.Length; i < num; i++)
				{
					LootEntry.Loot loot = lootEntry.LootToDrop[i];
					for (int j = 0; j < loot.NumberToSpawn; j++)
					{
						if (flag)
						{
							// Records whether each assist item already dropped, so the extra
							// chance below is not added on top.
							if (!flag2 && AssistLoot1 != null && loot.LootPrefab == AssistLoot1.gameObject)
							{
								flag2 = true;
							}
							else if (!flag3 && AssistLoot2 != null && loot.LootPrefab == AssistLoot2.gameObject)
							{
								flag3 = true;
							}
						}
						dropLoot(loot.LootPrefab, base.transform.position);
					}
				}
			}
			if (!flag)
			{
				return;
			}
			// An assist item the player has not yet discovered never gets this extra drop.
			if (!flag2 && AssistLoot1 != null && PlayerReference.PlayerScript.Inventory.DiscoveredItem(AssistLoot1.ItemGain.name) && Random.value <= 0.1f)
			{
				dropLoot(AssistLoot1.gameObject, base.transform.position);
			}
			if (!flag3 && AssistLoot2 != null && PlayerReference.PlayerScript.Inventory.DiscoveredItem(AssistLoot2.ItemGain.name) && Random.value <= 0.075f)
			{
				dropLoot(AssistLoot2.gameObject, base.transform.position);
			}
		}
	}

	private void dropLoot(GameObject prefab, Vector3 pos)
	{
		if (OverrideXPositionOffset)
		{
			lootdrop.DropLoot(prefab, base.transform.position, MinXPosOffset, MaxXPosOffset);
		}
		else
		{
			lootdrop.DropLoot(prefab, base.transform.position);
		}
	}

	public bool AttemptBonusDrop()
	{
		// The bonus needs a hero kill, positive luck and a 5% roll. It drops one BonusLootDrop per
		// point of luck and then spends all the luck, so Luck 3 gives three drops and resets to 0.
		if (CanSpawnBonusLoot && _downedByHero && GlobalStats.globstats.HeroStats.Luck > 0 && Random.value <= 0.05f)
		{
			if (BonusLootDrop == null)
			{
				Debug.LogWarning("Bonus loot drop prefab reference on object " + base.gameObject.name + "is null, unable to drop bonus loot!");
			}
			else
			{
				for (int i = 0; i < GlobalStats.globstats.HeroStats.Luck; i++)
				{
					dropLoot(BonusLootDrop, base.transform.position);
				}
				GlobalStats.globstats.HeroStats.Luck = 0;
			}
			return true;
		}
		return false;
	}

	private void onEnemyReset(EventNotifier.Event e)
	{
		// Only the hero-kill flag is cleared; the XP eligibility flag persists.
		_downedByHero = false;
	}
}
