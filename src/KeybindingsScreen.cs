/*
 * Screen state that wraps a Rewired control mapper. It opens the mapper in the current locale's
 * language, restores the gamepad selection, and closes itself when the mapper reports that its
 * screen closed. Popup rebinding windows report when they open and close, so selection moves into
 * the window on the next fixed update and returns afterward. Each fixed update also keeps the
 * selected row scrolled into view, unless a recent mouse click paused auto-scrolling.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;
using Rewired.UI.ControlMapper;

using TMPro;

public class KeybindingsScreen : ScreenState {
	private const string ACTION_LABELS_OBJ_NAME = "ActionLabelColumn";
	[SerializeField]
	private Rewired.UI.ControlMapper.ControlMapper mapper;
	public ScrollRect ScrollContent;
	public GameObject MapCategoriesButtonGroup;
	public GameObject[] ControllerAssignObjects;
	public float AutoScrollStrength = 0.05f;
	public float MinScrollElementPos = -1160;
	public float MaxScrollElementPos;
	public float CooldownOnMouseClickToAutoScroll = 1.0f;

	[Serializable]
	public struct RewiredLanguageData {
		public string Locale;
		public LanguageData Data;
	}

	public RewiredLanguageData[] LocaleData;

	public bool ManuallyTranslateActionLabels;
	public bool ManuallyTranslateCategoryLabels;
	public bool ManuallyHideControllerAssignContent;

	private bool _initialized;
	private Selectable _prevSelectable;
	private bool _needToChangeSelection;
	private KeybindingsSubmenu _windowForSelectable;
	private readonly Vector3[] _worldCoordArray = new Vector3[4];
	private Timer _autoScrollCooldown;
	private bool _shouldPlayNavSound;

	private List<Selectable> _allSelectables;

	private bool _intitializedScrollRect;
	private Rect _scrollRect;

	protected override void Awake() {
		base.Awake();

		mapper.ScreenClosedEvent += Mapper_ScreenClosedEvent;

		// The cooldown is completed at once, so auto-scroll is active from the start.
		_autoScrollCooldown = new Timer(CooldownOnMouseClickToAutoScroll, false, true);
		_autoScrollCooldown.complete();

		mapper.rewiredInputManager = FindObjectOfType<InputManager>();

		string locale = LocalizationManager.GetLocale();

		// The first entry whose Locale matches wins; with no match, the mapper keeps the language
		// it already had.
		for (int i = 0; i < LocaleData.Length; i++) {
			if (LocaleData[i].Locale == locale) {
				mapper.language = LocaleData[i].Data;
				break;
			}
		}

        mapper.Open();

		Cursor.visible = true;
		_prevSelectable = GamepadNav.initialSelection;

		// The nav sound flag is switched off here and restored by the first FixedUpdate, so the
		// selection changes made in Start happen with the flag off.
		if (GamepadNav.UseSettingsNavSound) {
			_shouldPlayNavSound = true;
			GamepadNav.UseSettingsNavSound = false;
		}
    }

	private void Start() {
		// NOTE: _prevSelectable may be null, but you still need to call this to fix the null Selectable glitch with the Unity Event System
		GamepadNav.Current = UISelectionUtility.FindNextSelectable(_prevSelectable, _prevSelectable == null ? null : _prevSelectable.transform, Vector3.zero);

		// NOTE: So a call like GamepadNav.Current = temp.FindNextSelectable(transposeFromTransform, Vector3.zero); causes Unity's
		// event system to "snap" things around and we need to override the behavior(!!)
		GamepadNav.Current = _prevSelectable;

		if (ManuallyTranslateActionLabels) {
			GameObject actionLabelColumn = GameObject.Find(ACTION_LABELS_OBJ_NAME);

			if (actionLabelColumn == null) {
				Debug.LogWarning("No action labels found in keybindings screen");
				return;
			}

			UITextLocalizer[] localizers = actionLabelColumn.GetComponentsInChildren<UITextLocalizer>();

			for (int i = 0; i < localizers.Length; i++) {
				localizers[i].ConfigureForFontVariantCollection(localizers[i].CustomFontVariantData, localizers[i].FontSizeMult);
			}
		}
	}

	private void OnDestroy() {
		mapper.ScreenClosedEvent -= Mapper_ScreenClosedEvent;
    }

    private void FixedUpdate() {
		// One-time setup is deferred to the first fixed update. Each category button is relabelled
		// by localizing its current text as a key.
		if (!_initialized) {
			_initialized = true;
			if (ManuallyTranslateCategoryLabels) {
				for (int i = 0; i < MapCategoriesButtonGroup.transform.childCount; i++) {
					var child = MapCategoriesButtonGroup.transform.GetChild(i);
					Text childText = child.GetComponentInChildren<Text>();

					if (childText != null) {
						childText.SetLocalizedText(childText.text);
					}
				}
			}

			if (ManuallyHideControllerAssignContent) {
				for (int i = 0; i < ControllerAssignObjects.Length; i++) {
					ControllerAssignObjects[i].SetActive(false);
				}
			}
		}

		// Restores the nav sound flag one update after Awake, a popup opening or a popup closing
		// turned it off, but only if it was on before.
		if (_shouldPlayNavSound) {
			_shouldPlayNavSound = false;
			GamepadNav.UseSettingsNavSound = true;
		}

		// Set by OnPopupWindowOpened. The window's initial selection takes focus, and if none is
		// assigned its leftmost selectable is used. The window's labels also get their fonts
		// reapplied.
		if (_needToChangeSelection) {
            _needToChangeSelection = false;

            _shouldPlayNavSound = GamepadNav.UseSettingsNavSound;
			GamepadNav.UseSettingsNavSound = false;

			Selectable destinationSelectable = null;
			if (_windowForSelectable != null) {

				if (_windowForSelectable.InitialSelection == null) {
					_windowForSelectable.FindInitialSelection();
				}

				destinationSelectable = _windowForSelectable.InitialSelection;

				var localizers = _windowForSelectable.GetComponentsInChildren<UITextLocalizer>();

				for (int i = 0; i < localizers.Length; i++) {
					localizers[i].ConfigureForFontVariantCollection(localizers[i].CustomFontVariantData, localizers[i].FontSizeMult);
				}

				_windowForSelectable = null;
			}

			if (destinationSelectable != null) {
				GamepadNav.Current = destinationSelectable;
			}
			else {
				// NOTE: So a call like GamepadNav.Current = temp.FindNextSelectable(transposeFromTransform, Vector3.zero); causes Unity's
				// event system to "snap" things around and we need to override the behavior(!!)
				Transform tempT = _prevSelectable == null ? null : _prevSelectable.transform;

                // With no window target, focus goes to the next selectable from the previous one
                // with no offset, and then two more searches are made toward the left.
                GamepadNav.Current = UISelectionUtility.FindNextSelectable(_prevSelectable, tempT, Vector3.zero);
                GamepadNav.Current = UISelectionUtility.FindNextSelectable(_prevSelectable, tempT, Vector3.left);
                GamepadNav.Current = UISelectionUtility.FindNextSelectable(_prevSelectable, tempT, Vector3.left);
			}
		}

		_autoScrollCooldown.update();
		// Keyboard or controller input ends the cooldown at once, while a mouse click restarts it.
		// Auto-scroll therefore follows key and gamepad selection but waits out the cooldown after
		// a click.
		if (_autoScrollCooldown.IsRunning && (InputHelper.KeyboardPress() || InputHelper.ControllerPress())) {
			_autoScrollCooldown.complete();
		}
		else if (InputHelper.MouseClick()) {
			_autoScrollCooldown.resetAndStart();
		}

		if (GamepadNav.SelectionIndicator != null && _autoScrollCooldown.Completed && GamepadNav.SelectionIndicator.transform.IsChildOf(ScrollContent.transform)) {
			// The row is taken to be the indicator's grandparent. Its anchored y maps linearly
			// into the scroll range; for example, y -580 with Min -1160 and Max 0 gives 580 / 1160
			// = 0.5.
			RectTransform targetRect = (RectTransform)GamepadNav.SelectionIndicator.transform.parent.parent;
			float vertPos = targetRect.anchoredPosition.y;
			float range = MaxScrollElementPos - MinScrollElementPos;
			float lerpValue = (vertPos - MinScrollElementPos) / range;

			// The viewport's world rect is cached on first use, so later resizing of the scroll
			// view is not picked up.
			if (!_intitializedScrollRect) {
				_intitializedScrollRect = true;
				_scrollRect = ((RectTransform)ScrollContent.transform).GetWorldRect(_worldCoordArray);
			}

			Rect destRect = targetRect.GetWorldRect(_worldCoordArray);

			// Scrolls only while the row sticks out above or below the cached rect, approaching
			// the mapped value by AutoScrollStrength on each update.
			if (_scrollRect.max.y < destRect.max.y || _scrollRect.min.y > destRect.min.y) {
				if (destRect.max.y >= _scrollRect.max.y) {
					ScrollContent.verticalNormalizedPosition = ScrollContent.verticalNormalizedPosition.Approach(lerpValue, AutoScrollStrength);
				} else {
					ScrollContent.verticalNormalizedPosition = ScrollContent.verticalNormalizedPosition.Approach(lerpValue, AutoScrollStrength);
				}
			}
		}
	}

	public void Click_Scrollbar(Scrollbar bar) {
		GamepadNav.Current = bar;
	}

	public void Click_SelectKeyboard1() {
		InputHelper.UseKeyboardLayout1 = true;
	}

	public void Click_SelectKeybard2() {
		InputHelper.UseKeyboardLayout1 = false;
	}

	private void Mapper_ScreenClosedEvent() {
		MenuAudioSfxHelper.PlaySettingsMenuDismissed();

		PopScreen();
	}

	/// <summary>
	/// After the base pop, the selection indicator is passed to PooledRelease and the reference
	/// cleared, then the mapper is closed and the mouse cursor hidden.
	/// </summary>
	public override void PopScreen() {
		base.PopScreen();

		if (GamepadNav.SelectionIndicator != null) {
			GamepadNav.SelectionIndicator.PooledRelease();
			GamepadNav.SelectionIndicator = null;
		}

		mapper.Close(true);
		Cursor.visible = false;
	}

	public override void OnGamepadStart() {
        if (mapper.IsFocused) {
            base.OnGamepadStart();
        }
    }

	/// <summary>
	/// Records the selectable to return to, preferring the event system's current selection and
	/// falling back to GamepadNav.Current. If that selectable carries a KeybindFieldButtonHelper,
	/// the window shows the icon for its binding.
	/// </summary>
	public void OnPopupWindowOpened() {
		_needToChangeSelection = true;
		var window = this.GetComponentInChildren<KeybindingsSubmenu>();
		_windowForSelectable = window;
		_prevSelectable = EventSystem.current.currentSelectedGameObject == null ? null : EventSystem.current.currentSelectedGameObject.GetComponentInChildren<Selectable>();

		if(_prevSelectable == null) {
			_prevSelectable = GamepadNav.Current;
		}

		KeybindFieldButtonHelper buttonHelper = _prevSelectable.GetComponent<KeybindFieldButtonHelper>();

		if(buttonHelper != null) {
			window.DisplayInputIcon(buttonHelper.FieldInfo);
		}

		if (GamepadNav.UseSettingsNavSound) {
			MenuAudioSfxHelper.PlaySettingsMenuOpened();
		}
	}

	/// <summary>
	/// Cancels any pending move into the window and returns focus to the recorded selectable, with
	/// the nav sound flag held off until the next update. It then broadcasts a
	/// KeybindFieldUpdateEvent.
	/// </summary>
	public void OnPopupWindowClosed() {
		_needToChangeSelection = false;
		_windowForSelectable = null;

		_shouldPlayNavSound = GamepadNav.UseSettingsNavSound;
		GamepadNav.UseSettingsNavSound = false;

		GamepadNav.Current = _prevSelectable;

		MenuAudioSfxHelper.PlaySettingsMenuDismissed();

		GlobalEvents.SendEvent(new KeybindFieldUpdateEvent());
	}
}
