/*
 * Runs a boss that switches between a flying mode and a grounded mode, each driven by
 * inspector-configured action states that are sequences of action enums. Awake maps every enum
 * value to an action method and registers it through AddAction under a state index: flying states
 * use their own array index and grounded states are offset by the number of flying states.
 * EnterPhase picks which states are available. ChooseAction then walks the current state's
 * sequence, and each action stores a callback in _onShotCallback or _onFlyOffCallback, which the
 * event-style methods (OnFlyingShot, OnGroundShot, OnChargeDown, OnChargeLand, OnFlyOff, OnJump)
 * later invoke to finish the attack. While the _attacking, _transitioning or _seekingDestination
 * animator bools are set, CanAct and the action-delay countdown stay blocked, and the callbacks or
 * resetState clear them. Hits taken while flying can drop the boss into its grounded state or stun
 * it, and break a link shield shared with a LinkedBoss.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Flying and grounded actions share one state-index space: indices below FlyingActionStates.Length
/// are flying states, and the rest are grounded states.
/// </summary>
public class NemahDraiBossBrain : NPCBrain
{
    #region Properties - Fields - Constants
    [Header("NemahDrai Properties")]
    // components
    public SpriteRenderer HeadRenderer = null;
    /// <summary>
    /// Its offset and size locate the collider's bottom edge, which sets the charge-down duration
    /// and the snap height when the charge limit is reached.
    /// </summary>
    public CapsuleCollider2D PhysicalCollider = null;
    // anim params
    private const string GROUNDED_PARAM = "grounded";
    /// <summary>
    /// If the player is within this horizontal distance, determineRunDirection keeps the current
    /// target direction. For example, a player 0.1 units away keeps it, and one 0.3 units away sets
    /// it to the player's side.
    /// </summary>
    private const float RUN_DIR_BUFFER = 0.2f;
    /// <summary>
    /// The child-trigger scan for each new shield ball stops once this many triggers have been
    /// initialized and the explode trigger has been renamed.
    /// </summary>
    private const int NUM_SHIELD_TRIGGERS = 2;
    // effects
    public ProjectileSpawner[] ElementalRainSpawners = null;
    public Rigidbody2D FireRainPrefab = null;
    public Rigidbody2D IceRainPrefab = null;
    public Rigidbody2D DarkRainPrefab = null;
    /// <summary>
    /// x is the minimum and y the maximum spawn duration, drawn at random for each rain cast.
    /// </summary>
    public Vector2 ElementalRainDurationRange = Vector2.zero;
    public AuraDebuffEffect AuraDebuffFx = null;
    public NemahDraiTalkingScript TalkingScript = null;
    /// <summary>
    /// Scales a throwable's PushPower when turning it into horizontal knockback in HitByThrowable.
    /// </summary>
    public float KnockbackFromStonesMult = 0.5f;
    /// <summary>
    /// Replaces MinorHitStunActionDelay only for the duration of base.HitByThrowable, and the old
    /// value is restored straight after.
    /// </summary>
    public float StoneStunActionDelay = 0.1f;
    public ChargeParticleEffect ChargeParticles = null;
    public GameObject Trail = null;
    // ? abilities ?
    public float PipFireStrikeStunMult = 1f;
    /// <summary>
    /// When set, a trigger contact with a Light damage-affinity object starts the aura debuff and
    /// slows running, wandering and jumping for LightRecoveryTime.
    /// </summary>
    public bool WeakToLight = true;
    public float LightRecoveryTime = 0.5f;
    // flying state properties
    public NemahDraiFlyingDestination[] FlyToDestinationsHigh = null;
    public NemahDraiFlyingDestination[] FlyToDestinationsLow = null;
    /// <summary>
    /// The other boss whose link shield this one switches on when it casts and switches off when
    /// its own link is broken.
    /// </summary>
    public NemahDraiBossBrain LinkedBoss = null;
    /// <summary>
    /// On the protected boss, ActivateLinkShield shows this object but disables its collider.
    /// </summary>
    public GameObject LinkShield = null;
    public LinkedShieldLink LinkShieldChain = null;
    /// <summary>
    /// When set, chooseFlyingAction forces LinkedShield ahead of the sequence until a cast
    /// completes, and again each time the link is broken.
    /// </summary>
    public bool AutoCastsLinkShield = false;
    public bool FlyHigherWhenShieldBroken = false;
    /// <summary>
    /// When set, finishing a flying sequence moves on to the next available flying state in
    /// EnterPhase order instead of repeating the same one.
    /// </summary>
    public bool AlternateFlyingStatesWhenPoolEnd = false;
    /// <summary>
    /// Its projectile prefab is swapped to the ice or fire mega shot by each mega action before the
    /// cast starts.
    /// </summary>
    public MultiProjectileLauncher MegaShotLauncher = null;
    public projectile IceMegaShotPrefab = null;
    public projectile FireMegaShotPrefab = null;
    public ProjectileLauncher HomingShotLauncher = null;
    public ProjectileLauncher Spreadshot3Launcher = null;
    public ProjectileLauncher Spreadshot4Launcher = null;
    /// <summary>
    /// Spreadshots aim along the line between the boss and this transform instead of the player.
    /// </summary>
    public Transform SpreadshotTarget = null;
    public MultiProjectileLauncher ChargeLandLauncher = null;
    /// <summary>
    /// gravityScale while rising in the charge-down prep. ChargeDownGravity is used both during the
    /// dive and in its duration formula, and a value of 0 or less means a constant-speed dive.
    /// </summary>
    public float ChargeDownPrepGravity = 0f;
    public float ChargeDownGravity = 0f;
    /// <summary>
    /// Moved to the boss's position and activated on landing from a charge.
    /// </summary>
    public GameObject ChargeExplosionEffect = null;

    /// <summary>
    /// Each prep clip is played by name. The attack it starts ends only when a callback run through
    /// OnFlyingShot or OnGroundShot clears _attacking, or when resetState does.
    /// </summary>
    public string SpreadShotPrepAnimName = "nemahdrai_body_flyprepshot_anim";
    public string FlyingShieldPrepAnimName = "nemahdrai_body_flyprepshot_anim";
    public string MegaShotPrepAnimName = "nemahdrai_body_flyprepshot_anim";
    public string HomingShotPrepAnimName = "nemahdrai_body_flyprepshot_anim";
    public string FlyingRainPrepAnimName = "nemahdrai_body_flyprepshot_anim";
    public string CastLinkShieldAnimName = "nemahdrai_body_flyprepshot_anim";
    public string ChargeDownPrepAnimName = "nemahdrai_body_prepchargedown_anim";
    public string ChargeLandAnimName = "nemahdrai_body_chargeland_anim";
    public string FlyingHurtAnimName = "nemahdrai_body_flyhurt_anim";

    /// <summary>
    /// Played in ApplyDeath after the shields are told to explode.
    /// </summary>
    public string DeathAnimName = "nemahdrai_body_death_anim";

    /// <summary>
    /// A value of 0 or less turns off the knockback in HandleAttacked.
    /// </summary>
    public float KnockbackFromAttacksMult = 0.5f;

    [Header("Flying Properties")]
    public Vector2 FlyingWaitDurationRange = new Vector2(0.25f, 0.25f);
    /// <summary>
    /// Flipped before each homing volley, so volleys alternate between 180 and 0 degrees. For
    /// example, a starting value of 1 gives 180, 0, 180.
    /// </summary>
    private int _homingShotDir = 1;
    public Color LinkShieldChargePartColor = Color.white;
    /// <summary>
    /// Orbit radii for close and far shield balls. releaseShieldAction also reads these as its burn
    /// interval.
    /// </summary>
    public float CloseShieldRadius = 4f;
    public float FarShieldRadius = 6f;
    /// <summary>
    /// Time for one full orbit of a close or far shield ball. It is also split across the shields
    /// to set the spawn interval.
    /// </summary>
    public float CloseShieldCircDuration = 2f;
    public float FarShieldCircDuration = 3f;
    /// <summary>
    /// Used both as the action delay and as the duration of the stun stars after this boss's link
    /// shield is broken.
    /// </summary>
    public float LinkShieldBrokenActionDelay = 2.5f;
    /// <summary>
    /// Every flying destination is raised by this much when the link breaks, and lowered back by
    /// the same amount on the next flying action choice.
    /// </summary>
    public float WanderDestOffsetAfterLinkBroke = 4f;
    public float WanderSpeed = 4f;
    /// <summary>
    /// Applied to the wander target speed while the destinations are raised after a link break.
    /// </summary>
    public float WanderSpeedPostLinkStunMult = 2f;
    /// <summary>
    /// Applied to the wander target speed while the light debuff timer runs.
    /// </summary>
    public float SlowWanderSpeedMult = 0.5f;
    public float WanderAccel = 4f;
    /// <summary>
    /// Replaces WanderSpeed as the wander target while an attack animation is running.
    /// </summary>
    public float AttackingWanderSpeed = 1f;
    /// <summary>
    /// Approach speed and acceleration while seeking a destination. Speed over accel is how long
    /// before the seek timer ends the boss starts easing off.
    /// </summary>
    public float DestinationApproachSpeed = 8f;
    public float DestinationApproachAccel = 12f;
    /// <summary>
    /// _homingSpeed grows toward this value during a seek, which pulls the heading harder toward
    /// the destination over time.
    /// </summary>
    public float DestinationHomingSpeed = 16f;
    public float DestinationHomingAccel = 4f;
    /// <summary>
    /// Seek time is base plus per-distance times distance. For example, with 0.1 and 0.2 a
    /// destination 10 units away gives 2.1 seconds.
    /// </summary>
    public float DestinationApproachBaseDuration = 0.1f;
    public float DestinationApproachTimePerDist = 0.2f;
    /// <summary>
    /// Initial speed given along the starting seek direction, before steering takes over.
    /// </summary>
    public float BeginDestinationApproachPush = 1f;
    /// <summary>
    /// Upward speed at the start of the charge prep, and downward speed at the start of the dive.
    /// </summary>
    public float ChargeDownPrepSpeed = 2f;
    public float ChargeDownSpeed = 8f;
    /// <summary>
    /// Both the stun time and the stun action delay applied to the linked boss when its protecting
    /// shield is removed.
    /// </summary>
    public float StunOnLinkDeactivated = 0.15f;

    // grounded state properties
    [Header("Grounded Properties")]
    public PlatformRange GroundRange = null;
    /// <summary>
    /// x is the minimum and y the maximum ActionDelay for the grounded Wait action.
    /// </summary>
    public Vector2 GroundedWaitDurationRange = new Vector2(0.25f, 0.25f);
    public float RunSpeed = 8f;
    public float RunAccel = 10f;
    /// <summary>
    /// Run target speed and acceleration while the light debuff is active. onLightRecovery restores
    /// the normal values.
    /// </summary>
    public float SlowRunSpeed = 5f;
    public float SlowRunAccel = 8f;
    /// <summary>
    /// gravityScale while grounded, after a charge landing, and after death.
    /// </summary>
    public float GroundedGravity = 8f;
    /// <summary>
    /// After the run direction changes, another change is not considered until this cooldown
    /// completes.
    /// </summary>
    public float ChangeRunDirCooldown = 0.25f;
    /// <summary>
    /// Only the starting interval: each shield cast resets the timer to a duration derived from the
    /// shield count.
    /// </summary>
    public float ShieldCreationInterval = 0.25f;
    /// <summary>
    /// Added to the divisor of the spawn interval when eight shields spawn, or nine far shields.
    /// </summary>
    public float ShieldSpawnLargeAmtOffset = 0.5f;
    /// <summary>
    /// x is the minimum and y the maximum time a run action keeps repeating before the grounded
    /// sequence advances.
    /// </summary>
    public Vector2 RunAndJumpDurationRange = Vector2.zero;
    public Vector2 RunAndJumpAndShootDurationRange = Vector2.zero;
    public string JumpAnimName = "nemahdrai_body_jump_anim";
    /// <summary>
    /// Minimum time between jump checks, unless the boss is touching a jumper.
    /// </summary>
    public float JumpCooldown = 3f;
    /// <summary>
    /// Starting jump chance, restored after every jump and on entering a grounded state.
    /// </summary>
    [NaughtyAttributes.Slider(0f, 1f)] public float JumpChance = .25f;
    [Tooltip("Increase chance of jump by this amount each time check fails")]
    public float JumpChanceIncrease = .25f;
    /// <summary>
    /// Shield layouts used by the CreateShieldA–D actions. A is also the fallback when a release
    /// comes before any shield cast.
    /// </summary>
    public NemahDraiBossBrain.NemahDraiShieldCounts ShieldCountsA = null;
    public NemahDraiBossBrain.NemahDraiShieldCounts ShieldCountsB = null;
    public NemahDraiBossBrain.NemahDraiShieldCounts ShieldCountsC = null;
    public NemahDraiBossBrain.NemahDraiShieldCounts ShieldCountsD = null;
    /// <summary>
    /// Pooled shield-ball prefabs, chosen by the element popped from the spawn list.
    /// </summary>
    public ApproachOrbitAroundPoint ShieldBallFirePrefab = null;
    public ApproachOrbitAroundPoint ShieldBallIcePrefab = null;
    public ApproachOrbitAroundPoint ShieldBallDarkPrefab = null;
    public ApproachOrbitAroundPoint ShieldBallMagicPrefab = null;
    /// <summary>
    /// Where each shield ball is taken from the pool before it starts orbiting the boss.
    /// </summary>
    public Transform ShieldSpawnPosition = null;
    /// <summary>
    /// When set, touching an object tagged "jumper" while grounded forces the next jump check to
    /// jump.
    /// </summary>
    public bool CheckForJumpers = false;
    /// <summary>
    /// x is horizontal speed scaled by facing, and y is vertical speed. The slow values apply while
    /// the light debuff runs.
    /// </summary>
    public Vector2 JumpStrength = Vector2.zero;
    public Vector2 SlowJumpStrength = Vector2.zero;
    public string GroundCastAnimName = "nemahdrai_body_castground_anim";
    public string GroundRainAnimName = "nemahdrai_body_castground_anim";
    public string GroundShieldAnimName = "nemahdrai_body_castground_anim";
    public string CascadeExplosionsAnimName = "nemahdrai_body_cascade_anim";
    /// <summary>
    /// Its length sets how many release shots fit in the shield burn interval.
    /// </summary>
    public AnimationClip GroundCastAnimClip = null;
    public Color CascadeChargePartColor = Color.white;
    public CascadingSpawner CascadingExplosions = null;
    /// <summary>
    /// Time between small-shot rolls during RunAndJumpAndShoot, and the chance that each roll
    /// fires.
    /// </summary>
    public float SmallShotCooldown = 4f;
    [NaughtyAttributes.Slider(0f, 1f)] public float SmallShotChance = .5f;
    public ProjectileLauncher SmallShotLauncher = null;
    /// <summary>
    /// Only its ProjectilePrefab and position are used, because skull shots are spawned directly
    /// from the pool rather than through LaunchVolley.
    /// </summary>
    public ProjectileLauncher SkullShotLauncher = null;
    public string FlyOffAnimName = "nemahdrai_body_flyoff_anim";

    // action states
    [Header("Flying Action States")]
    public NemahDraiFlyingActionState[] FlyingActionStates = null;
    [Header("Grounded Action States")]
    public NemahDraiGroundedActionState[] GroundedActionStates = null;

    /// <summary>
    /// Invoked after every shield ball is spawned, including those spawned by the interval timer.
    /// </summary>
    public UnityEvent OnShieldSpawn;

    // private components
    private Rigidbody2D _rigidbody = null;
    /// <summary>
    /// Enabled only in grounded states and disabled in flying states.
    /// </summary>
    private NPClookbelow _lookBelow = null;

    // anim params
    private AnimParams.Bool _hurt = null;

    // Note: each sub-brain needs its own reference to these to not interfere with other sub-brains after a soft reset
    private List<GameObject> _spawnedProjectiles = null;
    private List<GameObject> _spawnedShields = null;

    /// <summary>
    /// Maps a state Name to its action-state index. Grounded entries already include the
    /// flying-state offset.
    /// </summary>
    private Dictionary<string, int> _flyingStateIndices = null;
    private Dictionary<string, int> _groundedStateIndices = null;
    /// <summary>
    /// Holds action-state indices, not names, so it can be passed straight to setActionState.
    /// </summary>
    private List<int> _availableFlyingStates = null;
    private int _availableGroundedState = -1; // -1 => no action state index (only permitted for grounded action states since flying states can alternate)
    /// <summary>
    /// Both indices are set to -1 on entering a state, so the first pre-increment in the choose
    /// methods reads sequence index 0.
    /// </summary>
    private int _prevFlyingActionIndex = 0;
    private int _prevGroundedActionIndex = 0;

    /// <summary>
    /// Current and target run speed and acceleration. The targets switch to the slow values during
    /// the light debuff.
    /// </summary>
    private float _targetRunSpeed = 0f;
    private float _runSpeed = 0f;
    private float _runAccel = 0f;
    /// <summary>
    /// Zero only before the first run step, and filled from the mover's direction in that step.
    /// </summary>
    private int _targetRunDir = 0;
    private Timer _changeRunDirCooldown = null;

    // anim params
    private AnimParams.Bool _transitioning = null;
    /// <summary>
    /// True while flying toward a destination. The seek timer's callback clears it and stops the
    /// body.
    /// </summary>
    private AnimParams.Bool _seekingDestination = null;
    private AnimParams.Bool _attacking = null;
    private AnimParams.Float _yVelocity = null;
    /// <summary>
    /// Keeps the charge particles on only until the shot callback fires, or until the attack or
    /// transition ends.
    /// </summary>
    private bool _chargingAttack = false;

    /// <summary>
    /// Time fed to the destination's GetPositionAtTime while wandering, reset to 0 at each new
    /// seek.
    /// </summary>
    private float _wanderT = 0f;
    private float _wanderSpeed = 0f;
    /// <summary>
    /// Starts at 1 on each seek and grows toward DestinationHomingSpeed.
    /// </summary>
    private float _homingSpeed = 0f;
    private Timer _destinationSeekTimer = null;
    /// <summary>
    /// Mean position of all flying destinations, computed once in Awake and used to push seeks
    /// outward at their start.
    /// </summary>
    private Vector2 _destinationCenter = Vector2.zero;
    [SerializeField, ReadOnly] private NemahDraiFlyingDestination _currentFlyingDestination = null;

    /// <summary>
    /// Runs onChargeLimitReached if OnChargeLand has not paused it before the computed dive time
    /// ends.
    /// </summary>
    private Timer _chargeDownLimit = null;
    /// <summary>
    /// While it runs, chooseGroundedAction keeps returning the same run action instead of advancing
    /// the sequence.
    /// </summary>
    private Timer _runBehaviorTimer = null;
    private Timer _jumpCooldown = null;
    private Timer _smallShotCooldown = null;
    private Timer _lightRecoveryTimer = null;
    private Timer _shieldCreationIntervalTimer = null;

    // intermediary properties
    private float _currentJumpChance = 0f;
    /// <summary>
    /// Volleys fired so far and volleys wanted in the current attack. The attack ends when the
    /// count reaches the target.
    /// </summary>
    private int _shotCount = 0;
    private int _numShots = 0;
    private float _shotAngle = 0f;
    /// <summary>
    /// Shield balls spawned so far and the total built for the current cast.
    /// </summary>
    private int _shieldCount = 0;
    private int _numShields = 0;
    private NemahDraiBossBrain.ShotElementAffinity _rainElement = NemahDraiBossBrain.ShotElementAffinity.Fire;
    /// <summary>
    /// Element list for the current shield cast. One entry is taken per ball with Pop, and spawning
    /// pauses when it is empty.
    /// </summary>
    private List<NemahDraiBossBrain.ShotElementAffinity> _shieldTypesToSpawn = null;
    private delegate void OnShotDelegate();
    /// <summary>
    /// Set by each attack action and run by OnFlyingShot or OnGroundShot. _onFlyOffCallback is run
    /// by OnFlyOff.
    /// </summary>
    private OnShotDelegate _onShotCallback;
    private OnShotDelegate _onFlyOffCallback;
    /// <summary>
    /// Also sets the radius, orbit duration and explode event for later spawns and for release
    /// actions.
    /// </summary>
    private NemahDraiShieldCounts _mostRecentShieldCounts = null;
    /// <summary>
    /// One-shot flag that makes the next grounded choice a fly-off. It is set by EnterPhase while
    /// grounded and cleared by setActionState.
    /// </summary>
    private bool _mustFlyOffHigh = false;

    // readonly debug properties
    [SerializeField, ReadOnly] private NemahDraiFlyingAction _prevFlyingAction = NemahDraiFlyingAction.EMPTY;
    [SerializeField, ReadOnly] private NemahDraiGroundedAction _prevGroundedAction = NemahDraiGroundedAction.EMPTY;

    // intermediar
    private bool _controllingLinkShield = false;
    /// <summary>
    /// Set by the linked boss. While true, hits are handled as if Invulnerable.
    /// </summary>
    private bool _protectedByLinkShield = false;
    /// <summary>
    /// Set from trigger reactions and cleared at the end of every FixedUpdate, so it reflects only
    /// contact reported since the previous step.
    /// </summary>
    private bool _onJumper = false;
    private bool _mustCastLinkShield = false;
    /// <summary>
    /// True while the flying destinations are raised after a link break.
    /// </summary>
    private bool _wanderDestOffset = false;
    /// <summary>
    /// Action-state index of the flying state most recently chosen from _availableFlyingStates.
    /// </summary>
    private int _prevFlyingState = 0;
    /// <summary>
    /// Facing direction captured when a shield cast starts, and given to every ball of that cast.
    /// </summary>
    private int _shieldBallDir = 0;
    #endregion

    #region Inherited Methods
    /// <summary>
    /// Builds timers and animator params, hooks launcher destroy callbacks, and registers every
    /// action of every configured state with AddAction. A duplicate state Name makes Dictionary.Add
    /// throw.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Set components
        _rigidbody = GetComponent<Rigidbody2D>();
        _lookBelow = GetComponent<NPClookbelow>();

        // Set anim params
        _hurt = new AnimParams.Bool(_anim, "hurt");
        _transitioning = new AnimParams.Bool(_anim, "transitioning");
        _seekingDestination = new AnimParams.Bool(_anim, "seeking");
        _attacking = new AnimParams.Bool(_anim, "attacking");
        _yVelocity = new AnimParams.Float(_anim, "y_velocity");

        // Set initial properties
        _destinationSeekTimer = new Timer(1f, false, false, onBetweenDestinationPathComplete);
        _chargeDownLimit = new Timer(5f, false, false, onChargeLimitReached);
        _runBehaviorTimer = new Timer(1f, false, true, null);
        // Completing the run timer up front means the first run action sees it as not running and
        // starts a fresh duration.
        _runBehaviorTimer.complete();
        _jumpCooldown = new Timer(JumpCooldown, false, false, null);
        _smallShotCooldown = new Timer(SmallShotCooldown, false, false, null);
        _changeRunDirCooldown = new Timer(ChangeRunDirCooldown, false, true, null);
        _changeRunDirCooldown.complete();
        _lightRecoveryTimer = new Timer(LightRecoveryTime, false, false, onLightRecovery);
        _targetRunSpeed = RunSpeed;
        _runAccel = RunAccel;
        _spawnedProjectiles = new List<GameObject>();
        _spawnedShields = new List<GameObject>();
        // Repeats the spawn helper after the first ball, which comes from the shot callback, until
        // the element list runs out.
        _shieldCreationIntervalTimer = new Timer(ShieldCreationInterval, true, false, () => { onShieldSpawnHelper(); });

        // Launchers report destroyed projectiles here so they leave _spawnedProjectiles.
        ChargeLandLauncher.SetProjectileDestroyedCallback(onProjectileDestroyed);
        HomingShotLauncher.OnProjectileDestroyedCallback = onProjectileDestroyed;

        MegaShotLauncher.SetProjectileDestroyedCallback(onProjectileDestroyed);
        SmallShotLauncher.OnProjectileDestroyedCallback = onProjectileDestroyed;
        Spreadshot3Launcher.OnProjectileDestroyedCallback = onProjectileDestroyed;
        Spreadshot4Launcher.OnProjectileDestroyedCallback = onProjectileDestroyed;

        // Populate state action methods
        _destinationCenter = Vector2.zero;
        // For example, high destinations at (0,10) and (10,10) and low ones at (0,4) and (10,4)
        // give a center of (5,7).
        for (int i = 0; i < FlyToDestinationsHigh.Length; i++)
        {
            _destinationCenter += (Vector2)FlyToDestinationsHigh[i].transform.position;
        }
        for (int i = 0; i < FlyToDestinationsLow.Length; i++)
        {
            _destinationCenter += (Vector2)FlyToDestinationsLow[i].transform.position;
        }
        _destinationCenter /= FlyToDestinationsHigh.Length + FlyToDestinationsLow.Length;
        // Every enum value has an entry, so the lookups below cannot miss. EMPTY maps to no
        // method.
        Dictionary<NemahDraiFlyingAction, DoActionDelegate> flyingActions = new Dictionary<NemahDraiFlyingAction, DoActionDelegate>
        {
            { NemahDraiFlyingAction.EMPTY, null},
            { NemahDraiFlyingAction.Wait, flyingWaitAction},
            { NemahDraiFlyingAction.FlyToLowDestination, flyToLowDestinationAction},
            { NemahDraiFlyingAction.FlyToHighDestination, flyToHighDestinationAction},
            { NemahDraiFlyingAction.MegaIceDouble, megaIceDoubleAction},
            { NemahDraiFlyingAction.MegaFireDouble, megaFireDoubleAction},
            { NemahDraiFlyingAction.MegaIceTriple, megaIceTripleAction},
            { NemahDraiFlyingAction.MegaFireTriple, megaFireTripleAction},
            { NemahDraiFlyingAction.MegaIceHuge, megaIceHugeAction},
            { NemahDraiFlyingAction.MegaFireHuge, megaFireHugeAction},
            { NemahDraiFlyingAction.HomingShotsDouble, homingShotsDoubleAction},
            { NemahDraiFlyingAction.HomingShotsTriple, homingShotsTripleAction},
            { NemahDraiFlyingAction.SlowSpreadshot3, slowSpreadshot3Action},
            { NemahDraiFlyingAction.SlowSpreadshot4, slowSpreadshot4Action},
            { NemahDraiFlyingAction.ElementalRain, flyingRainAction},
            { NemahDraiFlyingAction.ChargeGround, chargeGroundAction},
            { NemahDraiFlyingAction.CreateShieldA, createShieldAAction},
            { NemahDraiFlyingAction.CreateShieldB, createShieldBAction},
            { NemahDraiFlyingAction.CreateShieldC, createShieldCAction},
            { NemahDraiFlyingAction.CreateShieldD, createShieldDAction},
            { NemahDraiFlyingAction.LinkedShield, createLinkedShieldAction}
        };
        Dictionary<NemahDraiGroundedAction, DoActionDelegate> groundedActions = new Dictionary<NemahDraiGroundedAction, DoActionDelegate>
        {
            { NemahDraiGroundedAction.EMPTY, null},
            { NemahDraiGroundedAction.Wait, groundedWaitAction},
            { NemahDraiGroundedAction.RunAndJump, runAndJumpAction},
            { NemahDraiGroundedAction.RunAndJumpAndShoot, runAndJumpAndShootAction},
            { NemahDraiGroundedAction.TripleShot, tripleShotAction},
            { NemahDraiGroundedAction.CreateShieldA, createShieldAAction},
            { NemahDraiGroundedAction.CreateShieldB, createShieldBAction},
            { NemahDraiGroundedAction.CreateShieldC, createShieldCAction},
            { NemahDraiGroundedAction.CreateShieldD, createShieldDAction},
            { NemahDraiGroundedAction.ReleaseShield, releaseShieldAction},
            { NemahDraiGroundedAction.ElementalRain, groundedRainAction},
            { NemahDraiGroundedAction.FlyOffLow, flyOffLowAction},
            { NemahDraiGroundedAction.FlyOffHigh, flyOffHighAction},
            { NemahDraiGroundedAction.CascadeExplosions, cascadeExplosionsAction},
            { NemahDraiGroundedAction.SkullsShot, skullShotAction},
        };

        _flyingStateIndices = new Dictionary<string, int>();
        for (int i = 0; i < FlyingActionStates.Length; i++)
        {
            NemahDraiFlyingActionState state = FlyingActionStates[i];
            // Names are the keys EnterPhase looks up, so each must be unique across flying states.
            _flyingStateIndices.Add(state.Name, i);

            for (int j = 0; j < state.ActionSequence.Length; j++)
            {
                NemahDraiFlyingAction action = state.ActionSequence[j];
                // Each method is registered under the state index and the action's enum value,
                // which is the value _actionChoice later holds.
                AddAction(flyingActions[action], i, (int)action);
            }

            // Hack: Add it to all Flying states to prevent "chooseAction()" from recursively calling itself if LinkedShield is the first action index in a flying state
            if (AutoCastsLinkShield)
            {
                AddAction(createLinkedShieldAction, i, (int)NemahDraiFlyingAction.LinkedShield);
            }
        }
        _groundedStateIndices = new Dictionary<string, int>();
        for (int i = 0; i < GroundedActionStates.Length; i++)
        {
            // For example, with three flying states, grounded states get indices 3, 4, and so on.
            int index = i + FlyingActionStates.Length;
            NemahDraiGroundedActionState state = GroundedActionStates[i];
            _groundedStateIndices.Add(state.Name, index);

            for (int j = 0; j < state.ActionSequence.Length; j++)
            {
                NemahDraiGroundedAction action = state.ActionSequence[j];
                AddAction(groundedActions[action], index, (int)action);
            }
        }
    }
    /// <summary>
    /// _mustCastLinkShield starts true only for auto-casting bosses, so their first flying choice
    /// is LinkedShield.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        _mustCastLinkShield = AutoCastsLinkShield;
        HeadRenderer.sortingOrder = _spriteRenderer.sortingOrder + 1;
    }
    protected override void BecomeAware()
    { }

    // Pass null for either param to indiciate that the brain shouldn't have any of those action states
    public void EnterPhase(string[] flyingStates, string groundedState)
    {
        // The mode is read before any state changes, so the switch below reacts to the mode the
        // boss was in when the phase began.
        NemahDraiBehaviorState currentBehaviorState = CurrentState.BehaviorState;
        // The list is reused across phases, and its contents are replaced each time.
        if (_availableFlyingStates == null)
        {
            _availableFlyingStates = new List<int>();
        }
        else
        {
            _availableFlyingStates.Clear();
        }
        if (flyingStates != null)
        {
            for (int i = 0; i < flyingStates.Length; i++)
            {
                string fStateName = flyingStates[i];
                // Unknown names are logged and skipped, so the list can end up shorter than the
                // input.
                if (!_flyingStateIndices.ContainsKey(fStateName))
                {
                    Debug.LogError("NemahDraiBossBrain doesn't have a flying action state named '" + fStateName + "'!");
                }
                else
                {
                    _availableFlyingStates.Add(_flyingStateIndices[flyingStates[i]]);
                }
            }
        }
        // An empty grounded name sets -1, meaning that flying hits and charge landings never
        // switch to a grounded state.
        if (groundedState.IsEmpty())
        {
            _availableGroundedState = -1;
        }
        else if (!_groundedStateIndices.ContainsKey(groundedState))
        {
            Debug.LogError("NemahDraiBossBrain doesn't have a grounded action state named '" + groundedState + "'!");
        }
        else
        {
            _availableGroundedState = _groundedStateIndices[groundedState];
        }

        switch (currentBehaviorState)
        {
            case NemahDraiBehaviorState.Flying:
                // no checks yet
                break;
            // The flag must be set after setActionState, which clears it. A boss already on the
            // ground takes the new grounded state and flies off high at its next choice.
            case NemahDraiBehaviorState.Grounded:
                setActionState(_availableGroundedState);
                _mustFlyOffHigh = true;
                return;
        }
        // A boss in the air starts a random available flying state.
        _prevFlyingState = _availableFlyingStates[UnityEngine.Random.Range(0, _availableFlyingStates.Count)];
        setActionState(_prevFlyingState);
    }

    /// <summary>
    /// Blocks new actions while a transition, an attack animation or a destination seek is running.
    /// </summary>
    protected override bool CanAct()
    {
        return !_transitioning.Value && !_attacking.Value && !_seekingDestination.Value && base.CanAct();
    }
    /// <summary>
    /// The action-delay countdown also freezes during those, so an action's delay counts only after
    /// its busy flag clears.
    /// </summary>
    protected override void UpdateActionDelay()
    {
        if (!_transitioning.Value && !_attacking.Value && !_seekingDestination.Value)
        {
            base.UpdateActionDelay();
        }
    }
    protected override void ChooseAction()
    {
        switch (CurrentState.BehaviorState)
        {
            case NemahDraiBehaviorState.Flying:
                chooseFlyingAction();
                return;
            case NemahDraiBehaviorState.Grounded:
                chooseGroundedAction();
                return;
        }
    }
    /// <summary>
    /// Picks the next flying action. A pending link-shield cast comes first, otherwise the sequence
    /// advances with wrap-around, and raised destinations are lowered again.
    /// </summary>
    private void chooseFlyingAction()
    {
        // choose a new action to 'do'
        NemahDraiFlyingActionState state = FlyingActionStates[CurrentActionState];
        // The sequence index is not advanced here, so LinkedShield repeats until
        // onCreateLinkedShieldHelper clears the flag, and the sequence then resumes where it left
        // off.
        if (AutoCastsLinkShield && _mustCastLinkShield)
        {
            _actionChoice = (int)NemahDraiFlyingAction.LinkedShield;
            _prevFlyingAction = NemahDraiFlyingAction.LinkedShield;
        }
        else if (state.ActionSequence.Length > 0)
        {
            // Pre-increment from the -1 set by setActionState. For example, a sequence of three
            // reads 0, 1, 2, 0, and so on.
            _prevFlyingActionIndex++;
            // At the end of the sequence the index wraps. It may also rotate to the next flying
            // state, which is then read again.
            if (_prevFlyingActionIndex >= state.ActionSequence.Length)
            {
                if (AlternateFlyingStatesWhenPoolEnd)
                {
                    // If the current state is not in the list, IndexOf returns -1, so rotation
                    // starts from the list's first entry.
                    int nextPos = _availableFlyingStates.IndexOf(_prevFlyingState) + 1;
                    if (nextPos >= _availableFlyingStates.Count)
                    {
                        nextPos = 0;
                    }
                    // The list position is turned back into a raw state index for setActionState.
                    _prevFlyingState = _availableFlyingStates[nextPos];
                    setActionState(_prevFlyingState);
                    state = FlyingActionStates[CurrentActionState];
                }
                _prevFlyingActionIndex = 0;
            }
            _actionChoice = (int)state.ActionSequence[_prevFlyingActionIndex];
            _prevFlyingAction = (NemahDraiFlyingAction)_actionChoice;
        }
        else
        {
            // Action 0 is the EMPTY entry, which was registered with no method.
            _actionChoice = 0;
        }

        // This undoes the raise applied in turnOffLinkShield. For example, a destination at y 10
        // with an offset of 4 moves to 14 on the break and back to 10 here.
        if (_wanderDestOffset)
        {
            _wanderDestOffset = false;
            for (int i = 0; i < FlyToDestinationsHigh.Length; i++)
            {
                FlyToDestinationsHigh[i].transform.SetY(FlyToDestinationsHigh[i].transform.position.y - WanderDestOffsetAfterLinkBroke);
            }
            for (int i = 0; i < FlyToDestinationsLow.Length; i++)
            {
                FlyToDestinationsLow[i].transform.SetY(FlyToDestinationsLow[i].transform.position.y - WanderDestOffsetAfterLinkBroke);
            }
        }
    }
    /// <summary>
    /// Picks the next grounded action. A pending fly-off wins, otherwise a running run behavior
    /// repeats, and otherwise the sequence advances.
    /// </summary>
    private void chooseGroundedAction()
    {
        // choose a new action to 'do'
        NemahDraiGroundedActionState state = GroundedActionStates[CurrentActionState - FlyingActionStates.Length];
        _actionChoice = 0;

        // Prefers FlyOffHigh and falls back to FlyOffLow. If the state has neither, the sequence
        // is used as usual.
        if (_mustFlyOffHigh)
        {
            _mustFlyOffHigh = false;
            if (hasActionInCurrentState((int)NemahDraiGroundedAction.FlyOffHigh))
            {
                _actionChoice = (int)NemahDraiGroundedAction.FlyOffHigh;
            }
            else if (hasActionInCurrentState((int)NemahDraiGroundedAction.FlyOffLow))
            {
                _actionChoice = (int)NemahDraiGroundedAction.FlyOffLow;
            }
        }

        if ((_actionChoice == 0) && state.ActionSequence.Length > 0)
        {
            // If not stuck in the series of maneuvers that provide "light recovery," reset these so we do the light recovery immediately
            if (!_runBehaviorTimer.IsRunning)
            {
                // The cooldowns are reset and paused here and started again by the first run step
                // that checks them, so each new run begins with a full cooldown.
                _jumpCooldown.reset();
                _jumpCooldown.Paused = true;
                _smallShotCooldown.reset();
                _smallShotCooldown.Paused = true;
                _currentJumpChance = JumpChance;

                // The index advances only when no run behavior is active. For example, a
                // RunAndJump lasting 3 seconds is chosen again every step until its timer ends.
                _prevGroundedActionIndex++;
                if (_prevGroundedActionIndex >= state.ActionSequence.Length)
                {
                    _prevGroundedActionIndex = 0;
                }
            }

            _actionChoice = (int)state.ActionSequence[_prevGroundedActionIndex];
            _prevGroundedAction = (NemahDraiGroundedAction)_actionChoice;
        }
    }
    protected override void FixedUpdate()
    {
        // Note: This needs to be here because we can't apply grounded state anim params if we're spinning in the air (as soon as we leave the ground NPCPlatformer turns off)
        if (!_moveForward.enabled)
        {
            _anim.SetBool(GROUNDED_PARAM, _moveForward.grounded);
        }

        // All of these timers tick only here, at the physics rate.
        _chargeDownLimit.update();
        _runBehaviorTimer.update();
        _changeRunDirCooldown.update();
        _jumpCooldown.update();
        _smallShotCooldown.update();
        _lightRecoveryTimer.update();
        _shieldCreationIntervalTimer.update();

        base.FixedUpdate();
        // Once on, the charge particles stay on until neither an attack nor a transition is
        // running, or until the shot callback clears _chargingAttack.
        if (ChargeParticles.IsAttacking)
        {
            ChargeParticles.IsAttacking = (_attacking.Value || _transitioning.Value) && _chargingAttack;
        }

        // Flying movement pauses during the charge transition and while hurt, which also freezes
        // the seek timer.
        if (CurrentState.BehaviorState == NemahDraiBehaviorState.Flying
            && !_transitioning.Value && !_hurt.Value)
        {
            _destinationSeekTimer.update();
            if (_seekingDestination.Value)
            {
                Vector2 toDestNorm = (_currentFlyingDestination.transform.position - transform.position);
                // Time needed to brake from the approach speed. For example, 8/12 is about 0.67 s,
                // so a 2.1 s seek accelerates for about the first 1.43 s and then slows.
                float homingDur = DestinationApproachSpeed / DestinationApproachAccel;
                float speed = _destinationSeekTimer.TimeRemaining > homingDur ? MathExtensions.Approach(_rigidbody.velocity.magnitude, DestinationApproachSpeed, DestinationApproachAccel * Time.fixedDeltaTime)
                    : MathExtensions.Approach(_rigidbody.velocity.magnitude, 0.1f, DestinationApproachAccel * Time.fixedDeltaTime); // lagacy hard coded 0.1f magic
                Vector2 dirNorm = _rigidbody.velocity.normalized;
                // The heading turns toward the destination with a weight of _homingSpeed times the
                // step time. For example, 16 × 0.02 gives 0.32, so steering grows stronger as
                // _homingSpeed rises.
                dirNorm = (dirNorm + toDestNorm.normalized * _homingSpeed * Time.fixedDeltaTime).normalized;
                _rigidbody.velocity = dirNorm * speed;
                _homingSpeed = MathExtensions.Approach(_homingSpeed, DestinationHomingSpeed, DestinationHomingAccel * Time.fixedDeltaTime);
            }
            else
            {
                // Wandering follows the destination's own path over time, using the nearest
                // destination if none has been chosen.
                guaranteeCurrentFlyingDestination();

                // Multipliers stack. For example, a speed of 4, raised by 2 after a link break and
                // halved by light, gives 4.
                float targetSpeed = !_attacking.Value ? WanderSpeed : AttackingWanderSpeed;
                if (_wanderDestOffset)
                {
                    targetSpeed *= WanderSpeedPostLinkStunMult;
                }
                if (_lightRecoveryTimer.IsRunning)
                {
                    targetSpeed *= SlowWanderSpeedMult;
                }
                Vector2 target = _currentFlyingDestination.GetPositionAtTime(_wanderT);
                _wanderSpeed = MathExtensions.Approach(_wanderSpeed, targetSpeed, WanderAccel * Time.fixedDeltaTime);
                // The boss moves by setting the transform directly, and MoveTowards never passes
                // the target point.
                transform.SetPosition2D(Vector2.MoveTowards(transform.position, target, _wanderSpeed * Time.fixedDeltaTime));

                _wanderT += Time.fixedDeltaTime;
            }
        }

        _yVelocity.Value = _rigidbody.velocity.y;
        // Cleared after this step's actions have run, so a jumper only counts if it is reported
        // again.
        _onJumper = false;
    }
    /// <summary>
    /// Also clears hurt, so flying movement and seeking resume after a stun.
    /// </summary>
    protected override void ResetStun()
    {
        base.ResetStun();
        _hurt.Value = false;
    }
    /// <summary>
    /// Reverses what ApplyDeath switched off and plays the fly-off. The animation's OnFlyOff then
    /// picks a random available flying state, so that list must not be empty.
    /// </summary>
    public void ReturnFromDead()
    {
        Trail.SetActive(true);
        enabled = true;
        TalkingScript.enabled = true;
        _npcid.state = State.normal;
        _anim.Reset();
        flyOffHighAction();
    }
    /// <summary>
    /// Clears every busy flag, drops any link shield, stops shield spawning, and broadcasts both
    /// explode events so existing shield balls react. Disabling the component stops FixedUpdate.
    /// </summary>
    protected override void ApplyDeath()
    {
        base.ApplyDeath();
        Trail.SetActive(false);

        resetState();
        turnOffLinkShield();
        _shieldCreationIntervalTimer.Paused = true;
        TalkingScript.StopTalking();
        TalkingScript.enabled = false;

        _rigidbody.gravityScale = GroundedGravity;

        GlobalEvents.SendEvent(new EventNotifier.Event(EXPLODE_SHIELD_CLOSE_EVENT));
        GlobalEvents.SendEvent(new EventNotifier.Event(EXPLODE_SHIELD_FAR_EVENT));
        _anim.Play(DeathAnimName);
        enabled = false;
    }

    /// <summary>
    /// Entries already destroyed compare equal to null in Unity and are skipped. The rest are
    /// returned to their pool.
    /// </summary>
    public void DestroyAllProjectiles()
    {
        while (_spawnedProjectiles.Count > 0)
        {
            GameObject proj = _spawnedProjectiles.Pop();
            if (proj != null)
            {
                proj.PooledRelease();
            }
        }
        while (_spawnedShields.Count > 0)
        {
            GameObject shield = _spawnedShields.Pop();
            if (shield != null)
            {
                shield.PooledRelease();
            }
        }
    }
    #endregion

    #region Action State Methods
    private void flyingWaitAction()
    {
        ActionDelay = UnityEngine.Random.Range(FlyingWaitDurationRange.x, FlyingWaitDurationRange.y);
    }
    /// <summary>
    /// The random pick avoids the current destination when it can.
    /// </summary>
    private void flyToLowDestinationAction()
    {
        _currentFlyingDestination = getRandomLowFlyingDestination(false);
        seekDestinationHelper(false);
        ActionDelay = UnityEngine.Random.Range(0.1f, 0.125f); // very hack
    }
    private void flyToHighDestinationAction()
    {
        _currentFlyingDestination = getRandomHighFlyingDestination(false);
        seekDestinationHelper(false);
        ActionDelay = UnityEngine.Random.Range(0.1f, 0.125f); // very hack
    }
    /// <summary>
    /// Starts a timed seek toward _currentFlyingDestination. It resets wander and homing values and
    /// gives an initial push: straight up from the ground, or from the air a blend of
    /// away-from-center and toward-destination.
    /// </summary>
    private void seekDestinationHelper(bool grounded)
    {
        _wanderT = 0f;
        _wanderSpeed = 0f;
        _homingSpeed = 1f;
        // For example, with a base of 0.1, 0.2 per unit and a distance of 10, the seek timer runs
        // for 2.1 s.
        _destinationSeekTimer.reset(DestinationApproachBaseDuration + DestinationApproachTimePerDist * Vector2.Distance(transform.position, _currentFlyingDestination.transform.position));
        _destinationSeekTimer.start();
        _seekingDestination.Value = true;
        Vector2 beginSeekingDir = Vector2.zero;
        if (!grounded)
        {
            Vector2 toCenterNorm = ((Vector2)transform.position - _destinationCenter);
            // The sum is normalized afterward, so only its direction matters. If the two parts
            // cancel, the push is zero.
            beginSeekingDir = (toCenterNorm.normalized * 1f + ((Vector2)_currentFlyingDestination.transform.position - (Vector2)transform.position).normalized) / 3f;
        }
        else
        {
            beginSeekingDir = Vector2.up;
        }
        _rigidbody.velocity = beginSeekingDir.normalized * BeginDestinationApproachPush;
    }

    /// <summary>
    /// _numShots is how many OnFlyingShot events fire volleys before the attack ends. The particle
    /// color follows the shot prefab's sprite color.
    /// </summary>
    private void megaIceDoubleAction()
    {
        _numShots = 2;
        MegaShotLauncher.SetProjectilePrefab(IceMegaShotPrefab);
        ChargeParticles.ParticleColor = IceMegaShotPrefab.GetComponent<SpriteRenderer>().color;
        megaShotActionHelper();
    }
    private void megaFireDoubleAction()
    {
        _numShots = 2;
        MegaShotLauncher.SetProjectilePrefab(FireMegaShotPrefab);
        ChargeParticles.ParticleColor = FireMegaShotPrefab.GetComponent<SpriteRenderer>().color;
        megaShotActionHelper();
    }
    private void megaIceTripleAction()
    {
        _numShots = 3;
        MegaShotLauncher.SetProjectilePrefab(IceMegaShotPrefab);
        ChargeParticles.ParticleColor = IceMegaShotPrefab.GetComponent<SpriteRenderer>().color;
        megaShotActionHelper();
    }
    private void megaFireTripleAction()
    {
        _numShots = 3;
        MegaShotLauncher.SetProjectilePrefab(FireMegaShotPrefab);
        ChargeParticles.ParticleColor = FireMegaShotPrefab.GetComponent<SpriteRenderer>().color;
        megaShotActionHelper();
    }
    private void megaIceHugeAction()
    {
        _numShots = 5;
        MegaShotLauncher.SetProjectilePrefab(IceMegaShotPrefab);
        ChargeParticles.ParticleColor = IceMegaShotPrefab.GetComponent<SpriteRenderer>().color;
        megaShotActionHelper();
    }
    private void megaFireHugeAction()
    {
        _numShots = 5;
        MegaShotLauncher.SetProjectilePrefab(FireMegaShotPrefab);
        ChargeParticles.ParticleColor = FireMegaShotPrefab.GetComponent<SpriteRenderer>().color;
        megaShotActionHelper();
    }
    /// <summary>
    /// Resets the shot count and arms the mega volley callback before the prep animation starts.
    /// </summary>
    private void megaShotActionHelper()
    {
        _shotCount = 0;
        _onShotCallback = onMegaShotHelper;
        ChargeParticles.IsAttacking = true;
        flyingCastHelper(MegaShotPrepAnimName);
    }
    private void homingShotsDoubleAction()
    {
        _numShots = 2;
        homingShotsHelper();
    }
    private void homingShotsTripleAction()
    {
        _numShots = 3;
        homingShotsHelper();
    }
    private void homingShotsHelper()
    {
        _shotCount = 0;
        _onShotCallback = onHomingShotHelper;
        // Randomizes which side the first homing volley fires toward, since the callback flips the
        // value before firing.
        _homingShotDir = UnityEngine.Random.value < 0.5f ? -1 : 1;
        flyingCastHelper(HomingShotPrepAnimName);
    }
    /// <summary>
    /// A spreadshot fires a single volley, and its callback ends the attack.
    /// </summary>
    private void slowSpreadshot3Action()
    {
        // NOTE: FACE TOWARD PLAYER
        _onShotCallback = onSpreadshot3Helper;
        flyingCastHelper(SpreadShotPrepAnimName);
    }
    private void slowSpreadshot4Action()
    {
        // NOTE: FACE TOWARD PLAYER
        _onShotCallback = onSpreadshot4Helper;
        flyingCastHelper(SpreadShotPrepAnimName);
    }
    private void flyingRainAction()
    {
        _onShotCallback = onElementalRainHelper;
        determineRainElement();
        flyingCastHelper(FlyingRainPrepAnimName);
    }
    /// <summary>
    /// Picks any of the four elements uniformly, because the integer Random.Range excludes Count.
    /// </summary>
    private void determineRainElement()
    {
        _rainElement = (NemahDraiBossBrain.ShotElementAffinity)UnityEngine.Random.Range(0, (int)NemahDraiBossBrain.ShotElementAffinity.Count);
        switch (_rainElement)
        {
            case NemahDraiBossBrain.ShotElementAffinity.Fire:
                break;
            case NemahDraiBossBrain.ShotElementAffinity.Ice:
                break;
            case NemahDraiBossBrain.ShotElementAffinity.Dark:
                break;
        }
    }
    /// <summary>
    /// Begins the dive: rise with the prep speed and gravity, and hold _transitioning, which blocks
    /// actions and hits, until OnChargeLandComplete. OnChargeDown, OnChargeLand and
    /// OnChargeLandComplete carry it through.
    /// </summary>
    private void chargeGroundAction()
    {
        _transitioning.Value = true;
        ChargeParticles.IsAttacking = true;
        _anim.Play(ChargeDownPrepAnimName);
        _rigidbody.velocity = Vector2.up * ChargeDownPrepSpeed;
        _rigidbody.gravityScale = ChargeDownPrepGravity;
        TalkingScript.StopTalking();
        ChargeParticles.ParticleColor = Color.white;

        ActionDelay = UnityEngine.Random.Range(0.1f, 0.15f); // very hack
    }
    /// <summary>
    /// Shared start for flying attacks. It faces the player, raises the cast event, blocks actions
    /// with _attacking and plays the prep clip.
    /// </summary>
    private void flyingCastHelper(string animName)
    {
        _chargingAttack = true;
        faceTowardPlayer();
        GlobalEvents.SendEvent(new EventNotifier.Event("DRAI_BOSS_CAST"));
        _attacking.Value = true;
        _anim.Play(animName);

        ActionDelay = UnityEngine.Random.Range(0.1f, 0.15f); // very hack
    }

    /// <summary>
    /// Slows the mover to a stop while waiting on the ground.
    /// </summary>
    private void groundedWaitAction()
    {
        _moveForward.deceleration = 0.92f;
        _runSpeed = 0f;

        ActionDelay = UnityEngine.Random.Range(GroundedWaitDurationRange.x, GroundedWaitDurationRange.y);
    }
    /// <summary>
    /// The run timer starts only if it is not already running, and each call runs one short step.
    /// This action is chosen again every step until the timer ends.
    /// </summary>
    private void runAndJumpAction()
    {
        if (!_runBehaviorTimer.IsRunning)
        {
            _runBehaviorTimer.reset(UnityEngine.Random.Range(RunAndJumpDurationRange.x, RunAndJumpDurationRange.y));
            _runBehaviorTimer.start();
        }

        if (!checkForJumpHelper())
        {
            runActionHelper();
        }
    }
    /// <summary>
    /// Small shots take priority over jumps whenever their cooldown has completed. The cooldown
    /// restarts whether or not the roll fires, and the first call only starts the paused cooldown.
    /// </summary>
    private void runAndJumpAndShootAction()
    {
        if (!_runBehaviorTimer.IsRunning)
        {
            _runBehaviorTimer.reset(UnityEngine.Random.Range(RunAndJumpAndShootDurationRange.x, RunAndJumpAndShootDurationRange.y));
            _runBehaviorTimer.start();
        }

        bool actionChosen = false;
        if (_smallShotCooldown.Completed)
        {
            // NOTE: bypasses jump cooldown and does small shot instead
            if (UnityEngine.Random.value < SmallShotChance)
            {
                actionChosen = true;
                smallShotActionHelper();
            }
            _smallShotCooldown.resetAndStart();
        }
        else if (_smallShotCooldown.Paused)
        {
            _smallShotCooldown.start();
        }

        if (!actionChosen)
        {
            actionChosen = checkForJumpHelper();
        }
        if (!actionChosen)
        {
            runActionHelper();
        }
    }
    /// <summary>
    /// Returns true when it starts a jump. Touching a jumper forces both the check and the jump,
    /// skipping the cooldown and the chance roll.
    /// </summary>
    private bool checkForJumpHelper()
    {
        if (_jumpCooldown.Completed || _onJumper)
        {
            _jumpCooldown.resetAndStart();
            if (_onJumper || UnityEngine.Random.value < _currentJumpChance)
            {
                _currentJumpChance = JumpChance;
                jumpActionHelper();
                return true;
            }
            else
            {
                // A failed roll raises the chance toward 1. For example, 0.25 becomes 0.5 with an
                // increase of 0.25.
                _currentJumpChance = MathExtensions.Approach(_currentJumpChance, 1f, JumpChanceIncrease);
            }
        }
        else if (_jumpCooldown.Paused)
        {
            _jumpCooldown.start();
        }

        return false;
    }
    /// <summary>
    /// One step of running toward the player: pick the target direction, slow to near zero before
    /// reversing, then speed up toward the target speed.
    /// </summary>
    private void runActionHelper()
    {
        // Start a time-based countdown to consider a new direction
        if (_changeRunDirCooldown.Completed)
        {
            // The cooldown restarts only when the direction really changes, so a steady target
            // keeps being re-checked every step.
            int calcDir = determineRunDirection();
            if (calcDir != _targetRunDir)
            {
                _targetRunDir = calcDir;
                _changeRunDirCooldown.resetAndStart();
            }
        }

        // NOTE: For the first frame only
        if (_targetRunDir == 0)
        {
            _targetRunDir = _moveForward.dir;
        }
        faceDir(_moveForward.dir);

        // If we're currently moving in the same direction as our target...
        if (_moveForward.dir == _targetRunDir)
        {
            // For example, with a target speed of 8, acceleration of 10 and a 0.02 s step, speed
            // rises by 0.2 per step, reaching full speed in 40 steps.
            _runSpeed = MathExtensions.Approach(_runSpeed, _targetRunSpeed, _runAccel * Time.fixedDeltaTime);
        }
        else
        {
            _runSpeed = MathExtensions.Approach(_runSpeed, 0f, _runAccel * Time.fixedDeltaTime);
            // The facing flips only once the speed is nearly zero, so the boss brakes before
            // turning.
            if (Mathf.Abs(_runSpeed) < 0.23f) // legacy hard coded 0.23f magic . . .
            {
                _moveForward.dir = _targetRunDir;
            }
        }

        _moveForward.speed = _runSpeed;
        _moveForward.deceleration = 0.99f;

        ActionDelay = 0.01f; // very hack . . .
    }
    /// <summary>
    /// Stops running and plays the jump clip. OnJump applies the jump velocity.
    /// </summary>
    private void jumpActionHelper()
    {
        _runSpeed = 0f;
        _moveForward.deceleration = 0.9f;
        _anim.Play(JumpAnimName);

        ActionDelay = 1f; // hacky delay (until we land)
    }
    /// <summary>
    /// A single small shot fired on the move. It ends after one OnGroundShot.
    /// </summary>
    private void smallShotActionHelper()
    {
        faceTowardPlayer();
        _runSpeed = 0f;
        _moveForward.deceleration = 0.99f;
        _anim.Play(GroundCastAnimName);
        _attacking.Value = true;
        _shotCount = 0;
        _numShots = 1;
        _onShotCallback = onSmallShotHelper;

        ChargeParticles.ParticleColor = Color.white;
        ActionDelay = 0.1f; // very hacky delay until we land
    }

    /// <summary>
    /// Grounded rain sets the callback, starts the cast, and picks the element before the shot
    /// event can run.
    /// </summary>
    private void groundedRainAction()
    {
        faceTowardPlayer();
        _onShotCallback = onElementalRainHelper;
        groundedCastHelper();
        _anim.Play(GroundRainAnimName);
        determineRainElement();

        ActionDelay = UnityEngine.Random.Range(0.1f, 0.15f); // very hack
    }
    /// <summary>
    /// Three OnGroundShot events each fire one small volley, and the third ends the attack.
    /// </summary>
    private void tripleShotAction()
    {
        faceTowardPlayer();
        _shotCount = 0;
        _numShots = 3;
        _onShotCallback = onSmallShotHelper;
        groundedCastHelper();
        _anim.Play(GroundCastAnimName);

        ChargeParticles.ParticleColor = Color.white;
        ActionDelay = UnityEngine.Random.Range(0.1f, 0.15f); // very hack
    }

    /// <summary>
    /// A single skull projectile, spawned and tracked by onSkullShotHelper.
    /// </summary>
    private void skullShotAction()
    {
        faceTowardPlayer();
        _shotCount = 0;
        _numShots = 1;
        _onShotCallback = onSkullShotHelper;
        groundedCastHelper();
        _anim.Play(GroundCastAnimName);

        ChargeParticles.ParticleColor = Color.white;
        ActionDelay = UnityEngine.Random.Range(0.1f, 0.15f); // very hack
    }

    private void createShieldAAction()
    {
        createShieldActionHelper(ShieldCountsA);
    }
    private void createShieldBAction()
    {
        createShieldActionHelper(ShieldCountsB);
    }
    private void createShieldCAction()
    {
        createShieldActionHelper(ShieldCountsC);
    }
    private void createShieldDAction()
    {
        createShieldActionHelper(ShieldCountsD);
    }
    /// <summary>
    /// Builds the element order for a shield cast and starts the cast. The first ball comes from
    /// the shot callback and the rest from the interval timer.
    /// </summary>
    private void createShieldActionHelper(NemahDraiShieldCounts counts)
    {
        _mostRecentShieldCounts = counts;
        if (_shieldTypesToSpawn == null)
        {
            // Created once with room to spare, then cleared and reused on later casts.
            _shieldTypesToSpawn = new List<ShotElementAffinity>((int)ShotElementAffinity.Count + 5);
        }
        else
        {
            _shieldTypesToSpawn.Clear();
        }

        switch (counts.Grouping)
        {
            case ShieldType.Grouped:
                compileGroupedShieldTypesList(counts);
                break;
            case ShieldType.Alternating:
                compileAlternatingShieldTypesList(counts, false);
                break;
            case ShieldType.HalfGrouped:
                compileAlternatingShieldTypesList(counts, true);
                break;
        }

        _shieldCount = 0;
        _numShields = _shieldTypesToSpawn.Count;
        // _onShotCallback runs the same spawn helper that the interval timer repeats.
        _onShotCallback = onShieldSpawnHelper;

        if (CurrentState.BehaviorState == NemahDraiBossBrain.NemahDraiBehaviorState.Grounded)
        {
            groundedCastHelper();
            _anim.Play(GroundShieldAnimName);
        }
        else
        {
            flyingCastHelper(FlyingShieldPrepAnimName);
        }
        // The orbit direction is captured from the current facing. A flying cast has just turned
        // toward the player, and a grounded cast has not.
        _shieldBallDir = _moveForward.dir;
        ChargeParticles.ParticleColor = Color.white;

        ActionDelay = UnityEngine.Random.Range(0.2f, 0.25f); // very hack
    }

    /// <summary>
    /// Does nothing while this boss already controls a link, so a forced LinkedShield choice passes
    /// harmlessly.
    /// </summary>
    private void createLinkedShieldAction()
    {
        if (_controllingLinkShield)
        {
            return;
        }
        ChargeParticles.ParticleColor = LinkShieldChargePartColor;
        ChargeParticles.IsAttacking = true;
        _onShotCallback = onCreateLinkedShieldHelper;
        flyingCastHelper(CastLinkShieldAnimName);
    }
    /// <summary>
    /// Adds each element's balls as one block, starting at a random element and stepping up or down
    /// with wrap-around. For example, starting at Ice stepping down gives Ice, Fire, Magic, Dark.
    /// </summary>
    private void compileGroupedShieldTypesList(NemahDraiShieldCounts counts)
    {
        ShotElementAffinity starType = (ShotElementAffinity)UnityEngine.Random.Range(0, (int)ShotElementAffinity.Count);
        int direction = UnityEngine.Random.value < 0.5f ? -1 : 1;
        for (int i = 0; i < (int)ShotElementAffinity.Count; i++)
        {
            switch (starType)
            {
                case ShotElementAffinity.Fire:
                    addShieldTypesToStack(ShotElementAffinity.Fire, counts.NumFire);
                    break;
                case ShotElementAffinity.Ice:
                    addShieldTypesToStack(ShotElementAffinity.Ice, counts.NumIce);
                    break;
                case ShotElementAffinity.Dark:
                    addShieldTypesToStack(ShotElementAffinity.Dark, counts.NumDark);
                    break;
                case ShotElementAffinity.Magic:
                    addShieldTypesToStack(ShotElementAffinity.Magic, counts.NumMagic);
                    break;
            }
            starType += direction;
            if (starType >= ShotElementAffinity.Count)
            {
                starType = ShotElementAffinity.Fire;
            }
            else if (starType < ShotElementAffinity.Fire)
            {
                starType = ShotElementAffinity.Magic;
            }
        }
    }
    /// <summary>
    /// Visits elements round-robin from a random start, adding one ball per visit (or half the
    /// count when half-grouped) until all counts are used. Zero-count elements are passed over. For
    /// example, Fire 2 and Ice 1 starting at Fire and stepping up gives Fire, Ice, Fire.
    /// </summary>
    private void compileAlternatingShieldTypesList(NemahDraiShieldCounts counts, bool halfGrouped)
    {
        ShotElementAffinity starType = (ShotElementAffinity)UnityEngine.Random.Range(0, (int)ShotElementAffinity.Count);
        int direction = UnityEngine.Random.value < 0.5f ? -1 : 1;

        int calcFireCount = counts.NumFire;
        int calcIceCount = counts.NumIce;
        int calcDarkCount = counts.NumDark;
        int calcMagicCount = counts.NumMagic;

        // In half-grouped mode each visit adds half of that element's count. Example: NumFire 5
        // adds 2, 2, then 1. A count of 1 adds 1 at a time.
        int fireVal = halfGrouped ? Mathf.Max(1, calcFireCount / 2) : 1;
        int iceVal = halfGrouped ? Mathf.Max(1, calcIceCount / 2) : 1;
        int darkVal = halfGrouped ? Mathf.Max(1, calcDarkCount / 2) : 1;
        int magicVal = halfGrouped ? Mathf.Max(1, calcMagicCount / 2) : 1;

        // Each pass takes at least one from any element it visits, so the loop ends once every
        // count reaches zero.
        while (calcFireCount + calcIceCount + calcDarkCount + calcMagicCount > 0)
        {
            switch (starType)
            {
                case ShotElementAffinity.Fire:
                    if (calcFireCount > 0)
                    {
                        addShieldTypesToStack(ShotElementAffinity.Fire, Mathf.Min(calcFireCount, fireVal));
                        calcFireCount = MathExtensions.Approach(calcFireCount, 0, fireVal);
                    }
                    break;
                case ShotElementAffinity.Ice:
                    if (calcIceCount > 0)
                    {
                        addShieldTypesToStack(ShotElementAffinity.Ice, Mathf.Min(calcIceCount, iceVal));
                        calcIceCount = MathExtensions.Approach(calcIceCount, 0, iceVal);
                    }
                    break;
                case ShotElementAffinity.Dark:
                    if (calcDarkCount > 0)
                    {
                        addShieldTypesToStack(ShotElementAffinity.Dark, Mathf.Min(calcDarkCount, darkVal));
                        calcDarkCount = MathExtensions.Approach(calcDarkCount, 0, darkVal);
                    }
                    break;
                case ShotElementAffinity.Magic:
                    if (calcMagicCount > 0)
                    {
                        addShieldTypesToStack(ShotElementAffinity.Magic, Mathf.Min(calcMagicCount, magicVal));
                        calcMagicCount = MathExtensions.Approach(calcMagicCount, 0, magicVal);
                    }
                    break;
            }

            // Increment starType
            starType += direction;
            // Wrap-around relies on Fire being the first member and Magic the last before Count.
            if (starType >= ShotElementAffinity.Count)
            {
                starType = ShotElementAffinity.Fire;
            }
            else if (starType < ShotElementAffinity.Fire)
            {
                starType = ShotElementAffinity.Magic;
            }
        }
    }
    private void addShieldTypesToStack(ShotElementAffinity type, int count)
    {
        for (int i = 0; i < count; i++)
        {
            _shieldTypesToSpawn.Add(type);
        }
    }

    /// <summary>
    /// Releases orbiting shields. The number of shot events is scaled so the attack spans the
    /// radius-based burn interval in clip lengths, clamped to 1–9. With no shields on screen, no
    /// cast starts.
    /// </summary>
    private void releaseShieldAction()
    {
        faceTowardPlayer();
        _shotCount = 0;
        if (_mostRecentShieldCounts == null)
        {
            _mostRecentShieldCounts = ShieldCountsA;
        }
        // The most shots possible for the last layout used. The count on screen is capped by it.
        int maxNumShots = (_mostRecentShieldCounts.NumFire + _mostRecentShieldCounts.NumIce + _mostRecentShieldCounts.NumDark + _mostRecentShieldCounts.NumMagic);
        _numShots = Mathf.Min(_spawnedShields.Count, maxNumShots); // ensure not more than shields already on screen
        if (_numShots >= 1)
        {
            _onShotCallback = onShieldReleaseHelper;
            groundedCastHelper();
            _anim.Play(GroundCastAnimName);

            float burnInterval = _mostRecentShieldCounts.Radius == ShieldRadius.Close ? CloseShieldRadius : FarShieldRadius;
            float percent = _numShots / (float)maxNumShots;
            // For example, a close radius of 4, with 6 of 8 shields up and a clip of 0.5 s, gives
            // floor(4 × 0.75 / 0.5) = 6 shots.
            int newNumShots = Mathf.FloorToInt((burnInterval * percent) / GroundCastAnimClip.length);
            _numShots = Mathf.Clamp(newNumShots, 1, 9);
        }
        ChargeParticles.ParticleColor = Color.white;

        ActionDelay = UnityEngine.Random.Range(0.15f, 0.2f); // very hack
    }
    /// <summary>
    /// Shared start for grounded attacks. It stops running, raises the cast event and blocks
    /// actions. The caller plays the clip.
    /// </summary>
    private void groundedCastHelper()
    {
        _chargingAttack = true;
        _runSpeed = 0f;
        _moveForward.deceleration = 0.9f;
        GlobalEvents.SendEvent(new EventNotifier.Event("DRAI_BOSS_CAST"));
        _attacking.Value = true;
    }

    /// <summary>
    /// The fly-off clip's OnFlyOff runs the stored callback, which switches to a flying state and
    /// seeks a low destination.
    /// </summary>
    private void flyOffLowAction()
    {
        _onFlyOffCallback = onFlyOffLowHelper;
        TalkingScript.StopTalking();

        _moveForward.deceleration = 0.9f;
        _anim.Play(FlyOffAnimName);

        ActionDelay = UnityEngine.Random.Range(0.6f, 0.99f); // very hacky delay until we land
    }
    /// <summary>
    /// Same as the low fly-off, but the callback seeks a high destination.
    /// </summary>
    private void flyOffHighAction()
    {
        _onFlyOffCallback = onFlyOffHighHelper;
        TalkingScript.StopTalking();

        _moveForward.deceleration = 0.9f;
        _anim.Play(FlyOffAnimName);

        ActionDelay = UnityEngine.Random.Range(0.6f, 0.99f); // very hacky delay until we land
    }

    /// <summary>
    /// A single shot event starts the cascading explosions at the boss and ends the attack.
    /// </summary>
    private void cascadeExplosionsAction()
    {
        _onShotCallback = onCascadeExplosions;
        ChargeParticles.ParticleColor = CascadeChargePartColor;
        ChargeParticles.IsAttacking = true;
        groundedCastHelper();
        _anim.Play(CascadeExplosionsAnimName);

        ActionDelay = UnityEngine.Random.Range(0.9f, 1.1f); // very hack
    }
    #endregion

    #region Animation Callbacks
    /// <summary>
    /// Has no caller in this class. It runs whichever callback the last attack stored, and throws
    /// NullReferenceException if none has been set.
    /// </summary>
    void OnFlyingShot()
    {
        _onShotCallback();
    }
    void OnGroundShot()
    {
        _onShotCallback();
    }
    /// <summary>
    /// The angle is fixed on the first volley, so every volley of a multi-shot attack goes the same
    /// way even if the player moves.
    /// </summary>
    private void onMegaShotHelper()
    {
        _chargingAttack = false;
        _shotCount++;
        if (_shotCount == 1)
        {
            Vector2 toPlayer = (Vector2)PlayerReference.Transform.position - (Vector2)transform.position;
            _shotAngle = Quaternion.LookRotation(Vector3.back, toPlayer).eulerAngles.z;
        }
        MegaShotLauncher.LaunchMultiVolley(MegaShotLauncher.transform.position, _shotAngle);
        if (_shotCount == _numShots)
        {
            _attacking.Value = false;
        }
    }
    /// <summary>
    /// Flips first, then fires, so consecutive volleys alternate sides.
    /// </summary>
    private void onHomingShotHelper()
    {
        _chargingAttack = false;

        _shotCount++;
        _homingShotDir = -_homingShotDir;
        HomingShotLauncher.LaunchVolley(HomingShotLauncher.transform.position, _homingShotDir < 0 ? 180f : 0f);
        if (_shotCount == _numShots)
        {
            _attacking.Value = false;
        }
    }
    /// <summary>
    /// The angle comes from the negated boss-to-target vector, unlike the mega shot, which uses the
    /// vector itself.
    /// </summary>
    private void onSpreadshot3Helper()
    {
        _chargingAttack = false;
        Vector2 toPlayer = (Vector2)SpreadshotTarget.position - (Vector2)transform.position;
        float angle = Quaternion.LookRotation(Vector3.back, -toPlayer).eulerAngles.z;
        Spreadshot3Launcher.LaunchVolley(Spreadshot3Launcher.transform.position, angle);
        _attacking.Value = false;
    }
    private void onSpreadshot4Helper()
    {
        _chargingAttack = false;
        Vector2 toPlayer = (Vector2)SpreadshotTarget.position - (Vector2)transform.position;
        float angle = Quaternion.LookRotation(Vector3.back, -toPlayer).eulerAngles.z;
        Spreadshot4Launcher.LaunchVolley(Spreadshot4Launcher.transform.position, angle);
        _attacking.Value = false;
    }
    /// <summary>
    /// Every small-shot volley is launched at angle 0 from the launcher's position.
    /// </summary>
    private void onSmallShotHelper()
    {
        _chargingAttack = false;
        _shotCount++;
        SmallShotLauncher.LaunchVolley(SmallShotLauncher.transform.position, 0f);
        if (_shotCount == _numShots)
        {
            _attacking.Value = false;
        }
    }
    private void onSkullShotHelper()
    {
        _chargingAttack = false;
        _shotCount++;

        // The z position comes from the boss, and x and y from the launcher.
        projectile spawned = SkullShotLauncher.ProjectilePrefab.PooledRetain(new Vector3(SkullShotLauncher.transform.position.x, SkullShotLauncher.transform.position.y, transform.position.z));
        // The speed starts against facing, as the Chtal bosses' skull does; speed and sprite scale
        // both follow facing.
        spawned.GetComponent<Rigidbody2D>().velocity = new Vector2(-4.2f * _moveForward.dir, 0f);
        spawned.transform.SetScaleX(_moveForward.dir);
        spawned.OnDestroyedCallback = onProjectileDestroyed;
        // Tracked so DestroyAllProjectiles can release it. The destroy callback drops it from the
        // list.
        _spawnedProjectiles.Add(spawned.gameObject);

        if (_shotCount == _numShots)
        {
            _attacking.Value = false;
        }
    }
    private void onCascadeExplosions()
    {
        _chargingAttack = false;
        CascadingExplosions.Begin(transform.position);
        _attacking.Value = false;
    }
    /// <summary>
    /// Spawns one shield ball from the front of the cast's element list. The first call explodes
    /// existing shields of the same radius, sets the repeat interval and ends the attack, and the
    /// timer makes the later calls.
    /// </summary>
    private void onShieldSpawnHelper()
    {
        _shieldCount++;
        float burnInterval = _mostRecentShieldCounts.Radius == ShieldRadius.Close ? CloseShieldCircDuration : FarShieldCircDuration;
        if (_shieldCount == 1)
        {
            _chargingAttack = false;
            GlobalEvents.SendEvent(new EventNotifier.Event(_mostRecentShieldCounts.Radius == ShieldRadius.Close ? EXPLODE_SHIELD_CLOSE_EVENT : EXPLODE_SHIELD_FAR_EVENT));
            bool largeNum = _numShields == 8 || _mostRecentShieldCounts.Radius == ShieldRadius.Far && _numShields == 9;
            // For example, nine far shields with a 3 s orbit give 3/9.5 ≈ 0.32 s. Nine close
            // shields with a 2 s orbit give 2/9 ≈ 0.22 s.
            _shieldCreationIntervalTimer.reset(burnInterval / (largeNum ? _numShields + ShieldSpawnLargeAmtOffset : _numShields));
            _shieldCreationIntervalTimer.start();
            _attacking.Value = false;
        }

        ApproachOrbitAroundPoint prefab = null;
        ShotElementAffinity targetType = _shieldTypesToSpawn.Pop();
        switch (targetType)
        {
            case ShotElementAffinity.Fire:
                prefab = ShieldBallFirePrefab;
                break;
            case ShotElementAffinity.Ice:
                prefab = ShieldBallIcePrefab;
                break;
            case ShotElementAffinity.Dark:
                prefab = ShieldBallDarkPrefab;
                break;
            case ShotElementAffinity.Magic:
                prefab = ShieldBallMagicPrefab;
                break;
        }
        ApproachOrbitAroundPoint newBall = prefab.PooledRetain(ShieldSpawnPosition.position);
        newBall.Dir = _shieldBallDir;
        newBall.OrbitCenter = transform;
        newBall.SetRadius(_mostRecentShieldCounts.Radius == ShieldRadius.Close ? CloseShieldRadius : FarShieldRadius);
        newBall.SetCircleDuration(burnInterval);
        newBall.GetComponent<LaunchAwayFromOrbit>().FlipLaunchCirclePosToMatchScale = transform;

        // Renames the first explode trigger to this radius's event, so only broadcasts for that
        // radius reach it. The scan stops once the trigger limit is reached and the rename is
        // done.
        bool optionalExplodeFound = false;
        int triggerCounter = 0;
        for (int i = 0; i < newBall.transform.childCount; i++)
        {
            TriggerOnEvent trigger = newBall.transform.GetChild(i).GetComponent<TriggerOnEvent>();
            if (trigger != null)
            {
                triggerCounter++;
                if (!optionalExplodeFound && trigger.EventName.Contains(EXPLODE_SHIELD_PREFIX))
                {
                    optionalExplodeFound = true;
                    trigger.EventName = _mostRecentShieldCounts.Radius == ShieldRadius.Close ? EXPLODE_SHIELD_CLOSE_EVENT : EXPLODE_SHIELD_FAR_EVENT;
                }
                trigger.Initialze();
                if (triggerCounter >= NUM_SHIELD_TRIGGERS && optionalExplodeFound)
                {
                    break;
                }
            }
        }

        // The starting value depends on the orbit direction, 0 for one way and 0.5 for the other.
        newBall.Run(_shieldBallDir == 1 ? 0f : 0.5f);
        _spawnedShields.Add(newBall.gameObject);
        newBall.GetComponent<projectile>().OnDestroyedCallback = onShieldDestroyed;

        // Pausing once the list is empty keeps the timer from popping an empty list.
        if (_shieldTypesToSpawn.Count == 0)
        {
            _shieldCreationIntervalTimer.Paused = true;
        }

        OnShieldSpawn?.Invoke();
    }
    /// <summary>
    /// The release event goes out once, on the first shot. Later shot events only count toward the
    /// end of the attack.
    /// </summary>
    private void onShieldReleaseHelper()
    {
        _chargingAttack = false;
        _shotCount++;
        if (_shotCount == 1)
        {
            // Note: Sends to all shields
            GlobalEvents.SendEvent(new EventNotifier.Event(RELEASE_SHIELD_EVENT));
        }
        if (_shotCount >= _numShots)
        {
            _attacking.Value = false;
        }
    }
    private const string RELEASE_SHIELD_EVENT = "RELEASE_SHIELD";
    private const string EXPLODE_SHIELD_PREFIX = "EXPL";
    private const string EXPLODE_SHIELD_CLOSE_EVENT = "EXPLODE_SHIELD_CLOSE";
    private const string EXPLODE_SHIELD_FAR_EVENT = "EXPLODE_SHIELD_FAR";

    /// <summary>
    /// Called by the controlling boss. The protecting shield is shown with its collider disabled,
    /// and hits on this boss become temporarily invulnerable.
    /// </summary>
    public void ActivateLinkShield()
    {
        LinkShield.SetActive(true);
        LinkShield.GetComponent<Collider2D>().enabled = false;
        _protectedByLinkShield = true;
    }
    /// <summary>
    /// Called by the controlling boss when its link breaks. This boss loses protection, has its
    /// busy flags cleared, and is stunned and shown hurt.
    /// </summary>
    public void DeactivateLinkShield()
    {
        LinkShield.SetActive(false);
        _protectedByLinkShield = false;

        resetState();
        stun(StunOnLinkDeactivated, StunOnLinkDeactivated);
        TalkingScript.StopTalking();
        _hurt.Value = true;
        _anim.Play(FlyingHurtAnimName);
    }
    /// <summary>
    /// Without a LinkedBoss nothing is switched on, but the attack still ends and the pending cast
    /// is cleared, so it is not retried.
    /// </summary>
    private void onCreateLinkedShieldHelper()
    {
        if (LinkedBoss != null)
        {
            LinkShield.SetActive(true);
            LinkedBoss.ActivateLinkShield();
            LinkShieldChain.gameObject.SetActive(true);
            LinkShieldChain.RestartLine();
            LinkShieldChain.UpdatePositions();
            _controllingLinkShield = true;
        }
        _chargingAttack = false;
        _attacking.Value = false;
        _mustCastLinkShield = false;
    }

    private void onElementalRainHelper()
    {
        _chargingAttack = false;
        // The search starts at a random spawner and wraps. For example, with three spawners
        // starting at 2 it checks 2, 0, 1, and if all are busy nothing starts.
        int spawnerIndex = UnityEngine.Random.Range(0, ElementalRainSpawners.Length);
        for (int i = 0; i < ElementalRainSpawners.Length; i++)
        {
            if (!ElementalRainSpawners[spawnerIndex].IsRunning)
            {
                switch (_rainElement)
                {
                    case ShotElementAffinity.Fire:
                    // Magic has no case of its own, so it takes this branch and uses the fire
                    // prefab.
                    default:
                        ElementalRainSpawners[spawnerIndex].Projectile = FireRainPrefab;
                        break;
                    case ShotElementAffinity.Ice:
                        ElementalRainSpawners[spawnerIndex].Projectile = IceRainPrefab;
                        break;
                    case ShotElementAffinity.Dark:
                        ElementalRainSpawners[spawnerIndex].Projectile = DarkRainPrefab;
                        break;
                }
                ElementalRainSpawners[spawnerIndex].StartSpawning(UnityEngine.Random.Range(ElementalRainDurationRange.x, ElementalRainDurationRange.y));
                break;
            }
            spawnerIndex++;
            if (spawnerIndex >= ElementalRainSpawners.Length)
            {
                spawnerIndex = 0;
            }
        }
        _attacking.Value = false;
    }
    /// <summary>
    /// Runs when the seek timer ends. It stops seeking and leaves the boss still, so wandering
    /// resumes from there.
    /// </summary>
    private void onBetweenDestinationPathComplete()
    {
        _seekingDestination.Value = false;
        _rigidbody.velocity = Vector2.zero;
    }

    private void OnChargeDown()
    {
        _chargingAttack = false;

        // choose charge down time so that it hits the max height of its groundrange
        float fullDist = Mathf.Abs(GroundRange.transform.position.y - transform.position.y + PhysicalCollider.offset.y - PhysicalCollider.size.y / 2f);
        // s = vt + 1/2 * get * t^2 => t^2 + 2s/ge - 2v/g =0 =>  t = -v + sqrt(v^2 - 4ge*-s)/2g => t = -v + sqrt(v^2 + 4ge*s)/2g
        float dur;
        // dur is the positive root of g·t² + v·t − s = 0. For example, v 8, g 2 and s 4 give (−8 +
        // √96)/4 ≈ 0.45 s, and with g 0, v 8 and s 4 it is 0.5 s. Both then get 0.05 added.
        if (ChargeDownGravity > 0)
        {
            dur = (-ChargeDownSpeed + Mathf.Sqrt(ChargeDownSpeed * ChargeDownSpeed - 4f * ChargeDownGravity * -fullDist)) / (2f * ChargeDownGravity);
        }
        else
        {
            dur = fullDist / ChargeDownSpeed;
        }
        dur += 0.05f; // hack
        _chargeDownLimit.reset(dur);
        _chargeDownLimit.start();

        _rigidbody.velocity = Vector2.down * ChargeDownSpeed;
        _rigidbody.gravityScale = ChargeDownGravity;
    }
    /// <summary>
    /// Pausing the limit timer stops the snap-to-ground fallback from also running after a real
    /// landing.
    /// </summary>
    private void OnChargeLand()
    {
        ChargeExplosionEffect.transform.SetPosition2D(transform.position);
        ChargeExplosionEffect.SetActive(true);
        ChargeLandLauncher.LaunchMultiVolley(ChargeLandLauncher.transform.position, 0f);
        _chargeDownLimit.Paused = true;
        _rigidbody.velocity = Vector2.zero;
        _rigidbody.gravityScale = GroundedGravity;
    }
    /// <summary>
    /// Ends the charge transition. The boss switches to its grounded state only if one is
    /// available, and otherwise stays in its flying state.
    /// </summary>
    private void OnChargeLandComplete()
    {
        _transitioning.Value = false;
        if (_availableGroundedState >= 0)
        {
            setActionState(_availableGroundedState);
        }
    }
    private void OnFlyOff()
    {
        _onFlyOffCallback();
    }
    /// <summary>
    /// Picks a random available flying state and seeks a low destination with an upward push. The
    /// current destination may be picked again.
    /// </summary>
    private void onFlyOffLowHelper()
    {
        _prevFlyingState = _availableFlyingStates[UnityEngine.Random.Range(0, _availableFlyingStates.Count)];
        setActionState(_prevFlyingState);
        _currentFlyingDestination = getRandomLowFlyingDestination(true);
        seekDestinationHelper(true);
    }
    private void onFlyOffHighHelper()
    {
        _prevFlyingState = _availableFlyingStates[UnityEngine.Random.Range(0, _availableFlyingStates.Count)];
        setActionState(_prevFlyingState);
        _currentFlyingDestination = getRandomHighFlyingDestination(true);
        seekDestinationHelper(true);
    }

    private void OnJump()
    {
        // Defeat premature ground interactions
        transform.SetY(transform.position.y + 0.1f);

        _moveForward.deceleration = 0.985f; // very hack
        // While the light debuff runs, the slower jump applies, and x is multiplied by facing for
        // horizontal speed.
        Vector2 jumpStrength = _lightRecoveryTimer.IsRunning ? SlowJumpStrength : JumpStrength;
        _rigidbody.velocity = new Vector2(jumpStrength.x * _moveForward.dir, jumpStrength.y);
        _moveForward.speed = jumpStrength.x;

        ActionDelay = _onJumper ? 0.35f : 0.15f; // hacky delay until we fall back to the ground
    }

    /// <summary>
    /// Places the collider's bottom on the ground line. For example, ground y 0, offset y −0.2 and
    /// height 2 give y 1.2, so the bottom is 1.2 − 0.2 − 1 = 0.
    /// </summary>
    private void onChargeLimitReached()
    {
        transform.SetY(GroundRange.transform.position.y - PhysicalCollider.offset.y + PhysicalCollider.size.y / 2f);
        _rigidbody.velocity = Vector2.zero;
        _anim.SetBool(GROUNDED_PARAM, true);
        _anim.Play(ChargeLandAnimName);
    }

    /// <summary>
    /// Runs when the light debuff timer ends. It restores normal run values and removes the aura
    /// effect.
    /// </summary>
    private void onLightRecovery()
    {
        _targetRunSpeed = RunSpeed;
        _runAccel = RunAccel;

        AuraDebuffFx.DeactivateEffect();
    }
    #endregion

    #region Overridden State Methods
    /// <summary>
    /// Hits are ignored during the charge transition, from the prep to the landing.
    /// </summary>
    public override bool CanBeHitByPip(GameObject target)
    {
        return base.CanBeHitByPip(target) && !_transitioning.Value;
    }
    public override bool CanBeAttackedByTarget(GameObject target, float invincibility)
    {
        return base.CanBeAttackedByTarget(target, invincibility) && !_transitioning.Value;
    }
    /// <summary>
    /// An unprotected boss explodes all its shield balls when hit by Pip. A protected boss is
    /// treated as invulnerable for the duration of this call.
    /// </summary>
    public override void HitByPip(GameObject target)
    {
        if (!_protectedByLinkShield)
        {
            GlobalEvents.SendEvent(new EventNotifier.Event(EXPLODE_SHIELD_CLOSE_EVENT));
            GlobalEvents.SendEvent(new EventNotifier.Event(EXPLODE_SHIELD_FAR_EVENT));
        }
        bool temporaryInvulnerable = !Invulnerable && _protectedByLinkShield;
        if (temporaryInvulnerable)
        {
            Invulnerable = true;
        }

        // Grounded or invulnerable hits use the base handling. A flying hit that stuns also clears
        // the busy flags.
        if (Invulnerable || CurrentState.BehaviorState == NemahDraiBehaviorState.Grounded)
        {
            base.HitByPip(target);
            if (!Invulnerable && _stunTimer > 0f)
            {
                resetState();
                _hurt.Value = true;
            }
        }
        else
        {
            // With a grounded state available, a flying hit switches to it at once. setActionState
            // restores gravity and the mover, so the boss drops.
            if (_availableGroundedState >= 0)
            {
                resetState();
                TalkingScript.StopTalking();
                _hurt.Value = true;
                _anim.Play(FlyingHurtAnimName);
                setActionState(_availableGroundedState);
            }
            // NOTE: not obvious your doing damage, stun the brain?
            else if (HurtThresholdStunTime > 0f)
            {
                resetState();
                TalkingScript.StopTalking();
                _hurt.Value = true;
                _anim.Play(FlyingHurtAnimName);
                // Without a grounded state the boss stays in the air and is stunned, longer when
                // the player's current aura is Fire.
                stun(PlayerReference.PipScript.CurrentAura.Affinity == NPCID.Affinity.Fire ? HurtThresholdStunTime * PipFireStrikeStunMult : HurtThresholdStunTime, MinorHitStunActionDelay);
            }
            turnOffLinkShield();
        }
        if (temporaryInvulnerable)
        {
            Invulnerable = false;
        }
    }
    /// <summary>
    /// Only the boss that cast the link can break it. Breaking it queues a recast if auto-casting,
    /// stuns the linked boss, delays this boss's actions, nudges it upward, and raises every
    /// destination once.
    /// </summary>
    private void turnOffLinkShield()
    {
        if (_controllingLinkShield)
        {
            _controllingLinkShield = false;
            if (AutoCastsLinkShield)
            {
                _mustCastLinkShield = true;
            }
            LinkShield.SetActive(false);
            LinkShieldChain.gameObject.SetActive(false);
            LinkedBoss.DeactivateLinkShield();
            ActionDelay = LinkShieldBrokenActionDelay;
            _hitStunVisualizer.ShowStunStars(LinkShieldBrokenActionDelay);

            // If they're flying off, just keep flying, otherwise send them higher
            _rigidbody.velocity = new Vector2(_rigidbody.velocity.x, MathExtensions.Approach(_rigidbody.velocity.y, 4f, 3f));

            if (!_wanderDestOffset)
            {
                _wanderDestOffset = true;
                for (int i = 0; i < FlyToDestinationsHigh.Length; i++)
                {
                    FlyToDestinationsHigh[i].transform.SetY(FlyToDestinationsHigh[i].transform.position.y + WanderDestOffsetAfterLinkBroke);
                }
                for (int i = 0; i < FlyToDestinationsLow.Length; i++)
                {
                    FlyToDestinationsLow[i].transform.SetY(FlyToDestinationsLow[i].transform.position.y + WanderDestOffsetAfterLinkBroke);
                }
            }
        }
    }
    /// <summary>
    /// Stones use their own stun action delay and push the boss sideways in the throw direction.
    /// For example, throw velocity x −3, push 2 and a multiplier of 0.5 move it 1 unit left.
    /// </summary>
    public override void HitByThrowable(thrownitem throwable)
    {
        bool temporaryInvulnerable = !Invulnerable && _protectedByLinkShield;
        if (temporaryInvulnerable)
        {
            Invulnerable = true;
        }
        float old = MinorHitStunActionDelay;
        MinorHitStunActionDelay = StoneStunActionDelay;
        base.HitByThrowable(throwable);
        MinorHitStunActionDelay = old;

        if (!Invulnerable)
        {
            _moveForward.deceleration = 0.92f;
            _moveForward.rigi.MovePosition((Vector2)transform.position + new Vector2(Mathf.RoundToInt(Mathf.Sign(throwable.CachedVelocity.x)) * throwable.PushPower * KnockbackFromStonesMult, 0f));
        }
        if (temporaryInvulnerable)
        {
            Invulnerable = false;
        }
    }
    /// <summary>
    /// Protection by a link shield makes this attack count as against an invulnerable boss, and the
    /// flag is restored afterward.
    /// </summary>
    public override void OnAttacked(Collider2D target)
    {
        bool temporaryInvulnerable = !Invulnerable && _protectedByLinkShield;
        if (temporaryInvulnerable)
        {
            Invulnerable = true;
        }

        base.OnAttacked(target);

        if (temporaryInvulnerable)
        {
            Invulnerable = false;
        }
    }

    /// <summary>
    /// Knockback for hero attacks uses the attack's Direction. For companion attacks it uses the
    /// sign of the attacker's x scale.
    /// </summary>
    protected override void HandleAttacked(Collider2D target, HeroAttackInterface heroAttack)
    {
        base.HandleAttacked(target, heroAttack);
        if (Invulnerable)
        {
            return;
        }

        if (KnockbackFromAttacksMult > 0f)
        {
            if (target.gameObject.tag == "heroattack")
            {
                _moveForward.rigi.MovePosition((Vector2)transform.position + new Vector2(heroAttack.Direction * target.GetComponent<heroattack>().pushpower * KnockbackFromAttacksMult, 0f));
            }
            else if (target.gameObject.tag == "companionattack")
            {
                _moveForward.rigi.MovePosition((Vector2)transform.position + new Vector2(Mathf.RoundToInt(Mathf.Sign(target.transform.localScale.x)) * target.GetComponent<NPCID>().pushmultiplier * KnockbackFromAttacksMult, 0f));
            }
        }
    }
    protected override void OnHurtThresholdBroken(Collider2D target, HeroAttackInterface heroAttack)
    {
        // NOTE: also sends out "stun started" event (if stunCallback non-null); so the assignment of _hurt.Value for stun doesn't occur here either
        base.OnHurtThresholdBroken(target, heroAttack);
        // When flying, the hurt clip plays only if a stun time is set, and the boss's own link
        // shield always breaks.
        if (CurrentState.BehaviorState == NemahDraiBehaviorState.Flying)
        {
            if (HurtThresholdStunTime > 0f)
            {
                _anim.Play(FlyingHurtAnimName);
                _hurt.Value = true;
            }
            turnOffLinkShield();
        }
        // A stun with a stun clip configured also clears the busy flags, so they cannot outlast
        // the stun.
        if (_stunTimer > 0f && !StunAnimName.IsEmpty())
        {
            resetState();
            _hurt.Value = true;
        }
    }

    /// <summary>
    /// Jumper contact is checked first and only while grounded. Otherwise a Light-affinity contact
    /// starts or restarts the light debuff.
    /// </summary>
    protected override bool AdditionalTriggerReactions(GameObject target)
    {
        if (CheckForJumpers && CurrentState.BehaviorState == NemahDraiBehaviorState.Grounded && target.tag == "jumper")
        {
            _onJumper = true;
        }
        else if (WeakToLight)
        {
            NPCID id = target.GetComponent<NPCID>();
            if (id != null && id.DamageAffinity == NPCID.Affinity.Light)
            {
                AuraDebuffFx.ActivateEffect();

                _lightRecoveryTimer.resetAndStart();
                _targetRunSpeed = SlowRunSpeed;
                _runAccel = SlowRunAccel;
            }
        }
        return base.AdditionalTriggerReactions(target);
    }
    #endregion

    #region Helper Methods
    /// <summary>
    /// Maps the current index to its state object. Indices at or above the flying count are
    /// grounded.
    /// </summary>
    private NemahDraiActionState CurrentState
    {
        get
        {
            if (CurrentActionState >= FlyingActionStates.Length)
            {
                return GroundedActionStates[CurrentActionState - FlyingActionStates.Length];
            }
            return FlyingActionStates[CurrentActionState];
        }
    }
    /// <summary>
    /// Clears every busy flag so CanAct can pass again, and pauses the charge limit and shield
    /// spawning.
    /// </summary>
    private void resetState()
    {
        _chargeDownLimit.Paused = true;
        _seekingDestination.Value = false;
        _attacking.Value = false;
        _transitioning.Value = false;
        ChargeParticles.IsAttacking = false;
        _shieldCreationIntervalTimer.Paused = true;
    }
    /// <summary>
    /// Switches state and configures physics for its mode: no gravity with the ground movers off
    /// for flying, and normal gravity with the movers and fresh cooldowns for grounded.
    /// </summary>
    private void setActionState(int newState)
    {
        CurrentActionState = newState;
        NemahDraiActionState state = CurrentState;
        // Clearing this here is why EnterPhase sets it only after the state switch.
        _mustFlyOffHigh = false;
        switch (state.BehaviorState)
        {
            case NemahDraiBehaviorState.Flying:
                _prevFlyingActionIndex = -1;
                _moveForward.enabled = false;
                _lookForward.enabled = false;
                _lookBelow.enabled = false;
                _rigidbody.gravityScale = 0f;
                _transitioning.Value = false;
                _attacking.Value = false;
                break;
            case NemahDraiBehaviorState.Grounded:
                _runBehaviorTimer.complete();
                _changeRunDirCooldown.complete();
                _currentJumpChance = JumpChance;
                _jumpCooldown.reset(JumpCooldown);
                _jumpCooldown.Paused = true;
                _smallShotCooldown.reset(SmallShotCooldown);
                _smallShotCooldown.Paused = true;
                _prevGroundedActionIndex = -1;
                _moveForward.enabled = true;
                _lookForward.enabled = true;
                _lookBelow.enabled = true;
                _rigidbody.gravityScale = GroundedGravity;
                _moveForward.deceleration = 0.5f;
                _runSpeed = 0f;
                _moveForward.speed = 0f;
                break;
        }
    }
    private void guaranteeCurrentFlyingDestination()
    {
        if (_currentFlyingDestination == null)
        {
            _currentFlyingDestination = findClosestFlyingDestination();
        }
    }
    /// <summary>
    /// Searches high destinations and then low ones. It returns null only if every destination is
    /// 9999 or more units away or none exist.
    /// </summary>
    private NemahDraiFlyingDestination findClosestFlyingDestination()
    {
        float closestDist = 9999f;
        NemahDraiFlyingDestination closest = null;
        for (int i = 0; i < FlyToDestinationsHigh.Length; i++)
        {
            float dist = Vector2.Distance(FlyToDestinationsHigh[i].transform.position, transform.position);
            if (dist < closestDist)
            {
                closestDist = dist;
                closest = FlyToDestinationsHigh[i];
            }
        }
        for (int i = 0; i < FlyToDestinationsLow.Length; i++)
        {
            float dist = Vector2.Distance(FlyToDestinationsLow[i].transform.position, transform.position);
            if (dist < closestDist)
            {
                closestDist = dist;
                closest = FlyToDestinationsLow[i];
            }
        }
        return closest;
    }
    /// <summary>
    /// Needs a current destination with at least one neighbor.
    /// </summary>
    private NemahDraiFlyingDestination getRandomNeighborFlyingDestination()
    {
        return _currentFlyingDestination.NeighborDestinations[UnityEngine.Random.Range(0, _currentFlyingDestination.NeighborDestinations.Length)];
    }
    /// <summary>
    /// Draws up to eleven times to avoid the current destination. With only one low destination, it
    /// returns that destination.
    /// </summary>
    private NemahDraiFlyingDestination getRandomLowFlyingDestination(bool ignoreCurrent)
    {
        NemahDraiFlyingDestination destination = FlyToDestinationsLow[UnityEngine.Random.Range(0, FlyToDestinationsLow.Length)];
        if (ignoreCurrent || destination != _currentFlyingDestination)
        {
            return destination;
        }
        for (int i = 0; i < 10; i++)
        {
            destination = FlyToDestinationsLow[UnityEngine.Random.Range(0, FlyToDestinationsLow.Length)];
            if (destination != _currentFlyingDestination)
            {
                break;
            }
        }
        return destination;
    }
    private NemahDraiFlyingDestination getRandomHighFlyingDestination(bool ignoreCurrent)
    {
        NemahDraiFlyingDestination destination = FlyToDestinationsHigh[UnityEngine.Random.Range(0, FlyToDestinationsHigh.Length)];
        if (ignoreCurrent || destination != _currentFlyingDestination)
        {
            return destination;
        }
        for (int i = 0; i < 10; i++)
        {
            destination = FlyToDestinationsHigh[UnityEngine.Random.Range(0, FlyToDestinationsHigh.Length)];
            if (destination != _currentFlyingDestination)
            {
                break;
            }
        }
        return destination;
    }
    private NemahDraiFlyingDestination getClosestLowFlyingDestination()
    {
        float closestDist = 9999f;
        NemahDraiFlyingDestination closest = null;
        for (int i = 0; i < FlyToDestinationsLow.Length; i++)
        {
            float dist = Vector2.Distance(FlyToDestinationsLow[i].transform.position, transform.position);
            if (dist < closestDist)
            {
                closestDist = dist;
                closest = FlyToDestinationsLow[i];
            }
        }
        return closest;
    }
    private NemahDraiFlyingDestination getClosestHighFlyingDestination()
    {
        float closestDist = 9999f;
        NemahDraiFlyingDestination closest = null;
        for (int i = 0; i < FlyToDestinationsHigh.Length; i++)
        {
            float dist = Vector2.Distance(FlyToDestinationsHigh[i].transform.position, transform.position);
            if (dist < closestDist)
            {
                closestDist = dist;
                closest = FlyToDestinationsHigh[i];
            }
        }
        return closest;
    }
    /// <summary>
    /// Public hook for registering spawned projectiles so DestroyAllProjectiles can release them.
    /// </summary>
    public void OnProjectileSpawned(GameObject spawned)
    {
        _spawnedProjectiles.Add(spawned);
    }
    private void onProjectileDestroyed(GameObject destroyed)
    {
        // Also drops entries already destroyed, which compare equal to null.
        _spawnedProjectiles.RemoveAll(go => go == null || go == destroyed);
    }
    private void onShieldDestroyed(GameObject destroyed)
    {
        _spawnedShields.RemoveAll(go => go == null || go == destroyed);
    }
    /// <summary>
    /// For example, a player 3 units to the left returns −1. Within RUN_DIR_BUFFER, the current
    /// target is kept.
    /// </summary>
    private int determineRunDirection()
    {
        float toPlayerX = PlayerReference.Transform.position.x - transform.position.x;
        if (Mathf.Abs(toPlayerX) > RUN_DIR_BUFFER)
        {
            return Mathf.RoundToInt(Mathf.Sign(toPlayerX));
        }
        return _targetRunDir;
    }
    /// <summary>
    /// Completing the change-direction cooldown lets the next run step re-evaluate direction at
    /// once. A player directly level counts as the right side, because Mathf.Sign(0) is 1.
    /// </summary>
    private void faceTowardPlayer()
    {
        _changeRunDirCooldown.complete();
        faceDir(Mathf.RoundToInt(Mathf.Sign(PlayerReference.Transform.position.x - transform.position.x)));
    }
    private void faceDir(int dir)
    {
        _moveForward.dir = dir;
        // The x scale is set to exactly ±1, which flips the sprite and all child transforms.
        transform.SetScaleX(dir);
    }

    // Interface
    [Serializable]
    public class NemahDraiFlyingActionState : NemahDraiActionState
    {
        /// <summary>
        /// Walked in order by chooseFlyingAction, wrapping or rotating to the next state at the
        /// end.
        /// </summary>
        public NemahDraiFlyingAction[] ActionSequence;

        public NemahDraiBehaviorState BehaviorState { get { return NemahDraiBehaviorState.Flying; } }
        /// <summary>
        /// Lookup key for EnterPhase, and must be unique among flying states.
        /// </summary>
        public string Name = "Unaware";
    }
    [Serializable]
    public class NemahDraiGroundedActionState : NemahDraiActionState
    {
        /// <summary>
        /// Walked in order by chooseGroundedAction. Run actions repeat until their timer ends.
        /// </summary>
        public NemahDraiGroundedAction[] ActionSequence;

        public NemahDraiBehaviorState BehaviorState { get { return NemahDraiBehaviorState.Grounded; } }
        public string Name = "Unaware";
    }
    [Serializable]
    public class NemahDraiShieldCounts
    {
        /// <summary>
        /// Grouped puts each element's balls together, Alternating interleaves them one at a time,
        /// and HalfGrouped interleaves them in half-count blocks.
        /// </summary>
        public ShieldType Grouping;
        /// <summary>
        /// Sets the orbit radius, the orbit duration and which explode event the balls answer to.
        /// </summary>
        public ShieldRadius Radius;
        public int NumFire;
        public int NumIce;
        public int NumDark;
        public int NumMagic;
    }
    public interface NemahDraiActionState
    {
        NemahDraiBehaviorState BehaviorState { get; }
    }
    public enum NemahDraiBehaviorState
    {
        Flying,
        Grounded
    }

    /// <summary>
    /// The integer value is the action id passed to AddAction and held in _actionChoice. Unity
    /// stores serialized enum fields by value, so inserting or reordering members changes what
    /// configured sequences mean.
    /// </summary>
    public enum NemahDraiFlyingAction
    {
        EMPTY,
        Wait,
        FlyToLowDestination,
        FlyToHighDestination,
        MegaIceDouble,
        MegaFireDouble,
        MegaIceTriple,
        MegaFireTriple,
        MegaIceHuge,
        MegaFireHuge,
        HomingShotsDouble,
        HomingShotsTriple,
        SlowSpreadshot3,
        SlowSpreadshot4,
        ElementalRain,
        ChargeGround,
        CreateShieldA,
        CreateShieldB,
        CreateShieldC,
        CreateShieldD,
        LinkedShield
    }
    /// <summary>
    /// Same value-based ids as the flying actions, kept apart from them by state index, so the same
    /// number here can name a different action.
    /// </summary>
    public enum NemahDraiGroundedAction
    {
        EMPTY,
        Wait,
        RunAndJump, // aggressive maneuver: stays on platform, jumps randomly
        RunAndJumpAndShoot, // aggressive maneuver: stays on platform, jumps randomly, shoots randomly
        TripleShot, // static standing, shoots a bunch
        CreateShieldA,
        CreateShieldB,
        CreateShieldC,
        CreateShieldD,
        ReleaseShield,
        ElementalRain,
        FlyOffLow,
        FlyOffHigh,
        CascadeExplosions,
        // cascade skull of death on ground
        SkullsShot,
    }

    /// <summary>
    /// Count is a sentinel used as the exclusive upper bound for random picks and as the wrap point
    /// when cycling elements.
    /// </summary>
    public enum ShotElementAffinity
    {
        Fire,
        Ice,
        Dark,
        Magic,
        Count
    }
    public enum ShieldRadius
    {
        Close,
        Far
    }
    public enum ShieldType
    {
        Grouped,
        Alternating,
        HalfGrouped
    }
    #endregion
}
