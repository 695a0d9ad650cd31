/*
 * Shows an on/off switch whose background takes the matching colour at once. The knob either
 * glides to the on or off anchor through its PositionLerper over AnimDuration, or is halted and
 * snapped there.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleIndicator : MonoBehaviour
{
	public Image BgImage;
	public PositionLerper Knob;
	public float AnimDuration = 0.25f;
	public RectTransform KnobOffPos;
	public RectTransform KnobOnPos;
	public Color OnBgColor;
	public Color OffBgColor;

	public void Toggle(bool on, bool animate)
	{
		if (on)
		{
			if (animate)
			{
				Knob.BeginLerp(KnobOnPos.anchoredPosition, AnimDuration);
			}
			else
			{
				// A running lerp is halted before snapping, so it cannot keep moving the knob
				// after the jump.
				Knob.Halt();
				((RectTransform)Knob.transform).anchoredPosition = KnobOnPos.anchoredPosition;
			}

			BgImage.color = OnBgColor;
		}
		else
		{
			if (animate)
			{
				Knob.BeginLerp(KnobOffPos.anchoredPosition, AnimDuration);
			}
			else
			{
				Knob.Halt();
				((RectTransform)Knob.transform).anchoredPosition = KnobOffPos.anchoredPosition;
			}

			BgImage.color = OffBgColor;
		}
	}
}
