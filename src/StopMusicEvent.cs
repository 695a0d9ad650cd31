/*
 * Stop request: the current track, one specific clip, or all music.
 */
using UnityEngine;

public class StopMusicEvent : EventNotifier.Event
{
	public enum StopType
	{
		CurrentTrack,
		SpecificClip,
		AllMusic,
	}

	public const string NAME = "stop_music";

	public StopType TypeToStop;
	public AudioClip SpecificTrackToStop;
	/// <summary>
	/// GameplayMusicManager uses this as the fade time for both SpecificClip and AllMusic.
	/// </summary>
	public float SpecificTrackFadeOutTime;

	/// <summary>
	/// Stops the current track; the clip is left null and the fade time 0.
	/// </summary>
	public StopMusicEvent() : base()
	{
		Name = NAME;
		TypeToStop = StopType.CurrentTrack;
	}

	public StopMusicEvent(StopType typeToStop, AudioClip specificTrackToStop, float specificTrackFadeOutTime) : base()
	{
		Name = NAME;
		TypeToStop = typeToStop;
		SpecificTrackToStop = specificTrackToStop;
		SpecificTrackFadeOutTime = specificTrackFadeOutTime;
	}
}
