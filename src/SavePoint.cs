/*
 * Runs a campfire save point. Interacting takes control from the player and tweens them onto the
 * seat. From there, a disabled campfire plays its cutscene or stands the player back up, and an
 * enabled one opens the save screen. The screen's decision drives the rest. Rest refills life and
 * stamina and then either fades out and loads a pending flashback scene, or saves to disk, fades
 * and stands the player up on timers. Teleport loads a chosen room after a delay, and Leave stands
 * up at once. Every delayed step is a Timer advanced in FixedUpdate.
 */
using UnityEngine;
using NaughtyAttributes;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

public class SavePoint : Interactable 
{ 
	public int SavePointId; 
	public Transform SeatPos; 
	public float SitTweenDuration = 1f;
	public float ScreenFadeDuration = 1f;
	public float FlashbackStartDelay = 3.5f;
	public bool ShouldShowZs = true;
	public float ShowZsDelay = 1f;
	public AudioClip sit; 
	public AudioClip stand; 
	public int Direction = -1;	
	public float SceneTransitionDelay = 2f;
	public string ZsText = "ZZZZZzzzzzzzz";
	public Cutscene_starter TeleportCutscene;
	public SaveGameText GameSavedText;
	
	public bool CheckForUpgradeCountOnStand;
	[ShowIf("CheckForUpgradeCountOnStand")]
	public UpgradeType.UpgradeCategory UpgradeToCheckCountOf = UpgradeType.UpgradeCategory.KeyFragment;
	[ShowIf("CheckForUpgradeCountOnStand")]
	public int NumUpgradesToHave = 6;
	[ShowIf("CheckForUpgradeCountOnStand")]
	public string GlobalSwitchToSetIfEnoughUpgrades = "STONES_READY";
	[ShowIf("CheckForUpgradeCountOnStand")]
	public GameObject TimeToTurnInUpgradesIndicator;
	
	public bool CheckForDisabledCampfire;
	[ShowIf("CheckForDisabledCampfire")]
	public string GlobalSwitchForDisabledCampfire = "GAVE_TWIGS_FRAGS";
	[ShowIf("CheckForDisabledCampfire")]
	public RuntimeAnimatorController DisabledCampfireAnimator;
	[ShowIf("CheckForDisabledCampfire")]
	public GameObject[] ObjectsToDisableWhenDisabled;
	[ShowIf("CheckForDisabledCampfire")]
	public Cutscene_starter CutsceneOnInteractDisabled;
	
	public FlashbackCutsceneStarter[] Flashbacks;
	
	private bool _disabled;
	private string _flashbackScene;
	private string _flashbackWorld;
	
	private AudioSource audiosource;
	
	private Timer _sceneTransitionTimer;
	private string _teleportDestination;
	
	private bool _interacting;
	
	private Timer _standUpTimer;
	private Timer _updateAgeTimer;
	private Timer _flashbackTimer;
	private Timer _showZsTimer;
	
	private Timer _standAnimTimer;
	private Vector2 _startPos;
	
	public const string FADE_SCREEN_EVENT = "FADE_SCREEN";
	public const string FADE_SCREEN_OUT_EVENT = "FADE_SCREEN_OUT";
	public const string FADE_SCREEN_IN_EVENT = "FADE_SCREEN_IN";
	
	private const string SIT_DOWN_ANIM = "sitdown";
	private const string STAND_UP_ANIM = "standup";
	private const string IDLE_ANIM = "barbar_idle_anim";

	void Awake()
	{
		audiosource = GetComponent<AudioSource>();
		
		GlobalEvents.Listen("TUTORIAL_REST", this, onTutorialRest);

		// The disabled look is restored from the global switch each time the campfire wakes.
		if (CheckForDisabledCampfire && GlobalStats.GetSwitchState(GlobalSwitchForDisabledCampfire))
			SetCampfireAsDisabled();
	}
	
	public override bool CanInteract()
	{
		// _interacting is cleared only by OnExitNearby, so the player must leave the nearby range
		// before sitting again.
		return !_interacting && base.CanInteract();
	}
	
	public override void OnInteract()
	{
		_interacting = true;
        	beginSit();
	}
	
	public override void OnEnterNearby() {}
	
	public override void OnExitNearby()
	{
		_interacting = false;
	}

	public void SetCampfireAsDisabled()
	{
		_disabled = true;
		GetComponent<Animator>().runtimeAnimatorController = DisabledCampfireAnimator;
		
		for (int i = 0; i < ObjectsToDisableWhenDisabled.Length; i++)
			ObjectsToDisableWhenDisabled[i].SetActive(false);
	}
	
	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		
		// Timers are created on demand in onSaveCallback; only those that exist are advanced.
		if (_flashbackTimer != null)
			_flashbackTimer.update();
		
		if (_showZsTimer != null)
			_showZsTimer.update();
		
		if (_updateAgeTimer != null)
			_updateAgeTimer.update();
		
		if (_standUpTimer != null)
			_standUpTimer.update();
			
		if (_sceneTransitionTimer != null)
			_sceneTransitionTimer.update();
	}
	
	void beginSit()
	{
		// Control and the cutscene state are taken before the tween; onStand gives both back.
		PlayerReference.PlayerScript.control = false;
		GlobalStats.globstats.OnStartCutscene(true);
		_startPos = PlayerReference.Transform.position;
		
		PlayerReference.PlayerScript.direction = Direction;
		PlayerReference.PlayerScript.anim.Play(SIT_DOWN_ANIM);
		PlayerReference.PlayerScript.state = PlayerStates.sit;
		PlayerReference.PlayerScript.barbararm2.gameObject.SetActive(false);
		
		// The move is horizontal only: the player keeps their starting y, and onSit runs when the
		// tween completes.
		LeanTween.move(PlayerReference.GameObject, new Vector2(SeatPos.position.x, _startPos.y), SitTweenDuration).setOnComplete(() => { onSit(); });
	}
	
	void onSit()
	{
		PlayerReference.PlayerScript.anim.Play(SIT_DOWN_ANIM);
		
		if (_disabled)
		{
			if (CutsceneOnInteractDisabled != null)
				CutsceneOnInteractDisabled.StartManually();
			else
				beginStand(false);
		}
		else
			ShowSaveGameScreen();
		
		// Pitch falls in 0.9 to 1.05, and volume in 0.4 to 0.5 times the SFX volume.
		audiosource.pitch = 0.9f + Random.Range(0.0f, 0.15f);
		audiosource.PlayOneShot(sit, Random.Range(0.4F, 0.5F) * AudioSfxController.GetSfxVolume());
	}
	
	public void ShowSaveGameScreen()
	{		
		// The pushed screen must be a SaveGameScreen; otherwise the cast gives null and the next
		// line throws.
		SaveGameScreen saveScreen = GameHudScreen.Instance.PushScreen("Save Game") as SaveGameScreen;
		saveScreen.DecisionCallback = onSaveCallback;
	}
	
	void beginStand(bool shouldCheckUpgrades)
	{
		audiosource.pitch = 0.8f + UnityEngine.Random.Range(0.0f, 0.15f);
        audiosource.PlayOneShot(stand, UnityEngine.Random.Range(0.4F, 0.5F) * AudioSfxController.GetSfxVolume());
			
		PlayerReference.PlayerScript.anim.Play(STAND_UP_ANIM);
		
		// onStand runs right after the stand-up animation starts, so control returns without
		// waiting for the animation to finish.
		onStand(shouldCheckUpgrades);
	}

	void beginStandCheckUpgrades()
	{
		beginStand(true);
	}
	
	void onStand(bool shouldCheckUpgrades)
	{
		PlayerReference.PlayerScript.state = PlayerStates.idle;
		PlayerReference.PlayerScript.direction = Direction;
		PlayerReference.PlayerScript.anim.Play(IDLE_ANIM);
		PlayerReference.PlayerScript.barbararm2.gameObject.SetActive(true);
		
		GlobalStats.globstats.OnStopCutscene(true);
		
		PlayerReference.PlayerScript.control = true;
		
		if (shouldCheckUpgrades)
			CheckUpgradeCount();
	}
	
	public void CheckUpgradeCount()
	{
		// The switch is set at most once, because an already-set switch skips the count. For
		// example, with NumUpgradesToHave 6, a sixth upgrade of the category in the current world
		// sets it.
		if (CheckForUpgradeCountOnStand && !GlobalStats.GetSwitchState(GlobalSwitchToSetIfEnoughUpgrades) &&
			SaveData.GetUpgradeCountForWorld(UpgradeToCheckCountOf, RoomLoadingManager.GetCurrentWorldName()) >= NumUpgradesToHave)
		{
			GlobalStats.SetSwitchState(GlobalSwitchToSetIfEnoughUpgrades, true, gameObject);
			
			if (TimeToTurnInUpgradesIndicator != null)
				TimeToTurnInUpgradesIndicator.SetActive(true);
		}
	}
	
	void onSaveCallback(SaveGameScreen.SaveCallbackDecision decision, string param)
	{
		switch (decision)
		{
			case SaveGameScreen.SaveCallbackDecision.Rest:
				GlobalStats.globstats.HeroStats.CurrentLife = GlobalStats.globstats.HeroStats.MaxLife;
				GlobalStats.globstats.HeroStats.CompanionStamina = 10000;
				
				// The reset to age 1 happens only after more than 180 minutes of total gameplay.
				if (SaveData.GetTotalGameplayTime().TotalMinutes > 180)
					GlobalStats.globstats.HeroStats.Age = 1;
				
				GlobalEvents.SendEvent(new SaveGameEvent(true, false), false);
				
				bool shouldDoFlashback = false;
				FlashbackCutsceneStarter flashback = null;
				
				// The first flashback whose cutscene is not completed and has any of its switches
				// set is chosen, and flashback keeps it after the break. If none qualifies,
				// flashback holds the last entry, but shouldDoFlashback stays false, so that entry
				// is unused.
				if (Flashbacks.Length > 0)
				{
					for (int i = 0; i < Flashbacks.Length; i++)
					{
						flashback = Flashbacks[i];
						
						if (!GlobalStats.globstats.cutscenes_launched[flashback.CutsceneID].Completed)
						{
							foreach (string flashbackSwitch in flashback.GlobalSwitches)
							{
								if (GlobalStats.GetSwitchState(flashbackSwitch))
									shouldDoFlashback = true;
							}
						}
						
						if (shouldDoFlashback)
							break;
					}
				}

				
				EventNotifier.Event fadeEvent = new EventNotifier.Event();
								
				if (shouldDoFlashback)
				{
					// The flashback path neither writes the save to disk nor stands the player up.
					// Instead, the timer loads the flashback scene after FlashbackStartDelay, and
					// the origin scene and world are stored statically for Cutscene_Flashback.
					_flashbackTimer = new Timer(FlashbackStartDelay, false, true, TeleportToFlashback);
					
					if (ShouldShowZs)
						_showZsTimer = new Timer(ShowZsDelay, false, true, onShowZs);
					
					_flashbackScene = flashback.FlashbackScene;
					// An empty FlashbackWorld falls back to the current world.
					_flashbackWorld = flashback.FlashbackWorld.IsEmpty() ? RoomLoadingManager.GetCurrentWorldName() : flashback.FlashbackWorld;
					
					Cutscene_Flashback.FlashbackOriginScene = gameObject.scene.name;
					Cutscene_Flashback.FlashbackOriginWorld = RoomLoadingManager.GetCurrentWorldName();
					
					fadeEvent.Name = FADE_SCREEN_OUT_EVENT;
				}
				else
				{
					fadeEvent.Name = FADE_SCREEN_EVENT;

					GameSavedText.ShowText();
					SaveData.SaveToDisk();

					// On later rests the existing timers are reset and restarted rather than
					// recreated.
					if (_standUpTimer == null)
						_standUpTimer = new Timer(ScreenFadeDuration, false, true, beginStandCheckUpgrades);
					else
					{
						_standUpTimer.reset();
						_standUpTimer.start();
					}
					
					if (_updateAgeTimer == null)
						_updateAgeTimer = new Timer((ScreenFadeDuration / 2.0f).Approach(0, 0.1f), false, true, sendAgeUpdateEvent);
					else
					{
						_updateAgeTimer.reset();
						_updateAgeTimer.start();
					}
				}
				
				GlobalEvents.SendEvent(fadeEvent, false);
				
				break;
				
			case SaveGameScreen.SaveCallbackDecision.Teleport:
				TeleportCutscene.isON = true;
				_teleportDestination = param;
				_sceneTransitionTimer = new Timer(SceneTransitionDelay, false, true, teleport); // Delay the teleport so the animation has time to run
				break;
				
			case SaveGameScreen.SaveCallbackDecision.Leave:
				// Leaving stands the player up without the upgrade check.
				beginStand(false);
				break;
		}
	}
	
	void sendAgeUpdateEvent()
	{
		GlobalEvents.SendEvent(new EventNotifier.Event("AGE_UPDATE"), true);
	}
	
	void TeleportToFlashback()
	{
		SaveData.GatherMiscSaveData();
		// The current room and world are stored before the flashback load. RoomSwitchShared is
		// loaded in Single mode, which replaces all loaded scenes.
		SaveData.CurrentRoomName = RoomLoadingManager.GetCurrentRoomName();
		SaveData.CurrentWorldName = RoomLoadingManager.GetCurrentWorldName();
		ScenePersistentLoading.BeginLoading(_flashbackScene, false, ScenePersistentLoading.PersistentLoadType.Standard, _flashbackWorld);
		SceneManager.LoadScene("RoomSwitchShared", UnityEngine.SceneManagement.LoadSceneMode.Single);
	}
	
	void teleport()
	{
		// Unlike Rest, this sends SaveGameEvent(false, false), and it records the destination
		// chosen on the save screen as the current room.
		GlobalEvents.SendEvent(new SaveGameEvent(false, false), false);
		SaveData.GatherMiscSaveData();
		SaveData.CurrentRoomName = _teleportDestination;
		SaveData.CurrentWorldName = RoomLoadingManager.GetCurrentWorldName();
		ScenePersistentLoading.BeginLoading(_teleportDestination, false, ScenePersistentLoading.PersistentLoadType.MapTeleport, RoomLoadingManager.GetCurrentWorldName());
		SceneManager.LoadScene("RoomSwitchShared", UnityEngine.SceneManagement.LoadSceneMode.Single);
	}
	
	void onShowZs()
	{
		GameSavedText.ShowText(ZsText, null);
	}
	
	void onTutorialRest(EventNotifier.Event e)
	{
		// The tutorial rest event takes the same path as a player interaction.
		OnInteract();
	}
}
