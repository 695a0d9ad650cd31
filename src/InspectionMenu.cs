using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using NaughtyAttributes;

public class InspectionMenu : MonoBehaviour, MenuController {
	[ReorderableList]
	public InspectionMenuElement[] AllElementsByStartingPriority;

	public InspectionMenuInfoVisualizer InfoVisualizer;
	
	public bool DynamicallyPlaceInfoVisualizer = true;

	public Cursor[] CursorsByStyle;

	public ControlsImage[] DynamicInfoControlsImages;

	public struct ElementInfo {
		public string Name;
		public string Description;

		public ElementInfo(string name, string description) {
			Name = name;
			Description = description;
		}
	}

	[System.Serializable]
	public struct Cursor {
		public string Style;
		public InspectionMenuCursor Object;
	}

	public delegate void InspectionMenuChangeHighlightDelegate(InspectionMenuElement newElement);
	public delegate void InspectionMenuShowDelegate();
	
	public InspectionMenuShowDelegate OnShowCallback;
	public InspectionMenuChangeHighlightDelegate OnChangeHighlightCallback;

	private InspectionMenuElement _currentElement;
	private Dictionary<string, InspectionMenuCursor> _cursors;
	private InspectionMenuCursor _currentCursor;
	
	private GamepadUINavigation _nav;

	private bool _canInteract;
	private bool _dynamicInfoVisualizerActive;

	public const int RIGHT = 0;
	public const int UP = 1;
	public const int LEFT = 2;
	public const int DOWN = 3;

	// Avoid infinitely looping.
	private const float MAX_SEARCH_LOOP_ITERATIONS = 50f;

	public bool InputEnabled {
		get {
			return _canInteract;
		}
	}

	private void Awake() {
		_cursors = new Dictionary<string, InspectionMenuCursor>(CursorsByStyle.Length);

		for (int i = 0; i < CursorsByStyle.Length; i++) {
			_cursors.Add(CursorsByStyle[i].Style, CursorsByStyle[i].Object);
		}

		_nav = GetComponent<GamepadUINavigation>();
	}

	public void Show() {
		for (int i = 0; i < AllElementsByStartingPriority.Length; i++) {
			if (AllElementsByStartingPriority[i].IsValid()) {
				AllElementsByStartingPriority[i].Show();
			} else {
				AllElementsByStartingPriority[i].Hide();
			}

			AllElementsByStartingPriority[i].OnFocusedCallback = onFocusElement;
			AllElementsByStartingPriority[i].OnUnfocusedCallback = onUnfocusElement;
		}

		if(_currentElement == null || !_currentElement.gameObject.activeInHierarchy) {
			for (int i = 0; i < AllElementsByStartingPriority.Length; i++) {
				if (AllElementsByStartingPriority[i].gameObject.activeInHierarchy) {
					navTo(AllElementsByStartingPriority[i]);
					break;
				}
			}
		}


		foreach (var cursor in _cursors.Values) {
			if (cursor != _currentCursor) {
				cursor.gameObject.SetActive(false);
			}
		}

		if (OnShowCallback != null) {
			OnShowCallback();
		}

		for(int i = 0; i < DynamicInfoControlsImages.Length; i++) {
			DynamicInfoControlsImages[i].Configure();
		}
	}

	public void Hide() {
	}

	public void EnableInput() {
		_canInteract = true;
		if (_nav != null) {
			_nav.enabled = true;
		}
	}

	public void DisableInput() {
		_canInteract = false;
		if (_nav != null) {
			_nav.enabled = false;
		}
	}

	private void FixedUpdate() {
		if (!_canInteract) {
			return;
		}

		// Handle D-Pad
		if (_currentElement != null && _nav == null) {
			InspectionMenuElement target = null;
			if (InputHelper.MenuNavLeft) {
				target = findElementInDirection(_currentElement, LEFT);
			}

			if (target == null && InputHelper.MenuNavRight) {
				target = findElementInDirection(_currentElement, RIGHT);
			}

			if (target == null && InputHelper.MenuNavDown) {
				target = findElementInDirection(_currentElement, DOWN);
			}

			if (target == null && InputHelper.MenuNavUp) {
				target = findElementInDirection(_currentElement, UP);
			}

			if (target != null && target.gameObject.activeInHierarchy) {
				navTo(target);
			}
		}

		if (InfoVisualizer != null && DynamicallyPlaceInfoVisualizer && InputHelper.MenuInfo) {
			MenuAudioSfxHelper.PlayInventoryInfoSelect();

			bool opening = !_dynamicInfoVisualizerActive;

			if (opening) {
				InfoVisualizer.gameObject.SetActive(true);
				InfoVisualizer.PositionVisualizer(_currentElement);
				if(InfoVisualizer.OptionalAnim != null) {
					InfoVisualizer.OptionalAnim.RunAnim();
				}
			}
			else {
				if (InfoVisualizer.OptionalAnim != null) {
					InfoVisualizer.OptionalAnim.RunAnimInverse();
				} else {
					InfoVisualizer.gameObject.SetActive(false);
				}
			}

			_dynamicInfoVisualizerActive = opening;

			for(int i = 0; i < DynamicInfoControlsImages.Length; i++) {
				DynamicInfoControlsImages[i].Configure();
			}
		}
	}

	public void HideInfoVisualizer() {
		InfoVisualizer.gameObject.SetActive(false);
	}

	private void navTo(InspectionMenuElement element) {
		if (_nav != null) {
			_nav.Current = element.GetComponent<Selectable>();
		}
		else {
			highlightElement(element);
		}
	}

	private void highlightElement(InspectionMenuElement element) {
		_currentElement = element;

		InspectionMenuCursor newCursor = _cursors.ContainsKey(element.CursorStyle) ? _cursors[element.CursorStyle] : null;

		if (newCursor != _currentCursor) {
			if (_currentCursor != null) {
				_currentCursor.gameObject.SetActive(false);
			}

			_currentCursor = newCursor;
		}

		if (newCursor != null) {
			if(!newCursor.gameObject.activeInHierarchy) {
				newCursor.gameObject.SetActive(true);
			}

			newCursor.Highlight(element);
		}

		if(InfoVisualizer != null) {
			InfoVisualizer.DisplayInfoForElement(element.GetElementInfo());
			if (DynamicallyPlaceInfoVisualizer) {
				InfoVisualizer.PositionVisualizer(element);
			}
		}

		for(int i = 0; i < DynamicInfoControlsImages.Length; i++) {
			DynamicInfoControlsImages[i].Configure();
		}

		if(OnChangeHighlightCallback != null) {
			OnChangeHighlightCallback.Invoke(element);
		}
	}

	private void onFocusElement(InspectionMenuElement element) {
		highlightElement(element);
	}

	private void onUnfocusElement(InspectionMenuElement element) {

	}

	private InspectionMenuElement findElementInDirection(InspectionMenuElement start, int dir) {
		InspectionMenuElement ret = findElementHelper(start, dir);

		// Couldn't find an element in the first level.  Dig deeper.
		if (ret == null || ret == start || !ret.gameObject.activeInHierarchy) {
			InspectionMenuElement trail = start.GetDestination(dir);

			// This should never happen -- all InspectionMenuElement's should be linked somehow.
			if (trail != null) {
				InspectionMenuElement next = trail;
				int nextDir = dir > 0 ? dir - 1 : DOWN;
				bool invalid;
				int loopIter = 0;

				do {
					// Avoid infinitely looping.
					if (++loopIter > MAX_SEARCH_LOOP_ITERATIONS) {
						#if UNITY_EDITOR
						Debug.LogError("Searched in an infinite loop!");
						#endif
						return null;
					}

					ret = findElementHelper(next, nextDir);
					invalid = ret == null || ret == start;
					if (invalid) {
						next = next.GetDestination(dir);
					}
				} while (invalid && next != null && next != start && next != trail);
			}
		}

		return ret;
	}

	private InspectionMenuElement findElementHelper(InspectionMenuElement start, int dir) {
		InspectionMenuElement attempt = start.GetDestination(dir);
		InspectionMenuElement ret = attempt;

		if (attempt != null) {
			while (ret != null && !ret.gameObject.activeInHierarchy) {
				InspectionMenuElement next = ret.GetDestination(dir);

				if (next == start || next == attempt) {
					break;
				}

				ret = next;
			}
		}

		return ret;
	}
}
