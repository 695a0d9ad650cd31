/*
 * Tests drive the main menu's play screens with key presses through Program.Apply, then check the
 * screen description, the loaded SaveData and whether the LoadingScreen scene got loaded. Slot
 * files are written through Save before the menu opens, so the slot cards read them from disk.
 * Each test opens the menu through OpenMenuToPlay and steps with Press, which waits for the open
 * or close animation before describing the screens.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The main menu's screens for playing (start/PlayScreens.cs), opened from the menu and driven by keys.</summary>
public class PlayScreensTests : World
{
	/// <summary>The menu as a returning player reaches it: locale and analytics answered, the options shown. The
	/// loading scene, which is level design, is an empty one here, to see that the game asks for it.</summary>
	void OpenMenuToPlay()
	{
		// Clears anything an earlier Save or load left loaded, so the slot name and hero stats
		// checked later come only from what the menu itself loads.
		SaveData.WipeLoadedData();
		// With the scene registered, a load request from the menu really loads it, which
		// LoadingScreenLoaded then sees.
		Engine.RegisterScene("LoadingScreen", () => new GameObject("Loading"));
		OpenMenu(600);
	}

	/// <summary>Presses the keys, then lets a screen's open or close animation run.</summary>
	static string Press(params string[] keys)
	{
		foreach (string key in keys) Program.Apply(key);
		// Forty frames cover a screen's animation; tests that wait for a load add more frames of
		// their own.
		Frames(40);
		return ScreenView.Describe();
	}

	/// <summary>A slot file written through the game's own save path (which also writes the autosave).</summary>
	static void Save(string slot, int level, int hearts)
	{
		SaveData.LoadFromDisk(slot, false, "barbar");
		SaveData.HeroStats.PersistentStats.Level = level;
		SaveData.HeroStats.NumHearts = hearts;
		SaveData.SaveToDisk();
		// Leaves nothing loaded, so the menu must read the slot back from the file just written.
		SaveData.WipeLoadedData();
	}

	/// <summary>
	/// Single throws when no card or more than one card has this name; SLOT_0 shows as "Slot 1" and
	/// SLOT_1 as "Slot 2".
	/// </summary>
	static SaveSlotEntry Card(string name) { return Object.FindObjectsOfType<SaveSlotEntry>().Single(e => e.name == name); }

	static bool LoadingScreenLoaded() { return SceneManager.GetSceneByName("LoadingScreen").isLoaded; }

	[Fact]
	public void EmptySlotStartsANewGameWithTheChosenHeroAfterTheBrightnessPrompt()
	{
		OpenMenuToPlay();
		// The first Return opens Load Game, where each of the three empty slots offers a new game.
		Assert.Contains("Texts: Start New Game | Start New Game | Start New Game | Back", Press("Return"));
		Assert.Contains("Screens: Main Menu > Load Game > Choose Hero\nSelected: barbar", Press("Return"));
		Assert.Contains("Screens: Main Menu > Load Game > Choose Hero > Brightness Prompt", Press("Return"));
		Press("DownArrow", "Return");
		Frames(60);
		// A new game from the first empty card is saved to SLOT_0.
		Assert.Equal("SLOT_0", SaveData.LoadedSaveSlotName);
		Assert.Equal("barbar", SaveData.HeroStats.HeroSkin);
		Assert.True(LoadingScreenLoaded());
		Assert.DoesNotContain(Errors, e => e.Contains("Exception"));
	}

	[Fact]
	public void ValidSlotShowsItsSaveAndLoadsIt()
	{
		Save("SLOT_1", 4, 5);
		OpenMenuToPlay();
		Press("Return");
		SaveSlotEntry card = Card("Slot 2");
		Assert.Equal(SaveSlotEntry.SlotType.Valid, card.Type);
		Assert.Equal("Lv. 4", card.LevelText.text);
		Assert.Equal("0m 0s", card.TimeText.text);
		Assert.Equal(5, card.Hearts.Count(h => h.enabled));
		Assert.True(card.PortraitAnimator.gameObject.activeSelf);

		// Two DownArrows bring the selection onto the saved slot's card, whose selected text is
		// its level.
		Assert.Contains("Selected: Lv. 4", Press("DownArrow", "DownArrow"));
		Press("Return");
		Assert.Equal("SLOT_1", SaveData.LoadedSaveSlotName);
		Assert.Equal(4, SaveData.HeroStats.Level);
		Assert.True(LoadingScreenLoaded());
	}

	[Fact]
	public void AutosaveCardLoadsTheAutosave()
	{
		Save("SLOT_1", 2, 3);
		SaveData.LoadFromDisk("SLOT_1", false, null);
		// Writes an autosave of SLOT_1 under a checkpoint name, which the autosave card then
		// loads.
		SaveData.ExclusiveAutosaveToDisk(false, "Checkpoint A");
		OpenMenuToPlay();
		Assert.Contains("Selected: Autosave", Press("Return"));
		Press("Return");
		Assert.Equal("Checkpoint A", SaveData.CheckpointName);
		Assert.True(LoadingScreenLoaded());
	}

	[Fact]
	public void CopyGoesToTheFirstEmptySlot()
	{
		Save("SLOT_1", 4, 5);
		OpenMenuToPlay();
		Press("Return");
		// RightArrow moves from the slot's card to its Copy button.
		Assert.Contains("Selected: Copy", Press("DownArrow", "DownArrow", "RightArrow"));
		// After the copy the selection returns to the card; the new file takes SLOT_0, the first
		// free slot.
		Assert.Contains("Selected: Lv. 4", Press("Return"));
		Assert.True(File.Exists(Path.Combine(DataFolder, "saveslots", "SLOT_0.dat")));
		Assert.Equal(4, Card("Slot 1").slotData.Level);
	}

	[Fact]
	public void EraseAsksThenBacksTheSlotUpAndErasesIt()
	{
		Save("SLOT_0", 3, 3);
		OpenMenuToPlay();
		Press("Return");
		Assert.Contains("Texts: Are you sure you want to erase Slot 1? | Erase | Cancel", Press("DownArrow", "RightArrow", "RightArrow", "Return"));
		// Approving the erase moves the slot's file into savebackups and returns to Load Game.
		Assert.Contains("Screens: Main Menu > Load Game\n", Press("UpArrow", "Return"));
		Assert.False(File.Exists(Path.Combine(DataFolder, "saveslots", "SLOT_0.dat")));
		Assert.True(File.Exists(Path.Combine(DataFolder, "savebackups", "SLOT_0.dat")));
		Assert.Equal(SaveSlotEntry.SlotType.Empty, Card("Slot 1").Type);
	}

	[Fact]
	public void BackAndCancelCloseLoadGame()
	{
		OpenMenuToPlay();
		Press("Return");
		Assert.Contains("Screens: Main Menu\nSelected: Play", Press("X"));
		Press("Return");
		// With no saves, three DownArrows pass the empty slots and reach Back.
		Assert.Contains("Selected: Back", Press("DownArrow", "DownArrow", "DownArrow"));
		Assert.Contains("Screens: Main Menu\nSelected: Play", Press("Return"));
	}

	[Fact]
	public void DemoChoosesAHeroOrCancelsBackToTheMenu()
	{
		OpenMenuToPlay();
		// DownArrow moves from Play to Demo, which skips Load Game and opens Choose Hero directly.
		Assert.Contains("Screens: Main Menu > Choose Hero", Press("DownArrow", "Return"));
		Assert.Contains("Screens: Main Menu\nSelected: Demo", Press("X"));
		Assert.True(Object.FindObjectOfType<MainMenuScreen>().MenuCanvasGroup.interactable);

		Press("Return");
		Press("Return");
		Press("DownArrow", "Return");
		Frames(60);
		Assert.Equal("demo", SaveData.LoadedSaveSlotName);
		Assert.True(LoadingScreenLoaded());
	}

	[Fact]
	public void BrightnessSliderSetsBrightAndInfoOpensThePanel()
	{
		OpenMenuToPlay();
		Press("DownArrow", "Return");
		Press("Return");
		// The slider's change is written to PlayerPrefs under BRIGHT at once.
		Press("RightArrow");
		Assert.Equal(11, PlayerPrefs.GetInt("BRIGHT"));
		// Two DownArrows reach the info button, which opens a Confirmation Panel over the prompt.
		Assert.Contains("Screens: Main Menu > Choose Hero > Brightness Prompt > Confirmation Panel\nSelected: OK", Press("DownArrow", "DownArrow", "Return"));
		Assert.Contains("Screens: Main Menu > Choose Hero > Brightness Prompt\n", Press("Return"));
		Assert.Contains("Screens: Main Menu > Choose Hero\nSelected: barbar", Press("X"));
	}
}
