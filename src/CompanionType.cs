/*
 * ScriptableObject describing a companion: lookup key, display name, portrait and HUD sprites, and
 * a maximum stamina that adds a per-upgrade bonus for the current world once save data is loaded.
 */
using UnityEngine;

public class CompanionType : ScriptableObject
{
    public string CompanionKey;
    public string DisplayName;

    [SerializeField]
    private int _maxStamina = 50;
    public int MaxStamina
    {
        get
        {
            // Before save data is loaded, only the serialized base value is returned.
            if (!SaveData.DataLoaded)
                return _maxStamina;
            // Example: base 50, 25 per upgrade and two MaxStamina upgrades recorded for the
            // current world give 50 + 25 * 2 = 100.
            return _maxStamina + MaxStaminaIncreaseByUpgrade * SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.MaxStamina, RoomLoadingManager.GetCurrentWorldName());
        }
    }
    public int MaxStaminaIncreaseByUpgrade = 25;

    public Sprite PortraitSprite;
    public Sprite HUDSprite;
}
