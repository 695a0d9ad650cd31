/*
 * Plays this creature's sound effects through one shared AudioSource. Each callback sets a random
 * pitch on that source, then plays one clip with PlayOneShot at a random volume scaled by the
 * global SFX volume.
 */
using UnityEngine;

public class ChtalAudioCallbacks : MonoBehaviour
{
    public AudioClip ChtalCast;
    public AudioClip ChtalBigCast;
    public AudioClip ChtalWound;
    public AudioClip CrashSound;
    public AudioClip ChtalBlinded;
    AudioSource _audioSource;

    // Start is called before the first frame update
    void Start()
    {
        // Every callback uses this cached source, so the object needs an AudioSource.
        _audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    void OnCastScream()
    {
        // The pitch is set on the source itself, so it stays in effect for later one-shots until
        // another callback changes it.
        _audioSource.pitch = Random.Range(0.6f, 0.99f);
        _audioSource.PlayOneShot(ChtalCast, Random.Range(0.4f, 0.45f) * AudioSfxController.GetSfxVolume());
    }

    void OnBigCastScream()
    {
        _audioSource.pitch = Random.Range(0.6f, 0.99f);
        _audioSource.PlayOneShot(ChtalBigCast, Random.Range(0.45f, 0.55f) * AudioSfxController.GetSfxVolume());
    }

    void OnWoundScream()
    {
        _audioSource.pitch = Random.Range(0.7f, 0.8f);
        // The wound and blinded volumes can go above 1 before scaling. For example, 1.05 times an
        // SFX volume of 0.8 gives 0.84.
        _audioSource.PlayOneShot(ChtalWound, Random.Range(1.0f, 1.1f) * AudioSfxController.GetSfxVolume());
    }

    void OnCrashSound()
    {
        _audioSource.pitch = Random.Range(0.5f, 0.59f);
        _audioSource.PlayOneShot(CrashSound, Random.Range(0.9f, 1.0f) * AudioSfxController.GetSfxVolume());
    }

    void OnBlindedSound()
    {
        _audioSource.pitch = Random.Range(0.8f, 0.99f);
        _audioSource.PlayOneShot(ChtalBlinded, Random.Range(1.0f, 1.1f) * AudioSfxController.GetSfxVolume());
    }
}
