/*
 * Drives a multi-phase boss fight. Each time the base brain asks for an action, ChooseAction
 * either replays a queued combo action or lets BossStateHandler run the chooser registered for the
 * current phase, which writes an action id into _actionChoice. Action methods set movement,
 * animation and flags, and many leave the real work to OnJump, OnShoot, OnAttackFinished and
 * similar handlers that later clear those flags; UpdateActionDelay holds the next choice until
 * they do. Timers ticked in FixedUpdate drive the charge, air-shot volleys, jump invulnerability
 * and cooldowns, while hits pass through a shared blocking test and a block/hit counter that feeds
 * the jump-back decision.
 */
using UnityEngine;

public class NPCDrakeBossBrain : NPCBrain
{
	[Header("Action Params")]
	public float TargetDistToPlayer = 2f;
	/// <summary>
	/// shouldJumpBack returns false whenever the player is farther than this horizontally.
	/// </summary>
	public float JumpBackPlayerDist = 4f;
	public float JumpOverPlayerMinDist = 2f;
	/// <summary>
	/// With the defaults, chooseMidPhaseAction tests JUMP_FORWARD (beyond 10) before JUMP_ATTACK
	/// (beyond 9 and below 11), so a jump attack is only chosen from just over 9 up to 10.
	/// </summary>
	public float JumpTowardPlayerDist = 10f;
	public float JumpAttackPlayerDist = 11f;
	public float AvoidJumpTowardPlayerDist = 10f;
	/// <summary>
	/// In the avoid move step, distances beyond AvoidJumpTowardPlayerDist jump, distances beyond
	/// this walk, and anything closer advances the sequence to its attack step.
	/// </summary>
	public float AvoidWalkTowardDist = 7f;
	/// <summary>
	/// Room, measured from the drake to a JumpShootStartPos marker, that a side needs before the
	/// avoid attack step will jump toward that side.
	/// </summary>
	public float AvoidMinDistFromWallForAttack = 10f;
	public float MovementSpeed = 10f;
	public float MovementDecel = 0.8f;
	public float ChargeSpeed = 20f;
	public float ChargeDecel = 1f;
    public float JumpAttackCooldown = 10f;
    public float AvoidGroundShotCooldown = 6f;
    /// <summary>
    /// Base chances handed to shouldJumpBack by the intro chooser, by phases before
    /// JUMP_ATTACK_PHASE, and by later phases; LateJumpBackChance also bounds the raised chance
    /// there.
    /// </summary>
    public float IntroJumpBackChance = 0.5f;
    public float MidJumpBackChance = 0.25f;
    public float LateJumpBackChance = 0.75f;
	public float PipStunTime = 0.4f;
	public float HitStunDuration = 0.4f;
    public float StalactiteStunTime = 2f;
    public float ChargeStunTime = 1f;
    public float ChargeIntroDelay = 1f;
    public float AirDecel = 0.95f;
    public int ShockwaveDamage = 100;
    public float AirProjectileSpeed = 8f;
    public float FastMovementMultiplier = 2f;
    public float FastJumpShootMult = 1.5f;
    public float FastAirShotIntervalMult = 0.75f;
    public float FastJumpShotGravity = 0.5f;
    /// <summary>
    /// Block/hit count at which shouldJumpBack always returns true and block animations shrink to
    /// ShortBlockDuration; the Avoid value replaces it in avoid phases.
    /// </summary>
    public int MaxConsecutiveBlocks = 4;
    public int MaxConsecutiveBlocksAvoid = 6;
    public float BlockAnimDuration = 0.8f;
    public float ShortBlockDuration = 0.1f;
    public float BlockKnockback = 8f;
    public float BlockDecel = 0.4f;
    public float BlockEffectMinInterval = 0.2f;
    /// <summary>
    /// Force of the first ground shot's pushback; shootAction resets to it and OnShoot passes it
    /// through MathExtensions.Approach toward 0 with ShotPushbackReduce after every shot.
    /// </summary>
    public float ShotPushbackMax = 10f;
    public float ShotPushbackReduce = 3f;
    public float ShotPushbackRadius = 4f;
    public float JumpInvulnerableTime = 0.2f;
    public float AirShotInterval = 0.15f;
    public float AirShotDelay = 0.15f;
    /// <summary>
    /// Shots per jump-and-shoot volley; onAirShot pauses the looping timer once the count reaches
    /// it.
    /// </summary>
    public int NumAirShots = 4;
    public float JumpOverAirShotDelay = 0.2f;
    public float JumpAndShootCooldown = 10f;
    public float JumpAndShootAvoidCooldown = 8f;
    public float JumpShootGravity = 0.5f;
    public float JumpAttackGravity = 4f;
    public float JumpAttackDecel = 0.95f;
    public float FastAnimSpeedMult = 2f;
    public float JumpAttackDelay = 0.5f;
    public float ChargeImpactCameraShake = 3f;
    public float AirShotFlameLifespan = 7f;
    public float GroundShotFlameLifespan = 4f;
    /// <summary>
    /// For each jump power, x becomes _moveForward.speed (multiplied by facing) and y the starting
    /// vertical velocity in the matching jump method.
    /// </summary>
    public Vector2 JumpPower;
	public Vector2 AirAttackJumpPower;
	public Vector2 JumpOverPower;
	public Vector2 JumpBackPower;
    /// <summary>
    /// Indexed by shot number within a ground volley and clamped to the last entry; avoid phases
    /// pick the speed index at random instead.
    /// </summary>
    public float[] ProjectileSpeeds;
    public float[] ShotTurnDownDelays;
    public Vector2 AirShotPushback;
	public Vector2 FastAirShotPushback;
	public Vector2 SingleAirShotPushback;
	/// <summary>
	/// Read by index: the room checks treat [0] as lying left of the drake and [1] as right, and
	/// findClosestWall scans them in order.
	/// </summary>
	public Transform[] JumpShootStartPos;
	/// <summary>
	/// Multiplied by the distance to the nearest marker (at least 1) in prepareJumpAndShootJump,
	/// then clamped per axis.
	/// </summary>
	public Vector2 JumpShootPrepPowerPerDist;
	public Vector2 JumpShootJumpPower;
	public Vector2 ChargeStunKnockbackVelocity;
	public Vector2 TrapStunKnockbackVelocity;
	
	[Header("Anim Names")]
	public string AttackAnimName = "Attack";
	public string AirAttackAnimName = "AirAttack";
	public string ShootAnimName = "Shoot";
	public string AvoidShootAnimName = "AvoidShoot";
	public string AirShootAnimName = "AirShoot";
	public string ChargeAttackAnimName = "Charge";
	public string ChargeLoopAnimName = "ChargeLoop";
	public string AirStunnedAnimName = "AirStunned";
	public string BlockAnimName = "Block";
	public string JumpAnimName = "Jump";
	public string RainAnimName = "Rain";
	public string FastAnnounceAnimName = "Fast";

	public Rigidbody2D Projectile;
	public Transform ProjectileLaunchPosition;

	public PooledObject ChargeFlamePrefab;
	public Transform ChargeFlameSpawnPosition;
	public float ChargeFlameLifespan;
	public ProjectileSpawner RainSpawner;

	public BoxCollider2D DamageBox;
	/// <summary>
	/// onAttackHitbox indexes this with 0 to 5, so it needs six entries.
	/// </summary>
	public HitboxFrame[] DamageBoxFrames;

    public Cutscene_starter DeathCutscene;

	public AudioClip slash;
	public AudioClip jump;
	public AudioClip landing;
	public AudioClip shoot;
	public AudioClip flap;
	public AudioClip hurt;

    public new bool CanDestroyObstacles { get { return true; } }

    public const string DRAKE_BOSS_ID = "drakeboss";

    /// <summary>
    /// Invoked, when set, every time jumpForAirAttackAction starts.
    /// </summary>
    public delegate void OnDrakeActionDelegate();
    public OnDrakeActionDelegate JumpAttackCallback;

    protected override void Awake()
	{
		base.Awake();

		_projectileSpawns = new System.Collections.Generic.List<GameObject>();

		_audioSource = GetComponent<AudioSource>();

		// Built once and sent again on every charge crash.
		_shockwaveEvent = new RoomShockwaveEvent(ShockwaveDamage, gameObject);

		// Charge wind-up timer with chargeMovement as its callback, which starts the real charge
		// after ChargeIntroDelay.
		_chargeStartTimer = new Timer(ChargeIntroDelay, false, false, chargeMovement);
		_blockAnimTimer = new Timer(BlockAnimDuration, false, false, onBlockComplete);
		_blockEffectCooldown = new Timer(BlockEffectMinInterval, false, true);
		// Completed at creation so the first block can show its effect at once.
		_blockEffectCooldown.complete();
    	_jumpInvulnerableTimer = new Timer(JumpInvulnerableTime, false, false, onJumpInvulnerableDone);
        _airShotTimer = new Timer(AirShotInterval, true, false, onAirShot);

        // Cooldowns are completed at creation so their Completed checks pass before their first
        // use.
        _jumpAndShootCooldown = new Timer(JumpAndShootCooldown, false, true);
        _jumpAndShootCooldown.complete();

        _jumpAttackTimer = new Timer(JumpAttackDelay, false, false, onJumpAttack);

        _jumpAttackCooldown = new Timer(JumpAttackCooldown, false, true);
        _jumpAttackCooldown.complete();

        _groundShotCooldown = new Timer(AvoidGroundShotCooldown, false, true);
        _groundShotCooldown.complete();

		_stateHandler = GetComponent<BossStateHandler>();

		_rigidbody = GetComponent<Rigidbody2D>();

		_damageBoxNpcId = DamageBox.GetComponent<NPCID>();
		// Captured before onAttackHitbox overwrites them for frames 4 and 5, so the other frames
		// can put these values back.
		_attackPushMult = _damageBoxNpcId.pushmultiplier;
		_attackDamage = _damageBoxNpcId.attackpower;

		_shotPushback = ShotPushbackMax;

        // Baselines that landings, collisions and stuns restore after jumps change gravity or
        // drag.
        _defaultGravity = _rigidbody.gravityScale;
        _defaultDrag = _rigidbody.drag;

        ObjectPools.BringPoolToMax(ChargeFlamePrefab);

		// Each action is registered under one of the id constants below; choosers and combos refer
		// to actions only through these ids.
		AddAction(moveTowardPlayerAction, 1, MOVE_TOWARD_PLAYER);
		AddAction(attackAction, 1, ATTACK);
		AddAction(jumpTowardPlayerAction, 1, JUMP_FORWARD);
		AddAction(jumpForAirAttackAction, 1, JUMP_ATTACK);
		AddAction(jumpBackAndShootAction, 1, JUMP_BACK_AND_SHOOT);
		AddAction(shootAction, 1, SHOOT);
		AddAction(prepareJumpAndShootAction, 1, PREP_JUMP_AND_SHOOT);
		AddAction(jumpAndShootAction, 1, JUMP_AND_SHOOT);
		AddAction(jumpOverPlayerAction, 1, JUMP_OVER_PLAYER);
		AddAction(chargeAction, 1, CHARGE);
		AddAction(chargeComboStartAction, 1, CHARGE_COMBO_START);
		AddAction(waitAction, 1, WAIT);
        AddAction(fastAnnounceAction, 1, FAST_ANNOUNCE);
        AddAction(rainAction, 1, RAIN);

		// Each phase is registered with its id, the shared enterPhase, a chooser and a life value
		// from LifeAtPercent, running from -1 for the first phase down to 27 percent; ids 4 and 8
		// are the avoid phases, and 8 is also FAST_MOVEMENT_PHASE.
		_stateHandler.AddState(1, enterPhase, chooseIntroPhaseAction, -1);
		_stateHandler.AddState(2, enterPhase, chooseMidPhaseAction, _npcid.LifeAtPercent(95));
		_stateHandler.AddState(3, enterPhase, chooseMidPhaseAction, _npcid.LifeAtPercent(85));
		_stateHandler.AddState(AVOID_PHASE_1, enterPhase, chooseAvoidPhaseAction, _npcid.LifeAtPercent(70));
		_stateHandler.AddState(JUMP_ATTACK_PHASE, enterPhase, chooseMidPhaseAction, _npcid.LifeAtPercent(60));
		_stateHandler.AddState(ATTACK_COMBO_PHASE, enterPhase, chooseMidPhaseAction, _npcid.LifeAtPercent(50));
		_stateHandler.AddState(CHARGE_ADDITIONAL_PHASE, enterPhase, chooseMidPhaseAction, _npcid.LifeAtPercent(43));
		_stateHandler.AddState(FAST_MOVEMENT_PHASE, enterPhase, chooseFastPhaseAction, _npcid.LifeAtPercent(33));
		_stateHandler.AddState(9, enterPhase, chooseRainPhaseAction, _npcid.LifeAtPercent(27));
	}
	
	/// <summary>
	/// Runs for every phase: resets the wait counter and sets the animator speed parameter, which
	/// phases 8 and 9 raise to FastAnimSpeedMult. Avoid phases also cancel pending work, make
	/// jump-and-shoot and jump attack available at once, restart the ground-shot cooldown, drop any
	/// stun, rewind the avoid sequence and turn invulnerable; clearing _hasAnnouncedFastMode forces
	/// FAST_ANNOUNCE next, and OnAnnounceComplete lifts the invulnerability.
	/// </summary>
	void enterPhase()
	{
		_actionsSinceWaitOrWalk = 0;

		_anim.SetFloat(ANIM_SPEED_PARAM, _stateHandler.CurrentState >= FAST_MOVEMENT_PHASE ? FastAnimSpeedMult : 1f);

		if (_stateHandler.CurrentState == AVOID_PHASE_1 || _stateHandler.CurrentState == AVOID_PHASE_2)
		{
			_jumpAndShootCooldown.complete();
			_jumpAttackCooldown.complete();
            _groundShotCooldown.resetAndStart();
            
			interruptActions();
			_avoidPhaseSequence = 0;
			ActionDelay = 0.1f;
			_stunTimer = 0f;
			ResetStun();
			_hitStunVisualizer.CancelStunStars();

            Invulnerable = true;
            _hasAnnouncedFastMode = false;
		}
	}

	protected override void ChooseAction() 
	{
        // Cleared before every choice; attackAction and shootAction turn it back on for their
        // opening frames.
        _attackBlocking = false;

		// A queued combo action beats the phase chooser and is consumed here, so it runs exactly
		// once.
		if (_comboAction > 0)
		{
			_actionChoice = _comboAction;
			_comboAction = 0;
		}
		else
		{
			_stateHandler.ChooseAction();
        }

        updateWaitCounter();
	}

	void chooseIntroPhaseAction()
	{
		// The order of tests sets priority: jump back after blocks or hits, close the gap, shoot
		// at a grounded player more than 1.5 units above, else melee.
		float distFromPlayer = Mathf.Abs(PlayerReference.Transform.position.x - transform.position.x);

		if (shouldJumpBack(distFromPlayer, IntroJumpBackChance))
			_actionChoice = JUMP_BACK_AND_SHOOT;
		else if (distFromPlayer > TargetDistToPlayer)
			_actionChoice = MOVE_TOWARD_PLAYER;
		else if (PlayerReference.Transform.position.y - transform.position.y > 1.5f && PlayerReference.PlayerScript.grounded)
			_actionChoice = SHOOT;
		else
			_actionChoice = ATTACK;
	}

	void chooseMidPhaseAction()
	{
		float distFromPlayer = Mathf.Abs(PlayerReference.Transform.position.x - transform.position.x);

		// Preparing a jump-and-shoot comes right after the jump-back roll, ahead of every distance
		// test, whenever its cooldown has finished.
		if (shouldJumpBack(distFromPlayer, _stateHandler.CurrentState < JUMP_ATTACK_PHASE ? MidJumpBackChance : LateJumpBackChance))
			_actionChoice = JUMP_BACK_AND_SHOOT;
        else if (_jumpAndShootCooldown.Completed)
			_actionChoice = PREP_JUMP_AND_SHOOT;
		else if (distFromPlayer > JumpTowardPlayerDist)
			_actionChoice = JUMP_FORWARD;
		else if (_stateHandler.CurrentState >= JUMP_ATTACK_PHASE && distFromPlayer > JumpAttackPlayerDist - 2f && distFromPlayer < JumpAttackPlayerDist && _jumpAttackCooldown.Completed)
			_actionChoice = JUMP_ATTACK;
		else if (distFromPlayer > TargetDistToPlayer)
			_actionChoice = MOVE_TOWARD_PLAYER;
		else if (PlayerReference.Transform.position.y - transform.position.y > 1.5f && PlayerReference.PlayerScript.grounded)
			_actionChoice = SHOOT;
		else
			_actionChoice = ATTACK;
    }

  	void chooseAvoidPhaseAction()
	{
        // Right after entering an avoid phase the first choice is always the announcement.
        if (!_hasAnnouncedFastMode)
        {
            _actionChoice = FAST_ANNOUNCE;
            return;
        }

		// 0 matches no registered action id; it stays 0 when the move step has already closed in
		// and only advances the sequence.
		_actionChoice = 0;

		float playerX = PlayerReference.Transform.position.x;
		float ourX = transform.position.x;

		float distFromPlayer = Mathf.Abs(playerX - ourX);

		bool hasLeftWallSpace = false;
		bool hasRightWallSpace = false;

		// _avoidPhaseSequence walks 0 move, 1 attack, 2 wait, 3 move, 4 attack, 5 wait, 6
		// jump-and-shoot, then wraps to 0.
		switch (_avoidPhaseSequence)
		{
			case AVOID_MOVE_TOWARD_1:
			case AVOID_MOVE_TOWARD_2:
				if (shouldJumpBack(distFromPlayer, _stateHandler.CurrentState < JUMP_ATTACK_PHASE ? MidJumpBackChance : LateJumpBackChance))
				{
					_actionChoice = JUMP_BACK_AND_SHOOT;
					// A jump back stands in for this cycle's attack, so the sequence skips two
					// steps to the following wait slot.
					incrementAvoidPhaseSequence(2);
				}
				else if (distFromPlayer > AvoidJumpTowardPlayerDist)
					_actionChoice = JUMP_FORWARD;
				else if (distFromPlayer > AvoidWalkTowardDist)
					_actionChoice = MOVE_TOWARD_PLAYER;
				else
				{
					incrementAvoidPhaseSequence();
					break;
				}
				break;
			case AVOID_ATTACK_1:
			case AVOID_ATTACK_2:
				if (shouldJumpBack(distFromPlayer, _stateHandler.CurrentState < JUMP_ATTACK_PHASE ? MidJumpBackChance : LateJumpBackChance))
					_actionChoice = JUMP_BACK_AND_SHOOT;
				else
				{
					// The flags are relative to the player: "left" is room from the drake to the
					// marker on the side away from the player, "right" to the marker on the
					// player's side. Example: player at -5, drake at 0, markers at -20 and 20 give
					// left 20 and right 20, both above the default 10.
					if (playerX < ourX)
					{
						hasLeftWallSpace = JumpShootStartPos[1].position.x - ourX > AvoidMinDistFromWallForAttack;
						hasRightWallSpace = ourX - JumpShootStartPos[0].position.x > AvoidMinDistFromWallForAttack;
					}
					else
					{
						hasLeftWallSpace = ourX - JumpShootStartPos[0].position.x > AvoidMinDistFromWallForAttack;
						hasRightWallSpace = JumpShootStartPos[1].position.x - ourX > AvoidMinDistFromWallForAttack;
					}

					if (hasLeftWallSpace && hasRightWallSpace)
						_actionChoice = Random.value < (_avoidPhaseSequence == 1 ? 0.5f : BURN_INTERVAL) || distFromPlayer < JumpOverPlayerMinDist ? JUMP_BACK_AND_SHOOT : JUMP_OVER_PLAYER;
					else if (hasLeftWallSpace)
						_actionChoice = JUMP_BACK_AND_SHOOT;
					else if (hasRightWallSpace)
						_actionChoice = JUMP_OVER_PLAYER;
					else
						_actionChoice = SHOOT;
                }

                incrementAvoidPhaseSequence();
                break;
			case AVOID_WAIT_1:
			case AVOID_WAIT_2:
				// Here a jump-back roll becomes jump-and-shoot preparation and moves two steps:
				// from 2 to 4, or from 5 past the jump-shoot slot back to 0.
				if (shouldJumpBack(distFromPlayer, _stateHandler.CurrentState < JUMP_ATTACK_PHASE ? MidJumpBackChance : LateJumpBackChance))
				{
					_actionChoice = PREP_JUMP_AND_SHOOT;
					incrementAvoidPhaseSequence(2);
				}
				else
				{
                    _actionChoice = WAIT;
					incrementAvoidPhaseSequence();
                }
				break;
			case AVOID_JUMP_SHOOT:
				_actionChoice = PREP_JUMP_AND_SHOOT;
                incrementAvoidPhaseSequence();
				break;
		}
	}

	/// <summary>
	/// Advances one step at a time and wraps past AVOID_MAX_SEQUENCE. Example: from 5 with amt 2,
	/// it goes to 6, then 7 wraps to 0.
	/// </summary>
	void incrementAvoidPhaseSequence(int amt = 1)
	{
		for (int i = 0; i < amt; i++)
		{
			_avoidPhaseSequence++;

			if (_avoidPhaseSequence > AVOID_MAX_SEQUENCE)
				_avoidPhaseSequence = 0;
		}
	}

    /// <summary>
    /// Phase 8 is also AVOID_PHASE_2, so once announced it runs the avoid sequence.
    /// </summary>
    void chooseFastPhaseAction()
    {
        if (!_hasAnnouncedFastMode)
        {
            _actionChoice = FAST_ANNOUNCE;
            return;
        }

        chooseAvoidPhaseAction();
    }

    /// <summary>
    /// _raining is set by rainAction and never cleared in this class, so RAIN is chosen once and
    /// phase 9 then uses the mid-phase chooser.
    /// </summary>
    void chooseRainPhaseAction()
    {
        if (!_raining)
        {
            _actionChoice = RAIN;
            return;
        }

        chooseMidPhaseAction();
    }

    protected override void UpdateActionDelay()
	{
		// The base delay update only runs while no attack, jump wind-up, charge, charge intro,
		// rain cast or announcement is in progress, so the next choice waits for their handlers to
		// clear these flags.
		if (!_attacking && !_preparingJump && !_charging && !_chargeStartTimer.IsRunning && !_spawningRain && !_announcing)
			base.UpdateActionDelay();
    }

    protected override bool CanAct()
    {
        // No new action starts while a block animation is playing.
        return base.CanAct() && !_blockAnimTimer.IsRunning;
    }

    protected override void FixedUpdate()
	{
        // Timers tick before base.FixedUpdate, so their callbacks' changes are in place for this
        // step's base logic.
        _chargeStartTimer.update();
		_blockAnimTimer.update();
        _blockEffectCooldown.update();

        // Paused during the jump wind-up, so JumpInvulnerableTime counts from takeoff, when OnJump
        // clears _preparingJump.
        if (!_preparingJump)
		    _jumpInvulnerableTimer.update();
            
        _airShotTimer.update();

        _jumpAndShootCooldown.update();

        _jumpAttackTimer.update();
        _jumpAttackCooldown.update();

        _groundShotCooldown.update();

        base.FixedUpdate();

		if (_npcid.life <= 0)
			return;

		// Turns off a damage box left active after an attack was interrupted, since
		// interruptActions clears _attacking without touching the box.
		if (!_attacking && DamageBox.gameObject.activeInHierarchy)
			DamageBox.gameObject.SetActive(false);

        // Set by chargeCrashStun; re-applies its knockback speed and deceleration on the step
        // after the crash.
        if (_justCrashed)
        {
            _justCrashed = false;
            _moveForward.speed = -ChargeStunKnockbackVelocity.x;
            _moveForward.deceleration = 0.95f;
        }

		// Once landed with nothing else holding them, movement deceleration, gravity and drag go
		// back to their defaults.
		if (_jumpInvulnerableTimer.Completed && _moveForward.grounded && !_preparingJump && !_attacking && !_charging && !_blockAnimTimer.IsRunning)
		{
			_moveForward.deceleration = MovementDecel;
            _rigidbody.gravityScale = _defaultGravity;
            _rigidbody.drag = _defaultDrag;
		}

		// A charge that runs into something either ends in a crash stun or, with a combo queued by
		// chargeComboStartAction, turns straight into that combo.
		if (_charging && _lookForward.Blocked)
		{
			if (_comboAction > 0)
			{
				faceTowardPlayer();
				// interruptActions clears _comboAction, so the queued action is saved and put
				// back; the short delay lets ChooseAction pick it up almost at once.
				int action = _comboAction;
				interruptActions();
				_comboAction = action;
				_anim.Play(BlockAnimName);
                _moveForward.deceleration = MovementDecel;
                ActionDelay = 0.05f;
                return;
            }

            // Crash feedback: the shared shockwave event and a camera shake, then the stun.
            GlobalEvents.SendEvent(_shockwaveEvent);
			CameraShakeHelpers.ShakeWithImpact(Camera.main, ChargeImpactCameraShake);

			chargeCrashStun();
		}
	}

	/// <summary>
	/// Speed scales with distance. Example with defaults: 16 units away gives 16 / 8 = 2, so speed
	/// 20; 40 units away clamps to 2.5, so 25; phases 8 and up double it.
	/// </summary>
	void moveTowardPlayerAction()
	{
		float distFromPlayer = Mathf.Abs(PlayerReference.Transform.position.x - transform.position.x);
		faceTowardPlayer();
		_moveForward.speed = MovementSpeed * Mathf.Clamp(distFromPlayer / 8f, BURN_INTERVAL, 2.5f);
		if (_stateHandler.CurrentState >= FAST_MOVEMENT_PHASE)
			_moveForward.speed *= FastMovementMultiplier;
		_moveForward.deceleration = MovementDecel;
		ActionDelay = 0.1f;
	}
	
	/// <summary>
	/// _attackBlocking lets the drake still block during the opening of the swing until
	/// OnAttackStopBlocking; the 0.5 s delay only counts after _attacking clears.
	/// </summary>
	void attackAction()
	{
		faceTowardPlayer();
		_timesBlockedOrBeenHitStunned = 0;
		_moveForward.deceleration = .3f;
		_anim.Play(AttackAnimName);
		_attacking = true;
		_attackComboing = false;
		_attackBlocking = true;
		ActionDelay = 0.5f;
	}

	/// <summary>
	/// Only sets up the jump; the motion happens in jumpBackAndShootJump when OnJump fires, and
	/// invulnerability lasts JumpInvulnerableTime from takeoff.
	/// </summary>
	void jumpBackAndShootAction()
	{
		faceTowardPlayer();
		_timesBlockedOrBeenHitStunned = 0;
		Invulnerable = true;
		_jumpInvulnerableTimer.resetAndStart();
		_jumpAction = jumpBackAndShootJump;
		_preparingJump = true;
		_anim.Play(JumpAnimName);
		ActionDelay = .2f;
	}

	void shootAction()
	{
        faceTowardPlayer();
		_timesBlockedOrBeenHitStunned = 0;
		_numShots = 0;
		_moveForward.deceleration = .3f;
        _groundShotCooldown.resetAndStart();
        // Phases 4 and 8 use the avoid shooting animation.
        bool isAvoidShot = (_stateHandler.CurrentState == AVOID_PHASE_1 || _stateHandler.CurrentState == AVOID_PHASE_2);
		_anim.Play(isAvoidShot ? AvoidShootAnimName : ShootAnimName);
        // Each ground volley starts from full pushback.
        _shotPushback = ShotPushbackMax;
		_attacking = true;
		_attackBlocking = true;
        _attackComboing = false;
		ActionDelay = 0.5f;
	}

	/// <summary>
	/// Unlike the other jumps it doesn't turn invulnerable, and it shares the jump-attack cooldown.
	/// </summary>
	void jumpOverPlayerAction()
	{
        faceTowardPlayer();
        _jumpAttackCooldown.resetAndStart();
        _timesBlockedOrBeenHitStunned = 0;
		_jumpAction = jumpOverPlayerJump;
		_preparingJump = true;
		_anim.Play(JumpAnimName);
		ActionDelay = 0.5f;
	}

	/// <summary>
	/// Near its closest marker (within 1 unit) it skips the repositioning jump and starts the
	/// follow-up at once; otherwise it jumps toward the marker and prepareJumpAndShootJump queues
	/// the follow-up as a combo.
	/// </summary>
	void prepareJumpAndShootAction()
	{
        float ourDist;
        Transform wall = findClosestWall(out ourDist);

		if (ourDist < 1f)
		{
			// Phases 3, 5 and 6 charge; phases 7 and up pick a charge combo or jump-and-shoot at
			// even odds; phases 1, 2 and 4 go straight to jump-and-shoot.
			if (_stateHandler.CurrentState >= CHARGE_ONLY_PHASE && _stateHandler.CurrentState < CHARGE_ADDITIONAL_PHASE
                    && _stateHandler.CurrentState != AVOID_PHASE_1)
			{
				chargeAction();
			}
            else if (_stateHandler.CurrentState >= CHARGE_ADDITIONAL_PHASE)
            {
                if (Random.value < 0.5f)
                    chargeComboStartAction();
                else
                    jumpAndShootAction();
            }
			else
			{
				jumpAndShootAction();
			}
        }
        else
        {
            _timesBlockedOrBeenHitStunned = 0;
            Invulnerable = true;
            _jumpInvulnerableTimer.resetAndStart();
            _jumpAction = prepareJumpAndShootJump;
            _preparingJump = true;
            _anim.Play(JumpAnimName);
            // A short delay so the follow-up combo, queued at takeoff, comes quickly.
            ActionDelay = 0.075f;
        }
	}

	void jumpAndShootAction()
	{
        _timesBlockedOrBeenHitStunned = 0;
        Invulnerable = true;
		_jumpInvulnerableTimer.resetAndStart();
		_jumpAction = jumpAndShootJump;
		_preparingJump = true;
		_anim.Play(JumpAnimName);
        ActionDelay = 0.35f;
	}
	
	/// <summary>
	/// Creeps forward at 3 during the wind-up; chargeMovement then switches to ChargeSpeed. Melee
	/// and pips can't hit while _charging, and OnHurtThresholdBroken is ignored during the wind-up.
	/// </summary>
	void chargeAction()
	{
		faceTowardPlayer();
		_timesBlockedOrBeenHitStunned = 0;
		_attacking = true;
		_anim.Play(ChargeAttackAnimName);
		_chargeStartTimer.resetAndStart();
		_moveForward.speed = 3f;
		_moveForward.deceleration = MovementDecel;
		ActionDelay = 0.2f;
	}

	/// <summary>
	/// Same wind-up as chargeAction, but queues JUMP_AND_SHOOT, which FixedUpdate turns to when the
	/// charge is blocked instead of crashing.
	/// </summary>
	void chargeComboStartAction()
	{
		faceTowardPlayer();
		_timesBlockedOrBeenHitStunned = 0;
		_attacking = true;
		_anim.Play(ChargeAttackAnimName);
		_chargeStartTimer.resetAndStart();
		_moveForward.speed = 3f;
		_moveForward.deceleration = MovementDecel;
		_comboAction = JUMP_AND_SHOOT;
		ActionDelay = 0.2f;
	}

	void jumpForAirAttackAction()
	{
		faceTowardPlayer();
		_timesBlockedOrBeenHitStunned = 0;
        _jumpAttackCooldown.resetAndStart();
        _jumpAction = jumpForAirAttackJump;
		_preparingJump = true;
		_anim.Play(JumpAnimName);
        // A one-second delay covers the wind-up, the jump and the mid-air attack that
        // _jumpAttackTimer starts.
        ActionDelay = 1;

        if (JumpAttackCallback != null)
            JumpAttackCallback.Invoke();
    }

	void jumpTowardPlayerAction()
	{
		faceTowardPlayer();
		_timesBlockedOrBeenHitStunned = 0;
		_jumpAction = jumpTowardPlayerJump;
		_preparingJump = true;
		_anim.Play(JumpAnimName);
        ActionDelay = 0.25f;
    }

    /// <summary>
    /// Invulnerable until OnAnnounceComplete; setting _hasAnnouncedFastMode here stops the choosers
    /// repeating the announcement.
    /// </summary>
    void fastAnnounceAction()
    {
        faceTowardPlayer();
        _timesBlockedOrBeenHitStunned = 0;
        Invulnerable = true;
        _hasAnnouncedFastMode = true;
        _announcing = true;
        _anim.Play(FastAnnounceAnimName);
        ActionDelay = 0.9f;
    }

    /// <summary>
    /// Invulnerable until OnSpawnRain, which also starts the spawner.
    /// </summary>
    void rainAction()
    {
        faceTowardPlayer();
        _timesBlockedOrBeenHitStunned = 0;
        Invulnerable = true;
        _raining = true;
        _spawningRain = true;
        _anim.Play(RainAnimName);
        ActionDelay = 0.9f;
    }

    void waitAction()
	{
		faceTowardPlayer();
		_moveForward.speed = 0f;
		_moveForward.deceleration = 0f;
		// Phase 8 waits 0.5 s; every other phase waits BURN_INTERVAL.
		ActionDelay = _stateHandler.CurrentState == FAST_MOVEMENT_PHASE ? 0.5f : BURN_INTERVAL;
	}

	/// <summary>
	/// Unlike OnAttacked, a blocked throwable doesn't add to the block/hit counter and also
	/// requires that the drake isn't charging. The throwable is tagged and marked whether or not
	/// the hit landed.
	/// </summary>
	public override void HitByThrowable(thrownitem throwable)
	{
		if (!Invulnerable)
		{
			if (isBlocking() && _blockEffectCooldown.Completed && !_charging)
			{
				_hitStunVisualizer.OnBlock(throwable.gameObject);
				_moveForward.speed = -BlockKnockback;
				_moveForward.deceleration = BlockDecel;
				_blockEffectCooldown.resetAndStart();

				if (!_attacking)
				{
					// Faces along the sign of player x minus throwable x.
					_moveForward.dir = Mathf.RoundToInt(Mathf.Sign(PlayerReference.Transform.position.x - throwable.transform.position.x));
					_anim.SetBool(ANIM_BLOCKING_PARAM, true);
                    int maxBlocks = (_stateHandler.CurrentState == AVOID_PHASE_1 || _stateHandler.CurrentState == AVOID_PHASE_2) ? MaxConsecutiveBlocksAvoid : MaxConsecutiveBlocks;
					// Once the counter reaches the phase's block limit, blocks last
					// ShortBlockDuration so the drake can act again sooner.
					_blockAnimTimer.reset(_timesBlockedOrBeenHitStunned >= maxBlocks ? ShortBlockDuration : BlockAnimDuration);
					_blockAnimTimer.start();
					_anim.Play(BlockAnimName);
				}
			}
			else
			{
				_hitStunVisualizer.OnHitStun(throwable.gameObject);
			}
		}

		throwable.tag = "finished";
		throwable.timerattacktag = FAST_ANNOUNCE;
	}

	/// <summary>
	/// A trap clears any invulnerability except during the rain cast or the announcement, so
	/// stalactites can land during jump invulnerability.
	/// </summary>
	public override void OnHitByTrap(GameObject trapObject)
	{
        if (Invulnerable && !_spawningRain && !_announcing)
            Invulnerable = false;

		base.OnHitByTrap(trapObject);

		if (!Invulnerable)
		{
			OnHurtSFX();
			_anim.Play(AirStunnedAnimName);
			_anim.SetBool(ANIM_HURT_PARAM, true);
			stun(StalactiteStunTime, MinorHitStunActionDelay);
			// Knocked back against its facing with TrapStunKnockbackVelocity; speed is negative
			// for the same reason.
			_moveForward.rigi.velocity = new Vector2(TrapStunKnockbackVelocity.x * -_moveForward.dir, TrapStunKnockbackVelocity.y);
			_moveForward.speed = -TrapStunKnockbackVelocity.x;
			_moveForward.deceleration = AirDecel;
            _rigidbody.gravityScale = _defaultGravity;
			interruptActions();
			_hitStunVisualizer.ShowStunStars(_stunTimer);
            FallingStalactite stalactite = trapObject.GetComponentInParent<FallingStalactite>();
			if (stalactite != null)
				stalactite.DestroyStalactite();
			
            // Lifted 0.1 upward, as the jump methods do before going airborne.
            transform.SetY(transform.position.y + 0.1f);

            ActionDelay = 0.4f;
		}
	}

	public override bool CanBeHitByPip(GameObject target)
	{
		return !_charging && base.CanBeHitByPip(target);
	}

	public override void HitByPip(GameObject target)
	{
		// _pipRecovery is set on every pip hit, even while invulnerable.
		_pipRecovery = 0.7f;

		float pipHitStunDuration = 0f;

		if (!Invulnerable)
		{
			_anim.Play(PipStunAnimName);
			_anim.SetBool(ANIM_HURT_PARAM, true);
			pipHitStunDuration = PipStunTime;
			// Never shortens a running stun. Example: 1.0 s left stays 1.0; 0.2 s left becomes
			// PipStunTime, 0.4 by default.
			stun(_stunTimer < PipStunTime ? PipStunTime : _stunTimer, MinorHitStunActionDelay);
			interruptActions();
            transform.SetPosition2D(transform.position.x, transform.position.y + 0.01f);
        }

		_hitStunVisualizer.OnHitByPip(pipHitStunDuration);
	}

    protected override void OnHitByShockwave(int damage)
    {
        base.OnHitByShockwave(damage);

        _anim.SetBool(ANIM_HURT_PARAM, true);
    }

    /// <summary>
    /// A stun reset also clears the block/hit counter and the hurt animation flag.
    /// </summary>
    protected override void ResetStun()
	{
		base.ResetStun();
        _timesBlockedOrBeenHitStunned = 0;
        _anim.SetBool(ANIM_HURT_PARAM, false);
	}

	public override bool CanBeAttackedByTarget(GameObject target, float invincibility)
	{
		return !_charging && base.CanBeAttackedByTarget(target, invincibility);
	}

	/// <summary>
	/// Blocked hits inside the BlockEffectMinInterval window (0.2 s by default) are absorbed with
	/// no knockback and don't count.
	/// </summary>
	public override void OnAttacked(Collider2D target)
	{
		if (isBlocking())
		{
			if (_blockEffectCooldown.Completed)
			{
				_timesBlockedOrBeenHitStunned++;
				_hitStunVisualizer.OnBlock(target.gameObject);
				_moveForward.speed = -BlockKnockback;
				_moveForward.deceleration = BlockDecel;
				_blockEffectCooldown.resetAndStart();

                // When blocking during an attack or a jump wind-up, only the knockback applies and
                // the current animation keeps playing.
                if (!_attacking && !_preparingJump)
                {
                    faceTowardPlayer();
                    _anim.SetBool(ANIM_BLOCKING_PARAM, true);
                    int maxBlocks = (_stateHandler.CurrentState == AVOID_PHASE_1 || _stateHandler.CurrentState == AVOID_PHASE_2) ? MaxConsecutiveBlocksAvoid : MaxConsecutiveBlocks;
                    _blockAnimTimer.reset(_timesBlockedOrBeenHitStunned >= maxBlocks ? ShortBlockDuration : BlockAnimDuration);
                    _blockAnimTimer.start();
                    _anim.Play(BlockAnimName);
                }
            }
		}
		else
			base.OnAttacked(target);
    }

    protected override void HandleAttacked(Collider2D target, HeroAttackInterface heroAttack)
    {
        base.HandleAttacked(target, heroAttack);

        if (!Invulnerable)
            _timesBlockedOrBeenHitStunned += Random.Range(1, 3);
    }

	protected override void OnHurtThresholdBroken(Collider2D target, HeroAttackInterface heroAttack)
	{
		// Hits during the charge wind-up don't break into a stun.
		if (_chargeStartTimer.IsRunning)
			return;

        int dir = _moveForward.dir;
        
        base.OnHurtThresholdBroken(target, heroAttack);

		_anim.SetBool(ANIM_HURT_PARAM, true);
		interruptActions();

        // If base flipped the facing during the stun, restoring dir and negating speed keeps the
        // same world velocity. Example: dir 1 flipped to -1 with speed 5 moves at -5; dir 1 with
        // speed -5 still moves at -5.
        if (_npcid.state == State.stun && dir != _moveForward.dir)
        {
            _moveForward.dir = dir;
            _moveForward.speed = -_moveForward.speed;
        }

        // The stun lasts at least HitStunDuration.
        if (_stunTimer < HitStunDuration)
			_stunTimer = HitStunDuration;

		_npcid.state = State.stun;
    }

    protected override void ApplyDeath()
	{
        // Rain stops before base death handling runs; then a screen flash and the death cutscene
        // follow.
        RainSpawner.StopSpawning();

		base.ApplyDeath();
        
        GlobalEvents.SendEvent(new flashEvent());
        DeathCutscene.StartManually();
    }

	void OnAttackFinished()
	{
        DamageBox.gameObject.SetActive(false);
		// From ATTACK_COMBO_PHASE on, finishes alternate: the first sets _attackComboing and keeps
		// _attacking, the second clears both, so each attack plays twice. Earlier phases end after
		// one.
		if (_stateHandler.CurrentState >= ATTACK_COMBO_PHASE)
			_attackComboing = !_attackComboing;

        _anim.SetBool(ANIM_COMBO_PARAM, _attackComboing);

		if (!_attackComboing)
        {
            _attacking = false;
        }
	}

    void OnAirAttackFinished()
    {
        // Undoes the JumpAttackGravity set when the air attack started.
        _rigidbody.gravityScale = _defaultGravity;

        DamageBox.gameObject.SetActive(false);
        _attacking = false;
    }

	void OnAttackStopBlocking()
	{
		_attackBlocking = false;
	}

	/// <summary>
	/// Fixed-index wrappers so each hitbox frame has its own parameterless method.
	/// </summary>
	void OnAttackHitbox0() { onAttackHitbox(0); }
	void OnAttackHitbox1() { onAttackHitbox(1); }
	void OnAttackHitbox2() { onAttackHitbox(2); }
	void OnAttackHitbox3() { onAttackHitbox(3); }
	void OnAttackHitbox4() { onAttackHitbox(4); }
	void OnAttackHitbox5() { onAttackHitbox(5); }

	void OnEmptyHitbox()
	{
		DamageBox.gameObject.SetActive(false);
	}

    void OnShoot()
	{
		// Mirrors the launch point to the facing side before spawning.
		ProjectileLaunchPosition.SetLocalX(Mathf.Abs(ProjectileLaunchPosition.localPosition.x) * _moveForward.dir);
		Rigidbody2D instance = Instantiate(Projectile, ProjectileLaunchPosition.position, Quaternion.identity);
		instance.transform.SetScaleX(_moveForward.dir);
		_projectileSpawns.Add(instance.gameObject);

		// Drops entries whose objects have already been destroyed.
		for (int i = _projectileSpawns.Count - 1; i >= 0; i--)
		{
			if (_projectileSpawns[i] == null)
				_projectileSpawns.RemoveAt(i);
		}

		// Avoid phases use Random.Range(0, Length - 1), which excludes the last entry when there
		// is more than one; otherwise the shot count picks the speed. Example: three speeds and a
		// fifth shot (_numShots 4) clamp to index 2.
		float speed = ProjectileSpeeds[Mathf.Clamp(
            (_stateHandler.CurrentState == AVOID_PHASE_1 || _stateHandler.CurrentState == AVOID_PHASE_2) ? Random.Range(0, ProjectileSpeeds.Length - 1) : _numShots, 
            0, ProjectileSpeeds.Length - 1)];
		instance.velocity = new Vector2(speed * _moveForward.dir, 0f);

		ProjectileExplodeOnHit explode = instance.GetComponent<ProjectileExplodeOnHit>();
		explode.SpawnLeftovers = true;
        explode.LeftoverLifespan = GroundShotFlameLifespan;
        explode.ObjectRemovedCallback = onProjectileDestroyed;
		explode.LeftoversCreatedCallback = onLeftoverCreated;
		explode.LeftoverRemovedCallback = onLeftoverDestroyed;

		ProjectileTurnDownwards turnDown = instance.GetComponent<ProjectileTurnDownwards>();
		turnDown.enabled = true;
		// The turn-down delay follows the shot number, clamped to the last entry.
		turnDown.Delay = ShotTurnDownDelays[Mathf.Clamp(_numShots, 0, ShotTurnDownDelays.Length - 1)];

		// The explosion point sits 3 units ahead of the drake and 0.2 below, so the force pushes
		// it backward.
		Vector3 pos = transform.position;
		pos.x += _moveForward.dir * 3f;
		pos.y -= .2f;

        _numShots++;

		AddExplosionForce(_rigidbody, _shotPushback, pos, ShotPushbackRadius);
        _shotPushback = MathExtensions.Approach(_shotPushback, 0f, ShotPushbackReduce);
    }

	/// <summary>
	/// These callbacks keep _projectileSpawns in step with projectiles and the flame leftovers they
	/// create.
	/// </summary>
	void onProjectileDestroyed(GameObject go)
	{
		_projectileSpawns.Remove(go);
	}

	void onLeftoverCreated(GameObject go)
	{
		_projectileSpawns.Add(go);

		for (int i = _projectileSpawns.Count - 1; i >= 0; i--)
		{
			if (_projectileSpawns[i] == null)
				_projectileSpawns.RemoveAt(i);
		}
	}

	void onLeftoverDestroyed(LifespanLimiter lifespan)
	{
		_projectileSpawns.Remove(lifespan.gameObject);
	}

	/// <summary>
	/// Fires straight down with turn-down off; leftovers last AirShotFlameLifespan.
	/// </summary>
	void OnAirShoot()
	{
		ProjectileLaunchPosition.SetLocalX(Mathf.Abs(ProjectileLaunchPosition.localPosition.x) * _moveForward.dir);
		Rigidbody2D instance = Instantiate(Projectile, ProjectileLaunchPosition.position, Quaternion.identity);
		instance.transform.SetScaleX(1f);
		instance.transform.Rotate(0f, 0f, -90f);
		instance.velocity = new Vector2(0f, -AirProjectileSpeed);

		ProjectileExplodeOnHit explode = instance.GetComponent<ProjectileExplodeOnHit>();
		explode.SpawnLeftovers = true;
		explode.LeftoverLifespan = AirShotFlameLifespan;
		
		instance.GetComponent<ProjectileTurnDownwards>().enabled = false;

        Vector2 pushback;
		if (_singleAirShot)
		{
			pushback = SingleAirShotPushback;
		}
		else
		{
			pushback = _stateHandler.CurrentState >= FAST_MOVEMENT_PHASE ? FastAirShotPushback : AirShotPushback;

			// Once the volley count is reached the upward push drops to 60 percent.
			if (_numShots >= NumAirShots)
				pushback.y *= 0.6f;
		}

		// Pushback x adds to forward speed and pushback y to the current vertical velocity.
		_moveForward.speed += pushback.x;
		_rigidbody.velocity = new Vector2(_moveForward.speed * _moveForward.dir, _rigidbody.velocity.y + pushback.y);
	}

	void OnShootFinished()
	{
		_attacking = false;
	}

	/// <summary>
	/// _jumpAction must already be set by the action that played the jump animation.
	/// </summary>
	void OnJump() 
	{
		_preparingJump = false;
		_jumpAction();
	}

	/// <summary>
	/// Flames come from the pool filled in Awake; the spawn point is mirrored to the facing side
	/// first.
	/// </summary>
	void OnChargeFlame()
	{
        ChargeFlameSpawnPosition.SetLocalX(Mathf.Abs(ChargeFlameSpawnPosition.localPosition.x) * _moveForward.dir);
        Component go = ChargeFlamePrefab.Retain();
		go.transform.SetPosition2D(ChargeFlameSpawnPosition.position);
		go.GetComponent<LifespanLimiter>().SetLifespan(ChargeFlameLifespan);
	}

    void OnSpawnRain()
    {
        _spawningRain = false;
        Invulnerable = false;
        RainSpawner.StartSpawning();
    }

    void OnAnnounceComplete()
    {
        _announcing = false;
        Invulnerable = false;
    }

	/// <summary>
	/// Phases before 5 and avoid phases always follow with a shot; later phases pick shot or jump
	/// attack at even odds, as Random.Range(0, 2) yields 0 or 1.
	/// </summary>
	void jumpBackAndShootJump()
	{
		_moveForward.speed = JumpBackPower.x;
		_moveForward.deceleration = AirDecel;
		_moveForward.rigi.velocity = new Vector2(_moveForward.speed * _moveForward.dir, JumpBackPower.y);
        transform.SetY(transform.position.y + 0.1f);
        _moveForward.grounded = false;

        if (_stateHandler.CurrentState < JUMP_ATTACK_PHASE || _stateHandler.CurrentState == AVOID_PHASE_1 || _stateHandler.CurrentState == AVOID_PHASE_2)
            _comboAction = SHOOT;
        else
            _comboAction = Random.Range(0, 2) == 0 ? SHOOT : JUMP_ATTACK;
	}

	/// <summary>
	/// Takeoff power grows with distance to the nearest marker. Example: a per-distance power of
	/// (2, 1) at 10 units gives (20, 10), inside the clamps of 5 to 80 and 4 to 30.
	/// </summary>
	void prepareJumpAndShootJump()
	{
        float ourDist;
        Transform wall = findClosestWall(out ourDist);

        Vector2 shootPower = JumpShootPrepPowerPerDist;
        shootPower *= Mathf.Max(ourDist, 1);

        // Faces away from the marker and uses negative speed, so the drake jumps backward toward
        // the marker.
        _moveForward.dir = wall.transform.position.x <= transform.position.x ? 1 : -1;
        _moveForward.speed = -Mathf.Clamp(shootPower.x, 5, 80);
		_moveForward.deceleration = .95f;
        _moveForward.rigi.velocity = new Vector2(_moveForward.speed * _moveForward.dir, Mathf.Clamp(shootPower.y, 4, 30));
		transform.SetY(transform.position.y + 0.1f);
		_moveForward.grounded = false;
        ActionDelay = 0.2f;

        // The follow-up choice uses the same phase table as prepareJumpAndShootAction.
        if (_stateHandler.CurrentState >= CHARGE_ONLY_PHASE && _stateHandler.CurrentState < CHARGE_ADDITIONAL_PHASE
                && _stateHandler.CurrentState != AVOID_PHASE_1)
        {
            _comboAction = CHARGE;
        }
        else if (_stateHandler.CurrentState >= CHARGE_ADDITIONAL_PHASE)
        {
            _comboAction = Random.value < 0.5f ? CHARGE_COMBO_START : JUMP_AND_SHOOT;
        }
        else
        {
            _comboAction = JUMP_AND_SHOOT;
        }
    }

	void jumpAndShootJump()
	{
		float shootDelay = AirShotDelay;

		_moveForward.speed = JumpShootJumpPower.x;
		_moveForward.deceleration = 1f;
        _rigidbody.gravityScale = JumpShootGravity;
        _rigidbody.drag = .05f;

        // Phases 8 and up fly faster and fire sooner. Example with defaults: speed times 1.5,
        // first shot after 0.15 × 0.75 = 0.1125 s, gravity 0.5.
        if (_stateHandler.CurrentState >= FAST_MOVEMENT_PHASE)
        {
            _moveForward.speed *= FastJumpShootMult;
            shootDelay *= FastAirShotIntervalMult;
            _rigidbody.gravityScale = FastJumpShotGravity;
        }

        // Always flies toward world x = 0.
        _moveForward.dir = transform.position.x < 0f ? 1 : -1;
        _moveForward.rigi.velocity = new Vector2(_moveForward.speed * _moveForward.dir, JumpShootJumpPower.y);
		transform.SetY(transform.position.y + 0.1f);
		_moveForward.grounded = false;
		_numShots = 0;
        _singleAirShot = false;
		_airShotTimer.reset(shootDelay);
		_airShotTimer.start();
        // Starting a volley restarts the jump-and-shoot cooldown (shorter in avoid phases).
        resetJumpShootCooldown();

        // From phase 7, except the avoid phases, the volley is followed by a charge.
        if (_stateHandler.CurrentState >= CHARGE_ADDITIONAL_PHASE && _stateHandler.CurrentState != AVOID_PHASE_1 
            && _stateHandler.CurrentState != AVOID_PHASE_2)
        {
            _comboAction = CHARGE;
        }
	}

	void jumpForAirAttackJump()
	{
		_moveForward.speed = AirAttackJumpPower.x;
		_moveForward.deceleration = AirDecel;
        _rigidbody.drag = .01f;
        _rigidbody.gravityScale = JumpAttackGravity;

        _moveForward.rigi.velocity = new Vector2(_moveForward.speed * _moveForward.dir, AirAttackJumpPower.y);
		transform.SetY(transform.position.y + 0.1f);
		_moveForward.grounded = false;
        // The air attack itself starts in onJumpAttack after JumpAttackDelay.
        _jumpAttackTimer.resetAndStart();
    }

	void jumpTowardPlayerJump()
	{
        _moveForward.speed = JumpPower.x;
		_moveForward.deceleration = AirDecel;
        _rigidbody.drag = .01f;
        _rigidbody.gravityScale = JumpAttackGravity;
        _moveForward.rigi.velocity = new Vector2(_moveForward.speed * _moveForward.dir, JumpPower.y);
		transform.SetY(transform.position.y + 0.1f);
		_moveForward.grounded = false;
	}

	/// <summary>
	/// Sets up a single mid-air shot after JumpOverAirShotDelay.
	/// </summary>
	void jumpOverPlayerJump()
	{
		_moveForward.speed = JumpOverPower.x;
		_moveForward.deceleration = AirDecel;
		_moveForward.rigi.velocity = new Vector2(_moveForward.speed * _moveForward.dir, JumpOverPower.y);
		transform.SetY(transform.position.y + 0.1f);
		_moveForward.grounded = false;
		_numShots = 0;
        _singleAirShot = true;
        _rigidbody.gravityScale = JumpAttackGravity;
        _rigidbody.drag = .01f;
		_airShotTimer.reset(JumpOverAirShotDelay);
		_airShotTimer.start();
    }

	/// <summary>
	/// Runs on each tick of the looping air-shot timer: counts the shot, then either pauses the
	/// timer or sets the next interval. Example: in phases 8 and up, 0.15 × 0.75 = 0.1125 s.
	/// </summary>
	void onAirShot()
	{
		_anim.Play(AirShootAnimName);
		_numShots++;

		if (_numShots >= NumAirShots || _singleAirShot)
			_airShotTimer.Paused = true;
		else
		{
			float timerLength = AirShotInterval;
			if (_stateHandler.CurrentState >= FAST_MOVEMENT_PHASE)
				timerLength *= FastAirShotIntervalMult;
			_airShotTimer.reset(timerLength);
		}
	}

	void faceTowardPlayer()
	{
		// Mathf.Sign returns 1 for 0, so a player at the same x counts as to the right.
		_moveForward.dir = Mathf.RoundToInt(Mathf.Sign(PlayerReference.Transform.position.x - transform.position.x));
	}

	bool isBlocking()
	{
		// Blocking needs no active stun, no attack past its blocking window, no invulnerability
		// and being on the ground.
		return _stunTimer <= 0f && (!_attacking || _attackBlocking) && !Invulnerable && _moveForward.grounded;
	}

    void chargeCrashStun()
    {
        _charging = false;
        _attacking = false;
        Invulnerable = false;

        // Knocked back opposite the facing; speed is stored as negative so forward movement keeps
        // the same backward push.
        _rigidbody.velocity = new Vector2(ChargeStunKnockbackVelocity.x * -_moveForward.dir, ChargeStunKnockbackVelocity.y);
        _rigidbody.gravityScale = FastJumpShotGravity;

        _moveForward.speed = -ChargeStunKnockbackVelocity.x;
        _moveForward.deceleration = .95f;

        // A small nudge up and back so the drake clears the obstacle it hit.
        transform.SetPosition2D(transform.position.x + _moveForward.dir * Mathf.Sign(ChargeStunKnockbackVelocity.x) * 0.15f, transform.position.y + 0.15f);
        
        _anim.Play(AirStunnedAnimName);
        _anim.SetBool(ANIM_HURT_PARAM, true);
        stun(ChargeStunTime, MinorHitStunActionDelay);
        _hitStunVisualizer.ShowStunStars(_stunTimer);

        ActionDelay = 0.25f;

        _justCrashed = true;
    }

    /// <summary>
    /// Timer callback that ends the wind-up and starts the real charge.
    /// </summary>
    void chargeMovement()
	{
		_charging = true;
		_anim.Play(ChargeLoopAnimName);
		_moveForward.speed = ChargeSpeed;
		_moveForward.deceleration = ChargeDecel;
        resetJumpShootCooldown();
    }

    void onBlockComplete()
    {
		// Completing the effect cooldown here lets the next hit after a block show its effect at
		// once.
		_blockEffectCooldown.complete();
		_anim.SetBool(ANIM_BLOCKING_PARAM, false);
    }

    void onAttackHitbox(int hitboxFrame)
    {
        // Frames 4 and 5 use the drake's own push and attack power; other frames use the values
        // captured in Awake.
        if (hitboxFrame == 5 || hitboxFrame == 4)
        {
            _damageBoxNpcId.pushmultiplier = _npcid.pushmultiplier;
            _damageBoxNpcId.attackpower = _npcid.attackpower;
        }
        else
        {
            _damageBoxNpcId.pushmultiplier = _attackPushMult;
            _damageBoxNpcId.attackpower = _attackDamage;
        }

        DamageBox.gameObject.SetActive(true);
        HitboxFrame frm = DamageBoxFrames[hitboxFrame];
        // Frame offsets are mirrored by facing.
        DamageBox.transform.SetLocalPosition2D(frm.Offset.x * _moveForward.dir, frm.Offset.y);
        DamageBox.size = frm.Size;
    }

    void onJumpInvulnerableDone()
    {
		Invulnerable = false;
    }

    void onJumpAttack()
    {
        faceTowardPlayer();
        _timesBlockedOrBeenHitStunned = 0;
        _moveForward.deceleration = JumpAttackDecel;
        _rigidbody.gravityScale = JumpAttackGravity;
        _anim.Play(AirAttackAnimName);
        _attacking = true;
        _attackComboing = false;
        ActionDelay = 0.3f;
    }

    /// <summary>
    /// Picks the first marker closer to the drake than to the player. ourDist keeps the last
    /// measured distance, so if no marker qualifies it returns null with the distance to the final
    /// marker.
    /// </summary>
    Transform findClosestWall(out float ourDist)
    {
        Transform wall = null;

        ourDist = 0f;
        for (int i = 0; i < JumpShootStartPos.Length; i++)
        {
            Transform startPos = JumpShootStartPos[i];
            ourDist = Mathf.Abs(transform.position.x - startPos.position.x);
            float playerDist = Mathf.Abs(PlayerReference.Transform.position.x - startPos.position.x);
            if (ourDist < playerDist)
            {
                wall = startPos;
                break;
            }
        }

        return wall;
    }

    /// <summary>
    /// Clears every in-progress flag and any queued combo; callers that need the combo save and
    /// restore it.
    /// </summary>
    void interruptActions()
	{
        _actionsSinceWaitOrWalk = 0;
		_attacking = false;
		_attackComboing = false;
		_attackBlocking = false;
		_airShotTimer.Paused = true;
		_preparingJump = false;
		_jumpInvulnerableTimer.complete();
		_charging = false;
		_comboAction = 0;
        _announcing = false;
        _spawningRain = false;
    }

    bool shouldJumpBack(float dist, float jumpBackChance)
	{
		// With no blocks or hits counted, or the player beyond JumpBackPlayerDist, it never jumps
		// back.
		if (_timesBlockedOrBeenHitStunned <= 0 || dist > JumpBackPlayerDist)
			return false;

        bool isAvoidPhase = (_stateHandler.CurrentState == AVOID_PHASE_1 || _stateHandler.CurrentState == AVOID_PHASE_2);

        int maxBlocks = isAvoidPhase ? MaxConsecutiveBlocksAvoid : MaxConsecutiveBlocks;
        if (_timesBlockedOrBeenHitStunned >= maxBlocks)
			return true;

        // Avoid phases only jump back at the block limit, never by chance.
        if (isAvoidPhase)
            return false;

        float chance = jumpBackChance;
        // With the default limit of 4, RoundToInt(4.5 / 2) = 2, so from two blocks the chance
        // rises by 0.1 with a floor of 0.4. Example: mid chance 0.25 becomes 0.35, raised to 0.4;
        // intro 0.5 becomes 0.6.
        if (_timesBlockedOrBeenHitStunned >= Mathf.RoundToInt((MaxConsecutiveBlocks + 0.5f) / 2f))
            chance = Mathf.Clamp(chance + 0.1f, .4f, Mathf.Max(LateJumpBackChance, BURN_INTERVAL));
        
		return Random.value < chance;
	}

	void resetJumpShootCooldown()
	{
        // Avoid phases use the shorter JumpAndShootAvoidCooldown.
        _jumpAndShootCooldown.reset(_stateHandler.CurrentState == AVOID_PHASE_1 || _stateHandler.CurrentState == AVOID_PHASE_2 
            ? JumpAndShootAvoidCooldown : JumpAndShootCooldown);
        _jumpAndShootCooldown.start();
    }

    void updateWaitCounter()
    {
        // Moves, jumps toward the player, jump-and-shoot, charge, wait and announce reset the
        // counter; every other choice adds one.
        switch (_actionChoice)
        {
            case MOVE_TOWARD_PLAYER:
            case JUMP_FORWARD:
            case JUMP_AND_SHOOT:
            case CHARGE:
            case WAIT:
            case FAST_ANNOUNCE:
                _actionsSinceWaitOrWalk = 0;
                break;
            default:
                _actionsSinceWaitOrWalk++;
                break;
        }
    }

    protected override void OnCollisionEnter2D(Collision2D collision)
    {
        base.OnCollisionEnter2D(collision);

        onCollision(collision);
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        onCollision(collision);
    }

    void onCollision(Collision2D collision)
    {
        // Hitting a layer-8 object while airborne, above y = -5 and after jump invulnerability,
        // stops horizontal motion, restores defaults and starts a small downward velocity.
        if (!_moveForward.grounded && collision.gameObject.layer == 8 && transform.position.y > -5f
                && _jumpInvulnerableTimer.Completed)
        {
            _moveForward.speed = 0f;
            _moveForward.deceleration = MovementDecel;
            _rigidbody.drag = _defaultDrag;
            _rigidbody.gravityScale = _defaultGravity;
            _rigidbody.velocity = new Vector2(0f, -_defaultGravity);
        }
    }

	void OnSlashSFX()
	{
		// Each sound randomizes pitch a little and scales volume by the global SFX volume.
		_audioSource.pitch = BURN_INTERVAL + Random.Range(0f, 0.2f);
		_audioSource.PlayOneShot(slash, 0.62f * AudioSfxController.GetSfxVolume());
	}

	void OnLandingSFX()
	{
		_audioSource.pitch = 0.4f + Random.Range(0f, 0.2f);
		_audioSource.PlayOneShot(landing, 0.9f * AudioSfxController.GetSfxVolume());
	}

	void OnJumpSFX()
	{
		_audioSource.pitch = 0.7f + Random.Range(0f, 0.2f);
		_audioSource.PlayOneShot(jump, 1f * AudioSfxController.GetSfxVolume());
	}

	void OnShootSFX()
	{
		_audioSource.pitch = 0.9f + Random.Range(0f, 0.3f);
		_audioSource.PlayOneShot(shoot, Random.Range(0.5f, 0.6f) * AudioSfxController.GetSfxVolume());
	}

    void OnJumpFlapSFX()
    {
        _audioSource.pitch = 0.9f + Random.Range(0f, 0.3f);
        _audioSource.PlayOneShot(flap, Random.Range(0.5f, 0.6f) * AudioSfxController.GetSfxVolume());
    }

    void OnHurtSFX()
	{
		_audioSource.pitch = 0.55f + Random.Range(0f, 0.25f);
		_audioSource.PlayOneShot(hurt, Random.Range(0.9f, 0.99f) * AudioSfxController.GetSfxVolume());
    }

    private AudioSource _audioSource;
	private BossStateHandler _stateHandler;
	private Rigidbody2D _rigidbody;

	/// <summary>
	/// Set while an attack, shot or charge is in progress; cleared by the finish handlers, crash
	/// stun and interruptActions.
	/// </summary>
	private bool _attacking;
	private bool _charging;
    private bool _attackComboing;
	private bool _attackBlocking;
	/// <summary>
	/// Raised by counted blocks and hits; drives shouldJumpBack and short block durations, and is
	/// cleared by each new action and by ResetStun.
	/// </summary>
	private int _timesBlockedOrBeenHitStunned;
	private int _comboAction; // if > 0, chosen as the next action
    
	private RoomShockwaveEvent _shockwaveEvent;
	private Timer _chargeStartTimer;
	private Timer _blockAnimTimer;
	private Timer _blockEffectCooldown;
	private NPCID _damageBoxNpcId;
	private float _attackPushMult;
	private int _attackDamage;
	/// <summary>
	/// Current ground-shot pushback force, lowered per shot.
	/// </summary>
	private float _shotPushback;
    private Timer _jumpInvulnerableTimer;
    private Timer _airShotTimer;
    private int _numShots;
    private Timer _jumpAndShootCooldown;
    private float _defaultGravity;
    private float _defaultDrag;
    /// <summary>
    /// The jump motion OnJump runs, chosen by the action that started the wind-up.
    /// </summary>
    private DoActionDelegate _jumpAction;
    private bool _preparingJump;
    private Timer _jumpAttackTimer;
    private Timer _jumpAttackCooldown;
    private Timer _groundShotCooldown;
    private bool _raining;
    private bool _spawningRain;
    private bool _announcing;
    private int _actionsSinceWaitOrWalk;
    private bool _hasAnnouncedFastMode;
    private bool _singleAirShot;
    /// <summary>
    /// Current step of the avoid sequence; see the step constants below.
    /// </summary>
    private int _avoidPhaseSequence;
    private System.Collections.Generic.List<GameObject> _projectileSpawns;
    private bool _justCrashed;

	private const string ANIM_HURT_PARAM = "hurt";
    private const string ANIM_COMBO_PARAM = "comboing";
    private const string ANIM_BLOCKING_PARAM = "blocking";
    private const string ANIM_SPEED_PARAM = "anim_speed";

    /// <summary>
    /// Avoid sequence steps; incrementAvoidPhaseSequence wraps after AVOID_MAX_SEQUENCE.
    /// </summary>
    private const int AVOID_MOVE_TOWARD_1 = 0;
    private const int AVOID_ATTACK_1 = 1;
    private const int AVOID_WAIT_1 = 2;
    private const int AVOID_MOVE_TOWARD_2 = 3;
    private const int AVOID_ATTACK_2 = 4;
    private const int AVOID_WAIT_2 = 5;
    private const int AVOID_JUMP_SHOOT = 6;
    private const int AVOID_MAX_SEQUENCE = 6;

    /// <summary>
    /// Action ids registered in Awake; 0 matches none of them.
    /// </summary>
    private const int MOVE_TOWARD_PLAYER = 1;
    private const int ATTACK = 2;
    private const int JUMP_FORWARD = 3;
    private const int JUMP_ATTACK = 4;
    private const int JUMP_BACK_AND_SHOOT = 5;
    private const int SHOOT = 6;
    private const int PREP_JUMP_AND_SHOOT = 7;
    private const int JUMP_AND_SHOOT = 8;
    private const int JUMP_OVER_PLAYER = 9;
    private const int CHARGE = 10;
    private const int CHARGE_COMBO_START = 11;
    private const int WAIT = 12;
    private const int FAST_ANNOUNCE = 13;
    private const int RAIN = 14;

    /// <summary>
    /// Phase ids as registered in Awake; AVOID_PHASE_2 and FAST_MOVEMENT_PHASE are both 8, so every
    /// avoid-phase check also matches the fast phase.
    /// </summary>
    private const int CHARGE_ONLY_PHASE = 3;
    private const int AVOID_PHASE_1 = 4;
    private const int JUMP_ATTACK_PHASE = 5;
    private const int ATTACK_COMBO_PHASE = 6;
    private const int CHARGE_ADDITIONAL_PHASE = 7;
    private const int FAST_MOVEMENT_PHASE = 8;
    private const int AVOID_PHASE_2 = 8;
}
