/*
 * Runs a big ice elemental. While CurrentActionState is 1 it throws whenever the throw cooldown
 * has finished, bashes when the player is inside the DistanceForBash box, and otherwise mostly
 * walks and sometimes slows down. Fire-affinity contact removes the Shield, enables
 * VulnerablePoint and starts melting, which FixedUpdate turns into whole-point self damage. Two
 * timers then end the melting and regrow the shield, and ice contact does both at once. Attacks
 * set _attacking, which freezes the action delay until OnAttackComplete or a hit clears it.
 * OnThrow and OnBashDamage/OnBashDamageStop spawn the projectile and toggle the bash hitbox. Every
 * timer is owned here and advanced at the top of FixedUpdate.
 */
using System;
using UnityEngine;

public class NPCBigIceElementalBrain : NPCBrain
{
	protected override void Awake()
	{
		base.Awake();
		// The first throw waits a random time between ThrowCooldownRange.x and
		// ThrowCooldownRange.y.
		this._throwCooldown = new Timer(UnityEngine.Random.Range(this.ThrowCooldownRange.x, this.ThrowCooldownRange.y), false, true, null);
		this._shieldRegenTimer = new Timer(this.ShieldRegenTime, false, false, new Timer.TimerCallback(this.onShieldRegen));
		this._meltingTrailoffTimer = new Timer(this.MeltingTrailoffTime, false, false, new Timer.TimerCallback(this.onMeltingDone));
		this._deathTimer = new Timer(this.DeathDuration, false, false, new Timer.TimerCallback(this.onDeathComplete));
		this._lookBelow = base.GetComponent<NPClookbelow>();
		this._audioSource = base.GetComponent<AudioSource>();
		this._meltFreezeSfxCooldown = new Timer(0.25f, false, true, null);
		// Completing this cooldown at once lets the first melt or refreeze sound play.
		this._meltFreezeSfxCooldown.complete();
		if (this.UsesAwareness)
		{
			// While unaware, the elemental may turn at walls and edges. BecomeAware locks this and
			// BecomeUnaware restores it.
			this._lookForward.canchangedir = true;
			this._lookBelow.CanChangeDirection = true;
		}
		base.AddAction(new NPCBrain.DoActionDelegate(this.moveAction), 1, 1);
		base.AddAction(new NPCBrain.DoActionDelegate(this.moveAction), 0, 1);
		base.AddAction(new NPCBrain.DoActionDelegate(this.bashAction), 1, 2);
		base.AddAction(new NPCBrain.DoActionDelegate(this.throwAction), 1, 3);
		base.AddAction(new NPCBrain.DoActionDelegate(this.slowDownAction), 1, 4);
	}

	protected override void Start()
	{
		base.Start();
		for (int i = 0; i < this.SubSpritesInOrder.Length; i++)
		{
			// Sub-sprites are stacked above the main sprite in steps of 2. Example: a main order
			// of 10 gives 12, 14 and 16 for three entries.
			this.SubSpritesInOrder[i].sortingOrder = this._spriteRenderer.sortingOrder + (i + 1) * 2;
		}
	}

	protected override void BecomeAware()
	{
		base.BecomeAware();
		this._lookForward.canchangedir = false;
		this._lookBelow.CanChangeDirection = false;
	}

	protected override void BecomeUnaware()
	{
		base.BecomeUnaware();
		this._lookForward.canchangedir = true;
		this._lookBelow.CanChangeDirection = true;
	}

	protected override void ChooseAction()
	{
		if (this.CurrentActionState == 1)
		{
			// Throwing takes priority over bashing whenever the cooldown is done, even with the
			// player in bash range.
			if (this._throwCooldown.Completed)
			{
				this._actionChoice = 3;
			}
			else if (Mathf.Abs(PlayerReference.Transform.position.x - base.transform.position.x) < this.DistanceForBash.x && Mathf.Abs(PlayerReference.Transform.position.y - base.transform.position.y) < this.DistanceForBash.y)
			{
				this._actionChoice = 2;
			}
			else if (UnityEngine.Random.Range(0, 100) <= 80)
			{
				this._actionChoice = 1;
			}
			else
			{
				this._actionChoice = 4;
			}
			return;
		}
		base.ChooseAction();
	}

	protected override void UpdateActionDelay()
	{
		// The delay is frozen for the whole attack animation, so no new action is chosen
		// mid-attack.
		if (!this._attacking)
		{
			base.UpdateActionDelay();
		}
	}

	protected override void FixedUpdate()
	{
		this._deathTimer.update();
		this._throwCooldown.update();
		this._meltingTrailoffTimer.update();
		this._shieldRegenTimer.update();
		this._meltFreezeSfxCooldown.update();
		base.FixedUpdate();
		// In state 0 the sprite keeps facing the movement direction every step.
		if (this.CurrentActionState == 0)
		{
			this.faceDir(this._moveForward.dir);
		}
		if (this._npcid.life > 0 && this._melting)
		{
			// Damage accumulates fractionally and only whole points are applied. Example: 10 per
			// second with a 0.02 s step adds 0.2 per step, so about every fifth step deals 1 and
			// keeps the remainder.
			this._meltDmg += Time.deltaTime * this.MeltingDamagePerSecond;
			int num = 0;
			while (this._meltDmg > 1f)
			{
				num++;
				this._meltDmg -= 1f;
			}
			if (num > 0)
			{
				this._npcid.Damage(num, base.gameObject);
			}
		}
	}

	protected override void ApplyDeath()
	{
		base.ApplyDeath();
		this._anim.Play(this.StunAnimName);
		this._anim.SetBool("hurt", true);
		// The main sprite is hidden and the DeathAnimators shown instead. After DeathDuration,
		// onDeathComplete destroys the object.
		this._spriteRenderer.enabled = false;
		this.BigIceHand.SetActive(false);
		this._anim.speed = 0f;
		foreach (GameObject gameObject in this.disableWhenDead)
		{
			gameObject.SetActive(false);
		}
		foreach (SpriteRenderer spriteRenderer in this.DeathAnimators)
		{
			spriteRenderer.gameObject.SetActive(true);
		}
		this._deathTimer.resetAndStart();
	}

	private void onDeathComplete()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	protected override void OnEnemyReset(EventNotifier.Event e)
	{
		base.OnEnemyReset(e);
		this.resetState();
		this._throwCooldown.resetAndStart();
		this.VulnerablePoint.enabled = false;
		this._melting = false;
		// Both melt timers are reset and paused so neither callback fires after the reset.
		this._shieldRegenTimer.reset();
		this._shieldRegenTimer.Paused = true;
		if (this.MeltingEmitter != null)
		{
			this.MeltingEmitter.enabled = false;
		}
		this._meltingTrailoffTimer.reset();
		this._meltingTrailoffTimer.Paused = true;
		this._meltDmg = 0f;
		this._anim.speed = 1f;
		this.Shield.RegenShield();
		this._spriteRenderer.enabled = true;
		this.BigIceHand.SetActive(false);
		foreach (SpriteRenderer spriteRenderer in this.DeathAnimators)
		{
			spriteRenderer.gameObject.SetActive(false);
		}
		this._deathTimer.reset();
		this._deathTimer.Paused = true;
	}

	private void slowDownAction()
	{
		this._moveForward.deceleration = 0.95f;
		this.ActionDelay = UnityEngine.Random.Range(0.2f, 0.6f);
	}

	private void moveAction()
	{
		this.ActionDelay = UnityEngine.Random.Range(0.1f, 0.3f);
		this._moveForward.deceleration = 0.99f;
		if (this.CurrentActionState == 1)
		{
			// In state 1 it turns toward the player but does not step forward if blocked ahead.
			this.faceTowardPlayer();
			if (this._lookForward.Blocked)
			{
				return;
			}
		}
		else
		{
			this.faceDir(this._moveForward.dir);
		}
		// Speed is set only when _lookBelow does not report Blocked. Otherwise the current speed
		// simply decays at 0.99.
		if (!this._lookBelow.Blocked)
		{
			this._moveForward.speed = this.MovementSpeed;
		}
	}

	private void bashAction()
	{
		int dir = this._moveForward.dir;
		this.faceTowardPlayer();
		// If facing the player flips dir, speed is negated so the signed, dir-relative speed keeps
		// pointing the same world way.
		if (dir != this._moveForward.dir)
		{
			this._moveForward.speed = -this._moveForward.speed;
		}
		this._moveForward.deceleration = this.AttackDecel;
		this._attacking = true;
		this._anim.Play(this.BashAnimName);
		// The delay is BashActionDelay plus up to 0.7 s. Because UpdateActionDelay pauses while
		// attacking, it only counts after the attack ends.
		this.ActionDelay = this.BashActionDelay + UnityEngine.Random.Range(0f, 0.7f);
	}

	private void throwAction()
	{
		int dir = this._moveForward.dir;
		this.faceTowardPlayer();
		if (dir != this._moveForward.dir)
		{
			this._moveForward.speed = -this._moveForward.speed;
		}
		// Each throw draws a new random cooldown from ThrowCooldownRange before restarting it.
		this._throwCooldown.reset(UnityEngine.Random.Range(this.ThrowCooldownRange.x, this.ThrowCooldownRange.y));
		this._throwCooldown.start();
		this._moveForward.deceleration = this.AttackDecel;
		this._attacking = true;
		this._anim.Play(this.ThrowAnimName);
		this.ActionDelay = this.ThrowActionDelay;
	}

	private void OnThrow()
	{
		Vector2 vector = this.ThrowPosition.localPosition;
		// The local offset and the velocity are mirrored by dir. Example: offset (0.5, 1), dir -1
		// and parent (3, 0) give a spawn at (2.5, 1).
		vector.x *= this._moveForward.dir;
		vector += (Vector2)this.ThrowPosition.parent.position;
		Vector2 velocity = this.ThrowVelocity;
		velocity.x *= this._moveForward.dir;
		Rigidbody2D rigidbody2D = UnityEngine.Object.Instantiate<Rigidbody2D>(this.ThrowProjectilePrefab);
		rigidbody2D.transform.SetPosition2D(vector);
		rigidbody2D.velocity = velocity;
	}

	private void OnBashDamage()
	{
		this.BashDamagable.SetActive(true);
	}

	private void OnBashDamageStop()
	{
		this.BashDamagable.SetActive(false);
	}

	private void OnAttackComplete()
	{
		this.BashDamagable.SetActive(false);
		// Clearing _attacking lets UpdateActionDelay resume, so the next action can be chosen.
		this._attacking = false;
	}

	protected override void ResetStun()
	{
		base.ResetStun();
		this._anim.SetBool("hurt", false);
	}

	protected override void OnHurtThresholdBroken(Collider2D target, HeroAttackInterface heroAttack)
	{
		base.OnHurtThresholdBroken(target, heroAttack);
		// Being hurt cancels any attack, so _attacking cannot stay set and the bash hitbox is
		// turned off.
		this.resetState();
		this._anim.SetBool("hurt", true);
	}

	public override void HitByPip(GameObject target)
	{
		base.HitByPip(target);
		if (this.Invulnerable)
		{
			return;
		}
		this.resetState();
		this._moveForward.deceleration = 0.85f;
		this._anim.SetBool("hurt", true);
	}

	public override void HitByThrowable(thrownitem throwable)
	{
		base.HitByThrowable(throwable);
		if (this.Invulnerable)
		{
			return;
		}
		this.resetState();
		this._moveForward.deceleration = 0.92f;
		// A thrown item forces the stun animation, in addition to the hurt flag that the other
		// hits set.
		this._anim.Play(this.StunAnimName);
		this._anim.SetBool("hurt", true);
	}

	public override void OnHitByTrap(GameObject trapObject)
	{
		base.OnHitByTrap(trapObject);
		if (this.Invulnerable)
		{
			return;
		}
		this.resetState();
		this._moveForward.deceleration = 0.85f;
		this._anim.SetBool("hurt", true);
	}

	public void IceReformSound()
	{
		this._audioSource.pitch = UnityEngine.Random.Range(0.96f, 1.1f);
		this._audioSource.PlayOneShot(this.icereformsound, UnityEngine.Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume());
	}

	public void IceMeltSound()
	{
		this._audioSource.pitch = UnityEngine.Random.Range(0.96f, 1.1f);
		this._audioSource.PlayOneShot(this.icemeltsound, UnityEngine.Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume());
	}

	public void AttackSound()
	{
		this._audioSource.pitch = UnityEngine.Random.Range(0.96f, 1.1f);
		this._audioSource.PlayOneShot(this.attacksound, UnityEngine.Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume());
	}

	public void PreAttackSound()
	{
		// The pre-attack cue uses a lower, wider pitch and about half volume.
		this._audioSource.pitch = UnityEngine.Random.Range(0.4f, 0.9f);
		this._audioSource.PlayOneShot(this.preattacksound, UnityEngine.Random.Range(0.4f, 0.5f) * AudioSfxController.GetSfxVolume());
	}

	public void PreThrowSound()
	{
		this._audioSource.pitch = UnityEngine.Random.Range(0.5f, 0.55f);
		this._audioSource.PlayOneShot(this.preattacksound, UnityEngine.Random.Range(0.35f, 0.45f) * AudioSfxController.GetSfxVolume());
	}

	public void ThrowSound()
	{
		this._audioSource.pitch = UnityEngine.Random.Range(0.96f, 1.1f);
		this._audioSource.PlayOneShot(this.throwsound, UnityEngine.Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume());
	}

	protected override void OnHitByShockwave(int damage)
	{
		base.OnHitByShockwave(damage);
		this._anim.SetBool("hurt", true);
	}

	protected override bool AdditionalTriggerReactions(GameObject target)
	{
		NPCID component = target.GetComponent<NPCID>();
		if (component != null)
		{
			if (component.DamageAffinity == NPCID.Affinity.Fire)
			{
				// Only the first fire contact while shielded plays the melt sound, rate-limited by
				// the 0.25 s cooldown, and starts melting.
				if (!this.VulnerablePoint.enabled)
				{
					if (this._meltFreezeSfxCooldown.Completed)
					{
						this.IceMeltSound();
						this._meltFreezeSfxCooldown.resetAndStart();
					}
					this.VulnerablePoint.enabled = true;
					this._melting = true;
				}
				if (this.Shield.isActiveAndEnabled)
				{
					this.Shield.RemoveShield();
				}
				// Every fire contact restarts both timers. Melting continues MeltingTrailoffTime
				// after the last contact and the shield returns ShieldRegenTime after it. With the
				// defaults of 1 and 4, the weak point stays open for 3 s after the melt damage
				// stops.
				this._meltingTrailoffTimer.resetAndStart();
				this._shieldRegenTimer.resetAndStart();
				if (this.MeltingEmitter != null)
				{
					this.MeltingEmitter.enabled = true;
				}
			}
			else if (component.DamageAffinity == NPCID.Affinity.Ice)
			{
				// Ice contact while exposed refreezes at once. It regrows the shield, ends
				// melting, and pauses both timers so their callbacks do not fire later.
				if (this.VulnerablePoint.enabled)
				{
					if (this._meltFreezeSfxCooldown.Completed)
					{
						this.IceReformSound();
						this._meltFreezeSfxCooldown.resetAndStart();
					}
					this.onShieldRegen();
					this._shieldRegenTimer.reset();
					this._shieldRegenTimer.Paused = true;
					this.onMeltingDone();
					this._meltingTrailoffTimer.reset();
					this._meltingTrailoffTimer.Paused = true;
				}
				if (this.MeltingEmitter != null)
				{
					this.MeltingEmitter.enabled = false;
				}
			}
		}
		else if (this.MeltingEmitter != null)
		{
			this.MeltingEmitter.enabled = false;
		}
		// The base result is returned in every branch.
		return base.AdditionalTriggerReactions(target);
	}

	private void onShieldRegen()
	{
		this.VulnerablePoint.enabled = false;
		this.Shield.RegenShield();
	}

	private void onMeltingDone()
	{
		this._melting = false;
		if (this.MeltingEmitter != null)
		{
			this.MeltingEmitter.enabled = false;
		}
	}

	private void resetState()
	{
		this._attacking = false;
		this.BashDamagable.SetActive(false);
	}

	private void faceTowardPlayer()
	{
		// Mathf.Sign(0) is 1, so a player directly above makes it face right.
		this.faceDir(Mathf.RoundToInt(Mathf.Sign(PlayerReference.Transform.position.x - base.transform.position.x)));
	}

	private void faceDir(int dir)
	{
		this._moveForward.dir = dir;
		// Sets the transform's x scale to dir, mirroring the sprite and its children.
		this.transform.SetScaleX(dir);
	}

	protected override bool isWeak(NPCID.Affinity affinity)
	{
		// Only Fire counts as a weakness.
		return affinity == NPCID.Affinity.Fire;
	}

	public float MovementSpeed = 4f;

	public float BashActionDelay = 1f;

	public float ThrowActionDelay = 1f;

	/// <summary>
	/// Deceleration used during bash and throw.
	/// </summary>
	public float AttackDecel = 0.3f;

	public float ShieldRegenTime = 4f;

	public float MeltingTrailoffTime = 1f;

	public float MeltingDamagePerSecond = 10f;

	public float DeathDuration = 0.5f;

	public string BashAnimName = "big_ice_bash_anim";

	public string ThrowAnimName = "big_ice_throw_anim";

	/// <summary>
	/// x is the minimum and y the maximum of the random throw cooldown.
	/// </summary>
	public Vector2 ThrowCooldownRange;

	public Rigidbody2D ThrowProjectilePrefab;

	public Vector2 ThrowVelocity;

	public Transform ThrowPosition;

	public GameObject BashDamagable;

	/// <summary>
	/// Half-extents in x and y of the box around the elemental that triggers a bash.
	/// </summary>
	public Vector2 DistanceForBash;

	public NPCVulnerablePoint VulnerablePoint;

	public SimpleParticleEmitter MeltingEmitter;

	public IceElementalShield Shield;

	public GameObject[] disableWhenDead;

	public SpriteRenderer[] DeathAnimators;

	public SpriteRenderer[] SubSpritesInOrder;

	public AudioClip icereformsound;

	public AudioClip icemeltsound;

	public AudioClip attacksound;

	public AudioClip throwsound;

	public AudioClip preattacksound;

	public AudioClip prethrowsound;

	public GameObject BigIceHand;

	private bool _attacking;

	private bool _melting;

	private Timer _throwCooldown;

	private Timer _shieldRegenTimer;

	private Timer _meltingTrailoffTimer;

	/// <summary>
	/// Fractional melt damage carried between physics steps.
	/// </summary>
	private float _meltDmg;

	private Timer _deathTimer;

	private NPClookbelow _lookBelow;

	private AudioSource _audioSource;

	private Timer _meltFreezeSfxCooldown;

	private const string HURT = "hurt";

	private const int MOVE = 1;

	private const int BASH = 2;

	private const int THROW = 3;

	private const int SLOW = 4;

	private const float MELT_FREEZE_SFX_COOLDOWN = 0.25f;
}
