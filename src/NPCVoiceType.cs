/*
 * Holds one speaker's presentation settings for dialogue: text color, voice sound and volume, font
 * size and font override.
 */
using UnityEngine;

public class NPCVoiceType : ScriptableObject
{

    public string NPCName = "nemah";
    public Color TextColor = Color.white;
    public AudioClip VoiceSfx;
    public float VoiceSfxVolume = 1.0f;
    public float fontSize = 1.0f;
    public bool IgnoreTalkingAnimation;
    public LocaleFontVariantCollection OverrideFontData;
}
