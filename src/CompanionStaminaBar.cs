/*
 * Shows a HUD stamina bar for the current companion, sized to its maximum stamina and filled to
 * its current stamina. Companion events open or close the bar: onCompanionChange finds the
 * companion, activating and resetting the bar if one exists, or firing the close trigger if it is
 * gone. While rendering, FixedUpdate recomputes width, fill and section outlines every physics
 * step from the global hero stats.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

public class CompanionStaminaBar : MonoBehaviour
{
	public UILerpBar StaminaBar;

	public Animator BarAnimator;

	public Image Portrait;

	public string CloseTrigger = "Close";

	public float LengthPerStamina = 1f;

	public int StaminaPerSection = 25;

	public CompanionTypeCollection AllCompanionTypes;

	public GameObject[] SectionOutlines;

	public bool UsesEndcapChunk;

	[ShowIf("UsesEndcapChunk")]
	public RectTransform BarEndChunk;

	/// <summary>
	/// True from the moment a companion is found until the close trigger fires; it gates
	/// FixedUpdate.
	/// </summary>
	private bool _rendering;

	private CompanionType _companion;

	private RectTransform _rectTransform;

	private void Awake()
	{
		_rectTransform = GetComponent<RectTransform>();
		StaminaBar.gameObject.SetActive(_rendering);
		GlobalEvents.Listen("COMPA_CHANGE", this, onCompanionChange);
		GlobalEvents.Listen("COMPANION", this, onCompanionChange);
	}

	private void onCompanionChange(EventNotifier.Event e)
	{
		if (_rendering)
		{
			_companion = findCompanion();
			if (_companion == null)
			{
				_rendering = false;
				_companion = null;
				BarAnimator.SetTrigger(CloseTrigger);
			}
			else
			{
				Portrait.sprite = _companion.HUDSprite;
				updateVisualForCurrentCompanion();
			}
		}
		else
		{
			_companion = findCompanion();
			if (_companion != null)
			{
				_rendering = true;
				StaminaBar.gameObject.SetActive(value: true);
				BarAnimator.Reset();
				Portrait.sprite = _companion.HUDSprite;
				updateVisualForCurrentCompanion();
			}
		}
	}

	private void FixedUpdate()
	{
		if (_rendering)
		{
			updateVisualForCurrentCompanion();
		}
	}

	private void updateVisualForCurrentCompanion()
	{
		int maxStamina = _companion.MaxStamina;
		int barLength = Mathf.RoundToInt(LengthPerStamina * maxStamina);
		// The rect is the bar length plus 2. For example, LengthPerStamina 1 and max 100 give a
		// 100-unit bar in a 102-wide rect.
		_rectTransform.sizeDelta = new Vector2(barLength + 2, _rectTransform.sizeDelta.y);
		StaminaBar.Bar.TargetLength = barLength;
		float percent = 1f;
		// At or above max stamina the bar is full, and at 0 or below it is empty. For example, 30
		// of 120 gives 0.25.
		if (GlobalStats.globstats.HeroStats.CompanionStamina < maxStamina)
		{
			percent = ((GlobalStats.globstats.HeroStats.CompanionStamina > 0f) ? ((float)GlobalStats.globstats.HeroStats.CompanionStamina / (float)maxStamina) : 0f);
		}
		StaminaBar.FillToPercent(percent);
		if (!SaveData.DataLoaded)
		{
			return;
		}
		// In the endcap layout an outline shows only when one more full section fits, and the end
		// chunk moves to the last full section. For example, max 75 with 25 per section gives 3
		// full sections, outlines 0 and 1 shown, and the chunk placed at outline 2.
		if (UsesEndcapChunk)
		{
			int filledSections = 0;
			for (int i = 0; i < SectionOutlines.Length; i++)
			{
				if ((i + 1) * StaminaPerSection <= maxStamina)
				{
					filledSections++;
				}
				SectionOutlines[i].SetActive((i + 2) * StaminaPerSection <= maxStamina);
			}
			BarEndChunk.anchoredPosition = (SectionOutlines[filledSections - 1].transform as RectTransform).anchoredPosition;
			return;
		}
		// Without the endcap, outline j shows when j+1 full sections fit within max stamina.
		for (int j = 0; j < SectionOutlines.Length; j++)
		{
			SectionOutlines[j].SetActive((j + 1) * StaminaPerSection <= maxStamina);
		}
	}

	private CompanionType findCompanion()
	{
		// Before save data is loaded, the first live companion's type is used instead of the saved
		// key.
		if (!SaveData.DataLoaded && PlayerReference.CurrentCompanionCount > 0)
		{
			return PlayerReference.GetCompanion(0).GetComponent<Companion>().CompanionID;
		}
		if (!SaveData.HeroStats.CompanionKey.IsEmpty())
		{
			for (int i = 0; i < AllCompanionTypes.CompanionTypes.Length; i++)
			{
				if (AllCompanionTypes.CompanionTypes[i].CompanionKey == SaveData.HeroStats.CompanionKey)
				{
					return AllCompanionTypes.CompanionTypes[i];
				}
			}
		}
		return null;
	}
}
