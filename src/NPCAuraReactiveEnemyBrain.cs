/*
 * A hidden enemy that wanders around a series of wander points, lashes out with tentacles when the
 * player comes close, and teleports to another wander point after every attack and every stun.
 * Each move step re-aims the current velocity toward a target heading, turning at most a steer
 * rate that swings back and forth between the SteerSpeedRange bounds. Attacks pick vertical,
 * diagonal or sideways tentacles from the player offset, and arm their collider after
 * AttackActiveDelay. OnStartTentacles, OnAttackComplete, OnTeleport and OnTeleportComplete push
 * the attack and teleport sequences forward. It stays invisible and invulnerable until touched by
 * a Light-affinity NPCID, and only NPCIDs with WeakAffinity can damage it.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPCAuraReactiveEnemyBrain : NPCBrain
{
    /// <summary>
    /// Points the enemy circles, indexed by _currentWanderCenter. If the list is empty,
    /// checkForWanderCenter adds a center at the enemy's own position.
    /// </summary>
    public List<Transform> WanderCenters;
    public bool RandomizeWander;
    /// <summary>
    /// Only a touching NPCID whose DamageAffinity equals this deals aura damage in
    /// AdditionalTriggerReactions.
    /// </summary>
    public NPCID.Affinity WeakAffinity;
    /// <summary>
    /// MaxSpeed picks one of these two caps from the action state. FixedUpdate moves _vMag toward
    /// that cap by Accel per second.
    /// </summary>
    public float UnawareMaxSpeed = 1f;
    public float AwareMaxSpeed = 2f;
    public float Accel = 4f;
    /// <summary>
    /// Minimum and maximum seconds between steering updates. The minimum is also the initial timer
    /// length.
    /// </summary>
    public Vector2 MoveCooldownRange;
    public Vector2 AttackCooldownRange;
    public float PlayerDistForAttack = 3f;
    public float AuraDamageCooldown = 1.5f;
    public float AuraStunTime = 0.4f;

    public float AttackActiveDelay = 1f;

    /// <summary>
    /// Bounds on the turn allowed per moveAction, in degrees. Each move shifts the steer rate by a
    /// random step from SteerSpeedDeltaRange and reverses direction at a bound. For example, at
    /// 19.5 and rising, a step of 1 gives 20.5, which is clamped to 20 and the rate then starts
    /// falling.
    /// </summary>
    public Vector2 SteerSpeedRange = new Vector2(1f, 20f);
    public Vector2 SteerSpeedDeltaRange = new Vector2(0.75f, 1.5f);

    /// <summary>
    /// Once the enemy is within ChangeDirDistFromCenter of its center, it holds a random heading
    /// for this many seconds before homing back in.
    /// </summary>
    public Vector2 ChangeDirCooldown = new Vector2(0.5f, 0.5f);
    public float ChangeDirDistFromCenter = 0.25f;

    public string VerticalAttackAnimName = "abyssal_wraith_attackstartvert_anim";
    public string DiagonalAttackAnimName = "abyssal_wraith_attackstarthoriz_anim";
    public string TeleportAnimName = "abyssal_wraith_teleport_anim";

    public Transform TentaclesParent;
    public GameObject DiagonalTentacles;
    public GameObject VerticalTenticals;
    public GameObject DiagonalAttackCollider;
    public GameObject VerticalAttackCollider;
    public GameObject ThrowableBlockCollider;
    public AudioClip Attack_scream;
    public AudioClip Teleport_sound;

    public GameObject RevealedFx;
    public Material TeleportMaterial;
    public SpriteMatAffecter[] MatAffecters;
    /// <summary>
    /// The first this-many aura hits stun for AuraStunTime. Later hits stun for only 0.01 seconds.
    /// </summary>
    public int MaxAuraHitsBeforeTeleport = 3;
    /// <summary>
    /// Aura damage is BaseAuraDamage plus AuraDamageScale times the hero level. For example, at
    /// level 4 that is 100 + 5 × 4 = 120.
    /// </summary>
    public int BaseAuraDamage = 100;
    public int AuraDamageScale = 5;
    public SimpleParticleEmitter[] AttritionEmitters;
    public float AttritionFxInterval = 0.25f;
    public SimpleParticleEmitter frost_FX;

    public Collider2D Body_Collider;


    /// <summary>
    /// Action ids registered with AddAction. NO_ACTION makes ChooseAction pick nothing.
    /// </summary>
    private const int MOVE = 1;
    private const int ATTACK = 2;
    private const int STATE_UNAWARE = 0;
    private const int STATE_AWARE = 1;
    private const int NO_ACTION = 0;

    private Timer _moveCooldown;
    private Timer _attackCooldown;
    private Timer _attackDelay;
    private Rigidbody2D _rigidbody;
    /// <summary>
    /// Speed magnitude, ramped in FixedUpdate and reset to zero by stun. moveAction multiplies the
    /// steered unit direction by it.
    /// </summary>
    private float _vMag;
    private bool _increasingSteerSpeed;
    private float _steerSpeed;
    private Timer _changeDirCooldown;
    /// <summary>
    /// Target heading for steering: either the direction to the center or a random heading.
    /// </summary>
    private Vector2 _diffNorm;
    private AnimParams.Bool _aware;
    private AnimParams.Bool _hurt;
    private AnimParams.Bool _attacking;
    private AnimParams.Bool _teleporting;
    /// <summary>
    /// False until a Light-affinity touch reveals the enemy. It drives invulnerability, the body
    /// collider, the renderer and the throwable blocker.
    /// </summary>
    private bool _visible;
    private GameObject _currentTentacles;
    private GameObject _currentAttackCollider;
    private Material _normalMaterial;
    private AudioSource _audioSource;
    private Timer _auraDamageCooldown;
    /// <summary>
    /// Counts aura hits since the last resetState, which is run on every teleport.
    /// </summary>
    private int _auraHits = 0;
    /// <summary>
    /// -1 tells checkForWanderCenter to choose the nearest center.
    /// </summary>
    private int _currentWanderCenter = -1;

    private float MaxSpeed { get { return (CurrentActionState != STATE_AWARE ? UnawareMaxSpeed : AwareMaxSpeed); } }


    protected override void Awake()
    {
        base.Awake();
        _audioSource = GetComponent<AudioSource>();
        _rigidbody = GetComponent<Rigidbody2D>();
        // Each cooldown is completed as soon as it is created, so Completed reads true from the
        // start and the first move or attack is not held back.
        _moveCooldown = new Timer(MoveCooldownRange.x, false, true);
        _moveCooldown.complete();
        _attackCooldown = new Timer(AttackCooldownRange.x, false, true);
        _attackCooldown.complete();
        // Unlike the cooldowns, this delay is not completed here. When it finishes it calls
        // onAttackActivate to enable the chosen attack collider.
        _attackDelay = new Timer(AttackActiveDelay, false, false, onAttackActivate);
        _changeDirCooldown = new Timer(ChangeDirCooldown.x, false, true);
        _changeDirCooldown.complete();
        _auraDamageCooldown = new Timer(AuraDamageCooldown, false, true, onAuraDamageCooldownComplete);
        _auraDamageCooldown.complete();
        _steerSpeed = Random.Range(SteerSpeedRange.x, SteerSpeedRange.y);
        _increasingSteerSpeed = Random.value < 0.5f;

        _aware = new AnimParams.Bool(_anim, "aware");
        _hurt = new AnimParams.Bool(_anim, "hurt");
        _attacking = new AnimParams.Bool(_anim, "attacking");
        _teleporting = new AnimParams.Bool(_anim, "teleporting");

        // The sprite's own material is cached so OnTeleportComplete and OnEnemyReset can put it
        // back after TeleportMaterial is swapped in.
        _normalMaterial = _spriteRenderer.material;

        // Moving is available in both states. Attacking is registered only for the aware state.
        AddAction(moveAction, STATE_UNAWARE, MOVE);
        AddAction(moveAction, STATE_AWARE, MOVE);
        AddAction(attackAction, STATE_AWARE, ATTACK);
    }

    protected override void Start()
    {
        base.Start();
        checkForWanderCenter();
    }

    protected override void BecomeAware()
    {
        base.BecomeAware();
        _aware.Value = true;
    }

    protected override void BecomeUnaware()
    {
        base.BecomeUnaware();
        _aware.Value = false;
    }

    protected override void FixedUpdate()
    {
        _moveCooldown.update();
        _attackDelay.update();
        // The attack cooldown only ticks when no attack is winding up or playing, so it counts
        // from the end of an attack rather than from its start.
        if(!_attackDelay.IsRunning && !_attacking.Value)
            _attackCooldown.update();
        _changeDirCooldown.update();
        _auraDamageCooldown.update();
        // Speed ramps only in this _npcid state. While attacking, CanAct refuses actions, so
        // moveAction is driven directly from here to keep the enemy drifting.
        if((int)_npcid.state == 0)
        {
            _vMag = MathExtensions.Approach(_vMag, MaxSpeed, Accel * Time.fixedDeltaTime);
            if(_attacking.Value && _moveCooldown.Completed)
                moveAction();
        }

        base.FixedUpdate();
    }

    /// <summary>
    /// When aware, moving takes priority. Attacking happens only when the move cooldown is still
    /// running, the attack cooldown has finished, and the player is within PlayerDistForAttack.
    /// </summary>
    protected override void ChooseAction()
    {
        if(CurrentActionState == STATE_AWARE)
        {
            if(_moveCooldown.Completed)
                _actionChoice = MOVE;
            else if(_attackCooldown.Completed && DistanceToPlayer() < PlayerDistForAttack)
                _actionChoice = ATTACK;
            else
                _actionChoice = NO_ACTION;
        }
        else
            base.ChooseAction();
    }

    private void moveAction()
    {
        checkForWanderCenter();
        Vector2 velocity = _rigidbody.velocity;
        Vector2 norm = velocity.normalized;
        float vMag = velocity.magnitude;

        Vector2 dirToCenter = (Vector2)WanderCenters[_currentWanderCenter].position - (Vector2)transform.position;
        float distToCenter = dirToCenter.magnitude;

        // A near-zero velocity has no usable direction, so a random one is used instead.
        if(vMag < 0.01f)
            norm = Vector2.right.VectorAtAngle(Random.Range(0f, 360f));

        // At the center, or near it once the direction cooldown has expired, the enemy turns to
        // face the player (unless attacking) and picks a random heading to hold for a random time.
        // Otherwise, once that time is up, it heads back toward the center. The result is loops
        // out and back.
        if((distToCenter < 0.01f || (_changeDirCooldown.Completed && distToCenter < ChangeDirDistFromCenter)))
        {
            Vector2 playerDiff = PlayerReference.Transform.position - transform.position;
            if(!_attacking.Value)
                faceDir(Mathf.RoundToInt(Mathf.Sign(playerDiff.x)));
            _diffNorm = Vector2.right.VectorAtAngle(Random.Range(0f, 360f));
            _changeDirCooldown.reset(Random.Range(ChangeDirCooldown.x, ChangeDirCooldown.y));
            _changeDirCooldown.start();
        }
        else if(_changeDirCooldown.Completed)
            _diffNorm = dirToCenter.normalized;

        // The steer rate walks up and down between the range bounds, so turning alternates between
        // sharp and lazy.
        if(_increasingSteerSpeed)
        {
            _steerSpeed += Random.Range(SteerSpeedDeltaRange.x, SteerSpeedDeltaRange.y);
            if(_steerSpeed > SteerSpeedRange.y)
            {
                _steerSpeed = SteerSpeedRange.y;
                _increasingSteerSpeed = false;
            }
        }
        else
        {
            _steerSpeed -= Random.Range(SteerSpeedDeltaRange.x, SteerSpeedDeltaRange.y);
            if(_steerSpeed < SteerSpeedRange.x)
            {
                _steerSpeed = SteerSpeedRange.x;
                _increasingSteerSpeed = true;
            }
        }

        float signedAngle = Vector2.SignedAngle(norm, _diffNorm);
        // The turn is limited to _steerSpeed degrees by approaching from 0 toward the full signed
        // angle. For example, an angle of 45 with a steer speed of 10 gives 10, which is then
        // negated for VectorAtAngle.
        float steerAmount = MathExtensions.Approach(0, signedAngle, _steerSpeed);
        steerAmount = -steerAmount;

        Vector2 newVelocity = norm.VectorAtAngle(steerAmount);

        // Steering sets only the direction. The speed comes from _vMag, so the FixedUpdate ramp
        // and stun resets carry through.
        _rigidbody.velocity = newVelocity * _vMag;
        _moveCooldown.reset(Random.Range(MoveCooldownRange.x, MoveCooldownRange.y));
        _moveCooldown.start();
        // A tiny delay lets the next action be chosen almost at once.
        ActionDelay = 0.01f;
    }

    /// <summary>
    /// Hides the enemy from hits during the teleport: invulnerable, body collider off, aura
    /// cooldown paused, attack state cleared. The teleport material and animation then play, and
    /// OnTeleport and OnTeleportComplete finish the job.
    /// </summary>
    private void teleportAction()
    {
        Invulnerable = true;
        _auraDamageCooldown.Paused = true;
        Body_Collider.enabled = false;
        resetState();
        _teleporting.Value = true;
        _hitStunVisualizer.ResetMaterial();
        _spriteRenderer.material = TeleportMaterial;
        enableMatAffecters(true);
        _anim.Play(TeleportAnimName);
    }

    private void attackAction()
    {
        // Classifies the player offset. Offset (1,3): 1 < 6 and 3 > 2, so vertical. Offset (2,3):
        // 2 < 6 but 3 is not > 4, so diagonal. Offset (5,1): 5 is not < 2, so sideways.
        Vector2 playerDiff = PlayerReference.Transform.position - transform.position;
        faceDir(Mathf.RoundToInt(Mathf.Sign(playerDiff.x)));
        float xDist = Mathf.Abs(playerDiff.x);
        float yDist = Mathf.Abs(playerDiff.y);
        if(xDist < yDist * 2)
        {
            if(yDist > xDist * 2)
                setTentaclesVert(playerDiff);
            else
                setTentaclesDiag(playerDiff);
        }
        else
            setTentaclesSide();

        // The cooldown is restarted now, but FixedUpdate only lets it tick once the attack has
        // finished.
        _attackCooldown.reset(Random.Range(AttackCooldownRange.x, AttackCooldownRange.y));
        _attackCooldown.start();
        ActionDelay = 0.01f;
    }

    /// <summary>
    /// Uses the vertical tentacles with an unrotated parent. The sign of the player's y offset
    /// picks the up or down placement.
    /// </summary>
    private void setTentaclesVert(Vector2 playerDiff)
    {
        _currentTentacles = VerticalTenticals;
        TentaclesParent.transform.localEulerAngles = Vector3.zero;
        TentaclesParent.SetScaleX(1f);

        if(Mathf.RoundToInt(Mathf.Sign(playerDiff.y)) > 0)
            setTentaclesUp();
        else
            setTentaclesDown();

        _currentAttackCollider = VerticalAttackCollider;
    }

    private void setTentaclesUp()
    {
        // The absolute value keeps the same offset size no matter what sign earlier flips left on
        // localPosition. A negative Y scale mirrors the tentacles to point upward.
        _currentTentacles.transform.SetLocalY(Mathf.Abs(VerticalTenticals.transform.localPosition.y));
        _currentTentacles.transform.SetScaleY(-1f);
        setupTentacles(VerticalAttackAnimName);
    }

    private void setTentaclesDown()
    {
        _currentTentacles.transform.SetLocalY(-Mathf.Abs(VerticalTenticals.transform.localPosition.y));
        _currentTentacles.transform.SetScaleY(1f);
        setupTentacles(VerticalAttackAnimName);
    }

    /// <summary>
    /// Rotates the parent 90 degrees and reuses the vertical tentacles and collider in their down
    /// orientation to reach sideways.
    /// </summary>
    private void setTentaclesSide()
    {
        _currentTentacles = VerticalTenticals;
        TentaclesParent.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
        TentaclesParent.SetScaleX(1f);
        _currentTentacles.transform.SetScaleY(1f);
        _currentTentacles.transform.SetLocalY(-Mathf.Abs(VerticalTenticals.transform.localPosition.y));
        setupTentacles(VerticalAttackAnimName);

        _currentAttackCollider = VerticalAttackCollider;
    }

    private void setTentaclesDiag(Vector2 playerDiff)
    {
        _currentTentacles = DiagonalTentacles;
        TentaclesParent.transform.localEulerAngles = Vector3.zero;
        // The parent's X scale is set to -1 for the diagonal tentacles, while the vertical and
        // sideways setups use 1.
        TentaclesParent.SetScaleX(-1f);

        if(Mathf.RoundToInt(Mathf.Sign(playerDiff.y)) > 0)
            setTentaclesDiagUp();
        else
            setTentaclesDiagDown();

        _currentAttackCollider = DiagonalAttackCollider;
    }

    private void setTentaclesDiagUp()
    {
        _currentTentacles.transform.SetLocalY(Mathf.Abs(DiagonalTentacles.transform.localPosition.y));
        _currentTentacles.transform.SetScaleY(-1f);
        setupTentacles(DiagonalAttackAnimName);
    }

    private void setTentaclesDiagDown()
    {
        _currentTentacles.transform.SetLocalY(-Mathf.Abs(DiagonalTentacles.transform.localPosition.y));
        _currentTentacles.transform.SetScaleY(1f);
        setupTentacles(DiagonalAttackAnimName);
    }

    /// <summary>
    /// Starts the arming delay for the attack collider and sets _attacking, which blocks CanAct and
    /// UpdateActionDelay until resetAttackState clears it.
    /// </summary>
    private void setupTentacles(string attackAnim)
    {
        _attackDelay.resetAndStart();
        _attacking.Value = true;
        _anim.Play(attackAnim);
    }

    protected override void ResetStun()
    {
        base.ResetStun();
        _hurt.Value = false;
        // Every stun ends in a teleport.
        teleportAction();
    }

    protected override bool CanAct()
    {
        return base.CanAct() && !_attacking.Value && !_teleporting.Value;
    }

    protected override void UpdateActionDelay()
    {
        if(!_attacking.Value && !_teleporting.Value)
            base.UpdateActionDelay();
    }

    protected override void ApplyDeath()
    {
        // Clears the tentacles, colliders and counters before the base death handling.
        resetState();
        base.ApplyDeath();
    }

    protected override void OnEnemyReset(EventNotifier.Event e)
    {
        base.OnEnemyReset(e);
        // Picks the first wander center, re-randomizes the steering rhythm, restores the normal
        // material, and hides the enemy again. Awareness starts already set when UsesAwareness is
        // false.
        _currentWanderCenter = -1;
        _steerSpeed = Random.Range(SteerSpeedRange.x, SteerSpeedRange.y);
        _increasingSteerSpeed = Random.value < 0.5f;
        _currentWanderCenter = 0;
        resetState();
        _aware.Value = !UsesAwareness;
        _teleporting.Value = false;
        _spriteRenderer.material = _normalMaterial;
        setVisible(false);
        enableMatAffecters(false);
    }

    public override bool CanBeAttackedByTarget(GameObject target, float invincibility)
    {
        // Attacks, traps and throwables never hurt this enemy. Damage only arrives through the
        // aura path in AdditionalTriggerReactions.
        return false;
    }

    public override bool CanBeHitByTrap(GameObject target, float invincibility)
    {
        return false;
    }

    public override bool CanBeHitByThrowable(Collision2D target, float invincibility)
    {
        return false;
    }

    public override void HitByPip(GameObject target)
    {
        // If the current aura's affinity is resisted, the enemy is made invulnerable just for the
        // base call, then the previous flag is restored.
        bool wasInvulnerable = Invulnerable;
        PipAuraType ap = PlayerReference.PipScript.CurrentAura;
        if(resists(ap.Affinity))
        {
            Invulnerable = true;
        }
        base.HitByPip(target);
        Invulnerable = wasInvulnerable;
    }

    protected override bool AdditionalTriggerReactions(GameObject target)
    {
        NPCID enemy = null;
        // Because Invulnerable is true while the enemy is hidden, a weak-affinity touch does
        // nothing until a Light touch has revealed it.
        if(_auraDamageCooldown.Completed && !Invulnerable)
        {
            enemy = target.GetComponent<NPCID>();
            if(enemy != null && enemy.DamageAffinity == WeakAffinity)
            {
                _auraDamageCooldown.resetAndStart();
                _invincibility = 2f;

                // The attrition emitters stay on until the aura cooldown ends and
                // onAuraDamageCooldownComplete turns them off.
                setInAttrition(true);
                _npcid.Damage(BaseAuraDamage + (AuraDamageScale * GlobalStats.globstats.HeroStats.Level), target);
                if(_npcid.life > 0)
                {
                    // The count is checked before it is incremented. With a maximum of 3, counts 0
                    // to 2 get the full stun and the fourth hit gets 0.01 seconds.
                    stun(_auraHits < MaxAuraHitsBeforeTeleport ? AuraStunTime : 0.01f, MinorHitStunActionDelay);
                    AddExplosionForce(_rigidbody, 1000f, target.transform.position, 500f);
                    _auraHits++;
                    _anim.Play(PipStunAnimName);
                    _hitStunVisualizer.OnHitStun(PlayerReference.PipObject, true, false);
                }
            }
        }

        // Reveals the hidden enemy when touched by a Light-affinity NPCID. It reuses the NPCID
        // already fetched for the aura check when there is one.
        if(!_visible)
        {
            if(enemy == null)
                enemy = target.GetComponent<NPCID>();

            if(enemy != null && enemy.DamageAffinity == NPCID.Affinity.Light)
            {
                RevealedFx.PooledRetain(transform.position);
                setVisible(true);
            }
        }

        return base.AdditionalTriggerReactions(target);
    }

    private void setInAttrition(bool attrition)
    {
        for(int i = 0; i < AttritionEmitters.Length; i++)
            AttritionEmitters[i].enabled = attrition;
    }

    private void onAuraDamageCooldownComplete()
    {
        setInAttrition(false);
    }

    private void onAttackActivate()
    {
        _currentAttackCollider.SetActive(true);
    }

    /// <summary>
    /// Turns off both colliders and both tentacle sets no matter which attack was used.
    /// </summary>
    private void resetAttackState()
    {
        DiagonalAttackCollider.SetActive(false);
        VerticalAttackCollider.SetActive(false);
        DiagonalTentacles.gameObject.SetActive(false);
        VerticalTenticals.gameObject.SetActive(false);
        _attacking.Value = false;
    }

    public void OnAttackComplete()
    {
        resetAttackState();
        // Every finished attack is followed by a teleport.
        teleportAction();
    }

    private void OnStartTentacles()
    {
        _currentTentacles.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the enemy, advances to the next center in order (wrapping to 0) or picks a random one,
    /// and moves the enemy there.
    /// </summary>
    private void OnTeleport()
    {
        setVisible(false);
        checkForWanderCenter();
        switch(RandomizeWander)
        {
            case false:
            _currentWanderCenter++;
            if(_currentWanderCenter >= WanderCenters.Count)
                _currentWanderCenter = 0;
            break;

            default:
            if(WanderCenters.Count > 0)
                _currentWanderCenter = Random.Range(0, WanderCenters.Count);
            break;
        }
        transform.SetPosition2D(WanderCenters[_currentWanderCenter].position);
    }

    private void OnTeleportComplete()
    {
        enableMatAffecters(false);
        _spriteRenderer.material = _normalMaterial;
        _teleporting.Value = false;
        // Invulnerability and the body collider follow _visible as it stands when the teleport
        // ends, so a reveal during the teleport leaves the enemy hittable.
        Invulnerable = !_visible;
        Body_Collider.enabled = _visible;
    }

    public void OnAttackSound()
    {
        // Random pitch between 0.9 and 1.1, with volume scaled by the global SFX volume.
        _audioSource.pitch = 0.9f + Random.Range(0f, 0.2f);
        _audioSource.PlayOneShot(Attack_scream, Random.Range(BURN_INTERVAL, 1f) * AudioSfxController.GetSfxVolume());
    }

    public void OnTeleportSound()
    {
        _audioSource.pitch = 0.9f + Random.Range(0f, 0.2f);
        _audioSource.PlayOneShot(Teleport_sound, Random.Range(BURN_INTERVAL, 1f) * AudioSfxController.GetSfxVolume());
    }

    protected override void stun(float duration, float actionDelay = -1)
    {
        base.stun(duration, actionDelay);
        // Pausing the delay stops a pending attack collider from arming, and the attack is
        // cancelled and the speed zeroed. The hurt flag is set only for positive durations.
        _attackDelay.Paused = true;
        resetAttackState();
        _vMag = 0f;
        if(duration > 0f)
            _hurt.Value = true;
    }

    private void resetState()
    {
        resetAttackState();
        _auraHits = 0;
        // Completing the aura cooldown lets the next weak-affinity touch deal damage at once.
        _auraDamageCooldown.complete();
        _attackDelay.Paused = true;
    }

    private void enableMatAffecters(bool enable)
    {
        for(int i = 0; i < MatAffecters.Length; i++)
            MatAffecters[i].AutoUpdate = enable;
    }

    private void checkForWanderCenter()
    {
        // An empty list gets one center created at the current position. An index of -1 picks the
        // nearest center; if every center is 9999 or more away, index 0 is kept.
        if(WanderCenters.Count == 0)
        {
            Transform newCenter = new GameObject("WanderCenter_" + name).transform;
            newCenter.SetPosition2D(transform.position);
            WanderCenters.Add(newCenter);
            _currentWanderCenter = 0;
        }
        else if(_currentWanderCenter < 0)
        {
            float minDist = 9999;
            _currentWanderCenter = 0;
            for(int i = 0; i < WanderCenters.Count; i++)
            {
                float dist = Vector2.Distance(transform.position, WanderCenters[i].position);
                if(dist < minDist)
                {
                    minDist = dist;
                    _currentWanderCenter = i;
                }
            }
        }
    }

    private void setVisible(bool visible)
    {
        _visible = visible;
        // The body collider is on only while the enemy is visible and not teleporting.
        Body_Collider.enabled = _visible && !_teleporting.Value;
        if(frost_FX != null)
            frost_FX.enabled = _visible;
        Invulnerable = !visible;
        _spriteRenderer.enabled = visible;
        ThrowableBlockCollider.SetActive(visible);
    }

    private void faceDir(int dir)
    {
        // The direction sign becomes an X scale of ±1. Mathf.Sign returns 1 for 0, so a player
        // directly above or below makes the enemy face right.
        transform.SetScaleX(dir);
    }
}
