// Part of the start: the MainMenu scene as its scene file would hold it, for the code to run and no more: the
// persistent services the menu's code looks up (and the log tracker, which the code reaches only through statics), the
// main menu screen with its roots and buttons, the locale chooser, the splash, and the prefabs the code loads by name
// (the selection indicator, the confirmation panel). The wiring a scene holds (button clicks, UnityEvents, animation
// clips with their events) is given here as data. Art and sound are blank placeholders.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenveTro.Debugger;

public static class MainMenuScene
{
	public const string Name = "MainMenu";
	/// <summary>The locale chooser's entries: the locales localization.dat lists.</summary>
	internal static readonly string[] Locales = { "en", "fr", "es", "ru", "jp", "ko", "cn", "tw" };

	public static void Register()
	{
		Engine.RegisterScene(Name, Build);
		Engine.RegisterResource("UISelectionIndicator", () => Ui("UISelectionIndicator", null).AddComponent<Image>().gameObject);
		Engine.RegisterResource("ScreenStates/Confirmation Panel", ConfirmationPanel);
		PlayScreens.Register();
		SettingsScreens.Register();
		ToolScreens.Register();
		ExtrasScreens.Register();
		WorldScreens.Register();
	}

	static void Build()
	{
		var fonts = ScriptableObject.CreateInstance<LocaleFontVariantCollection>();
		fonts.DefaultFont = new Font();
		fonts.DefaultTMPFont = ScriptableObject.CreateInstance<TMP_FontAsset>();
		GameObject localization = Node("LocalizationManager", null);
		var manager = localization.AddComponent<LocalizationManager>();
		manager.SingleSpawnScript = localization.AddComponent<GuaranteeSingleSpawn>();
		manager.MenuFontVariants = manager.GameplayFontVariants = fonts;

		GameObject tracker = Node("LogTracker", null);
		tracker.AddComponent<GuaranteeSingleSpawn>();
		tracker.AddComponent<LogTracker>();

		GameObject options = Node("OptionsInitializer", null);
		options.AddComponent<GuaranteeSingleSpawn>();
		options.AddComponent<OptionsInitializer>();

		GameObject music = Node("MusicAudioSourceController", null);
		var controller = music.AddComponent<MusicAudioSourceController>();
		Set(controller, "_singleSpawnGuarantee", music.GetComponent<GuaranteeSingleSpawn>());
		Set(controller, "_audioSources", new[] { Node("Music Source 1", music.transform).AddComponent<MusicAudioSource>(), Node("Music Source 2", music.transform).AddComponent<MusicAudioSource>() });
		var menuMusic = Node("MenuMusicManager", null).AddComponent<MenuMusicManager>();
		menuMusic.MusicToPlayOnLoad = menuMusic.MusicToPlayOnMenu = Music("Menu Theme");
		Node("MenuAudioSfxHelper", null).AddComponent<MenuAudioSfxHelper>();
		Node("EventSystem", null).AddComponent<EventSystem>();
		GameObject cameraObject = Node("Main Camera", null);
		cameraObject.tag = "MainCamera";
		var camera = cameraObject.AddComponent<Camera>();
		camera.orthographic = true;

		GameObject menuObject = Ui("Main Menu", null);
		var nav = menuObject.AddComponent<GamepadUINavigation>();
		var menu = menuObject.AddComponent<MainMenuScreen>();
		GameObject canvas = Ui("Canvas", menuObject.transform);
		canvas.AddComponent<Canvas>();
		menu.MenuCanvasGroup = canvas.AddComponent<CanvasGroup>();
		menu.ThisSceneCamera = camera;
		menu.OnLoad.AddPersistentListener(menuMusic.OnLoad);

		menu.MenuRoot = Ui("MenuRoot", canvas.transform, false);
		Ui("Logo", menu.MenuRoot.transform).AddComponent<Image>();
		menu.OptionsRoot = Ui("OptionsRoot", menu.MenuRoot.transform, false);
		nav.initialSelection = MenuButton("Play", 0, menu.OptionsRoot, menu.PlayGame);
		MenuButton("Demo", 1, menu.OptionsRoot, menu.PlayDemo);
		MenuButton("Settings", 2, menu.OptionsRoot, menu.OpenSettings);
		MenuButton("Achievements", 3, menu.OptionsRoot, menu.OpenAchievements);
		MenuButton("Credits", 4, menu.OptionsRoot, menu.OpenCredits);
		MenuButton("Quit", 5, menu.OptionsRoot, menu.QuitGame);

		// The splash: its animator's first clip starts the logo animation, which runs the controller splash,
		// whose end hands over to the menu.
		menu.SplashRoot = Ui("SplashRoot", canvas.transform, false);
		Animate(menu.SplashRoot, Clip("Splash", 0.1f, (0f, "RunAnim")));
		var logoAnim = menu.SplashRoot.AddComponent<UISimpleAnim>();
		logoAnim.Duration = 2f;
		menu.GamepadSplashFirstAnim = Ui("Controller Splash", menu.SplashRoot.transform).AddComponent<UISimpleAnim>();
		menu.GamepadSplashFirstAnim.Duration = 2f;
		menu.GamepadSplashEndAnim = Ui("Controller Splash End", menu.SplashRoot.transform).AddComponent<UISimpleAnim>();
		menu.GamepadSplashEndAnim.Duration = 0.5f;
		logoAnim.OnComplete.AddPersistentListener(menu.GamepadSplashFirstAnim.RunAnim);
		menu.GamepadSplashFirstAnim.OnComplete.AddPersistentListener(menu.GamepadSplashEndAnim.RunAnim);
		menu.GamepadSplashEndAnim.OnComplete.AddPersistentListener(menu.OnSplashComplete);
		menu.SplashAnims = new[] { logoAnim, menu.GamepadSplashFirstAnim, menu.GamepadSplashEndAnim };

		// The locale chooser: it opens and closes by animation, and its close hands back to the menu.
		menu.LocaleSwitcherRoot = Ui("LocaleSwitcherRoot", canvas.transform, false);
		GameObject chooserObject = Ui("Locale Switcher", menu.LocaleSwitcherRoot.transform);
		Animate(chooserObject, Clip("Open", 0.5f, (0.5f, "OnOpenComplete")), Clip("close", 0.5f, (0.5f, "OnCloseComplete")));
		var chooser = chooserObject.AddComponent<LocaleSwitcherMenu>();
		chooser.OnClose.AddPersistentListener(menu.LocaleSwitcherDismissed);
		chooser.OnClose.AddPersistentListener(() => menu.LocaleSwitcherRoot.SetActive(false));
		chooser.LocaleDisplays = Array.ConvertAll(Locales, locale =>
		{
			GameObject entry = Ui("Locale " + locale, chooserObject.transform);
			entry.AddComponent<TextMeshProUGUI>().text = locale;
			entry.AddComponent<PositionLerper>();
			entry.AddComponent<ImageFader>();
			var display = entry.AddComponent<LocaleDisplayEntry>();
			display.Locale = locale;
			return display;
		});
	}

	internal static GameObject ConfirmationPanel()
	{
		GameObject root = Ui("Confirmation Panel", null);
		var nav = root.AddComponent<GamepadUINavigation>();
		var panel = root.AddComponent<ConfirmationPanelScreen>();
		PanelOpens(root);
		panel.CloseAnim = "Close";
		GameObject canvas = Ui("Canvas", root.transform);
		canvas.AddComponent<Canvas>();
		panel.Panel = (RectTransform)Ui("Panel", canvas.transform).transform;
		panel.messageText = Ui("Message", panel.Panel).AddComponent<TextMeshProUGUI>();
		Selectable confirm = MenuButton("Yes", 0, panel.Panel.gameObject, panel.OnApprove);
		Selectable deny = MenuButton("No", 1, panel.Panel.gameObject, panel.OnDeny);
		deny.gameObject.SetActive(false);
		Set(panel, "confirmButton", confirm);
		Set(panel, "denyButton", deny);
		nav.initialSelection = confirm;
		return root;
	}

	/// <summary>A button laid out in a column, its label localized, its click calling the screen.</summary>
	internal static Button MenuButton(string label, int row, GameObject parent, UnityAction onClick)
	{
		GameObject go = Ui(label + " Button", parent.transform);
		go.transform.localPosition = new Vector3(0f, -60f * row, 0f);
		go.AddComponent<Image>();
		var button = go.AddComponent<Button>();
		button.onClick.AddPersistentListener(onClick);
		Label(label, go.transform);
		return button;
	}

	/// <summary>A text whose key is localized.</summary>
	internal static GameObject Label(string text, Transform parent)
	{
		GameObject go = Ui("Label", parent);
		go.AddComponent<TextMeshProUGUI>().text = text;
		go.AddComponent<UITextLocalizer>();
		return go;
	}

	internal static GameObject Node(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	internal static GameObject Ui(string name, Transform parent, bool active = true)
	{
		var go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	internal static MusicData Music(string name)
	{
		var data = ScriptableObject.CreateInstance<MusicData>();
		data.Clip = new AudioClip { name = name, length = 120f };
		data.VolumeScale = 1f;
		return data;
	}

	internal static AnimationClip Clip(string name, float length, params (float time, string function)[] events)
	{
		var clip = new AnimationClip { name = name, length = length };
		foreach (var (time, function) in events) clip.AddEvent(new AnimationEvent { time = time, functionName = function });
		return clip;
	}

	internal static void Animate(GameObject go, params AnimationClip[] clips)
	{
		go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
	}

	/// <summary>An AnimatedScreenState's animator: it opens, and its close trigger ("close") leads to the close.</summary>
	internal static Animator Opens(GameObject root)
	{
		Animate(root, Clip("Open", 0.3f, (0.3f, "OnOpenComplete")), Clip("close", 0.3f, (0.3f, "OnCloseComplete")));
		return root.GetComponent<Animator>();
	}

	/// <summary>A panel's animator: it opens, and its "Close" state closes it, each ending in the event the panel waits for.</summary>
	internal static Animator PanelOpens(GameObject root)
	{
		Animate(root, Clip("Open", 0.3f, (0.3f, "OnOpenAnimDone")), Clip("Close", 0.3f, (0.3f, "OnCloseAnimDone")));
		return root.GetComponent<Animator>();
	}

	/// <summary>A private serialized field (of the class or a base class), as the scene file sets it.</summary>
	internal static void Set(object target, string field, object value)
	{
		FieldInfo info = null;
		for (Type type = target.GetType(); info == null; type = type.BaseType) info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
		info.SetValue(target, value);
	}
}
