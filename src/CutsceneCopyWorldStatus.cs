/*
 * Overwrites the target world's gold, per-item quantities and per-category upgrade counts with the
 * origin world's values, each part switched on by its own flag. A target value that has no origin
 * counterpart is left as it is, and nothing runs before save data is loaded.
 */
using UnityEngine;


/// <summary>
/// Meant to be run on when loading into a fresh world as the complement of porting
/// out of one. This avoids the player being "double-rewarded" for any special upgrades
/// by preserving the gold/items/upgrades from the original world into the next
/// </summary>
public class CutsceneCopyWorldStatus : CutsceneBehavior
{
    public string OriginWorldName = "FinalDungeon";
    public string TargetWorldName = "FinalEscape";

    public bool CopyGold = true;
    public bool CopyItems = true;
    public bool CopyUpgrades = true;


    public override void RunStep()
    {
        if (!SaveData.DataLoaded)
            return;

        // The three copies touch separate dictionaries, so their order does not matter.
        if (CopyGold)
            copyGold();

        if (CopyItems)
            copyItems();

        if (CopyUpgrades)
            copyUpgrades();
    }


    private void copyGold()
    {
        int savedGold;
        var goldDict = SaveData.HeroStats.GoldByWorld;

        // The copy happens only when the origin has a value; the target entry is replaced if
        // present and added if not.
        if (goldDict.TryGetValue(OriginWorldName, out savedGold))
        {
            if (goldDict.ContainsKey(TargetWorldName))
                goldDict[TargetWorldName] = savedGold;
            else
                goldDict.Add(TargetWorldName, savedGold);
        }
    }

    private void copyItems()
    {
        var allItems = SaveData.Inventory.Items;
        
        // Only the inner per-world dictionaries change; the item dictionary being enumerated gets
        // no keys added or removed.
        foreach (var key in allItems.Keys)
        {
            var quantByWorld = allItems[key].QuantityByWorld;
            int savedQuantity;

            if (quantByWorld.TryGetValue(OriginWorldName, out savedQuantity))
            {
                if (quantByWorld.ContainsKey(TargetWorldName))
                    quantByWorld[TargetWorldName] = savedQuantity;
                else
                    quantByWorld.Add(TargetWorldName, savedQuantity);
            }
        }
    }

    private void copyUpgrades()
    {
        var allUpgradeCountDicts = SaveData.HeroStats.NumUpgrades;
        
        // Each upgrade category holds its own per-world count dictionary, which is copied the same
        // way as gold.
        foreach (var key in allUpgradeCountDicts.Keys)
        {
            var countDict = allUpgradeCountDicts[key];
            int savedCount;

            if (countDict.TryGetValue(OriginWorldName, out savedCount))
            {
                if (countDict.ContainsKey(TargetWorldName))
                    countDict[TargetWorldName] = savedCount;
                else
                    countDict.Add(TargetWorldName, savedCount);
            }
        }
    }
}
