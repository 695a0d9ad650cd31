/*
 * Drives a boss ghost that flies between a ring of destination points, pausing at each one, and
 * takes damage when a Light-affinity NPC touches it. Awake builds the timers and the average of
 * all destinations. While seeking, FixedUpdate steers toward the current destination; arriving
 * starts a random wait, whose callback opens the core and starts the seek delay, whose callback
 * picks a neighbouring destination and pushes off. EnterCutscene freezes this loop, and
 * ExitCutscene restarts it at the nearest destination. Notifier events toggle the core flag and
 * dim the light, and each hit broadcasts the fraction of life remaining.
 */
using System;
using UnityEngine;

public class NPCNemahBossGhostBrain : NPCBrain
{
    /// <summary>
    /// Each light hit deals BaseLightDamage + LightDamageScale × hero level, so at level 10 it
    /// deals 100 + 50 = 150.
    /// </summary>
    public float LightDamageCooldown = 1.5f;
    public int BaseLightDamage = 100;
    public int LightDamageScale = 5;

    /// <summary>
    /// Added to _hurtThreshold on every light hit; the ghost is stunned once the total reaches
    /// HitStunThreshold.
    /// </summary>
    public int AuraHurtContribution = 400;
    public float AuraStunTime = 0.4f;

    public float MovementSpeed = 4f;
    public float MovementAccel = 4f;
    public float MovementHomingSpeed = 15f;
    public float HomingSpeedAccel = 2f;
    public float BeginSeekPush = 2f;
    public float SeekDelay = 0.5f;

    /// <summary>
    /// Target local z values for LightTransform, which moves toward the current one at
    /// LightLerpSpeed units per second.
    /// </summary>
    public float NormalLightZ = -3f;
    public float StrongLightZ = -1.5f;
    public float WeakLightZ = 6f;
    public float LightLerpSpeed = 2f;

    public Transform[] Destinations;
    /// <summary>
    /// Holds the minimum (x) and maximum (y) wait in seconds; x is also the wait timer's starting
    /// length.
    /// </summary>
    public Vector2 WaitAtDestinationRange;

    public Transform LightTransform;

    public TrailRenderer Trail;

    public AudioClip hurtsound;

    public bool StartOutOfCutscene;

    private bool _inCutscene;

    private int _dir = -1;

    private Rigidbody2D _rigidbody;

    private Vector2 _destinationCenter;

    private Timer _lightDamageCooldown;

    private int _currentDestination;
    private bool _seekingDestination;
    private float _homingSpeed;
    private Timer _destinationWaitTimer;
    private Timer _seekDelayTimer;

    private NemahBossFlowHandler.GhostDamagedEvent _damagedEvent;

    private AnimParams.Bool _hurt;
    private AnimParams.Bool _inCore;

    private float _targetLightZ;

    private AudioSource _audiosource;

    private NemahBossFlowHandler.GhostReachedFirstDestinationEvent _ghostReachedFirstDestinationEvent;
    /// <summary>
    /// Set by ExitCutscene and cleared on arrival, so the reached event fires once after each
    /// cutscene exit.
    /// </summary>
    private bool _firstDest;

    private const string ENTER_CORE = "enter_core";
    private const string EXIT_CORE = "exit_core";
    private const string WEAKEN_LIGHT = "weaken_light";
    private const string HURT_PARAM = "hurt";
    private const string CORE_PARAM = "core";

    protected override void Awake()
    {
        base.Awake();

        _audiosource = GetComponent<AudioSource>();

        _rigidbody = GetComponent<Rigidbody2D>();
        _hurt = new AnimParams.Bool(_anim, HURT_PARAM);
        _inCore = new AnimParams.Bool(_anim, CORE_PARAM);
        _lightDamageCooldown = new Timer(LightDamageCooldown);
        // Completing the cooldown at once lets the very first light contact do damage.
        _lightDamageCooldown.complete();
        _destinationWaitTimer = new Timer(WaitAtDestinationRange.x, false, false, onDestinationWaitOver);
        _seekDelayTimer = new Timer(SeekDelay, false, false, onSeek);
        _damagedEvent = new NemahBossFlowHandler.GhostDamagedEvent(1f);
        _ghostReachedFirstDestinationEvent = new NemahBossFlowHandler.GhostReachedFirstDestinationEvent();

        _targetLightZ = NormalLightZ;

        _destinationCenter = Vector2.zero;
        // Averages the destination positions, so points at (0,0), (4,0) and (2,6) give a centre of
        // (2,2), which onSeek uses for its launch direction.
        for(int i = 0; i < Destinations.Length; i++)
        {
            _destinationCenter += (Vector2)Destinations[i].position;
        }
        _destinationCenter /= Destinations.Length;

        var notifier = GetComponent<EventNotifier>();
        notifier.Listen(ENTER_CORE, this, enterCore);
        notifier.Listen(EXIT_CORE, this, exitCore);
        notifier.Listen(WEAKEN_LIGHT, this, weakenLight);
    }

    protected override void Start()
    {
        base.Start();

        if(StartOutOfCutscene)
        {
            ExitCutscene();
        }
    }

    protected override void FixedUpdate()
    {
        // The light keeps easing even during cutscenes, so EnterCutscene's strong light takes
        // effect.
        LightTransform.SetLocalZ(LightTransform.localPosition.z.Approach(_targetLightZ, LightLerpSpeed * Time.fixedDeltaTime));

        // In a cutscene, no timers advance and base.FixedUpdate is skipped, so waits and seeks are
        // frozen.
        if(_inCutscene)
        {
            return;
        }

        _lightDamageCooldown.update();

        _destinationWaitTimer.update();
        _seekDelayTimer.update();

        base.FixedUpdate();

        if(_seekingDestination)
        {
            var delta = (Vector2)(Destinations[_currentDestination].position - transform.position);

            // Speed ramps toward MovementSpeed by MovementAccel per second, whatever the current
            // heading.
            var vel = _rigidbody.velocity.magnitude.Approach(MovementSpeed, MovementAccel * Time.fixedDeltaTime);

            var dist = delta.magnitude;
            // The snap radius scales with the step; at fixedDeltaTime 0.02 and speed 4, it is 4 ×
            // 0.06 = 0.24 units.
            if(dist < MovementSpeed * Mathf.Min(Time.fixedDeltaTime * 3f, 1.1f))
            {
                // Inside the radius, the ghost aims straight at the target, capped at dist × 60 so
                // it does not overshoot; at dist 0.2 the cap is 12, so vel (about 4) is used.
                _rigidbody.velocity = delta.normalized * Mathf.Min(dist * 60f, vel);
            }
            else
            {
                // Otherwise the current heading bends toward the target by homing × dt, adding 15
                // × 0.02 = 0.3 of the target direction per step. A zero velocity normalizes to
                // zero, giving a straight aim.
                var newVel = _rigidbody.velocity.normalized;
                newVel = (newVel + delta.normalized * _homingSpeed * Time.fixedDeltaTime).normalized;
                _rigidbody.velocity = newVel * vel;
                // Homing grows toward three times MovementHomingSpeed, so turns tighten the longer
                // a trip lasts.
                _homingSpeed = _homingSpeed.Approach(MovementHomingSpeed * 3f, HomingSpeedAccel * Time.fixedDeltaTime);
            }

            if(dist < 0.1f)
            {
                if(_firstDest)
                {
                    _firstDest = false;
                    GlobalEvents.SendEvent(_ghostReachedFirstDestinationEvent);
                }
                _seekingDestination = false;
                // Waits a random time between the range's x and y before onDestinationWaitOver
                // runs.
                _destinationWaitTimer.reset(UnityEngine.Random.Range(WaitAtDestinationRange.x, WaitAtDestinationRange.y));
                _destinationWaitTimer.start();
                _inCore.Value = false;
                faceTowardPlayer();
                // Returning skips the velocity-based facing, so the ghost keeps facing the player
                // while it waits.
                return;
            }
            else if(Mathf.Abs(_rigidbody.velocity.x) > 0.2f)
            {
                faceDir(Mathf.RoundToInt(Mathf.Sign(_rigidbody.velocity.x)));
            }
        }
        else if(_npcid.state != State.stun)
        {
            //stop movement
            _rigidbody.velocity = _rigidbody.velocity.normalized * _rigidbody.velocity.magnitude.Approach(0f, MovementAccel);
        }
    }

    public void EnterCutscene()
    {
        _inCutscene = true;

        Invulnerable = true;

        _rigidbody.velocity = Vector2.zero;

        _seekingDestination = false;
        // The wait timer is armed but cannot advance until ExitCutscene, which resets and pauses
        // it.
        _destinationWaitTimer.reset(UnityEngine.Random.Range(WaitAtDestinationRange.x, WaitAtDestinationRange.y));
        _destinationWaitTimer.start();
        _seekDelayTimer.Paused = true;

        // StrongLightZ is the light target during the cutscene, and ExitCutscene restores
        // NormalLightZ.
        _targetLightZ = StrongLightZ;

        faceTowardPlayer();

        _spriteRenderer.sortingLayerName = "hero";
        Trail.sortingLayerName = "hero";
    }

    public void ExitCutscene()
    {
        _inCutscene = false;

        Invulnerable = false;

        _lightDamageCooldown.complete();

        // Leaving a cutscene skips the wait and seeks at once.
        _destinationWaitTimer.reset();
        _destinationWaitTimer.Paused = true;

        _seekingDestination = true;
        _homingSpeed = MovementHomingSpeed;

        // Picks the nearest destination; on ties, the lower index wins because the comparison is
        // strict.
        var minDist = Vector2.Distance((Vector2)Destinations[0].position, (Vector2)transform.position);
        _currentDestination = 0;
        for(int i = 1; i < Destinations.Length; i++)
        {
            var dist = Vector2.Distance((Vector2)Destinations[i].position, (Vector2)transform.position);
            if(dist < minDist)
            {
                _currentDestination = i;
                minDist = dist;
            }
        }
        _firstDest = true;

        _spriteRenderer.sortingLayerName = "front";
        Trail.sortingLayerName = "front";

        _targetLightZ = NormalLightZ;

        // A half-speed start toward the target gives the homing blend a heading to bend.
        _rigidbody.velocity = (((Vector2)Destinations[_currentDestination].position - (Vector2)transform.position).normalized * (MovementSpeed / 2f));
    }

    /// <summary>
    /// This method and the three below refuse attacks, throwables, traps and Pip hits, leaving the
    /// trigger reaction as the damage path in this class.
    /// </summary>
    public override bool CanBeAttackedByTarget(GameObject target, float invincibility)
    {
        return false;
    }

    public override bool CanBeHitByThrowable(Collision2D target, float invincibility)
    {
        return false;
    }

    public override bool CanBeHitByTrap(GameObject target, float invincibility)
    {
        return false;
    }

    public override bool CanBeHitByPip(GameObject target)
    {
        return false;
    }

    protected override bool AdditionalTriggerReactions(GameObject target)
    {
        // Light hits are spaced by LightDamageCooldown and are ignored while invulnerable, as in
        // cutscenes.
        if(_lightDamageCooldown.Completed && !Invulnerable)
        {
            var npcid = target.GetComponent<NPCID>();
            if(npcid != null && npcid.DamageAffinity == NPCID.Affinity.Light)
            {
                _lightDamageCooldown.resetAndStart();
                _invincibility = 2f;

                _hurtThreshold += AuraHurtContribution;

                _npcid.Damage(BaseLightDamage + (LightDamageScale * GlobalStats.globstats.HeroStats.Level), target);

                // Reported as a fraction, so 750 of 1000 life sends 0.75.
                _damagedEvent.PercentLifeRemaining = (float)_npcid.life / (float)_npcid.maxlife;
                GlobalEvents.SendEvent(_damagedEvent);

                // Stun and hit visuals are skipped on the killing blow.
                if(_npcid.life > 0)
                {
                    if(_hurtThreshold >= HitStunThreshold)
                    {
                        // The accumulator resets after each stun, so every stun needs another full
                        // threshold's worth of hits.
                        _hurtThreshold = 0f;

                        _audiosource.PlayOneShot(hurtsound, 1f * AudioSfxController.GetSfxVolume());

                        stun(AuraStunTime, MinorHitStunActionDelay);
                        AddExplosionForce(_rigidbody, 1000f, target.transform.position, 500f);
                        ActionDelay = 0.1f;

                        // With the core open, the stun is applied without the hurt flag or stun
                        // animation.
                        if(!_inCore.Value)
                        {
                            _hurt.Value = true;
                            _anim.Play(StunAnimName);
                        }
                    }

                    _hitStunVisualizer.OnHitStun(PlayerReference.PipObject);
                }
            }
        }

        // The base reaction still runs for every trigger, whether or not damage was dealt.
        return base.AdditionalTriggerReactions(target);
    }

    protected override void ResetStun()
    {
        base.ResetStun();

        // Clears the hurt flag set on stun when the stun ends.
        _hurt.Value = false;
    }

    private void onDestinationWaitOver()
    {
        _inCore.Value = true;
        // After the wait, the core opens, and seeking begins only when the seek delay finishes.
        _seekDelayTimer.resetAndStart();
    }

    private void onSeek()
    {
        // Steps one place around the ring at random and wraps; with four destinations, 3 + 1
        // becomes 0 and 0 − 1 becomes 3.
        var dir = UnityEngine.Random.value < 0.5f ? -1 : 1;
        _currentDestination += dir;
        if(_currentDestination < 0)
        {
            _currentDestination = Destinations.Length - 1;
        }
        else if(_currentDestination >= Destinations.Length)
        {
            _currentDestination = 0;
        }

        _seekingDestination = true;
        _homingSpeed = MovementHomingSpeed;

        // Launches partly away from the centre, or toward it when the ghost or its target sits
        // above y = 4. The result is blended equally with the direction to the target, and the
        // speed grows by BeginSeekPush.
        var dirCheck = (Vector2)transform.position - _destinationCenter;
        if(transform.position.y > 4f || Destinations[_currentDestination].position.y > 4f)
        {
            dirCheck = -dirCheck;
        }
        var dirVec = (dirCheck.normalized * 1f + ((Vector2)Destinations[_currentDestination].position - (Vector2)transform.position).normalized) / 3f;
        _rigidbody.velocity = dirVec.normalized * (_rigidbody.velocity.magnitude + BeginSeekPush);
    }

    private void enterCore(EventNotifier.Event e)
    {
        _hurt.Value = false;
        _inCore.Value = true;
    }

    private void exitCore(EventNotifier.Event e)
    {
        _inCore.Value = false;
    }

    private void weakenLight(EventNotifier.Event e)
    {
        _targetLightZ = WeakLightZ;
    }

    private void faceTowardPlayer()
    {
        // Mathf.Sign returns 1 for zero, so with equal x the ghost faces right.
        faceDir(Mathf.RoundToInt(Mathf.Sign(PlayerReference.Transform.position.x - transform.position.x)));
    }

    private void faceDir(int dir)
    {
        _dir = dir;
        // A direction of 1 flips the sprite.
        _spriteRenderer.flipX = _dir == 1;
    }
}
