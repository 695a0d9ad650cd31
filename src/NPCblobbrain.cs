/*
 * Drives a blob enemy that wanders at random while calm and dashes and jumps while panicked, and
 * can start out clinging upside down to a ceiling. Awake fills two action lists keyed by the CALM
 * and PANIC states, and UpdateActionDelay drains the timer between actions faster in PANIC.
 * FixedUpdate handles the ceiling release, then calls the base step, then adjusts motion from the
 * current animator state. Hits, traps, thrown items and death all push the blob into PANIC and
 * spawn fading particles. Jump triggers prime canjump, jumpforwardspeed and jumpspeed, and OnJump
 * later consumes them.
 */
using System.Collections;
using UnityEngine;


public class NPCblobbrain : NPCBrain
{
    public bool canjump;
    public bool movejump;
    public float jumpforwardspeed;
    public AudioClip blobmove;
    public AudioClip blobjump;
    public AudioClip blobjump2;
    public AudioClip blobland;
    public FadeEffect FadeEffect3;
    public FadeEffect FadeEffect4;
    public bool upside_down;
    public float upside_down_detection = 4.5f;
    public bool side_jump_panic;
    private float jumpspeed = 18;
    private float fliprecovertime;
    private AudioSource _audioSource;
    /// <summary>
    /// Snapshot of upside_down taken in Awake, so that OnEnemyReset can put the blob back on the
    /// ceiling.
    /// </summary>
    private bool _initialUpsideDown;
    /// <summary>
    /// Set by OnJump and cleared by OnLandsound; while it is true, WalkWithPlatform does not carry
    /// the blob.
    /// </summary>
    public bool _jumped;
    /// <summary>
    /// Counts the first FixedUpdate steps after spawn or reset, up to FRAME_COUNTER_LIMIT, before
    /// being airborne can trigger the falling animation.
    /// </summary>
    private int _initialFramesCounter = 0;

    public Animator anim
    {
        get
        {
            return this._anim;
        }
    }

    const int CALM = 1;
    const int PANIC = 2;
    const int FRAME_COUNTER_LIMIT = 2;

    public void Panic()
    {
        this.CurrentActionState = PANIC;
    }

    protected override void Awake()
    {
        base.Awake();
        this._audioSource = this.GetComponent<AudioSource>();
        _initialUpsideDown = upside_down;
        
        // Actions are grouped by state. jumpUpAction returns at once unless the state is PANIC, so
        // its CALM entry does nothing.
        this.AddAction(this.emptyAction, CALM);
        this.AddAction(this.slowDownAction, CALM);
        this.AddAction(this.keepGoingForwardAction, CALM);
        this.AddAction(this.keepGoingForwardAction, CALM);
        this.AddAction(this.keepGoingForwardAction, CALM);
        this.AddAction(this.moveLeftAction, CALM);
        this.AddAction(this.moveRightAction, CALM);
        this.AddAction(this.jumpUpAction, CALM);
        this.AddAction(this.keepGoingForwardAction, PANIC);
        this.AddAction(this.keepGoingForwardAction, PANIC);
        this.AddAction(this.moveLeftAction, PANIC);
        this.AddAction(this.moveRightAction, PANIC);
        this.AddAction(this.jumpUpAction, PANIC);
        this.AddAction(this.jumpUpAction, PANIC);
        this.AddAction(this.fastMoveRightAction, PANIC);
        this.AddAction(this.fastMoveLeftAction, PANIC);
        this.AddAction(this.jumpMoveAction, PANIC);
        this.AddAction(this.emptyAction, PANIC);
    }

    protected override void FixedUpdate()
    {
        // While on the ceiling, gravity is inverted and horizontal speed is held at 0. With
        // upside_down_detection 4.5 and the blob at y 10, the blob lets go once the player is
        // between y 5.5 and 10 and within 1 unit horizontally, or once the state is PANIC. This
        // check is skipped while the state is 0.
        if (this.upside_down)
        {
            this._spriteRenderer.flipY = true;
            this._moveForward.no_gravity = true;
            this._moveForward.rigi.gravityScale = -1;
            this.ActionDelay = 0.4f;
            this._lookForward.needscollision = false;
            _moveForward.speed = 0f;
            if (CurrentActionState != 0)
            {
                float xdistance = Mathf.Abs(PlayerReference.Transform.position.x - this.transform.position.x);
                if ((PlayerReference.Transform.position.y > this.transform.position.y - this.upside_down_detection
                        && PlayerReference.Transform.position.y < this.transform.position.y && xdistance < 1f)
                    || CurrentActionState == PANIC)
                {
                    this.upside_down = false;
                }
            }
        }
        else if (this._spriteRenderer.flipY)
        {
            this._moveForward.grounded = false;
            this._spriteRenderer.flipY = false;
            this._moveForward.no_gravity = false;
            this._anim.Play("blob_falling_anim");
        }

        base.FixedUpdate();

        // A grounded blob in the jump state has landed, so it returns to normal and the jump
        // trigger checks in AdditionalTriggerReactions can pass again.
        if (_moveForward.grounded && _npcid.state == State.jump)
        {
            _npcid.state = State.normal;
        }

        // A dead blob skips all the animation-driven tweaks below.
        if(_npcid.life <= 0)
        {
            return;
        }

        if (_stunTimer > 0)
        {
            // The knockback is applied as a force on every step while stunned and fades with the
            // timer. For example, with _stunTimer 0.2 and dir -1, the force is -300 on x.
            this._moveForward.rigi.AddForce(new Vector2(this._stunTimer * 1500 * this._moveForward.dir, 0));
            this._moveForward.speed = 0f;
        }

        AnimatorStateInfo state = this._anim.GetCurrentAnimatorStateInfo(0);

        // The first FRAME_COUNTER_LIMIT steps are skipped. After that, being airborne outside the
        // jump, falling and stun animations starts the fall and sets state 2, which is PANIC.
        if (_initialFramesCounter < FRAME_COUNTER_LIMIT)
            _initialFramesCounter++;
        else if (!this._moveForward.grounded && !state.IsName("blob_jump_anim") && !state.IsName("blob_falling_anim") && !state.IsName("blob_stun_anim") && !upside_down)
        {
            this._anim.Play("blob_falling_anim");
            this.CurrentActionState = 2;
        }

        // The speed is halved on every step that the landing animation plays, so 5.5 becomes 2.75
        // and then 1.375.
        if (state.IsName("blob_landing_anim"))
        {
            this._moveForward.deceleration = 0.95f;
            this._moveForward.speed = this._moveForward.speed / 2;
            this.ActionDelay = 0.2f;
        }

        // During stun, flipX is set for dir -1 at most once per fliprecovertime, while any other
        // dir clears flipX on every step. The timer drops 0.05 per step, so 0.3 lasts six steps.
        if (state.IsName("blob_stun_anim") && _moveForward.dir == -1 && fliprecovertime <= 0f)
        {
            this._spriteRenderer.flipX = true;
            fliprecovertime = 0.3f;
        }
        else if (state.IsName("blob_stun_anim") && _moveForward.dir != -1)
        {
            fliprecovertime = 0.3f;
            this._spriteRenderer.flipX = false;
        }

        if (fliprecovertime > 0f)
        {
            fliprecovertime -= 0.05f;
        }
    }

    protected override void UpdateActionDelay()
    {
        switch (this.CurrentActionState)
        {
            case CALM:
            default:
                this.ActionDelay -= Time.fixedDeltaTime * this.ActionDelayRate;
                break;
            case PANIC:
                // PANIC drains the delay 1.25 times as fast. With fixedDeltaTime 0.02 and rate 1,
                // that is 0.025 per step against 0.02.
                this.ActionDelay -= Time.fixedDeltaTime * this.ActionDelayRate * 1.25f;
                break;
        }
    }
    public override void WalkWithPlatform(Vector2 platformSpeed, VelocityMovingPlatform platform)
    {
        // A blob in mid-jump ignores the speed of the platform below it.
        if (!this._jumped)
        {
            base.WalkWithPlatform(platformSpeed, platform);
        }
    }

    /// <summary>
    /// Only the deceleration changes here, so the current speed bleeds off for 0.2 to 0.6 seconds.
    /// </summary>
    private void slowDownAction()
    {
        this._moveForward.deceleration = 0.96f;
        this.ActionDelay = 0.2f + UnityEngine.Random.Range(0f, 0.4f);
    }

    private void keepGoingForwardAction()
    {
        this.ActionDelay = 0.6f + UnityEngine.Random.Range(0f, 0.2f);
        this._moveForward.speed = 1.5f;
        // The deceleration falls between 0.95 and 1.0, so the walk at 1.5 fades slowly or not at
        // all. The direction is left unchanged.
        this._moveForward.deceleration = 1.0f - UnityEngine.Random.Range(0f, 0.05f);
    }

    private void moveLeftAction()
    {
        this._moveForward.dir = -1;
        this.ActionDelay = 0.6f + UnityEngine.Random.Range(0f, 0.2f);
        this._moveForward.speed = 1.5f;
        this._moveForward.deceleration = 1.0f - UnityEngine.Random.Range(0f, 0.05f);
    }

    private void moveRightAction()
    {
        this._moveForward.dir = 1;
        this.ActionDelay = 0.6f + UnityEngine.Random.Range(0f, 0.2f);
        this._moveForward.speed = 1.5f;
        this._moveForward.deceleration = 1.0f - UnityEngine.Random.Range(0f, 0.05f);
    }

    private void jumpUpAction()
    {
        // The jump itself is not applied here. The animation is started, and the upward velocity
        // is set in OnJump.
        if (this.CurrentActionState != PANIC)
            return;
        this._anim.Play("blob_jump_anim");
        this._audioSource.pitch = 0.95f + UnityEngine.Random.Range(0f, 0.3f);
        // Random.Range(0, 2) returns 0 or 1, so each of the two jump clips plays half the time.
        this._audioSource.PlayOneShot(Random.Range(0, 2) == 0 ? this.blobjump : this.blobjump2, 0.3f * AudioSfxController.GetSfxVolume());
        
        this._moveForward.deceleration = 0.94f;
        // The integer Random.Range gives a sideways speed from -9 to 8 when side_jump_panic is
        // set; otherwise the blob jumps straight up.
        this.jumpforwardspeed = side_jump_panic ? UnityEngine.Random.Range(-9, 9) : 0f;
        this.ActionDelay = 0.9f + UnityEngine.Random.Range(0f, 0.4f);
    }

    private void fastMoveRightAction()
    {
        this._audioSource.pitch = 0.9f + UnityEngine.Random.Range(0f, 0.1f);
        this._audioSource.PlayOneShot(this.blobmove, 0.35f * AudioSfxController.GetSfxVolume());
        this._moveForward.dir = 1;
        this.ActionDelay = 1.2f + UnityEngine.Random.Range(0f, 0.2f);
        this._moveForward.speed = 5.5f;
        // The dash speed is 5.5 and the deceleration falls between 0.91 and 0.94. The next action
        // waits 1.2 to 1.4 seconds.
        this._moveForward.deceleration = 0.94f - UnityEngine.Random.Range(0f, 0.03f);
    }

    private void fastMoveLeftAction()
    {
        this._audioSource.pitch = 0.9f + UnityEngine.Random.Range(0f, 0.1f);
        this._audioSource.PlayOneShot(this.blobmove, 0.35f * AudioSfxController.GetSfxVolume());
        this._moveForward.dir = -1;
        this.ActionDelay = 1.2f + UnityEngine.Random.Range(0f, 0.2f);
        this._moveForward.speed = 5.5f;
        this._moveForward.deceleration = 0.94f - UnityEngine.Random.Range(0f, 0.03f);
    }

    private void jumpMoveAction()
    {
        // Without canjump, which only a jumper trigger sets, this action leaves every value
        // unchanged, including ActionDelay.
        if (this.canjump)
        {
            this._anim.Play("blob_jump_anim");
            movejump = true;
            this._moveForward.speed = 0f;
            this.jumpforwardspeed = 3f;
            this._moveForward.deceleration = 0.94f;
            this.ActionDelay = 0.9f + UnityEngine.Random.Range(0f, 0.4f);
            this._audioSource.pitch = 0.95f + UnityEngine.Random.Range(0f, 0.3f);
            this._audioSource.PlayOneShot(Random.Range(0, 2) == 0 ? this.blobjump : this.blobjump2, 0.3f * AudioSfxController.GetSfxVolume());
        }
    }
    protected override void ResetStun()
    {
        base.ResetStun();
        this._spriteRenderer.flipX = false;
        this._lookForward.canchangedir = true;
    }
    protected override bool AdditionalTriggerReactions(GameObject target)
    {
        // Only a jumper-tagged object whose monsteraction has affectsblob set enables jumping. Any
        // other target arriving here clears canjump.
        if (target.gameObject.tag == "jumper" && target.GetComponent<monsteraction>().affectsblob)
        {
            monsteraction _monsteraction = target.GetComponent<monsteraction>();
            
            // A jumppower of 0 keeps the current jumpspeed. Any other value applies to the next
            // OnJump only, which resets jumpspeed to 18.
            jumpspeed = _monsteraction.jumppower != 0 ? _monsteraction.jumppower : jumpspeed;
            
            this.canjump = true;
            // An optional jumper only steers a blob that is almost stopped and already in the jump
            // animation, setting the direction and sideways speed of that jump.
            if (!_monsteraction.mustjump && _monsteraction.jump_direction != 0 && this._moveForward.speed <= 0.1f)
            {
                AnimatorStateInfo state = this._anim.GetCurrentAnimatorStateInfo(0);
                if (state.IsName("blob_jump_anim"))
                {
                    this._moveForward.dir = _monsteraction.jump_direction;
                    this.jumpforwardspeed = _monsteraction.jumpspeed;
                }
            }
            else if(_monsteraction.mustjump && _monsteraction.jump_direction == 0 && (int)_npcid.state == (int)State.normal 
                && _moveForward.grounded && ActionDelay < BURN_INTERVAL)
            {
                canjump = true;
            }
            else if (_monsteraction.mustjump && _monsteraction.jump_direction != 0 && (int)this._npcid.state == (int)State.normal 
                && _moveForward.grounded && ActionDelay < BURN_INTERVAL)
            {
                canjump = true;
                this._moveForward.dir = _monsteraction.jump_direction;
                this._anim.Play("blob_jump_anim");
                movejump = true;
                this.jumpforwardspeed = _monsteraction.jumpspeed;
                this._moveForward.deceleration = 0.94f;
                this.ActionDelay = 0.9f + UnityEngine.Random.Range(0f, 0.4f);
            }
        }
        else
        {
            this.canjump = false;
        }
        return base.AdditionalTriggerReactions(target);
    }
    protected override void HandleAttacked(Collider2D target, HeroAttackInterface heroAttack)
    {
        base.HandleAttacked(target, heroAttack);
        this.CurrentActionState = PANIC;
        spawnExtraHitEffect();
    }
    public override void OnHitByTrap(GameObject trapObject)
    {
        base.OnHitByTrap(trapObject);

        NPCID trapid = trapObject.GetComponent<NPCID>();
        // An explosion_power of 0 skips the force. Otherwise the force is centred 1.8 units below
        // the trap and scaled by 100.
        if(trapid.explosion_power != 0)
        {
            Vector3 explosionpos = new Vector3(trapObject.transform.position.x, trapObject.transform.position.y - 1.8f, 0);
            this.AddExplosionForce(this._moveForward.rigi, trapid.explosion_power * 100, explosionpos , trapid.explosion_radius);
        }

        this._moveForward.rigi.velocity = new Vector2(0, this._moveForward.rigi.velocity.y);
        // dir is set to the side the trap is on, and speed is negative for a positive
        // pushmultiplier. For example, a trap on the left with pushmultiplier 1 gives dir -1 and
        // speed -3.
        this._moveForward.dir = (trapObject.transform.position.x < this.transform.position.x) ? -1 : 1;
        this._moveForward.speed = -3 * trapid.pushmultiplier;
        this.CurrentActionState = PANIC;
        spawnExtraHitEffect();
    }
    public override void HitByPip(GameObject target)
    {
        base.HitByPip(target);
        // An unflipped sprite on the hitter gives dir 1, and a flipped one gives -1.
        this._moveForward.dir = (target.GetComponentInChildren<SpriteRenderer>().flipX == false) ? 1 : -1;
        this.CurrentActionState = PANIC;
    }
    public override void HitByThrowable(thrownitem throwable)
    {
        base.HitByThrowable(throwable);
        this._anim.Play("blob_falling_anim");
        ApplyStoneMovement(throwable, 2.5f, 0.85f);
        this.CurrentActionState = PANIC;
        spawnExtraHitEffect();
    }
    protected override void ApplyDeath()
    {
        base.ApplyDeath();
        // Eight particles fan upward. The integer angle from 0 to 179 degrees is converted to
        // radians, so the sine is never negative. For example, 90 degrees gives velocity (0, 10).
        for (int i = 0; i < 8; ++i)
        {
            Component clone = Instantiate(FadeEffect3, transform.position, Quaternion.identity);
            float angle = UnityEngine.Random.Range(0, 180);
            clone.GetComponent<Rigidbody2D>().MoveRotation(angle);
            float rot = angle / 180 * Mathf.PI;
            clone.GetComponent<Rigidbody2D>().velocity = new Vector3(7 * Mathf.Cos(rot), 10 * Mathf.Sin(rot));
        }
    }

    private void spawnExtraHitEffect()
    {
        Component clone = Instantiate(FadeEffect3, transform.position, Quaternion.identity);
        float angle = UnityEngine.Random.Range(0, 180);
        clone.GetComponent<Rigidbody2D>().MoveRotation(angle);
        float rot = angle / 180 * Mathf.PI;
        // This uses the same fan as the death effect with smaller speeds, so angle 0 gives (5.025,
        // 0).
        clone.GetComponent<Rigidbody2D>().velocity = new Vector3(5.025f * Mathf.Cos(rot), 6 * Mathf.Sin(rot));
    }

    private void OnLandsound()
    {
        this._jumped = false;
        this._audioSource.pitch = 0.96f + UnityEngine.Random.Range(0, 0.1f);
        // The landing clip plays at 0.35 to 1.1 times the sfx volume.
        this._audioSource.PlayOneShot(this.blobland, UnityEngine.Random.Range(0.35f, 1.1f) * AudioSfxController.GetSfxVolume());
    }

    private void OnJump()
    {
        this._jumped = true;
        // Any horizontal velocity is replaced by a vertical launch of jumpspeed plus 0 to 4.
        // Horizontal motion then comes from jumpforwardspeed through the speed value.
        this._moveForward.rigi.velocity = new Vector2(0f, this.jumpspeed + UnityEngine.Random.Range(0, 4f));
        this._moveForward.speed = jumpforwardspeed;
        this._npcid.state = State.jump;
        // grounded is cleared here so that the landing check in FixedUpdate does not turn the jump
        // state back to normal on the same step.
        this._moveForward.grounded = false;
        this.jumpspeed = 18;
        
    }

    IEnumerator OnJumpParticle()
    {
        // The start value is 0, 1 or 2 and the loop runs until 3, so one to three particles spawn.
        // Each waits 0.02 to 0.17 seconds first.
        int particleblob = UnityEngine.Random.Range(0 ,3);

        while (particleblob < 3)
        {
            yield return PausableWait.WaitForSecondsPausable(this,UnityEngine.Random.Range(0.02f, 0.17f), true);
            FadeEffect bloblook = Instantiate(this.FadeEffect4, transform.position, Quaternion.identity);
            // Each particle lands within an offset of -0.4 to -0.05 on x and -0.4 to 0.2 on y from
            // the blob.
            bloblook.transform.position = new Vector2(transform.position.x - 0.4f + UnityEngine.Random.Range(0, 0.35f), transform.position.y - 0.4f + UnityEngine.Random.Range(0, 0.6f));
            particleblob++;
        }
    }
    protected override void OnEnemyReset(EventNotifier.Event e)
    {
        // The ceiling pose and the frame counter are restored before the base reset.
        upside_down = _initialUpsideDown;
        _initialFramesCounter = 0;
        base.OnEnemyReset(e);
    }
}
