/*
 * Plays a track by event, passing every override flag together with its value in one
 * MusicOverrideData. It can also load the clip's audio in Start, so the clip is ready before the
 * step runs.
 */
using UnityEngine;
using NaughtyAttributes;

public class CutscenePlayMusic : CutsceneBehavior
{
    public MusicData MusicToPlay;

    public bool OverridePriority;
    /// <summary>
    /// Each ShowIf field is shown only while its flag is set, but its value is still copied into
    /// the override data either way.
    /// </summary>
    [ShowIf("OverridePriority")]
    public MusicData.Priority Priority;

    public bool ApplyTargetVolumeMultiplier;
    [ShowIf("ApplyTargetVolumeMultiplier")]
    public float TargetVolumeMultiplier;

    public bool OverrideDelay;
    [ShowIf("OverrideDelay")]
    public float Delay;

    public bool OverrideFadeInTime;
    [ShowIf("OverrideFadeInTime")]
    public float FadeInTime;

    public bool OverrideFadeOutTime;
    [ShowIf("OverrideFadeOutTime")]
    public float FadeOutTime;

    public bool OverrideFadeToNothingTime;
    [ShowIf("OverrideFadeToNothingTime")]
    public float FadeToNothingTime;
    
    [Tooltip("Load the audio clip for this music when this cutscene object is created. " +
        "Uncheck if using CutsceneLoadMusic elsewhere to preload the track.")]
    public bool LoadClipOnStartIfNotLoaded = true;

    void Start()
    {
        // Only an unloaded clip is loaded, and clips already loading or loaded skip this; the log
        // names the parent cutscene, or "null" when the step has no parent.
        if (LoadClipOnStartIfNotLoaded &&
            MusicToPlay != null &&
            MusicToPlay.Clip != null &&
            MusicToPlay.Clip.loadState == AudioDataLoadState.Unloaded)
        {
            Debug.Log($"Had to load clip '{MusicToPlay.Clip.name}' for cutscene '{(transform.parent != null ? transform.parent.gameObject.name : "null")}' step '{gameObject.name}', wasn't pre-loaded");
            MusicToPlay.Clip.LoadAudioData();
        }
    }


    public override void RunStep()
    {
        MusicOverrideData musicOverrideData = new MusicOverrideData()
        {
            OverridePriority = OverridePriority,
            Priority = Priority,
            OverrideDelay = OverrideDelay,
            Delay = Delay,
            OverrideFadeInTime = OverrideFadeInTime,
            FadeInTime = FadeInTime,
            OverrideFadeOutTime = OverrideFadeOutTime,
            FadeOutTime = FadeOutTime,
            OverrideFadeToNothingTime = OverrideFadeToNothingTime,
            FadeToNothingTime = FadeToNothingTime,
            ApplyTargetVolumeMultiplier = ApplyTargetVolumeMultiplier,
            TargetVolumeMultiplier = TargetVolumeMultiplier
        };

        GlobalEvents.SendEvent(new PlayMusicEvent(MusicToPlay, musicOverrideData));
    }
}
