using UnityEngine;

public class bubblesplash : MonoBehaviour {			//water sprintje erpas

	public FadeEffect droplet;
	public AudioClip splash_sound;

	Animator anim;
	AudioSource audiosource;

	private float cooldown;

	// Use this for initialization
	void Start () {
		audiosource = GetComponent<AudioSource> ();
		anim = GetComponentInParent<Animator> ();
	
	}
	
	void FixedUpdate () {
		if (cooldown > 0) {
			// Counts down with Time.deltaTime, which equals the fixed step inside FixedUpdate.
			cooldown -= Time.deltaTime;
		}	
	}

	void OnTriggerStay2D(Collider2D target)
	{
		// A 0.1 second cooldown stops OnTriggerStay2D from replaying the wobble and splash every
		// physics tick.
		if (target.tag == "Player" && cooldown <= 0) {					// indien apuler en nok aannemen
            if (anim.isActiveAndEnabled) anim.Play("bubble_wobble_anim");
            cooldown = 0.1f;
			if (audiosource.isActiveAndEnabled) {										// indien audiosiurce
				audiosource.pitch = 0.75f + Random.Range(0f,0.25f);			// audiosoorce pitch word ommin moye gemanked
				
				audiosource.PlayOneShot(splash_sound, 0.4f * AudioSfxController.GetSfxVolume());
			}
		}
	}
}
