/*
 * Stone frog enemy brain that alternates an idle action with a jump. jumpAction starts the jump
 * animation, OnJump launches the frog and sets _jumped, and OnLandsound clears _jumped and plays a
 * landing sound chosen by a per-step random roll. While _jumped is set the frog does not ride
 * moving platforms. The landing animation brakes its speed.
 */
using UnityEngine;

public class NPCstonefrogbrain : NPCBrain {
    public AudioClip landing, landing2, jump;
    public Collider2D frog_platform_collider, frog_collider;
    private AudioSource _audioSource;
    int randomsound;

    //while jumping, the frog does not walk with moving platforms
    public bool _jumped = false;

    protected override void Awake() {
        base.Awake();
        _audioSource = GetComponent<AudioSource> ();
        // Stops the frog's own platform collider from colliding with its body collider.
        Physics2D.IgnoreCollision(frog_platform_collider, frog_collider);
        AddAction(emptyAction, 0);
        AddAction(jumpAction, 1);
    }

    protected override void FixedUpdate() {
        if (_npcid.life > 0) {
            // Range excludes 12, so rolls of 0 to 6 (7 of 12) pick landing and rolls of 7 to 11
            // pick landing2.
            randomsound = UnityEngine.Random.Range(0, 12);
        }
        base.FixedUpdate();
        if (_moveForward.grounded && _npcid.state == State.jump) {
            _npcid.state = State.normal;
        }
        if (_anim.GetCurrentAnimatorStateInfo(0).IsName("frog_land_anim")) {
            // This runs every step while the landing animation plays, so speed halves each step on
            // top of the normal decay.
            _moveForward.deceleration = 0.45f;
            _moveForward.speed = _moveForward.speed / 2;
        }
    }

    protected void jumpAction() {
        _anim.Play ("frog_jumpstart_anim");
        ActionDelay = 1.7f;
    }

    //a short bit of invincibility after being attacked
    protected override void HandleAttacked(Collider2D target, HeroAttackInterface heroAttack) {
        base.HandleAttacked(target, heroAttack);
        _invincibility = 8f;
    }

    protected override bool AdditionalTriggerReactions(GameObject target) {
        if ((target.gameObject.tag == "jumper") && (target.GetComponent<monsteraction>() != null) 
            && (target.GetComponent<monsteraction>().affectsstonefrog) && (_moveForward.grounded)) {
            // Only grounded frogs are redirected; the base reactions still run afterwards.
            _moveForward.dir = target.GetComponent<monsteraction>().jump_direction;
        }
        return base.AdditionalTriggerReactions(target);
    }

    /// <summary>
    /// Empty, so the base trap handling is not run.
    /// </summary>
    public override void OnHitByTrap(GameObject trapObject) {

    }

    public override void WalkWithPlatform(Vector2 platformSpeed, VelocityMovingPlatform platform) {
        if (!_jumped) {
            base.WalkWithPlatform(platformSpeed, platform);
        }
    }

    protected override void OnEnemyReset(EventNotifier.Event e) {
        base.OnEnemyReset(e);
        _moveForward.deceleration = 0.45f;
    }

    void OnJump() {
        _jumped = true;
        _audioSource.pitch = 0.25f + UnityEngine.Random.Range(0, 0.3f);
        _audioSource.PlayOneShot(jump, 0.7f * AudioSfxController.GetSfxVolume());
        // Integer Range excludes 27, so the launch is 25 or 26 straight up.
        _moveForward.rigi.velocity = new Vector2(0, UnityEngine.Random.Range(25, 27));
        _moveForward.speed = 4;
        // With deceleration 1 the decay in NPCMoveForward leaves speed unchanged, so the speed of
        // 4 holds through the jump.
        _moveForward.deceleration = 1;
        _npcid.state = State.jump;
        _moveForward.grounded = false;
    }

    void OnLandsound() {
        _jumped = false;
        _audioSource.pitch = 0.53f + UnityEngine.Random.Range(0, 0.34f);
        _audioSource.PlayOneShot(randomsound <= 6 ? landing : landing2, UnityEngine.Random.Range(0.95f, 1.1f) * AudioSfxController.GetSfxVolume());
    }
}
