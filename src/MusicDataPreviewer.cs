/*
 * Gives the editor inspector buttons that play a chosen MusicData or stop all music through
 * GlobalEvents. Each override toggle and its value are copied into a MusicOverrideData that
 * travels with a PlayMusicEvent.
 */
using UnityEngine;
using NaughtyAttributes;

// a simple monobehavior to let you play a music data from within the editor
public class MusicDataPreviewer : MonoBehaviour
{
	public MusicData DataToPreview;

	public bool OverridePriority;
	/// <summary>
	/// ShowIf only hides the value in the inspector; the value is copied whether or not its toggle
	/// is on.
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

	[Button("Preview Music Data")]
	public void PreviewMusicData()
	{
		// Without data nothing is sent.
		if(DataToPreview == null)
		{
			return;
		}

		var musicOverrideData = new MusicOverrideData();
		musicOverrideData.OverridePriority = OverridePriority;
		musicOverrideData.Priority = Priority;

		musicOverrideData.OverrideDelay = OverrideDelay;
		musicOverrideData.Delay = Delay;

		musicOverrideData.OverrideFadeInTime = OverrideFadeInTime;
		musicOverrideData.FadeInTime = FadeInTime;

		musicOverrideData.OverrideFadeOutTime = OverrideFadeOutTime;
		musicOverrideData.FadeOutTime = FadeOutTime;

		musicOverrideData.OverrideFadeToNothingTime = OverrideFadeToNothingTime;
		musicOverrideData.FadeToNothingTime = FadeToNothingTime;

		musicOverrideData.ApplyTargetVolumeMultiplier = ApplyTargetVolumeMultiplier;
		musicOverrideData.TargetVolumeMultiplier = TargetVolumeMultiplier;

		// Flags and values are sent together, so whatever handles the event decides which
		// overrides take effect.
		GlobalEvents.SendEvent(new PlayMusicEvent(DataToPreview, musicOverrideData));
	}

	[Button("Stop Music")]
	public void StopMusic()
	{
		GlobalEvents.SendEvent(new StopMusicEvent(StopMusicEvent.StopType.AllMusic, null, 0f));
	}
}
