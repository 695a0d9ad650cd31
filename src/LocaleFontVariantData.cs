/*
 * Font settings for one locale: regular and dyslexic fonts, TextMeshPro fonts and materials,
 * dialog sizes, and tutorial spacing, icon size and offset, each with a dyslexic counterpart.
 */
using UnityEngine;
using TMPro;

[CreateAssetMenu(fileName = "Locale Font Variant Data", menuName = "Languages/New Locale Font Variant Data")]
public class LocaleFontVariantData : ScriptableObject
{
    public string Locale;
    public Font Font;
    public TMP_FontAsset TextMeshProFont;
    public Material TextMeshProMaterial;

    public bool SupportsDyslexicVariant;
    public Font DyslexicFont;
    public TMP_FontAsset DyslexicTMPFont;
    public Material DyslexicTMPMaterial;

    /// <summary>
    /// Multiplied by LocalizationManager.GetDialogFontMult in
    /// LocaleFontVariantCollection.GetCurrentTMPFont(out) to give the dialog size.
    /// </summary>
    public float DialogFontSize = 1;
    public float DyslexicDialogFontSize = 1;

    public float TutorialTextLineSpacing = 25;
    public int TutorialIconSizeMult = 200;
    public float TutorialVOffset = -.25f;
    public float DyslexicTutorialTextLineSpacing = 25;
    public int DyslexicTutorialIconSizeMult = 200;
    public float DyslexicTutorialVOffset = -.25f;
}
