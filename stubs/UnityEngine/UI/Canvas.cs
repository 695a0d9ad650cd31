// Stand-in for Unity's UI-only UnityEngine types (the engine is not here and draws nothing): Canvas, CanvasGroup,
// TextAnchor, RectOffset, and the swap of a Transform for a RectTransform when a UI component is added.
using System;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	[Serializable]
	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
	}

	public sealed partial class GameObject
	{
		/// <summary>Replaces the plain Transform by a RectTransform in place, as Unity does when a UI component is added.</summary>
		internal RectTransform ToRectTransform()
		{
			if (transform is RectTransform rt) return rt;
			Transform old = transform;
			rt = new RectTransform { localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
			rt._gameObject = this;
			_components[0] = rt;
			rt._parent = old._parent;
			if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
			foreach (Transform c in old._children) { c._parent = rt; rt._children.Add(c); }
			old._destroyed = true;
			return rt;
		}
	}
}

namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint); }
	}
}
