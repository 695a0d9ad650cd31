/*
 * Drives the hero character each physics step: walking with an acceleration ramp and speed caps,
 * buffered jumps, dropping through one-way platforms, sidesteps, water effects, hurt and stun
 * states, and charging and throwing inventory items with a preview line of the throw. FixedUpdate
 * is the hub. It ticks the timers, charges and releases throws, and picks between a stepped
 * simulation (updateTrajectory) and a ThrowTracer path that returns through tracerThrowComplete.
 * It then resolves state, jump, gravity and velocity clamps before adding the horizontal force.
 * Awake must run first: it caches components, builds the timers and subscribes to global events,
 * or destroys itself when a player reference already exists. Save-data awareness lengthens the
 * preview, light range and invincibility and shortens stun times.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// Single hero component. Pausing through IPausable stops all of FixedUpdate except the animator
/// parameter sync.
/// </summary>
public class player : MonoBehaviour, IPausable
{
    public float speed = 10;
    public float SpeedWhileAiming = 5;
    public float jumpspeed = 50;
    public float gravityScale = 8;
    public float headColGravityScale = 2;
    public float gravityScaleFastFall = 16;
    public float Gravity_submerged_multiplier = 0.55f;
    public float airspeedmultiplier = 0.1f;
    /// <summary>
    /// The x value is the normal horizontal speed cap. The y value clamps vertical speed both ways
    /// and also gates jumping, which needs the vertical speed below it.
    /// </summary>
    public Vector2 maxVelocity = new Vector2(0, 0);
    public float SprintMaxXVelocity = 9;
    /// <summary>
    /// Upward speed is clamped to this when jump is released early while still rising.
    /// </summary>
    public float fastFallMaxYVelocity = 12.5f;
    public bool LockHeroControlOnly;
    public bool control = true;
    /// <summary>
    /// Facing as +1 or -1, taken from the sign of the horizontal force applied each step; zero
    /// force keeps the last facing.
    /// </summary>
    public int direction = 1;
    /// <summary>
    /// Set to 0.15 on a throw release and lowered by 0.01 every fixed step, independent of the
    /// timestep.
    /// </summary>
    public float armthrowdelay;
    public bool grounded = false;
    /// <summary>
    /// Jumping sets this to setjumptimernogroundvalue, and while it is positive FixedUpdate adds 50
    /// per second. With a 0.02 s step and a start value of 3 it goes 4, 5, 6, so the fall state
    /// (which needs more than 5) is possible on the third step after a jump. The walk and idle
    /// states need it to be exactly zero.
    /// </summary>
    public float timernoground;
    public Rigidbody2D rigi;
    public Collider2D GroundCollider;
    public Collider2D PhysicalCollider;
    public float setjumptimernogroundvalue = 3.0f;
    public bool invincibility = false;
    public PlayerStates state = PlayerStates.idle;
    /// <summary>
    /// Overwritten every FixedUpdate as 30 plus a rounded tenth of awareness, so awareness 200
    /// gives 50 preview steps.
    /// </summary>
    public int ThrowTraceDurationFrames = 40;
    /// <summary>
    /// Shorter step count used for the first tracer after the preview falls back to the simulated
    /// calculation.
    /// </summary>
    public int InitialThrowTraceDurationFrames = 20;
    public int ThrowTraceBeginFadeFrame = 20;
    public bool headcollision;
    public Transform shavedhead;
    /// <summary>
    /// Throw charge, kept between 0 and 20 by FixedUpdate; a nonzero value when the hold flag drops
    /// triggers the release.
    /// </summary>
    public float chargingthrow = 0f;
    public bool screentransitionON;
    public bool holdingkeydown;
    public bool is_talking = false;
    public float JumpBuffer = 0.08f;
    public InventoryController Inventory;
    public Line2D.Line2DRenderer LineRenderer;
    public thrownitem ItemPrefab;
    public thrownitem StinkyItemPrefab;
    public LayerMask ThrowCollisionMask;
    public LayerMask TrajectoryEndMask;
    public PooledObject ThrowTracerPrefab;
    public bool submerged;
    public float charging_attack;
    /// <summary>
    /// Compared with CurrentAimLevel on release; at or above it the arm plays the up-throw instead
    /// of the normal throw.
    /// </summary>
    public float UpThrowAimThreshold = 8;
    public float CurrentAimLevel = 0;
    public Vector2 CurrentAimDirection; // Relative to the Player's forward X-Axis.
    /// <summary>
    /// Normalized in Start, because both the keyboard aim rotation and the zero-aim fallback build
    /// directions from it.
    /// </summary>
    public Vector2 InitialKeyboardAimDirection;
    public bool UsingDirectAim;
    /// <summary>
    /// Hero input counts only when control is on and the hero-lock event has not set
    /// LockHeroControlOnly.
    /// </summary>
    public bool CanControlHero { get { return control && !LockHeroControlOnly; } }
    private bool _holdingThrow;
    public bool isholdingthrow
    {
        get { return _holdingThrow; }
        set
        {
            // Turning the flag off also empties the line renderer, so a released or cancelled
            // throw leaves no stale preview.
            if (!value && _holdingThrow) // Clear out the throw trajectory if we were holding throw, but aren't anymore.
            {
                LineRenderer.positionCount = 0;
                updateLineVisual(0);
            }

            _holdingThrow = value;
        }
    }
    public bool Sprinting
    {
        get => _sprinting;
        set
        {
            // The sprint effect timer restarts only on a false-to-true change, so setting true
            // again mid-sprint keeps its rhythm. Turning sprint off clears the ground-sprint flag,
            // which stops the higher cap from carrying into later jumps.
            if (value)
            {
                if (!_sprinting) _sprintFxTimer.resetAndStart();
            }
            else
            {
                _reachedSprintOnGround = false;
                _sprintFxTimer.Paused = true;
            }

            _sprinting = value;
        }
    }
    /// <summary>
    /// Picks SprintMaxXVelocity over maxVelocity.x whenever sprintAllowed holds.
    /// </summary>
    private float getMaxSpeed() { return sprintAllowed() ? SprintMaxXVelocity : maxVelocity.x; }
    /// <summary>
    /// Sprint speed is allowed while walking. In the air it is allowed only if the hero already
    /// passed the normal cap on the ground during this sprint. A sprint started mid-jump therefore
    /// keeps the normal cap until landing.
    /// </summary>
    private bool sprintAllowed() { return _sprinting && (state == PlayerStates.walk || ((state == PlayerStates.jumped || state == PlayerStates.fall) && _reachedSprintOnGround)); }
    public DestroyAtAnim water_fx;
    public DestroyAtAnim river_splash_fx;
    public DestroyAtAnim water_jumpin_fx;
    public SpriteRenderer PickupRenderer;
    public Light herolight;
    public float water_fx_timer;
    public AudioClip step;
    public AudioClip step2;
    public AudioClip jumpsound;
    public AudioClip hurtsound;
    public AudioClip emptyammo;
    public AudioClip water_in;
    public AudioClip water_out;
    public AudioClip water_walk;
    public AudioClip chargesound;
    public AudioClip dash;
    public PooledObject dash_FX;
    public PooledObject SprintFX;
    /// <summary>
    /// True while the step duration timer has not completed.
    /// </summary>
    public bool IsSideStepping { get => !_stepDurationTimer.Completed; }
    /// <summary>
    /// True while the post-step cooldown runs and its elapsed time is still under the frozen
    /// duration chosen by the last sidestep.
    /// </summary>
    public bool IsSideStepFrozen { get => !_stepCooldownTimer.Completed && _stepCooldownTimer.Elapsed < _sidestepFrozenDuration; }

    /// <summary>
    /// Charge units per second while aiming manually: 20 / 75 gives about 0.27 s to full charge.
    /// </summary>
    public float ChargeThrowManualSpeed = 75;
    /// <summary>
    /// Charge units per second with direct aim: full charge in about 0.067 s.
    /// </summary>
    public float ChargeThrowDirectSpeed = 300;

    // Animation Stuff
    public Animator anim;
    public bool fullycharged;
    /// <summary>
    /// Multiplier on the walking force. It ramps from 0.2 toward 1, is set to 0.35 during attacks,
    /// and is fixed at 0.39 while submerged.
    /// </summary>
    private float acceleration = 0.5f;


    // Backstep
    public float BackstepStrength = 575f;
    public float ForwardStepStrength = 775f;
    public float FinalBackstepStrength = 411f;
    public float FinalForwardStepStrength = 343f;
    public float StepCooldown = 0.1f;
    public float BackstepDuration = 0.45f;
    public float ForwardStepDuration = 0.2f;
    public float BackstepFrozenDuration = 0.75f;
    public float ForwardStepFrozenDuration = 1.5f;
    public float SubmergedStepMultiplier = 0.8f;
    public float SprintFXInterval = 0.25f;
    public float MovingPlatHorizJumpBoost = 500;
    public float ShockwaveJumpAmount = 6;

    /// <summary>
    /// Effective throw power: the charge times the direct-aim range multiplier. Real throws, the
    /// tracer and the simulated preview all use this value.
    /// </summary>
    public float _multipliedChargeThrow = 0;

    public Easing.Flow StepEasingFlow = Easing.Flow.Out;
    public Easing.Function StepEasingFunction = Easing.Function.Quadratic;

    public GameObject HeadPip;

    // Animation
    public delegate void AnimatorParamChangeCallback( string param, bool state );
    /// <summary>
    /// Fired with the forward_step name and value whenever FixedUpdate's sidestep code changes that
    /// animator bool, so other animators can mirror it.
    /// </summary>
    public AnimatorParamChangeCallback OnAnimatorParamChange;
    public RuntimeAnimatorController LockedHeroAnimController;
    public RuntimeAnimatorController LockedHeroHeadAnimController;
    public delegate void OnHitDelegate();
    public OnHitDelegate OnHitCallback;
    
    private float chargesound_cooldown;

    private AudioSource audiosource;
    /// <summary>
    /// Seconds left during which the hero may keep passing through platforms after a drop-through.
    /// </summary>
    float ignore_platform_time;
    public playercontroller controller;
    SpriteRenderer spriterenderer;

    public barbararm2 barbararm2;
    private bool attack;

    /// <summary>
    /// Snapshots used to detect throw-input changes. Each one is refreshed only when its change
    /// passes its threshold, so slow drift adds up until it counts.
    /// </summary>
    private Vector2 prevPlayerPosition;
    private float prevAimLevel;
    private float _prevChargeThrowLevel;
    private bool maxThrow;
    private Vector2 prevThrowDestination;
    /// <summary>
    /// Simulated steps the preview in updateTrajectory; Traced uses the path a ThrowTracer reports
    /// back.
    /// </summary>
    public enum ThrowCalculationType { Simulated, Traced };
    ThrowCalculationType currentThrowCalculator;
    /// <summary>
    /// Set once a tracer was launched with stable inputs, so later tracers use the full
    /// ThrowTraceDurationFrames; cleared by changeThrowCalculator.
    /// </summary>
    bool hasBegunTracing;
    /// <summary>
    /// Mirrors the last value given to Physics2D.IgnoreLayerCollision, so ignorePlatforms can skip
    /// redundant calls.
    /// </summary>
    bool ignoringPlatforms;

    /// <summary>
    /// Keeps a jump press alive for JumpBuffer seconds after it is released, so a press just before
    /// landing still jumps.
    /// </summary>
    private Timer _jumpBufferTimer;
    private Easing.EasingDelegate _stepEasingDelegate;

    // Sidestep info
    private Timer _stepCooldownTimer;
    private Timer _stepDurationTimer;
    /// <summary>
    /// World-space step direction: the requested direction times facing, so a backstep moves away
    /// from where the hero faces.
    /// </summary>
    private int _sidestepDir;
    private float _sidestepInitialPower;
    private float _sidestepFinalPower;
    private float _sidestepFrozenDuration;

    private Timer _stunTimer;
    private Timer _sprintFxTimer;
    private bool _sprinting = false;
    /// <summary>
    /// Set once the hero passes the normal cap while sprint-walking on the ground; this lets sprint
    /// speed carry into the air.
    /// </summary>
    private bool _reachedSprintOnGround = false;
    /// <summary>
    /// Aim direction a release actually throws along. Keyboard aim updates it every step. Direct
    /// aim updates it on switches to Simulated and from tracer results.
    /// </summary>
    private Vector2 _cachedAimDirection;
    private barbarhead _currentHead;
    private AnimParams.Float _verticalVelocity;
    private AnimParams.Float _aerialAnimSpeed;
    private float _hurtInvincibleTime;
    private float _hitStunTime;
    private bool _paused;
    /// <summary>
    /// Contact counter: WalkWithPlatform steps it toward 3 and each FixedUpdate steps it toward 0,
    /// so platform status lasts a few steps after the calls stop.
    /// </summary>
    private int _onPlatform;
    /// <summary>
    /// Platform speed in units per second, plus any walk speed on top of it, used for the jump
    /// boost and MovingPlatformDist.
    /// </summary>
    private float _movingPlatformSpeed;
    private float _movingPlatformWalkSpeed;
    private RuntimeAnimatorController _defaultAnimatorController;

    /// <summary>
    /// After the first hit the preview may run at most this many more steps.
    /// </summary>
    const int TRAJECTORY_BOUNCE_SHORTEN = 6;
    public const float TRAJECTORY_CIRCLE_RADIUS = 0.1f;
    const float BOUNCE_RETREAT_DISTANCE = 0.1f; // @Hack: Kind of arbitrary. Necessary so the rendered line displays a nice reflection after bounce.
    const float PLAYER_MOVED_THRESHOLD = 0.0001f;
    const float DESTINATION_MOVED_THRESHOLD = 0.0001f;
    const float AIM_LEVEL_CHANGE_THRESHOLD = 0.12f;
    const float CHARGE_LEVEL_CHANGE_THRESHOLD = 1f;
    /// <summary>
    /// Platform-layer hits count only when the preview segment is moving down or level, so arcs
    /// rise through one-way platforms.
    /// </summary>
    const float PLATFORM_Y_CHECK = 0.0001f;
    public const string PLATFORMS_LAYER = "platform";
    const string FORWARD_STEP_ANIM_PARAM = "forward_step";
    /// <summary>
    /// Both multipliers are 2, so the ramp from 0.2 to 1 takes 0.4 s whether or not sprint is
    /// allowed.
    /// </summary>
    const float NORMAL_ACCEL_MULT = 2f;
    const float SPRINT_ACCEL_MULT = 2f;
    /// <summary>
    /// Physics layers whose mutual collision is toggled for one-way platform behaviour.
    /// </summary>
    const int HERO_LAYER_NUM = 10;
    const int PLATFORMS_LAYER_NUM = 20;

    /// <summary>
    /// Drop-through window: after pressing down and jump on a platform, collisions stay off for
    /// 0.17 s.
    /// </summary>
    const float PLATFORM_FALL_IGNORE_DURATION = 0.17f;
    /// <summary>
    /// Stun knockback speed, used for both axes; the horizontal part points away from facing.
    /// </summary>
    const float STUN_KNOCKBACK = 15;
    const float STUN_GRAVITY = 4;
    const float BASE_STUN_DURATION = 1;
    const float STUN_DURATION_MAX_DELTA = 0.5f;
    /// <summary>
    /// Hit-stun and invincibility bases, each adjusted by the awareness multiplier. At multiplier
    /// 0.5 hit-stun is 0.23 - 0.065 = 0.165 s and invincibility is 1 + 0.5 = 1.5 s.
    /// </summary>
    const float BASE_HITSTUN_DURATION = 0.23f;
    const float HITSTUN_DURATION_MAX_DELTA = 0.13f;
    const float BASE_HURT_INVINCIBLE_DURATION = 1;
    const float HURT_INVINCIBLE_MAX_DELTA = 1;
    /// <summary>
    /// Awareness range mapped onto a 0 to 1 multiplier by getAwarenessMultiplier.
    /// </summary>
    public const float MIN_AWARENESS = 0;
    public const float MAX_AWARENESS = 275;
    const string ITEM_GET_ANIM = "barbar_itemget_anim";
    const string HEAD_ITEM_GET_ANIM = "itemget_anim";
    /// <summary>
    /// Charge units per second by which the effective direct-aim charge may fall; at a 0.02 s step
    /// it drops at most 0.8 per step.
    /// </summary>
    const float DIRECT_AIM_LOWER_SPEED = 40;
    public const string ENABLE_HEAD_PIP_EVENT = "ENABLE_HEAD_PIP";
    public const string DISABLE_HEAD_PIP_EVENT = "DISABLE_HEAD_PIP";
    public const string LOCK_HERO_CONTROL_EVENT = "LOCK_HERO";
    public const string UNLOCK_HERO_CONTROL_EVENT = "UNLOCK_HERO";

    private void Awake()
    {
        // Only the first hero sets up; later copies destroy themselves before touching any shared
        // state.
        if (PlayerReference.GameObject == null)
        {
            GlobalEvents.SendEvent(new PlayerSpawnedEvent(gameObject), false);

            audiosource = GetComponent<AudioSource>();
            rigi = GetComponent<Rigidbody2D>();
            anim = GetComponent<Animator>();
            controller = GetComponent<playercontroller>();
            spriterenderer = GetComponent<SpriteRenderer>();
            barbararm2 = GetComponentInChildren<barbararm2>();

            _currentHead = shavedhead.GetComponent<barbarhead>();

            // The jump and step timers are completed at once so Completed is true at spawn: no
            // buffered jump and no step in progress.
            _jumpBufferTimer = new Timer(JumpBuffer, false, true);
            _jumpBufferTimer.complete();

            _stepCooldownTimer = new Timer(StepCooldown, false, true);
            _stepDurationTimer = new Timer(BackstepDuration, false, true, onStepDurationComplete);
            _stepDurationTimer.complete();
            _stepCooldownTimer.complete();
            // Easing function used by applySidestepPower to blend the step force from its start
            // value to its final value.
            _stepEasingDelegate = Easing.GetFunction(StepEasingFunction, StepEasingFlow);

            _stunTimer = new Timer(BASE_STUN_DURATION, false, false, onStunComplete);
            _sprintFxTimer = new Timer(SprintFXInterval, true, false, onSprintFx);

            // Animator float wrappers for vertical velocity and aerial animation speed.
            _verticalVelocity = new AnimParams.Float(anim, "vertical_vel");
            _aerialAnimSpeed = new AnimParams.Float(anim, "aerial_spd");

            // The preview line is drawn on the hero sorting layer at order -100, behind the hero's
            // own sprites.
            Renderer throwRenderer = LineRenderer.GetComponent<Renderer>();
            throwRenderer.sortingLayerName = "hero";
            throwRenderer.sortingOrder = -100;

            Inventory.Initialize();

            // These listeners wire shockwaves, item selection, the head pip and hero locking into
            // the handlers near the end of the class.
            GlobalEvents.Listen("SHOCKWAVE", this, onShockwave);
            GlobalEvents.Listen("ITEM_SELECT", this, onInventorySelectionChange);
            GlobalEvents.Listen(ENABLE_HEAD_PIP_EVENT, this, onEnableHeadPip);
            GlobalEvents.Listen(DISABLE_HEAD_PIP_EVENT, this, onDisableHeadPip);
            GlobalEvents.Listen(LOCK_HERO_CONTROL_EVENT, this, onLockHeroControl);
            GlobalEvents.Listen(UNLOCK_HERO_CONTROL_EVENT, this, onUnlockHeroControl);
        }
        else
            Destroy(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        // Restores the saved selected berry, then sets the callback that plays the item-get pose.
        Inventory.SelectItem(SaveData.HeroStats.SelectedBerry, true);
        InitialKeyboardAimDirection = InitialKeyboardAimDirection.normalized;
        Inventory.FirstItemPickupCallback = onFirstItemPickup;
        // Physics2D layer collision is global, so this forces the hero-platform pair back on. The
        // non-forced version would skip the call because ignoringPlatforms already starts false.
        ignorePlatformsForce(false);
    }

    void FixedUpdate()
    {
        // Runs before the pause check so animator parameters stay current while paused.
        updateAnimProperties();

        if (_paused) return;

        // Update for awareness
        ThrowTraceDurationFrames = 30 + Mathf.RoundToInt(SaveData.HeroStats.Awareness / 10f);

        // Light range is 3 plus awareness/80, capped at 6 from awareness 240 up.
        if (herolight != null) herolight.range = 3 + Mathf.Min(SaveData.HeroStats.Awareness / 80f, 3f);

        _stepCooldownTimer.update();
        _stepDurationTimer.update();
        _stunTimer.update();
        _sprintFxTimer.update();

        // A running sidestep overrides velocity and gravity every step until its timer completes.
        if (!_stepDurationTimer.Completed)
        {
            applySidestepPower();
        }

        if (water_fx_timer > 0)
        {
            water_fx_timer -= Time.fixedDeltaTime;
        }

        if (chargesound_cooldown > 0)
        {
            chargesound_cooldown -= Time.fixedDeltaTime;
        }

        if (ignore_platform_time > 0)
        {
            ignore_platform_time -= Time.fixedDeltaTime;
        }

        // During an attack the arm is notified every step and the walk ramp drops to 0.35.
        if (CanControlHero && controller.attackdelay > 0)
        {
            this.barbararm2.OnAttack();
            acceleration = 0.35f;
        }

        if (armthrowdelay > 0)
        {
            armthrowdelay -= 0.01f;
        }

        // Charging for throws
        maxThrow = false;
        // Charge grows while held and is clamped at 20, which also sets maxThrow. At 75 per second
        // and a 0.02 s step it adds 1.5 per step: 19.5 after 13 steps, clamped to 20 on the 14th.
        if (isholdingthrow && chargingthrow <= 20)
        {
            chargingthrow += Time.fixedDeltaTime * (UsingDirectAim ? ChargeThrowDirectSpeed : ChargeThrowManualSpeed);
        }

        if (chargingthrow >= 20)
        {
            chargingthrow = 20;
            maxThrow = true;
        }
        
        // The direct-aim range multiplier applies only with direct aim and a positive charge.
        float rangeMult = chargingthrow <= 0 || !UsingDirectAim ? 1 : controller.DirectAimRangeMultiplier;
        float chargeLevel = chargingthrow * rangeMult;
        // Keyboard aim or a rising value takes the new level at once. A falling direct-aim value
        // eases down at DIRECT_AIM_LOWER_SPEED, so 30 toward 10 drops 0.8 per 0.02 s step.
        _multipliedChargeThrow = !UsingDirectAim || chargeLevel >= _multipliedChargeThrow ? chargeLevel : _multipliedChargeThrow.Approach(chargeLevel, DIRECT_AIM_LOWER_SPEED * Time.fixedDeltaTime);

        // Throw release
        if (CanControlHero && !isholdingthrow && chargingthrow > Mathf.Epsilon)
        {
            armthrowdelay = 0.15f;
            // A backthrow is one whose cached aim points opposite the facing direction.
            bool backthrow = _cachedAimDirection.x * direction < 0;
            if (CurrentAimLevel < UpThrowAimThreshold)
                this.barbararm2.OnThrow(backthrow);
            else
                this.barbararm2.OnUpThrow(backthrow);

            ItemData selItem = Inventory.SelectedItem;
            // With none of the selected item left, nothing spawns, the empty sound plays and the
            // charge is cleared.
            if(selItem.Quantity > 0)
            {
                Instantiate(selItem.Type.Stink ? StinkyItemPrefab : ItemPrefab, transform.position, Quaternion.identity).Throw(selItem.Type, _multipliedChargeThrow, _cachedAimDirection);
                Inventory.ConsumeItem();
            }
            else
                OnEmptyAmmo();

            // Aim is cleared after each release so the next hold starts from the default
            // direction.
            chargingthrow = 0;
            CurrentAimDirection = Vector2.zero;
            _cachedAimDirection = Vector2.zero;
            CurrentAimLevel = 0;
        }

        // Default true so that, when not holding, the snapshots below are refreshed every step.
        bool playerMoved = true, aimLevelChanged = true, chargeLevelChanged = true;

        if (isholdingthrow)
        {
            // Scrolls the line texture, wrapping the offset back to 0 before it grows without
            // bound.
            LineRenderer.offsetU -= 1.5f * Time.fixedDeltaTime;
            if (LineRenderer.offsetU < -600000) LineRenderer.offsetU = 0;

            // Update the current throw values
            if (!UsingDirectAim)
            {
                // Keyboard aim rotates the normalized default direction by the aim level, then
                // mirrors x by facing. Direct aim goes the other way and derives the level as the
                // angle from the default direction.
                CurrentAimDirection = VectorExtensions.VectorAtAngle(InitialKeyboardAimDirection, CurrentAimLevel);
                CurrentAimDirection.x *= direction;
                _cachedAimDirection = CurrentAimDirection;
            }
            else
                CurrentAimLevel = Vector2.Angle(InitialKeyboardAimDirection, CurrentAimDirection);

            // Ignore zero aim direction
            if(CurrentAimDirection == Vector2.zero)
            {
                CurrentAimDirection = InitialKeyboardAimDirection;
                CurrentAimDirection.x *= direction;
                CurrentAimLevel = 0;
                _cachedAimDirection = CurrentAimDirection;
            }

            // Each change is measured against the last snapshot, not the last step, so many tiny
            // moves still add up to a change.
            playerMoved = Vector2.Distance(prevPlayerPosition, transform.position) >= PLAYER_MOVED_THRESHOLD;
            aimLevelChanged = Mathf.Abs(CurrentAimLevel - prevAimLevel) >= AIM_LEVEL_CHANGE_THRESHOLD;
            chargeLevelChanged = Mathf.Abs(_multipliedChargeThrow - _prevChargeThrowLevel) >= CHARGE_LEVEL_CHANGE_THRESHOLD;
            
            // Only begin tracing if we haven't just maxed our charge level.
            if (!chargeLevelChanged || maxThrow)
            {
                // See if we should use an initial throw
                int durationFrames = currentThrowCalculator == ThrowCalculationType.Simulated && !hasBegunTracing ? InitialThrowTraceDurationFrames : ThrowTraceDurationFrames;

                // Spawn an object to go as fast as possible for a straight line to determine our destination, then rewind it and return the visualization.
                var tracerObject = ThrowTracerPrefab.Retain().GetComponent<ThrowTracer>();
                tracerObject.transform.position = transform.position;
                // The tracer gets the start position, aim and charge, and tracerThrowComplete
                // compares them with the current values.
                tracerObject.Throw(Inventory.SelectedItem.Type, _multipliedChargeThrow, CurrentAimDirection, CurrentAimLevel, durationFrames, ThrowTraceDurationFrames, transform.position, tracerThrowComplete);

                // Any change sends the preview back to the simulation and resets hasBegunTracing;
                // unchanged inputs mark tracing as begun.
                if (playerMoved || aimLevelChanged || chargeLevelChanged)
                {
                    changeThrowCalculator(ThrowCalculationType.Simulated);
                }
                else
                {
                    hasBegunTracing = true;
                }
            }
            else
            {
                changeThrowCalculator(ThrowCalculationType.Simulated);
            }

            // Simulated trajectory updates here since:
            // 1) The player position and aim are relatively stable
            // 2) It's much more important to have the max range unobstructed, and we can't know if the simulation is complete.
            // 3) If the max range is shorter than predicted, the ThrowTracer will fix it anyway.
            if (currentThrowCalculator == ThrowCalculationType.Simulated)
            {
                // Gravity is the item prefab's gravityScale times world gravity, matching what the
                // thrown body will feel; only non-sticky items bounce in the preview.
                updateTrajectory(new Vector3(transform.position.x, transform.position.y, transform.position.z),
                                 thrownitem.GetThrowVelocity(_multipliedChargeThrow, CurrentAimDirection),
                                 ItemPrefab.Rigidbody.gravityScale * Physics2D.gravity,
                                 ItemPrefab.Rigidbody.drag,
                                 !Inventory.SelectedItem.Type.Sticky,
                                 ItemPrefab.PhysicalCollider.sharedMaterial.bounciness,
                                 ItemPrefab.PhysicalCollider.sharedMaterial.friction,
                                 Inventory.SelectedItem.Type.ColliderOffset,
                                 Inventory.SelectedItem.Type.Mass);
            }
        }
        else
        {
            // Not holding: reset the scroll, return to the simulated mode and hide the line.
            playerMoved = true;
            aimLevelChanged = true;
            chargeLevelChanged = true;
            LineRenderer.offsetU = 0;

            changeThrowCalculator(ThrowCalculationType.Simulated);
            removeTrajectory();
        }

        if (playerMoved) prevPlayerPosition = transform.position;
        if (aimLevelChanged) prevAimLevel = CurrentAimLevel;
        if (chargeLevelChanged) _prevChargeThrowLevel = _multipliedChargeThrow;

        attack = (controller.attackdelay > 0);
        // A copy of velocity with x damped to 76 percent, applied only when grounded and not hurt,
        // acts as ground friction: 10 becomes 7.6 per step.
        Vector2 v = rigi.velocity;
        v.x *= 0.76f;
        v.y = rigi.velocity.y;
        float x = 0, y = 0;
        float vabsX = Mathf.Abs(rigi.velocity.x), vabsY = Mathf.Abs(rigi.velocity.y);

        if (_sprinting && state == PlayerStates.walk && vabsX > maxVelocity.x)
        {
            _reachedSprintOnGround = true;
        }

        if (timernoground > 0)
        {
            timernoground += Time.fixedDeltaTime * 50;
        }

        // Grounded is cleared here once the ground check has been out of contact for over 0.09;
        // this method never sets it true.
        if (GroundCollider.GetComponent<groundcheck>().nottouchingground > 0.09f)
        {
            grounded = false;
        }

        if (grounded && state != PlayerStates.hurt)
        {
            rigi.velocity = v;
        }

        // The walk ramp climbs at 2 per second while input is held on land. Releasing input resets
        // it to 0.2, and on the ground also damps x speed to 90 percent per step.
        if (controller.moving.x != 0 && acceleration < 1 && !submerged)
        {
            acceleration += Time.fixedDeltaTime * (!sprintAllowed() ? NORMAL_ACCEL_MULT : SPRINT_ACCEL_MULT);
        }
        else if (controller.moving.x == 0)
        {
            if (grounded)
            {
                rigi.velocity = new Vector2(rigi.velocity.x * .9f, rigi.velocity.y);
            }

            acceleration = 0.2f;
        }

        if (acceleration > 1)
        {
            acceleration = 1;
        }


        // In water the ramp is fixed at 0.39, and the splash effects below share water_fx_timer so
        // they space out.
        if (submerged)
        {
            acceleration = 0.39f;

            // Wave effects need horizontal input or a sidestep, an elapsed timer and vertical
            // speed exactly 0.
            if ((controller.moving.x != 0 || IsSideStepping) && water_fx_timer <= 0 && rigi.velocity.y == 0)
            {
                var w = water_fx.PooledRetain(new Vector2(transform.position.x, transform.position.y - 0.25f), Quaternion.identity);

                // Play the splashing sound
                if (!(audiosource.isPlaying && audiosource.clip == water_walk))
                {
                    audiosource.pitch = 0.65f + UnityEngine.Random.Range(0, 0.4f);
                    audiosource.PlayOneShot(water_walk, 0.5f * AudioSfxController.GetSfxVolume());
                }

                // Play the wave animation FX on whatever side we're moving on
                water_fx_timer = 0.1f;
                w.GetComponent<SpriteRenderer>().flipX = direction == 1;
            }

            // Create an upwards splash when moving on Y axis through water.
            if (controller.moving.y != 0 && water_fx_timer <= 0)
            {
                Instantiate(river_splash_fx, new Vector2(transform.position.x, GroundCollider.transform.position.y + 0.6f), Quaternion.identity);
                audiosource.pitch = 0.75f + UnityEngine.Random.Range(0, 0.25f);
                audiosource.PlayOneShot(water_out, 0.4f * AudioSfxController.GetSfxVolume());
                water_fx_timer = 0.15f;
            }
        }

        // While any charge is held the hero walks at SpeedWhileAiming.
        float actualspeed = chargingthrow > Mathf.Epsilon ? SpeedWhileAiming : speed;
        float adjustedMaxSpeed = getMaxSpeed();

        // Force is added only below the cap. On the ground it scales with the analog axis
        // magnitude; in the air it uses airspeedmultiplier. With speed 10, ramp 1 and a full axis,
        // grounded gives 10 × 0.02 = 0.2, airborne 0.02.
        if (controller.moving.x != 0 && vabsX < adjustedMaxSpeed)
        {
            Vector2 vectx = controller.moving.normalized;
            x = grounded ? actualspeed * vectx.x * acceleration * Mathf.Abs(InputHelper.HorizontalAxis) : actualspeed * vectx.x * airspeedmultiplier * acceleration;
            x *= .02f;
        }

        // State order: walk or idle on the ground outside the post-jump window, then fall when
        // airborne and past it. Hurt is never overwritten here, and sit blocks idle.
        if (x != 0 && grounded && timernoground == 0 && state != PlayerStates.hurt)
        {
            state = PlayerStates.walk;
        }

        if (x == 0 && grounded && timernoground == 0 && state != PlayerStates.hurt && state != PlayerStates.sit)
        {
            state = PlayerStates.idle;
        }

        if (rigi.velocity.y < 0.01f && !grounded && timernoground > 5 && state != PlayerStates.hurt)
        {
            state = PlayerStates.fall;
        }

        // Hurt keeps control off every step. Control comes back only after the state leaves hurt,
        // outside screen transitions and cutscenes.
        if (state == PlayerStates.hurt)
        {
            control = false;
            anim.SetBool("hurt", true);
            charging_attack = 0;
            fullycharged = false;

        }
        else if (state != PlayerStates.hurt && !screentransitionON && !GlobalStats.globstats.cutscene_is_ON)
        {
            control = true;
            anim.SetBool("hurt", false);
        }

        if (!control)
        {
            isholdingthrow = false;
            chargingthrow = 0;
            charging_attack = 0;
            fullycharged = false;
        }

        // Play chargeup sound effect for furthest amount charged.
        if (charging_attack > 10 && charging_attack < 46 && chargesound_cooldown <= 0)
        {
            chargesound_cooldown = 0.05f;
            audiosource.pitch = charging_attack / 40 + 0.1f;
            audiosource.PlayOneShot(chargesound, 0.09f * AudioSfxController.GetSfxVolume());
        }

        if (charging_attack >= 46 && chargesound_cooldown <= 0)
        {
            chargesound_cooldown = 0.05f;
            audiosource.pitch = UnityEngine.Random.Range(1.4f, 1.5f);
            audiosource.PlayOneShot(chargesound, UnityEngine.Random.Range(0.09f, 0.12f) * AudioSfxController.GetSfxVolume());
            fullycharged = true;
        }

        // Clear the max charge effect when we're not fully charged anymore.
        if (charging_attack < 46)
        {
            fullycharged = false;
        }


        // Begin the ignore platform logic if we're on one and on the way up.
        if (!grounded && rigi.velocity.y > 0)
        {
            ignorePlatforms(true);
        }
        else if (ignore_platform_time <= 0) // Otherwise, clear it if we're not on a platform and the platform timer is done
        {
            ignorePlatforms(false);
        }

        if (x > 0)
        {
            direction = 1;
        }
        else if (x < 0)
        {
            direction = -1;
        }

        // Sprite flip follows facing; the arm and head get their own state through
        // updateAnimProperties.
        if(direction == 1)
            spriterenderer.flipX = false;
        else if(direction == -1)
            spriterenderer.flipX = true;

        // Holding up keeps the buffer restarted. After release it counts down, so the jump fires
        // on the first grounded step within JumpBuffer seconds.
        if (controller.moving.y > 0)
        {
            _jumpBufferTimer.reset();
            _jumpBufferTimer.start();
        }
        else
        {
            _jumpBufferTimer.update();
        }

        // If we're on the ground, and we've pressed jump or our jump buffer hasn't expired,
        // and our velocity is still slower or faster than the max
        if (grounded && !_jumpBufferTimer.Completed && vabsY < maxVelocity.y)
        {
            // Vertical speed is zeroed first so every jump starts from the same impulse.
            rigi.velocity = new Vector2(rigi.velocity.x, 0);

            // If the down key is held and we're on an area of the platform affected by the platform effector
            if (holdingkeydown && !GroundCollider.IsTouchingLayers(1 << 8) && GroundCollider.IsTouchingLayers(1 << PLATFORMS_LAYER_NUM))
            {
                ignorePlatforms(true);
                ignore_platform_time = PLATFORM_FALL_IGNORE_DURATION;
            }
            else // Do the jump
            {
                if (!submerged)
                {
                    y = jumpspeed;
                }
                else
                {
                    y = jumpspeed * Gravity_submerged_multiplier;
                }

                audiosource.pitch = 1;
                audiosource.PlayOneShot(jumpsound, 0.9f * AudioSfxController.GetSfxVolume());


                Vector2 jumpForce = new Vector2(0, y);
                // Leaving a moving platform adds its per-second speed times
                // MovingPlatHorizJumpBoost as horizontal force.
                if (_onPlatform > 0) // If on a platform, give an x boost since we're not on the ground anymore.
                {
                    jumpForce.x = _movingPlatformSpeed * MovingPlatHorizJumpBoost;
                }

                rigi.AddForce(jumpForce);
            }

            // Completing the buffer and clearing grounded stop a second jump from the same press.
            _jumpBufferTimer.complete();
            timernoground = setjumptimernogroundvalue;
            state = PlayerStates.jumped;
            grounded = false;
        }

        // Increase gravity if we're not holding the jump button and we're still jumping upwards
        if (control)
        {
            // Variable jump height: letting go while rising switches to fast-fall gravity and
            // clamps upward speed. Otherwise normal or head-collision gravity is restored, except
            // while a stun or step controls gravity itself.
            if (!controller.holdingJump && state == PlayerStates.jumped && rigi.velocity.y > 0)
            {
                rigi.gravityScale = gravityScaleFastFall;

                if (rigi.velocity.y > fastFallMaxYVelocity)
                {
                    rigi.velocity = new Vector2(rigi.velocity.x, fastFallMaxYVelocity);
                }
            }
            else if (!_stunTimer.IsRunning && !_stepDurationTimer.IsRunning) // try to compensate for submerged.
            {
                rigi.gravityScale = headcollision ? headColGravityScale : gravityScale;
            }
        }

        // Cap velocities by the max possible adding up to the true velocity
        vabsX = Mathf.Abs(rigi.velocity.x);
        // The horizontal clamp is skipped while hurt or sidestepping, so knockback and steps can
        // go past the cap; the vertical clamp is skipped only while hurt.
        if (state != PlayerStates.hurt && !IsSideStepping)
        {
            if (rigi.velocity.x < -adjustedMaxSpeed)
            {
                rigi.velocity = new Vector2(-adjustedMaxSpeed, rigi.velocity.y);
            }
            else if (rigi.velocity.x > adjustedMaxSpeed)
            {
                rigi.velocity = new Vector2(adjustedMaxSpeed, rigi.velocity.y);
            }
        }

        if (state != PlayerStates.hurt)
        {
            rigi.velocity = new Vector2(rigi.velocity.x, Mathf.Clamp(rigi.velocity.y, -maxVelocity.y, maxVelocity.y));
        }

        // Perform the actual movement
        rigi.AddForce(Vector2.right * x);

        // Platform walk speed decays by 0.25 per step and snaps to 0 below 0.3. The counter falls
        // by one per step, and platform speed is cleared when it reaches 0.
        _movingPlatformWalkSpeed = _movingPlatformWalkSpeed.Approach(0, 0.25f);
        if (Mathf.Abs(_movingPlatformWalkSpeed) < 0.3f) _movingPlatformWalkSpeed = 0;
        _onPlatform = _onPlatform.Approach(0, 1);
        if (_onPlatform == 0)
        {
            _movingPlatformSpeed = 0;
        }
    }

    /// <summary>
    /// Per-step horizontal displacement of the platform under the hero, or 0 when off any platform.
    /// </summary>
    public float MovingPlatformDist
    {
        get
        {
            if (_onPlatform <= 0) return 0;
            return _movingPlatformSpeed * Time.fixedDeltaTime;
        }
    }
    public bool OnMovingPlatform { get { return _onPlatform > 0; } }
    /// <summary>
    /// platformSpeed is a per-step displacement: it is divided by fixedDeltaTime to get speed and
    /// added straight to the position. The counter is raised before the early returns, so a jump or
    /// step still counts as platform contact.
    /// </summary>
    public void WalkWithPlatform(Vector2 platformSpeed, VelocityMovingPlatform platform )
    {
        _onPlatform = _onPlatform.Approach(3, 2);
        float playerFeetY = GroundCollider.transform.position.y + 0.05f; // group check rests a bit above the actual feet

        // No carrying on the jump-start step, during a sidestep, or when the platform asks for a Y
        // check and the feet are below its floor.
        if(InputHelper.JumpBegin || IsSideStepping || (platform.useYCheckForPlayer && playerFeetY < platform.FloorYPos))
        {
            return;
        }

        _movingPlatformSpeed = platformSpeed.x / Time.fixedDeltaTime;

        // If the player and platform is moving in the same direction AND that direction is not 0
        if (Mathf.Sign(controller.moving.x) == Mathf.Sign(platformSpeed.x) && platformSpeed.x != 0)
        {
            // Apply a max of our player speed.
            _movingPlatformWalkSpeed = Mathf.Clamp(_movingPlatformWalkSpeed + controller.moving.x * 0.65f, -maxVelocity.x, maxVelocity.x);

            anim.SetFloat("speed", Mathf.Abs(_movingPlatformWalkSpeed) / 5);

            Vector2 walkSpeedRigidbody = new Vector2(_movingPlatformWalkSpeed * Time.fixedDeltaTime, 0);
            rigi.MovePosition(rigi.position + platformSpeed + walkSpeedRigidbody);
            _movingPlatformSpeed += _movingPlatformWalkSpeed;
        }
        else if(controller.moving.x == 0)
        {
            rigi.MovePosition(rigi.position + platformSpeed);
        }
    }

    /// <summary>
    /// Backstep and ForwardStep only choose a direction; sidestep does the checks and setup.
    /// </summary>
    public void Backstep()
    {
        sidestep(-1);
    }

    public void ForwardStep()
    {
        sidestep(1);
    }

    /// <summary>
    /// Clears horizontal input and speed while keeping vertical speed.
    /// </summary>
    public void HaltXMovement()
    {
        controller.moving = Vector2.zero;
        rigi.velocity = new Vector2(0, rigi.velocity.y);
    }

    private void sidestep(int dir)
    {
        // Steps start only on the ground, with no step running and the cooldown finished; other
        // requests are dropped silently.
        if (!grounded || !_stepDurationTimer.Completed || !_stepCooldownTimer.Completed) return;

        if (dir == -1)
        {
            _stepDurationTimer.reset(BackstepDuration);
            _sidestepInitialPower = BackstepStrength;
            _sidestepFinalPower = FinalBackstepStrength;
            _sidestepFrozenDuration = BackstepFrozenDuration;

            audiosource.pitch = UnityEngine.Random.Range(1.3f, 1.4f);
            audiosource.PlayOneShot(dash, 0.5f * AudioSfxController.GetSfxVolume());
        }
        else
        {
            anim.SetBool(FORWARD_STEP_ANIM_PARAM, true);
            OnAnimatorParamChange?.Invoke(FORWARD_STEP_ANIM_PARAM, true);

            _stepDurationTimer.reset(ForwardStepDuration);
            _sidestepInitialPower = ForwardStepStrength;
            _sidestepFinalPower = FinalForwardStepStrength;
            _sidestepFrozenDuration = ForwardStepFrozenDuration;

            audiosource.pitch = UnityEngine.Random.Range(1.1f, 1.2f);
            audiosource.PlayOneShot(dash, 0.75f * AudioSfxController.GetSfxVolume());
        }

        _sidestepDir = dir * direction;
        _stepDurationTimer.start();
        // The body is nudged up 0.05 units before the first push.
        rigi.MovePosition(rigi.position + Vector2.up * 0.05f);

        // Applied at once so the step moves on the call frame, not only from the next FixedUpdate.
        applySidestepPower();

        PooledObject dashFx = dash_FX.Retain();
        dashFx.transform.position = new Vector2(transform.position.x, transform.position.y - 0.6f);

        // Set the direction of the dash effect
        if (_sidestepDir == -1)
        {
            dashFx.transform.rotation = Quaternion.identity;
            dashFx.GetComponent<SpriteRenderer>().flipY = false;
        }
        else
        {
            dashFx.transform.rotation = Quaternion.Euler(180, 180, 0);
            dashFx.GetComponent<SpriteRenderer>().flipY = true;
        }
    }

    private void applySidestepPower()
    {
        // The easing gets elapsed time, start, change and duration, so force blends from initial
        // to final power. A backstep goes from 575 at the start to 411 at 0.45 s.
        float forceValue = _stepEasingDelegate(Mathf.Clamp(_stepDurationTimer.Elapsed, 0, _stepDurationTimer.Duration), _sidestepInitialPower, _sidestepFinalPower - _sidestepInitialPower, _stepDurationTimer.Duration);
        if (submerged)
        {
            forceValue *= SubmergedStepMultiplier;
        }

        // Vertical speed and gravity are zeroed for the whole step, so a step off a ledge stays
        // level until it ends.
        rigi.velocity = new Vector2(forceValue * _sidestepDir, 0);
        rigi.gravityScale = 0; // Just to fix an issue that arose from setting gravity to 0 halfway into falling (would only continue falling)
    }

    /// <summary>
    /// End of a step: clear the forward-step animation, stop the body, restore gravity and start
    /// the cooldown. The null checks allow this to run before components are cached.
    /// </summary>
    private void onStepDurationComplete()
    {
        // Set the backstep parameter for an animation state transition
        if (anim != null) anim.SetBool(FORWARD_STEP_ANIM_PARAM, false);
        OnAnimatorParamChange?.Invoke(FORWARD_STEP_ANIM_PARAM, false);

        // Slow down, restore gravity, start timer for backstep timer.
        if (rigi != null)
        {
            rigi.velocity = Vector2.zero;
            rigi.gravityScale = gravityScale;
        }

        // Start the cooldown
        _stepCooldownTimer.resetAndStart();
    }

    /// <summary>
    /// Every mode change restarts the initial-tracer logic. Entering Simulated also copies the
    /// current aim into the cache that a release will use.
    /// </summary>
    void changeThrowCalculator(ThrowCalculationType newType)
    {
        hasBegunTracing = false;
        if (newType == ThrowCalculationType.Simulated)
        {
            _cachedAimDirection = CurrentAimDirection;
        }
        currentThrowCalculator = newType;
    }

    void tracerThrowComplete(List<Vector2> positions, Vector2 playerStartPosition, float aim, Vector2 aimDirection, float startChargeLevel)
    {
        // Don't update the visual trajectory if it hasn't changed since the last complete.
        if (currentThrowCalculator != ThrowCalculationType.Traced || Vector2.Distance(positions[positions.Count - 1], prevThrowDestination) >= DESTINATION_MOVED_THRESHOLD)
        {
            // Ignore the traced trajectory if the player moved, or the charge/aim level changed since the throw was initialized.
            bool playerNotMoved = Vector2.Distance(playerStartPosition, transform.position) < PLAYER_MOVED_THRESHOLD;
            bool aimStayedSame = Mathf.Abs(aim - CurrentAimLevel) < AIM_LEVEL_CHANGE_THRESHOLD;
            bool chargesAreRelativelyEqual = Mathf.Abs(startChargeLevel - _multipliedChargeThrow) < CHARGE_LEVEL_CHANGE_THRESHOLD;
            // The traced path is accepted only if the throw is still held and position, aim and
            // charge still match what the tracer started with.
            if (isholdingthrow && playerNotMoved && aimStayedSame && chargesAreRelativelyEqual)
            {
                LineRenderer.positionCount = positions.Count;
                for (int i = 0; i < positions.Count; i++)
                {
                    LineRenderer.SetPosition(i, new Vector3(positions[i].x, positions[i].y, transform.position.z)); // See updateTrajectory's similar comment.
                }

                changeThrowCalculator(ThrowCalculationType.Traced);
                prevThrowDestination = positions[positions.Count - 1];
                updateLineVisual(positions.Count);
            }
        }

        // @Hack:? Just going to update the cached aim direction regardless. Will recalculate from this point when we get there.
        if (UsingDirectAim && currentThrowCalculator == ThrowCalculationType.Traced)
        {
            _cachedAimDirection = aimDirection;
        }
    }

    /// <summary>
    /// Steps the throw forward one fixed timestep at a time with the same gravity as the real body,
    /// ray-testing each segment with a circle cast. Each step is written to the line renderer.
    /// </summary>
    void updateTrajectory(Vector3 initialPosition, Vector3 initialVelocity, Vector3 gravity, float linearDrag, bool bounces, float objBounciness, float objFriction, Vector3 colliderOffset, float mass)
    {
        int numSteps = ThrowTraceDurationFrames;
        LineRenderer.positionCount = numSteps;

        // The global trigger-query setting is saved and restored so other physics queries are
        // unaffected.
        var originalQueryStart = Physics2D.queriesHitTriggers;
        Physics2D.queriesHitTriggers = false; // Prevents dialogue pause collider from being affected.

        Vector3 last;
        Vector3 position = initialPosition;
        Vector3 velocity = initialVelocity;
        bool bounced = false;

        int i = 0;
        for (; i < numSteps; ++i)
        {
            last = position;

            LineRenderer.SetPosition(i, position); // The roundness of our trajectory line is heavily dependent on the z position.

            // End early if we're only doing one segment.
            if (bounced)
            {
                i++;
                break;
            }

            // Update the velocity and position values.
            velocity *= 1f - Time.fixedDeltaTime * (linearDrag - mass); // Linear drag = decceleration from friction, and mass compensates for mass increasing it unrealistically.
            velocity += gravity * Time.fixedDeltaTime; // Matches Rigidbody2D gravityScale behavior.
            position += velocity * Time.fixedDeltaTime;

            // We're checking for collision here so if the collision check works, we can use the last position
            // in the next iteration
            Vector3 forward = position - last;
            // The cast starts at the last point plus the item's collider offset and covers the
            // whole step distance.
            RaycastHit2D hit = Physics2D.CircleCast((Vector2)(last + colliderOffset), TRAJECTORY_CIRCLE_RADIUS, ((Vector2)forward).normalized, forward.magnitude, ThrowCollisionMask);
            if (hit.collider != null)
            {
                if (hit.collider.gameObject.layer != PLATFORMS_LAYER_NUM || forward.y < PLATFORM_Y_CHECK)
                {
                    // The first hit limits the preview to six more steps and pulls the point back
                    // 0.1 from the contact along the travel direction.
                    numSteps = Mathf.Min(numSteps, i + TRAJECTORY_BOUNCE_SHORTEN);
                    position = (Vector2)(last + Mathf.Max(0, hit.distance - BOUNCE_RETREAT_DISTANCE) * (position - last).normalized);
                    position.z = initialPosition.z; // We need to maintain the Z so all elements are rendered on top of existing objects.
                    // The preview stops here when out of steps, for non-bouncing items, or when
                    // the hit layer is in TrajectoryEndMask.
                    if(i + 1 >= numSteps || !bounces || (1 << hit.collider.gameObject.layer & (int)TrajectoryEndMask) != 0)
                    {
                        numSteps = i + 1; // Make sure we set our final step to what the iterator is now.
                        bounced = true;
                    }

                    // Only bounce/slide IF we're meant to bounce.
                    if (!bounced)
                    {
                        // Bounce: reflect, then scale the part along the normal by bounciness and
                        // the tangent part by friction. Bounciness 0.5, mass 0.2 and friction 0.4
                        // give 0.5 × 0.8 = 0.4 and 0.5 × 0.6 × 0.8 × 0.8 = 0.192.
                        velocity = Vector2.Reflect(velocity, hit.normal);
                        float modifiedMass = Mathf.Max(0, 1 - mass);
                        PhysicsMaterial2D hitMat = hit.collider.sharedMaterial;
                        float modifiedBounciness = objBounciness * modifiedMass;
                        float modifiedFriction = objBounciness * Mathf.Max(0, 1 - (hitMat != null ? hitMat.friction : objFriction)) * modifiedMass * modifiedMass;
                        // Mostly vertical normals count as floors or ceilings, the rest as walls.
                        if (Mathf.Abs(hit.normal.y) > 0.5f)
                        {
                            velocity.y *= modifiedBounciness;
                            velocity.x *= modifiedFriction;
                        }
                        else
                        {
                            velocity.x *= modifiedBounciness;
                            velocity.y *= modifiedFriction;
                        }
                    }
                }
            }
        }

        Physics2D.queriesHitTriggers = originalQueryStart;
        LineRenderer.positionCount = i;
        updateLineVisual(numSteps);
    }

    void updateLineVisual(int numSteps)
    {
        // A line with one point or fewer is cleared instead of faded.
        if (LineRenderer.positionCount <= 1)
        {
            removeTrajectory();
            return;
        }

        // Set the line visual to fade off the throw.
        LineRenderer.FadeWidth(ThrowTraceBeginFadeFrame);
        LineRenderer.FadeAlpha(ThrowTraceBeginFadeFrame);
        LineRenderer.Apply();
    }

    void removeTrajectory()
    {
        LineRenderer.positionCount = 0;
        LineRenderer.Apply();
    }

    /// <summary>
    /// Clears the charge and hold so the failed release does not repeat.
    /// </summary>
    void OnEmptyAmmo()
    {
        audiosource.pitch = 1;
        audiosource.PlayOneShot(emptyammo, 0.5f * AudioSfxController.GetSfxVolume());
        chargingthrow = 0;
        isholdingthrow = false;
    }

    public void OnHurt()
    {
        // Ignored while invincible. Otherwise a pending stun is ended, any step is cut short,
        // motion stops and the blink coroutine later clears invincibility.
        if (!invincibility)
        {
            _stunTimer.complete();
            audiosource.pitch = 1;
            audiosource.PlayOneShot(hurtsound, 0.5f * AudioSfxController.GetSfxVolume());
            state = PlayerStates.hurt;

            // Complete the backstep, if we're hurt during a special jump.
            if (_stepDurationTimer.IsRunning) _stepDurationTimer.complete();

            invincibility = true;
            rigi.velocity = new Vector2(0, 0);

            // Do this here so we've had time to recalculate our awareness multiplier.
            _hurtInvincibleTime = calculateHurtInvincibleDuration();
            _hitStunTime = calculateHitStunDuration();

            // Hit listeners run after the durations are set, so they observe the new invincible
            // window.
            if (OnHitCallback != null) OnHitCallback();

            StartCoroutine(OnBlink());
        }
    }

    // Turn off the player gameobject
    public void Deactivate()
    {
        // Clears hurt, stun and step state and stops blinking with the sprites visible, so
        // reactivation starts clean.
        state = PlayerStates.idle;
        invincibility = false;
        _stunTimer.complete();

        // Complete the backstep
        if (_stepDurationTimer.IsRunning) _stepDurationTimer.complete();

        StopAllCoroutines();
        Blink(true);
        gameObject.SetActive(false);
    }

    // Turn the player back on
    public void Activate()
    {
        // Activating shows the sprites and returns to idle, not invincible.
        gameObject.SetActive(true);
        Blink(true);
        invincibility = false;
        state = PlayerStates.idle;
    }

    public void SetInCutsceneControl()
    {
        // Hurt becomes washurt so FixedUpdate's hurt branch stops forcing control off and the hurt
        // animation ends.
        if (state == PlayerStates.hurt) state = PlayerStates.washurt;
        anim.SetBool("hurt", false);
        controller.SetInCutsceneControl();
    }

    public void OnStunned(bool becomeInvincible = true)
    {
        audiosource.pitch = 1;
        // Stopping coroutines ends any blink in progress, so the stun timer's callback is what
        // clears invincibility.
        StopAllCoroutines();
        Blink(true);
        state = PlayerStates.hurt;

        if (_stepDurationTimer.IsRunning) _stepDurationTimer.complete();

        if (becomeInvincible)
        {
            audiosource.PlayOneShot(hurtsound, 0.5f * AudioSfxController.GetSfxVolume());
            invincibility = true;
        }

        // Knockback goes up and away from facing at 15 with reduced gravity, only while the hero
        // is controllable.
        if (CanControlHero)
        {
            rigi.velocity = new Vector2(STUN_KNOCKBACK * -direction, STUN_KNOCKBACK);
            rigi.gravityScale = STUN_GRAVITY;
        }

        // Get ready to wait for the stun time.
        _stunTimer.reset(calculateStunDuration());
        _stunTimer.start();
    }

    /// <summary>
    /// Runs when the stun timer finishes: ends invincibility and leaves hurt for washurt.
    /// </summary>
    void onStunComplete()
    {
        invincibility = false;
        if (state == PlayerStates.hurt) state = PlayerStates.washurt;
    }

    // Blinking code whenever transitioning states or hurting
    public void Blink(bool visible)
    {
        // Hides or shows body, arm and head together.
        spriterenderer.enabled = visible;
        barbararm2.Blink(visible);
        _currentHead.Blink(visible);
    }

    IEnumerator OnBlink()
    {
        // Each loop is 0.08 s (0.05 hidden, 0.03 shown), matching the t step. At awareness 0: 1 s
        // of invincibility, 13 blinks, and hurt ends once t reaches 0.24 (hit-stun 0.23).
        for (float t = 0; t < _hurtInvincibleTime; t += 0.08f)
        {
            if (state == PlayerStates.hurt && t >= _hitStunTime)
            {
                state = PlayerStates.washurt;
            }

            Blink(false);
            // These waits respect pausing, so blinking and invincibility freeze while paused.
            yield return PausableWait.WaitForSecondsPausable(this, 0.05f, true);
            Blink(true);
            yield return PausableWait.WaitForSecondsPausable(this, 0.03f, true);
        }

        invincibility = false;
    }

    void OnStep()
    {
        audiosource.pitch = 1;
        audiosource.PlayOneShot(step, 0.5f * AudioSfxController.GetSfxVolume());
    }

    void OnStep2()
    {
        audiosource.pitch = 1;
        audiosource.PlayOneShot(step2, 0.5f * AudioSfxController.GetSfxVolume());
    }

    public void OnWaterSplash()
    {
        // Under 0.1 s remaining counts as ready, so a jump-in splash can follow a recent walking
        // wave.
        if (water_fx_timer < 0.1f)
        {
            water_fx_timer = 0.25f;
            float waterPos = GroundCollider.transform.position.y - 0.3f;
            // C# remainder keeps the sign, so this truncates toward zero: 2.7 becomes 2 and -1.3
            // becomes -1.
            waterPos -= waterPos % 1; // Just slightly offset this, for some reason it looks a bit better.
            Instantiate(water_jumpin_fx, new Vector2(transform.position.x, waterPos), Quaternion.identity);
            audiosource.pitch = 0.75f + UnityEngine.Random.Range(0, 0.25f);
            audiosource.PlayOneShot(water_in, 0.4f * AudioSfxController.GetSfxVolume());
        }
    }

    void ignorePlatforms(bool ignore)
    {
        // Calls the global layer setting only on a real change.
        if (ignore != ignoringPlatforms)
        {
            ignoringPlatforms = ignore;
            Physics2D.IgnoreLayerCollision(HERO_LAYER_NUM, PLATFORMS_LAYER_NUM, ignore);
        }
    }

    /// <summary>
    /// Always writes the layer setting, for when the cached flag may not match Physics2D.
    /// </summary>
    void ignorePlatformsForce(bool ignore)
    {
        ignoringPlatforms = ignore;
        Physics2D.IgnoreLayerCollision(HERO_LAYER_NUM, PLATFORMS_LAYER_NUM, ignore);
    }

    void onFirstItemPickup(Sprite itemSprite)
    {
        anim.Play(ITEM_GET_ANIM);
        if (shavedhead.gameObject.activeInHierarchy) shavedhead.GetComponent<Animator>().Play(HEAD_ITEM_GET_ANIM);
        barbararm2.gameObject.SetActive(false);
        // Puts the pickup sprite on the facing side; the arm stays hidden until OnPickupAnimDone.
        PickupRenderer.transform.SetLocalX(direction * Mathf.Abs(PickupRenderer.transform.localPosition.x));
        PickupRenderer.enabled = true;
        PickupRenderer.sprite = itemSprite;
    }

    void OnPickupAnimDone()
    {
        barbararm2.gameObject.SetActive(true);
        PickupRenderer.enabled = false;
    }

    void onSprintFx()
    {
        // Runs every SprintFXInterval while sprinting, but spawns a puff only when walking on the
        // ground faster than the normal cap.
        if (state == PlayerStates.walk && grounded && Mathf.Abs(rigi.velocity.x) > maxVelocity.x)
        {
            var sprintPopup = SprintFX.Retain();
            sprintPopup.transform.position = new Vector2(transform.position.x, transform.position.y - 0.6f);
            sprintPopup.GetComponent<SpriteRenderer>().flipX = direction < 0; 
        }
    }

    void updateAnimProperties()
    {
        float speed;
        // On a platform the animation speed uses the walk speed when it exceeds body speed; both
        // are divided by 5.
        if (grounded && Mathf.Abs(_movingPlatformWalkSpeed) > Mathf.Abs(rigi.velocity.x))
        {
            speed = Mathf.Abs(_movingPlatformWalkSpeed) / 5;
        }
        else
        {
            speed = Mathf.Abs(rigi.velocity.x) / 5;
        }

        anim.SetFloat("speed", speed);
        anim.SetBool("grounded", grounded);
        anim.SetBool("attack", attack);

        _verticalVelocity.Value = rigi.velocity.y;

        barbararm2.SetAnimProperties(speed, grounded, attack, charging_attack, _verticalVelocity.Value);
        _currentHead.SetAnimProperties(speed, grounded, attack, charging_attack, _verticalVelocity.Value);
    }

    float calculateStunDuration()
    {
        // The literal 0.5 sets the maximum stun reduction.
        float mult = 0.5f * getAwarenessMultiplier();
        return BASE_STUN_DURATION - mult;
    }

    float calculateHitStunDuration()
    {
        float mult = HITSTUN_DURATION_MAX_DELTA * getAwarenessMultiplier();
        return BASE_HITSTUN_DURATION - mult;
    }

    float calculateHurtInvincibleDuration()
    {
        float mult = BASE_HURT_INVINCIBLE_DURATION * getAwarenessMultiplier();
        return BASE_HURT_INVINCIBLE_DURATION + mult;
    }

    float getAwarenessMultiplier()
    {
        // Before save data loads the multiplier is 0, giving base durations. Awareness 137.5 gives
        // 0.5.
        if (!SaveData.DataLoaded) return 0;
        return Mathf.Clamp((SaveData.HeroStats.Awareness - MIN_AWARENESS) / MAX_AWARENESS, 0, 1);
    }

    public void StartScreenTransition()
    {
        // Input is cut at once. Airborne animation freezes until EndScreenTransition, and an
        // airborne hero then resumes in the fall state.
        control = false;
        screentransitionON = true;

        if (gameObject.activeInHierarchy)
        {
            if (barbararm2.gameObject.activeInHierarchy) barbararm2.StartScreenTransition();
            if (shavedhead.gameObject.activeInHierarchy) shavedhead.GetComponent<barbarhead>().StartScreenTransition();
            if (!grounded)
            {
                _aerialAnimSpeed.Value = 0;
            }
        }
    }

    public void EndScreenTransition()
    {
        screentransitionON = false;

        if (!grounded)
        {
            state = PlayerStates.fall;
        }

        if (gameObject.activeInHierarchy)
        {
            if (barbararm2.gameObject.activeInHierarchy) barbararm2.EndScreenTransition();
            if (shavedhead.gameObject.activeInHierarchy) shavedhead.GetComponent<barbarhead>().EndScreenTransition();
            _aerialAnimSpeed.Value = 1;
        }
    }

    void onShockwave(EventNotifier.Event e)
    {
        // Only grounded, controllable heroes react. Damage stuns with invincibility and hurts; no
        // damage stuns without invincibility.
        if (control && grounded)
        {
            if ((e as RoomShockwaveEvent).Damage > 0)
            {
                OnStunned();
                GlobalStats.DamageHero((e as RoomShockwaveEvent).Damage);
            }
            else
                OnStunned(false);
            
            // A small lift, then a straight-up velocity that replaces the knockback OnStunned set.
            transform.SetY(transform.position.y + 0.1f);
            rigi.velocity = new Vector2(0, ShockwaveJumpAmount);
        }
    }

    void onInventorySelectionChange(EventNotifier.Event e)
    {
        // The preview line takes the color of the newly selected item type.
        LineRenderer.colorTint = Inventory.SelectedItem.Type.TrajectoryColor;
    }

    void onEnableHeadPip(EventNotifier.Event e)
    {
        HeadPip.SetActive(true);
        PlayerReference.PipScript.GuranteeLightAura();
    }

    void onDisableHeadPip(EventNotifier.Event e)
    {
        HeadPip.SetActive(false);
    }

    void onLockHeroControl(EventNotifier.Event e)
    {
        // The default controller is stored only once so a second lock does not save the locked
        // one.
        if (_defaultAnimatorController == null) _defaultAnimatorController = anim.runtimeAnimatorController;

        if (LockedHeroAnimController != null)
        {
            anim.runtimeAnimatorController = LockedHeroAnimController;
        }

        _currentHead.SetAnimController(LockedHeroHeadAnimController);
        // The arm is hidden and only hero input is locked; control itself is untouched.
        barbararm2.gameObject.SetActive(false);

        LockHeroControlOnly = true;
        anim.Reset();
    }

    void onUnlockHeroControl(EventNotifier.Event e)
    {
        // Restores the controller saved at the first lock.
        anim.runtimeAnimatorController = _defaultAnimatorController;
        _currentHead.ResetAnimController();
        barbararm2.gameObject.SetActive(true);

        LockHeroControlOnly = false; 
        anim.Reset();
    }

    public void OnPause(string tag)
    {
        // Read at the top of FixedUpdate; animator parameters keep updating while paused.
        _paused = true;
    }

    public void OnResume(string tag)
    {
        _paused = false;
    }
}
