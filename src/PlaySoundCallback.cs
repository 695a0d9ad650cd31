/*
 * Plays one of several configured clips through an AudioSource, each with its own volume and a
 * random pitch from its range. The parameterless wrappers fix the index at 0 to 4 for callers that
 * pass no argument.
 */
using UnityEngine;

public class PlaySoundCallback : MonoBehaviour 
{
	public AudioSource Source;
	public AudioClip[] Clips;
	public Vector2[] PitchRanges;
	public float[] Volumes;
	
	public void PlaySound(int soundIndex)
	{
		if (Source == null)
		{
			Debug.LogWarning("Missing audio source on PlaySoundCallback component on object " + gameObject.name);
			return;
		}

		// Clips, Volumes and PitchRanges are read at the same index, so all three arrays need an
		// entry for soundIndex. The volume is scaled by the global SFX level.
		Source.PlayOneShot(Clips[soundIndex], Volumes[soundIndex] * AudioSfxController.GetSfxVolume(), PitchRanges[soundIndex].RandomValue());
	}

	public void PlaySound0() { PlaySound(0); }
	public void PlaySound1() { PlaySound(1); }
	public void PlaySound2() { PlaySound(2); }
	public void PlaySound3() { PlaySound(3); }
	public void PlaySound4() { PlaySound(4); }
}
