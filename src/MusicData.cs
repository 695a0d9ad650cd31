/*
 * Pairs an audio clip and volume scale with room playback defaults. These are the global switch
 * names required on or off, a delay, fade times and a priority that defaults to Standard.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Music Data", menuName = "Audio/New Music Data")]
public class MusicData : ScriptableObject
{
    public AudioClip Clip;
    public float VolumeScale;

    [Header("Room Standard Properties")]
    public string[] GlobalSwitchOnReqs;
    public string[] GlobalSwitchOffReqs;
    public float DefaultDelay;
    public float DefaultFadeInTime;
    public float DefaultFadeOutTime;
    public float DefaultFadeToNothingTime;
    
    public Priority DefaultPriority = Priority.Standard;

    public enum Priority
    { 
        OnlyOnLoad, 
        Standard, 
        Override, 
        Layered 
    }
}
