using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The screens the world's code pushes by name, pushed from the HUD as the world's code pushes them.</summary>
public class WorldScreensTests : World
{
	/// <summary>A world as a loaded save reaches it: the menu's lasting services, then a room with an event system, the
	/// player reference and the HUD as the root screen (with its map menu).</summary>
	GameHudScreen Hud(System.Action room = null)
	{
		PauseController.WipeAllPauseStatus();
		MainMenuScene.Register();
		SceneManager.LoadScene(MainMenuScene.Name);
		Frames(1);
		SaveData.LoadFromDisk("SLOT_1", false, "barbar");
		Engine.RegisterScene("Room", () =>
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
			new GameObject("PlayerReference").AddComponent<PlayerReference>();
			var hud = new GameObject("Game HUD", typeof(RectTransform)).AddComponent<GameHudScreen>();
			hud.MainCanvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
			hud.MainCanvas.transform.SetParent(hud.transform, false);
			hud.MapMenu = new GameObject("Map Menu").AddComponent<MapMenuController>();
			room?.Invoke();
		});
		SceneManager.LoadScene("Room");
		Frames(1);
		return GameHudScreen.Instance;
	}

	/// <summary>No errors but the table's missing entries (it ships none but its key; lookups show their key).</summary>
	void NoErrors() { Assert.DoesNotContain(Errors, e => !e.StartsWith("No localization entry found")); }

	static GlobalStats Stats() { return new GameObject("GlobalStats").AddComponent<GlobalStats>(); }

	static bool Open(string screen) { return ScreenState.FindScreenState(screen) != null; }

	/// <summary>A save point's panel: Rest answers Rest and closes; with the teleport upgrade, Teleport hands over to the
	/// map in teleport mode with the panel hidden, the map's empty answer brings it back, and Leave answers Leave.</summary>
	[Fact]
	public void TheSavePanelAnswersRestTeleportAndLeaveThroughItsCallback()
	{
		GameHudScreen hud = Hud();
		var answers = new System.Collections.Generic.List<SaveGameScreen.SaveCallbackDecision>();
		((SaveGameScreen)hud.PushScreen("Save Game")).DecisionCallback = (decision, param) => answers.Add(decision);
		Frames(20);
		Program.Apply("Return");
		Frames(20);
		Assert.Equal(new[] { SaveGameScreen.SaveCallbackDecision.Rest }, answers);
		Assert.False(Open("Save Game"));

		SaveData.AddWorldInvariantUpgrade(UpgradeType.UpgradeCategory.TeleportAbility);
		var panel = (SaveGameScreen)hud.PushScreen("Save Game");
		panel.DecisionCallback = (decision, param) => answers.Add(decision);
		Frames(20);
		Program.Apply("DownArrow");
		Program.Apply("Return");
		Assert.Equal(MapMenuController.DisplayMode.Teleport, hud.MapMenu.CurrentDisplayMode);
		Assert.True(PauseController.UserPaused);
		Assert.DoesNotContain("Leave", ScreenView.Describe());
		hud.MapMenu.TeleportDestinationChosen("");
		Program.Apply("DownArrow");
		Program.Apply("Return");
		Frames(20);
		Assert.Equal(SaveGameScreen.SaveCallbackDecision.Leave, answers.Last());
		Assert.Equal(2, answers.Count);
		Assert.False(Open("Save Game"));
		NoErrors();
	}

	/// <summary>A first pickup shows the item's name in the header and its description, pauses the game, ignores the
	/// confirm press that may still be held, then closes on confirm and resumes.</summary>
	[Fact]
	public void AnItemPickupShowsTheItemWhilePausedUntilConfirmed()
	{
		Hud();
		GlobalEvents.SendEvent(new PlayerSpawnedEvent(new GameObject("barbar")));
		var stone = ScriptableObject.CreateInstance<ItemType>();
		stone.PickupTitle = "Stone";
		stone.Description = "Throw it at things.";
		GlobalEvents.SendEvent(new FirstItemPickupEvent(new ItemData(stone, new SaveData.ItemStatsModel(stone))));
		Frames(1);
		Assert.Contains("You've found the Stone! | Throw it at things.", ScreenView.Describe());
		Assert.True(PauseController.UserPaused);
		Program.Apply("Return");
		Assert.True(Open("Item Pickup"));

		Frames(30);
		Program.Apply("Return");
		Frames(20);
		Assert.False(Open("Item Pickup"));
		Assert.False(PauseController.UserPaused);
		NoErrors();
	}

	/// <summary>A sign read shows its text with the sign's alignment on the default background, unlocks the reading
	/// achievement, and pauses until confirmed.</summary>
	[Fact]
	public void ASignShowsItsTextWhilePausedUntilConfirmed()
	{
		Hud();
		var sign = new GameObject("Sign").AddComponent<Text>();
		sign.text = "Beware the swamp.";
		sign.alignment = TextAnchor.UpperLeft;
		GlobalEvents.SendEvent(new ReadEvent(sign, null, Color.white, false, null));
		var screen = (ReadSignScreen)ScreenState.FindScreenState("Read Sign");
		Assert.Equal("Beware the swamp.", screen.ReadableText.text);
		Assert.Equal(TMPro.TextAlignmentOptions.TopLeft, screen.ReadableText.alignment);
		Assert.Same(screen.DefaultBGSprite, screen.BGImage.sprite);
		Assert.True(AchievementManager.CheckAchievementUnlocked("INTERACT_READABLE"));
		Assert.True(PauseController.UserPaused);

		Frames(20);
		Program.Apply("Return");
		Frames(20);
		Assert.False(Open("Read Sign"));
		Assert.False(PauseController.UserPaused);
		NoErrors();
	}

	/// <summary>A dialogue choice shows as many options as choices, ignores input for its first moment, and passes the
	/// chosen index to the cutscene's delegate as it closes.</summary>
	[Fact]
	public void ADialogueChoicePassesTheChosenIndexAndCloses()
	{
		GameHudScreen hud = Hud();
		int chosen = -1;
		DialogueSelectScreen screen = hud.ShowDialogSelect();
		screen.SetTextChoices(new[] { "Stay", "Go" });
		screen.choice_delegate = choice => chosen = choice;
		Frames(1);
		Assert.Contains("Texts: Stay | Go", ScreenView.Describe());
		Program.Apply("Return");
		Assert.Equal(-1, chosen);

		Frames(20);
		Program.Apply("DownArrow");
		Program.Apply("Return");
		Assert.Equal(1, chosen);
		Frames(1);
		Assert.False(Open("Dialogue Select"));
		NoErrors();
	}

	/// <summary>The escape starts the timer screen, which leaves the HUD free for other screens and counts down the
	/// stats' escape time; a halt closes it with the last time shown.</summary>
	[Fact]
	public void TheEscapeTimerCountsDownTheEscapeAndClosesOnAHalt()
	{
		GameHudScreen hud = Hud(() => Stats().EscapeTimerDuration = 90);
		GlobalEvents.SendEvent(new EventNotifier.Event(EscapeTimerScreen.SHOW_ESCAPE_TIMER_EVENT));
		Frames(30);
		var screen = (EscapeTimerScreen)ScreenState.FindScreenState(EscapeTimerScreen.SCREEN_NAME);
		Assert.Null(hud.ChildScreen);
		Assert.Equal("01m 29s ", screen.Timer.Text.text);

		GlobalEvents.SendEvent(new EventNotifier.Event(EscapeTimerScreen.HALT_ESCAPE_TIMER_EVENT));
		Frames(20);
		Assert.Equal("01m 29s ", screen.Timer.Text.text);
		Assert.False(Open(EscapeTimerScreen.SCREEN_NAME));
		NoErrors();
	}

	/// <summary>On the third game over the screen first tells of assists (once per save: the key is stored on the
	/// answer), then passes the chosen option to the death flow's callback.</summary>
	[Fact]
	public void TheGameOverScreenTellsOfAssistsOnTheThirdDeathThenPassesTheChoice()
	{
		GameHudScreen hud = Hud();
		SaveData.KilledByEnemyCounts["TOTAL_DEATH_COUNT"] = 2;
		int chosen = -1;
		hud.ShowGameOver().ActionCallback = selection => chosen = selection;
		Frames(20);
		Assert.Contains("Game Over Screen > Confirmation Panel", ScreenView.Describe());
		Frames(20);
		Program.Apply("Return");
		Frames(20);
		Assert.True(SaveData.DeathPersistentKeys["DID_ASSIST_INFO"]);
		Assert.False(Open("Confirmation Panel"));

		Program.Apply("DownArrow");
		Program.Apply("DownArrow");
		Program.Apply("Return");
		Assert.Equal(2, chosen);
		NoErrors();
	}

	/// <summary>The item wheel, opened with its button held: the found items' slots show, a direction selects the
	/// item in that slot, and releasing the button closes it with time running again; an item picked up after that is
	/// told by its own slot.</summary>
	[Fact]
	public void TheItemWheelSelectsTheItemInTheHeldDirectionAndClosesOnRelease()
	{
		GameHudScreen hud = Hud();
		var items = ScriptableObject.CreateInstance<ItemTypeCollection>();
		items.ItemTypes = new[] { "Stone", "Light Berry", "Sticky Fruit", "Pungent Fruit" }.Select(name =>
		{
			var type = ScriptableObject.CreateInstance<ItemType>();
			type.name = name;
			return type;
		}).ToArray();
		var barbar = new GameObject("barbar");
		barbar.SetActive(false);
		var player = barbar.AddComponent<player>();
		player.controller = barbar.AddComponent<playercontroller>();
		player.Inventory = barbar.AddComponent<InventoryController>();
		player.Inventory.ItemTypeCollection = items;
		player.Inventory.Initialize();
		GlobalEvents.SendEvent(new PlayerSpawnedEvent(barbar));
		Frames(1);
		player.Inventory.GetItemData("Stone").HasBeenFound = player.Inventory.GetItemData("Light Berry").HasBeenFound = true;

		Engine.SetKey(KeyCode.R, true);
		var wheel = (ChooseItemScreen)hud.PushScreen("Choose Item");
		Frames(10);
		Assert.Equal(new[] { true, true, false, false }, wheel.InventoryDisplayItems.Select(s => s.gameObject.activeSelf));
		Assert.True(Time.timeScale < 1f);
		Engine.SetKey(KeyCode.RightArrow, true);
		Frames(2);
		Engine.SetKey(KeyCode.RightArrow, false);
		Engine.SetKey(KeyCode.R, false);
		Frames(2);
		Assert.Equal(1, player.Inventory.CurrentSelection);
		Assert.False(Open("Choose Item"));
		Assert.Equal(1f, Time.timeScale);

		// A stone picked up while the berry is selected is told as a change of the stone's slot.
		int changedIndex = -1;
		GlobalEvents.Listen(InventoryQuantityChangeEvent.NAME, hud, e => changedIndex = ((InventoryQuantityChangeEvent)e).ChangedIndex);
		player.Inventory.AcquireItem("Stone");
		Assert.Equal(0, changedIndex);
		NoErrors();
	}

	/// <summary>The game-complete credits fade in, roll to the end (paused while cancel is held), show the memorial and
	/// hand over to the completion summary.</summary>
	[Fact]
	public void TheGameCompleteCreditsRollThenHandOverToTheCompletionSummary()
	{
		GameHudScreen hud = Hud();
		var credits = (CreditsScreen)hud.PushScreen("Credits");
		Frames(150);
		Assert.Equal(1f, credits.BackdropImage.color.a);
		float rolled = credits.ScrollViewParent.anchoredPosition.y;
		Assert.True(rolled > 0f);
		Engine.SetKey(KeyCode.X, true);
		Frames(60);
		Engine.SetKey(KeyCode.X, false);
		Assert.Equal(rolled, credits.ScrollViewParent.anchoredPosition.y, 3);
		Assert.True(Open("Credits"));

		Frames(60 * 212);
		Assert.Equal(credits.FinalYPos, credits.ScrollViewParent.anchoredPosition.y);
		Assert.Equal(0f, credits.InMemoriamFadeGroup.alpha);
		Assert.True(Open("Game Completion"));
		NoErrors();
	}

	/// <summary>The completion summary shows the ending the save's switches reached (A over B, else C) with the
	/// companions saved, and closes to the main menu on confirm.</summary>
	[Fact]
	public void TheCompletionSummaryShowsTheEndingReachedAndClosesToTheMenu()
	{
		GameHudScreen hud = Hud(() =>
		{
			Stats().MarkGameCompleted();
			new GameObject("EntityTracker").AddComponent<EntityTracker>();
		});
		SaveData.GlobalSwitches["ENDING_B"] = true;
		SaveData.GlobalSwitches["SAVED_TWIGS"] = true;
		SaveData.GlobalSwitches["SAVED_NEMAH"] = true;
		var summary = (GameCompletionScreen)hud.PushScreen("Game Completion");
		Assert.Contains("Ending B | \"This story isn't quite right...\"", ScreenView.Describe());
		Assert.Equal(new[] { true, false, false, true, false }, new[] { summary.TwigsIcon, summary.DrakeIcon, summary.FriffleIcon, summary.NemahIcon, summary.LamaraIcon }.Select(i => i.activeSelf));
		Assert.Equal("0%", summary.ChestCompletionText.text);

		Frames(20);
		Program.Apply("Return");
		Frames(20);
		Assert.Equal(MainMenuScene.Name, SceneManager.GetActiveScene().name);
		NoErrors();
	}

	/// <summary>Assists from the pause options: each button flips its key in the save and its ON/OFF line; closing marks
	/// the save as having used assists when one is on, tells the stats (which apply it) and calls back.</summary>
	[Fact]
	public void AssistTogglesSetTheirKeysAndClosingMarksTheSaveAndTellsTheStats()
	{
		GameHudScreen hud = Hud(() => Stats());
		bool closed = false;
		((AssistsScreen)hud.PushScreen("Assist Settings")).ClosedCallback += () => closed = true;
		Frames(20);
		Assert.Contains("Ambient Light:<#C83232> OFF", ScreenView.Describe());
		foreach (string key in new[] { "Return", "DownArrow", "Return", "Return", "DownArrow", "Return" }) Program.Apply(key);
		Assert.True(SaveData.DeathPersistentKeys[GlobalStats.ASSIST_AMBLIGHT]);
		Assert.False(SaveData.DeathPersistentKeys[GlobalStats.ASSIST_HPREGEN]);
		Assert.True(SaveData.DeathPersistentKeys[GlobalStats.ASSIST_SLOWMOAIM]);
		Assert.Contains("Ambient Light:<#52F34B> ON | Health Regeneration:<#C83232> OFF | Slow Motion Aiming:<#52F34B> ON", ScreenView.Describe());
		Assert.False(SaveData.DeathPersistentKeys.ContainsKey(GlobalStats.ASSIST_SAVEFILE_KEY));

		Program.Apply("X");
		Frames(20);
		Assert.True(SaveData.DeathPersistentKeys[GlobalStats.ASSIST_SAVEFILE_KEY]);
		Assert.Equal(GlobalStats.INCREASED_AMBIENT, RenderSettings.ambientLight.r);
		Assert.True(closed);
		Assert.False(Open("Assist Settings"));
		NoErrors();
	}

	/// <summary>The confirmation the pause options ask before a scene change, under its own name: it starts on deny and
	/// passes the answer back as it closes.</summary>
	[Fact]
	public void TheSceneChangeConfirmationPassesTheAnswerAndCloses()
	{
		GameHudScreen hud = Hud();
		bool? answer = null;
		ConfirmationPanelScreen.ConfirmSelection(hud, true, "Exit to the main menu?", "Yes", "No", response => answer = response, "Confirm Panel SceneChange");
		Frames(20);
		Assert.Contains("Screens: Game HUD > Confirm Panel SceneChange", ScreenView.Describe());
		Program.Apply("Return");
		Frames(20);
		Assert.False(answer);
		Assert.False(Open("Confirm Panel SceneChange"));
		NoErrors();
	}
}
