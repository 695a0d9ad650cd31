/*
 * Loot item that pops out when spawned, plays a sound on bounces, and is collected by touching an
 * object tagged as a pickup collider. Start counts the item in GlobalLootTracker and gives it a
 * random sideways launch. A successful pickupcollider.AttemptPickup removes it from that count,
 * sets its optional global switch, plays the pickup sound and consumes it. pickabletimer delays
 * collection briefly after spawning, and _consumed stops a second collection.
 */
using UnityEngine;

public class pickup : MonoBehaviour {

    public Animator anim;

    /// <summary>
    /// Seconds after spawning before the item can be collected.
    /// </summary>
    public float pickabletimer = 0.25f;
    public Rigidbody2D rigi;

    public bool ignorecolls;

    public bool collision;

    public AudioClip collisionsound, pickedup;

    public bool isacoin;

    public int value;

    public int healthgain;
    public bool has_falling_anim;

    public ItemType ItemGain;
    public float MinXV = -2.5f;
    public float MaxXV = 2.5f;
    public bool is_health;
    public bool half_heart;
    public bool full_heart;

    public UpgradeType Upgrade;

    public string GlobalSwitchToSet;

    public bool dontignoreenemies;

    private bool _consumed;
    private bool grounded;

    private void Awake()
    {
        rigi = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
    }

    private void Start()
    {
        GlobalLootTracker.IncrementLootCount();

        // Static bodies are not launched. Other bodies get a random x velocity between MinXV and
        // MaxXV and 10 upward.
        if (rigi.bodyType != RigidbodyType2D.Static)
        {
            rigi.velocity = new Vector2(Random.Range(MinXV, MaxXV), 10);
        }
        // Each item draws on top of earlier ones using a shared counter, which is reset to 0 when
        // it reaches int.MaxValue.
        GetComponent<SpriteRenderer>().sortingOrder = GlobalStats.ORDER++;
        if (GlobalStats.ORDER == int.MaxValue)
        {
            GlobalStats.ORDER = 0;
        }
    }

    void FixedUpdate () {
        if (pickabletimer > 0)
        {
            pickabletimer -= Time.fixedDeltaTime;
        }


        if (isacoin)
        {
           // The coin's animator speed is the sum of the absolute velocity components plus 0.2, so
           // it never drops to zero.
           anim.SetFloat("speed" , Mathf.Abs(rigi.velocity.x) + Mathf.Abs(rigi.velocity.y) + 0.2f);
        }
        if (has_falling_anim == true)
        {
            anim.SetBool("grounded" , grounded);
        }


    }

    void OnCollisionEnter2D(Collision2D target)
    {
        // grounded is set on the first contact with the world layer and is never cleared.
        if (target.gameObject.layer == (int)Layers.World)
        {
            grounded = true;
        }
        if (_consumed)
        {
            return;
        }
        GetComponent<AudioSource>().pitch = 0.91f + Random.Range(0f, 0.35f);
        // Volume grows with vertical speed. At a speed of 10 the upper bound is 0.001 + 0.4 =
        // 0.401, and it reaches 1 at about 25.
        GetComponent<AudioSource>().PlayOneShot(collisionsound, Random.Range(0.001f, Mathf.Clamp01(0.001f + Mathf.Abs(rigi.velocity.y / 25))) * AudioSfxController.GetSfxVolume());
        // Unless dontignoreenemies is set, the item stops colliding with any NPC it hits.
        if (target.gameObject.layer == (int)Layers.NPC && !dontignoreenemies)
        {
            Physics2D.IgnoreCollision(gameObject.GetComponent<Collider2D>(), target.collider);
        }
    }

    void OnTriggerEnter2D(Collider2D target)
    {
        attemptPickup(target);
    }

    /// <summary>
    /// Trying on stay as well means an item already inside a collector when pickabletimer runs out
    /// is still collected.
    /// </summary>
    void OnTriggerStay2D(Collider2D target)
    {
        attemptPickup(target);
    }

    private void attemptPickup(Collider2D target)
    {
        if (_consumed == false && target.gameObject.tag == pickupcollider.PICKUP_COLLIDER_TAG && pickabletimer <= 0)
        {
            // Health items are left alone while the hero is at full life.
            if (!is_health || GlobalStats.globstats.HeroStats.CurrentLife < GlobalStats.globstats.HeroStats.MaxLife)
            {
                if (target.GetComponent<pickupcollider>().AttemptPickup(this))
                {
                    GlobalLootTracker.DecrementLootCount();
                    if (!GlobalSwitchToSet.IsEmpty())
                    {
                        GlobalStats.SetSwitchState(GlobalSwitchToSet, true);
                    }
                    AudioSfxController.PlayClipAtPoint(pickedup, new Vector3(transform.position.x, transform.position.y - 0.05f, transform.position.z), 0.44f, 1f);
                    WorldEntityHelpers.Consume(this);
                    _consumed = true;
                }
            }
        }
    }
}
