/*
 * Drives an ogre enemy on top of NPCBrain. Awake registers its actions under the MOVE state, and
 * ChooseAction picks one by a fixed priority: alert allies, jump, drop, throw once the cooldown
 * ends, bash when close, throw when near, otherwise walk or slow down. The action methods start
 * animations whose callbacks spawn projectiles, enable bash hitboxes or end the attack. The
 * _attacking flag, the drop timer and the death timer block CanAct and freeze the action delay
 * until they clear. Ogres coordinate through global events: an aggroing ogre makes others aware
 * and is added to their AlwaysAvoidOgres so overlapping ogres can be nudged apart, and on platform
 * levels the ogre compares its level with the player's to decide whether to jump or drop.
 */
using NaughtyAttributes;
using UnityEngine;

public class NPCOgreBrain : NPCBrain
{
    #region Classes
    /// <summary>
    /// Broadcast by OnAlertAllies. Every receiver other than the sender adds the sender to its
    /// avoid list and becomes aware without re-broadcasting.
    /// </summary>
    private class OgreAgroEvent : EventNotifier.Event
    {
        public const string NAME = "OGRE_AGRO";
        public NPCOgreBrain Sender;

        public OgreAgroEvent(NPCOgreBrain sender)
        {
            Name = NAME;
            Sender = sender;
        }
    }
    
    /// <summary>
    /// Broadcast from ApplyDeath so surviving ogres drop the sender from their avoid list and may
    /// lower their own throw-range threshold.
    /// </summary>
    private class OgreDiedEvent : EventNotifier.Event
    {
        public const string NAME = "OGRE_DIED";
        public NPCOgreBrain Sender;

        public OgreDiedEvent(NPCOgreBrain sender)
        {
            Name = NAME;
            Sender = sender;
        }
    }

    /// <summary>
    /// Public, unlike the other two events, and sent from Awake only when SendSpawnEvent is set,
    /// carrying the new ogre to any listener.
    /// </summary>
    public class SpawnEvent : EventNotifier.Event
    {
        public const string NAME = "OGRE_SPAWN";
        public NPCOgreBrain Spawned;

        public SpawnEvent(NPCOgreBrain spawned)
        {
            Name = NAME;
            Spawned = spawned;
        }
    }
    #endregion
    
    // Attributes
    public Vector2 BashActionDelayRange;
    /// <summary>
    /// In each range, x and y are the min and max passed to Random.Range. The action ranges set
    /// ActionDelay after a bash or throw, and the cooldown ranges set the wait before the next
    /// forced throw.
    /// </summary>
    public Vector2 ThrowActionDelayRange;
	public Vector2 ThrowCooldownRange;
    public Vector2 LongThrowCooldownRange;

    /// <summary>
    /// Applied on each OnWalkStep and scaled by SlowdownWalkMult after a slow-down action, for
    /// example 4 * 0.65 = 2.6.
    /// </summary>
    public float MovementSpeed = 4;
    public float MovementDeceleration = 0.92f;
    public float SlowdownAnimMult = 0.5f;
    public float SlowdownWalkMult = 0.65f;
    public float JumpStrength = 11;
    
    public Rigidbody2D ThrowProjectilePrefab;
    /// <summary>
    /// Base throw velocities. OnThrow mirrors x by facing and adds a small integer jitter to both
    /// parts.
    /// </summary>
    public Vector2 ThrowVelocityVertical;
    public Vector2 ThrowVelocityHorizontal;
    public Transform ThrowPosition;
    public float AttackDecel = 0.3f;
    /// <summary>
    /// Separate x and y limits on the player's distance from the ogre; when both are undershot,
    /// ChooseAction picks a bash.
    /// </summary>
    public Vector2 DistanceForBash;
    /// <summary>
    /// A throw goes vertical when the player is more than this many units higher and less than
    /// MaximumXDiffForVerticalThrow away horizontally, before the inverse-chance flip is applied.
    /// </summary>
    public float MinimumYDiffForVerticalThrow = 2f;
    public float MaximumXDiffForVerticalThrow = 4f;
    public float ChanceForInverseThrow = 0.25f;
    
    /// <summary>
    /// Three hitbox objects. The OnBashDamage methods enable one at a time, and every stop, reset
    /// and death path disables all three.
    /// </summary>
    public GameObject BashDamagable;
    public GameObject BashDamagable2;
    public GameObject BashDamagable3;
    public Easing.Flow RockWaveEasingFlow;
    public Easing.Function RockWaveEasingFunction;
    public float RockWaveDuration = 1f;
    public float RockWaveDistance = 4;
    public float MaxRockwaveRaycastDist = 6;

    /// <summary>
    /// ShouldBeAware rewrites the offset's x to point along the move direction each time it runs,
    /// so only the magnitude of x matters.
    /// </summary>
    public HitboxFrame AwarenessVisionBox;
    
    public bool AlertOtherOgres = true;

    /// <summary>
    /// ChooseAction throws when the player is horizontally closer than this. onOgreDied can lower
    /// it when a companion with a smaller value dies.
    /// </summary>
    public float InitialTargetDistToPlayer = 1.5f;

    public CapsuleCollider2D PhysicalCollider;
    public CapsuleCollider2D TriggerCollider;

    public GameObject deathExplosions;

    public AudioClip march_sound;
    public AudioClip prepbash_sound;
    public AudioClip smash_sound;
    public AudioClip throw_sound;

    public AudioClip ogre_ow_sound1;
    public AudioClip ogre_ow_sound2;

    public string BashAnimName = "big_ice_bash_anim";
    public string ThrowAnimName = "big_ice_throw_anim";
    public string AlertAlliesAnimName = "ogre_alert_allies_anim";
    public string JumpAnimName = "ogreboss_jump_anim";
    public float DeathDuration = 0.75f;
    
    /// <summary>
    /// Transforms of other ogres to keep apart from. Agro events add to it, death events remove
    /// from it, and FixedUpdate prunes destroyed entries.
    /// </summary>
    public System.Collections.Generic.List<Transform> AlwaysAvoidOgres;
    
    public bool SendSpawnEvent;
    public PlatformLevelsAccessor PlatformLevels;
    public OgreRockWaveGroup BashEffectsPrefab;
    public Transform RockwaveRaycastOrigin;
    public LayerMask RockwaveBlockMask;

    public bool SetSneakFailGlobalSwitch;

    [ShowIf("SetSneakFailGlobalSwitch")] 
    public string SneakFailGlobalSwitch;

    /// <summary>
    /// True while an attack, jump or ally-alert animation plays. It blocks CanAct and freezes the
    /// action delay until an animation callback, a reset or a stun reset clears it.
    /// </summary>
    private bool _attacking;
    private Timer _throwCooldown;
    private NPClookbelow _lookBelow;
    private AnimParams.Bool _rockWaving;
    private Timer _rockWaveTimer;
    private AudioSource _audioSource;
    private AnimParams.Bool _walking;
    private AnimParams.Float _animSpeed;
    private bool _slowdown;
    /// <summary>
    /// Throws since the last long cooldown or bash. When it reaches THROWS_BEFORE_LONG_COOLDOWN,
    /// the next cooldown is drawn from LongThrowCooldownRange.
    /// </summary>
    private int _numThrows;
    
    private const string HURT = "hurt";
    
    private bool _shouldAlertAllies;
    private const string ROCK_WAVE_PARAM = "rock_waving";
    private const string WALKING_ANIM_PARAM = "Walking";
    private const string ANIM_SPEED = "AnimSpeed";

    /// <summary>
    /// Overlap check: an ogre closer than SAME_POS_CHECK_WINDOW and facing the same way is pushed
    /// apart by SAME_POS_CORRECTION_AMT, and the next check then waits
    /// SAME_POS_CORRECTION_COOLDOWN.
    /// </summary>
    private const float SAME_POS_CHECK_WINDOW = 0.12f;
    private const float SAME_POS_CORRECTION_AMT = 0.14f;
    private const float SAME_POS_CORRECTION_COOLDOWN = 0.5f;
    private Timer _samePosCorrectionTimer;

    private const float MIN_TARGET_DIST = 1.5f;
    private const float TARGET_DIST_INTERVAL = 4f;
    
    /// <summary>
    /// Action ids. MOVE is also the state in which ChooseAction runs its own priority list, and the
    /// other ids are the choices registered under it in Awake.
    /// </summary>
    private const int MOVE = 1;
    private const int BASH = 2;
    private const int THROW = 3;
    private const int SLOW = 4;
    private const int ALERT_ALLIES = 5;
    private const int JUMP = 6;
    private const int FALL = 7;

    private const int THROWS_BEFORE_LONG_COOLDOWN = 2;
    
    /// <summary>
    /// Counted down in FixedUpdate. OgreOwSound plays nothing while it is positive.
    /// </summary>
    private float Ogre_hurtsound_cooldown = 0f;
    
    private const float DROP_DELAY = 0.35f;

	private const float DROP_COLLISION_IGNORE_TIME = 0.35f;
    private Timer _dropTimer;
    
    /// <summary>
    /// Sampled only on the step an actor lands, so while airborne each keeps the level of the last
    /// landing.
    /// </summary>
    private int _ourPlatformLevel;
    private int _playerPlatformLevel;

    private bool _wasGrounded;
    private bool _playerWasGrounded;
    /// <summary>
    /// Set by the jumper trigger and cleared at the end of each FixedUpdate, so it only holds
    /// contact reported since the previous step.
    /// </summary>
    private bool _onJumper;

    private PlatformAggregator.ToggleCollisionEvent _toggleCollisionEvent;

    /// <summary>
    /// Non-null only after ApplyDeath. Its presence alone marks the ogre as dying and
    /// short-circuits FixedUpdate, CanAct and UpdateActionDelay.
    /// </summary>
    private Timer _deathDelayTimer;


    protected override void Awake()
    {
        base.Awake();
        // The first throw cooldown is drawn here; ResetThrowCooldown redraws it after each throw.
        _throwCooldown = new Timer(Random.Range(ThrowCooldownRange.x, ThrowCooldownRange.y), false, true, null);
        _lookBelow = GetComponent<NPClookbelow>();
        _rockWaving = new AnimParams.Bool(_anim, ROCK_WAVE_PARAM);
        _rockWaveTimer = new Timer(RockWaveDuration, false, false, onRockWaveComplete);
        _audioSource = GetComponent<AudioSource>();
        _walking = new AnimParams.Bool(_anim, WALKING_ANIM_PARAM);
        _animSpeed = new AnimParams.Float(_anim, ANIM_SPEED);

        _samePosCorrectionTimer = new Timer(SAME_POS_CORRECTION_COOLDOWN, false, true, null);
        // Completing the timer at once lets the first overlap check in FixedUpdate run
        // immediately.
        _samePosCorrectionTimer.complete();

        if (SendSpawnEvent)
            GlobalEvents.SendEvent(new SpawnEvent(this));
        
        GlobalEvents.Listen(OgreAgroEvent.NAME, this, onOgreAgro);
        GlobalEvents.Listen(OgreDiedEvent.NAME, this, onOgreDied);

        // Unaware ogres may turn on their own. becomeAwareHelper turns this off, and BecomeUnaware
        // and OnEnemyReset turn it back on.
        if (UsesAwareness)
        {
            _lookForward.canchangedir = true;
            _lookBelow.CanChangeDirection = true;
        }
        
        // moveAction serves both MOVE and state 0. Each other action is registered under MOVE with
        // the same id that ChooseAction writes to _actionChoice.
        AddAction(moveAction, MOVE, 1);
        AddAction(moveAction, 0, 1);
        AddAction(bashAction, MOVE, BASH);
        AddAction(throwAction, MOVE, THROW);
        AddAction(slowDownAction, MOVE, SLOW);
        AddAction(alertAlliesAction, MOVE, ALERT_ALLIES);
        AddAction(jumpAction, MOVE, JUMP);
        AddAction(fallAction, MOVE, FALL);
    }

    protected override void Start()
    {
        base.Start();

        // Only ogres with PlatformLevels own a drop timer. Other uses of _dropTimer either check
        // for null or are reached only through shouldBeDropping, which also needs PlatformLevels.
        if (PlatformLevels != null)
            _dropTimer = new Timer(DROP_DELAY, false, false, drop);
    }

    protected override bool ShouldBeAware()
    {
        if (!UsesAwareness) return true;

        // Example: an offset x of -3 with dir 1 becomes 3, which places the box in front of the
        // ogre.
        AwarenessVisionBox.Offset = new Vector2(_moveForward.dir * Mathf.Abs(AwarenessVisionBox.Offset.x),
            AwarenessVisionBox.Offset.y);

        return AwarenessVisionBox.Contains(transform.position, PlayerReference.Transform.position) && switchOk();
    }

    protected override void BecomeAware()
    {
        // Allies are alerted only when this ogre becomes aware from a state other than MOVE, and
        // only if AlertOtherOgres is set.
        if (CurrentActionState != MOVE && AlertOtherOgres)
			_shouldAlertAllies = true;

        becomeAwareHelper();

        // The switch is written once; later awareness skips it because GetSwitchState already
        // reads true.
        if (SetSneakFailGlobalSwitch && !SneakFailGlobalSwitch.IsEmpty() && !GlobalStats.GetSwitchState(SneakFailGlobalSwitch))
            GlobalStats.SetSwitchState(SneakFailGlobalSwitch, true, gameObject);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;

        Gizmos.DrawWireCube((Vector3) ((Vector2) transform.position + AwarenessVisionBox.Offset), AwarenessVisionBox.Size);
    }

    private void onOgreAgro(EventNotifier.Event e)
    {
        var ogreAgroEvent = e as OgreAgroEvent;
        var sender = ogreAgroEvent.Sender;
        // Every ogre also hears its own broadcast, so the self-check keeps it out of its own avoid
        // list.
        if (sender == null || sender == this) return;
        
        // AddUnique keeps one entry per sender. The awareness below goes through becomeAwareHelper
        // rather than BecomeAware, so the receiver never sets _shouldAlertAllies and alerts do not
        // chain.
        AlwaysAvoidOgres.AddUnique(sender.transform);
        
        // Another ogre aggroed, so we become aware
        if (CurrentActionState != MOVE)
            becomeAwareHelper();
    }

    private void onOgreDied(EventNotifier.Event e)
    {
        var ogreDiedEvent = e as OgreDiedEvent;
        var sender = ogreDiedEvent.Sender;
        if (sender == null || sender == this) return;
        
        AlwaysAvoidOgres.Remove(sender.transform);

		// Example: the dying ogre has 1.5 and this one has 5.5. Since 1.5 < 5.4, this value is
		// passed through Approach toward MIN_TARGET_DIST with TARGET_DIST_INTERVAL.
		if (sender.InitialTargetDistToPlayer < InitialTargetDistToPlayer - 0.1f)
			InitialTargetDistToPlayer = InitialTargetDistToPlayer.Approach(MIN_TARGET_DIST, TARGET_DIST_INTERVAL);
    }

    private void becomeAwareHelper()
    {
        // Calls the base directly and skips this class's override, so no ally alert and no sneak
        // switch follow. It then locks facing on both look components.
        base.BecomeAware();
        _lookForward.canchangedir = false;
        _lookBelow.CanChangeDirection = false;
    }

    protected override void BecomeUnaware()
    {
        base.BecomeUnaware();
        _lookForward.canchangedir = true;
        _lookBelow.CanChangeDirection = true;
        stopWalking();
    }

    protected override void ChooseAction()
    {
        // Order matters: a pending ally alert wins, then jumping toward a higher player, dropping
        // toward a lower one, a throw once the cooldown ends, a bash inside DistanceForBash, a
        // throw inside InitialTargetDistToPlayer, and otherwise a random walk or slow-down.
        if (CurrentActionState == MOVE)
        {
            if (_shouldAlertAllies)
            {
                _actionChoice = ALERT_ALLIES;
            }
            else if (_onJumper && hasActionInCurrentState(JUMP) && shouldBePlatforming())
            {
                _actionChoice = JUMP;
            }
            else if (hasActionInCurrentState(FALL) && shouldBeDropping())
            {
                _actionChoice = FALL;
            }
            else if (_throwCooldown.Completed)
            {
                _actionChoice = THROW;
            }
            else if (Mathf.Abs(PlayerReference.Transform.position.x - transform.position.x) < DistanceForBash.x &&
                     Mathf.Abs(PlayerReference.Transform.position.y - transform.position.y) < DistanceForBash.y)
            {
                _actionChoice = BASH;
            }
            else if (Mathf.Abs(PlayerReference.Transform.position.x - transform.position.x) < InitialTargetDistToPlayer)
            {
                // This branch is reached while the cooldown still runs, and throwAction restarts
                // the cooldown anyway.
                _actionChoice = THROW;
            }
            else if (Random.Range(0, 100) <= 80)
            {
                // The integer Random.Range(0, 100) yields 0 to 99, so 81 of 100 values pick MOVE
                // and 19 pick SLOW.
                _actionChoice = MOVE;
            }
            else
            {
                _actionChoice = SLOW;
            }
        }
        else
        {
            base.ChooseAction();
        }
    }

    protected override bool CanAct()
    {
        // Actions wait while an animation-driven attack, a platform drop or the death fade is in
        // progress.
        return base.CanAct() && !_attacking && (_dropTimer == null || !_dropTimer.IsRunning) &&
               _deathDelayTimer == null;
    }

    protected override void UpdateActionDelay()
    {
        // The delay is frozen under the same conditions as CanAct, so its countdown resumes only
        // once the attack or drop ends.
        if (!_attacking && (_dropTimer == null || !_dropTimer.IsRunning) && _deathDelayTimer == null)
            base.UpdateActionDelay();
    }

    protected override void FixedUpdate()
    {
        // While dying, the sprite alpha follows the timer's remaining fraction, so the ogre fades
        // out. Every other update is skipped until onDeathComplete destroys the object.
        if (_deathDelayTimer != null)
        {
            _deathDelayTimer.update();
            _spriteRenderer.color = new Color(_spriteRenderer.color.r, _spriteRenderer.color.g, _spriteRenderer.color.b, _deathDelayTimer.TimeRemainingNormalized);
            return;
        }

        updatePlatformLevels();

        if (_dropTimer != null)
            _dropTimer.update();

        _throwCooldown.update();
        _samePosCorrectionTimer.update();
        
        base.FixedUpdate();

        // The rock-wave timer advances only while the wave flag is set. resetState clears the flag
        // and pauses the timer.
        if (_rockWaving.Value)
            _rockWaveTimer.update();
        
        if (Ogre_hurtsound_cooldown > 0f)
		  Ogre_hurtsound_cooldown -= Time.deltaTime;

        // In state 0, when not attacking, the sprite keeps facing the move direction.
        if (CurrentActionState == 0 && !_attacking)
        {
            faceDir(_moveForward.dir);
        }

        // Example: another ogre 0.1 away with the same dir shifts this one by +0.14 or -0.14 in x
        // and sets a 0.5 s wait. With no overlap, the next check comes after 0.03 to 0.12 s.
        if (_npcid.life > 0 && _samePosCorrectionTimer.Completed)
        {
            _samePosCorrectionTimer.reset(Random.Range(0.03f, SAME_POS_CHECK_WINDOW));

            // The loop walks backwards so RemoveAt on destroyed entries does not skip the next
            // one. Unity's overloaded null check catches destroyed transforms.
            for (int i = AlwaysAvoidOgres.Count - 1; i >= 0; i--)
            {
                var ogre = AlwaysAvoidOgres[i];

                if (ogre == null)
                {
                    AlwaysAvoidOgres.RemoveAt(i);
                    continue;
                }

				if (Vector2.Distance(ogre.position, transform.position) < SAME_POS_CHECK_WINDOW && ogre.GetComponent<NPCMoveForward>().dir == _moveForward.dir)
				{
					_samePosCorrectionTimer.reset(SAME_POS_CORRECTION_COOLDOWN);
                    // Random.Range(0, 2) is 0 or 1, so the factor is -1 or 1.
                    transform.SetX(transform.position.x + (Random.Range(0, 2) * 2 - 1) * SAME_POS_CORRECTION_AMT); // + or - xcorrection amt
                    break;
                }
            }
            _samePosCorrectionTimer.start();
        }
        
        _onJumper = false;
    }

    protected override void OnEnemyReset(EventNotifier.Event e)
    {
        base.OnEnemyReset(e);

        if (UsesAwareness)
        {
            _lookForward.canchangedir = true;
            _lookBelow.CanChangeDirection = true;
        }

        // Clears attack state, hitboxes and the rock wave, and restarts the throw cooldown from
        // its current length.
        resetState();
        _throwCooldown.resetAndStart();
        OnBashDamageStop();
        _wasGrounded = false;
        _playerWasGrounded = false;
        _onJumper = false;

        // This will technically mean that the ogre will not respawn from its full HP,
        // but there's not much we can do. Usually stuff that "destroys itself once dead"
        // probably should persist randomness for that reason, but
        // an ogre dying twice is much worse than an ogre coming back to life.
        if (_deathDelayTimer != null)
        {
            _deathDelayTimer.Paused = true;
            Destroy(gameObject);
        }
    }
    
    protected override void ApplyDeath()
    {
        base.ApplyDeath();
        GlobalEvents.SendEvent(new OgreDiedEvent(this));
        _anim.Play(StunAnimName);
        _anim.SetBool(HURT, true);
        deathExplosions.SetActive(true);
        // Creating this timer moves FixedUpdate into the fade branch. Speed is zeroed so the ogre
        // coasts only on the set deceleration.
        _deathDelayTimer = new Timer(DeathDuration, false, true, onDeathComplete);
        OnBashDamageStop();
        _moveForward.speed = 0;
        _moveForward.deceleration = 0.95f;
    }

    private void onDeathComplete()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Called from throwAction after _numThrows is incremented. Example: the first throw makes it 1
    /// and draws from ThrowCooldownRange; the second makes it 2, so the count resets to 0 and the
    /// wait comes from LongThrowCooldownRange.
    /// </summary>
    public void ResetThrowCooldown()
    {
        if (_numThrows >= THROWS_BEFORE_LONG_COOLDOWN)
        {
            _numThrows = 0;
            _throwCooldown.reset(Random.Range(LongThrowCooldownRange.x, LongThrowCooldownRange.y));
        }
        else
        {
            _throwCooldown.reset(Random.Range(ThrowCooldownRange.x, ThrowCooldownRange.y));
        }
        
        _throwCooldown.start();
    }

    /// <summary>
    /// From the next OnWalkStep on, walking continues at SlowdownWalkMult speed, with the animation
    /// playing at SlowdownAnimMult.
    /// </summary>
    private void slowDownAction()
    {
        _animSpeed.Value = SlowdownAnimMult;
        _moveForward.deceleration = MovementDeceleration;
        _slowdown = true;
        ActionDelay = Random.Range(0.2f, 0.4f);
    }
    
    /// <summary>
    /// _attacking stays set until the animation's OnJump callback, so no other action starts during
    /// the wind-up.
    /// </summary>
    private void jumpAction()
    {
        stopWalking();
        _attacking = true;
        _moveForward.deceleration = 0.1f;
        _anim.Play(JumpAnimName);
        ActionDelay = 0.1f;
    }

    // called by animation
    private void OnJump()
    {        
        _attacking = false;
        transform.SetY(transform.position.y + 0.1f);
        _moveForward.rigi.velocity = new Vector2(0, JumpStrength);
    }

    /// <summary>
    /// Only chosen through shouldBeDropping, which requires PlatformLevels, so _dropTimer exists
    /// here. The timer calls drop after DROP_DELAY, and CanAct stays false while it runs.
    /// </summary>
    public void fallAction()
    {
        _moveForward.deceleration = 0.95f;

        _dropTimer.reset(DROP_DELAY);
        _dropTimer.Loops = true;
        _dropTimer.Callback = drop;
        _dropTimer.start();
        _moveForward.rigi.velocity = new Vector2(_moveForward.rigi.velocity.x, -0.1f);
        ActionDelay = 0.2f;
    }

    /// <summary>
    /// _attacking and _shouldAlertAllies stay set until the animation reaches OnAlertAllies.
    /// </summary>
    private void alertAlliesAction()
    {
        _animSpeed.Value = 1;
        _attacking = true;
        faceTowardPlayer();
        _moveForward.deceleration = AttackDecel;
        _anim.Play(AlertAlliesAnimName);
        ActionDelay = Random.Range(0.2f, 0.5f);
    }

    /// <summary>
    /// Sets only the pace and heading; the walking speed itself is applied in OnWalkStep. When in
    /// MOVE, the ogre turns toward the player and does not start walking if the forward look is
    /// blocked; otherwise it keeps its current heading.
    /// </summary>
    private void moveAction()
    {
        ActionDelay = Random.Range(0.1f, 0.2f);
        _animSpeed.Value = 1;
        _moveForward.deceleration = MovementDeceleration;
        _slowdown = false;

        if (CurrentActionState == MOVE)
        {
            faceTowardPlayer();
            if (_lookForward.Blocked) return;
        }
        else
        {
            faceDir(_moveForward.dir);
        }

        if (!_lookBelow.Blocked)
            _walking.Value = true;
    }

    /// <summary>
    /// A bash clears the throw count, so the throws after it start a fresh pair before the long
    /// cooldown.
    /// </summary>
    private void bashAction()
    {
        _animSpeed.Value = 1;
        _slowdown = false;
        var oldMoveDir = _moveForward.dir;
        faceTowardPlayer();
        if (oldMoveDir != _moveForward.dir) _moveForward.speed = -_moveForward.speed;

        _numThrows = 0;
        _moveForward.deceleration = AttackDecel;
        _attacking = true;
        _walking.Value = false;
        _anim.Play(BashAnimName);
        
        ActionDelay = Random.Range(BashActionDelayRange.x, BashActionDelayRange.y);
    }

    private void throwAction()
    {
        _animSpeed.Value = 1;
        _slowdown = false;
        var oldMoveDir = _moveForward.dir;
        faceTowardPlayer();
        if (oldMoveDir != _moveForward.dir) _moveForward.speed = -_moveForward.speed;
        
        _numThrows++;
        ResetThrowCooldown();

        _moveForward.deceleration = AttackDecel;
        _attacking = true;
        _walking.Value = false;
        _anim.Play(ThrowAnimName);
        ActionDelay = Random.Range(ThrowActionDelayRange.x, ThrowActionDelayRange.y);
    }

    /// <summary>
    /// Animation callback: ends the alert by clearing both flags, then broadcasts OgreAgroEvent to
    /// the other ogres.
    /// </summary>
    private void OnAlertAllies()
    {
        _attacking = false;
        _shouldAlertAllies = false;
        GlobalEvents.SendEvent(new OgreAgroEvent(this));
    }

    private void OnThrow() // called by anim
    {
        // The local throw offset is mirrored by facing and added to the parent's world position,
        // so the parent's scale and rotation are not applied.
        var posLocal = ThrowPosition.localPosition;
        posLocal.x *= _moveForward.dir;
        var positionToSpawn = (Vector2) posLocal + (Vector2) ThrowPosition.parent.position;
        var diff = PlayerReference.Transform.position - transform.position;
        
        var throwVertical = false; // if false, throw horizontal
        // Example with the defaults 2 and 4: a player 3 units above and 1 to the side gets a
        // vertical throw, and a roll under ChanceForInverseThrow (0.25) turns it horizontal.
        if (diff.y > MinimumYDiffForVerticalThrow && Mathf.Abs(diff.x) < MaximumXDiffForVerticalThrow)
            throwVertical = true;
        
        // chance to invert even if conditions are met
        if (Random.value < ChanceForInverseThrow)
            throwVertical = !throwVertical;

        // The integer Random.Range excludes its upper bound. The vertical x jitter is therefore -1
        // or 0, the horizontal x jitter is -1 to 1, and the y jitter is -2 to 1 in both cases.
        var randVelocity = throwVertical
            ? new Vector2(ThrowVelocityVertical.x + Random.Range(-1, 1), ThrowVelocityVertical.y + Random.Range(-2, 2))
            : new Vector2(ThrowVelocityHorizontal.x + Random.Range(-1, 2), ThrowVelocityHorizontal.y + Random.Range(-2, 2));
        randVelocity.x *= _moveForward.dir;
        
        // A prefab with a PooledObject is taken from its pool; any other prefab is instantiated
        // fresh.
        var pooled = ThrowProjectilePrefab.GetComponent<PooledObject>();
        Rigidbody2D t;
        if (pooled != null)
            t = pooled.Retain().GetComponent<Rigidbody2D>();
        else
            t = Instantiate(ThrowProjectilePrefab);

        t.transform.SetPosition2D(positionToSpawn);
        t.velocity = randVelocity;
        t.transform.SetScaleX(_moveForward.dir);
    }
    
    /// <summary>
    /// Exactly one of the three bash hitboxes is active after each of these callbacks.
    /// </summary>
    private void OnBashDamage()
    {
        BashDamagable.SetActive(true);
        BashDamagable2.SetActive(false);
        BashDamagable3.SetActive(false);
    }

    private void OnBashDamage2()
    {
        BashDamagable.SetActive(false);
        BashDamagable2.SetActive(true);
        BashDamagable3.SetActive(false);
    }

    private void OnBashDamage3()
    {
        BashDamagable.SetActive(false);
        BashDamagable2.SetActive(false);
		BashDamagable3.SetActive(true);
    }

    /// <summary>
    /// Also called from ApplyDeath and OnEnemyReset so that no hitbox outlives the attack.
    /// </summary>
    private void OnBashDamageStop()
    {
        BashDamagable.SetActive(false);
        BashDamagable2.SetActive(false);
        BashDamagable3.SetActive(false);
    }
    
    /// <summary>
    /// The wave runs toward the facing sign for the raycast distance to the first blocker minus
    /// 0.3, floored at 0, or for MaxRockwaveRaycastDist if nothing is hit. Example: a blocker at
    /// 2.5 gives 2.2, and one at 0.2 gives 0.
    /// </summary>
    private void OnBeginRockWave()
    {
        _rockWaveTimer.resetAndStart();
        _rockWaving.Value = true;
        var scale = Mathf.Sign(transform.localScale.x);

        var origRaycastPos = RockwaveRaycastOrigin.position;
        var tgt = origRaycastPos;
        tgt.x += scale * MaxRockwaveRaycastDist;
        // Editor-only lines: green shows the full reach, and red, drawn 0.1 lower, shows the
        // trimmed distance.
        Debug.DrawLine(RockwaveRaycastOrigin.position, tgt, Color.green, 1f);

        var hit = Physics2D.Raycast((Vector2)RockwaveRaycastOrigin.position, Vector2.right * scale, MaxRockwaveRaycastDist, RockwaveBlockMask);
        var raycastDist = hit.collider != null ? Mathf.Max(0, Mathf.Abs(hit.distance) - 0.3f) : MaxRockwaveRaycastDist;
        tgt = origRaycastPos;
        tgt.x += scale * raycastDist;
        Debug.DrawLine(RockwaveRaycastOrigin.position + (Vector3)Vector2.down*0.1f, tgt + (Vector3)Vector2.down*0.1f, Color.red, 1f);

        var waveGroup = BashEffectsPrefab.PooledRetain(transform.position);
        waveGroup.Run(_spriteRenderer.sortingOrder, scale, raycastDist);
    }

    private void OnAttackComplete()
    {
        BashDamagable.SetActive(false);
        BashDamagable2.SetActive(false);
        BashDamagable3.SetActive(false);
        _attacking = false;
    }

    private void OnMarchSound()
    {
        _audioSource.PlayOneShot(march_sound, Random.Range(0.6f, 0.7f) * AudioSfxController.GetSfxVolume(),
            Random.Range(0.4f, 0.6f));
    }

    public void OnPrepBashSound()
    {
        _audioSource.PlayOneShot(prepbash_sound, Random.Range(0.6f, 0.7f) * AudioSfxController.GetSfxVolume(),
            Random.Range(0.85f, 1.2f));
    }

    public void OnSmashSound()
    {
        _audioSource.PlayOneShot(smash_sound, Random.Range(0.75f, 0.85f) * AudioSfxController.GetSfxVolume(),
            Random.Range(0.9f, 1.1f));
    }

    public void OnThrowSound()
    {
        _audioSource.PlayOneShot(throw_sound, Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume(),
            Random.Range(0.85f, 1f));
    }

    /// <summary>
    /// Picks one of two clips at random, and either plays only once the cooldown is spent. The
    /// cooldown is reset to 0.5 on every call, so calls less than 0.5 s apart stay silent.
    /// </summary>
    public void OgreOwSound()
    {
        var r = Random.Range(0, 2);

        if (r == 0 && (Ogre_hurtsound_cooldown <= 0f))
        {
            _audioSource.PlayOneShot(ogre_ow_sound1, Random.Range(BURN_INTERVAL, 1) * AudioSfxController.GetSfxVolume(),
                Random.Range(0.85f, 1f));
        }
        else if (r == 1 && (Ogre_hurtsound_cooldown <= 0f))
        {
            _audioSource.PlayOneShot(ogre_ow_sound2, Random.Range(BURN_INTERVAL, 1) * AudioSfxController.GetSfxVolume(),
                Random.Range(0.85f, 1f));
        }
		Ogre_hurtsound_cooldown = 0.5f;
	}

    /// <summary>
    /// Speed is reapplied on each step event rather than every frame. A blocked look stops walking
    /// and zeroes the speed.
    /// </summary>
    public void OnWalkStep()
    {
        if (_walking.Value)
        {
            if (_lookBelow.Blocked || _lookForward.Blocked)
                stopWalking();
            else
            {
                if (_slowdown)
                    _moveForward.speed = MovementSpeed * SlowdownWalkMult;
                else
                    _moveForward.speed = MovementSpeed;
            }
        }
    }

    /// <summary>
    /// The jumper tag only counts for ogres that use PlatformLevels, because only they can choose
    /// JUMP.
    /// </summary>
    protected override bool AdditionalTriggerReactions(GameObject target)
    {
        if (PlatformLevels != null)
        {
            if (target.tag == "jumper")
            {
                _onJumper = true;
            }
        }

        return base.AdditionalTriggerReactions(target);
    }

    protected override void ResetStun()
    {
        base.ResetStun();
        _attacking = false;
        _anim.SetBool(HURT, false);
    }

    protected override void HandleAttacked(Collider2D target, HeroAttackInterface heroAttack)
    {
        base.HandleAttacked(target, heroAttack);

        // Being hit while not in MOVE triggers this class's BecomeAware, which can also set the
        // ally alert.
        if (!Invulnerable && CurrentActionState != MOVE && _npcid.life > 0)
            BecomeAware();
    }

    protected override void OnHurtThresholdBroken(Collider2D target, HeroAttackInterface heroAttack)
    {
        base.OnHurtThresholdBroken(target, heroAttack);
        resetState();
        _anim.SetBool(HURT, true);
    }

    public override void HitByPip(GameObject target)
    {
        base.HitByPip(target);

        if (!Invulnerable)
        {
            resetState();
            _moveForward.deceleration = 0.85f;
            _anim.SetBool(HURT, true);
        }
    }

    public override void HitByThrowable(thrownitem throwable)
    {
        base.HitByThrowable(throwable);

        if (!Invulnerable)
        {
            resetState();
            _moveForward.deceleration = 0.92f;
            _anim.Play(StunAnimName);
            _anim.SetBool(HURT, true);
        }
    }

    public override void OnHitByTrap(GameObject trapObject)
    {
        base.OnHitByTrap(trapObject);

        if (!Invulnerable)
        {
            resetState();
            _moveForward.deceleration = 0.85f;
            _anim.SetBool(HURT, true);
        }
    }

    protected override void OnHitByShockwave(int damage)
    {
        base.OnHitByShockwave(damage);
        _anim.SetBool(HURT, true);
    }

    /// <summary>
    /// Shared by each hurt path: cancels any attack, walking, hitboxes and rock wave.
    /// </summary>
    private void resetState()
    {
        _attacking = false;
        _walking.Value = false;
        BashDamagable.SetActive(false);
        BashDamagable2.SetActive(false);
        BashDamagable3.SetActive(false);
        _rockWaving.Value = false;
        _rockWaveTimer.Paused = true;
    }

    /// <summary>
    /// Acts only while walking, so it does not overwrite the speed and deceleration that an attack
    /// has set.
    /// </summary>
    private void stopWalking()
    {
        if (!_walking.Value) return;
        _walking.Value = false;
        _moveForward.speed = 0;
        _moveForward.deceleration = 0;
    }

    /// <summary>
    /// Timer callback for the rock wave; it ends the attack the same way OnAttackComplete does.
    /// </summary>
    private void onRockWaveComplete()
    {
        _rockWaving.Value = false;
        OnAttackComplete();
    }
    
	/// <summary>
	/// Sends the collision toggle with true, moves the ogre down by DROP_DELAY's value (0.35), and
	/// re-arms the timer to call dropComplete after DROP_COLLISION_IGNORE_TIME.
	/// </summary>
	private void drop()
    {
        togglePlatformCollision(true);
		transform.SetY(transform.position.y - DROP_DELAY);
		_dropTimer.reset(DROP_COLLISION_IGNORE_TIME);
		_dropTimer.Callback = dropComplete;
		_dropTimer.Loops = true;
		_dropTimer.start();
    }

    private void dropComplete()
    {
        _dropTimer.Loops = false;
        togglePlatformCollision(false);
    }
    
    /// <summary>
    /// One event object is created lazily and then reused; only its flag changes between sends.
    /// </summary>
    private void togglePlatformCollision(bool enable)
    {
        if (PlatformLevels == null)
            return;
        
        if (_toggleCollisionEvent == null)
            _toggleCollisionEvent =
                new PlatformAggregator.ToggleCollisionEvent(PhysicalCollider, TriggerCollider, enable);
        else
            _toggleCollisionEvent.EnableCollision = enable;
        
        GlobalEvents.SendEvent(_toggleCollisionEvent);
    }

    /// <summary>
    /// Uses the sign of the player's x offset as -1 or 1. Mathf.Sign returns 1 for zero, so an
    /// exact overlap faces right.
    /// </summary>
    private void faceTowardPlayer()
    {
        faceDir(Mathf.RoundToInt(Mathf.Sign(PlayerReference.Transform.position.x - transform.position.x)));
    }

    /// <summary>
    /// Facing is stored both in the move direction and in the sign of the x scale, which
    /// OnBeginRockWave reads back.
    /// </summary>
    private void faceDir(int dir)
    {
        _moveForward.dir = dir;
        transform.SetScaleX(dir);
    }

    private int facePlatform()
    {
        var ourX = transform.position.x;
        return Mathf.RoundToInt(Mathf.Sign(PlatformLevels.GetClosestXPosForJumpUpward(ourX, _ourPlatformLevel) - ourX));
    }
    
    private bool shouldBePlatforming()
    {
        if (PlatformLevels == null)
            return false;
        
        return _playerPlatformLevel > _ourPlatformLevel;
    }

    /// <summary>
    /// True only when the player is on a lower level within 3 units in x and none of three downward
    /// casts hits the platform mask: one at the centre and one 0.6 to each side, each starting 0.2
    /// above the collider's bottom.
    /// </summary>
    private bool shouldBeDropping()
    {
        if (PlatformLevels == null)
            return false;

        if (_playerPlatformLevel < _ourPlatformLevel &&
            Mathf.Abs(PlayerReference.Transform.position.x - transform.position.x) < 3)
        {
            // check below us for platforms
            var pos = (Vector2) transform.position + PhysicalCollider.offset;
            pos.y -= PhysicalCollider.size.y / 2;
            pos.y += 0.2f;

            var platformMask = (LayerMask) GameLayers.GetLayerMask(8);
            var hit = Physics2D.Raycast(pos, Vector2.down, 0.4f, platformMask);
            if (hit.collider != null)
                return false;


            pos.x += 0.6f;
            hit = Physics2D.Raycast(pos, Vector2.down, BURN_INTERVAL, platformMask);
            if (hit.collider != null)
                return false;

            pos.x -= 1.2f;
            hit = Physics2D.Raycast(pos, Vector2.down, BURN_INTERVAL, platformMask);
            return hit.collider == null;
        }
            
        return false;
    }

    /// <summary>
    /// Levels are recorded only on the landing transition, so a jump or fall does not change them
    /// until the actor touches ground again.
    /// </summary>
    private void updatePlatformLevels()
    {
        if (PlatformLevels != null)
        {
            if (_moveForward.grounded)
            {
                if (!_wasGrounded)
                {
                    _wasGrounded = true;
                    _ourPlatformLevel = PlatformLevels.GetPlatformLevelForActor(transform.position.y);
                }
            }
            else
            {
                _wasGrounded = false;
            }
            
            if (PlayerReference.PlayerScript.grounded)
            {
                if (!_playerWasGrounded)
                {
                    _playerWasGrounded = true;
                    _playerPlatformLevel = PlatformLevels.GetPlatformLevelForActor(PlayerReference.Transform.position.y);
                }
            }
            else
            {
                _playerWasGrounded = false;
            }
        }
    }
}
