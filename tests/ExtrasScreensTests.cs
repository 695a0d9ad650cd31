using System.Linq;
using UnityEngine;
using Xunit;

public class ExtrasScreensTests : World
{
	/// <summary>The achievements from the menu: the one unlocked in the preferences shows its unlocked sprite, the
	/// others locked, a locked hidden one "???"; moving shows the selected one's name and description; Cancel closes.</summary>
	[Fact]
	public void AchievementsShowTheirUnlockStateAndTheSelectedInfoAndCloseOnCancel()
	{
		PlayerPrefs.SetString("ACHIEVEMENTS", "COLLECTION_GEMS_10");
		AchievementManager.InitializeAchievements();
		OpenMenu(1).OpenAchievements();
		Frames(30);
		var elements = Object.FindObjectsOfType<AchievementInspectionElement>();
		Assert.Equal(12, elements.Length);
		foreach (var e in elements)
			Assert.Equal(e.AchievementKey == "COLLECTION_GEMS_10" ? "Achievement Unlocked" : "Achievement Locked", e.DisplayImage.sprite.name);
		Assert.Equal("???", elements.Single(e => e.AchievementKey == "PIP_STRIKE_WEAKNESS").NameText.text);

		Program.Apply("RightArrow");
		Assert.Contains("Selected: Gem Finder\nTexts: Gem Finder | Find 10 gems. |", ScreenView.Describe());
		Program.Apply("Backspace");
		Frames(30);
		Assert.Contains("Screens: Main Menu\n", ScreenView.Describe());
		Assert.Null(Object.FindObjectOfType<AchievementsScreen>());
	}

	/// <summary>The credits from the menu fade in, scroll twice as fast while Confirm is held, skip to their fade-out
	/// on Pause and then close back to the menu.</summary>
	[Fact]
	public void CreditsFadeInScrollFasterOnConfirmSkipOnPauseAndClose()
	{
		OpenMenu(1).OpenCredits();
		var credits = Object.FindObjectOfType<CreditsScreen>();
		Frames(30);
		Assert.DoesNotContain("Credits", ScreenView.Describe().Split('\n').Last());
		Frames(93);
		Assert.Contains("Texts: Credits", ScreenView.Describe());

		float y = credits.ScrollViewParent.anchoredPosition.y;
		Frames(60);
		float plain = credits.ScrollViewParent.anchoredPosition.y - y;
		Engine.SetKey(KeyCode.Return, true);
		Frames(60);
		Engine.SetKey(KeyCode.Return, false);
		Assert.Equal(2 * plain, credits.ScrollViewParent.anchoredPosition.y - y - plain, 2);

		Program.Apply("Escape");
		Frames(200);
		Assert.Contains("Screens: Main Menu\n", ScreenView.Describe());
		Assert.Null(Object.FindObjectOfType<CreditsScreen>());
	}
}
