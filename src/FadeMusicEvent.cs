/*
 * Event that asks the music system to fade one specific clip to a volume scale over a given time.
 */
using UnityEngine;

public class FadeMusicEvent : EventNotifier.Event
{
	public const string NAME = "fade_music";

	public AudioClip ClipToFade;
	public float TargetVolumeScale;
	public float FadeInTime;

	public FadeMusicEvent(AudioClip clipToFade, float targetVolumeScale, float fadeInTime) : base()
	{
		Name = NAME;
		ClipToFade = clipToFade;
		TargetVolumeScale = targetVolumeScale;
		FadeInTime = fadeInTime;
	}
}
