/*
 * Plays AppearSound once with pitch between 0.9 and 1.1 and volume at 90–100% of the global SFX
 * volume, skipping it if Start found no AudioSource.
 */
using UnityEngine;

public class Monstersoulaudiocallback : MonoBehaviour {

	public AudioClip AppearSound;

	private AudioSource _audioSource;

	// Use this for initialization
	void Start () {
		_audioSource = GetComponent<AudioSource>();
	}


	void OnAppearSound() {
		if(_audioSource != null) {
			        _audioSource.pitch=UnityEngine.Random.Range(.9f,1.1f);
        _audioSource.PlayOneShot(AppearSound,UnityEngine.Random.Range(.9f,1f)*AudioSfxController.GetSfxVolume());
		}
	}
}
