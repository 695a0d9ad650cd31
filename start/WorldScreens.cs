// Part of the start: the screens the world's code pushes by name (the HUD, save points, cutscenes, the death flow, the
// pause options), as their prefabs would hold them, for the code to run and no more: what each screen's code looks up,
// its navigation and canvas, buttons wired to its Click_ methods, and animation clips with the events it waits for.
// Art is a blank placeholder; texts are the English keys the code localizes. The world's scenes are level design and
// are not here, so the start does not reach these screens; tests push them as the game does.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static MainMenuScene;

public static class WorldScreens
{
	/// <summary>The options a dialogue choice offers at most.</summary>
	const int DialogueOptions = 4;

	public static void Register()
	{
		Engine.RegisterResource("ScreenStates/Save Game", SaveGame);
		Engine.RegisterResource("ScreenStates/Item Pickup", ItemPickup);
		Engine.RegisterResource("ScreenStates/Read Sign", ReadSign);
		Engine.RegisterResource("ScreenStates/Dialogue Select", DialogueSelect);
		Engine.RegisterResource("ScreenStates/" + EscapeTimerScreen.SCREEN_NAME, EscapeTimer);
		Engine.RegisterResource("ScreenStates/" + GameOverScreen.SCREEN_NAME, GameOver);
		Engine.RegisterResource("ScreenStates/Choose Item", ChooseItem);
		Engine.RegisterResource("ScreenStates/Game Completion", GameCompletion);
		Engine.RegisterResource("ScreenStates/Credits", Credits);
		Engine.RegisterResource("ScreenStates/Assist Settings", AssistSettings);
		// The confirmation panel again, under the name the pause options give it before a scene change.
		Engine.RegisterResource("ScreenStates/Confirm Panel SceneChange", MainMenuScene.ConfirmationPanel);
	}

	static GameObject SaveGame()
	{
		GameObject root = Screen("Save Game", out Transform canvas);
		var nav = root.AddComponent<GamepadUINavigation>();
		var screen = root.AddComponent<SaveGameScreen>();
		// Only its buttons answer; a cancel would leave the caller waiting.
		Set(screen, "popOnGamepadStart", false);
		screen.PanelAnimator = PanelOpens(root);
		screen.CloseAnimation = "Close";
		screen.MapMenuPauseTag = SimplePauser.ALT_TAG;
		screen.PromptText = Text("Prompt", canvas, "Rest and save?");
		screen.SaveButton = MenuButton("Rest", 1, canvas.gameObject, screen.Click_Save);
		Button teleport = MenuButton("Teleport", 2, canvas.gameObject, screen.Click_Teleport);
		teleport.gameObject.SetActive(false);
		Set(screen, "_teleportButton", teleport);
		screen.LeaveButton = MenuButton("Leave", 3, canvas.gameObject, screen.Click_Cancel);
		screen.SaveText = screen.SaveButton.GetComponentInChildren<TMP_Text>();
		screen.LeaveText = screen.LeaveButton.GetComponentInChildren<TMP_Text>();
		nav.initialSelection = screen.SaveButton;
		return root;
	}

	static GameObject ItemPickup()
	{
		GameObject root = Screen("Item Pickup", out Transform canvas);
		var nav = root.AddComponent<GamepadUINavigation>();
		var screen = root.AddComponent<ItemPickupScreen>();
		screen.PanelAnimator = PanelOpens(root);
		screen.CloseAnimation = "Close";
		screen.PickupPanel = (RectTransform)Ui("Pickup Panel", canvas).transform;
		screen.ItemNameText = Text("Item Name", screen.PickupPanel, null);
		screen.ItemIconImage = Ui("Item Icon", screen.PickupPanel).AddComponent<Image>();
		screen.ItemDescriptionText = Text("Item Description", screen.PickupPanel, null);
		// The screen sets and configures the description itself.
		screen.ItemDescriptionText.gameObject.AddComponent<UITMPTagParser>().ConfigureOnStart = false;
		screen.ConfirmIconParent = (RectTransform)Ui("Confirm Icon", screen.PickupPanel).transform;
		nav.initialSelection = MenuButton("OK", 3, screen.PickupPanel.gameObject, screen.Click_Ok);
		return root;
	}

	static GameObject ReadSign()
	{
		GameObject root = Screen("Read Sign", out Transform canvas);
		var nav = root.AddComponent<GamepadUINavigation>();
		var screen = root.AddComponent<ReadSignScreen>();
		screen.PanelAnimator = PanelOpens(root);
		screen.CloseAnimation = "Close";
		screen.BGImage = Ui("Background", canvas).AddComponent<Image>();
		screen.DefaultBGSprite = new Sprite { name = "Sign Background" };
		screen.ReadableText = Text("Readable Text", screen.BGImage.transform, null);
		screen.CheckHeightTransform = (RectTransform)screen.ReadableText.transform;
		nav.initialSelection = MenuButton("OK", 1, canvas.gameObject, screen.Click_Ok);
		return root;
	}

	static GameObject DialogueSelect()
	{
		GameObject root = Screen("Dialogue Select", out Transform canvas);
		var nav = root.AddComponent<GamepadUINavigation>();
		var screen = root.AddComponent<DialogueSelectScreen>();
		// Only a choice closes it; the cutscene waits for one.
		Set(screen, "popOnGamepadStart", false);
		var options = new FontSizeSelectionIndicator[DialogueOptions];
		for (int i = 0; i < options.Length; i++)
		{
			// The screen writes each option's text, localized.
			Button option = Choice(null, i, canvas, screen.Click_ChooseOption);
			options[i] = option.gameObject.AddComponent<FontSizeSelectionIndicator>();
			options[i].selectedColor = new Color(1f, 0.92f, 0.016f);
			options[i].selectedFontSize = 40;
			options[i].indent = 20;
			Set(options[i], "_displayText", option.GetComponentInChildren<TMP_Text>());
		}
		Set(screen, "options", options);
		nav.initialSelection = options[0].GetComponent<Button>();
		return root;
	}

	static GameObject EscapeTimer()
	{
		GameObject root = Screen(EscapeTimerScreen.SCREEN_NAME, out Transform canvas);
		var screen = root.AddComponent<EscapeTimerScreen>();
		screen.Animator = Opens(root);
		screen.Timer = Ui("Timer", canvas).AddComponent<TimerDisplay>();
		screen.Timer.Text = screen.Timer.gameObject.AddComponent<TextMeshProUGUI>();
		return root;
	}

	static GameObject GameOver()
	{
		GameObject root = Screen(GameOverScreen.SCREEN_NAME, out Transform canvas);
		var nav = root.AddComponent<GamepadUINavigation>();
		var screen = root.AddComponent<GameOverScreen>();
		// A cancel would close it with no choice made, and the death flow waits for one.
		Set(screen, "popOnGamepadStart", false);
		screen.Animator = Opens(root);
		screen.AssistInfoText = "Having trouble? Assists can be turned on from the pause menu's options.";
		screen.AssistInfoConfirmText = "OK";
		string[] choices = { "Reload Checkpoint", "Reload Campfire", "Quit" };
		for (int i = 0; i < choices.Length; i++)
			Choice(choices[i], i, canvas, screen.MakeSelection).GetComponentInChildren<TMP_Text>().gameObject.AddComponent<UITextLocalizer>();
		nav.initialSelection = canvas.GetComponentInChildren<Button>();
		return root;
	}

	static GameObject ChooseItem()
	{
		GameObject root = Screen("Choose Item", out Transform canvas);
		var screen = root.AddComponent<ChooseItemScreen>();
		// Short, as time slows to a stop while it opens.
		Animate(root, Clip("Open", 0.1f, (0.1f, "OnOpenAnimDone")));
		// Slots up, right, down and left, in the order of the code's item indices.
		string[] items = { "Stone", "Light Berry", "Sticky Fruit", "Pungent Fruit" };
		Vector2[] at = { Vector2.up, Vector2.right, Vector2.down, Vector2.left };
		screen.InventoryDisplayItems = new UIInventorySlot[items.Length];
		for (int i = 0; i < items.Length; i++)
		{
			GameObject go = Ui(items[i], canvas);
			go.transform.localPosition = at[i] * 80f;
			var slot = screen.InventoryDisplayItems[i] = go.AddComponent<UIInventorySlot>();
			slot.Image = go.AddComponent<Image>();
			slot.Toggle = go.AddComponent<Toggle>();
			slot.QuantityText = Ui("Quantity", go.transform).AddComponent<Text>();
		}
		return root;
	}

	static GameObject GameCompletion()
	{
		GameObject root = Screen("Game Completion", out Transform canvas);
		root.AddComponent<GamepadUINavigation>();
		var screen = root.AddComponent<GameCompletionScreen>();
		screen.Animator = Opens(root);
		screen.CharacterImage = Ui("Character", canvas).AddComponent<Image>();
		screen.CompletionTimeText = Text("Completion Time", canvas, null);
		screen.ChestCompletionText = Text("Chest Completion", canvas, null);
		screen.EndingDisplayText = Text("Ending", canvas, null);
		screen.EndingQuoteText = Text("Ending Quote", canvas, null);
		var skin = ScriptableObject.CreateInstance<HeroSkinData>();
		skin.Name = "barbar";
		skin.Portrait = new Sprite { name = "Portrait" };
		skin.AgedPortrait = new Sprite { name = "Aged Portrait" };
		screen.HeroSkins = ScriptableObject.CreateInstance<HeroSkinCollection>();
		screen.HeroSkins.AllSkins = new[] { skin };
		screen.TwigsIcon = Icon("Twigs", canvas);
		screen.DrakeIcon = Icon("Drake", canvas);
		screen.FriffleIcon = Icon("Friffle", canvas);
		screen.NemahIcon = Icon("Nemah", canvas);
		screen.LamaraIcon = Icon("Lamara", canvas);
		// The global switches the world sets (no code of the game names them).
		screen.SavedTwigsKey = "SAVED_TWIGS";
		screen.SavedDrakeKey = "SAVED_DRAKE";
		screen.SavedFriffleKey = "SAVED_FRIFFLE";
		screen.SavedNemahKey = "SAVED_NEMAH";
		screen.LamaraDefeatedKey = "LAMARA_DEFEATED";
		screen.EndingAKey = "ENDING_A";
		screen.EndingBKey = "ENDING_B";
		return root;
	}

	static GameObject Credits()
	{
		GameObject root = Screen("Credits", out Transform canvas);
		root.AddComponent<GamepadUINavigation>();
		var screen = root.AddComponent<CreditsScreen>();
		// Cancel is held to pause the roll, not to leave it.
		Set(screen, "popOnGamepadStart", false);
		screen.CreditsStyle = CreditsScreen.Style.GameComplete;
		screen.BackdropImage = Ui("Backdrop", canvas).AddComponent<Image>();
		screen.BackdropImage.color = Color.clear;
		GameObject roll = Ui("Credits Roll", canvas);
		screen.FadeGroup = roll.AddComponent<CanvasGroup>();
		screen.ScrollViewParent = (RectTransform)Ui("Scroll View", roll.transform).transform;
		screen.InMemoriamFadeGroup = Ui("In Memoriam", canvas).AddComponent<CanvasGroup>();
		screen.InMemoriamFadeGroup.alpha = 0f;
		return root;
	}

	static GameObject AssistSettings()
	{
		GameObject root = Screen("Assist Settings", out Transform canvas);
		var nav = root.AddComponent<GamepadUINavigation>();
		var screen = root.AddComponent<AssistsScreen>();
		screen.Animator = Opens(root);
		screen.AssistsUsedIndicator = Text("Assists Used", canvas, "Assists Used").gameObject;
		screen.AssistAmbientLightText = Assist("Ambient Light", 1, canvas, screen.Click_AssistAmbientLight);
		screen.AssistHpRegenText = Assist("Health Regeneration", 2, canvas, screen.Click_AssistHpRegen);
		screen.AssistSlowMoAimText = Assist("Slow Motion Aiming", 3, canvas, screen.Click_AssistSlowMoAim);
		screen.AssistDoubleItemsText = Assist("Double Items", 4, canvas, screen.Click_AssistDoubleItems);
		screen.AssistDoubleHealsText = Assist("Double Heals", 5, canvas, screen.Click_AssistDoubleHeals);
		screen.AssistBoostLootText = Assist("Boosted Loot", 6, canvas, screen.Click_AssistBoostLoot);
		screen.AssistBoostXpText = Assist("Boosted XP", 7, canvas, screen.Click_AssistBoostXp);
		screen.AssistBoostAtkText = Assist("Boosted Attack", 8, canvas, screen.Click_AssistBoostAtk);
		screen.AssistBoostDefText = Assist("Boosted Defense", 9, canvas, screen.Click_AssistBoostDef);
		MenuButton("Back", 10, canvas.gameObject, screen.Click_Back);
		nav.initialSelection = screen.AssistAmbientLightText.GetComponentInParent<Button>();
		return root;
	}

	/// <summary>A screen's root with its canvas.</summary>
	static GameObject Screen(string name, out Transform canvas)
	{
		GameObject root = Ui(name, null);
		canvas = Ui("Canvas", root.transform).transform;
		canvas.gameObject.AddComponent<Canvas>();
		return root;
	}

	/// <summary>A button in a column whose click passes its row to the screen, as a scene wires a call with an int
	/// argument.</summary>
	static Button Choice(string label, int row, Transform parent, UnityAction<int> onClick)
	{
		GameObject go = Ui("Option " + row, parent);
		go.transform.localPosition = new Vector3(0f, -60f * row, 0f);
		go.AddComponent<Image>();
		var button = go.AddComponent<Button>();
		button.onClick.AddPersistentListener(onClick, row);
		Text("Label", go.transform, label);
		return button;
	}

	static TextMeshProUGUI Text(string name, Transform parent, string text)
	{
		var tmp = Ui(name, parent).AddComponent<TextMeshProUGUI>();
		tmp.text = text;
		return tmp;
	}

	static GameObject Icon(string name, Transform parent)
	{
		GameObject go = Ui(name + " Icon", parent);
		go.AddComponent<Image>();
		return go;
	}

	/// <summary>An assist's button; the screen writes its label (with ON/OFF), so the localizer keeps only the font.</summary>
	static TMP_Text Assist(string label, int row, Transform parent, UnityAction onClick)
	{
		Button button = MenuButton(label, row, parent.gameObject, onClick);
		button.GetComponentInChildren<UITextLocalizer>().Type = UITextLocalizer.TextLocalizerType.FontOnly;
		return button.GetComponentInChildren<TMP_Text>();
	}
}
