/*
 * Drives a melee enemy that can rest as a puddle. It wakes when the player nears, walks toward
 * them, attacks within AttackDistance, and becomes a temporary platform when touched by light.
 * FixedUpdate advances _frozenTimer, asks the shake listener to update near the end of a freeze,
 * and switches into or out of the ATTACK state. The base class then runs the registered actions,
 * which CanAct blocks while frozen, attacking or waking. Stage methods such as OnAttackDeadly and
 * OnWakeupComplete are called by NPCImmortalAnimCallbacks and reshape the colliders and
 * _currentPlatformFrame, which freeze uses to size the platform.
 */
using UnityEngine;

public class NPCImmortalBrain : NPCBrain {
    public delegate void NPCImmortalDelegate();
    public bool PuddleWhenUnaware;
    public BoxCollider2D DamageCollider;
    public BoxCollider2D PlatformCollider;
    public BoxCollider2D AuraTriggerCollider;
    public Collider2D GroundCollider;
    public CapsuleCollider2D MainCollider;

    public bool CanAttack = true;
    public float AttackDistance = 2;
    public float MinXDistForMovement = 1;
    public float MovementSpeed = 2;
    public float MovementDeceleration = 0.8f;
    public float AttackCooldown = 1;
    public string AttackAnimName = "Attack";

    public float UnfreezeDelay = 2;
    public float UnfreezeShakeTime = 1;
    public float FrozenSaturationMult = 0.3f;
    public string PuddleAnimName = "immortal_asleep_anim";
    public float WakeUpDuration = 0.05f;

    public HitboxFrame StandardPlatformFrame;
    public HitboxFrame StartAttackPlatformFrame;
    public HitboxFrame PeakAttackPlatformFrame;
    public HitboxFrame PuddlePlatformFrame;
    public HitboxFrame MidAwakePlatformFrame;
    public HitboxFrame AuraTriggerAttackFrame;
    public HitboxFrame MainColliderMidPuddleFrame;
    public HitboxFrame MainColliderFullPuddleFrame;
    public Material UnsaturatedMaterial;

    /// <summary>
    /// Filled by NPCImmortalAnimCallbacks; each is null-checked before being called.
    /// </summary>
    public NPCImmortalDelegate ShakeUpdateCallback;
    public NPCImmortalDelegate ResetShakeCallback;
    public NPCImmortalDelegate BecameAwareCallback;
    public NPCImmortalDelegate FrozeCallback;

    private bool _attacking;
    private bool _wakingUp;
    private Timer _frozenTimer;
    /// <summary>
    /// The body shape at the current animation stage; freeze reads it to place PlatformCollider.
    /// </summary>
    private HitboxFrame _currentPlatformFrame;
    private Material _saturatedMaterial;
    private HitboxFrame _defaultAuraHitboxFrame;
    private HitboxFrame _mainColliderStandingFrame;
    private NPClookbelow _lookBelow;

    private const int ATTACK = 2;
    private const float ATTACK_DIST_BUFFER = 0.05f;
    private const float PLAYER_DIST_Y_MULT = 1.2f;
    private const string FROZEN_TAG = "frozen";
    private const string AWARE_ANIM_PARAM = "Aware";
    private const string WALKING_ANIM_PARAM = "Walking";

    protected override void Awake() {
        base.Awake();
        // Snapshots the inspector shapes so OnEnemyReset, OnAttackComplete and OnWakeupComplete
        // can restore them later.
        _defaultAuraHitboxFrame = new HitboxFrame();
        _defaultAuraHitboxFrame.Offset = AuraTriggerCollider.offset;
        _defaultAuraHitboxFrame.Size = AuraTriggerCollider.size;
        _mainColliderStandingFrame = new HitboxFrame();
        _mainColliderStandingFrame.Offset = MainCollider.offset;
        _mainColliderStandingFrame.Size = MainCollider.size;

        _frozenTimer = new Timer(UnfreezeDelay, false, false, unfreeze);
        // Kept so unfreeze can swap back from UnsaturatedMaterial.
        _saturatedMaterial = _spriteRenderer.sharedMaterial;
        _lookBelow = GetComponent<NPClookbelow>();

        // Starting as a puddle reuses OnSleepComplete to apply the puddle platform and collider
        // shapes.
        if (PuddleWhenUnaware) {
            OnSleepComplete();
        }
        else {
            _currentPlatformFrame = StandardPlatformFrame;
        }

        // ATTACK (2) is the same number passed for attemptAttackAction, and checkForWakeup treats
        // state 0 as the resting state.
        AddAction(emptyAction, 0, -1);
        AddAction(moveTowardPlayerAction, 1, -1);
        AddAction(attemptAttackAction, 2, -1);
    }

    protected override void Start() {
        base.Start();

        initializePuddleAnim();

        // ignore collisions with pip's aura (everything else seems to happen at runtime? for some reason?)
        if (PlayerReference.PipAlive) {
            var auraCollider = PlayerReference.PipScript.aura;

            PlatformCollider.gameObject.SetActive(true);
            Physics2D.IgnoreCollision(GroundCollider, auraCollider, true);
            Physics2D.IgnoreCollision(PlatformCollider, auraCollider, true);
            PlatformCollider.gameObject.SetActive(false);
        }
    }

    protected override void FixedUpdate() {
        _frozenTimer.update();
        // Shaking covers only the tail of a freeze. With UnfreezeDelay 2 and UnfreezeShakeTime 1,
        // it runs for the last second.
        if (_frozenTimer.IsRunning && ShakeUpdateCallback != null && _frozenTimer.TimeRemaining <= UnfreezeShakeTime) {
            ShakeUpdateCallback();
        }

        base.FixedUpdate();

        // In ATTACK, ShouldBeAware returns true once the player is farther than AttackDistance,
        // and BecomeAware then moves it out of the attack state.
        if (CurrentActionState == ATTACK) {
            if (ShouldBeAware()) {
                BecomeAware();
            }
        }
        else if (canStateChange()) {
            var playerDist = DistanceToPlayer();

            if (playerDist < AttackDistance && CanAttack) {
                // Must run before the assignment, because checkForWakeup checks for state 0 to
                // start a wake-up and fire BecameAwareCallback.
                checkForWakeup();
                CurrentActionState = ATTACK;
            }
        }
    }

    protected override bool ShouldBeAware() {
        // No state changes while attacking, frozen or waking.
        if (!canStateChange()) {
            return false;
        }

        if (CurrentActionState == ATTACK) {
            return DistanceToPlayer() > AttackDistance;
        }

        return base.ShouldBeAware();
    }

    protected override bool ShouldBeUnaware() {
        return canStateChange() && base.ShouldBeUnaware();
    }

    protected override void BecomeAware() {
        checkForWakeup();
        base.BecomeAware();
    }

    protected override void BecomeUnaware() {
        base.BecomeUnaware();
        if (PuddleWhenUnaware) {
            _anim.SetBool(AWARE_ANIM_PARAM, false);
            // Returning to the puddle sets a WakeUpDuration delay before the next action.
            ActionDelay = WakeUpDuration;
        }

        stopWalking();
    }

    private void moveTowardPlayerAction() {
        float xDif = PlayerReference.Transform.position.x - transform.position.x;

        // Moves only when the horizontal gap exceeds MinXDistForMovement. For example, player x 3,
        // enemy x 1 and the default 1 give xDif 2, so dir is 1.
        if (Mathf.Abs(xDif) > MinXDistForMovement) {
            var dir = xDif > 0 ? 1 : -1;
            _moveForward.dir = dir;

            if (!_lookBelow.Blocked && !_lookForward.Blocked) {
                _anim.SetBool(WALKING_ANIM_PARAM, true);
                // The walk speed itself is applied later by OnWalkStep; here only the direction,
                // animation and deceleration are set.
                _moveForward.deceleration = MovementDeceleration;
            }
        }

        // Re-decides movement every 0.05 s.
        ActionDelay = ATTACK_DIST_BUFFER;
    }

    private void attemptAttackAction() {
        // The guard keeps repeated calls from restarting an attack in progress. _attacking is
        // cleared only by OnAttackComplete or an enemy reset.
        if (!_attacking && !_wakingUp) {
            _attacking = true;
            _anim.SetBool(WALKING_ANIM_PARAM, false);

            var dir = (PlayerReference.Transform.position.x - transform.position.x) > 0 ? 1 : -1;
            _moveForward.dir = dir;
            // Faces the player and stands still for the swing.
            _moveForward.speed = 0;
            _moveForward.deceleration = 0;

            ActionDelay = AttackCooldown;
            _anim.Play(AttackAnimName);
            _currentPlatformFrame = StartAttackPlatformFrame;
        }
    }

    protected override bool CanAct() {
        return base.CanAct() && !_frozenTimer.IsRunning && !_attacking && !_wakingUp;
    }

    protected override void UpdateActionDelay() {
        // The delay is held while frozen or attacking but counts during a wake-up, so
        // WakeUpDuration can elapse.
        if (!_frozenTimer.IsRunning && !_attacking) {
            base.UpdateActionDelay();
        }
    }

    protected override bool AdditionalTriggerReactions(GameObject target) {
        var id = target.GetComponent<NPCID>();
        // Only light contact freezes, and each contact restarts the freeze.
        if (id != null && id.DamageAffinity == NPCID.Affinity.Light) {
            freeze();
        }

        return base.AdditionalTriggerReactions(target);
    }

    public override bool CanBeHitByTrap(GameObject target, float invincibility) {
        return !Invulnerable && base.CanBeHitByTrap(target, invincibility);
    }

    public override void OnAttacked(Collider2D target) {
        // Saves the flag, forces invulnerability while frozen, runs the base handling, then
        // restores the flag. This makes a frozen enemy immune without permanently changing
        // Invulnerable; the two overrides below follow the same pattern.
        var currentInvulnerable = Invulnerable;
        if (!currentInvulnerable && _frozenTimer.IsRunning) {
            Invulnerable = true;
        }
        base.OnAttacked(target);
        Invulnerable = currentInvulnerable;
    }

    public override void OnHitByTrap(GameObject trapObject) {
        var currentInvulnerable = Invulnerable;
        if (!currentInvulnerable && _frozenTimer.IsRunning) {
            Invulnerable = true;
        }
        base.OnHitByTrap(trapObject);
        Invulnerable = currentInvulnerable;
    }

    public override void HitByPip(GameObject target) {
        var currentInvulnerable = Invulnerable;
        if (!currentInvulnerable && _frozenTimer.IsRunning) {
            Invulnerable = true;
        }
        base.HitByPip(target);
        Invulnerable = currentInvulnerable;
    }

    public override void HitByThrowable(thrownitem throwable) {
        var currentInvulnerable = Invulnerable;
        // Throwables are always blocked, frozen or not.
        Invulnerable = true;
        base.HitByThrowable(throwable);
        Invulnerable = currentInvulnerable;
    }

    protected override void OnEnemyReset(EventNotifier.Event e) {
        _attacking = false;
        _wakingUp = false;
        // Clears the attack, wake-up and freeze state and restores the aura trigger's captured
        // shape before the base reset. The puddle or aware animation is replayed afterward.
        _frozenTimer.complete();
        _currentPlatformFrame = StandardPlatformFrame;

        AuraTriggerCollider.transform.SetLocalX(0);
        AuraTriggerCollider.offset = _defaultAuraHitboxFrame.Offset;
        AuraTriggerCollider.size = _defaultAuraHitboxFrame.Size;

        if (ResetShakeCallback != null) {
            ResetShakeCallback();
        }

        base.OnEnemyReset(e);
        initializePuddleAnim();
    }

    public void OnAttackDeadly() {
        var dmgLocalPos = DamageCollider.transform.localPosition;
        // Mirrors the damage collider to the facing side. For example, a local x of -0.6 with dir
        // 1 becomes 0.6.
        dmgLocalPos.x = Mathf.Abs(dmgLocalPos.x) * _moveForward.dir;
        DamageCollider.transform.SetLocalX(dmgLocalPos.x);
        DamageCollider.gameObject.SetActive(true);

        // The aura trigger follows the damage collider and takes the attack shape for the swing.
        AuraTriggerCollider.transform.SetLocalPosition2D(dmgLocalPos);
        AuraTriggerCollider.offset = AuraTriggerAttackFrame.Offset;
        AuraTriggerCollider.size = AuraTriggerAttackFrame.Size;
    }

    public void OnAttackPlatform() {
        _currentPlatformFrame = PeakAttackPlatformFrame;
    }

    public void OnAttackComplete() {
        // Undoes everything OnAttackDeadly and attemptAttackAction set up.
        _attacking = false;
        DamageCollider.gameObject.SetActive(false);
        _currentPlatformFrame = StandardPlatformFrame;

        AuraTriggerCollider.transform.SetLocalX(0);
        AuraTriggerCollider.offset = _defaultAuraHitboxFrame.Offset;
        AuraTriggerCollider.size = _defaultAuraHitboxFrame.Size;
    }

    public void OnMidPuddle() {
        _currentPlatformFrame = MidAwakePlatformFrame;
        MainCollider.offset = MainColliderMidPuddleFrame.Offset;
        MainCollider.size = MainColliderMidPuddleFrame.Size;

        // Layer 27 is applied only while invulnerable; OnWakeupComplete always sets layer 9.
        if (Invulnerable) {
            gameObject.layer = 27;
        }
    }

    public void OnWakeupComplete() {
        _currentPlatformFrame = StandardPlatformFrame;
        MainCollider.offset = _mainColliderStandingFrame.Offset;
        MainCollider.size = _mainColliderStandingFrame.Size;
        _wakingUp = false;
        gameObject.layer = 9;
    }

    public void OnSleepComplete() {
        _currentPlatformFrame = PuddlePlatformFrame;
        MainCollider.offset = MainColliderFullPuddleFrame.Offset;
        MainCollider.size = MainColliderFullPuddleFrame.Size;
    }

    public void OnWalkStep() {
        // Speed is applied only on step calls, and an edge or wall ahead stops the walk instead.
        if (!_lookBelow.Blocked && !_lookForward.Blocked) {
            _moveForward.speed = MovementSpeed;
        }
        else {
            stopWalking();
        }
    }

    protected override float DistanceToPlayer() {
        Vector2 playerDist = PlayerReference.Transform.position - transform.position;
        // Vertical separation counts 1.2 times as much. For example, dx 1 and dy 1.5 give sqrt(1 +
        // 1.8²) ≈ 2.06, which is outside the default AttackDistance of 2 although the plain
        // distance is about 1.80.
        playerDist.y *= PLAYER_DIST_Y_MULT;

        return playerDist.magnitude;
    }

    private void freeze() {
        _frozenTimer.resetAndStart();
        // Animation speed 0 holds the current pose, and the platform shape comes from whichever
        // stage last set _currentPlatformFrame.
        _anim.speed = 0;
        _moveForward.speed = 0;
        _moveForward.deceleration = 0;
        tag = FROZEN_TAG;
        DamageCollider.tag = FROZEN_TAG;

        // The x offset is mirrored by facing. For example, with dir -1 an offset of (0.3, 0.5)
        // becomes (-0.3, 0.5).
        PlatformCollider.offset = new Vector2(_moveForward.dir * _currentPlatformFrame.Offset.x, _currentPlatformFrame.Offset.y);
        PlatformCollider.size = _currentPlatformFrame.Size;
        PlatformCollider.gameObject.SetActive(true);
        _spriteRenderer.sharedMaterial = UnsaturatedMaterial;
        if (FrozeCallback != null) {
            FrozeCallback();
        }
    }

    private void unfreeze() {
        // Movement speed stays 0 after unfreezing until OnWalkStep sets it again.
        _anim.speed = 1;
        tag = "deadly";
        DamageCollider.tag = "deadly";
        PlatformCollider.gameObject.SetActive(false);
        _spriteRenderer.sharedMaterial = _saturatedMaterial;

        if (ResetShakeCallback != null) {
            ResetShakeCallback();
        }
    }

    private void stopWalking() {
        _anim.SetBool(WALKING_ANIM_PARAM, false);
        _moveForward.speed = 0;
        _moveForward.deceleration = 0;
    }

    private void checkForWakeup() {
        if (PuddleWhenUnaware) {
            // Only a wake-up from state 0 marks _wakingUp and delays actions.
            if (CurrentActionState == 0) {
                _wakingUp = true;
                ActionDelay = WakeUpDuration;
            }
            _anim.SetBool(AWARE_ANIM_PARAM, true);
        }

        // Fires only when leaving state 0, so the aware sound plays once per wake from rest.
        if (CurrentActionState == 0 && BecameAwareCallback != null) {
            BecameAwareCallback();
        }
    }

    private bool canStateChange() {
        return !_attacking && !_frozenTimer.IsRunning && !_wakingUp;
    }

    private void initializePuddleAnim() {
        // A puddle starts on the puddle animation; otherwise it goes straight to the aware pose.
        if (PuddleWhenUnaware) {
            _anim.Play(PuddleAnimName);
        }
        else {
            _anim.SetBool(AWARE_ANIM_PARAM, true);
        }
    }
}
