/*
 * Drives a stationary boss core that stays inert until Activate and its activation delay complete,
 * after which its colliders and aura are enabled. Each action is chosen from flags that outside
 * code toggles: stream attack first, then core-watch shots, then passive shots, otherwise nothing.
 * An attack plays on the iris animator or the main animator, and the animation events then call
 * the On...Fire methods, which aim a volley at the player. Contact with a Light-affinity NPC
 * freezes the core: it becomes invulnerable and closed for UnfreezeDelay, with shake callbacks
 * near the end. Created projectiles are tracked so that DestroyProjectiles can clear them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class LamaraBossCoreBrain : NPCBrain
{
    /// <summary>
    /// No action is registered for EMPTY; the ChooseAction override never picks Wait, which is
    /// registered in Awake.
    /// </summary>
    public enum CoreAction { EMPTY, Wait, PassiveShot, CoreWatchShot, StreamAttack }

    public Collider2D PhysicalCollider;
    public Collider2D TriggerCollider;
    public GameObject AuraDetector;

    public ChargeParticleEffect ChargeParticles;

    /// <summary>
    /// When false, the base action-delay countdown never runs for this core.
    /// </summary>
    public bool UpdatesOwnActionDelay = true;
    public float ActivationDelay = 1.0f;
    public float UnfreezeDelay = 2.0f;
    /// <summary>
    /// OnShakeUpdate fires on every fixed step during the last this-many seconds of a freeze.
    /// </summary>
    public float UnfreezeShakeTime = 1.0f;
    /// <summary>
    /// Minimum ActionDelay after a freeze or unfreeze, and the delay set after activation.
    /// </summary>
    public float PostFreezeActionDelay = 1.0f;
    
    public Vector2 WaitDurationRange;

    public string PassiveShotAnimName = "lamarabosscore_passiveshot_anim";
    public Transform Iris;
    /// <summary>
    /// Iris offset = player distance × this, capped at IrisMaxDist; e.g. 1 unit gives 0.25, while 4
    /// units would give 1.0 and is capped to 0.5.
    /// </summary>
    public float IrisDistPerPlayerDist = 0.25f;
    public float IrisMaxDist = 0.5f;
    public Vector2 PassiveShotIntervalRange;
    public ProjectileLauncher PassiveShotLauncher;
    public ProjectileLauncher PassiveShotLauncher2;

    public string CoreWatchShotAnimName = "lamarabosscore_corewatch_anim";
    public Vector2 CoreWatchShotIntervalRange;
    public ProjectileLauncher CoreWatchShotLauncher;
    public ProjectileLauncher CoreWatchShotLauncher2;

    public string StreamAttackShotAnimName = "lamarabosscore_streamatk_anim";
    public Vector2 StreamAttackShotIntervalRange;
    public ProjectileLauncher StreamAttackShotLauncher;

    public string ActivateAnim = "lamarabosscore_open_anim";
    public string CloseAnim = "lamarabosscore_close_anim";
    public string OpenAnim = "lamarabosscore_open_anim";
    public string DeathAnim = "lamarabosscore_death_anim";
    /// <summary>
    /// Used only by DoRandomFinalPhaseShot, which replaces PassiveShotLauncher's prefab; later
    /// passive shots keep that prefab.
    /// </summary>
    public projectile[] RandomShotPrefabs;

    public UnityEvent OnShakeUpdate;
    public UnityEvent OnResetShake;
    public UnityEvent OnFroze;

    private AnimParams.Bool _hurt;
    private AnimParams.Bool _attacking;

    private bool _shotsEnabled = true;
    private bool _coreWatchEnabled = false;
    private bool _streamAttackEnabled = false;

    private Animator _irisAnimator;

    /// <summary>
    /// _activationTimer gates all behaviour, _frozenTimer times a freeze, _enableCoreTimer delays
    /// the start of core watch, and _coreDurationTimer limits how long core watch lasts.
    /// </summary>
    private Timer _frozenTimer;
    private Timer _enableCoreTimer;
    private Timer _coreDurationTimer;
    private Timer _activationTimer;

    private List<GameObject> _projectiles;

    /// <summary>
    /// Falls back to GetComponent when the cached _npcid has not been set.
    /// </summary>
    public NPCID Id
    {
        get
        {
            if (_npcid != null)
            {
                return _npcid;
            }
            else
            {
                return GetComponent<NPCID>();
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        _hurt = new AnimParams.Bool(_anim, "hurt");
        _attacking = new AnimParams.Bool(_anim, "attacking");

        // The two core-watch timers get their real durations from EnableCoreWatch before each use.
        _enableCoreTimer = new Timer(1.0f, false, false, enableCoreWatch);
        _coreDurationTimer = new Timer(1.0f, false, false, DisableCoreWatch);
        // These durations are read from the inspector fields once, here in Awake.
        _frozenTimer = new Timer(UnfreezeDelay, false, false, unfreeze);
        _activationTimer = new Timer(ActivationDelay, false, false, onActivateComplete);
        _projectiles = new List<GameObject>();

        // Each launcher reports destroyed projectiles so that they leave _projectiles.
        if (PassiveShotLauncher != null)
        {
            PassiveShotLauncher.OnProjectileDestroyedCallback = onProjectileDestroyed;
        }
        if (PassiveShotLauncher2 != null)
        {
            PassiveShotLauncher2.OnProjectileDestroyedCallback = onProjectileDestroyed;
        }
        if (CoreWatchShotLauncher != null)
        {
            CoreWatchShotLauncher.OnProjectileDestroyedCallback = onProjectileDestroyed;
        }
        if (CoreWatchShotLauncher2 != null)
        {
            CoreWatchShotLauncher2.OnProjectileDestroyedCallback = onProjectileDestroyed;
        }
        if (StreamAttackShotLauncher != null)
        {
            StreamAttackShotLauncher.OnProjectileDestroyedCallback = onProjectileDestroyed;
        }

        if (Iris != null)
        {
            _irisAnimator = Iris.GetComponent<Animator>();
        }

        AddAction(waitAction, 0, (int)CoreAction.Wait);
        AddAction(passiveShotAction, 0, (int)CoreAction.PassiveShot);
        AddAction(coreWatchShotAction, 0, (int)CoreAction.CoreWatchShot);
        AddAction(streamAttackAction, 0, (int)CoreAction.StreamAttack);
    }

    public void Activate()
    {
        // Until this timer completes, FixedUpdate only ticks it and every hit check returns false.
        _activationTimer.start();
    }

    private void onActivateComplete()
    {
        PhysicalCollider.enabled = true;
        TriggerCollider.enabled = true;
        if (AuraDetector != null)
        {
            AuraDetector.SetActive(true);
        }
        _anim.Play(ActivateAnim);
        // The first action is delayed by PostFreezeActionDelay after the core opens.
        ActionDelay = PostFreezeActionDelay;
    }

    public void EnableCoreWatch(float delay, float duration)
    {
        // This pulls the next action no later than the watch start, floored at 0.01; e.g.
        // ActionDelay 3 with delay 0.5 gives 0.5.
        ActionDelay = Mathf.Min(ActionDelay, Mathf.Max(0.01f, delay));
        _enableCoreTimer.reset(delay);
        _enableCoreTimer.start();
        _coreDurationTimer.reset(duration);
        // Kept paused until enableCoreWatch, so the duration counts from when the watch begins
        // rather than from this call.
        _coreDurationTimer.Paused = true;
    }

    public void DisableCoreWatch()
    {
        // Pausing the enable timer as well cancels a watch that is still pending.
        _coreDurationTimer.Paused = true;
        _coreWatchEnabled = false;
        _enableCoreTimer.Paused = true;
    }

    public void EnableShots()
    {
        _shotsEnabled = true;
    }

    public void DisableShots()
    {
        _shotsEnabled = false;
    }

    public void EnableStreamAttack()
    {
        _streamAttackEnabled = true;
    }

    public void DisableStreamAttack()
    {
        _streamAttackEnabled = false;
    }

    public void DestroyProjectiles()
    {
        // Removes entries from the end so that indices stay valid while the list shrinks.
        while (_projectiles.Count > 0)
        {
            Destroy(_projectiles[_projectiles.Count - 1]);
            _projectiles.RemoveAt(_projectiles.Count - 1);
        }
    }

    public void DoRandomFinalPhaseShot()
    {
        // Bypasses ChooseAction, but still respects CanAct.
        if (CanAct())
        {
            PassiveShotLauncher.ProjectilePrefab = RandomShotPrefabs[UnityEngine.Random.Range(0, RandomShotPrefabs.Length)];
            shotActionHelper(PassiveShotAnimName, PassiveShotIntervalRange, PassiveShotLauncher);
        }
    }

    /// <summary>
    /// Resets the animators and attack flags, but leaves the timers and ActionDelay untouched.
    /// </summary>
    public void HaltActions()
    {
        if (_irisAnimator != null)
        {
            _irisAnimator.Reset();
        }
        _anim.Reset();
        ChargeParticles.IsAttacking = false;
        _attacking.Value = false;
    }

    public void OnProjectileCreated(GameObject projectile)
    {
        _projectiles.Add(projectile);
    }

    private void onProjectileDestroyed(GameObject projectile)
    {
        // Also prunes null entries, which is how Unity objects that were already destroyed
        // compare.
        _projectiles.RemoveAll(p => { return p == null || p == projectile; });
    }

    protected override void BecomeAware()
    {
        // shouldn't wake up
    }

    protected override bool CanAct()
    {
        // Acts only when not hurt, not mid-attack, not frozen, alive, and allowed by the base
        // checks.
        return !_hurt.Value && !_attacking.Value && !_frozenTimer.IsRunning && _npcid.life > 0 && base.CanAct();
    }

    public bool Attacking()
    {
        return _attacking.Value;
    }

    protected override void UpdateActionDelay()
    {
        // The countdown holds during an attack or a freeze, so the next action waits for
        // OnAttackComplete or the unfreeze.
        if (!_attacking.Value && !_frozenTimer.IsRunning && UpdatesOwnActionDelay)
        {
            base.UpdateActionDelay();
        }
    }

    protected override void ChooseAction()
    {
        // Priority: stream attack, then core watch (requires shots enabled), then passive shot,
        // otherwise EMPTY.
        if (_streamAttackEnabled)
        {
            _actionChoice = (int)CoreAction.StreamAttack;
        }
        else if (_shotsEnabled && _coreWatchEnabled)
        {
            _actionChoice = (int)CoreAction.CoreWatchShot;
        }
        else if (_shotsEnabled)
        {
            _actionChoice = (int)CoreAction.PassiveShot;
        }
        else
        {
            _actionChoice = (int)CoreAction.EMPTY;
        }
    }

    protected override void FixedUpdate()
    {
        // Before activation, base.FixedUpdate is skipped, so no action is chosen or run.
        if (!_activationTimer.Completed)
        {
            _activationTimer.update();
            return;
        }

        _frozenTimer.update();
        _enableCoreTimer.update();
        // Here the particles can only be switched off, once the attack ends or a freeze starts.
        if (ChargeParticles.IsAttacking)
        {
            ChargeParticles.IsAttacking = _attacking.Value && !_frozenTimer.IsRunning;
        }
        // A freeze pauses the core-watch duration and the iris tracking.
        if (!_frozenTimer.IsRunning)
        {
            _coreDurationTimer.update();
            if (_npcid.life > 0)
            {
                lookAtPlayer();
            }
        }

        base.FixedUpdate();

        // Shake updates run only during the final UnfreezeShakeTime seconds of a freeze.
        if (_frozenTimer.IsRunning && OnShakeUpdate != null && _frozenTimer.TimeRemaining <= UnfreezeShakeTime)
        {
            OnShakeUpdate.Invoke();
        }
    }

    protected override void ResetStun()
    {
        base.ResetStun();
        _hurt.Value = false;
    }

    /// <summary>
    /// Death clears the attack state, hides the iris, ends any freeze so invulnerability is lifted,
    /// and disables the colliders.
    /// </summary>
    protected override void ApplyDeath()
    {
        base.ApplyDeath();
        resetState();
        _anim.Play(DeathAnim);
        if (Iris != null)
        {
            Iris.gameObject.SetActive(false);
        }
        if (_frozenTimer.IsRunning)
        {
            unfreeze();
        }
        PhysicalCollider.enabled = false;
        TriggerCollider.enabled = false;
        if (AuraDetector != null)
        {
            AuraDetector.SetActive(true);
        }
        _activationTimer.resetAndStart();
        _activationTimer.Paused = true;
        // Disabling the component stops Unity from calling FixedUpdate on it.
        enabled = false;
    }

    private void waitAction()
    {
        ActionDelay = WaitDurationRange.RandomValue();
    }

    private void passiveShotAction()
    {
        shotActionHelper(PassiveShotAnimName, PassiveShotIntervalRange, PassiveShotLauncher);
    }

    private void coreWatchShotAction()
    {
        shotActionHelper(CoreWatchShotAnimName, CoreWatchShotIntervalRange, CoreWatchShotLauncher);
    }

    private void streamAttackAction()
    {
        shotActionHelper(StreamAttackShotAnimName, StreamAttackShotIntervalRange, StreamAttackShotLauncher);
    }

    /// <summary>
    /// The attack flag stays set until OnAttackComplete, HaltActions, a freeze or death clears it,
    /// and UpdateActionDelay holds meanwhile.
    /// </summary>
    private void shotActionHelper(string animName, Vector2 intervalRange, ProjectileLauncher launcher)
    {
        _attacking.Value = true;
        // The charge particle colour is taken from the launcher prefab's SpriteRenderer, so the
        // prefab needs one.
        ChargeParticles.ParticleColor = launcher.ProjectilePrefab.GetComponent<SpriteRenderer>().color;
        ChargeParticles.IsAttacking = true;
        if (_irisAnimator != null)
        {
            _irisAnimator.Play(animName);
        }
        else
        {
            _anim.Play(animName);
        }
        // The next action delay is picked from this action's interval range.
        ActionDelay = intervalRange.RandomValue();
    }

    public void OnPassiveShotFire()
    {
        // LookRotation with Vector3.back points the rotation's up axis along dir, so the z euler
        // angle is the 2D heading; e.g. dir (1,0) gives 270.
        Vector2 dir = PlayerReference.Transform.position - PassiveShotLauncher.transform.position;
        float angle = Quaternion.LookRotation(Vector3.back, dir).eulerAngles.z;
        PassiveShotLauncher.LaunchVolley(PassiveShotLauncher.transform.position, angle);
    }

    public void OnPassiveShot2Fire()
    {
        Vector2 dir = PlayerReference.Transform.position - PassiveShotLauncher2.transform.position;
        float angle = Quaternion.LookRotation(Vector3.back, dir).eulerAngles.z;
        PassiveShotLauncher2.LaunchVolley(PassiveShotLauncher2.transform.position, angle);
    }

    public void OnCoreWatchShotFire()
    {
        Vector2 dir = PlayerReference.Transform.position - CoreWatchShotLauncher.transform.position;
        float angle = Quaternion.LookRotation(Vector3.back, dir).eulerAngles.z;
        CoreWatchShotLauncher.LaunchVolley(CoreWatchShotLauncher.transform.position, angle);
    }

    public void OnCoreWatchShot2Fire()
    {
        Vector2 dir = PlayerReference.Transform.position - CoreWatchShotLauncher2.transform.position;
        float angle = Quaternion.LookRotation(Vector3.back, dir).eulerAngles.z;
        CoreWatchShotLauncher2.LaunchVolley(CoreWatchShotLauncher2.transform.position, angle);
    }

    public void OnStreamAttackShotFire()
    {
        Vector2 dir = PlayerReference.Transform.position - StreamAttackShotLauncher.transform.position;
        float angle = Quaternion.LookRotation(Vector3.back, dir).eulerAngles.z;
        StreamAttackShotLauncher.LaunchVolley(StreamAttackShotLauncher.transform.position, angle);
    }

    public void OnAttackComplete()
    {
        _attacking.Value = false;
    }

    public void OnStopChargeEffect()
    {
        ChargeParticles.IsAttacking = false;
    }

    private void OnStunStars()
    {
        // Stars are shown only while a stun time remains.
        if (_stunTimer > 0)
        {
            _hitStunVisualizer.ShowStunStars(_stunTimer);
        }
    }

    private void enableCoreWatch()
    {
        _coreWatchEnabled = true;
        // Starts counting the core-watch duration only now.
        _coreDurationTimer.Paused = false;
    }

    protected override bool AdditionalTriggerReactions(GameObject target)
    {
        // Contacts are ignored entirely before activation.
        if (!_activationTimer.Completed) { return false; }

        NPCID id = target.GetComponent<NPCID>();
        if (id != null && id.DamageAffinity == NPCID.Affinity.Light)
        {
            // A Light-affinity contact freezes the core, and the base reactions still run
            // afterwards.
            freeze();
        }

        return base.AdditionalTriggerReactions(target);
    }

    public override bool CanBeAttackedByTarget(GameObject target, float invincibility)
    {
        // Every hit check below is rejected until activation has completed.
        return _activationTimer.Completed && base.CanBeAttackedByTarget(target, invincibility);
    }

    public override bool CanBeHitByPip(GameObject target)
    {
        return _activationTimer.Completed && base.CanBeHitByPip(target);
    }

    public override bool CanBeHitByThrowable(Collision2D target, float invincibility)
    {
        return _activationTimer.Completed && base.CanBeHitByThrowable(target, invincibility);
    }

    public override bool CanBeHitByTrap(GameObject target, float invincibility)
    {
        return _activationTimer.Completed && base.CanBeHitByTrap(target, invincibility);
    }

    private void resetState()
    {
        _hurt.Value = false;
        _attacking.Value = false;
        ChargeParticles.IsAttacking = false;
    }

    private void lookAtPlayer()
    {
        if (Iris == null) { return; }
        Vector2 dir = PlayerReference.Transform.position - transform.position;
        // Offsets the iris toward the player in local space.
        Iris.SetLocalPosition2D((dir.normalized) * Mathf.Min(dir.magnitude * IrisDistPerPlayerDist, IrisMaxDist));
    }

    private void freeze()
    {
        // The close animation plays only when not already frozen, but the timer restarts each
        // time, so repeated Light hits extend the freeze.
        if (!_frozenTimer.IsRunning && !CloseAnim.IsEmpty())
        {
            _anim.Play(CloseAnim);
        }
        _frozenTimer.resetAndStart();
        // An attack in progress is interrupted and its visuals are reset.
        if (_attacking.Value)
        {
            _attacking.Value = false;
            ChargeParticles.IsAttacking = false;
            if (_irisAnimator != null)
            {
                _irisAnimator.Reset();
            }
        }
        Invulnerable = true;
        // Raises the delay to at least PostFreezeActionDelay; e.g. 0.3 becomes 1.0 with the
        // default, while 2.5 stays 2.5.
        if (ActionDelay < PostFreezeActionDelay)
        {
            ActionDelay = PostFreezeActionDelay;
        }
        if (OnFroze != null)
        {
            OnFroze.Invoke();
        }
    }

    private void unfreeze()
    {
        // Called by _frozenTimer or by ApplyDeath; lifts invulnerability and enforces the
        // post-freeze delay again.
        Invulnerable = false;
        if (ActionDelay < PostFreezeActionDelay)
        {
            ActionDelay = PostFreezeActionDelay;
        }
        // Reopens the core and stops the shake through OnResetShake.
        if (!OpenAnim.IsEmpty())
        {
            _anim.Play(OpenAnim);
        }
        if (OnResetShake != null)
        {
            OnResetShake.Invoke();
        }
    }
}
