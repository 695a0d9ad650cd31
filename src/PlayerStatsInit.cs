using UnityEngine;

// Token: 0x02000203 RID: 515
public class PlayerStatsInit : MonoBehaviour
{
	// Token: 0x06001372 RID: 4978 RVA: 0x00040550 File Offset: 0x0003E750
	public static void ApplyUpgrades(GameObject[] upgrades)
	{
		// Adds 20 of each pickup's item, its gold if positive and its upgrade; entries with no
		// pickup are skipped.
		for (int i = 0; i < upgrades.Length; i++)
		{
			pickup component = upgrades[i].GetComponent<pickup>();
			if (!(component == null))
			{
				ItemType itemGain = component.ItemGain;
				if (itemGain != null)
				{
					PlayerReference.PlayerScript.Inventory.AcquireItem(itemGain.name, 20, false);
				}
				if (component.value > 0)
				{
					GlobalStats.ChangeGold(component.value, false);
				}
				UpgradeType upgrade = component.Upgrade;
				if (upgrade != null)
				{
					ShopData.ApplyUpgrade(upgrade, false);
				}
			}
		}
		// Done after all upgrades so life is filled to any raised MaxLife.
		GlobalStats.globstats.HeroStats.CurrentLife = GlobalStats.globstats.HeroStats.MaxLife;
	}

	// Token: 0x0400DE09 RID: 56841
	public int Gold;

	// Token: 0x0400DE0A RID: 56842
	public int Age;

	// Token: 0x0400DE0B RID: 56843
	public int Level = 1;

	// Token: 0x0400DE0C RID: 56844
	public float StrengthPerLevel = 3f;

	// Token: 0x0400DE0D RID: 56845
	public float DefensePerLevel = 3f;

	// Token: 0x0400DE0E RID: 56846
	public float AwarenessPerLevel = 3f;

	// Token: 0x0400DE0F RID: 56847
	public UpgradeType[] Upgrades;

	// Token: 0x0400DE10 RID: 56848
	public PlayerStatsInit.ItemTypeQuantity[] Items;

	// Token: 0x0400DE11 RID: 56849
	public string[] GlobalSwitchesToEnable;

	// Token: 0x0400DE12 RID: 56850
	public static bool DID_INIT;

	// Token: 0x0200024D RID: 589
	[System.Serializable]
	public class ItemTypeQuantity
	{
		// Token: 0x0400E3D6 RID: 58326
		public ItemType Item;

		// Token: 0x0400E3D7 RID: 58327
		public int Quantity;
	}
}
