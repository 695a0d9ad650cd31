/*
 * Four parameterless methods each play one assigned clip as a one-shot on audiosource, at a volume
 * scaled by AudioSfxController's SFX setting.
 */
using UnityEngine;

public class deathanimsound : MonoBehaviour
{
	public AudioClip Deathsound;
	public AudioClip DeathEndsound;
	public AudioClip Revivesound;
	public AudioClip JustDiedsound;
	public AudioSource audiosource;

	public void OnJustDiedSound()
	{
		// PlayOneShot lets clips overlap instead of cutting off one that is still playing.
		audiosource.PlayOneShot(JustDiedsound, 1.0f * AudioSfxController.GetSfxVolume());
	}

	public void OnDeathSound()
	{
		audiosource.PlayOneShot(Deathsound, 1.0f * AudioSfxController.GetSfxVolume());
	}

	public void OnDeathEndSound()
	{
		audiosource.PlayOneShot(DeathEndsound, 1.0f * AudioSfxController.GetSfxVolume());
	}

	public void OnReviveSound()
	{
		audiosource.PlayOneShot(Revivesound, 1.0f * AudioSfxController.GetSfxVolume());
	}
}
