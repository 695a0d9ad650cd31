/*
 * Runs a large grub enemy. While CurrentActionState is 1, ChooseAction looks for the player in a
 * box ahead and picks a floor-slam jump or a charge, or else keeps walking. Each attack starts
 * with a prep animation. JumpUpAnimFinished launches the jump and LandedOnFloor ends it with a
 * room shockwave. ChargeWarnFinished starts the run, and FixedUpdate stops it by distance, ground
 * loss or a wall. The shared flags _isCharging and _isJumping, together with _jumpBoostTimer, feed
 * canAct, which holds back new actions and the action delay until the current move ends.
 * _actionResetTimer clears the flags after 3 s if nothing else does.
 */
using System;
using UnityEngine;

public class NPCBigGrubBrain : NPCBrain
{
	protected override void Awake()
	{
		base.Awake();
		// moveAction is registered for both first-argument values 0 and 1 under choice 1, so
		// choice 1 always walks. ChooseAction only ever sets _actionChoice to 1, 2 or 3.
		base.AddAction(new NPCBrain.DoActionDelegate(this.moveAction), 0, 1);
		base.AddAction(new NPCBrain.DoActionDelegate(this.moveAction), 1, 1);
		base.AddAction(new NPCBrain.DoActionDelegate(this.jumpAction), 1, 2);
		base.AddAction(new NPCBrain.DoActionDelegate(this.chargeAction), 1, 3);
		this._lookBelow = base.GetComponent<NPClookbelow>();
		this._audioSource = base.GetComponent<AudioSource>();
	}

	protected override void ChooseAction()
	{
		if (this.CurrentActionState == 1)
		{
			Vector2 point = PlayerReference.Transform.position;
			// The box spans y-1.5 to y+0.5 and PlayerCheckDistance wide from the grub's x. With
			// x=10 and the default width 5, it covers x 10..15 when facing right; the next step
			// shifts it to 5..10 when dir is negative.
			Rect rect = new Rect(base.transform.position.x, base.transform.position.y - 1.5f, this.PlayerCheckDistance, 2f);
			if (this._moveForward.dir < 0)
			{
				rect.x -= this.PlayerCheckDistance;
			}
			if (rect.Contains(point))
			{
				// Random.Range on ints excludes 100, so values 0..99 are drawn. With the default
				// 30, 31 of the 100 values pass, giving a 31% slam chance.
				if (UnityEngine.Random.Range(0, 100) <= this.floorSlamPercentage)
				{
					this._actionChoice = 2;
				}
				else
				{
					this._actionChoice = 3;
				}
			}
			else
			{
				this._actionChoice = 1;
			}
			return;
		}
		// Every other state falls back to the base choice logic.
		base.ChooseAction();
	}

	protected override void ResetStun()
	{
		base.ResetStun();
		// Clears the "hurt" flag that the damage handlers below set.
		this._anim.SetBool("hurt", false);
	}

	protected override void OnEnemyReset(EventNotifier.Event e)
	{
		base.OnEnemyReset(e);
		this._isCharging = false;
		this._isJumping = false;
		// Resets the flags and collision override so canAct and WalkWithPlatform see an idle grub
		// again.
		this._lookBelow.overlook_collision = false;
		if (this._jumpBoostTimer != null)
		{
			// Completing the boost timer, rather than nulling it, lets canAct and onCollision
			// treat it as finished.
			this._jumpBoostTimer.complete();
		}
		if (this._actionResetTimer != null)
		{
			this._actionResetTimer.Paused = true;
		}
		this.leftSlam.GetComponent<SpriteRenderer>().enabled = false;
		this.leftSlam.GetComponent<Collider2D>().enabled = false;
		this.rightSlam.GetComponent<SpriteRenderer>().enabled = false;
		this.rightSlam.GetComponent<Collider2D>().enabled = false;
		// _deathDelayTimer only exists once ApplyDeath has run, so a dead grub is removed on reset
		// instead of restored.
		if (this._deathDelayTimer != null)
		{
			this._deathDelayTimer.Paused = true;
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void moveAction()
	{
		this._lookForward.canchangedir = true;
		this._moveForward.speed = this.MovementSpeed;
		this._moveForward.deceleration = 1f;
		if (this._actionResetTimer != null)
		{
			this._actionResetTimer.Paused = true;
		}
		// Walking leaves turning free and uses a short 0.1 s delay before the next choice.
		this.ActionDelay = 0.1f;
	}

	private void jumpAction()
	{
		if (this._isJumping)
		{
			Debug.LogWarning("big grub was already jumping!");
		}
		this.JumpSound();
		this._isCharging = false;
		this._isJumping = true;
		this._anim.Play(this.PrepJumpAnimName);
		// Speed and deceleration at 0 hold the grub still through the prep animation until
		// JumpUpAnimFinished launches it.
		this._moveForward.speed = 0f;
		this._moveForward.deceleration = 0f;
		if (this._actionResetTimer != null)
		{
			this._actionResetTimer.Paused = true;
		}
		this.ActionDelay = 1f;
	}

	private void chargeAction()
	{
		if (this._isJumping)
		{
			Debug.LogWarning("big grub was jumping when trying charge!");
		}
		this.ChargeSound();
		this._moveForward.deceleration = 1f;
		this._moveForward.speed = 0f;
		// Locks facing so the charge cannot turn mid-run. Speed stays 0 until ChargeWarnFinished.
		this._lookForward.canchangedir = false;
		this._anim.Play(this.PrepChargeAnimName);
		this._isCharging = true;
		this._isJumping = false;
		if (this._actionResetTimer != null)
		{
			this._actionResetTimer.Paused = true;
		}
		// Start x for the MaxChargeDistance check in FixedUpdate.
		this.chargeStartPos = base.transform.position.x;
		this.ActionDelay = 1f;
	}

	protected override void ApplyDeath()
	{
		base.ApplyDeath();
		this._anim.SetBool("hurt", true);
		if (!this.StunAnimName.IsEmpty())
		{
			this._anim.Play(this.StunAnimName);
		}
		this.deathExplosions.SetActive(true);
		// FixedUpdate fades the sprite alpha with this 1.5 s timer, then onDeathComplete destroys
		// the object.
		this._deathDelayTimer = new Timer(1.5f, false, true, new Timer.TimerCallback(this.onDeathComplete));
		this._moveForward.speed = 0f;
		this._moveForward.deceleration = 0.95f;
	}

	private void onDeathComplete()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		if (this._actionResetTimer != null)
		{
			this._actionResetTimer.update();
		}
		if (this._jumpBoostTimer != null)
		{
			this._jumpBoostTimer.update();
		}
		if (this._deathDelayTimer != null)
		{
			this._deathDelayTimer.update();
			this._spriteRenderer.color = new Color(this._spriteRenderer.color.r, this._spriteRenderer.color.g, this._spriteRenderer.color.b, this._deathDelayTimer.TimeRemainingNormalized);
		}
		if (this._isCharging)
		{
			// Example: charge starts at x=2 and MaxChargeDistance is 9, so the run stops once x
			// passes 11. Deceleration becomes ChargeStopFriction (0.99), so the grub slides to a
			// halt, and contact damage drops back to touchDamage.
			if (Mathf.Abs(base.transform.position.x - this.chargeStartPos) > this.MaxChargeDistance || !this._moveForward.grounded)
			{
				if (this._isJumping)
				{
					Debug.LogWarning("Jumping during charge?");
				}
				this._moveForward.deceleration = this.ChargeStopFriction;
				this._lookBelow.CanChangeDirection = true;
				this._isCharging = false;
				this._npcid.attackpower = this.touchDamage;
			}
			// A wall ends the charge with a recoil hop opposite the facing, plus a camera shake.
			// This check runs even if the distance check above fired in the same step.
			if (this._lookForward.Blocked)
			{
				this._lookBelow.CanChangeDirection = true;
				this._isCharging = false;
				this._npcid.attackpower = this.touchDamage;
				this._lookForward.canchangedir = false;
				this._moveForward.deceleration = 0.95f;
				this.JumpDirection(new Vector2(this.ChargeHitWallRecoil.x * -this._moveForward.dir, this.ChargeHitWallRecoil.y));
				CameraShakeHelpers.ShakeWithImpact(Camera.main, 1f);
			}
		}
	}

	/// <summary>
	/// Creates or restarts the short jump-boost timer. While it runs, canAct stays false and
	/// onCollision does not apply landing friction.
	/// </summary>
	private void JumpDirection(Vector2 direction)
	{
		if (this._jumpBoostTimer == null)
		{
			this._jumpBoostTimer = new Timer(NPCBigGrubBrain.JUMP_BOOST_DURATION, false, true, null);
		}
		else
		{
			this._jumpBoostTimer.resetAndStart();
		}
		this._anim.Play(this.JumpAnimName);
		this._lookBelow.overlook_collision = true;
		base.transform.position += Vector3.up * 0.1f;
		// speed is signed relative to dir. Example: dir=1 and direction.x=-4 gives speed -4, so
		// the grub moves backward without turning. Mathf.Sign(0) is 1.
		this._moveForward.speed = ((this._moveForward.dir == Mathf.RoundToInt(Mathf.Sign(direction.x))) ? Mathf.Abs(direction.x) : (-Mathf.Abs(direction.x)));
		base.GetComponent<Rigidbody2D>().velocity = direction;
	}

	protected override void stun(float duration, float actionDelay)
	{
		base.stun(duration, actionDelay);
		this._isCharging = false;
		// Stun cancels the charge or jump so canAct can become true afterwards.
		this._isJumping = false;
	}

	public override void WalkWithPlatform(Vector2 platformSpeed, VelocityMovingPlatform platform)
	{
		// While airborne, the grub is not carried along by a moving platform.
		if (this._isJumping)
		{
			return;
		}
		base.WalkWithPlatform(platformSpeed, platform);
	}

	public override void OnHitByTrap(GameObject trapObject)
	{
		base.OnHitByTrap(trapObject);
		if (this.Invulnerable)
		{
			return;
		}
		this._anim.SetBool("hurt", true);
		NPCID component = trapObject.GetComponent<NPCID>();
		if (component.explosion_power != 0f)
		{
			// The explosion origin is placed 1.8 below the trap, and the trap's power is scaled by
			// 100.
			Vector3 position = new Vector3(trapObject.transform.position.x, trapObject.transform.position.y - 1.8f, 0f);
			base.AddExplosionForce(this._moveForward.rigi, component.explosion_power * 100f, position, component.explosion_radius);
		}
		this.ActionDelay = 2f;
		this._moveForward.rigi.velocity = new Vector2(0f, this._moveForward.rigi.velocity.y);
		// dir points toward the trap and speed is negative, so the grub is pushed away. Example:
		// trap on the left gives dir -1 and speed -3 × pushmultiplier, which moves it right.
		this._moveForward.dir = ((trapObject.transform.position.x < base.transform.position.x) ? -1 : 1);
		this._moveForward.speed = -3f * component.pushmultiplier;
		this._moveForward.deceleration = 0.85f;
	}

	/// <summary>
	/// The action delay only counts down while no charge, jump or boost is active.
	/// </summary>
	protected override void UpdateActionDelay()
	{
		if (this.canAct())
		{
			base.UpdateActionDelay();
		}
	}

	protected override bool CanAct()
	{
		return base.CanAct() && this.canAct();
	}

	/// <summary>
	/// True only when not charging, not jumping, and the jump boost is absent or completed.
	/// </summary>
	private bool canAct()
	{
		return !this._isCharging && !this._isJumping && (this._jumpBoostTimer == null || this._jumpBoostTimer.Completed);
	}

	protected override void OnHurtThresholdBroken(Collider2D target, HeroAttackInterface heroAttack)
	{
		this.HurtSound();
		base.OnHurtThresholdBroken(target, heroAttack);
		this._anim.SetBool("hurt", true);
	}

	public override void HitByPip(GameObject target)
	{
		base.HitByPip(target);
		if (this.Invulnerable)
		{
			return;
		}
		this.HurtSound();
		this._anim.SetBool("hurt", true);
		this._moveForward.dir *= -1;
		this._moveForward.speed = 0f;
	}

	public override void HitByThrowable(thrownitem throwable)
	{
		base.HitByThrowable(throwable);
		if (this._npcid.life > 0)
		{
			this._moveForward.deceleration = 0.92f;
		}
	}

	protected override void OnHitByShockwave(int damage)
	{
		base.OnHitByShockwave(damage);
		this._anim.SetBool("hurt", true);
	}

	private void LandedOnFloor()
	{
		if (this._isJumping)
		{
			// The shockwave and slam effects fire only for a floor-slam landing. A wall-recoil hop
			// never sets _isJumping, so it lands quietly.
			CameraShakeHelpers.ShakeWithImpact(Camera.main, this.cameraShakeOnSlam);
			GlobalEvents.SendEvent(new RoomShockwaveEvent(this.shockwaveDamage, base.gameObject), false);
			this.ActionDelay = UnityEngine.Random.Range(1.2f, 1.8f);
			this.leftSlam.Play("FX_slam_anim");
			this.rightSlam.Play("FX_slam_anim");
		}
		if (this._jumpBoostTimer != null && this._jumpBoostTimer.IsRunning)
		{
			Debug.LogWarning("landed during jump boost");
		}
		this._moveForward.speed = 0f;
		this._lookBelow.overlook_collision = false;
		this._isCharging = false;
		this._isJumping = false;
	}

	private void JumpUpAnimFinished()
	{
		this._moveForward.deceleration = 0.95f;
		int dir = this._moveForward.dir;
		// The jump keeps the current facing, with x jittered by ±0.1. The 3 s timer clears the
		// flags if a landing is never reported.
		this.JumpDirection(new Vector2((this.FloorSlamJump.x + UnityEngine.Random.Range(-0.1f, 0.1f)) * dir, this.FloorSlamJump.y));
		this._actionResetTimer = new Timer(3f, false, true, new Timer.TimerCallback(this.OnActionShouldBeDone));
	}

	private void FXDustCharge()
	{
		// Dust spawns 0.53 below the grub's origin, with ±0.15 horizontal jitter.
		this.Dust.PooledRetain(new Vector2(base.transform.position.x + UnityEngine.Random.Range(-0.15f, 0.15f), base.transform.position.y - 0.53f), Quaternion.identity);
	}

	public void ChargeWarnFinished()
	{
		this._lookBelow.CanChangeDirection = false;
		// Charge contact damage stays in force until FixedUpdate ends the charge and restores
		// touchDamage.
		this._npcid.attackpower = this.chargeDamage;
		this._moveForward.speed = this.ChargeMovementSpeed;
		this._actionResetTimer = new Timer(3f, false, true, new Timer.TimerCallback(this.OnActionShouldBeDone));
	}

	public void SlamSound()
	{
		// Each sound method sets a random pitch on the shared AudioSource and scales the clip's
		// volume by the global SFX volume.
		this._audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		this._audioSource.PlayOneShot(this.slamsound, UnityEngine.Random.Range(1f, 1.05f) * AudioSfxController.GetSfxVolume());
	}

	public void JumpSound()
	{
		this._audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		this._audioSource.PlayOneShot(this.jumpsound, UnityEngine.Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume());
	}

	public void PreChargeSound()
	{
		this._audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		this._audioSource.PlayOneShot(this.prechargesound, UnityEngine.Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume());
	}

	public void ChargeSound()
	{
		this._audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		this._audioSource.PlayOneShot(this.chargesound, UnityEngine.Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume());
	}

	public void HurtSound()
	{
		this._audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		this._audioSource.PlayOneShot(this.hurtsound, UnityEngine.Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume());
	}

	private void OnActionShouldBeDone()
	{
		this._isCharging = false;
		this._isJumping = false;
	}

	protected override void OnCollisionEnter2D(Collision2D collision)
	{
		base.OnCollisionEnter2D(collision);
		this.onCollision(collision);
	}

	private void onCollision(Collision2D collision)
	{
		// While airborne, not charging and past the jump boost, touching a layer-8 collider drops
		// deceleration to 0.2.
		if (!this._moveForward.grounded && collision.gameObject.layer == 8 && !this._isCharging && (this._jumpBoostTimer == null || this._jumpBoostTimer.Completed))
		{
			this._moveForward.deceleration = 0.2f;
		}
	}

	public float MovementSpeed = 3f;

	public float ChargeMovementSpeed = 9f;

	/// <summary>
	/// Deceleration applied when a charge ends by distance or by leaving the ground.
	/// </summary>
	public float ChargeStopFriction = 0.99f;

	public float MaxChargeDistance = 9f;

	/// <summary>
	/// Width of the player-detection box in front of the grub.
	/// </summary>
	public float PlayerCheckDistance = 5f;

	public Animator leftSlam;

	public Animator rightSlam;

	public Vector2 ChargeHitWallRecoil;

	public Vector2 FloorSlamJump;

	public FadeEffect Dust;

	public GameObject deathExplosions;

	/// <summary>
	/// Slam threshold compared against a 0..99 roll; a value of 30 gives a 31% slam chance.
	/// </summary>
	public int floorSlamPercentage = 30;

	public string PrepChargeAnimName = "big_grub_prep_charge";

	public string PrepJumpAnimName = "big_grub_prep_jump";

	public string JumpAnimName = "big_grub_jump_loop";

	public AudioClip slamsound;

	public AudioClip prechargesound;

	public AudioClip chargesound;

	public AudioClip hurtsound;

	public AudioClip jumpsound;

	public float cameraShakeOnSlam = 6f;

	public int shockwaveDamage = 150;

	public int touchDamage = 100;

	public int chargeDamage = 180;

	private const string HURT = "hurt";

	private AudioSource _audioSource;

	private const int MOVE = 1;

	private const int JUMP = 2;

	private const int CHARGE = 3;

	private NPClookbelow _lookBelow;

	private bool _isCharging;

	private bool _isJumping;

	private float chargeStartPos;

	private Timer _deathDelayTimer;

	/// <summary>
	/// Fallback timer whose callback clears _isCharging and _isJumping after a jump or charge.
	/// </summary>
	private Timer _actionResetTimer;

	private Timer _jumpBoostTimer;

	/// <summary>
	/// Length in seconds of the boost window after a launch.
	/// </summary>
	private const float JUMP_BOOST_DURATION = 0.05f;

	private const string SLAM_FX = "FX_slam_anim";
}
