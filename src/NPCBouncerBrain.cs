using UnityEngine;

/// <summary>
/// Brain for a pile enemy that constantly "hops" along the ground, changing
/// horizontal direction when it hits obstacles. The brain lets the MoveForward
/// controller handle direction changes, and then kicks the Y speed back up when
/// it detects it has collided. It's surprisingly effective!
/// </summary>
public class NPCBouncerBrain : NPCBrain
{
    public float HorizSpeed = 3f;
    public float bounceHeight = 5f;
    public float SlowBounceMult = 0.65f;
    public float sound_cooldown = 0f;
    public AudioClip bounce_sound;

    /// <summary>
    /// _floorHitSpeed is never read or written in the shown code.
    /// </summary>
    private float _floorHitSpeed;
    private AudioSource _audioSource;

    // Only action! Count the hops!
    private const int BOUNCE = 1;

    protected override void Awake()
    {
        base.Awake();
        // Both BOUNCE and state 0 map to the same action, so MoveBounce runs whatever state the
        // brain starts in.
        AddAction(this.MoveBounce, BOUNCE, 1);
        AddAction(this.MoveBounce, 0, 1);

        _audioSource = GetComponent<AudioSource>();

        // Zero delay makes the first bounce action run on the first update.
        ActionDelay = 0; // force right away
    }

    /// <summary>
    /// Random choice is overridden so every pick is the single bounce action.
    /// </summary>
    protected override void ChooseAction()
    {
        _actionChoice = BOUNCE;
    }

    void MoveBounce()
    {
        _moveForward.speed = HorizSpeed;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // Animation speed grows with vertical speed; at 8 units per second it is 3.
        _anim.SetFloat("movespeed", Mathf.Abs(_moveForward.rigi.velocity.y / 4f) + 1f);

        // Grounded is checked after base.FixedUpdate, so the upward kick replaces any landing the
        // base just resolved.
        if (_moveForward.grounded)
        {
            transform.localScale = new Vector3(1f, 0.75f, 1f);
            
            _moveForward.rigi.velocity = new Vector2(_moveForward.rigi.velocity.x, 
                                                                        !_moveForward.IceFrozen 
                                                                            ? bounceHeight 
                                                                            : bounceHeight * SlowBounceMult);

            // Nothing in this class raises sound_cooldown, so every landing plays unless another
            // script sets it.
            if(sound_cooldown <= 0)
            {
                _audioSource.PlayOneShot(bounce_sound, Random.Range(0.4f, 0.45f) * AudioSfxController.GetSfxVolume(), Random.Range(0.4f, 0.6f));
            }
        }
        else
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }


        if (sound_cooldown > 0f)
        {
            sound_cooldown -= Time.deltaTime;
        }
    }

    protected override void OnHurtThresholdBroken(Collider2D target, HeroAttackInterface heroAttack)
    {
        base.OnHurtThresholdBroken(target, heroAttack);

        // stunned bounce, wheeeee!
        stun(0.25f, 0.25f);
    }
    public override void HitByThrowable(thrownitem throwable)
    {
        base.HitByThrowable(throwable);

        // stunned bounce, wheeeee!
        stun(0.25f, 0.25f);
        _moveForward.speed = 0f;

        if (throwable.Rigidbody != null)
        {
            // The push follows the throwable's cached horizontal direction; a zero x gives Sign 1,
            // so it goes right.
            int dir = Mathf.RoundToInt(Mathf.Sign(throwable.CachedVelocity.x));
            _moveForward.dir = dir;
            _moveForward.speed = throwable.ItemType.PushPower * 2;
        }
    }
}
