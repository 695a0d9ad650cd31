/*
 * Combines the listeners on direct child objects into one named global switch. Awake collects them
 * and points each one's hit callback at refreshSwitchState, so any child change triggers a
 * re-check. The switch is true only when every listener's Activated flag matches StateNeeded. Once
 * it is true with LockWhenSet on, it is never re-evaluated. Start runs one check so the stored
 * state matches the children at load.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiSwitch : MonoBehaviour {
	public enum CheckType {
		On,
		Off
	};

	public bool LockWhenSet = true;
	public string UnifiedSwitchName;
	public CheckType StateNeeded;

	private List<MultiSwitchListener> _listeners;

	void Awake() {
		// Only direct children are searched, not deeper descendants.
		_listeners = new List<MultiSwitchListener>(transform.childCount);
		for(int i = 0; i < transform.childCount; i++) {
			MultiSwitchListener switchable = transform.GetChild(i).GetComponent<MultiSwitchListener>();
			if(switchable != null) {
				switchable.OnMultiSwitchHit = refreshSwitchState;
				_listeners.Add(switchable);
			}
		}
	}

	void Start() {
		refreshSwitchState();
	}

	private void refreshSwitchState() {
		//don't check if the switch is unchangeable
		bool currentState = GlobalStats.GetSwitchState(UnifiedSwitchName, false);
		if(currentState && LockWhenSet) {
			return;
		}

		//switch is isn't locked, so check listeners' state
		bool newState = true;
		for(int i = 0; i < _listeners.Count; i++) {
			if(!stateOk(_listeners[i].Activated)) {
				newState = false;
				break;
			}
		}

		//update switch only if new state differs from old state
		if(currentState != newState) {
			GlobalStats.SetSwitchState(UnifiedSwitchName, newState, gameObject);
		}
	}

	private bool stateOk(bool state) {
		if(state) {
			return StateNeeded == CheckType.On;
		}
		else {
			return StateNeeded == CheckType.Off;
		}
	}
}
