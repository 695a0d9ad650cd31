/*
 * Drives the hero's slash and hit feedback. Start registers OnHit as the player's hit callback.
 * OnAttack plays a random slash sound, takes a heroattack from the pool, sets its charge and
 * direction from the player, and places it ahead of the player with a follower that keeps that
 * offset. OnHit scatters pooled fade particles outward from the hero.
 */
using UnityEngine;

public class hit_script : MonoBehaviour, IPausable {

    private const float FOLLOW_X_OFFSET = 0.9f;
    private const float FOLLOW_Y_OFFSET = -0.25f;

	public FadeEffect FadeEffect;
	public FadeEffect FadeEffect2;
	public PooledObject attackeffect;
	public FadeEffect throweffect;

	public player player;

	public AudioClip slash;
    public AudioClip slash2;
    public AudioClip slash3;
    public AudioClip slash4;
	public AudioClip superslash;
	public int totalFX = 3;

    private AudioSource _audioSource;

	private float speed = 3.5f;
	public int slashinvert=1;

	void Start()
    {
		player = gameObject.GetComponent<player> ();
		_audioSource = gameObject.GetComponent<AudioSource>();
		player.OnHitCallback = OnHit;
	}

	public void OnHit()
    {
		MonoBehaviourExtensions.PooledRetain<FadeEffect>(FadeEffect2, transform.position, Quaternion.identity);
		for(int i = 0; i < totalFX; i++)
        {
			Component fadeEffectInstance = MonoBehaviourExtensions.PooledRetain(FadeEffect, transform.position,
				Quaternion.identity);
			// The integer overload gives whole degrees 0–359; for example 90 becomes π/2 radians
			// and a velocity of (0, 3.5).
			float degree = Random.Range(0, 360);
			float radians = degree / 180 * Mathf.PI;
			fadeEffectInstance.GetComponent<Rigidbody2D>().MoveRotation(degree);
			fadeEffectInstance.GetComponent<Rigidbody2D>().velocity = new Vector3(speed * Mathf.Cos(radians), speed * Mathf.Sin(radians));
		}
	}

	public void OnAttack()
    {
        // Pitch varies between 0.85 and 1.0 so repeated slashes sound different.
        _audioSource.pitch = 0.85f + Random.Range(0f, 0.15f);
        // The integer overload excludes 4, so the result is 0–3; the fourth clip plays louder than
        // the other three.
        switch (Random.Range(0,4))
		{
			case 0:
				_audioSource.PlayOneShot(slash, 0.34f*AudioSfxController.GetSfxVolume());
				break;
			case 1:
				_audioSource.PlayOneShot(slash2, 0.34f * AudioSfxController.GetSfxVolume());
				break;
			case 2:
				_audioSource.PlayOneShot(slash3, 0.34f * AudioSfxController.GetSfxVolume());
				break;
			case 3:
				_audioSource.PlayOneShot(slash4, 0.55f * AudioSfxController.GetSfxVolume());
				break;
			default:
				break;
		}

		heroattack attack = attackeffect.Retain().GetComponent<heroattack>();
		if (player.fullycharged)
        {
			_audioSource.PlayOneShot(superslash, 0.55f * AudioSfxController.GetSfxVolume());
			attack.GetComponent<Animator>().Play("barbar_slashbig_anim");
		}
		attack.ChargeAttack = player.fullycharged;
		attack.direction = player.direction;
		// Flipping between 1 and -1 each attack makes consecutive slashes mirror vertically.
		slashinvert *= -1;

		// Facing right gives (0.9, -0.25), facing left (-0.9, -0.25); the same offset positions
		// the slash now and is kept by the follower afterwards.
		var followOffset = new Vector2(player.direction * FOLLOW_X_OFFSET, FOLLOW_Y_OFFSET);
		attack.transform.position = new Vector3(player.transform.position.x + followOffset.x, player.transform.position.y + followOffset.y, 0);
        attack.AttackOrigin = player.transform.position;
		SpriteRenderer renderer = attack.GetComponent<SpriteRenderer>();
		renderer.flipX = player.direction == -1;
		renderer.flipY = slashinvert == 1;

        basic_transform_follow follower = attack.GetComponent<basic_transform_follow>();
        follower.follow_this = player.gameObject;
        follower.Offset = followOffset;
	}
}
