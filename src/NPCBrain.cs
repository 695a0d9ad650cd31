/*
 * Runs a 2D enemy's per-physics-step behaviour: timers, awareness, action selection, damage
 * reactions and death. Subclasses register actions per awareness state with AddAction; once
 * ActionDelay runs out, FixedUpdate calls ChooseAction and then DoCurrentAction every step. Hits
 * arrive through OnTriggerStay2D, OnCollisionEnter2D, the parent's "proj_hit" event and the global
 * "SHOCKWAVE" event. Each hit path damages through NPCID and may stun, which sets ActionDelay
 * again and resets the hurt threshold. Burn and ice effects run on their own timers, which
 * FixedUpdate advances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NPCBrain : MonoBehaviour, IPausable
{
	/// <summary>
	/// Returning true from OnPipStrikeWithAuraCallback suppresses the aura's normal strike damage
	/// in HitByPip.
	/// </summary>
	public delegate bool AuraDelegate(PipAuraType aura, GameObject target);

	public delegate void AffinityDelegate(NPCID.Affinity affinity);

	protected delegate void DoActionDelegate();

	public delegate void CreatedMinionDelegate(GameObject minion);

	public delegate void SimpleDelegate();

	public EnemyType enemyType;

	public float StoneStunTime;

	public string StunAnimName;

	public string TrapStunAnimName;

	public string PipStunAnimName;

	public LayerMask HitBlocker;

	public bool Invulnerable;

	public string AwareSwitchRequiredOn;

	public SimpleParticleEmitter BurningVisual;

	public SimpleParticleEmitter FrostingVisual;

	public NPCID.Affinity[] ResistAffinities;

	public AffinityDelegate OnInsideAffinityCallback;

	public AuraDelegate OnPipStrikeWithAuraCallback;

	public SimpleDelegate OnSlowFreezeCompleteCallback;

	/// <summary>
	/// Key into _actionDelegates: 0 while unaware and 1 once aware; subclasses may use other
	/// values.
	/// </summary>
	[ReadOnly]
	public int CurrentActionState;

	public SimpleDelegate deathDelegate;

	public CreatedMinionDelegate CreatedMinionCallback;

	/// <summary>
	/// Counts down by ActionDelayRate per second, so the defaults of 1 and 5 give 0.2 seconds of
	/// grounded, unstunned time before the first action.
	/// </summary>
	public float ActionDelay = 1f;

	public float ActionDelayRate = 5f;

	/// <summary>
	/// Damage collected in _hurtThreshold must exceed this before HandleAttacked stuns; the
	/// collected amount decays by HurtThresholdFalloff per second.
	/// </summary>
	public float HitStunThreshold = 50f;

	public float HurtThresholdFalloff = 50f;

	public float HurtThresholdStunTime = 0.8f;

	public float TrapStunTime = 0.8f;

	public float BaseStoneHurt = 15f;

	public float MajorHitStunActionDelay = 2.5f;

	public float MinorHitStunActionDelay = 1f;

	public float TrapDamageMult = 1.5f;

	public bool MovedByHitstun = true;

	public bool DestroyOnDeath = true;

	public bool AffectedByShockwaves = true;

	public float ShockwaveJumpAmount = 6f;

	public float ShockwaveStunTime = 1.2f;

	public bool UsesAwareness = true;

	public float AwareCloseDistance = 8f;

	/// <summary>
	/// Together with AwareCloseDistance this gives hysteresis: the NPC becomes aware within 8 units
	/// and stays aware until more than 1000 away.
	/// </summary>
	public float AwareFarDistance = 1000f;

	public Color FrozenColor = new Color(0.318f, 1f, 0.961f, 1f);

	public bool affectedByMovingPlatform = true;

	/// <summary>
	/// Hit handlers set this to 11 and FixedUpdate removes 58 per second, so repeat hits are
	/// blocked for about 0.19 seconds.
	/// </summary>
	protected float _invincibility;

	protected int _actionChoice;

	protected NPCMoveForward _moveForward;

	protected NPCLookForward _lookForward;

	protected SpriteRenderer _spriteRenderer;

	protected Animator _anim;

	protected NPCID _npcid;

	protected float _stunTimer;

	/// <summary>
	/// Set to 0.7 seconds on each Pip strike; CanBeHitByPip refuses while it is positive.
	/// </summary>
	protected float _pipRecovery;

	protected float _hurtThreshold;

	protected HitStunVisualizer _hitStunVisualizer;

	protected BonusLootDropper _lootDropper;

	protected Timer _burnTimer;

	/// <summary>
	/// Reset to zero by setBurning and stopBurning; onBurn stops the burn once it reaches three.
	/// </summary>
	private int _burnsTaken;

	private int _burnDamage;

	private Timer _iceFreezeTimer;

	private Color _unFrozenColor;

	/// <summary>
	/// Maps an action state to its action slots; slot 0 of each auto-filled list holds null, so an
	/// _actionChoice of 0 means no action.
	/// </summary>
	private Dictionary<int, List<DoActionDelegate>> _actionDelegates;

	protected const int NO_ACTION_STATE = -1;

	protected const int DEFAULT_ACTION_STATE = 0;

	protected const int UNAWARE = 0;

	protected const int AWARE = 1;

	protected const float INVINCIBILITY_DECAY_RATE = 58f;

	protected const float BURN_INTERVAL = 0.8f;

	private const int BURNS_TO_TAKE = 3;

	public float Invincibility
	{
		get
		{
			return _invincibility;
		}
		set
		{
			_invincibility = value;
		}
	}

	protected bool IsBurning
	{
		get
		{
			if (_burnTimer == null || !_burnTimer.IsRunning)
			{
				return false;
			}
			return true;
		}
	}

	protected bool IsFrozen
	{
		get
		{
			if (_iceFreezeTimer == null || !_iceFreezeTimer.IsRunning)
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Accepts only hero or companion attacks, while not invincible and alive, and only when the
	/// attack's damage affinity is not resisted.
	/// </summary>
	public virtual bool CanBeAttackedByTarget(GameObject target, float invincibility)
	{
		if ((target.tag == "heroattack" || target.tag == "companionattack") && invincibility <= 0f && _npcid.life > 0)
		{
			return !resists(target);
		}
		return false;
	}

	public virtual bool CanBeHitByTrap(GameObject target, float invincibility)
	{
		if (target.tag == "trap" && invincibility <= 0f && _npcid.life > 0)
		{
			return !resists(target);
		}
		return false;
	}

	public virtual bool CanBeHitByPip(GameObject target)
	{
		// Requires layer 19, the "pip" tag, the recovery window spent, and Pip's animator layer 0
		// currently in the strike state.
		if (target.layer == 19 && _pipRecovery <= 0f && target.tag == "pip" && PlayerReference.PipScript.anim.GetCurrentAnimatorStateInfo(0).IsName("pip_strike_anim"))
		{
			return _npcid.life > 0;
		}
		return false;
	}

	public virtual bool CanBeHitByThrowable(Collision2D target, float invincibility)
	{
		return target.gameObject.tag == "thrownrock" && invincibility <= 0f && _npcid.life > 0;
	}

	protected virtual bool CanAct()
	{
		return _npcid.state == State.normal && _npcid.life > 0;
	}

	/// <summary>
	/// With awareness disabled this always reports true; otherwise the player must be within
	/// AwareCloseDistance and the required switch, if any, must be on.
	/// </summary>
	protected virtual bool ShouldBeAware()
	{
		if (!UsesAwareness)
		{
			return true;
		}
		if (DistanceToPlayer() <= AwareCloseDistance)
		{
			return switchOk();
		}
		return false;
	}

	protected virtual bool ShouldBeUnaware()
	{
		if (!UsesAwareness)
		{
			return false;
		}
		return DistanceToPlayer() > AwareFarDistance;
	}

	protected virtual void Awake()
	{
		CurrentActionState = 0;
		_moveForward = base.gameObject.GetComponent<NPCMoveForward>();
		_lookForward = base.gameObject.GetComponent<NPCLookForward>();
		_npcid = base.gameObject.GetComponent<NPCID>();
		_spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		_anim = GetComponentInChildren<Animator>();
		_hitStunVisualizer = GetComponent<HitStunVisualizer>();
		_lootDropper = GetComponentInParent<BonusLootDropper>();
		// Timers are created only for affinities the NPC does not resist, so _burnTimer or
		// _iceFreezeTimer stays null for a resistant NPC.
		if (!resists(NPCID.Affinity.Fire))
		{
			_burnTimer = new Timer(0.8f, true, false, onBurn);
		}
		if (!resists(NPCID.Affinity.Ice))
		{
			_iceFreezeTimer = new Timer(10f, false, false, onIceFreezeComplete);
			// The colour is captured here, before any freeze, so onIceFreezeComplete can restore
			// it later.
			_unFrozenColor = _spriteRenderer.color;
		}
		if (AffectedByShockwaves)
		{
			GlobalEvents.Listen("SHOCKWAVE", this, onShockwave);
		}
	}

	protected virtual void Start()
	{
		EventNotifier componentInParent = GetComponentInParent<EventNotifier>();
		if (componentInParent != null)
		{
			componentInParent.Listen("RESET_ENEMY", this, OnEnemyReset);
			componentInParent.Listen("proj_hit", this, onHitByProjectile);
		}
		if (!UsesAwareness)
		{
			BecomeAware();
		}
	}

	/// <summary>
	/// Puts the NPC back to its starting state when the parent notifier sends "RESET_ENEMY": action
	/// state, threshold, animator, burn and freeze.
	/// </summary>
	protected virtual void OnEnemyReset(EventNotifier.Event e)
	{
		CurrentActionState = 0;
		_actionChoice = 0;
		_hurtThreshold = 0f;
		if (_anim != null)
		{
			_anim.Reset();
		}
		if (!UsesAwareness)
		{
			BecomeAware();
		}
		// The same resistance check as in Awake, because _burnTimer is null when fire is resisted.
		if (!resists(NPCID.Affinity.Fire))
		{
			stopBurning();
		}
		if (_iceFreezeTimer != null)
		{
			_iceFreezeTimer.reset();
			_iceFreezeTimer.Paused = true;
			// Runs the completion handler directly so that IceFrozen, the sprite colour and the
			// frost visual are restored.
			onIceFreezeComplete();
		}
	}

	/// <summary>
	/// Appending with the default index returns the new slot number. The first append to an empty
	/// list inserts a null at slot 0, so the first append returns 1 and the second returns 2. An
	/// explicit index pads the list with nulls and overwrites that slot.
	/// </summary>
	protected int AddAction(DoActionDelegate actionCallback, int actionState = 1, int actionIndex = -1)
	{
		if (_actionDelegates == null)
		{
			_actionDelegates = new Dictionary<int, List<DoActionDelegate>>();
		}
		if (!_actionDelegates.ContainsKey(actionState))
		{
			_actionDelegates.Add(actionState, new List<DoActionDelegate>());
		}
		List<DoActionDelegate> list = _actionDelegates[actionState];
		if (actionIndex == -1)
		{
			if (list.Count == 0)
			{
				list.Add(null);
			}
			list.Add(actionCallback);
			return list.Count - 1;
		}
		while (actionIndex >= list.Count)
		{
			list.Add(null);
		}
		list[actionIndex] = actionCallback;
		return actionIndex;
	}

	/// <summary>
	/// If the chosen slot is missing or null, the choice falls back to 0 instead of running
	/// anything.
	/// </summary>
	protected void DoCurrentAction()
	{
		if (_actionDelegates != null && _actionDelegates.ContainsKey(CurrentActionState) && _actionChoice < _actionDelegates[CurrentActionState].Count && _actionDelegates[CurrentActionState][_actionChoice] != null)
		{
			_actionDelegates[CurrentActionState][_actionChoice]();
		}
		else
		{
			_actionChoice = 0;
		}
	}

	/// <summary>
	/// Picks a slot uniformly from start to end inclusive, with end capped at the list size, after
	/// skipping leading null slots. For example, with [null, A, B] and the defaults, num becomes 1
	/// and num2 becomes 3, so Random.Range returns 1 or 2. With end = 1, num2 = min(2, 3) = 2, so
	/// only slot 1 can be chosen. A null slot further along can still be picked, and
	/// DoCurrentAction then resets the choice to 0.
	/// </summary>
	protected void ChooseRandomAction(int start = 0, int end = -1)
	{
		if (_actionDelegates == null || !_actionDelegates.ContainsKey(CurrentActionState))
		{
			return;
		}
		List<DoActionDelegate> list = _actionDelegates[CurrentActionState];
		int num = start;
		int num2 = ((end >= 0) ? Mathf.Min(end + 1, list.Count) : list.Count);
		while (num < num2 && list[num] == null)
		{
			num++;
		}
		if (num < num2)
		{
			_actionChoice = UnityEngine.Random.Range(num, num2);
		}
	}

	protected virtual void ChooseAction()
	{
		ChooseRandomAction();
	}

	protected virtual void BecomeAware()
	{
		CurrentActionState = 1;
	}

	protected virtual void BecomeUnaware()
	{
		CurrentActionState = 0;
	}

	/// <summary>
	/// The order matters here: timers and decays run first, then action selection, stun recovery,
	/// facing, awareness changes, and death handling last.
	/// </summary>
	protected virtual void FixedUpdate()
	{
		if (_burnTimer != null)
		{
			_burnTimer.update();
		}
		if (_iceFreezeTimer != null && _npcid.life > 0)
		{
			_iceFreezeTimer.update();
		}
		if (_pipRecovery > 0f)
		{
			_pipRecovery -= Time.fixedDeltaTime;
		}
		if (_invincibility > 0f)
		{
			_invincibility -= Time.fixedDeltaTime * 58f;
		}
		if (_hurtThreshold > 0f)
		{
			_hurtThreshold -= Time.fixedDeltaTime * HurtThresholdFalloff;
		}
		if (_stunTimer > 0f)
		{
			_stunTimer -= Time.fixedDeltaTime;
		}
		// The action delay counts down only while stunned is false and the mover, if present and
		// enabled, is grounded, so airborne knockback does not use up the delay.
		if (ActionDelay > 0f && ((!(_moveForward != null) || !_moveForward.enabled || _moveForward.grounded) && _npcid.state != State.stun))
		{
			UpdateActionDelay();
		}
		// Once the delay is spent, an action is chosen and run on every physics step until
		// something sets ActionDelay again.
		if (ActionDelay <= 0f && CanAct())
		{
			ChooseAction();
			DoCurrentAction();
		}
		if (_npcid.state == State.stun && _stunTimer <= 0f)
		{
			ResetStun();
		}
		HandleFlip();
		if (CurrentActionState == 0)
		{
			if (ShouldBeAware())
			{
				BecomeAware();
			}
		}
		else if (ShouldBeUnaware())
		{
			BecomeUnaware();
		}
		// ApplyDeath sets the state to dead, so this block runs once per death even though life
		// stays at zero or below.
		if (_npcid.life <= 0 && _npcid.state != State.dead)
		{
			ApplyDeath();
			if (_lootDropper != null)
			{
				_lootDropper.SpawnLoot();
			}
			if (_hitStunVisualizer != null)
			{
				_hitStunVisualizer.OnDeath();
			}
			if (DestroyOnDeath)
			{
				// When a parent exists, the whole parent object is destroyed rather than just this
				// object.
				if (base.gameObject.transform.parent != null)
				{
					UnityEngine.Object.Destroy(base.gameObject.transform.parent.gameObject);
				}
				else
				{
					UnityEngine.Object.Destroy(base.gameObject);
				}
			}
		}
	}

	public virtual void WalkWithPlatform(Vector2 platformSpeed, VelocityMovingPlatform platform)
	{
		if (!(_moveForward != null) || !affectedByMovingPlatform)
		{
			return;
		}
		// The ground-check collider's y, when present, stands in for the transform's y when
		// comparing against the platform floor.
		float y = base.transform.position.y;
		NPCgroundcheck componentInChildren = GetComponentInChildren<NPCgroundcheck>();
		if (componentInChildren != null)
		{
			y = componentInChildren.ColliderPos.y;
		}
		// The NPC is carried only when its feet are at or above the platform floor. In that case
		// the platform's offset and the NPC's own walking step (speed × dir × fixedDeltaTime) are
		// applied together in one MovePosition call.
		if (!(y < platform.FloorYPos))
		{
			Vector2 vector = new Vector2(_moveForward.speed * _moveForward.dir * Time.fixedDeltaTime, 0f);
			_moveForward.rigi.MovePosition(_moveForward.rigi.position + platformSpeed + vector);
		}
	}

	protected virtual void UpdateActionDelay()
	{
		ActionDelay -= Time.fixedDeltaTime * ActionDelayRate;
	}

	protected virtual void ResetStun()
	{
		_npcid.state = State.normal;
	}

	public virtual void OnHitByTrap(GameObject trapObject)
	{
		if (!Invulnerable)
		{
			// Trap damage is the trap's attack power scaled by TrapDamageMult and rounded, so 10 ×
			// 1.5 gives 15.
			_npcid.Damage(Mathf.RoundToInt(trapObject.GetComponent<NPCID>().attackpower * TrapDamageMult), trapObject);
			if (!TrapStunAnimName.IsEmpty() && _anim != null)
			{
				_anim.Play(TrapStunAnimName);
			}
			if (TrapStunTime > 0f)
			{
				stun(TrapStunTime, MajorHitStunActionDelay);
			}
			else
			{
				_hurtThreshold = 0f;
			}
		}
		// Invincibility is set even when Invulnerable, so an overlapping trap does not retrigger
		// on every physics step.
		_invincibility = 11f;
		_hitStunVisualizer.OnHitStun(trapObject, !Invulnerable);
		_hitStunVisualizer.PlayExtraHitStunSfx();
	}

	protected virtual void HandleFlip()
	{
		if (_lookForward != null && _moveForward != null)
		{
			// A dir of -1 faces left; any other value, including 0, faces right.
			_lookForward.direction = ((_moveForward.dir != -1) ? monsterdirection.right : monsterdirection.left);
		}
	}

	protected virtual void ApplyDeath()
	{
		_npcid.state = State.dead;
		if (deathDelegate != null)
		{
			deathDelegate();
		}
		// Both flags default to true when there is no loot dropper.
		bool hitByHeroOrCompanion = true;
		bool downedByHero = true;
		if (_lootDropper != null)
		{
			hitByHeroOrCompanion = _lootDropper.HitByHeroOrCompanion;
			downedByHero = _lootDropper.DownedByHero;
		}
		if (enemyType != null)
		{
			SaveData.LogEnemyTypeKilled(enemyType);
		}
		GlobalEvents.SendEvent(new monsterkill(base.gameObject, hitByHeroOrCompanion, downedByHero));
	}

	public virtual void OnAttacked(Collider2D target)
	{
		HeroAttackInterface componentInParent = target.GetComponentInParent<HeroAttackInterface>();
		Vector2 attackOrigin = componentInParent.AttackOrigin;
		Vector2 normalized = (attackOrigin - (Vector2)base.transform.position).normalized;
		float distance = Vector2.Distance(base.transform.position, attackOrigin);
		// A HitBlocker collider anywhere on the straight line from this NPC to the attack origin
		// blocks the hit.
		if (!componentInParent.OkToHitObject(base.gameObject) || (bool)Physics2D.Raycast(base.transform.position, normalized, distance, HitBlocker))
		{
			return;
		}
		componentInParent.RegisterHitWithObject(base.gameObject);
		if (_lootDropper != null)
		{
			_lootDropper.MarkWasHit(target.gameObject.tag);
		}
		HandleAttacked(target, componentInParent);
		_invincibility = 11f;
		_hitStunVisualizer.OnHitStun(target.gameObject, !Invulnerable, Invulnerable);
	}

	protected virtual void HandleAttacked(Collider2D target, HeroAttackInterface heroAttack)
	{
		if (Invulnerable)
		{
			return;
		}
		if (target.gameObject.tag == "heroattack")
		{
			// Hero damage is Strength × charge_multiplier rounded; for example 4 × 1.5 gives 6.
			// The same amount is added to the hurt threshold.
			int num = Mathf.RoundToInt(GlobalStats.globstats.HeroStats.Strength * target.GetComponent<heroattack>().charge_multiplier);
			_npcid.Damage(num, target.gameObject);
			_hurtThreshold += num;
		}
		else if (target.gameObject.tag == "companionattack")
		{
			int num2 = target.GetComponent<NPCID>().attackpower;
			if (GlobalStats.AssistBoostedAttackEnabled)
			{
				// With the assist boost on, companion damage doubles, so 7 becomes 14.
				num2 = Mathf.RoundToInt(num2 * 2f);
			}
			_npcid.Damage(num2, target.gameObject);
			_hurtThreshold += num2;
		}
		// Two hits of 30 in quick succession give 30, then about 60 minus decay, which exceeds the
		// default 50 and stuns. Stunning resets the threshold to 0.
		if (_hurtThreshold > HitStunThreshold)
		{
			OnHurtThresholdBroken(target, heroAttack);
		}
	}

	protected virtual void OnHurtThresholdBroken(Collider2D target, HeroAttackInterface heroAttack)
	{
		if (!StunAnimName.IsEmpty() && _anim != null)
		{
			_anim.Play(StunAnimName);
		}
		stun(HurtThresholdStunTime, MajorHitStunActionDelay);
		if (MovedByHitstun && _moveForward != null)
		{
			if (target.gameObject.tag == "heroattack")
			{
				_moveForward.dir = heroAttack.Direction * -1;
				_moveForward.speed = -3f * target.GetComponent<heroattack>().pushpower;
			}
			else if (target.gameObject.tag == "companionattack")
			{
				_moveForward.dir = Mathf.RoundToInt(target.transform.localScale.x);
				_moveForward.speed = -3f * target.GetComponent<NPCID>().pushmultiplier;
			}
			_moveForward.deceleration = 0.85f;
			_hitStunVisualizer.PlayExtraHitStunSfx();
		}
	}

	public virtual void HitByPip(GameObject target)
	{
		if (_lootDropper != null)
		{
			_lootDropper.MarkWasHit(target.tag);
		}
		// The recovery window starts before the Invulnerable check, so even an invulnerable NPC
		// ignores Pip for 0.7 seconds.
		_pipRecovery = 0.7f;
		bool flag = false;
		if (Invulnerable)
		{
			_hitStunVisualizer.OnHitByPip(_stunTimer, flag);
			return;
		}
		if (!StringExtensions.IsEmpty(PipStunAnimName) && _anim != null)
		{
			_anim.Play(PipStunAnimName);
		}
		PipAuraType currentAura = PlayerReference.PipScript.CurrentAura;
		flag = currentAura.ShowStunStars;
		if (currentAura.StrikeStunTime > 0f)
		{
			stun(currentAura.StrikeStunTime, MinorHitStunActionDelay);
		}
		if (MovedByHitstun)
		{
			TransformExtensions.SetPosition2D(base.transform, base.transform.position.x, base.transform.position.y + 0.01f);
		}
		// A weak affinity replaces the normal strike damage with the global critical strike
		// strength and skips the aura callback.
		if (isWeak(PlayerReference.PipScript.CurrentAura.Affinity))
		{
			_npcid.Damage(GlobalStats.globstats.PipCriticalStrikeStrength, target);
			PlayerReference.PipScript.OnCriticalStrike(base.transform.position);
		}
		else
		{
			bool flag2 = false;
			if (OnPipStrikeWithAuraCallback != null)
			{
				flag2 = OnPipStrikeWithAuraCallback(currentAura, target);
			}
			if (!flag2)
			{
				int currentStrikeDamage = currentAura.CurrentStrikeDamage;
				if (currentStrikeDamage > 0)
				{
					_npcid.Damage(currentStrikeDamage, target);
				}
			}
		}
		// Fire and ice are exclusive: an aura applies at most one of them, and only when that
		// affinity is not resisted.
		if (currentAura.Affinity == NPCID.Affinity.Fire && !resists(NPCID.Affinity.Fire))
		{
			setBurning(currentAura.BurnDamage);
		}
		else if (currentAura.Affinity == NPCID.Affinity.Ice && !resists(NPCID.Affinity.Ice))
		{
			setFrozenInIce(currentAura.FreezeDuration);
		}
		_hitStunVisualizer.OnHitByPip(_stunTimer, flag);
	}

	/// <summary>
	/// Every stun clears the hurt threshold and replaces ActionDelay, so behaviour pauses for at
	/// least the given delay.
	/// </summary>
	protected virtual void stun(float duration, float actionDelay)
	{
		_npcid.state = State.stun;
		_stunTimer = duration;
		_hurtThreshold = 0f;
		ActionDelay = actionDelay;
	}

	public virtual void HitByThrowable(thrownitem throwable)
	{
		if (_lootDropper != null)
		{
			_lootDropper.MarkWasHit(throwable.tag);
		}
		if (!Invulnerable)
		{
			if (StoneStunTime <= 0f)
			{
				// With no stone stun time, the stone adds hurt instead: 15 + PushPower × 3, so a
				// push of 4 adds 27. Nothing here compares it with HitStunThreshold; it only adds
				// to what a later attack must exceed.
				_hurtThreshold += BaseStoneHurt + throwable.PushPower * 3f;
				ActionDelay = MinorHitStunActionDelay;
			}
			else
			{
				stun(StoneStunTime, MinorHitStunActionDelay);
			}
		}
		if (CurrentActionState == 0 && UsesAwareness && switchOk())
		{
			BecomeAware();
		}
		// Retagging the stone makes CanBeHitByThrowable reject it on any later collision.
		throwable.tag = "finished";
		throwable.timerattacktag = 13;
		_hitStunVisualizer.OnHitStun(throwable.gameObject, false, Invulnerable);
	}

	/// <summary>
	/// The base version always returns false, so the normal hit checks in OnTriggerStay2D still
	/// run; an override returns true to skip them.
	/// </summary>
	protected virtual bool AdditionalTriggerReactions(GameObject target)
	{
		if (OnInsideAffinityCallback != null)
		{
			NPCID component = target.GetComponent<NPCID>();
			if (component != null)
			{
				OnInsideAffinityCallback(component.DamageAffinity);
			}
		}
		return false;
	}

	protected void AddExplosionForce(Rigidbody2D body, float expForce, Vector3 expPosition, float expRadius)
	{
		Vector3 vector = body.transform.position - expPosition;
		// The force falls off linearly with distance. With a radius of 4, a body 1 unit away gets
		// 0.75 of expForce, and a body at or beyond the radius gets none.
		float num = Mathf.Max(0f, 1f - vector.magnitude / expRadius);
		body.AddForce((vector.normalized * expForce * num));
	}

	/// <summary>
	/// This runs on every physics step while the NPC overlaps a trigger, so the invincibility and
	/// recovery timers are what limit repeat hits. Objects on layer 8 are ignored.
	/// </summary>
	private void OnTriggerStay2D(Collider2D target)
	{
		if (!base.enabled || _npcid.life <= 0)
		{
			return;
		}
		GameObject gameObject = target.gameObject;
		if (gameObject.layer != 8 && !AdditionalTriggerReactions(gameObject))
		{
			// An attack takes priority over a trap in the same step because of the else.
			if (CanBeAttackedByTarget(gameObject, _invincibility))
			{
				OnAttacked(target);
			}
			else if (CanBeHitByTrap(target.gameObject, _invincibility))
			{
				OnHitByTrap(gameObject);
			}
			// Destructible trap and companion projectiles are hit on contact whether or not they
			// dealt damage.
			if ((target.tag == "trap" || target.tag == "companionattack") && target.GetComponent<NPCID>().destructable_projectile)
			{
				target.GetComponent<projectile>().Hit(base.gameObject.layer, false);
			}
			if (CanBeHitByPip(target.gameObject))
			{
				HitByPip(gameObject);
			}
		}
	}

	private void onHitByProjectile(EventNotifier.Event e)
	{
		GameObject projectileObject = (e as ProjectileHitEvent).ProjectileObject;
		if (CanBeHitByTrap(projectileObject, _invincibility))
		{
			OnHitByTrap(projectileObject);
		}
	}

	protected virtual void OnCollisionEnter2D(Collision2D target)
	{
		if (target.gameObject.layer != 8 && CanBeHitByThrowable(target, _invincibility))
		{
			HitByThrowable(target.gameObject.GetComponent<thrownitem>());
		}
	}

	protected bool resists(NPCID.Affinity affinity)
	{
		if (ResistAffinities != null)
		{
			for (int i = 0; i < ResistAffinities.Length; i++)
			{
				if (ResistAffinities[i] == affinity)
				{
					return true;
				}
			}
		}
		return false;
	}

	protected bool resists(GameObject target)
	{
		// An empty list returns early, before the target's NPCID is looked up.
		if (ResistAffinities.Length == 0)
		{
			return false;
		}
		NPCID component = target.GetComponent<NPCID>();
		if (component != null)
		{
			return resists(component.DamageAffinity);
		}
		return false;
	}

	protected bool switchOk()
	{
		// An empty switch name means no switch is required.
		if (AwareSwitchRequiredOn.IsEmpty())
		{
			return true;
		}
		return GlobalStats.GetSwitchState(AwareSwitchRequiredOn);
	}

	protected virtual float DistanceToPlayer()
	{
		return Vector2.Distance(PlayerReference.Transform.position, base.transform.position);
	}

	protected virtual void ApplyStoneMovement(thrownitem stone, float pushMult = 3.5f, float decel = 0.85f)
	{
		// The direction is the opposite of the sign of the stone's horizontal velocity, paired
		// with a negative speed, the same pattern OnHurtThresholdBroken uses.
		int num = Mathf.RoundToInt(Mathf.Sign(stone.CachedVelocity.x));
		NPCMoveForward npcMoveForward = _moveForward;
		npcMoveForward.dir = -num;
		npcMoveForward.speed = stone.ItemType.PushPower * (0f - pushMult);
		npcMoveForward.deceleration = decel;
	}

	protected void emptyAction()
	{
	}

	protected virtual void setBurning(int burnDamage)
	{
		if (BurningVisual != null)
		{
			BurningVisual.enabled = true;
		}
		// Re-igniting restarts the count of burns taken, so a repeated fire strike extends the
		// burn rather than stacking it.
		_burnDamage = burnDamage;
		_burnsTaken = 0;
		_burnTimer.resetAndStart();
	}

	public void setFrozenInIce(float freezeDuration)
	{
		// The freeze duration passed in overrides the 10 set when the timer was created.
		_iceFreezeTimer.reset(freezeDuration);
		_iceFreezeTimer.start();
		if (_moveForward != null)
		{
			_moveForward.IceFrozen = true;
		}
		setSpriteColor(FrozenColor);
		if (FrostingVisual != null)
		{
			FrostingVisual.enabled = true;
		}
	}

	protected virtual void onIceFreezeComplete()
	{
		if (_moveForward != null)
		{
			_moveForward.IceFrozen = false;
		}
		setSpriteColor(_unFrozenColor);
		if (FrostingVisual != null)
		{
			FrostingVisual.enabled = false;
		}
		if (OnSlowFreezeCompleteCallback != null)
		{
			OnSlowFreezeCompleteCallback();
		}
	}

	/// <summary>
	/// The colour is applied to the main sprite and to every extra renderer listed on the hit-stun
	/// visualizer, so all parts tint together.
	/// </summary>
	private void setSpriteColor(Color c)
	{
		_spriteRenderer.color = c;
		if (_hitStunVisualizer != null && _hitStunVisualizer.AdditionalRenderers != null)
		{
			for (int i = 0; i < _hitStunVisualizer.AdditionalRenderers.Length; i++)
			{
				_hitStunVisualizer.AdditionalRenderers[i].color = c;
			}
		}
	}

	protected void onBurn()
	{
		if (resists(NPCID.Affinity.Fire))
		{
			return;
		}
		_burnsTaken++;
		_npcid.Damage(_burnDamage, base.gameObject);
		if (_npcid.life > 0)
		{
			_hitStunVisualizer.OnHitStun(null, true, false);
		}
		// A full burn therefore makes three Damage calls of _burnDamage each; for example 3 × 4
		// gives 12.
		if (_burnsTaken >= 3)
		{
			stopBurning();
		}
	}

	protected virtual void stopBurning()
	{
		_burnTimer.reset();
		_burnTimer.Paused = true;
		_burnsTaken = 0;
		if (BurningVisual != null)
		{
			BurningVisual.enabled = false;
		}
	}

	private void onShockwave(EventNotifier.Event e)
	{
		RoomShockwaveEvent roomShockwaveEvent = e as RoomShockwaveEvent;
		// The shockwave is ignored when the NPC is airborne, Invulnerable, the event's own sender,
		// or on the "untouchable_enemy" layer.
		if (_moveForward != null && _moveForward.grounded && !Invulnerable && AffectedByShockwaves && roomShockwaveEvent.Sender != base.gameObject && base.gameObject.layer != LayerMask.NameToLayer("untouchable_enemy"))
		{
			OnHitByShockwave(roomShockwaveEvent.Damage);
		}
	}

	protected virtual void OnHitByShockwave(int damage)
	{
		if (!TrapStunAnimName.IsEmpty() && _anim != null)
		{
			_anim.Play(TrapStunAnimName);
		}
		if (MovedByHitstun)
		{
			// Forward speed is zeroed before the upward velocity is set, so the NPC leaves the
			// ground straight up by ShockwaveJumpAmount.
			_moveForward.speed = 0f;
			Rigidbody2D component = GetComponent<Rigidbody2D>();
			base.transform.SetY(base.transform.position.y + 0.1f);
			component.velocity = new Vector2(0f, ShockwaveJumpAmount);
		}
		stun(ShockwaveStunTime, MinorHitStunActionDelay);
		_hitStunVisualizer.OnHitStun(null, true, false);
		_npcid.Damage(damage, base.gameObject);
	}

	protected bool hasActionInCurrentState(int actionIndex)
	{
		return hasActionInState(CurrentActionState, actionIndex);
	}

	protected bool hasActionInState(int state, int actionIndex)
	{
		if (_actionDelegates == null || !_actionDelegates.ContainsKey(state))
		{
			return false;
		}
		List<DoActionDelegate> list = _actionDelegates[state];
		// An index past the end of the list, or a null slot, counts as no action.
		if (list != null && list.Count > actionIndex)
		{
			return list[actionIndex] != null;
		}
		return false;
	}

	protected virtual bool isWeak(NPCID.Affinity affinity)
	{
		// Only undead NPCs have a weakness, and only to Light.
		if (_npcid.is_undead)
		{
			return affinity == NPCID.Affinity.Light;
		}
		return false;
	}
}
