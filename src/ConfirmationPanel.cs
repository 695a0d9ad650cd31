using UnityEngine;

/// <summary>
/// A row of choices driven by menu input while shown. Confirm reports the choice at CurrentIndex
/// through ActionCallback(true); Cancel moves to the last choice and reports ActionCallback(false).
/// The focused element gets the OnFocused message and the one left behind OnUnfocused.
/// </summary>
public class ConfirmationPanel : MonoBehaviour, IPausable {
	public delegate void ActionDelegate(bool confirmed);
	public ActionDelegate ActionCallback;

	/// <summary>
	/// Navigated in order: down or right moves to the next element, up or left to the previous.
	/// </summary>
	public GameObject[] NavigationElements;

	public int CurrentIndex { get { return _index; } }

	private int _index;
	private bool _inputEnabled;

	/// <summary>
	/// Focuses the first element and starts taking input.
	/// </summary>
	public void Show() {
		_inputEnabled = true;
		focus(0);
	}

	public void Hide() {
		_inputEnabled = false;
	}

	private void FixedUpdate() {
		if (!_inputEnabled || NavigationElements == null || NavigationElements.Length == 0) {
			return;
		}
		if (InputHelper.Confirm) {
			answer(true);
		} else if (InputHelper.Cancel) {
			focus(NavigationElements.Length - 1);
			answer(false);
		} else {
			int step = InputHelper.MenuHorizontal - InputHelper.MenuVertical;
			int next = Mathf.Clamp(_index + step, 0, NavigationElements.Length - 1);
			if (next != _index) {
				MenuAudioSfxHelper.PlaySettingsMenuNav();
				focus(next);
			}
		}
	}

	/// <summary>
	/// Input stops before the callback, so one held button cannot answer twice.
	/// </summary>
	private void answer(bool confirmed) {
		_inputEnabled = false;
		if (ActionCallback != null) {
			ActionCallback(confirmed);
		}
	}

	private void focus(int index) {
		if (NavigationElements == null || NavigationElements.Length == 0) {
			return;
		}
		// The elements may have been swapped for a shorter set since the last focus.
		if (_index < NavigationElements.Length) {
			NavigationElements[_index].SendMessage("OnUnfocused", SendMessageOptions.DontRequireReceiver);
		}
		_index = index;
		NavigationElements[_index].SendMessage("OnFocused", SendMessageOptions.DontRequireReceiver);
	}
}
