/*
 * Invokes the UnityEvent assigned in the inspector once, during Start.
 */
using UnityEngine;
using UnityEngine.Events;

public class RunUnityEventOnStart : MonoBehaviour {
	public UnityEvent OnStart;

	private void Start() {
		if (OnStart != null) {
			OnStart.Invoke();
		}
	}
}
