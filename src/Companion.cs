/*
 * Makes a companion trail the player. While it is following, each FixedUpdate takes the next
 * recorded step from the player's CompanionLeader, places the companion between that step's target
 * and the player, and sets walk, ground and attack flags on its own, head and accessory animators.
 * Starting, stopping, pausing and teleport attacks all run as a transition: a method sets
 * _transitioning, stores a middle and a complete callback and plays an animation, and
 * OnTransitionMiddle and OnTransitionComplete then run those callbacks. Stamina is kept in the
 * global hero stats, is spent per attack, and is won back from enemy hit and kill events.
 */
using UnityEngine;
using Newtonsoft.Json;

public class Companion : MonoBehaviour, IPausable
{
    public delegate void CompanionDelegate();

    [Header("Data")]
    public float LedgeCorrectionOnSpeedGround = 0.12f;
    public float LedgeCorrectionOnSpeedWall = 0.2f;
    public float LedgeCorrectionOffSpeed = 0.05f;
    public float LedgeCorrectionWaitTimeGround = 0.15f;
    public float LedgeCorrectionWaitTimeWall = 0.02f;
    /// <summary>
    /// An attack needs at least this much stamina and, unless InfiniteStamina is set, costs exactly
    /// this much; with the default 25, a stamina of 60 allows two attacks and leaves 10.
    /// </summary>
    public int StaminaPerAttack = 25;
    /// <summary>
    /// The cooldown timer is restarted in OnAttackComplete, so this delay counts from the end of an
    /// attack, not its start.
    /// </summary>
    public float AttackCooldown = 0.2f;

    [Header("Components")]
	public CompanionType CompanionID;
	public float YOffset;
	public SimpleGroundCheck GroundCheck;
    public SimpleGroundCheck InWallCheck;
    /// <summary>
    /// When set, an attack fires no attack triggers and instead holds _transitioning, which stops
    /// step handling until OnAttackComplete plays the teleport transition.
    /// </summary>
    public bool TeleportForAttack;
    public bool InfiniteStamina;
	/// <summary>
	/// Blocks only input-driven attacks in handleStep; the COMPANION_ATTACK event still calls
	/// attack().
	/// </summary>
	public bool IgnoreAttacks;
	public Animator HeadAnimator;		// Animator for when this companion is represented as a character's back
    public Animator AccessoryAnimator;
    public GameObject AccessoryPrefab;
    public Rigidbody2D AccessoryAttachPoint;
    public GameObject HireEffectPrefab;
    public Transform HireEffectLocation;
	public CompanionDelegate OnAttackCallback;

	[Header("Animations")]
	public string TransitionStartAnim = "";
	public string TransitionMiddleAnim = "";
	public string IdleSitAnimation = "";
    public string AccessoryTransitionStartAnim = "drai_teleport_anim";
    public string AccessoryTransitionEndAnim = "drai_teleportappear_anim";

	// Component refs
	private CompanionLeader _leader;
	private Animator _animator;

	// Movement stuff
	private bool _following;
	private bool _walking;
	/// <summary>
	/// Blend factor for Vector2.Lerp from the step target to the player position: 0 puts the
	/// companion on the trail target, 1 on the player. Example: target (0, 0), player (4, 0) and
	/// 0.25 give (1, 0).
	/// </summary>
	private float _ledgeCorrectLerp;
	private Vector2 _prevPos;
	/// <summary>
	/// Last step target with YOffset applied; null before the first step, and shifted by room
	/// switches and by correctY.
	/// </summary>
	private Vector2? _targetPos;
	private Timer _attackCooldownTimer;
	// Attack stuff
	private int _attackDirection;
	private bool _attacking;
	/// <summary>
	/// While true, FixedUpdate handles no steps and a non-forced StopFollowing is ignored.
	/// </summary>
	private bool _transitioning;
	private bool _stopped;
	/// <summary>
	/// 0 while stepping, -1 once a stop began pulling toward the player, 1 when the first stopped
	/// step found ground. It holds across stopped steps, so a stop that started at -1 never eases
	/// back.
	/// </summary>
	private int _stoppedCorrectionDir;
	private int _framesStopped;
	/// <summary>
	/// The leader step's grounded flag, ORed with the companion's own check for the Grounded
	/// animator flag.
	/// </summary>
	private bool _prevStepGrounded;
	private CompanionDelegate _transitionMiddleCallback;
	private CompanionDelegate _transitionCompleteCallback;
    // Pause stuff
    private bool _paused;
    /// <summary>
    /// Saved on pause and restored when the next follow start reaches its middle.
    /// </summary>
    private Vector2 _pausedPos;
    private Vector2 _pausedAccessoryPos;
    private float _ledgeCorrectionWaitT;
    /// <summary>
    /// Direction the correction last took; it is changed only while the step or player is moving,
    /// so a still companion keeps going the same way.
    /// </summary>
    private bool _lerpingIn;
    /// <summary>
    /// Non-null while a delayed follow start is pending; FixedUpdate handles no steps until the
    /// timer's callback clears it.
    /// </summary>
    private Timer _followFromLoadTimer;
    private CompanionAttackedEvent _attackedEvent;
    private bool _didPauseFollowInPlace;
    /// <summary>
    /// Debounce for the idle animation. walk() sets it to 0 and idle() advances it. FixedUpdate
    /// runs doIdle only above 1 and advances a value of 1, so an idle() takes effect on the next
    /// FixedUpdate unless that step calls walk().
    /// </summary>
    private int _needsIdle;
    /// <summary>
    /// Set when a stop removed every listener, so startFollowMiddle knows to add them again.
    /// </summary>
    private bool _listenersRemoved;

    private const string FOLLOWING_ANIM_KEY = "Following";
    private const string GROUNDED_ANIM_KEY = "Grounded";
    private const string MOVINGUP_ANIM_KEY = "MovingUp";
    private const string ATTACK_ANIM_KEY = "Attack";
    private const string ATTACKING_LOOP_ANIM_KEY = "Attacking";
    private const int STAMINA_RECOVERY_ON_HIT = 2;
    /// <summary>
    /// Recovery is 2 plus 1 per StaminaRecharge upgrade for the current world on a hit, and 8 plus
    /// 4 per upgrade on a kill; with 3 upgrades that is 5 and 20.
    /// </summary>
    private const int STAMINA_RECOVERY_ON_HIT_UPGRADE_INC = 1;
    private const int STAMINA_RECOVERY_ON_KILL = 8;
    private const int STAMINA_RECOVERY_ON_KILL_UPGRADE_INC = 4;
    /// <summary>
    /// After this many stopped steps without settling, the companion stops correcting and idles.
    /// </summary>
    private const int MAX_CORRECTION_FRAMES_WHEN_STOPPED = 22;
    private const float FOLLOW_FROM_LOAD_DELAY = 3.2f;

	public string CompanionKey
	{
		get
		{
			return CompanionID.CompanionKey;
		}
	}

	public int MaxStamina
	{
		get
		{
			return CompanionID.MaxStamina;
		}
	}

	public int CurrentStamina
	{
		get
		{
			// Stored in the global hero stats rather than on this object, so the value outlives
			// this companion.
			return GlobalStats.globstats.HeroStats.CompanionStamina;
		}
		private set
		{
			GlobalStats.globstats.HeroStats.CompanionStamina = value;
		}
	}

	public bool Following
	{
		get
		{
			return _following;
		}
	}

	private void Awake()
	{
		_animator = GetComponent<Animator>();
        _attackCooldownTimer = new Timer(AttackCooldown, false, true, null);
        // Completing the new timer at once lets Completed hold, so the first attack need not wait
        // out a cooldown.
        _attackCooldownTimer.complete();
        _attackedEvent = new CompanionAttackedEvent();

        listenForEvents();
	}

    private void listenForEvents()
    {
        GlobalEvents.Listen("SAVE", this, onSave);
        GlobalEvents.Listen("POST_ROOM_SWITCH", this, onPostRoomTransition);
        GlobalEvents.Listen("COMPANION_ATTACK", this, onCompanionAttack);
        GlobalEvents.Listen("COMPANION_RECHARGE", this, onRecharge);
    }

	private void Start()
	{
		_leader = PlayerReference.PlayerScript.GetComponent<CompanionLeader>();
        addAccessoryIfNecessary();
	}

    public void BeginFollowing()
	{
        beginFollowingHelper();
        addAccessoryIfNecessary();
        // The shared value may exceed this companion's maximum, e.g. 100 against a MaxStamina of
        // 60 becomes 60.
        CurrentStamina = Mathf.Min(CurrentStamina, MaxStamina);
        GlobalEvents.SendEvent(new CompanionFollowingEvent(true, gameObject));
	}

    // Skips transition start anim
    public void BeginFollowingFromTeleportLoad(float overrideDelay = -1f, bool skipToMiddle = false)
    {
        addAccessoryIfNecessary();
        // Any negative value, including the default -1, means FOLLOW_FROM_LOAD_DELAY; 0 and above
        // are used as given.
        bool hasOverride = overrideDelay >= 0f;
        Timer.TimerCallback callback = skipToMiddle ? beginFollowHelperSkipToMiddle : beginFollowingHelper;
        _followFromLoadTimer = new Timer(hasOverride ? overrideDelay : FOLLOW_FROM_LOAD_DELAY, false, true, callback);
        CurrentStamina = Mathf.Min(CurrentStamina, MaxStamina);
        GlobalEvents.SendEvent(new CompanionFollowingEvent(true, gameObject));
    }

    private void beginFollowingHelper()
    {
        _followFromLoadTimer = null;
        // A start during a running transition does nothing, but the pending load timer is still
        // cleared first.
        if (_transitioning) return;
        _transitioning = true;
        _targetPos = null;
        _transitionMiddleCallback = startFollowMiddle;
        _transitionCompleteCallback = startFollowComplete;
        // The head stays hidden until OnTransitionComplete turns it back on.
        if(HeadAnimator != null) HeadAnimator.gameObject.SetActive(false);
        if(AccessoryAnimator != null) PauseAccessory();
        _animator.Play(TransitionStartAnim);
        // Stamina is refilled only when a different companion becomes the current one and this is
        // not a resume from pause; resuming keeps the current value.
        if(!_paused && GlobalStats.globstats.HeroStats.CompanionKey != CompanionKey)
        {
            CurrentStamina = MaxStamina;
            GlobalStats.globstats.SetCompanionKey(CompanionKey);
        }
    }

    // Goes straight to transition middle
    private void beginFollowHelperSkipToMiddle()
    {
        _followFromLoadTimer = null;
        if (_transitioning) return;
        _transitioning = true;
        _targetPos = null;
        _transitionMiddleCallback = startFollowMiddle;
        _transitionCompleteCallback = startFollowComplete;
        if (HeadAnimator != null) HeadAnimator.gameObject.SetActive(false);
        if (AccessoryAnimator != null) PauseAccessory();
        _animator.Play(TransitionMiddleAnim);
        // Calls the middle callback directly, so following begins within this call rather than at
        // the transition's middle.
        startFollowMiddle();
        // startFollowMiddle has already cleared _paused by this point, so only the key comparison
        // decides the refill.
        if(!_paused && GlobalStats.globstats.HeroStats.CompanionKey != CompanionKey)
        {
            CurrentStamina = MaxStamina;
            GlobalStats.globstats.SetCompanionKey(CompanionKey);
        }
    }

	public void SitAtIdleLocation(Transform location)
	{
        // Pausing first matters: it stores the end-follow callbacks, which the next lines then
        // replace so the sit animation runs when the transition completes.
        PauseFollowing();

        _transitioning = true;
        _transitionMiddleCallback = null;
		_transitionCompleteCallback = TransitionFinishSitting;

        transform.position = location.position;
        // PauseFollowing turned the spring off; it is turned back on once the companion has been
        // moved.
        if(AccessoryAnimator != null) AccessoryAnimator.GetComponent<SpringJoint2D>().enabled = true;
	}

	private void TransitionFinishSitting()
    {
		// An empty name leaves the current animation playing.
		if (IdleSitAnimation != string.Empty)
		{
			_animator.Play(IdleSitAnimation);
		}
	}

	public void StandAtIdleLocation(Transform location)
	{
        // Only writes a log line; the companion is not moved.
        Debug.Log(name + " is going to stand at " + location.name);
    }

    public void ForceStopFollowing()
    {
        StopFollowing(true);
    }

    public void StopFollowing()
    {
        StopFollowing(false);
    }

    public void StopFollowing(bool force)
    {
        // A non-forced stop during a transition is ignored.
        if (_transitioning && !force) return;
        ignoreTransitionStopFollowing(force);
    }

	private void ignoreTransitionStopFollowing(bool force)
    {
		_transitioning = true;
		_following = false;
        _needsIdle = 0;
        // A paused, non-forced stop keeps its listeners and the global companion key and sends no
        // following event.
        if (!_paused || force)
        {
            // This also drops the SAVE, room switch, attack and recharge listeners added in Awake;
            // they are added again when following starts.
            GlobalEvents.RemoveAllListenersForOwner(this);
            _listenersRemoved = true;
            GlobalEvents.SendEvent(new CompanionFollowingEvent(false, gameObject));
            GlobalStats.globstats.SetCompanionKey("");
        }
        _animator.SetBool(GROUNDED_ANIM_KEY, true);
        if (HeadAnimator != null && HeadAnimator.isActiveAndEnabled)
        {
            HeadAnimator.SetBool(GROUNDED_ANIM_KEY, true);
        }
        if(AccessoryAnimator != null)
        {
            AccessoryAnimator.SetBool(GROUNDED_ANIM_KEY, true);
        }
        // These replace any pending follow-start callbacks, so a stop during a start wins.
        _transitionMiddleCallback = endFollowMiddle;
        _transitionCompleteCallback = endFollowComplete;
		_animator.Play(TransitionStartAnim);
    }

    public void PauseFollowing()
    {
        if (!_paused)
        {
            // _paused is set before StopFollowing so the stop takes its paused path. If a
            // transition is running, StopFollowing returns early while _paused stays set.
            if (AccessoryAnimator != null) AccessoryAnimator.GetComponent<SpringJoint2D>().enabled = false;
            _pausedPos = transform.position;
            _paused = true;
            _needsIdle = 0;
            StopFollowing();
        }
    }

    public void PauseFollowingWithAccessory()
    {
        if (!_paused)
        {
            if (AccessoryAnimator != null)
            {
                AccessoryAnimator.GetComponent<SpringJoint2D>().enabled = false;
                PauseAccessory();
            }
            _targetPos = null;
            _pausedPos = transform.position;
            _paused = true;
            _needsIdle = 0;
            // Unlike PauseFollowing, this stops even during a running transition.
            ignoreTransitionStopFollowing(false);
        }
    }

    public void PauseFollowAndDestroy()
    {
        if (AccessoryAnimator != null)
        {
            // Also removes listeners and the companion itself without a transition; the global
            // companion key is left as it is.
            Destroy(AccessoryAnimator.gameObject);
        }
        GlobalEvents.RemoveAllListenersForOwner(this);
        GlobalEvents.SendEvent(new CompanionFollowingEvent(false, gameObject));
        Destroy(gameObject);
    }

    public void ForcePauseFollowing()
    {
        if (!_paused)
        {
            if (AccessoryAnimator != null)
            {
                AccessoryAnimator.GetComponent<SpringJoint2D>().enabled = false;
                PauseAccessory();
            }
            _pausedPos = transform.position;
            _paused = true;
            // The forced stop clears the global companion key, so it is saved here and written
            // back afterwards.
            string key = GlobalStats.globstats.HeroStats.CompanionKey;
            StopFollowing(true);
            GlobalStats.globstats.SetCompanionKey(key);
        }
    }

    public void UnpauseFollowing()
    {
        if (_paused)
        {
            BeginFollowing();
        }
    }

    public void PauseAccessory()
    {
        AccessoryAnimator.Play(AccessoryTransitionStartAnim);
    }

    public void UnpauseAccessory()
    {
        AccessoryAnimator.Play(AccessoryTransitionEndAnim);
    }

    public void PauseInPlace()
    {
        // Records whether this call made the change, so ResumeInPlace undoes only its own pause.
        // If PauseFollowing had already paused the companion, this records false and ResumeInPlace
        // does nothing. No animation, listener or transition is touched.
        _didPauseFollowInPlace = (_following && !_paused);
        if (_didPauseFollowInPlace)
        {
            _following = false;
            _paused = true;
        }
    }

    public void ResumeInPlace()
    {
        if (_didPauseFollowInPlace)
        {
            _following = true;
            _paused = false;
            _didPauseFollowInPlace = false;
        }
    }

	private void FixedUpdate()
    {
        // If should follow from load event, but should not, just destroy this
        if(!_transitioning && !_following && !_paused && (_followFromLoadTimer == null || !_followFromLoadTimer.IsRunning) && 
            PlayerReference.CurrentCompanionCount > 0 && PlayerReference.GetCompanion(0).GetComponent<Companion>().CompanionKey == CompanionKey)
        {
            // The accessory is instantiated on its own, not as a child, so it must be destroyed
            // separately.
            if(AccessoryAnimator != null) Destroy(AccessoryAnimator.gameObject);
            Destroy(gameObject);
            return;
        }

        // While a load start is pending, steps are not handled; the timer's callback runs a follow
        // helper, which clears the field.
        if (_followFromLoadTimer != null)
        {
            _followFromLoadTimer.update();
        }
		else if (_following && !_transitioning)
		{
			handleStep(_leader.GetNextCompanionStep(false));
		}

        // Runs after step handling, so a walk() in this step's handleStep has already reset the
        // counter.
        if(_needsIdle > 1)
        {
            doIdle();
        }
        else if(_needsIdle > 0)
        {
            _needsIdle = _needsIdle.Approach(10, 1);
        }
	}

	private void handleStep(CompanionLeader.CompanionStep? step)
	{
		_attackCooldownTimer.update();

        // True when InWallCheck reports not grounded; it selects the Ground rather than Wall
        // correction values.
        bool wallGrounded = !InWallCheck.Grounded;

		// Companion should step
		if (step.HasValue)
		{
			GroundCheck.Recalculate();
			bool groundedThisStep = GroundCheck.Grounded;

			_stopped = false;
			_stoppedCorrectionDir = 0;
			_framesStopped = 0;

			// A step the leader took in the air never triggers correction; only a grounded step
			// where the companion's own check fails does.
			bool groundedToConsider = groundedThisStep || !step.Value.Grounded;

			// Set last grounded states
			_prevStepGrounded = step.Value.Grounded;

			// On a moving platform, the companion walks only if the step moved relative to the
			// platform. If neither the step nor the player moves, it idles; if only the player
			// moves, the walk state is left unchanged.
			if (step.Value.Moving)
			{
                if (step.Value.OnMovingPlat)
                {
                    if (step.Value.MovedRelativeToPlat)
                    {
                        walk();
                    }
                    else
                    {
                        idle();
                    }
                }
                else
                {
                    walk();
                }
			}
            else if (!step.Value.PlayerMoving)
            {
                idle();
            }

            if (groundedToConsider && wallGrounded)
            {
                // If we switched from falling to grounded, don't correct slowly
                if (step.Value.Moving || step.Value.PlayerMoving)
                {
                    _lerpingIn = false;
                }
                // Off a platform the blend eases to 0. On a platform it is eased only down to 0.5,
                // and only when the step moved relative to the platform; otherwise it is held.
                if (!_lerpingIn)
                {
                    _ledgeCorrectionWaitT = 0f;
                    if (!step.Value.OnMovingPlat)
                    {
                        _ledgeCorrectLerp = _ledgeCorrectLerp.Approach(0f, LedgeCorrectionOffSpeed);
                    }
                    else if (step.Value.MovedRelativeToPlat && _ledgeCorrectLerp > 0.5f)
                    {
                        _ledgeCorrectLerp = _ledgeCorrectLerp.Approach(0.5f, LedgeCorrectionOffSpeed * 0.75f);
                    }
                }
            }
            else
            {
                if (step.Value.Moving || step.Value.PlayerMoving)
                {
                    _lerpingIn = true;
                }
                if (_lerpingIn)
                {
                    // With the default 0.15 s and a 0.02 s fixed step, the pull toward the player
                    // begins after about eight such steps.
                    _ledgeCorrectionWaitT += Time.fixedDeltaTime;
                    if (step.Value.OnMovingPlat)
                    {
                        // On a platform the pull starts with no wait, moving the blend 0.15 × 1.5
                        // = 0.225 per step at the defaults.
                        _ledgeCorrectLerp = _ledgeCorrectLerp.Approach(1f, LedgeCorrectionWaitTimeGround * 1.5f);  // Quicker transition if on a platform
                    }
                    else if (_ledgeCorrectionWaitT > (wallGrounded ? LedgeCorrectionWaitTimeGround : LedgeCorrectionWaitTimeWall))
                    {
                        _ledgeCorrectLerp = _ledgeCorrectLerp.Approach(1f, wallGrounded ? LedgeCorrectionOnSpeedGround : LedgeCorrectionOnSpeedWall);
                    }
                }
            }

			_targetPos = new Vector2(step.Value.TargetPos.x, step.Value.TargetPos.y + YOffset);
			Vector2 playerPos = step.Value.PlayerPos;
			playerPos.y += YOffset;

            if (step.Value.OnMovingPlat)
            {
                // On a platform the player point follows the live player transform: x is eased by
                // 0.25 per step and y is snapped.
                playerPos.x = playerPos.x.Approach(PlayerReference.Transform.position.x, 0.25f);
                playerPos.y = PlayerReference.Transform.position.y + YOffset;
            }

			transform.SetPosition2D(Vector2.Lerp(_targetPos.Value, playerPos, _ledgeCorrectLerp));

			if (!_attacking)
			{
				transform.SetScaleX(step.Value.Direction);
			}
		}
		// Companion stopped
		else
		{
			// Snaps y to the leader first, so the ground check below tests the companion's final
			// height.
			correctY();

			GroundCheck.Recalculate();

			// Companion has stopped and is grounded and not correcting to land
			if ((GroundCheck.Grounded && wallGrounded) || _framesStopped >= MAX_CORRECTION_FRAMES_WHEN_STOPPED)
			{
				// If we hit a wall while moving toward it and were correcting, put us in front of it
                // Also if we were on a platform, use the position it stopped at for correction, so we don't stop correcting if we stop elsewhere
                if (_ledgeCorrectLerp < 0.01f || _targetPos == null || _framesStopped >= MAX_CORRECTION_FRAMES_WHEN_STOPPED)
                {
                    // Faces the leader, unless attacking or within 0.001 on x, where the sign
                    // would be unreliable.
                    idle();
                    float dist = _leader.transform.position.x - transform.position.x;
                    if (!_attacking && Mathf.Abs(dist) > 0.001f)
                    {
                        transform.SetScaleX(Mathf.Sign(dist));
                    }
                }
                // Otherwise, smoothly pull back (same as slow correction when walking)
                else
                {
                    walk();
                    // Only the first stopped step can choose to ease back; later steps keep
                    // whatever direction the stop began with.
                    if (!_stopped)
                    {
                        _stoppedCorrectionDir = 1;
                    }
                    if (_stoppedCorrectionDir == 1)
                    {
                        Vector2 playerPos2 = _leader.transform.position;
                        playerPos2.y += YOffset;

                        _ledgeCorrectLerp = _ledgeCorrectLerp.Approach(0f, LedgeCorrectionOffSpeed);

                        transform.SetPosition2D(Vector2.Lerp(_targetPos.Value, playerPos2, _ledgeCorrectLerp));
                    }
                }
			}
			// Companion has just stopped at a potential ledge - start correcting
			else
			{
                // Not grounded, or inside a wall, and under the step limit: pull toward the leader
                // and face it.
                walk();

				Vector2 playerPos2 = _leader.transform.position;
				playerPos2.y += YOffset;

				_stoppedCorrectionDir = -1;

                // With no target yet, the current position serves as the start of the blend.
                Vector2 targetPos2 = _targetPos.HasValue ? _targetPos.Value : (Vector2) transform.position;

                _ledgeCorrectLerp = _ledgeCorrectLerp.Approach(1f, wallGrounded ? LedgeCorrectionOnSpeedGround : LedgeCorrectionOnSpeedWall);
				transform.SetPosition2D(Vector2.Lerp(targetPos2, playerPos2, _ledgeCorrectLerp));

                float dist2 = playerPos2.x - transform.position.x;
				if (!_attacking && Mathf.Abs(dist2) > 0.001f)
				{
					transform.SetScaleX(Mathf.Sign(dist2));
				}
			}


			_stopped = true;
            _framesStopped++;
		}

		// Input attacks need no attack in progress, a finished cooldown, enough stamina, player
		// control, no interact conflict and the attack input, checked in that order.
		if (!IgnoreAttacks && !_attacking && _attackCooldownTimer.Completed && CurrentStamina >= StaminaPerAttack && PlayerReference.PlayerScript.control)
		{
			if (checkForNoInteractConflict())
			{
                if (InputHelper.CompanionAttack)
                {
                    attack();
                }
			}
		}

		// movingUp compares with the position at the previous handled step, which
		// startFollowMiddle also sets before the first step.
		bool grounded = _prevStepGrounded || GroundCheck.Grounded;
		bool movingUp = !grounded && transform.position.y > _prevPos.y;

		_animator.SetBool(GROUNDED_ANIM_KEY, grounded);
		_animator.SetBool(MOVINGUP_ANIM_KEY, movingUp);

		if (HeadAnimator != null && HeadAnimator.isActiveAndEnabled)
		{
			HeadAnimator.SetBool(GROUNDED_ANIM_KEY, grounded);
			HeadAnimator.SetBool(MOVINGUP_ANIM_KEY, movingUp);
		}

        if(AccessoryAnimator != null)
        {
            AccessoryAnimator.SetBool(GROUNDED_ANIM_KEY, grounded);
            AccessoryAnimator.SetBool(MOVINGUP_ANIM_KEY, movingUp);
        }

		_prevPos = transform.position;
	}

    private void walk()
    {
        // Clearing the counter cancels any pending idle; animator flags are written only when the
        // walking state changes.
        _needsIdle = 0;
        if (!_walking)
        {
            _walking = true;
            _animator.SetBool(FOLLOWING_ANIM_KEY, true);
            if (HeadAnimator != null && HeadAnimator.isActiveAndEnabled)
            {
                HeadAnimator.SetBool(FOLLOWING_ANIM_KEY, true);
            }
            if (AccessoryAnimator != null)
            {
                AccessoryAnimator.SetBool(FOLLOWING_ANIM_KEY, true);
            }
        }
    }

    private void idle()
    {
        _needsIdle = _needsIdle.Approach(10, 1);
    }

    private void doIdle()
    {
        _needsIdle = 0;
        if (_walking)
        {
            _walking = false;
            _animator.SetBool(FOLLOWING_ANIM_KEY, false);
            if (HeadAnimator != null && HeadAnimator.isActiveAndEnabled)
            {
                HeadAnimator.SetBool(FOLLOWING_ANIM_KEY, false);
            }
            if (AccessoryAnimator != null)
            {
                AccessoryAnimator.SetBool(FOLLOWING_ANIM_KEY, false);
            }
        }
    }

    private void onCompanionAttack(EventNotifier.Event e)
    {
        // The event path skips every check that input attacks use, including stamina and cooldown.
        attack();
    }

	private void attack()
	{
		_attacking = true;
		// The companion faces the leader's current direction for the whole attack.
		_attackDirection = _leader.CurrentDirection;

        if(!InfiniteStamina)
		    CurrentStamina -= StaminaPerAttack;

		transform.SetScaleX(_attackDirection);

        if (TeleportForAttack)
        {
            _transitioning = true;
        }
        else
        {
            _animator.SetTrigger(ATTACK_ANIM_KEY);
            _animator.SetBool(ATTACKING_LOOP_ANIM_KEY, true);
            if (HeadAnimator != null && HeadAnimator.isActiveAndEnabled)
            {
                HeadAnimator.SetTrigger(ATTACK_ANIM_KEY);
            }
            if (AccessoryAnimator != null)
            {
                AccessoryAnimator.SetTrigger(ATTACK_ANIM_KEY);
                // The accessory's x scale is matched to the companion's so it faces the same way.
                AccessoryAnimator.transform.localScale = new Vector3(transform.localScale.x, 1f, 1f);
            }
        }

		// The attack event is sent only when a callback is set.
		if (OnAttackCallback != null)
		{
			OnAttackCallback();
            GlobalEvents.SendEvent(_attackedEvent);
        }
	}

	public void OnAttackComplete()
	{
		_attackCooldownTimer.reset();
		_attackCooldownTimer.start();
		_attacking = false;
		_animator.SetBool(ATTACKING_LOOP_ANIM_KEY, false);
        // A teleport attack now runs a transition with no complete callback; OnTransitionComplete
        // alone clears _transitioning.
        if (TeleportForAttack)
        {
            _transitioning = true;
            _transitionMiddleCallback = teleportAwayFromAttackMiddle;
            _transitionCompleteCallback = null;
            _animator.Play(TransitionStartAnim);
        }
	}

	public void OnTransitionMiddle()
	{
		if (_transitionMiddleCallback != null)
			_transitionMiddleCallback();
	}

	public void OnTransitionComplete()
	{
        // The head is shown again after every completed transition, whichever one it was.
        if (HeadAnimator != null) HeadAnimator.gameObject.SetActive(true);
        _transitioning = false;
		if (_transitionCompleteCallback != null)
			_transitionCompleteCallback();
	}

    private void onPostRoomTransition(EventNotifier.Event e)
    {
        if (_targetPos.HasValue)
        {
            PostRoomTransitionEvent ev = e as PostRoomTransitionEvent;
            // Moves the stored target by the room switch offset; with no target there is nothing
            // to shift.
            _targetPos = _targetPos + new Vector2(ev.OffsetX, ev.OffsetY);
        }
    }

    // Gain stamina when damaging an enemy
    private void onDamageEnemy(EventNotifier.Event e)
    {
        MonsterDamagedEvent ev = e as MonsterDamagedEvent;
        // Only hits whose attacker is tagged heroattack restore stamina.
        if (ev.Attacker != null && ev.Attacker.CompareTag("heroattack"))
        {
            int staminaInc = STAMINA_RECOVERY_ON_HIT;

            // Upgrades count only once save data has loaded.
            if (SaveData.DataLoaded)
            {
                staminaInc += SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.StaminaRecharge, RoomLoadingManager.GetCurrentWorldName()) * STAMINA_RECOVERY_ON_HIT_UPGRADE_INC;
            }

            CurrentStamina = CurrentStamina.Approach(MaxStamina, staminaInc);
        }
    }

    // Gain stamina when killing an enemy
    private void onKillEnemy(EventNotifier.Event e)
    {
        monsterkill ev = e as monsterkill;
        if (ev.HitByHeroOrCompanion)
        {
            int staminaDec = STAMINA_RECOVERY_ON_KILL;

            // Upgrades
            if (SaveData.DataLoaded)
            {
                staminaDec += SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.StaminaRecharge, RoomLoadingManager.GetCurrentWorldName()) * STAMINA_RECOVERY_ON_KILL_UPGRADE_INC;
            }

            CurrentStamina = CurrentStamina.Approach(MaxStamina, staminaDec);
        }
    }

    // Middle of transition n/a destroy
    private void startFollowMiddle()
    {
        // Clearing _transitioning here, not at completion, lets FixedUpdate handle steps while the
        // start animation finishes. Old extra steps are wiped and the target is set before the
        // first step is handled.
        _following = true;
        _transitioning = false;
        _prevPos = transform.position;
        _attackCooldownTimer.complete();
        _leader.WipeExtraSteps();
        _ledgeCorrectionWaitT = 0f;
        _targetPos = _leader.GetTargetCompanionPosition();
        handleStep(_leader.GetNextCompanionStep(true));

        // Listeners dropped by an earlier stop are added again here.
        if (_listenersRemoved)
        {
            _listenersRemoved = false;
            listenForEvents();
            if (_paused)
            {
                // A resumed paused companion that had its listeners removed still needs its hit
                // and kill listeners, because the paused branch below does not add them.
                GlobalEvents.Listen("EnemyHurt", this, onDamageEnemy);
                GlobalEvents.Listen("monsterkill", this, onKillEnemy);
            }
        }

        // The enemy hit and kill listeners are added here on a fresh start; a companion resumed
        // from a paused stop still has them, because that stop did not remove them.
        if (!_paused)
        {
            GlobalEvents.Listen("EnemyHurt", this, onDamageEnemy);
            GlobalEvents.Listen("monsterkill", this, onKillEnemy);
        }
        else
        {
            // A resumed companion returns to where it was paused, not to the leader's position.
            transform.SetPosition2D(_pausedPos);
            if (AccessoryAnimator != null) AccessoryAnimator.GetComponent<SpringJoint2D>().enabled = true;
            _paused = false;
        }
    }

    // End of transition n/a destroy
    private void startFollowComplete()
    {
        _transitioning = false;

        // Accessory transition
        if (AccessoryAnimator != null)
        {
            // The accessory is placed at the attach point before its appear animation plays.
            AccessoryAnimator.transform.SetPosition2D(AccessoryAttachPoint.transform.position);
            UnpauseAccessory();
        }
    }

    // Middle of transition end / destroy
    private void endFollowMiddle()
    {
        if (_paused)
        {
            // Only a paused companion is moved when a stop reaches its middle.
            transform.SetPosition2D(9999f, 9999f);
        }
    }

    // End of transition end / destroy
    private void endFollowComplete()
    {
        _transitioning = false;
    }

    // Middle of attack transition
    private void teleportAwayFromAttackMiddle()
    {
        handleStep(_leader.GetNextCompanionStep(true));
    }

	// Animation event
	private void EndTransition()
	{
		_transitioning = false;
	}

    // Bop our Y direction to correspond to the leader's Y position 
    private void correctY()
    {
        // A snap happens only when y is more than 0.001 off, and the stored target gets the same y
        // so the next blend does not pull it back.
        float yTarget = _leader.transform.position.y + YOffset;
        if (Mathf.Abs(transform.position.y - yTarget) > 0.001f)
        {
            transform.SetPosition2D(transform.position.x, yTarget);
            if (_targetPos.HasValue)
            {
                _targetPos = new Vector2(_targetPos.Value.x, yTarget);
            }
        }
    }

    private void onSave(EventNotifier.Event e)
    {
        // A save refills stamina only while following and only if the event asks for recovery.
        if (_following && (e as SaveGameEvent).ShouldRecoverStats)
        {
            CurrentStamina = MaxStamina;
        }
    }

    private void onRecharge(EventNotifier.Event e)
    {
        CurrentStamina = MaxStamina;
    }

    private void OnHireEffect()
    {
        Vector3 pos = transform.position;
        if (HireEffectPrefab != null)
        {
            if (HireEffectLocation != null)
            {
                pos = HireEffectLocation.position;
            }

            // Spawns the hire effect at HireEffectLocation when set, otherwise at the companion,
            // and nothing at all without a prefab.
            Instantiate(HireEffectPrefab, pos, Quaternion.identity);
        }
    }

    private void addAccessoryIfNecessary()
    {
        // AttachToCompanion assigns AccessoryAnimator, so later calls from Start and the begin
        // methods create no second accessory.
        if (AccessoryAnimator == null && AccessoryPrefab != null)
        {
            GameObject a = Instantiate(AccessoryPrefab);
            a.transform.SetPosition2D(AccessoryAttachPoint.transform.position);
            a.GetComponent<CompanionAccessory>().AttachToCompanion(this);
        }
    }

    private bool checkForNoInteractConflict()
    {
        // Returns true unless the player is interacting and the two inputs share a key, so an
        // attack press is not taken while it also interacts.
        return !PlayerReference.PlayerScript.controller.Interacting || !InputHelper.InputsUseSameKey(39, 25);
    }
}

/// <summary>
/// Sent with Following true by both begin methods, and with false by a non-paused or forced stop
/// and by PauseFollowAndDestroy.
/// </summary>
public class CompanionFollowingEvent : EventNotifier.Event
{
    public const string NAME = "COMPANION";

    public bool Following;
    public GameObject Companion;

    public CompanionFollowingEvent(bool following, GameObject companion)
    {
        Name = NAME;
        Following = following;
        Companion = companion;
    }
}

/// <summary>
/// Each companion creates one instance in Awake and sends that same instance on every attack.
/// </summary>
public class CompanionAttackedEvent : EventNotifier.Event
{
    public const string NAME = "compan_atk";

    public CompanionAttackedEvent()
    {
        Name = NAME;
    }
}
