/*
 * Sets the blade's starting z angle, turns it 15 degrees per physics step and plays woosh once per
 * turn.
 */
using System;

using UnityEngine;

public class rotatingblade : MonoBehaviour, IPausable
{

	public float initial_rotation;

	public AudioClip woosh;

	private bool has_played_sound;

	private void Start()
	{
		base.GetComponent<Transform>().eulerAngles = new Vector3(base.transform.rotation.x, base.transform.rotation.y, this.initial_rotation);
	}

	private void FixedUpdate()
	{
		base.GetComponent<Transform>().Rotate(0f, 0f, 15f);
		// The sound fires once the angle passes 300 and is re-armed only when the angle drops
		// below 50, so it cannot repeat within one turn; pitch varies between 0.3 and 0.6.
		if (base.transform.eulerAngles.z > 300f && !this.has_played_sound && this.woosh != null)
		{
			this.has_played_sound = true;
			base.gameObject.GetComponent<AudioSource>().pitch = 0.3f + UnityEngine.Random.Range(0f, 0.3f);
			base.gameObject.GetComponent<AudioSource>().PlayOneShot(this.woosh, UnityEngine.Random.Range(0.33f, 0.48f) * AudioSfxController.GetSfxVolume());
		}
		if (base.transform.eulerAngles.z < 50f)
		{
			this.has_played_sound = false;
		}
	}
}
