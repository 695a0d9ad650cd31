using UnityEngine;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.Serialization;

public static class SaveData
{
    /// <summary>
    /// Debug: Keep this true, while we're not using real save slot select menu.
    /// Debug: Set to false to use debug scene setups.
    /// </summary>
    public const bool USE_DEMO_SAVE_SLOT = true;

    public const string DEBUG_SLOT_NAME = "debug";
    public const string DEMO_SLOT_NAME = "demo";
    public const string DATA_PATH = "saveslots/";
    public const string BACKUP_DATA_PATH = "savebackups/";
    public const string GENERATED_DATA_PATH = "generatedsaves/";
    public const string FILE_SUFFIX = ".dat";
    public const string FILE_SUFFIX_NO_DOT = "dat";

    /// <summary>
    /// Used only as a capacity hint for per-world dictionaries.
    /// </summary>
    public const int NUM_WORLDS = 2; // local and remote
    public const int MAX_GOLD = 99999;
    public const int LEVELUP_STAT_INCREASE = 3;

    // fixed-size information to skip when searching for save files

    /// <summary>
    /// Represents the size of data skipped at the beginning of a save file (for metadata retrieval).
    /// </summary>
    public const int DATA_INDEX = 21;
    /// <summary>
    /// Represents the size of data read from a save file (for metadata retrieval).
    /// </summary>
    public const int DATA_SIZE = 262;
    /// <summary>
    /// Number of autosaves between backup copies. A counter reaching it creates a backup and resets
    /// to 0.
    /// </summary>
    public const int BACKUP_AUTOSAVE_INTERVAL = 3;

    #region Vars

    /// <summary>
    /// Null means no slot is loaded. Most members below read it without a check and will throw
    /// until a load has happened.
    /// </summary>
    private static DiskData _loadedDiskData = null;

    private static Task _asyncSavingTask;

    /// <summary>
    /// Real-time tick mark from which unsaved play time is measured. It is not persisted, and it is
    /// reset on load.
    /// </summary>
    private static long _gameplayStartTicks = 0;
    /// <summary>
    /// Counts autosaves since the last backup. It is kept in memory only, so it restarts at 0 each
    /// run.
    /// </summary>
    private static int _autosaveBackupInterval = 0;

    #endregion

    #region Properties

    /// <summary>
    /// Gets a value indicating whether this <see cref="SaveData"/> game data has been loaded.
    /// </summary>
    public static bool DataLoaded { get { return _loadedDiskData != null; } }
    /// <summary>
    /// Gets the name of the loaded save slot.
    /// </summary>
    /// <value>The name of the loaded save slot.</value>
    public static string LoadedSaveSlotName { get { return _loadedDiskData.SaveSlotName; } }
    /// <summary>
    /// Gets or sets the name of the current room.
    /// </summary>
    /// <value>The name of the current room.</value>
    public static string CurrentRoomName { get { return _loadedDiskData.CurrentRoomName; } set { _loadedDiskData.CurrentRoomName = value; } }
    /// <summary>
    /// Gets or sets the name of the current world.
    /// </summary>
    /// <value>The name of the current world.</value>
    public static string CurrentWorldName { get { return _loadedDiskData.CurrentWorldName; } set { _loadedDiskData.CurrentWorldName = value; } }
    /// <summary>
    /// Gets the name of the current checkpoint.
    /// </summary>
    /// <value>The name of the current checkpoint.</value>
    public static string CheckpointName { get { return _loadedDiskData.CheckpointName; } }
    /// <summary>
    /// Gets the hero stats.
    /// </summary>
    /// <value>The hero stats.</value>
    public static HeroStatsModel HeroStats { get { return _loadedDiskData.HeroData; } }
    /// <summary>
    /// Gets the global switches.
    /// </summary>
    /// <value>The global switches.</value>
    public static Dictionary<string, bool> GlobalSwitches { get { return _loadedDiskData.GlobalSwitches; } }
    /// <summary>
    /// Gets the keys to objects and switches which should not reset after the player is killed.
    /// </summary>
    /// <value>The keys to objects and switches which should not reset after the player is killed.</value>
    public static Dictionary<string, bool> DeathPersistentKeys { get { return _loadedDiskData.DeathPersistentKeys; } }
    /// <summary>
    /// Gets the tally of defeated enemies, mapped by enemy entry name.
    /// </summary>
    /// <value>The tally of defeated enemies.</value>
    public static Dictionary<string, int> KillCounts { get { return _loadedDiskData.KillCounts; } }
    public static Dictionary<string, int> KilledByEnemyCounts { get { return _loadedDiskData.KilledByEnemyCounts; } }
    /// <summary>
    /// Gets the list of manually unlocked lore items.
    /// </summary>
    /// <value>The list of unlocked lore items.</value>
    public static List<string> UnlockedLoreItems { get { return _loadedDiskData.UnlockedLoreItems; } }
    /// <summary>
    /// Gets the list of completed cutscene keys.
    /// </summary>
    /// <value>The list of completed cutscene keys.</value>
    public static List<string> CompletedCutscenes { get { return _loadedDiskData.CompletedCutscenes; } }
    /// <summary>
    /// Gets the inventory.
    /// </summary>
    /// <value>The inventory.</value>
    public static InventoryModel Inventory { get { return _loadedDiskData.Inventory; } }

    #endregion

    #region Methods

    /// <summary>
    /// Gets a MapCoordModel by performing a lookup at the specified coordinates.
    /// </summary>
    /// <returns>The map coordinate model at the given index.</returns>
    /// <param name="x">The x coordinate on the map.</param>
    /// <param name="y">The y coordinate on the map.</param>
    public static MapCoordModel GetMapCoordModel(string worldName, int x, int y)
    {
        if (!_loadedDiskData.WorldMapData.ContainsKey(worldName))
            return null;
        Dictionary<int, MapCoordModel> currWorld = _loadedDiskData.WorldMapData[worldName];
        // Packs a coordinate into one int key as x * 512 + y, so (3, 5) becomes 1541. Keys stay
        // unique only while y is 0 to 511. AddMapCoordModel must use the same formula or lookups
        // will miss.
        int lookupIndex = (x * 512) + y;
        if (currWorld.ContainsKey(lookupIndex))
            return currWorld[lookupIndex];
        return null;
    }
    /// <summary>
    /// Adds a MapCoordModel to the collection of models in the current save slot.
    /// </summary>
    /// <param name="model">The model being added.</param>
    public static void AddMapCoordModel(string worldName, MapCoordModel model)
    {
        if (!_loadedDiskData.WorldMapData.ContainsKey(worldName))
            _loadedDiskData.WorldMapData.Add(worldName, new Dictionary<int, MapCoordModel>());
        Dictionary<int, MapCoordModel> currWorld = _loadedDiskData.WorldMapData[worldName];
        // Same x * 512 + y key as GetMapCoordModel, so both must change together. An existing
        // entry at that key is replaced, not duplicated.
        int lookupIndex = (model.Position.X * 512) + model.Position.Y;
        if (!currWorld.ContainsKey(lookupIndex))
            currWorld.Add(lookupIndex, model);
        else
            currWorld[lookupIndex] = model;
    }
    /// <summary>
    /// Gets all map coordinate values in the current save slot.
    /// </summary>
    /// <returns>The all map coordinate values.</returns>
    public static Dictionary<int, MapCoordModel>.ValueCollection GetAllMapCoordValues(string worldName)
    {
        if (!_loadedDiskData.WorldMapData.ContainsKey(worldName))
            return null;
        // Returns the live value collection, so changes to the map show through it, and adding to
        // this world while enumerating will throw.
        return _loadedDiskData.WorldMapData[worldName].Values;
    }
    public static Dictionary<string, EntityModel> GetEntityStatesForWorld(string worldName)
    {
        // Creates an empty map on first request, so callers always get a dictionary they can write
        // to.
        if (!_loadedDiskData.EntityStates.ContainsKey(worldName))
            _loadedDiskData.EntityStates.Add(worldName, new Dictionary<string, EntityModel>());
        return _loadedDiskData.EntityStates[worldName];
    }
    public static int GetTotalUpgradeCount(UpgradeType.UpgradeCategory upgrade)
    {
        if (!_loadedDiskData.HeroData.NumUpgrades.ContainsKey(upgrade))
            return 0;
        int count = 0;
        var upgradesById = _loadedDiskData.HeroData.NumUpgrades[upgrade];
        // Sums counts across every world key, including the world-invariant one.
        foreach (var id in upgradesById.Keys)
            count += upgradesById[id];
        return count;
    }
    public static int GetUpgradeCountForWorld(UpgradeType.UpgradeCategory upgrade, string worldName)
    {
        Dictionary<string, int> upgrades;
        if (!_loadedDiskData.HeroData.NumUpgrades.TryGetValue(upgrade, out upgrades))
            return 0;
        int foundUpgrades = 0;
        int result;
        if (upgrades.TryGetValue(worldName, out result))
            foundUpgrades += result;
        // World-invariant upgrades count in every world, so they are added on top of the world's
        // own count.
        if (upgrades.TryGetValue(WORLD_INVARIANT_KEY, out result))
            foundUpgrades += result;
        return foundUpgrades;
    }
    public static void AddWorldInvariantUpgrade(UpgradeType.UpgradeCategory upgrade) { addUpgradeHelper(upgrade, WORLD_INVARIANT_KEY); }
    public static void AddUpgradeForWorld(UpgradeType.UpgradeCategory upgrade, string worldName) { addUpgradeHelper(upgrade, worldName); }
    public static void RemoveWorldInvariantUpgrades(UpgradeType.UpgradeCategory upgrade, int numToRemove) { removeUpgradesHelper(upgrade, numToRemove, WORLD_INVARIANT_KEY); }
    public static void RemoveUpgradesForWorld(UpgradeType.UpgradeCategory upgrade, int numToRemove, string worldName) { removeUpgradesHelper(upgrade, numToRemove, worldName); }
    public static int GetDataCount(DataCountType countType, int defaultCount = 0)
    {
        // A missing entry returns the caller's default and does not store it.
        if (!_loadedDiskData.DataCounts.ContainsKey(countType))
            return defaultCount;
        return _loadedDiskData.DataCounts[countType];
    }
    public static void SetDataCount(DataCountType countType, int count)
    {
        if (!_loadedDiskData.DataCounts.ContainsKey(countType))
            _loadedDiskData.DataCounts.Add(countType, count);
        else
            _loadedDiskData.DataCounts[countType] = count;
    }

    /// <summary>
    /// Increments the tally for the given enemy type killed, in the current save slot.
    /// </summary>
    public static void LogEnemyTypeKilled(EnemyType _enemyType)
    {
        int killCount = 0;
        // TryGetValue leaves killCount at 0 when the enemy has no entry, which counts as a first
        // kill.
        KillCounts.TryGetValue(_enemyType.entryName, out killCount);
        // The lore unlock event fires only on the first recorded kill of a type.
        if (killCount == 0)
            GlobalEvents.SendEvent(new ScrollTitle.ShowLoreUnlockEvent(_enemyType.entryName), false);
        KillCounts[_enemyType.entryName] = killCount + 1;
    }
    /// <summary>
    /// Loads the data found in a save slot.
    /// </summary>
    /// <param name="slotName">The name of the save file.</param>
    /// <param name="retainPersistentData">Whether or not to retain persistent data from the current run (if it currently loaded).</param>
    /// <param name="newGameHeroSkin">The initial physical appearance for starting a brand new save file.</param>
    public static void LoadFromDisk(string slotName, bool retainPersistentData, string newGameHeroSkin)
    {
        // A background autosave may still be writing the current data, so it must finish before
        // _loadedDiskData is replaced.
        WaitForAsyncSaveToComplete();

        PersistentHeroStatsModel oldPersistentStats = null;
        // also copy the world-persistent data (the grid map)
        WorldMapGrid oldGrid = null;
        Dictionary<string, bool> oldDeathPersistentKeys = null;
        Dictionary<string, int> oldKillCounts = null;
        Dictionary<string, int> oldKilledByEnemyCounts = null;
        List<string> oldLoreItems = null;
        long oldGameplayTicks = 0;
        // Progress is carried over only when data is already loaded and the target is either the
        // same slot or the shared "AUTO" autosave. Loading a different named slot always starts
        // from that file's own values.
        retainPersistentData = retainPersistentData && DataLoaded && (LoadedSaveSlotName == slotName || slotName == "AUTO");
        if (retainPersistentData)
        {
            // Folds the time since the last mark into GameplayTicks before it is copied. Otherwise
            // that stretch of play would be lost when the file's value is replaced.
            updateGameplayTime();
            oldGameplayTicks = _loadedDiskData.GameplayTicks;
            // These references are captured before _loadedDiskData is replaced. They are then put
            // back over whatever the file held, so values from this run win over the saved ones.
            oldPersistentStats = HeroStats.PersistentStats;
            oldDeathPersistentKeys = DeathPersistentKeys;
            oldKillCounts = KillCounts;
            oldKilledByEnemyCounts = KilledByEnemyCounts;
            oldLoreItems = UnlockedLoreItems;
            if (GlobalStats.globstats != null)
                oldGrid = GlobalStats.globstats.WorldMapData;
        }

        string path = DATA_PATH + slotName + FILE_SUFFIX;
        if (DiskDataHandler.FileExists(path))
        {
            // Load from the file saved to disk.
            bool loadSuccess;
            // The load reports failure through loadSuccess, and the else branch below only runs
            // when it succeeded.
            _loadedDiskData = DiskDataHandler.Load<DiskData>(path, out loadSuccess);
            if (!loadSuccess)
            {
                Debug.LogError("Failed to load save data located at '" + path + "', possible that the save data format has changed and all old saves should be wiped.");
                // Generate initial save data, in case the loaded data was deserialized incorrectly.
                _loadedDiskData = loadInitialSaveData(newGameHeroSkin);
                _loadedDiskData.SaveSlotName = slotName;
            }
            else
            {
                // Check for data fields that may not be present in save if something went wrong, or if the old data is actually from an older version of the game.
                validateDiskDataFields(_loadedDiskData);
            }
        }
        else
        {
            // Generate initial save data, if there was nothing to actually load.
            _loadedDiskData = loadInitialSaveData(newGameHeroSkin);
            _loadedDiskData.SaveSlotName = slotName;
        }
        // reapply the retained persistent data to the DiskData
        if (retainPersistentData)
        {
            _loadedDiskData.HeroData.PersistentStats = oldPersistentStats;
            _loadedDiskData.DeathPersistentKeys = oldDeathPersistentKeys;
            _loadedDiskData.KillCounts = oldKillCounts;
            _loadedDiskData.KilledByEnemyCounts = oldKilledByEnemyCounts;
            _loadedDiskData.UnlockedLoreItems = oldLoreItems;
            // Make sure to update the timestamp of the save so the player knows this slot is still more recent.
            _loadedDiskData.TimestampTicks = System.DateTime.Now.Ticks;
            _loadedDiskData.GameplayTicks = oldGameplayTicks;
            // The old grid is only available when GlobalStats.globstats existed at capture time.
            if (oldGrid != null)
                oldGrid.SaveExploredPrevLifeValues();
        }
        // Restarts the session clock after loading, so time spent loading or in menus before this
        // point is not counted.
        _gameplayStartTicks = System.DateTime.Now.Ticks;
        if (retainPersistentData)
            ExclusiveAutosaveToDisk(false, _loadedDiskData.CheckpointName, null);
    }

    /// <summary>
    /// Saves the currently loaded data to disk to the given save file, or the save file it was loaded from if none is specified.
    /// </summary>
    /// <param name="overrideSaveName">The name of the save file to tag this saved data with.</param>
    public static void SaveToDisk(string overrideSaveName = null)
    {
        // Saving while a background save still holds the same object could interleave two writes,
        // so any pending one is finished first.
        WaitForAsyncSaveToComplete();

        bool overrideSaveSlot = !StringExtensions.IsEmpty(overrideSaveName);
        // The debug slot is never written to disk, whether it is named by the override or is the
        // loaded slot.
        if ((overrideSaveSlot && overrideSaveName == DEBUG_SLOT_NAME) || (!overrideSaveSlot && _loadedDiskData.SaveSlotName == DEBUG_SLOT_NAME))
            return;

        // An override renames the loaded slot, so later saves without an override also go to the
        // new name.
        if (overrideSaveSlot)
            _loadedDiskData.SaveSlotName = overrideSaveName;

        updateGameplayTime();
        DiskDataHandler.GuaranteeDirectoryExists(DATA_PATH);

        // Pulls map, cutscene and entity state into _loadedDiskData and stamps the time. It must
        // run before the writes below.
        GatherMiscSaveData();
        _loadedDiskData.CheckpointName = ""; // Saves should never contain a checkpoint, only autosaves should
        DiskDataHandler.Save(DATA_PATH + _loadedDiskData.SaveSlotName + FILE_SUFFIX, _loadedDiskData);
        // Every manual save also refreshes the "AUTO" file, so the autosave is never older than
        // the last manual save.
        DiskDataHandler.Save(DATA_PATH + "AUTO" + FILE_SUFFIX, _loadedDiskData);
    }

    /// <summary>
    /// Saves the currently loaded data to disk file only as a way to restart from the last checkpoint.
    /// </summary>
    public static void ExclusiveAutosaveToDisk(bool async, string checkpointName = null, string overrideSaveName = null)
    {
        WaitForAsyncSaveToComplete();

        // NOTE: Auto-saving writes to only one file in saveslots/ directory.
        _autosaveBackupInterval++;
        if (_autosaveBackupInterval >= BACKUP_AUTOSAVE_INTERVAL)
        {
            _autosaveBackupInterval = 0;
            SaveSlotData.CreateAutosaveBackup();
        }

        bool overrideSaveSlot = !StringExtensions.IsEmpty(overrideSaveName);
        if ((overrideSaveSlot && overrideSaveName == DEBUG_SLOT_NAME) || (!overrideSaveSlot && _loadedDiskData.SaveSlotName == DEBUG_SLOT_NAME))
            return;

        if (overrideSaveSlot)
            _loadedDiskData.SaveSlotName = overrideSaveName;

        updateGameplayTime();
        // A null or empty checkpoint clears any previous one instead of keeping it.
        if (!StringExtensions.IsEmpty(checkpointName))
            _loadedDiskData.CheckpointName = checkpointName;
        else
            _loadedDiskData.CheckpointName = "";

        DiskDataHandler.GuaranteeDirectoryExists(DATA_PATH);

        // In async mode the task is stored, and every later save or load waits on it first.
        // Mutating _loadedDiskData before then can race with the write.
        if (!async)
            DiskDataHandler.Save(DATA_PATH + "AUTO" + FILE_SUFFIX, _loadedDiskData);
        else
            _asyncSavingTask = DiskDataHandler.SaveAsync(DATA_PATH + "AUTO" + FILE_SUFFIX, _loadedDiskData);
    }

    /// <summary>
    /// Gathers up residual data across the game (often from singletons) and stores them as needed in the save.
    /// </summary>
    public static void GatherMiscSaveData()
    {
        if (GlobalStats.globstats != null)
        {
            // Store the set of completed cutscenes from GlobalStats.
            GlobalStats.globstats.SaveCompletedCutsceneData();
            // Store the current state of the map.
            if (GlobalStats.globstats.WorldMapData != null)
                GlobalStats.globstats.WorldMapData.SaveWorldMapData();
        }
        EntityTracker.SaveEntityData();
        _loadedDiskData.TimestampTicks = System.DateTime.Now.Ticks;
    }
    /// <summary>
    /// Wipes the memory of the loaded data. This does not affect what has previously been saved to disk.
    /// </summary>
    public static void WipeLoadedData()
    {
        _loadedDiskData = null;
    }
    /// <summary>
    /// Erases the save slot, deleting the file off disk.
    /// </summary>
    /// <param name="slotName">The name of the save file.</param>
    public static void EraseSaveSlot(string slotName)
    {
        // Only the slot file is removed. A loaded copy in memory and the "AUTO" file stay.
        DiskDataHandler.Erase(DATA_PATH + slotName + FILE_SUFFIX);
    }
    /// <summary>
    /// Copys the save slot and writes it back out into another file at the given name.
    /// </summary>
    /// <param name="slotName">The name of the source file.</param>
    /// <param name="targetSlotName">The name of the target file.</param>
    public static void CopySaveSlot(string slotName, string targetSlotName)
    {
        bool success;
        // Copies go through a full load and save rather than a file copy, so the stored slot name
        // is rewritten to the target. A failed load writes nothing.
        var loadedSave = DiskDataHandler.Load<DiskData>(DATA_PATH + slotName + FILE_SUFFIX, out success);
        if (success)
        {
            loadedSave.SaveSlotName = targetSlotName;
            // An existing file at the target name is overwritten.
            DiskDataHandler.Save(DATA_PATH + targetSlotName + FILE_SUFFIX, loadedSave);
        }
    }

    /// <summary>
    /// Waits for the last async operation to complete.
    /// </summary>
    public static void WaitForAsyncSaveToComplete()
    {
        // Blocks the calling thread until the pending write finishes. It does nothing when no task
        // was started or the task is already complete.
        if (_asyncSavingTask != null && !_asyncSavingTask.IsCompleted)
            _asyncSavingTask.Wait();
    }

    /// <summary>
    /// Determines whether this instance is waiting for async save to complete.
    /// </summary>
    /// <returns><c>true</c> if this instance is waiting for async save to complete; otherwise, <c>false</c>.</returns>
    public static bool IsWaitingForAsyncSaveToComplete()
    {
        // Returns the same condition that WaitForAsyncSaveToComplete checks, without blocking.
        return _asyncSavingTask != null && !_asyncSavingTask.IsCompleted;
    }

    /// <summary>
    /// Updates the gameplay timer if we have a save loaded.
    /// </summary>
    public static void UpdateGameplayTime()
    {
        // Without this guard, updateGameplayTime would throw on null data.
        if (!DataLoaded)
            return;
        updateGameplayTime();
    }
    /// <summary>
    /// Mark off and save the time of the start of the last gameplay session.
    /// </summary>
    public static void BringForwardGameplayStartTicks()
    {
        if (!DataLoaded)
            return;
        // Drops the time since the last mark without adding it to GameplayTicks, so that stretch
        // is excluded from play time.
        _gameplayStartTicks = System.DateTime.Now.Ticks;
    }
#endregion

    #region Private

    /// <summary>
    /// Generates the initial save data. Starting values should be populated here.
    /// </summary>
    /// <returns>The initial save data.</returns>
    /// <param name="heroSkin">Hero skin.</param>
    private static DiskData loadInitialSaveData(string heroSkin)
    {
        DiskData saveData = new DiskData();
        saveData.HeroData = new HeroStatsModel();
        saveData.HeroData.PersistentStats = new PersistentHeroStatsModel();
        saveData.HeroData.UpgradeStats = new UpgradeHeroStatsModel();
        // New games start in the first map listed by LevelEditorHelper.
        saveData.CurrentWorldName = LevelEditorHelper.MapNameValues()[0];
        saveData.HeroData.NumHearts = 3;
        saveData.HeroData.PersistentStats.Level = 1;
        saveData.HeroData.PersistentStats.XP = 0;
        saveData.HeroData.PersistentStats.Strength = 100;
        saveData.HeroData.PersistentStats.Defense = 200;
        saveData.HeroData.PersistentStats.Awareness = 0;
        saveData.HeroData.UpgradeStats.Strength = 0;
        saveData.HeroData.UpgradeStats.Defense = 0;
        saveData.HeroData.UpgradeStats.Awareness = 0;
        // MaxLife is Defense * NumHearts, so this must come after the stats and hearts are set
        // above. With assist defense off it is 200 * 3 = 600. With it on, Defense doubles to 400,
        // giving 1200.
        saveData.HeroData.CurrentLife = saveData.HeroData.MaxLife;
        // The capacity hint only presizes the dictionary and does not limit the number of worlds.
        saveData.HeroData.GoldByWorld = new Dictionary<string, int>(SaveData.NUM_WORLDS);
        saveData.HeroData.Age = 0;
        saveData.HeroData.HeroSkin = heroSkin;
        saveData.HeroData.Luck = 0;
        saveData.HeroData.CompanionKey = "";
        saveData.HeroData.CompanionStamina = 0;
        // The capacity matches the four carry categories added just below.
        saveData.HeroData.MaxQuantity = new Dictionary<ItemType.CarryCategory, int>(4); // stone / sticky / stinky / sunfruit
        saveData.HeroData.NumUpgrades = new Dictionary<UpgradeType.UpgradeCategory, Dictionary<string, int>>(32);
        saveData.HeroData.MaxQuantity.Add(ItemType.CarryCategory.Stone, 10);
        saveData.HeroData.MaxQuantity.Add(ItemType.CarryCategory.Sticky, 4);
        saveData.HeroData.MaxQuantity.Add(ItemType.CarryCategory.Stinky, 3);
        saveData.HeroData.MaxQuantity.Add(ItemType.CarryCategory.SunFruit, 4);
        saveData.HeroData.BasePipStrength = 180;
        saveData.HeroData.SelectedPipAura = 2;
        saveData.HeroData.SelectedBerry = 0;
        saveData.Inventory = new InventoryModel();
        saveData.Inventory.Items = new Dictionary<string, ItemStatsModel>();
        saveData.DataCounts = new Dictionary<DataCountType, int>();
        saveData.Inventory.CurrentSelection = 0;
        saveData.GlobalSwitches = new Dictionary<string, bool>();
        saveData.DeathPersistentKeys = new Dictionary<string, bool>();
        saveData.KillCounts = new Dictionary<string, int>();
        saveData.KilledByEnemyCounts = new Dictionary<string, int>();
        saveData.UnlockedLoreItems = new List<string>();
        saveData.CompletedCutscenes = new List<string>();
        saveData.WorldMapData = new Dictionary<string, Dictionary<int, MapCoordModel>>(SaveData.NUM_WORLDS);
        saveData.EntityStates = new Dictionary<string, Dictionary<string, EntityModel>>(SaveData.NUM_WORLDS);
        return saveData;
    }
    /// <summary>
    /// Checks important save data to make sure it isn't null, and if it is assigns new values based on the initial save data.
    /// </summary>
    /// <param name="data">The data to check.</param>
    private static void validateDiskDataFields(DiskData data)
    {
        // A missing world name falls back to the same first map a new game uses.
        if (StringExtensions.IsEmpty(data.CurrentWorldName))
            data.CurrentWorldName = LevelEditorHelper.MapNameValues()[0];
        // Older files may lack EntityStates. An empty per-world map keeps GetEntityStatesForWorld
        // from hitting a null.
        if (_loadedDiskData.EntityStates == null)
            _loadedDiskData.EntityStates = new Dictionary<string, Dictionary<string, EntityModel>>(NUM_WORLDS);
    }
    private static void updateGameplayTime()
    {
        long curTicks = System.DateTime.Now.Ticks;
        // Adds elapsed real time since the last mark, then moves the mark to now so the same span
        // is never counted twice. Changing the system clock shifts this delta.
        _loadedDiskData.GameplayTicks += (curTicks - _gameplayStartTicks);
        _gameplayStartTicks = curTicks;
    }
    private static void addUpgradeHelper(UpgradeType.UpgradeCategory upgrade, string worldKey)
    {
        if (!_loadedDiskData.HeroData.NumUpgrades.ContainsKey(upgrade))
            _loadedDiskData.HeroData.NumUpgrades.Add(upgrade, new Dictionary<string, int>(3));
        Dictionary<string, int> upgradeCountByWorld = _loadedDiskData.HeroData.NumUpgrades[upgrade];
        if (!upgradeCountByWorld.ContainsKey(worldKey))
            upgradeCountByWorld.Add(worldKey, 1);
        else
            ++upgradeCountByWorld[worldKey];
    }
    private static void removeUpgradesHelper(UpgradeType.UpgradeCategory upgrade, int numToRemove, string worldKey)
    {
        if (_loadedDiskData.HeroData.NumUpgrades.ContainsKey(upgrade))
        {
            Dictionary<string, int> upgradeCountByWorld = _loadedDiskData.HeroData.NumUpgrades[upgrade];
            if (upgradeCountByWorld.ContainsKey(worldKey))
            {
                int existingUpgrades = upgradeCountByWorld[worldKey];
                // Counts never go below zero. With 2 stored and 5 removed, the result is 0. A
                // missing category or key is left untouched rather than created.
                upgradeCountByWorld[worldKey] = Mathf.Max(existingUpgrades - numToRemove, 0);
            }
        }
    }

    public static System.TimeSpan GetTotalGameplayTime()
    {
        if (!DataLoaded)
            return System.TimeSpan.Zero;
        // Includes play time not yet folded into GameplayTicks, so the figure is current without
        // changing saved data.
        return new System.TimeSpan(_loadedDiskData.GameplayTicks + (System.DateTime.Now.Ticks - _gameplayStartTicks));
    }
    public static System.TimeSpan GetGameplayTimeUpToRealTime(long realTimeTicks)
    {
        if (!DataLoaded)
            return System.TimeSpan.Zero;
        // Same as GetTotalGameplayTime, but measured up to the given tick value instead of now.
        return new System.TimeSpan(_loadedDiskData.GameplayTicks + (realTimeTicks - _gameplayStartTicks));
    }
    #endregion
    #region Constants/Structures
    /// <summary>
    /// The save data for the common hero stats.
    /// </summary>
    [System.Serializable]
    public class HeroStatsModel
    {
        #region Vars

        /// <summary>
        /// The name of the skin sprite folder (under Heroes/[Name]/sprites).
        /// </summary>
        public string HeroSkin;
        /// <summary>
        /// All persistent hero values (from level-ups).
        /// </summary>
        public PersistentHeroStatsModel PersistentStats;
        /// <summary>
        /// All temporary upgrade bonuses.
        /// </summary>
        public UpgradeHeroStatsModel UpgradeStats;
        /// <summary>
        /// The maximum number of hearts a hero has.
        /// </summary>
        public int NumHearts;
        /// <summary>
        /// How much life the hero has currently.
        /// </summary>
        public int CurrentLife;
        /// <summary>
        /// The amount of gold the player has accumulated per world (local/remote).
        /// </summary>
        public Dictionary<string, int> GoldByWorld;
        /// <summary>
        /// How old the hero has gotten in the game (in room transitions).
        /// </summary>
        public int Age;
        /// <summary>
        /// How much luck the hero has when it comes to rare item drops (temporary upgrades).
        /// </summary>
        public int Luck;
        /// <summary>
        /// The flat damage all attacks get based on upgrades gained.
        /// </summary>
        public int BasePipStrength;
        /// <summary>
        /// The name of the companion companion following the hero. (Empty if none.)
        /// </summary>
        public string CompanionKey;
        /// <summary>
        /// The amount of stamina the companion has.
        /// </summary>
        public int CompanionStamina;
        /// <summary>
        /// The index representing which Pip-Aura is equipped. (0=None, 1=Small, 2=Big)
        /// </summary>
        public int SelectedPipAura = 2;
        /// <summary>
        /// The array of maximum item carry quantities per item type (unlockable).
        /// </summary>
        public Dictionary<ItemType.CarryCategory, int> MaxQuantity;
        /// <summary>
        /// The number of upgrades gained per category, mapped by world key.
        /// </summary>
        public Dictionary<UpgradeType.UpgradeCategory, Dictionary<string, int>> NumUpgrades;
        /// <summary>
        /// The index representing which berry type is used for the Thick Berry ability.
        /// </summary>
        public int SelectedBerry;
        #endregion

        #region Accessors

        /// <summary>
        /// Gets the level, which is not affected by temporary stats.
        /// </summary>
        public int Level { get { return PersistentStats.Level; } }
        /// <summary>
        /// Gets the xp, which is not affected by temporary stats.
        /// </summary>
        public int XP { get { return PersistentStats.XP; } }
        /// <summary>
        /// Gets the strength, accounting for upgrade-based stats.
        /// </summary>
        public int Strength
        {
            get
            {
                // Assist mode doubles the summed stat, so 100 + 20 becomes 240. The flag is read
                // live, so MaxLife and stats change as soon as it is toggled.
                if (GlobalStats.AssistBoostedAttackEnabled) return Mathf.RoundToInt((PersistentStats.Strength + UpgradeStats.Strength) * 2f);
                return PersistentStats.Strength + UpgradeStats.Strength;
            }
        }
        /// <summary>
        /// Gets the defense, accounting for upgrade-based stats.
        /// </summary>
        public int Defense
        {
            get
            {
                // Because MaxLife is derived from this, toggling assist defense also doubles max
                // life without changing CurrentLife.
                if (GlobalStats.AssistBoostedDefenseEnabled) return Mathf.RoundToInt((PersistentStats.Defense + UpgradeStats.Defense) * 2f);
                return PersistentStats.Defense + UpgradeStats.Defense;
            }
        }
        /// <summary>
        /// Gets the awareness, accounting for upgrade-based stats.
        /// </summary>
        public int Awareness { get { return PersistentStats.Awareness + UpgradeStats.Awareness; } }
        /// <summary>
        /// Gets the maximum life the hero has (defense * number of hearts).
        /// </summary>
        public int MaxLife { get { return Defense * NumHearts; } }
        #endregion
        #region Methods

        /// <summary>
        /// Gets the amount of gold the player has accumulated in a specified world (local/remote).
        /// </summary>
        /// <returns>The amount of gold.</returns>
        /// <param name="worldName">The name of the world.</param>
        public int GetGoldForWorld(string worldName)
        {
            if (!GoldByWorld.ContainsKey(worldName))
                return 0;
            return GoldByWorld[worldName];
        }

        /// <summary>
        /// Adds or removes gold from the current count for a given world (local/remote).
        /// </summary>
        /// <returns>The total count of gold per world after the change.</returns>
        /// <param name="worldName">The name of the world.</param>
        /// <param name="modifier">How much to adjust the current balance by.</param>
        public int ModifyGoldForWorld(string worldName, int modifier)
        {
            int val = 0;
            // An unknown world is added at 0 before the change is applied, so spending in a new
            // world leaves it at 0.
            if (!GoldByWorld.ContainsKey(worldName))
                GoldByWorld.Add(worldName, 0);
            else
                val = GoldByWorld[worldName];
            // Gold is clamped to 0 to MAX_GOLD. With 99990 and +50 the balance becomes 99999, and
            // with 30 and -50 it becomes 0. The clamped value is returned, not the requested
            // change.
            val = Mathf.Clamp(val + modifier, 0, MAX_GOLD);
            GoldByWorld[worldName] = val;
            return val;
        }
        #endregion
    }

    /// <summary>
    /// The save data for the hero's normal (persistent) character stats.
    /// </summary>
    [System.Serializable]
    public class PersistentHeroStatsModel
    {
        #region Vars
        /// <summary>
        /// The player's level (indicator of their strength).
        /// </summary>
        public int Level = 1;
        /// <summary>
        /// The amount of xp the player has gotten.
        /// </summary>
        public int XP;
        /// <summary>
        /// How strong the player's attack is.
        /// </summary>
        public int Strength;
        /// <summary>
        /// How strong the player is (affects max life amongst other things).
        /// </summary>
        public int Defense;
        /// <summary>
        /// How aware of the area the player is, affects item reveals.
        /// </summary>
        public int Awareness;
        #endregion
    }

    /// <summary>
    /// The save data for the hero's temporary upgrades.
    /// </summary>
    [System.Serializable]
    public class UpgradeHeroStatsModel
    {
        #region Vars
        /// <summary>
        /// Extra attack strength gained from Sun Fruit.
        /// </summary>
        public int Strength;
        /// <summary>
        /// Extra defense gained from Nasal Berry.
        /// </summary>
        public int Defense;
        /// <summary>
        /// Extra awareness gained from Insight Berry.
        /// </summary>
        public int Awareness;
        #endregion
    }

    /// <summary>
    /// The data representing an item the hero has collected.
    /// </summary>
    [System.Serializable]
    public class ItemStatsModel
    {
        /// <summary>
        /// The type of this item.
        /// </summary>
        public string ItemTypeName;
        /// <summary>
        /// The dictionary of quantities of this item mapped by world (local/remote).
        /// </summary>
        public Dictionary<string, int> QuantityByWorld;
        /// <summary>
        /// Whether or not this item has been found (show in inventory).
        /// </summary>
        public bool HasBeenFound;

        #region Accessors/Methods

        /// <summary>
        /// Gets the quantity of this item in the given world (local/remote).
        /// </summary>
        /// <returns>The quantity of this item.</returns>
        /// <param name="worldName">The name of the world.</param>
        public int GetQuantity(string worldName)
        {
            if (!QuantityByWorld.ContainsKey(worldName)) // in case we need to initialize in remote with starting quantity
                QuantityByWorld.Add(worldName, QuantityByWorld[STARTING_QUANTITY_KEY]);
            return QuantityByWorld[worldName];
        }
        /// <summary>
        /// Sets the quantity of this item in the given world (local/remote).
        /// </summary>
        /// <param name="worldName">The name of the world.</param>
        /// <param name="quantity">The new quantity of this item.</param>
        public void SetQuantity(string worldName, int quantity)
        {
            // Setting does not use the starting quantity. A new world simply takes the given
            // value.
            if (!QuantityByWorld.ContainsKey(worldName))
                QuantityByWorld.Add(worldName, quantity);
            else
                QuantityByWorld[worldName] = quantity;
        }
        #endregion
        #region Constructor/Init

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemStatsModel"/> class.
        /// </summary>
        /// <param name="itemType">The item type.</param>
        public ItemStatsModel(ItemType itemType)
        {
            ItemTypeName = itemType.name;
            // The capacity allows one entry per world plus the starting-quantity key.
            QuantityByWorld = new Dictionary<string, int>(NUM_WORLDS + 1);
            // Non-starting items record 0 as their starting quantity, and HasBeenFound below
            // tracks the same flag.
            QuantityByWorld.Add(STARTING_QUANTITY_KEY, (itemType.StartingItem) ? itemType.StartingQuantity : 0);
            HasBeenFound = itemType.StartingItem;
        }
        /// <summary>
        /// Initializes a new, empty instance of the <see cref="ItemStatsModel"/> class.
        /// </summary>
        public ItemStatsModel()
        {
        }
        #endregion
    }
    #endregion
    /// <summary>
    /// The model (data) for a given map coordinate in the game map.
    /// </summary>
    [System.Serializable]
    public class MapCoordModel
    {
        /// <summary>
        /// The x and y coordinates of this map value.
        /// </summary>
        public IntegerVector Position;
        /// <summary>
        /// Whether or not this map coordinate has been revealed by the player.
        /// </summary>
        public bool Revealed;
        /// <summary>
        /// Whether or not this map coordinate has been visited by the player.
        /// </summary>
        public bool Explored;
        /// <summary>
        /// Whether or not this map coordinate has been visited by the player in a previous life. This is separate from the above revelation to handle special cases.
        /// </summary>
        public bool ExploredPrevLife;
        /// <summary>
        /// The index of the custom marker the hero has placed on the map for this coordinate.
        /// </summary>
        public int MarkerIndex;
        /// <summary>
        /// Initializes a new instance of the <see cref="MapCoordModel"/> class.
        /// </summary>
        /// <param name="coord">Coord.</param>
        public MapCoordModel(WorldMapGrid.MapCoord coord)
        {
            Position = coord.Position;
            Revealed = coord.Revealed;
            Explored = coord.Explored;
            ExploredPrevLife = coord.ExploredPrevLife;
            MarkerIndex = coord.MarkerIndex;
        }
    }
    /// <summary>
    /// The model (data) for the inventory of items (Robot upgrade).
    /// </summary>
    [System.Serializable]
    public class InventoryModel
    {
        /// <summary>
        /// The collection of items, mapped to their name id.
        /// </summary>
        public Dictionary<string, ItemStatsModel> Items;
        /// <summary>
        /// The index of the currently selected item from left to right, ordered by gamepad layout (dpad) so quick-swap is always accessible.
        /// </summary>
        public int CurrentSelection;
    }

    /// <summary>
    /// The model for encoding data about an entity.
    /// </summary>
    [System.Serializable]
    public class EntityModel
    {
        /// <summary>
        /// Indicates whether this entity has created its assets at least once, or is suspended in an offscreen state.
        /// </summary>
        public bool LoadedOnce;
        /// <summary>
        /// Indicates whether this entity is still available, in the event of having an onscreen instance or needing to recreate its assets.
        /// </summary>
        public bool Consumed;
    }

    /// <summary>
    /// The data to write to file and be loaded from it.
    /// </summary>
    [System.Serializable]
    public class DiskData : IDeserializationCallback
    {
        /// <summary>
        /// The name of the save file that is loaded.
        /// </summary>
        public string SaveSlotName;
        /// <summary>
        /// The system time when the save slot was last saved to (if someone changes their system time, we may need to take stronger steps later).
        /// </summary>
        public long TimestampTicks;
        /// <summary>
        /// The total amount of in-game time.
        /// </summary>
        public long GameplayTicks;
        /// <summary>
        /// The name of the current room.
        /// </summary>
        public string CurrentRoomName;
        /// <summary>
        /// The name of the current world.
        /// </summary>
        public string CurrentWorldName;
        /// <summary>
        /// The name of the last checkpoint, specified after a room transition or save.
        /// </summary>
        public string CheckpointName;
        /// <summary>
        /// The data related to the hero stats.
        /// </summary>
        public HeroStatsModel HeroData;
        /// <summary>
        /// The set of all global switch values, mapped by the global switch key.
        /// </summary>
        public Dictionary<string, bool> GlobalSwitches;
        /// <summary>
        /// The key (TileMapKeyComponent.keyName, or the EntityTracker's unique key) and corresponding lastIgnoreSwitchValue (or stateListText.selectedIndex) for retaining state across deaths.
        /// </summary>
        public Dictionary<string, bool> DeathPersistentKeys;
        /// <summary>
        /// Per-entry tally of the various enemy types defeated.
        /// </summary>
        [OptionalField]
        public Dictionary<string, int> KillCounts = new Dictionary<string, int>();
        /// <summary>
        /// Per-entry tally of the various enemy types. Implies which enemies have killed the player.
        /// </summary>
        [OptionalField]
        public Dictionary<string, int> KilledByEnemyCounts = new Dictionary<string, int>();
        /// <summary>
        /// A list of individual, manually unlocked lore items.
        /// </summary>
        [OptionalField]
        public List<string> UnlockedLoreItems = new List<string>();
        /// <summary>
        /// The list of cutscene keys used to indicate which cutscenes not to play after specific scene transitions.
        /// </summary>
        public List<string> CompletedCutscenes;
        /// <summary>
        /// The model of item data currently found (for robot form and item indicator).
        /// </summary>
        public InventoryModel Inventory;
        /// <summary>
        /// The map of the world and the set of map coordinates, mapped by world.
        /// </summary>
        public Dictionary<string, Dictionary<int, MapCoordModel>> WorldMapData;
        /// <summary>
        /// The data related to the various representations of entities in the game world.
        /// </summary>
        public Dictionary<string, Dictionary<string, EntityModel>> EntityStates;
        /// <summary>
        /// The list of generic data counts, for minor bits of data.
        /// </summary>
        public Dictionary<DataCountType, int> DataCounts;

        /// <summary>
        /// NOTE: OptionalField on automatically deserialized fields will avoid those initializations. So we'll call this post-Deserialization.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            // Fields marked OptionalField that are absent from an older file come back null,
            // because field initializers do not run on deserialization. These checks restore empty
            // collections.
            if (KillCounts == null)
                KillCounts = new Dictionary<string, int>();
            if (KilledByEnemyCounts == null)
                KilledByEnemyCounts = new Dictionary<string, int>();
            if (UnlockedLoreItems == null)
                UnlockedLoreItems = new List<string>();
        }
    }

    public enum DataCountType
    {
        GemTiersReached = 0,
    }
    #region Constants
    /// <summary>
    /// The invariant key for upgrades stored that are not specific to a world.
    /// </summary>
    const string WORLD_INVARIANT_KEY = "inv";
    /// <summary>
    /// The invariant key for storing the initial quantities of items.
    /// </summary>
    const string STARTING_QUANTITY_KEY = "strt";
    #endregion
}
