/*
 * Drives a settings menu where each option has a button and a text label. The label text as
 * authored is captured at start as a prefix, and the label is rebuilt from it after every change.
 * A click cycles its option forward by one through OptionsValues. Left/right menu input cycles the
 * focused option either way, but only for sprint mode, game focus and the two throw styles. Every
 * change plays a sound, cycles the stored value, then rewrites the label. The screen also offers
 * an erase-preferences confirmation and plays a dismissal sound when popped.
 */
using Rewired.Data.Mapping;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameSettingsScreen : ScreenState
{
	/// <summary>
	/// When false, left/right input never changes an option; FixedUpdate checks this flag on every
	/// tick.
	/// </summary>
	public bool AllowLeftRightCycling = true;

	public Button SprintModeButton;
	public Button GameFocusButton;
	public Button KeyboardThrowButton;
	public Button ControllerThrowButton;
	public Button SpeedrunTimerButton;
	public Button SpeedrunDialogButton;
	public Button BigDialogButton;
	public Button DyslexicFontButton;

	public TMP_Text SprintModeText;
	public TMP_Text GameFocusText;
	public TMP_Text KeyboardThrowText;
	public TMP_Text ControllerThrowText;
	public TMP_Text SpeedrunTimerText;
	public TMP_Text SpeedrunDialogText;
	public TMP_Text BigDialogText;
	public TMP_Text DyslexicFontText;

	/// <summary>
	/// Each prefix holds the label text as it was before Start first rewrites it, and every later
	/// label update builds on that captured value.
	/// </summary>
	private string _sprintModePrefix;
	private string _gameFocusPrefix;
	private string _keyboardThrowPrefix;
	private string _controllerThrowPrefix;
	private string _speedrunTimerPrefix;
	private string _speedrunDialogPrefix;
	private string _bigDialogPrefix;
	private string _dyslexicFontPrefix;

	private void Start()
	{
		// All prefixes are read before any label is updated, because each update overwrites the
		// very text its prefix came from. A null button lets a scene leave an option out, and the
		// matching Text is then never touched.
		if (SprintModeButton != null)
		{
			_sprintModePrefix = SprintModeText.text;
		}
		if (GameFocusButton != null)
		{
			_gameFocusPrefix = GameFocusText.text;
		}
		if (KeyboardThrowButton != null)
		{
			_keyboardThrowPrefix = KeyboardThrowText.text;
		}
		if (ControllerThrowButton != null)
		{
			_controllerThrowPrefix = ControllerThrowText.text;
		}
		if (SpeedrunTimerButton != null)
		{
			_speedrunTimerPrefix = SpeedrunTimerText.text;
		}
		if (SpeedrunDialogButton != null)
		{
			_speedrunDialogPrefix = SpeedrunDialogText.text;
		}
		if (BigDialogButton != null)
		{
			_bigDialogPrefix = BigDialogText.text;
		}
		if (SprintModeButton != null)
		{
			updateSprintModeText();
		}
		if (GameFocusButton != null)
		{
			updateGameFocusText();
		}
		if (KeyboardThrowButton != null)
		{
			updateKeyboardThrowText();
		}
		if (ControllerThrowButton != null)
		{
			updateControllerThrowText();
		}
		if (SpeedrunTimerButton != null)
		{
			updateSpeedrunTimerText();
		}
		if (SpeedrunDialogButton != null)
		{
			updateSpeedrunDialogText();
		}
		if (BigDialogButton != null)
		{
			updateBigDialogText();
		}
		// The dyslexic font option is kept only for the three listed locales. In any other locale
		// its button is deactivated and its prefix is never captured.
		if (null != DyslexicFontButton)
		{
			// check if dyslexic is supported
			var locale = LocalizationManager.GetLocale();
			if (locale == "en" || locale == "es" || locale == "fr")
			{
				_dyslexicFontPrefix = DyslexicFontText.text;
				updateDyslexicFontText();

				// The settings nav sound flag is off while focus moves to this button and is
				// restored afterwards. In supported locales the screen therefore opens with this
				// button focused.
				GamepadNav.UseSettingsNavSound = false;
				GamepadNav.Current = DyslexicFontButton;
				GamepadNav.UseSettingsNavSound = true;
			}
			else
			{
				DyslexicFontButton.gameObject.SetActive(false);
			}
		}
	}

	private void FixedUpdate()
	{
		// Left/right is ignored while up or down is also held, so diagonal input never changes a
		// setting. If left and right are both held, left wins.
		if (AllowLeftRightCycling && !InputHelper.MenuNavDown && !InputHelper.MenuNavUp)
		{
			if (InputHelper.MenuNavLeft)
			{
				checkNav(-1);
			}
			else if (InputHelper.MenuNavRight)
			{
				checkNav(1);
			}
		}
	}

	/// <summary>
	/// Cycles whichever option holds gamepad focus, with -1 for left and 1 for right. Speedrun
	/// timer, speedrun dialog, big dialog and dyslexic font don't respond here and change only
	/// through their click handlers.
	/// </summary>
	private void checkNav(int dir)
	{
		if (SprintModeButton != null && GamepadNav.Current == SprintModeButton)
		{
			setSprintModeOption(dir);
		}
		else if (GameFocusButton != null && GamepadNav.Current == GameFocusButton)
		{
			setGameFocusOption(dir);
		}
		else if (KeyboardThrowButton != null && GamepadNav.Current == KeyboardThrowButton)
		{
			setKeyboardThrowOption(dir);
		}
		else if (ControllerThrowButton != null && GamepadNav.Current == ControllerThrowButton)
		{
			setControllerThrowOption(dir);
		}
	}

	/// <summary>
	/// Every click handler steps its option forward by exactly one.
	/// </summary>
	public void Click_SprintMode()
	{
		setSprintModeOption(1);
	}

	public void Click_GameFocus()
	{
		setGameFocusOption(1);
	}

	public void Click_KeyboardThrowStyle()
	{
		setKeyboardThrowOption(1);
	}

	public void Click_ControllerThrowStyle()
	{
		setControllerThrowOption(1);
	}

	/// <summary>
	/// Analytics permission is handed to OptionsValues together with this screen, and no label on
	/// this screen is refreshed afterwards.
	/// </summary>
	public void Click_Analytics()
	{
		OptionsValues.CheckForAnalyticsPermission(this);
	}

	public void Click_SpeedrunTimer()
	{
		setSpeedrunTimerOption(1);
	}

	public void Click_SpeedrunDialog()
	{
		setSpeedrunDialogOption(1);
	}

	public void Click_BigDialog()
	{
		setBigDialogOption(1);
	}

	public void Click_DyslexicFont()
	{
		setDyslexicFontOption(1);
	}

	/// <summary>
	/// Only pushes and fills the confirmation panel. Nothing is erased until OnConfirmationResponse
	/// receives true.
	/// </summary>
	public void WipePlayerPrefs()
	{
		ConfirmationPanelScreen screen = PushScreen("Confirmation Panel", null) as ConfirmationPanelScreen;
		
		screen.MessageText = "Are you sure you want to erase all local preferences?";
		screen.ConfirmButtonText = "Erase";
		screen.DenyButtonText = "Cancel";
		screen.ResponseCallback = new ConfirmationPanelScreen.ResponseDecisionCallback(OnConfirmationResponse);
	}

	/// <summary>
	/// A denial does nothing. A confirmation wipes preferences through AchievementManager and
	/// resets the language, but labels already on this screen are not rebuilt here.
	/// </summary>
	private void OnConfirmationResponse(bool erase)
	{
		if (erase)
		{
			AchievementManager.WipePlayerPrefsWhileKeepingAchs();
			LocalizationManager.DefaultToPlatformLanguage();
		}
	}

	public void Click_Back()
	{
		PopScreen();
	}

	/// <summary>
	/// Each set*Option method keeps the same order of sound, stored-value cycle, then label
	/// refresh, so the label always shows the value just stored.
	/// </summary>
	private void setSprintModeOption(int dir)
	{
		MenuAudioSfxHelper.PlaySettingChanged();
		OptionsValues.CycleSprintMode(dir);
		updateSprintModeText();
	}

	private void setGameFocusOption(int dir)
	{
		MenuAudioSfxHelper.PlaySettingChanged();
		OptionsValues.CycleUnfocusSetting(dir);
		updateGameFocusText();
	}

	private void setKeyboardThrowOption(int dir)
	{
		MenuAudioSfxHelper.PlaySettingChanged();
		OptionsValues.CycleKeyboardThrowStyleSetting(dir);
		updateKeyboardThrowText();
	}

	private void setControllerThrowOption(int dir)
	{
		MenuAudioSfxHelper.PlaySettingChanged();
		OptionsValues.CycleControllerThrowStyleSetting(dir);
		updateControllerThrowText();
	}

	private void setSpeedrunTimerOption(int dir)
	{
		MenuAudioSfxHelper.PlaySettingChanged();
		OptionsValues.CycleSpeedrunTimerSetting(dir);
		updateSpeedrunTimerText();
	}

	private void setSpeedrunDialogOption(int dir)
	{
		MenuAudioSfxHelper.PlaySettingChanged();
		OptionsValues.CycleSpeedrunDialogSetting(dir);
		updateSpeedrunDialogText();
	}

	private void setBigDialogOption(int dir)
	{
		MenuAudioSfxHelper.PlaySettingChanged();
		OptionsValues.CycleBigDialogSetting(dir);
		updateBigDialogText();
	}

	private void setDyslexicFontOption(int dir)
	{
		MenuAudioSfxHelper.PlaySettingChanged();
		OptionsValues.CycleDyslexicFontSetting(dir);
		updateDyslexicFontText();
	}

	/// <summary>
	/// The dismissal sound plays before the base pop; Click_Back reaches this override.
	/// </summary>
	public override void PopScreen()
	{
		MenuAudioSfxHelper.PlaySettingsMenuDismissed();
		base.PopScreen();
	}

	/// <summary>
	/// The lookup string is the prefix, a space and the current suffix. For example, prefix
	/// "Sprint" with suffix "Toggle" passes "Sprint Toggle" to be localized.
	/// </summary>
	private void updateSprintModeText()
	{
		SprintModeText.text = LocalizationManager.GetLocalizedText(_sprintModePrefix + " " + OptionsValues.GetSprintModeSuffix(), getSource());
	}

	private void updateGameFocusText()
	{
		GameFocusText.text = LocalizationManager.GetLocalizedText(_gameFocusPrefix + " " + OptionsValues.GetGameUnfocusSuffix(), getSource());
	}

	private void updateKeyboardThrowText()
	{
		KeyboardThrowText.text = LocalizationManager.GetLocalizedText(_keyboardThrowPrefix + " " + OptionsValues.GetKeyboardThrowStyleSuffix(), getSource());
	}

	private void updateControllerThrowText()
	{
		ControllerThrowText.text = LocalizationManager.GetLocalizedText(_controllerThrowPrefix + " " + OptionsValues.GetControllerThrowStyleSuffix(), getSource());
	}

	/// <summary>
	/// A stored value of 0, which is also the default when the key is missing, picks the OFF
	/// template; any other value picks ON. The localized template then receives the localized
	/// prefix as {0}, so prefix "Timer" with value 1 yields "Timer:" followed by the color tag and
	/// " ON".
	/// </summary>
	private void updateSpeedrunTimerText()
	{
		SpeedrunTimerText.text = string.Format(LocalizationManager.GetLocalizedText(PlayerPrefs.GetInt("SPEED_TIMER", 0) == 0 ? "{0}:<#C83232> OFF" : "{0}:<#52F34B> ON", getSource()), LocalizationManager.GetLocalizedText(_speedrunTimerPrefix, getSource()));
	}

	private void updateSpeedrunDialogText()
	{
		SpeedrunDialogText.text = string.Format(LocalizationManager.GetLocalizedText(PlayerPrefs.GetInt("SPEED_DIALOG", 0) == 0 ? "{0}:<#C83232> OFF" : "{0}:<#52F34B> ON", getSource()), LocalizationManager.GetLocalizedText(_speedrunDialogPrefix, getSource()));
	}

	private void updateBigDialogText()
	{
		BigDialogText.text = string.Format(LocalizationManager.GetLocalizedText(PlayerPrefs.GetInt("BIG_DIALOG", 0) == 0 ? "{0}:<#C83232> OFF" : "{0}:<#52F34B> ON", getSource()), LocalizationManager.GetLocalizedText(_bigDialogPrefix, getSource()));
	}

	private void updateDyslexicFontText()
	{
		DyslexicFontText.text = string.Format(LocalizationManager.GetLocalizedText(PlayerPrefs.GetInt("DYSLEX_FONT", 0) == 0 ? "{0}:<#C83232> OFF" : "{0}:<#52F34B> ON", getSource()), LocalizationManager.GetLocalizedText(_dyslexicFontPrefix, getSource()));
	}

	/// <summary>
	/// Passed as the second argument to every GetLocalizedText call on this screen, and it returns
	/// null in all cases.
	/// </summary>
	private string getSource()
	{
		return null;
	}
	
}
