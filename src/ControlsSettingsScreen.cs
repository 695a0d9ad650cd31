/*
 * Settings screen for sprint mode and for keyboard and controller throw styles. Each option is a
 * button labelled with its authored text plus the current option's suffix. Options cycle forward
 * on click, or either way with left and right on the focused button while gamepad navigation is
 * enabled; each change plays a sound, updates OptionsValues and rewrites the label. FixedUpdate
 * also shows an info panel while a throw button is focused and opens an explanation panel on the
 * info input, and the screen can erase all PlayerPrefs after confirmation.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlsSettingsScreen : ScreenState
{
	public Button SprintModeButton;

	public Button KeyboardThrowButton;

	public Button ControllerThrowButton;

	public TMPro.TMP_Text SprintModeText;

	public TMPro.TMP_Text KeyboardThrowText;

	public TMPro.TMP_Text ControllerThrowText;

	public bool AllowLeftRightCycling = true;

	public string ThrowControlsConfirmText = "OK";

	public UISimpleAnim InfoPanel;

	[TextArea]
	public string ThrowControlsInfoText;

	public float ThrowInfoFontSize = 12f;

	/// <summary>
	/// Label text as authored, captured in Start before any suffix is added; the update methods
	/// rebuild each label from it, so suffixes never pile up.
	/// </summary>
	private string _sprintModePrefix;

	private string _keyboardThrowPrefix;

	private string _controllerThrowPrefix;

	private bool _infoPanelOn;

	private void Start()
	{
		_sprintModePrefix = SprintModeText.text;
		_keyboardThrowPrefix = KeyboardThrowText.text;
		_controllerThrowPrefix = ControllerThrowText.text;
		updateSprintModeText();
		updateKeyboardThrowText();
		updateControllerThrowText();
	}

	private void FixedUpdate()
	{
		if (!GamepadNav.enabled)
		{
			return;
		}
		if (AllowLeftRightCycling)
		{
			// Left and right cycle options only when no vertical input is held, so a diagonal that
			// moves focus up or down does not also change an option.
			if (!InputHelper.MenuNavDown && !InputHelper.MenuNavUp)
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
		if (GamepadNav.Current == KeyboardThrowButton || GamepadNav.Current == ControllerThrowButton)
		{
			// _infoPanelOn makes the panel animate in once on focus and out once when focus
			// leaves.
			if (!_infoPanelOn)
			{
				_infoPanelOn = true;
				InfoPanel.RunAnim();
			}
			if (InputHelper.MenuInfo)
			{
				// The text is localized here and set through PreLocalizedText, and no callback is
				// set, so closing this panel only pops it.
				ConfirmationPanelScreen obj = PushScreen("Confirmation Panel") as ConfirmationPanelScreen;
				obj.PreLocalizedText = LocalizationManager.GetLocalizedText(ThrowControlsInfoText, base.gameObject.name);
				obj.ConfirmButtonText = ThrowControlsConfirmText;
				obj.messageText.fontSize = ThrowInfoFontSize;
			}
		}
		else if (_infoPanelOn)
		{
			_infoPanelOn = false;
			InfoPanel.RunAnimInverse();
		}
	}

	private void checkNav(int dir)
	{
		if (GamepadNav.Current == SprintModeButton)
		{
			setSprintModeOption(dir);
		}
		else if (GamepadNav.Current == KeyboardThrowButton)
		{
			setKeyboardThrowOption(dir);
		}
		else if (GamepadNav.Current == ControllerThrowButton)
		{
			setControllerThrowOption(dir);
		}
	}

	public void Click_SprintMode()
	{
		setSprintModeOption(1);
	}

	public void Click_KeyboardThrowStyle()
	{
		setKeyboardThrowOption(1);
	}

	public void Click_ControllerThrowStyle()
	{
		setControllerThrowOption(1);
	}

	public void Click_Keybindings()
	{
		SettingsScreen.OpenSettingsScreen(this, "Keybindings");
	}

	public void WipePlayerPrefs()
	{
		// Deny text is set, so this panel shows both buttons.
		ConfirmationPanelScreen obj = PushScreen("Confirmation Panel") as ConfirmationPanelScreen;
		obj.MessageText = "Are you sure you want to erase all local preferences?";
		obj.ConfirmButtonText = "Erase";
		obj.DenyButtonText = "Cancel";
		obj.ResponseCallback = OnConfirmationResponse;
	}

	private void OnConfirmationResponse(bool erase)
	{
		if (erase)
		{
			// Only a confirm erases, and Save writes the deletion to disk right away.
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
		}
	}

	public void Click_Back()
	{
		PopScreen();
	}

	private void setSprintModeOption(int dir)
	{
		MenuAudioSfxHelper.PlaySettingChanged();
		OptionsValues.CycleSprintMode(dir);
		updateSprintModeText();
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

	/// <summary>
	/// Every pop from this screen, including Click_Back, plays the dismiss sound first.
	/// </summary>
	public override void PopScreen()
	{
		MenuAudioSfxHelper.PlaySettingsMenuDismissed();
		base.PopScreen();
	}

	private void updateSprintModeText()
	{
		// The joined prefix, space and suffix are localized as one key.
		SprintModeText.text = LocalizationManager.GetLocalizedText(_sprintModePrefix + " " + OptionsValues.GetSprintModeSuffix(), getSource());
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
	/// Always null; it is the source passed to every localization call on this screen.
	/// </summary>
	private string getSource()
	{
		return null;
	}
}
