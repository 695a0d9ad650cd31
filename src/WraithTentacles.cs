/*
 * Plays a slash sound with randomized pitch and volume, and switches which of two 2D colliders is
 * active: thin, wide, both or neither.
 */
using UnityEngine;

public class WraithTentacles : MonoBehaviour
{
	public AudioClip TentacleSlashSound;

	private AudioSource _audioSource;

	public Collider2D ThinCollider;

	public Collider2D WideCollider;

	private void Awake()
	{
		// Expects an AudioSource on the same GameObject, or OnTentacleSound fails.
		_audioSource = GetComponent<AudioSource>();
	}

	public void OnTentacleSound()
	{
		// Pitch falls between 1 and 1.2. Volume is 0.8 to 1 scaled by the SFX volume, so a setting
		// of 0.5 gives 0.4 to 0.5.
		_audioSource.pitch = 1f + Random.Range(0f, 0.2f);
		_audioSource.PlayOneShot(TentacleSlashSound, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
	}

	private void OnThinCollider()
	{
		ThinCollider.enabled = true;
		WideCollider.enabled = false;
	}

	private void OnWideCollider()
	{
		ThinCollider.enabled = false;
		WideCollider.enabled = true;
	}

	private void OnBothCollider()
	{
		ThinCollider.enabled = true;
		WideCollider.enabled = true;
	}

	private void OnRemoveCollider()
	{
		ThinCollider.enabled = false;
		WideCollider.enabled = false;
	}
}
