using UnityEngine;

public class LinkshieldAudiocallback : MonoBehaviour {

	public AudioSource _audioSource;
	public AudioClip LinkShieldSoundFX;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Pitch and volume are randomized each play; volume also follows the global SFX setting.
	/// </summary>
	private void OnLinkShieldSound() {
		_audioSource.pitch=UnityEngine.Random.Range(.8f,.95f);
		_audioSource.PlayOneShot(LinkShieldSoundFX,UnityEngine.Random.Range(.9f,1f)*AudioSfxController.GetSfxVolume());
	}
}
