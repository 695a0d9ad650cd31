/*
 * Runs a multi-phase boss fight once an OnActivate event sets startboss. Each physics step counts
 * down several timers and picks the current phase's action array from the ratio of npcid.life to
 * maxlife, with thresholds at each tenth from 0.9 down to 0.1; phase 5 ends only through actions.
 * When actiondelay and sequencecooldown have both run out, it moves a step index through that
 * array and executes the chosen action code. Casting codes only play an animation and store
 * thunder_mode or ypos_bullet, which OnShootSkull, OnThunderrr, OnGaleForce, OnShield and
 * OnTeleport then read. Trigger and collision handlers apply damage, stun and knockback. Portal
 * callbacks and monsterkill events count summons, so they can be capped and destroyed on defeat.
 */
using UnityEngine;

/// <summary>
/// IPausable lets OnFlash pass this object to PausableWait.WaitForSecondsPausable.
/// </summary>
public class NPCchtalboss1brain : MonoBehaviour, IPausable
{
    public int level = 11;
    public int XPworth = 1100;
    public bool startboss;
    public Material Flash;
    /// <summary>
    /// Hit lockout that falls by 58 per second, so 15 after a hit lasts about 0.26 s and 30 after a
    /// phase change about 0.52 s. Hero, companion, trap and thrown-rock handling all require it at
    /// or below zero; the pip strike does not check it.
    /// </summary>
    public float invincibility;
    public bool shield_ON;
    /// <summary>
    /// Wait before the next sequence step. It falls by 4 per second, and only while the boss is
    /// grounded and not stunned, so 5 lasts 1.25 s. Several states overwrite it every step;
    /// blindness, for example, holds it at 15.
    /// </summary>
    public float actiondelay = 1f;
    public string NPC_name = "unnamed";
    /// <summary>
    /// Each array is one phase's action script, with entries taken from the action codes defined
    /// below: 17 casts the shield, 3 waits and 9 picks a high or low skull shot. Phase N plays
    /// sequenceN through action_sequence and loops back to its start.
    /// </summary>
    private int[] sequence0 = new int[9] { 17, 1, 3, 2, 3, 1, 3, 2, 3 };
    private int[] sequence1 = new int[3] { 17, 4, 3 };
    private int[] sequence2 = new int[12]
    {
        6, 10, 11, 9, 9, 3, 9, 9, 3, 9,
        9, 3
    };
    private int[] sequence3 = new int[9] { 11, 5, 3, 10, 12, 5, 3, 5, 3 };
    private int[] sequence4 = new int[12]
    {
        17, 10, 7, 12, 16, 16, 10, 11, 3, 12,
        5, 3
    };
    /// <summary>
    /// Phase 5 has no health threshold. Code 8 summons frogs and increments the phase itself, and
    /// code 14 increments it as well.
    /// </summary>
    private int[] sequence5 = new int[4] { 10, 8, 3, 14 };
    private int[] sequence6 = new int[9] { 3, 9, 9, 3, 15, 3, 10, 12, 3 };
    private int[] sequence7 = new int[12]
    {
        17, 10, 7, 5, 9, 9, 3, 4, 3, 4,
        3, 3
    };
    private int[] sequence8 = new int[10] { 13, 3, 16, 16, 3, 13, 3, 16, 10, 11 };
    private int[] sequence9 = new int[8] { 6, 13, 3, 2, 1, 10, 12, 10 };
    private int[] sequence10 = new int[15]
    {
        17, 13, 10, 7, 9, 3, 13, 3, 15, 2,
        3, 3, 10, 12, 4
    };
    /// <summary>
    /// Reassigned every physics step from current_boss_phase; current_sequence_step indexes into
    /// it.
    /// </summary>
    private int[] action_sequence;
    [HideInInspector]
    public int current_sequence_step = -1;
    private int[][] sequencelist;
    /// <summary>
    /// Gate for summon codes 6 and 7. Code 10 and OnTeleport set it true. A summon attempt clears
    /// it whether or not anything appeared, so each 10 allows one such attempt.
    /// </summary>
    private bool ready_to_summon = true;
    /// <summary>
    /// Minimum gap between step advances. It is set to 0.7 and falls by 5 per second, so the gap is
    /// 0.14 s.
    /// </summary>
    private float sequencecooldown;
    /// <summary>
    /// Cap on minion_count, checked before summons with codes 6, 7, 11 and 12. Phase changes raise
    /// or lower it.
    /// </summary>
    private int monster_limit = 1;
    /// <summary>
    /// Action codes used in the sequence arrays and in the action switch. The value of
    /// ready_summon, 10, is also used as a plain phase number and as a retry count in
    /// nextThunderPos.
    /// </summary>
    private const int skullshothigh = 1;
    private const int skullshotlow = 2;
    private const int wait = 3;
    private const int randomherothunder = 4;
    private const int randomthunder = 5;
    private const int summonblob = 6;
    private const int summonwolf = 7;
    private const int summonfrog = 8;
    private const int randomskullshot = 9;
    private const int ready_summon = 10;
    private const int summonblob2 = 11;
    private const int general_summon = 12;
    private const int gale_force = 13;
    private const int next_sequence = 14;
    private const int thunderline = 15;
    private const int singlethunderhero = 16;
    private const int castshield = 17;
    private const int teleportcenter = 18;
    private const int megathunder = 19;
    /// <summary>
    /// Lockout after a wounded reaction. It is set to 45 and falls by 50 per second, so it lasts
    /// 0.9 s.
    /// </summary>
    public float wound_cooldown;
    /// <summary>
    /// Set by codes 4, 5, 15 and 16 and read by OnThunderrr. 0 strikes near the hero, 1 strikes
    /// anywhere in [-11, 11], and 2 strikes at four fixed x positions.
    /// </summary>
    private int thunder_mode;
    private bool teleport_center;
    public GameObject thunder;
    public GameObject portal;
    /// <summary>
    /// While above zero, the blinded, wounded and teleport reactions are not started. It falls by
    /// 50 per second, so 30 lasts 0.6 s.
    /// </summary>
    private float uninterruptable;
    private bool blinded;
    private float blinded_timer;
    private bool defeated;
    /// <summary>
    /// Grows by 5 per second while the hero is within 4 units horizontally and resets to 0
    /// otherwise. Above 6, which takes 1.2 s, it forces a teleport.
    /// </summary>
    private float hero_is_close;
    private bool flashing;
    private bool has_teleported;
    /// <summary>
    /// Vertical offset of the next skull shot from the boss's y: 0.36 for code 1 and -0.56 for code
    /// 2.
    /// </summary>
    private float ypos_bullet;
    /// <summary>
    /// Damage built up from recent hero hits, draining at 50 per second and reset to zero once it
    /// drops below it. Passing 150 on a hero hit can start the wounded reaction. Two 80-damage hits
    /// 0.5 s apart give 80, drain to 55, then reach 135, which is not enough.
    /// </summary>
    private float hurt_threshold;
    /// <summary>
    /// Action code for the current step. Most cases reset it to 0 after one run. Codes 10 and 14,
    /// and 12 when it summons nothing, stay set and repeat each step until the next advance; code 9
    /// replaces itself with 1 or 2.
    /// </summary>
    private int actionchoice;
    [Header("____SOUND___")]
    public AudioClip hit;
    public AudioClip readyattack;
    public AudioClip die;
    public AudioClip sound_blinded;
    public AudioClip sound_cast1;
    public AudioClip sound_cast2;
    public AudioClip sound_wounded;
    [Header("____MISC___")]
    public LayerMask CollisionMask;
    public FadeEffect FadeEffect;
    public FadeEffect FadeEffect2;
    public FadeEffect stunstar;
    public DestroyAtAnim Boom;
    public projectile skull_projectile;
    public LayerMask hitblocker;
    public GameObject xpos_skullprojectile;
    public GameObject teleport_posLeft;
    public GameObject teleport_posRight;
    public GameObject end_scene;
    public GameObject galesound;
    public GameObject gale_bg;
    public GameObject Chtal_shield;
    public AuraDebuffEffect AuraDebuffFx;
    private NPCMoveForward moveforward;
    private NPCLookForward lookforward;
    private NPCID npcid;
    private bool blocked;
    private float stuntimer;
    private float recoverfrompip;
    private Animator anim;
    private SpriteRenderer spriterenderer;
    private Material startmaterial;
    private bool hasstunFX;
    private int randomsound;
    private int current_boss_phase;
    public GameObject blobsummon_ref;
    public GameObject wolfsummon_ref;
    public GameObject floatersummon_ref;
    public GameObject frogsummon_ref;
    public GameObject armorgrub_ref;
    /// <summary>
    /// Minions requested through portals and not yet reported dead. It rises when a portal is set
    /// up and falls on each monsterkill event received.
    /// </summary>
    private int minion_count;
    /// <summary>
    /// Wolf summons made in the current phase; code 7 summons only while this is below 2. Phase
    /// changes reset it to 0, except the last threshold, which sets -1 and so allows three.
    /// </summary>
    private int wolf_limit;
    /// <summary>
    /// Monsters per portal for wolf and frog summons. It stays 0 until the phase 3 threshold sets
    /// it.
    /// </summary>
    private int number_of_special_monster_to_summon;
    public monster_check monsterchecker_left;
    public monster_check monsterchecker_right;
    public GameObject gale_obj;
    /// <summary>
    /// Progress of an active gale; it drives the wind force and ends the gale once it passes 105.
    /// </summary>
    private float gale_degrade;
    public EnemyType enemyType;
    /// <summary>
    /// How many recent nextThunderPos results are remembered and avoided.
    /// </summary>
    public int NumPrevThunderPosToAvoid = 2;
    /// <summary>
    /// Spacing required from remembered positions during the first nine tries.
    /// </summary>
    public float AttemptDistBetweenThunder = 2f;
    /// <summary>
    /// Looser spacing used for tries 10 to 19; the 20th try is accepted regardless.
    /// </summary>
    public float MinDistBetweenThunder = 1f;
    /// <summary>
    /// Most recent thunder x first, trimmed to NumPrevThunderPosToAvoid entries.
    /// </summary>
    private System.Collections.Generic.List<float> _previousThunderPos;
    /// <summary>
    /// Monsters reported by portal callbacks; they are destroyed when the boss is defeated.
    /// </summary>
    private System.Collections.Generic.List<GameObject> _spawnedMinions;
    private AudioSource _audioSource;
    private Animator _galeBgAnimator;
    private wind _galeWind;

    private void Start()
    {
        // Capacity has one spare slot because nextThunderPos inserts before it trims.
        _previousThunderPos = new System.Collections.Generic.List<float>(NumPrevThunderPosToAvoid + 1);
        _spawnedMinions = new System.Collections.Generic.List<GameObject>();
        moveforward = gameObject.GetComponent<NPCMoveForward>();
        lookforward = gameObject.GetComponent<NPCLookForward>();
        npcid = gameObject.GetComponent<NPCID>();
        anim = GetComponent<Animator>();
        _audioSource = GetComponent<AudioSource>();
        _galeBgAnimator = gale_bg.GetComponent<Animator>();
        _galeWind = gale_obj.GetComponent<wind>();
        spriterenderer = GetComponent<SpriteRenderer>();
        startmaterial = gameObject.GetComponent<Renderer>().material;
        // FixedUpdate does nothing until OnActivate sets startboss. Minion deaths arrive through
        // the global monsterkill event.
        GetComponent<EventNotifier>().Listen("OnActivate", this, OnActivate);
        GlobalEvents.Listen("monsterkill", this, OnMinionDeath);
    }

    private void FixedUpdate()
    {
        if (!startboss)
        {
            return;
        }

        anim.SetBool("blinded", blinded);
        // hurt_threshold drains by 50 per second; a value pushed below zero is clamped on the
        // following step.
        if (hurt_threshold < 0f)
        {
            hurt_threshold = 0f;
        }
        else
        {
            hurt_threshold -= Time.fixedDeltaTime * 50f;
        }

        if (recoverfrompip > 0f)
        {
            recoverfrompip -= Time.fixedDeltaTime;
        }

        if (recoverfrompip < 0f)
        {
            recoverfrompip = 0f;
        }

        if (sequencecooldown > 0f)
        {
            sequencecooldown -= 5f * Time.fixedDeltaTime;
        }

        if (wound_cooldown > 0f)
        {
            wound_cooldown -= 50f * Time.fixedDeltaTime;
        }

        if (uninterruptable > 0f)
        {
            uninterruptable -= 50f * Time.fixedDeltaTime;
        }

        if (invincibility > 0f)
        {
            invincibility -= Time.fixedDeltaTime * 58f;
        }

        // actiondelay counts down only while the boss is grounded and not stunned, so an airborne
        // or stunned boss takes no new step.
        if (startboss && actiondelay > 0f && moveforward.grounded && npcid.state != State.stun)
        {
            actiondelay -= Time.fixedDeltaTime * 4f;
        }

        // Each phase selects its array and checks the health ratio against its threshold. With
        // maxlife 1000 and life 890, the ratio is 0.89 in phase 0, so phase 1 starts with 30
        // invincibility, the step reset to -1 and fresh delays. The switch moves at most one
        // threshold per step, so a large hit crosses further thresholds on later steps.
        switch (current_boss_phase)
        {
            case 0:
                action_sequence = sequence0;
                if ((float)npcid.life / (float)npcid.maxlife <= 0.9f)
                {
                    invincibility = 30f;
                    current_boss_phase = 1;
                    current_sequence_step = -1;
                    actionchoice = 0;
                    sequencecooldown = 0.5f;
                    actiondelay = 1f;
                }

                break;
            case 1:
                action_sequence = sequence1;
                if ((float)npcid.life / (float)npcid.maxlife <= 0.8f)
                {
                    invincibility = 30f;
                    monster_limit = 5;
                    current_boss_phase = 2;
                    current_sequence_step = -1;
                    actionchoice = 0;
                    sequencecooldown = 0.5f;
                    actiondelay = 1f;
                    ready_to_summon = true;
                }

                break;
            case 2:
                action_sequence = sequence2;
                if ((float)npcid.life / (float)npcid.maxlife <= 0.7f)
                {
                    invincibility = 30f;
                    monster_limit = 3;
                    current_boss_phase = 3;
                    actionchoice = 0;
                    current_sequence_step = -1;
                    sequencecooldown = 0.5f;
                    actiondelay = 1f;
                    wolf_limit = 0;
                }

                break;
            case 3:
                action_sequence = sequence3;
                if ((float)npcid.life / (float)npcid.maxlife <= 0.6f)
                {
                    invincibility = 30f;
                    wolf_limit = 0;
                    number_of_special_monster_to_summon = 1;
                    monster_limit = 5;
                    current_boss_phase = 4;
                    actionchoice = 0;
                    current_sequence_step = -1;
                    sequencecooldown = 0.5f;
                    actiondelay = 1f;
                }

                break;
            case 4:
                action_sequence = sequence4;
                if ((float)npcid.life / (float)npcid.maxlife <= 0.5f)
                {
                    invincibility = 30f;
                    wolf_limit = 0;
                    monster_limit = 4;
                    current_boss_phase = 5;
                    actionchoice = 0;
                    current_sequence_step = -1;
                    sequencecooldown = 0.5f;
                    actiondelay = 1f;
                }

                break;
            // Phase 5 has no health check; it ends when action code 8 or 14 increments
            // current_boss_phase.
            case 5:
                action_sequence = sequence5;
                break;
            case 6:
                action_sequence = sequence6;
                if ((float)npcid.life / (float)npcid.maxlife <= 0.4f)
                {
                    invincibility = 30f;
                    wolf_limit = 0;
                    monster_limit = 4;
                    current_boss_phase = 7;
                    actionchoice = 0;
                    current_sequence_step = -1;
                    sequencecooldown = 0.5f;
                    actiondelay = 1f;
                    number_of_special_monster_to_summon = 1;
                }

                break;
            case 7:
                action_sequence = sequence7;
                if ((float)npcid.life / (float)npcid.maxlife <= 0.3f)
                {
                    number_of_special_monster_to_summon = 1;
                    invincibility = 30f;
                    wolf_limit = 0;
                    monster_limit = 4;
                    current_boss_phase = 8;
                    actionchoice = 0;
                    current_sequence_step = -1;
                    sequencecooldown = 0.5f;
                    actiondelay = 1f;
                }

                break;
            case 8:
                action_sequence = sequence8;
                if ((float)npcid.life / (float)npcid.maxlife <= 0.2f)
                {
                    invincibility = 30f;
                    wolf_limit = 0;
                    number_of_special_monster_to_summon = 2;
                    monster_limit = 3;
                    current_boss_phase = 9;
                    actionchoice = 0;
                    current_sequence_step = -1;
                    sequencecooldown = 0.5f;
                    actiondelay = 1f;
                }

                break;
            case 9:
                action_sequence = sequence9;
                if ((float)npcid.life / (float)npcid.maxlife <= 0.1f)
                {
                    invincibility = 30f;
                    number_of_special_monster_to_summon = 1;
                    wolf_limit = -1;
                    monster_limit = 99;
                    // ready_summon equals 10, so this moves to phase 10, which has no further
                    // threshold. monster_limit 99 and wolf_limit -1 loosen the summon caps.
                    current_boss_phase = ready_summon;
                    actionchoice = 0;
                    current_sequence_step = -1;
                    sequencecooldown = 0.5f;
                    actiondelay = 1f;
                }

                break;
            case 10:
                action_sequence = sequence10;
                break;
        }

        // On the step life reaches zero, long delays stop any further actions before the defeat
        // block further down runs.
        if (npcid.life <= 0 && !defeated)
        {
            uninterruptable = 99f;
            actiondelay = 99f;
            actionchoice = 0;
        }

        // The boss is blinded while PlayerReference.PipScript's aura is tagged lightaura and a
        // collider on the given layer mask overlaps a 0.1 radius at the boss.
        blinded = (PlayerReference.PipScript.aura.tag == "lightaura" && (bool)Physics2D.OverlapCircle(transform.position, 0.1f, 524288));
        // Blindness ends any active gale at once.
        if (blinded && gale_obj.gameObject.activeInHierarchy)
        {
            deactivateWind();
            _galeBgAnimator.Play("gale_bg_FX_fadeout");
        }

        // The blinded animation starts only if the boss is interruptible, grounded, in the normal
        // state and not already in one of the three blind states, so it is not restarted every
        // step.
        if (uninterruptable <= 0f && moveforward.grounded && npcid.state == State.normal && blinded && !anim.GetCurrentAnimatorStateInfo(0).IsName("chtal_blinded_anim") && !anim.GetCurrentAnimatorStateInfo(0).IsName("chtal_blindedloop_anim") && !anim.GetCurrentAnimatorStateInfo(0).IsName("chtal_blind_recover_anim"))
        {
            anim.Play("chtal_blinded_anim");
            _audioSource.pitch = Random.Range(0.8f, 1.2f);
            _audioSource.PlayOneShot(sound_blinded, Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume());
            OnShieldOFF();
        }

        // These animation states pin actiondelay every step while they play, so no sequence step
        // advances during blind recovery or a teleport.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("chtal_blind_recover_anim"))
        {
            actiondelay = 1f;
        }
        else if (anim.GetCurrentAnimatorStateInfo(0).IsName("chtal_teleport_disappears_anim"))
        {
            actiondelay = 5f;
            actionchoice = 0;
            uninterruptable = 5f;
        }
        else if (anim.GetCurrentAnimatorStateInfo(0).IsName("chtal_teleport_appears_anim"))
        {
            actiondelay = 2f;
            uninterruptable = 2f;
        }

        // While blinded, actiondelay is held at 15 and the shield is dropped. blinded_timer rises
        // by 50 per second and drains at the same rate afterwards; the teleport check below reads
        // it.
        if (blinded)
        {
            AuraDebuffFx.ActivateEffect();
            blinded_timer += Time.fixedDeltaTime * 50f;
            actiondelay = 15f;
            OnShieldOFF();
        }
        else if (blinded_timer > 0f)
        {
            blinded_timer -= Time.fixedDeltaTime * 50f;
        }

        if (!blinded)
        {
            AuraDebuffFx.DeactivateEffect();
        }

        // An active gale raises gale_degrade by 18 per second and shows the background effect. The
        // wind force ramps up while gale_degrade is between 5 and 20, then falls off, and its sign
        // follows the boss's localScale.x.
        if (gale_obj.activeInHierarchy)
        {
            gale_degrade += 18f * Time.fixedDeltaTime;
            gale_bg.SetActive(true);
            _galeBgAnimator.Play("gale_bg_FX_fadein");
            // For example, gale_degrade 10 gives a force of 20 to 21, times the sign of
            // localScale.x.
            if (gale_degrade > 5f && gale_degrade < 20f)
            {
                _galeWind.Force.x = Random.Range(10f + gale_degrade, 11f + gale_degrade) * Mathf.RoundToInt(Mathf.Sign(transform.localScale.x));
            }

            // For example, gale_degrade 50 gives 61 to 63. While gale_degrade is between 20 and
            // 21, the force keeps its last value.
            if (gale_degrade >= 21f && gale_degrade < 100f)
            {
                _galeWind.Force.x = Random.Range(Mathf.Max(111f - gale_degrade, 0f), Mathf.Max(113f - gale_degrade, 0f)) * Mathf.RoundToInt(Mathf.Sign(transform.localScale.x));
            }
        }

        // Past 20, gale_degrade gains another 20 per second, 38 in total while the gale is active.
        // Reaching the 105 cut-off therefore takes about 1.1 s plus 2.2 s.
        if (gale_degrade > 20f)
        {
            gale_degrade += 20f * Time.fixedDeltaTime;
        }

        // deactivateWind resets gale_degrade to 0, so this fires once per gale.
        if (gale_degrade > 105f)
        {
            deactivateWind();
            _galeBgAnimator.Play("gale_bg_FX_fadeout");
        }

        // A step advance needs both timers expired; it then moves one entry on and restarts the
        // 0.7 cooldown.
        if (actiondelay <= 0f && sequencecooldown <= 0f)
        {
            sequencecooldown = 0.7f;
            current_sequence_step++;
            if (current_sequence_step == -1)
            {
                return;
            }

            // Past the end, the index wraps to -1 with a delay of 1 (0.25 s), so the next advance
            // plays entry 0. sequence1 has three entries, so reaching step 3 wraps.
            if (current_sequence_step >= action_sequence.Length)
            {
                current_sequence_step = -1;
                actiondelay = 1f;
            }

            if (current_sequence_step >= 0)
            {
                actionchoice = action_sequence[current_sequence_step];
            }
        }

        // Actions run only in the normal state while life remains.
        if (npcid.state == State.normal && npcid.life > 0)
        {
            switch (actionchoice)
            {
                case 1:
                    anim.Play("chtal_cast_projectile_anim");
                    _audioSource.pitch = Random.Range(0.85f, 1.2f);
                    _audioSource.PlayOneShot(sound_cast1, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
                    actiondelay = 5f;
                    actionchoice = 0;
                    ypos_bullet = 0.36f;
                    break;
                case 2:
                    anim.Play("chtal_cast_projectile_anim");
                    _audioSource.pitch = Random.Range(0.7f, 1.25f);
                    _audioSource.PlayOneShot(sound_cast2, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
                    actiondelay = 5f;
                    actionchoice = 0;
                    ypos_bullet = -0.56f;
                    break;
                case 3:
                    actiondelay = 3f;
                    actionchoice = 0;
                    break;
                case 4:
                    anim.Play("chtal_castthunder_anim");
                    _audioSource.pitch = Random.Range(0.7f, 1.25f);
                    _audioSource.PlayOneShot(sound_cast1, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
                    thunder_mode = 0;
                    actiondelay = 5f;
                    actionchoice = 0;
                    break;
                case 5:
                    anim.Play("chtal_castthunder_anim");
                    _audioSource.pitch = Random.Range(0.7f, 1.25f);
                    _audioSource.PlayOneShot(sound_cast1, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
                    thunder_mode = 1;
                    actiondelay = 5f;
                    actionchoice = 0;
                    break;
                case 6:
                    // A blob summon needs ready_to_summon and room under monster_limit. The flag
                    // is cleared even when nothing is summoned.
                    if (ready_to_summon && minion_count < monster_limit)
                    {
                        OnSummonBlob(1);
                    }

                    ready_to_summon = false;
                    actiondelay = 2f;
                    actionchoice = 0;
                    break;
                case 7:
                    // A wolf summon also needs wolf_limit below 2. Each success spawns
                    // number_of_special_monster_to_summon wolves through one portal.
                    if (ready_to_summon && minion_count < monster_limit && wolf_limit < 2)
                    {
                        OnSummonWolf(number_of_special_monster_to_summon);
                        wolf_limit++;
                    }

                    ready_to_summon = false;
                    actiondelay = 2.2f;
                    actionchoice = 0;
                    break;
                // The frog summon has no cap check and advances the phase. current_sequence_step
                // is not reset, so the next phase's array continues from the following index.
                case 8:
                    OnSummonFrog(number_of_special_monster_to_summon);
                    current_boss_phase++;
                    ready_to_summon = false;
                    actiondelay = 2.2f;
                    actionchoice = 0;
                    break;
                // Random.Range with ints excludes the upper bound, so this picks 1 or 2, which
                // runs as a high or low skull shot on the next step.
                case 9:
                    actionchoice = Random.Range(1, 3);
                    break;
                // Re-arms summoning. actionchoice stays 10 until the next step advance replaces
                // it.
                case 10:
                    ready_to_summon = true;
                    break;
                case 11:
                    if (minion_count < monster_limit)
                    {
                        OnSummonBlob2(1);
                    }

                    actiondelay = 2f;
                    actionchoice = 0;
                    break;
                // If the cap is reached, or both sides already have monsters, actionchoice stays
                // 12. The attempt then repeats every step until the sequence moves on, which
                // happens after the cooldown because actiondelay is untouched.
                case 12:
                    if (minion_count >= monster_limit)
                    {
                        break;
                    }

                    // Each side is checked on its own, so both can summon in one step, each adding
                    // one to minion_count.
                    if (!monsterchecker_left.has_monsters)
                    {
                        OnSummonCheckFixLeft(1);
                        actiondelay = 2f;
                        actionchoice = 0;
                    }

                    if (!monsterchecker_right.has_monsters)
                    {
                        OnSummonCheckFixRight(1);
                        actiondelay = 2f;
                        actionchoice = 0;
                    }

                    break;
                case 13:
                    anim.Play("chtal_cast_galeforce_anim");
                    actiondelay = 5f;
                    actionchoice = 0;
                    _audioSource.pitch = Random.Range(0.4f, 0.6f);
                    _audioSource.PlayOneShot(sound_wounded, Random.Range(1f, 1.1f) * AudioSfxController.GetSfxVolume());
                    break;
                // Advances the phase without resetting the step index or actionchoice. It
                // increments again on each step until the next advance replaces actionchoice.
                case 14:
                    current_boss_phase++;
                    break;
                case 15:
                    anim.Play("chtal_castthunder_short_anim");
                    _audioSource.pitch = Random.Range(0.7f, 1.25f);
                    _audioSource.PlayOneShot(sound_cast1, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
                    thunder_mode = 2;
                    actiondelay = 5f;
                    actionchoice = 0;
                    break;
                case 16:
                    anim.Play("chtal_castthunder_short_anim");
                    _audioSource.pitch = Random.Range(0.7f, 1.25f);
                    _audioSource.PlayOneShot(sound_cast1, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
                    thunder_mode = 0;
                    actiondelay = 5f;
                    actionchoice = 0;
                    break;
                // The shield is cast only if it is off and the hero is at least 7 units away
                // horizontally; otherwise this step just waits. shield_ON itself is set by
                // OnShield, not here.
                case 17:
                    if (!shield_ON && (!(PlayerReference.Transform.position.x < transform.position.x + 7f) || !(PlayerReference.Transform.position.x > transform.position.x - 7f)))
                    {
                        anim.Play("chtal_castshield_anim");
                        _audioSource.pitch = Random.Range(0.9f, 1.25f);
                        _audioSource.PlayOneShot(sound_cast2, Random.Range(0.8f, 1f) * AudioSfxController.GetSfxVolume());
                    }

                    actiondelay = 2f;
                    actionchoice = 0;
                    break;
                default:
                    actionchoice = 0;
                    break;
            }
        }

        // While a pip-strike stun lasts, the boss is held in State.stun, replays the wounded
        // animation, loses its shield and is pushed by the force applied further down. A stuntimer
        // of 0.6 gives a push of 900 times dir, fading to 0.
        if (stuntimer > 0f && npcid.life > 0)
        {
            npcid.state = State.stun;
            stuntimer -= Time.fixedDeltaTime;
            anim.Play("chtal_wounded_anim");
            actiondelay = 1f;
            actionchoice = 0;
            OnShieldOFF();
            // The stun star is spawned once per stun, lives for the remaining stun time and
            // follows the boss as a child.
            if (!hasstunFX)
            {
                FadeEffect fadeEffect = Instantiate(stunstar, new Vector2(transform.position.x, transform.position.y + 0.6f), Quaternion.identity);
                hasstunFX = true;
                fadeEffect.timer = stuntimer;
                fadeEffect.transform.SetParent(transform);
            }
        }
        else if (stuntimer <= 0f && npcid.state == State.stun)
        {
            // The boss returns to normal on the first step after the timer runs out, and the star
            // flag is cleared for the next stun.
            npcid.state = State.normal;
            hasstunFX = false;
        }

        // hero_is_close measures time the hero spends within 4 units on either side.
        if (PlayerReference.Transform.position.x < transform.position.x + 4f && PlayerReference.Transform.position.x > transform.position.x - 4f)
        {
            hero_is_close += Time.fixedDeltaTime * 5f;
        }
        else
        {
            hero_is_close = 0f;
        }

        // A teleport starts when the hero lingers close: after 0.8 s if blinded_timer has built
        // past 55 (about 1.1 s of blindness), or after 1.2 s in any case. It does not start while
        // stunned.
        if ((blinded_timer > 55f && hero_is_close > 4f && stuntimer <= 0f) || (hero_is_close > 6f && stuntimer <= 0f))
        {
            uninterruptable = 12f;
            anim.Play("chtal_teleport_disappears_anim");
            actiondelay = 12f;
            actionchoice = 0;
            AuraDebuffFx.DeactivateEffect();
        }

        // Facing follows the movement direction; a dir of 0 leaves it unchanged.
        if (moveforward.dir == -1)
        {
            lookforward.direction = monsterdirection.left;
        }
        else if (moveforward.dir == 1)
        {
            lookforward.direction = monsterdirection.right;
        }

        // Defeat runs once, guarded by defeated. It announces the kill and the boss death, stops
        // damage tracking, shows end_scene, destroys every listed minion and awards XP.
        if (npcid.life <= 0 && !defeated)
        {
            GlobalEvents.SendEvent(new flashEvent());
            GlobalEvents.SendEvent(new monsterkill(gameObject, true, true));
            GlobalStats.StopTrackingDamage();
            GlobalEvents.SendEvent(new boss_dead());
            SaveData.LogEnemyTypeKilled(enemyType);
            end_scene.gameObject.SetActive(true);
            anim.Play("chtal_teleport_disappears_anim");
            AuraDebuffFx.DeactivateEffect();
            for (int i = 0; i < _spawnedMinions.Count; i++)
            {
                Destroy(_spawnedMinions[i]);
            }

            defeated = true;
            npcid.state = State.dead;
            GlobalStats.globstats.killsuntilnexthealth--;
            GlobalStats.AwardXP(level, XPworth, 0.75f);
            tag = "Untagged";
            gameObject.layer = 11;
        }
        else if (stuntimer > 0f)
        {
            moveforward.rigi.AddForce(new Vector2(stuntimer * 1500f * moveforward.dir, 0f));
            moveforward.speed = 0f;
        }
    }

    private void OnTriggerStay2D(Collider2D target)
    {
        // A hero hit counts only if no collider on hitblocker lies on the line from the boss to
        // the attack origin.
        if (target.gameObject.tag == "heroattack" && invincibility <= 0f)
        {
            HeroAttackInterface component = target.GetComponent<HeroAttackInterface>();
            Vector2 attackOrigin = component.AttackOrigin;
            Vector2 normalized = (attackOrigin - (Vector2)base.transform.position).normalized;
            float distance = Vector2.Distance(base.transform.position, attackOrigin);
            blocked = Physics2D.Raycast(base.transform.position, normalized, distance, hitblocker);
            if (!blocked)
            {
                _audioSource.PlayOneShot(hit, 0.3f * AudioSfxController.GetSfxVolume());
                if (target.gameObject.tag == "heroattack")
                {
                    // Damage is the hero's Strength times the attack's charge_multiplier, rounded.
                    // The same amount is added to hurt_threshold below.
                    npcid.Damage(Mathf.RoundToInt(GlobalStats.globstats.HeroStats.Strength * target.GetComponent<heroattack>().charge_multiplier), target.gameObject);
                }

                invincibility = 15f;
                StartCoroutine(OnFlash());
                hurt_threshold += Mathf.RoundToInt(GlobalStats.globstats.HeroStats.Strength * target.GetComponent<heroattack>().charge_multiplier);
                // The wounded reaction needs the boss interruptible, over 150 built-up damage,
                // grounded, off wound cooldown and not teleporting out. It then knocks the boss
                // back against the attack direction and resets the build-up.
                if (uninterruptable <= 0f && hurt_threshold > 150f && moveforward.grounded && wound_cooldown <= 0f && !anim.GetCurrentAnimatorStateInfo(0).IsName("chtal_teleport_disappears_anim"))
                {
                    anim.Play("chtal_wounded_anim");
                    uninterruptable = 30f;
                    actiondelay = 11f;
                    _audioSource.pitch = Random.Range(0.9f, 1.05f);
                    _audioSource.PlayOneShot(sound_wounded, Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume());
                    wound_cooldown = 45f;
                    hurt_threshold = 0f;
                    if (target.gameObject.tag == "heroattack")
                    {
                        moveforward.dir = component.Direction * -1;
                        moveforward.speed = -3f * target.GetComponent<heroattack>().pushpower;
                    }

                    if (target.gameObject.tag == "companionattack")
                    {
                        moveforward.dir = Mathf.RoundToInt(target.transform.localScale.x);
                        moveforward.speed = -3f * target.GetComponent<NPCID>().pushmultiplier;
                    }
                }

                // Any counted hero hit while the boss is interruptible and not stunned starts a
                // teleport out. After a wounded reaction uninterruptable is already 30, so no
                // teleport starts then.
                if (uninterruptable <= 0f && stuntimer <= 0f)
                {
                    uninterruptable = 30f;
                    anim.Play("chtal_teleport_disappears_anim");
                    actiondelay = 12f;
                    actionchoice = 0;
                    AuraDebuffFx.DeactivateEffect();
                }

                OnHit(target.gameObject);
            }
        }

        // Companion attacks skip the blocker raycast and hurt_threshold. Their damage doubles when
        // the assist boost is on, so 7 becomes 14.
        if (target.gameObject.tag == "companionattack" && invincibility <= 0f)
        {
            _audioSource.PlayOneShot(hit, 0.3f * AudioSfxController.GetSfxVolume());
            int num = target.GetComponent<NPCID>().attackpower;
            if (GlobalStats.AssistBoostedAttackEnabled)
            {
                num = Mathf.RoundToInt(num * 2f);
            }

            npcid.Damage(num, target.gameObject);
            invincibility = 15f;
        }

        // Traps push the boss away from the trap's side and play the wounded animation whatever
        // uninterruptable is. They also reset hurt_threshold.
        if (target.gameObject.tag == "trap" && invincibility <= 0f)
        {
            actiondelay = 2f;
            moveforward.rigi.velocity = new Vector2(0f, moveforward.rigi.velocity.y);
            if (target.transform.position.x < transform.position.x)
            {
                moveforward.dir = -1;
            }
            else
            {
                moveforward.dir = 1;
            }

            moveforward.speed = -3f * target.GetComponent<NPCID>().pushmultiplier;
            _audioSource.PlayOneShot(hit, 0.3f * AudioSfxController.GetSfxVolume());
            npcid.Damage(target.GetComponent<NPCID>().attackpower, target.gameObject);
            anim.Play("chtal_wounded_anim");
            hurt_threshold = 0f;
            invincibility = 11f;
            StartCoroutine(OnFlash());
            OnHit(target.gameObject);
        }

        // Destructible trap or companion projectiles are told they hit, whether or not damage was
        // applied.
        if (target.gameObject.tag == "trap" || target.gameObject.tag == "companionattack")
        {
            if (target.GetComponent<NPCID>().destructable_projectile)
            {
                target.GetComponent<projectile>().Hit(gameObject.layer);
            }
        }

        // A pip strike needs the pip layer and tag, the strike animation and recoverfrompip
        // exactly 0; the clamp in FixedUpdate ensures it reaches 0 once it runs out. This path
        // ignores invincibility.
        if (target.gameObject.layer == LayerMask.NameToLayer("pip") && recoverfrompip == 0f && target.tag == "pip" && PlayerReference.PipScript.anim.GetCurrentAnimatorStateInfo(0).IsName("pip_strike_anim"))
        {
            _audioSource.PlayOneShot(hit, 0.3f * AudioSfxController.GetSfxVolume());
            // Another pip strike cannot count for 1.5 s, and the boss is stunned for 0.6 s.
            // Critical damage applies only with the light aura.
            recoverfrompip = 1.5f;
            stuntimer = 0.6f;
            if (PlayerReference.PipScript.aura.tag == "lightaura")
            {
                npcid.Damage(GlobalStats.globstats.PipCriticalStrikeStrength, target.gameObject);
                PlayerReference.PipScript.OnCriticalStrike(transform.position);
            }

            gameObject.GetComponent<Transform>().position = new Vector2(gameObject.GetComponent<Transform>().position.x, gameObject.GetComponent<Transform>().position.y + 0.01f);
        }
    }

    private void OnCollisionEnter2D(Collision2D target)
    {
        // Thrown rocks deal no damage here. They add 10 plus twice PushPower to hurt_threshold
        // (PushPower 5 adds 20) and delay the next step by 0.5, which is 0.125 s. After retagging,
        // the rock no longer matches the thrownrock check.
        if (target.gameObject.tag == "thrownrock" && invincibility <= 0f)
        {
            _audioSource.PlayOneShot(hit, 0.3f * AudioSfxController.GetSfxVolume());
            thrownitem component = target.gameObject.GetComponent<thrownitem>();
            hurt_threshold += 10f + component.PushPower * 2f;
            actiondelay += 0.5f;
            target.gameObject.tag = "finished";
            component.timerattacktag = 13;
            OnHit(target.gameObject);
        }
    }

    /// <summary>
    /// Swaps in the Flash material for 0.11 s of pausable time. The flashing flag makes overlapping
    /// calls do nothing, so a second hit during a flash does not extend it.
    /// </summary>
    private System.Collections.IEnumerator OnFlash()
    {
        if (!flashing)
        {
            spriterenderer.material = Flash;
            flashing = true;
            yield return PausableWait.WaitForSecondsPausable(this, 0.11f);
            spriterenderer.material = startmaterial;
            flashing = false;
        }
    }

    /// <summary>
    /// Moves the boss to layer 27; OnEnableCollision moves it back to layer 9.
    /// </summary>
    private void OnStopCollision()
    {
        gameObject.layer = 27;
    }

    private void OnEnableCollision()
    {
        gameObject.layer = 9;
    }

    /// <summary>
    /// Ends any gale, re-arms summoning and moves the boss to a teleport point: the right point
    /// when the hero's x is below 0, the left point otherwise.
    /// </summary>
    private void OnTeleport()
    {
        deactivateWind();
        if (gale_bg.activeInHierarchy)
        {
            gale_bg.GetComponent<Animator>().Play("gale_bg_FX_fadeout");
        }

        ready_to_summon = true;
        if (PlayerReference.Transform.position.x < 0f)
        {
            base.transform.position = teleport_posRight.transform.position;
        }
        else
        {
            base.transform.position = teleport_posLeft.transform.position;
        }
    }

    /// <summary>
    /// Turns off the wind and its sound and resets the gale state. FixedUpdate calls it on
    /// blindness and when gale_degrade passes 105.
    /// </summary>
    private void deactivateWind()
    {
        gale_obj.gameObject.SetActive(value: false);
        galesound.gameObject.SetActive(value: false);
        gale_degrade = 0f;
        gale_obj.GetComponent<wind>().OnReset();
    }

    /// <summary>
    /// Faces the hero and clears actiondelay, so the next step can advance once sequencecooldown
    /// runs out. uninterruptable 8 blocks reactions for 0.16 s.
    /// </summary>
    private void OnLookAtHero()
    {
        actiondelay = 0f;
        uninterruptable = 8f;
        if (PlayerReference.Transform.position.x < gameObject.transform.position.x)
        {
            moveforward.dir = -1;
        }
        else
        {
            moveforward.dir = 1;
        }
    }

    /// <summary>
    /// Fires a skull from xpos_skullprojectile's x at the height chosen by code 1 or 2, and tells
    /// the projectile which boss it belongs to. With dir 1 it travels at -4.2 on x; otherwise it
    /// travels at +4.2 with its scale flipped.
    /// </summary>
    private void OnShootSkull()
    {
        projectile projectile = Instantiate(skull_projectile, new Vector3(xpos_skullprojectile.transform.position.x, base.transform.position.y + ypos_bullet, base.transform.position.z), Quaternion.identity);
        projectile.GetComponent<skullprojectile>().chtal_object = gameObject;
        if (moveforward.dir == 1)
        {
            projectile.GetComponent<Rigidbody2D>().velocity = new Vector2(-4.2f, 0f);
            return;
        }

        projectile.GetComponent<Rigidbody2D>().velocity = -new Vector2(-4.2f, 0f);
        projectile.transform.SetScaleX(-1.0f);
    }

    /// <summary>
    /// Opens one blob portal per side that has no monsters, with the left x in [-8, -1] and the
    /// right in [1, 8]. The caller checks monster_limit once, so a call with both sides empty adds
    /// two to minion_count.
    /// </summary>
    private void OnSummonBlob(int i)
    {
        if (!monsterchecker_left.has_monsters)
        {
            GameObject monsterPortal = Instantiate(portal, new Vector2(Random.Range(-8f, -1f), Random.Range(0.5f, 1.5f)), Quaternion.identity);
            summonSpecificPortal(monsterPortal, i, blobsummon_ref);
        }

        if (!monsterchecker_right.has_monsters)
        {
            GameObject monsterPortal2 = Instantiate(portal, new Vector2(Random.Range(1f, 8f), Random.Range(0.5f, 1.5f)), Quaternion.identity);
            summonSpecificPortal(monsterPortal2, i, blobsummon_ref);
        }
    }

    /// <summary>
    /// Opens a single blob portal near the centre, with x in [-2.5, 2.5].
    /// </summary>
    private void OnSummonBlob2(int i)
    {
        GameObject monsterPortal = Instantiate(portal, new Vector2(Random.Range(-2.5f, 2.5f), Random.Range(0.5f, 1.5f)), Quaternion.identity);
        summonSpecificPortal(monsterPortal, i, blobsummon_ref);
    }

    /// <summary>
    /// Opens one wolf portal anywhere in [-8.5, 8.5]; all i wolves come from that portal.
    /// </summary>
    private void OnSummonWolf(int i)
    {
        GameObject monsterPortal = Instantiate(portal, new Vector2(Random.Range(-8.5f, 8.5f), Random.Range(1f, 2f)), Quaternion.identity);
        summonSpecificPortal(monsterPortal, i, wolfsummon_ref);
    }

    /// <summary>
    /// Opens one frog portal anywhere in [-8.5, 8.5], in a narrow height band; all i frogs come
    /// from that portal.
    /// </summary>
    private void OnSummonFrog(int i)
    {
        GameObject monsterPortal = Instantiate(portal, new Vector2(Random.Range(-8.5f, 8.5f), Random.Range(1.2f, 1.3f)), Quaternion.identity);
        summonSpecificPortal(monsterPortal, i, frogsummon_ref);
    }

    /// <summary>
    /// Edge portals for code 12, at least 3 units left of x = 0 here and 3 units right of it in the
    /// Right variant.
    /// </summary>
    private void OnSummonCheckFixLeft(int i)
    {
        GameObject monsterPortal = Instantiate(portal, new Vector2(Random.Range(-8f, -3f), Random.Range(0.5f, 1.5f)), Quaternion.identity);
        summonFromRandomPortal(monsterPortal, i);
    }

    private void OnSummonCheckFixRight(int i)
    {
        GameObject monsterPortal = Instantiate(portal, new Vector2(Random.Range(3f, 8f), Random.Range(0.5f, 1.5f)), Quaternion.identity);
        summonFromRandomPortal(monsterPortal, i);
    }

    /// <summary>
    /// Adds OnMinionSpawn to the portal's callback chain so spawned monsters get listed. It counts
    /// them now rather than when they spawn.
    /// </summary>
    private void summonSpecificPortal(GameObject monsterPortal, int count, GameObject monsterPrefab)
    {
        monsterportal component = monsterPortal.GetComponent<monsterportal>();
        component.OnSpawnCallback =
            (monsterportal.OnSpawnDelegate)System.Delegate.Combine(
                component.OnSpawnCallback, new monsterportal.OnSpawnDelegate(OnMinionSpawn));
        component.monster_type = monsterPrefab;
        component.monster_amount = count;
        minion_count += count;
    }

    private void summonFromRandomPortal(GameObject monsterPortal, int count)
    {
        monsterportal component = monsterPortal.GetComponent<monsterportal>();
        component.OnSpawnCallback =
            (monsterportal.OnSpawnDelegate)System.Delegate.Combine(
                component.OnSpawnCallback, new monsterportal.OnSpawnDelegate(OnMinionSpawn));
        component.monster_type = floatersummon_ref;
        // The second assignment replaces the first, so these portals produce blobs.
        component.monster_type = blobsummon_ref;
        component.monster_amount = count;
        minion_count += count;
    }

    private void OnMinionSpawn(GameObject spawned)
    {
        _spawnedMinions.Add(spawned);
    }

    /// <summary>
    /// Runs for every monsterkill event received and lowers minion_count by one. Remove does
    /// nothing if the killed object is not listed.
    /// </summary>
    private void OnMinionDeath(EventNotifier.Event e)
    {
        this._spawnedMinions.Remove((e as monsterkill).monsterid);
        --minion_count;
    }

    /// <summary>
    /// Starts a gale with gale_degrade at 0; FixedUpdate then ramps the wind and ends it.
    /// </summary>
    private void OnGaleForce()
    {
        gale_obj.gameObject.SetActive(value: true);
        galesound.gameObject.SetActive(value: true);
        gale_degrade = 0f;
    }

    /// <summary>
    /// Spawns thunder according to thunder_mode and snaps each strike down to the first Ground
    /// collider within 20 units below. Without a hit, a strike keeps its spawn height.
    /// </summary>
    private void OnThunderrr()
    {
        if (thunder_mode == 0)
        {
            // In mode 0, if the hero is more than 6 units ahead in the facing direction, the
            // strike lands 0.5 to 5.5 units on the boss's side of the hero. Otherwise it lands
            // within 1.5 units of the hero.
            if (PlayerReference.Transform.position.x > transform.position.x + 6f && moveforward.dir == 1)
            {
                GameObject thunder = Instantiate(this.thunder, new Vector2(nextThunderPos(PlayerReference.Transform.position.x - 0.5f, PlayerReference.Transform.position.x - 5.5f), -1f), Quaternion.identity);
                RaycastHit2D hitDown = Physics2D.Raycast(thunder.transform.position, Vector2.down, 20f, LayerMask.GetMask("Ground"));
                if (hitDown.collider != null)
                    thunder.transform.SetY(hitDown.point.y);
            }
            else if (PlayerReference.Transform.position.x < transform.position.x - 6f && moveforward.dir == -1)
            {
                GameObject thunder = Instantiate(this.thunder, new Vector2(nextThunderPos(PlayerReference.Transform.position.x + 0.5f, PlayerReference.Transform.position.x + 5.5f), -0.55f), Quaternion.identity);
                RaycastHit2D hitDown = Physics2D.Raycast(thunder.transform.position, Vector2.down, 20f, LayerMask.GetMask("Ground"));
                if (hitDown.collider != null)
                    thunder.transform.SetY(hitDown.point.y);
            }
            else
            {
                GameObject thunder = Instantiate(this.thunder, new Vector2(nextThunderPos(PlayerReference.Transform.position.x - 1.5f, PlayerReference.Transform.position.x + 1.5f), -0.55f), Quaternion.identity);
                RaycastHit2D hitDown = Physics2D.Raycast(thunder.transform.position, Vector2.down, 20f, LayerMask.GetMask("Ground"));
                if (hitDown.collider != null)
                    thunder.transform.SetY(hitDown.point.y);
            }
        }

        if (thunder_mode == 1)
        {
            GameObject thunder = Instantiate(this.thunder, new Vector2(nextThunderPos(-11f, 11f), -1f), Quaternion.identity);
            RaycastHit2D hitDown = Physics2D.Raycast(thunder.transform.position, Vector2.down, 20f, LayerMask.GetMask("Ground"));
            if (hitDown.collider != null)
                thunder.transform.SetY(hitDown.point.y);
        }

        // Mode 2 uses fixed positions and bypasses nextThunderPos, so it leaves the remembered
        // positions unchanged.
        if (thunder_mode == 2)
        {
            GameObject thunder1 = Instantiate(this.thunder, new Vector2(-5f, -1f), Quaternion.identity);
            GameObject thunder2 = Instantiate(this.thunder, new Vector2(-1f, -1f), Quaternion.identity);
            GameObject thunder3 = Instantiate(this.thunder, new Vector2(1f, -1f), Quaternion.identity);
            GameObject thunder4 = Instantiate(this.thunder, new Vector2(5f, -1f), Quaternion.identity);
            RaycastHit2D hitDown1 = Physics2D.Raycast(thunder1.transform.position, Vector2.down, 20f, LayerMask.GetMask("Ground"));
            RaycastHit2D hitDown2 = Physics2D.Raycast(thunder2.transform.position, Vector2.down, 20f, LayerMask.GetMask("Ground"));
            RaycastHit2D hitDown3 = Physics2D.Raycast(thunder3.transform.position, Vector2.down, 20f, LayerMask.GetMask("Ground"));
            RaycastHit2D hitDown4 = Physics2D.Raycast(thunder4.transform.position, Vector2.down, 20f, LayerMask.GetMask("Ground"));
            if (hitDown1.collider != null)
                    thunder1.transform.SetY(hitDown1.point.y);
            if (hitDown2.collider != null)
                    thunder2.transform.SetY(hitDown2.point.y);
            if (hitDown3.collider != null)
                    thunder3.transform.SetY(hitDown3.point.y);
            if (hitDown4.collider != null)
                    thunder4.transform.SetY(hitDown4.point.y);
        }
    }

    /// <summary>
    /// Picks a random x in [min, max] away from recent picks, then remembers it.
    /// </summary>
    float nextThunderPos(float min, float max)
    {
        float nextPos = 0f;
        int tryCount = 0;
        // Tries 1 to 9 must be at least AttemptDistBetweenThunder from every remembered x, and
        // tries 10 to 19 at least MinDistBetweenThunder; the 20th is taken as is. With the
        // defaults and history {3}, 4.5 is rejected (1.5 < 2) and 5.6 is accepted.
        do
        {
            nextPos = Random.Range(min, max);
            ++tryCount;
        }
        while (nearToPrevThunder(nextPos, tryCount < ready_summon ? AttemptDistBetweenThunder : MinDistBetweenThunder) && tryCount < 20);
        // Newest entries go first, and the list is then cut back to NumPrevThunderPosToAvoid. With
        // 2, {5.6, 3} plus 0.2 becomes {0.2, 5.6}.
        _previousThunderPos.Insert(0, nextPos);
        if (_previousThunderPos.Count > NumPrevThunderPosToAvoid)
        {
            _previousThunderPos.RemoveRange(NumPrevThunderPosToAvoid, _previousThunderPos.Count - NumPrevThunderPosToAvoid);
        }
        return nextPos;
    }

    /// <summary>
    /// Returns true if p is strictly closer than d to any remembered position; an empty history
    /// returns false.
    /// </summary>
    bool nearToPrevThunder(float p, float d)
    {
        for (int i = 0; i < _previousThunderPos.Count; ++i)
        {
            if (Mathf.Abs(p - _previousThunderPos[i]) < d)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Sets shield_ON, which stops code 17 from casting again until OnShieldOFF clears it.
    /// </summary>
    private void OnShield()
    {
        shield_ON = true;
        Chtal_shield.SetActive(value: true);
        Chtal_shield.GetComponent<Animator>().Play("chtalshield_appear");
    }

    /// <summary>
    /// Plays the disappear animation only if the shield is up, so repeated calls from blindness and
    /// stun do nothing more.
    /// </summary>
    private void OnShieldOFF()
    {
        if (shield_ON)
        {
            Chtal_shield.GetComponent<Animator>().Play("chtalshield_disappear");
            shield_ON = false;
        }
    }

    /// <summary>
    /// Takes one FadeEffect2 and three FadeEffect particles from their pools at the hit point. Each
    /// particle is rotated to a random whole degree in [0, 179] and sent out in that direction at
    /// speed 4; 90 gives a velocity of (0, 4).
    /// </summary>
    private void OnHit(GameObject target)
    {
        FadeEffect2.PooledRetain(target.transform.position, Quaternion.identity);
        for (int i = 0; i < 3; i++)
        {
            var fadeEffect = FadeEffect.PooledRetain(target.transform.position, Quaternion.identity);
            float degree = Random.Range(0, 180);
            float rad = degree / 180f * Mathf.PI;
            var rigi = fadeEffect.GetComponent<Rigidbody2D>();
            rigi.MoveRotation(degree);
            rigi.velocity = new Vector3(4f * Mathf.Cos(rad), 4f * Mathf.Sin(rad));
        }
    }

    /// <summary>
    /// Starts damage tracking, which the defeat block stops, announces the boss and lets
    /// FixedUpdate run.
    /// </summary>
    private void OnActivate(EventNotifier.Event e)
    {
        GlobalStats.StartTrackingDamage();
        GlobalEvents.SendEvent(new bossspawn_event(gameObject));
        startboss = true;
    }
}
