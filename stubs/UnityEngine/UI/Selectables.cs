// Stand-in for Unity's UnityEngine.UI selectables (the engine is not here and draws nothing): navigation between
// Selectables, selection through the EventSystem, and the Button, Toggle, Slider, Scrollbar and InputField logic.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct Navigation
	{
		[Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
		public Mode mode { get; set; }
		public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color highlightedColor { get; set; }
		public Color disabledColor { get; set; }
		public static ColorBlock defaultColorBlock { get { return new ColorBlock { highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f), disabledColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.5019608f) }; } }
	}

	public class Selectable : MonoBehaviour, ISelectHandler, IDeselectHandler
	{
		[SerializeField] bool m_Interactable = true;

		public Navigation navigation { get; set; } = Navigation.defaultNavigation;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
		/// <summary>Turning it off deselects it if it is the EventSystem's selection.</summary>
		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value) return;
				m_Interactable = value;
				if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
					EventSystem.current.SetSelectedGameObject(null);
			}
		}

		/// <summary>Interactable itself and not blocked by an enabled CanvasGroup above it (up to one ignoring its parents).</summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			foreach (CanvasGroup g in GetComponentsInParent<CanvasGroup>())
			{
				if (!g.enabled) continue;
				if (!g.interactable) return false;
				if (g.ignoreParentGroups) break;
			}
			return true;
		}

		/// <summary>
		/// Searched for on each read, where Unity returns the Selectables it registered when they
		/// were enabled.
		/// </summary>
		public static Selectable[] allSelectablesArray { get { return FindObjectsOfType<Selectable>(); } }

		/// <summary>Unity's rule: among the other active, interactable, navigable Selectables, the one whose centre lies
		/// in that direction from this one's rect edge, scoring the distance along the direction over the squared distance.</summary>
		public Selectable FindSelectable(Vector3 dir)
		{
			dir = dir.normalized;
			Vector3 localDir = Quaternion.Inverse(transform.rotation) * dir;
			Vector3 pos = transform.TransformPoint(GetPointOnRectEdge(transform as RectTransform, localDir));
			float maxScore = float.NegativeInfinity;
			Selectable bestPick = null;
			foreach (Selectable sel in allSelectablesArray)
			{
				if (sel == this || !sel.isActiveAndEnabled || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None) continue;
				var selRect = sel.transform as RectTransform;
				Vector3 selCenter = selRect != null ? (Vector3)selRect.rect.center : Vector3.zero;
				Vector3 myVector = sel.transform.TransformPoint(selCenter) - pos;
				float dot = Vector3.Dot(dir, myVector);
				if (dot <= 0) continue;
				float score = dot / myVector.sqrMagnitude;
				if (score > maxScore) { maxScore = score; bestPick = sel; }
			}
			return bestPick;
		}

		static Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 dir)
		{
			if (rect == null) return Vector3.zero;
			if (dir != Vector2.zero) dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
			Rect r = rect.rect;
			return r.center + new Vector2(r.width * dir.x * 0.5f, r.height * dir.y * 0.5f);
		}

		/// <summary>
		/// Explicit mode shares no bit with either axis, so it finds nothing here, where Unity
		/// returns the explicitly set neighbour.
		/// </summary>
		Selectable Find(Navigation.Mode axis, Vector3 dir) { return (navigation.mode & axis) != 0 ? FindSelectable(transform.rotation * dir) : null; }
		public virtual Selectable FindSelectableOnLeft() { return Find(Navigation.Mode.Horizontal, Vector3.left); }
		public virtual Selectable FindSelectableOnRight() { return Find(Navigation.Mode.Horizontal, Vector3.right); }
		public virtual Selectable FindSelectableOnUp() { return Find(Navigation.Mode.Vertical, Vector3.up); }
		public virtual Selectable FindSelectableOnDown() { return Find(Navigation.Mode.Vertical, Vector3.down); }

		public virtual void Select()
		{
			if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		// Selection only changes how Unity tints the control, which nothing here draws.
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, ISubmitHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		public virtual void OnSubmit(BaseEventData eventData) { if (isActiveAndEnabled && IsInteractable()) onClick.Invoke(); }
	}

	public class Toggle : Selectable, ISubmitHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		public Graphic graphic;
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;

		public bool isOn
		{
			get { return m_IsOn; }
			// Unity also fades the toggle's graphic in or out here; this stub leaves graphic
			// untouched.
			set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
		}

		public virtual void OnSubmit(BaseEventData eventData) { if (isActiveAndEnabled && IsInteractable()) isOn = !isOn; }
	}

	[RequireComponent(typeof(RectTransform))]
	public class Slider : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;

		public RectTransform handleRect { get; set; }
		public Direction direction { get; set; }
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float minValue { get { return m_MinValue; } set { if (m_MinValue != value) { m_MinValue = value; Set(m_Value); } } }
		public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value); } } }
		public virtual float value { get { return m_Value; } set { Set(value); } }

		/// <summary>Clamps to the range and reports a change through onValueChanged.</summary>
		protected virtual void Set(float input, bool sendCallback = true)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_Value == v) return;
			m_Value = v;
			// Unity's Slider also moves its fill and handle here; this stub leaves handleRect as
			// it is.
			if (sendCallback) onValueChanged.Invoke(v);
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class Scrollbar : Selectable
	{
		public RectTransform handleRect { get; set; }
	}

	public class InputField : Selectable, ISubmitHandler
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[SerializeField] string m_Text = "";
		[NonSerialized] OnValidateInput m_OnValidateInput;
		[NonSerialized] bool m_AllowInput;

		/// <summary>
		/// Stored as given, where Unity's setter passes each character through onValidateInput,
		/// which this stub keeps but never calls.
		/// </summary>
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public OnValidateInput onValidateInput { get { return m_OnValidateInput; } set { m_OnValidateInput = value; } }
		public bool isFocused { get { return m_AllowInput; } }

		/// <summary>
		/// Focus is on at once, where Unity's InputField turns it on in its next LateUpdate and
		/// isFocused stays false until then.
		/// </summary>
		public void ActivateInputField() { if (isActiveAndEnabled && IsInteractable()) m_AllowInput = true; }
		public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
		public override void OnDeselect(BaseEventData eventData) { m_AllowInput = false; base.OnDeselect(eventData); }
		public virtual void OnSubmit(BaseEventData eventData) { if (!isFocused) ActivateInputField(); }
	}
}
