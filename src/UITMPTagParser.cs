/*
 * Replaces icon tags in a TextMeshPro string through DialogueVertexAnimator.ReplaceIconTags and
 * can switch between a plain and a highlighted form, either on a half-second timer or while the
 * input named by the first icon is held. SetText stores the raw text, Configure localizes it and
 * builds both forms, and FixedUpdate swaps them. Awake captures the text already on the component;
 * Configure then runs at Start unless ConfigureOnStart is cleared, in which case a caller must
 * invoke Configure or ConfigureNoLocalize before anything is shown.
 */
using TMPro;
using UnityEngine;

public class UITMPTagParser : MonoBehaviour, IPausable
{
	public enum AnimationType
	{
		None,
		Timed,
		OnUserPress
	}

	public bool Tutorial;

	public AnimationType Animation;

	public bool ConfigureOnStart = true;

	public int IconScalePercent = 120;

	public float IconOffsetMult = -0.75f;

	private TMP_Text _tmpText;

	private UITextLocalizer _localizer;

	private string _baseText;

	private string _releasedTranslatedText;

	private string _pressedTranslatedText;

	private bool _animating;

	private bool _pressed;

	private Timer _animTimer;

	private string _inputKey;

	private void Awake()
	{
		_tmpText = GetComponent<TMP_Text>();
		SetText(_tmpText.text);
	}

	private void Start()
	{
		if (ConfigureOnStart)
		{
			Configure();
		}
	}

	public void SetText(string text)
	{
		_baseText = text;
		if (Animation == AnimationType.OnUserPress)
		{
			// The key comes from the raw text, before localization, and only press-driven
			// animation needs it.
			_inputKey = DialogueVertexAnimator.GetFirstIconName(_baseText);
		}
	}

	public void Configure()
	{
		// The GameObject name is passed along to the localization lookup.
		configureForLocalizedText(LocalizationManager.GetLocalizedText(_baseText, base.gameObject.name));
	}

	public void ConfigureNoLocalize()
	{
		configureForLocalizedText(_baseText);
	}

	private void configureForLocalizedText(string localizedText)
	{
		if (_tmpText == null)
		{
			_tmpText = GetComponent<TMP_Text>();
		}
		if (Tutorial && _localizer == null)
		{
			_localizer = GetComponent<UITextLocalizer>();
		}
		int num = IconScalePercent;
		float num2 = IconOffsetMult;
		// Tutorial text takes line spacing, icon size and vertical offset from the locale's font
		// data, with a dyslexic variant; otherwise the inspector values are used.
		if (Tutorial && _localizer != null && _localizer.CustomFontVariantData != null)
		{
			LocaleFontVariantData currentLocaleFontVariantData = _localizer.CustomFontVariantData.GetCurrentLocaleFontVariantData();
			if (currentLocaleFontVariantData != null)
			{
				if (LocalizationManager.ShouldUseDyslexicFont(currentLocaleFontVariantData))
				{
					_tmpText.lineSpacing = currentLocaleFontVariantData.DyslexicTutorialTextLineSpacing;
					num = currentLocaleFontVariantData.DyslexicTutorialIconSizeMult;
					num2 = currentLocaleFontVariantData.DyslexicTutorialVOffset;
				}
				else
				{
					_tmpText.lineSpacing = currentLocaleFontVariantData.TutorialTextLineSpacing;
					num = currentLocaleFontVariantData.TutorialIconSizeMult;
					num2 = currentLocaleFontVariantData.TutorialVOffset;
				}
			}
		}
		_releasedTranslatedText = DialogueVertexAnimator.ReplaceIconTags(localizedText, num, tagHighlight: false, num2);
		if (Animation != AnimationType.None)
		{
			_pressedTranslatedText = DialogueVertexAnimator.ReplaceIconTags(localizedText, num, tagHighlight: true, num2);
			// If highlighting leaves the string unchanged, nothing animates.
			_animating = Animation != AnimationType.None && _releasedTranslatedText != _pressedTranslatedText;
			if (_animating && Animation == AnimationType.Timed)
			{
				if (_animTimer == null)
				{
					// Created once with a looping 0.5 second period that calls onAnimToggle; later
					// configurations just restart it.
					_animTimer = new Timer(0.5f, loops: true, startsImmediately: true, onAnimToggle);
				}
				else
				{
					_animTimer.resetAndStart();
				}
			}
		}
		// Both animation modes start from the plain form.
		_tmpText.text = _releasedTranslatedText;
	}

	private void FixedUpdate()
	{
		if (!_animating)
		{
			return;
		}
		switch (Animation)
		{
		case AnimationType.None:
			return;
		case AnimationType.Timed:
			_animTimer.update();
			return;
		case AnimationType.OnUserPress:
			break;
		default:
			return;
		}
		// Without an icon name there is no button to poll.
		if (_inputKey.IsEmpty())
		{
			return;
		}
		bool buttonHeld = InputHelper.GetButtonHeld(_inputKey, false);
		// Text is reassigned only on a press or release edge, not every step.
		if (_pressed && !buttonHeld)
		{
			_pressed = false;
			_tmpText.text = _releasedTranslatedText;
		}
		else if (!_pressed && buttonHeld)
		{
			_pressed = true;
			_tmpText.text = _pressedTranslatedText;
		}
	}

	private void onAnimToggle()
	{
		// In timed mode _pressed just tracks which form is showing, flipping every 0.5 seconds.
		_pressed = !_pressed;
		if (_pressed)
		{
			_tmpText.text = _pressedTranslatedText;
		}
		else
		{
			_tmpText.text = _releasedTranslatedText;
		}
	}
}
