/*
 * Play request for one MusicData. Each property returns an override only when Overrides has a
 * value and that override's flag is set; otherwise it returns the MusicData default.
 */
using UnityEngine;

public class PlayMusicEvent : EventNotifier.Event
{
	public const string NAME = "play_music";

	public MusicData MusicDataToPlay;
	public MusicOverrideData? Overrides;

	public MusicData.Priority Priority
	{
		get
		{
			if (!Overrides.HasValue || !Overrides.Value.OverridePriority)
			{
				return MusicDataToPlay.DefaultPriority;
			}
			return Overrides.Value.Priority;
		}
	}

	public float Delay
	{
		get
		{
			if(!Overrides.HasValue || !Overrides.Value.OverrideDelay)
			{
				return MusicDataToPlay.DefaultDelay;
			}
			return Overrides.Value.Delay;
		}
	}

	public float FadeInTime
	{
		get
		{
			if (!Overrides.HasValue || !Overrides.Value.OverrideFadeInTime)
			{
				return MusicDataToPlay.DefaultFadeInTime;
			}
			return Overrides.Value.FadeInTime;
		}
	}

	public float FadeOutTime
	{
		get
		{
			if (!Overrides.HasValue || !Overrides.Value.OverrideFadeOutTime)
			{
				return MusicDataToPlay.DefaultFadeOutTime;
			}
			return Overrides.Value.FadeOutTime;
		}
	}

	public float FadeToNothingTime
	{
		get
		{
			if (!Overrides.HasValue || !Overrides.Value.OverrideFadeToNothingTime)
			{
				return MusicDataToPlay.DefaultFadeToNothingTime;
			}
			return Overrides.Value.FadeToNothingTime;
		}
	}

	public float MultipliedVolumeScale
	{
		get
		{
			if (!Overrides.HasValue || !Overrides.Value.ApplyTargetVolumeMultiplier)
			{
				return MusicDataToPlay.VolumeScale;
			}
			// For example, VolumeScale 0.8 with multiplier 0.5 gives 0.4.
			return Overrides.Value.TargetVolumeMultiplier * MusicDataToPlay.VolumeScale;
		}
	}

	/// <summary>
	/// MusicDataToPlay must be non-null before any property is read, because every fallback
	/// dereferences it.
	/// </summary>
	public PlayMusicEvent(MusicData musicDataToPlay, MusicOverrideData? overrides) : base()
	{
		Name = NAME;
		MusicDataToPlay = musicDataToPlay;
		Overrides = overrides;
	}
}
