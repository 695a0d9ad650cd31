/*
 * Drives a flying enemy that waits motionless until the player is within range, then rises, drifts
 * around above the player and fires aimed projectiles. Before the base update, FixedUpdate syncs
 * the "aware" animator flag, wakes the enemy with negative gravity, sets its facing and counts
 * down attack_cooldown. After the base update it handles gravity: a stun applies strong gravity so
 * the enemy falls, and otherwise negative gravity is eased back to zero. The attack action plays
 * shoot_anim and restarts the cooldown. OnShoot, invoked by name from outside this class, spawns
 * the bullet.
 */
using System;
using UnityEngine;

public class NPCfloaterbrain : NPCLongRangeParent
{
	public AudioClip readyattack;

	public AudioClip attack;

	public bool aware_of_hero;

	public CircleCollider2D detector;

	public FadeEffect particle1;

	public FadeEffect particle2;

	public FadeEffect particle3;

	public FadeEffect particle4;

	public FadeEffect particle5;

	public projectile floater_bullet;

	public Transform shoot_position;

	public string shoot_anim = "floater_fire_anim";

	public float default_attack_cooldown = 3f;

	private float attack_cooldown;

	protected override void Awake()
	{
		base.Awake();
		// The first attack is delayed by the default cooldown plus up to 1.5 s.
		attack_cooldown = default_attack_cooldown + UnityEngine.Random.Range(0f, 1.5f);
		AddAction(stayAboveHeroAction, 1, -1);
		AddAction(randomXDirectionAction, 1, -1);
		AddAction(attackIfInRangeAction, 1, -1);
		AddAction(attackIfInRangeAction, 1, -1);
	}

	protected override void FixedUpdate()
	{
		_anim.SetBool("aware", aware_of_hero);
		// All of this pre-update work is skipped while CurrentActionState is 0.
		if (CurrentActionState != 0)
		{
			if (!aware_of_hero)
			{
				// While unaware, the enemy is held still and its animation is paused every tick.
				_moveForward.rigi.velocity = new Vector2(0f, 0f);
				_anim.speed = 0f;
			}
			else
			{
				_anim.speed = 1f;
			}
			if (!aware_of_hero && WithinRange)
			{
				// Waking sets gravity to -1, which the post-update block raises by 4 per second,
				// so it reaches 0 after 0.25 s.
				_moveForward.rigi.gravityScale = -1f;
				aware_of_hero = true;
			}
			if (WithinRange)
			{
				// A 0.3 dead zone keeps the sprite from flipping back and forth while the player
				// is nearly level.
				if (PlayerReference.Transform.position.x > base.transform.position.x + 0.3f)
				{
					_spriteRenderer.flipX = false;
				}
				else if (PlayerReference.Transform.position.x < base.transform.position.x - 0.3f)
				{
					_spriteRenderer.flipX = true;
				}
			}
			else
			{
				_spriteRenderer.flipX = _moveForward.rigi.velocity.x < 0f;
			}
			// The cooldown only counts down while the enemy is aware of the hero.
			if (aware_of_hero && attack_cooldown > 0f)
			{
				attack_cooldown -= Time.fixedDeltaTime;
			}
		}
		base.FixedUpdate();
		if (_npcid.life > 0)
		{
			if (_stunTimer > 0f)
			{
				// While stunned, the enemy falls under gravity 6, its next action comes within 0.2
				// s of the stun ending, and its cooldown is raised to at least the default so it
				// cannot fire right away.
				_moveForward.rigi.gravityScale = 6f;
				ActionDelay = 0.2f;
				if (attack_cooldown < default_attack_cooldown)
				{
					attack_cooldown = default_attack_cooldown;
				}
			}
			if (_moveForward.rigi.gravityScale < 0f)
			{
				_moveForward.rigi.gravityScale += Time.fixedDeltaTime * 4f;
			}
			// Positive gravity is kept only during a stun and is cleared once the stun ends.
			if (_moveForward.rigi.gravityScale > 0f && _stunTimer <= 0f)
			{
				_moveForward.rigi.gravityScale = 0f;
			}
		}
	}

	private void stayAboveHeroAction()
	{
		if (aware_of_hero)
		{
			float x = _moveForward.rigi.velocity.x;
			// Below the player's height plus 4 the enemy climbs at 0.4; otherwise it drifts
			// between -0.59 and 0.05.
			float y = ((!(base.transform.position.y < PlayerReference.Transform.position.y + 4f)) ? UnityEngine.Random.Range(-0.59f, 0.05f) : 0.4f);
			if (base.transform.position.x < PlayerReference.Transform.position.x - 0.5f)
			{
				x = UnityEngine.Random.Range(0.25f, 1.1f);
			}
			else if (base.transform.position.x > PlayerReference.Transform.position.x + 0.5f)
			{
				// The velocity lies between -1.1 and -0.8; within 0.5 of the player horizontally,
				// the current x velocity is kept.
				x = UnityEngine.Random.Range(-0.8f, -1.1f);
			}
			_moveForward.rigi.velocity = new Vector2(x, y);
			ActionDelay = UnityEngine.Random.Range(0.4f, 1f);
			_moveForward.deceleration = 0f;
		}
	}

	private void randomXDirectionAction()
	{
		if (aware_of_hero)
		{
			// The lower bound is either 0.5 or -0.5 with an upper bound of 0.9, so x falls in 0.5
			// to 0.9 or in -0.5 to 0.9.
			float x = UnityEngine.Random.Range(((UnityEngine.Random.Range(0, 2) == 0) ? 1 : (-1)) * 0.5f, 0.9f);
			float y = ((!(base.transform.position.y < PlayerReference.Transform.position.y + 4f)) ? _moveForward.rigi.velocity.y : 0.25f);
			_moveForward.rigi.velocity = new Vector2(x, y);
			ActionDelay = UnityEngine.Random.Range(0.2f, 0.4f);
			_moveForward.deceleration = 1f;
		}
	}

	private void attackIfInRangeAction()
	{
		// The enemy fires only when the cooldown has run out and the player is in range; the
		// action delay is reset in either case.
		if (attack_cooldown <= 0f && WithinRange)
		{
			AudioSfxController.PlayClipAtPoint(readyattack, new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z), 0.55f, 1f);
			_anim.Play(shoot_anim);
			attack_cooldown = default_attack_cooldown + UnityEngine.Random.Range(0.5f, 1.8f);
		}
		ActionDelay = UnityEngine.Random.Range(0.4f, 0.6f);
	}

	public override void HitByPip(GameObject target)
	{
		base.HitByPip(target);
		// A pip hit wakes the enemy, drops it under gravity 6, holds the cooldown to at least the
		// default, and pushes it 2 units in the pip's facing.
		aware_of_hero = true;
		_moveForward.rigi.gravityScale = 6f;
		if (attack_cooldown < default_attack_cooldown)
		{
			attack_cooldown = default_attack_cooldown;
		}
		if (!target.GetComponentInChildren<SpriteRenderer>().flipX)
		{
			_moveForward.rigi.velocity = new Vector2(2f, _moveForward.rigi.velocity.y);
		}
		else
		{
			_moveForward.rigi.velocity = new Vector2(-2f, _moveForward.rigi.velocity.y);
		}
	}

	protected override void ResetStun()
	{
		base.ResetStun();
		// Negative gravity makes the enemy climb back after a stun; easing at 4 per second takes
		// about 0.675 s to reach 0.
		_moveForward.rigi.gravityScale = -2.7f;
	}

	protected override void ApplyDeath()
	{
		base.ApplyDeath();
		FadeEffect fadeEffect = UnityEngine.Object.Instantiate(particle1, new Vector2(base.transform.position.x - 0.2f, base.transform.position.y - 0.1f), Quaternion.identity);
		FadeEffect fadeEffect2 = UnityEngine.Object.Instantiate(particle2, new Vector2(base.transform.position.x + 0.2f, base.transform.position.y - 0.1f), Quaternion.identity);
		FadeEffect fadeEffect3 = UnityEngine.Object.Instantiate(particle3, new Vector2(base.transform.position.x + 0.2f, base.transform.position.y + 0.18f), Quaternion.identity);
		FadeEffect fadeEffect4 = UnityEngine.Object.Instantiate(particle4, new Vector2(base.transform.position.x, base.transform.position.y), Quaternion.identity);
		FadeEffect fadeEffect5 = UnityEngine.Object.Instantiate(particle5, new Vector2(base.transform.position.x, base.transform.position.y), Quaternion.identity);
		// The integer overloads exclude the maximum, so x is -5 to 4 and y is 1 to 4. Further
		// down, Range(2, 4) gives 2 or 3.
		fadeEffect.GetComponent<Rigidbody2D>().velocity = new Vector2(UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(1, 5));
		fadeEffect2.GetComponent<Rigidbody2D>().velocity = new Vector2(UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(1, 5));
		fadeEffect3.GetComponent<Rigidbody2D>().velocity = new Vector2(UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(1, 5));
		fadeEffect4.GetComponent<Rigidbody2D>().velocity = new Vector2(UnityEngine.Random.Range(-0.3f, 0.3f), UnityEngine.Random.Range(2, 4));
		fadeEffect5.GetComponent<Rigidbody2D>().velocity = new Vector2(UnityEngine.Random.Range(-0.3f, 0.3f), UnityEngine.Random.Range(2, 4));
	}

	public override void OnHitByTrap(GameObject trapObject)
	{
		base.OnHitByTrap(trapObject);
		_moveForward.rigi.velocity = new Vector2(0f, _moveForward.rigi.velocity.y);
		_moveForward.deceleration = 0.85f;
		NPCID component = trapObject.GetComponent<NPCID>();
		if (component.explosion_power != 0f)
		{
			Vector3 vector = new Vector3(trapObject.transform.position.x, trapObject.transform.position.y - 1.8f, 0f);
			AddExplosionForce(_moveForward.rigi, component.explosion_power * 100f, vector, component.explosion_radius);
		}
	}

	public override void HitByThrowable(thrownitem throwable)
	{
		base.HitByThrowable(throwable);
		aware_of_hero = true;
		_anim.Play(StunAnimName);
		if (throwable.Rigidbody != null)
		{
			// The push follows the thrown item's cached direction, scaled by PushPower times 3.5,
			// and only when the item has a Rigidbody.
			_moveForward.rigi.velocity = throwable.CachedVelocity.normalized * throwable.ItemType.PushPower * 3.5f;
		}
		_moveForward.deceleration = 0.85f;
		_hitStunVisualizer.ShowStunStars(_stunTimer);
	}

	private void OnShoot()
	{
		// When the shoot point is a separate transform, its local x is mirrored to the facing.
		// Using the absolute value means repeated shots do not flip it back and forth.
		if (shoot_position != base.transform)
		{
			shoot_position.SetLocalX(Mathf.Abs(shoot_position.localPosition.x) * ((!_spriteRenderer.flipX) ? 1 : (-1)));
		}
		Component component = floater_bullet.PooledRetain(shoot_position.position, Quaternion.identity);
		// The bullet aims from the enemy's centre toward the player at speed 5.
		Vector2 normalized = ((Vector2)(PlayerReference.Transform.position - base.transform.position)).normalized;
		component.GetComponent<Rigidbody2D>().velocity = normalized * 5f;
		// Vector2.Angle is unsigned, so aiming straight left gives 0° and straight right gives
		// 180°.
		component.transform.Rotate(new Vector3(0f, 0f, Vector2.Angle(Vector2.left, normalized)));
		AudioSfxController.PlayClipAtPoint(attack, new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z), 0.55f, 1f);
	}
}
