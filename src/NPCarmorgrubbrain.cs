/*
 * Runs a small armoured crawler that walks at a fixed speed, plays a falling animation while
 * airborne and a landing animation with a sound when it touches down. Its FixedUpdate sets the
 * state before calling base.FixedUpdate. Hits from traps, Pip, throwables or shockwaves set the
 * hurt flag and push or turn it. A shockwave hit suppresses the falling animation for the next
 * FixedUpdate only.
 */
using UnityEngine;

public class NPCarmorgrubbrain : NPCBrain {
	public AudioClip LandSfx;

	private bool _stunnedByShockwave;

	private const string HURT = "hurt";

	protected override void FixedUpdate() {
		AnimatorStateInfo state = _anim.GetCurrentAnimatorStateInfo(0);
		
		// After more than three wall bounces the action delay is pinned at 0.2, so the recovery
		// below waits.
		if (_lookForward.countbouncewall > 3.0f) {
			_moveForward.deceleration = BURN_INTERVAL;
			ActionDelay = 0.2f;
		}
		
		if (_moveForward.grounded) {
			//reset physics
			if (ActionDelay <= 0 && _stunTimer <= 0) {
				_anim.SetBool(HURT, false);
				_moveForward.speed = 2.6f;
				_moveForward.deceleration = 1.0f;
			}
		}
		
		// It cannot turn around while the falling animation plays.
		_lookForward.canchangedir = !state.IsName("armorgrub_falling_anim");

		if (_moveForward.grounded) {
			if (state.IsName("armorgrub_falling_anim")) {
				//permanently jumped off of something. play the landing animation.
				_anim.Play("armorgrub_landing_anim");
				GetComponent<AudioSource>().pitch = 1;
				GetComponent<AudioSource>().PlayOneShot(LandSfx, Random.Range(0.7f, 0.95f) * AudioSfxController.GetSfxVolume());
				_npcid.state = State.normal;
				_moveForward.deceleration = BURN_INTERVAL;
			}
		}

		//if in the air, play the falling animation
		if (!_stunnedByShockwave) { //if stunned by shockwave, don't play falling animation
			if (!_moveForward.grounded 
				&& !state.IsName("armorgrub_falling_anim")
				&& !state.IsName(StunAnimName)
				&& !state.IsName("armorgrub_landing_anim")
				) {
				_anim.Play("armorgrub_falling_anim");
				_moveForward.deceleration = 0.95f;
			}
		}
		
		base.FixedUpdate();
		
		if (_npcid.life > 0) {
			// While it is alive, the shockwave flag is cleared after one pass, so it only blocks
			// the falling animation for the frame after the hit.
			_stunnedByShockwave = false;
		}
	}
	
	protected override void OnHurtThresholdBroken(Collider2D target, HeroAttackInterface heroAttack) {
		base.OnHurtThresholdBroken(target, heroAttack);
		
		_anim.SetBool(HURT, true);
	}

	public override void OnHitByTrap(GameObject trapObject) {
		base.OnHitByTrap(trapObject);
		NPCID suriNPCID = trapObject.GetComponent<NPCID>();
		
		if (suriNPCID.explosion_power != 0) {
			Vector3 positionExplosion = new Vector3(trapObject.transform.position.x, trapObject.transform.position.y - 1.8f, 0.0f);
			AddExplosionForce(_moveForward.rigi, suriNPCID.explosion_power * 100, positionExplosion, suriNPCID.explosion_radius);
		}
		
		_moveForward.rigi.velocity = new Vector2(0, _moveForward.rigi.velocity.y);
		_moveForward.dir = trapObject.transform.position.x < transform.position.x ? -1 : 1;
		_moveForward.speed = -3.0f * suriNPCID.pushmultiplier;
		_moveForward.deceleration = 0.85f;

		_anim.SetBool(HURT, true);
	}

	public override void HitByPip(GameObject target) {
		base.HitByPip(target);
		_moveForward.dir *= -1;
		_moveForward.deceleration = 0.92f;
		_anim.SetBool(HURT, true);
	}

	public override void HitByThrowable(thrownitem throwable) {
		base.HitByThrowable(throwable);
		
		if (_npcid.life > 0) {
			_anim.Play("armorgrub_falling_anim");

			// Only a living grub is knocked back; ApplyStoneMovement applies the push.
			ApplyStoneMovement(throwable, 3.5f, 0.85f);
		}
	}

	protected override void OnHitByShockwave(int damage) {
		_anim.SetBool(HURT, true);
		
		base.OnHitByShockwave(damage);
		
		// Zeroing the delay lets the grounded recovery in FixedUpdate run as soon as the stun
		// ends.
		ActionDelay = 0;
		
		_stunnedByShockwave = true;
	}
}
