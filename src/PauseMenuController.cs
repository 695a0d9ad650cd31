/*
 * Runs a pause menu made of several screens that the player cycles with left and right input,
 * sliding each new screen in with an eased horizontal move. Awake builds a tag-keyed lookup from
 * the inspector array, Show opens the screen named by CurrentPauseTag, and FixedUpdate turns cycle
 * input into a new array index or a close request. Update then moves both screens each frame until
 * onScreenTransitionComplete hides the outgoing one and gives input back. Input works at two
 * levels: _canInteract gates this menu, and the open screen's own controller must also report
 * InputEnabled. A static helper reloads the current save slot or wipes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenuController : MonoBehaviour, MenuController
{
	[Serializable]
	public struct PauseScreen
	{
		public string Tag;
		public GameObject ScreenObject;
	}

	/// <summary>
	/// Caches the components of one screen. ArrayIndex points back into PauseScreens so cycling can
	/// step by array position while lookups go by tag.
	/// </summary>
	private struct ScreenData
	{
		public int ArrayIndex;
		public GameObject RootObject;
		public MenuController Controller;
		public RectTransform RectTransform;

		public ScreenData(int arrayIndex, GameObject rootObject)
		{
			ArrayIndex = arrayIndex;
			RootObject = rootObject;
			// The MenuController must sit on the screen's root object itself, since GetComponent
			// searches only that object.
			Controller = rootObject.GetComponent<MenuController>();
			RectTransform = rootObject.transform as RectTransform;
		}
	}

	public class CloseEvent : EventNotifier.Event
	{
		public const string NAME = "close_pause";

		public CloseEvent()
		{
			Name = NAME;
		}
	}

	public PauseScreen[] PauseScreens;
	[HideInInspector] public string CurrentPauseTag;
	public float TransitionDuration = .25f;
	public Easing.Flow TransitionFlow;
	public Easing.Function TransitionFunction;
	public string CloseAnimName = "PauseMenuClose";
	public string TutorialUnpause = "TUTORIAL_UNPAUSE";
	public string BestiaryTag = "lore";

	public bool InputEnabled { get { return _canInteract; } }

	/// <summary>
	/// Null from Hide until the next Show. The old screen is only meaningful while a slide is
	/// running or just after one.
	/// </summary>
	private ScreenData? _currentScreen;
	private ScreenData? _oldScreen;
	private Dictionary<string, ScreenData> _pauseScreens;
	private MapMenuController _mapController;
	private bool _canInteract;
	private RectTransform _rectTransform;
	private bool _isTransitioning;
	private float _transitionT;
	/// <summary>
	/// Signed panel width where the incoming screen starts. A negative value means it enters from
	/// the left.
	/// </summary>
	private float _transitionStartPos;
	private Easing.EasingDelegate _transitionEase;

	public const string MAIN_MENU_SCENE = "MainMenu";
	public const string MAP = "MAP";
	public const string OPTIONS = "OPTIONS";
	public const string LORE = "BESTIARY";

	public static bool CanOpenBestiary()
	{
		return SaveData.UnlockedLoreItems.Count > 0 || SaveData.KillCounts.Count > 0;
	}

	private void Awake()
	{
		_rectTransform = transform as RectTransform;
		_transitionEase = Easing.GetFunction(TransitionFunction, TransitionFlow);
		_pauseScreens = new Dictionary<string, ScreenData>(PauseScreens.Length);
		for (int i = 0; i < PauseScreens.Length; ++i)
		{
			var screen = PauseScreens[i];
			// Dictionary.Add throws on a duplicate tag, so every tag in PauseScreens must be
			// unique.
			_pauseScreens.Add(screen.Tag, new ScreenData(i, screen.ScreenObject));
		}

		// A screen tagged "alt" must exist, or the indexer throws. The `as` cast leaves the map
		// controller null if that screen's controller is some other type.
		_mapController = _pauseScreens["alt"].Controller as MapMenuController;

		GlobalEvents.Listen(CloseEvent.NAME,   this, onClose);
		if (!TutorialUnpause.IsEmpty())
			GlobalEvents.Listen(TutorialUnpause, this, onClose);
	}

	public void Show()
	{
		for (int i = 0; i < PauseScreens.Length; ++i)
		{
			PauseScreens[i].ScreenObject.SetActive(false);
		}

		// Clearing first means openScreen replaces any screen left from a previous opening.
		// CurrentPauseTag must match a tag, or the lookup throws.
		_currentScreen = null;
		openScreen(CurrentPauseTag);

		_isTransitioning = false;
		// Snaps the opened screen to the centre and drops any slide that was still running.
		_currentScreen.Value.RectTransform.SetAnchoredX(0);

		MenuAudioSfxHelper.PlayOpenPauseMenu();
	}

	public void Hide()
	{
		// Hides any screen left from the last slide as well as the current one before handing
		// control back to the game.
		hideOld();
		hideCurrent();

		DisableInput();
		PauseController.UserResume(CurrentPauseTag);
		_currentScreen = null;
	}

	private void FixedUpdate()
	{
		// Cycling and closing are both blocked while the map is in teleport mode, during
		// cutscenes, and while the open screen has its own input off.
		if (_canInteract && _currentScreen.HasValue
		    && !teleporting()
		    && !GlobalStats.globstats.cutscene_is_ON
		    && _currentScreen.Value.Controller.InputEnabled)
		{
			var index = _currentScreen.Value.ArrayIndex;
			var transitionLeft = false;
			if (InputHelper.MenuCycleLeft)
			{
				// Left input moves forward through the array and wraps. For example, with 3
				// screens at index 2 it goes to 0, and the new screen slides in from the left.
				index = incrementIndex(index);
				transitionLeft = true;

				// A locked bestiary is skipped by one more step. Only a single skip is made, so
				// two locked bestiary screens in a row are not handled.
				if (PauseScreens[index].Tag == BestiaryTag && !CanOpenBestiary())
					index = incrementIndex(index);
			}
			else if (InputHelper.MenuCycleRight)
			{
				index = decrementIndex(index);

				if (PauseScreens[index].Tag == BestiaryTag && !CanOpenBestiary())
					index = decrementIndex(index);
			}

			// An unchanged index means no cycle input arrived this step, so only then are the
			// close inputs checked.
			if (index != _currentScreen.Value.ArrayIndex)
			{
				MenuAudioSfxHelper.PlayCyclePauseMenu();
				_oldScreen = _currentScreen;
				openScreen(PauseScreens[index].Tag);
				transitionScreens(transitionLeft);
			}
			else if(InputHelper.Pause || InputHelper.PauseAlt || InputHelper.Cancel)
			{
                if (!GameHudScreen.Instance.Pauser.WaitingFromUnfocus)
                {
                  onClose(null);
                }
			}
		}
	}

	/// <summary>
	/// Steps back one position, wrapping to the last index. For example, 0 becomes
	/// PauseScreens.Length - 1.
	/// </summary>
	private int decrementIndex(int index)
	{
		index--;
		if (index < 0)
			index = PauseScreens.Length - 1;
		return index;
	}

	private int incrementIndex(int index)
	{
		index++;
		if (index >= PauseScreens.Length)
			index = 0;
		return index;
	}

	private void Update()
	{
		if (_isTransitioning)
		{
			_transitionT += Time.fixedDeltaTime;
			if (_transitionT >= TransitionDuration)
			{
				onScreenTransitionComplete();
			}
			else
			{
				// The ease runs from _transitionStartPos to 0 over TransitionDuration. The old
				// screen stays one panel width away on the opposite side. For example, with a
				// width of 1920 and a start of -1920, when tRes is -960 the old screen sits at
				// 960.
				var tRes = _transitionEase(_transitionT, _transitionStartPos, -_transitionStartPos, TransitionDuration);
				_currentScreen.Value.RectTransform.SetAnchoredX(tRes);

				_oldScreen.Value.RectTransform.SetAnchoredX(_transitionStartPos < 0
					                ? _rectTransform.sizeDelta.x + tRes
					                : tRes - _rectTransform.sizeDelta.x);
			}
		}
	}

	public static void HandleReload(bool fromCheckpoint)
	{
		// The "debug" slot and an empty slot name are never reloaded from disk. They fall to the
		// wipe branch instead.
		if (SaveData.DataLoaded && !SaveData.LoadedSaveSlotName.IsEmpty() && SaveData.LoadedSaveSlotName != "debug")
		{
			// A checkpoint reload uses the "AUTO" autosave only when one exists for this slot.
			// Otherwise it reloads the slot's own file.
			if (fromCheckpoint && SaveSlotData.AutosaveExistsForSlot(SaveData.LoadedSaveSlotName))
			{
				SaveData.LoadFromDisk("AUTO", true, SaveData.HeroStats.HeroSkin);
			}
			else
			{
				SaveData.LoadFromDisk(SaveData.LoadedSaveSlotName, true, SaveData.HeroStats.HeroSkin);
			}

			if (!SaveData.CurrentRoomName.IsEmpty())
				ScenePersistentLoading.BeginLoading(SaveData.CurrentRoomName, false, ScenePersistentLoading.PersistentLoadType.Standard, SaveData.CurrentWorldName, false);
			else
			{
				// This means the save data had an erroneous value in their "room" value
				// We should just restart the campaign from the beginning
				if (SaveData.LoadedSaveSlotName == "demo")
					SaveData.EraseSaveSlot("demo");
				SaveData.WipeLoadedData();
			}
		}
		else
		{
			if (SaveData.DataLoaded && SaveData.LoadedSaveSlotName == "demo")
				SaveData.EraseSaveSlot("demo");
			SaveData.WipeLoadedData();
		}

		// Runs in every branch, so the shared room-switch scene loads whether the data was
		// reloaded or wiped.
		SceneManager.LoadScene("RoomSwitchShared");
	}

	private void openScreen(string screen)
	{
		// The new screen opens with its input off. EnableInput or the end of a slide turns it on
		// later.
		_currentScreen = _pauseScreens[screen];
		_currentScreen.Value.RootObject.SetActive(true);
		_currentScreen.Value.Controller.Show();
		_currentScreen.Value.Controller.DisableInput();
	}

	private void hideCurrent()
	{
		if (_currentScreen.HasValue)
		{
			_currentScreen.Value.Controller.Hide();
			_currentScreen.Value.RootObject.SetActive(false);
		}
	}

	private void hideOld()
	{
		if (_oldScreen.HasValue)
		{
			_oldScreen.Value.Controller.Hide();
			_oldScreen.Value.RootObject.SetActive(false);
		}
	}

	private bool teleporting()
	{
		// Reads _currentScreen.Value without a check. FixedUpdate checks HasValue before it calls
		// this.
		return _currentScreen.Value.Controller == _mapController
		       && _mapController.CurrentDisplayMode == MapMenuController.DisplayMode.Teleport;
	}

	/// <summary>
	/// Turns input on for this menu and passes the call to the open screen, if there is one.
	/// </summary>
	public void EnableInput()
	{
		_canInteract = true;
		if (_currentScreen.HasValue)
		{
			_currentScreen.Value.Controller.EnableInput();
		}
	}

	public void DisableInput()
	{
		_canInteract = false;
		if (_currentScreen.HasValue)
		{
			_currentScreen.Value.Controller.DisableInput();
		}
	}

	private void transitionScreens(bool left)
	{
		// Both screens lose input for the whole slide. onScreenTransitionComplete restores it
		// through EnableInput.
		_oldScreen.Value.Controller.DisableInput();
		DisableInput();

		// For example, with a width of 1920 a left cycle starts the new screen at -1920 and a
		// right cycle starts it at 1920.
		_transitionStartPos = (left ? -1 : 1) * _rectTransform.sizeDelta.x;
		_currentScreen.Value.RectTransform.SetAnchoredX(_transitionStartPos);
		_isTransitioning = true;
		_transitionT = 0f;
	}

	private void onScreenTransitionComplete()
	{
		_isTransitioning = false;
		hideOld();
		_currentScreen.Value.RectTransform.SetAnchoredX(0);

		EnableInput();
	}

	/// <summary>
	/// Closing does not hide screens here. It stops input, plays the sound and starts the close
	/// animation. This handler also runs for the tutorial unpause event and is called directly with
	/// null.
	/// </summary>
	private void onClose(EventNotifier.Event e)
	{
		DisableInput();
		MenuAudioSfxHelper.PlayClosePauseMenu();
		GetComponent<Animator>().Play(CloseAnimName);
	}
}
