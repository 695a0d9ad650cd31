/*
 * An enemy that idles in action state 0 and, once aware, attacks in state 1 by firing timed
 * volleys at the player while its iris tracks the player's position. The attack action starts the
 * volley delay timer, whose callback fires the first shot at once and then starts the shot timer;
 * each tick of the shot timer fires another shot until the shared _remainingShots counter runs
 * out. stopShooting pauses both timers and clears the counter, so becoming unaware or being
 * stunned by a Light aura cancels a volley part-way. Invulnerability follows the state: on while
 * idle, unaware or aura-stunned, and off when aware.
 */
using UnityEngine;
using Event = EventNotifier.Event;

public class NPCEarthElementalBrain : NPCBrain
{
	public AudioClip AttackSfx;
	public projectile Projectile;
	public Transform Iris;
	public int NumToShoot = 8;
	public float ShotStaggerTime = 0.1f;
	public float VolleyShotDelay = 0.4f;
	public float VolleyCooldown = 3f;
	public float ShotSpeed = 5f;
	public float IrisDistance = 0.1f;
	public float AuraStunTime = 0.1f;
	public ProjectileLauncher special_shot;

	int _remainingShots = 0;
	Timer _shotTimer;
	Timer _volleyDelayTimer;
	const string STUNNED_ANIM_PARAM = "Stunned";
	const string AWARE_ANIM_PARAM = "Aware";

	protected override void Awake()
	{
		base.Awake();

		// Only onShot pauses this timer, once the counter is spent, so it keeps calling onShot
		// every ShotStaggerTime until then.
		_shotTimer = new Timer(ShotStaggerTime, true, false, onShot);
		_volleyDelayTimer = new Timer(VolleyShotDelay, false, false, onVolley);

		AddAction(emptyAction, 0);
		AddAction(attackAction, 1);

		// The enemy starts invulnerable while it sits in the idle state.
		Invulnerable = (CurrentActionState == 0);
	}

	protected override void FixedUpdate()
	{
		_shotTimer.update();
		_volleyDelayTimer.update();

		base.FixedUpdate();

		if (_npcid.life > 0 && CurrentActionState == 1)
		{
			lookAtPlayer();
		}
	}

	void attackAction()
	{
		_volleyDelayTimer.resetAndStart();
		// The delay covers the whole volley plus the cooldown, so a new attack never starts over a
		// running one; with the defaults it is 3 + 0.4 + 0.1 * 7 = 4.1 seconds.
		ActionDelay = VolleyCooldown + VolleyShotDelay + ShotStaggerTime * (NumToShoot - 1);
	}

	void onVolley()
	{
		// The counter is reloaded and the first shot fires here, so the shot timer only supplies
		// the remaining NumToShoot - 1 shots; with 8 shots, seven timer ticks fire and the eighth
		// tick pauses the timer.
		_remainingShots = NumToShoot;
		shootProjectile();
		_shotTimer.resetAndStart();
	}

	void onShot()
	{
		// Once the counter reaches zero the timer is paused and no further shot fires.
		if (_remainingShots <= 0)
		{
			_shotTimer.Paused = true;
			return;
		}

		// shootProjectile decrements the counter itself, so only the special launcher branch needs
		// its own decrement.
		if (special_shot == null)
		{
			shootProjectile();
		}
		else
		{
			_remainingShots--;
			special_shot.LaunchVolley(transform.position);
		}
	}

	void shootProjectile()
	{
		_remainingShots--;
		projectile shot = Instantiate(Projectile, transform.position, Quaternion.identity);
		// The direction is flattened to 2D and normalized, so every shot travels at exactly
		// ShotSpeed whatever the player's distance.
		Vector2 shotDirection = ((Vector2)(PlayerReference.Transform.position - transform.position)).normalized;
		shot.GetComponent<Rigidbody2D>().velocity = shotDirection * ShotSpeed;
		// Vector2.Angle returns an unsigned angle from 0 to 180 degrees, measured from the left
		// direction.
		shot.transform.Rotate(new Vector3(0, 0, Vector2.Angle(Vector2.left, shotDirection)));

		GetComponent<AudioSource>().pitch = 1.03f + Random.Range(0.0f, 0.34f);
		AudioSfxController.PlayClipAtPoint(AttackSfx, transform.position, 0.15f);
	}

	protected override void BecomeAware()
	{
		base.BecomeAware();
		// Becoming aware makes it hittable and sets a short delay before its first attack.
		Invulnerable = false;
		_anim.SetBool(AWARE_ANIM_PARAM, true);
		ActionDelay = MinorHitStunActionDelay;
		lookAtPlayer();
	}

	protected override void BecomeUnaware()
	{
		base.BecomeUnaware();
		Invulnerable = true;
		_anim.SetBool(AWARE_ANIM_PARAM, false);
		// Any volley in progress is cancelled and the iris returns to the centre of the eye.
		stopShooting();
		Iris.SetLocalPosition2D(0.0f, 0.0f);
	}

	protected override void ApplyDeath()
	{
		base.ApplyDeath();
		_volleyDelayTimer.Paused = true;
		_shotTimer.Paused = true;
	}

	protected override void OnEnemyReset(Event e)
	{
		// The state is forced back to idle and both timers are paused before the base reset runs.
		CurrentActionState = 0;
		_volleyDelayTimer.Paused = true;
		_shotTimer.Paused = true;
		Iris.SetLocalPosition2D(0.0f, 0.0f);
		base.OnEnemyReset(e);
	}

	protected override void ResetStun()
	{
		base.ResetStun();
		ActionDelay = MinorHitStunActionDelay;
		_anim.SetBool(STUNNED_ANIM_PARAM, false);
		// While idle, it stays invulnerable even after the stun ends.
		if (CurrentActionState != 0)
		{
			Invulnerable = false;
		}
	}

	protected override bool AdditionalTriggerReactions(GameObject target)
	{
		// handle aura interaction
		if (CurrentActionState != 0)
		{
			NPCID potentialAuraEffect = target.GetComponent<NPCID>();
			// Only a Light-affinity aura stuns it, and only while it is out of the idle state.
			if (potentialAuraEffect != null && potentialAuraEffect.DamageAffinity == NPCID.Affinity.Light)
			{
				// The stun animation, volley cancel and invulnerability are applied only on first
				// contact; further contact while stunned just renews the stun.
				if (_npcid.state != State.stun)
				{
					_anim.Play(PipStunAnimName);
					_anim.SetBool(STUNNED_ANIM_PARAM, true);
					stopShooting();
					Invulnerable = true;
				}

				stun(HurtThresholdStunTime, MajorHitStunActionDelay);
				_stunTimer = AuraStunTime; // don't treat aura hits like regular pip hits
				return true;
			}
		}

		return base.AdditionalTriggerReactions(target);
	}

	public override void HitByThrowable(thrownitem throwable)
	{
		base.HitByThrowable(throwable);

		// The stone stun animation and stars are shown only when the hit can land.
		if (!Invulnerable)
		{
			_anim.Play(StunAnimName);
			ActionDelay = StoneStunTime;
			_hitStunVisualizer.ShowStunStars(_stunTimer);
		}
	}

	private void stopShooting()
	{
		_volleyDelayTimer.Paused = true;
		_shotTimer.Paused = true;
		_remainingShots = 0;
	}

	private void lookAtPlayer()
	{
		Vector2 distanceToPlayer = (PlayerReference.Transform.position - transform.position);
		// The iris offset points at the player at a fixed radius; with the player straight to the
		// right and IrisDistance 0.1, the iris sits at (0.1, 0).
		Vector2 eyePos = distanceToPlayer.normalized * IrisDistance;
		Iris.SetLocalPosition2D(eyePos.x, eyePos.y);
	}
}
