/*
 * Runs the options page inside the pause menu: button handlers open confirmation panels or
 * sub-screens, and the responses reload, exit or restore input. Input is tied to a
 * GamepadUINavigation component's enabled flag. DisableInput turns it off at once, but EnableInput
 * only sets _reenable, and the component is switched back on in the next FixedUpdate. During
 * cutscenes the parent menu ignores input, so this page reads the close buttons itself. The
 * left-cycle label shows the bestiary or the map, using the same unlock test the parent uses for
 * skipping.
 */
using ZenveTro.Debugger;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class PauseOptionsMenu : MonoBehaviour, MenuController
{
	public PauseControlsPanel ControlsPanel;
	public GameObject[] DisableDuringCutscene;
	public TMP_Text LeftCycleText;
	public ControlsImage[] DynamicControlsImages;

	public bool ConfirmLoadFromCheckpoint;
	[ShowIf("ConfirmLoadFromCheckpoint")] public string LoadFromCheckpointText;

	public bool ConfirmLoadFromCampfire;
	[ShowIf("ConfirmLoadFromCampfire")] public string LoadFromCampfireText;

	public bool ConfirmExitToMainMenu;
	[ShowIf("ConfirmExitToMainMenu")] public string ExitToMainMenuText;

	/// <summary>
	/// NaughtyAttributes shows this field in the inspector only while AnyConfirms returns true.
	/// </summary>
	[ShowIf("AnyConfirms")] public string ConfirmText;
	public string CancelText;

	private const int RESUME = 0;
	private const int RELOAD = 1;
	private const int CONTROLS = 2;
	private const int EXIT = 3;

	private GamepadUINavigation _gamepadUINav;
	private bool _reenable;

	public bool AnyConfirms()
	{
		return ConfirmLoadFromCheckpoint || ConfirmLoadFromCampfire || ConfirmExitToMainMenu;
	}

	/// <summary>
	/// The parent PauseMenuController reads this to decide whether cycling and closing are allowed.
	/// </summary>
	public bool InputEnabled { get { return _gamepadUINav.enabled; } }

	private void Awake()
	{
		_gamepadUINav = GetComponent<GamepadUINavigation>();
		GlobalEvents.Listen("locale_change", this, onLocaleChanged);
	}

	public void Show()
	{
		for (int i = 0; i < DisableDuringCutscene.Length; ++i)
		{
			// Objects listed here are hidden for as long as a cutscene is on when the page opens.
			DisableDuringCutscene[i].SetActive(!GlobalStats.globstats.cutscene_is_ON);
		}

		// Shows LORE when the bestiary is unlocked and MAP otherwise, matching the screen the
		// parent would cycle to.
		LeftCycleText.SetLocalizedText(PauseMenuController.CanOpenBestiary() ? PauseMenuController.LORE : PauseMenuController.MAP);

		for (int i = 0; i < DynamicControlsImages.Length; i++)
		{
			DynamicControlsImages[i].Configure();
		}
	}

	public void Hide()
	{
	}

	public void EnableInput()
	{
		// Enabling is deferred: FixedUpdate turns the navigation back on in its next step.
		_reenable = true;
	}

	public void DisableInput()
	{
		_reenable = false;
		_gamepadUINav.enabled = false;
	}

	void FixedUpdate()
	{
		// Only while a cutscene is on does this page send the close event itself. Otherwise the
		// parent's FixedUpdate handles closing.
		if (_gamepadUINav.enabled && GlobalStats.globstats.cutscene_is_ON)
		{
			if ((InputHelper.Cancel || InputHelper.Pause || InputHelper.PauseAlt) && !GameHudScreen.Instance.Pauser.WaitingFromUnfocus)
			{
				GlobalEvents.SendEvent(new PauseMenuController.CloseEvent(), false);
			}
		}
		else if (_reenable)
		{
			_gamepadUINav.enabled = true;
			_reenable = false;
		}
	}

	void onControlsClosed()
	{
		EnableInput();
	}

	public void Click_Resume()
	{
		GlobalEvents.SendEvent(new PauseMenuController.CloseEvent(), false);
	}

	public void Click_ReloadFromCheckpoint()
	{
		ConfirmationPanelScreen.ConfirmSelection(GameHudScreen.Instance,
			ConfirmLoadFromCheckpoint,
			LoadFromCheckpointText,
			ConfirmText,
			CancelText,
			checkpointReloadResponse,
			"Confirm Panel SceneChange");
		// Hides the selection cursor while the confirmation panel has focus. The callback shows it
		// again if the player cancels.
		_gamepadUINav.SelectionIndicator.gameObject.SetActive(false);
		DisableInput();
	}

	public void Click_ReloadFromCampfire()
	{
		ConfirmationPanelScreen.ConfirmSelection(GameHudScreen.Instance,
			ConfirmLoadFromCampfire,
			LoadFromCampfireText,
			ConfirmText,
			CancelText,
			campfireReloadResponse,
            "Confirm Panel SceneChange");
		_gamepadUINav.SelectionIndicator.gameObject.SetActive(false);
		DisableInput();
	}

	public void Click_DebugLog()
	{
		(GameHudScreen.Instance.PushScreen("Log Tracker", null) as LogTrackerDisplay).closedCallback += onControlsClosed;
		DisableInput();
	}

	public void Click_Options()
	{
		MenuAudioSfxHelper.PlaySettingsMenuOpened();
		(GameHudScreen.Instance.PushScreen("Settings", null) as SettingsScreen).ClosedCallback += onControlsClosed;
		DisableInput();
	}

	public void Click_Assists()
	{
		MenuAudioSfxHelper.PlaySettingsMenuOpened();
		(GameHudScreen.Instance.PushScreen("Assist Settings", null) as AssistsScreen).ClosedCallback += onControlsClosed;
		DisableInput();
	}

	public void Click_Exit()
	{
		ConfirmationPanelScreen.ConfirmSelection(GameHudScreen.Instance,
			ConfirmExitToMainMenu,
			ExitToMainMenuText,
			ConfirmText,
			CancelText,
			exitToMainMenuResponse,
			"Confirm Panel SceneChange");
		_gamepadUINav.SelectionIndicator.gameObject.SetActive(false);
		DisableInput();
	}

	private void checkpointReloadResponse(bool response)
	{
		if (response)
		{
			// The game is resumed before HandleReload loads the shared scene.
			PauseController.UserResume("def");
			PauseMenuController.HandleReload(true);
		}
		else
		{
			_gamepadUINav.SelectionIndicator.gameObject.SetActive(true);
			EnableInput();
		}
	}

	private void campfireReloadResponse(bool response)
	{
		if (response)
		{
			PauseController.UserResume("def");
			PauseMenuController.HandleReload(false);
		}
		else
		{
			_gamepadUINav.SelectionIndicator.gameObject.SetActive(true);
			EnableInput();
		}
	}

	private void exitToMainMenuResponse(bool response)
	{
		if (response)
		{
			// Loaded save data is cleared before the main menu scene loads.
			SaveData.WipeLoadedData();
			SceneManager.LoadScene(PauseMenuController.MAIN_MENU_SCENE);
		}
		else
		{
			_gamepadUINav.SelectionIndicator.gameObject.SetActive(true);
			EnableInput();
		}
	}

	private void onLocaleChanged(EventNotifier.Event e)
	{
		// Sets the cycle label again so it uses the new locale's text.
		LeftCycleText.SetLocalizedText(PauseMenuController.CanOpenBestiary() ? PauseMenuController.LORE : PauseMenuController.MAP);
	}
}
