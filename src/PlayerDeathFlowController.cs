/*
 * Runs the on-screen sequence after the player dies. onPlayerDeath is reached through the
 * DEATH_PAUSE_TAG event; it builds a fresh step timer and starts the updateDying coroutine. That
 * coroutine pauses the game and plays the hero's death animation under a closing spotlight. It
 * then revives with a potion, revives once through the avatar switches, or fades out, runs a death
 * conversation and opens the game-over menu. It re-yields the wait, zoomSpotlight and
 * runConversation iterators frame by frame, and every timed step resets the one _stepTimer, so the
 * steps must run in sequence. The menu answers through onOptionSelection, which counts the death
 * and reloads or quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerDeathFlowController : MonoBehaviour
{
	/// <summary>
	/// Length of the first timed step of updateDying; the game is only paused after it runs out.
	/// </summary>
	public float InitialDelay = 0.1f;
	public float SpotlightDuration = 1.0f;
	public float PostSpotlightDelay = 0.1f;
	public float DeathAnimationStepDuration = 1.0f;
	public float TextAppearStepDuration = 1.0f;
	/// <summary>
	/// Spotlight edge lengths fed to sizeDelta; the closing step lerps from start to end, so
	/// halfway through the defaults 2222 to 22 gives 1122.
	/// </summary>
	public float SpotlightStartSize = 2222.0f;
	public float SpotlightEndSize = 22.0f;
	public float PotionAnimDuration = 3.0f;
	public float AvatarReviveSpotShrinkDuration = 1.0f;
	public float AvatarReviveIntroWait = 1.0f;
	public float AvatarReviveAnimDuration = 5.0f;
	public float AvatarReviveEyesDuration = 5.0f;
	public float AvatarReviveEyesHideDuration = 2.0f;
	public float AvatarEyesTextAppearDelay = 0.7f;
	public float AvatarEyesTextDisplayDuration = 1.0f;
	public float DeathConversationDelay = 0.5f;
	public float PostDeathConversationDelay = 0.2f;
	/// <summary>
	/// Consulted only once a death conversation has played before: a later one is skipped when
	/// Random.value exceeds it, so the default 1.0 never skips.
	/// </summary>
	public float ChanceToPlayDeathConvo = 1.0f;

	/// <summary>
	/// Key in SaveData.DeathPersistentKeys that runConversation sets true the first time it picks a
	/// conversation.
	/// </summary>
	public string PlayedOneDeathConvoPersistKey = "DIED_ONCE";
	public float DeathJingleVolume = 1.0f;
	public float DeathJingleDelay = 0.1f;
	public float MusicFadeOutTime = 1.0f;
	public float MusicFadeBackInTime = 0.25f;

	public string ReviveAnimName = "barbar_ui_revive_anim";
	public string AvatarReviveAnimName = "barbar_ui_revive_anim";
	public string DeathAnimName = "barbar_ui_death_anim";

	public GameObject SpotlightParent;
	public RectTransform SpotlightCenter;
	public RectTransform BarbarDeathVisual;
	public Vector2 BarbarOffset = Vector2.zero;
	public SimplePauser Pauser;
	public bool TestOnStart = false;
	public HeroSkinCollection AllSkins;
	public Image HeroImage;
	public Color DeathColor;
	public Color ReviveColor;
	public health PlayerHealthUIRef;

	/// <summary>
	/// The avatar revive needs the first switch on and the second off, and it turns the second on
	/// after reviving.
	/// </summary>
	public const string AvatarReviveEnabledSwitchKey = "AV_CAN_REVIVE";
	public const string AvatarReviveUsedSwitchKey = "AV_REVIVE_USED";
	/// <summary>
	/// Serves both as the GlobalEvents name that starts the flow and as the PauseController tag it
	/// pauses and resumes under.
	/// </summary>
	public const string DEATH_PAUSE_TAG = "player_death";

	public string AvatarEyesTextToDisplay = "...where are they?";
	public Vector2 AvatarEyesTextPositionOffset;
	public NPCVoiceType AvatarEyesVoiceType;
	public NpcConversationCollection DeathConversations;
	public Vector2 DeathConvoHeroTextPosOffset;
	public Vector2 DeathConvoOtherTextPosOffset;
	public AudioClip DeathJingle;
	public Image ScreenFadeImage;

	/// <summary>
	/// updateDying, wait and zoomSpotlight all drive this timer; each step resets and restarts it,
	/// so only one timed step can be in progress.
	/// </summary>
	private Timer _stepTimer;
	private Animator _heroAnimator;
	/// <summary>
	/// Copied once from DeathConversations, then passed through Shuffle on every death.
	/// </summary>
	private List<NpcConversation> _deathConvos;

	/// <summary>
	/// Option indices the game-over menu passes to onOptionSelection; QUIT_INDEX and any unknown
	/// value both take the quit path.
	/// </summary>
	private const int QUIT_INDEX = 2;
	private const int CHECKPOINT_LOAD_INDEX = 0;
	private const int CAMPFIRE_LOAD_INDEX = 1;
	/// <summary>
	/// Extra frames added to the heart-refill wait, which the 0.016667 factor turns into seconds at
	/// 60 frames per second.
	/// </summary>
	private const int HEART_REFILL_FRAME_BUFFER = 5;

	private const float SKIP_TEXT_BUFFER = 0.5f;
	private const float MIN_TIME_FOR_CONVO_STEP = 0.5f;
	/// <summary>
	/// Seconds that must pass after a line appears, or after a skip, before Confirm counts again in
	/// runConversation.
	/// </summary>
	private const float MIN_INPUT_INTERVAL = 0.3f;

	private void Start()
	{
		// onPlayerDeath ignores its event argument, which is why TestOnStart can call it with
		// null.
		GlobalEvents.Listen(PlayerDeathFlowController.DEATH_PAUSE_TAG, this, onPlayerDeath);
		_heroAnimator = HeroImage.GetComponent<Animator>();

		if (TestOnStart)
		{
			onPlayerDeath(null);
		}
	}

	private IEnumerator updateDying()
	{
		// Pauser stays disabled for the whole flow and is re-enabled only on the two revive paths.
		Pauser.enabled = false;
		while (!_stepTimer.Completed)
		{
			_stepTimer.updateUnfixed();
			yield return null;
		}

		// Remembers whether the player sprite was visible, so blinking is stopped for the pause
		// and restarted later only in that case.
		var needToBlink = PlayerReference.PlayerScript.GetComponent<SpriteRenderer>().enabled;
		if (needToBlink)
		{
			PlayerReference.PlayerScript.Blink(false);
		}

		PauseController.UserPause(PlayerDeathFlowController.DEATH_PAUSE_TAG);

		// Picks the death animator for the saved skin by name, using the aged variant once Age is
		// 1 or more; with no match or no loaded data the current controller stays.
		if (SaveData.DataLoaded)
		{
			for (var i = 0; i < AllSkins.AllSkins.Length; i++)
			{
				if (AllSkins.AllSkins[i].Name == SaveData.HeroStats.HeroSkin)
				{
					_heroAnimator.runtimeAnimatorController =
						SaveData.HeroStats.Age < 1 ? AllSkins.AllSkins[i].DeathUIController : AllSkins.AllSkins[i].AgedDeathUIController;
					break;
				}
			}
		}

		HeroImage.color = DeathColor;

		SpotlightParent.SetActive(true);
		SpotlightCenter.sizeDelta = new Vector2(SpotlightStartSize, SpotlightStartSize);
		// Viewport coordinates run 0 to 1 across the screen, the same space as anchors, so this
		// point serves directly as the anchor the spotlight and the death visual converge on.
		var playerViewportPoint = Camera.main.WorldToViewportPoint(PlayerReference.Transform.position + (Vector3)BarbarOffset);
		// The starting anchors are kept so the revive paths can open the spotlight back out to
		// them.
		var _anchorMinStart = SpotlightCenter.anchorMin;
		var _anchorMaxStart = SpotlightCenter.anchorMax;

		BarbarDeathVisual.anchorMin = playerViewportPoint;
		BarbarDeathVisual.anchorMax = playerViewportPoint;

		// Hides the real player sprite while the UI hero image stands in; spriteWasEnabled decides
		// whether it is shown again on revival.
		var playerRenderer = PlayerReference.GameObject.GetComponent<SpriteRenderer>();
		var spriteWasEnabled = playerRenderer.enabled;
		if (spriteWasEnabled)
		{
			playerRenderer.enabled = false;
		}

		// quiet the music
		MusicAudioSourceController.ApplyVolumeMultiplierIndefinitely(0.0f, MusicFadeOutTime);

		// do the have the spotlight closing in while the screen gets very dark
		_stepTimer.reset(SpotlightDuration);
		_stepTimer.start();
		yield return null;

		while (!_stepTimer.Completed)
		{
			// force hide player sprite until we are playing our custom sequence
			if (spriteWasEnabled)
			{
				playerRenderer.enabled = false;
			}

			_stepTimer.updateUnfixed();
			// TimeRemaining over the duration falls from 1 to 0, so each Lerp starts at its second
			// argument and ends at its first: the size shrinks to SpotlightEndSize and the anchors
			// slide onto the player point.
			var percentComplete = _stepTimer.TimeRemaining / SpotlightDuration;
			var newSize = Mathf.Lerp(SpotlightEndSize, SpotlightStartSize, percentComplete);
			SpotlightCenter.sizeDelta = new Vector2(newSize, newSize);
			SpotlightCenter.anchorMin = new Vector2(Mathf.Lerp(playerViewportPoint.x, _anchorMinStart.x, percentComplete), Mathf.Lerp(playerViewportPoint.y, _anchorMinStart.y, percentComplete));
			SpotlightCenter.anchorMax = new Vector2(Mathf.Lerp(playerViewportPoint.x, _anchorMaxStart.x, percentComplete), Mathf.Lerp(playerViewportPoint.y, _anchorMaxStart.y, percentComplete));
			yield return null;
		}

		foreach (var i in wait(PostSpotlightDelay)) { yield return i; }

		_heroAnimator.Play(DeathAnimName);
		foreach (var i in wait(DeathAnimationStepDuration)) { yield return i; }

		// Tested before the avatar revive, so a potion is spent in preference to it; the
		// health_potion_on switch counts as on when unset.
		if (SaveData.DataLoaded
			&& SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.HealthPotion, RoomLoadingManager.GetCurrentWorldName()) > 0
			&& GlobalStats.GetSwitchState("health_potion_on", true)
			&& !GlobalStats.GetSwitchState("ESCAPE_FAILED", false)
		   ) // if the player has potions, we should revive
		{
			HeroImage.color = ReviveColor;
			_heroAnimator.Play(ReviveAnimName);
			foreach (var i in wait(PotionAnimDuration)) { yield return i; }

			foreach (var i in zoomSpotlight(playerViewportPoint, playerViewportPoint, _anchorMinStart, _anchorMaxStart, SpotlightDuration, SpotlightEndSize, SpotlightStartSize))
			{ yield return i; }

			// Restored life is five times Defense, doubled under ASSIST_DOUBHEAL and capped at
			// MaxLife: Defense 4 gives 20, or 40 with the assist, or 30 if MaxLife is 30.
			var newLife = GlobalStats.globstats.HeroStats.Defense * 5;
			if (GlobalStats.CheckAssist("ASSIST_DOUBHEAL"))
			{
				newLife *= 2;
			}
			GlobalStats.globstats.HeroStats.CurrentLife = Mathf.Min(newLife, GlobalStats.globstats.HeroStats.MaxLife);
			SaveData.RemoveUpgradesForWorld(UpgradeType.UpgradeCategory.HealthPotion, 1, RoomLoadingManager.GetCurrentWorldName());
			// adding five frames, just a buffer for finishing the sound
			_stepTimer.reset(
				(Mathf.Min(5, GlobalStats.globstats.HeroStats.NumHearts) * PlayerHealthUIRef.PixelsPerHeart / PlayerHealthUIRef.PixelsAnimPerIncreaseFrame + HEART_REFILL_FRAME_BUFFER) * 0.016667f
			); ;
			// This wait covers the refill animation of at most five hearts: 3 hearts at 10 pixels
			// each and 2 pixels per frame give 3*10/2+5 = 20 frames, about 0.33 s.
			_stepTimer.start();

			// with potions on, just wait until the health is filled up before revealing player's sprite
			while (!_stepTimer.Completed)
			{
				_stepTimer.updateUnfixed();
				yield return null;
			}

			// unhide our player sprite
			if (spriteWasEnabled)
			{
				playerRenderer.enabled = true;
			}
			// Undoes the setup: spotlight hidden, Pauser and the game resumed, blinking restored,
			// and music raised from zero over MusicFadeBackInTime.
			SpotlightParent.SetActive(false);
			Pauser.enabled = true;

			PauseController.UserResume(PlayerDeathFlowController.DEATH_PAUSE_TAG);
			if (needToBlink)
			{
				PlayerReference.PlayerScript.Blink(true);
			}

			MusicAudioSourceController.ApplyVolumeMultiplierIndefinitely(1.0f, MusicFadeBackInTime);
		}
		else if (SaveData.DataLoaded
			&& GlobalStats.GetSwitchState(AvatarReviveEnabledSwitchKey, false)
			&& !GlobalStats.GetSwitchState(AvatarReviveUsedSwitchKey, false)
			&& !GlobalStats.GetSwitchState("ESCAPE_FAILED", false)
		   )
		{
			// The avatar path closes the spotlight almost shut and shows the eyes and their line
			// through events. It then reopens to SpotlightEndSize, plays the revive animation and
			// opens fully.
			foreach (var i in wait(AvatarReviveIntroWait)) { yield return i; }

			// Shrinks from SpotlightEndSize to 0.1 while keeping both anchors on the player point.
			foreach (var i in zoomSpotlight(playerViewportPoint, playerViewportPoint, playerViewportPoint, playerViewportPoint, AvatarReviveSpotShrinkDuration, SpotlightEndSize, 0.1f))
			{ yield return i; }

			GlobalEvents.SendEvent(new EventNotifier.Event("SHOW_GRDN_NOPAUS"), false);

			foreach (var i in wait(AvatarEyesTextAppearDelay)) { yield return i; }

			showAvatarEyesText(AvatarEyesTextToDisplay, AvatarEyesTextDisplayDuration);
			foreach (var i in wait(AvatarReviveEyesDuration)) { yield return i; }

			GlobalEvents.SendEvent(new EventNotifier.Event("HIDE_GRDN_EYES"), false);
			foreach (var i in wait(AvatarReviveEyesHideDuration)) { yield return i; }

			foreach (var i in zoomSpotlight(playerViewportPoint, playerViewportPoint, playerViewportPoint, playerViewportPoint, AvatarReviveSpotShrinkDuration, 0.1f, SpotlightEndSize))
			{ yield return i; }

			foreach (var i in wait(AvatarReviveIntroWait)) { yield return i; }

			HeroImage.color = ReviveColor;
			_heroAnimator.Play(AvatarReviveAnimName);
			foreach (var i in wait(AvatarReviveAnimDuration)) { yield return i; }
			foreach (var i in zoomSpotlight(playerViewportPoint, playerViewportPoint, _anchorMinStart, _anchorMaxStart, SpotlightDuration, SpotlightEndSize, SpotlightStartSize))
			{ yield return i; }

			var newLife = GlobalStats.globstats.HeroStats.Defense * 5;
			if (GlobalStats.CheckAssist("ASSIST_DOUBHEAL"))
			{
				newLife *= 2;
			}
			GlobalStats.globstats.HeroStats.CurrentLife = Mathf.Min(newLife, GlobalStats.globstats.HeroStats.MaxLife);
			// Marks the avatar revive as used, so this branch's condition fails on later deaths
			// while the switch stays on.
			GlobalStats.SetSwitchState(AvatarReviveUsedSwitchKey, true);
			// adding five frames, just a buffer for finishing the sound
			foreach (var i in wait((Mathf.Min(5, GlobalStats.globstats.HeroStats.NumHearts) * PlayerHealthUIRef.PixelsPerHeart / PlayerHealthUIRef.PixelsAnimPerIncreaseFrame + HEART_REFILL_FRAME_BUFFER) * 0.016667f)) { yield return i; }

			// unhide our player sprite
			if (spriteWasEnabled)
			{
				playerRenderer.enabled = true;
			}
			SpotlightParent.SetActive(false);
			Pauser.enabled = true;

			PauseController.UserResume(PlayerDeathFlowController.DEATH_PAUSE_TAG);
			if (needToBlink)
			{
				PlayerReference.PlayerScript.Blink(true);
			}

			MusicAudioSourceController.ApplyVolumeMultiplierIndefinitely(1.0f, MusicFadeBackInTime);
		}
		else
		{
			// without potions, we're going to make it close and not end the game until some steps later
			foreach (var i in zoomSpotlight(playerViewportPoint, playerViewportPoint, playerViewportPoint, playerViewportPoint, AvatarReviveSpotShrinkDuration, SpotlightEndSize, 0.1f))
			{ yield return i; }

			// With no revive, the spotlight closes to 0.1 and the fade image is then made fully
			// opaque, keeping its colour.
			var finalColor = ScreenFadeImage.color;
			finalColor.a = 1.0f;
			ScreenFadeImage.color = finalColor;

			foreach (var i in wait(DeathConversationDelay)) { yield return i; }

			foreach (var step in runConversation()) { yield return step; }

			foreach (var i in wait(PostDeathConversationDelay)) { yield return i; }

			// The game stays paused under DEATH_PAUSE_TAG, with music at zero, until the menu
			// calls onOptionSelection.
			GameHudScreen.Instance.ShowGameOver().ActionCallback = onOptionSelection;

			if (DeathJingle != null)
			{
				foreach (var i in wait(DeathJingleDelay)) { yield return i; }

				AudioSfxController.Play2dSfx(DeathJingle, DeathJingleVolume, AudioSfxController.SfxType.Unique);
			}
		}

		// Ends every coroutine on this component, including this one.
		StopAllCoroutines();
	}

	/// <summary>
	/// Shows one conversation entry by entry, waiting for Confirm on each. It yields nothing when
	/// there are no conversations, when a repeat is skipped by chance, when none can run, or when
	/// no text manager exists.
	/// </summary>
	private IEnumerable runConversation()
	{
		//try to find a valid conversation; if one is not found, don't run anything, just bail
		if (_deathConvos == null || _deathConvos.Count == 0)
		{
			yield break;
		}

		var hasPlayedKey = SaveData.DeathPersistentKeys.TryGetValue(PlayedOneDeathConvoPersistKey, out bool playedDeathConvo);
		// A missing key counts as never played, so a first death conversation plays whenever one
		// can run.
		playedDeathConvo = hasPlayedKey && playedDeathConvo;
		if (playedDeathConvo && Random.value > ChanceToPlayDeathConvo)
		{
			yield break;
		}

		NpcConversation convo = null;
		var foundConvo = false;

		// Takes the first conversation, in shuffled order, whose CanRun passes.
		for (var i = 0; i < _deathConvos.Count; i++)
		{
			convo = _deathConvos[i];
			if (convo.CanRun())
			{
				foundConvo = true;
				break;
			}
		}

		if (!foundConvo)
		{
			yield break;
		}

		var voiceToUse = GameSavedVoiceObject.GetTextManager();
		if (voiceToUse == null)
		{
			yield break;
		}

		if (!playedDeathConvo)
		{
			if (SaveData.DeathPersistentKeys.ContainsKey(PlayedOneDeathConvoPersistKey))
			{
				SaveData.DeathPersistentKeys[PlayedOneDeathConvoPersistKey] = true;
			}
			else
			{
				SaveData.DeathPersistentKeys.Add(PlayedOneDeathConvoPersistKey, true);
			}
		}

		var entry = convo.FirstEntry;
		while (entry != null)
		{
			var speaker = entry.NpcSpeaker;
			// Barbar's lines use the hero offset; every other speaker uses the other offset.
			if (speaker != NpcConversationEntry.Speaker.Barbar)
			{
				voiceToUse.transform.SetLocalPosition2D(DeathConvoOtherTextPosOffset);
			}
			else
			{
				voiceToUse.transform.SetLocalPosition2D(DeathConvoHeroTextPosOffset);
			}

			voiceToUse.DisplayText(entry.Text, -1.0f, true, false, false, entry.VoiceType, null);

			if (entry.SfxToPlay != null)
			{
				AudioSfxController.Play2dSfx(entry.SfxToPlay, entry.SfxVolume, AudioSfxController.SfxType.Concurrent);
			}

			// waiting for the player to press enter
			var doneWithInput = false;
			var inputLimit = MIN_INPUT_INTERVAL;
			var voice = GameHudScreen.Instance.GameSavedVoiceObject.TextManager;
			while (!doneWithInput)
			{
				if (inputLimit > 0.0f)
				{
					inputLimit -= Time.deltaTime;
				}

				if (InputHelper.Confirm && inputLimit <= 0.0f && !doneWithInput)
				{
					// handle an edge-case where we are pausing press enter a lot and the next text's first few frames will seem skipped
					if (voice.IsBeingUsed && voice.IsAnimating)
					{
						// A press while the line is still animating only completes it and restarts
						// the cooldown; a later press clears it and moves on.
						inputLimit = MIN_INPUT_INTERVAL;
						voice.SkipToEndOfCurrentMessage();
					}
					else
					{
						voice.Clear();
						doneWithInput = true;
					}
				}

				yield return null;
			}

			voiceToUse.Clear();
			entry = entry.NextEntry;
		}

		// After the last entry the conversation writes its own death-persistent keys.
		convo.SetDeathPersistentKeys();
	}

	/// <summary>
	/// Moves the spotlight from the start anchors and size to the end ones over duration, yielding
	/// one frame after starting the timer and then updating every frame.
	/// </summary>
	private IEnumerable zoomSpotlight(Vector2 minStartAnchor, Vector2 maxStartAnchor, Vector2 minEndAnchor, Vector2 maxEndAnchor, float duration, float startSize, float endSize)
	{
		_stepTimer.reset(duration);
		_stepTimer.start();
		yield return null;

		while (!_stepTimer.Completed)
		{
			_stepTimer.updateUnfixed();
			var percentComplete = _stepTimer.TimeRemaining / duration;
			var newSize = Mathf.Lerp(endSize, startSize, percentComplete);
			SpotlightCenter.sizeDelta = new Vector2(newSize, newSize);
			SpotlightCenter.anchorMin = new Vector2(Mathf.Lerp(minEndAnchor.x, minStartAnchor.x, percentComplete), Mathf.Lerp(minEndAnchor.y, minStartAnchor.y, percentComplete));
			SpotlightCenter.anchorMax = new Vector2(Mathf.Lerp(maxEndAnchor.x, maxStartAnchor.x, percentComplete), Mathf.Lerp(maxEndAnchor.y, maxStartAnchor.y, percentComplete));
			yield return null;
		}
	}

	private IEnumerable wait(float duration)
	{
		_stepTimer.reset(duration);
		_stepTimer.start();

		while (!_stepTimer.Completed)
		{
			_stepTimer.updateUnfixed();
			yield return null;
		}
	}

	private void onPlayerDeath(EventNotifier.Event e)
	{
		// A new non-looping timer that is already running gives updateDying its InitialDelay wait.
		_stepTimer = new Timer(InitialDelay, loops: false, startsImmediately: true);

		if (DeathConversations != null)
		{
			if (_deathConvos == null)
			{
				_deathConvos = new List<NpcConversation>(DeathConversations.Conversations);
			}
			_deathConvos.Shuffle();
		}

		// Started by name, so this string must match the coroutine method.
		StartCoroutine("updateDying");
	}

	/// <summary>
	/// Does nothing if no saved voice text manager is found.
	/// </summary>
	private void showAvatarEyesText(string textToDisplay, float displayDuration)
	{
		var textManager = GameSavedVoiceObject.GetTextManager();
		if (textManager != null)
		{
			textManager.transform.SetLocalPosition2D(AvatarEyesTextPositionOffset);
			textManager.DisplayText(textToDisplay, displayDuration, true, false, false, AvatarEyesVoiceType, null);
		}
	}

	// called when the actual pause screen is closed
	private void onOptionSelection(int selection)
	{
		PauseController.UserResume(PlayerDeathFlowController.DEATH_PAUSE_TAG);

		// stop the music for the pause menu callbacks
		MusicAudioSourceController.ApplyVolumeMultiplierIndefinitely(1.0f, 0.0f);
		// The music multiplier the death flow left at zero is set back to 1 at once, then all
		// music is halted.
		MusicAudioSourceController.HaltAllMusic();

		// The death is counted whichever option was chosen.
		incrementDeathCount();

		switch (selection)
		{
			case CHECKPOINT_LOAD_INDEX:
				PauseMenuController.HandleReload(fromCheckpoint: true);
				break;

			case CAMPFIRE_LOAD_INDEX:
				PauseMenuController.HandleReload(fromCheckpoint: false);
				break;

			case QUIT_INDEX:
			default:
				// for quit, just go to the start menu
				if (SaveData.DataLoaded && SaveData.LoadedSaveSlotName != "debug")
				{
					// if we have a separate autosave file, it must mean whatever is in the file should not act as a backup checkpoint
					if (SaveSlotData.AutosaveExistsForSlot(SaveData.LoadedSaveSlotName))
					{
						// Reloads the slot keeping this run's persistent data, which also autosaves it.
						SaveData.LoadFromDisk("AUTO", retainPersistentData: true, SaveData.HeroStats.HeroSkin);
					}
					else
					{
						// Without a separate autosave, the slot's own file is reloaded, keeping
						// persistent data and the current skin.
						SaveData.LoadFromDisk(SaveData.LoadedSaveSlotName, retainPersistentData: true, SaveData.HeroStats.HeroSkin);
					}
				}
				// Runs on every quit; the debug slot or unloaded data skip only the reload above.
				SaveData.WipeLoadedData();
				UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
				break;
		}
	}

	/// <summary>
	/// Adds one to TOTAL_DEATH_COUNT, starting at 1 when absent and clamped at 1,000,000.
	/// </summary>
	private void incrementDeathCount()
	{
		if (SaveData.KilledByEnemyCounts.ContainsKey("TOTAL_DEATH_COUNT"))
		{
			SaveData.KilledByEnemyCounts["TOTAL_DEATH_COUNT"] =  Mathf.Clamp(SaveData.KilledByEnemyCounts["TOTAL_DEATH_COUNT"] + 1, 0, 1000000);
		}
		else
		{
			SaveData.KilledByEnemyCounts.Add("TOTAL_DEATH_COUNT", 1);
		}
	}
}
