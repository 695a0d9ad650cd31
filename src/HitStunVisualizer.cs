/*
 * Awake collects the sprite renderers and their original shared materials once. Flashes and stun
 * stars each run in a coroutine whose handle is kept in _flash or _stars, so starting one again
 * stops the earlier run first. When a run ends it clears its own handle. Hit effects and block
 * effects come from the pool, and sounds play as one-shots on this object's AudioSource at the SFX
 * volume.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Hit feedback of an enemy: a short flash of its renderers, hit and block effects, stun stars
/// shown for the stun's length, and extra hurt sounds.
/// </summary>
public class HitStunVisualizer : MonoBehaviour, IPausable
{
    public SpriteRenderer[] AdditionalRenderers;
    public Material FlashMaterial;
    public float FlashDuration = 0.1f;
    public GameObject StunStars;
    public GameObject HitEffectPrefab;
    public GameObject BlockEffectPrefab;
    public AudioClip BlockSfx;
    public AudioClip[] ExtraHitStunSfx;

    private SpriteRenderer[] _renderers;
    private Material[] _defaultMaterials;
    private AudioSource _audioSource;
    private Coroutine _flash, _stars;

    private void Awake()
    {
        var main = GetComponent<SpriteRenderer>();
        int extra = AdditionalRenderers == null ? 0 : AdditionalRenderers.Length;
        // Additional renderers take the first slots and this object's own renderer, if it has one,
        // takes the last; with two additional renderers and an own one the length is 3 and the own
        // one sits at index 2.
        _renderers = new SpriteRenderer[(main != null ? 1 : 0) + extra];
        if (extra > 0)
            AdditionalRenderers.CopyTo(_renderers, 0);
        if (main != null)
            _renderers[extra] = main;

        // Index-aligned with _renderers, so setMaterials(false) puts each renderer's Awake-time
        // material back.
        _defaultMaterials = new Material[_renderers.Length];
        for (int i = 0; i < _renderers.Length; i++)
            _defaultMaterials[i] = _renderers[i].sharedMaterial;

        _audioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// A hit from source: flashes when flash is set, or shows a block instead when blocked.
    /// </summary>
    public void OnHitStun(GameObject source, bool flash = true, bool blocked = false)
    {
        // A blocked hit skips the flash and hit effect entirely.
        if (blocked)
        {
            OnBlock(source);
            return;
        }
        if (!flash)
            return;

        // The bool parameter named flash hides the method, so the call goes through this.
        this.flash();
        if (HitEffectPrefab != null)
            HitEffectPrefab.PooledRetain(effectPosition(source));
    }

    public void OnHitByPip(float stunDuration, bool showStunStars = true)
    {
        // Pip hits flash even with zero stun; stars need a positive duration.
        flash();
        if (showStunStars && stunDuration > 0f)
            ShowStunStars(stunDuration);
    }

    public void OnBlock(GameObject source)
    {
        if (BlockEffectPrefab != null)
            BlockEffectPrefab.PooledRetain(effectPosition(source));
        if (BlockSfx != null && _audioSource != null)
            _audioSource.PlayOneShot(BlockSfx, AudioSfxController.GetSfxVolume());
    }

    public void OnDeath()
    {
        CancelStunStars();
        flash();
    }

    public void ShowStunStars(float duration)
    {
        if (StunStars == null)
            return;

        // A new stun replaces the old one's remaining time instead of running alongside it.
        CancelStunStars();
        _stars = StartCoroutine(showStars(duration));
    }

    public void CancelStunStars()
    {
        this.EnsureCoroutineStopped(ref _stars);
        if (StunStars != null)
            StunStars.SetActive(false);
    }

    public void ResetMaterial()
    {
        this.EnsureCoroutineStopped(ref _flash);
        setMaterials(false);
    }

    public void PlayExtraHitStunSfx()
    {
        if (ExtraHitStunSfx != null && ExtraHitStunSfx.Length > 0 && _audioSource != null)
            _audioSource.PlayOneShot(ExtraHitStunSfx[Random.Range(0, ExtraHitStunSfx.Length)], AudioSfxController.GetSfxVolume());
    }

    private void flash()
    {
        // An inactive or disabled component cannot start coroutines, so the flash is skipped then.
        if (FlashMaterial == null || !isActiveAndEnabled)
            return;

        // Stops a running flash and restores materials, so each hit gets the full FlashDuration.
        ResetMaterial();
        _flash = StartCoroutine(flashRoutine());
    }

    private IEnumerator flashRoutine()
    {
        setMaterials(true);
        yield return PausableWait.WaitForSecondsPausable(this, FlashDuration, true);
        setMaterials(false);
        // Cleared so a later stop does not target a finished routine.
        _flash = null;
    }

    private IEnumerator showStars(float duration)
    {
        StunStars.SetActive(true);
        yield return PausableWait.WaitForSecondsPausable(this, duration, true);
        StunStars.SetActive(false);
        _stars = null;
    }

    private void setMaterials(bool flashing)
    {
        for (int i = 0; i < _renderers.Length; i++)
            _renderers[i].sharedMaterial = flashing ? FlashMaterial : _defaultMaterials[i];
    }

    // Effects appear halfway between the hitter and this object, or on this object without one.
    private Vector3 effectPosition(GameObject source)
    {
        // A hitter at (4, 0) and this object at (0, 0) place the effect at (2, 0).
        return source == null ? transform.position : (transform.position + source.transform.position) * 0.5f;
    }
}
