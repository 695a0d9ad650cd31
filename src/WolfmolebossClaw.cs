/*
 * Drives one spawned claw. Once StartMoving is called, FixedUpdate moves it down in local space,
 * building up speed toward MaxSpeed. OnHitbox0 to OnHitbox2 enable the collider at one of the
 * ColliderOffsets heights, and DisableHitbox turns it off. The sound hooks play their clips with
 * slight random pitch and volume. A timer clears the animator's "looping" bool when it fires.
 */
using UnityEngine;

public class WolfmolebossClaw : MonoBehaviour
{
    public float MaxSpeed = 3;
    public float MovementSpeed;
    public Collider2D Collider;
    public Animator Animator;
    /// <summary>
    /// Indexed 0 to 2 by the hitbox hooks, so it needs at least three entries.
    /// </summary>
    public float[] ColliderOffsets;

    public float LoopingDuration = 1;

    public AudioClip ClawAppear_sound;
    public AudioClip ClawStrike_sound;

    private AnimParams.Bool _looping;

    private bool _moving;
    private float _movementDist;
    private Timer _loopingTimer;
    private AudioSource _audioSource;
    private AnimParams.Float _animSpeed;

    void Awake()
    {
        _looping = new AnimParams.Bool(Animator, "looping");
        
        // add a new parameter so it is possible to play/stop the animation according to the given speed
        _animSpeed = new AnimParams.Float(Animator, "anim_speed");
        
        // Calls loopingComplete when LoopingDuration elapses. It advances only in FixedUpdate.
        _loopingTimer = new Timer(LoopingDuration, false, true, loopingComplete);
        _audioSource = GetComponent<AudioSource>();
    }

    void FixedUpdate()
    {
        _loopingTimer.update();

        if (_moving)
        {
            // _movementDist is stepped toward MaxSpeed with MovementSpeed as the step. It is then
            // applied as a downward speed scaled by fixedDeltaTime, so the claw speeds up over
            // several ticks.
            _movementDist = MathExtensions.Approach(_movementDist, MaxSpeed, MovementSpeed);
            transform.SetLocalPosition2D(transform.localPosition + Vector3.down * _movementDist * Time.fixedDeltaTime);
        }
    }

    public void SetSpeed(float speed)
    {
        _animSpeed.Value = speed;
    }

    public void OnHitbox0()
    {
        setHitbox(0);
    }

    public void OnHitbox1()
    {
        setHitbox(1);
    }

    public void OnHitbox2()
    {
        setHitbox(2);
    }

    private void setHitbox(int i)
    {
        Collider.enabled = true;
        // Only the collider's y offset changes. The x offset is kept.
        Collider.offset = new Vector2(Collider.offset.x, ColliderOffsets[i]);
    }

    public void DisableHitbox()
    {
        Collider.enabled = false;
    }

    public void StartMoving()
    {
        _moving = true;
    }

    public void OnClawAppearSound()
    {
        // The pitch set here stays on the AudioSource for later sounds. Volume is 95 to 100
        // percent of the SFX volume.
        _audioSource.pitch = UnityEngine.Random.Range(0.95f, 1);
        _audioSource.PlayOneShot(ClawAppear_sound, UnityEngine.Random.Range(0.95f, 1) * AudioSfxController.GetSfxVolume());
    }

    public void OnClawMoveSound()
    {
        _audioSource.pitch = UnityEngine.Random.Range(0.95f, 1);
        // The strike sound plays at roughly half the SFX volume.
        _audioSource.PlayOneShot(ClawStrike_sound, UnityEngine.Random.Range(0.5f, 0.55f) * AudioSfxController.GetSfxVolume());
    }

    public void StopMoving()
    {
        _moving = false;
    }

    private void loopingComplete()
    {
        _looping.Value = false;
    }
}
