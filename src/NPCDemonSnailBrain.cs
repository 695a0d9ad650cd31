/*
 * Drives an enemy that breathes at the player when the player enters a region in front of it.
 * ChooseAction tests the player's position against the PlayerCheckRegion hitbox, mirrored to the
 * current facing, and selects the breathe action. That action turns toward the player and plays
 * the breathe-in animation. _isBreathing tracks the breath, and while it is non-zero the action
 * delay stops counting down. Stun recovery, enemy reset and death all return it to 0, and death
 * also starts a 1.5 second timer, ticked in FixedUpdate, that destroys the object.
 */
using System;
using UnityEngine;

public class NPCDemonSnailBrain : NPCBrain
{
	public string prepBreatheAnimName = "big_fire_elemental_breathe_in";

	public HitboxFrameVisualizer PlayerCheckRegion;

	public Transform[] breathParticles;

	private const int BREATHE = 1;

	/// <summary>
	/// The value 0 means free to choose an action, and 1 is set by breatheAction.
	/// OnBreatheInCompleted sets 2 and OnBreatheOutCompleted sets 0; both are invoked by name from
	/// outside this class.
	/// </summary>
	private int _isBreathing;

	private Timer _firedropTimer;

	private Timer _deathDelayTimer;

	private Timer _slowDownCooldown;

	private Material _defaultMaterial;

	private bool _didSlowDown;

	private static int _groundLayerMask = GameLayers.GetLayerMask(new int[1] { 8 });

	private const string HURT = "hurt";

	protected override void Awake()
	{
		base.Awake();
		_defaultMaterial = _spriteRenderer.sharedMaterial;
		// The last argument is 1, the same value ChooseAction writes to _actionChoice to pick this
		// action.
		AddAction(breatheAction, 1, 1);
		// The timer only advances in FixedUpdate and is started from ApplyDeath.
		_deathDelayTimer = new Timer(1.5f, false, false, onDeathComplete);
	}

	protected override void ChooseAction()
	{
		// A breath is only considered when none is running and the action state is 1; otherwise
		// _actionChoice is left as it was.
		if (_isBreathing == 0 && CurrentActionState == 1)
		{
			HitboxFrame data = PlayerCheckRegion.Data;
			// The horizontal offset is mirrored when facing left so the region stays in front of
			// the snail; an offset of (2, 0) becomes (-2, 0) when dir is -1.
			if (_moveForward.dir < 0)
			{
				data.Offset = new Vector2(0f - data.Offset.x, data.Offset.y);
			}
			if (data.Contains(base.transform.position, PlayerReference.Transform.position))
			{
				_actionChoice = 1;
				Debug.Log("breathe");
			}
		}
	}

	private void breatheAction()
	{
		// Turning first makes the breath particles and movement direction point at the player
		// before the animation starts.
		LookAtPlayer();
		_isBreathing = 1;
		_lookForward.canchangedir = false;
		_anim.Play(prepBreatheAnimName);
		// This delay only starts counting once _isBreathing is back to 0, because
		// UpdateActionDelay is skipped until then.
		ActionDelay = UnityEngine.Random.Range(0.5f, 1.5f);
	}

	private void LookAtPlayer()
	{
		// The result is 1 when the player is to the right and -1 otherwise, including when both x
		// positions are equal.
		int num = ((PlayerReference.Transform.position.x > base.transform.position.x) ? 1 : (-1));
		Transform[] array = breathParticles;
		foreach (Transform obj in array)
		{
			obj.SetScaleX(num);
		}
		_moveForward.dir = num;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		_deathDelayTimer.update();
	}

	protected override void UpdateActionDelay()
	{
		if (_isBreathing == 0)
		{
			base.UpdateActionDelay();
		}
	}

	protected override void ResetStun()
	{
		base.ResetStun();
		_anim.SetBool("hurt", value: false);
		// When a stun ends, any breath in progress is cancelled so the action delay resumes.
		_isBreathing = 0;
	}

	public override void WalkWithPlatform(Vector2 platformSpeed, VelocityMovingPlatform platform)
	{
		base.WalkWithPlatform(platformSpeed, platform);
	}

	public override void OnHitByTrap(GameObject trapObject)
	{
		base.OnHitByTrap(trapObject);
		if (!Invulnerable)
		{
			_anim.SetBool("hurt", value: true);
			stun(0.25f, 0.25f);
		}
	}

	protected override void OnHurtThresholdBroken(Collider2D target, HeroAttackInterface heroAttack)
	{
		base.OnHurtThresholdBroken(target, heroAttack);
		_anim.SetBool("hurt", value: true);
		stun(0.25f, 0.25f);
	}

	public override void HitByPip(GameObject target)
	{
		base.HitByPip(target);
	}

	public override void HitByThrowable(thrownitem throwable)
	{
		base.HitByThrowable(throwable);
	}

	private void OnBreatheInCompleted()
	{
		_isBreathing = 2;
	}

	private void OnBreatheOutCompleted()
	{
		_isBreathing = 0;
	}

	protected override void OnEnemyReset(EventNotifier.Event e)
	{
		base.OnEnemyReset(e);
		// Pausing stops a pending onDeathComplete from destroying an enemy that is reset within
		// 1.5 s of dying.
		_deathDelayTimer.Paused = true;
		_hitStunVisualizer.ResetMaterial();
		_spriteRenderer.material = _defaultMaterial;
		_isBreathing = 0;
		for (int i = 0; i < breathParticles.Length; i++)
		{
			breathParticles[i].GetComponent<SimpleParticleEmitter>().ClearLifespans();
			breathParticles[i].gameObject.SetActive(value: false);
		}
	}

	protected override void ApplyDeath()
	{
		base.ApplyDeath();
		// Hit-stun coroutines are stopped so they cannot keep changing the sprite while the death
		// delay runs.
		_hitStunVisualizer.StopAllCoroutines();
		_deathDelayTimer.resetAndStart();
		_isBreathing = 0;
		for (int i = 0; i < breathParticles.Length; i++)
		{
			breathParticles[i].GetComponent<SimpleParticleEmitter>().ClearLifespans();
			breathParticles[i].gameObject.SetActive(value: false);
		}
	}

	private void onDeathComplete()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
