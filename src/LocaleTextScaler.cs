/*
 * Scales its object's X and Y for the current locale on Awake and again on each "locale_change"
 * event.
 */
using UnityEngine;

public class LocaleTextScaler : MonoBehaviour
{
    public float DefaultScale = 1f;
    public float JpScale = 0.5f;
    
    void Awake()
    {
        updateFont(LocalizationManager.GetLocale());

        GlobalEvents.Listen("locale_change", this, onLocaleChanged);
    }

    void onLocaleChanged(EventNotifier.Event e)
    {
        updateFont(LocalizationManager.GetLocale());
    }

    void updateFont(string locale)
    {
        // Only the exact locale "jp" gets `JpScale`. All others use `DefaultScale`.
        transform.SetScaleXY((locale == "jp") ? JpScale : DefaultScale);
    }
}
