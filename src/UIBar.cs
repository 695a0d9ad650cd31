using UnityEngine;

/// <summary>
/// A horizontal bar whose Fill rect is TargetLength wide when full.
/// </summary>
public class UIBar : MonoBehaviour {
	public RectTransform Fill;
	public float TargetLength = 100f;

	/// <summary>
	/// percent runs from 0 (empty) to 1 (full) and is clamped to that range.
	/// </summary>
	public void FillPercent(float percent) {
		Fill.sizeDelta = new Vector2(TargetLength * Mathf.Clamp01(percent), Fill.sizeDelta.y);
	}

	/// <summary>
	/// Fills current out of max; a max of zero or less shows an empty bar.
	/// </summary>
	public void UpdateLength(float current, float max) {
		FillPercent(max > 0f ? current / max : 0f);
	}
}
