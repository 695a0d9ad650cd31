/*
 * Plays the drake boss's extra effects and sounds, mostly from animation events. Effects are taken
 * from pools and placed according to NPCMoveForward.dir, so offsets mirror with the facing. The
 * jump-attack eye glint is delayed by a timer that the boss brain's JumpAttackCallback starts.
 */
using System;
using UnityEngine;

public class DrakeAdditionalFX : MonoBehaviour, IPausable
{
    public PooledObject AvoidAnnouncePrefab;
    public Color AvoidAnnounceColor;
    
    public GameObject RainSpawnFx;
    public PooledObject ScratchDustPrefab;
    public Transform ScratchDustPos;
    
    public PooledObject EyeGlintPrefab;
    public Transform EyeGlintPos;
    public float JumpAttackGlintDelay = 0.1f;
    public AudioClip GlintSfx;

    public AudioClip roar;
    public AudioClip step;

    private NPCMoveForward _moveForward;
    private Timer _jumpAttackGlintTimer;
    private AudioSource _audio;

    private void Awake()
    {
        _moveForward = GetComponent<NPCMoveForward>();
        _jumpAttackGlintTimer = new Timer(JumpAttackGlintDelay, false, false, OnEyeGlint);
        _audio = GetComponent<AudioSource>();

        NPCDrakeBossBrain brain = GetComponent<NPCDrakeBossBrain>();
        // Without the brain the glint timer is never started, although OnEyeGlint can still be
        // called directly.
        if (brain != null)
        {
            brain.JumpAttackCallback = onJumpAttack;
        }
    }

    private void FixedUpdate()
    {
        _jumpAttackGlintTimer.update();
    }

    // Animation Events
    private void OnAvoidAnnounce()
    {
        Component c = AvoidAnnouncePrefab.Retain();
        c.transform.SetPosition2D(transform.position);

        SpriteRenderer sr = c.GetComponentInChildren<SpriteRenderer>();
        Color sc = sr.color;
        float a = sc.a;
        // Takes the configured tint but keeps the prefab's own alpha.
        sc = AvoidAnnounceColor;
        sc.a = a;
        sr.color = sc;
    }
    
    private void OnRainSpawnFx()
    {
        // Places the effect on the side opposite the facing. With dir 1 and local x 0.5, the
        // position becomes -0.5.
        RainSpawnFx.transform.SetLocalX(-_moveForward.dir * Mathf.Abs(RainSpawnFx.transform.localPosition.x));
        RainSpawnFx.SetActive(true);
    }
    private void OnStepSFX()
    {
        
        // Pitch ranges from 0.7 to 1.11 and stays set on the shared source until another sound
        // changes it.
        _audio.pitch = 0.7f + UnityEngine.Random.Range(0f, 0.41f);
        _audio.PlayOneShot(step, 0.45f * AudioSfxController.GetSfxVolume());
        
    }

    private void OnScratchDust()
    {
        Component c = ScratchDustPrefab.Retain();
        ScratchDustPos.SetLocalX(-Mathf.Abs(ScratchDustPos.localPosition.x) * _moveForward.dir);
        c.transform.SetPosition2D(ScratchDustPos.position);
        // Flipped only when facing left, dir -1, to match the mirrored position.
        c.GetComponent<SpriteRenderer>().flipX = _moveForward.dir == -1;
    }

    private void OnEyeGlint()
    {
        PooledObject glint = EyeGlintPrefab.Retain();
        // Mirrors the glint's local X by the facing, but the Y comes from EyeGlintPos unchanged.
        float offsetX = EyeGlintPos.localPosition.x * _moveForward.dir;
        glint.transform.SetPosition2D(offsetX + transform.position.x, EyeGlintPos.position.y);
        if (GlintSfx != null)
            _audio.PlayOneShot(GlintSfx, 1f, 1 * AudioSfxController.GetSfxVolume());
    }

    private void onJumpAttack()
    {
        _jumpAttackGlintTimer.resetAndStart();
    }
    
    private void OnRoarSFX()
    {
        // Pitch ranges from 0.5 to 0.7.
        _audio.pitch = 0.5f + UnityEngine.Random.Range(0f, 0.2f);
        _audio.PlayOneShot(roar, 1f * AudioSfxController.GetSfxVolume());
    }
}
