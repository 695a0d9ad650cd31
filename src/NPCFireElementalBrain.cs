/*
 * Drives a walking fire enemy that drops burning trail pieces, is launched by "jumper" triggers,
 * and reacts to ice and fire contacts. ChooseAction picks the jump action (2) while canjump is set
 * and a jumper contact was recorded, and otherwise picks move (1). A jump runs in two steps.
 * JumpAction stops the enemy, plays the jump animation and sets _preparingJump, which freezes the
 * action delay. ReadyToJump, invoked by name from outside this class, then launches it using the
 * speed, power and direction stored from the jumper and restores the defaults. FixedUpdate ticks
 * the trail timer, ends the jump state on landing, and chooses walking or heated speed.
 */
using System;
using UnityEngine;

public class NPCFireElementalBrain : NPCBrain
{
	public string jumpAnimationName;

	public bool canjump;

	public AudioClip firejump;

	public PooledObject firetrailPrefab;

	public Vector3 fireTrailOrigin;

	public Color chilledColor;

	public Material ChilledMat;

	public PooledObject AuraSwitchFX;

	private bool _preparingJump;

	/// <summary>
	/// This is set by a qualifying jumper trigger and cleared on trigger exit and when JumpAction
	/// starts.
	/// </summary>
	private bool onjumper;

	/// <summary>
	/// A value of 0 means no jumper direction is stored, so JumpAction picks a random one.
	/// </summary>
	private int storedjumpdir;

	private Timer _firedropTimer;

	public float movementSpeed = 2.6f;

	public float chillMovementSpeed = 1.8f;

	public float heatedMoveSpeed = 3f;

	public float chillAnimSpeed = 0.85f;

	public float fireDropRate = 1f;

	public float trailBurnTime = 1f;

	private AudioSource _audioSource;

	/// <summary>
	/// Both values are restored to 8 and 15 after each launch, so a later jump that has no jumper
	/// values uses the defaults.
	/// </summary>
	private float jumpspeed = 8f;

	private float jumppower = 15f;

	private Material _defaultMaterial;

	private const string HURT = "hurt";

	private const int MOVE = 1;

	private const int JUMP = 2;

	protected override void Awake()
	{
		base.Awake();
		AddAction(MoveAction, 1, 1);
		AddAction(JumpAction, 1, 2);
		_audioSource = GetComponent<AudioSource>();
		// fireDropRate is read only here, so changing it after Awake does not change the trail
		// interval.
		_firedropTimer = new Timer(fireDropRate, true, true, CreateFireTrail);
		// This timer is restarted on every fire-affinity contact in AdditionalTriggerReactions.
		_burnTimer = new Timer(0.25f, false, false, null);
		// The material is stored so it can be restored after a chill or a reset.
		_defaultMaterial = _spriteRenderer.material;
	}

	protected override void ChooseAction()
	{
		if (canjump && onjumper)
		{
			_actionChoice = 2;
		}
		else
		{
			_actionChoice = 1;
		}
	}

	protected override void ResetStun()
	{
		base.ResetStun();
		_anim.SetBool("hurt", value: false);
	}

	private void MoveAction()
	{
		_moveForward.deceleration = 1f;
		ActionDelay = 1f;
	}

	private void CreateFireTrail()
	{
		// Trail pieces are only dropped while standing on ground and not frozen.
		if (_moveForward.grounded && !IsFrozen)
		{
			Component component = firetrailPrefab.Retain();
			component.transform.position = base.transform.position + fireTrailOrigin;
			component.transform.localScale = base.transform.localScale;
			// Trail objects are pooled, so the lifespan is set again on every retain.
			component.GetComponent<LifespanLimiter>().SetLifespan(trailBurnTime);
		}
	}

	protected override void OnEnemyReset(EventNotifier.Event e)
	{
		base.OnEnemyReset(e);
		// Clearing the flag lets the action delay count again if a reset happens during the jump
		// windup.
		_preparingJump = false;
		_firedropTimer.reset();
		_hitStunVisualizer.ResetMaterial();
		_spriteRenderer.material = _defaultMaterial;
	}

	private void JumpAction()
	{
		onjumper = false;
		_preparingJump = true;
		_lookForward.countbouncewall = 0f;
		_anim.Play(jumpAnimationName);
		_moveForward.speed = 0f;
		_moveForward.deceleration = 0.1f;
		ActionDelay = 4f;
		// Range(0, 2) yields 0 or 1, and *2-1 maps that to -1 or 1.
		_moveForward.dir = ((storedjumpdir != 0) ? storedjumpdir : (UnityEngine.Random.Range(0, 2) * 2 - 1));
		// Pitch varies from 0.6 to 0.95, and the volume from 0.25 to 0.75 is scaled by the global
		// sound-effect volume.
		_audioSource.pitch = 0.6f + UnityEngine.Random.Range(0f, 0.35f);
		_audioSource.PlayOneShot(firejump, UnityEngine.Random.Range(0.25f, 0.75f) * AudioSfxController.GetSfxVolume());
		ActionDelay = 1f;
	}

	private void OnTriggerExit2D(Collider2D target)
	{
		if (target.gameObject.tag == "jumper")
		{
			onjumper = false;
		}
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		_firedropTimer.update();
		// A launched enemy returns to the normal state once it lands.
		if (!_preparingJump && _moveForward.grounded && _npcid.state == State.jump)
		{
			_npcid.state = State.normal;
		}
		// While burning, heated speed is forced every tick, even in the air; otherwise walking
		// speed is restored only when grounded in the normal state.
		if (!IsBurning && _moveForward.grounded && _npcid.state == State.normal && _moveForward.speed != movementSpeed)
		{
			_moveForward.speed = movementSpeed;
		}
		else if (IsBurning)
		{
			_moveForward.speed = heatedMoveSpeed;
		}
	}

	private void ReadyToJump()
	{
		_preparingJump = false;
		ActionDelay = 1f;
		// The enemy is lifted 0.05 and marked airborne so the next FixedUpdate does not see it
		// grounded and end the jump state.
		base.transform.SetY(base.transform.position.y + 0.05f);
		_moveForward.grounded = false;
		_moveForward.speed = jumpspeed;
		_moveForward.deceleration = 0.99f;
		_npcid.state = State.jump;
		_moveForward.rigi.velocity = new Vector2(0f, jumppower);
		jumpspeed = 8f;
		jumppower = 15f;
		storedjumpdir = 0;
	}

	protected override bool AdditionalTriggerReactions(GameObject target)
	{
		NPCID component = target.GetComponent<NPCID>();
		if (component != null)
		{
			// Ice contacts chill the enemy, except from a stalactite that has already landed.
			if (component.DamageAffinity == NPCID.Affinity.Ice)
			{
				bool flag = true;
				if (component.ID == "stalactite")
				{
					FallingStalactite componentInParent = component.GetComponentInParent<FallingStalactite>();
					if (componentInParent != null && componentInParent.HasLanded)
					{
						flag = false;
					}
				}
				if (flag)
				{
					// Only the first contact while unfrozen shows the aura, swaps the material and
					// clears Invulnerable. Every qualifying contact zeroes the action delay and
					// renews the one-second freeze.
					if (!IsFrozen)
					{
						_anim.speed = chillAnimSpeed;
						Component component2 = AuraSwitchFX.Retain();
						component2.transform.position = base.transform.position;
						component2.GetComponentInChildren<SpriteRenderer>().color = chilledColor;
						_spriteRenderer.material = ChilledMat;
						Invulnerable = false;
					}
					ActionDelay = 0f;
					setFrozenInIce(1f);
				}
			}
			else if (component.DamageAffinity == NPCID.Affinity.Fire)
			{
				// The red aura only appears when the enemy is not already burning, but each fire
				// contact restarts the burn timer.
				if (!IsBurning)
				{
					Component component3 = AuraSwitchFX.Retain();
					component3.transform.position = base.transform.position;
					component3.GetComponentInChildren<SpriteRenderer>().color = Color.red;
				}
				_burnTimer.resetAndStart();
			}
		}
		// A jumper only counts while grounded, unfrozen and not already preparing a jump. With
		// mustjump set and no stun, the jump starts at once; otherwise ChooseAction picks it up
		// later.
		if (target.tag == "jumper" && canjump && !_preparingJump && target.GetComponent<monsteraction>().affectsfireelemental && _moveForward.grounded && !IsFrozen)
		{
			onjumper = true;
			monsteraction component4 = target.GetComponent<monsteraction>();
			jumpspeed = component4.jumpspeed;
			jumppower = component4.jumppower;
			storedjumpdir = component4.jump_direction;
			if (component4.mustjump && _stunTimer <= 0f)
			{
				JumpAction();
			}
		}
		return base.AdditionalTriggerReactions(target);
	}

	protected override void onIceFreezeComplete()
	{
		base.onIceFreezeComplete();
		// Invulnerable is set back to true, undoing the chill that cleared it, and the animation
		// speed and material are restored.
		Invulnerable = true;
		_anim.speed = 1f;
		_hitStunVisualizer.ResetMaterial();
		_spriteRenderer.material = _defaultMaterial;
	}

	public override void OnHitByTrap(GameObject trapObject)
	{
		base.OnHitByTrap(trapObject);
		if (!Invulnerable)
		{
			_anim.SetBool("hurt", value: true);
			NPCID component = trapObject.GetComponent<NPCID>();
			if (component.explosion_power != 0f)
			{
				// The explosion is centred 1.8 below the trap, and its power is scaled by 100.
				Vector3 vector = new Vector3(trapObject.transform.position.x, trapObject.transform.position.y - 1.8f, 0f);
				AddExplosionForce(_moveForward.rigi, component.explosion_power * 100f, vector, component.explosion_radius);
			}
			ActionDelay = 2f;
			_moveForward.rigi.velocity = new Vector2(0f, _moveForward.rigi.velocity.y);
			// The direction points toward the trap and the negative speed pushes the enemy away.
			// For example, a trap on the left gives dir -1 and speed -3 times pushmultiplier, so
			// the enemy moves right.
			_moveForward.dir = ((trapObject.transform.position.x < base.transform.position.x) ? (-1) : 1);
			_moveForward.speed = -3f * component.pushmultiplier;
			_moveForward.deceleration = 0.85f;
		}
	}

	protected override void OnHitByShockwave(int damage)
	{
		base.OnHitByShockwave(damage);
		_anim.SetBool("hurt", value: true);
	}

	protected override void UpdateActionDelay()
	{
		// With the delay frozen, no new action can interrupt the windup before ReadyToJump runs.
		if (!_preparingJump)
		{
			base.UpdateActionDelay();
		}
	}

	protected override void OnHurtThresholdBroken(Collider2D target, HeroAttackInterface heroAttack)
	{
		base.OnHurtThresholdBroken(target, heroAttack);
		_anim.SetBool("hurt", value: true);
		// The stun is applied directly through state and timer here, using
		// MajorHitStunActionDelay.
		_npcid.state = State.stun;
		_stunTimer = MajorHitStunActionDelay;
	}

	public override void HitByPip(GameObject target)
	{
		base.HitByPip(target);
		_anim.SetBool("hurt", value: true);
		// A pip hit reverses the walking direction.
		_moveForward.dir *= -1;
	}

	public override void HitByThrowable(thrownitem throwable)
	{
		base.HitByThrowable(throwable);
		if (!Invulnerable)
		{
			_anim.SetBool("hurt", value: true);
			_anim.Play(StunAnimName);
			ApplyStoneMovement(throwable, 3.5f, 0.85f);
		}
	}
}
