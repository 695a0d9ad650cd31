/*
 * Records one part's activated state and reports every activation or deactivation, repeats
 * included, through OnMultiSwitchHit, which MultiSwitch assigns. The animate flag is ignored, and
 * Unlock does nothing.
 */
using UnityEngine;

public class MultiSwitchListener : MonoBehaviour, Switchable {
	public delegate void MultiSwitchHitDelegate();

	public MultiSwitchHitDelegate OnMultiSwitchHit;

	public bool Activated {
		get;
		private set;
	}

	public void Activate(bool animate) {
		Activated = true;
		if(OnMultiSwitchHit != null) {
			OnMultiSwitchHit();
		}
	}

	public void Deactivate(bool animate) {
		Activated = false;
		if(OnMultiSwitchHit != null) {
			OnMultiSwitchHit();
		}
	}

	public void Unlock() {}
}
