/*
 * Runs a hanging stalactite that shakes for ShakeDuration when a fire-affinity NPC or a hero or
 * companion attack touches it, then hides itself and spawns a FallingStalactite prefab. Timers
 * updated in FixedUpdate run the cycle in order: hit starts the shaking, onShakeComplete drops the
 * piece, and a reset timer followed by a regrow timer brings it back. In OnDestruction mode the
 * cycle restarts when the dropped piece is destroyed and on each room switch. In OnCommandOnly
 * mode only an outside RegrowStalactite call restarts it. While _spawned is set, no new hit is
 * taken.
 */
using UnityEngine;

public class AttachedStalactite : MonoBehaviour, IPausable
{
    public enum ResetStyle
    {
        OnDestruction,
        OnCommandOnly
    }

    public FallingStalactite PrefabToDrop;
    public Collider2D TriggerCollider;
    public Collider2D PhysicalCollider;
    public bool AllowHitByHeroAttack = true;
    public ResetStyle ResetMode;
    public float ResetDelay = 5f;
    public float ShakeDuration = 1f;
    public float ShakeOffset = .1f;
    public float ShakeInterval = .05f;
    public float RegrowStartDist = 2f;
    public float RegrowDuration = 1f;
    public Easing.Flow RegrowFlow;
    public Easing.Function RegrowFunction;
    public float ShakeVolume = 1f;
    public Vector2 RegrowParticleIntervalRange;
    public AudioClip ShakeSfx;
    public Vector2 ShakePitchRange;
    public SimpleParticleEmitter IceBreakEmitter;
    public bool StartDestroyed;

    /// <summary>
    /// With the 0.4 second block and the default 0.05 second ShakeInterval, about one shake sound
    /// plays for every eight shakes.
    /// </summary>
    private const float SFX_BLOCK_DURATION = 0.4f;

    private HitStunVisualizer _hitStunVisualizer;
    private SpriteRenderer _spriteRenderer;
    private Timer _resetTimer;
    private bool _spawned;
    private Timer _shakeDurationTimer;
    private Timer _shakeLoopTimer;
    private Timer _regrowTimer;
    /// <summary>
    /// The sign flips on every shake, so the sprite moves back and forth between -ShakeOffset and
    /// +ShakeOffset on x.
    /// </summary>
    private int _shakeDir = -1;
    private Easing.EasingDelegate _regrowDelegate;
    /// <summary>
    /// Keeps the emitter's starting interval range so that hit can put it back after a regrow has
    /// swapped in RegrowParticleIntervalRange.
    /// </summary>
    private Vector2 _fallParticleIntervalRange;
    private AudioSource _audio;
    private float shakesound_cooldown;

    public bool HasDropped
    {
		get { return _spawned; }
    }

    /// <summary>
    /// True from hit until the dropped FallingStalactite reports that it was destroyed.
    /// </summary>
    public bool HasFallenStalactite
    {
		get;
		private set;
    }

    void Awake()
    {
        _hitStunVisualizer = GetComponent<HitStunVisualizer>();
        _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        _audio = GetComponent<AudioSource>();

        _resetTimer = new Timer(ResetDelay, false, false, onReset);
        _shakeDurationTimer = new Timer(ShakeDuration, false, false, onShakeComplete);
        _shakeLoopTimer = new Timer(ShakeInterval, true, false, onShake);
        _regrowTimer = new Timer(RegrowDuration, false, false, onRegrowComplete);

        _regrowDelegate = Easing.GetFunction(RegrowFunction, RegrowFlow);
        _fallParticleIntervalRange = IceBreakEmitter.ParticleIntervalRange;

		if(ResetMode == ResetStyle.OnDestruction)
        {
            // Only OnDestruction mode restores the stalactite on room transitions.
            GlobalEvents.Listen("POST_ROOM_SWITCH", this, onPostRoomTransition);
        }
    }

    private void Start()
    {
		// Starts as already dropped, so no hit fires until a reset brings it back.
		if (StartDestroyed)
		{
			_spawned = true;
			_spriteRenderer.enabled = false;
			IceBreakEmitter.enabled = false;
            TriggerCollider.enabled = false;
            PhysicalCollider.enabled = false;
		}
    }

    private void FixedUpdate()
    {
        _resetTimer.update();
        _shakeDurationTimer.update();
        _shakeLoopTimer.update();
        _regrowTimer.update();

        if (shakesound_cooldown > 0f)
        {
            shakesound_cooldown -= Time.fixedDeltaTime;
        }

		if (_regrowTimer.IsRunning)
		{
			// The easing gets the elapsed time, a start of RegrowStartDist and a change of
			// -RegrowStartDist, so the sprite moves down toward local y 0, where onRegrowComplete
			// snaps it.
			_spriteRenderer.transform.SetLocalY(_regrowDelegate.Invoke(_regrowTimer.Duration - _regrowTimer.TimeRemaining, RegrowStartDist, -RegrowStartDist, _regrowTimer.Duration));
		}
    }

	/// <summary>
	/// _spawned is cleared at once, but the visible regrow waits ResetDelay seconds for onReset,
	/// and the colliders stay off until then.
	/// </summary>
	public void RegrowStalactite()
	{
		_spawned = false;
		_resetTimer.resetAndStart();
	}

	void OnTriggerStay2D(Collider2D target)
	{
		if (!_spawned && (canBeHitByFire(target.gameObject) || canBeHitByHero(target.gameObject)))
		{
			hit();
		}
	}

    /// <summary>
    /// Starts the regrow: the sprite appears RegrowStartDist above its rest position with the
    /// colliders on. The shake loop runs with the regrow particle interval until onRegrowComplete
    /// stops it.
    /// </summary>
    private void onReset()
    {
        _spawned = false;
        IceBreakEmitter.ParticleIntervalRange = RegrowParticleIntervalRange;
        _shakeLoopTimer.resetAndStart();
        _regrowTimer.resetAndStart();
		_spriteRenderer.enabled = true;
        TriggerCollider.enabled = true;
        PhysicalCollider.enabled = true;
        _spriteRenderer.transform.SetLocalPosition2D(0f, RegrowStartDist);
    }

    private void onShake()
    {
		IceBreakEmitter.enabled = true;
        _spriteRenderer.transform.SetLocalX(_shakeDir * ShakeOffset);
		_shakeDir = -_shakeDir;

        if (shakesound_cooldown <= 0f)
        {
            // The volume is scaled by the sfx volume, and sound is limited to once per
            // SFX_BLOCK_DURATION though shaking runs every ShakeInterval.
            _audio.PlayOneShot(ShakeSfx, ShakeVolume * AudioSfxController.GetSfxVolume(), ShakePitchRange);
            shakesound_cooldown = SFX_BLOCK_DURATION;
        }
    }

    private void onRegrowComplete()
    {
        // Stops the shake loop that onReset started and puts the sprite back at rest.
        _shakeLoopTimer.reset();
        _shakeLoopTimer.Paused = true;
        TriggerCollider.enabled = true;
        PhysicalCollider.enabled = true;
        IceBreakEmitter.enabled = false;
		_spriteRenderer.transform.SetLocalPosition2D(0f, 0f);
    }

    private void onShakeComplete()
    {
        // Runs after ShakeDuration: the shaking stops and the attached piece is hidden and can no
        // longer be hit, before the falling copy is spawned.
        _hitStunVisualizer.OnHitByPip(0f, true);
        _shakeLoopTimer.reset();
        _shakeLoopTimer.Paused = true;
        _spriteRenderer.transform.SetLocalX(0f);
        _spriteRenderer.enabled = false;
        IceBreakEmitter.enabled = false;
        TriggerCollider.enabled = false;
        PhysicalCollider.enabled = false;

		// The falling piece spawns at this object's position. fallenStalactiteDestroyed is always
		// subscribed; RegrowStalactite is subscribed only in OnDestruction mode.
		FallingStalactite spawned = Instantiate(PrefabToDrop, transform.position, Quaternion.identity);
		spawned.OnDestructionCallback += fallenStalactiteDestroyed;

        if (ResetMode == ResetStyle.OnDestruction)
        {
			spawned.OnDestructionCallback += RegrowStalactite;
        }
    }

	private void fallenStalactiteDestroyed()
	{
		HasFallenStalactite = false;
	}

    private bool canBeHitByFire(GameObject target)
    {
        NPCID id = target.GetComponent<NPCID>();
		return id != null && id.DamageAffinity == NPCID.Affinity.Fire;
    }

    private bool canBeHitByHero(GameObject target)
    {
		return AllowHitByHeroAttack && (target.tag == "heroattack" || target.tag == "companionattack");
    }

    /// <summary>
    /// Cancels any regrow in progress and restores the fall particle interval before the shake
    /// sequence that ends in onShakeComplete.
    /// </summary>
    private void hit()
    {
        _spawned = true;
        IceBreakEmitter.ParticleIntervalRange = _fallParticleIntervalRange;
        _regrowTimer.reset();
        _regrowTimer.Paused = true;
		HasFallenStalactite = true;
        _shakeDurationTimer.resetAndStart();
        _shakeLoopTimer.resetAndStart();
    }

    private void onPostRoomTransition(EventNotifier.Event e)
    {
        if (ResetMode == ResetStyle.OnDestruction)
        {
            // onReset makes the stalactite visible and hittable again. Completing the regrow timer
            // straight away skips the animated regrow.
            onReset();
            _regrowTimer.complete();
        }
    }
}
