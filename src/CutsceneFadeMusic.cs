/*
 * Requests a fade of one track by event, scaling the target volume by the track's own volume
 * scale; for example, a multiplier of 0.5 on a scale of 0.8 targets 0.4.
 */
using UnityEngine;
using NaughtyAttributes;

public class CutsceneFadeMusic : CutsceneBehavior
{
    public MusicData TrackToFade;
    public float TargetVolumeMultiplier = 1f;

    public bool UseDefaultFadeInTime = true;
    [HideIf("UseDefaultFadeInTime")]
    public float FadeInTime;
    
    
    public override void RunStep()
    {
        GlobalEvents.SendEvent(new FadeMusicEvent(
            TrackToFade.Clip,
            TargetVolumeMultiplier * TrackToFade.VolumeScale,
            UseDefaultFadeInTime ? TrackToFade.DefaultFadeInTime : FadeInTime), false);
    }
}
