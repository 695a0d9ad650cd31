/*
 * Gives an NPCImmortalBrain its shake, dust and sound feedback, and relays stage calls back to it.
 * Awake subscribes four handlers to the brain's delegate fields, so ParentBrain must be assigned
 * before this Awake runs. Near the end of a freeze the brain calls ShakeUpdate on each physics
 * step, which advances _shakeTimer. Each tick jiggles the object sideways, spawns dust and plays a
 * shake sound. OnFreeze and ResetShake recentre the object and use _frozen so the freeze and
 * unfreeze sounds pair up. The remaining handlers each forward to a matching brain method or play
 * one clip.
 */
using System;
using UnityEngine;

public class NPCImmortalAnimCallbacks : MonoBehaviour {
    public float ShakeOffset = 0.1f;
    public float ShakeInterval = 0.05f;
    public FadeEffect DustParticle;
    public HitboxFrame ParticleSpawnArea;
    public Vector2 MaxParticleVelocity;

    public NPCImmortalBrain ParentBrain;

    public AudioSource Audio;
    public AudioClip StepSfx;
    public float StepVolume = 1f;
    public Vector2 StepPitchRange;
    public AudioClip FreezeSfx;
    public float FreezeVolume = 1f;
    public AudioClip ShakeSfx;
    public float ShakeVolume = 1f;
    public Vector2 ShakePitchRange;
    public AudioClip UnfreezeSfx;
    public float UnfreezeVolume = 1f;
    public Vector2 UnfreezePitch;
    public AudioClip StartAttackSfx;
    public float StartAttackVolume = 1f;
    public AudioClip Attack2Sfx;
    public float Attack2Volume = 1f;
    public Vector2 Attack2PitchRange;
    public AudioClip Attack3Sfx;
    public float Attack3Volume = 1f;
    public Vector2 Attack3PitchRange;
    public AudioClip SleepSfx;
    public float SleepVolume = 1f;
    public AudioClip BecomeAwareSfx;
    public float BecomeAwareVolume = 1f;

    private Timer _shakeTimer;
    private int _shakeDir = -1;
    /// <summary>
    /// True between a freeze sound and the matching unfreeze sound.
    /// </summary>
    private bool _frozen = false;

    private void Awake() {
        // This timer advances only through ShakeUpdate, so ticks happen only while the brain
        // invokes ShakeUpdateCallback.
        _shakeTimer = new Timer(ShakeInterval, true, true, onShake);

        ParentBrain.ShakeUpdateCallback += ShakeUpdate;
        ParentBrain.ResetShakeCallback += ResetShake;
        ParentBrain.BecameAwareCallback += OnBecomeAware;
        ParentBrain.FrozeCallback += OnFreeze;
    }

    private void ShakeUpdate() {
        _shakeTimer.update();
    }

    private void ResetShake() {
        // The unfreeze sound plays only after a freeze. ResetShake also runs on enemy reset, and
        // then it stays silent if the object was not frozen.
        if (_frozen) {
            _frozen = false;
            Audio.PlayOneShot(UnfreezeSfx, UnfreezeVolume*AudioSfxController.GetSfxVolume(), UnfreezePitch);
        }

        _shakeTimer.resetAndStart();
        transform.SetLocalX(0);
    }

    private void OnFreeze() {
        // Refreezing while already frozen skips the sound but still restarts the shake timer and
        // recentres.
        if (!_frozen) {
            _frozen = true;
            Audio.PlayOneShot(FreezeSfx, FreezeVolume*AudioSfxController.GetSfxVolume());
        }

        _shakeTimer.resetAndStart();
        transform.SetLocalX(0);
    }

    private void OnBecomeAware() {
        Audio.PlayOneShot(BecomeAwareSfx, BecomeAwareVolume*AudioSfxController.GetSfxVolume());
    }

    private void onShake() {
        // _shakeDir starts at -1, so the first tick puts the local x at -ShakeOffset (-0.1 by
        // default), the next at +0.1, and so on. It flips before the dust spawns, so the dust uses
        // the side the next tick moves to.
        transform.SetLocalX(_shakeDir * ShakeOffset);
        _shakeDir = -_shakeDir;

        spawnEarthParticle();

        Audio.PlayOneShot(ShakeSfx, ShakeVolume*AudioSfxController.GetSfxVolume(), ShakePitchRange);
    }

    private void spawnEarthParticle() {
        Vector2 position = transform.position;
        // The area offset is mirrored in x by the current direction, then jittered uniformly
        // within Size. For example, a Size of (1, 0.4) adds up to ±0.5 in x and ±0.2 in y.
        position.x += _shakeDir * ParticleSpawnArea.Offset.x;
        position.y += ParticleSpawnArea.Offset.y;
        float halfWidth = ParticleSpawnArea.Size.x / 2;
        position.x += UnityEngine.Random.Range(-halfWidth, halfWidth);
        halfWidth = ParticleSpawnArea.Size.y / 2;
        position.y += UnityEngine.Random.Range(-halfWidth, halfWidth);

        var particle = DustParticle.PooledRetain(position, Quaternion.identity);
        var rb = particle.GetComponent<Rigidbody2D>();
        // The x speed runs from 0 to MaxParticleVelocity.x toward _shakeDir, and the y speed from
        // 0 to MaxParticleVelocity.y.
        rb.velocity = new Vector2(_shakeDir * UnityEngine.Random.Range(0, MaxParticleVelocity.x), UnityEngine.Random.Range(0, MaxParticleVelocity.y));
    }

    /// <summary>
    /// Each relay below forwards to the brain method of the same name.
    /// </summary>
    private void OnAttackDeadly() {
        ParentBrain.OnAttackDeadly();
    }
    private void OnAttackPlatform() {
        ParentBrain.OnAttackPlatform();
    }
    private void OnAttackComplete() {
        ParentBrain.OnAttackComplete();
    }
    private void OnMidPuddle() {
        ParentBrain.OnMidPuddle();
    }
    private void OnWakeupComplete() {
        ParentBrain.OnWakeupComplete();
    }
    private void OnSleepComplete() {
        ParentBrain.OnSleepComplete();
    }

    private void OnWalkStep() {
        ParentBrain.OnWalkStep();
    }

    /// <summary>
    /// Clip volumes are scaled by the global sfx volume; the calls with a third argument also pass
    /// a pitch range.
    /// </summary>
    private void OnStepSfx() {
        Audio.PlayOneShot(StepSfx, StepVolume*AudioSfxController.GetSfxVolume(), StepPitchRange);
    }
    private void OnStartAttackSfx() {
        Audio.PlayOneShot(StartAttackSfx, StartAttackVolume*AudioSfxController.GetSfxVolume());
    }
    private void OnAttack2Sfx() {
        Audio.PlayOneShot(Attack2Sfx, Attack2Volume*AudioSfxController.GetSfxVolume(), Attack2PitchRange);
    }
    private void OnAttack3Sfx() {
        Audio.PlayOneShot(Attack3Sfx, Attack3Volume*AudioSfxController.GetSfxVolume(), Attack3PitchRange);
    }
    private void OnSleepSfx() {
        Audio.PlayOneShot(SleepSfx, SleepVolume*AudioSfxController.GetSfxVolume());
    }
}
