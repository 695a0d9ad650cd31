/*
 * Plays a cutscene's roar and crash sounds with slightly randomized pitch and volume scaled by the
 * SFX volume setting, and shakes the main camera.
 */
using UnityEngine;
using System;
using Rewired;

public class cutscene_alpha : MonoBehaviour
{
	public AudioClip roar_sound;
	public AudioClip crash_sound;
	private AudioSource _audioSource;


	private void Awake()
	{
		// Needs an AudioSource on the same GameObject, or the sound methods throw.
		_audioSource = GetComponent<AudioSource>();
	}

	private void OnScreenShake()
    {
        CameraShakeHelpers.ShakeWithImpact(Camera.main, 2f);
    }

	private void OnShake()
    {
        OnScreenShake();
	}  

    private void OnRoar()
    {
		// Pitch is set on the shared source, so it also changes any one-shot still playing from
		// it.
		_audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		// Volume is a random 0.9–1 factor times the SFX setting, e.g. 0.95 × 0.8 = 0.76.
		_audioSource.PlayOneShot(roar_sound, UnityEngine.Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume());
    }

    private void OnKOCrashSound()
    {
        _audioSource.pitch = UnityEngine.Random.Range(0.95f, 1f);
        _audioSource.PlayOneShot(crash_sound, UnityEngine.Random.Range(0.95f, 1f) * AudioSfxController.GetSfxVolume());
    }
}
