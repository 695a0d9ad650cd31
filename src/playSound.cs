/*
 * Plays SoundToPlay once at this object's position through the SFX controller at the set volume,
 * and skips this when no clip is set.
 */
using UnityEngine;

public class playSound : MonoBehaviour {

	public float volume  = 0.5f;
	public AudioClip SoundToPlay;// Sound Clip

	void Start(){
	}

	void Update(){
	}

	public void PlaySound(){
		if (SoundToPlay != null) {
			AudioSfxController.PlayClipAtPoint (SoundToPlay, new Vector3 (gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z), volume ,1);// play
		}
	}
}
