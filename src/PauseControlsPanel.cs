/*
 * Pause-menu panel that shows a controls picture for controller or keyboard, chosen at Show time,
 * and closes on Cancel while notifying OnCloseCallback.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseControlsPanel : MonoBehaviour, MenuController
{
    public Image ControlsImage;
    public Sprite controller_sprite;
    public Sprite keyboard_sprite;

    public ConfirmationPanel.ActionDelegate OnCloseCallback;

    private bool _showing;

    public bool InputEnabled
    {
        get
        {
            return true;
        }
    }

    public void Show()
    {
        _showing = true;
        gameObject.SetActive(true);
        ControlsImage.sprite = InputHelper.IsUsingController ? controller_sprite : keyboard_sprite;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        // _showing makes the callback fire once per Show, even if Hide is called again.
        if (_showing && OnCloseCallback != null)
            OnCloseCallback(true);

        _showing = false;
    }

    public void EnableInput()
    {
    }

    public void DisableInput()
    {
    }

    private void FixedUpdate()
    {
        // FixedUpdate runs only while the object is active, so Cancel is checked only while the
        // panel is shown.
        if (InputHelper.Cancel)
        {
            Hide();
        }
    }
}
