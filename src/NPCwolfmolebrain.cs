/*
 * Drives a burrowing wolf-mole enemy on top of NPCBrain. Awake registers five action callbacks,
 * FixedUpdate runs a per-step state machine keyed on animator state names, and trigger callbacks
 * feed it dig points and jump pads. A dig starts in AdditionalTriggerReactions and FixedUpdate
 * steers it over the dig point. A later trigger hides the mole and moves it to the connected hole,
 * and FixedUpdate brings it back out when timer_disabled runs out. Jumps are armed by a jumper
 * trigger or moveOrJump; ReadyToJump then sets readytojump, and the next FixedUpdate launches with
 * the stored pad speed and power.
 */
using UnityEngine;

public class NPCwolfmolebrain : NPCBrain
{
    /// <summary>
    /// Seconds until another dig may start. AdditionalTriggerReactions needs it at or below zero
    /// and sets it to 5 on a dig, and re-emerging sets it to 2.5.
    /// </summary>
    public float digcooldown = 3f;
    public float movespeed = 3f;

    public AudioClip readyattack;
    public AudioClip readyattack2;
    public AudioClip deathscream;
    public AudioClip deathscream2;
    public AudioClip idlegrunt;
    public AudioClip idlegrunt2;
    public AudioClip idlegrunt3;
    public AudioClip land;
    public AudioClip jumpsound;
    public AudioClip digoff;

    public DestroyAtAnim SlashFX;

    public bool canjump = false;
    public bool candig = false;

    public FadeEffect earth_particle;
    public DestroyAtAnim BoomEffect;
    public bool UseLifespan;
    /// <summary>
    /// Bounds in seconds for the random lifespan, used only when UseLifespan is set.
    /// </summary>
    public Vector2 LifespanRange;

    public Animator anim
    {
        get
        {
            return _anim;
        }
    }

    /// <summary>
    /// Jump direction copied from the last jumper pad. 0 means pick left or right at random, and
    /// every launch resets it to 0.
    /// </summary>
    private int storedjumpdir = 0;
    /// <summary>
    /// Set by ReadyToJump. FixedUpdate either launches the jump from it or lands and clears it.
    /// </summary>
    private bool readytojump = false;
    private bool onjumper = false;
    private Transform digpoint = null;
    /// <summary>
    /// Launch speed and upward velocity for the next jump. A pad may override them, and every
    /// launch restores 8 and 15.
    /// </summary>
    private float jumpspeed = 8;
    private float jumppower = 15;
    /// <summary>
    /// True while the digjump animation plays; re-read from the animator each FixedUpdate.
    /// </summary>
    private bool goingdigging = false;
    /// <summary>
    /// True while hidden in a hole. Velocity is held at zero and the sprite stays off until
    /// timer_disabled runs out.
    /// </summary>
    private bool underground = false;
    /// <summary>
    /// Rolled each FixedUpdate in 0 to 11 while alive and compared against thresholds to choose
    /// sounds, so the resets to 0 in the actions only last until the next step.
    /// </summary>
    private int randomsound;
    /// <summary>
    /// Seconds left underground, 2 to 4 when set by a dig.
    /// </summary>
    private float timer_disabled = 0;
    private float _distanceToPlayer;
    private AudioSource _audioSource;
    private Timer _lifespanTimer;
    private Timer _disappearTimer;

    private const string DIG_POINT_TAG = "moledigpoint";

    protected override void Awake()
    {
        base.Awake();
        _audioSource = GetComponent<AudioSource>();
        // All five actions are registered with the same arguments.
        AddAction(gruntAction, 1, -1);
        AddAction(emptyAction, 1, -1);
        AddAction(moveOrJump, 1, -1);
        AddAction(stopAndSlash, 1, -1);
        AddAction(stopAndIdle, 1, -1);
        if (UseLifespan)
        {
            // The timer calls onLifespanComplete when done. FixedUpdate only advances it while
            // grounded, so airborne time does not count.
            _lifespanTimer = new Timer(Random.Range(LifespanRange.x, LifespanRange.y), false, true, onLifespanComplete);
        }
    }

    protected override void FixedUpdate()
    {
        if (UseLifespan)
        {
            if (_moveForward.grounded)
            {
                _lifespanTimer.update();
            }
            if (_lifespanTimer.Completed)
            {
                // Once the lifespan has ended, the rest of the step, including base.FixedUpdate,
                // is skipped, leaving the fling set by onLifespanComplete to play out.
                return;
            }
        }
        _anim.SetFloat("stun", _stunTimer);
        // After more than three wall bounces the mole slows harder and waits a second before its
        // next action.
        if (_lookForward.countbouncewall > 3)
        {
            _moveForward.deceleration = 0.8f;
            ActionDelay = 1;
        }
        if (_lookForward.countbouncewall > 0)
        {
            // Any wall bounce during the jump animation removes horizontal velocity, so the mole
            // does not keep pressing along the wall.
            if (_anim.GetCurrentAnimatorStateInfo(0).IsName("wolfmole_jump_anim"))
            {
                _moveForward.rigi.velocity = new Vector2(0, _moveForward.rigi.velocity.y);
            }
        }
        if (timer_disabled > 0)
        {
            timer_disabled -= Time.fixedDeltaTime;
            ActionDelay = 0.6f;
        }
        // Velocity is zeroed every step underground so the hidden body stays in the hole.
        if (underground)
        {
            ActionDelay = 0.6f;
            _moveForward.rigi.velocity = new Vector2(0, 0);
        }
        // Re-emerging restores the enemies layer and the sprite, pops up at 15 units per second
        // with dirt particles, and allows the next dig 2.5 seconds later. A dead mole stays
        // hidden.
        if (timer_disabled <= 0 && underground && _npcid.life > 0)
        {
            underground = false;
            gameObject.layer = 9; //enemies
            _spriteRenderer.enabled = true;
            _anim.Play("wolfmole_digoff_anim");
            _moveForward.rigi.velocity = new Vector2(0.1f, 15f);
            OnEarthFountainBIG();
            digcooldown = 2.5f;
        }
        if (digcooldown >= 0)
        {
            digcooldown -= Time.fixedDeltaTime;
        }
        // goingdigging still holds last step's value here, so the gravity scale of 5 set when the
        // dig started stays for the whole digjump.
        if (!goingdigging && !_moveForward.submerged)
        {
            _moveForward.rigi.gravityScale = _moveForward.default_gravity;
        }
        // This animator state is read before base.FixedUpdate and used for every check below, so
        // an animation started later in this step is only seen next step.
        AnimatorStateInfo animState = _anim.GetCurrentAnimatorStateInfo(0);
        goingdigging = animState.IsName("wolfmole_digjump_anim");
        if (_npcid.life > 0)
        {
            randomsound = Random.Range(0, 12);
        }
        // Cached for stopAndSlash, which compares it to 2 units.
        _distanceToPlayer = Vector2.Distance((Vector2)transform.position, (Vector2)PlayerReference.Transform.position);
        base.FixedUpdate();
        // A dead mole stops here; everything below is movement for a living one.
        if (_npcid.life <= 0)
        {
            return;
        }
        // Launch happens only while the jump animation is still playing and the mole is on the
        // ground. Pad values are consumed and reset to defaults, so a later jump without a pad
        // uses speed 8 and power 15.
        if (readytojump == true && _moveForward.grounded && animState.IsName("wolfmole_jump_anim"))
        {
            _audioSource.pitch = 0.5f;
            _audioSource.PlayOneShot(jumpsound, Random.Range(.8f, .85f) * AudioSfxController.GetSfxVolume());
            ActionDelay = Random.Range(.6f, 1.1f);
            transform.SetY(transform.position.y + 0.05f);
            _moveForward.speed = jumpspeed;
            _moveForward.deceleration = .99f;
            _npcid.state = State.jump;
            _moveForward.rigi.velocity = new Vector2(0, jumppower);
            readytojump = false;
            jumpspeed = 8;
            jumppower = 15;
            storedjumpdir = 0;
        }
        else if (readytojump == true && !animState.IsName("wolfmole_jump_anim") && !animState.IsName("wolfmole_digjump_anim"))
        {
            // Reached when readytojump is set but neither jump animation is playing. In that case
            // the mole lands instead of launching.
            _anim.Play("wolfmole_land_anim");
            _audioSource.pitch = 1f;
            _audioSource.PlayOneShot(land, Random.Range(0.7f, 0.95f) * AudioSfxController.GetSfxVolume());
            _npcid.state = State.normal;
            _moveForward.deceleration = .8f;
            readytojump = false;
        }

        // Each step while digging, x moves 0.02 units toward digpoint until it is within 0.09 of
        // it. For example, starting 0.3 to its left takes 11 steps.
        if (goingdigging == true)
        {
            if (transform.position.x < digpoint.position.x - 0.09f)
            {
                transform.SetPosition2D(transform.position.x + 0.02f, transform.position.y);
            }
            else if (transform.position.x > digpoint.position.x + 0.09f)
            {
                transform.SetPosition2D(transform.position.x - 0.02f, transform.position.y);
            }
        }

        // Turning is blocked while falling, slashing or jumping, so the facing set at the jump
        // start holds through the arc.
        _lookForward.canchangedir = !animState.IsName("wolfmole_falling_anim") && !animState.IsName("wolfmole_slash_anim") && !animState.IsName("wolfmole_jump_anim");

        if (_moveForward.grounded)
        {
            // Landing is detected in the last 20% of the jump animation or from the falling
            // animation. A digjump never lands this way.
            if ((animState.IsName("wolfmole_jump_anim") && animState.normalizedTime >= .8f) || animState.IsName("wolfmole_falling_anim"))
            {
                if (!animState.IsName("wolfmole_digjump_anim"))
                {
                    _anim.Play("wolfmole_land_anim");
                    _audioSource.pitch = 1f;
                    _audioSource.PlayOneShot(land, Random.Range(0.7f, 0.95f) * AudioSfxController.GetSfxVolume());
                    _npcid.state = State.normal;
                    _moveForward.deceleration = .8f;
                }
            }
        }
        if (readytojump == true)
        {
            // The flag is cleared once the jump animation passes 60% or is no longer playing, so a
            // late ReadyToJump cannot launch a second time.
            if ((animState.IsName("wolfmole_jump_anim") && animState.normalizedTime >= .6f) || !animState.IsName("wolfmole_jump_anim"))
            {
                readytojump = false;
            }
        }

        // Any airborne moment outside the listed animations, such as walking off a ledge, switches
        // to falling with lighter deceleration.
        if (!_moveForward.grounded && !animState.IsName("wolfmole_jump_anim") && !animState.IsName("wolfmole_falling_anim") && !animState.IsName("wolfmole_stun_anim") && !animState.IsName("wolfmole_land_anim") && !animState.IsName("wolfmole_digjump_anim"))
        {
            _anim.Play("wolfmole_falling_anim");
            _moveForward.deceleration = .95f;
        }

        // During the first 20% of the jump animation the mole stands still, and no action is
        // picked for a second.
        if (animState.IsName("wolfmole_jump_anim") && animState.normalizedTime <= 0.2f)
        {
            _moveForward.speed = 0;
            ActionDelay = 1;
        }
    }

    /// <summary>
    /// With randomsound in 0 to 11, values 8 to 11 play idlegrunt, 6 to 7 play idlegrunt2, 3 to 5
    /// play idlegrunt3, and 0 to 2 stay silent. Walking resumes at movespeed in every case.
    /// </summary>
    void gruntAction()
    {
        if (randomsound >= 8)
        {
            _audioSource.pitch = 0.9f + Random.Range(0f, 0.55f);
            _audioSource.PlayOneShot(idlegrunt, Random.Range(0.3f, 0.95f) * AudioSfxController.GetSfxVolume());
            randomsound = 0;
        }
        else if (randomsound > 5 && randomsound < 8)
        {
            _audioSource.pitch = 0.9f + Random.Range(0f, 0.55f);
            _audioSource.PlayOneShot(idlegrunt2, Random.Range(0.3f, 0.95f) * AudioSfxController.GetSfxVolume());
            randomsound = 0;
        }
        else if (randomsound > 2 && randomsound < 6)
        {
            _audioSource.pitch = 0.7f + Random.Range(0f, 0.3f);
            _audioSource.PlayOneShot(idlegrunt3, Random.Range(0.3f, 0.95f) * AudioSfxController.GetSfxVolume());
            randomsound = 0;
        }
        ActionDelay = Random.Range(0.6f, 0.8f);
        _moveForward.deceleration = 1;
        _moveForward.speed = movespeed;
    }

    /// <summary>
    /// Starts a jump only while standing on a pad that affects wolves and while idling or walking.
    /// Otherwise the mole just walks, with 1.2 to 1.6 seconds before the next action.
    /// </summary>
    void moveOrJump()
    {
        AnimatorStateInfo animState = _anim.GetCurrentAnimatorStateInfo(0);

        if (canjump == true)
        {
            if (onjumper == true)
            {
                if (animState.IsName("wolfmole_idle_anim") || animState.IsName("wolfmole_walk_anim"))
                {
                    if (!animState.IsName("wolfmole_digjump_anim"))
                    {
                        _lookForward.countbouncewall = 0;
                        _anim.Play("wolfmole_jump_anim");
                        _moveForward.speed = 0;
                        _moveForward.deceleration = .1f;
                        ActionDelay = .8f;
                        // Random.Range(0, 2) returns 0 or 1, so the fallback direction is -1 or 1.
                        _moveForward.dir = storedjumpdir != 0 ? storedjumpdir : Random.Range(0, 2) * 2 - 1;
                        _audioSource.pitch = 0.7f + Random.Range(0f, 0.25f);
                        _audioSource.PlayOneShot(idlegrunt3, Random.Range(.8f, .95f) * AudioSfxController.GetSfxVolume());
                        return;
                    }
                }
            }
        }
        ActionDelay = Random.Range(1.2f, 1.6f);
        _moveForward.deceleration = 1;
        _moveForward.speed = movespeed;
    }

    /// <summary>
    /// Slashes only when the player is under 2 units away, on the side the mole faces, and within
    /// 0.45 units vertically. Otherwise the action changes nothing.
    /// </summary>
    void stopAndSlash()
    {
        if (_distanceToPlayer < 2)
        {
            if (_moveForward.dir == 1 && PlayerReference.Transform.position.x > transform.position.x || _moveForward.dir == -1 && PlayerReference.Transform.position.x < transform.position.x)
            {
                if (Mathf.Abs(transform.position.y - PlayerReference.Transform.position.y) < .45)
                {
                    _moveForward.speed = 0;
                    // Values 8 to 11 pick readyattack; any lower value picks readyattack2.
                    if (randomsound >= 8)
                    {
                        _audioSource.pitch = 0.95f + Random.Range(0f, 0.3f);
                        _audioSource.PlayOneShot(readyattack, Random.Range(0.9f, 1.2f) * AudioSfxController.GetSfxVolume());
                        randomsound = 0;
                    }
                    else if (randomsound < 8)
                    {
                        _audioSource.pitch = 0.92f + Random.Range(0f, 0.3f);
                        _audioSource.PlayOneShot(readyattack2, Random.Range(0.9f, 1.2f) * AudioSfxController.GetSfxVolume());
                        randomsound = 0;
                    }
                    _anim.Play("wolfmole_slash_anim");
                    ActionDelay = .6f;
                }
            }
        }
    }

    /// <summary>
    /// Picks a new random facing only when idling and not invincible. In every case the mole slows
    /// down and waits 0.4 to 1 second.
    /// </summary>
    void stopAndIdle()
    {
        if (_anim.GetCurrentAnimatorStateInfo(0).IsName("wolfmole_idle_anim") && _invincibility <= 0)
        {
            _moveForward.dir = Random.Range(0, 2) * 2 - 1;
        }
        _moveForward.deceleration = .9f;
        ActionDelay = Random.Range(0.4f, 1f);
    }

    /// <summary>
    /// Disabling this component stops its FixedUpdate, and the mole moves to the ground layer while
    /// it slides back at speed -2 during the death animation.
    /// </summary>
    protected override void ApplyDeath()
    {
        base.ApplyDeath();
        if (randomsound >= 8)
        {
            _audioSource.pitch = 1.2f + Random.Range(0f, 0.4f);
            _audioSource.PlayOneShot(deathscream, 1.8f * AudioSfxController.GetSfxVolume());
            randomsound = 0;
        }
        else if (randomsound < 8)
        {
            _audioSource.pitch = 1.2f + Random.Range(0f, 0.4f);
            _audioSource.PlayOneShot(deathscream2, 1.8f * AudioSfxController.GetSfxVolume());
            randomsound = 0;
        }
        _anim.Play("wolfmole_die_anim");
        _moveForward.speed = -2;
        _moveForward.deceleration = .99f;
        gameObject.tag = "Untagged";
        gameObject.layer = 11; //ground

        _moveForward.enabled = false;
        _lookForward.enabled = false;
        this.enabled = false;
    }

    protected override bool AdditionalTriggerReactions(GameObject target)
    {
        //set digpoint
        AnimatorStateInfo animState = _anim.GetCurrentAnimatorStateInfo(0);
        if (target.tag == DIG_POINT_TAG)
        {
            spawner holeScript = target.GetComponentInParent<spawner>();
            Animator holeanim = holeScript.anim;
            AnimatorStateInfo animState2 = holeanim.GetCurrentAnimatorStateInfo(0);
            // A dig starts only when digging is enabled and the cooldown is over. The mole must
            // also be slow, grounded, in the normal state, between actions and not hurt, and the
            // hole must not be shaking or digging off. The mole then faces the hole and hops up
            // with gravity 5.
            if (candig == true && digcooldown <= 0 && _moveForward.speed < 3 && ActionDelay < 0.1 && _moveForward.grounded && _npcid.state == State.normal && !animState.IsName("wolfmole_hurt_anim") && !animState2.IsName("molehole_shake") && !animState2.IsName("molehole_digoff"))
            {
                _anim.Play("wolfmole_digjump_anim");
                digcooldown = 5;
                ActionDelay = 1.2f;
                _moveForward.dir = target.transform.position.x < transform.position.x ? -1 : 1;
                _moveForward.rigi.velocity = new Vector2(_moveForward.dir * 0.1f, 15);
                _moveForward.rigi.gravityScale = 5;
                digpoint = target.transform;
            }
            // In the last second underground, the mole asks the hole to dig off and spawn. If the
            // hole is already spawning, the timer is held at 1 so the mole waits.
            if (timer_disabled > 0 && timer_disabled <= 1 && underground)//before wolfmoleout
            {
                if (!holeScript.spawning)
                {
                    holeanim.Play("molehole_digoff");
                    holeScript.StartSpawn();
                }
                else
                {
                    timer_disabled = 1;
                }
            }
            // The mole enters the hole late in the digjump, once the hop is no longer rising. A
            // shaking hole gets its spawn count raised. A hole in neither the molehole_shake nor
            // the molehole state ends the dig with a landing instead of hiding.
            if (animState.IsName("wolfmole_digjump_anim") && animState.normalizedTime > .7f && _moveForward.rigi.velocity.y <= .5f && goingdigging)
            {
                goingdigging = false;
                underground = true;
                _anim.Play("wolfmole_idle_anim");
                ActionDelay = 1;
                if (animState2.IsName("molehole_shake"))
                {
                    holeScript.spawn_number++;
                }
                else if (!animState2.IsName("molehole_shake") && !animState2.IsName("molehole"))
                {
                    _anim.Play("wolfmole_land_anim");
                    return true;
                }
                holeanim.Play("molehole_wolfenterhole");
                gameObject.layer = 11; //ground
                _spriteRenderer.enabled = false;
                // Hidden for 2, 3 or 4 seconds, since the integer Random.Range(0, 3) returns 0 to
                // 2.
                timer_disabled = 2 + Random.Range(0, 3);
                // The hidden mole is moved to the connected hole, where it later re-emerges.
                transform.SetPosition2D(holeScript.connected_molehole.transform.position.x, holeScript.connected_molehole.transform.position.y);
            }
        }
        if (target.tag == "jumper")
        {
            if (canjump == true)
            {
                // Pad values are stored even without mustjump, so moveOrJump can use them while
                // onjumper stays set.
                if (target.GetComponent<monsteraction>().affectswolf)
                {
                    onjumper = true;
                    monsteraction monster = target.GetComponent<monsteraction>();
                    jumpspeed = monster.jumpspeed;
                    jumppower = monster.jumppower;
                    storedjumpdir = monster.jump_direction;
                    // mustjump starts the jump on contact instead of waiting for moveOrJump.
                    if (monster.mustjump)
                    {
                        if (animState.IsName("wolfmole_idle_anim") || animState.IsName("wolfmole_walk_anim"))
                        {
                            if (!underground)
                            {
                                _lookForward.countbouncewall = 0;
                                _anim.Play("wolfmole_jump_anim");
                                _moveForward.speed = 0;
                                _moveForward.deceleration = .1f;
                                ActionDelay = .8f;
                                _moveForward.dir = storedjumpdir != 0 ? storedjumpdir : Random.Range(0, 2) * 2 - 1;
                            }
                        }
                    }
                }
            }
        }
        return base.AdditionalTriggerReactions(target);
    }
    /// <summary>
    /// The explosion origin sits 1.8 units below the trap. The mole then faces the trap and gets a
    /// negative speed, so it is pushed away. For example, a trap to its left gives dir -1 and speed
    /// -3 times pushmultiplier, which moves it right.
    /// </summary>
    public override void OnHitByTrap(GameObject trapObject)
    {
        base.OnHitByTrap(trapObject);
        NPCID npcid = trapObject.GetComponent<NPCID>();

        if (npcid.explosion_power != 0)
        {
            Vector3 origin = new Vector3(trapObject.transform.position.x, trapObject.transform.position.y - 1.8f, 0f);
            AddExplosionForce(_moveForward.rigi, npcid.explosion_power * 100, origin, npcid.explosion_radius);
        }

        _moveForward.rigi.velocity = new Vector2(0, _moveForward.rigi.velocity.y);
        _moveForward.dir = trapObject.transform.position.x < transform.position.x ? -1 : 1;
        _moveForward.speed = -3 * npcid.pushmultiplier;
        _moveForward.deceleration = 0.85f;
    }

    public override void HitByPip(GameObject target)
    {
        base.HitByPip(target);
        // A hit from Pip reverses the walking direction.
        _moveForward.dir *= -1;
        _moveForward.deceleration = 0.85f;
    }

    public override void HitByThrowable(thrownitem throwable)
    {
        base.HitByThrowable(throwable);

        AnimatorStateInfo animState = _anim.GetCurrentAnimatorStateInfo(0);

        // Stone knockback and the hurt animation apply only in these four states, not while
        // falling, digging, stunned or already hurt.
        if (animState.IsName("wolfmole_idle_anim") || animState.IsName("wolfmole_slash_anim") ||
            animState.IsName("wolfmole_walk_anim") || animState.IsName("wolfmole_jump_anim"))
        {
            ApplyStoneMovement(throwable, 3.5f, 0.85f);
            _anim.Play("wolfmole_hurt_anim");
        }
    }

    /// <summary>
    /// Leaving a pad stops moveOrJump from starting pad jumps.
    /// </summary>
    void OnTriggerExit2D(Collider2D target)
    {
        if (target.gameObject.tag == "jumper")
        {
            onjumper = false;
        }
    }

    void ReadyToJump()
    {
        readytojump = true;
    }

    void OnLookAtHero()
    {
        _moveForward.dir = PlayerReference.Transform.position.x < transform.position.x ? -1 : 1;
    }

    private void OnSlashFX()
    {
        // The slash effect spawns 0.1 below the mole and 1.5 units ahead in its facing direction,
        // and it is mirrored when facing right.
        DestroyAtAnim slash_fx = Instantiate(SlashFX, new Vector2(transform.position.x, transform.position.y - 0.1f), Quaternion.identity);
        if (_moveForward.dir == 1)
        {
            slash_fx.GetComponent<SpriteRenderer>().flipX = true;
            slash_fx.transform.position = new Vector3(gameObject.transform.position.x + 1.5f, slash_fx.transform.position.y, 0f);
        }
        else
        {
            slash_fx.transform.position = new Vector3(gameObject.transform.position.x - 1.5f, slash_fx.transform.position.y, 0f);
        }
    }

    private void OnStepForward()
    {
        _moveForward.speed = 10;
        _moveForward.deceleration = .8f;
    }

    private void OnStepBackward()
    {
        _moveForward.speed = -3.5f;
        _moveForward.deceleration = 0.8f;
    }
    private void Ondeath()
    {
        // Spawns one explosion effect, offset by up to 0.4 units horizontally and 0.32 vertically.
        Instantiate(BoomEffect, new Vector3(transform.position.x + UnityEngine.Random.Range(-0.4f, 0.4f), transform.position.y + UnityEngine.Random.Range(-0.32f, 0.32f), 0), Quaternion.identity);
    }

    void OnEarthFountainBIG()
    {
        _audioSource.pitch = 0.96f + Random.Range(0f, 0.03f);
        _audioSource.PlayOneShot(digoff, 0.85f * AudioSfxController.GetSfxVolume());
        // Six dirt particles launch at 45 to 134 degrees. The integer Random.Range calls give a
        // horizontal factor of -4 to 3 and a vertical one of 4 to 14.
        for (int i = 0; i < 6; i++)
        {
            FadeEffect particle = Instantiate(earth_particle, new Vector2(transform.position.x + Random.Range(-0.2f, 0.09f), transform.position.y - 0.52f), Quaternion.identity);
            float angle = Random.Range(45, 135) / 180f * Mathf.PI;
            particle.GetComponent<Rigidbody2D>().velocity = new Vector3(Random.Range(-4, 4) * Mathf.Cos(angle), Random.Range(4, 15) * Mathf.Sin(angle));
        }
    }

    void OnDisableCollisions()
    {
        gameObject.layer = 11; // ground
    }

    protected override void OnEnemyReset(EventNotifier.Event e)
    {
        // Dig state is cleared before the base reset, so a reset mole is neither hidden nor
        // steering toward an old dig point.
        digpoint = null;
        goingdigging = false;
        underground = false;
        base.OnEnemyReset(e);
    }

    private void onLifespanComplete()
    {
        // Ends a lifespan mole: it becomes invulnerable and is flung 8 units up and back against
        // its facing. It then stops moving itself, is marked dead, and reports its removal through
        // deathDelegate and a monsterkill event.
        Invulnerable = true;
        _anim.Play("wolfmole_minion_jump_anim");
        _moveForward.rigi.velocity = new Vector2(_moveForward.dir * -8, 8);
        _moveForward.enabled = false;
        _npcid.state = State.dead;
        if (deathDelegate != null)
        {
            deathDelegate();
        }
        GlobalEvents.SendEvent(new monsterkill(gameObject, false, false));
    }
}
