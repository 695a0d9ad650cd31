/*
 * Drives a large fire enemy that walks, slows down, jumps or breathes fire depending on where the
 * player is, and splits into two smaller ones on death. Awake registers the four actions and their
 * timers. ChooseAction picks the next action only while neither a jump nor a breath is in
 * progress, and the parameterless handlers further down clear those flags again. FixedUpdate
 * advances the timers and sets walking speed unless a breath or a slow-down is active. Ice contact
 * chills and freezes it, swapping its material and clearing Invulnerable, and onIceFreezeComplete
 * restores them. Fire contact restarts the burn timer, which raises its speed.
 */
using UnityEngine;

public class NPCBigFireElementalBrain : NPCBrain {
	public float WallCheckDistance = 7;
	public float FireInFrontMaxDist = 5;
	public float MovementSpeed = 2;
	public float chillMovementSpeed = 1;
	public float chillAnimSpeed = 0.85f;
	public float heatedMoveSpeed = 2.3f;
	public HitboxFrameVisualizer PlayerCheckRegion;
	public Vector2 MoveActionDelay;
	public Vector2 SlowDownActionDelay;
	public Vector2 SlowDownCooldown;
	public Vector2 SlowDownDecelRange;
	
	public int jumpPercentage = 30;
	private int _currentJumpPercentage;
	/// <summary>
	/// Only the y component is used unchanged; x is multiplied by the facing direction in
	/// JumpDirection.
	/// </summary>
	public Vector2 jumpAngle; //applied to velocity.x when landed
	
	public string prepJumpAnimName = "big_fire_elemental_prep_jump";
	public string prepBreatheAnimName = "big_fire_elemental_breathe_in";
	public string jumpAnimName = "big_fire_elemental_jump_loop";
	
	public Vector3 fireTrailOrigin;
	public PooledObject AuraSwitchFX;
	
	public Color chilledColor;
	public Material ChilledMat;
	public Transform[] breathParticles;
	
	public float fireDropRate = 1f;
	public float trailBurnTime = 1f;
	public PooledObject firetrailPrefab;
	
	public bool jumpincreasechance = true;
	public bool noCorneredJump;
	
	public GameObject fireFallPrefab;
	public GameObject miniFireElemental;

	public GameObject frost;
	
	public Material deathMaterial;
	public AudioClip landedSFX;
	
	private static int _groundLayerMask = GameLayers.GetLayerMask(new int[] { GameLayers.GROUND });
	
	private const int MOVE = 1;
	private const int JUMP = 2;
	private const int BREATHE = 3;
	private const int SLOW = 4;
	
	private bool _isJumping;
	/// <summary>
	/// 0 means idle, 1 means breathing in (set by breatheAction) and 2 means breathing out (set by
	/// OnBreatheInCompleted); CreateFireTrail places fire differently for 1 and 2.
	/// </summary>
	private int _isBreathing;
	private Timer _firedropTimer;
	private Timer _deathDelayTimer;
	private Timer _slowDownCooldown;
	
	private Material _defaultMaterial;
	/// <summary>
	/// Set when the last chosen action was SLOW, so FixedUpdate leaves the speed and deceleration
	/// from SlowDownAction alone instead of resetting them.
	/// </summary>
	private bool _didSlowDown;

	private const string HURT = "hurt";

	protected override void Awake() {
		base.Awake();
		
		AddAction(moveAction, 1, MOVE);
		
		AddAction(jumpAction, 1, JUMP);
		AddAction(SlowDownAction, 1, SLOW);
		AddAction(breatheAction, 1, BREATHE);
		
		_burnTimer = new Timer(BURN_INTERVAL, false, false);
		// Calls CreateFireTrail with a period of fireDropRate, so fireDropRate must be set before
		// Awake runs.
		_firedropTimer = new Timer(fireDropRate, true, true, CreateFireTrail);
		_deathDelayTimer = new Timer(1.5f, false, false, onDeathComplete);
		// The first slow-down becomes available only after a random SlowDownCooldown delay.
		_slowDownCooldown = new Timer(SlowDownCooldown.RandomValue(), false, true);
		
		_currentJumpPercentage = jumpPercentage;
		
		// Stored so the default material can be restored after the chilled or hit-flash materials.
		_defaultMaterial = _spriteRenderer.material;
	}
	
	protected override void ChooseAction() {
		// No new action starts until the current jump or breath finishes, because those flags are
		// only cleared when it ends or is interrupted.
		if (_isJumping || _isBreathing != 0) {
			return;
		}

		if (CurrentActionState == MOVE) {
			HitboxFrame hitboxCoords = PlayerCheckRegion.Data;
			
			// The check region is authored facing right, so its x offset is mirrored when moving
			// left.
			if (_moveForward.dir < 0) {
				hitboxCoords.Offset = new Vector2(-hitboxCoords.Offset.x, hitboxCoords.Offset.y);
			}

			if (
				hitboxCoords.Contains(transform.position, PlayerReference.Transform.position)) {
				int directionToThrow = _moveForward.dir;
				
				// Casts one unit below the centre along the facing direction, across
				// WallCheckDistance, looking for ground geometry ahead.
				RaycastHit2D linecastVar = Physics2D.Linecast(transform.position - Vector3.up, transform.position - Vector3.up + (Vector3.right * directionToThrow * WallCheckDistance), _groundLayerMask);
			
				// With a clear path, Range(0,100) gives 0..99, so jumpPercentage 30 means a 30%
				// jump; otherwise 86 of 100 rolls give BREATHE and raise the chance to 45, then
				// 60, until a jump resets it.
				if (linecastVar.collider == null || noCorneredJump) {
					if (UnityEngine.Random.Range(0, 100) < _currentJumpPercentage) {
						_actionChoice = JUMP;
						_currentJumpPercentage = jumpPercentage;
					} else if (Random.Range(0, 100) <= 85) {
						_actionChoice = BREATHE;
						
						if (jumpincreasechance) {
							_currentJumpPercentage += 15;
						}
					} else {
						_actionChoice = MOVE;
					}
				}
				else {
					// A wall ahead within WallCheckDistance forces a jump, unless noCorneredJump
					// sends it through the random branch instead.
					_actionChoice = JUMP;	
				}
			} else if (_slowDownCooldown.Completed) {
				//resets action delay and deceleration
				_actionChoice = SLOW;
			} else {
				_actionChoice = MOVE;
			}
		} else {
			base.ChooseAction();
		}

		// Checked every FixedUpdate; a later non-SLOW choice clears it.
		_didSlowDown = (_actionChoice == SLOW);
	}
	
	private void SlowDownAction() {
		_moveForward.deceleration = SlowDownDecelRange.RandomValue();
		ActionDelay = SlowDownActionDelay.RandomValue();
		// The cooldown is counted from when the slow-down delay ends: a delay of 1 and a cooldown
		// roll of 3 give 4 seconds before SLOW can be chosen again.
		_slowDownCooldown.reset(ActionDelay + SlowDownCooldown.RandomValue());
		_slowDownCooldown.start();
	}
	
	private void moveAction() {
		_lookForward.canchangedir = true;
		_moveForward.deceleration = 1;
		ActionDelay = MoveActionDelay.RandomValue();
	}
	
	private void jumpAction() {
		_isBreathing = 0;
		_isJumping = true;
		_anim.Play(prepJumpAnimName);
		// Speed and deceleration are zeroed so it stands still during the prep animation;
		// JumpUpAnimFinished then supplies the jump velocity.
		_moveForward.speed = 0;
		_moveForward.deceleration = 0;
		ActionDelay = Random.Range(0.35f, 1.35f);
	}
	
	private void breatheAction() {
		LookAtPlayer();
		
		_isBreathing = 1;
		_moveForward.deceleration = 1;
		_moveForward.speed = 0;
		// Facing is locked so the breath keeps pointing at the player after LookAtPlayer has
		// turned it.
		_lookForward.canchangedir = false;
		_anim.Play(prepBreatheAnimName);
		_isJumping = false;
		ActionDelay = Random.Range(0.5f, 1.5f);
	}
	
	private void LookAtPlayer() {
		int direction = (PlayerReference.Transform.position.x > transform.position.x) ? 1 : -1;
		foreach (Transform child in breathParticles) {
			// The breath particle transforms are flipped by scale so they point the same way as
			// the body.
			child.SetScaleX(direction);
		}
		_moveForward.dir = direction;
	}
	
	protected override void onIceFreezeComplete()
	{
		base.onIceFreezeComplete();
		// Restores the state that the ice branch of AdditionalTriggerReactions cleared; within
		// this class Invulnerable is only set false while chilled.
		Invulnerable = true;
		_anim.speed = 1.0f;
		
		_hitStunVisualizer.ResetMaterial();
		_spriteRenderer.material = _defaultMaterial;
		
		GetComponent<SimpleParticleEmitter>().enabled = true;
	}
	
	private void Unheat() {
		
	}
	
	private void CreateFireTrail() {
		// No fire is dropped while frozen or airborne.
		if (!IsFrozen && _moveForward.grounded) {
			PooledObject fireTrail = firetrailPrefab.Retain();
			Vector3 offset = transform.position + fireTrailOrigin;
			
			if (_isBreathing == 1 || _isJumping) {
				// While breathing in or jumping, the fire lands within one unit either side of the
				// origin.
				offset += Vector3.right * Random.Range(-1f, 1f);
			}
			else if (_isBreathing == 2) {
				int infiniteCheck = 0;
				// While breathing out, up to 10 random spots 1 to FireInFrontMaxDist ahead are
				// tried; a spot is used only if something is within one unit below it and the line
				// from its own x to the spot is clear. If all 10 fail, the fire stays at the
				// origin.
				while (infiniteCheck++ < 10) {
					Vector3 probablePosition = offset + Vector3.right * _moveForward.dir * Random.Range(1f, FireInFrontMaxDist);
					
					//check for a wall in her way
					int layerHit = 256;
					RaycastHit2D wallCollidesVar = Physics2D.Linecast(new Vector2(transform.position.x, probablePosition.y), probablePosition, layerHit);
					if (Physics2D.Linecast(probablePosition, probablePosition + Vector3.down, layerHit).collider
						&& wallCollidesVar.collider == null) {
							offset = probablePosition;
						break;
					}
				}
			}
			
			fireTrail.transform.position = offset;
			// Copies the facing scale so the trail sprite mirrors with the enemy.
			fireTrail.transform.localScale = transform.localScale;
			fireTrail.GetComponent<LifespanLimiter>().SetLifespan(trailBurnTime);
		}
	}

	protected override void FixedUpdate() {
		base.FixedUpdate();
		_slowDownCooldown.update();
		_firedropTimer.update();
		_deathDelayTimer.update();

		// Speed is held at zero for the whole breath, overriding any push applied meanwhile.
		if (_isBreathing > 0) {
			_moveForward.speed = 0;
			return;
		}
		
		// The walking speed is applied only when the last choice was not SLOW, so the slow-down
		// deceleration can bring it to a stop.
		if (!_didSlowDown) {
			if (!IsBurning && _moveForward.grounded && _npcid.state == State.normal) {
				_moveForward.speed = MovementSpeed;
				
				if (CurrentActionState == 0) {
					_moveForward.deceleration = 1;
				}
			} else if (IsBurning) {
				//they will always move quickly when they are on fire
				_moveForward.speed = heatedMoveSpeed;
				
				if (CurrentActionState == 0 && _moveForward.grounded && _npcid.state == State.normal) {
					_moveForward.deceleration = 1;
				}
			}
		}
	}

	protected override void UpdateActionDelay() {
		// The action delay stops counting during a jump or breath, so the next choice waits until
		// it ends.
		if (!_isJumping && _isBreathing == 0) {
			base.UpdateActionDelay();
		}
	}
	
	protected override bool AdditionalTriggerReactions(GameObject target) {
		NPCID targetID = target.GetComponent<NPCID>();
		
		if (targetID != null) {
			if (targetID.DamageAffinity == NPCID.Affinity.Ice) {
				bool shouldFreeze = true;
				
				// A stalactite that has already landed no longer chills; one that is still falling
				// does.
				if (targetID.ID == "stalactite") {
					FallingStalactite belongsTo = targetID.GetComponentInParent<FallingStalactite>();
					
					if (belongsTo != null && belongsTo.HasLanded == true) {
						shouldFreeze = false;
					}
				}
				
				if (shouldFreeze) {
					_anim.speed = chillAnimSpeed;
					
					// The aura FX, material swap and emitter shutdown happen only on the first
					// chill; later ice hits only extend the freeze.
					if (!IsFrozen) {
						//frost animation around the npc
						Component newFrost = AuraSwitchFX.Retain();
						newFrost.transform.position = transform.position;
						newFrost.GetComponentInChildren<SpriteRenderer>().color = chilledColor;
						GetComponent<SimpleParticleEmitter>().enabled = false;
						
						//turn chilled
						_spriteRenderer.material = ChilledMat;
						{
							Invulnerable = false;
						}
					}
					
					setFrozenInIce(1);
				}
			} else if (targetID.DamageAffinity == NPCID.Affinity.Fire) {
				// The red aura plays only when it was not already burning, but every fire hit
				// restarts the burn timer.
				if (!IsBurning) {
					//apply a fire fx
					Component newFrost = AuraSwitchFX.Retain();
					newFrost.transform.position = transform.position;
					newFrost.GetComponentInChildren<SpriteRenderer>().color = Color.red;
				}
				
				_burnTimer.resetAndStart();
			}
		}
		
		return base.AdditionalTriggerReactions(target);
	}
	
	protected override void ResetStun() {
		base.ResetStun();
		
		_anim.SetBool(HURT, false);
		
		// Being stunned cancels any jump or breath, so ChooseAction may pick again.
		_isBreathing = 0;
		_isJumping = false;
	}
	
	public override void WalkWithPlatform(Vector2 platformSpeed, VelocityMovingPlatform platform) {
		// During a jump, platform motion is ignored so it does not alter the arc.
		if (!_isJumping) {
			base.WalkWithPlatform(platformSpeed, platform);
		}
	}
	
	public override void OnHitByTrap(GameObject trapObject) {
		base.OnHitByTrap(trapObject);
		
		if (!Invulnerable) {
			//flinch
			_anim.SetBool(HURT, true);
			stun(.25f, .25f);
			
			NPCID suriNPCID = trapObject.GetComponent<NPCID>();
			
			if (suriNPCID.explosion_power != 0) {
				Vector3 positionExplosion = new Vector3(trapObject.transform.position.x, trapObject.transform.position.y - 1.8f, 0);
				// The blast point is placed 1.8 units below the trap so the force pushes upward as
				// well as sideways.
				AddExplosionForce(_moveForward.rigi, suriNPCID.explosion_power * 100, positionExplosion, suriNPCID.explosion_radius);
			}
			
			_moveForward.rigi.velocity = new Vector2(0, _moveForward.rigi.velocity.y);
			_moveForward.dir = trapObject.transform.position.x < transform.position.x ? -1 : 1;
			// dir points toward the trap and speed is negative, so the push goes away from it: a
			// trap on the right gives dir 1 and speed -3 times pushmultiplier, moving it left.
			_moveForward.speed = -3 * suriNPCID.pushmultiplier;
			_moveForward.deceleration = .85f;
		}
	}
	
	protected override void OnHurtThresholdBroken(Collider2D target, HeroAttackInterface heroAttack) {
		base.OnHurtThresholdBroken(target, heroAttack);
		
		//flinch
		_anim.SetBool(HURT, true);
		stun(.25f, .25f);
	}
	
	public override void HitByPip(GameObject target) {
		base.HitByPip(target);
		
		if (!Invulnerable) {
			if (_npcid.life > 0) {
				if (PlayerReference.PipScript.CurrentAura.Affinity == NPCID.Affinity.Ice) {
					//flinch
					_anim.SetBool(HURT, true);
					stun(.25f, .25f);
				}
				
				// Any non-lethal hit reverses its walking direction, whatever the aura; only an
				// ice aura also makes it flinch.
				_moveForward.dir *= -1;
			}
		}
	}
	
	public override void HitByThrowable(thrownitem throwable) {
		base.HitByThrowable(throwable);
		
		if (!Invulnerable) {
			// Deceleration below 1 makes it coast to a stop over several frames.
			_moveForward.deceleration = .92f;
		}
	}
	
	protected override void OnCollisionEnter2D(Collision2D collision) {
		base.OnCollisionEnter2D(collision);
		onCollision(collision);
	}

	private void onCollision(Collision2D collision) {
		if (!_moveForward.grounded && collision.gameObject.layer == GameLayers.GROUND) {
			// Touching ground while still flagged as airborne damps the horizontal motion left
			// over from the jump.
			_moveForward.deceleration = .2f;
		}
	}

	private void LandedOnFloor() {
		GetComponent<AudioSource>().PlayOneShot(landedSFX, AudioSfxController.GetSfxVolume());
		// Clears both flags, ending the jump and any breath, so ChooseAction resumes.
		_moveForward.speed = 0;
		_moveForward.deceleration = .2f;
		
		_isBreathing = 0;
		_isJumping = false;
	}

	private void OnBreatheInCompleted() {
		_isBreathing = 2;
	}

	private void OnBreatheOutCompleted() {
		_isBreathing = 0;
		_isJumping = false;
	}

	private void JumpUpAnimFinished() {
		// Near-1 deceleration keeps almost all horizontal speed through the jump arc.
		_moveForward.deceleration = .999f;
		
		Vector2 playerPosition = PlayerReference.Transform.position;

		int directionToJump = _moveForward.dir;
		JumpDirection(new Vector2(jumpAngle.x * directionToJump, jumpAngle.y));
	}

	private void JumpDirection(Vector2 direction) {
		//jump loop normally
		_anim.Play(jumpAnimName);
		transform.position += Vector3.up * .1f; //move her up a bit
		// Speed is the size of the jump's x velocity, signed by whether it matches the current
		// facing. With jumpAngle (4, 6) and dir -1, direction is (-4, 6), its sign matches dir,
		// and speed is 4.
		_moveForward.speed = (_moveForward.dir == Mathf.RoundToInt(Mathf.Sign(direction.x)) ? Mathf.Abs(direction.x): -Mathf.Abs(direction.x));
		gameObject.GetComponent<Rigidbody2D>().velocity = direction;
	}

	private void Firefall() {
		fireFallPrefab.PooledRetain(transform.position, Quaternion.identity);
	}
	
	protected override void OnEnemyReset(EventNotifier.Event e) {
		base.OnEnemyReset(e);
		
		// Pausing the timer keeps a reset enemy from being destroyed by a death delay that was
		// still pending.
		_deathDelayTimer.Paused = true;
		
		_hitStunVisualizer.ResetMaterial();
		_spriteRenderer.material = _defaultMaterial;
		
		_isBreathing = 0;
		
		// A reset enemy gets a fresh random cooldown before its first slow-down.
		_slowDownCooldown.reset(SlowDownCooldown.RandomValue());
		_slowDownCooldown.start();
		
		_didSlowDown = false;
		
		for (int i = 0; i < breathParticles.Length; i++) {
			breathParticles[i].GetComponent<SimpleParticleEmitter>().ClearLifespans();
			breathParticles[i].gameObject.SetActive(false);
		}
	}
	
	protected override void ApplyDeath() {
		//spawns two minions
		GameObject minion = Instantiate(miniFireElemental, transform.position - Vector3.right, Quaternion.identity);
		
		if (CreatedMinionCallback != null) {
			CreatedMinionCallback(minion);
		}
		
		//face right (default)
		minion = Instantiate(miniFireElemental, transform.position + Vector3.right, Quaternion.identity);
		minion.GetComponent<NPCMoveForward>().dir = 1;
		
		if (CreatedMinionCallback != null) {
			CreatedMinionCallback(minion);
		}
		
		base.ApplyDeath();
		
		// Stops hit-flash coroutines so they cannot overwrite the death material while it lerps.
		_hitStunVisualizer.StopAllCoroutines();
		_spriteRenderer.material = deathMaterial;
		MaterialLerper ml = GetComponent<MaterialLerper>();
		ml.Material = _spriteRenderer.material;
		ml.BeginLerp();
		
		// The object is destroyed 1.5 seconds later by onDeathComplete.
		_deathDelayTimer.resetAndStart();
		
		_isBreathing = 0;
		
		for (int i = 0; i < breathParticles.Length; i++) {
			breathParticles[i].GetComponent<SimpleParticleEmitter>().ClearLifespans();
			breathParticles[i].gameObject.SetActive(false);
		}
	}
	
	private void onDeathComplete() {
		Destroy(gameObject);
	}
	
	protected override bool isWeak(NPCID.Affinity affinity) {
		// Only ice counts as a weakness.
		return affinity == NPCID.Affinity.Ice;
	}
}
