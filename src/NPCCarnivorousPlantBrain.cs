/*
 * Drives a plant enemy whose head hangs on a chain of joints. ChooseAction picks hovering or a
 * lunge at the player, the chosen action sets _behaviorState, and FixedUpdate turns that state
 * into head velocity on each physics step. A lunge lasts as long as _attackTimer. Its callback
 * switches to Waiting, starts the cooldown and recovery timers and moves the hover path center.
 * Awareness changes run through _becomeAwareTimer, which slides the head between AttackBase and
 * HoverTarget, and joint lengths are rescaled every step from the head's distance to AttackBase.
 */
using UnityEngine;

public class NPCCarnivorousPlantBrain : NPCBrain
{
    public Transform HoverPathCenter;
    public Transform HoverTarget;
    public Transform AttackBase;
    public Rigidbody2D HeadRigidbody;
    public PixelRotationAnimation PixelRot;
    public SpringJoint2D[] SpringJoints;
    public DistanceJoint2D[] DistanceJoints;
	public SpriteRenderer[] SubSprites;
    public float ApproachHoverSpeed = 3f;
    public float ApproachHoverAccel = 1.5f;
    public float ApproachHoverDecel = 3f;
    public float AttackRange = 5f;
    public float ExtraAttackDistance = 1f;
    public float AttackSpeed = 10f;
    public float AttackCooldown = 5f;
    public float TimeToBecomeAware = 1.5f;
    public float AttackRecoveryTime = 4f;
    public float TimeDeadlyPostAttack = 0.5f;
    public float MaxDistBetweenNodes = 0.5f;
    public float MinDistBetweenNodes = 0.15f;
    public float StoneKnockback = 4f;
    public string AttackAnimName = "attack";
    public float ShotAngleOffset = -10f;

    public AudioClip hiss_sound;
    public AudioClip attack_sound1;
    public AudioClip attack_sound2;
    public AudioClip attack_sound3;
    public AudioClip shoot_sound;
    public UnityEngine.Events.UnityEvent OnDeath;

    /// <summary>
    /// Animator speed factor for "random_attack_speed". Start sends the initial 1 only when
    /// uses_random_attack_speed is set. OnShoot sends the current value and then rolls the next
    /// one, so each shot uses the value rolled at the shot before it.
    /// </summary>
    float random_attack_speed = 1f;
    public bool uses_random_attack_speed = false;
	
    private enum BehaviorState
    {
        Hovering,
        Attacking,
        Waiting
    }

    private float _approachSpeed;
    private BehaviorState _behaviorState;
    private Timer _attackCooldown;
    private Timer _attackTimer;
    private Timer _becomeAwareTimer;
    private Timer _attackRecoveryTimer;
    private bool _attackTargetReached;
    /// <summary>
    /// Awareness the head has settled into after the last transition. BecomeAware and BecomeUnaware
    /// compare against it to decide whether _becomeAwareTimer must restart.
    /// </summary>
    private bool _aware;
    private AnimParams.Bool _recovered;
    /// <summary>
    /// Distance from HoverPathCenter to AttackBase as placed at Awake. It caps the randomized hover
    /// center distance and is the span over which joint lengths grow from minimum to maximum.
    /// </summary>
    private float _maxHoverCenterDist;
    /// <summary>
    /// Local hover center at Awake. It is restored on becoming unaware and blended into each new
    /// center after a lunge.
    /// </summary>
    private Vector2 _initialHoverCenterPos;
    private ProjectileLauncher launcher;

    private const int HOVER = 1;
    private const int ATTACK = 2;
    private const string RECOVERED_PARAM = "recovered";
    private PixelArtRotation.PixelRotation _pixelRot;
    private AudioSource _audiosource;

    protected override void Awake()
    {
        base.Awake();
        _audiosource = GetComponent<AudioSource>();
        _attackTimer = new Timer(1f, false, false, onAttackComplete);
        _attackCooldown = new Timer(AttackCooldown, false, true);
        // Completing the cooldown at once lets the first lunge happen as soon as the player is in
        // range.
        _attackCooldown.complete();
        _becomeAwareTimer = new Timer(TimeToBecomeAware, false, false, onFinishedBecomeAware);
        _attackRecoveryTimer = new Timer(AttackRecoveryTime, false, false, onAttackRecovered);
        _recovered = new AnimParams.Bool(_anim, RECOVERED_PARAM);
        _maxHoverCenterDist = Vector2.Distance(HoverPathCenter.position, AttackBase.position);
        _initialHoverCenterPos = HoverPathCenter.localPosition;
        // Attack is registered only for the aware state, so an unaware plant can only hover.
        AddAction(hoverAction, UNAWARE, HOVER);
        AddAction(hoverAction, AWARE, HOVER);
        AddAction(attackAction, AWARE, ATTACK);
    }

    protected override void Start()
    {
        base.Start();
        launcher = GetComponent<ProjectileLauncher>();
        _pixelRot = GetComponent<PixelArtRotation.PixelRotation>();

        if (SubSprites != null && SubSprites.Length > 0)
		{
			// Entries 1 and up sit just below the main sprite in order, and entry 0 sits 10 below
			// it. For example, with 4 entries and a base order of 10, entries 1–3 get 7, 8 and 9
			// and entry 0 gets 0.
			for(int i = 1; i < SubSprites.Length; ++i)
			{
				SubSprites[i].sortingOrder = _spriteRenderer.sortingOrder - (SubSprites.Length - i);
			}
			SubSprites[0].sortingOrder = _spriteRenderer.sortingOrder - 10;
		}

        if(uses_random_attack_speed)
        {
            _anim.SetFloat("random_attack_speed", random_attack_speed);
        }
		
    }

    protected override void ChooseAction()
    {
        // While unaware the base class chooses, which can only land on the hover action.
        if (CurrentActionState == UNAWARE)
        {
            base.ChooseAction();
            return;
        }

        // A lunge needs both an expired cooldown and the player within AttackRange of AttackBase,
        // not of the head.
        if (_attackCooldown.Completed
            && Vector2.Distance(AttackBase.position, PlayerReference.Transform.position) < AttackRange)
        {
            _actionChoice = ATTACK;
        }
        else
        {
            _actionChoice = HOVER;
        }
    }

    private void hoverAction()
    {
        _behaviorState = BehaviorState.Hovering;
        ActionDelay = 0.05f;
    }

    private void attackAction()
    {
        _behaviorState = BehaviorState.Attacking;
        _approachSpeed = 0;
        _attackTargetReached = false;
        Vector2 delta = (Vector2)PlayerReference.Transform.position - (Vector2)transform.position;
        // The lunge lasts long enough to cover the current gap plus ExtraAttackDistance. For
        // example, a gap of 4, an extra distance of 1 and a speed of 10 give 0.5 seconds.
        _attackTimer.reset((delta.magnitude + ExtraAttackDistance) / AttackSpeed);
        _attackTimer.start();
        _recovered.Value = false;
        _anim.Play(AttackAnimName);
        HeadRigidbody.velocity = delta.normalized * AttackSpeed;
        ActionDelay = 0.5f;
        // The integer Range excludes its maximum, so this yields 0, 1 or 2 and exactly one of the
        // three clips plays.
        int attack_choice = UnityEngine.Random.Range(0, 3);
        if (attack_choice == 0)
        {
            _audiosource.pitch = UnityEngine.Random.Range(0.45f, 0.7f);
            _audiosource.PlayOneShot(this.attack_sound1, UnityEngine.Random.Range(0.75f, 1.0f) * AudioSfxController.GetSfxVolume());
        }
        if (attack_choice == 1)
        {
            _audiosource.pitch = UnityEngine.Random.Range(0.5f, 1f);
            _audiosource.PlayOneShot(this.attack_sound2, UnityEngine.Random.Range(0.75f, 1.0f) * AudioSfxController.GetSfxVolume());
        }
        if (attack_choice == 2)
        {
            _audiosource.pitch = UnityEngine.Random.Range(0.5f, 1f);
            _audiosource.PlayOneShot(this.attack_sound3, UnityEngine.Random.Range(0.75f, 1.0f) * AudioSfxController.GetSfxVolume());
        }
    }
    protected override void ApplyDeath()
    {
        base.ApplyDeath();
        if (OnDeath != null)
        {
            OnDeath.Invoke();
        }

    }
    protected override void FixedUpdate()
    {
        // The cooldown freezes while stunned, but the attack and recovery timers keep running.
        if (_npcid.state != State.stun)
        {
            _attackCooldown.update();
        }
        _attackTimer.update();
        _attackRecoveryTimer.update();
        base.FixedUpdate();

        // The head is driven only while alive and not stunned. Otherwise the joints and earlier
        // velocity act alone.
        if (_npcid.life > 0 && _stunTimer <= 0)
        {
            Vector2 delta = (Vector2)PlayerReference.Transform.position - (Vector2)transform.position;
            if (_behaviorState == BehaviorState.Hovering)
            {
                _becomeAwareTimer.update();

                Vector2 to;
                // The target slides along the AttackBase–HoverTarget line by the elapsed fraction.
                // For example, with a duration of 1.5 and 0.5 remaining, it sits two thirds of the
                // way, measured from HoverTarget when retracting and from AttackBase when
                // emerging.
                if (_becomeAwareTimer.IsRunning)
                {
                    if (CurrentActionState == UNAWARE)
                        to = Vector2.MoveTowards(HoverTarget.position, AttackBase.position, (_becomeAwareTimer.Duration - _becomeAwareTimer.TimeRemaining) / _becomeAwareTimer.Duration * Vector2.Distance(AttackBase.position, HoverTarget.position));
                    else
                        to = Vector2.MoveTowards(AttackBase.position, HoverTarget.position, (_becomeAwareTimer.Duration - _becomeAwareTimer.TimeRemaining) / _becomeAwareTimer.Duration * Vector2.Distance(AttackBase.position, HoverTarget.position));
                }
                else if (CurrentActionState == UNAWARE)
                {
                    to = AttackBase.position;
                }
                else
                {
                    to = HoverTarget.position;
                }

                Vector2 transform_delta = to - (Vector2)transform.position;
                // Time.deltaTime here is the fixed step. Inside one step of travel the speed eases
                // to zero so the head does not overshoot. Otherwise the current speed is applied
                // first and only then raised toward ApproachHoverSpeed.
                if (transform_delta.magnitude < _approachSpeed * Time.deltaTime)
                {
                    _approachSpeed = _approachSpeed.Approach(0f, ApproachHoverDecel * Time.deltaTime);
                    HeadRigidbody.velocity = transform_delta.normalized * _approachSpeed;
                }
                else
                {
                    HeadRigidbody.velocity = transform_delta.normalized * _approachSpeed;
                    _approachSpeed = _approachSpeed.Approach(ApproachHoverSpeed, ApproachHoverAccel * Time.deltaTime);
                }
            }
            else if (_behaviorState == BehaviorState.Attacking)
            {
                // The head steers at the player's current position until it comes within one step,
                // then keeps its last velocity and carries on past.
                if (!_attackTargetReached)
                {
                    HeadRigidbody.velocity = delta.normalized * AttackSpeed;
                    if (delta.magnitude < AttackSpeed * Time.deltaTime)
                    {
                        _attackTargetReached = true;
                    }
                }
            }

            // The head faces the player only while aware.
            if (CurrentActionState > UNAWARE)
            {
                updateRotation(Quaternion.LookRotation(Vector3.forward, delta).eulerAngles.z);
            }

            updateJointDistances();
        }
    }

    protected override void UpdateActionDelay()
    {
        // Action delay is frozen during a lunge, so no new action is chosen until onAttackComplete
        // sets Waiting.
        if (_behaviorState != BehaviorState.Attacking)
            base.UpdateActionDelay();
    }

    protected override void OnEnemyReset(EventNotifier.Event e)
    {
        base.OnEnemyReset(e);
        _aware = false;
        _approachSpeed = 0;
        _behaviorState = BehaviorState.Hovering;
        _attackCooldown.complete();
        _attackTimer.reset();
        _attackTimer.Paused = true;
    }

    protected override void BecomeAware()
    {
        base.BecomeAware();
        _recovered.Value = true;
        _attackRecoveryTimer.Paused = true;
        // If a retract is still running, forcing _aware false makes the next check restart the
        // timer, so the head turns around and emerges instead.
        if (_becomeAwareTimer.IsRunning)
        {
            _aware = false;
        }
        if (!_aware)
        {
            _becomeAwareTimer.resetAndStart();
        }
    }

    protected override void BecomeUnaware()
    {
        base.BecomeUnaware();
        _recovered.Value = false;
        _attackRecoveryTimer.Paused = true;
        // The head's rotation snaps back to AttackBase's angle and the hover center returns to its
        // Awake spot.
        updateRotation(AttackBase.eulerAngles.z);
        HoverPathCenter.SetLocalPosition2D(_initialHoverCenterPos);
        // This mirrors BecomeAware: an interrupted emerge restarts as a retract.
        if (_becomeAwareTimer.IsRunning)
        {
            _aware = true;
        }
        if (_aware)
        {
            _becomeAwareTimer.resetAndStart();
        }
    }

    public override void HitByThrowable(thrownitem throwable)
    {
        base.HitByThrowable(throwable);
        // A hit cuts a lunge short by finishing its timer, then the throwable's direction of
        // travel knocks the head back.
        if (_behaviorState == BehaviorState.Attacking)
        {
            _attackTimer.complete();
        }

        HeadRigidbody.velocity = throwable.CachedVelocity.normalized * StoneKnockback;
    }

    public override void HitByPip(GameObject target)
    {
        base.HitByPip(target);
        if (_behaviorState == BehaviorState.Attacking)
        {
            _attackTimer.complete();
        }
        // The knockback points from the target toward the head.
        HeadRigidbody.velocity = ((Vector2)HeadRigidbody.transform.position - (Vector2)target.transform.position).normalized * StoneKnockback;
    }

    private void OnHissSound()
    {
        _audiosource.pitch = UnityEngine.Random.Range(0.5f, 1f);
        _audiosource.PlayOneShot(this.hiss_sound, UnityEngine.Random.Range(0.75f, 1.0f) * AudioSfxController.GetSfxVolume());
    }
    private void OnShoot()
    {
        if (_npcid.state != State.stun)
        {
            _anim.SetFloat("random_attack_speed", random_attack_speed);
            random_attack_speed = UnityEngine.Random.Range(0.3f, 1f);

            _audiosource.pitch = UnityEngine.Random.Range(0.4f, 0.5f);
            _audiosource.PlayOneShot(this.shoot_sound, UnityEngine.Random.Range(0.95f, 1.0f) * AudioSfxController.GetSfxVolume());

            // The volley angle is AttackBase's angle minus the pixel rotation, turned half around
            // (540 is 180 modulo 360) and then offset by ShotAngleOffset.
            launcher.LaunchVolley(transform.position, AttackBase.eulerAngles.z - _pixelRot.Angle + 540 + ShotAngleOffset);
        }
    }

    private void onAttackComplete()
    {
        _behaviorState = BehaviorState.Waiting;
        _attackCooldown.resetAndStart();
        _attackRecoveryTimer.resetAndStart();
        // The head's local position is blended one part to two with the initial center, then only
        // the direction is kept. For example, a head at (3,0) and an initial center of (0,3) give
        // (1,2). If the blend is near zero, normalized yields zero and the center lands on the
        // origin.
        Vector2 newHoverCenterPos = ((Vector2)HeadRigidbody.transform.localPosition + _initialHoverCenterPos * 2) / 3f;
        float newHoverCenterDist = UnityEngine.Random.Range(_maxHoverCenterDist * 0.45f, _maxHoverCenterDist);
        HoverPathCenter.SetLocalPosition2D(newHoverCenterPos.normalized * newHoverCenterDist);
    }

    private void onFinishedBecomeAware()
    {
        // Once the transition ends, _aware records the state at that moment. A plant that ended
        // unaware gets its rotation reset.
        _aware = CurrentActionState > UNAWARE;
        if (!_aware)
        {
            updateRotation(AttackBase.eulerAngles.z);
        }
    }

    private void onAttackRecovered()
    {
        _recovered.Value = true;
    }

    private void updateRotation(float z)
    {
        // The angle becomes relative to AttackBase plus 90. For example, with a base at 0, a look
        // angle of 0 sets 90.
        z -= AttackBase.eulerAngles.z - 90;
        PixelRot.SetToRotation(z);
    }

    private void updateJointDistances()
    {
        float distFromCenter = Vector2.Distance(HeadRigidbody.transform.position, AttackBase.position);
        // Joints lengthen as the head moves away from AttackBase. For example, with a minimum of
        // 0.15, a maximum of 0.5 and the head at half of _maxHoverCenterDist, each joint gets
        // 0.325. Beyond that distance the clamp holds the length at 0.5.
        float dist = Mathf.Lerp(MinDistBetweenNodes, MaxDistBetweenNodes, Mathf.Clamp01(distFromCenter / _maxHoverCenterDist));
        for (int i = 0; i < SpringJoints.Length; ++i)
        {
            SpringJoints[i].distance = dist;
        }
        for (int i = 0; i < DistanceJoints.Length; ++i)
        {
            DistanceJoints[i].distance = dist;
        }
    }
}
