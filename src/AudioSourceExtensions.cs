using UnityEngine;

/// <summary>
/// PlayOneShot at a given pitch, or at a random pitch within a range. The source keeps that pitch
/// afterwards.
/// </summary>
public static class AudioSourceExtensions {

	public static void PlayOneShot(this AudioSource source, AudioClip clip, float volumeScale, float pitch) {
		source.pitch = pitch;
		source.PlayOneShot(clip, volumeScale);
	}

	public static void PlayOneShot(this AudioSource source, AudioClip clip, float volumeScale, Vector2 pitchRange) {
		source.PlayOneShot(clip, volumeScale, pitchRange.RandomValue());
	}
}
