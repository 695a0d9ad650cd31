/*
 * Shows a panel through its open animation and accepts input only after that animation's callback.
 * On Confirm it closes, calling ActionCallback when the close animation finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupPanel : MonoBehaviour, MenuController {

	public delegate void ActionDelegate();
	public ActionDelegate ActionCallback;

	public Animator PanelAnimator;
	public string OpenAnimation;
	public string CloseAnimation;

    private bool _running = false;

	public bool InputEnabled { get { return _running; } }

	public void Show() {
		PanelAnimator.Play(OpenAnimation);
	}

	public void Hide() {
		// Input goes off first, so the Confirm checked each FixedUpdate triggers Hide only once.
		DisableInput();
		PanelAnimator.Play(CloseAnimation);
	}

	void FixedUpdate() {
		if (_running && InputHelper.Confirm)
        {
			Hide(); // return to normal state
		}
	}

	public void EnableInput() {
		_running = true;
	}

	public void DisableInput() {
		_running = false;
	}

	// animation callbacks
	private void OnOpenAnimDone() {
		EnableInput();
	}

	private void OnCloseAnimDone() {
		ActionCallback?.Invoke();
	}
}
