/*
 * Runs a two-form enemy: it starts as a slow blob and turns into a hero-shaped fighter once the
 * player comes within DistanceForTransformation. Awake registers one set of actions per form, and
 * ChooseAction picks among them by form, player distance and attack cooldown. Animation events
 * then drive the rest: the transform end, the stab arm's extend and retract, the whip hitbox
 * frames, and jump take-off. FixedUpdate animates the arm through the flags those events set.
 * resetState and OnEnemyReset are the shared exits that clear attack state and restore blob
 * colliders and stun animations.
 */
using System.Collections;
using UnityEngine;

public class NPCDoppelgangerBrain : NPCBrain
{
    public Vector2 YDiffRangeForStab;

    public Vector2 YDiffRangeForWhip;

    /// <summary>
    /// Min and max seconds for the attack cooldown. A new random value in this range is drawn each
    /// time an attack finishes.
    /// </summary>
    public Vector2 AttackCooldownRange;

    public Transform StabArmStartPos;

    public Transform StabArm;

    public GameObject StabArmCloseCollider;

    public SpriteRenderer StabArmCap;

    public Easing.Flow ArmStretchEaseFlow;

    public Easing.Function ArmStretchEaseFunction;

    public HitboxFrame[] WhipHitboxes;

    public BoxCollider2D WhipDamager;

    public HitboxFrame HeroPhysicalHitbox;

    public HitboxFrame HeroTriggerHitbox;

    public HitboxFrame HeroGroundHitbox;

    public CapsuleCollider2D PhysicalCollider;

    public CapsuleCollider2D TriggerCollider;

    public BoxCollider2D GroundCollider;

    public AudioClip blobland;

    public AudioClip blobjump;

    public AudioClip blobjump2;

    public AudioClip blobtransform;

    public AudioClip doppelstab_start;

    public AudioClip doppelstab_end;

    public AudioClip doppelwhip;

    public AudioClip doppelwhiphit;

    public FadeEffect FadeEffect3;

    public FadeEffect FadeEffect4;

    public bool CanJump = true;

    public float BlobMovementSpeed = 1.75f;

    public float BlobBackupSpeed = 1.5f;

    public float HeroMovementSpeed = 4f;

    public float HeroBackupSpeed = 2f;

    public float DistanceForTransformation = 4.5f;

    public float HeroTargetDistance = 3f;

    public float HeroBackUpDistance = 1.8f;

    public float XDistanceForStab = 3.5f;

    public float XDistanceForWhip = 3.5f;

    public float ArmExtendDuration = 0.3f;

    public float ArmReturnDuration = 0.5f;

    public float ArmStayExtendedDuration = 0.25f;

    public float ArmStretchTargetLength = 3.5f;

    public float ChanceToJump = 0.5f;

    public string BlobJumpAnimName = "blob_jump_anim";

    public string HeroJumpAnimName = "hero_jump_anim";

    public string HeroHurtAnimName = "doppel_hurt_anim";

    public string TransformAnimName = "doppel_transform_anim";

    public string StabAnimName = "doppel_stab_anim";

    public string WhipAnimName = "doppel_whip_anim";

    private AudioSource _audioSource;

    private bool _attacking;

    /// <summary>
    /// Both flags stop UpdateActionDelay from running while an attack or transformation animation
    /// plays. resetState, OnAttackComplete and OnTransformationComplete clear them.
    /// </summary>
    private bool _transforming;

    private Timer _attackCooldown;

    /// <summary>
    /// Probability of picking stab when both stab and whip are in range. ChooseAction lowers it
    /// after a stab and raises it after a whip, so the two attacks tend to alternate.
    /// </summary>
    private float _stabFavor;

    /// <summary>
    /// Blob-form stun animation names saved in Awake, because enterHeroForm overwrites the
    /// inherited ones and OnEnemyReset must put them back.
    /// </summary>
    private string _blobStunAnimName;

    private string _blobTrapStunAnimName;

    private string _blobPipStunAnimName;

    private Easing.EasingDelegate _armEasingDelegate;

    private AnimParams.Bool _extendingArm;

    private AnimParams.Bool _retractingArm;

    private AnimParams.Float _animSpeed;

    /// <summary>
    /// Elapsed seconds in the current arm phase. It is zeroed at both extend and retract start, so
    /// one field serves both phases.
    /// </summary>
    private float _extendingArmT;

    /// <summary>
    /// Arm reach for the current stab: the raycast hit distance, or ArmStretchTargetLength if
    /// nothing was hit.
    /// </summary>
    private float _targetArmLength;

    private float _armStretchDuration;

    /// <summary>
    /// Blob collider shapes captured from the live colliders in Awake, so OnEnemyReset can restore
    /// them after hero form replaced them.
    /// </summary>
    private HitboxFrame _blobPhysicalHitbox;

    private HitboxFrame _blobTriggerHitbox;

    private HitboxFrame _blobGroundHitbox;

    private NPClookbelow _lookBelow;

    private bool _preparingJump;

    private bool _onjumper;

    /// <summary>
    /// Jump direction taken from the last jumper touched. Zero means jumpAction picks a random
    /// side, and OnJump sets it back to zero.
    /// </summary>
    private int _storedjumpdir;

    private const string HURT = "hurt";

    private const string RETRACT_PARAM = "retracting";

    private const string EXTENDING_PARAM = "extending";

    private const string ANIM_SPEED_PARAM = "anim_speed";

    private float _jumpspeed = 8f;

    private float _jumppower = 15f;

    /// <summary>
    /// Last action id for which the lookBelow check was recalculated. -1 forces a recalculation on
    /// the next movement action.
    /// </summary>
    private int _prevActionChoice = -1;

    private const float INITIAL_STAB_FAVOR = 0.85f;

    private const float STAB_FAVOR_INCREASE = 0.3f;

    private const float STAB_FAVOR_DECREASE = 0.2f;

    private const float HERO_MOVE_FORWARD_FAVOR = 0.925f;

    private const float HERO_SLOW_FAVOR = 0.055f;

    /// <summary>
    /// Form ids stored in CurrentActionState, and action ids stored in _actionChoice. The code
    /// writes the same values as literals.
    /// </summary>
    private const int BLOB_FORM = 1;

    private const int HERO_FORM = 2;

    private const int JUMP = 1;

    private const int HERO_MOVE = 2;

    private const int HERO_SLOW = 3;

    private const int HERO_GO_BACK = 4;

    private const int HERO_STAB = 5;

    private const int HERO_WHIP = 6;

    protected override void Awake()
    {
        base.Awake();
        _audioSource = GetComponent<AudioSource>();
        _lookBelow = GetComponent<NPClookbelow>();
        // The timer is created and then completed at once, so the first attack is available as
        // soon as the hero form is reached.
        _attackCooldown = new Timer(Random.Range(AttackCooldownRange.x, AttackCooldownRange.y), loops: false, startsImmediately: true);
        _attackCooldown.complete();
        _stabFavor = 0.85f;
        _blobStunAnimName = StunAnimName;
        _blobTrapStunAnimName = TrapStunAnimName;
        _blobPipStunAnimName = PipStunAnimName;
        _armEasingDelegate = Easing.GetFunction(ArmStretchEaseFunction, ArmStretchEaseFlow);
        _extendingArm = new AnimParams.Bool(_anim, "extending");
        _retractingArm = new AnimParams.Bool(_anim, "retracting");
        _animSpeed = new AnimParams.Float(_anim, "anim_speed");
        // Must run before any form change, since it records the blob-shaped colliders as set up on
        // the prefab.
        _blobPhysicalHitbox.GatherHitboxData(PhysicalCollider);
        _blobTriggerHitbox.GatherHitboxData(TriggerCollider);
        _blobGroundHitbox.GatherHitboxData(GroundCollider);
        // Registered under state 1 (blob): a jump plus three copies of move-toward-player and one
        // slow-down. The repeats make moving more likely than slowing if the random pick is
        // uniform.
        AddAction(jumpAction, 1, 1);
        AddAction(blobMoveToPlayerAction, 1, -1);
        AddAction(blobMoveToPlayerAction, 1, -1);
        AddAction(blobMoveToPlayerAction, 1, -1);
        AddAction(blobSlowDownAction, 1, -1);
        // Registered under state 2 (hero) with ids 1 to 6, matching the values ChooseAction
        // assigns to _actionChoice.
        AddAction(jumpAction, 2, 1);
        AddAction(heroMoveAction, 2, 2);
        AddAction(heroSlowDownAction, 2, 3);
        AddAction(heroMoveAwayAction, 2, 4);
        AddAction(heroStabAttackAction, 2, 5);
        AddAction(heroWhipAttackAction, 2, 6);
    }

    protected override void BecomeAware()
    {
        base.BecomeAware();
        _moveForward.deceleration = 0.25f;
        _spriteRenderer.flipX = false;
        // In blob form, facing is set only through _moveForward.dir. enterHeroForm turns canflip
        // back on and lets faceDir flip the sprite.
        _lookForward.canflip = false;
    }

    /*
	 *	Begin Doppelganger player form actions.
	 */

    private void enterHeroForm()
    {
        // Runs once per life: FixedUpdate only calls this while the state is 1, and the state is
        // set to 2 here until OnEnemyReset.
        CurrentActionState = 2;

        StunAnimName = HeroHurtAnimName;
        TrapStunAnimName = HeroHurtAnimName;
        PipStunAnimName = HeroHurtAnimName;

        PhysicalCollider.direction = CapsuleDirection2D.Vertical;
        TriggerCollider.direction = CapsuleDirection2D.Vertical;

        PhysicalCollider.ApplyHitboxData(HeroPhysicalHitbox);
        TriggerCollider.ApplyHitboxData(HeroTriggerHitbox);
        GroundCollider.ApplyHitboxData(HeroGroundHitbox);

        // Blocks action selection until the transform animation calls OnTransformationComplete.
        _transforming = true;
        _moveForward.deceleration = 0.25f;
        _anim.Play(TransformAnimName);

        _lookForward.canflip = true;
    }

    protected override void UpdateActionDelay()
    {
        if (!_attacking && !_transforming)
        {
            base.UpdateActionDelay();
        }
    }

    protected override void ChooseAction()
    {
        // Standing on a jumper takes priority over every other choice in both forms, with
        // probability ChanceToJump per decision.
        if (CanJump && _onjumper && Random.value < ChanceToJump)
        {
            _actionChoice = 1;
        }
        else if (CurrentActionState == 2)
        {
            Vector2 playerPos = PlayerReference.Transform.position;
            Vector2 selfPos = base.transform.position;
            float xDistance = Mathf.Abs(playerPos.x - selfPos.x);
            float yDiff = playerPos.y - selfPos.y;
            // Defaults to move-toward-player (2). The branches below override it with an attack,
            // slow (3) or back-up (4).
            _actionChoice = 2;
            if (_attackCooldown.Completed && xDistance < XDistanceForStab && yDiff >= YDiffRangeForStab.x && yDiff <= YDiffRangeForStab.y)
            {
                bool canWhip = xDistance < XDistanceForWhip && yDiff >= YDiffRangeForWhip.x && yDiff <= YDiffRangeForWhip.y;
                if (canWhip)
                {
                    // Example: with _stabFavor at 0.85, a stab is chosen 85% of the time. After a
                    // stab the favor becomes 0.65; after a whip it becomes 1.15, which guarantees
                    // the next stab.
                    _actionChoice = (Random.value < _stabFavor) ? 5 : 6;
                }
                else
                {
                    _actionChoice = 5;
                }
            }
            else if (_attackCooldown.Completed && xDistance < XDistanceForWhip && yDiff >= YDiffRangeForWhip.x && yDiff <= YDiffRangeForWhip.y)
            {
                _actionChoice = 6;
            }

            if (_actionChoice != 2)
            {
                // Applies after every attack pick, including a stab chosen only because whip was
                // out of range. The clamp stops the value going negative.
                _stabFavor = Mathf.Clamp(_stabFavor + ((_actionChoice == 5) ? (-0.2f) : 0.3f), 0f, 100f);
            }
            else if (_lookForward.Blocked || _lookBelow.Blocked)
            {
                // When blocked ahead or below, the hero never moves forward. 0.075 is 1 - 0.925,
                // so slow is chosen with chance 0.055 / 0.075, about 73%, and back-up otherwise.
                _actionChoice = (Random.value * 0.07499999f <= 0.055f) ? 3 : 4;
            }
            else
            {
                float value = Random.value;
                if (value > 0.925f)
                {
                    // Above 0.925: values up to 0.98 (5.5%) slow down and values above 0.98 (2%)
                    // back up. Otherwise the choice depends on distance.
                    _actionChoice = ((value > 0.98f) ? 4 : 3);
                }
                else if (xDistance < HeroTargetDistance)
                {
                    // Within HeroTargetDistance (3): closer than HeroBackUpDistance (1.8) backs
                    // up, and 1.8 up to 3 slows down. Farther than 3 keeps the move choice.
                    _actionChoice = ((!(xDistance < HeroBackUpDistance)) ? 3 : 4);
                }
            }
        }
        else if (CurrentActionState == 1)
        {
            ChooseRandomAction(2);
        }
    }

    protected override void FixedUpdate()
    {
        // The cooldown ticks before the base update and before the death check, so it keeps
        // counting even after life reaches zero.
        _attackCooldown.update();
        base.FixedUpdate();
        if (_npcid.life <= 0)
        {
            return;
        }

        if (CurrentActionState == 1)
        {
            if (DistanceToPlayer() < DistanceForTransformation)
            {
                enterHeroForm();
            }
        }
        else if (CurrentActionState == 2)
        {
            // Walk animation speed follows actual speed. Example: FinalSpeed 3 divided by 3.9
            // gives about 0.77; anything under 2.73 is held at 0.7 and anything at or above 3.9 at
            // 1.
            _animSpeed.Value = Mathf.Clamp(_moveForward.FinalSpeed / (HeroMovementSpeed - 0.1f), 0.7f, 1f);
            if (_extendingArm.Value)
            {
                _extendingArmT += Time.fixedDeltaTime;
                // The arm eases out over _armStretchDuration, then holds for
                // ArmStayExtendedDuration before retracting.
                if (_extendingArmT >= _armStretchDuration + ArmStayExtendedDuration)
                {
                    _extendingArm.Value = false;
                    OnBeginRetractArm();
                }
                else
                {
                    setArmLength(_armEasingDelegate(_extendingArmT, 0f, _targetArmLength, _armStretchDuration));
                }
            }
            else if (_retractingArm.Value)
            {
                _extendingArmT += Time.fixedDeltaTime;
                if (_extendingArmT >= _armStretchDuration)
                {
                    _retractingArm.Value = false;
                }
                else
                {
                    // Eases from _targetArmLength down by the same amount, ending at length 0 when
                    // t reaches _armStretchDuration.
                    setArmLength(_armEasingDelegate(_extendingArmT, _targetArmLength, 0f - _targetArmLength, _armStretchDuration));
                }
            }
        }

        // _preparingJump keeps the jump state from being cleared during the wind-up before OnJump
        // lifts the body off the ground.
        if (!_preparingJump && _moveForward.grounded && _npcid.state == State.jump)
        {
            _npcid.state = State.normal;
        }
    }

    protected override void OnEnemyReset(EventNotifier.Event e)
    {
        base.OnEnemyReset(e);
        // Restores everything that hero form or attacks changed, so a respawned enemy starts as a
        // blob with a ready attack.
        _stabFavor = 0.85f;
        _attackCooldown.complete();

        StunAnimName = _blobStunAnimName;
        TrapStunAnimName = _blobTrapStunAnimName;
        PipStunAnimName = _blobPipStunAnimName;

        // Forces checkLookBelowAgainstSpeed to recalculate on the first movement action after the
        // reset.
        _prevActionChoice = -1;

        PhysicalCollider.direction = CapsuleDirection2D.Horizontal;
        TriggerCollider.direction = CapsuleDirection2D.Horizontal;

        PhysicalCollider.ApplyHitboxData(_blobPhysicalHitbox);
        TriggerCollider.ApplyHitboxData(_blobTriggerHitbox);
        GroundCollider.ApplyHitboxData(_blobGroundHitbox);

        resetState();
    }

    protected override void ResetStun()
    {
        base.ResetStun();
        _anim.SetBool("hurt", value: false);
    }

    private void blobMoveToPlayerAction()
    {
        faceTowardPlayer();
        setBlobMovement(BlobMovementSpeed);
        // After setting speed, a blocked lookBelow cancels it by setting speed to 0.
        checkLookBelowAgainstSpeed();
    }

    private void blobSlowDownAction()
    {
        _moveForward.deceleration = 0.96f;
        ActionDelay = Random.Range(0.2f, 0.6f);
    }

    private void blobMoveAwayAction()
    {
        faceTowardPlayer(-1);
        setBlobMovement(BlobBackupSpeed);
        checkLookBelowAgainstSpeed();
    }

    private void heroMoveAction()
    {
        faceTowardPlayer();
        _moveForward.speed = HeroMovementSpeed;
        checkLookBelowAgainstSpeed();
        _moveForward.deceleration = 0.99f;
        ActionDelay = 0.2f;
    }

    private void heroSlowDownAction()
    {
        _moveForward.deceleration = 0.85f;
        ActionDelay = Random.Range(0.6f, 0.95f);
    }

    private void heroMoveAwayAction()
    {
        faceTowardPlayer();
        // The hero faces the player but moves with negative speed, so it backs away while still
        // facing forward. ignoreCheck forces a fresh lookBelow calculation each time.
        _moveForward.speed = 0f - HeroBackupSpeed;
        checkLookBelowAgainstSpeed(ignoreCheck: true);
        // Deceleration is drawn from 0.97 to 0.99.
        _moveForward.deceleration = 1f - Random.Range(0.01f, 0.03f);
        ActionDelay = Random.Range(0.3f, 0.7f);
    }

    private void heroStabAttackAction()
    {
        faceTowardPlayer();
        _moveForward.deceleration = 0.6f;
        // Stays set until the animation calls OnAttackComplete, or a hurt reaction calls
        // resetState.
        _attacking = true;
        _anim.Play(StabAnimName);
        ActionDelay = 0.5f;
    }

    private void heroWhipAttackAction()
    {
        faceTowardPlayer();
        _moveForward.deceleration = 0.6f;
        _attacking = true;
        _anim.Play(WhipAnimName);
        ActionDelay = 0.5f;
    }

    private void jumpAction()
    {
        // Cleared here so ChooseAction doesn't queue a second jump from the same jumper.
        _onjumper = false;
        _preparingJump = true;
        _lookForward.countbouncewall = 0f;
        string stateName = ((CurrentActionState != 2) ? BlobJumpAnimName : HeroJumpAnimName);
        _anim.Play(stateName);
        // The body stands still during the wind-up. OnJump, called later, applies the real speed
        // and upward velocity.
        _moveForward.speed = 0f;
        _moveForward.deceleration = 0.1f;
        // Random.Range(0, 2) returns 0 or 1, so the random case gives -1 or 1. A direction stored
        // from a jumper takes precedence.
        _moveForward.dir = ((_storedjumpdir == 0) ? ((Random.Range(0, 2) * 2) - 1) : _storedjumpdir);
        _audioSource.pitch = 0.95f + Random.Range(0f, 0.3f);
        _audioSource.PlayOneShot((Random.Range(0, 2) == 0) ? blobjump : blobjump2, 0.3f * AudioSfxController.GetSfxVolume());
        ActionDelay = 1f;
    }

    // End Doppelganger player form behavours 

    /*
	 *	Begin Doppelganger animation callbacks 
	 */

    private void OnTransformationComplete()
    {
        _transforming = false;
    }

    private void OnAttackComplete()
    {
        resetState();
        // A fresh random cooldown is drawn for each attack, so the spacing between attacks varies.
        _attackCooldown.reset(Random.Range(AttackCooldownRange.x, AttackCooldownRange.y));
        _attackCooldown.start();
    }

    private void OnBeginExtendArm()
    {
        _extendingArm.Value = true;
        _retractingArm.Value = false;
        _extendingArmT = 0f;
        // Mirrors the arm's anchor to the side the body faces before measuring the path.
        StabArmStartPos.SetLocalX(_moveForward.dir * Mathf.Abs(StabArmStartPos.localPosition.x));
        RaycastHit2D hit = Physics2D.Raycast(StabArmStartPos.transform.position, new Vector2(_moveForward.dir, 0f), ArmStretchTargetLength, (int)HitBlocker);
        _targetArmLength = ((!(hit.collider != null)) ? ArmStretchTargetLength : (float.IsNaN(hit.distance) ? 0f : hit.distance));
        _armStretchDuration = ArmExtendDuration * (_targetArmLength / ArmStretchTargetLength);
        StabArm.gameObject.SetActive(value: true);
        StabArmCloseCollider.SetActive(value: true);
        StabArmCap.enabled = true;
        StabArmCap.flipX = _moveForward.dir == -1;
        setArmLength(0f);
    }

    private void OnBeginRetractArm()
    {
        _extendingArm.Value = false;
        _retractingArm.Value = true;
        _extendingArmT = 0f;
        // The return time is scaled by the same fraction as the extension, so a shorter stab also
        // retracts faster.
        _armStretchDuration = ArmReturnDuration * (_targetArmLength / ArmStretchTargetLength);
        StabArm.gameObject.SetActive(value: true);
        StabArmCloseCollider.SetActive(value: true);
        StabArmStartPos.SetLocalX(_moveForward.dir * Mathf.Abs(StabArmStartPos.localPosition.x));
        setArmLength(_targetArmLength);
    }

    private void OnRemoveArmCap()
    {
    }

    private void OnWhipHitbox1()
    {
        // The first whip frame turns the damager on. Later frames only reshape it, and
        // DisableWhipHitbox or resetState turns it off.
        WhipDamager.gameObject.SetActive(value: true);
        useWhipHitbox(0);
    }

    private void OnWhipHitbox2()
    {
        useWhipHitbox(1);
    }

    private void OnWhipHitbox3()
    {
        useWhipHitbox(2);
    }

    private void OnWhipHitbox4()
    {
        useWhipHitbox(3);
    }

    private void OnWhipHitbox5()
    {
        useWhipHitbox(4);
    }

    private void DisableWhipHitbox()
    {
        WhipDamager.gameObject.SetActive(value: false);
    }

    // End Doppelganger animation callbacks

    /*
	 *	Begin behavior callbacks
	 */

    private void OnJump()
    {
        _preparingJump = false;
        ActionDelay = 1f;
        // Lifts the body 0.05 above the surface and clears grounded, so the grounded check in
        // FixedUpdate doesn't immediately end the jump state.
        base.transform.SetY(base.transform.position.y + 0.05f);
        _moveForward.grounded = false;
        _moveForward.speed = _jumpspeed;
        _moveForward.deceleration = 0.99f;
        _npcid.state = State.jump;
        _moveForward.rigi.velocity = new Vector2(0f, _jumppower);
        // Puts back the default speed, power and random direction, so a jumper's values apply to
        // one jump only.
        _jumpspeed = 8f;
        _jumppower = 15f;
        _storedjumpdir = 0;
    }

    private void OnLandsound()
    {
        _audioSource.pitch = 0.96f + Random.Range(0f, 0.1f);
        _audioSource.PlayOneShot(blobland, Random.Range(BURN_INTERVAL, 1.1f) * AudioSfxController.GetSfxVolume());
    }

    private void OnLandDecel()
    {
        _moveForward.deceleration = 0.85f;
    }

    protected override void HandleAttacked(Collider2D target, HeroAttackInterface heroAttack)
    {
        base.HandleAttacked(target, heroAttack);
        if (CurrentActionState != 2)
        {
            spawnExtraHitEffect();
        }
    }

    protected override void OnHurtThresholdBroken(Collider2D target, HeroAttackInterface heroAttack)
    {
        base.OnHurtThresholdBroken(target, heroAttack);
        // Only the hero form gets the hurt animation and attack cancel from hurt-threshold hits.
        // Shockwave, trap and pip hits below apply them in either form.
        if (!Invulnerable && CurrentActionState == 2)
        {
            _anim.SetBool("hurt", value: true);
            resetState();
        }
    }

    protected override void OnHitByShockwave(int damage)
    {
        base.OnHitByShockwave(damage);
        if (!Invulnerable)
        {
            _anim.SetBool("hurt", value: true);
            resetState();
        }
    }

    public override void OnHitByTrap(GameObject trapObject)
    {
        base.OnHitByTrap(trapObject);
        if (!Invulnerable)
        {
            _anim.SetBool("hurt", value: true);
            resetState();
        }

        NPCID trapNpc = trapObject.GetComponent<NPCID>();
        if (trapNpc.explosion_power != 0)
        {
            Vector3 location = new Vector3(trapObject.transform.position.x, trapObject.transform.position.y - 1.8f, 0f);
            // The explosion origin sits 1.8 below the trap's position, and its power is scaled by
            // 100.
            AddExplosionForce(_moveForward.rigi, trapNpc.explosion_power * 100, location, trapNpc.explosion_radius);
        }
        _moveForward.rigi.velocity = new Vector2(0f, _moveForward.rigi.velocity.y);
        // dir points toward the trap (1 when the trap is to the right or level), and the negative
        // speed then pushes the body away from it.
        _moveForward.dir = ((!(trapObject.transform.position.x < base.transform.position.x)) ? 1 : (-1));
        _moveForward.speed = -3f * trapNpc.pushmultiplier;
        if (CurrentActionState != 2)
        {
            spawnExtraHitEffect();
        }
    }

    public override void HitByPip(GameObject target)
    {
        base.HitByPip(target);
        if (!Invulnerable)
        {
            _anim.SetBool("hurt", value: true);
            _moveForward.deceleration = BURN_INTERVAL;
            resetState();
        }

        if (CurrentActionState != 2)
        {
            // In blob form, knockback direction comes from the pip's sprite facing: 1 when not
            // flipped, -1 when flipped.
            _moveForward.dir = ((!target.GetComponentInChildren<SpriteRenderer>().flipX) ? 1 : (-1));
        }
    }

    public override void HitByThrowable(thrownitem throwable)
    {
        base.HitByThrowable(throwable);
        // Negative speed moves against the current facing, scaled by the throwable's push power.
        _moveForward.speed = throwable.PushPower * -2.5f;
        _moveForward.deceleration = 0.85f;
        if (CurrentActionState != 2)
        {
            spawnExtraHitEffect();
        }
    }

    protected override bool AdditionalTriggerReactions(GameObject target)
    {
        // Only a grounded body that isn't already winding up takes a jumper's settings, and only
        // for jumpers marked as affecting the blob.
        if (CanJump && target.tag == "jumper" && !_preparingJump && target.GetComponent<monsteraction>().affectsblob && _moveForward.grounded)
        {
            _onjumper = true;
            monsteraction jumper = target.GetComponent<monsteraction>();
            _jumpspeed = jumper.jumpspeed;
            _jumppower = jumper.jumppower;
            _storedjumpdir = jumper.jump_direction;
            // Jumpers with mustjump launch at once unless a stun is running. Others only make
            // ChooseAction likely to pick a jump.
            if (jumper.mustjump && _stunTimer <= 0f)
            {
                jumpAction();
            }
        }

        return base.AdditionalTriggerReactions(target);
    }

    private void OnTriggerExit2D(Collider2D target)
    {
        if (target.gameObject.tag == "jumper")
        {
            _onjumper = false;
        }
    }

    /// <summary>
    /// The shared cancel path used by attack completion, hurt reactions and enemy reset. It hides
    /// arm and whip objects, stops arm animation, and clears the flags that block action selection.
    /// </summary>
    private void resetState()
    {
        WhipDamager.gameObject.SetActive(value: false);
        StabArm.gameObject.SetActive(value: false);
        StabArmCloseCollider.SetActive(value: false);
        StabArmCap.enabled = false;
        _extendingArm.Value = false;
        _retractingArm.Value = false;
        _attacking = false;
        _transforming = false;
        _preparingJump = false;
    }

    private void setArmLength(float length)
    {
        if (float.IsNaN(length))
        {
            length = 0.0f;
        }

        // The arm sprite is centred halfway along its length and scaled by length × 20. The cap
        // sits at the tip. Example: facing right with start x 0.5 and length 2, the arm centre is
        // 1.5, scale 40, and the cap is at 2.5.
        StabArm.SetLocalX(StabArmStartPos.localPosition.x + _moveForward.dir * length * 0.5f);
        StabArmCloseCollider.transform.SetLocalX(Mathf.Abs(StabArmCloseCollider.transform.localPosition.x) * _moveForward.dir);
        StabArm.SetScaleX(length * 20.0f);
        StabArmCap.transform.SetLocalX(StabArmStartPos.localPosition.x + _moveForward.dir * length);
    }

    private void useWhipHitbox(int i)
    {
        Vector2 offset = WhipHitboxes[i].Offset;
        // Hitbox offsets are authored for facing right, so the x offset is negated when facing
        // left.
        offset.x *= _moveForward.dir;
        WhipDamager.offset = offset;
        WhipDamager.size = WhipHitboxes[i].Size;
    }

    private void setBlobMovement(float speed)
    {
        _moveForward.speed = speed;
        // Deceleration is drawn from 0.96 to 1, and a new action is chosen after 0.2 to 0.6 s.
        _moveForward.deceleration = 1f - Random.Range(0f, 0.04f);
        ActionDelay = Random.Range(0.2f, 0.6f);
    }

    private void faceTowardPlayer(int flip = 1)
    {
        // Mathf.Sign returns 1 for zero, so the direction is always ±1. A flip of -1 faces away
        // from the player.
        faceDir(flip * Mathf.RoundToInt(Mathf.Sign(PlayerReference.Transform.position.x - base.transform.position.x)));
    }

    private void faceDir(int dir)
    {
        _moveForward.dir = dir;
        if (CurrentActionState == 2)
        {
            // Only hero form flips the sprite. In blob form only the movement direction changes.
            _spriteRenderer.flipX = dir < 0;
        }
    }

    private void spawnExtraHitEffect()
    {
        Component effect = Object.Instantiate(FadeEffect3, base.transform.position, Quaternion.identity);
        // The integer overload gives a whole-degree angle from 0 to 179. Since the sine is never
        // negative, the effect always flies upward, e.g. 90 degrees gives velocity (about 0, 6).
        float angle = Random.Range(0, 180);
        float radians = angle / 180f * (float)System.Math.PI;
        effect.GetComponent<Rigidbody2D>().MoveRotation(angle);
        effect.GetComponent<Rigidbody2D>().velocity = new Vector3(5.025f * Mathf.Cos(radians), 6f * Mathf.Sin(radians));
    }

    private void blobmovesound()
    {
        _audioSource.pitch = 0.96f + Random.Range(0f, 0.1f);
        _audioSource.PlayOneShot(blobtransform, Random.Range(BURN_INTERVAL, 1.1f) * AudioSfxController.GetSfxVolume());
    }

    private IEnumerator OnJumpParticle()
    {
        // Random.Range(0, 3) gives 0, 1 or 2, so one to three particles spawn, each after a short
        // pausable wait.
        for (int i = Random.Range(0, 3); i < 3; i++)
        {
            yield return PausableWait.WaitForSecondsPausable(this, Random.Range(0.02f, 0.17f));
            FadeEffect particle = Object.Instantiate(FadeEffect4, base.transform.position, Quaternion.identity);
            particle.transform.position = new Vector2(base.transform.position.x - 0.4f + Random.Range(0f, BURN_INTERVAL), base.transform.position.y - 0.4f + Random.Range(0f, 0.6f));
        }
    }

    protected override void OnCollisionEnter2D(Collision2D collision)
    {
        base.OnCollisionEnter2D(collision);
        onCollision(collision);
    }

    private void onCollision(Collision2D collision)
    {
        // While airborne, touching an object on layer 8 cuts deceleration to 0.2.
        if (!_moveForward.grounded && collision.gameObject.layer == 8)
        {
            _moveForward.deceleration = 0.2f;
        }
    }

    private void checkLookBelowAgainstSpeed(bool ignoreCheck = false)
    {
        // lookBelow is recalculated only when the action id changes or the caller forces it. The
        // blocked result is still applied on every call.
        if (ignoreCheck || _prevActionChoice != _actionChoice)
        {
            // Ids of 0 or below are never recorded, so they cannot suppress a later recalculation.
            if (_actionChoice > 0)
            {
                _prevActionChoice = _actionChoice;
            }

            _lookBelow.UpdateCalculations();
        }

        if (_lookBelow.Blocked)
        {
            _moveForward.speed = 0f;
        }
    }

    public void OnStabPrepSound()
    {
        // Pitch varies from 0.9 to 1.1 per play. Volume is a random factor times the global SFX
        // volume.
        _audioSource.pitch = 0.9f + Random.Range(0f, 0.2f);
        _audioSource.PlayOneShot(doppelstab_start, Random.Range(BURN_INTERVAL, 1.1f) * AudioSfxController.GetSfxVolume());
    }

    public void OnStabHitSound()
    {
        _audioSource.pitch = 1.1f + Random.Range(0f, 0.1f);
        _audioSource.PlayOneShot(doppelstab_end, Random.Range(BURN_INTERVAL, 1.1f) * AudioSfxController.GetSfxVolume());
    }

    public void OnWhipSound()
    {
        _audioSource.pitch = 0.96f + Random.Range(0f, 0.1f);
        _audioSource.PlayOneShot(doppelwhip, Random.Range(BURN_INTERVAL, 1.1f) * AudioSfxController.GetSfxVolume());
    }

    public void OnWhipHitSound()
    {
        _audioSource.pitch = 1.19f + Random.Range(0f, 0.1f);
        // The whip-hit sound plays higher, with pitch from 1.19 to 1.29, and its volume factor
        // tops out at 0.95 instead of 1.1.
        _audioSource.PlayOneShot(doppelwhiphit, Random.Range(BURN_INTERVAL, 0.95f) * AudioSfxController.GetSfxVolume());
    }
}
