/// <summary>
/// Per-request overrides of a track's defaults; each value applies only when its flag is set.
/// </summary>
public struct MusicOverrideData
{
	public bool OverridePriority;
	public MusicData.Priority Priority;
	public bool OverrideDelay;
	public float Delay;
	public bool OverrideFadeInTime;
	public float FadeInTime;
	public bool OverrideFadeOutTime;
	public float FadeOutTime;
	public bool OverrideFadeToNothingTime;
	public float FadeToNothingTime;
	public bool ApplyTargetVolumeMultiplier;
	public float TargetVolumeMultiplier;
}
