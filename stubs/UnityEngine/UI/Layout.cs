// Stand-in for Unity's UnityEngine.UI layout and scrolling (the engine is not here): ScrollRect's normalized position
// moves its content; layout groups keep their settings, and children are not arranged.
namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }

		/// <summary>0 when the content's bottom edge is at the view's bottom, 1 when its top edge is at the view's top.</summary>
		public float verticalNormalizedPosition
		{
			get
			{
				Bounds(out float cMin, out float cSize, out float vMin, out float vSize);
				if (cSize <= vSize) return vMin > cMin ? 1 : 0;
				return (vMin - cMin) / (cSize - vSize);
			}
			set
			{
				Bounds(out float cMin, out float cSize, out float vMin, out float vSize);
				Vector2 ap = content.anchoredPosition;
				float y = ap.y + vMin - value * (cSize - vSize) - cMin;
				if (Mathf.Abs(ap.y - y) > 0.01f) content.anchoredPosition = new Vector2(ap.x, y);
			}
		}

		/// <summary>The vertical extent of the view and of the content in the view's space; content shorter than the
		/// view counts as the view's height, grown about the content's pivot (as Unity does).</summary>
		void Bounds(out float cMin, out float cSize, out float vMin, out float vSize)
		{
			RectTransform view = viewport != null ? viewport : (RectTransform)transform;
			Rect v = view.rect;
			vMin = v.yMin;
			vSize = v.height;
			var corners = new Vector3[4];
			content.GetWorldCorners(corners);
			float a = view.InverseTransformPoint(corners[0]).y, b = view.InverseTransformPoint(corners[1]).y;
			cMin = Mathf.Min(a, b);
			cSize = Mathf.Abs(b - a);
			if (vSize > cSize) { cMin -= (vSize - cSize) * content.pivot.y; cSize = vSize; }
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : MonoBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}

	public class VerticalLayoutGroup : LayoutGroup { }

	public class LayoutRebuilder
	{
		// Children are not arranged here, so there is nothing to rebuild.
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
