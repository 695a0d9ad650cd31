/*
 * Lists, backs up and erases save files under saveslots/ and turns each one into a SlotSummary for
 * display. GetAllSlots filters the directory down to .dat files and reads a slot index from each
 * name. It hands each file to slotSummaryForSlotName, which loads the DiskData and builds either a
 * full summary or, when loading fails, a placeholder with only the index. Slot files are named
 * SLOT_n, and one shared AUTO file stores the name of the slot it belongs to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SaveSlotData
{
	public const int MAX_SLOTS = 3;
	public const string AUTOSAVE_FILE_NAME = "AUTO";

	private const string SLOT_PREFIX = "SLOT_";

	/// <summary>
	/// Index 2 gives SLOT_2. The single underscore is what GetAllSlots and SlotSummary split on to
	/// get the index back.
	/// </summary>
	public static string GetSlotName(int index)
	{
		return SLOT_PREFIX + index;
	}

	/// <summary>
	/// If anything throws, the error is logged and whatever was collected so far is returned; the
	/// result is null only when the failure comes before the list is created.
	/// </summary>
	public static SlotSummary[] GetAllSlots()
	{
		List<SlotSummary> toReturn = null;
		try
		{
            // Every method here that touches saveslots/ calls this first, before listing or
            // reading files.
            SaveData.WaitForAsyncSaveToComplete();

			string[] allFiles = DiskDataHandler.GetAllFilesAtPath("saveslots/");
			toReturn = new List<SlotSummary>(allFiles.Length);
			for (int i = 0; i < allFiles.Length; i++)
			{
				string file = allFiles[i];
				if (!file.IsEmpty())
				{
					string[] splitPath = file.Split('.');
					// Keeps only names with exactly one period and a dat extension, skipping any
					// that contain demo or debug; SLOT_1.dat passes, SLOT_1.dat.bak does not.
					if (splitPath.Length == 2 && splitPath[1] == "dat" && !file.Contains("demo") && !file.Contains("debug"))
					{
						// SLOT_1 gives index 1, and AUTO has no underscore, so it stays at -1.
						// TryParse writes 0 when it fails, so a name like SLOT_x is reset to -1
						// explicitly.
						splitPath = splitPath[0].Split('_');
						int defaultIndex = -1;
						if (splitPath.Length == 2 && !int.TryParse(splitPath[1], out defaultIndex))
						{
							defaultIndex = -1;
						}

						toReturn.Add(slotSummaryForSlotName(file, defaultIndex));
					}
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Couldn't get slot data: " + e.Message + "\n" + e.StackTrace);
		}
        return toReturn == null ? null : toReturn.ToArray();
	}

	/// <summary>
	/// Copies every listed file, with no extension filter, to the same name under savebackups/.
	/// </summary>
	public static void CreateBackups()
	{
		SaveData.WaitForAsyncSaveToComplete();
		string[] allFiles = DiskDataHandler.GetAllFilesAtPath("saveslots/");
		DiskDataHandler.GuaranteeDirectoryExists("savebackups/");
		for (int i = 0; i < allFiles.Length; i++)
		{
			DiskDataHandler.Copy("saveslots/" + allFiles[i], "savebackups/" + allFiles[i]);
		}
	}

	/// <summary>
	/// slotName comes without its extension, and nothing is copied when that slot file doesn't
	/// exist.
	/// </summary>
	public static void CreateBackup(string slotName)
	{
		SaveData.WaitForAsyncSaveToComplete();
		string fullFileName = slotName + ".dat";
		if (DiskDataHandler.FileExists("saveslots/" + fullFileName))
		{
			DiskDataHandler.GuaranteeDirectoryExists("savebackups/");
			DiskDataHandler.Copy("saveslots/" + fullFileName, "savebackups/" + fullFileName);
		}
	}

	public static void CreateAutosaveBackup()
	{
		SaveData.WaitForAsyncSaveToComplete();
		string fullFileName = AUTOSAVE_FILE_NAME + ".dat";
		if (DiskDataHandler.FileExists("saveslots/" + fullFileName))
		{
			DiskDataHandler.GuaranteeDirectoryExists("savebackups/");
			DiskDataHandler.Copy("saveslots/" + fullFileName, "savebackups/" + fullFileName);
		}
	}

	public static void EraseAllSlots()
	{
		SaveData.WaitForAsyncSaveToComplete();
		string[] allFiles = DiskDataHandler.GetAllFilesAtPath("saveslots/");
		for (int i = 0; i < allFiles.Length; i++)
		{
			DiskDataHandler.Erase("saveslots/" + allFiles[i]);
		}
	}

	/// <summary>
	/// One autosave file is shared by all slots; it counts for this slot only if it loads as valid
	/// and its stored SaveSlotName matches.
	/// </summary>
	public static bool AutosaveExistsForSlot(string slotName)
	{
		SaveData.WaitForAsyncSaveToComplete();
		string fullPath = "saveslots/" + AUTOSAVE_FILE_NAME + ".dat";
		if (DiskDataHandler.FileExists(fullPath))
		{
			bool isValid = false;
			SaveData.DiskData loadedData = DiskDataHandler.Load<SaveData.DiskData>(fullPath, out isValid);
			return isValid && loadedData.SaveSlotName == slotName;
		}
		return false;
	}

	/// <summary>
	/// Receives the file name with its extension from GetAllSlots. The check lastPeriodIndex &gt; 0
	/// leaves a name that starts with a period unchanged.
	/// </summary>
	private static SlotSummary slotSummaryForSlotName(string slotName, int defaultIndex)
	{
        // Remove the file extension, if present
        int lastPeriodIndex = slotName.LastIndexOf('.');
        if (lastPeriodIndex > 0)
        {
            slotName = slotName.Substring(0, lastPeriodIndex);
        }

		bool isValid;
		SaveData.DiskData data = DiskDataHandler.Load<SaveData.DiskData>("saveslots/" + slotName + ".dat", out isValid);
		// Unreadable data falls through to the placeholder summary, which carries only
		// defaultIndex and the autosave flag.
		if (!isValid)
		{
			Debug.LogError("Failed to load data for save slot '" + slotName + "', possible that the save data format has changed and all old saves should be wiped.");
			data = null;
		}

		bool isAutosave = slotName == AUTOSAVE_FILE_NAME;
		if (data == null)
		{
			return new SlotSummary(defaultIndex, isAutosave);
		}

		return new SlotSummary(slotName, data, isAutosave);
	}

	/// <summary>
	/// A flat view of one slot's save for display, built either as an empty placeholder or from the
	/// loaded DiskData.
	/// </summary>
	public struct SlotSummary
	{
		public string Name;
		public long TimestampTicks;
		public long GameplayTicks;
		public int NumHearts;
		public int Level;
		public int Gold;
		public int Age;
		public string HeroSkin;
		public int SlotID;
		public bool IsAutosave;
        public bool UsesAssists;

		public SlotSummary(int slotId, bool isAutosave)
		{
			Name = "";
			TimestampTicks = 0;
			GameplayTicks = 0;
			NumHearts = 0;
			Level = 0;
			Gold = 0;
			Age = 0;
			HeroSkin = "";
			IsAutosave = isAutosave;
			SlotID = slotId;
            UsesAssists = false;
		}

		public SlotSummary(string slotName, SaveData.DiskData data, bool isAutosave)
		{
			// For the autosave, Name is the slot it was saved from, so SlotID below comes from
			// that slot rather than from AUTO.
			Name = isAutosave ? data.SaveSlotName : slotName;
			TimestampTicks = data.TimestampTicks;
			GameplayTicks = data.GameplayTicks;
			NumHearts = data.HeroData.NumHearts;
			Level = data.HeroData.Level;
			Gold = data.HeroData.GetGoldForWorld(data.CurrentWorldName);
			Age = data.HeroData.Age;
			HeroSkin = data.HeroData.HeroSkin;
			IsAutosave = isAutosave;
            this.UsesAssists = GlobalStats.AssistsUsed(data);

			string[] splitName = Name.Split('_');
			if (splitName.Length == 2)
			{
				// SLOT_3 gives SlotID 3. int.Parse throws on a non-numeric suffix, and GetAllSlots
				// catches that.
				SlotID = int.Parse(splitName[1]);
			}
			else
			{
				SlotID = -1;
				// The name demo is expected to have no index, so only other names are logged.
				if (Name != "demo")
				{
					Debug.LogError("Slot summary created with invalid slot name '" + Name + "'");
				}
			}
		}
	}
}
