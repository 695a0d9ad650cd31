/*
 * Moves a small enemy toward the player while aware, holds still inside TargetRange, and backs
 * away for a short time after touching an NPC of RepelledByAffinity. ChooseAction picks
 * MOVE_TOWARD, STAY or MOVE_AWAY from the awareness state and _backOffTimer, and the action
 * registered for that pair runs it. Each action eases _targetVelocity toward a goal and sets the
 * rigidbody velocity to it plus _knockback, which hits set and FixedUpdate decays to zero.
 */
using UnityEngine;

public class NPCNibblerBrain : NPCBrain
{
    public float MovementAccel = 10f;
    public float MovementDecel = 16f;

    public float MaxMovementSpeed = 5f;

    public float BackoffSpeed = 3f;
    public float BackoffAccel = 32f;
    public float BackOffMinimumTime = 0.2f;
    public float BackoffDownMult = 0.6f;

    public float KnockbackTime = 0.5f;
    public float TargetRange = 0.4f;

    public NPCID.Affinity RepelledByAffinity;

    public float KnockbackMult = 3f;
    public float StonePushMult = 2f;

    private const int MOVE_TOWARD = 1;
    private const int STAY = 2;
    private const int MOVE_AWAY = 3;

    private Rigidbody2D _rigidbody;
    private Timer _backOffTimer;

    private Vector2 _knockback;
    private float _knockbackDecreaseSpeed;
    private Vector2 _moveAwayFrom;

    private float _targetSqrRange;
    private float _fastBackoffSqrRange;
    private Vector2 _targetVelocity;

    private AnimParams.Bool _walking;

    PixelRotationAnimation _rot;

    protected override void Awake()
    {
        base.Awake();

        _rigidbody = GetComponent<Rigidbody2D>();
        // Sets how long a backoff lasts after each repelling touch; touching again restarts it.
        _backOffTimer = new Timer(BackOffMinimumTime, false, false, null);

        _targetSqrRange = TargetRange * TargetRange;

        _walking = new AnimParams.Bool(_anim, "walk");
        _rot = _spriteRenderer.GetComponent<PixelRotationAnimation>();

        // The same choice maps to the same handler in both states, but moving toward the player is
        // registered only while aware.
        AddAction(stayAction, UNAWARE, STAY);
        AddAction(moveAwayAction, UNAWARE, MOVE_AWAY);
        AddAction(moveTowardAction, AWARE, MOVE_TOWARD);
        AddAction(stayAction, AWARE, STAY);
        AddAction(moveAwayAction, AWARE, MOVE_AWAY);
    }

    private void moveTowardAction()
    {
        var dir = (Vector2)PlayerReference.Transform.position - (Vector2)transform.position;

        // Speed builds up gradually; for example, with MovementAccel 10 and a 0.02 step, it gains
        // 0.2 per step and reaches 5 after 25 steps, or 0.5 seconds.
        _targetVelocity = Vector2.MoveTowards(_targetVelocity, dir.normalized * MaxMovementSpeed, MovementAccel * Time.fixedDeltaTime);
        _rigidbody.velocity = _targetVelocity + _knockback;

        _rot.SetToRotation(Quaternion.LookRotation(Vector3.forward, dir).eulerAngles.z + 180);

        ActionDelay = 0.02f;
    }

    private void stayAction()
    {
        _targetVelocity = Vector2.MoveTowards(_targetVelocity, Vector2.zero, MovementDecel * Time.fixedDeltaTime);
        _rigidbody.velocity = _targetVelocity + _knockback;

        ActionDelay = 0.02f;
    }

    private void moveAwayAction()
    {
        var dir = (Vector2)transform.position - _moveAwayFrom;
        if (dir.y < 0f)
        {
            // Shrinks the downward part of the escape direction before normalising, so backing off
            // goes more sideways than straight down.
            dir.y *= BackoffDownMult;
        }

        _targetVelocity = Vector2.MoveTowards(_targetVelocity, dir.normalized * BackoffSpeed, BackoffAccel * Time.fixedDeltaTime);

        _rigidbody.velocity = _targetVelocity + _knockback;
        _rot.SetToRotation(Quaternion.LookRotation(Vector3.forward, -dir).eulerAngles.z + 180);

        ActionDelay = 0.02f;
    }

    protected override void ChooseAction()
    {
        if (CurrentActionState == AWARE)
        {
            if (_backOffTimer.IsRunning)
            {
                // A running backoff wins over every other choice, whether aware or not.
                _actionChoice = MOVE_AWAY;
            }
            else if (((Vector2)PlayerReference.Transform.position - (Vector2)transform.position).sqrMagnitude < _targetSqrRange)
            {
                // Compared squared so no square root is needed each step.
                _actionChoice = STAY;
            }
            else
            {
                _actionChoice = MOVE_TOWARD;
            }
        }
        else
        {
            if (_backOffTimer.IsRunning)
            {
                _actionChoice = MOVE_AWAY;
            }
            else
            {
                _actionChoice = STAY;
            }
        }
    }

    protected override void FixedUpdate()
    {
        _backOffTimer.update();

        // Knockback falls off linearly and reaches zero KnockbackTime after the hit.
        _knockback = VectorExtensions.Approach(_knockback, _knockbackDecreaseSpeed * Time.fixedDeltaTime, Vector2.zero);
        
        base.FixedUpdate();
    }

    protected override void BecomeAware()
    {
        _walking.Value = true;
        base.BecomeAware();
    }

    protected override void BecomeUnaware()
    {
        _walking.Value = false;
        base.BecomeUnaware();
    }

    protected override void OnEnemyReset(EventNotifier.Event e)
    {
        _rot.SetToRotation(0);
        _walking.Value = false;
        // Pausing stops any pending backoff so the enemy starts fresh.
        _backOffTimer.Paused = true;
        _knockback = Vector2.zero;
        _targetVelocity = Vector2.zero;

        base.OnEnemyReset(e);
    }

    /// <summary>
    /// Together with the empty HitByPip, this leaves the enemy unaffected by pip hits.
    /// </summary>
    public override bool CanBeHitByPip(GameObject target)
    {
        return false;
    }

    public override void HitByPip(GameObject target)
    {

    }

    public override void HitByThrowable(thrownitem throwable)
    {
        base.HitByThrowable(throwable);

        // Setting _targetVelocity as well keeps the push from being overwritten by the next
        // action; it then eases back toward the action's goal.
        _rigidbody.velocity += throwable.CachedVelocity.normalized * throwable.ItemType.PushPower * StonePushMult;
        _targetVelocity = _rigidbody.velocity;
    }

    public override void OnAttacked(Collider2D target)
    {
        // Invulnerable is raised only while the base handler runs and is cleared afterward.
        Invulnerable = true;
        base.OnAttacked(target);
        Invulnerable = false;
    }

    protected override void HandleAttacked(Collider2D target, HeroAttackInterface heroAttack)
    {
        // Falls back to 1 when the hit carries no push value; for example, a push of 1 with
        // KnockbackMult 3 and KnockbackTime 0.5 gives a knockback of 3 that decays at 6 per
        // second.
        float pushPower = 1f;

        if (target.gameObject.tag == "heroattack")
        {
            var attack = target.GetComponent<heroattack>();
            if (attack != null)
            {
                pushPower = attack.pushpower;
            }
        }
        else if (target.gameObject.tag == "companionattack")
        {
            var id = target.GetComponent<NPCID>();
            if (id != null)
            {
                pushPower = id.pushmultiplier;
            }
        }

        pushPower *= KnockbackMult;
        _knockbackDecreaseSpeed = pushPower / KnockbackTime;
        _knockback = ((Vector2)transform.position - heroAttack.AttackOrigin).normalized * pushPower;
        _rigidbody.velocity = _knockback;
    }

    protected override bool AdditionalTriggerReactions(GameObject target)
    {
        var id = target.GetComponent<NPCID>();

        if (id != null && id.DamageAffinity == RepelledByAffinity)
        {
            // Remembers where the repelling NPC stood, so the backoff moves away from that point
            // even if the NPC moves.
            _moveAwayFrom = id.transform.position;
            _backOffTimer.resetAndStart();
        }

        return base.AdditionalTriggerReactions(target);
    }

    public override bool CanBeHitByTrap(GameObject target, float invincibility)
    {
        // Takes trap damage only from objects tagged "trap", only while alive and out of
        // invincibility, and only when the multiplier is nonzero and resists() is false.
        return TrapDamageMult != 0 && target.tag == "trap"
            && invincibility <= 0f && _npcid.life > 0 && !resists(target);
    }
}
