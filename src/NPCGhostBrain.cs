/*
 * Drives a ghost enemy that moves with a separate GhostAnchor transform and switches between
 * GHOST, INVISIBLE and CORE states. In GHOST it chooses among wander, shoot and charge actions
 * through the NPCBrain action table. While an attack runs, FixedUpdate pins the body to the
 * anchor's world position, so the anchor's shot or charge path moves the ghost. At other times the
 * body eases toward the anchor's local position. Damage from its weakness affinity is capped so it
 * cannot go below 1 life; reaching 1 switches to CORE, and the ghost returns to GHOST with full
 * life after CoreRegenDuration unless it is struck. Timers are advanced by hand in FixedUpdate,
 * and their callbacks drive each phase change.
 */
using UnityEngine;

public class NPCGhostBrain : NPCBrain
{
    public float MoveToAnchorSpeed = 5f;
    public float MoveToAnchorAccel = 5f;
    public float GhostSpeedMult = 1.2f;
    public float AttackCooldown = 6.5f;
    public float ChargeCooldown = 9.5f;
    public float LightDamageCooldown = 1.5f;
    public int BaseLightDamage = 100;
    public int LightDamageScale = 5;
    public float LightDamagePushback = 2f;
    public float CoreRegenDuration = 8f;
    public float PassiveRegenSpeed = 40f;
    public float PassiveRegenDelay = 1f;
    public float ShootingDuration = 2f;
    public float ShotStartDist = 0.3f;
    public float ShotLaunchSpeed = 10f;
    public float InvisibilityChance = 0.5f;
    public float InvisibilityCooldown = 10f;
    public float InvisibilityGrace = 1f;
    public int AuraHurtContribution = 400;
    public float InvisiParticleEmissionTime = 0.1f;
    public float ChargeDuration = 0.75f;
    public float ChargeStartDist = 4f;
    public float CoreWanderMult = 0.5f;
    public float AuraStunTime = 0.4f;
    public AudioClip ghosthurt1;
    public AudioClip ghosthurt2;
    public AudioClip ghosthurt3;
    public AudioClip ghosthurt4;
    public AudioClip ghostrage1;
    public AudioClip ghostrage2;
    public AudioClip invisible;
    public AudioClip prepmelee;
    public AudioClip coresound;
    public AudioClip shootsound1;
    public AudioClip shootsound2;
    public AudioClip wakelaugh1;
    public AudioClip wakelaugh2;
    public AudioClip idlelaugh1;
    public AudioClip idlelaugh2;

    public GhostAnchor Anchor;
    public Transform ShotLaunchPos;
    public Vector2[] ShotDirections;
    public Rigidbody2D ShotPrefab;
    public Vector2 InvisibilityDurationRange;
    public Collider2D[] Colliders;
    public SimpleParticleEmitter InvisiParticleEmitter;
    public LayerMask ChargeBlockMask;

    public string ShootAnimName = "Shoot";
    public string ChargeAnimName = "Charge";
    public string GhostToCoreAnimName = "GhostToCore";
    public string CoreToGhostAnimName = "CoreToGhost";
    public string GhostHurtAnimName = "Hurt";
	public string AppearAnimName = "ghost_appear_anim";
	public string DisappearAnimName = "ghost_disappear_anim";

	public NPCID.Affinity weakness_affinity;

	public float ChargeDeadlyRadius = 1f;

    private Rigidbody2D _rigidbody;

	/// <summary>
	/// Facing sign: 1 flips the sprite, and -1 (the start value) leaves it unflipped.
	/// </summary>
	private int _dir = -1;
	/// <summary>
	/// Charge heading picked by checkCharge: -1, 1, or 0 when no charge is possible.
	/// </summary>
	private int _chargeDir;
	/// <summary>
	/// True from the start of a shoot or charge until its completion callback; it freezes the
	/// action delay, blocks CanAct and pins the body to the anchor.
	/// </summary>
	private bool _attacking;
	private Timer _attackCooldown;
	private Timer _lightDamageCooldown;
	private Timer _coreRegenTimer;
	private Timer _passiveDelayTimer;
	private Timer _attackTimer;
	private Timer _invisibilityCooldown;
	private Timer _invisibilityTimer;
	private Timer _invisibilityGraceTimer;
	private Timer _invisParticleEmissionTimer;
	private int _shotCount;
	/// <summary>
	/// Fraction of passive regen carried between physics steps so slow rates still heal whole
	/// points.
	/// </summary>
	private float _regenSoFar;
	/// <summary>
	/// Threshold compared against Random.value in checkCharge, where a higher value means shooting
	/// is more likely. Each shot lowers it by 0.4 and each charge raises it by 0.4.
	/// </summary>
	private float _attackChoiceChance;
	private float _moveSpeed;
	private float cooldown_laugh;

	AudioSource _audioSource;

    const string HURT_PARAM = "hurt";
    const string ATTACKING_PARAM = "attacking";

    public  bool UseSpecialShot;
    public ProjectileLauncher SpecialShotLauncher;

    public CircleCollider2D DeadlyCollider;
    float _defaultDeadlyRadius;

    /// <summary>
    /// Starting at 1, the first pick is almost always a shot. The next shot leaves 0.6, then 0.2,
    /// and after that the value is negative, so every later pick tries to charge.
    /// </summary>
    const float DEFAULT_ATTACK_CHOICE_CHANCE = 1f, ATTACK_CHOICE_CHANCE_REDUCE = 0.4f;
    const float CHARGE_BUFFER = 0.15f;

    /// <summary>
    /// Action-choice values and state values are separate sets, so CHARGE and CORE both equal 3.
    /// Any test of CurrentActionState against CHARGE is therefore true in the CORE state.
    /// </summary>
    const int WANDER = 1, SHOOT = 2, CHARGE = 3;
    const int WISP = 0, GHOST = 1, INVISIBLE = 2, CORE = 3;

	public bool Invisible
	{
		get
		{
			// Stays true through the grace period after the ghost reappears, while its colliders
			// are still off.
			return _invisibilityTimer.IsRunning || _invisibilityGraceTimer.IsRunning;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		_rigidbody = GetComponent<Rigidbody2D>();
		_audioSource = GetComponent<AudioSource>();

		// complete() right after creation lets the first Completed check pass before any cooldown
		// has run; the same pattern is used below.
		_attackCooldown = new Timer(AttackCooldown, false, true);
		_attackCooldown.complete();

		_lightDamageCooldown = new Timer(LightDamageCooldown, false, true);
		_lightDamageCooldown.complete();

		_coreRegenTimer = new Timer(CoreRegenDuration, false, false, new Timer.TimerCallback(onRegen));

		_passiveDelayTimer = new Timer(PassiveRegenDelay, false, true);
		_passiveDelayTimer.complete();

		_attackTimer = new Timer(ShootingDuration, false, false, new Timer.TimerCallback(OnAttackComplete));

		_invisibilityCooldown = new Timer(InvisibilityCooldown, false, true);
		_invisibilityCooldown.complete();

		// The duration here is only a placeholder, because enterInvisiblePhase resets it to a
		// random value in InvisibilityDurationRange.
		_invisibilityTimer = new Timer(InvisibilityDurationRange.x, false, false, new Timer.TimerCallback(exitInvisiblePhase));

		_invisibilityGraceTimer = new Timer(InvisibilityGrace, false, false, new Timer.TimerCallback(invisibilityGraceComplete));

		_invisParticleEmissionTimer = new Timer(InvisiParticleEmissionTime, false, false, new Timer.TimerCallback(stopInvisiParticles));

		_attackChoiceChance = DEFAULT_ATTACK_CHOICE_CHANCE;

		_moveSpeed = MoveToAnchorSpeed;

        // Stored so OnChargeComplete and OnEnemyReset can shrink the deadly circle back after
        // ChargeBegin enlarges it.
        _defaultDeadlyRadius = DeadlyCollider.radius;

		// CORE gets no entries, so its choices fall through to base.ChooseAction. Only GHOST can
		// shoot or charge.
		AddAction(new DoActionDelegate(wanderAction), WISP, WANDER);
		AddAction(new DoActionDelegate(wanderAction), GHOST, WANDER);
		AddAction(new DoActionDelegate(shootAction), GHOST, SHOOT);
		AddAction(new DoActionDelegate(chargeAction), GHOST, CHARGE);
		AddAction(new DoActionDelegate(wanderAction), INVISIBLE, WANDER);
	}

	protected override void BecomeAware()
	{
		base.BecomeAware();

		enterGhostPhase();
	}

    protected override void BecomeUnaware()
    {
		base.BecomeUnaware();

        // Going unaware shows the core animation and sets invulnerability, but CurrentActionState
        // is left unchanged.
        _anim.Play(GhostToCoreAnimName);

        ActionDelay = 1f;
        Invulnerable = true;
    }

    protected override void FixedUpdate()
    {
		// Timers advance here before base.FixedUpdate, so callbacks such as OnAttackComplete fire
		// before the base logic runs this step.
		_attackTimer.update();
		_attackCooldown.update();
		_lightDamageCooldown.update();
		_coreRegenTimer.update();
		_passiveDelayTimer.update();
		_invisibilityTimer.update();
		_invisibilityCooldown.update();
		_invisibilityGraceTimer.update();
		_invisParticleEmissionTimer.update();

        base.FixedUpdate();

        if (cooldown_laugh > 0)
        {
            cooldown_laugh -= Time.fixedDeltaTime;
        }

		if (_npcid.life > 0)
		{
			if (_attacking)
			{
				// During an attack the anchor follows its shot or charge path, and the body copies
				// its world position exactly instead of easing toward it.
				transform.SetPosition2D(Anchor.transform.position);
			}
			else
			{
				if (Anchor.Wandering)
				{
					bool wasMoving = _moveSpeed > 0.001f;

					// Speed ramps up from 0 after an attack by MoveToAnchorAccel per second,
					// capped at MoveToAnchorSpeed. With the defaults, 5 * 0.02 adds 0.1 per 0.02 s
					// step.
					_moveSpeed = Mathf.Min(MoveToAnchorSpeed, _moveSpeed + MoveToAnchorAccel * Time.fixedDeltaTime);

					Vector2 anchorPos = Anchor.transform.localPosition;
					if (CurrentActionState == CORE)
					{
						// In CORE, the anchor offset is halved by default, which keeps the
						// weakened form nearer the parent origin.
						anchorPos *= CoreWanderMult;
					}

					var distToAnchor = Vector2.Distance(transform.localPosition, anchorPos);
					var plannedJumpDist = _moveSpeed * Time.fixedDeltaTime;

					// Snapping applies only once the ghost is already moving, so the first step
					// after a stop always goes through MoveTowards. The ghost then adopts the
					// anchor's travel direction rather than its own heading.
					if (wasMoving && distToAnchor < plannedJumpDist)
					{
                        faceDir(Anchor.TravelDirection);
						transform.SetLocalPosition2D(anchorPos);
					}
					else
					{
                        faceDir((int)Mathf.Sign(anchorPos.x - transform.localPosition.x));
                        transform.SetLocalPosition2D(Vector2.MoveTowards(transform.localPosition, anchorPos, plannedJumpDist));
					}
				}
			}

            if (CurrentActionState == GHOST && _passiveDelayTimer.Completed && _npcid.life < _npcid.maxlife)
            {
				// Example: at 40 per second with 0.02 s steps, each step adds 0.8. The first step
				// heals nothing, and the second reaches 1.6, heals 1 and carries 0.6.
				_regenSoFar += Time.fixedDeltaTime * PassiveRegenSpeed;
				int regenThisTurn = Mathf.FloorToInt(_regenSoFar);
				if (regenThisTurn > 0)
				{
					_regenSoFar -= regenThisTurn;
					// The += writes life first, and Min then clamps it to maxlife.
					_npcid.life = Mathf.Min(_npcid.maxlife, _npcid.life += regenThisTurn);
				}

			}
		}

	}

    protected override void OnEnemyReset(EventNotifier.Event e)
    {
		base.OnEnemyReset(e);

		Anchor.ResetAnchor();
		// Local origin is the point the anchor wanders around, so a reset puts the ghost back at
		// its spawn point.
		transform.SetLocalPosition2D(0, 0);
		_moveSpeed = MoveToAnchorSpeed;
		_spriteRenderer.enabled = true;
		enableColliders(true);
        stopInvisiParticles();

		_invisibilityCooldown.complete();
		_invisParticleEmissionTimer.Paused = true;
		_invisibilityGraceTimer.Paused = true;
		_invisibilityTimer.Paused = true;
		InvisiParticleEmitter.enabled = false;
		Anchor.Wandering = false;
		Invulnerable = false;

		_coreRegenTimer.Paused = true;
		_attackTimer.Paused = true;

		_attackCooldown.complete();

        _attacking = false;
        _regenSoFar = 0;
        _attackChoiceChance = DEFAULT_ATTACK_CHOICE_CHANCE;

        _passiveDelayTimer.complete();

        _lightDamageCooldown.complete();

        DeadlyCollider.tag = "Untagged";
        DeadlyCollider.radius = _defaultDeadlyRadius;
	}

    protected override void ChooseAction()
    {
		// Every fresh choice clears the invulnerability set by enterGhostPhase, BecomeUnaware or
		// enterCorePhase.
		Invulnerable = false;
        switch (CurrentActionState)
        {
            case GHOST:

                if (_attackCooldown.Completed)
                {
                    // When the cooldown is over, the ghost charges if checkCharge finds an open
                    // side next to the player and shoots otherwise. A failed charge check
                    // therefore still costs 0.4 of attack chance through shootAction.
                    _chargeDir = checkCharge();
                    if (_chargeDir != 0)
                    {
                        _actionChoice = CHARGE;
                        break;
                    }
                    else
                    {
                        _actionChoice = SHOOT;
                        break;
                    }
                }
                else
                {
                    _actionChoice = WANDER;
                }

                break;
            default:
                base.ChooseAction();
                break;
        }
    }

	protected override void UpdateActionDelay()
	{
		// While attacking, the action delay is held, so the next choice waits for the attack's
		// completion callback.
		if (!_attacking)
		{
			base.UpdateActionDelay();
		}
	}

	protected override bool CanAct()
	{
		return !_attacking && base.CanAct();
	}

	private void wanderAction()
	{
		Anchor.Wandering = true;

		ActionDelay = 0f;
	}

	private void shootAction()
	{
		faceTowardPlayer();
		_moveSpeed = 0f;
		_attackChoiceChance -= ATTACK_CHOICE_CHANCE_REDUCE;
		Anchor.Wandering = false;
		// The anchor is moved onto the ghost before its path starts, so pinning in FixedUpdate
		// causes no jump.
		Anchor.transform.SetLocalPosition2D(transform.localPosition);
		Anchor.StartShotPath(ShootingDuration, _dir);
		_shotCount = 0;
		_anim.SetBool(ATTACKING_PARAM, true);
		_attacking = true;
        _anim.Play(ShootAnimName);

		// The callback is reassigned on every attack because chargeAction points the same timer at
		// OnChargeComplete.
		_attackTimer.reset(ShootingDuration);
		_attackTimer.Callback = new Timer.TimerCallback(OnAttackComplete);
		_attackTimer.start();

		// The tiny delay means a choice is ready as soon as _attacking clears, but CanAct blocks
		// acting until then.
		ActionDelay = 0.005f;
	}

	private void chargeAction()
	{
		faceDir(_chargeDir);
		_moveSpeed = 0f;
		_attackChoiceChance += ATTACK_CHOICE_CHANCE_REDUCE;
		Anchor.Wandering = false;
		Anchor.transform.SetLocalPosition2D(transform.localPosition);
		// Particles spawn where the ghost vanishes, and _invisParticleEmissionTimer switches them
		// off after InvisiParticleEmissionTime.
		InvisiParticleEmitter.transform.SetPosition2D(transform.position);
		_invisParticleEmissionTimer.resetAndStart();
		InvisiParticleEmitter.enabled = true;

		_attacking = true;
		Invulnerable = true;
		_anim.Play(DisappearAnimName);
		_anim.SetBool(ATTACKING_PARAM, true);

		// The timer is set but stays paused until ChargeBegin starts the charge path.
		// OnChargeComplete therefore fires ChargeDuration plus 0.15 s after the charge begins (0.9
		// s with the defaults), not when this method runs.
		_attackTimer.reset(ChargeDuration + CHARGE_BUFFER);
		_attackTimer.Callback = new Timer.TimerCallback(OnChargeComplete);
		_attackTimer.Paused = true;

		ActionDelay = 0.05f;
	}

	protected override void ResetStun()
	{
		base.ResetStun();

		_anim.SetBool(HURT_PARAM, false);

		if (CurrentActionState == GHOST)
		{
			Anchor.Wandering = true;

			// Each stun recovery in GHOST has an InvisibilityChance roll to vanish, but only after
			// the invisibility cooldown has run out.
			if (_invisibilityCooldown.Completed && Random.value < InvisibilityChance)
			{
				enterInvisiblePhase();
			}
		}
	}

	protected override bool AdditionalTriggerReactions(GameObject target)
	{
		// Light damage is skipped in CORE, because CHARGE equals the CORE value. It is also
		// skipped while invulnerable, and at most once per LightDamageCooldown.
		if
        (
            _lightDamageCooldown.Completed &&
            CurrentActionState != CHARGE &&
            !Invulnerable
        )
        {
            var targetID = target.GetComponent<NPCID>();
			if (targetID != null && targetID.DamageAffinity == weakness_affinity)
			{
				_lightDamageCooldown.resetAndStart();
				_invincibility = 2f;
				// Each light hit adds 400 toward the stun threshold, so several hits may be needed
				// before a stun.
				_hurtThreshold += AuraHurtContribution;

				if (_npcid.life > 1)
				{
					// Damage is capped at life - 1. For example, at hero level 10 the raw amount
					// is 100 + 5 * 10 = 150, and with 120 life the call passes 119.
					_npcid.Damage(Mathf.Min(BaseLightDamage + LightDamageScale * GlobalStats.globstats.HeroStats.Level, _npcid.life - 1), target);
				}

				// Whatever Damage did, life at or below 1 is clamped to 1 and the ghost enters
				// CORE instead of dying.
				if (_npcid.life <= 1)
				{
					_npcid.life = 1;
					enterCorePhase();
				}
				else if (_hurtThreshold >= HitStunThreshold)
				{
                    _hurtThreshold = 0;
					stun(AuraStunTime, MinorHitStunActionDelay);
                    AddExplosionForce(_rigidbody, 1000f, target.transform.position, 500f);

					ActionDelay = 0.1f;

					_anim.SetBool(HURT_PARAM, true);

					if (CurrentActionState == GHOST)
					{
						if (_attacking)
						{
							// A running shot or charge is cut short: the timer is completed, the
							// animator flag is cleared and the anchor path is cancelled before the
							// hurt animation plays.
							_attackTimer.complete();
							_anim.SetBool(ATTACKING_PARAM, false);
							Anchor.CancelPath();
						}

						Anchor.Wandering = false;
						_anim.Play(GhostHurtAnimName);
                        hurt_sound();
                    }
				}

				_hitStunVisualizer.OnHitStun(PlayerReference.PipObject, true);
			}
		}

		return base.AdditionalTriggerReactions(target);
	}

	public override bool CanBeAttackedByTarget(GameObject target, float invincibility)
	{
		// These three checks pass only in state 3 (CORE). Outside the weakened form, hero attacks,
		// Pip and traps cannot hit.
		return base.CanBeAttackedByTarget(target, _invincibility) && CurrentActionState == CHARGE;
	}

	public override bool CanBeHitByPip(GameObject target)
	{
		return CurrentActionState == CHARGE && base.CanBeHitByPip(target);
	}

	public override bool CanBeHitByTrap(GameObject target, float invincibility)
	{
		return base.CanBeHitByTrap(target, _invincibility) && CurrentActionState == CHARGE;
	}

	protected override void HandleAttacked(Collider2D target, HeroAttackInterface heroAttack)
	{
		_hitStunVisualizer.OnHitStun(target.gameObject, true);
		// Passing maxlife means any hit that gets through the checks above deals a full bar of
		// damage.
		_npcid.Damage(_npcid.maxlife, target.gameObject);
	}

	public override void OnHitByTrap(GameObject trapObject)
	{
		_hitStunVisualizer.OnHitStun(trapObject, true);
		_npcid.Damage(_npcid.maxlife, trapObject);
	}

	public override void HitByThrowable(thrownitem throwable)
	{
        // Nada
    }

	public override void HitByPip(GameObject target)
	{
		// The test is true in CORE, since CHARGE and CORE share the value 3. Outside CORE, Pip
		// still reaches base.HitByPip when its current aura has Light affinity.
		bool inCoreMode = CurrentActionState == CHARGE;

		if (inCoreMode || PlayerReference.PipScript.CurrentAura.Affinity == NPCID.Affinity.Light)
		{
			if (!Invulnerable)
			{
				base.HitByPip(target);

				if (inCoreMode)
				{
					_npcid.Damage(_npcid.maxlife, target);
				}
			}
		}
	}

    protected override void OnHitByShockwave(int damage)
    {
        base.OnHitByShockwave(damage);

        _anim.SetBool(HURT_PARAM, true);
    }

    private void OnAttackComplete()
	{
		_attacking = false;
		_anim.SetBool(ATTACKING_PARAM, false);
		// Shots are followed by AttackCooldown (6.5 s by default) and charges by the longer
		// ChargeCooldown (9.5 s).
		_attackCooldown.reset(AttackCooldown);
		_attackCooldown.start();
	}

	private void OnChargeComplete()
	{
		_attacking = false;
		Invulnerable = false;
		_anim.SetBool(ATTACKING_PARAM, false);
		_attackCooldown.reset(ChargeCooldown);
		_attackCooldown.start();
        DeadlyCollider.radius = _defaultDeadlyRadius;
    }

	private void OnShoot()
	{
		var shotLocalPos = (Vector2)ShotLaunchPos.localPosition;
		// The launch point's x is mirrored to the facing side, whatever sign the transform was
		// authored with.
		shotLocalPos.x = Mathf.Abs(shotLocalPos.x) * _dir;

        if (!UseSpecialShot)
        {
            // Each call advances _shotCount, which resets in shootAction. Calls past the last
            // entry keep reusing the last direction.
            var shotDirection = ShotDirections[Mathf.Clamp(_shotCount, 0, ShotDirections.Length - 1)].normalized;
            ++_shotCount;

            shotDirection.x *= _dir;

            // The shot spawns ShotStartDist along its flight direction from the mirrored launch
            // point, so it starts clear of the body.
            var newShot = Instantiate(ShotPrefab, transform.position + (Vector3)shotLocalPos + (Vector3)(shotDirection * ShotStartDist), Quaternion.identity);
            newShot.velocity = shotDirection * ShotLaunchSpeed;
        }
        else
        {
            SpecialShotLauncher.LaunchVolley(transform.position + (Vector3)shotLocalPos);
        }
	}

	private void faceTowardPlayer()
	{
		faceDir((int)Mathf.Sign(PlayerReference.Transform.position.x - transform.position.x));
	}

    private void faceDir(int dir)
    {
        _dir = dir;
        // Only a facing of 1 flips the sprite, so the unflipped art corresponds to -1.
        _spriteRenderer.flipX = _dir == 1;
	}

	private void enterCorePhase()
	{
        // Removing the "deadly" tag that enterGhostPhase set changes how the core form's contact
        // collider is tagged.
        DeadlyCollider.tag = "Untagged";
        core_sound();
        _anim.Play(GhostToCoreAnimName);
		CurrentActionState = CORE;
		ActionDelay = 1f;
		Invulnerable = true;
		// When this timer ends, onRegen restores GHOST with full life unless a full-damage hit
		// lands first.
		_coreRegenTimer.resetAndStart();
		Anchor.CanWanderYOffset = false;
		Anchor.Wandering = true;
    }

    private void enterGhostPhase()
    {
		DeadlyCollider.tag = "deadly";
        _anim.Play(CoreToGhostAnimName);
		// The attack cooldown restarts on every return to GHOST, so a woken or regenerated ghost
		// wanders before it can attack.
		_attackCooldown.resetAndStart();
		CurrentActionState = GHOST;
		ActionDelay = Random.Range(0.7f, 1.3f);
		Invulnerable = true;
		Anchor.CanWanderYOffset = true;
		Anchor.Wandering = true;
		Anchor.SpeedMult = GhostSpeedMult;
    }

	private void enterInvisiblePhase()
	{
		// Colliders stay off until invisibilityGraceComplete, which runs InvisibilityGrace seconds
		// after the ghost reappears.
		enableColliders(false);

		CurrentActionState = INVISIBLE;
		ActionDelay = 0.2f;
		_invisibilityTimer.reset(Random.Range(InvisibilityDurationRange.x, InvisibilityDurationRange.y));
		_invisibilityTimer.start();
		InvisiParticleEmitter.transform.SetPosition2D(transform.position);
		_invisParticleEmissionTimer.resetAndStart();
		_anim.Play(DisappearAnimName);
		InvisiParticleEmitter.enabled = true;
	}

	private void exitInvisiblePhase()
	{
		_spriteRenderer.enabled = true;
		_anim.Play(AppearAnimName);
		// The ghost becomes visible and returns to GHOST here but stays intangible through the
		// grace timer, during which Invisible still reports true.
		CurrentActionState = GHOST;
		ActionDelay = 0.7f;
		_invisibilityGraceTimer.resetAndStart();
		InvisiParticleEmitter.transform.SetPosition2D(transform.position);
		_invisParticleEmissionTimer.resetAndStart();
		InvisiParticleEmitter.enabled = true;
	}

	private void DoneDisappearing()
	{
		if (_attacking)
		{
			// The anchor goes ChargeStartDist from the player on the side checkCharge cleared,
			// opposite the charge heading, so the charge runs through the player. For example,
			// with heading -1 and the player at x 10, the anchor goes to 14.
			Anchor.transform.SetPosition2D(_chargeDir * -1 * ChargeStartDist + PlayerReference.Transform.position.x, PlayerReference.Transform.position.y);
			_anim.SetBool(ATTACKING_PARAM, true);
			_anim.Play(AppearAnimName);
		}
		else
		{
			// Outside a charge, finishing the disappear animation hides the sprite.
			// exitInvisiblePhase or invisibilityGraceComplete shows it again.
			_spriteRenderer.enabled = false;
		}
	}

	private void ChargeBegin()
	{
        // The deadly circle grows only for the length of the charge, and OnChargeComplete restores
        // it.
        DeadlyCollider.radius = ChargeDeadlyRadius;

        Anchor.StartChargePath(ChargeDuration, _chargeDir);
		_attackTimer.start();
	}

	private void invisibilityGraceComplete()
	{
		_spriteRenderer.enabled = true;
		enableColliders(true);
		_invisibilityCooldown.resetAndStart();
	}

	private void enableColliders(bool enable)
	{
		for (int i = 0; i < Colliders.Length; ++i)
		{
			Colliders[i].enabled = enable;
		}
	}

	private void stopInvisiParticles()
	{
		InvisiParticleEmitter.enabled = false;
	}

	private void onRegen()
	{
		enterGhostPhase();
		_npcid.life = _npcid.maxlife;
	}

	private int checkCharge()
	{
		// The check fails, and a shot follows, with probability equal to _attackChoiceChance (or
		// near 1 when that value is at or above 1).
		if (Random.value < _attackChoiceChance)
		{
			return 0;
		}

		bool goRight = Random.value < 0.5f;
		var checkDir = goRight ? Vector2.right : Vector2.left;
		int chargeDir = goRight ? 1 : -1;

		// A side qualifies only if the start point is within 16 units of world x 0 and a ray from
		// the player toward that side hits nothing in ChargeBlockMask. For example, a player at x
		// 10 with the right side picked tests 14, which passes.
		if (Mathf.Abs(PlayerReference.Transform.position.x + chargeDir * ChargeStartDist) < 16f)
		{
			var blockHit = Physics2D.Raycast((Vector2)PlayerReference.Transform.position, checkDir, ChargeStartDist, ChargeBlockMask);
			if (blockHit.collider == null)
			{
				// The returned heading points back toward the player from the cleared side.
				return -chargeDir;
			}
		}

		// If the random side fails, the opposite side is tried once before giving up with 0.
		checkDir = goRight ? Vector2.left : Vector2.right;
		chargeDir = -chargeDir;

		if (Mathf.Abs(PlayerReference.Transform.position.x + chargeDir * ChargeStartDist) < 16f)
		{
			var blockHit = Physics2D.Raycast((Vector2)PlayerReference.Transform.position, checkDir, ChargeStartDist, ChargeBlockMask);
			if (blockHit.collider == null)
			{
				return -chargeDir;
			}
		}

		return 0;
	}

    public void hurt_sound()
    {
        _audioSource.pitch = Random.Range(0.7f, 1.0f);

        switch (Random.Range(0, 4))
        {
            case 0:
                // Hurt clips play at 0.4 (the ATTACK_CHOICE_CHANCE_REDUCE value) times the global
                // sfx volume.
                _audioSource.PlayOneShot(ghosthurt1, ATTACK_CHOICE_CHANCE_REDUCE * AudioSfxController.GetSfxVolume());
                break;
            case 1:
                _audioSource.PlayOneShot(ghosthurt2, ATTACK_CHOICE_CHANCE_REDUCE * AudioSfxController.GetSfxVolume());
                break;
            case 2:
                _audioSource.PlayOneShot(ghosthurt3, ATTACK_CHOICE_CHANCE_REDUCE * AudioSfxController.GetSfxVolume());
                break;
            case 3:
                _audioSource.PlayOneShot(ghosthurt4, ATTACK_CHOICE_CHANCE_REDUCE * AudioSfxController.GetSfxVolume());
                break;
        }

    }

    public void rage_sound()
    {
        _audioSource.pitch = Random.Range(0.5f, 0.9f);

        switch (Random.Range(0, 2))
        {
            case 0:
                _audioSource.PlayOneShot(ghostrage1, 0.7f * AudioSfxController.GetSfxVolume());
                break;
            case 1:
                _audioSource.PlayOneShot(ghostrage2, 0.7f * AudioSfxController.GetSfxVolume());
                break;
        }
    }
    
    public void transform_sound()
    {
        _audioSource.pitch = Random.Range(0.7f, 1.0f);
        AudioSfxController.PlayClipAtPoint(ghostrage1, new Vector3(transform.position.x, transform.position.y, transform.position.z), 0.75f, 1f);
    }
    public void prepmelee_sound()
    {
        _audioSource.pitch = Random.Range(0.7f, 0.9f);
        _audioSource.PlayOneShot(prepmelee, 0.7f* AudioSfxController.GetSfxVolume());
    }
    public void core_sound()
    {
        _audioSource.pitch = Random.Range(0.8f, 1f); ;
        _audioSource.PlayOneShot(coresound, 1f * AudioSfxController.GetSfxVolume());
    }
    public void invisible_sound()
    {
        _audioSource.pitch = Random.Range(0.9f, 1.1f);
        _audioSource.PlayOneShot(invisible, 0.45f * AudioSfxController.GetSfxVolume());
    }
    public void shoot_sound()
    {
        _audioSource.pitch = Random.Range(0.5f, 1.1f);

        switch (Random.Range(0, 2))
        {
            case 0:
                _audioSource.PlayOneShot(shootsound1, Random.Range(0.7f, 0.9f) * AudioSfxController.GetSfxVolume());
                break;
            case 1:
                _audioSource.PlayOneShot(shootsound2, Random.Range(0.7f, 0.9f) * AudioSfxController.GetSfxVolume());
                break;
        }
    }

    public void wakelaugh_sound()
    {
        _audioSource.pitch = Random.Range(0.8f, 1f); ;

        switch (Random.Range(0, 2))
        {
            case 0:
                _audioSource.PlayOneShot(wakelaugh1, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
                break;
            case 1:
                _audioSource.PlayOneShot(wakelaugh2, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
                break;
        }
    }

    public void idlelaugh_sound()
    {
        if (cooldown_laugh <= 0)
        {
            _audioSource.pitch = Random.Range(0.8f, 1f); ;

            // Only 2 of the 6 rolls play a clip, so about a third of the calls make a sound. The
            // cooldown is reset even when nothing plays.
            switch (Random.Range(0, 6))
            {
                case 0:
                    _audioSource.PlayOneShot(idlelaugh1, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
                    break;
                case 1:
                    _audioSource.PlayOneShot(idlelaugh2, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
                case 5:
                    break;
            }

            // Integer Random.Range excludes its maximum, so the cooldown is 2 or 3 seconds.
            cooldown_laugh = Random.Range(2, 4);
        }
    }
    public void start_ghost_particle()
    {
        // Like stop_ghost_particle, this moves the emitter to the ghost's current spot before
        // switching it, unlike stopInvisiParticles, which leaves it in place.
        InvisiParticleEmitter.transform.SetPosition2D(transform.position);
        InvisiParticleEmitter.enabled = true;
    }
    public void stop_ghost_particle()
    {
        InvisiParticleEmitter.transform.SetPosition2D(transform.position);
        InvisiParticleEmitter.enabled = false;
    }
}
