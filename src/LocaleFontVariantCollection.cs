/*
 * Chooses the font, TextMeshPro font, material, dialog size or whole variant for the active
 * locale. Each getter asks LocalizationManager for the locale and scans FontVariants. It then asks
 * whether that variant should use its dyslexic set. When no variant matches, the getters fall back
 * to the default fonts, or to null for the variant itself. The choice is remade on every call, so
 * a locale or dyslexia change shows up on the next call.
 */
using TMPro;
using UnityEngine;

//Container for language fonts
[CreateAssetMenu(fileName = "Locale Font Variant Data", menuName = "Languages/New Locale Font Variant Data")]
public class LocaleFontVariantCollection : ScriptableObject
{
    public Font DefaultFont;
    public TMP_FontAsset DefaultTMPFont;

    public LocaleFontVariantData[] FontVariants;

    public bool OverridesMaterial;

    public Font GetCurrentFont()
    {
        string locale = LocalizationManager.GetLocale();

        // Linear scan where the first variant with a matching Locale wins; later variants with the
        // same Locale are never reached.
        for (int i = 0; i < FontVariants.Length; ++i)
        {
            if (FontVariants[i].Locale == locale)
            {
                // The regular-or-dyslexic decision is made per variant by LocalizationManager,
                // which receives the whole variant.
                if (!LocalizationManager.ShouldUseDyslexicFont(FontVariants[i]))
                {
                    return FontVariants[i].Font;
                }
                else
                {
                    return FontVariants[i].DyslexicFont;
                }
            }
        }

        // No matching locale means DefaultFont, which has no dyslexic alternative.
        return DefaultFont;
    }

    public TMP_FontAsset GetCurrentTMPFont()
    {
        string locale = LocalizationManager.GetLocale();

        for (int i = 0; i < FontVariants.Length; ++i)
        {
            if(FontVariants[i].Locale == locale)
            {
                if (!LocalizationManager.ShouldUseDyslexicFont(FontVariants[i]))
                {
                    return FontVariants[i].TextMeshProFont;
                }
                else
                {
                    return FontVariants[i].DyslexicTMPFont;
                }
            }
        }

        return DefaultTMPFont;
    }

    /// <summary>
    /// fontSize is the variant's base dialog size times the global dialog multiplier; e.g.
    /// DialogFontSize 1.2 with a multiplier of 1.5 gives 1.8.
    /// </summary>
    public TMP_FontAsset GetCurrentTMPFont(out float fontSize)
    {
        string locale = LocalizationManager.GetLocale();

        for (int i = 0; i < FontVariants.Length; ++i)
        {
            if (FontVariants[i].Locale == locale)
            {
                if (LocalizationManager.ShouldUseDyslexicFont(FontVariants[i]))
                {
                    fontSize = FontVariants[i].DyslexicDialogFontSize * LocalizationManager.GetDialogFontMult();
                    return FontVariants[i].DyslexicTMPFont;
                }
                else
                {
                    fontSize = FontVariants[i].DialogFontSize * LocalizationManager.GetDialogFontMult();
                    return FontVariants[i].TextMeshProFont;
                }
            }
        }

        // With no matching locale, the size is the multiplier alone, the same as a variant whose
        // base size is 1.
        fontSize = LocalizationManager.GetDialogFontMult();
        return DefaultTMPFont;
    }

    public Material GetCurrentTMPMaterial()
    {
        string locale = LocalizationManager.GetLocale();

        for (int i = 0; i < FontVariants.Length; ++i)
        {
            if (FontVariants[i].Locale == locale)
            {
                if (!LocalizationManager.ShouldUseDyslexicFont(FontVariants[i]))
                {
                    return FontVariants[i].TextMeshProMaterial;
                }
                else
                {
                    return FontVariants[i].DyslexicTMPMaterial;
                }
            }
        }

        // Falls back to the default TMP font's own material, so DefaultTMPFont must be assigned
        // whenever no variant matches.
        return DefaultTMPFont.material;
    }

    public LocaleFontVariantData GetCurrentLocaleFontVariantData()
    {
        string locale = LocalizationManager.GetLocale();

        for(int i = 0; i < FontVariants.Length; ++i)
        {
            if(FontVariants[i].Locale == locale)
            {
                return FontVariants[i];
            }
        }
        // Null when the current locale has no variant, so callers must check before reading
        // fields.
        return null;
    }
}
