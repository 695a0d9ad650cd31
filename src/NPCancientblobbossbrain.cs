/*
 * Runs a blob boss fight as a per-tick state machine in FixedUpdate. The tick derives a boss phase
 * from the life ratio, and that phase decides which action sequences and crush odds are rolled. It
 * feeds one action code at a time from the chosen sequence into a switch that starts animations
 * and sets movement. Methods with no caller in this class, such as OnJump, OnRush, OnTeleport,
 * OnExplodeEnd and OnRecreate, act on the flags and speeds that the tick set up. Between floor
 * sequences the boss goes to the ceiling and summons blobs. At set life thresholds it bursts into
 * a rune that regenerates life until one of several reform conditions holds.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
public class NPCancientblobbossbrain : MonoBehaviour, IPausable
{
	public int level = 3;
	public int XPworth = 90;
	public float XpAwardDelay = 0.4f;
	public EnemyType enemyType;
	/// <summary>
	/// Counts down only while startboss is set, the body is grounded, not stunned and not exploded,
	/// at 4.2 per second. With a 0.02 s step a delay of 1 lasts about 12 ticks. The large start
	/// value holds the boss idle until it is overwritten.
	/// </summary>
	public float actiondelay = 599f;
	public bool startboss;
	public bool movejump;
	public float jumpforwardspeed;
	public Material Flash;
	/// <summary>
	/// Drops by 58 per second. The value 11 that a hit sets lasts 11 / (58 × 0.02) ≈ 9.5 ticks,
	/// about 0.19 s.
	/// </summary>
	public float invincibility;
	public AudioClip blobhit;
	public AudioClip blobdie;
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
	public GameObject summonedblob;
	public FadeEffect FadeEffect;
	public FadeEffect FadeEffect2;
	public FadeEffect FadeEffect3;
	public FadeEffect FadeEffect4;
	public FadeEffect Earthparticle;
	public FadeEffect Earthparticle2;
	public FadeEffect largeblobparticle;
	public FadeEffect largeblobparticle2;
	public FadeEffect largeblobparticle3;
	public DestroyAtAnim runeslash;
	public FadeEffect largeblobparticlereverse;
	public Collider2D collider2d;
	public GameObject charge_particle_spawn;
	public string NPC_name = "blob";
	private bool flashing;
	private int actionchoice;
	private NPCMoveForward moveforward;
	private NPCLookForward lookforward;
	private int rushloops;
	private NPCID npcid;
	private bool blocked;
	private float stuntimer;
	/// <summary>
	/// The boss starts upside down with has_stuckup already true, so the ceiling summon branch in
	/// FixedUpdate does not fire for the opening ceiling pose.
	/// </summary>
	private bool upside_down = true;
	private bool has_stuckup = true;
	/// <summary>
	/// While set, FixedUpdate adds 0.2 to gravityScale per tick until it reaches 8, then clears
	/// this flag.
	/// </summary>
	private bool gravity_gradual_rise;
	public Animator anim;
	public GameObject center;
	private SpringJoint2D spring;
	public bool teleport_ceiling;
	public bool teleport_topcrush;
	public bool teleport_leftcrush;
	public bool teleport_rightcrush;
	public GameObject runedestroy_scene;
	public GameObject rune;
	private float regen_particle_cooldown;
	private bool has_teletopcrushed_before;
	private bool has_exploded_1;
	private bool has_exploded_2;
	private bool is_dead;
	public bool is_exploded;
	private bool regenerating;
	private int minion_count;
	public DestroyAtAnim Boom;
	private SpriteRenderer spriterenderer;
	private float fliprecovertime = 0f;
	public LayerMask hitblocker;
	private Material startmaterial;
	private float timer_fallanim;
	/// <summary>
	/// Set only from the life ratio in FixedUpdate. No branch assigns 0, so once the boss leaves
	/// phase 0 it never returns to it. Regeneration can still move it from 3 back to 2.
	/// </summary>
	private int current_boss_phase;
	private float rune_hurt_cooldown;
	private bool rune_was_hurt_this_regen;
	private float minimum_regen_time;
	/// <summary>
	/// Starts below zero so the spring recentering check, which needs a value of at least 0, stays
	/// off until OnExplodeEnd sets this to 1.
	/// </summary>
	private float timer_recenter_rune = -0.1f;
	public SpringJoint2D gojoint;
	/// <summary>
	/// Number of floor sequences still allowed before action 20 sends the boss to the ceiling. It
	/// is rerolled to 1 or 2 each time that happens.
	/// </summary>
	public int number_of_seq_before_summon = 2;
	private List<GameObject> bloblist;
	public GameObject ambientsoundmanager_blurble;
	private int[] action_sequence;
	/// <summary>
	/// A value of -1 means no sequence is in progress. Otherwise it is the index of the next action
	/// to feed from action_sequence.
	/// </summary>
	public int current_sequence_step = -1;
	private int random_sequence_pick;
	private int[][] sequencelist;
	private float sequencecooldown;
	/// <summary>
	/// Each array holds action codes that the FixedUpdate switch handles. Their positions in
	/// sequencelist are the indexes that random_sequence_pick selects.
	/// </summary>
	private int[] sequence0 = new int[] { 4, 3, 11 };
	private int[] sequence1 = new int[] { 10, 2, 2 };
	private int[] sequence2 = new int[] { 3, 10, 4 };
	private int[] sequence3 = new int[] { 2, 10 };
	private int[] sequence4 = new int[] { 10, 3 };
	private int[] sequence5 = new int[] { 22, 2, 22 };
	private int[] sequence6 = new int[] { 21, 10, 22 };
	private int[] sequence7 = new int[] { 3, 21 };
	private int[] sequence8 = new int[] { 10, 4, 22 };
	/// <summary>
	/// Named values of the action codes. The switch matches the same numbers as literals. Code 20,
	/// the ceiling trip, has no constant.
	/// </summary>
	private const int jumpup = 1;
	private const int shortjumphero = 2;
	private const int longjumphero = 3;
	private const int longjumpcenter = 4;
	private const int rush_hero = 10;
	private const int rush_center = 11;
	private const int shortrightteleport = 21;
	private const int shortleftteleport = 22;
	/// <summary>
	/// Rolled every tick from the phase. When the boss drops from the ceiling, OnJump queues a top
	/// crush if this is above 2 and the phase is at least 1.
	/// </summary>
	private int topcrush_randomizer;
	/// <summary>
	/// Caches components, registers the kill and activation listeners, and puts the body into
	/// ceiling mode. Negative gravity with no_gravity set holds it against the ceiling and stops it
	/// from falling.
	/// </summary>
	private void Start()
	{
		bloblist = new List<GameObject>();
		spring = GetComponent<SpringJoint2D>();
		action_sequence = sequence0;
		// The order here must match the ranges rolled for random_sequence_pick in FixedUpdate.
		sequencelist = new int[][]
		{
			sequence0,
			sequence1,
			sequence2,
			sequence3,
			sequence4,
			sequence5,
			sequence6,
			sequence7,
			sequence8
		};
		moveforward = base.gameObject.GetComponent<NPCMoveForward>();
		lookforward = base.gameObject.GetComponent<NPCLookForward>();
		npcid = base.gameObject.GetComponent<NPCID>();
		anim = GetComponent<Animator>();
		spriterenderer = GetComponent<SpriteRenderer>();
		startmaterial = spriterenderer.material;
		GlobalEvents.Listen("monsterkill", this, OnMinionDeath);
		GetComponent<EventNotifier>().Listen("OnActivate", this, OnActivate);
		moveforward.no_gravity = true;
		moveforward.rigi.gravityScale = -0.5f;
		lookforward.needscollision = false;
	}
	private void FixedUpdate()
	{
		// Mirrors rushloops and the ceiling teleport flag into the Animator each tick so its
		// transitions can react to them.
		anim.SetInteger("rushloops", rushloops);
		anim.SetBool("teleportceiling", teleport_ceiling);
		if (gravity_gradual_rise && moveforward.rigi.gravityScale < 8f)
		{
			moveforward.rigi.gravityScale += 0.2f;
		}
		if (moveforward.rigi.gravityScale >= 8f)
		{
			moveforward.rigi.gravityScale = 8f;
			gravity_gradual_rise = false;
		}
		if (minimum_regen_time > 0f)
		{
			minimum_regen_time -= Time.fixedDeltaTime;
		}
		if (timer_recenter_rune > 0f)
		{
			timer_recenter_rune -= Time.fixedDeltaTime;
		}
		if (regen_particle_cooldown > 0f)
		{
			regen_particle_cooldown -= Time.fixedDeltaTime;
		}
		if (rune_hurt_cooldown > 0f)
		{
			rune_hurt_cooldown -= Time.fixedDeltaTime;
		}
		if (sequencecooldown > 0f)
		{
			// Drops five times faster than the other timers, so a cooldown of 0.7 lasts 0.7 / (5 ×
			// 0.02) = 7 ticks.
			sequencecooldown -= 5f * Time.fixedDeltaTime;
		}
		// While regenerating, starts a burst of 2 to 6 particles every 0.1 to 0.5 s. The int
		// overload of Random.Range excludes its upper bound.
		if (regenerating && regen_particle_cooldown <= 0f)
		{
			regen_particle_cooldown = Random.Range(0.1f, 0.5f);
			StartCoroutine(RegenParticle(Random.Range(2, 7)));
		}
		// While the rune is out, these steps nudge it back toward x in [-5, 5] and below y = 4.
		if (is_exploded && base.transform.position.x < -5f)
		{
			base.transform.position = new Vector2(base.transform.position.x + 0.02f, base.transform.position.y);
		}
		if (is_exploded && base.transform.position.x > 5f)
		{
			base.transform.position = new Vector2(base.transform.position.x - 0.02f, base.transform.position.y);
		}
		if (is_exploded && base.transform.position.y > 4f)
		{
			base.transform.position = new Vector2(base.transform.position.x, base.transform.position.y - 0.3f);
		}
		if (regenerating)
		{
			// Adds 2 life per tick, about 100 life per second at a 0.02 s step. The layer switches
			// to 22 here, while the explosion switch uses 27.
			npcid.life += 2;
			base.gameObject.layer = 22;
			if (!ambientsoundmanager_blurble.activeInHierarchy && npcid.life > 0)
			{
				ambientsoundmanager_blurble.SetActive(true);
			}
		}
		// With the body whole, the rune hit flag is cleared so every regeneration starts without
		// credit for earlier hits.
		if (!regenerating && !is_exploded)
		{
			rune_was_hurt_this_regen = false;
			rune.GetComponent<Animator>().Play("ancientblob_rune_idle_anim");
			if (ambientsoundmanager_blurble.activeInHierarchy || npcid.life <= 0)
			{
				ambientsoundmanager_blurble.SetActive(false);
			}
		}
		// Fires once after a ceiling teleport, when OnTeleport sets upside_down and OnJump has
		// earlier cleared has_stuckup. It pins the body to the ceiling, sets the wait to 7.5 minus
		// the phase (5.5 in phase 2), and summons blobs.
		if (upside_down && !has_stuckup)
		{
			moveforward.no_gravity = true;
			moveforward.rigi.gravityScale = -0.5f;
			actiondelay = 7.5f - current_boss_phase;
			lookforward.needscollision = false;
			moveforward.speed = 0f;
			has_stuckup = true;
			OnSummonBlobs();
		}
		// The first time the boss is on the ceiling past phase 1, a top crush is forced.
		if (!has_teletopcrushed_before && current_boss_phase > 1 && upside_down)
		{
			teleport_topcrush = true;
			has_teletopcrushed_before = true;
		}
		// Plays the drop from the ceiling when the wait runs out, and rearms the wait in case the
		// animation does not change the state at once.
		if (upside_down && has_stuckup && actiondelay <= 0f)
		{
			anim.Play("ancientblob_body_jumpfall_anim");
			actiondelay = 8.5f - current_boss_phase;
		}
		if (invincibility > 0f)
		{
			invincibility -= Time.fixedDeltaTime * 58f;
		}
		if (startboss && actiondelay > 0f && moveforward.grounded && npcid.state != State.stun && !is_exploded)
		{
			actiondelay -= Time.fixedDeltaTime * 4.2f;
		}
		// These rolls use the phase from the previous tick, because the phase is updated below
		// them. Int ranges exclude the top, so phase 0 picks sequences 0–2, phase 1 picks 1–3,
		// phase 2 picks 1–4 and phase 3 picks 6–8.
		if (current_boss_phase == 0)
		{
			random_sequence_pick = Random.Range(0, 3);
		}
		if (current_boss_phase == 1)
		{
			random_sequence_pick = Random.Range(1, 4);
			// The top crush rolls give a 1/3 chance of a value above 2 in phase 1, 1/2 in phase 2
			// and 2/3 in phase 3.
			topcrush_randomizer = Random.Range(1, 4);
		}
		if (current_boss_phase == 2)
		{
			random_sequence_pick = Random.Range(1, 5);
			topcrush_randomizer = Random.Range(1, 5);
		}
		if (current_boss_phase == 3)
		{
			random_sequence_pick = Random.Range(6, 9);
			topcrush_randomizer = Random.Range(2, 5);
		}
		// Ratio bands for the phases. At a shared edge the later check wins, so exactly 0.68 gives
		// phase 2. For example, 500 of 1000 life is 0.5, which gives phase 2. Above 0.8 no branch
		// runs and the phase is kept.
		if ((float)npcid.life / (float)npcid.maxlife <= 0.8f && (float)npcid.life / (float)npcid.maxlife >= 0.68f)
		{
			current_boss_phase = 1;
		}
		if ((float)npcid.life / (float)npcid.maxlife <= 0.68f && (float)npcid.life / (float)npcid.maxlife >= 0.37f)
		{
			current_boss_phase = 2;
		}
		if ((float)npcid.life / (float)npcid.maxlife <= 0.37f)
		{
			current_boss_phase = 3;
		}
		// Ground explosion fires once when life first drops to 47% or less while grounded, guarded
		// by has_exploded_1. It also fires at 3% or less whenever the body is not already
		// exploded or exploding, and that second branch can fire again after each reform.
		if ((float)npcid.life / (float)npcid.maxlife <= 0.47f && moveforward.grounded && !has_exploded_1 || (float)npcid.life / (float)npcid.maxlife <= 0.03f && !is_exploded && !has_exploded_2)
		{
			// The body is frozen in place, its gravity is removed and the wait is set to 10.
			// is_exploded itself is set only later, by OnExplodeEnd.
			has_exploded_2 = true;
			if (!has_exploded_1)
			{
				has_exploded_1 = true;
			}
			anim.Play("ancientblob_body_explodeground_anim");
			GetComponent<AudioSource>().pitch = 0.7f + Random.Range(0f, 0.4f);
			GetComponent<AudioSource>().PlayOneShot(blobland2, Random.Range(0.95f, 1.1f) * AudioSfxController.GetSfxVolume());
			moveforward.rigi.velocity = new Vector2(0f, 0f);
			jumpforwardspeed = 0f;
			moveforward.grounded = false;
			moveforward.rigi.gravityScale = 0f;
			moveforward.no_gravity = true;
			lookforward.needscollision = false;
			base.gameObject.layer = 27;
			actionchoice = 0;
			actiondelay = 10f;
			Onbigparticleblob();
			StartCoroutine(RegenParticle(2));
			StartCoroutine(OnJumpParticle());
		}
		// After OnExplodeEnd has set the timer to 1 and it has run down below 0.1, the spring is
		// enabled. Speed is set to twice the distance from center, so 3 units away gives a speed
		// of 6.
		if (timer_recenter_rune >= 0f && timer_recenter_rune < 0.1f && !spring.isActiveAndEnabled)
		{
			spring.enabled = true;
			if (base.transform.position.x < center.transform.position.x)
			{
				moveforward.dir = -1;
			}
			else
			{
				moveforward.dir = 1;
			}
			float num = Vector2.Distance(base.transform.position, center.transform.position);
			moveforward.speed = num * 2f;
		}
		// The spring stiffens by 0.01 per tick up to a frequency of 2.
		if (spring.isActiveAndEnabled && spring.frequency < 2f)
		{
			spring.frequency += 0.01f;
		}
		// The anchor rises 0.17 per tick from the -2.5 set in OnExplodeEnd. It passes 2.8 after 32
		// ticks, which starts regeneration below.
		if (spring.connectedAnchor.y < 3.2f && timer_recenter_rune < 0.1f)
		{
			spring.connectedAnchor = new Vector2(0f, spring.connectedAnchor.y + 0.17f);
		}
		if (spring.connectedAnchor.y >= 2.8f && is_exploded && !regenerating)
		{
			// Regeneration turns the body collider off and guarantees at least 6 s before a reform
			// can happen without full life.
			regenerating = true;
			collider2d.enabled = false;
			minimum_regen_time = 6f;
			GlobalStats.SetSwitchState("ancientblob_regen1", state: true);
		}
		// Reform needs one of three things: the minimum time over, the rune hit this regeneration
		// and the ratio at least 0.06; full life; or the minimum time over in phase 3 with the
		// ratio at least 0.25. Clearing has_exploded_2 lets the 3% explosion fire again later.
		if (regenerating && (minimum_regen_time <= 0f && rune_was_hurt_this_regen && (float)npcid.life / (float)npcid.maxlife >= 0.06f || (regenerating && npcid.life >= npcid.maxlife)) || (regenerating && minimum_regen_time <= 0f && (float)npcid.life / (float)npcid.maxlife >= 0.25f && current_boss_phase >= 3))
		{
			is_exploded = false;
			has_exploded_2 = false;
			regenerating = false;
			spriterenderer.enabled = true;
			anim.Play("ancientblob_body_reappear_anim");
			StartCoroutine(RegenParticle(10));
			StartCoroutine(OnJumpParticle());
			GetComponent<AudioSource>().pitch = 0.7f + Random.Range(0f, 0.4f);
			GetComponent<AudioSource>().PlayOneShot(recreate, Random.Range(0.95f, 1.1f) * AudioSfxController.GetSfxVolume());
			lookforward.needscollision = true;
		}
		// During the fall animation a pending teleport starts at once. Side crushes wait until the
		// timer passes 0.25, which is 3 ticks at 5 × 0.02 per tick.
		if (anim.GetCurrentAnimatorStateInfo(0).IsName("ancientblob_body_fall_anim"))
		{
			timer_fallanim += 5f * Time.fixedDeltaTime;
			if (teleport_ceiling || teleport_topcrush || (timer_fallanim > 0.25f && (teleport_rightcrush || teleport_leftcrush)))
			{
				GetComponent<AudioSource>().pitch = 0.7f + Random.Range(0f, 0.4f);
				GetComponent<AudioSource>().PlayOneShot(teleportsound, Random.Range(0.85f, 1f) * AudioSfxController.GetSfxVolume());
				anim.Play("ancientblob_body_teleport_anim");
				moveforward.no_gravity = true;
				moveforward.rigi.gravityScale = 0f;
				moveforward.rigi.velocity = new Vector2(moveforward.rigi.velocity.x, 0f);
			}
		}
		if (!anim.GetCurrentAnimatorStateInfo(0).IsName("ancientblob_body_fall_anim"))
		{
			timer_fallanim = 0f;
		}
		// The scheduler runs only on the floor once the wait is over, and each branch needs the
		// sequence cooldown at zero. The first branch picks a sequence and spends one count. The
		// second feeds the next action with a wait of 1. The third sends the boss to the ceiling
		// and rerolls the count. If the first branch spends the last count, the third runs next.
		// The step stays at 0, so that sequence's actions are fed after the ceiling trip.
		if (actiondelay <= 0f && !upside_down && moveforward.grounded)
		{
			if (sequencecooldown <= 0f && current_sequence_step == -1 && number_of_seq_before_summon > 0)
			{
				sequencecooldown = 0.7f;
				action_sequence = sequencelist[random_sequence_pick];
				number_of_seq_before_summon--;
				current_sequence_step++;
			}
			else if (sequencecooldown <= 0f && number_of_seq_before_summon > 0)
			{
				sequencecooldown = 0.7f;
				actionchoice = action_sequence[current_sequence_step];
				actiondelay = 1f;
				current_sequence_step++;
			}
			else if (sequencecooldown <= 0f)
			{
				sequencecooldown = 0.3f;
				actionchoice = 20;
				number_of_seq_before_summon = Random.Range(1, 3);
			}
		}
		// When a sequence has been fed to its end, the step returns to -1 so the next eligible
		// tick picks a new sequence.
		if (current_sequence_step >= action_sequence.Length)
		{
			current_sequence_step = -1;
			actiondelay = 1f;
		}
		// An action runs only when the boss is grounded and in the normal state. Each case clears
		// actionchoice so it runs once, and sets its own wait.
		if (npcid.state == State.normal && moveforward.grounded)
		{
			int num2 = actionchoice;
			switch (num2)
			{
			case 1:
				anim.Play("ancientblob_body_jump_anim");
				actiondelay = 10f;
				actionchoice = 0;
				break;
			case 2:
				if (PlayerReference.Transform.position.x < base.transform.position.x)
				{
					moveforward.dir = -1;
				}
				else
				{
					moveforward.dir = 1;
				}
				// Later phases give shorter hops: 11.5 in phase 0 and 8.5 in phase 3.
				jumpforwardspeed = 11.5f - current_boss_phase;
				anim.Play("ancientblob_body_jump_anim");
				actiondelay = 7f + Random.Range(0f, 2.5f);
				actionchoice = 0;
				break;
			case 3:
				if (PlayerReference.Transform.position.x < base.transform.position.x)
				{
					moveforward.dir = -1;
				}
				else
				{
					moveforward.dir = 1;
				}
				jumpforwardspeed = 15f;
				anim.Play("ancientblob_body_jump_anim");
				actiondelay = 9 + Random.Range(0, 2);
				actionchoice = 0;
				break;
			case 4:
				// Jumps toward x = 0, and the speed grows with the distance to center. The jump
				// itself is applied when OnJump runs.
				if (base.transform.position.x > 0f)
				{
					moveforward.dir = -1;
				}
				else
				{
					moveforward.dir = 1;
				}
				float num3 = Vector2.Distance(base.transform.position, center.transform.position);
				jumpforwardspeed = 1f + num3;
				anim.Play("ancientblob_body_jump_anim");
				actiondelay = 11.5f - current_boss_phase;
				actionchoice = 0;
				break;
			case 10:
				// Inside ±7.8 the boss winds up a rush toward the player. Outside it jumps
				// instead. rushloops is set to 4 either way.
				if (PlayerReference.Transform.position.x > -7.8 && PlayerReference.Transform.position.x < 7.8)
				{
					if (PlayerReference.Transform.position.x < base.transform.position.x)
					{
						moveforward.dir = -1;
					}
					else
					{
						moveforward.dir = 1;
					}
					anim.Play("ancientblob_body_readycharge_anim");
					GetComponent<AudioSource>().pitch = 0.7f + Random.Range(0f, 0.4f);
					GetComponent<AudioSource>().PlayOneShot(blobmove, Random.Range(0.95f, 1.1f) * AudioSfxController.GetSfxVolume());
				}
				else
				{
					if (PlayerReference.Transform.position.x < base.transform.position.x)
					{
						moveforward.dir = -1;
					}
					else
					{
						moveforward.dir = 1;
					}
					// current_boss_phase / 2 is integer division, so phase 3 subtracts 1 and the
					// speed is 10.5 or 11.5.
					jumpforwardspeed = 11.5f + Random.Range(0, 2) - current_boss_phase / 2;
					anim.Play("ancientblob_body_jump_anim");
				}
				actiondelay = 10 + Random.Range(0, 2);
				actionchoice = 0;
				rushloops = 4;
				break;
			case 11:
				if (base.transform.position.x > 0f)
				{
					moveforward.dir = -1;
				}
				else
				{
					moveforward.dir = 1;
				}
				anim.Play("ancientblob_body_readycharge_anim");
				GetComponent<AudioSource>().pitch = 0.7f + Random.Range(0f, 0.4f);
				GetComponent<AudioSource>().PlayOneShot(blobmove, Random.Range(0.95f, 1.1f) * AudioSfxController.GetSfxVolume());
				actiondelay = 10f;
				actionchoice = 0;
				rushloops = 4;
				break;
			case 20:
				// Pending crush flags are dropped so the fall after this straight-up jump takes
				// the ceiling teleport only.
				if (teleport_leftcrush || teleport_rightcrush || teleport_topcrush)
				{
					teleport_leftcrush = false;
					teleport_rightcrush = false;
					teleport_topcrush = false;
				}
				jumpforwardspeed = 0f;
				actiondelay = 3.5f + Random.Range(0, 2);
				actionchoice = 0;
				moveforward.rigi.velocity = new Vector2(0f, 0f);
				anim.Play("ancientblob_body_jump_anim");
				teleport_ceiling = true;
				break;
			case 21:
				actiondelay = 6f;
				actionchoice = 0;
				moveforward.dir = 1;
				anim.Play("ancientblob_body_jump_anim");
				// With room on the right, the boss crushes from the player's left. Otherwise it
				// falls back to a top crush.
				if (base.transform.position.x < 10f && PlayerReference.Transform.position.x > -8f)
				{
					teleport_rightcrush = true;
					jumpforwardspeed = 10f;
				}
				else
				{
					teleport_topcrush = true;
					jumpforwardspeed = 0f;
					has_teletopcrushed_before = true;
				}
				break;
			case 22:
				actiondelay = 6f;
				actionchoice = 0;
				moveforward.dir = -1;
				anim.Play("ancientblob_body_jump_anim");
				// Mirror of case 21: the boss crushes from the player's right, or falls back to a
				// top crush.
				if (base.transform.position.x > -10f && PlayerReference.Transform.position.x < 8f)
				{
					teleport_leftcrush = true;
					jumpforwardspeed = 10f;
				}
				else
				{
					teleport_topcrush = true;
					jumpforwardspeed = 0f;
					has_teletopcrushed_before = true;
				}
				break;
			default:
				actionchoice = 0;
				break;
			}
		}
		// Normal floor friction applies except while winding up or rushing, which OnRush slows
		// with 0.92.
		if (moveforward.grounded && !anim.GetCurrentAnimatorStateInfo(0).IsName("ancientblob_body_rush_anim") && !anim.GetCurrentAnimatorStateInfo(0).IsName("ancientblob_body_readycharge_anim"))
		{
			moveforward.deceleration = 0.6f;
		}
		if (moveforward.dir == -1)
		{
			lookforward.direction = monsterdirection.left;
		}
		else
		{
			lookforward.direction = monsterdirection.right;
		}
		// Landing ends the jump state that OnJump set, which lets the action switch run again.
		if (moveforward.grounded && npcid.state == State.jump)
		{
			npcid.state = State.normal;
		}
		if (stuntimer > 0f)
		{
			stuntimer -= Time.fixedDeltaTime;
			actiondelay += 1f;
			moveforward.rigi.AddForce(new Vector2(0.1f, 0f));
		}
		// Runs once, guarded by is_dead. It hides the sprite, sends kill and end-of-fight events,
		// awards XP, scatters shards, and destroys all tracked summoned blobs before the boss
		// object.
		if (npcid.life <= 0 && !is_dead)
		{
			is_dead = true;
			spriterenderer.enabled = false;
			actionchoice = 0;
			actiondelay = 666f;
			GlobalEvents.SendEvent(new flashEvent());
			ambientsoundmanager_blurble.SetActive(false);
			runedestroy_scene.SetActive(true);
			SaveData.LogEnemyTypeKilled(enemyType);
			GlobalEvents.SendEvent(new monsterkill(base.gameObject, hitByHeroOrCompanion: true, downedByHero: true));
			GlobalStats.StopTrackingDamage();
			GlobalEvents.SendEvent(new boss_dead());
			GlobalEvents.SendEvent(new StopMusicEvent());
			GlobalStats.globstats.killsuntilnexthealth--;
			GlobalStats.AwardXP(level, XPworth, XpAwardDelay);
			AudioSfxController.PlayClipAtPoint(blobdie, new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z), 0.55f);
			for (int i = 0; i < 8; i++)
			{
				Component component = Object.Instantiate(FadeEffect3, base.transform.position, Quaternion.identity);
				// The whole-degree angle from 0 to 179 becomes radians, so the shards fan out over
				// the upper half circle with a wider horizontal reach (7) than vertical (10).
				float num4 = Random.Range(0, 180);
				float num5 = num4 / 180f * Mathf.PI;
				component.GetComponent<Rigidbody2D>().MoveRotation(num4);
				component.GetComponent<Rigidbody2D>().velocity = new Vector3(7f * Mathf.Cos(num5), 10f * Mathf.Sin(num5));
			}
			Object.Instantiate(Boom, base.transform.position, Quaternion.identity);
			for (int j = 0; j < bloblist.Count; j++)
			{
				Object.Destroy(bloblist[j]);
			}
			Object.Destroy(base.gameObject);
		}
		else if (stuntimer > 0f)
		{
			moveforward.rigi.AddForce(new Vector2(stuntimer * 1500f * moveforward.dir, 0f));
			moveforward.speed = 0f;
		}
	}
	private void OnTriggerStay2D(Collider2D target)
	{
		// During regeneration a light aura wears the rune down by 120 life every 0.15 s and knocks
		// it at random. If the minimum time was already over, it is extended by 1 s. Marking the
		// hit allows an early reform at 6% or more.
		if (regenerating && target.tag == "lightaura" && rune_hurt_cooldown <= 0f)
		{
			if (minimum_regen_time <= 0f)
			{
				minimum_regen_time = 1f;
			}
			npcid.life -= 120;
			rune_hurt_cooldown = 0.15f;
			runeslash.PooledRetain(new Vector2(base.transform.position.x, base.transform.position.y - 0.5f), Quaternion.identity);
			moveforward.rigi.velocity = new Vector2(Random.Range(-18, 18), Random.Range(-15, 10));
			rune_was_hurt_this_regen = true;
			GetComponent<AudioSource>().pitch = 0.2f + Random.Range(0f, 0.3f);
			GetComponent<AudioSource>().PlayOneShot(runeslashsound, Random.Range(0.35f, 0.45f) * AudioSfxController.GetSfxVolume());
		}
		if (target.gameObject.tag == "heroattack" || target.gameObject.tag == "companionattack")
		{
			if (invincibility <= 0f)
			{
				// A ray from the boss to the attack origin that meets the hitblocker mask cancels
				// the hit entirely, with no sound, damage or invincibility.
				Vector2 vector = target.GetComponent<HeroAttackInterface>().AttackOrigin;
				Vector2 vector2 = (vector - (Vector2)base.transform.position).normalized;
				float num = Vector2.Distance(base.transform.position, vector);
				blocked = (bool)Physics2D.Raycast(base.transform.position, vector2, num, hitblocker);
				if (!blocked)
				{
					GetComponent<AudioSource>().pitch = 0.9f + Random.Range(0f, 0.1f);
					base.gameObject.GetComponent<AudioSource>().PlayOneShot(blobhit, 0.3f * AudioSfxController.GetSfxVolume());
					if (target.gameObject.tag == "heroattack")
					{
						// Hero damage is Strength times the attack's charge multiplier, rounded.
						// For example, 10 × 1.5 gives 15.
						npcid.Damage(Mathf.RoundToInt(GlobalStats.globstats.HeroStats.Strength * target.GetComponent<heroattack>().charge_multiplier), target.gameObject);
					}
					if (target.gameObject.tag == "companionattack")
					{
						int attackPower = target.GetComponent<NPCID>().attackpower;
						if (GlobalStats.AssistBoostedAttackEnabled)
						{
							attackPower = Mathf.RoundToInt(attackPower * 2f);
						}
						npcid.Damage(attackPower, target.gameObject);
					}
					invincibility = 11f;
					StartCoroutine(OnFlash());
					OnHit(target.gameObject);
				}
			}
		}
		if (target.gameObject.tag == "trap" && invincibility <= 0f)
		{
			base.gameObject.GetComponent<AudioSource>().PlayOneShot(blobhit, 0.3f * AudioSfxController.GetSfxVolume());
			npcid.Damage(target.GetComponent<NPCID>().attackpower, target.gameObject);
			actiondelay += 1f;
			invincibility = 11f;
			StartCoroutine(OnFlash());
			OnHit(target.gameObject);
		}
		// Destructible trap and companion projectiles are told of the impact whether or not damage
		// was applied.
		if ((target.gameObject.tag == "trap" || target.gameObject.tag == "companionattack") && target.GetComponent<NPCID>().destructable_projectile)
		{
			target.GetComponent<projectile>().Hit(base.gameObject.layer);
		}
	}
	private void OnCollisionEnter2D(Collision2D target)
	{
		if (target.gameObject.tag == "thrownrock" && invincibility <= 0f)
		{
			GetComponent<AudioSource>().pitch = 0.9f + Random.Range(0f, 0.1f);
			base.gameObject.GetComponent<AudioSource>().PlayOneShot(blobhit, 0.3f * AudioSfxController.GetSfxVolume());
			OnHit(target.gameObject);
			// The retag keeps the same rock from triggering these effects again on a later
			// contact.
			target.gameObject.tag = "finished";
			target.gameObject.GetComponent<thrownitem>().timerattacktag = 13;
		}
	}
	/// <summary>
	/// Swaps to the flash material for 0.11 s. The flag stops a second flash from starting while
	/// one is running.
	/// </summary>
	private IEnumerator OnFlash()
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
	/// Spawns one pooled puff, one shard and three pooled sparks at the attacker's position. Each
	/// moves along a whole-degree angle in the upper half circle.
	/// </summary>
	private void OnHit(GameObject target)
	{
		FadeEffect2.PooledRetain(target.transform.position, Quaternion.identity);
		Component component = Object.Instantiate(FadeEffect3, target.transform.position, Quaternion.identity);
		float num = Random.Range(0, 180);
		float num2 = num / 180f * Mathf.PI;
		component.GetComponent<Rigidbody2D>().MoveRotation(num);
		component.GetComponent<Rigidbody2D>().velocity = new Vector3(5.025f * Mathf.Cos(num2), 6f * Mathf.Sin(num2));
		for (int i = 0; i < 3; i++)
		{
			Component component2 = FadeEffect.PooledRetain(target.transform.position, Quaternion.identity);
			float num3 = Random.Range(0, 180);
			float num4 = num3 / 180f * Mathf.PI;
			component2.GetComponent<Rigidbody2D>().MoveRotation(num3);
			component2.GetComponent<Rigidbody2D>().velocity = new Vector3(4f * Mathf.Cos(num4), 4f * Mathf.Sin(num4));
		}
	}
	private void OnLandsound()
	{
		GetComponent<AudioSource>().pitch = 0.8f + Random.Range(0f, 0.1f);
		GetComponent<AudioSource>().PlayOneShot(blobland, Random.Range(0.95f, 1f) * AudioSfxController.GetSfxVolume());
		GetComponent<AudioSource>().PlayOneShot(blobland3, Random.Range(0.95f, 1.1f) * AudioSfxController.GetSfxVolume());
	}
	private void EarthParticle()
	{
		Component component = Object.Instantiate(FadeEffect4, charge_particle_spawn.transform.position, Quaternion.identity);
		float num = Random.Range(0, 180);
		float num2 = num / 180f * Mathf.PI;
		component.GetComponent<Rigidbody2D>().MoveRotation(num);
		// Random.Range(0, 8) is an int, so the horizontal speed is 3 plus 0 to 7 times the facing.
		// Debris goes against the facing at 5 plus 0 to 7.
		component.GetComponent<Rigidbody2D>().velocity = new Vector3(3 + Random.Range(0, 8) * moveforward.dir, 6f * Mathf.Sin(num2));
		if (Random.Range(0, 2) == 0)
		{
			Component component2 = Object.Instantiate(Earthparticle, charge_particle_spawn.transform.position, Quaternion.identity);
			component2.GetComponent<Rigidbody2D>().MoveRotation(num);
			component2.GetComponent<Rigidbody2D>().velocity = new Vector3(5 + Random.Range(0, 8) * (moveforward.dir * -1), 6f * Mathf.Sin(num2));
		}
		else
		{
			Component component3 = Object.Instantiate(Earthparticle2, charge_particle_spawn.transform.position, Quaternion.identity);
			component3.GetComponent<Rigidbody2D>().MoveRotation(num);
			component3.GetComponent<Rigidbody2D>().velocity = new Vector3(5 + Random.Range(0, 8) * (moveforward.dir * -1), 6f * Mathf.Sin(num2));
		}
	}
	private void LandQuake()
	{
		CameraShakeHelpers.ShakeWithImpact(Camera.main, 3f);
	}
	/// <summary>
	/// On the floor this launches straight up, and jumpforwardspeed from the chosen action supplies
	/// the horizontal speed. From the ceiling it flips the body upright, restores gravity 8, pushes
	/// it down at 15 and may queue a top crush.
	/// </summary>
	private void OnJump()
	{
		if (!upside_down)
		{
			moveforward.deceleration = 1f;
			if (!teleport_leftcrush || !teleport_rightcrush)
			{
				moveforward.rigi.velocity = new Vector2(0f, 37f);
			}
			else
			{
				moveforward.rigi.velocity = new Vector2(0f, 45f);
			}
			moveforward.speed = jumpforwardspeed;
			npcid.state = State.jump;
		}
		else
		{
			base.transform.localScale = new Vector3(1f, 1f, 1f);
			moveforward.grounded = false;
			spriterenderer.flipY = false;
			moveforward.no_gravity = false;
			moveforward.rigi.gravityScale = 8f;
			has_stuckup = false;
			actionchoice = 0;
			teleport_ceiling = false;
			lookforward.needscollision = true;
			moveforward.rigi.velocity = new Vector2(0f, -15f);
			npcid.state = State.jump;
			upside_down = false;
			if (current_boss_phase >= 1 && topcrush_randomizer > 2)
			{
				teleport_topcrush = true;
				has_teletopcrushed_before = true;
			}
		}
		// Forces airborne so the grounded-only parts of FixedUpdate wait until the next landing.
		moveforward.grounded = false;
	}
	/// <summary>
	/// Each call lowers rushloops, so the speed steps down. With a 0.02 s step the factor is 1: 4
	/// loops gives 25.55, capped to 19; 3 gives 19.55, capped to 19; 2 gives 13.55; 1 gives 7.55.
	/// </summary>
	private void OnRush()
	{
		moveforward.deceleration = 0.92f;
		moveforward.speed = (float)(rushloops * 6 + 1.55f) * (Time.fixedDeltaTime * 50f);
		if (moveforward.speed > 19f)
		{
			moveforward.speed = 19f;
		}
		rushloops--;
		CameraShakeHelpers.ShakeWithImpact(Camera.main, 1f);
	}
	/// <summary>
	/// The counter starts at 3 or 4 and stops at 5, so one or two particles spawn. A coin flip
	/// picks which particle prefab is used.
	/// </summary>
	private IEnumerator OnJumpParticle()
	{
		int particleblob;
		int particleblob2;
		if (Random.Range(0, 2) == 0)
		{
			particleblob = Random.Range(3, 5);
			while (particleblob < 5)
			{
				yield return PausableWait.WaitForSecondsPausable(this, Random.Range(0.1f, 0.22f));
				Component component = Object.Instantiate(largeblobparticle, this.transform.position, Quaternion.identity);
				component.transform.position = new Vector2(this.transform.position.x - 1f + Random.Range(0f, 2f), this.transform.position.y - 0.6f + Random.Range(0f, 1f));
				component.GetComponent<Rigidbody2D>().velocity = new Vector3(1 + Random.Range(0, 2) * (moveforward.dir * -1), 1f);
				particleblob2 = particleblob;
				particleblob = particleblob2 + 1;
			}
			yield break;
		}
		particleblob = Random.Range(3, 5);
		while (particleblob < 5)
		{
			yield return PausableWait.WaitForSecondsPausable(this, Random.Range(0.1f, 0.22f));
			Component component2 = Object.Instantiate(largeblobparticle2, this.transform.position, Quaternion.identity);
			component2.transform.position = new Vector2(this.transform.position.x - 1f + Random.Range(0f, 2f), this.transform.position.y - 0.6f + Random.Range(0f, 1f));
			component2.GetComponent<Rigidbody2D>().velocity = new Vector3(1 + Random.Range(0, 2) * (moveforward.dir * -1), 1f);
			particleblob2 = particleblob;
			particleblob = particleblob2 + 1;
		}
	}
	/// <summary>
	/// Throws three large particles upward from points to the left, middle and right of the body.
	/// </summary>
	private void Onbigparticleblob()
	{
		Component component = Object.Instantiate(largeblobparticle3, base.transform.position, Quaternion.identity);
		FadeEffect fadeEffect = Object.Instantiate(largeblobparticle3, base.transform.position, Quaternion.identity);
		FadeEffect fadeEffect2 = Object.Instantiate(largeblobparticle3, base.transform.position, Quaternion.identity);
		float num = Random.Range(0, 180);
		float num2 = num / 180f * Mathf.PI;
		component.transform.position = new Vector2(base.transform.position.x - 1.5f + Random.Range(0f, 2f), base.transform.position.y - 0.3f + Random.Range(0f, 1f));
		fadeEffect.transform.position = new Vector2(base.transform.position.x - 0.5f + Random.Range(0f, 2f), base.transform.position.y - 0.3f + Random.Range(0f, 1f));
		fadeEffect2.transform.position = new Vector2(base.transform.position.x + 0.5f + Random.Range(0f, 2f), base.transform.position.y - 0.3f + Random.Range(0f, 1f));
		component.GetComponent<Rigidbody2D>().MoveRotation(num);
		component.GetComponent<Rigidbody2D>().velocity = new Vector3(-5 + Random.Range(-5, 3), 15f + Random.Range(-5, 3) * Mathf.Sin(num2));
		fadeEffect.GetComponent<Rigidbody2D>().MoveRotation(num);
		fadeEffect.GetComponent<Rigidbody2D>().velocity = new Vector3(-4 + Random.Range(0, 9), 16f + Random.Range(-5, 6) * Mathf.Sin(num2));
		fadeEffect2.GetComponent<Rigidbody2D>().MoveRotation(num);
		fadeEffect2.GetComponent<Rigidbody2D>().velocity = new Vector3(5 + Random.Range(-3, 5), 15f + Random.Range(-5, 3) * Mathf.Sin(num2));
	}
	/// <summary>
	/// Spawns the given number of kinematic particles around the body, then one reverse particle up
	/// to 3.5 units away. Its velocity is aimed at the body from a point 1 unit above it and scaled
	/// by the distance.
	/// </summary>
	private IEnumerator RegenParticle(int particles)
	{
		int particleblob = 0;
		while (particleblob < particles)
		{
			yield return PausableWait.WaitForSecondsPausable(this, Random.Range(0.03f, 0.15f));
			Component component = Object.Instantiate(largeblobparticle2, this.transform.position, Quaternion.identity);
			component.transform.position = new Vector2(this.transform.position.x + Random.Range(-0.5f, 0.5f), this.transform.position.y + Random.Range(-1f, 0f));
			component.GetComponent<Rigidbody2D>().isKinematic = true;
			component.GetComponent<SpriteRenderer>().sortingLayerName = "enemies";
			int num2 = particleblob + 1;
			particleblob = num2;
		}
		FadeEffect fadeEffect = Object.Instantiate(largeblobparticlereverse, this.transform.position, Quaternion.identity);
		fadeEffect.transform.position = new Vector2(this.transform.position.x + Random.Range(-3.5f, 3.5f), this.transform.position.y + Random.Range(-2f, 2f));
		float num4 = Vector2.Distance(fadeEffect.transform.position, this.transform.position);
		Vector2 vector = (this.transform.position - new Vector3(fadeEffect.transform.position.x, fadeEffect.transform.position.y + 1f, 0f)).normalized;
		fadeEffect.GetComponent<Rigidbody2D>().velocity = vector * num4;
	}
	private void OnJumpSound()
	{
		GetComponent<AudioSource>().pitch = 0.9f + Random.Range(0f, 0.2f);
		GetComponent<AudioSource>().PlayOneShot(blobjump, Random.Range(0.95f, 1f) * AudioSfxController.GetSfxVolume());
	}
	private void OnJumpSound2()
	{
		GetComponent<AudioSource>().pitch = 0.5f + Random.Range(0f, 0.2f);
		GetComponent<AudioSource>().PlayOneShot(blobjump2, Random.Range(0.55f, 0.7f) * AudioSfxController.GetSfxVolume());
	}
	private void OnRushSound()
	{
		GetComponent<AudioSource>().pitch = 0.95f + Random.Range(0f, 0.1f);
		GetComponent<AudioSource>().PlayOneShot(rumble, Random.Range(1.15f, 1.25f) * AudioSfxController.GetSfxVolume());
		GetComponent<AudioSource>().PlayOneShot(blobjump2, Random.Range(0.3f, 0.5f) * AudioSfxController.GetSfxVolume());
	}
	/// <summary>
	/// Acts on every teleport flag that is set, in this order. The ceiling case sets upside_down,
	/// which triggers the ceiling summon in FixedUpdate on the next tick because OnJump cleared
	/// has_stuckup.
	/// </summary>
	private void OnTeleport()
	{
		if (teleport_ceiling)
		{
			base.transform.position = new Vector3(base.transform.position.x, 4.5f, 0f);
			base.transform.localScale = new Vector3(1f, -1f, 1f);
			actiondelay = 5f;
			upside_down = true;
		}
		if (teleport_topcrush)
		{
			moveforward.rigi.velocity = new Vector2(0f, moveforward.rigi.velocity.y);
			// Within ±13 the boss appears over the player at y = 4. Beyond that it appears at the
			// nearer wall at a random height, then falls with gravity ramping from 1 to 8.
			if (PlayerReference.Transform.position.x > -13f && PlayerReference.Transform.position.x < 13f)
			{
				base.transform.position = new Vector3(PlayerReference.Transform.position.x, 4f, 0f);
			}
			else if (PlayerReference.Transform.position.x < -13f)
			{
				base.transform.position = new Vector3(-12.5f, Random.Range(-0.8f, 4f), 0f);
			}
			else
			{
				base.transform.position = new Vector3(12.5f, Random.Range(-0.8f, 4f), 0f);
			}
			base.transform.localScale = new Vector3(1f, 1f, 1f);
			actiondelay = 8f;
			gravity_gradual_rise = true;
			moveforward.rigi.gravityScale = 1f;
			teleport_topcrush = false;
		}
		if (teleport_rightcrush)
		{
			// A side crush appears 4.5 units left of the player, or at the left wall when the
			// player is far left. Gravity starts at 3.3 and ramps up, and the wait is 8 minus the
			// phase.
			actiondelay = 8 - current_boss_phase;
			if (moveforward.rigi.velocity.x < 5f)
			{
				moveforward.speed = 6f;
			}
			if (PlayerReference.Transform.position.x > -8f)
			{
				base.transform.position = new Vector3(PlayerReference.Transform.position.x - 4.5f, 2.5f, 0f);
			}
			else
			{
				base.transform.position = new Vector3(-13f, 2.5f, 0f);
			}
			base.transform.localScale = new Vector3(1f, 1f, 1f);
			gravity_gradual_rise = true;
			moveforward.rigi.gravityScale = 3.3f;
			teleport_rightcrush = false;
		}
		if (teleport_leftcrush)
		{
			actiondelay = 8 - current_boss_phase;
			if (moveforward.rigi.velocity.x > -5f)
			{
				moveforward.speed = -6f;
			}
			if (PlayerReference.Transform.position.x < 8f)
			{
				base.transform.position = new Vector3(PlayerReference.Transform.position.x + 4.5f, 2.5f, 0f);
			}
			else
			{
				base.transform.position = new Vector3(13f, 2.5f, 0f);
			}
			base.transform.localScale = new Vector3(1f, 1f, 1f);
			gravity_gradual_rise = true;
			moveforward.rigi.gravityScale = 3.3f;
			teleport_leftcrush = false;
		}
	}
	private void OnTeleportAppearSound()
	{
		GetComponent<AudioSource>().pitch = 0.5f + Random.Range(0f, 0.1f);
		GetComponent<AudioSource>().PlayOneShot(teleportsound, Random.Range(0.25f, 0.3f) * AudioSfxController.GetSfxVolume());
	}
	/// <summary>
	/// Restores body collision and falling physics after the reappear, and releases the spring that
	/// held the rune.
	/// </summary>
	private void OnRecreate()
	{
		collider2d.enabled = true;
		moveforward.grounded = false;
		moveforward.no_gravity = false;
		moveforward.rigi.gravityScale = 8f;
		npcid.state = State.jump;
		spring.enabled = false;
	}
	/// <summary>
	/// Runs for every monsterkill event. List.Remove leaves the list unchanged when the killed
	/// object is not one of these blobs, but the count still drops.
	/// </summary>
	private void OnMinionDeath(EventNotifier.Event e)
	{
		minion_count--;
		bloblist.Remove((e as monsterkill).monsterid);
	}
	/// <summary>
	/// Starts the rune phase. Dropping the anchor to -2.5 begins its rise in FixedUpdate, and the
	/// timer of 1 delays the recentering.
	/// </summary>
	private void OnExplodeEnd()
	{
		rune.GetComponent<Animator>().Play("ancientblob_rune_spin_anim");
		GetComponent<AudioSource>().pitch = 0.5f + Random.Range(0f, 0.2f);
		GetComponent<AudioSource>().PlayOneShot(rune_shimmer, Random.Range(0.95f, 1.1f) * AudioSfxController.GetSfxVolume());
		timer_recenter_rune = 1f;
		is_exploded = true;
		spring.connectedAnchor = new Vector2(0f, -2.5f);
	}
	/// <summary>
	/// One blob is always spawned at x from -8 to 8. Two more are added at the sides while the
	/// count after the first is below 5. Starting from 0 the count goes 1 then 3, from 3 it goes 4
	/// then 6, and from 6 only to 7.
	/// </summary>
	private void OnSummonBlobs()
	{
		GameObject gameObject = Object.Instantiate(summonedblob, base.transform.position, Quaternion.identity);
		bloblist.Add(gameObject);
		minion_count++;
		if (minion_count < 5)
		{
			GameObject gameObject2 = Object.Instantiate(summonedblob, base.transform.position, Quaternion.identity);
			GameObject gameObject3 = Object.Instantiate(summonedblob, base.transform.position, Quaternion.identity);
			gameObject2.transform.position = new Vector3(Random.Range(-12, 3), Random.Range(5.85f, 6f), 0f);
			gameObject3.transform.position = new Vector3(Random.Range(2, 13), Random.Range(5.85f, 6f), 0f);
			gameObject2.GetComponent<NPCMoveForward>().grounded = false;
			gameObject3.GetComponent<NPCMoveForward>().grounded = false;
			bloblist.Add(gameObject2);
			bloblist.Add(gameObject3);
			minion_count += 2;
		}
		gameObject.transform.position = new Vector3(Random.Range(-8, 9), Random.Range(5.85f, 6f), 0f);
		gameObject.GetComponent<NPCMoveForward>().grounded = false;
	}
	/// <summary>
	/// Setting startboss is what lets actiondelay count down, so the fight starts here.
	/// </summary>
	private void OnActivate(EventNotifier.Event e)
	{
		GlobalStats.StartTrackingDamage();
		GlobalEvents.SendEvent(new bossspawn_event(base.gameObject, isSecondary: false));
		startboss = true;
	}
}
