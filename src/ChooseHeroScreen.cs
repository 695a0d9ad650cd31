/*
 * Screen for choosing a hero version. Picking a version pushes the brightness prompt, confirming
 * brightness plays the Selected animation, and cancelling plays the Close animation. Gamepad
 * navigation stays off until the appear animation reports completion, while the prompt is open,
 * and from the moment closing begins. Closing ends in OnCloseComplete, either through the
 * animation or directly when the trigger is empty. It then either runs CancelCallback and pops the
 * screen, or passes the chosen version to HeroVersionDecisionCallback.
 */
using UnityEngine;

public class ChooseHeroScreen : ScreenState
{
    public delegate void HeroVersionDecisionDelegate(string versionName);

    public delegate void CancelDelegate();

    public string CloseTrigger = "Close";

    public string SelectedTrigger = "Selected";

    public HeroVersionDecisionDelegate HeroVersionDecisionCallback;

    public CancelDelegate CancelCallback;

    private string _versionName;

    private bool _openAnimDone;

    private bool _closing;

    private bool _cancelled;

    private void Start()
    {
        GamepadNav.enabled = false;
    }

    private void FixedUpdate()
    {
        // Cancel counts only after the appear animation and only once, and it is blocked while
        // navigation is off for the brightness prompt.
        if (_openAnimDone && !_closing && GamepadNav.enabled && InputHelper.Cancel)
        {
            _cancelled = true;
            close(selected: false);
        }
    }

    private void OnAppearComplete()
    {
        GamepadNav.enabled = true;
        GamepadNav.Current = GamepadNav.Current;
        _openAnimDone = true;
    }

    public void ChooseHeroVersion(string versionName)
    {
        _versionName = versionName;
        BrightnessPromptScreen brightnessPrompt = PushScreen("Brightness Prompt") as BrightnessPromptScreen;
        // Closing the prompt turns navigation back on, while confirming it starts this screen's
        // selected close.
        brightnessPrompt.ClosedCallback = onBrightnessClosed;
        brightnessPrompt.BrightnessConfirmedCallback = onBrightnessConfirmed;
        GamepadNav.enabled = false;
        MenuAudioSfxHelper.PlaySettingsMenuOpened();
    }

    public void OnCloseComplete()
    {
        // On the selected path, this screen is not popped here.
        if (_cancelled)
        {
            if (CancelCallback != null)
            {
                CancelCallback();
            }
            PopScreen();
        }
        else if (HeroVersionDecisionCallback != null)
        {
            HeroVersionDecisionCallback(_versionName);
        }
    }

    private void onBrightnessClosed()
    {
        GamepadNav.enabled = true;
    }

    private void onBrightnessConfirmed()
    {
        close(selected: true);
    }

    private void close(bool selected)
    {
        _closing = true;
        GamepadNav.enabled = false;
        if (!selected)
        {
            MenuAudioSfxHelper.PlaySettingsMenuDismissed();
        }
        else
        {
            MenuAudioSfxHelper.PlayStartNewGame();
        }
        // An empty trigger skips the animation and completes at once, so OnCloseComplete still
        // runs.
        string text = (selected ? SelectedTrigger : CloseTrigger);
        if (!text.IsEmpty())
        {
            GetComponent<Animator>().SetTrigger(text);
        }
        else
        {
            OnCloseComplete();
        }
    }
}
