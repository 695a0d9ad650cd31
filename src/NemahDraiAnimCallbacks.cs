/*
 * Plays this object's sound effects. Each public method sets a random pitch on the single
 * AudioSource cached in Awake, then plays its clip as a one-shot scaled by
 * AudioSfxController.GetSfxVolume().
 */
using UnityEngine;

public class NemahDraiAnimCallbacks : MonoBehaviour
{
    public AudioClip PrepShotSound;
    public AudioClip SpreadShotShound;
    public AudioClip PrepChargeSound;
    public AudioClip ChargeLandSound;
    public AudioClip Shot2Sound;
    public AudioClip JumpSound;
    public AudioClip DeathSound;
    /// <summary>
    /// Every method shares this source, so the pitch set by one call stays on it until the next
    /// call changes it.
    /// </summary>
    private AudioSource _audioSource;

    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
    }

    public void OnPrepShotSound()
    {
        // Pitch falls in 0.9–1.1. Volume is 0.8–1 of the effects level, so with that level at 0.5
        // the clip plays at 0.4–0.5.
        _audioSource.pitch = 0.9f + Random.Range(0f, 0.2f);
        _audioSource.PlayOneShot(PrepShotSound, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
    }

    public void OnSpreadShotShound()
    {
        _audioSource.pitch = 0.9f + Random.Range(0f, 0.2f);
        _audioSource.PlayOneShot(SpreadShotShound, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
    }

    public void OnPrepChargeSound()
    {
        _audioSource.pitch = 0.9f + Random.Range(0f, 0.2f);
        _audioSource.PlayOneShot(PrepChargeSound, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
    }

    public void OnChargeLandSound()
    {
        // This range is lower, 0.7–0.9, so this clip sounds deeper than the others.
        _audioSource.pitch = 0.7f + Random.Range(0f, 0.2f);
        _audioSource.PlayOneShot(ChargeLandSound, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
    }

    public void OnShot2Sound()
    {
        _audioSource.pitch = 0.9f + Random.Range(0f, 0.2f);
        _audioSource.PlayOneShot(Shot2Sound, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
    }

    public void OnJumpSound()
    {
        _audioSource.pitch = 0.9f + Random.Range(0f, 0.2f);
        _audioSource.PlayOneShot(JumpSound, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
    }

    public void OnDeathSound()
    {
        // Pitch is 1.0–1.2 and volume is 0.9–1 of the effects level, a narrower volume range than
        // the other clips.
        _audioSource.pitch = 1f + Random.Range(0f, 0.2f);
        _audioSource.PlayOneShot(DeathSound, Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume());
    }
}
