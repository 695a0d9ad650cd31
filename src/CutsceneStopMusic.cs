/*
 * Stops music when the cutscene reaches this step by sending a StopMusicEvent that carries the
 * chosen stop type, an optional clip and a fade-out time. The two predicates below decide which
 * fields the inspector shows for each stop type.
 */
using UnityEngine;
using NaughtyAttributes;

public class CutsceneStopMusic : CutsceneBehavior
{
    public StopMusicEvent.StopType TypeToStop;

    [ShowIf(nameof(IsSpecificTrack))]
    [Tooltip("Note that only the 'Clip' property of this track is used to determine which sources to stop!")]
    public MusicData SpecificTrackToStop;

    [ShowIf(nameof(IsSpecificOrAll))]
    public float TrackFadeOutTime;

    public bool IsSpecificTrack() => TypeToStop == StopMusicEvent.StopType.SpecificClip;
    public bool IsSpecificOrAll() => TypeToStop == StopMusicEvent.StopType.SpecificClip || TypeToStop == StopMusicEvent.StopType.AllMusic;

    public override void RunStep()
    {
        // Only the track's Clip goes into the event. It is null when no track is assigned, and the
        // fade time is sent even for stop types that hide it.
        GlobalEvents.SendEvent(new StopMusicEvent(TypeToStop, SpecificTrackToStop != null ? SpecificTrackToStop.Clip : null, TrackFadeOutTime));
    }
}
