/*
 * Builds a save file by hand from inspector data. Plain save fields are set directly on
 * DataFields, and each dictionary-valued save field is filled from one of the entry arrays, which
 * the Unity inspector can edit. GenerateSaveOnDisk rebuilds each of those dictionaries, gives
 * every level the same gold and empties the world map data. It then writes DataFields under
 * generatedsaves, using this asset's name.
 */
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scriptable object that is setup to generate a save data. It contains references to all the keys and values that need to be saved. This is a gamedev debug tool.
/// </summary>
[CreateAssetMenu(fileName = "New Generated Save Data", menuName = "Generated Save Data")]
public class GeneratedSaveData : ScriptableObject
{
    #region Serial Data Structures
    //data structures that contain data that can be serialized via the unity inspector. These are put into dictionaries before being set as save data.

    [Serializable]
    public class BoolEntry
    {
        public string Key;
        public bool Value;
    }

    /// <summary>
    /// WorldKey picks the outer dictionary and Key the entity within that world, so the same Key
    /// may repeat across different worlds.
    /// </summary>
    [Serializable]
    public class EntityEntry
    {
        public string WorldKey;
        public string Key;
        public SaveData.EntityModel EntityState;
    }

    [Serializable]
    public class DataCountEntry
    {
        public SaveData.DataCountType Key;
        public int Count;
    }

    [Serializable]
    public class ItemMaxQuantityEntry
    {
        public ItemType.CarryCategory Key;
        public int MaxQuantity;
    }

    /// <summary>
    /// Nested so that each upgrade category carries its own per-world upgrade counts.
    /// </summary>
    [Serializable]
    public class UpgradeCountEntry
    {
        public UpgradeType.UpgradeCategory Key;
        public UpgradeWorldEntry[] UpgradesByWorld;
    }

    [Serializable]
    public class UpgradeWorldEntry
    {
        public string WorldKey;
        public int NumUpgrades;
    }

    [Serializable]
    public class ItemModelEntry
    {
        public string Key;
        public SaveData.ItemStatsModel ItemData;
    }
    #endregion Serial Data Structures

    public SaveData.DiskData DataFields;

    //inventory/progression
    public int GoldForAllWorlds;

    //complicated fields
    public BoolEntry[] GlobalSwitches;
    public BoolEntry[] DeathPersistentKeys;
    public EntityEntry[] EntityStates;
    public DataCountEntry[] DataCounts;
    public ItemModelEntry[] Inventory;
    public ItemMaxQuantityEntry[] MaxQuantities;
    public UpgradeCountEntry[] UpgradeCounts;

    /// <summary>
    /// NaughtyAttributes draws this method as an inspector button; it reads the Length of every
    /// array below, so a null array throws.
    /// </summary>
    [Button("Generate Save On Disk")]
    public void GenerateSaveOnDisk()
    {
        SaveData.DiskData data = DataFields;
        data.HeroData.CurrentLife = data.HeroData.MaxLife;

        // Each dictionary is replaced, not merged, and Dictionary.Add throws on a repeated key, so
        // a duplicate Key in any array stops generation before the file is written.
        DataFields.GlobalSwitches = new Dictionary<string, bool>();
        for (int i = 0; i < GlobalSwitches.Length; i++)
        {
            DataFields.GlobalSwitches.Add(GlobalSwitches[i].Key, GlobalSwitches[i].Value);
        }

        DataFields.DeathPersistentKeys = new Dictionary<string, bool>();
        for (int i = 0; i < DeathPersistentKeys.Length; i++)
        {
            DataFields.DeathPersistentKeys.Add(DeathPersistentKeys[i].Key, DeathPersistentKeys[i].Value);
        }

        //populates outer dict for each key and sets up subsequent inner dicts to hold entity states by key.
        DataFields.EntityStates = new Dictionary<string, Dictionary<string, SaveData.EntityModel>>();
        for (int i = 0; i < EntityStates.Length; i++)
        {
            // Creates a world's inner dictionary the first time that world appears; e.g. entries
            // (W1,a), (W1,b), (W2,a) yield {W1:{a,b}, W2:{a}}, while a repeated (world, key) pair
            // throws.
            if(!DataFields.EntityStates.ContainsKey(EntityStates[i].WorldKey))
            {
                DataFields.EntityStates.Add(EntityStates[i].WorldKey, new Dictionary<string, SaveData.EntityModel>());
            }
            DataFields.EntityStates[EntityStates[i].WorldKey].Add(EntityStates[i].Key, EntityStates[i].EntityState);
        }

        DataFields.DataCounts = new Dictionary<SaveData.DataCountType, int>();
        for (int i = 0; i < DataCounts.Length; i++)
        {
            DataFields.DataCounts.Add(DataCounts[i].Key, DataCounts[i].Count);
        }

        // Only Items is replaced here, so DataFields.Inventory must already exist; the same holds
        // for HeroData in the blocks below.
        DataFields.Inventory.Items = new Dictionary<string, SaveData.ItemStatsModel>();
        for (int i = 0; i < Inventory.Length; i++)
        {
            DataFields.Inventory.Items.Add(Inventory[i].Key, Inventory[i].ItemData);
        }

        DataFields.HeroData.MaxQuantity = new Dictionary<ItemType.CarryCategory, int>();
        for (int i = 0; i < MaxQuantities.Length; i++)
        {
            DataFields.HeroData.MaxQuantity.Add(MaxQuantities[i].Key, MaxQuantities[i].MaxQuantity);
        }

        DataFields.HeroData.NumUpgrades = new Dictionary<UpgradeType.UpgradeCategory, Dictionary<string, int>>();
        for (int i = 0; i < UpgradeCounts.Length; i++)
        {
            // A fresh inner map per category; e.g. a category with worlds X:2 and Y:1 becomes
            // {X:2, Y:1}, and a repeated category, or a repeated world within one category,
            // throws.
            Dictionary<string, int> categoryDict = new Dictionary<string, int>();

            UpgradeCountEntry entry = UpgradeCounts[i];
            for (int j = 0; j < entry.UpgradesByWorld.Length; j++)
            {
                categoryDict.Add(entry.UpgradesByWorld[j].WorldKey, entry.UpgradesByWorld[j].NumUpgrades);
            }

            DataFields.HeroData.NumUpgrades.Add(UpgradeCounts[i].Key, categoryDict);
        }

        DataFields.HeroData.GoldByWorld = new Dictionary<string, int>();
        string[] allLevels = LevelEditorHelper.MapNameValues();
        foreach (var t in allLevels)
        {
            // Indexer assignment, so a repeated level name overwrites instead of throwing; every
            // level ends up with the same GoldForAllWorlds.
            DataFields.HeroData.GoldByWorld[t] = GoldForAllWorlds;
        }

        // World map data is always reset to empty; no inspector field feeds it.
        DataFields.WorldMapData = new Dictionary<string, Dictionary<int, SaveData.MapCoordModel>>();

        // Runs before Save so the target folder exists; e.g. an asset named LateGame is written to
        // generatedsaves/LateGame.dat.
        DiskDataHandler.GuaranteeDirectoryExists("generatedsaves/");

        DiskDataHandler.Save("generatedsaves/" + name + ".dat", DataFields);
    }
}
