/*
 * Inspection-menu entry for one hero stat: it gives the menu its name and description, hides
 * itself when the companion stat has no companion, and fills its value text from save data when
 * shown. Companion stamina is matched against a companion type collection to show a current/max
 * pair.
 */
using NaughtyAttributes;
using TMPro;
using UnityEngine;

public class StatInspectionElement : InspectionMenuElement
{
	public virtual bool IsXp()
	{
		return false;
	}
	
	public bool IsCompanion()
	{
		return Stat == StatType.CompanionStamina;
	}
	
	public override InspectionMenu.ElementInfo GetElementInfo()
	{
		return new InspectionMenu.ElementInfo(StatName, StatDescription);
	}

	public override bool IsValid()
	{
		switch (Stat)
		{
			case StatType.CompanionStamina:
				// The companion stamina entry is valid only while a companion key is set.
				return !SaveData.HeroStats.CompanionKey.IsEmpty();
			default:
				return true;
		}
	}
	
	public override void Show()
	{
		base.Show();
		if (ValueText != null)
		{
			ValueText.text = getValue();
		}
	}
	
	private string getValue()
	{
		switch (Stat)
		{
			case StatType.Level:
				return SaveData.HeroStats.Level + "";
			case StatType.Gold:
				return SaveData.HeroStats.GetGoldForWorld(RoomLoadingManager.GetCurrentWorldName()) + "";
			case StatType.Health:
				return SaveData.HeroStats.CurrentLife + "/" + SaveData.HeroStats.MaxLife;
			case StatType.Strength:
				return SaveData.HeroStats.Strength + "";
			case StatType.Defense:
				return SaveData.HeroStats.Defense + "";
			case StatType.Awareness:
				return SaveData.HeroStats.Awareness+ "";
			case StatType.CompanionStamina:
				return getCompanionStamina();
			case StatType.Xp:
				return SaveData.HeroStats.XP + "";
			default:
				return SaveData.HeroStats.Level + "";
		}
	}
	
	private string getCompanionStamina()
	{
		if (CompanionData == null)
		{
			Debug.LogError("No companion data on Companion Stamina stat inspection element " + gameObject.name);
			return "";
		}
		for (int i = 0; i < CompanionData.CompanionTypes.Length; i++)
		{
			if (CompanionData.CompanionTypes[i].CompanionKey == SaveData.HeroStats.CompanionKey)
			{
				int maxStamina = CompanionData.CompanionTypes[i].MaxStamina;
				// Stamina is clamped to the matched type's maximum; e.g. 12 with max 10 shows
				// "10/10".
				return Mathf.Clamp(SaveData.HeroStats.CompanionStamina, 0, maxStamina) + "/" + maxStamina;
			}
		}
		// With no matching companion type, the raw stamina is shown without a maximum.
		return SaveData.HeroStats.CompanionStamina + "";
	}
	
	/// <summary>
	/// HideIf/ShowIf only affect the inspector: the value text is hidden for XP elements, and the
	/// collection appears only for companion stamina.
	/// </summary>
	[HideIf("IsXp")]
	public TMP_Text ValueText;
	public StatType Stat;
	public string StatName;
	public string StatDescription;
	[ShowIf("IsCompanion")]
	public CompanionTypeCollection CompanionData;
	public enum StatType
	{
		Level,
		Gold,
		Health,
		Strength,
		Defense,
		Awareness,
		CompanionStamina,
		Xp
	}
}
