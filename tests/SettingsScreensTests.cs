using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The settings views of the start, opened from the main menu as the game opens them and used through their
/// buttons, sliders and keys.</summary>
public class SettingsScreensTests : World
{
	/// <summary>Settings opens from the menu; each of its buttons opens its screen, which Cancel closes back to it;
	/// Discord goes to the browser; Back closes Settings back to the menu.</summary>
	[Fact]
	public void SettingsOpensItsScreensAndClosesBackToTheMenu()
	{
		ScreenState settings = OpenSettings();
		Assert.Contains("Screens: Main Menu > Settings\n", ScreenView.Describe());
		Assert.Equal("1920x1080", ((SettingsScreen)settings).ResText.text);
		foreach (var (button, screen) in new[] { ("Audio", "Audio Settings"), ("Video", "Video Settings"), ("Game", "Game Settings"), ("Controls", "Controls Settings") })
		{
			Assert.Equal(screen, Open(button).name);
			Program.Apply("Backspace");
			Assert.Null(settings.ChildScreen);
		}
		Click(settings, "Discord");
		Assert.Equal(new[] { ((SettingsScreen)settings).DiscordUrl }, Engine.OpenedUrls);
		Click(settings, "Back");
		Frames(30);
		Assert.Contains("Screens: Main Menu\n", ScreenView.Describe());
		Assert.Empty(Errors);
	}

	/// <summary>Left on the music slider lowers VOLUME_MUSIC by a step, kept in the data folder, and the menu music
	/// plays at the new volume.</summary>
	[Fact]
	public void TheMusicSliderStoresTheVolumeAndTheMenuMusicFollows()
	{
		OpenSettings();
		Open("Audio");
		Program.Apply("DownArrow");
		Program.Apply("LeftArrow");
		Assert.Contains("int\tVOLUME_MUSIC\t98", File.ReadAllText(Path.Combine(DataFolder, "PlayerPrefs.txt")));
		AudioSource music = Object.FindObjectsOfType<AudioSource>().Single(s => s.clip != null && s.clip.name == "Menu Theme");
		Assert.Equal(0.98f, music.volume, 3);
	}

	/// <summary>Each video row steps its key; the brightness slider stores BRIGHT; the info key on the FPS row shows
	/// its details on the Confirmation Panel.</summary>
	[Fact]
	public void VideoRowsChangeTheirKeysAndTheInfoKeyShowsDetails()
	{
		OpenSettings();
		var video = (VideoSettingsScreen)Open("Video");
		foreach (string row in new[] { "Display Mode", "Resolution", "VSync", "Frame Rate", "Lock Resolution", "Camera Shake" }) Click(video, row);
		video.BrightnessSlider.value = 15;
		Assert.Equal((0, 1920, 0, 1, 0, 0, 15), (PlayerPrefs.GetInt("FULLSCREEN"), PlayerPrefs.GetInt("RES_W"), PlayerPrefs.GetInt("VSYNC"),
			PlayerPrefs.GetInt("FPS"), PlayerPrefs.GetInt("LOCK_RES"), PlayerPrefs.GetInt("CAM_SHAKE"), PlayerPrefs.GetInt("BRIGHT")));

		foreach (string key in new[] { "DownArrow", "DownArrow", "DownArrow", "C" }) Program.Apply(key);
		Assert.Equal(video.FpsDetailText, ((ConfirmationPanelScreen)video.ChildScreen).messageText.text);
	}

	/// <summary>Each game row steps its key; the crash reports row asks on the Confirmation Panel and stores the
	/// answer.</summary>
	[Fact]
	public void GameRowsChangeTheirKeysAndAnalyticsIsAsked()
	{
		OpenSettings();
		ScreenState game = Open("Game");
		foreach (string row in new[] { "Dyslexic Font", "Sprint Mode", "Unfocused", "Keyboard Throw", "Controller Throw", "Speedrun Timer", "Speedrun Dialog", "Big Dialog" }) Click(game, row);
		Assert.Equal((1, 2, 1, 1, 0, 1, 1, 1), (PlayerPrefs.GetInt("DYSLEX_FONT"), PlayerPrefs.GetInt("SPRINT"), PlayerPrefs.GetInt("UNFOCUS"), PlayerPrefs.GetInt("THROW_KEYBOARD"),
			PlayerPrefs.GetInt("THROW_CONTROLLER"), PlayerPrefs.GetInt("SPEED_TIMER"), PlayerPrefs.GetInt("SPEED_DIALOG"), PlayerPrefs.GetInt("BIG_DIALOG")));

		Click(game, "Crash Reports");
		Frames(20);
		Click(game.ChildScreen, "Yes");
		Frames(20);
		Assert.Null(game.ChildScreen);
		Assert.Equal(1, PlayerPrefs.GetInt("ANALYTICS"));
	}

	/// <summary>Right on the keyboard throw row steps its key; the info key shows the throw details; erasing, confirmed
	/// on the Confirmation Panel, deletes the preferences.</summary>
	[Fact]
	public void ControlsRowsChangeTheirKeysAndErasingWipesThePreferences()
	{
		OpenSettings();
		ScreenState controls = Open("Controls");
		Program.Apply("DownArrow");
		Program.Apply("RightArrow");
		Assert.Equal(1, PlayerPrefs.GetInt("THROW_KEYBOARD"));
		Program.Apply("C");
		Assert.Equal(((ControlsSettingsScreen)controls).ThrowControlsInfoText, ((ConfirmationPanelScreen)controls.ChildScreen).messageText.text);
		Frames(20);
		Program.Apply("Return");
		Frames(20);

		Click(controls, "Erase Preferences");
		Frames(20);
		Click(controls.ChildScreen, "Erase");
		Frames(20);
		Assert.False(PlayerPrefs.HasKey("THROW_KEYBOARD"));
	}

	/// <summary>The menu without the locale chooser and the crash report prompt, and Settings opened from it.</summary>
	ScreenState OpenSettings()
	{
		OpenMenu(1).OpenSettings();
		Frames(20);
		return Object.FindObjectOfType<SettingsScreen>();
	}

	/// <summary>Clicks the top screen's button with that label and returns the screen it opens.</summary>
	static ScreenState Open(string button)
	{
		ScreenState top = Object.FindObjectsOfType<ScreenState>().Single(s => s.ChildScreen == null && s.ParentScreen != null);
		Click(top, button);
		Frames(1);
		return top.ChildScreen;
	}

	/// <summary>A submit on the screen's button whose label starts with that text, as the player gives it.</summary>
	static void Click(ScreenState screen, string label)
	{
		screen.GetComponentsInChildren<Button>().Single(b => b.GetComponentInChildren<TMP_Text>().text.StartsWith(label)).OnSubmit(null);
	}
}
