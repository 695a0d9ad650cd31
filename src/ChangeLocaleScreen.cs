/*
 * A locale picker whose options are named after locale codes. Awake preselects the option whose
 * lowercased object name matches the current locale. Highlighting an option applies its locale
 * right away, and clicking one applies it and closes the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeLocaleScreen : AnimatedScreenState
{
    public Selectable[] Options;

    protected override void Awake()
    {
        base.Awake();
        string locale = LocalizationManager.GetLocale();
        for (int i = 0; i < Options.Length; i++)
        {
            // Only the object name is lowercased, so the current locale string must already be
            // lowercase to match. With no match, the initial selection stays as configured.
            if (Options[i].gameObject.name.ToLower() == locale)
            {
                GamepadNav.initialSelection = Options[i];
                break;
            }
        }
    }

    public void Click_Locale(string locale)
    {
        MenuAudioSfxHelper.PlaySettingChanged();
        LocalizationManager.ChangeLocale(locale);
        PopScreen();
    }

    public void Highlight_Locale(string locale)
    {
        MenuAudioSfxHelper.PlaySettingsMenuNav();
        LocalizationManager.ChangeLocale(locale);
    }
}
