/*
 * Drives a dashing ice enemy that spins toward the player, plus a fire-melting cycle that strips
 * its shield and deals damage over time. attackAction, scheduled through the base brain, aims at
 * the player and sets _attacking. FixedUpdate then calls updateAttack on each physics step.
 * updateAttack first waits out _waitAtAttackStart while re-aiming, then locks the direction and
 * moves the rigidbody along an ease-in, cruise, ease-out speed curve until stopAttacking. Fire
 * contact in AdditionalTriggerReactions removes the shield, starts melting and restarts both
 * timers. FixedUpdate advances those timers, and their callbacks regrow the shield and end
 * melting.
 */
using System;
using UnityEngine;

public class NPCIceElementalBrain : NPCBrain {
	public float AttackDuration = 2.5f;
	public float AccelDuration = 0.75f;
	/// <summary>
	/// Upper bound of the random head start given to _attackT, which trims up to this many seconds
	/// off the front of each dash.
	/// </summary>
	public float MaxRandomness_AttackDuration = 0.5f;

	public float AttackDistance = 3.5f;
	public float AttackCooldown = 3f;

	public Easing.Flow AccelEasingFlow;
	public Easing.Function AccelEasingFunction;

	public string AttackAnimName = "Attack";
	public float AttackAnimSpeedMult = 2f;

	public IceElementalShield Shield;
	public float ShieldResetCooldown = 10f;
	public SpriteRenderer CoreRenderer;

	public SimpleParticleEmitter[] MeltingEmitters;
	public float MeltingTrailoffTime = 1f;
	public float MeltingDamagePerSecond = 10f;

	private float _maxAttackSpeed;
	private float _defaultWaitAtAttackStart = 1.5f;

	private Easing.EasingDelegate _accelEasingDelegate;

	private Rigidbody2D _rigidbody;
	private Vector2 _attackDir;
	private bool _attacking;
	private float _attackT;

	private Timer _shieldResetTimer;

	private bool _melting;
	private Timer _meltingTrailoffTimer;
	private float _meltDmg;

	/// <summary>
	/// Starts at 0, so the first attack dashes with no wind-up. stopAttacking sets it to
	/// _defaultWaitAtAttackStart (1.5 s) for later attacks, and OnEnemyReset sets it back to 0.
	/// </summary>
	private float _waitAtAttackStart;

	private AudioSource _audioSource;
	public AudioClip attacksound;
	public AudioClip icemeltsound;
	public AudioClip icereformsound;
	private bool hasmadeattacksound=false;


	private const string ATTACK_ANIM_PARAM = "spinning";
	private const string ANIM_SPEED_PARAM = "anim_speed";
	public const string ENEMY_BLOCKER_LAYER = "enemy_blocker";

	protected override void Awake() {
		// Cruise speed is chosen so a dash covers about AttackDistance. If the two ramps average
		// half speed, as a linear ease does, the distance is speed * (AttackDuration -
		// AccelDuration). With the defaults that gives 3.5 / (2.5 - 0.75) = 2 units per second.
		// AttackDuration must stay greater than AccelDuration.
		_maxAttackSpeed = AttackDistance / (AttackDuration - AccelDuration);

		_accelEasingDelegate = Easing.GetFunction(AccelEasingFunction, AccelEasingFlow);

		_rigidbody = GetComponent<Rigidbody2D>();
		_shieldResetTimer = new Timer(ShieldResetCooldown, false, false, onShieldReset);
		_meltingTrailoffTimer = new Timer(MeltingTrailoffTime, false, false, onMeltingDone);

		// Starts invulnerable to match the shielded state; only fire contact in
		// AdditionalTriggerReactions clears it.
		Invulnerable = true;
		base.Awake();

		AddAction(attackAction, 1, -1);
		_audioSource=GetComponent<AudioSource>();
	}

	protected override void Start() {
		base.Start();

		// The core draws one above the body and the shield two above, so the shield covers the
		// core.
		CoreRenderer.sortingOrder = _spriteRenderer.sortingOrder + 1;
		Shield.GetComponent<SpriteRenderer>().sortingOrder = _spriteRenderer.sortingOrder + 2;
	}

	protected override void FixedUpdate() {
		_meltingTrailoffTimer.update();
		_shieldResetTimer.update();

		base.FixedUpdate();

		// The timers above still advance after death, but dash movement and melt damage only run
		// while life is above zero.
		if (_npcid.life > 0) {
			if (_attacking) {
				updateAttack();
			}

			if (_melting) {
				// Fractional damage accumulates and whole points are dealt once it passes 1. For
				// example, at 10 per second and a 0.02 s step it gains 0.2 per step, so after six
				// steps 1.2 deals one point and 0.2 carries over.
				_meltDmg += Time.fixedDeltaTime * MeltingDamagePerSecond;

				var dmgAmt = 0;
				while (_meltDmg > 1) {
					dmgAmt++;
					_meltDmg--;
				}
				if (dmgAmt > 0) {
					_npcid.Damage(dmgAmt, gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Skips the base delay update for the whole dash, so the AttackCooldown assigned in
	/// attackAction is only processed after stopAttacking clears _attacking.
	/// </summary>
	protected override void UpdateActionDelay() {
		if (!_attacking) {
			base.UpdateActionDelay();
		}
	}

	protected override void ApplyDeath() {
		// Stopping first zeroes the velocity and clears the spinning animation flag before the
		// base death handling runs.
		stopAttacking();
		base.ApplyDeath();
	}

	protected override void OnEnemyReset(EventNotifier.Event e) {
		base.OnEnemyReset(e);

		// Ends melting and any dash in progress without playing sounds. The trailoff timer is
		// reset and paused so it stays idle until the next fire contact restarts it.
		_melting = false;
		for (var i = 0; i < MeltingEmitters.Length; i++) {
			MeltingEmitters[i].enabled = false;
		}
		_meltingTrailoffTimer.reset();
		_meltingTrailoffTimer.Paused = true;
		_meltDmg = 0;
		_waitAtAttackStart = 0;
		_attackT = 0;
		_attacking = false;
		hasmadeattacksound = false;
	}

	private void attackAction() {
		_attackDir = PlayerReference.Transform.position - transform.position;
		_attackDir.Normalize();

		// Random head start. For example, 0.3 means the dash lasts at most 2.2 s and begins
		// partway into the acceleration ramp.
		_attackT = UnityEngine.Random.Range(0f, MaxRandomness_AttackDuration);

		_attacking = true;
		_anim.SetBool(ATTACK_ANIM_PARAM, true);
		// Animation speed 0 holds the spin still during the wind-up; updateAttack raises it with
		// speedMult once the dash begins.
		_anim.SetFloat(ANIM_SPEED_PARAM, 0f);
		_anim.Play(AttackAnimName);

		ActionDelay = AttackCooldown;
	}

	private void updateAttack() {
		// Wind-up countdown. While it is still positive, the else branch keeps re-aiming at the
		// player, so the direction is fixed only when the dash starts.
		_waitAtAttackStart-=+Time.fixedDeltaTime;
		if(_waitAtAttackStart<=0f){
			// play the attack sound once per attack
			if(!hasmadeattacksound){
				AttackSound();
				hasmadeattacksound=true;
			}
			_attackT += Time.fixedDeltaTime;

			if (_attackT > AttackDuration) {
				stopAttacking();
				return;
			}

			float speedMult;
			if (_attackT < AccelDuration) {
				// Ramp-up from 0, rising by 1 over AccelDuration.
				speedMult = _accelEasingDelegate(_attackT, 0, 1, AccelDuration);
			} else {
				var deccelStartTime = AttackDuration - AccelDuration;
				if (_attackT > deccelStartTime) {
					// Mirrored ramp-down with the same ease, starting at 1 and falling by 1 over
					// the last AccelDuration. With the defaults it starts at 1.75 s, so at 2.0 s
					// it is 0.25 s into the ramp.
					speedMult = _accelEasingDelegate(_attackT - deccelStartTime, 1, -1, AccelDuration);
				} else {
					speedMult = 1;
				}
			}

			// When within 0.5 of x = ±16 and still heading outward, the x component flips so the
			// dash reflects; y does the same at ±8.5. Flipping only on outward motion keeps it
			// from toggling back and forth while still inside the margin.
			if ((transform.position.x + 0.5 > 16 && _attackDir.x > 0) ||
			    (transform.position.x - 0.5f < -16 && _attackDir.x < 0)) {
				_attackDir.x = -_attackDir.x;
			}

			if ((transform.position.y + 0.5 > 8.5 && _attackDir.y > 0) ||
			    (transform.position.y - 0.5f < -8.5f && _attackDir.y < 0)) {
				_attackDir.y = -_attackDir.y;
			}

			// The speed is jittered by -0.5 to +0.3 on every step before the ramp factor is
			// applied. With the default cruise of 2, full speed varies between 1.5 and 2.3.
			_rigidbody.velocity = _attackDir * ((_maxAttackSpeed + UnityEngine.Random.Range(-0.5f, 0.3f)) * speedMult);

			_anim.SetFloat(ANIM_SPEED_PARAM, speedMult * AttackAnimSpeedMult);
		}else{
			_attackDir = PlayerReference.Transform.position - transform.position;
			_attackDir.Normalize();
		}
	}

	private void stopAttacking() {
		_attacking = false;
		_anim.SetBool(ATTACK_ANIM_PARAM, false);
		_rigidbody.velocity = Vector2.zero;

		// Arms the wind-up for the next attack and lets its sound play again.
		_waitAtAttackStart=_defaultWaitAtAttackStart;
		hasmadeattacksound = false;

	}

	/// <summary>
	/// Reached both from the shield timer and directly from ice contact.
	/// </summary>
	private void onShieldReset() {
		Invulnerable = true;
		Shield.RegenShield();
		IceReformSound();
	}

	private void onMeltingDone() {
		_melting = false;
		for (var i = 0; i < MeltingEmitters.Length; i++) {
			MeltingEmitters[i].enabled = false;
		}
	}

	protected override bool AdditionalTriggerReactions(GameObject target) {
		var id = target.GetComponent<NPCID>();
		if (id != null) {
			if (id.DamageAffinity == NPCID.Affinity.Fire) {
				// reset the head regrowth timer; start melting
				_shieldResetTimer.resetAndStart();

				if (Shield.Shielded) {
					Invulnerable = false;
					Shield.RemoveShield();
				}

				// The melt sound plays only on the transition into melting; repeat fire contacts
				// just extend it.
				if (!_melting) {
					IceMeltSound();
					_melting = true;
					for (var i = 0; i < MeltingEmitters.Length; i++) {
						MeltingEmitters[i].enabled = true;
					}
				}
				_meltingTrailoffTimer.resetAndStart();	// reset the melting effect.
			} else if (id.DamageAffinity == NPCID.Affinity.Ice && !Invulnerable) {
				// stop the head regrowth; regrow the head immediately
				onShieldReset();
				_shieldResetTimer.reset();
				_shieldResetTimer.Paused = true;

				onMeltingDone();
				_meltingTrailoffTimer.reset();
				_meltingTrailoffTimer.Paused = true;
			}
		}

		// The base reactions still run for every target, whatever affinity matched above.
		return base.AdditionalTriggerReactions(target);
	}

	public void AttackSound(){
		// The pitch is set on the shared AudioSource and stays at that value until the next sound
		// method changes it.
		_audioSource.pitch = UnityEngine.Random.Range(0.96f , 1.1f);
		_audioSource.PlayOneShot(attacksound,UnityEngine.Random.Range(0.9f,1f)*AudioSfxController.GetSfxVolume());

	}
	public void IceMeltSound(){
		_audioSource.pitch = UnityEngine.Random.Range(0.86f ,1f);
		_audioSource.PlayOneShot(icemeltsound,UnityEngine.Random.Range(0.9f,1f)*AudioSfxController.GetSfxVolume());
	}
	public void IceReformSound(){
		_audioSource.pitch = UnityEngine.Random.Range(1.15f ,1.3f);
		_audioSource.PlayOneShot(icereformsound,UnityEngine.Random.Range(0.6f,0.65f)*AudioSfxController.GetSfxVolume());
	}


	/// <summary>
	/// Replaces the base handling. A fire aura kills outright by dealing damage equal to the
	/// remaining life. Other auras deal CurrentStrikeDamage, and a value of zero or less only shows
	/// a block.
	/// </summary>
	public override void HitByPip(GameObject target) {
		if (_lootDropper != null) {
			_lootDropper.MarkWasHit(target.tag);
		}
		_pipRecovery = 0.7f;
		PipAuraType aura = PlayerReference.PipScript.CurrentAura;
		NPCID.Affinity affinity = aura.Affinity;
		if (affinity == NPCID.Affinity.Fire) {
			_hitStunVisualizer.OnHitByPip(0f, true);
			_npcid.Damage(_npcid.life, target);
			PlayerReference.PipScript.OnCriticalStrike(transform.position);
		}

		else {
            int num = aura.CurrentStrikeDamage;
            if (num > 0)
            {
                _npcid.Damage(num, target);
                _hitStunVisualizer.OnHitByPip(0f, true);
            } else
            {
                _hitStunVisualizer.OnBlock(target);
            }
        }
	}

	/// <summary>
	/// Only fire counts as a weakness.
	/// </summary>
	protected override bool isWeak(NPCID.Affinity affinity) {
		return affinity == NPCID.Affinity.Fire;
	}
}
