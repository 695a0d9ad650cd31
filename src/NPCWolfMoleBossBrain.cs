/*
 * Runs a boss enemy on top of NPCBrain. Awake registers each WolfMoleBossAction as an integer
 * action id for every state in ActionStates, and ChooseAction picks one of those ids by priority
 * flags and cycling pools. Multi-step moves such as dives, summons and ground bashes are advanced
 * by animation events and by timers that FixedUpdate ticks. External listeners receive OnPreDig,
 * OnPostDig and OnSummon and call back into Reappear and OverrideReappearType. Hits are routed by
 * state: a roaring head chokes on projectiles, a charged hit while choking knocks it over, and
 * other hits are blocked and counted toward a counterattack.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class NPCWolfMoleBossBrain : NPCBrain
{
    /// <summary>
    /// Values are cast to int and used as action ids in AddAction and _actionChoice, so reordering
    /// them changes every registered id.
    /// </summary>
    public enum WolfMoleBossAction
    {
        /// <summary>
        /// Id 0; ChooseAction treats an _actionChoice of 0 as "nothing chosen yet" and falls back
        /// to Move or DiveGoToPlayer.
        /// </summary>
        EMPTY,
        Move,
        Attack,
        GroundBash,
        DiveTowardPlayerChain,
        DiveTowardPlayerOnce,
        DiveGoToPlayer,
        DiveRetreatToLickWounds,
        DiveForClawSequence,
        DiveForClawHorizontalSweep,
        Summon,
        Berserk,
        LickWounds,
        DiveRetreatToSummon,
        Wait,
        DiveAndToggleBossFocus,
        ToggleBossFocus,
        DiveTowardPlayerReappearInPlace,
        DiveClawSequenceReappearInPlace
    }

    /// <summary>
    /// Read only by onDiveJumpHelper. DiveTowardPlayer adds horizontal speed toward the player
    /// during the dive jump; DiveInPlace jumps straight up.
    /// </summary>
    public enum DiveType
    {
        DiveInPlace,
        DiveTowardPlayer
    }

    public enum ClawsType
    {
        TargetPlayer,
        HorizontalSweep
    }

    /// <summary>
    /// Read after the reappear intro. DiveAgainTowardPlayer starts another dive at once, and
    /// LickWounds and Summon set the matching must-flag once the jump-out animation ends.
    /// </summary>
    public enum ReappearType
    {
        ResumeStandardBehavior,
        DiveAgainTowardPlayer,
        LickWounds,
        Summon
    }

    /// <summary>
    /// Passed out through OnPostDig when the dig timer ends, so listeners decide where the boss
    /// comes back. This class acts on ToggleBossFocus itself as well.
    /// </summary>
    public enum PostDiveType
    {
        ReappearInPlace,
        ReappearUnderPlayer,
        ReappearFarFromPlayer,
        ClawSequence,
        ClawHorizontalSweep,
        ToggleBossFocus,
        ReappearFarFromPlayerLongDelay,
        ClawSequenceReappearInPlace
    }

    /// <summary>
    /// One entry per action state, indexed by CurrentActionState. Awake registers the union of all
    /// four arrays for the state, and ChooseAction cycles through CycleActionPool,
    /// BerserkActionPool and CorneredActions.
    /// </summary>
    [Serializable]
    public class WolfMoleBossActionState
    {
        public string Name = "Unaware";

        [Tooltip("Actions to cycle between in this state")]
        public WolfMoleBossAction[] CycleActionPool;

        [Tooltip("CycleActionPool actions that are allowed while berserk in this state")]
        public WolfMoleBossAction[] BerserkActionPool;

        [Tooltip("Situational actions that aren't a part of the normal cycle but that are allowed in this state")]
        public WolfMoleBossAction[] Actions;

        [Tooltip("Actions to cycle between specifically when the player is cornered in this state")]
        public WolfMoleBossAction[] CorneredActions;
    }

    [Serializable]
    public class PostDigCallback : UnityEvent<PostDiveType> { }

    [Serializable]
    public class SummonCallback : UnityEvent<Transform> { }

    public delegate PlatformRange GetCurrentPlatformDelegate(Vector2 position);

    /// <summary>
    /// x is the minimum and y the maximum of the Random.Range used for a wait's ActionDelay.
    /// </summary>
    public Vector2 WaitDurationRange;
    /// <summary>
    /// After each standard pick, the cooldown before the next pick is drawn from this range. The
    /// berserk range below replaces it while the berserk timer runs.
    /// </summary>
    public Vector2 StandardActionCooldownRange;
    public Vector2 BerserkActionCooldownRange;
    public Vector2 AttemptMoveToAttackDurationRange;

    /// <summary>
    /// While stunned, HitStunThreshold and HurtThresholdFalloff are raised to these values.
    /// ResetStun restores the defaults captured in Awake.
    /// </summary>
    public float StunnedHurtThreshold = 5000;
    public float StunnedHurtThresholdFalloff = 1000;

    public float MovementSpeed = 5f;
    public float StepScreenShakePower = 0.5f;
    public float BerserkMovementSpeed = 8f;
    public float BerserkAnimSpeed = 1.3f;
    /// <summary>
    /// Replaces ActionDelayRate for the length of a berserk. onBerserkComplete restores the value
    /// saved in Awake.
    /// </summary>
    public float BerserkActionDelayRate = 1.25f;
    public float BerserkDuration = 8;
    public float ChangeDirCooldown = 0.25f;

    public float AttackRange = 3f;
    public float AttackBoost = 5f;

    public float GroundSmashScreenShakePower = 1;
    public int GroundSmashShockwaveDamage = 50;

    /// <summary>
    /// Compared with the boss's absolute world x, so the arena is measured from x = 0. For example,
    /// facing right at x = 9 with the player at x = 10 counts as cornered when this is 8.5.
    /// </summary>
    public float CorneredDistFromCenter = 8.5f;
    public float DivePrepStartSpeed = 8;
    /// <summary>
    /// Used instead of DivePrepStartSpeed when the boss is past CorneredDistFromCenter minus 0.05
    /// on the side it faces, which gives a lower dive-jump there.
    /// </summary>
    public float CorneredDivePrepStartSpeed = 3.5f;
    public float DiveChainPrepStartSpeed = 8;
    public float DivePrepGravity = 1;
    public float DiveDownStartSpeed = -5;
    public float DiveDownGravity = 4;
    public float DiveTowardPlayerSpeed = 10;
    public float CorneredDiveTowardPlayerSpeed = 10;
    public float DigDuration = 1.5f;
    public float DigAnimSpeedUpAccel = 1;
    public float RoarDuration = 1;
    public float SummonDelay = 0.5f;
    public float ChokeDuration = 2;
    public float SwallowDuration = 0.5f;
    public float KnockedDownDuration = 4;

    /// <summary>
    /// Seconds after a counterattack is triggered during which further hits do not count as blocks.
    /// </summary>
    public float CounterAttackInvincibility = 1.5f;
    /// <summary>
    /// Number of blocked hits within the reset window that forces a GroundBash counterattack.
    /// </summary>
    public int CounterAttackBlockThreshold = 2;
    /// <summary>
    /// If no new block arrives within this many seconds, the block counter returns to 0.
    /// </summary>
    public float CounterAttackCounterReset = 2;

    public Vector2 KnockedDownKnockback;
    public Vector2 DeathKnockback;
    public CircleCollider2D HeadVulnerablePoint;
    public CircleCollider2D HeadPhysicalCollider;
    public Collider2D PhysicalCollider;
    public Collider2D TriggerCollider;
    public Collider2D GroundCollider;
    public CircleCollider2D AttackCollider;
    public BoxCollider2D BashCollider;
    public GameObject TrapCollider;
    public Transform PlatformCheckPosition;
    public GameObject BerserkEyes;
    public GameObject ShockwaveFxPrefab;
    public Transform ShockwaveFxFrontSpawnPos;
    public Transform ShockwaveFxBackSpawnPos;
    public string DiveJumpSortingLayer;
    public int DiveJumpSortingOrder;
    public int FruitHealAmount = 50;
    public bool CheckForLightning;

    public string AttackAnimName = "wolfmoleboss_attack_anim";
    public string SmashAnimName = "wolfmoleboss_smash_anim";
    public string DiveAnimName = "wolfmoleboss_divestart_anim";
    public string PreDigAnimName = "wolfmoleboss_predig_anim";
    public string ReappearAnimName = "wolfmoleboss_jumpout_anim";
    public string SummonAnimName = "wolfmoleboss_summon_anim";
    public string ChokeAnimName = "wolfmoleboss_choke_anim";
    public string FallOverAnimName = "wolfmoleboss_fallover_anim";
    public string LickWoundsAnimName = "wolfmoleboss_lickwounds_anim";
    public string BlockAnimName = "wolfmoleboss_block_anim";
    public string BumpedHeadAnimName = "wolfmoleboss_bump_anim";
    public string LightningStunAnimName = "wolfmoleboss_shock_anim";
    public string DeathAnim = "wolfmoleboss_death_anim";

    public PlatformRange MainPlatform;
    public float PlatformBorder { get; set; }

    public float PreDigTriggerColliderOffset = 1;
    public float ReappearYOffset = 0.5f;
    public float ReappearSpeed = 10;
    public float ReappearIntroDuration = 0.5f;
    public float LickWoundsDuration = 4;
    public float LedgeDropYCheck = 3;
    public float PlayerFarAboveCheck = 3.5f;

    public float BlockDuration = 1.5f;

    public int HealAmtPerLick = 50;

    /// <summary>
    /// Seconds after a trap hit during which CanBeHitByTrap passes the time remaining on to the
    /// base check.
    /// </summary>
    public float TrapInvincibilityDuration = 5;
    /// <summary>
    /// Each trap hit multiplies TrapDamageMult by this value, with a floor of 0.1. For example, a
    /// base of 1 becomes 0.75 and then 0.5625 after two hits.
    /// </summary>
    public float TrapDamageSuccessiveMultiplier = 0.75f;
    /// <summary>
    /// Per second, FixedUpdate moves TrapDamageMult back toward its base by this amount. From
    /// 0.5625 it takes about 1.75 s to return to 1.
    /// </summary>
    public float TrapMultRegainSpeed = 0.25f;

    /// <summary>
    /// EnterActionState with endStun clips any longer remaining stun down to this many seconds.
    /// </summary>
    public float SkipStunAmt = 0.2f;

    /// <summary>
    /// Dead zone in world units for faceTowardPlayer. Inside it the boss keeps its current facing
    /// instead of flipping.
    /// </summary>
    private const float BUFFER = 0.2f;
    /// <summary>
    /// Height above MainPlatform that the boss must exceed before traps and pips can hit it, which
    /// rules out hits while it is underground.
    /// </summary>
    private const float GROUND_Y_OFFSET = 2.5f;
    /// <summary>
    /// A trap whose NPCID.ID equals this plays the lightning stun animation and sound when
    /// CheckForLightning is set.
    /// </summary>
    private const string THUNDER = "thunderspell";

    /// <summary>
    /// Indexed 0 to 3 by the OnAttackHitbox animation events. Only Size.x is used, as the circle
    /// radius.
    /// </summary>
    public HitboxFrame[] AttackHitCircles;
    /// <summary>
    /// Indexed 0 to 3 by the OnBashHitbox animation events; Size sets the box size and Offset its
    /// local position.
    /// </summary>
    public HitboxFrame[] BashHitBoxes;
    public HitboxFrame RoarHeadHitCircle;
    public HitboxFrame StunnedHeadHitCircle;
    public HitboxFrame KnockedOverHeadHitCircle;
    public HitboxFrame ChokingHeadHitCircle;

    /// <summary>
    /// Awake reads all four arrays of every entry, and ChooseAction indexes this with
    /// CurrentActionState.
    /// </summary>
    public WolfMoleBossActionState[] ActionStates;

    /// <summary>
    /// Raised when the boss starts falling into the ground at the end of the dive jump.
    /// </summary>
    public UnityEvent OnPreDig;
    /// <summary>
    /// Raised when the dig timer ends, carrying the chosen PostDiveType so a listener can pick a
    /// reappear spot and call Reappear.
    /// </summary>
    public PostDigCallback OnPostDig;
    /// <summary>
    /// Raised SummonDelay seconds into a summon with this boss's transform.
    /// </summary>
    public SummonCallback OnSummon;
    public UnityEvent OnKnockDownRocks;
    public UnityEvent OnToggleBossFocus;
    public UnityEvent OnReappearIntroComplete;
    public UnityEvent OnDeath;
    public GetCurrentPlatformDelegate GetCurrentPlatformCallback;

    public AudioClip bigdig_sound;
    public AudioClip roar_sound;
    public AudioClip melee_sound;
    public AudioClip step_sound;
    public AudioClip groundbash_sound;
    public AudioClip goingdiggin_sound;
    public AudioClip gulp_sound;
    public AudioClip crash_sound;
    public AudioClip zapped_sound;

    /// <summary>
    /// ActionDelayRate as set up before any berserk, restored when berserk ends.
    /// </summary>
    private float _defaultActionDelayRate;
    private AudioSource _audioSource;
    private Timer _changeDirCooldown;
    private Timer _attemptMoveToAttackTimer;
    private Timer _reappearIntroTimer;
    private Timer _berserkTimer;
    private Timer _roarTimer;
    private Timer _lickingWoundsTimer;
    private Timer _standardCooldown;
    private Timer _summonTimer;
    private Timer _trapInvincibilityTimer;
    private Timer _counterAttackInvincibilityTimer;
    private Timer _counterAttackCounterResetTimer;
    /// <summary>
    /// True from the start of an attack, smash, dive, summon or lick until an animation event or
    /// timer clears it. While set, CanAct and UpdateActionDelay hold the brain.
    /// </summary>
    private bool _attacking;
    private AnimParams.Bool _walking;
    private AnimParams.Bool _hurt;
    private AnimParams.Bool _diving;
    private AnimParams.Float _animSpeed;
    private AnimParams.Bool _roaring;
    private AnimParams.Bool _choking;
    private AnimParams.Bool _lickingWounds;
    private AnimParams.Float _digSpeed;
    private float _defaultGravity;
    private Timer _digTimer;
    private DiveType _diveType;
    private PostDiveType _postDiveType;
    private ReappearType _reappearType;
    private string _defaultSortingLayer;
    private int _defaultSortingOrder;
    /// <summary>
    /// Head circle captured from the scene collider in Awake, so setNormalHead can restore it after
    /// the roar, stun, choke and knock-over shapes.
    /// </summary>
    private HitboxFrame _normalHeadHitCircle;
    /// <summary>
    /// Set on the first charged hit while choking so the fall-over plays once per choke. Cleared by
    /// ResetStun and summonAction.
    /// </summary>
    private bool _fellOver;
    /// <summary>
    /// Must-flags set when a reappear ends and consumed by the next ChooseAction. They are cleared
    /// there even if the current state lacks the action.
    /// </summary>
    private bool _mustLickWounds;
    private bool _mustDiveRetreatToLickWounds;
    private bool _mustSummon;
    /// <summary>
    /// Remaining dives in a chain. onReappearIntroCompleteHelper counts it down.
    /// </summary>
    private int _diveChainCount;
    private bool _blocking;
    private float _defaultTriggerColliderOffset;
    /// <summary>
    /// Rotation cursors into the pools. They start at -1 so the first increment selects index 0,
    /// and EnterActionState resets them to -1.
    /// </summary>
    private int _previousStandardActionIndex = -1;
    private int _previousBerserkActionIndex = -1;
    private int _previousCorneredActionIndex = -1;
    private float _defaultHurtThreshold;
    private float _defaultHurtThresholdFalloff;
    private bool _mustCounterAttack;
    /// <summary>
    /// Blocked hits counted toward CounterAttackBlockThreshold.
    /// </summary>
    private int _blockCounter;
    private float _baseTrapDamageMult;
    /// <summary>
    /// True while the bump animation plays after OverrideReappearType. The reappear intro then
    /// waits for OnBumpComplete instead of finishing at once.
    /// </summary>
    private bool _bumped;

    /// <summary>
    /// Evaluated on every access, so it always reflects the state currently set in
    /// CurrentActionState.
    /// </summary>
    private WolfMoleBossAction[] _cycleActionPool => ActionStates[CurrentActionState].CycleActionPool;
    private WolfMoleBossAction[] _berserkActionPool => ActionStates[CurrentActionState].BerserkActionPool;

    /// <summary>
    /// Timers are built from the inspector durations here, so changing a duration field at run time
    /// does not alter these timers.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Base values are captured before anything modifies them, because the berserk, stun and
        // trap logic later restores them.
        _baseTrapDamageMult = TrapDamageMult;
        _defaultActionDelayRate = ActionDelayRate;
        _audioSource = GetComponent<AudioSource>();
        _changeDirCooldown = new Timer(ChangeDirCooldown, false, true, null);
        // Completed immediately, so the first OnStep facing check sees the cooldown as finished.
        _changeDirCooldown.complete();
        _attemptMoveToAttackTimer = new Timer(1, false, true, null);
        _attemptMoveToAttackTimer.complete();
        _digTimer = new Timer(DigDuration, false, false, onDiggingComplete);
        _reappearIntroTimer = new Timer(ReappearIntroDuration, false, false, onReappearIntroComplete);
        _berserkTimer = new Timer(BerserkDuration, false, false, onBerserkComplete);
        _roarTimer = new Timer(RoarDuration, false, false, onRoarStop);
        _summonTimer = new Timer(SummonDelay, false, false, onSummon);
        // Starts with the low end of the range; chooseStandardAction reseeds it with a random
        // duration on every pick.
        _standardCooldown = new Timer(StandardActionCooldownRange.x, false, true, null);
        // Uses OnAttackComplete as the callback, so the licking animation flag and _attacking
        // clear when LickWoundsDuration elapses.
        _lickingWoundsTimer = new Timer(LickWoundsDuration, false, false, OnAttackComplete);
        _trapInvincibilityTimer = new Timer(TrapInvincibilityDuration, false, true, null);
        _trapInvincibilityTimer.complete();
        _counterAttackInvincibilityTimer = new Timer(CounterAttackInvincibility, false, true, null);
        _counterAttackInvincibilityTimer.complete();
        _counterAttackCounterResetTimer = new Timer(CounterAttackCounterReset, false, false, onCounterAttackCounterReset);
        // Gravity saved so dives, which switch between DivePrepGravity, DiveDownGravity and 0, can
        // return to it on reappear or trap hit.
        _defaultGravity = _moveForward.rigi.gravityScale;
        _defaultTriggerColliderOffset = TriggerCollider.offset.y;
        _defaultHurtThreshold = HitStunThreshold;
        _defaultHurtThresholdFalloff = HurtThresholdFalloff;
        _walking = new AnimParams.Bool(_anim, "walking");
        _hurt = new AnimParams.Bool(_anim, "hurt");
        _diving = new AnimParams.Bool(_anim, "diving");
        _animSpeed = new AnimParams.Float(_anim, "anim_speed");
        _roaring = new AnimParams.Bool(_anim, "roaring");
        _choking = new AnimParams.Bool(_anim, "choking");
        _lickingWounds = new AnimParams.Bool(_anim, "licking");
        _digSpeed = new AnimParams.Float(_anim, "dig_speed");

        // The radius is stored in both Size components, but only Size.x is read back by the head
        // setters.
        _normalHeadHitCircle.Size = new Vector2(HeadVulnerablePoint.radius, HeadVulnerablePoint.radius);
        _normalHeadHitCircle.Offset = HeadVulnerablePoint.transform.localPosition;

        // Maps each enum value to its handler; EMPTY maps to null. Every enum value has a key, so
        // any value placed in a state's arrays can be looked up.
        var actionDictionary = new System.Collections.Generic.Dictionary<WolfMoleBossAction, DoActionDelegate>();
        actionDictionary.Add(WolfMoleBossAction.EMPTY, null);
        actionDictionary.Add(WolfMoleBossAction.Move, moveAction);
        actionDictionary.Add(WolfMoleBossAction.Attack, attackAction);
        actionDictionary.Add(WolfMoleBossAction.GroundBash, smashAction);
        actionDictionary.Add(WolfMoleBossAction.DiveTowardPlayerChain, diveTowardPlayerChainAction);
        actionDictionary.Add(WolfMoleBossAction.DiveTowardPlayerOnce, diveTowardPlayerOnceAction);
        actionDictionary.Add(WolfMoleBossAction.DiveGoToPlayer, diveGoToPlayerAction);
        actionDictionary.Add(WolfMoleBossAction.DiveRetreatToLickWounds, diveRetreatToLickWoundsAction);
        actionDictionary.Add(WolfMoleBossAction.DiveForClawSequence, diveForClawSequenceAction);
        actionDictionary.Add(WolfMoleBossAction.DiveForClawHorizontalSweep, diveForClawHorizontalSweepAction);
        actionDictionary.Add(WolfMoleBossAction.Summon, summonAction);
        actionDictionary.Add(WolfMoleBossAction.Berserk, goBerserk);
        actionDictionary.Add(WolfMoleBossAction.LickWounds, lickWoundsAction);
        actionDictionary.Add(WolfMoleBossAction.DiveRetreatToSummon, diveRetreatToSummonAction);
        actionDictionary.Add(WolfMoleBossAction.Wait, waitAction);
        actionDictionary.Add(WolfMoleBossAction.DiveAndToggleBossFocus, diveAndToggleBossFocusAction);
        actionDictionary.Add(WolfMoleBossAction.ToggleBossFocus, toggleBossFocusAction);
        actionDictionary.Add(WolfMoleBossAction.DiveTowardPlayerReappearInPlace, diveTowardPlayerReappearInPlaceAction);
        actionDictionary.Add(WolfMoleBossAction.DiveClawSequenceReappearInPlace, diveClawSequenceReappearInPlaceAction);

        // For each state, the explicit Actions are registered first, then the cycle, berserk and
        // cornered pools. hasActionInState skips actions already registered for that state.
        for (int i = 0; i < ActionStates.Length; i++)
        {
            WolfMoleBossActionState stateData = ActionStates[i];

            //Add specifically-assigned actions
            for (int j = 0; j < stateData.Actions.Length; j++)
            {
                WolfMoleBossAction action = stateData.Actions[j];
                AddAction(actionDictionary[action], i, (int)action);
            }

            //Add cycle actions in this state if it wasn't already added
            for (int j = 0; j < stateData.CycleActionPool.Length; j++)
            {
                WolfMoleBossAction action = stateData.CycleActionPool[j];
                if (!hasActionInState(i, (int)action))
                {
                    AddAction(actionDictionary[action], i, (int)action);
                }
            }

            //Add berserk actions in this state if it wasn't already added
            for (int j = 0; j < stateData.BerserkActionPool.Length; j++)
            {
                WolfMoleBossAction action = stateData.BerserkActionPool[j];
                if (!hasActionInState(i, (int)action))
                {
                    AddAction(actionDictionary[action], i, (int)action);
                }
            }

            //Add cornered actions in this state if it wasn't already added
            for (int j = 0; j < stateData.CorneredActions.Length; j++)
            {
                WolfMoleBossAction action = stateData.CorneredActions[j];
                if (!hasActionInState(i, (int)action))
                {
                    AddAction(actionDictionary[action], i, (int)action);
                }
            }
        }
    }

    /// <summary>
    /// Sorting layer and order are read after base.Start so onReappearIntroCompleteHelper can
    /// restore them once a dive has moved the sprite to DiveJumpSortingLayer.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        _defaultSortingLayer = _spriteRenderer.sortingLayerName;
        _defaultSortingOrder = _spriteRenderer.sortingOrder;
    }

    /// <summary>
    /// Empty override without a base call, so awareness changes do nothing for this boss.
    /// </summary>
    protected override void BecomeAware()
    {
    }

    protected override void BecomeUnaware()
    {
    }

    /// <summary>
    /// Ticks every timer each physics step, keeps the boss on the platform and lets TrapDamageMult
    /// recover, then runs the base update last so it sees the clamped movement.
    /// </summary>
    protected override void FixedUpdate()
    {
        //update timers
        _trapInvincibilityTimer.update();
        _changeDirCooldown.update();
        _reappearIntroTimer.update();
        _berserkTimer.update();
        _roarTimer.update();
        _summonTimer.update();
        _lickingWoundsTimer.update();
        _attemptMoveToAttackTimer.update();
        _standardCooldown.update();
        _counterAttackInvincibilityTimer.update();
        _counterAttackCounterResetTimer.update();

        //update dig speed
        if (_digTimer.IsRunning)
        {
            _digTimer.update();
            _digSpeed.Value += DigAnimSpeedUpAccel * Time.fixedDeltaTime;
        }

        //cant go past the platform edge
        float movementSpeed = _moveForward.rigi.velocity.x;
        float forceSpeed = _moveForward.speed * _moveForward.dir;
        float max = MainPlatform.MaxInBounds(PlatformBorder);
        float min = MainPlatform.MinInBounds(PlatformBorder);
        if (((movementSpeed > 0 || forceSpeed > 0) && PlatformCheckPosition.position.x > max)
        || ((movementSpeed < 0 || forceSpeed < 0) && PlatformCheckPosition.position.x < min))
        {
            _moveForward.speed = 0;
            _moveForward.rigi.velocity = new Vector2(0, _moveForward.rigi.velocity.y);
        }

        // Moves the multiplier toward its base by TrapMultRegainSpeed per second, without
        // overshooting.
        TrapDamageMult = MathExtensions.Approach(TrapDamageMult, _baseTrapDamageMult, TrapMultRegainSpeed * Time.fixedDeltaTime);

        base.FixedUpdate();
    }

    /// <summary>
    /// Public entry point for switching phases. Resetting the cursors makes the new state's pools
    /// start at their first entry.
    /// </summary>
    public void EnterActionState(int state, bool endStun = false)
    {
        CurrentActionState = state;
        _previousStandardActionIndex = -1;
        _previousBerserkActionIndex = -1;
        _previousCorneredActionIndex = -1;
        // When endStun is set, only a remaining stun longer than SkipStunAmt is cut short, and the
        // stun stars are cancelled with it.
        if (endStun && _stunTimer > SkipStunAmt)
        {
            _stunTimer = SkipStunAmt;
            _hitStunVisualizer.CancelStunStars();
        }
    }

    /// <summary>
    /// Chooses the next action by priority: lick wounds, dive retreat to lick, counterattack bash,
    /// summon, cornered cycle, pursuit attack or move, and finally the standard cycle once its
    /// cooldown is done. Each forced choice applies only if the current state registered it.
    /// </summary>
    protected override void ChooseAction()
    {
        float dist = Mathf.Abs(PlayerReference.Transform.position.x - transform.position.x);
        bool playerBelow = false;
        bool playerFarAbove = false;
        _actionChoice = 0;

        if (_mustLickWounds && hasActionInCurrentState((int)WolfMoleBossAction.LickWounds))
        {
            _actionChoice = (int)WolfMoleBossAction.LickWounds;
        }
        else if (_mustDiveRetreatToLickWounds && hasActionInCurrentState((int)WolfMoleBossAction.DiveRetreatToLickWounds))
        {
            _actionChoice = (int)WolfMoleBossAction.DiveRetreatToLickWounds;
        }
        else if (_mustCounterAttack && hasActionInCurrentState((int)WolfMoleBossAction.GroundBash))
        {
            _actionChoice = (int)WolfMoleBossAction.GroundBash;
        }
        else if (_mustSummon && hasActionInCurrentState((int)WolfMoleBossAction.Summon))
        {
            _actionChoice = (int)WolfMoleBossAction.Summon;
        }
        else if (playerCornered() && ActionStates[CurrentActionState].CorneredActions.Length > 0)
        {
            _previousCorneredActionIndex++;
            if (_previousCorneredActionIndex >= ActionStates[CurrentActionState].CorneredActions.Length)
            {
                _previousCorneredActionIndex = 0;
            }

            _actionChoice = (int)ActionStates[CurrentActionState].CorneredActions[_previousCorneredActionIndex];
        }
        else if (_attemptMoveToAttackTimer.IsRunning)
        {
            if (canAttack(dist))
            {
                _actionChoice = (int)WolfMoleBossAction.Attack;
            }
            else
            {
                _actionChoice = (int)WolfMoleBossAction.Move;
            }
        }
        else if (_standardCooldown.Completed)
        {
            chooseStandardAction(dist, playerBelow, playerFarAbove);
        }

        // Reached when the cooldown is still running or a must-flag named an action the state
        // lacks. Move is the default unless a dive to the player is allowed.
        if (_actionChoice == 0)
        {
            if (canDiveToPlayer(playerBelow, playerFarAbove))
            {
                _actionChoice = (int)WolfMoleBossAction.DiveGoToPlayer;
            }
            else
            {
                _actionChoice = (int)WolfMoleBossAction.Move;
            }
        }

        // Flags are cleared unconditionally, so a forced action the state could not perform is
        // dropped rather than retried.
        _mustLickWounds = false;
        _mustDiveRetreatToLickWounds = false;
        _mustCounterAttack = false;
        _mustSummon = false;
    }

    /// <summary>
    /// Advances the standard cycle by one and picks its action, then reseeds the cooldown. Requires
    /// a non-empty CycleActionPool in the current state.
    /// </summary>
    private void chooseStandardAction(float playerDist, bool playerBelow, bool playerFarAbove)
    {
        bool berserk = _berserkTimer.IsRunning;
        WolfMoleBossAction[] actionPool = _cycleActionPool;
        int index = _previousStandardActionIndex;
        index++;
        if (index >= actionPool.Length)
        {
            index = 0;
        }

        // While berserk, the cycle is scanned at most once around for an entry also in
        // BerserkActionPool. If none is found, the berserk pool's own cursor supplies the action
        // instead.
        if (berserk)
        {
            for (int i = 0; i < actionPool.Length && !canDoActionWhileBerserk(actionPool[index]); i++)
            {
                index++;
                if (index >= actionPool.Length)
                {
                    index = 0;
                }
            }

            // Example: cycle [Move, Attack, GroundBash], berserk pool [GroundBash], previous index
            // 0. Index 1 is skipped and index 2 is chosen and stored. With cycle [Move, Attack],
            // nothing matches, so the pick comes from the berserk pool.
            if (!canDoActionWhileBerserk(actionPool[index]))
            {
                actionPool = _berserkActionPool;
                index = _previousBerserkActionIndex;
                index++;
                if (index >= actionPool.Length)
                {
                    index = 0;
                }

                _previousBerserkActionIndex = index;
            }
            else
            {
                _previousStandardActionIndex = index;
            }
        }
        else
        {
            _previousStandardActionIndex = index;
        }

        _actionChoice = (int)actionPool[index];
        // An Attack picked out of range becomes Move and starts the pursuit timer; ChooseAction
        // then attacks once the player is close.
        if (_actionChoice == (int)WolfMoleBossAction.Attack)
        {
            if (playerDist < AttackRange)
            {
                _actionChoice = (int)WolfMoleBossAction.Attack;
            }
            else
            {
                _actionChoice = (int)WolfMoleBossAction.Move;
                _attemptMoveToAttackTimer.resetAndStart();
            }
        }

        // The range is chosen by berserk state at the time of the pick.
        Vector2 cooldownRange = _berserkTimer.IsRunning ? BerserkActionCooldownRange : StandardActionCooldownRange;
        _standardCooldown.reset(UnityEngine.Random.Range(cooldownRange.x, cooldownRange.y));
        _standardCooldown.start();
    }

    /// <summary>
    /// Linear membership test against the current state's berserk pool.
    /// </summary>
    private bool canDoActionWhileBerserk(WolfMoleBossAction action)
    {
        for (int i = 0; i < _berserkActionPool.Length; i++)
        {
            if (_berserkActionPool[i] == action)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only the side the boss faces is checked. A dir of 1 means right, and any other value is
    /// treated as facing left.
    /// </summary>
    private bool playerCornered()
    {
        if (_moveForward.dir == 1)
        {
            return transform.position.x > CorneredDistFromCenter && PlayerReference.Transform.position.x > transform.position.x;
        }

        return transform.position.x < -CorneredDistFromCenter && PlayerReference.Transform.position.x < transform.position.x;
    }

    private bool canAttack(float playerDist)
    {
        return hasActionInCurrentState((int)WolfMoleBossAction.Attack) && playerDist < AttackRange;
    }

    private bool canDiveToPlayer(bool playerBelow, bool playerFarAbove)
    {
        return hasActionInCurrentState((int)WolfMoleBossAction.DiveGoToPlayer) && (playerBelow || playerFarAbove);
    }

    /// <summary>
    /// The base action-delay countdown is frozen during attacks, roars, reappear intros, chokes,
    /// licks and dives, so the delay only runs once these finish. Hurt is not in this list, so the
    /// delay keeps counting while hurt.
    /// </summary>
    protected override void UpdateActionDelay()
    {
        if (!_attacking
        && !_roaring.Value
        && !_reappearIntroTimer.IsRunning
        && !_choking.Value
        && !_lickingWounds.Value
        && !_diving.Value)
        {
            base.UpdateActionDelay();
        }
    }

    /// <summary>
    /// Adds the hurt flag to the busy states that also freeze the delay, so the boss cannot act
    /// while hurt even though its delay keeps running.
    /// </summary>
    protected override bool CanAct()
    {
        return base.CanAct() && !_attacking
        && !_roaring.Value
        && !_reappearIntroTimer.IsRunning
        && !_choking.Value
        && !_lickingWounds.Value
        && !_hurt.Value
        && !_diving.Value;
    }

    /// <summary>
    /// Restores the head and stun thresholds every time. Recovering from a hurt or choke stun, but
    /// not a block stun, triggers Berserk immediately when the state allows it.
    /// </summary>
    protected override void ResetStun()
    {
        setNormalHead();
        HitStunThreshold = _defaultHurtThreshold;
        HurtThresholdFalloff = _defaultHurtThresholdFalloff;

        if (_hurt.Value || _choking.Value)
        {
            _hurt.Value = false;
            _choking.Value = false;
            _fellOver = false;
            base.ResetStun();

            if (!_blocking && hasActionInCurrentState((int)WolfMoleBossAction.Berserk))
            {
                _actionChoice = (int)WolfMoleBossAction.Berserk;
                DoCurrentAction();
            }

            // Cleared after the berserk check, so a block stun ends without berserk and the flag
            // is reset for the next hit.
            _blocking = false;
        }
        else
        {
            base.ResetStun();
        }
    }

    /// <summary>
    /// Disabling the component stops FixedUpdate, so all timers stop too. Child objects such as
    /// hitboxes are deactivated, and the body is thrown opposite its facing.
    /// </summary>
    protected override void ApplyDeath()
    {
        base.ApplyDeath();

        _anim.Play(DeathAnim);
        enabled = false;

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }

        // With dir 1 and DeathKnockback (4, 6), the velocity becomes (-4, 6). The 0.1 lift below
        // starts the knockback just above the ground.
        _moveForward.speed = -DeathKnockback.x;
        _moveForward.rigi.velocity = new Vector2(DeathKnockback.x * -_moveForward.dir, DeathKnockback.y);
        _moveForward.deceleration = 0.97f;
        transform.SetY(transform.position.y + 0.1f);
        OnDeath?.Invoke();
    }

    //Called via animation event
    private void OnDeathComplete()
    {
        TriggerCollider.enabled = false;
        PhysicalCollider.enabled = false;
        _moveForward.rigi.velocity = Vector2.zero;
        _moveForward.rigi.gravityScale = 0;
        _moveForward.speed = 0;
        _moveForward.rigi.isKinematic = true; //prevent pushing
    }

    public void SetSortingOrder(string sortingLayer, int sortingOrder)
    {
        _spriteRenderer.sortingLayerName = sortingLayer;
        _spriteRenderer.sortingOrder = sortingOrder;
    }

    /// <summary>
    /// Called by external code after a dig. It reactivates the object, places it ReappearYOffset
    /// below the target and launches it upward with gravity off. The head, physical and ground
    /// colliders stay off until the intro timer and jump-out animation restore them.
    /// </summary>
    public void Reappear(Vector2 reappearLocation)
    {
        gameObject.SetActive(true);
        _audioSource.pitch = UnityEngine.Random.Range(0.7f, 0.85f);
        _audioSource.PlayOneShot(bigdig_sound, UnityEngine.Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume());

        // Berserk can outlast a dive, so its animation speed is reapplied on the way out.
        if (_berserkTimer.IsRunning)
        {
            _animSpeed.Value = BerserkAnimSpeed;
        }

        _anim.Play(ReappearAnimName);
        transform.SetPosition2D(reappearLocation + Vector2.down * ReappearYOffset);
        _moveForward.rigi.velocity = new Vector2(0, ReappearSpeed);
        HeadVulnerablePoint.gameObject.SetActive(false);
        PhysicalCollider.enabled = false;
        GroundCollider.gameObject.SetActive(false);
        _reappearIntroTimer.resetAndStart();
        _moveForward.rigi.gravityScale = 0;
        faceDir(faceTowardPlayer());
    }

    /// <summary>
    /// Only rocks and food tagged accordingly, with no invincibility remaining, can hit a living
    /// boss.
    /// </summary>
    public override bool CanBeHitByThrowable(Collision2D target, float invincibility)
    {
        if (target.gameObject.tag == "thrownrock" || target.gameObject.tag == "food")
        {
            if (invincibility <= 0)
            {
                return _npcid.life > 0;
            }
        }

        return false;
    }

    //Brain Actions
    public void moveAction()
    {
        faceDir(_moveForward.dir);
        _walking.Value = true;

        ActionDelay = 0.02f;
    }

    public void waitAction()
    {
        faceDir(_moveForward.dir);
        _walking.Value = false;
        // Deceleration below 1 lets any leftover speed bleed off during the wait.
        _moveForward.deceleration = 0.98f;

        ActionDelay = UnityEngine.Random.Range(WaitDurationRange.x, WaitDurationRange.y);
    }

    /// <summary>
    /// Ends any pursuit, turns to the player and lunges forward at AttackBoost. The
    /// change-direction cooldown stops OnStep from flipping it again right away.
    /// </summary>
    private void attackAction()
    {
        if (_attemptMoveToAttackTimer.IsRunning)
        {
            _attemptMoveToAttackTimer.complete();
        }

        int faceDirection = faceTowardPlayer();
        if (faceDirection != _moveForward.dir)
        {
            faceDir(faceDirection);
            _changeDirCooldown.resetAndStart();
        }

        _anim.Play(AttackAnimName);
        _moveForward.deceleration = 0.98f;
        _moveForward.speed = AttackBoost;
        _moveForward.rigi.velocity = new Vector2(AttackBoost * _moveForward.dir, 0);
        _attacking = true;
        _walking.Value = false;

        ActionDelay = UnityEngine.Random.Range(0.5f, 0.75f);
    }

    /// <summary>
    /// Only starts the smash animation; the shockwave, effects and rock event come from the
    /// OnGroundBash animation event.
    /// </summary>
    private void smashAction()
    {
        if (_attemptMoveToAttackTimer.IsRunning)
        {
            _attemptMoveToAttackTimer.complete();
        }

        _anim.Play(SmashAnimName);
        _moveForward.deceleration = 0.98f;
        _attacking = true;
        _walking.Value = false;

        ActionDelay = UnityEngine.Random.Range(0.5f, 0.75f);
    }

    /// <summary>
    /// A chain count of 2 gives two dives in total. After the first reappear the count drops to 1,
    /// which is not above 1, so the second reappear resumes normal behaviour.
    /// </summary>
    private void diveTowardPlayerChainAction()
    {
        _diveType = DiveType.DiveTowardPlayer;
        _postDiveType = PostDiveType.ReappearUnderPlayer;
        _reappearType = ReappearType.DiveAgainTowardPlayer;
        _diveChainCount = 2;
        diveAction();
    }

    private void diveTowardPlayerOnceAction()
    {
        _diveType = DiveType.DiveTowardPlayer;
        _postDiveType = PostDiveType.ReappearUnderPlayer;
        _reappearType = ReappearType.ResumeStandardBehavior;
        _diveChainCount = 0;
        diveAction();
    }

    private void diveTowardPlayerReappearInPlaceAction()
    {
        _diveType = DiveType.DiveTowardPlayer;
        _postDiveType = PostDiveType.ReappearInPlace;
        _reappearType = ReappearType.ResumeStandardBehavior;
        _diveChainCount = 0;
        diveAction();
    }

    /// <summary>
    /// This and the following in-place dive variants leave _diveChainCount untouched. It only
    /// matters when the reappear type is DiveAgainTowardPlayer.
    /// </summary>
    private void diveGoToPlayerAction()
    {
        _diveType = DiveType.DiveInPlace;
        _postDiveType = PostDiveType.ReappearUnderPlayer;
        _reappearType = ReappearType.ResumeStandardBehavior;
        diveAction();
    }

    private void diveRetreatToLickWoundsAction()
    {
        _diveType = DiveType.DiveInPlace;
        _postDiveType = PostDiveType.ReappearFarFromPlayer;
        _reappearType = ReappearType.LickWounds;
        diveAction();
    }

    private void diveRetreatToSummonAction()
    {
        _diveType = DiveType.DiveInPlace;
        _postDiveType = PostDiveType.ReappearFarFromPlayer;
        _reappearType = ReappearType.Summon;
        diveAction();
    }

    private void diveForClawSequenceAction()
    {
        _diveType = DiveType.DiveInPlace;
        _postDiveType = PostDiveType.ClawSequence;
        _reappearType = ReappearType.ResumeStandardBehavior;
        diveAction();
    }

    private void diveClawSequenceReappearInPlaceAction()
    {
        _diveType = DiveType.DiveInPlace;
        _postDiveType = PostDiveType.ClawSequenceReappearInPlace;
        _reappearType = ReappearType.ResumeStandardBehavior;
        diveAction();
    }

    private void diveForClawHorizontalSweepAction()
    {
        _diveType = DiveType.DiveInPlace;
        _postDiveType = PostDiveType.ClawHorizontalSweep;
        _reappearType = ReappearType.ResumeStandardBehavior;
        diveAction();
    }

    /// <summary>
    /// Starts every dive. The dive animation's events then drive OnDiveJump, then OnPreDigComplete,
    /// which starts the dig timer, then onDiggingComplete, which raises OnPostDig, then Reappear
    /// from outside, the intro timer and finally OnReappearComplete. The head stays hidden for the
    /// whole dive.
    /// </summary>
    private void diveAction()
    {
        if (_attemptMoveToAttackTimer.IsRunning)
        {
            _attemptMoveToAttackTimer.complete();
        }

        _anim.Play(DiveAnimName);
        _moveForward.deceleration = 0.98f;
        _moveForward.speed = 0;
        _moveForward.rigi.velocity = new Vector2(0, _moveForward.rigi.velocity.y);
        _attacking = true;
        _diving.Value = true;
        _walking.Value = false;
        HeadVulnerablePoint.gameObject.SetActive(false);

        ActionDelay = UnityEngine.Random.Range(0.5f, 0.75f);
    }

    /// <summary>
    /// Opens the roar window. The roar timer ends it through onRoarStop, and the summon timer fires
    /// OnSummon after SummonDelay. The enlarged roar head is where a projectile, rock or fruit
    /// lands to cause a choke or swallow.
    /// </summary>
    private void summonAction()
    {
        _anim.Play(SummonAnimName);
        _roarTimer.resetAndStart();
        _summonTimer.resetAndStart();
        _moveForward.deceleration = 0.98f;
        _attacking = true;
        _roaring.Value = true;
        _fellOver = false;
        _walking.Value = false;
        setRoarHead();
        ActionDelay = UnityEngine.Random.Range(0.5f, 0.75f);
    }

    /// <summary>
    /// Healing comes from OnLick animation events. The licking timer ends the state after
    /// LickWoundsDuration through OnAttackComplete.
    /// </summary>
    private void lickWoundsAction()
    {
        _anim.Play(LickWoundsAnimName);
        _lickingWounds.Value = true;
        _lickingWoundsTimer.resetAndStart();
        _moveForward.deceleration = 0.98f;
        _attacking = true;
        _walking.Value = false;
        ActionDelay = UnityEngine.Random.Range(0.5f, 0.75f);
    }

    private void dropDownAction()
    {
        transform.SetY(transform.position.y - 1.2f);
        ActionDelay = UnityEngine.Random.Range(0.3f, 0.4f);
    }

    /// <summary>
    /// Lasts BerserkDuration and speeds up both the animation and the action delay rate until
    /// onBerserkComplete.
    /// </summary>
    private void goBerserk()
    {
        _animSpeed.Value = BerserkAnimSpeed;
        ActionDelayRate = BerserkActionDelayRate;
        _berserkTimer.resetAndStart();
        BerserkEyes.gameObject.SetActive(true);
    }

    /// <summary>
    /// A block is modelled as a stun of BlockDuration. _blocking is set after stun because stun
    /// clears it, and the summon timer is paused so no summon fires mid-block.
    /// </summary>
    private void blockAction()
    {
        stun(BlockDuration, MajorHitStunActionDelay);
        _summonTimer.Paused = true;
        _blocking = true;
        _walking.Value = false;
        _anim.Play(BlockAnimName);
        _moveForward.deceleration = 0.98f;
    }

    private void diveAndToggleBossFocusAction()
    {
        _diveType = DiveType.DiveInPlace;
        _postDiveType = PostDiveType.ToggleBossFocus;
        _reappearType = ReappearType.ResumeStandardBehavior;
        diveAction();
    }

    private void toggleBossFocusAction()
    {
        OnToggleBossFocus?.Invoke();
        ActionDelay = 0.1f;
    }

    //Animation Events
    private void OnAttackComplete()
    {
        _attacking = false;
        _lickingWounds.Value = false;
    }

    /// <summary>
    /// A finished ground bash goes straight into Berserk when the current state has it, bypassing
    /// ChooseAction.
    /// </summary>
    private void OnGroundBashComplete()
    {
        OnAttackComplete();
        if (hasActionInCurrentState((int)WolfMoleBossAction.Berserk))
        {
            _actionChoice = (int)WolfMoleBossAction.Berserk;
            DoCurrentAction();
        }
    }

    private void OnAttackSound()
    {
        _audioSource.pitch = UnityEngine.Random.Range(0.4f, 0.45f);
        _audioSource.PlayOneShot(melee_sound, UnityEngine.Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume());
    }

    private void OnRoar()
    {
        _audioSource.pitch = UnityEngine.Random.Range(1.1f, 1.2f);
        _audioSource.PlayOneShot(roar_sound, UnityEngine.Random.Range(1f, 1.2f) * AudioSfxController.GetSfxVolume());
    }

    private void OnShake()
    {
        CameraShakeHelpers.ShakeWithImpact(Camera.main, 0.5f);
    }

    /// <summary>
    /// Ignored if the dive was cancelled, for example by a stun, before this event fired. The
    /// cornered test matches the one in onDiveJumpHelper: at x = 9 facing right, the 3.5 prep speed
    /// is used instead of 8.
    /// </summary>
    private void OnDiveJump()
    {
        if (!_diving.Value)
        {
            return;
        }

        onDiveJumpHelper(Mathf.Sign(transform.position.x) == Mathf.Sign(_moveForward.dir) && Mathf.Abs(transform.position.x) > CorneredDistFromCenter - 0.05f ? CorneredDivePrepStartSpeed : DivePrepStartSpeed);
    }

    /// <summary>
    /// Launches the dive jump. The sprite moves to the dive sorting layer, the physical and ground
    /// colliders turn off, and the trigger is offset. The 0.01 lift separates the boss from the
    /// ground. Also reused for chained dives with DiveChainPrepStartSpeed.
    /// </summary>
    private void onDiveJumpHelper(float jumpStrength)
    {
        if (_npcid.state == State.stun)
        {
            return;
        }

        SetSortingOrder(DiveJumpSortingLayer, DiveJumpSortingOrder);
        PhysicalCollider.enabled = false;
        GroundCollider.gameObject.SetActive(false);
        _moveForward.grounded = false;
        _moveForward.rigi.gravityScale = DivePrepGravity;
        _moveForward.rigi.velocity = new Vector2(_moveForward.rigi.velocity.x, jumpStrength);
        TriggerCollider.offset = new Vector2(TriggerCollider.offset.x, PreDigTriggerColliderOffset);

        transform.SetY(transform.position.y + 0.01f);
        // Toward-player dives re-face the player and set a horizontal speed, which is smaller when
        // the boss is cornered on its facing side.
        if (_diveType == DiveType.DiveTowardPlayer)
        {
            faceDir(faceTowardPlayer());
            float diveSpeed = Mathf.Sign(transform.position.x) == Mathf.Sign(_moveForward.dir) && Mathf.Abs(transform.position.x) > CorneredDistFromCenter -0.05f ? CorneredDiveTowardPlayerSpeed : DiveTowardPlayerSpeed;
            _moveForward.rigi.velocity = new Vector2(diveSpeed * _moveForward.dir, _moveForward.rigi.velocity.y);
            _moveForward.speed = diveSpeed;
            _moveForward.deceleration = 0.98f;
        }
    }

    /// <summary>
    /// Animation event marking the plunge. Heavier gravity and a downward kick start the fall, and
    /// the dig timer starts with dig speed reset to 1 so FixedUpdate can accelerate it.
    /// </summary>
    private void OnPreDigComplete()
    {
        _moveForward.rigi.gravityScale = DiveDownGravity;
        _moveForward.rigi.velocity = new Vector2(_moveForward.rigi.velocity.x, DiveDownStartSpeed);
        _digTimer.resetAndStart();
        _digSpeed.Value = 1;
        _moveForward.deceleration = 0.95f;

        TriggerCollider.offset = new Vector2(TriggerCollider.offset.x, _defaultTriggerColliderOffset);
        OnPreDig?.Invoke();
    }

    private void onRoarStop()
    {
        setNormalHead();
        _roaring.Value = false;
    }

    private void onSummon()
    {
        OnSummon?.Invoke(transform);
    }

    private void OnRoarComplete()
    {
        _attacking = false;
    }

    /// <summary>
    /// Dig finished. Gravity returns to default, but the sorting layer and colliders stay in dive
    /// form until the reappear intro completes.
    /// </summary>
    private void onDiggingComplete()
    {
        _attacking = false;
        _diving.Value = false;
        _digSpeed.Value = 1;
        _moveForward.rigi.gravityScale = _defaultGravity;

        OnPostDig?.Invoke(_postDiveType);

        if (_postDiveType == PostDiveType.ToggleBossFocus)
        {
            OnToggleBossFocus?.Invoke();
        }
    }

    /// <summary>
    /// A bump delays the rest of the reappear until OnBumpComplete.
    /// </summary>
    private void onReappearIntroComplete()
    {
        OnReappearIntroComplete?.Invoke();

        if (!_bumped)
        {
            onReappearIntroCompleteHelper();
        }
    }

    /// <summary>
    /// Lets external code redirect what happens after reappearing. It also sets Invulnerable. A
    /// bump freezes the boss and plays the bump animation.
    /// </summary>
    public void OverrideReappearType(ReappearType reappearType, PostDiveType postDiveType, bool wasBumped)
    {
        _reappearType = reappearType;
        _postDiveType = postDiveType;
        _bumped = wasBumped;
        Invulnerable = true;

        if (wasBumped)
        {
            _anim.Play(BumpedHeadAnimName);
            _moveForward.rigi.gravityScale = 0;
            _moveForward.rigi.velocity = Vector2.zero;
            _moveForward.speed = 0;
        }
    }

    //Called via animation event
    private void OnBumpComplete()
    {
        Invulnerable = true;
        _bumped = false;
        onReappearIntroCompleteHelper();
    }

    /// <summary>
    /// The default case restores the colliders. DiveAgainTowardPlayer instead re-enters a
    /// toward-player dive without going through ChooseAction, counts the chain down and keeps
    /// chaining only while more than one dive remains.
    /// </summary>
    private void onReappearIntroCompleteHelper()
    {
        SetSortingOrder(_defaultSortingLayer, _defaultSortingOrder);
        _moveForward.rigi.gravityScale = _defaultGravity;
        switch (_reappearType)
        {
            case ReappearType.ResumeStandardBehavior:
            default:
                PhysicalCollider.enabled = true;
                GroundCollider.gameObject.SetActive(true);
                TrapCollider.SetActive(true);
                break;
            case ReappearType.DiveAgainTowardPlayer:
                _attacking = true;
                _diving.Value = true;
                _diveType = DiveType.DiveTowardPlayer;
                HeadVulnerablePoint.gameObject.SetActive(false);
                onDiveJumpHelper(DiveChainPrepStartSpeed);
                ActionDelay = UnityEngine.Random.Range(0.5f, 0.75f);
                _diveChainCount = MathExtensions.Approach(_diveChainCount, 0, 1);
                _reappearType = _diveChainCount > 1 ? ReappearType.DiveAgainTowardPlayer : ReappearType.ResumeStandardBehavior;
                break;
        }
    }

    /// <summary>
    /// Animation event at the end of the jump-out. It is skipped while a chained dive is already
    /// under way, and otherwise re-exposes the head and queues lick or summon for the next
    /// ChooseAction.
    /// </summary>
    private void OnReappearComplete()
    {
        if (!_diving.Value)
        {
            HeadVulnerablePoint.gameObject.SetActive(true);
            if (_reappearType == ReappearType.LickWounds)
            {
                _mustLickWounds = true;
            }
            else if (_reappearType == ReappearType.Summon)
            {
                _mustSummon = true;
            }
        }
    }

    /// <summary>
    /// Each sound event randomises pitch on the shared AudioSource and scales its volume by the
    /// global SFX volume.
    /// </summary>
    private void OnDiggingSound()
    {
        _audioSource.pitch = UnityEngine.Random.Range(0.2f, 0.3f);
        _audioSource.PlayOneShot(goingdiggin_sound, UnityEngine.Random.Range(0.95f, 1f) * AudioSfxController.GetSfxVolume());
    }

    private void OnGulpSound()
    {
        _audioSource.Stop();
        _audioSource.pitch = UnityEngine.Random.Range(0.95f, 1f);
        _audioSource.PlayOneShot(gulp_sound, UnityEngine.Random.Range(1f, 1.2f) * AudioSfxController.GetSfxVolume());
    }

    private void OnKOCrashSound()
    {
        _audioSource.pitch = UnityEngine.Random.Range(0.95f, 1f);
        _audioSource.PlayOneShot(crash_sound, UnityEngine.Random.Range(0.95f, 1f) * AudioSfxController.GetSfxVolume());
    }

    /// <summary>
    /// Walking is driven per footstep. Each step sets the walking speed, which decays at 0.97, and
    /// nudges the boss 0.05 forward. The player is re-faced at most once per ChangeDirCooldown.
    /// </summary>
    private void OnStep()
    {
        if (!_walking.Value)
        {
            return;
        }

        if (_changeDirCooldown.Completed)
        {
            int faceDirection = faceTowardPlayer();
            if (faceDirection != _moveForward.dir)
            {
                faceDir(faceDirection);
                _changeDirCooldown.resetAndStart();
            }
        }

        CameraShakeHelpers.ShakeWithImpact(Camera.main, StepScreenShakePower);
        _audioSource.pitch = UnityEngine.Random.Range(0.6f, 1f);
        _audioSource.PlayOneShot(step_sound, UnityEngine.Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume());
        transform.SetX(transform.position.x + 0.05f * _moveForward.dir);
        _moveForward.speed = _berserkTimer.IsRunning ? BerserkMovementSpeed : MovementSpeed;
        _moveForward.deceleration = 0.97f;
    }

    /// <summary>
    /// Heals HealAmtPerLick per event without exceeding maxlife.
    /// </summary>
    private void OnLick()
    {
        _npcid.life = MathExtensions.Approach(_npcid.life, _npcid.maxlife, HealAmtPerLick);
    }

    /// <summary>
    /// Sends a room-wide shockwave with GroundSmashShockwaveDamage and spawns two effect copies,
    /// front and back, with opposite sprite flips.
    /// </summary>
    private void OnGroundBash()
    {
        CameraShakeHelpers.ShakeWithImpact(Camera.main, GroundSmashScreenShakePower);
        GlobalEvents.SendEvent(new RoomShockwaveEvent(GroundSmashShockwaveDamage, gameObject));
        _audioSource.pitch = UnityEngine.Random.Range(0.95f, 1f);
        _audioSource.PlayOneShot(groundbash_sound, UnityEngine.Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume());
        OnKnockDownRocks?.Invoke();

        int faceDir = _moveForward.dir;

        GameObject shockwaveFx = GameObject.Instantiate(ShockwaveFxPrefab);
        shockwaveFx.transform.SetPosition2D(ShockwaveFxFrontSpawnPos.position);
        shockwaveFx.GetComponent<SpriteRenderer>().flipX = faceDir == 1;

        GameObject shockwaveFx2 = GameObject.Instantiate(ShockwaveFxPrefab);
        shockwaveFx2.transform.SetPosition2D(ShockwaveFxBackSpawnPos.position);
        shockwaveFx2.GetComponent<SpriteRenderer>().flipX = faceDir != 1;
    }

    private void onBerserkComplete() 
    {
        _animSpeed.Value = 1;
        ActionDelayRate = _defaultActionDelayRate;
        BerserkEyes.gameObject.SetActive(false);
    }

    /// <summary>
    /// Animation events select entries 0 to 3 of AttackHitCircles, so the array needs at least four
    /// entries.
    /// </summary>
    private void OnAttackHitbox0()
    {
        setAttackHitbox(0);
    }

    private void OnAttackHitbox1()
    {
        setAttackHitbox(1);
    }

    private void OnAttackHitbox2()
    {
        setAttackHitbox(2);
    }

    private void OnAttackHitbox3()
    {
        setAttackHitbox(3);
    }

    private void OnDisableAttackHitbox()
    {
        AttackCollider.gameObject.SetActive(false);
    }

    /// <summary>
    /// Animation events select entries 0 to 3 of BashHitBoxes, so the array needs at least four
    /// entries.
    /// </summary>
    private void OnBashHitbox0()
    {
        setBashHitbox(0);
    }

    private void OnBashHitbox1()
    {
        setBashHitbox(1);
    }

    private void OnBashHitbox2()
    {
        setBashHitbox(2);
    }

    private void OnBashHitbox3()
    {
        setBashHitbox(3);
    }

    private void OnDisableBashHitbox()
    {
        BashCollider.gameObject.SetActive(false);
    }

    private void OnEnableHeadCollider()
    {
        HeadVulnerablePoint.gameObject.SetActive(true);
    }

    private void OnDisableHeadCollider()
    {
        HeadVulnerablePoint.gameObject.SetActive(false);
    }

    private void OnKnockedDown()
    {
        setKnockedOverHead();
    }

    //brain handling functions 
    private void onCounterAttackCounterReset()
    {
        _blockCounter = 0;
    }

    /// <summary>
    /// Routes melee and companion hits. A companion projectile into a roaring head causes a choke
    /// and consumes the projectile. Hits while hurt but not blocking, choking or licking deal
    /// normal damage. Otherwise the hit is absorbed as a block that counts toward a counterattack.
    /// </summary>
    public override void OnAttacked(Collider2D target)
    {
        if (!Invulnerable &&
            !_choking.Value &&
            _roaring.Value &&
            target.tag == "companionattack")
        {
            if (target.GetComponentInParent<HeroAttackInterface>().Type == heroattack.AttackType.Projectile)
            {
                choke();
                PooledObject pooledObj = target.GetComponent<PooledObject>();
                if (pooledObj != null)
                {
                    pooledObj.Release();
                }
                else
                {
                    Destroy(target.gameObject);
                }
            }
        }
        else if (Invulnerable)
        {
            base.OnAttacked(target);
        }
        else if ((_hurt.Value && !_blocking) || _choking.Value || _lickingWounds.Value)
        {
            base.OnAttacked(target);
        }
        else
        {
            Invulnerable = true;
            base.OnAttacked(target);

            // Example with the default threshold of 2: the first block starts the 2 s reset timer.
            // A second block within that time finishes the reset timer, forces GroundBash next and
            // starts the invincibility window in which no further blocks count.
            if (!_blocking && _counterAttackInvincibilityTimer.Completed)
            {
                _blockCounter++;
                blockAction();
                if (_blockCounter >= CounterAttackBlockThreshold)
                {
                    _counterAttackCounterResetTimer.complete();
                    _mustCounterAttack = true;
                    _counterAttackInvincibilityTimer.resetAndStart();
                }
                else
                {
                    _counterAttackCounterResetTimer.resetAndStart();
                }
            }
        }
    }

    /// <summary>
    /// A charged hit while choking knocks the boss over once, throwing it back opposite its facing
    /// and stunning it for KnockedDownDuration with raised thresholds.
    /// </summary>
    protected override void HandleAttacked(Collider2D target, HeroAttackInterface heroAttack)
    {
        base.HandleAttacked(target, heroAttack);
        if (_choking.Value && heroAttack.ChargeAttack && !_fellOver)
        {
            _fellOver = true;
            _anim.Play(FallOverAnimName);
            _moveForward.speed = -KnockedDownKnockback.x;
            _moveForward.rigi.velocity = new Vector2(KnockedDownKnockback.x * -_moveForward.dir, KnockedDownKnockback.y);
            _moveForward.deceleration = 0.97f;
            transform.SetY(transform.position.y + 0.1f);
            _moveForward.grounded = false;
            base.stun(KnockedDownDuration, 0.25f);
            HitStunThreshold = StunnedHurtThreshold;
            HurtThresholdFalloff = StunnedHurtThresholdFalloff;
        }
    }

    protected override void OnHurtThresholdBroken(Collider2D target, HeroAttackInterface heroAttack)
    {
        base.OnHurtThresholdBroken(target, heroAttack);
        if (!Invulnerable)
        {
            setNormalHead();
        }
    }

    /// <summary>
    /// Food into a roaring head is swallowed and heals; it is ignored otherwise. Any other
    /// throwable into a roaring head causes a choke; at other times it is a normal hit. The tag
    /// "finished" marks the item as used before release.
    /// </summary>
    public override void HitByThrowable(thrownitem throwable)
    {
        if (throwable.gameObject.tag == "food")
        {
            if (!Invulnerable &&
            !_choking.Value &&
            _roaring.Value)
            {
                swallowFruit();
                throwable.tag = "finished";
                throwable.PooledRelease();
            }
        }
        else
        {
            if (!Invulnerable &&
                !_choking.Value &&
                _roaring.Value)
            {
                choke();
                throwable.tag = "finished";
                throwable.PooledRelease();
            }
            else
            {
                hitByThrowableHelper(throwable);
            }
        }
    }

    /// <summary>
    /// While choking, the base handling runs with Invulnerable forced on, and the previous value is
    /// restored afterward.
    /// </summary>
    private void hitByThrowableHelper(thrownitem throwable)
    {
        bool wasInvulnerable = Invulnerable;
        if (_choking.Value)
        {
            Invulnerable = true;
        }
        base.HitByThrowable(throwable);
        Invulnerable = wasInvulnerable;
    }

    /// <summary>
    /// The caller's invincibility value is replaced by this boss's own trap timer, and height is
    /// checked only once the base test passes.
    /// </summary>
    public override bool CanBeHitByTrap(GameObject target, float invincibility)
    {
        bool canHit = base.CanBeHitByTrap(target, _trapInvincibilityTimer.Completed ? 0 : _trapInvincibilityTimer.TimeRemaining);
        if (canHit)
        {
            canHit = canHit && yPosOkForHits();
        }

        return canHit;
    }

    /// <summary>
    /// With the platform at y = 0, the boss must be above y = 2.49 to be hit.
    /// </summary>
    private bool yPosOkForHits()
    {
        return transform.position.y > MainPlatform.transform.position.y + GROUND_Y_OFFSET - 0.01f;
    }

    /// <summary>
    /// Lets the trap land by clearing Invulnerable temporarily. It stops any upward motion, pauses
    /// the dig, ends berserk and aborts a dive back to normal colliders before the base stun is
    /// applied.
    /// </summary>
    public override void OnHitByTrap(GameObject trapObject)
    {
        bool wasInvulnerable = Invulnerable;
        Invulnerable = false;
        _moveForward.deceleration = 0.92f;
        _moveForward.rigi.velocity = new Vector2(_moveForward.rigi.velocity.x, Mathf.Min(_moveForward.rigi.velocity.y, 0));
        _moveForward.rigi.gravityScale = _defaultGravity;
        _digTimer.Paused = true;
        _berserkTimer.complete();
        if (_diving.Value)
        {
            _reappearType = ReappearType.ResumeStandardBehavior;
            onReappearIntroCompleteHelper();
            _diving.Value = false;
            _digSpeed.Value = 1;
            HeadVulnerablePoint.gameObject.SetActive(true);
        }

        base.OnHitByTrap(trapObject);
        setStunnedHead();
        _hitStunVisualizer.ShowStunStars(_stunTimer);

        // Started only if not already running, so repeated hits do not extend the window.
        if (!_trapInvincibilityTimer.IsRunning)
        {
            _trapInvincibilityTimer.resetAndStart();
        }

        projectile proj = trapObject.GetComponent<projectile>();
        if (proj != null)
        {
            proj.Hit(gameObject.layer);
            proj.DestroyProjectile();
        }

        if (CheckForLightning)
        {
            NPCID npcid = trapObject.GetComponent<NPCID>();
            if (npcid != null && npcid.ID == THUNDER)
            {
                _anim.Play(LightningStunAnimName);
                _audioSource.pitch = UnityEngine.Random.Range(0.95f, 1f);
                _audioSource.PlayOneShot(zapped_sound, UnityEngine.Random.Range(0.95f, 1f) * AudioSfxController.GetSfxVolume());
            }
        }

        // The damage multiplier shrinks after this hit is applied, so only later trap hits are
        // weakened.
        Invulnerable = wasInvulnerable;
        TrapDamageMult = Mathf.Max(0.1f, TrapDamageMult * TrapDamageSuccessiveMultiplier);
    }

    /// <summary>
    /// A pip blocks only when the boss is idle, grounded above the hit height and not already
    /// blocking, diving, fallen over or in its counter window. The counter rises here, but the
    /// threshold is checked only in OnAttacked.
    /// </summary>
    public override void HitByPip(GameObject target)
    {
        if (!Invulnerable &&
            !_blocking &&
            _counterAttackInvincibilityTimer.Completed &&
            !_fellOver &&
            _npcid.state == State.waiting &&
            !_reappearIntroTimer.IsRunning &&
            !_diving.Value &&
            yPosOkForHits())
        {
            _blockCounter++;
            blockAction();
        }

        _pipRecovery = 0.7f;
        _hitStunVisualizer.OnHitByPip(0, false);
    }

    //Helper Functions
    private int faceTowardPlayer()
    {
        float dist = PlayerReference.Transform.position.x - transform.position.x;
        return Mathf.Abs(dist) > BUFFER ? Mathf.RoundToInt(Mathf.Sign(dist)) : _moveForward.dir;
    }

    /// <summary>
    /// Facing is shown by setting the x scale to dir, so dir must be +1 or -1.
    /// </summary>
    private void faceDir(int dir)
    {
        _moveForward.dir = dir;
        transform.SetScaleX(dir);
    }

    /// <summary>
    /// Cancels attacks, hitboxes and every busy flag, and re-enables the physical and ground
    /// colliders in case the stun lands mid-dive. choke, swallowFruit and the knock-down call
    /// base.stun directly to keep their own flags.
    /// </summary>
    protected override void stun(float duration, float actionDelay)
    {
        OnAttackComplete();
        OnDisableAttackHitbox();
        OnDisableBashHitbox();
        base.stun(duration, actionDelay);
        if (_reappearIntroTimer.IsRunning)
        {
            _reappearIntroTimer.Paused = true;
        }

        _walking.Value = false;
        _diving.Value = false;
        _hurt.Value = true;
        _roaring.Value = false;
        _lickingWounds.Value = false;
        _blocking = false;
        _moveForward.deceleration = 0.7f;

        HitStunThreshold = StunnedHurtThreshold;
        HurtThresholdFalloff = StunnedHurtThresholdFalloff;
        setNormalHead();

        PhysicalCollider.enabled = true;
        GroundCollider.gameObject.SetActive(true);

        if (_attemptMoveToAttackTimer.IsRunning)
        {
            _attemptMoveToAttackTimer.complete();
        }
    }

    /// <summary>
    /// Skipped while stunned so animation events that fire late do not re-enable the hitbox.
    /// </summary>
    private void setAttackHitbox(int i)
    {
        if (_npcid.state == State.stun)
        {
            return;
        }

        AttackCollider.gameObject.SetActive(true);
        AttackCollider.radius = AttackHitCircles[i].Size.x;
        AttackCollider.transform.SetLocalPosition2D(AttackHitCircles[i].Offset);
    }

    private void setBashHitbox(int i)
    {
        if (_npcid.state == State.stun)
        {
            return;
        }

        BashCollider.gameObject.SetActive(true);
        BashCollider.size = BashHitBoxes[i].Size;
        BashCollider.transform.SetLocalPosition2D(BashHitBoxes[i].Offset);
    }

    /// <summary>
    /// Pausing the roar timer stops onRoarStop from resetting the head during the choke stun.
    /// </summary>
    private void choke()
    {
        setChokingHead();
        _attacking = false;
        _roaring.Value = false;
        _roarTimer.Paused = true;
        _choking.Value = true;
        base.stun(ChokeDuration, 0.25f);
        _anim.Play(ChokeAnimName);
        _audioSource.pitch = UnityEngine.Random.Range(0.55f, 0.7f);
        _audioSource.PlayOneShot(gulp_sound, UnityEngine.Random.Range(1f, 1.1f) * AudioSfxController.GetSfxVolume());
    }

    /// <summary>
    /// Treated as a short choke that heals FruitHealAmount up to maxlife, with the head collider
    /// hidden.
    /// </summary>
    private void swallowFruit()
    {
        OnDisableHeadCollider();
        _attacking = false;
        _roaring.Value = false;
        _roarTimer.Paused = true;
        _choking.Value = true;
        base.stun(SwallowDuration, 0.2f);
        _npcid.life = MathExtensions.Approach(_npcid.life, _npcid.maxlife, FruitHealAmount);
        _anim.Play(ChokeAnimName);
    }

    /// <summary>
    /// The head setters differ only in hit circle and toggles. The normal, roar and choking heads
    /// keep TrapCollider on, while the stunned and knocked-over heads turn it off. Only the normal
    /// and roar heads keep HeadPhysicalCollider on.
    /// </summary>
    private void setNormalHead()
    {
        HeadVulnerablePoint.gameObject.SetActive(true);
        HeadVulnerablePoint.radius = _normalHeadHitCircle.Size.x;
        HeadVulnerablePoint.transform.SetLocalPosition2D(_normalHeadHitCircle.Offset);

        HeadPhysicalCollider.enabled = true;
        TrapCollider.SetActive(true);
    }

    private void setRoarHead()
    {
        HeadVulnerablePoint.gameObject.SetActive(true);
        HeadVulnerablePoint.radius = RoarHeadHitCircle.Size.x;
        HeadVulnerablePoint.transform.SetLocalPosition2D(RoarHeadHitCircle.Offset);

        HeadPhysicalCollider.enabled = true;
        TrapCollider.SetActive(true);
    }

    private void setStunnedHead()
    {
        HeadVulnerablePoint.gameObject.SetActive(true);
        HeadVulnerablePoint.radius = StunnedHeadHitCircle.Size.x;
        HeadVulnerablePoint.transform.SetLocalPosition2D(StunnedHeadHitCircle.Offset);

        HeadPhysicalCollider.enabled = false;
        TrapCollider.SetActive(false);
    }

    private void setChokingHead()
    {
        HeadVulnerablePoint.gameObject.SetActive(true);
        HeadVulnerablePoint.radius = ChokingHeadHitCircle.Size.x;
        HeadVulnerablePoint.transform.SetLocalPosition2D(ChokingHeadHitCircle.Offset);

        HeadPhysicalCollider.enabled = false;
        TrapCollider.SetActive(true);
    }

    private void setKnockedOverHead()
    {
        HeadVulnerablePoint.gameObject.SetActive(true);
        HeadVulnerablePoint.radius = KnockedOverHeadHitCircle.Size.x;
        HeadVulnerablePoint.transform.SetLocalPosition2D(KnockedOverHeadHitCircle.Offset);

        HeadPhysicalCollider.enabled = false;
        TrapCollider.SetActive(false);
    }
}
