/*
 * Drives a falling stalactite. It counts as a trap only while moving down, becomes static and
 * spawns its platform when it lands, and breaks when hit by a fire projectile or by the drake
 * boss. Breaking hides the sprite, starts the ice particles, notifies OnDestructionCallback and
 * destroys the object after DestructionDuration.
 */
using UnityEngine;

public class FallingStalactite : MonoBehaviour, IPausable
{
    public SpriteRenderer Renderer;
    public SimpleParticleEmitter IceBreakEmitter;
    public GameObject Damager;
    public GameObject Platform;
    public bool DestroyOnCollision;
    public float DestructionDuration = 0.1f;

    public AudioClip hitsound;
    public AudioClip destroysound;

    public delegate void OnDestructionDelegate();
    public OnDestructionDelegate OnDestructionCallback;

    /// <summary>
    /// Landing is tracked by the flag that the first collision sets along with its sound.
    /// </summary>
    public bool HasLanded => hasplayedhitsound;

    Rigidbody2D _rigidbody;
    bool _destroying;
    bool hasplayedhitsound;
    Timer _destructionTimer;
    AudioSource _audioSource;

    public const string UNTAGGED = "Untagged";
    public const string DEFAULT = "Default";
    /// <summary>
    /// Downward speed threshold. A vertical speed below -0.01 counts as falling.
    /// </summary>
    const float VELOCITY_FOR_DEADY = -0.01f;

    void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        _destructionTimer = new Timer(DestructionDuration, false, false, onDestroyComplete);
        _audioSource = GetComponent<AudioSource>();

        EventNotifier notifier = GetComponent<EventNotifier>();
        if (notifier != null)
        {
            notifier.Listen("proj_hit", this, onHitByProjectile);
        }
    }

    void FixedUpdate()
    {
        bool falling = _rigidbody.velocity.y < VELOCITY_FOR_DEADY;
        // The tag decides whether the damager hurts, so a resting stalactite stops being a trap.
        Damager.tag = falling ? "trap" : UNTAGGED;
        _destructionTimer.update();
    }

    public void DestroyStalactite()
    {
        // Guards against repeat calls, so sounds, the callback and the timer run only once.
        if (_destroying)
            return;

        DestroySound();
        _destroying = true;
        Renderer.enabled = false;
        IceBreakEmitter.enabled = true;
        _destructionTimer.resetAndStart();
        OnDestructionCallback?.Invoke();
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Any collision freezes the body, so later falls cannot happen.
        _rigidbody.bodyType = RigidbodyType2D.Static;

        if (!hasplayedhitsound)
        {
            PlayHitSound();
            hasplayedhitsound = true;
        }

        Platform.SetActive(true);

        if (DestroyOnCollision)
            DestroyStalactite();
    }

    void OnTriggerEnter2D(Collider2D collision) => checkCollision(collision);
    void OnTriggerStay2D(Collider2D collision) => checkCollision(collision);

    void checkCollision(Collider2D collision)
    {
        collisionHelper(collision.gameObject);
    }

    void onHitByProjectile(EventNotifier.Event e)
    {
        collisionHelper((e as ProjectileHitEvent).ProjectileObject);
    }

    void collisionHelper(GameObject go)
    {
        // Only objects tagged deadly or trap that carry an NPCID are considered.
        if (go.tag != "deadly" && go.tag != "trap")
            return;

        NPCID npcid = go.GetComponent<NPCID>();
        if (npcid == null)
            return;

        // A destructible fire projectile is consumed and breaks the stalactite.
        if (npcid.destructable_projectile && npcid.DamageAffinity == NPCID.Affinity.Fire)
        {
            go.GetComponent<projectile>().Hit(gameObject.layer, false);
            DestroyStalactite();
        }
        else if (npcid.ID == "drakeboss" && Damager.tag != "trap" && npcid.GetComponentInParent<NPCDrakeBossBrain>().CanDestroyObstacles)
        {
            DestroyStalactite();
        }
        else if (npcid.ID == "ground_fire")
        {
            // Ground fire is put out through its own delayed destruction, and the stalactite
            // survives.
            npcid.GetComponent<DestroyOnCollision>().BeginDestruction();
        }
    }

    void onDestroyComplete()
    {
        Destroy(gameObject);
    }

    public void PlayHitSound()
    {
        _audioSource.pitch = Random.Range(1.3f, 1.4f);
        _audioSource.PlayOneShot(hitsound, 0.72f * AudioSfxController.GetSfxVolume());
    }

    public void DestroySound()
    {
        _audioSource.pitch = Random.Range(0.99f, 1.1f);
        // The sound plays at this position through AudioSfxController rather than the local
        // source.
        AudioSfxController.PlayClipAtPoint(destroysound, transform.position, 1.35f, 1f);
    }
}
