using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenveTro.Debugger;

/// <summary>The Keybindings, Change Locale and Log Tracker screens, pushed by name from the main menu as the settings
/// screen pushes them, and the log tracker's crash report.</summary>
public class ToolScreensTests : World
{
	static string Screens() { return ScreenView.Describe().Split('\n')[1]; }

	/// <summary>Picking the WASD layout makes the game name that layout's keys; Default names its own again; Cancel
	/// closes the screen back to the menu.</summary>
	[Fact]
	public void TheKeyboardLayoutPickedNamesItsKeysAndCancelCloses()
	{
		OpenMenu(600).PushScreen("Keybindings");
		Frames(2);
		Program.Apply("DownArrow");
		Program.Apply("Return");
		Assert.Equal("SPACE", InputHelper.GetKeyName("Jump", false));
		Program.Apply("W");
		Program.Apply("Return");
		Assert.Equal("Z", InputHelper.GetKeyName("Jump", false));

		Program.Apply("Backspace");
		Assert.Equal("Screens: Main Menu", Screens());
	}

	/// <summary>Moving to a locale previews it; confirming keeps it and the screen closes back to the menu.</summary>
	[Fact]
	public void AHighlightedLocalePreviewsAndAClickedOneIsKept()
	{
		OpenMenu(600).PushScreen("Change Locale");
		Frames(30);
		Assert.Contains("Selected: en", ScreenView.Describe());
		Program.Apply("DownArrow");
		Assert.Equal("fr", LocalizationManager.GetLocale());
		Program.Apply("DownArrow");
		Program.Apply("Return");
		Frames(30);
		Assert.Equal("es", PlayerPrefs.GetString("locale"));
		Assert.Equal("Screens: Main Menu", Screens());
	}

	/// <summary>The viewer lists every message tracked so far, condition and stack trace; closing it calls its
	/// closedCallback.</summary>
	[Fact]
	public void TheLogViewerListsTheTrackedMessagesAndReportsItsClose()
	{
		MainMenuScreen menu = OpenMenu(2);
		Debug.LogWarning("A warning to list");
		var viewer = (LogTrackerDisplay)menu.PushScreen("Log Tracker");
		bool closed = false;
		viewer.closedCallback += () => closed = true;
		Frames(1);
		string[] shown = viewer.GetComponentsInChildren<LogMessageDisplay>().Select(d => d.GetComponentsInChildren<Text>()[0].text).ToArray();
		Assert.Equal(LogTracker.Messages.Select(m => m.logMessage), shown);
		Assert.Contains("A warning to list", shown);

		Program.Apply("Backspace");
		Assert.True(closed);
		Assert.Equal("Screens: Main Menu", Screens());
	}

	/// <summary>With analytics on, an error logged goes out as one crash report mail; the same error again does not.</summary>
	[Fact]
	public void AnErrorWithAnalyticsOnIsMailedOnce()
	{
		OpenMenu(2);
		PlayerPrefs.SetInt("ANALYTICS", 1);
		int sent = CrashMail.MailService.Sent.Count;
		Debug.LogError("Something broke");
		Frames(30);
		Debug.LogError("Something broke");

		var mail = Assert.Single(CrashMail.MailService.Sent.Skip(sent));
		Assert.Equal("Error report, version " + Application.version, mail.Key);
		Assert.Contains("Something broke", mail.Value);
	}
}
