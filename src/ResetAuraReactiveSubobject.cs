/*
 * Records the child AuraReactiveScenery's aura in Awake, and on each RESET_ENEMY event calls
 * Replace on that child, but only if its aura has changed since then.
 */
using UnityEngine;

public class ResetAuraReactiveSubobject : MonoBehaviour
{
	private NPCID.Affinity _initialReactiveAura;
	
	private void Awake()
	{
		_initialReactiveAura = GetComponentInChildren<AuraReactiveScenery>().aura;
		
		GetComponent<EventNotifier>().Listen("RESET_ENEMY", this, onReset);
	}
	
	private void onReset(EventNotifier.Event e)
	{
		AuraReactiveScenery reactive = GetComponentInChildren<AuraReactiveScenery>();
		if (reactive != null && reactive.aura != _initialReactiveAura)
			reactive.Replace();
	}
}
