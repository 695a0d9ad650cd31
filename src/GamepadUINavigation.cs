/*
 * Drives a UI menu from gamepad input. Each frame it reads directional input, moves the current
 * selection to Unity's Selectable neighbours, and nudges any slider that lies along the move axis.
 * Setting Current is the one place that sends OnUnfocused/OnFocused messages, reparents the
 * selection indicator, plays the nav sound and syncs the EventSystem selection. Confirm submits
 * the current selectable. Cancel and Pause are forwarded as OnGamepadCancel and OnGamepadStart
 * messages to this object's components, such as a ScreenState. Disabling the component locks every
 * child selectable, and enabling restores the navigation recorded on the first disable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GamepadUINavigation : MonoBehaviour, IPausable
{
	public GameObject SelectionIndicator;
	public Selectable initialSelection;
	public bool useSelectionIndicator = true;
	public Color highlightColor = Color.cyan;
	public bool UseHighlightColor = true;
	public bool UseDisabledColor = true;
	public bool UseSettingsNavSound = true;
	[HideInInspector] public bool OnlyNavigate = false;
	[HideInInspector] public bool CanInteract = true;
	private Selectable _current;
	public Selectable Current
	{
		get
		{
			return _current;
		}

		set
		{
			// The old selection is unfocused only when it actually changes. Assigning null still
			// unfocuses it but leaves _current unchanged, because the body below needs a non-null
			// value.
			if (_current != null && value != _current)
				_current.SendMessage("OnUnfocused", SendMessageOptions.DontRequireReceiver);

			if (value != null)
			{
				// No sound plays on the very first assignment, while _current is still null, or
				// when the same item is selected again.
				if (UseSettingsNavSound && _current != null && _current != value)
					MenuAudioSfxHelper.PlaySettingsMenuNav();
				_current = value;
				SetOutlineToSelection(value);
				_current.SendMessage("OnFocused", SendMessageOptions.DontRequireReceiver);
				EventSystem.current.SetSelectedGameObject(value.gameObject);
			}
		}
	}

	/// <summary>
	/// Filled once, on the first OnDisable, with each child selectable and its navigation settings;
	/// OnEnable restores only the selectables recorded here.
	/// </summary>
	private List<SelectableNavState> selectableStates;
	private class SelectableNavState
	{
		public Selectable selectable;
		public Navigation navType;
	}

	protected virtual void OnDisable()
	{
		var selectables = GetComponentsInChildren<Selectable>(true);
		var isFirstTime = false;
		if (selectableStates == null)
		{
			isFirstTime = true;
			selectableStates = new List<SelectableNavState>();
		}
		for (var i = 0; i < selectables.Length; i++)
		{
			var selectable = selectables[i];
			selectable.interactable = false;
			if (isFirstTime)
				selectableStates.Add(new SelectableNavState { navType = selectable.navigation, selectable = selectable });
			var nav = selectable.navigation;
			// Explicit navigation is left as it is; any other mode is set to None so automatic
			// navigation skips these locked items.
			if (nav.mode != Navigation.Mode.Explicit)
				selectable.navigation = new Navigation() { mode = Navigation.Mode.None };
		}
	}

	protected virtual void OnEnable()
	{
		if (SelectionIndicator != null)
			SelectionIndicator.SetActive(true);
		if (selectableStates != null)
			for (var i = 0; i < selectableStates.Count; i++)
			{
				var s = selectableStates[i];
				s.selectable.interactable = true;
				s.selectable.navigation = s.navType;
			}
	}

	private void SetOutlineToSelection(Selectable selection)
	{
		if (selection != null)
		{
			// The indicator goes on the slider handle, scrollbar handle or toggle graphic when one
			// is present, with later checks winning; otherwise it goes on the selectable itself.
			var targetObject = selection.gameObject;

			// check for slider
			var slider = selection.GetComponent<Slider>();
			if (slider != null && slider.handleRect != null)
				targetObject = slider.handleRect.gameObject;
			var scrollbar = selection.GetComponent<Scrollbar>();
			if (scrollbar != null)
				targetObject = scrollbar.handleRect.gameObject;
			var toggle = selection.GetComponent<Toggle>();
			if (toggle != null && toggle.graphic != null)
				targetObject = toggle.graphic.gameObject;

			if (SelectionIndicator != null)
			{
				// Passing false keeps the indicator's local layout, and the zeroed offsets then
				// put its edges on its anchors inside the target.
				SelectionIndicator.transform.SetParent(targetObject.transform, false);
				
				if (targetObject.GetComponent<RectTransform>() != null)
				{
					RectTransform selectionTransform = SelectionIndicator.GetComponent<RectTransform>();
					selectionTransform.offsetMin = Vector2.zero;
					selectionTransform.offsetMax = Vector2.zero;
				}
			}
		}
	}

	void Awake()
	{
		if (this.SelectionIndicator == null && useSelectionIndicator)
		{
			// When none is assigned, a prefab named UISelectionIndicator is loaded from Resources.
			var selectionIndicator = Resources.Load("UISelectionIndicator");
			this.SelectionIndicator = Instantiate(selectionIndicator) as GameObject;
			this.SelectionIndicator.name = "Selection Indicator";
		}
	}

	void Start()
	{
		var selectables = GetComponentsInChildren<Selectable>(true);
		foreach (var selectable in selectables)
		{
			// ColorBlock is a struct, so the edited copy must be assigned back to take effect.
			var colors = selectable.colors;
			if (UseHighlightColor)
				colors.highlightedColor = highlightColor;
			if (UseDisabledColor)
				colors.disabledColor = Color.clear;

			selectable.colors = colors;
		}

		// Start runs after Awake, so the indicator already exists when this first assignment
		// positions it.
		Current = initialSelection;
	}

	void Update()
	{
		// When CanInteract is false, everything is skipped, navigation included; OnlyNavigate
		// keeps movement but ignores confirm, cancel and pause.
		if (!CanInteract)
			return;

		CheckNavigation();

		if (OnlyNavigate)
			return;

		if (InputHelper.Confirm)
		{
			if (Current != null)
			{
				this.SendMessage("OnGamepadSelect", SendMessageOptions.DontRequireReceiver);
				ExecuteEvents.Execute<ISubmitHandler>(Current.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
			}
		}

		if (InputHelper.Cancel)
			this.SendMessage("OnGamepadCancel", SendMessageOptions.DontRequireReceiver);

		if (InputHelper.Pause)
			this.SendMessage("OnGamepadStart", SendMessageOptions.DontRequireReceiver);
	}

	private void CheckNavigation()
	{
		int horizMove = InputHelper.MenuHorizontal;
		int vertMove = InputHelper.MenuVertical;
		
		if (horizMove != 0)
			NavigateHorizontally(horizMove);
		if (vertMove != 0)
			NavigateVertically(vertMove);
	}

	public void NavigateHorizontally(int direction)
	{
		if (Current == null)
			return;

		// A positive direction means right here and up in the vertical case.
		Selectable next = direction > 0 ? Current.FindSelectableOnRight() : Current.FindSelectableOnLeft();
		if (next != null)
			Current = next;

		// adjust slider value if direction is appropriate
		Slider slider = Current.GetComponent<Slider>();
		if (slider != null)
		{
			if (slider.direction == Slider.Direction.LeftToRight || slider.direction == Slider.Direction.RightToLeft)
			{
				// The change is exactly ±1 per input, whatever the slider's range. It acts on
				// Current after the move, so if a neighbour was found, the neighbour is adjusted.
				slider.value += direction;
			}
		}
	}

	public void NavigateVertically(int direction)
	{
		if (Current == null)
			return;

		Selectable next = direction > 0 ? Current.FindSelectableOnUp() : Current.FindSelectableOnDown();
		if (next != null)
			Current = next;

		// adjust slider value if direction is appropriate
		Slider slider = Current.GetComponent<Slider>();
		if (slider != null)
		{
			if (slider.direction == Slider.Direction.BottomToTop || slider.direction == Slider.Direction.TopToBottom)
			{
				slider.value += direction;
			}
		}
	}
}
