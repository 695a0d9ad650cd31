/*
 * Carousel menu for choosing a language. It shows one locale panel at a time, applies that locale
 * as soon as the player steps left or right, and closes on confirm. A cooldown timer, restarted on
 * each step, keeps presses from arriving faster than the slide animation.
 */
using UnityEngine;

public class LocaleSwitcherMenu : AnimatedMenu
{
    public float InputCooldown = 0.55f;

    public LocaleDisplayEntry[] LocaleDisplays;
    public ControlsImage[] ControlsVisuals;
    int _currentLocaleDisplay = 0;

    Timer _inputCooldown;

    void Start()
    {
        _inputCooldown = new Timer(InputCooldown);
        // Completes the cooldown at once so the first input is accepted without waiting.
        _inputCooldown.complete();

        string fetchedLocale = LocalizationManager.GetLocale();

        // Shows the panel that matches the current locale and hides every panel before it. If none
        // matches, all are hidden and index 0 stays selected.
        for (int i = 0; i < LocaleDisplays.Length; i++)
        {
            if (LocaleDisplays[i].Locale == fetchedLocale)
            {
                _currentLocaleDisplay = i;
                LocaleDisplays[i].gameObject.SetActive(true);
                break;
            }
            else
            {
                LocaleDisplays[i].gameObject.SetActive(false);
            }
        }

        //disable all of the next ones
        for (int i = _currentLocaleDisplay + 1; i < LocaleDisplays.Length; i++)
            LocaleDisplays[i].gameObject.SetActive(false);
    }

    protected override void onFixedUpdate()
    {
        _inputCooldown.update();
        // Input is checked only once the cooldown is over. Only stepping restarts it.
        if (!_inputCooldown.Completed)
            return;

        if (InputHelper.Confirm)
        {
            LocalizationManager.ChangeLocale(LocaleDisplays[_currentLocaleDisplay].Locale);
            MenuAudioSfxHelper.PlaySettingChanged();
            Close();
        }
        else if (InputHelper.MenuNavLeft || InputHelper.MenuCycleLeft)
        {
            highlightNextDisplay(-1);
            // The locale changes on every step, so text previews in the highlighted language
            // before confirm.
            LocalizationManager.ChangeLocale(LocaleDisplays[_currentLocaleDisplay].Locale);

            //clear the saved scheme
            foreach (var visual in ControlsVisuals)
                visual.Configure(false);
        }
        else if (InputHelper.MenuNavRight || InputHelper.MenuCycleRight)
        {
            highlightNextDisplay(1);
            LocalizationManager.ChangeLocale(LocaleDisplays[_currentLocaleDisplay].Locale);

            //clear the saved scheme
            foreach (var visual in ControlsVisuals)
                visual.Configure(false);
        }
        //have to handle this ourselves
        else if (ControlsVisuals != null && ControlsVisuals.Length > 0 && InputHelper.AnyButtonBegin(false))
        {
            foreach (var visual in ControlsVisuals)
                visual.Configure(false);
        }
    }

    void highlightNextDisplay(int dir)
    {
        MenuAudioSfxHelper.PlaySettingsMenuNav();
        _inputCooldown.resetAndStart();

        int lastDisplay = _currentLocaleDisplay;
        // Wraps both ways. With three panels, stepping +1 from 2 goes to 0, and -1 from 0 goes to
        // 2.
        _currentLocaleDisplay += dir;
        if (_currentLocaleDisplay >= LocaleDisplays.Length)
            _currentLocaleDisplay = 0;
        else if (_currentLocaleDisplay < 0)
            _currentLocaleDisplay = LocaleDisplays.Length - 1;

        // Both calls use -dir, so for dir 1 the old panel leaves to the left and the new one comes
        // in from the right.
        LocaleDisplays[lastDisplay].AnimateOut(-dir);
        LocaleDisplays[_currentLocaleDisplay].gameObject.SetActive(true);
        LocaleDisplays[_currentLocaleDisplay].AnimateIn(-dir);
    }
}
