/*
 * Drives a pooled projectile that moves by a ProjectilePattern or a draining forward force and
 * finds hits through trigger contacts. On a hit it plays effects, and may explode, stop or return
 * itself to the pool. The tag acts as state: "finished" after a hit blocks further hits, and
 * OnReturnToPool sets it back to "deadly" and resets timers, counters and acceleration for reuse.
 * Traps switch from "Untagged" to "trap" once spawn invincibility ends. Struck objects get a
 * ProjectileHitEvent through the nearest EventNotifier among their parents.
 */
using UnityEngine;

/// <summary>
/// Sent to the struck object, carrying the projectile that hit it.
/// </summary>
public class ProjectileHitEvent : EventNotifier.Event
{
    public const string NAME = "proj_hit";
    
    public GameObject ProjectileObject;
    
    public ProjectileHitEvent(GameObject projectileObject)
    {
        Name = NAME;
        ProjectileObject = projectileObject;
    }
}

public class projectile : MonoBehaviour, IPausable, HeroAttackInterface
{
    public AnimationClip OnHit;

    public const string DRAKE_DARK_FIREBALL_ID = "drake_dark_shot";
	
	public float spawn_ground_invincibility = 0.05f;
	
	public bool CheckForHits = true;
	public string defaultAnimStateName;
	public AudioClip Hit_sound;
	public float hitsound_volume = 1f;
	public AudioClip BounceSfx;
	public float BounceSfxVolume = 1f;
	public bool stop_on_hit;
	public bool DestroyOnHit;
	public bool DontDestroyOnDefault;
	public bool istrap;
	public bool IgnorePlatforms;
	public int MaxBounces = -1;
	public float pushpower;
	public LayerMask bounceLayers;
	public bool PassThroughPlatformsOnUpMovement;
	public NPCID.Affinity BlockedByAffinity = NPCID.Affinity.None;
	public bool IgnoreCallbackIfBlocked = true;

	public bool explodes; //AKA exploding frog
	public bool explode_shake; //AKA exploding frog
	public DestroyAtAnim explosion_object;
	public bool ExplosionUsesOurDamage;
	public bool CollideWithEnemies;

	public float accelerate_that_much;
	public float acceleration_value;
	/// <summary>
	/// Starting acceleration budget, restored on reuse because FixedUpdate drains
	/// accelerate_that_much.
	/// </summary>
	private float _initialAccelerateThatMuch;

	public float lifespan;

	private ProjectilePattern _pattern;
	private float _patternT;
	private Animator anim;
	private Rigidbody2D _rigidbody;
	private Timer _lifespan;
	private float _groundInvincibility;
	private System.Collections.Generic.List<GameObject> _hitObjects;

	private float _preStoppedGravity;

	private int _bounceCount;
	private float _bounceCooldown;
	private const float BOUNCE_COOLDOWN = 0.1f;
    
    public delegate void OnHitDelegate(int layer);
    public OnHitDelegate OnHitCallback;

    public delegate void OnDestroyedDelegate(GameObject destroyed);
    public OnDestroyedDelegate OnDestroyedCallback;

    public Vector2 AttackOrigin { get { return transform.position; } }
    public bool HasHit { get; set; }
    public float PushPower { get { return pushpower; } }
    /// <summary>
    /// This is the negated scale sign: a positive X scale reports -1 and a negative one reports 1.
    /// </summary>
    public int Direction { get { return -Mathf.RoundToInt(Mathf.Sign(transform.localScale.x)); } }
    public bool ChargeAttack { get { return false; } }
    public heroattack.AttackType Type { get { return heroattack.AttackType.Projectile; } }
    
    private void Awake()
    {
        anim = GetComponent<Animator>();
		_rigidbody = GetComponent<Rigidbody2D>();
		_initialAccelerateThatMuch = accelerate_that_much;
		
		_groundInvincibility = spawn_ground_invincibility;
		
		// Gravity is saved because a stop_on_hit hit sets it to zero, and OnReturnToPool restores
		// it.
		if (stop_on_hit && _rigidbody != null)
		    _preStoppedGravity = _rigidbody.gravityScale;
		
		// When the lifespan expires, timedOut treats it as a hit on layer 0.
		if (lifespan > 0)
		    _lifespan = new Timer(lifespan, false, true, timedOut);
	}

	public void LaunchWithPattern(ProjectilePattern pattern, Vector2 launchDir)
	{
		_patternT = 0;
		_pattern = pattern;

		// The initial speed is the pattern's speed at time 0. After that FixedUpdate applies the
		// pattern each step using _patternT. This needs a Rigidbody2D.
		_rigidbody.velocity = launchDir.normalized * pattern.GetCurrentSpeed(0f);
	}

    private void FixedUpdate()
	{
		if (lifespan > 0)
			_lifespan.update();

		if (_groundInvincibility > 0)
			_groundInvincibility -= Time.fixedDeltaTime;

		// The bounce cooldown only counts down when MaxBounces is positive.
		if (MaxBounces > 0)
			_bounceCooldown = _bounceCooldown.Approach(0, Time.fixedDeltaTime);

		if (_groundInvincibility <= 0 && istrap && tag == "Untagged")
			tag = "trap";
		
		if (_pattern != null)
		{
			_patternT += Time.fixedDeltaTime;
			_rigidbody.ApplyProjectilePattern(_pattern, _patternT);
		}
		else if (accelerate_that_much > 0)
	    	{
	      		// The force follows the X scale, so a flipped projectile accelerates the other
	      		// way. The budget falls by 25 per second, so a budget of 5 lasts 0.2 seconds.
	      		_rigidbody.AddForce(new Vector2(acceleration_value * transform.localScale.x, 0));
	      		accelerate_that_much -= Time.fixedDeltaTime * 25f;
	    	}
	}

	private void OnReturnToPool()
	{
		if (tag == "finished")
			tag = "deadly";

		if (anim != null && !defaultAnimStateName.IsEmpty())
			anim.Play(defaultAnimStateName);

		if (_hitObjects != null)
			_hitObjects.Clear();

		if (_lifespan != null)
			_lifespan.resetAndStart();
		
		if (stop_on_hit && _rigidbody != null)
		    _rigidbody.gravityScale = _preStoppedGravity;
		
		_groundInvincibility = spawn_ground_invincibility;
		_patternT = 0;
		_pattern = null;
		_bounceCount = 0;
		accelerate_that_much = _initialAccelerateThatMuch;
	}

	private void OnTriggerEnter2D(Collider2D target)
	{
		if (CheckForHits && tag != "finished" && gameObject.activeInHierarchy)
		{
			int targetLayer = target.gameObject.layer;
			if (!target.isTrigger && _groundInvincibility <= 0 && bounceOk(targetLayer))
			{
				// Unless IgnorePlatforms is set, layers 20, 8, 30 and 12 count as solid hits.
				// Layer 20 is skipped while rising faster than 0.01 when
				// PassThroughPlatformsOnUpMovement is set. Layer 9 counts only with
				// CollideWithEnemies.
				if ((!IgnorePlatforms && ((targetLayer == 20 && (!PassThroughPlatformsOnUpMovement || _rigidbody.velocity.y <= 0.01f)) ||
				   targetLayer == 8 || targetLayer == 30 || targetLayer == 12)) || (CollideWithEnemies && targetLayer == 9))
				{
					SendHitEvent(target.gameObject);
					Hit(targetLayer);
					return;
				}
			}
			//if we didn't hit an object because of bouncing or invincibility or (not colliding with enemies yet we hit an enemy), try to check for a blocker
			if (BlockedByAffinity != NPCID.Affinity.None && (!CollideWithEnemies || targetLayer != 9))
			{
				// A target whose NPCID affinity matches BlockedByAffinity stops the projectile.
				// StillHitByBlockedProjectiles decides whether it also gets the hit event, and
				// IgnoreCallbackIfBlocked skips the hit callback.
				var npc = target.GetComponent<NPCID>();
				if (npc != null && npc.DamageAffinity == BlockedByAffinity)
				{
					if (npc.StillHitByBlockedProjectiles)
						SendHitEvent(target.gameObject);
					Hit(targetLayer, IgnoreCallbackIfBlocked);
				}
			}
		}
	}
	
	/// <summary>
	/// True means the contact counts as a hit: the layer is not bounceable, or the bounce limit has
	/// been reached. Contacts within the 0.1 second cooldown neither count nor hit, which limits
	/// how often a lingering contact is counted. With MaxBounces 3, the first two contacts bounce
	/// with sound and the third hits. With a negative MaxBounces these layers never hit.
	/// </summary>
	private bool bounceOk(int layer)
	{
		if (!LayerMaskExtensions.ContainsLayer(bounceLayers, layer))
			return true;

		if (MaxBounces >= 0 && _bounceCooldown <= 0)
		{
			_bounceCooldown = BOUNCE_COOLDOWN;
			_bounceCount++;
			if (_bounceCount >= MaxBounces)
				return true;

			if (BounceSfx != null)
				AudioSfxController.PlayClipAtPoint(BounceSfx, transform.position, BounceSfxVolume);
		}

		return false;
	}

    /// <summary>
    /// Rechecks every physics step while overlapping, so contacts ignored during ground
    /// invincibility or bounce cooldown can still hit later.
    /// </summary>
    private void OnTriggerStay2D(Collider2D target)
    {
        OnTriggerEnter2D(target);
    }
	
	/// <summary>
	/// Ends the forward force early by emptying the budget.
	/// </summary>
	private void OnTurnOFFAcceleration()
	{
		accelerate_that_much = 0;
	}
	
	private void timedOut()
	{
		Hit(0);
	}
	
	/// <summary>
	/// With DontDestroyOnDefault, hits on layer 0 are ignored, and that includes the lifespan
	/// timeout.
	/// </summary>
	private bool heroCheckOk(int layer)
	{
		return !DontDestroyOnDefault || layer != 0;
	}
	
	/// <summary>
	/// Marks the projectile finished first so later trigger checks skip it. It then runs the
	/// animation, callback, explosion, stop and sound, and last the pool release when DestroyOnHit
	/// is set. Inactive objects are ignored.
	/// </summary>
	public void Hit(int layer, bool ignoreCallback = false)
	{
		if (heroCheckOk(layer) && gameObject.activeInHierarchy)
		{
			tag = "finished";
			if (OnHit != null)
				anim.Play(OnHit.name);
            
            if (!ignoreCallback && OnHitCallback != null)
                OnHitCallback(layer);

			if (explodes)
			{
				var go = explosion_object.PooledRetain(new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity);
				if (explode_shake) { CameraShakeHelpers.ShakeWithImpact(Camera.main, 1); }
				// The explosion copies this projectile's attackpower, which needs an NPCID on this
				// object as well.
				if (ExplosionUsesOurDamage)
				{
					var npc = go.GetComponent<NPCID>();
					if (npc != null)
						npc.attackpower = GetComponent<NPCID>().attackpower;
				}
			}

			if (stop_on_hit)
			{
				_rigidbody.velocity = new Vector2(0, 0);
			    _rigidbody.gravityScale = 0;
			}

			if (Hit_sound != null)
				AudioSfxController.PlayClipAtPoint(Hit_sound, new Vector2(transform.position.x, transform.position.y), hitsound_volume);
			
			if (DestroyOnHit)
				DestroyProjectile();
		}
	}
	
	/// <summary>
	/// Notifies OnDestroyedCallback before this object goes back to the pool.
	/// </summary>
	public void DestroyProjectile()
	{
        if (OnDestroyedCallback != null)
            OnDestroyedCallback(gameObject);
		this.PooledRelease();
	}

	/// <summary>
	/// Anything not yet registered may be hit. The list is created on the first registration and
	/// cleared when the projectile returns to the pool.
	/// </summary>
	public bool OkToHitObject(GameObject obj)
	{
		return _hitObjects == null || !_hitObjects.Contains(obj);
	}

	public void RegisterHitWithObject(GameObject obj)
	{
		if (_hitObjects == null)
			_hitObjects = new System.Collections.Generic.List<GameObject>(1);

		_hitObjects.Add(obj);
	}

	private void SendHitEvent(GameObject hit)
	{
		var notifier = hit.GetComponentInParent<EventNotifier>();
		if (notifier != null)
			notifier.SendEvent(new ProjectileHitEvent(gameObject), false);
	}
}
