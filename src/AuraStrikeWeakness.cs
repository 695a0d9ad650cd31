/*
 * Hooks the brain's aura-strike callback. When the strike's affinity is one this NPC is weak to,
 * it damages the NPC and reports a critical strike.
 */
using UnityEngine;

public class AuraStrikeWeakness : AuraWeaknessBehavior
{
	public bool OneShot;

	private NPCID _npcid;

	private void Awake()
	{
		NPCBrain component = GetComponent<NPCBrain>();
		_npcid = GetComponent<NPCID>();
		if (component == null)
		{
			Debug.LogWarning("No NPC Brain found for FireStrikeWeakness");
		}
		else
		{
			component.OnPipStrikeWithAuraCallback = onPipStrikeWithAura;
		}
	}

	protected virtual void runEffect(GameObject target)
	{
		if (OneShot)
		{
			// OneShot deals the full maxlife; otherwise the damage is the global critical-strike
			// strength.
			_npcid.Damage(_npcid.maxlife, target);
		}
		else
		{
			_npcid.Damage(GlobalStats.globstats.PipCriticalStrikeStrength, target);
		}
		PlayerReference.PipScript.OnCriticalStrike(base.transform.position);
	}

	private bool onPipStrikeWithAura(PipAuraType aura, GameObject target)
	{
		bool flag = weak(aura.Affinity);
		if (flag)
		{
			runEffect(target);
		}
		// Returns whether the weakness applied, which is the only case where runEffect runs.
		return flag;
	}
}
