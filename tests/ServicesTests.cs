using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The game's core services (events, pause, settings, saves, scene hand-over, achievements) as the game's own
/// classes use them.</summary>
public class ServicesTests : World
{
	/// <summary>LockCameraResolution hears the LOCK_RES option OptionsValues announces, also while its object is
	/// inactive; once its object is destroyed it hears nothing more.</summary>
	[Fact]
	public void AnOptionEventReachesItsListenerUntilTheOwnerIsGone()
	{
		var camera = new GameObject("Camera").AddComponent<Camera>();
		var texture = new RenderTexture(320, 180, 0);
		LockCameraResolution locker = null;
		Engine.Build(() =>
		{
			locker = new GameObject("Lock").AddComponent<LockCameraResolution>();
			locker.CameraToLock = camera;
			locker.LockedResTexture = texture;
		});
		OptionsValues.ChangeValue("LOCK_RES", 1);
		Assert.Same(texture, camera.targetTexture);

		locker.gameObject.SetActive(false);
		OptionsValues.ChangeValue("LOCK_RES", 1);
		Assert.Null(camera.targetTexture);

		Object.Destroy(locker.gameObject);
		Frames(1);
		OptionsValues.ChangeValue("LOCK_RES", 1);
		Assert.Equal(1, PlayerPrefs.GetInt("LOCK_RES"));
		Assert.Null(camera.targetTexture);
		Assert.Empty(Errors);
	}

	/// <summary>Layers of different groups stack: a room's PauseHandler keeps its IPausable physics off and a
	/// PauseListener reports one pause until the last layer goes; a release needs the layer's own group and tag, the
	/// same tag twice needs two releases, and the main menu's wipe releases everything.</summary>
	[Fact]
	public void PauseLayersStackAndReleaseByGroupAndTag()
	{
		PauseController.WipeAllPauseStatus();
		var room = new GameObject("Room");
		var physics = room.AddComponent<PhysicsUpdater>();
		room.AddComponent<PauseHandler>();
		var listener = room.AddComponent<PauseListener>();
		var heard = new List<string>();
		listener.OnPause = new PauseListener.PauseListenerCallback();
		listener.OnResume = new PauseListener.PauseListenerCallback();
		listener.OnPause.AddListener(tag => heard.Add("pause " + tag));
		listener.OnResume.AddListener(tag => heard.Add("resume " + tag));

		PauseController.UserPause(ReadSignScreen.PAUSE_TAG);
		PauseController.BeginSequence("ROOM_SWITCH");
		PauseController.UserResume("other");
		PauseController.EndSequence(ReadSignScreen.PAUSE_TAG);
		Assert.True(PauseController.UserPaused);
		PauseController.UserResume(ReadSignScreen.PAUSE_TAG);
		Assert.False(PauseController.UserPaused);
		Assert.False(physics.enabled);
		PauseController.EndSequence("ROOM_SWITCH");
		Assert.True(physics.enabled);
		Assert.Equal(new[] { "pause READABLE", "resume ROOM_SWITCH" }, heard);

		PauseController.UserPause("opt");
		PauseController.UserPause("opt");
		PauseController.UserResume("opt");
		Assert.True(PauseController.UserPaused);
		PauseController.BeginTutorial("tut");
		PauseController.WipeAllPauseStatus();
		Assert.False(PauseController.UserPaused);
		Assert.True(physics.enabled);
		Assert.Equal("resume opt", heard[heard.Count - 1]);

		// A listener for the user's pause only is not held by a sequence's pause and release.
		var userOnly = room.AddComponent<PauseListener>();
		userOnly.PauseGroup = PauseController.PauseGroup.UserPause;
		userOnly.OnPause = new PauseListener.PauseListenerCallback();
		userOnly.OnResume = new PauseListener.PauseListenerCallback();
		userOnly.OnPause.AddListener(tag => heard.Add("user pause " + tag));
		userOnly.OnResume.AddListener(tag => heard.Add("user resume " + tag));
		PauseController.BeginSequence("ROOM_SWITCH");
		PauseController.EndSequence("ROOM_SWITCH");
		PauseController.UserPause("opt");
		PauseController.UserResume("opt");
		Assert.Equal(new[] { "user pause opt", "user resume opt" }, heard.Where(h => h.StartsWith("user")));
	}

	/// <summary>The audio settings screen's master slider stores the volume and applies it; after a restart without a
	/// clean exit the OptionsInitializer applies the stored value and a new screen shows it.</summary>
	[Fact]
	public void AVolumeSetOnTheSettingsScreenIsStoredAndReadBackAfterARestart()
	{
		AudioSettingsScreen screen = AudioScreen();
		Frames(2);
		screen.MasterVolumeSlider.value = 30;
		Assert.Equal(60, PlayerPrefs.GetInt("VOLUME_MASTER"));
		Assert.Equal(0.6f, AudioListener.volume, 3);

		Engine.Reset();
		AudioListener.volume = 1f;
		new GameObject("Options").AddComponent<OptionsInitializer>();
		screen = AudioScreen();
		Frames(1);
		Assert.Equal(0.6f, AudioListener.volume, 3);
		Assert.Equal(30f, screen.MasterVolumeSlider.value);
	}

	static AudioSettingsScreen AudioScreen()
	{
		AudioSettingsScreen screen = null;
		Engine.Build(() =>
		{
			screen = new GameObject("Audio Settings").AddComponent<AudioSettingsScreen>();
			screen.MasterVolumeSlider = new GameObject("Master").AddComponent<Slider>();
			screen.MusicVolumeSlider = new GameObject("Music").AddComponent<Slider>();
			screen.SfxVolumeSlider = new GameObject("Sfx").AddComponent<Slider>();
			screen.DialogVolumeSlider = new GameObject("Dialog").AddComponent<Slider>();
			screen.MasterVolumeSlider.onValueChanged.AddListener(v => screen.Changed_MasterVolume());
		});
		return screen;
	}

	/// <summary>A saved slot reads back whole, and the slot list shows it and the autosave of it; a damaged file is
	/// reported, listed as an empty slot, and loads as a new game.</summary>
	[Fact]
	public void ASaveReadsBackAndADamagedOneIsReportedInvalid()
	{
		SaveData.LoadFromDisk("SLOT_1", false, "Default");
		SaveData.GlobalSwitches["GATE_OPEN"] = true;
		SaveData.HeroStats.ModifyGoldForWorld(SaveData.CurrentWorldName, 250);
		SaveData.SaveToDisk();
		SaveData.WipeLoadedData();
		SaveData.LoadFromDisk("SLOT_1", false, "Default");
		Assert.True(SaveData.GlobalSwitches["GATE_OPEN"]);
		SaveSlotData.SlotSummary[] slots = SaveSlotData.GetAllSlots();
		Assert.Equal(2, slots.Length);
		Assert.All(slots, s => Assert.Equal(("SLOT_1", 1, 250, "Default"), (s.Name, s.SlotID, s.Gold, s.HeroSkin)));
		Assert.True(SaveSlotData.AutosaveExistsForSlot("SLOT_1"));
		Assert.Empty(Errors);

		string file = Path.Combine(DataFolder, "saveslots", "SLOT_1.dat");
		byte[] bytes = File.ReadAllBytes(file);
		File.WriteAllBytes(file, bytes[..(bytes.Length / 2)]);
		Assert.Contains(SaveSlotData.GetAllSlots(), s => s.Name == "" && s.SlotID == 1);
		SaveData.LoadFromDisk("SLOT_1", false, "Default");
		Assert.False(SaveData.GlobalSwitches.ContainsKey("GATE_OPEN"));
		Assert.Equal("SLOT_1", SaveData.LoadedSaveSlotName);
		Assert.Contains(Errors, e => e.StartsWith("Failed to load save data"));
	}

	/// <summary>A load request made as the load screen makes it crosses the loading scene and reaches the room loader
	/// of the shared scene; the next shared scene gets no request.</summary>
	[Fact]
	public void ALoadRequestSurvivesASceneLoadAndIsConsumedOnce()
	{
		ScenePersistentLoading.ConsumeLoad();
		RoomLoadingManager manager = null;
		Engine.RegisterScene("LoadingScreen", () => new GameObject("Loading"));
		Engine.RegisterScene(LevelEditorHelper.SharedSceneName, () => manager = new GameObject("Rooms").AddComponent<RoomLoadingManager>());

		ScenePersistentLoading.BeginLoading("Cave3", false, ScenePersistentLoading.PersistentLoadType.Standard, "FinalDungeon", false);
		SceneManager.LoadScene("LoadingScreen");
		Frames(1);
		Assert.True(ScenePersistentLoading.IsLoading);
		SceneManager.LoadScene(LevelEditorHelper.SharedSceneName);
		Frames(1);
		Assert.False(ScenePersistentLoading.IsLoading);
		Assert.Equal(("Cave3", "FinalDungeon"), (manager.InitialRoomName, manager.WorldMapName));

		SceneManager.LoadScene(LevelEditorHelper.SharedSceneName);
		Frames(1);
		Assert.Equal(("RoomSwitch1", "WorldNew"), (manager.InitialRoomName, manager.WorldMapName));
	}

	/// <summary>An achievement a cutscene unlocks outlives the settings screen's erase of all preferences (confirmed
	/// on its panel) and a restart: the achievements list shows a hidden one by name.</summary>
	[Fact]
	public void AnAchievementSurvivesThePreferencesWipe()
	{
		AchievementManager.InitializeAchievements();
		CutsceneUnlockAchievement unlock = null;
		Engine.Build(() =>
		{
			var step = new GameObject("Step").AddComponent<Cutscene_steps>();
			unlock = step.gameObject.AddComponent<CutsceneUnlockAchievement>();
			unlock.AchievementKey = "SKILL_NODEATHS";
		});
		unlock.RunStep();
		PlayerPrefs.SetString("locale", "fr");
		MainMenuScene.Register();
		var settings = new GameObject("Game Settings");
		new GameObject("Canvas").AddComponent<Canvas>().transform.SetParent(settings.transform);
		settings.AddComponent<GameSettingsScreen>().WipePlayerPrefs();
		Frames(1);
		Object.FindObjectOfType<ConfirmationPanelScreen>().OnApprove();
		Frames(40);

		Engine.Shutdown();
		Engine.Reset();
		AchievementManager.InitializeAchievements();
		Assert.False(PlayerPrefs.HasKey("locale"));
		var element = new GameObject("Achievement").AddComponent<AchievementInspectionElement>();
		element.AchievementKey = "SKILL_NODEATHS";
		element.AchievementName = "Deathless";
		element.HiddenAchievement = true;
		Assert.Equal("Deathless", element.GetElementInfo().Name);
	}
}
