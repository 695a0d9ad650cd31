using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : World
{
	/// <summary>The start on an empty data folder: the locale chooser, a language chosen with right and Confirm,
	/// stored; then the splash, and the menu with its options after their delay; Quit ends the loop.</summary>
	[Fact]
	public void FirstRunChoosesALocaleThenReachesTheMenuAndQuits()
	{
		MainMenuScene.Register();
		SceneManager.LoadScene(MainMenuScene.Name);
		Frames(40);
		Assert.Contains("Texts: en", ScreenView.Describe());

		Program.Apply("RightArrow");
		Frames(40);
		Assert.Contains("Texts: fr", ScreenView.Describe());
		Program.Apply("Return");
		Assert.Equal("fr", PlayerPrefs.GetString("locale"));
		Assert.Contains("locale\tfr", File.ReadAllText(Path.Combine(DataFolder, "PlayerPrefs.txt")));

		Frames(600);
		string view = ScreenView.Describe();
		Assert.Contains("Screens: Main Menu > Confirmation Panel", view);
		Program.Apply("Return");
		Frames(40);
		Assert.Contains("Texts: Play | Demo | Settings | Achievements | Credits | Quit", ScreenView.Describe());
		Assert.Equal(0, PlayerPrefs.GetInt("ANALYTICS", 1));

		foreach (string key in new[] { "DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow" }) Program.Apply(key);
		Assert.Contains("Selected: Quit", ScreenView.Describe());
		Program.Apply("Return");
		Assert.True(Engine.QuitRequested);
	}
}
