/*
 * Handles timed events on a creature: it spawns a slash effect on the side the creature faces,
 * plays landing and jumping sounds scaled by the global effects volume, and switches its colliders
 * on or off.
 */
using UnityEngine;

public class WolfmoleAnimCallbacks : MonoBehaviour
{
	public AudioClip LandSfx;

	public AudioClip JumpSfx;

	public DestroyAtAnim SlashFX;

	public Collider2D Collider;

	public Collider2D PhysicalCollider;

	private AudioSource _audioSource;

	private void Awake()
	{
		_audioSource = GetComponent<AudioSource>();
	}

	private void OnSlashFX()
	{
		DestroyAtAnim destroyAtAnim = Object.Instantiate(SlashFX, new Vector2(base.transform.position.x, base.transform.position.y - 0.1f), Quaternion.identity);
		// A positive x scale puts the flipped effect 1.5 units to the right, otherwise 1.5 units
		// to the left; for example, at x 4 it lands at 5.5 or 2.5.
		if (base.transform.localScale.x > 0f)
		{
			destroyAtAnim.GetComponent<SpriteRenderer>().flipX = true;
			destroyAtAnim.transform.position = new Vector3(base.gameObject.transform.position.x + 1.5f, destroyAtAnim.transform.position.y, 0f);
		}
		else
		{
			destroyAtAnim.transform.position = new Vector3(base.gameObject.transform.position.x - 1.5f, destroyAtAnim.transform.position.y, 0f);
		}
	}

	private void OnLandSfx()
	{
		// Both sounds share one source, so pitch is reset here; otherwise the jump's 0.5 pitch
		// would carry over.
		_audioSource.pitch = 1f;
		_audioSource.PlayOneShot(LandSfx, Random.Range(0.7f, 0.95f) * AudioSfxController.GetSfxVolume());
	}

	private void OnJumpSfx()
	{
		_audioSource.pitch = 0.5f;
		_audioSource.PlayOneShot(JumpSfx, Random.Range(0.8f, 0.85f) * AudioSfxController.GetSfxVolume());
	}

	private void OnEnableCollider()
	{
		Collider.enabled = true;
		// PhysicalCollider is optional, but Collider is not null-checked and must be assigned.
		if (PhysicalCollider != null)
		{
			PhysicalCollider.enabled = true;
		}
	}

	private void OnDisableCollider()
	{
		Collider.enabled = false;
		if (PhysicalCollider != null)
		{
			PhysicalCollider.enabled = false;
		}
	}
}
