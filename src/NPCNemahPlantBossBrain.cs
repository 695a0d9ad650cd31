/*
 * Drives a plant boss whose head lunges from a fixed base toward the player and can be choked,
 * stunned, burned and killed. Attack() starts a chain of four timers (prepare, lunge, stay,
 * return), each callback starting the next one. FixedUpdate advances the chain only while the boss
 * is alive and unstunned, and eases the head along a bent path: first along _prepDir out to
 * _holeCenter, then along _attackDirection. After each head move, positionNeckNodes spreads the
 * neck evenly between base and head. Life changes are sent as a PlantDamagedEvent, and _oldLife
 * holds the last life reported so each drop is sent once.
 */
using UnityEngine;

public class NPCNemahPlantBossBrain : NPCBrain
{
    public int DamageFromChoking = 300;

    public NemahPlantBossBody AttackBase, Head;
    public NemahPlantBossBody[] NeckNodes;

    public float AttackDistance = 8f;
    public float MaxColorDistance = 4f;
    public float AttackPrepDistance = 2f;
    public float AttackPrepareTime = 0.5f;
    public float AttackDuration = 1f;
    public float AttackStayDuration = 0.3f;
    public float ReturnDuration = 1.5f;
    public Color DefaultColor = Color.white, EndColor = Color.black, FinalColor = Color.clear;
    public Easing.Flow AttackFlow;
    public Easing.Function AttackFunction;

    public string MouthOpenIdleAnim = "open_idle_anim";
    public float AttackAmtLeftForChomp = 0.2f;

    // Choking
    public float ChokeShakeAmt = 3f;
    public float ChokeStunDuration = 2.5f;

    private const string CHOMP_PARAM = "chomping";
    private const string CHOKE_PARAM = "choking";

    private PerlinShake _shaker;

    private Timer _attackPrepTimer, _attackTimer, _attackStayTimer, _returnTimer, _deathTimer;
    private bool _attackTargetReached;
    private Vector2 _attackDirection;
    private Easing.EasingDelegate _attackEasingDelegate;

    /// <summary>
    /// True from Attack() until the return phase ends, because one of the chained phase timers is
    /// running throughout.
    /// </summary>
    public bool Attacking
    {
        get
        {
            return _attackPrepTimer.IsRunning || _attackTimer.IsRunning || _attackStayTimer.IsRunning || _returnTimer.IsRunning;
        }
    }

    private AnimParams.Bool _chomping, _choking;
    private Vector2 _baseOrigin;
    private Vector2 _prepDir;
    private Vector2 _holeCenter;
    private float _distAttacked;

    // Death
    public UnityEngine.GameObject[] DeathExplosions;
    public Cutscene_starter DeathCutscene;
    public float DeathDuration = 2f;
    public float DeathCameraShake = 5f;
    private bool _finalDeathEffectsLaunched;
    /// <summary>
    /// Turns true as soon as life reaches zero, before ApplyDeath has started the death timer.
    /// </summary>
    public bool IsDying
    {
        get
        {
            return _deathTimer.IsRunning || _npcid.life <= 0;
        }
    }

    // Burn Damage
    public float FirePipStunTime = 0.75f;
    public float BurnDamageMult = 3f;
    private UnityEngine.AudioSource _audioSource;
    public AudioClip plantscream_sound;

    public SimpleParticleEmitter SecondBurnEmitter, BoneChokeEmitter;
    private Timer _chokeParticlesTimer;

    public Sprite DeathSprite;

    private NemahBossFlowHandler.PlantDamagedEvent _damagedEvent;
    private int _oldLife;

    protected override void Awake()
    {
        base.Awake();

        _shaker = GetComponent<PerlinShake>();
        // Each shake offset moves the parent around _baseOrigin, so _baseOrigin must be set before
        // every PlayShake call.
        _shaker.UpdateOffsetCallback += updateChokeShake;

        _attackPrepTimer = new Timer(AttackPrepareTime, false, false, onAttackPrepareComplete);
        _attackTimer = new Timer(AttackDuration, false, false, onAttackComplete);
        _attackStayTimer = new Timer(AttackStayDuration, false, false, onAttackStayComplete);
        _returnTimer = new Timer(ReturnDuration, false, false, onReturnComplete);
        _deathTimer = new Timer(DeathDuration, false, false, onDeathComplete);

        _attackEasingDelegate = Easing.GetFunction(AttackFunction, AttackFlow);

        _chomping = new AnimParams.Bool(_anim, CHOMP_PARAM);
        _choking = new AnimParams.Bool(_anim, CHOKE_PARAM);

        _audioSource = GetComponent<UnityEngine.AudioSource>();

        // Runs as long as a default shake, so the bone particles stop when the choke shake does.
        _chokeParticlesTimer = new Timer(_shaker.Duration, false, false, stopChokeParticles);

        _damagedEvent = new NemahBossFlowHandler.PlantDamagedEvent(1f, false);
    }

    protected override void Start()
    {
        base.Start();

        _oldLife = _npcid.life;
    }

    /// <summary>
    /// Resets every phase, puts base and head at the parent's position with the mouth open, and
    /// starts the prepare timer; FixedUpdate does the moving from here.
    /// </summary>
    public void Attack()
    {
        _attackTargetReached = false;

        _attackStayTimer.reset();
        _attackStayTimer.Paused = true;
        _returnTimer.reset();
        _returnTimer.Paused = true;

        AttackBase.transform.SetPosition2D(transform.parent.position);

        // The head first rises toward the arena centre; for example, a base at x = -3 gives
        // Vector2.right, and with AttackPrepDistance 2 the hole is at x = -1.
        _prepDir = AttackBase.transform.position.x < 0 ? Vector2.right : Vector2.left;
        _holeCenter = (Vector2)AttackBase.transform.position + (_prepDir * AttackPrepDistance);

        Head.transform.SetPosition2D(AttackBase.transform.position);
        _chomping.Value = false;
        _choking.Value = false;

        _distAttacked = AttackDistance;

        _anim.Play(MouthOpenIdleAnim);
        BoneChokeEmitter.enabled = false;

        _attackPrepTimer.resetAndStart();
        // Must follow the _holeCenter assignment, since the lunge direction is aimed from the hole
        // to the player.
        rotateTowardPlayer();
        positionNeckNodes(0);
        _hitStunVisualizer.ResetMaterial();
    }

    public void ChokeOnSkeleton()
    {
        // Choking can begin only during the lunge, the stay or while idle, and further calls are
        // ignored while it is already choking.
        if (!_choking.Value && !_attackPrepTimer.IsRunning && !_returnTimer.IsRunning)
        {
            _choking.Value = true;
            _baseOrigin = transform.parent.position;

            if (DamageFromChoking > 0)
            {
                _npcid.Damage(DamageFromChoking, this.gameObject);
                _hitStunVisualizer.OnHitStun(this.gameObject, true, false);
                _damagedEvent.PercentLifeRemaining = (float)_npcid.life / (float)_npcid.maxlife;
                _damagedEvent.WasChoked = true;
                _oldLife = _npcid.life;
                GlobalEvents.SendEvent(_damagedEvent);
            }

            // Cancel the attack and move back
            _attackTimer.complete();

            // Records how far the head actually got, so the return eases from its current spot;
            // for example, a head 3 units past the hole returns from 5 down to 0 with
            // AttackPrepDistance 2.
            _distAttacked = Vector2.Distance(Head.transform.position, _holeCenter);
            // A positive stun timer makes FixedUpdate skip the phase timers and head movement,
            // freezing the attack in place.
            _stunTimer = ChokeStunDuration;
            _npcid.state = State.stun;

            CameraShakeHelpers.ShakeWithImpact(Camera.main, ChokeShakeAmt);
            _shaker.PlayShake();

            BoneChokeEmitter.enabled = true;
            _chokeParticlesTimer.resetAndStart();
        }
    }

    protected override void FixedUpdate()
    {
        // Updated even while stunned or dying so the bone particles still switch off on time.
        _chokeParticlesTimer.update();

        if (_npcid.life > 0)
        {
            if (_stunTimer <= 0)
            {
                _attackPrepTimer.update();
                _attackTimer.update();
                _attackStayTimer.update();
                _returnTimer.update();
            }
        }
        else
        {
            _deathTimer.update();

            // The first quarter of the death timer only waits; for example, with a duration of 2,
            // the effects start at 1.5 remaining, and at 0.75 remaining t = (1.5 - 0.75) / 1.5 =
            // 0.5.
            float t = _deathTimer.Duration * 0.75f;
            if (_deathTimer.TimeRemaining < t)
            {
                if (!_finalDeathEffectsLaunched)
                {
                    finalDeathEffects();
                }

                t = (t - _deathTimer.TimeRemaining) / t;
                for (int i = 0; i < NeckNodes.Length; i++)
                {
                    NeckNodes[i].UpdateDeath(t);
                }
                AttackBase.UpdateDeath(t);
                Head.UpdateDeath(t);
            }
        }


        base.FixedUpdate();

        // distanceFromStart ends up as the full neck length from the base to the head, which
        // positionNeckNodes uses to place the nodes.
        if (_npcid.life > 0 && _stunTimer <= 0)
        {
            float distanceFromStart;
            if (_attackPrepTimer.IsRunning)
            {
                // Eases from 0 to AttackPrepDistance over the prepare time, moving the head
                // straight out from the base.
                distanceFromStart = _attackEasingDelegate(AttackPrepareTime - _attackPrepTimer.TimeRemaining, 0, AttackPrepDistance, AttackPrepareTime);
                Head.transform.SetPosition2D((Vector2)AttackBase.transform.position + _prepDir * distanceFromStart);
            }
            else if (!_attackTargetReached)
            {
                distanceFromStart = _attackEasingDelegate(AttackDuration - _attackTimer.TimeRemaining, 0, AttackDistance, AttackDuration);
                Head.transform.SetPosition2D(_holeCenter + (_attackDirection * distanceFromStart));

                // Adds the prepare leg so the value counts neck length from the base rather than
                // from the hole.
                distanceFromStart += AttackPrepDistance;
                // The mouth starts closing near the end of the lunge; for example, with
                // AttackDuration 1 and AttackAmtLeftForChomp 0.2 it chomps during the last 0.2
                // seconds.
                if (!_chomping.Value && _attackTimer.TimeRemaining / AttackDuration < AttackAmtLeftForChomp)
                {
                    _chomping.Value = true;
                }
            }
            else if (_attackStayTimer.Completed)
            {
                // Eases back down to zero over both legs; for example, with _distAttacked 8 and
                // prep 2 it starts at 10, so a value of 5 puts the head 3 past the hole, and 1.5
                // puts it on the prepare leg.
                distanceFromStart = _attackEasingDelegate(ReturnDuration - _returnTimer.TimeRemaining, _distAttacked + AttackPrepDistance, -(_distAttacked + AttackPrepDistance), ReturnDuration);
                if (distanceFromStart > AttackPrepDistance)
                {
                    Head.transform.SetPosition2D(_holeCenter + (_attackDirection * (distanceFromStart - AttackPrepDistance)));
                }
                else
                {
                    Head.transform.SetPosition2D((Vector2)AttackBase.transform.position + _prepDir * distanceFromStart);
                }
            }
            else
            {
                // During the stay, the head is not moved; its current distance from the hole gives
                // the neck length.
                distanceFromStart = Vector2.Distance(_holeCenter, Head.transform.position) + AttackPrepDistance;
            }

            positionNeckNodes(distanceFromStart);
        }

        // Catches life lost outside the hit handlers, such as burn damage applied in the base
        // update.
        if(_npcid.life < _oldLife)
        {
            _damagedEvent.PercentLifeRemaining = (float)_npcid.life / (float)_npcid.maxlife;
            _damagedEvent.WasChoked = false;
            _oldLife = _npcid.life;
            GlobalEvents.SendEvent(_damagedEvent);
        }
    }

    protected override void ApplyDeath()
    {
        // From here on, FixedUpdate runs only the death timer and the fade effects.
        _deathTimer.start();
        CameraShakeHelpers.ShakeWithImpact(Camera.main, DeathCameraShake);
        BoneChokeEmitter.enabled = false;
        BurningVisual.enabled = false;
        _chokeParticlesTimer.Paused = true;

        // Disable animator and stop using it
        _anim.enabled = false;

        // Switch to the dead sprite
        _spriteRenderer.sprite = DeathSprite;

        // The parent's own colliders are included, so nothing on the boss can be hit while it
        // dies.
        var pg = transform.parent.GetComponentsInChildren<Collider2D>();
        for (int i = 0; i < pg.Length; i++)
        {
            pg[i].enabled = false;
        }

        base.ApplyDeath();
    }

    /// <summary>
    /// Returning false keeps the base action system idle; the attack sequence runs only through
    /// Attack().
    /// </summary>
    protected override bool CanAct()
    {
        return false;
    }

    protected override void UpdateActionDelay()
    {
        // Do nothing
    }

    public override void HitByPip(GameObject target)
    {
        // Only take damage from the plant's native element
        // Same as the mushroom

        if (PlayerReference.PipScript.CurrentAura.Affinity == NPCID.Affinity.Fire)
        {
            // Set before the base call so the comparison below sees only the damage from this hit.
            _oldLife = _npcid.life;
            base.HitByPip(target);

            if(_npcid.life < _oldLife)
            {
                _damagedEvent.PercentLifeRemaining = (float)_npcid.life / (float)_npcid.maxlife;
                _damagedEvent.WasChoked = false;
                _oldLife = _npcid.life;
                GlobalEvents.SendEvent(_damagedEvent);
            }

            // Stagger it to the right a little
            if (!_choking.Value)
            {
                // Skipped while choking so a pip hit does not cut the longer choke stun short or
                // move its shake origin.
                _baseOrigin = AttackBase.transform.position;
                _stunTimer = FirePipStunTime;
                _shaker.PlayShake();
            }

            
            _hitStunVisualizer.OnHitStun(PlayerReference.PipObject, true, false);
        }
    }

    public override bool CanBeHitByTrap(GameObject target, float invincibility)
    {
        return false;
        // Plant can only die by choking basically
    }

    protected override void setBurning(int burnDamage)
    {
        // Burns harder than normal; for example, a burn of 5 becomes 15 with BurnDamageMult 3.
        base.setBurning(Mathf.RoundToInt(burnDamage * BurnDamageMult));
        SecondBurnEmitter.enabled = true;
    }

    protected override void stopBurning()
    {
        base.stopBurning();
        SecondBurnEmitter.enabled = false;
    }

    protected override void HandleAttacked(Collider2D target, HeroAttackInterface heroAttack)
    {
        base.HandleAttacked(target, heroAttack);

        // Sends the event after any hero or companion hit while vulnerable, using whatever life
        // remains after the base handler.
        if (!Invulnerable)
        {
            if (target.gameObject.tag == "heroattack" || target.gameObject.tag == "companionattack")
            {
                _damagedEvent.PercentLifeRemaining = (float)_npcid.life / (float)_npcid.maxlife;
                _damagedEvent.WasChoked = false;
                _oldLife = _npcid.life;
                GlobalEvents.SendEvent(_damagedEvent);
            }
        }
    }

    // Event Handlers

    private void onAttackPrepareComplete()
    {
        _audioSource.pitch = UnityEngine.Random.Range(BURN_INTERVAL, 1.1f);
        _audioSource.PlayOneShot(plantscream_sound, UnityEngine.Random.Range(0.98f, 1.1f) * AudioSfxController.GetSfxVolume());
        positionNeckNodes(AttackPrepDistance);
        _attackTimer.resetAndStart();
    }

    /// <summary>
    /// Closes the mouth and holds the head at the end of the lunge before the return begins.
    /// </summary>
    private void onAttackComplete()
    {
        _attackTargetReached = true;
        _chomping.Value = true;
        _attackStayTimer.start();
    }

    private void onAttackStayComplete()
    {
        _returnTimer.start();

    }

    private void onReturnComplete()
    {

    }

    private void updateChokeShake(Vector2 offset)
    {
        // Stops the shake from moving the parent once death has disabled this brain.
        if (this.isActiveAndEnabled)
        {
            transform.parent.SetPosition2D(_baseOrigin + offset);
        }
    }

    private void stopChokeParticles()
    {
        BoneChokeEmitter.enabled = false;
    }
    

    private void onDeathComplete()
    {
        _spriteRenderer.sortingOrder = -5;
        var pg = transform.parent;
        // Keeps the world position while detaching, so destroying the former parent below leaves
        // this object and its death sprite in place.
        transform.SetParent(null, true);

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }

        _hitStunVisualizer.StopAllCoroutines();
        _hitStunVisualizer.enabled = false;
        enabled = false;

        if (DeathCutscene != null)
        {
            DeathCutscene.StartManually();
        }

        Destroy(pg.gameObject);
    }

    private void finalDeathEffects()
    {
        _finalDeathEffectsLaunched = true;
        // Centres the stronger death shake on wherever the boss currently stands.
        _baseOrigin = transform.parent.position;

        _shaker.PlayShake(DeathDuration, _shaker.Speed * 2f, _shaker.Magnitude * 2f);

        for (int i = 0; i < DeathExplosions.Length; i++)
        {
            DeathExplosions[i].SetActive(true);
        }

        for (int i = 0; i < NeckNodes.Length; i++)
        {
            NeckNodes[i].SetDying();
        }
        AttackBase.SetDying();
        Head.SetDying();
    }
    
    // Other methods

    private void rotateTowardPlayer()
    {
        var dir = (Vector2)PlayerReference.Transform.position - _holeCenter;
        _attackDirection = dir.normalized;
    }

    private void positionNeckNodes(float totalDist)
    {
        Color c;
        // EndColor is used while preparing or lunging, or once the neck reaches MaxColorDistance;
        // otherwise FinalColor is used.
        if (_attackPrepTimer.IsRunning || _attackTimer.IsRunning || totalDist >= MaxColorDistance)
        {
            c = EndColor;
        }
        else
        {
            c = FinalColor;
        }
        Color defaultColor = DefaultColor;

        // LookRotation with Vector3.forward gives a flat rotation whose up axis points along each
        // leg, and the 90 degrees turns the sprites to match.
        var existingRot = Quaternion.LookRotation(Vector3.forward, _prepDir).eulerAngles;
        var newRot = Quaternion.LookRotation(Vector3.forward, _attackDirection).eulerAngles;

        existingRot.z += 90f;
        newRot.z += 90f;

        AttackBase.SetDistance(0, AttackPrepDistance, AttackBase.transform.position, _holeCenter,
            _prepDir, _attackDirection, existingRot, newRot, c, defaultColor, MaxColorDistance);

        for (int i = 0; i < NeckNodes.Length; i++)
        {
            // Nodes sit evenly between base and head; for example, 3 nodes with a total of 10 sit
            // at 2.5, 5 and 7.5.
            var dist = (totalDist * (i + 1)) / (NeckNodes.Length + 1);
            NeckNodes[i].SetDistance(dist, AttackPrepDistance, AttackBase.transform.position, _holeCenter, 
                _prepDir, _attackDirection, existingRot, newRot, c, defaultColor, MaxColorDistance);
        }

        Head.SetDistance(totalDist, AttackPrepDistance, AttackBase.transform.position, _holeCenter,
            _prepDir, _attackDirection, existingRot, newRot, c, defaultColor, MaxColorDistance);
    }
}
