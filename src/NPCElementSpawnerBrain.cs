/*
 * An enemy that ignores attacks, traps and throwables and takes damage only from touching an aura
 * whose affinity matches WeakAffinity. A cooldown timer gates aura damage: it starts completed, is
 * restarted on each damaging contact, and is completed again on death or enemy reset, so the next
 * contact after either can damage at once. When Pip hits it with an aura it resists, HitByPip
 * briefly forces invulnerability so the base hit handling has no effect.
 */
using UnityEngine;
using Event = EventNotifier.Event;

public class NPCElementSpawnerBrain : NPCBrain
{
	public NPCID.Affinity WeakAffinity;
	public GameObject OnSpawnEffect;
	public float AuraDamageCooldown = 1.5f;
	public int BaseAuraDamage = 100;
	public int AuraDamageScale = 5;
	public Color OnSpawnFxColor = Color.red;

	Timer _auraDamageCooldown;

	protected override void Awake()
	{
		base.Awake();

		_auraDamageCooldown = new Timer(AuraDamageCooldown, false, true, onAuraDamageCooldownComplete);
		// Completing the timer right away lets the very first aura contact deal damage.
		_auraDamageCooldown.complete();
	}

	protected override void Start()
	{
		base.Start();

		if (OnSpawnEffect != null)
		{
			// The spawn effect takes OnSpawnFxColor but keeps its own alpha.
			SpriteRenderer srInChildren = OnSpawnEffect.PooledRetain(transform.position).GetComponentInChildren<SpriteRenderer>();
			if (srInChildren != null)
			{
				Color c = srInChildren.color;
				float a = c.a;
				c = OnSpawnFxColor;
				c.a = a;
				srInChildren.color = c;
			}
		}
	}

	protected override void FixedUpdate()
	{
		_auraDamageCooldown.update();

		base.FixedUpdate();
	}

	protected override void ResetStun()
	{
		base.ResetStun();
	}

	protected override void ApplyDeath()
	{
		resetState();
		base.ApplyDeath();
	}

	protected override void OnEnemyReset(Event e)
	{
		base.OnEnemyReset(e);
		resetState();
	}

	public override bool CanBeAttackedByTarget(GameObject target, float invincibility)
	{
		return false;
	}

	public override bool CanBeHitByTrap(GameObject target, float invincibility)
	{
		return false;
	}

	public override bool CanBeHitByThrowable(Collision2D target, float invincibility)
	{
		return false;
	}

	public override void HitByPip(GameObject target)
	{
		// check for invincibility because Pip aura might break through the AdditionalTriggerReactions() waterfall
		bool hasInvinc = Invulnerable;
		if (resists(PlayerReference.PipScript.CurrentAura.Affinity))
		{
			// cancel out HitByPip if resisting
			Invulnerable = true;
		}

		base.HitByPip(target);
		Invulnerable = hasInvinc;
	}

	protected override bool AdditionalTriggerReactions(GameObject target)
	{
		NPCID potentialAuraEffect = null;
		// Contacts during the cooldown or while invulnerable deal no aura damage and go straight
		// to the base handling.
		if (_auraDamageCooldown.Completed && !Invulnerable)
		{
			potentialAuraEffect = target.GetComponent<NPCID>();
			if (potentialAuraEffect != null && potentialAuraEffect.DamageAffinity == WeakAffinity)
			{
				_auraDamageCooldown.resetAndStart();
				_invincibility = 2.0f;
				setInAttrition(true);
				// Damage grows with the hero's level; at level 10 with the defaults it is 100 + 5
				// * 10 = 150.
				_npcid.Damage(BaseAuraDamage + AuraDamageScale * GlobalStats.globstats.HeroStats.Level, target);
				if (_npcid.life > 0)
				{
					_hitStunVisualizer.OnHitStun(PlayerReference.PipObject);
				}
			}
		}

		return base.AdditionalTriggerReactions(target);
	}

	void setInAttrition(bool attrition)
	{
	}

	void onAuraDamageCooldownComplete()
	{
		setInAttrition(false);
	}

	protected override void stun(float duration, float actionDelay)
	{
		base.stun(duration, actionDelay);
	}

	void resetState()
	{
		// Completing the cooldown makes the enemy ready for aura damage again at once.
		_auraDamageCooldown.complete();
	}
}
