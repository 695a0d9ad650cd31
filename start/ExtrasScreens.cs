// Part of the start: the main menu's Achievements and Credits screens as their prefabs would hold them, for the code to
// run and no more. Art is a blank placeholder; texts are the English keys the code localizes.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static MainMenuScene;

public static class ExtrasScreens
{
	/// <summary>The achievements the game's code unlocks by key: key, name, description, hidden.</summary>
	static readonly (string key, string name, string description, bool hidden)[] Achievements =
	{
		("COLLECTION_CHESTS", "Treasure Seeker", "Open every chest.", false),
		("COLLECTION_GEMS_10", "Gem Finder", "Find 10 gems.", false),
		("COLLECTION_GEMS_25", "Gem Collector", "Find 25 gems.", false),
		("COLLECTION_GEMS_51", "Gem Hoarder", "Find 51 gems.", false),
		("COLLECTION_SATCHEL_10", "Deep Pockets", "Get 10 satchel upgrades.", false),
		("INTERACT_READABLE", "Reader", "Read a sign.", false),
		("INVENTORY_STONES_30", "Stone Heap", "Carry 30 stones.", false),
		("PIP_STRIKE_WEAKNESS", "Weak Spot", "Land a critical strike on a weakness.", true),
		("SKILL_NODEATHS", "Deathless", "Finish the game without dying or assists.", false),
		("SKILL_PERFECTBOSS", "Untouched", "Defeat a boss without taking damage.", false),
		("SKILL_SPEEDRUN", "Swift", "Finish the game in under three hours without assists.", false),
		("UPGRADE_HEARTS", "Full Heart", "Reach 10 hearts.", false),
	};

	public static void Register()
	{
		Engine.RegisterResource("ScreenStates/Achievements", AchievementsView);
		Engine.RegisterResource("ScreenStates/Credits MainMenu", CreditsView);
	}

	static GameObject AchievementsView()
	{
		GameObject root = Ui("Achievements", null);
		root.AddComponent<GamepadUINavigation>();
		var screen = root.AddComponent<AchievementsScreen>();
		screen.Animator = Opens(root);
		// The menu sits with the screen's navigation, which moves through the elements and tells them of focus.
		screen.InspectMenu = root.AddComponent<InspectionMenu>();
		screen.InspectMenu.DynamicallyPlaceInfoVisualizer = false;
		GameObject canvas = Ui("Canvas", root.transform);
		canvas.AddComponent<Canvas>();

		GameObject info = Ui("Info", canvas.transform);
		info.transform.localPosition = new Vector3(0f, 120f, 0f);
		var visualizer = info.AddComponent<InspectionMenuInfoVisualizer>();
		visualizer.NameText = Ui("Name", info.transform).AddComponent<TextMeshProUGUI>();
		GameObject text = Ui("Description", info.transform);
		text.AddComponent<TextMeshProUGUI>();
		visualizer.DescriptionText = text.AddComponent<UITMPTagParser>();
		screen.InspectMenu.InfoVisualizer = visualizer;

		var locked = new Sprite { name = "Achievement Locked" };
		var unlocked = new Sprite { name = "Achievement Unlocked" };
		var elements = new InspectionMenuElement[Achievements.Length];
		for (int i = 0; i < elements.Length; i++)
		{
			var (key, name, description, hidden) = Achievements[i];
			GameObject go = Ui(key, canvas.transform);
			go.transform.localPosition = new Vector3(-240f + 160f * (i % 4), 40f - 80f * (i / 4), 0f);
			var element = go.AddComponent<AchievementInspectionElement>();
			element.DisplayImage = go.AddComponent<Image>();
			go.AddComponent<Button>();
			element.AchievementKey = key;
			element.AchievementName = name;
			element.AchievementDescription = description;
			element.HiddenAchievement = hidden;
			element.LockedSprite = locked;
			element.UnlockedSprite = unlocked;
			element.NameText = Ui("Name", go.transform).AddComponent<TextMeshProUGUI>();
			elements[i] = element;
		}
		screen.InspectMenu.AllElementsByStartingPriority = elements;
		return root;
	}

	static GameObject CreditsView()
	{
		GameObject root = Ui("Credits MainMenu", null);
		root.AddComponent<GamepadUINavigation>().useSelectionIndicator = false;
		var screen = root.AddComponent<CreditsScreen>();
		screen.CreditsStyle = CreditsScreen.Style.MainMenu;
		// Cancel and Pause steer the credits (hold to pause, skip) instead of closing them.
		Set(screen, "popOnGamepadStart", false);
		GameObject canvas = Ui("Canvas", root.transform);
		canvas.AddComponent<Canvas>();
		screen.FadeGroup = canvas.AddComponent<CanvasGroup>();
		screen.FadeGroup.alpha = 0f;

		// The credits scroll up by the height of their content, a blank panel with a title.
		screen.ScrollViewParent = (RectTransform)Ui("Scroll View", canvas.transform).transform;
		var panel = (RectTransform)Ui("Credits Panel", screen.ScrollViewParent).transform;
		panel.gameObject.AddComponent<Image>();
		panel.sizeDelta = new Vector2(640f, 360f);
		screen.FinalYPos = panel.sizeDelta.y;
		Ui("Title", panel).AddComponent<TextMeshProUGUI>().text = "Credits";
		return root;
	}
}
