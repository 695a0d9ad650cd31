// Part of the start: the Keybindings, Change Locale and Log Tracker screens as their prefabs would hold them, for the
// screens' code to run and no more. Art is a blank placeholder; texts are the English keys the code localizes.
using Rewired.UI.ControlMapper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZenveTro.Debugger;
using static MainMenuScene;

public static class ToolScreens
{
	public static void Register()
	{
		Engine.RegisterResource("ScreenStates/Keybindings", Keybindings);
		Engine.RegisterResource("ScreenStates/Change Locale", ChangeLocale);
		Engine.RegisterResource("ScreenStates/Log Tracker", LogTracker);
	}

	/// <summary>The control mapper (its own grid of bindings is the package's) and the two keyboard layouts.</summary>
	static GameObject Keybindings()
	{
		GameObject root = Ui("Keybindings", null);
		var nav = root.AddComponent<GamepadUINavigation>();
		var screen = root.AddComponent<KeybindingsScreen>();
		GameObject canvas = Ui("Canvas", root.transform);
		canvas.AddComponent<Canvas>();
		Set(screen, "mapper", Ui("Control Mapper", canvas.transform).AddComponent<ControlMapper>());
		screen.ScrollContent = Ui("Scroll View", canvas.transform).AddComponent<ScrollRect>();
		nav.initialSelection = MenuButton("Default", 0, canvas, screen.Click_SelectKeyboard1);
		MenuButton("WASD", 1, canvas, screen.Click_SelectKeybard2);
		return root;
	}

	/// <summary>One option per locale, named by its code: highlighting it previews the locale, clicking it picks it.</summary>
	static GameObject ChangeLocale()
	{
		GameObject root = Ui("Change Locale", null);
		root.AddComponent<GamepadUINavigation>();
		var screen = root.AddComponent<ChangeLocaleScreen>();
		screen.Animator = Opens(root);
		GameObject canvas = Ui("Canvas", root.transform);
		canvas.AddComponent<Canvas>();
		screen.Options = new Selectable[Locales.Length];
		for (int i = 0; i < Locales.Length; i++)
		{
			GameObject option = Ui(Locales[i], canvas.transform);
			option.transform.localPosition = new Vector3(0f, -60f * i, 0f);
			option.AddComponent<Image>();
			var button = option.AddComponent<Button>();
			button.onClick.AddPersistentListener(screen.Click_Locale, Locales[i]);
			option.AddComponent<ButtonHighlightAction>().OnHighlight.AddPersistentListener(screen.Highlight_Locale, Locales[i]);
			Ui("Label", option.transform).AddComponent<TextMeshProUGUI>().text = Locales[i];
			screen.Options[i] = button;
		}
		return root;
	}

	/// <summary>The group the messages are listed in, and the display each message gets.</summary>
	static GameObject LogTracker()
	{
		GameObject root = Ui("Log Tracker", null);
		root.AddComponent<GamepadUINavigation>();
		var display = root.AddComponent<LogTrackerDisplay>();
		GameObject canvas = Ui("Canvas", root.transform);
		canvas.AddComponent<Canvas>();
		Set(display, "logMessagesGroup", Ui("Log Messages", canvas.transform).AddComponent<VerticalLayoutGroup>());
		GameObject entry = Ui("Log Message", null);
		var message = entry.AddComponent<LogMessageDisplay>();
		Set(message, "_condition", Ui("Condition", entry.transform).AddComponent<Text>());
		Set(message, "_stacktrace", Ui("Stack Trace", entry.transform).AddComponent<Text>());
		Set(display, "LogMessageDisplayPrefab", entry);
		return root;
	}
}
