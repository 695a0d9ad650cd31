/*
 * Sets the font, and for TextAndFont also the localized text, of a legacy UI Text or a TextMeshPro
 * component on the same object, and repeats this on each locale_change event. The component's
 * starting text is kept as the localization key. initialize uses Text if present, else TMP_Text,
 * and stores the matching refresh method in _update, which both the locale handler and
 * ConfigureForFontVariantCollection call. With DelayedInitialization, setup waits a short pausable
 * delay after Start instead of running in Awake.
 */
using System.Collections;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UITextLocalizer : MonoBehaviour
{
	public enum TextLocalizerType
	{
		TextAndFont,
		FontOnly
	}

	private delegate void UpdateDelegate();

	public LocaleFontVariantCollection CustomFontVariantData;

	public TextLocalizerType Type;

	public bool AutoSetBestFitProperties = true;

	public bool ApplyFontSizeMult;

	[ShowIf("ApplyFontSizeMult")]
	public float FontSizeMult = 1f;

	public bool DelayedInitialization;

	private string _key;

	private UpdateDelegate _update;

	private Text _text;

	private TMP_Text _tmpText;

	/// <summary>
	/// Falls back to the shared menu font set when no custom collection is assigned.
	/// </summary>
	private LocaleFontVariantCollection _fontVariantData => (!(CustomFontVariantData != null)) ? LocalizationManager.GetMenuFontVariants() : CustomFontVariantData;

	private void Awake()
	{
		if (!DelayedInitialization)
		{
			initialize();
		}
	}

	private void Start()
	{
		if (DelayedInitialization)
		{
			StartCoroutine(InitializationUpdate());
		}
	}

	private IEnumerator InitializationUpdate()
	{
		yield return PausableWait.WaitForSecondsPausable(this, 0.01f, true);
		initialize();
		StopAllCoroutines();
	}

	private void initialize()
	{
		_text = GetComponent<Text>();
		if (_text != null)
		{
			// The key is captured before localization overwrites the text, so later refreshes
			// translate from the original key, not from translated output.
			_key = _text.text;
			if (!_text.resizeTextForBestFit && AutoSetBestFitProperties)
			{
				// Best-fit range runs from the current size down to a quarter of it, but never
				// below 2; a size of 30 gives 30 down to 7.
				_text.resizeTextMaxSize = _text.fontSize;
				_text.resizeTextMinSize = Mathf.Max(2, _text.fontSize / 4);
				_text.resizeTextForBestFit = true;
			}
			Font currentFont = _fontVariantData.GetCurrentFont();
			if (_text.font != currentFont)
			{
				_text.font = currentFont;
			}
			if (Type == TextLocalizerType.TextAndFont && !_text.text.IsEmpty())
			{
				_text.SetLocalizedText(_key);
			}
			_update = updateUnityText;
			// The listener is registered only once a text component is found; with neither
			// component, nothing listens and _update stays null.
			GlobalEvents.Listen("locale_change", this, onLocaleChanged);
		}
		else
		{
			_tmpText = GetComponent<TMP_Text>();
			if (_tmpText != null)
			{
				_key = _tmpText.text;
				float outFontSize;
				TMP_FontAsset currentTMPFont = _fontVariantData.GetCurrentTMPFont(out outFontSize);
				if (_tmpText.font != currentTMPFont)
				{
					_tmpText.font = currentTMPFont;
				}
				if (ApplyFontSizeMult)
				{
					// Size is the variant's own size times FontSizeMult, e.g. 40 × 0.8 = 32, and
					// best-fit bounds below are taken from this result.
					_tmpText.fontSize = outFontSize * FontSizeMult;
				}
				if (!_tmpText.enableAutoSizing && AutoSetBestFitProperties)
				{
					_tmpText.fontSizeMax = _tmpText.fontSize;
					_tmpText.fontSizeMin = Mathf.Max(2f, _tmpText.fontSize / 4f);
					_tmpText.enableAutoSizing = true;
				}
				// A variant material wins when set; without one, the font asset's default material
				// is restored.
				if (_fontVariantData.OverridesMaterial)
				{
					Material currentTMPMaterial = _fontVariantData.GetCurrentTMPMaterial();
					if (currentTMPMaterial != null)
					{
						if (_tmpText.fontSharedMaterial != currentTMPMaterial)
						{
							_tmpText.fontSharedMaterial = currentTMPMaterial;
						}
					}
					else if (_tmpText.fontSharedMaterial != currentTMPFont.material)
					{
						_tmpText.fontSharedMaterial = currentTMPFont.material;
					}
				}
				if (Type == TextLocalizerType.TextAndFont && !_tmpText.text.IsEmpty())
				{
					_tmpText.SetLocalizedText(_key);
				}
				_update = updateTMPText;
				GlobalEvents.Listen("locale_change", this, onLocaleChanged);
			}
		}
	}

	private void onLocaleChanged(EventNotifier.Event e)
	{
		_update();
	}

	public void ConfigureForFontVariantCollection(LocaleFontVariantCollection data, float fontSizeMult)
	{
		// Refreshes only when the collection differs or, with ApplyFontSizeMult on, the multiplier
		// moves by more than 0.03; going from 1.0 to 1.02 is ignored and stores neither value,
		// while 1.0 to 1.05 refreshes.
		if (data != CustomFontVariantData || (ApplyFontSizeMult && Mathf.Abs(fontSizeMult - FontSizeMult) > 0.03f))
		{
			CustomFontVariantData = data;
			FontSizeMult = fontSizeMult;
			// _update is null before initialization has found a text component, such as during a
			// delayed setup.
			_update?.Invoke();
		}
	}

	/// <summary>
	/// Unlike initialize, refreshes leave best-fit sizes as they are.
	/// </summary>
	private void updateUnityText()
	{
		Font currentFont = _fontVariantData.GetCurrentFont();
		if (_text.font != currentFont)
		{
			_text.font = currentFont;
		}
		if (Type == TextLocalizerType.TextAndFont && !_text.text.IsEmpty())
		{
			_text.SetLocalizedText(_key);
		}
	}

	private void updateTMPText()
	{
		float outFontSize;
		TMP_FontAsset currentTMPFont = _fontVariantData.GetCurrentTMPFont(out outFontSize);
		if (_tmpText.font != currentTMPFont)
		{
			_tmpText.font = currentTMPFont;
		}
		if (ApplyFontSizeMult)
		{
			_tmpText.fontSize = outFontSize * FontSizeMult;
		}
		if (_fontVariantData.OverridesMaterial)
		{
			Material currentTMPMaterial = _fontVariantData.GetCurrentTMPMaterial();
			if (currentTMPMaterial != null)
			{
				if (_tmpText.fontSharedMaterial != currentTMPMaterial)
				{
					_tmpText.fontSharedMaterial = currentTMPMaterial;
				}
			}
			else if (_tmpText.fontSharedMaterial != currentTMPFont.material)
			{
				_tmpText.fontSharedMaterial = currentTMPFont.material;
			}
		}
		if (Type == TextLocalizerType.TextAndFont && !_tmpText.text.IsEmpty())
		{
			_tmpText.SetLocalizedText(_key);
		}
	}

	private void OnDestroy()
	{
		// Drops the locale_change listener registered in initialize.
		GlobalEvents.RemoveAllListenersForOwner(this);
	}
}
