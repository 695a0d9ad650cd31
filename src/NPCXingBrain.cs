/*
 * Drives a flying enemy that hovers beside the player and attacks either with a strike or with a
 * falling spark charge. Movement goes through the Anchor. ChooseAction measures the Anchor's
 * distance to a point offset from the player and picks an action id, and the action methods then
 * set the Anchor's velocity, change the side of the player to aim for, or begin an attack. An
 * attack sets _attacking and zeroes gravity, and OnAttackComplete later restores gravity, drag and
 * hitboxes. Stunning hits cancel any attack through resetState, and most also release the anchor,
 * which ResetStun reattaches.
 */
using UnityEngine;

public class NPCXingBrain : NPCBrain
{
    public float MoveToAnchorSpeed = 5f;
    public float MoveToAnchorAccel = 5f;
    public float MovementSpeed = 1.5f;
    public float TargetResetDist = 4.0f;
    public float TargetReachedDist = 0.3f;
    public float CanSwitchSidesDist = 0.5f;
    public float TargetAttackRange = 0.5f;
    public float PreStrikeRiseSpeed = 0.5f;
    public float PreSparkRiseSpeed = 0.5f;
    public float SparkFallSpeed = 1f;
    public float StrikeDuration = 1;
    public float SparkDuration = 3.5f;
    public float FlapBoost = 8f;
    public float FlapBoostDirectionOffset = 2f;
    public float BigFlapBoostDist = 3f;
    public float StunnedGravity = 4f;

    public XingAnchor Anchor;
    public Vector2 InitialAttackDelayRange;
    public Vector2 AttackCooldownRange;
    public Vector2 TargetDistFromPlayer;
    public Vector2 SideSwitchCooldownRange;
    public Vector2 SparkFallXVelRange;

    public string WakeUpAnimName;
    public string StrikeAnimName;
    public string SparkChargeAnimName;

    public GameObject SparkObject;
    public GameObject StrikeDamager;
    public GameObject PhysicalCollider;

    public AudioClip wakeupsound1;
    public AudioClip wakeupsound2;
    public AudioClip wakeupsound3;

    public AudioClip sparkstartsound;
    public AudioClip sparksound;

    public AudioClip hurtsound1;
    public AudioClip hurtsound2;
    public AudioClip hurtsound3;

    public AudioClip vocals1;
    public AudioClip vocals2;
    public AudioClip vocals3;

    public AudioClip flapsound;

    private AudioSource _audioSource;
    private Rigidbody2D _rigidbody;
    private Timer _attackCooldownTimer;
    private Timer _sideSwitchCooldownTimer;
    private Timer _sparkTimer;
    private float _distToTarget;
    private bool _attacking;
    private bool stopsoundafterattack;
    /// <summary>
    /// Sign of the horizontal offset from the player: 1 aims to the player's right and -1 to the
    /// left. getTarget multiplies TargetDistFromPlayer.x by it.
    /// </summary>
    private int _targetSideOfPlayer = 1;
    /// <summary>
    /// Facing set by faceTowardPlayer: 1 is right and -1 is left. It stays 0 until the first call,
    /// and it keeps its last value while the player is within 0.2 units horizontally.
    /// </summary>
    private int _dir;
    /// <summary>
    /// Saved prefab gravity scale. Awake, attacks and OnEnemyReset zero the gravity, and later code
    /// restores it from here.
    /// </summary>
    private float _defaultGravity;
    private float _defaultDrag;
    private float _attackChoiceChance;
    private const float DEFAULT_ATTACK_CHOICE = 0f;
    private const float ATTACK_CHOICE_REDUCE = 0f;
    private const string SPARKING_PARAM = "sparking";
    private const string HURT_PARAM = "hurt";

    /// <summary>
    /// Action ids registered in Awake and written to _actionChoice by ChooseAction.
    /// </summary>
    private const int MOVE_TOWARD = 1;
    private const int SWITCH_SIDE = 2;
    private const int STRIKE = 3;
    private const int SPARK = 4;


    protected override void Awake()
    {
        base.Awake();

        _audioSource = GetComponent<AudioSource>();
        _rigidbody = GetComponent<Rigidbody2D>();

        // The first cooldown length is a random 0.5 to 4.5 seconds, and the timer is marked
        // complete here; BecomeAware starts it again.
        _attackCooldownTimer = new Timer(Random.Range(0.5f, 4.5f), false, true, null);
        _attackCooldownTimer.complete();

        _sideSwitchCooldownTimer = new Timer(1, false, true, null);
        _sideSwitchCooldownTimer.complete();

        _sparkTimer = new Timer(SparkDuration, false, false, onSparkComplete);

        _defaultGravity = _rigidbody.gravityScale;
        // Gravity stays off until BecomeAware restores the saved scale, so the enemy hangs in
        // place while unaware.
        _rigidbody.gravityScale = 0f;
        _defaultDrag = _rigidbody.drag;

        // The anchor reports the end of a strike path here, which ends the attack.
        Anchor.PathCompleteCallback = OnAttackComplete;

        AddAction(moveTowardTargetAction, 1, MOVE_TOWARD);
        AddAction(switchSideOfPlayerAction, 1, SWITCH_SIDE);
        AddAction(strikeAction, 1, STRIKE);
        AddAction(sparkChargeAction, 1, SPARK);
    }

    protected override void BecomeAware()
    {
        WakeUpSound();

        base.BecomeAware();

        _anim.Play(WakeUpAnimName);

        _attackCooldownTimer.start();
        // Aims for the side of the player the enemy is already on, so waking up does not make it
        // cross over.
        switchToCloseSide();

        _rigidbody.gravityScale = _defaultGravity;
    }

    protected override void ChooseAction()
    {
        // Only action state 1 makes a new choice; in other states the previous choice is left as
        // it was.
        if(CurrentActionState != 1)
            return;

        // Measured from the Anchor rather than this body, since the movement actions steer the
        // anchor. moveTowardTargetAction reads this cached value.
        _distToTarget = Vector2.Distance(getTarget(), Anchor.transform.position);

        //Attack
        if(_attackCooldownTimer.Completed && _distToTarget < TargetAttackRange)
        {
            _actionChoice = Random.value < _attackChoiceChance ? STRIKE : SPARK;
            return;
        }

        //Switch side of player
        if(_sideSwitchCooldownTimer.Completed && _distToTarget < CanSwitchSidesDist)
        {
            // Reached only when no attack is ready. With the default 0.5 for both
            // TargetAttackRange and CanSwitchSidesDist, a ready attack in range always wins over a
            // side switch.
            _actionChoice = SWITCH_SIDE;
            return;
        }

        //Go toward current target
        _actionChoice = MOVE_TOWARD;
    }

    protected override void UpdateActionDelay()
    {
        //If we're attacking, we don't want the normal delay to keep counting down
        if(!_attacking && CurrentActionState == 1)
            base.UpdateActionDelay();
    }

    protected override void FixedUpdate()
    {
        // The cooldown is frozen during an attack, so it counts only the time spent not attacking.
        if(!_attacking)
            _attackCooldownTimer.update();

        _sideSwitchCooldownTimer.update();

        _sparkTimer.update();

        base.FixedUpdate();
        
        // Set by the spark charge. The source is stopped once _attacking is false, which can
        // happen on the same step in which _sparkTimer.update ended the attack.
        if(stopsoundafterattack && !_attacking)
        {
            _audioSource.Stop();
            stopsoundafterattack = false;
        }
    }

    private void moveTowardTargetAction()
    {
        faceTowardPlayer();

        // When close enough, the anchor is snapped onto the target and stopped. This early return
        // leaves ActionDelay untouched.
        if(_distToTarget < TargetReachedDist)
        {
            Anchor.transform.position = getTarget();
            Anchor.Rigidbody.velocity = Vector2.zero;
            return;
        }
        else
        {
            // Beyond TargetResetDist the enemy re-aims at the side it is already on instead of
            // flying around the player.
            if(_distToTarget > TargetResetDist)
            {
                switchToCloseSide();
            }

            Vector2 v = Anchor.Rigidbody.velocity;
            // Only horizontal speed is steered, at a fixed MovementSpeed, and vertical velocity is
            // kept. Example: target (8,1) and anchor (5,5) give the normalised direction
            // (0.6,-0.8), so x velocity is 0.6*1.5 = 0.9.
            v.x = (getTarget() - (Vector2)Anchor.transform.position).normalized.x * MovementSpeed;
            Anchor.Rigidbody.velocity = v;
        }

        ActionDelay = 0.1f;
    }

    private void switchSideOfPlayerAction()
    {
        faceTowardPlayer();

        // swapSides goes through setSide, so it also restarts the side-switch cooldown.
        swapSides();

        ActionDelay = 0.1f;

        RandomSpeak();
    }

    private void strikeAction()
    {
        faceTowardPlayer();

        _attacking = true;

        // The next cooldown is drawn from AttackCooldownRange, but FixedUpdate does not tick it
        // until the attack ends.
        _attackCooldownTimer.reset(Random.Range(AttackCooldownRange.x, AttackCooldownRange.y));
        _attackCooldownTimer.start();
        _attackChoiceChance -= DEFAULT_ATTACK_CHOICE;

        _anim.Play(StrikeAnimName);

        // Gravity is turned off so the PreStrikeRiseSpeed lift plays out; OnAttackComplete turns
        // it back on.
        _rigidbody.gravityScale = 0;
        Anchor.Rigidbody.velocity = new Vector2(0, PreStrikeRiseSpeed);

        ActionDelay = 0.3f;
    }

    private void sparkChargeAction()
    {
        // Tells FixedUpdate to stop the spark audio once this attack has ended.
        stopsoundafterattack = true;

        _attacking = true;

        _attackCooldownTimer.reset(Random.Range(AttackCooldownRange.x, AttackCooldownRange.y));
        _attackCooldownTimer.start();
        _attackChoiceChance += DEFAULT_ATTACK_CHOICE;

        _anim.Play(SparkChargeAnimName);
        _anim.SetBool(SPARKING_PARAM, true);

        _rigidbody.gravityScale = 0;
        // Drag is cleared so the fall velocity set in OnSparkChargeDrop is not slowed.
        // OnAttackComplete and resetState restore _defaultDrag.
        _rigidbody.drag = 0;
        Anchor.Rigidbody.velocity = new Vector2(0, PreSparkRiseSpeed);

        ActionDelay = 0.3f;
    }

    public override void HitByPip(GameObject target)
    {
        _anim.SetBool(HURT_PARAM, true);
        // While hurt, the sprite draws on the "enemy" sorting layer; ResetStun and OnEnemyReset
        // move it back to "front".
        _spriteRenderer.sortingLayerName = "enemy";

        base.HitByPip(target);

        resetState();

        _attackCooldownTimer.resetAndStart();

        // Releasing the anchor leaves the body to physics while it is stunned. ResetStun attaches
        // the anchor again.
        Anchor.ReleaseAnchor();

        HurtSound();
    }

    protected override void ResetStun()
    {
        base.ResetStun();

        _rigidbody.gravityScale = _defaultGravity;

        _anim.SetBool(HURT_PARAM, false);
        _spriteRenderer.sortingLayerName = "front";

        // The anchor is reattached at the body's current position, so it picks up wherever the
        // stunned body ended up.
        Anchor.AttachAnchor(transform.position);
    }

    public override void OnHitByTrap(GameObject trapObject)
    {
        HurtSound();

        _anim.SetBool(HURT_PARAM, true);
        _spriteRenderer.sortingLayerName = "enemy";
        
        base.OnHitByTrap(trapObject);

        resetState();

        _stunTimer = MinorHitStunActionDelay;
        _npcid.state = State.stun;

        NPCID trap = trapObject.GetComponent<NPCID>();
        // A trap with zero explosion_power stuns without pushing.
        if(trap.explosion_power != 0)
        {
            // The blast origin is 1.8 units below the trap, so the push comes from beneath. Power
            // is scaled by 100, so a power of 3 gives a force of 300 within explosion_radius.
            Vector3 position = new Vector3(trapObject.transform.position.x, trapObject.transform.position.y - 1.8f, 0f);
            float force = trap.explosion_power * 100;
            AddExplosionForce(_rigidbody, force, position, trap.explosion_radius);
        }
    }

    public override void HitByThrowable(thrownitem throwable)
    {
        HurtSound();

        _anim.SetBool(HURT_PARAM, true);
        _spriteRenderer.sortingLayerName = "enemy";

        base.HitByThrowable(throwable);

        resetState();

        // Overrides the default gravity that resetState just set, so the stunned body drops
        // faster.
        _rigidbody.gravityScale = StunnedGravity;

        _anim.Play(StunAnimName);
        Anchor.ReleaseAnchor();

        // The sign shows which side of the throwable the body is on. Example: body at x 4 and
        // throwable at x 6 give -1, so x velocity becomes -2, away from it. Mathf.Sign returns 1
        // for 0.
        float i = Mathf.Sign(transform.position.x - throwable.transform.position.x);
        _rigidbody.velocity = new Vector2(i * 2, _rigidbody.velocity.y);

        _hitStunVisualizer.ShowStunStars(_stunTimer);
    }

    protected override void OnHitByShockwave(int damage)
    {
        base.OnHitByShockwave(damage);

        _anim.SetBool(HURT_PARAM, true);
    }

    protected override void OnHurtThresholdBroken(Collider2D target, HeroAttackInterface heroAttack)
    {
        HurtSound();

        _anim.SetBool(HURT_PARAM, true);
        _spriteRenderer.sortingLayerName = "enemy";

        resetState();

        _stunTimer = HurtThresholdStunTime;
        _npcid.state = State.stun;

        _rigidbody.gravityScale = StunnedGravity;

        _anim.Play(StunAnimName);

        Anchor.ReleaseAnchor();
        // Horizontal motion is cancelled, so the stunned body drops straight down under
        // StunnedGravity.
        _rigidbody.velocity = new Vector2(0, _rigidbody.velocity.y);
    }

    protected override void OnEnemyReset(EventNotifier.Event e)
    {
        base.OnEnemyReset(e);

        // Returns to the unaware setup from Awake, with no gravity until BecomeAware.
        _rigidbody.gravityScale = 0;

        Anchor.Rigidbody.velocity = Vector2.zero;
        Anchor.AttachAnchor(transform.position);

        _attacking = false;

        _attackChoiceChance = DEFAULT_ATTACK_CHOICE;

        _attackCooldownTimer.complete();
        _sideSwitchCooldownTimer.complete();

        // The spark timer is reset and paused so that a pending spark cannot finish after the
        // reset.
        _sparkTimer.reset();
        _sparkTimer.Paused = true;

        SparkObject.SetActive(false);
        StrikeDamager.SetActive(false);

        _spriteRenderer.sortingLayerName = "front";
    }

    private void OnAttackComplete()
    {
        // Called from the anchor's path callback after a strike and from onSparkComplete after a
        // spark.
        _attacking = false;
        
        _rigidbody.gravityScale = _defaultGravity;
        _rigidbody.drag = _defaultDrag;
        
        _anim.SetBool(SPARKING_PARAM, false);
        SparkObject.SetActive(false);

        StrikeDamager.SetActive(false);

        // The distance is recomputed because the attack moved the enemy. A move step then runs at
        // once, so the enemy heads back to its target without waiting for ChooseAction.
        _distToTarget = Vector2.Distance(getTarget(), Anchor.transform.position);
        moveTowardTargetAction();

        ActionDelay = 0.3f;
    }

    private void OnStrike()
    {
        // The anchor's strike path heads in the _dir direction, and its completion calls
        // OnAttackComplete.
        Anchor.BeginStrikePath(StrikeDuration, _dir);
        
        StrikeDamager.SetActive(true);

        // Puts the damager on the facing side at the same distance from the body: a local x of
        // -0.8 with _dir 1 becomes 0.8.
        StrikeDamager.transform.SetLocalX(_dir * Mathf.Abs(StrikeDamager.transform.localPosition.x));
    }

    private void OnSparkChargeDrop()
    {
        RandomSpeak();

        //Start falling
        Vector2 v = new Vector2((_dir * Random.Range(SparkFallXVelRange.x, SparkFallXVelRange.y)), -SparkFallSpeed);
        // Falls at SparkFallSpeed while drifting toward the facing side at a random speed from
        // SparkFallXVelRange. _sparkTimer ends the attack after SparkDuration.
        _rigidbody.velocity = v;

        SparkObject.SetActive(true);
        _sparkTimer.resetAndStart();
    }

    private void onSparkComplete()
    {
        // Stops the fall before the shared attack cleanup runs.
        _rigidbody.velocity = Vector2.zero;
        OnAttackComplete();
    }

    private void OnSparkStopRise()
    {
        // Halves the rise speed rather than stopping the anchor.
        Anchor.Rigidbody.velocity = new Vector2(0, PreSparkRiseSpeed/2);
    }

    private void OnFlap()
    {
        // Flaps do nothing during attacks, so they cannot override the rises and falls the attacks
        // set.
        if(_attacking)
            return;

        float f = FlapBoost;

        Vector2 target = getTarget();
        // With FlapBoost 8, an offset of 2 and BigFlapBoostDist 3: a target 4 units below gives
        // 8-2-2 = 4, a target 1 unit above gives 10, and a target within 0.1 units vertically
        // keeps 8.
        if(target.y < transform.position.y - 0.1f)
        {
            f -= FlapBoostDirectionOffset;
            if(target.y < transform.position.y - BigFlapBoostDist)
                f -= FlapBoostDirectionOffset;
        }
        else if(target.y > transform.position.y + 0.1f)
        {
            f += FlapBoostDirectionOffset;
            if(target.y > transform.position.y + BigFlapBoostDist)
                f += FlapBoostDirectionOffset;
        }

        // Vertical velocity is replaced outright and clamped to 0.1 to 20, so a flap always pushes
        // upward at least slightly. Horizontal velocity is kept.
        _rigidbody.velocity = new Vector2(_rigidbody.velocity.x, Mathf.Clamp(f, 0.1f, 20));
    }

    public void WakeUpSound()
    {
        // Random.Range with int bounds excludes the upper bound, so each of the three clips is
        // equally likely. Pitch is set on the source first, and volume is scaled by the global sfx
        // volume.
        switch (UnityEngine.Random.Range(0, 3))
        {
        case 0:
            _audioSource.pitch = UnityEngine.Random.Range(0.85f, 1.1f);
            _audioSource.PlayOneShot(wakeupsound1, UnityEngine.Random.Range(0.5f, 0.65f) * AudioSfxController.GetSfxVolume());
            break;
        case 1:
            _audioSource.pitch = UnityEngine.Random.Range(0.85f, 1.1f);
            _audioSource.PlayOneShot(wakeupsound2, UnityEngine.Random.Range(0.5f, 0.65f) * AudioSfxController.GetSfxVolume());
            break;
        case 2:
            _audioSource.pitch = UnityEngine.Random.Range(0.85f, 1.1f);
            _audioSource.PlayOneShot(wakeupsound3, UnityEngine.Random.Range(0.5f, 0.65f) * AudioSfxController.GetSfxVolume());
            break;
        }
    }

    public void HurtSound()
    {
        // Same pattern as WakeUpSound: one of three hurt clips, equally likely.
        switch (UnityEngine.Random.Range(0, 3))
        {
        case 0:
            _audioSource.pitch = UnityEngine.Random.Range(0.85f, 1.1f);
            _audioSource.PlayOneShot(hurtsound1, UnityEngine.Random.Range(0.5f, 0.65f) * AudioSfxController.GetSfxVolume());
            break;
        case 1:
            _audioSource.pitch = UnityEngine.Random.Range(0.85f, 1.1f);
            _audioSource.PlayOneShot(hurtsound2, UnityEngine.Random.Range(0.5f, 0.65f) * AudioSfxController.GetSfxVolume());
            break;
        case 2:
            _audioSource.pitch = UnityEngine.Random.Range(0.85f, 1.1f);
            _audioSource.PlayOneShot(hurtsound3, UnityEngine.Random.Range(0.5f, 0.65f) * AudioSfxController.GetSfxVolume());
            break;
        }
    }

    public void SparkStartSound()
    {
        _audioSource.pitch = UnityEngine.Random.Range(1.25f, 1.3f);
        _audioSource.PlayOneShot(sparkstartsound, UnityEngine.Random.Range(0.7f, 0.75f) * AudioSfxController.GetSfxVolume());
    }

    public void SparkSound()
    {
        if (!_audioSource.clip == sparksound)
        {
            _audioSource.pitch = UnityEngine.Random.Range(0.99f, 1.03f);
            _audioSource.PlayOneShot(sparksound, UnityEngine.Random.Range(0.5f, 0.65f) * AudioSfxController.GetSfxVolume());
        }
    }

    public void RandomSpeak()
    {
        if (!_attacking)
        {
            // The range is 0 to 4 but there are only three clips, so cases 3 and 4 stay silent and
            // a line plays about three times in five.
            switch (UnityEngine.Random.Range(0, 5))
            {
            case 0:
                _audioSource.pitch = UnityEngine.Random.Range(0.85f, 1.1f);
                _audioSource.PlayOneShot(vocals1, UnityEngine.Random.Range(0.5f, 0.75f) * AudioSfxController.GetSfxVolume());
                break;
            case 1:
                _audioSource.pitch = UnityEngine.Random.Range(0.85f, 1.1f);
                _audioSource.PlayOneShot(vocals2, UnityEngine.Random.Range(0.5f, 0.75f) * AudioSfxController.GetSfxVolume());
                break;
            case 2:
                _audioSource.pitch = UnityEngine.Random.Range(0.85f, 1.1f);
                _audioSource.PlayOneShot(vocals3, UnityEngine.Random.Range(0.5f, 0.75f) * AudioSfxController.GetSfxVolume());
                break;
            default: break;
            }
        }
    }

    public void FlapSound()
    {
        // Skips the flap while the source reports that it is playing, and during attacks.
        if (!_audioSource.isPlaying & !_attacking)
        {
            _audioSource.pitch = UnityEngine.Random.Range(0.6f, 1.1f);
            _audioSource.PlayOneShot(flapsound, UnityEngine.Random.Range(0.05f, 0.13f) * AudioSfxController.GetSfxVolume());
        }
    }

    private void faceTowardPlayer()
    {
        // The 0.2 dead zone keeps _dir and the sprite unchanged when the player is almost directly
        // above or below.
        if(PlayerReference.Transform.position.x > transform.position.x + 0.2f)
        {
            _dir = 1;
            // The sprite is flipped when facing right, so the unflipped art faces left.
            _spriteRenderer.flipX = true;
        }
        else if(PlayerReference.Transform.position.x < transform.position.x - 0.2f)
        {
            _dir = -1;
            _spriteRenderer.flipX = false;
        }
    }

    private Vector2 getTarget()
    {
        // Example: TargetDistFromPlayer (2,1), side -1 and player at (10,0) give the target (8,1).
        // The y offset does not depend on the side.
        Vector2 offset = TargetDistFromPlayer;
        offset.x *= _targetSideOfPlayer;
        return (Vector2)PlayerReference.Transform.position + offset;
    }

    private void switchToCloseSide()
    {
        // Chooses the side the anchor is on: anchor x 3 and player x 5 give Sign(-2) = -1, the
        // left side. Mathf.Sign returns 1 for 0, so being exactly level picks the right side.
        setSide(Mathf.RoundToInt(Mathf.Sign(Anchor.transform.position.x - PlayerReference.Transform.position.x)));
    }

    private void swapSides()
    {
        setSide(-_targetSideOfPlayer);
    }

    private void setSide(int side)
    {
        _targetSideOfPlayer = side;

        // Every side change restarts the side-switch cooldown with a random length, including the
        // close-side choice made on waking or when too far away.
        _sideSwitchCooldownTimer.reset(Random.Range(SideSwitchCooldownRange.x, SideSwitchCooldownRange.y));
        _sideSwitchCooldownTimer.start();
    }

    private void resetState()
    {
        // Used by the stunning hit handlers to undo any attack in progress: the spark stops, drag
        // and gravity are restored, and the hitboxes are turned off. Callers that want stun
        // gravity set it afterwards.
        _attacking = false;

        _sparkTimer.reset();
        _sparkTimer.Paused = true;
        _rigidbody.drag = _defaultDrag;
        _rigidbody.gravityScale = _defaultGravity;
        SparkObject.SetActive(false);
        StrikeDamager.SetActive(false);
        _anim.SetBool(SPARKING_PARAM, false);
    }
}
