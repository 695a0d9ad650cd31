/*
 * Outline cursor that re-parents itself beside the highlighted element and copies that element's
 * anchors, pivot and position, so it frames the element in the same layout space at its size plus
 * SizeOffset.
 */
using UnityEngine;
using UnityEngine.UI;

public class InspectionMenuOutlineCursor : InspectionMenuCursor {
	public Vector2 SizeOffset;

	private RectTransform _rectTransform;

	private void Awake() {
		_rectTransform = transform as RectTransform;
	}

	public override void Highlight(InspectionMenuElement element) {
		RectTransform other = element.transform as RectTransform;
		_rectTransform.SetParent(other.parent, false);
		_rectTransform.anchorMin = other.anchorMin;
		_rectTransform.anchorMax = other.anchorMax;
		_rectTransform.pivot = other.pivot;
		_rectTransform.anchoredPosition = other.anchoredPosition;
		_rectTransform.sizeDelta = other.sizeDelta + SizeOffset;

		if(Anim != null) {
			Anim.RunAnim();
		}
	}
}
