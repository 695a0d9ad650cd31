/*
 * Drives an NPC sideways each physics step: it decays the stored speed and writes it into the
 * Rigidbody2D velocity along dir. It also keeps optional look-ahead points a fixed distance ahead.
 * Being submerged switches the gravity scale and speed cap, and adds walking, splash-out and
 * splash-in effects. One shared water_fx_timer spaces those effects. Other code sets speed;
 * FinalSpeed is what reaches the body. A RESET_ENEMY event restores only the starting direction.
 */
using UnityEngine;

public class NPCMoveForward : MonoBehaviour, IPausable
{
    public bool IceFrozen { get; set; }
    /// <summary>
    /// Example: speed 4 with the default multiplier 0.5 gives 2 while IceFrozen, while speed itself
    /// stays 4 and keeps decaying.
    /// </summary>
    public float FinalSpeed => IceFrozen ? (speed * IceAuraSlowMultiplier) : speed;

    public float speed = 0.5f;
    public Rigidbody2D rigi;
    public float viewdistance = 0.5f;
    public int dir = 1;
    public float deceleration = 0.005f;
    public float submerged_speed_cap = 2.5f; // speed cap when submerged
    public float IceAuraSlowMultiplier = 0.5f;
    public bool FlipLookDirWithMoveDir = true;

    public bool grounded;
    public float speed_on_bounce;
    public bool submerged;
    public AudioClip water_in, water_out, water_walk;
    public DestroyAtAnim water_fx, river_splash_fx, water_jumpin_fx;
    public bool no_gravity;
    public Transform lookforward, lookforward2;
    public float default_gravity, submerged_gravity;
    public float water_fx_timer;
    public float water_walkfx_Yoffset, water_walkfx_Xoffset, water_splashout_Yoffset;
    public bool ignore_anim_parameters;
    private Animator anim;
    private AudioSource _audioSource;
    private int _initialDir;

    void Awake() {
        rigi = GetComponent<Rigidbody2D>();
        _audioSource = GetComponent<AudioSource>();
        anim = GetComponentInChildren<Animator>();
        _initialDir = dir;
    }

    void Start() {
        EventNotifier notifier = GetComponent<EventNotifier>();
        if (notifier != null) {
            // Objects without an EventNotifier never get their direction reset.
            notifier.Listen("RESET_ENEMY", this, onEnemyReset);
        }
    }
    
    void FixedUpdate() {
        if (!ignore_anim_parameters) {
            // Example: a horizontal velocity of 5 gives 1.2, and a standing body still reports
            // 0.2.
            anim.SetFloat("speed", Mathf.Abs(rigi.velocity.x / 5) + 0.2f);
            anim.SetBool("grounded", grounded);
        }

        // Submersion wins over no_gravity; with no_gravity set and not submerged, the gravity
        // scale is left as it was.
        if (submerged) {
            rigi.gravityScale = submerged_gravity;
        } else if (!no_gravity) {
            rigi.gravityScale = default_gravity;
        }

        if (water_fx_timer > 0) {
            water_fx_timer -= Time.fixedDeltaTime;
        }
        
        if (speed != 0) {
            // New speed = speed × (1 − (1 − deceleration) × factor), so a deceleration of 1 leaves
            // speed unchanged and smaller values slow it more; with fixedDeltaTime 0.02 the factor
            // is about 1.2, so deceleration 0.45 turns 4 into about 1.36.
            float speedold = speed;
            float deceldelta = speed * deceleration;
            float deceldelta2 = speedold - deceldelta;
            float factor = Time.fixedDeltaTime // rate-independence
                * 64 // move friction to more natural value
                / 1.066688f // correct value for normal time scale
                ; 
            deceldelta2 *= factor;
            speedold -= deceldelta2;
            // The cap applies only under water and in both signs, e.g. speed 4 becomes 2.5 with
            // the default cap.
            speed = submerged
                ? Mathf.Clamp(speedold, -submerged_speed_cap, submerged_speed_cap)
                : speedold
            ;
        }

        if (dir == -1) {
            rigi.velocity = new Vector2(-FinalSpeed, rigi.velocity.y);
            // A negative FinalSpeed moves the body against dir, so the look points are mirrored to
            // stay on the side it actually travels toward.
            int flip = FlipLookDirWithMoveDir && FinalSpeed < 0f ? -1 : 1;
            if (lookforward != null) {
                lookforward.transform.position = new Vector3(transform.position.x - flip * viewdistance, lookforward.transform.position.y, 1);
            }
            if (lookforward2 != null) {
                lookforward2.transform.position = new Vector3(transform.position.x - flip * viewdistance, lookforward2.transform.position.y, 1);
            }
        } else if (dir == 1) {
            rigi.velocity = new Vector2(FinalSpeed, rigi.velocity.y);
            int flip = FlipLookDirWithMoveDir && FinalSpeed < 0f ? -1 : 1;
            if (lookforward != null) {
                lookforward.transform.position = new Vector3(transform.position.x + flip * viewdistance, lookforward.transform.position.y, 1);
            }
            if (lookforward2 != null) {
                lookforward2.transform.position = new Vector3(transform.position.x + flip * viewdistance, lookforward2.transform.position.y, 1);
            }
        }

        if (submerged) {
            // Walking ripples need a speed above 0.6, an elapsed timer and exactly zero vertical
            // velocity, so they stop while rising or falling.
            if (speed > 0.6f && water_fx_timer <= 0 && rigi.velocity.y == 0) {
                if (!_audioSource.isPlaying || _audioSource.clip != water_walk) {
                    _audioSource.pitch = 0.65f + Random.Range(0, 0.4f);
                    _audioSource.PlayOneShot(water_walk, (speed % 1) * AudioSfxController.GetSfxVolume());
                }
                water_fx_timer = 0.15f;
                DestroyAtAnim fx = water_fx.PooledRetain(new Vector2(transform.position.x + dir * water_walkfx_Xoffset, transform.position.y - water_walkfx_Yoffset), Quaternion.identity);
                fx.GetComponent<SpriteRenderer>().flipX = dir == 1;
            }

            //when jumping up into a river
            if (rigi.velocity.y > 0.1f && water_fx_timer <= 0.14f) {
                Instantiate(river_splash_fx, new Vector2(transform.position.x, transform.position.y - water_splashout_Yoffset), Quaternion.identity);
                _audioSource.pitch = 0.75f + Random.Range(0, 0.25f);
                _audioSource.PlayOneShot(water_out, 0.5f * AudioSfxController.GetSfxVolume());
                water_fx_timer = 0.15f;
            }
        }
    }

    public void OnWaterSplash() {
        // Fires only once the timer is under 0.1, and the 0.25 it sets also holds off the walk and
        // splash-out effects in FixedUpdate.
        if (water_fx_timer < 0.1f) {
            water_fx_timer = 0.25f;
            float y = (transform.position.y - 1);
            // Drops the fractional part toward zero, e.g. a y of 3.7 gives 2.7, then 2.
            y -= y % 1;
            water_jumpin_fx.PooledRetain(new Vector2(transform.position.x, y), Quaternion.identity);
            _audioSource.pitch = 0.75f + Random.Range(0, 0.25f);
            _audioSource.PlayOneShot(water_in, 0.5f * AudioSfxController.GetSfxVolume());
        }
    }

    void onEnemyReset(EventNotifier.Event e) {
        dir = _initialDir;
    }
}
