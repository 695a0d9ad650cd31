/*
 * Modal yes/no panel pushed on the screen stack that reports the player's choice through
 * ResponseCallback after its close animation. ConfirmationPanelScreen.ConfirmSelection pushes and
 * configures it, or answers true at once when no confirmation is asked for. Start sets the first
 * gamepad focus but leaves navigation off until OnOpenAnimDone. OnApprove or OnDeny records one
 * answer and fires the close trigger, and OnCloseAnimDone then calls back and pops.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationPanelScreen : ScreenState
{
	public delegate void ResponseDecisionCallback(bool response);

	public ResponseDecisionCallback ResponseCallback;

	public string CloseAnim;

	public TMPro.TMP_Text messageText;

	public bool PrioritizeDeny = true;

	public RectTransform Panel;

	public bool UseAltCloseTriggerOnConfirm;

	[SerializeField]
	private Button confirmButton;

	[SerializeField]
	private Button denyButton;

	private bool _response;

	/// <summary>
	/// Set by the first answer, so a second click or cancel during the close animation is ignored.
	/// </summary>
	private bool _closing;

	private const string CLOSE_TRIGGER = "Close";

	private const string CLOSE_ALT_TRIGGER = "CloseDark";

	public string MessageText
	{
		set
		{
			messageText.SetLocalizedText(value);
		}
	}

	public string PreLocalizedText
	{
		set
		{
			messageText.text = value;
		}
	}

	public string ConfirmButtonText
	{
		set
		{
			confirmButton.GetComponentInChildren<TMPro.TMP_Text>().SetLocalizedText(value);
		}
	}

	public string DenyButtonText
	{
		set
		{
			// Only this setter activates the deny button.
			denyButton.gameObject.SetActive(value: true);
			denyButton.GetComponentInChildren<TMPro.TMP_Text>().SetLocalizedText(value);
		}
	}

	public static void ConfirmSelection(ScreenState currentScreen, bool checkForConfirm, string promptText, string acceptText, string rejectText, ResponseDecisionCallback callback, string overridePrefabName = null)
	{
		if (checkForConfirm)
		{
			// When overridePrefabName IsEmpty, the default "Confirmation Panel" prefab is pushed.
			ConfirmationPanelScreen obj = currentScreen.PushScreen(overridePrefabName.IsEmpty() ? "Confirmation Panel" : overridePrefabName) as ConfirmationPanelScreen;
			obj.MessageText = promptText;
			obj.ConfirmButtonText = acceptText;
			obj.DenyButtonText = rejectText;
			obj.ResponseCallback = callback;
		}
		else
		{
			// Without confirmation the callback runs at once with true and no screen is pushed.
			callback(response: true);
		}
	}

	private void Start()
	{
		// Focus goes to deny when it is shown and PrioritizeDeny is set. The settings nav sound
		// flag is turned off around the assignment and then put back.
		if ((bool)denyButton && denyButton.gameObject.activeInHierarchy && PrioritizeDeny)
		{
			bool useSettingsNavSound = GamepadNav.UseSettingsNavSound;
			GamepadNav.UseSettingsNavSound = false;
			GamepadNav.Current = denyButton.GetComponent<Button>();
			GamepadNav.UseSettingsNavSound = useSettingsNavSound;
		}
		else
		{
			bool useSettingsNavSound2 = GamepadNav.UseSettingsNavSound;
			GamepadNav.UseSettingsNavSound = false;
			GamepadNav.Current = confirmButton.GetComponent<Button>();
			GamepadNav.UseSettingsNavSound = useSettingsNavSound2;
		}
		// Navigation stays off until OnOpenAnimDone, so the panel cannot be answered while it is
		// opening.
		GamepadNav.enabled = false;
		MenuAudioSfxHelper.PlaySettingsMenuOpened();
	}

	private void FixedUpdate()
	{
		// Cancel answers deny when a deny button is visible and approves otherwise.
		if (GamepadNav.enabled && PrioritizeDeny && InputHelper.Cancel)
		{
			if (denyButton.gameObject.activeInHierarchy)
			{
				OnDeny();
			}
			else
			{
				OnApprove();
			}
		}
	}

	public void OnOpenAnimDone()
	{
		GamepadNav.enabled = true;
		// Assigns the current button to itself now that navigation is enabled.
		GamepadNav.Current = GamepadNav.Current;
	}

	public void OnApprove()
	{
		if (!_closing)
		{
			_closing = true;
			GamepadNav.enabled = false;
			_response = true;
			MenuAudioSfxHelper.PlayConfirmDialogApprove();
			if (CloseAnim != null)
			{
				// UseAltCloseTriggerOnConfirm swaps to the CloseDark trigger only on approval;
				// deny always uses Close.
				GetComponent<Animator>().SetTrigger((!UseAltCloseTriggerOnConfirm) ? "Close" : "CloseDark");
			}
			else
			{
				OnCloseAnimDone();
			}
		}
	}

	public void OnDeny()
	{
		if (!_closing)
		{
			_closing = true;
			GamepadNav.enabled = false;
			_response = false;
			MenuAudioSfxHelper.PlayConfirmDialogDeny();
			if (CloseAnim != null)
			{
				GetComponent<Animator>().SetTrigger("Close");
			}
			else
			{
				OnCloseAnimDone();
			}
		}
	}

	public void OnCloseAnimDone()
	{
		if (ResponseCallback != null)
		{
			ResponseCallback(_response);
		}
		// An approval with the alt close trigger does not pop here, so the screen stays on the
		// stack.
		if (!UseAltCloseTriggerOnConfirm || !_response)
		{
			PopScreen();
		}
	}
}
