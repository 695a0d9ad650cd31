// Stand-in for Unity's UnityEngine.Transform and RectTransform (the engine is not here): the hierarchy with local and
// world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public partial class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
		public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Read-only in this stub, while Unity's Transform.up also has a setter that turns the
		/// transform so its up axis points along the given vector.
		/// </summary>
		public Vector3 up { get { return rotation * Vector3.up; } }
		/// <summary>
		/// Scales are multiplied per axis here and rotation is ignored, while Unity derives
		/// lossyScale from the world matrix, so under a rotated, non-uniformly scaled parent the
		/// two give different values.
		/// </summary>
		public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
			return _parent == null ? local : _parent.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (_parent != null) p = _parent.InverseTransformPoint(p);
			return Vector3.Scale(Inverse(_localScale), Quaternion.Inverse(_localRotation) * (p - _localPosition));
		}
		static Vector3 Inverse(Vector3 s) { return new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z); }

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = _localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index)
		{
			if (index < 0 || index >= _children.Count) throw new UnityException("Transform child out of bounds");
			return _children[index];
		}
		public IEnumerator GetEnumerator() { return _children.ToList().GetEnumerator(); }
		public bool IsChildOf(Transform parent) { for (Transform t = this; t != null; t = t._parent) if (t == parent) return true; return false; }
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				t = t._children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public void SetSiblingIndex(int index)
		{
			// A root transform does nothing here, while in Unity root objects also keep a sibling
			// order among the scene's roots.
			if (_parent == null) return;
			_parent._children.Remove(this);
			_parent._children.Insert(Mathf.Clamp(index, 0, _parent._children.Count), this);
		}

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _parent) return;
			for (Transform t = p; t != null; t = t._parent)
				if (t == this) { Debug.LogError("Can't make a transform its own child"); return; }
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			var before = Engine.ActiveStates(gameObject);
			SceneManagement.Scene oldScene = gameObject.scene;
			if (_parent != null) _parent._children.Remove(this);
			_parent = p;
			if (p == null) gameObject._scene = oldScene;
			if (p != null) p._children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = Vector3.Scale(scale, Inverse(ps));
			}
			if (gameObject._live) Engine.ApplyActivation(before);
		}
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}

	public partial class RectTransform : Transform
	{
		public enum Edge { Left, Right, Top, Bottom }

		Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f), _sizeDelta = new Vector2(100f, 100f);

		internal RectTransform() { }

		public Vector2 anchorMin { get { return _anchorMin; } set { Vector2 a = anchoredPosition; _anchorMin = value; anchoredPosition = a; } }
		public Vector2 anchorMax { get { return _anchorMax; } set { Vector2 a = anchoredPosition; _anchorMax = value; anchoredPosition = a; } }
		public Vector2 pivot { get { return _pivot; } set { Vector2 a = anchoredPosition; _pivot = value; anchoredPosition = a; } }
		public Vector2 sizeDelta { get { return _sizeDelta; } set { Vector2 a = anchoredPosition; _sizeDelta = value; anchoredPosition = a; } }

		/// <summary>The point in the parent's rect that the anchors and the pivot name, in the parent's local space.</summary>
		Vector2 AnchorReference()
		{
			var p = parent as RectTransform;
			if (p == null) return Vector2.zero;
			Rect r = p.rect;
			return new Vector2(r.xMin + r.width * Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x), r.yMin + r.height * Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
		}
		public Vector2 anchoredPosition
		{
			get { return (Vector2)localPosition - AnchorReference(); }
			set { Vector2 v = value + AnchorReference(); localPosition = new Vector3(v.x, v.y, localPosition.z); }
		}
		public Rect rect
		{
			get
			{
				var p = parent as RectTransform;
				Vector2 ps = p == null ? Vector2.zero : new Vector2(p.rect.width, p.rect.height);
				Vector2 size = new Vector2(_sizeDelta.x + (_anchorMax.x - _anchorMin.x) * ps.x, _sizeDelta.y + (_anchorMax.y - _anchorMin.y) * ps.y);
				return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
			}
		}
		public Vector2 offsetMin
		{
			get { return anchoredPosition - new Vector2(_sizeDelta.x * _pivot.x, _sizeDelta.y * _pivot.y); }
			set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += new Vector2(d.x * (1 - _pivot.x), d.y * (1 - _pivot.y)); }
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + new Vector2(_sizeDelta.x * (1 - _pivot.x), _sizeDelta.y * (1 - _pivot.y)); }
			set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += new Vector2(d.x * _pivot.x, d.y * _pivot.y); }
		}
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			// A null array or one shorter than four throws here, while Unity logs an error and
			// returns without writing.
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin);
			for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}
		/// <summary>
		/// Empty here, since rect is computed afresh on each read, while Unity uses this call to
		/// force its cached rect to be recalculated.
		/// </summary>
		public void ForceUpdateRectTransforms() { }
	}
}
