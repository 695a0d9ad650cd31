// Part of the start: the settings views as their prefabs would hold them (ScreenStates/<name>), for the code to run
// and no more: "Settings" and the "Audio Settings", "Video Settings", "Game Settings" and "Controls Settings" it
// opens, each with its navigation, its canvas and the buttons, sliders and texts its screen's code looks up, wired
// to the screen's Click_/Changed_ methods. Art is blank; texts are the English keys.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static MainMenuScene;

public static class SettingsScreens
{
	public static void Register()
	{
		Engine.RegisterResource("ScreenStates/Settings", Settings);
		Engine.RegisterResource("ScreenStates/Audio Settings", AudioSettings);
		Engine.RegisterResource("ScreenStates/Video Settings", VideoSettings);
		Engine.RegisterResource("ScreenStates/Game Settings", GameSettings);
		Engine.RegisterResource("ScreenStates/Controls Settings", ControlsSettings);
	}

	/// <summary>Opens and closes by animation (its close trigger leads to the "close" clip).</summary>
	static GameObject Settings()
	{
		GameObject root = Root("Settings", out GamepadUINavigation nav, out GameObject canvas);
		var screen = root.AddComponent<SettingsScreen>();
		screen.Animator = Opens(root);
		screen.DiscordUrl = "https://discord.com/";
		nav.initialSelection = MenuButton("Audio", 0, canvas, screen.Click_Audio);
		MenuButton("Video", 1, canvas, screen.Click_Video);
		MenuButton("Game", 2, canvas, screen.Click_Game);
		MenuButton("Controls", 3, canvas, screen.Click_Keybindings);
		MenuButton("Language", 4, canvas, screen.Click_Language);
		MenuButton("Debug Log", 5, canvas, screen.Click_DebugLog);
		MenuButton("Discord", 6, canvas, screen.Click_Discord);
		MenuButton("Back", 7, canvas, screen.Click_Back);
		screen.ResText = Ui("Monitor Resolution", canvas.transform).AddComponent<TextMeshProUGUI>();
		return root;
	}

	static GameObject AudioSettings()
	{
		GameObject root = Root("Audio Settings", out GamepadUINavigation nav, out GameObject canvas);
		var screen = root.AddComponent<AudioSettingsScreen>();
		nav.initialSelection = screen.MasterVolumeSlider = SliderRow("Master Volume", 0, canvas, screen.Changed_MasterVolume);
		screen.MusicVolumeSlider = SliderRow("Music Volume", 1, canvas, screen.Changed_MusicVolume);
		screen.SfxVolumeSlider = SliderRow("Sound Effects Volume", 2, canvas, screen.Changed_SfxVolume);
		screen.DialogVolumeSlider = SliderRow("Dialog Volume", 3, canvas, screen.Changed_DialogVolume);
		MenuButton("Back", 4, canvas, screen.Click_Back);
		return root;
	}

	static GameObject VideoSettings()
	{
		GameObject root = Root("Video Settings", out GamepadUINavigation nav, out GameObject canvas);
		var screen = root.AddComponent<VideoSettingsScreen>();
		nav.initialSelection = screen.FullscreenButton = Option("Display Mode", 0, canvas, screen.Click_Fullscreen, out screen.FullscreenText);
		screen.ResolutionButton = Option("Resolution", 1, canvas, screen.Click_Resolution, out screen.ResolutionText);
		screen.VsyncButton = Option("VSync", 2, canvas, screen.Click_Vsync, out screen.VsyncText);
		screen.FPSButton = Option("Frame Rate", 3, canvas, screen.Click_Fps, out screen.FPSText);
		screen.LockResButton = Option("Lock Resolution", 4, canvas, screen.Click_LockRes, out screen.LockResText);
		screen.CameraShakeButton = Option("Camera Shake", 5, canvas, screen.Click_CameraShake, out screen.CameraShakeText);
		screen.BrightnessSlider = SliderRow("Brightness", 6, canvas, screen.Changed_Brightness);
		MenuButton("Back", 7, canvas, screen.Click_Back);
		screen.InfoPanel = InfoPanel(canvas);
		screen.FpsDetailText = "30 FPS can help the game run smoothly on slower machines.";
		screen.LockResDetailText = "Lock Resolution draws the game at a fixed low resolution, for machines with little graphics memory.";
		return root;
	}

	/// <summary>The dyslexic font row is on top: the screen selects it at open where the locale offers it, and hides
	/// it elsewhere, where the first row below it is the initial selection.</summary>
	static GameObject GameSettings()
	{
		GameObject root = Root("Game Settings", out GamepadUINavigation nav, out GameObject canvas);
		var screen = root.AddComponent<GameSettingsScreen>();
		screen.DyslexicFontButton = Option("Dyslexic Font", 0, canvas, screen.Click_DyslexicFont, out screen.DyslexicFontText);
		nav.initialSelection = screen.SprintModeButton = Option("Sprint Mode", 1, canvas, screen.Click_SprintMode, out screen.SprintModeText);
		screen.GameFocusButton = Option("Unfocused", 2, canvas, screen.Click_GameFocus, out screen.GameFocusText);
		screen.KeyboardThrowButton = Option("Keyboard Throw", 3, canvas, screen.Click_KeyboardThrowStyle, out screen.KeyboardThrowText);
		screen.ControllerThrowButton = Option("Controller Throw", 4, canvas, screen.Click_ControllerThrowStyle, out screen.ControllerThrowText);
		MenuButton("Crash Reports", 5, canvas, screen.Click_Analytics);
		screen.SpeedrunTimerButton = Option("Speedrun Timer", 6, canvas, screen.Click_SpeedrunTimer, out screen.SpeedrunTimerText);
		screen.SpeedrunDialogButton = Option("Speedrun Dialog", 7, canvas, screen.Click_SpeedrunDialog, out screen.SpeedrunDialogText);
		screen.BigDialogButton = Option("Big Dialog", 8, canvas, screen.Click_BigDialog, out screen.BigDialogText);
		MenuButton("Erase Preferences", 9, canvas, screen.WipePlayerPrefs);
		MenuButton("Back", 10, canvas, screen.Click_Back);
		return root;
	}

	static GameObject ControlsSettings()
	{
		GameObject root = Root("Controls Settings", out GamepadUINavigation nav, out GameObject canvas);
		var screen = root.AddComponent<ControlsSettingsScreen>();
		nav.initialSelection = screen.SprintModeButton = Option("Sprint Mode", 0, canvas, screen.Click_SprintMode, out screen.SprintModeText);
		screen.KeyboardThrowButton = Option("Keyboard Throw", 1, canvas, screen.Click_KeyboardThrowStyle, out screen.KeyboardThrowText);
		screen.ControllerThrowButton = Option("Controller Throw", 2, canvas, screen.Click_ControllerThrowStyle, out screen.ControllerThrowText);
		MenuButton("Keybindings", 3, canvas, screen.Click_Keybindings);
		MenuButton("Erase Preferences", 4, canvas, screen.WipePlayerPrefs);
		MenuButton("Back", 5, canvas, screen.Click_Back);
		screen.InfoPanel = InfoPanel(canvas);
		screen.ThrowControlsInfoText = "Standard throws are aimed with the movement input. Direct throws are aimed freely with the aim input.";
		return root;
	}

	static GameObject Root(string name, out GamepadUINavigation nav, out GameObject canvas)
	{
		GameObject root = Ui(name, null);
		nav = root.AddComponent<GamepadUINavigation>();
		canvas = Ui("Canvas", root.transform);
		canvas.AddComponent<Canvas>();
		return root;
	}

	/// <summary>A row whose label the screen's code writes: its text is the key the code builds on.</summary>
	static Button Option(string label, int row, GameObject parent, UnityAction onClick, out TMP_Text text)
	{
		GameObject go = Ui(label + " Button", parent.transform);
		go.transform.localPosition = new Vector3(0f, -60f * row, 0f);
		go.AddComponent<Image>();
		var button = go.AddComponent<Button>();
		button.onClick.AddPersistentListener(onClick);
		text = Ui("Label", go.transform).AddComponent<TextMeshProUGUI>();
		text.text = label;
		return button;
	}

	/// <summary>A horizontal slider in the column, its label localized, its changes calling the screen.</summary>
	static Slider SliderRow(string label, int row, GameObject parent, UnityAction onChanged)
	{
		GameObject go = Ui(label + " Slider", parent.transform);
		go.transform.localPosition = new Vector3(0f, -60f * row, 0f);
		var slider = go.AddComponent<Slider>();
		slider.onValueChanged.AddPersistentListener(onChanged);
		Label(label, go.transform);
		return slider;
	}

	/// <summary>The hint that fades in while a row with details is selected.</summary>
	static UISimpleAnim InfoPanel(GameObject parent)
	{
		GameObject go = Ui("Info Panel", parent.transform);
		go.transform.localPosition = new Vector3(300f, 0f, 0f);
		var group = go.AddComponent<CanvasGroup>();
		group.alpha = 0f;
		var fade = go.AddComponent<UISimpleFadeAlphaAnim>();
		fade.Type = UISimpleFadeAlphaAnim.UIObjectType.UICanvasGroup;
		fade.CanvasGroupToFade = group;
		var anim = go.AddComponent<UISimpleAnim>();
		anim.Duration = 0.2f;
		Label("More Info", go.transform);
		return anim;
	}
}
