/*
 * Fills an info panel with an element's localized name and parsed description, and places the
 * panel next to that element. Placement first rebuilds the text layout so the panel height grows
 * with the text. It then moves the panel onto the element plus its offset, pivots the inner
 * content toward the requested edge, and shifts the content back inside fixed canvas bounds when
 * it would overflow.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InspectionMenuInfoVisualizer : MonoBehaviour {
	public TMP_Text NameText;
	public UITMPTagParser DescriptionText;
	public RectTransform ContentTransform;
	public RectTransform TextTransform;
	public UISimpleAnim OptionalAnim;
	public float BaseWindowHeight = 50;

	private RectTransform _rectTransform;

	#region Constants
	private const float PADDING = 12f;

	// Canvas boundaries in 'anchored position' degrees (dependent on pivot offset)
	private const float MIN_X = -320f;
	private const float MIN_Y = -180f;
	private const float MAX_X = 320f;
	private const float MAX_Y = 180f;
	#endregion

	public void DisplayInfoForElement(InspectionMenu.ElementInfo elementInfo) {
		NameText.SetLocalizedText(elementInfo.Name);

		DescriptionText.SetText(elementInfo.Description);

		DescriptionText.Configure();
	}

	public void PositionVisualizer(InspectionMenuElement element) {
		if (_rectTransform == null) {
			_rectTransform = transform as RectTransform;
		}

		// The layout must be rebuilt before TextTransform's height is read, or a height from the
		// previous text could be used.
		LayoutRebuilder.ForceRebuildLayoutImmediate(TextTransform);
		ContentTransform.sizeDelta = new Vector2(ContentTransform.sizeDelta.x, BaseWindowHeight + TextTransform.sizeDelta.y);

		RectTransform otherRect = element.GetRectTransform();

		_rectTransform.SetPosition2D(otherRect.position);

		// Add specific offset for item
		_rectTransform.anchoredPosition += element.InfoVisualizerOffset;


		// These are the edges of the content box around the panel's anchored point; for example,
		// anchored x 300 with width 100 gives left 250 and right 350.
		float left = _rectTransform.anchoredPosition.x - ContentTransform.sizeDelta.x * 0.5f;
		float bottom = _rectTransform.anchoredPosition.y - ContentTransform.sizeDelta.y * 0.5f;

		float right = _rectTransform.anchoredPosition.x + ContentTransform.sizeDelta.x * 0.5f;
		float top = _rectTransform.anchoredPosition.y + ContentTransform.sizeDelta.y * 0.5f;

		// Left and right edges only clamp vertically, and top and bottom edges only clamp
		// horizontally, because the pivot already pushes the box away from the element along the
		// other axis.
		switch (element.InfoVisualizerPosition) {
			case RectTransform.Edge.Left:
				ContentTransform.pivot = new Vector2(1, 0.5f);
				positionVertically(bottom, top);
				break;
			case RectTransform.Edge.Top:
				ContentTransform.pivot = new Vector2(0.5f, 0);
				positionHorizontally(left, right);
				break;
			case RectTransform.Edge.Right:
				ContentTransform.pivot = new Vector2(0, 0.5f);
				positionVertically(bottom, top);
				break;
			case RectTransform.Edge.Bottom:
			default:
				ContentTransform.pivot = new Vector2(0.5f, 1);
				positionHorizontally(left, right);
				break;
		}
	}

	private void positionHorizontally(float minX, float maxX) {
		// A negative result means the box crosses the padded bound. For example, right 350 gives
		// (320 - 12) - 350 = -42, so the content moves 42 units left. The left check runs first,
		// so a box wider than the padded range is aligned to the left bound.
		float overflowLeft = minX - (MIN_X + PADDING);

		if (overflowLeft < 0) { // Overflowing on the left.
			ContentTransform.anchoredPosition = new Vector2(-overflowLeft, 0);
		}
		else if ((overflowLeft = (MAX_X - PADDING) - maxX) < 0) { // Overflowing on the right.
			ContentTransform.anchoredPosition = new Vector2(overflowLeft, 0);
		}
		else { // Not overflowing on either side.
			ContentTransform.anchoredPosition = Vector2.zero;
		}
	}

	private void positionVertically(float minY, float maxY) {
		float overflowBottom = minY - (MIN_Y + PADDING);

		if (overflowBottom < 0) { // Overflowing on the bottom.
			ContentTransform.anchoredPosition = new Vector2(0, -overflowBottom);
		}
		else if ((overflowBottom = (MAX_Y - PADDING) - maxY) < 0) { // Overflowing at the top.
			ContentTransform.anchoredPosition = new Vector2(0, overflowBottom);
		}
		else { // Not overflowing on either side.
			ContentTransform.anchoredPosition = Vector2.zero;
		}
	}
}
