// Part of the start: the screens for playing that the main menu pushes by name, as their prefabs would hold them: the
// save slot list ("Load Game"), the hero choice ("Choose Hero") and the brightness prompt before a new game
// ("Brightness Prompt"), with the hero skin data their cards use. Art is a blank placeholder.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static MainMenuScene;

/// <summary>
/// Registers three screen builders with Engine by resource name; each builder makes a new root with
/// a GamepadUINavigation, the screen component and a canvas, then wires its buttons as persistent
/// listeners. Load Game builds an autosave card and LoadGameScreen.MAX_SLOT_COUNT slot cards, and
/// each slot's buttons pass that slot's index to the screen. HeroSkins builds a new collection on
/// every call, so Load Game and Choose Hero each hold their own copy. Choose Hero makes one card
/// per skin, and the first card is the starting selection.
/// </summary>
public static class PlayScreens
{
	const string AssistInfoText = "Assists that make the game easier can be turned on or off at any time from the pause menu's options.";

	public static void Register()
	{
		Engine.RegisterResource("ScreenStates/Load Game", LoadGame);
		Engine.RegisterResource("ScreenStates/Choose Hero", ChooseHero);
		Engine.RegisterResource("ScreenStates/Brightness Prompt", BrightnessPrompt);
	}

	/// <summary>The hero skin data (an asset of the project): each hero's name, blank sprites and the controller its
	/// menu cards play.</summary>
	static HeroSkinCollection HeroSkins()
	{
		var barbar = ScriptableObject.CreateInstance<HeroSkinData>();
		// Sets both the asset's object name and its Name field; Name is the string Choose Hero
		// uses as the card's name and passes to ChooseHeroVersion.
		barbar.name = barbar.Name = "barbar";
		barbar.Portrait = new Sprite();
		barbar.AgedPortrait = new Sprite();
		// The controller holds a single one-second clip with no events.
		barbar.MenuIdleController = new RuntimeAnimatorController { animationClips = new[] { Clip("barbar_menu_idle_anim", 1f) } };
		var skins = ScriptableObject.CreateInstance<HeroSkinCollection>();
		skins.AllSkins = new[] { barbar };
		return skins;
	}

	static GameObject LoadGame()
	{
		GameObject root = Ui("Load Game", null);
		root.AddComponent<GamepadUINavigation>();
		var screen = root.AddComponent<LoadGameScreen>();
		screen.Animator = Opens(root);
		GameObject canvas = Ui("Canvas", root.transform);
		canvas.AddComponent<Canvas>();
		screen.MenuCanvasGroup = canvas.AddComponent<CanvasGroup>();
		// All the cards on this screen share this one collection: the autosave card and every slot
		// card.
		HeroSkinCollection skins = HeroSkins();

		// The autosave card sits above the slots, which move up into its row when there is no autosave.
		SaveSlotEntry autosave = SlotCard("Autosave", 150f, canvas.transform, skins);
		autosave.SaveType = SaveSlotEntry.DataType.Autosave;
		autosave.GetComponent<Button>().onClick.AddPersistentListener(screen.Click_SelectAutosaveSlot);
		// The label is created after SlotCard has added the card's other children, so without this
		// it would be the last child; index 0 moves it ahead of them.
		Label("Autosave", autosave.transform).transform.SetSiblingIndex(0);
		// AutosaveSlot is private, so Set looks it up by reflection on the class and its base
		// classes.
		Set(screen, "AutosaveSlot", autosave);
		GameObject separator = Ui("Autosave Separator", canvas.transform);
		// At y 75 it sits halfway between the autosave card at y 150 and the first slot at y 0.
		separator.transform.localPosition = new Vector3(0f, 75f, 0f);
		separator.AddComponent<Image>();
		Set(screen, "AutosaveSlotSeparator", separator);

		screen.SlotsParent = (RectTransform)Ui("Slots", canvas.transform).transform;
		var slots = new SaveSlotEntry[LoadGameScreen.MAX_SLOT_COUNT];
		for (int i = 0; i < slots.Length; i++)
		{
			// Names count from 1 while positions and handler arguments use the 0-based i. For
			// example, i = 2 gives "Slot 3" at y -240 under SlotsParent.
			slots[i] = SlotCard("Slot " + (i + 1), -120f * i, screen.SlotsParent, skins);
			// The index is stored as the listener's argument, so each card calls Click_SelectSlot
			// with its own number rather than the loop's final value.
			slots[i].GetComponent<Button>().onClick.AddPersistentListener(screen.Click_SelectSlot, i);
			slots[i].CopyButton = CardButton("Copy", 260f, slots[i].transform);
			slots[i].CopyButton.onClick.AddPersistentListener(screen.Click_CopySlot, i);
			Button erase = CardButton("Erase", 370f, slots[i].transform);
			erase.onClick.AddPersistentListener(screen.Click_EraseSlot, i);
			// The erase button goes into a private field, while CopyButton is public and is
			// assigned directly.
			Set(slots[i], "eraseButton", erase);
		}
		Set(screen, "Slots", slots);
		// Row 6 puts Back at y -360 relative to the canvas.
		MenuButton("Back", 6, canvas, screen.Click_Back);
		return root;
	}

	/// <summary>A save slot card: the button the slot is chosen with, its texts, hearts, outline and portrait.</summary>
	static SaveSlotEntry SlotCard(string name, float y, Transform parent, HeroSkinCollection skins)
	{
		GameObject go = Ui(name, parent);
		go.transform.localPosition = new Vector3(0f, y, 0f);
		((RectTransform)go.transform).sizeDelta = new Vector2(400f, 100f);
		go.AddComponent<Button>();
		var entry = go.AddComponent<SaveSlotEntry>();
		entry.OutlineImage = go.AddComponent<Image>();
		entry.Skins = skins;
		entry.SlotNameText = Ui("Slot Name", go.transform).AddComponent<TextMeshProUGUI>();
		entry.LevelText = Ui("Level", go.transform).AddComponent<TextMeshProUGUI>();
		entry.TimeText = Ui("Time", go.transform).AddComponent<TextMeshProUGUI>();
		// Each card gets one heart image per possible heart, up to UpgradeType.MAX_HEARTS.
		entry.Hearts = new Image[UpgradeType.MAX_HEARTS];
		for (int i = 0; i < entry.Hearts.Length; i++) entry.Hearts[i] = Ui("Heart " + (i + 1), go.transform).AddComponent<Image>();
		entry.AssistsUsedIndicator = Ui("Assists Used", go.transform);
		entry.AssistsUsedIndicator.AddComponent<Image>();
		GameObject portrait = Ui("Portrait", go.transform);
		portrait.AddComponent<Image>();
		entry.PortraitAnimator = portrait.AddComponent<Animator>();
		return entry;
	}

	/// <summary>A card's copy or erase button, to the right of the card.</summary>
	static Button CardButton(string label, float x, Transform card)
	{
		GameObject go = Ui(label + " Button", card);
		go.transform.localPosition = new Vector3(x, 0f, 0f);
		go.AddComponent<Image>();
		Label(label, go.transform);
		return go.AddComponent<Button>();
	}

	static GameObject ChooseHero()
	{
		GameObject root = Ui("Choose Hero", null);
		var nav = root.AddComponent<GamepadUINavigation>();
		var screen = root.AddComponent<ChooseHeroScreen>();
		// Cancel is the screen's own: it closes by animation and calls the caller back.
		Set(screen, "popOnGamepadStart", false);
		// The Selected clip also ends in OnCloseComplete, so choosing a hero reaches the same
		// callback as closing, after 0.5 s instead of 0.3 s.
		Animate(root, Clip("Appear", 0.3f, (0.3f, "OnAppearComplete")), Clip("Close", 0.3f, (0.3f, "OnCloseComplete")), Clip("Selected", 0.5f, (0.5f, "OnCloseComplete")));
		GameObject canvas = Ui("Canvas", root.transform);
		canvas.AddComponent<Canvas>();

		// This is a second call to HeroSkins, so these skins are separate objects from the Load
		// Game cards' skins.
		HeroSkinData[] heroes = HeroSkins().AllSkins;
		for (int i = 0; i < heroes.Length; i++)
		{
			GameObject card = Ui(heroes[i].Name, canvas.transform);
			var button = card.AddComponent<Button>();
			// The hero's Name is stored as the click's argument.
			button.onClick.AddPersistentListener(screen.ChooseHeroVersion, heroes[i].Name);
			var option = card.AddComponent<ChooseHeroOption>();
			option.OptionRenderer = card.AddComponent<Image>();
			option.HeroSkin = heroes[i];
			option.HeroChoiceNum = i;
			// Only index 0 starts selected, which matches the navigation's initialSelection set
			// below.
			option.StartingSelection = i == 0;
			GameObject idle = Ui("Idle", card.transform);
			idle.AddComponent<Image>();
			option.IdleAnimator = idle.AddComponent<Animator>();
			option.IdleAnimator.runtimeAnimatorController = heroes[i].MenuIdleController;
			// The smoke object starts inactive and has its own animator with a single half-second
			// clip.
			GameObject smoke = Ui("Smoke", card.transform, false);
			smoke.AddComponent<Image>();
			Animate(smoke, Clip("Smoke", 0.5f));
			option.SmokeAnimator = smoke.GetComponent<Animator>();
			if (i == 0) nav.initialSelection = button;
		}
		return root;
	}

	static GameObject BrightnessPrompt()
	{
		GameObject root = Ui("Brightness Prompt", null);
		var nav = root.AddComponent<GamepadUINavigation>();
		var screen = root.AddComponent<BrightnessPromptScreen>();
		screen.Animator = Opens(root);
		screen.AssistInfoText = AssistInfoText;
		screen.AssistInfoConfirmText = "OK";
		// The Shape style goes with the dark and light shape images placed below at x -60 and x
		// 60.
		screen.RefStyle = BrightnessPromptScreen.ReferenceStyle.Shape;
		GameObject canvas = Ui("Canvas", root.transform);
		canvas.AddComponent<Canvas>();

		// The label text is the English key, which UITextLocalizer localizes.
		Label("Adjust the brightness until the left symbol is barely visible.", canvas.transform).transform.localPosition = new Vector3(0f, 180f, 0f);
		screen.DarkShapeReference = Ui("Dark Shape", canvas.transform).AddComponent<Image>();
		screen.DarkShapeReference.transform.localPosition = new Vector3(-60f, 100f, 0f);
		screen.LightShapeReference = Ui("Light Shape", canvas.transform).AddComponent<Image>();
		screen.LightShapeReference.transform.localPosition = new Vector3(60f, 100f, 0f);
		screen.BrightnessSlider = Ui("Brightness Slider", canvas.transform).AddComponent<Slider>();
		screen.BrightnessSlider.onValueChanged.AddPersistentListener(screen.Changed_Brightness);
		// Confirm at row 1 (y -60) and Info at row 2 (y -120) sit below the slider, which is the
		// initial selection.
		MenuButton("Confirm", 1, canvas, screen.Click_Confirm);
		MenuButton("Info", 2, canvas, screen.Click_Info);
		nav.initialSelection = screen.BrightnessSlider;
		return root;
	}
}
