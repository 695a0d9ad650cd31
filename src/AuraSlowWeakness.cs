/*
 * Freezes an NPC that is inside an affinity it is weak to, swaps its resistances for the length of
 * the freeze, and restores them when the brain reports that the freeze has ended.
 */
using UnityEngine;

public class AuraSlowWeakness : AuraWeaknessBehavior
{
	public float ThawDelay = 1f;

	public NPCID.Affinity[] ResistAffinitiesWhileSlowed;

	private NPCBrain _brain;

	private NPCID.Affinity[] _defaultResistAffinities;

	private void Awake()
	{
		_brain = GetComponent<NPCBrain>();
		if (_brain == null)
		{
			Debug.LogWarning("No NPC Brain found for FireStrikeWeakness");
			return;
		}
		// These assignments replace any callbacks already on the brain. The default resistances
		// are captured once here and restored later.
		_brain.OnInsideAffinityCallback = onInsideAffinity;
		_defaultResistAffinities = _brain.ResistAffinities;
		_brain.OnSlowFreezeCompleteCallback = onFreezeComplete;
	}

	private void onInsideAffinity(NPCID.Affinity affinity)
	{
		if (weak(affinity))
		{
			_brain.ResistAffinities = ResistAffinitiesWhileSlowed;
			_brain.setFrozenInIce(ThawDelay);
		}
	}

	private void onFreezeComplete()
	{
		_brain.ResistAffinities = _defaultResistAffinities;
	}
}
