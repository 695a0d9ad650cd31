/*
 * Runs a boss that moves between clinging to the ceiling and attacking on the ground, taking its
 * attacks from designer-set sequences that change as its life falls. Awake turns every action
 * state's sequences into action delegates and registers each state's HP threshold with a
 * BossStateHandler; when that handler changes state, EnterActionState resets the sequence.
 * ChooseAction gives the base brain one sequence step at a time. FixedUpdate runs the timers,
 * gravity ramps, explosions, rune recentering and regeneration. The animation handlers, such as
 * OnJump and OnTeleport, do the actual moves, so flags set by actions only take effect when those
 * handlers run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
public class GeneralAncientBlobBrain : NPCBrain
{
    public bool movejump;
    /// <summary>
    /// Number of finished sequences left before ChooseAction forces a ceiling teleport; after each
    /// forced teleport it is re-rolled to 1 or 2.
    /// </summary>
    public int number_of_seq_before_summon = 2;
    public float jumpforwardspeed;
    /// <summary>
    /// Set to 3 by both rush actions and counted down by OnRush; FixedUpdate copies it to the
    /// animator each step, so the rush animation can see how many pushes remain.
    /// </summary>
    private int rushloops;
    /// <summary>
    /// True while the boss clings to the ceiling, and ChooseAction returns early while it is set.
    /// Awake overwrites this initial value with StartUpsideDown.
    /// </summary>
    private bool upside_down = true;
    /// <summary>
    /// Paired with upside_down. When upside_down is true and this is false, FixedUpdate runs its
    /// one-time ceiling setup and sets this back to true, so the setup and the minion summon run
    /// once for each ceiling visit.
    /// </summary>
    private bool has_stuckup = true;
    /// <summary>
    /// While true, FixedUpdate raises gravityScale by 0.2 per step until it reaches 8, so a crush
    /// teleport starts with a slow fall that speeds up.
    /// </summary>
    private bool gravity_gradual_rise = false;
    public bool StartUpsideDown = true;
    /// <summary>
    /// Starts below zero so the recenter block in FixedUpdate, which needs a value of at least 0,
    /// stays idle until OnExplodeEnd sets it to 1.
    /// </summary>
    private float timer_recenter_rune = -0.1f;
    public GameObject center;
    public bool teleport_ceiling;
    public bool teleport_topcrush;
    public bool teleport_leftcrush;
    public bool teleport_rightcrush;
    public bool noReverseGravityAtStart;
    /// <summary>
    /// Makes sure the first top crush is forced once, as soon as the boss is upside down in an
    /// action state above 1.
    /// </summary>
    private bool has_teletopcrushed_before = false;
    public GameObject runedestroy_scene;
    public GameObject rune;
    public GameObject summonedblob;
    public bool is_exploded = false;
    public FadeEffect Earthparticle;
    public FadeEffect Earthparticle2;
    public FadeEffect largeblobparticle;
    public FadeEffect largeblobparticle2;
    public FadeEffect largeblobparticle3;
    public DestroyAtAnim runeslash;
    public FadeEffect largeblobparticlereverse;
    /// <summary>
    /// Never cleared, so the explosion triggered at 47% life happens only once.
    /// </summary>
    private bool has_exploded_1 = false;
    /// <summary>
    /// Set by every explosion and cleared by OnExplodeEnd, so the 3% explosion can't start again
    /// while an explosion is still running.
    /// </summary>
    private bool has_exploded_2 = false;
    public Collider2D collider2d;
    public GameObject charge_particle_spawn;
    public GameObject ambientsoundmanager_blurble;
    public FadeEffect FadeEffect4;
    private float regen_particle_cooldown = 0.0f;
    /// <summary>
    /// Counted down at five times fixed time, so the 0.7 that ChooseAction sets lasts about 0.14
    /// seconds.
    /// </summary>
    private float sequencecooldown = 0;
    /// <summary>
    /// Names of animator parameters that FixedUpdate writes on every step.
    /// </summary>
    private const string RUSH_LOOPS = "rushloops";
    private const string TELE_CEIL = "teleportceiling";
    private bool regenerating = false;
    /// <summary>
    /// Count of summoned minions that OnSummonBlobs keeps; it decides whether the side pair of
    /// blobs is added.
    /// </summary>
    private int minion_count = 0;
    private float fliprecovertime;
    /// <summary>
    /// Grows at five times fixed time while the fall animation plays, and is reset to 0 otherwise;
    /// left and right crush teleports wait until it passes 0.25.
    /// </summary>
    private float timer_fallanim;
    /// <summary>
    /// Minimum gap between light-aura hits on the rune, set to 0.15 seconds per hit.
    /// </summary>
    private float rune_hurt_cooldown;
    /// <summary>
    /// Set when the rune is hit while regenerating. It lets regeneration end early at 6% life, and
    /// it is cleared whenever the boss is neither regenerating nor exploded.
    /// </summary>
    private bool rune_was_hurt_this_regen;
    /// <summary>
    /// Minimum time regeneration must last: 6 seconds when it starts, and raised to 1 second by a
    /// rune hit that comes after it has run out.
    /// </summary>
    private float minimum_regen_time = 0;
    /// <summary>
    /// Summoned minions. Entries are removed on monsterkill events, and any left are destroyed in
    /// ApplyDeath.
    /// </summary>
    private List<GameObject> bloblist;
    /// <summary>
    /// Spring that pulls the exploded body toward the arena center; its anchor and frequency are
    /// raised in FixedUpdate.
    /// </summary>
    private SpringJoint2D spring;
    private AudioSource _audioSource;
    public AudioClip blobmove;
    public AudioClip blobjump;
    public AudioClip blobjump2;
    public AudioClip blobland;
    public AudioClip blobland2;
    public AudioClip blobland3;
    public AudioClip runeslashsound;
    public AudioClip rumble;
    public AudioClip recreate;
    public AudioClip rune_shimmer;
    public AudioClip teleportsound;
    /// <summary>
    /// Re-rolled on every FixedUpdate from the current state's TopCrushRange; OnJump queues a top
    /// crush when it is above 2.
    /// </summary>
    private int topcrush_randomizer;
    /// <summary>
    /// Index into the current state's PossibleSequences (not into ActionSequences). Within this
    /// class, only EnterActionState changes it.
    /// </summary>
    private int _currentSequence = 0;
    /// <summary>
    /// Index of the last step run in the current sequence; -1 means the next ChooseAction starts at
    /// step 0.
    /// </summary>
    private int current_sequence_step = -1;
    private BossStateHandler _stateHandler;

    /// <summary>
    /// The integer values are the action ids given to AddAction and stored in _actionChoice. EMPTY
    /// is 0, the value ChooseAction and the explosion code use when no action should run, and Awake
    /// maps it to a null delegate.
    /// </summary>
    public enum BlobBossAction
    {
        EMPTY,
        teleportceiling,
        jumpup,
        shortjumphero,
        longjumphero,
        longjumpcenter,
        rush_hero,
        rush_center,
        shortrightteleport,
        shortleftteleport,
        Wait,
    }

    [System.Serializable]
    public class BlobBossActionState
    {
        public string Name;
        /// <summary>
        /// Percentage of the life read in Awake. With 50 and a life of 2000, Awake registers a
        /// threshold of 1000.
        /// </summary>
        public float HpThreshold;
        /// <summary>
        /// Indices into ActionSequences. EnterActionState and ChooseAction need at least one valid
        /// entry.
        /// </summary>
        public int[] PossibleSequences;
        /// <summary>
        /// X is the inclusive lower bound and Y the exclusive upper bound of the integer roll. With
        /// X=0 and Y=5 the roll is 0 to 4, and only 3 or 4 passes OnJump's check of more than 2.
        /// </summary>
        public IntegerVector TopCrushRange;
    }

    [System.Serializable]
    public class BlobBossActionSequence
    {
        public string Name;
        public BlobBossAction[] ActionSequence;
    }
    /// <summary>
    /// Indexed by CurrentActionState, which GetCurrentState reads directly.
    /// </summary>
    public BlobBossActionState[] ActionStates;
    public BlobBossActionSequence[] ActionSequences;
    public UnityEvent OnDeath;


    protected override void Awake()
    {
        base.Awake();
        _audioSource = GetComponent<AudioSource>();
        // Maps every enum value to its action method. Awake's loop looks actions up here by value,
        // so each value that can appear in a sequence needs an entry.
        var dict = new Dictionary<BlobBossAction, DoActionDelegate>
        {
            {BlobBossAction.EMPTY, null},
            {BlobBossAction.Wait, waitAction},
            {BlobBossAction.jumpup, jumpUpAction},
            {BlobBossAction.shortjumphero, shortJumpHeroAction},
            {BlobBossAction.longjumphero, longJumpHeroAction},
            {BlobBossAction.longjumpcenter, longJumpCenterAction},
            {BlobBossAction.rush_hero, rushHeroAction},
            {BlobBossAction.rush_center, rushCenterAction},
            {BlobBossAction.shortrightteleport, shortRightTeleportAction},
            {BlobBossAction.shortleftteleport, shortLeftTeleportAction},
            {BlobBossAction.teleportceiling, teleportCeilingAction},
        };

        _stateHandler = GetComponent<BossStateHandler>();

        // Both flags start equal, so a boss starting upside down counts as already stuck up and
        // skips the ceiling setup and the summon in FixedUpdate at the start.
        upside_down = StartUpsideDown;
        has_stuckup = StartUpsideDown;
        for (int i = 0; i < ActionStates.Length; ++i)
        {
            BlobBossActionState state = ActionStates[i];
            // teleportceiling is registered in every state even when no sequence lists it, because
            // ChooseAction can force it after any sequence ends.
            AddAction(dict[BlobBossAction.teleportceiling], i, (int)BlobBossAction.teleportceiling);
            for (int j = 0; j < state.PossibleSequences.Length; ++j)
            {
                BlobBossActionSequence sequence = ActionSequences[state.PossibleSequences[j]];
                for (int k = 0; k < sequence.ActionSequence.Length; ++k)
                {
                    BlobBossAction action = sequence.ActionSequence[k];
                    // The same action can appear in several sequences of one state; this check
                    // registers it only once per state.
                    if (!hasActionInState(i, (int)action))
                    {
                        AddAction(dict[action], i, (int)action);
                    }
                }
            }

            // The threshold uses the life at Awake, rounded to an int. For example, 47.5 percent
            // of 1000 becomes 475.
            if (_stateHandler != null)
                _stateHandler.AddState(i, onEnterState, null, Mathf.RoundToInt(state.HpThreshold / 100 * _npcid.life));
        }
    }

    protected override void Start()
    {
        // Created here instead of in Awake. OnSummonBlobs, OnMinionDeath and ApplyDeath all use
        // it, so they depend on Start having run.
        bloblist = new List<GameObject>();
        spring = GetComponent<SpringJoint2D>();
        GlobalEvents.Listen("monsterkill", this, OnMinionDeath);

        // fixes an error where the Blob in the first room of the Ancient Column seems to appear on the ground instead of the ceiling
        if (!noReverseGravityAtStart)
        {
            // A small negative gravity scale pulls the body upward onto the ceiling, and the
            // collision check is turned off so it stays there.
            _moveForward.no_gravity = true;
            _moveForward.rigi.gravityScale = -0.5f;
            _lookForward.needscollision = false;
        }
    }

    /// <summary>
    /// Empty overrides, so the base class's awareness handling does not run for this boss.
    /// </summary>
    protected override void BecomeAware()
    {
    }

    protected override void BecomeUnaware()
    {
    }

    private void onEnterState()
    {
        // Callback registered with the state handler in Awake; it moves the boss into whatever HP
        // state the handler now reports.
        EnterActionState(_stateHandler.CurrentState);
    }

    public void EnterActionState(int newState)
    {
        // Resetting the step to -1 makes the next ChooseAction start the new state's sequence at
        // step 0.
        CurrentActionState = newState;
        current_sequence_step = -1;
        BlobBossActionState state = GetCurrentState();

        // Integer Random.Range excludes its maximum, so with three possible sequences this picks
        // 0, 1 or 2. The pick then stays fixed until the next state change.
        _currentSequence = Random.Range(0, state.PossibleSequences.Length);
    }

    protected override void FixedUpdate()
    {
        // Animator Setting
        _anim.SetInteger(RUSH_LOOPS, rushloops);
        _anim.SetBool(TELE_CEIL, teleport_ceiling);

        // The ramp adds 0.2 per fixed step. Starting at 1 after a top crush, it reaches the cap of
        // 8 after 35 steps.
        if ((gravity_gradual_rise) && _moveForward.rigi.gravityScale < 8)
        {
            _moveForward.rigi.gravityScale += 0.2f;
        }
        // Caps any gravity scale at 8, not only scales that are ramping, and stops the ramp once
        // the cap is reached.
        if (_moveForward.rigi.gravityScale >= 8)
        {
            _moveForward.rigi.gravityScale = 8;
            gravity_gradual_rise = false;
        }
        if (minimum_regen_time > 0)
        {
            minimum_regen_time -= Time.fixedDeltaTime;
        }
        if (timer_recenter_rune > 0)
        {
            timer_recenter_rune -= Time.fixedDeltaTime;
        }
        if (regen_particle_cooldown > 0)
        {
            regen_particle_cooldown -= Time.fixedDeltaTime;
        }
        if (rune_hurt_cooldown > 0)
        {
            rune_hurt_cooldown -= Time.fixedDeltaTime;
        }
        if (sequencecooldown > 0)
        {
            // Counted down at five times fixed time, so 0.7 clears in about 0.14 seconds.
            sequencecooldown -= 5f * Time.fixedDeltaTime;
        }
        // While regenerating, a burst of 2 to 6 particles starts every 0.1 to 0.5 seconds.
        if (regenerating && regen_particle_cooldown <= 0)
        {
            regen_particle_cooldown = UnityEngine.Random.Range(0.1f, 0.5f);
            StartCoroutine(RegenParticle(Random.Range(2, 7)));
        }
        // The exploded body drifts 0.02 per step toward x between -5 and 5, and sinks 0.3 per step
        // while above y 4.
        if (is_exploded)
        {
            if ((transform.position.x < -5f))
            {
                transform.SetX(transform.position.x + 0.02f);
            }
            else if ((transform.position.x > 5f))
            {
                transform.SetX(transform.position.x - 0.02f);
            }
            if (transform.position.y > 4)
            {
                transform.SetY(transform.position.y - 0.3f);
            }
        }
        if (regenerating)
        {
            // Regeneration adds 2 life per fixed step. At a 0.02 second step, that is 100 life per
            // second.
            _npcid.life += 2;
            gameObject.layer = 22;
            if (!ambientsoundmanager_blurble.activeInHierarchy && _npcid.life > 0)
            {
                ambientsoundmanager_blurble.SetActive(true);
            }
        }
        if (!regenerating && !is_exploded)
        {
            rune_was_hurt_this_regen = false;
            // Played on every step while the boss is whole, which keeps the rune in its idle
            // animation.
            rune.GetComponent<Animator>().Play("ancientblob_rune_idle_anim");
            if (ambientsoundmanager_blurble.activeInHierarchy || _npcid.life <= 0)
            {
                ambientsoundmanager_blurble.SetActive(false);
            }
        }


        // One-time ceiling setup after OnTeleport has set upside_down. The delay before the drop
        // shrinks with the state: 7.5 in state 0, and 5.5 in state 2.
        if (upside_down == true && has_stuckup == false)
        {
            _moveForward.no_gravity = true;
            _moveForward.rigi.gravityScale = -0.5f;
            ActionDelay = 7.5f - CurrentActionState;
            _lookForward.needscollision = false;
            _moveForward.speed = 0;
            has_stuckup = true;
            OnSummonBlobs();
        }
        // The first time the boss is upside down in a state above 1, a top crush is queued
        // whatever the randomizer rolls.
        if (!has_teletopcrushed_before)
        {
            if (CurrentActionState > 1)
            {
                if (upside_down == true)
                {
                    teleport_topcrush = true;
                    has_teletopcrushed_before = true;
                }
            }
        }

        // While stuck up, each time the delay runs out the jump-fall animation plays and the delay
        // is reset to 8.5 minus the state. The drop itself is handled by the upside_down branch of
        // OnJump.
        if ((upside_down == true) && has_stuckup == true && ActionDelay <= 0)
        {
            _anim.Play("ancientblob_body_jumpfall_anim");
            ActionDelay = 8.5f - CurrentActionState;
        }
        IntegerVector topcrushrange = GetCurrentState().TopCrushRange;
        topcrush_randomizer = UnityEngine.Random.Range(topcrushrange.X, topcrushrange.Y);

        // By operator precedence this is (life <= 47% and grounded and not yet exploded once) or
        // (life <= 3% and not currently exploded or exploding). The first explosion waits for the boss to be on
        // the ground; the low-health one does not.
        if ((float)_npcid.life / _npcid.maxlife <= 0.47f && _moveForward.grounded == true && !has_exploded_1 || (float)_npcid.life / _npcid.maxlife <= 0.03f && !is_exploded && !has_exploded_2)
        {
            // With maxlife 1000, reaching 470 life while grounded triggers the first explosion,
            // and 30 life triggers the second. Both mark has_exploded_2, so the 3% check waits for
            // OnExplodeEnd.
            if (!has_exploded_1)
            {
                has_exploded_1 = true;
            }
            has_exploded_2 = true;
            _anim.Play("ancientblob_body_explodeground_anim");
            _audioSource.pitch = 0.7f + UnityEngine.Random.Range(0f, 0.4f);
            _audioSource.PlayOneShot(blobland2, UnityEngine.Random.Range(0.95f, 1.1f) * AudioSfxController.GetSfxVolume());
            // Stops the body, removes gravity and collision, switches its layer, clears the
            // pending action and sets a 10 second delay, so it stays put while the explosion
            // animation plays.
            _moveForward.rigi.velocity = new Vector2(0, 0);
            jumpforwardspeed = 0f;
            _moveForward.grounded = false;
            _moveForward.rigi.gravityScale = 0f;
            _moveForward.no_gravity = true;
            _lookForward.needscollision = false;
            gameObject.layer = 27;
            _actionChoice = 0;
            ActionDelay = 10f;
            Onbigparticleblob();
            StartCoroutine(RegenParticle(2));
            StartCoroutine(OnJumpParticle());

        }

        // Runs once, when the timer set by OnExplodeEnd drops into the range 0 to 0.1. The spring
        // is turned on, and the guard on the spring keeps this from running again. The speed is
        // twice the distance to the center, so a body 4 units away gets a speed of 8.
        if (timer_recenter_rune >= 0f && timer_recenter_rune < 0.1f && !spring.isActiveAndEnabled)
        {
            spring.enabled = true;
            if (transform.position.x < center.transform.position.x)
            {
                _moveForward.dir = -1;
            }
            else
            {
                _moveForward.dir = 1;
            }
            float distfromcenter = Vector2.Distance(transform.position, center.transform.position);
            _moveForward.speed = distfromcenter * 2;
        }


        // The spring stiffens by 0.01 per step until its frequency reaches 2.
        if (spring.isActiveAndEnabled && spring.frequency < 2)
        {
            spring.frequency += 0.01f;
        }

        // OnExplodeEnd sets the anchor to y -2.5, and it rises 0.17 per step from there; it passes
        // 2.8 after 32 steps, which starts regeneration below.
        if (spring.connectedAnchor.y < 3.2f && timer_recenter_rune < 0.1f)
        {
            spring.connectedAnchor = new Vector2(0, spring.connectedAnchor.y + 0.17f);
        }

        // Regeneration starts once the anchor is high enough while the body is exploded. The
        // collider is turned off, and the regeneration must last at least 6 seconds.
        if (spring.connectedAnchor.y >= 2.8f && is_exploded && !regenerating)
        {
            regenerating = true;
            collider2d.enabled = false;
            minimum_regen_time = 6f;
            GlobalStats.SetSwitchState("ancientblob_regen1", true);
        }
        // Regenerate End: the rune was hurt, the blob is fully regenerated, or it regained 25% life in a later state after the minimum regen time.
        if (regenerating && (minimum_regen_time <= 0 && rune_was_hurt_this_regen && ((float)_npcid.life / _npcid.maxlife) >= (60f / 1000f) || (regenerating && _npcid.life >= _npcid.maxlife) || (regenerating && minimum_regen_time <= 0 && (float)_npcid.life / _npcid.maxlife >= 0.25f && CurrentActionState >= 3)))
        {
            // Ends regeneration: the body is shown again, the reappear animation plays, and
            // collision checks come back. OnRecreate later restores gravity and turns off the
            // spring.
            is_exploded = false;
            regenerating = false;
            _spriteRenderer.enabled = true;
            _anim.Play("ancientblob_body_reappear_anim");
            StartCoroutine(RegenParticle(10));
            StartCoroutine(OnJumpParticle());
            _audioSource.pitch = 0.7f + UnityEngine.Random.Range(0f, 0.4f);
            _audioSource.PlayOneShot(recreate, UnityEngine.Random.Range(0.95f, 1.1f) * AudioSfxController.GetSfxVolume());
            _lookForward.needscollision = true;
        }

        // Teleports start from the fall animation. Ceiling and top crush teleports start at once;
        // left and right crushes wait until timer_fallanim passes 0.25, about 0.05 seconds at the
        // 5x rate.
        if (_anim.GetCurrentAnimatorStateInfo(0).IsName("ancientblob_body_fall_anim"))
        {
            timer_fallanim += 5f * Time.fixedDeltaTime;
            if ((teleport_ceiling == true || teleport_topcrush == true) || ((teleport_leftcrush == true || teleport_rightcrush == true) && timer_fallanim > 0.25f))
            {
                _audioSource.pitch = 0.7f + UnityEngine.Random.Range(0f, 0.4f);
                _audioSource.PlayOneShot(teleportsound, UnityEngine.Random.Range(0.85f, 1f) * AudioSfxController.GetSfxVolume());
                _anim.Play("ancientblob_body_teleport_anim");

                // Gravity and vertical speed are cleared so the body hangs in place until
                // OnTeleport moves it.
                _moveForward.no_gravity = true;
                _moveForward.rigi.gravityScale = 0;
                _moveForward.rigi.velocity = new Vector2(_moveForward.rigi.velocity.x, 0);
            }
        }
        if (!_anim.GetCurrentAnimatorStateInfo(0).IsName("ancientblob_body_fall_anim"))
        {
            timer_fallanim = 0;
        }

        // The base update runs after the boss-specific logic, so it sees the flags, speeds and
        // delays set above in the same step.
        base.FixedUpdate();
        if (_moveForward.grounded)
        {
            // On the ground, deceleration returns to 0.6, except during the charge and rush
            // animations, which keep the 0.92 that OnRush sets.
            if (!_anim.GetCurrentAnimatorStateInfo(0).IsName("ancientblob_body_rush_anim"))
            {
                if (!_anim.GetCurrentAnimatorStateInfo(0).IsName("ancientblob_body_readycharge_anim"))
                {
                    _moveForward.deceleration = 0.6f;
                }
            }
        }
        // Facing follows the movement direction; a dir of 0 counts as right.
        if (_moveForward.dir == -1)
        {
            _lookForward.direction = monsterdirection.left;
        }
        else
        {
            _lookForward.direction = monsterdirection.right;
        }
        // Landing ends the jump state that OnJump, OnRecreate and the stun code rely on.
        if (_moveForward.grounded && _npcid.state == State.jump)
        {
            _npcid.state = State.normal;
        }

        // While stunned and alive, the boss is pushed along its direction with a force of 1500
        // times the remaining stun time, and its own movement speed is cleared.
        if (_stunTimer > 0 && _npcid.life > 0)
        {
            _moveForward.rigi.AddForce(new UnityEngine.Vector2(0.1f, 0f));
            _moveForward.rigi.AddForce(new UnityEngine.Vector2(_stunTimer * 1500 * _moveForward.dir, 0f));
            _moveForward.speed = 0;
        }
    }

    protected override void UpdateActionDelay()
    {
        // The action delay doesn't count down while exploded, so no new action is chosen until the
        // body reappears.
        if (!is_exploded)
        {
            base.UpdateActionDelay();
        }
    }

    protected override void ChooseAction()
    {
        // No sequence steps are taken on the ceiling; the drop is run from FixedUpdate instead.
        if (upside_down)
        {
            return;
        }
        // Cleared first, so each early return below leaves no action to run.
        _actionChoice = 0;
        if (sequencecooldown > 0)
        {
            return;
        }
        BlobBossActionState state = GetCurrentState();
        BlobBossActionSequence sequence = ActionSequences[state.PossibleSequences[_currentSequence]];
        // Every call that goes past the cooldown starts a short cooldown and moves one step
        // forward.
        sequencecooldown = 0.7f;
        ++current_sequence_step;
        // The sequence is finished. The same sequence plays again next time, because only
        // EnterActionState picks a new one.
        if (current_sequence_step >= sequence.ActionSequence.Length)
        {
            // We've ended the attack sequence. Stay idle for a little bit before choosing a new sequence
            current_sequence_step = -1;

            // With a count of 2: the first sequence end makes it 1, the second makes it 0, and the
            // third forces a ceiling teleport and re-rolls the count to 1 or 2.
            if (number_of_seq_before_summon <= 0)
            {
                sequencecooldown = 0.3f;
                number_of_seq_before_summon = Random.Range(1, 3);
                _actionChoice = (int)BlobBossAction.teleportceiling;
            }
            else
            {
                number_of_seq_before_summon -= 1;
            }
            ActionDelay = 1f;
        }
        else
        {
            // Execute next attack in sequence
            _actionChoice = (int)sequence.ActionSequence[current_sequence_step];
        }
    }

    protected override void ApplyDeath()
    {
        // Hides the body and its ambient sound, shows the rune-destroy object if one is set, and
        // destroys every remaining minion before the base death handling.
        _spriteRenderer.enabled = false;
        ambientsoundmanager_blurble.SetActive(false);
        if (runedestroy_scene != null)
        {
            runedestroy_scene.SetActive(true);
        }
        for (int i = 0; i < bloblist.Count; i++)
        {
            Destroy(bloblist[i]);
        }
        base.ApplyDeath();
        // The death event runs after the base death handling.
        if (OnDeath != null)
        {
            OnDeath.Invoke();
        }
    }

    //--------Actions--------
    public void waitAction()
    {
        // Does nothing except wait one second before the next choice.
        ActionDelay = 1f;
    }

    public void jumpUpAction()
    {
        _anim.Play("ancientblob_body_jump_anim");
        ActionDelay = 10f;
    }

    public void shortJumpHeroAction()
    {
        // Turns toward the player. A player directly above the boss counts as being on the right.
        if (PlayerReference.Transform.position.x < transform.position.x)
        {
            _moveForward.dir = -1;
        }
        else
        {
            _moveForward.dir = 1;
        }
        // The jump gets shorter in later states: 11.5 in state 0 and 8.5 in state 3. The forward
        // speed is used when OnJump runs.
        jumpforwardspeed = 11.5f - CurrentActionState;
        _anim.Play("ancientblob_body_jump_anim");
        ActionDelay = 7f + UnityEngine.Random.Range(0f, 2.5f);
    }

    public void longJumpHeroAction()
    {
        if (PlayerReference.Transform.position.x < transform.position.x)
        {
            _moveForward.dir = -1;
        }
        else
        {
            _moveForward.dir = 1;
        }
        jumpforwardspeed = 15f;
        _anim.Play("ancientblob_body_jump_anim");
        // The integer Random.Range gives 0 or 1, so the delay is 9 or 10.
        ActionDelay = 9 + UnityEngine.Random.Range(0, 2);
    }

    public void longJumpCenterAction()
    {
        // Picks its direction from world x 0, while the jump speed below uses the distance to the
        // center object.
        if (transform.position.x > 0)
        {
            _moveForward.dir = -1;
        }
        else
        {
            _moveForward.dir = 1;
        }
        float distfromcenter = Vector2.Distance(transform.position, center.transform.position);
        // The speed grows with the distance, so a boss 6 units from the center jumps at speed 7.
        jumpforwardspeed = 1f + distfromcenter;
        _anim.Play("ancientblob_body_jump_anim");
        ActionDelay = 11.5f - CurrentActionState;
    }

    public void rushHeroAction()
    {
        // Within x -8 to 8 the boss charges along the ground; outside that range it jumps toward
        // the player instead.
        if (PlayerReference.Transform.position.x > -8 && PlayerReference.Transform.position.x < 8)
        {
            if (PlayerReference.Transform.position.x < transform.position.x)
            {
                _moveForward.dir = -1;
            }
            else
            {
                _moveForward.dir = 1;
            }
            _anim.Play("ancientblob_body_readycharge_anim");
            _audioSource.pitch = 0.7f + UnityEngine.Random.Range(0f, 0.4f);
            _audioSource.PlayOneShot(blobmove, UnityEngine.Random.Range(0.95f, 1.1f) * AudioSfxController.GetSfxVolume());
        }
        else
        {
            if (PlayerReference.Transform.position.x < transform.position.x)
            {
                _moveForward.dir = -1;
            }
            else
            {
                _moveForward.dir = 1;
            }
            // CurrentActionState/2 is integer division, so in state 3 it subtracts 1, and the
            // speed is 10.5 or 11.5.
            jumpforwardspeed = 11.5f + UnityEngine.Random.Range(0, 2) - CurrentActionState / 2;
            _anim.Play("ancientblob_body_jump_anim");
        }
        ActionDelay = 10 + UnityEngine.Random.Range(0, 2);
        // Set in both branches, which gives the rush animation three pushes through OnRush.
        rushloops = 3;
    }

    public void rushCenterAction()
    {
        if (transform.position.x > 0)
        {
            _moveForward.dir = -1;
        }
        else
        {
            _moveForward.dir = 1;
        }
        _anim.Play("ancientblob_body_readycharge_anim");
        _audioSource.pitch = 0.7f + UnityEngine.Random.Range(0f, 0.4f);
        _audioSource.PlayOneShot(blobmove, UnityEngine.Random.Range(0.95f, 1.1f) * AudioSfxController.GetSfxVolume());
        ActionDelay = 10f;
        rushloops = 3;
    }

    public void teleportCeilingAction()
    {
        // Clears any queued crush so that only teleport_ceiling is active when OnTeleport runs.
        if (teleport_leftcrush || teleport_rightcrush || teleport_topcrush)
        {
            teleport_leftcrush = false;
            teleport_rightcrush = false;
            teleport_topcrush = false;
        }
        jumpforwardspeed = 0f;
        // The delay is 3.5 or 4.5. The jump animation leads to the fall animation, where
        // FixedUpdate starts the teleport.
        ActionDelay = 3.5f + UnityEngine.Random.Range(0, 2);
        _moveForward.rigi.velocity = new Vector2(0, 0);
        _anim.Play("ancientblob_body_jump_anim");
        teleport_ceiling = true;
    }

    public void shortRightTeleportAction()
    {
        ActionDelay = 6f;
        _moveForward.dir = 1;
        _anim.Play("ancientblob_body_jump_anim");
        // The right crush is used only when the boss is left of x 10 and the player is right of x
        // -8. Otherwise the boss falls back to a top crush with no forward speed.
        if (transform.position.x < 10 && PlayerReference.Transform.position.x > -8)
        {
            teleport_rightcrush = true;
            jumpforwardspeed = 10f;
            return;
        }
        teleport_topcrush = true;
        jumpforwardspeed = 0f;
        has_teletopcrushed_before = true;
    }

    public void shortLeftTeleportAction()
    {
        ActionDelay = 6f;
        _moveForward.dir = -1;
        _anim.Play("ancientblob_body_jump_anim");
        // Mirror of the right teleport: the boss must be right of x -10 and the player left of x
        // 8, or a top crush is queued instead.
        if (transform.position.x > -10 && PlayerReference.Transform.position.x < 8)
        {
            teleport_leftcrush = true;
            jumpforwardspeed = 10f;
            return;
        }
        teleport_topcrush = true;
        jumpforwardspeed = 0f;
        has_teletopcrushed_before = true;
    }

    void OnMinionDeath(EventNotifier.Event e)
    {
        // Each monsterkill event lowers the count. Remove leaves the list unchanged if the killed
        // monster isn't in it.
        minion_count--;
        bloblist.Remove((e as monsterkill).monsterid);
    }

    //--------Animations--------
    private void OnLandsound()
    {
        _audioSource.pitch = BURN_INTERVAL + UnityEngine.Random.Range(0f, 0.1f);
        // Plays two landing clips over each other, each with its own random volume.
        _audioSource.PlayOneShot(blobland, UnityEngine.Random.Range(0.95f, 1f) * AudioSfxController.GetSfxVolume());
        _audioSource.PlayOneShot(blobland3, UnityEngine.Random.Range(0.95f, 1.1f) * AudioSfxController.GetSfxVolume());
    }

    private void EarthParticle()
    {

        FadeEffect fx = Instantiate(FadeEffect4, charge_particle_spawn.transform.position, Quaternion.identity);
        // The integer range gives 0 to 179 degrees. The angle in radians sets the upward speed
        // from 0 to 6, highest near 90 degrees.
        float dir = UnityEngine.Random.Range(0, 180);
        float a = (dir / (180)) * Mathf.PI;
        fx.GetComponent<Rigidbody2D>().MoveRotation(dir);
        // Multiplication comes first, so this is 3 plus a random 0 to 7 times dir: a debris piece
        // going one way.
        fx.GetComponent<Rigidbody2D>().velocity = new Vector3(3 + UnityEngine.Random.Range(0, 8) * _moveForward.dir, 6 * Mathf.Sin(a));
        var ent = UnityEngine.Random.Range(0, 2);
        // A coin flip picks between the two earth prefabs for a second piece launched the other
        // way, opposite dir.
        if (ent == 0)
        {
            FadeEffect fx2 = Instantiate(Earthparticle, charge_particle_spawn.transform.position, Quaternion.identity);
            fx2.GetComponent<Rigidbody2D>().MoveRotation(dir);
            fx2.GetComponent<Rigidbody2D>().velocity = new Vector3(5 + UnityEngine.Random.Range(0, 8) * (_moveForward.dir * -1), 6 * Mathf.Sin(a));
        }
        else
        {
            FadeEffect fx2 = Instantiate(Earthparticle2, charge_particle_spawn.transform.position, Quaternion.identity);
            fx2.GetComponent<Rigidbody2D>().MoveRotation(dir);
            fx2.GetComponent<Rigidbody2D>().velocity = new Vector3(5 + UnityEngine.Random.Range(0, 8) * (_moveForward.dir * -1), 6 * Mathf.Sin(a));
        }
    }

    private void LandQuake()
    {
        CameraShakeHelpers.ShakeWithImpact(Camera.main, 3);
    }

    /// eventually called by animator OnJump event on ancientblob_body_jump_anim
    private void OnJump()
    {
        // On the ground, this sends the boss upward and gives it the forward speed chosen by the
        // last action.
        if (!upside_down)
        {
            _moveForward.deceleration = 1f;
            if (!teleport_leftcrush || !teleport_rightcrush)
            {
                _moveForward.rigi.velocity = new Vector2(0, 37);
            }
            else
            {
                _moveForward.rigi.velocity = new Vector2(0, 45);
            }
            _moveForward.speed = jumpforwardspeed;

            _npcid.state = State.jump;
        }
        else
        {
            // On the ceiling, this drops the boss. It restores normal scale and gravity 8, pushes
            // it down at 15, and clears upside_down and has_stuckup, so OnTeleport's next ceiling
            // visit runs FixedUpdate's setup again.
            transform.localScale = new Vector3(1, 1, 1);
            _moveForward.grounded = false;
            _spriteRenderer.flipY = false;
            _moveForward.no_gravity = false;
            _moveForward.rigi.gravityScale = 8;
            has_stuckup = false;
            _actionChoice = 0;
            teleport_ceiling = false;
            _lookForward.needscollision = true;
            _moveForward.rigi.velocity = new Vector2(0, -15);
            _npcid.state = State.jump;
            upside_down = false;
            // From state 1 on, a randomizer roll above 2 queues a top crush to follow the drop.
            if (CurrentActionState >= 1)
            {
                if (topcrush_randomizer > 2)
                {
                    teleport_topcrush = true;
                    has_teletopcrushed_before = true;
                }
            }
        }
        // Cleared in both branches, so the landing check in FixedUpdate doesn't end the jump state
        // on the same step.
        _moveForward.grounded = false;
    }

    private void OnRush()
    {
        _moveForward.deceleration = 0.92f;
        // At the default 0.02 second step the factor is 1, so three remaining loops give 19.5
        // (capped at 18), then 13.5 and 7.5. The count drops after each push.
        _moveForward.speed = (rushloops * 6 + 1.5f) * (Time.fixedDeltaTime * 50);
        if (_moveForward.speed > 18f)
        {
            _moveForward.speed = 18;
        }
        rushloops--;
        CameraShakeHelpers.ShakeWithImpact(Camera.main, 1);
    }
    //Particles & Sounds

    IEnumerator RegenParticle(int particles)
    {
        // Spawns the requested number of kinematic particles around the lower body, with a short
        // pausable wait before each one.
        for (int particleblob = 0; particleblob < particles; particleblob++)
        {
            yield return PausableWait.WaitForSecondsPausable(this, UnityEngine.Random.Range(0.03f, 0.15f), true);
            FadeEffect electro = Instantiate(largeblobparticle2, this.transform.position, Quaternion.identity);
            electro.transform.position = new Vector2(this.transform.position.x + (UnityEngine.Random.Range(-0.5f, 0.5f)), this.transform.position.y + (UnityEngine.Random.Range(-1f, 0)));
            electro.GetComponent<Rigidbody2D>().isKinematic = true;
            electro.GetComponent<SpriteRenderer>().sortingLayerName = "enemies";
        }
        // Then one reverse particle is placed up to 3.5 units to the side and 2 units up or down,
        // and sent back toward the body.
        FadeEffect electro2 = Instantiate(largeblobparticlereverse, this.transform.position, Quaternion.identity);
        electro2.transform.position = new Vector2(this.transform.position.x + (UnityEngine.Random.Range(-3.5f, 3.5f)), this.transform.position.y + (UnityEngine.Random.Range(-2f, 2f)));
        float distfromitem = Vector2.Distance(electro2.transform.position, this.transform.position);


        Vector2 actualDirection = (this.transform.position - new Vector3(electro2.transform.position.x, electro2.transform.position.y + 1, 0)).normalized;
        // The direction points from a point one unit above the particle toward the body, and the
        // speed equals the starting distance, so farther particles move faster.
        electro2.GetComponent<Rigidbody2D>().velocity = actualDirection * distfromitem;
    }

    private void OnSummonBlobs()
    {
        // One minion always spawns at x -8 to 8 near y 6. The side pair is added only while the
        // count stays under 5: starting from 0 the count goes 0, 3, 6, then 7.
        GameObject blob = Instantiate(summonedblob, this.transform.position, Quaternion.identity);
        bloblist.Add(blob);
        minion_count = minion_count + 1;
        if (minion_count < 5)
        {
            GameObject blob2 = Instantiate(summonedblob, this.transform.position, Quaternion.identity);
            GameObject blob3 = Instantiate(summonedblob, this.transform.position, Quaternion.identity);
            // The side pair spawn at x -12 to 2 and x 2 to 12. Clearing grounded lets every minion
            // fall from the ceiling height.
            blob2.transform.position = new Vector3(UnityEngine.Random.Range(-12, 3), UnityEngine.Random.Range(5.85f, 6f), 0);
            blob3.transform.position = new Vector3(UnityEngine.Random.Range(2, 13), UnityEngine.Random.Range(5.85f, 6f), 0);
            blob2.GetComponent<NPCMoveForward>().grounded = false;
            blob3.GetComponent<NPCMoveForward>().grounded = false;
            bloblist.Add(blob2);
            bloblist.Add(blob3);
            minion_count = minion_count + 2;
        }
        blob.transform.position = new Vector3(UnityEngine.Random.Range(-8, 9), UnityEngine.Random.Range(5.85f, 6f), 0);
        blob.GetComponent<NPCMoveForward>().grounded = false;
    }

    private void Onbigparticleblob()
    {
        // Three chunks spread across the body, launched mostly upward at about 15 to 16 units per
        // second, with small random sideways spread.
        FadeEffect electro = Instantiate(largeblobparticle3, this.transform.position, Quaternion.identity);
        FadeEffect electro2 = Instantiate(largeblobparticle3, this.transform.position, Quaternion.identity);
        FadeEffect electro3 = Instantiate(largeblobparticle3, this.transform.position, Quaternion.identity);
        float dir = UnityEngine.Random.Range(0, 180);
        float a = (dir / (180)) * Mathf.PI;
        electro.transform.position = new Vector2(this.transform.position.x - 1.5f + (UnityEngine.Random.Range(0f, 2f)), this.transform.position.y - 0.3f + (UnityEngine.Random.Range(0f, 1f)));
        electro2.transform.position = new Vector2(this.transform.position.x - 0.5f + (UnityEngine.Random.Range(0f, 2f)), this.transform.position.y - 0.3f + (UnityEngine.Random.Range(0f, 1f)));
        electro3.transform.position = new Vector2(this.transform.position.x + 0.5f + (UnityEngine.Random.Range(0f, 2f)), this.transform.position.y - 0.3f + (UnityEngine.Random.Range(0f, 1f)));
        electro.GetComponent<Rigidbody2D>().MoveRotation(dir);
        electro.GetComponent<Rigidbody2D>().velocity = new Vector3(-5 + UnityEngine.Random.Range(-5, 3), 15 + UnityEngine.Random.Range(-5, 3) * Mathf.Sin(a), 0);
        electro2.GetComponent<Rigidbody2D>().MoveRotation(dir);
        electro2.GetComponent<Rigidbody2D>().velocity = new Vector3(-4 + UnityEngine.Random.Range(0, 9), 16 + UnityEngine.Random.Range(-5, 6) * Mathf.Sin(a), 0);
        electro3.GetComponent<Rigidbody2D>().MoveRotation(dir);
        electro3.GetComponent<Rigidbody2D>().velocity = new Vector3(5 + UnityEngine.Random.Range(-3, 5), 15 + UnityEngine.Random.Range(-5, 3) * Mathf.Sin(a), 0);
    }

    IEnumerator OnJumpParticle()
    {
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            // The start value is 3 or 4, so each call spawns 2 or 1 particles, with the prefab
            // picked by a coin flip.
            for (int particleblob = UnityEngine.Random.Range(3, 5); particleblob < 5; particleblob++)
            {
                yield return PausableWait.WaitForSecondsPausable(this, UnityEngine.Random.Range(0.1f, 0.22f), true);
                FadeEffect electro = Instantiate(largeblobparticle, this.transform.position, Quaternion.identity);
                electro.transform.position = new Vector2(this.transform.position.x - 1 + (UnityEngine.Random.Range(0f, 2f)), this.transform.position.y - 0.6f + (UnityEngine.Random.Range(0f, 1f)));
                // The horizontal speed is 1, or 1 minus dir, which sends the particles against the
                // direction of movement.
                electro.GetComponent<Rigidbody2D>().velocity = new Vector2(1 + UnityEngine.Random.Range(0, 2) * (_moveForward.dir * -1), 1);
            }
        }
        else
        {
            for (int particleblob = UnityEngine.Random.Range(3, 5); particleblob < 5; particleblob++)
            {
                yield return PausableWait.WaitForSecondsPausable(this, UnityEngine.Random.Range(0.1f, 0.22f), true);
                FadeEffect electro = Instantiate(largeblobparticle2, this.transform.position, Quaternion.identity);
                electro.transform.position = new Vector2(this.transform.position.x - 1 + (UnityEngine.Random.Range(0f, 2f)), this.transform.position.y - 0.6f + (UnityEngine.Random.Range(0f, 1f)));
                electro.GetComponent<Rigidbody2D>().velocity = new Vector2(1 + UnityEngine.Random.Range(0, 2) * (_moveForward.dir * -1), 1);
            }
        }
    }


    private void OnJumpSound()
    {
        _audioSource.pitch = 0.9f + UnityEngine.Random.Range(0f, 0.2f);
        _audioSource.PlayOneShot(blobjump, UnityEngine.Random.Range(0.95f, 1f) * AudioSfxController.GetSfxVolume());
    }

    private void OnJumpSound2()
    {
        _audioSource.pitch = 0.5f + UnityEngine.Random.Range(0f, 0.2f);
        _audioSource.PlayOneShot(blobjump2, UnityEngine.Random.Range(0.55f, 0.7f) * AudioSfxController.GetSfxVolume());
    }

    private void OnRushSound()
    {
        _audioSource.pitch = 0.95f + UnityEngine.Random.Range(0f, 0.1f);
        _audioSource.PlayOneShot(rumble, UnityEngine.Random.Range(1.35f, 1.45f) * AudioSfxController.GetSfxVolume());
        _audioSource.PlayOneShot(blobjump2, UnityEngine.Random.Range(0.3f, 0.5f) * AudioSfxController.GetSfxVolume());
    }

    /// Eventually called by animator on OnTeleport event on ancientblob_body_teleport_anim
    private void OnTeleport()
    {
        // Moves the boss to the ceiling at y 4.5, flipped upside down. With has_stuckup already
        // cleared by OnJump, FixedUpdate then runs the ceiling setup.
        if (teleport_ceiling == true)
        {
            transform.position = new Vector3(transform.position.x, 4.5f, 0);
            transform.localScale = new Vector3(1, -1, 1);
            ActionDelay = 5f;
            upside_down = true;
        }
        if (teleport_topcrush == true)
        {
            _moveForward.rigi.velocity = new Vector2(0, _moveForward.rigi.velocity.y);
            // The boss appears above a player who is within x ±13. Otherwise it appears at the
            // nearer side wall at a random height, and then falls with gravity ramping up from 1.
            if (PlayerReference.Transform.position.x > -13 && PlayerReference.Transform.position.x < 13)
            {
                transform.position = new Vector3(PlayerReference.Transform.position.x, 4, 0);
            }
            else if (PlayerReference.Transform.position.x < -13)
            {
                transform.position = new Vector3(-12.5f, UnityEngine.Random.Range(-0.8f, 4f), 0);
            }
            else
            {
                transform.position = new Vector3(12.5f, UnityEngine.Random.Range(-0.8f, 4f), 0);
            }
            transform.localScale = new Vector3(1, 1, 1);
            ActionDelay = 8f;
            gravity_gradual_rise = true;
            _moveForward.rigi.gravityScale = 1;
            teleport_topcrush = false;
        }
        if (teleport_rightcrush == true)
        {
            // The delay shrinks by one per state. The forward speed is set to 6 only if the
            // current horizontal velocity is below 5.
            ActionDelay = 8 - CurrentActionState;
            if (_moveForward.rigi.velocity.x < 5f)
            {
                _moveForward.speed = 6.0f;
            }
            // The boss appears 4.5 units to the left of the player, or at x -13 when the player is
            // at x -8 or further left, and then slides right into them.
            if (PlayerReference.Transform.position.x > -8)
            {
                transform.position = new Vector3(PlayerReference.Transform.position.x - 4.5f, 2.5f, 0);
            }
            else
            {
                transform.position = new Vector3(-13f, 2.5f, 0);
            }
            transform.localScale = new Vector3(1, 1, 1);
            gravity_gradual_rise = true;
            _moveForward.rigi.gravityScale = 3.3f;
            teleport_rightcrush = false;
        }
        if (teleport_leftcrush == true)
        {
            // Mirror of the right crush: the boss appears 4.5 units to the right of the player, or
            // at x 13, and moves left at speed -6.
            ActionDelay = 8 - CurrentActionState;
            if (_moveForward.rigi.velocity.x > -5f)
            {
                _moveForward.speed = -6.0f;
            }
            if (PlayerReference.Transform.position.x < 8)
            {
                transform.position = new Vector3(PlayerReference.Transform.position.x + 4.5f, 2.5f, 0);
            }
            else
            {
                transform.position = new Vector3(13f, 2.5f, 0);
            }
            transform.localScale = new Vector3(1, 1, 1);
            gravity_gradual_rise = true;
            _moveForward.rigi.gravityScale = 3.3f;
            teleport_leftcrush = false;
        }
    }

    private void OnTeleportAppearSound()
    {
        _audioSource.pitch = 0.5f + UnityEngine.Random.Range(0f, 0.1f);
        _audioSource.PlayOneShot(teleportsound, UnityEngine.Random.Range(0.25f, 0.3f) * AudioSfxController.GetSfxVolume());
    }

    private void OnRecreate()
    {
        // Brings the regenerated body back into play with collision and full gravity, and turns
        // off the spring so recentering stops.
        collider2d.enabled = true;
        _moveForward.grounded = false;
        _moveForward.no_gravity = false;
        _moveForward.rigi.gravityScale = 8;
        _npcid.state = State.jump;
        spring.enabled = false;
    }

    private void OnExplodeEnd()
    {
        // Marks the explosion as finished. The rune spins, and the recenter timer starts at 1, so
        // the spring turns on after about 0.9 seconds.
        rune.GetComponent<Animator>().Play("ancientblob_rune_spin_anim");
        _audioSource.pitch = 0.5f + UnityEngine.Random.Range(0f, 0.2f);
        _audioSource.PlayOneShot(rune_shimmer, UnityEngine.Random.Range(0.95f, 1.1f) * AudioSfxController.GetSfxVolume());
        timer_recenter_rune = 1f;
        is_exploded = true;
        has_exploded_2 = false;
        // The anchor starts low so that FixedUpdate's rise takes several steps to reach the height
        // that starts regeneration.
        spring.connectedAnchor = new Vector2(0, -2.5f);
    }

    protected override bool AdditionalTriggerReactions(GameObject target)
    {
        // While regenerating, a light aura hits the rune for 120 damage, at most once per 0.15
        // seconds. The hit knocks the body in a random direction, and the base reaction still
        // runs.
        if (regenerating && (target.tag == "lightaura") && rune_hurt_cooldown <= 0)
        {
            // A hit after the minimum time has run out sets it back to 1 second, so the 6% early
            // end can't happen on the same step as the hit.
            if (minimum_regen_time <= 0)
            {
                minimum_regen_time = 1f;
            }
            _npcid.life -= 120;
            rune_hurt_cooldown = 0.15f;
            runeslash.PooledRetain(new Vector2(this.transform.position.x, this.transform.position.y - 0.5f), Quaternion.identity);
            _moveForward.rigi.velocity = new Vector2(UnityEngine.Random.Range(-18, 18), UnityEngine.Random.Range(-15, 10));
            rune_was_hurt_this_regen = true;
            _audioSource.pitch = 0.2f + UnityEngine.Random.Range(0f, 0.3f);
            _audioSource.PlayOneShot(runeslashsound, UnityEngine.Random.Range(0.35f, 0.45f) * AudioSfxController.GetSfxVolume());
        }
        return base.AdditionalTriggerReactions(target);
    }

    public BlobBossActionState GetCurrentState()
    {
        // CurrentActionState must be a valid index into ActionStates; FixedUpdate calls this on
        // every step.
        return ActionStates[CurrentActionState];
    }
}
