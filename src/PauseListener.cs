/*
 * Keeps a count of the active pause layers that affect this object, driven by the global PAUSE and
 * RESUME events. OnPause is raised when the count leaves zero, and OnResume when it returns to
 * zero. A pause or resume affects the object only when the event's group has every bit of this
 * listener's PauseGroup set.
 */
using UnityEngine;
using UnityEngine.Events;

public class PauseListener : MonoBehaviour {
	[Tooltip("The minimum priority level of pause that should affect this object")]
	public PauseController.PauseGroup PauseGroup;

	public PauseListenerCallback OnPause;
	public PauseListenerCallback OnResume;

	private uint _currentPausedLayers;

	private void Awake() {
		GlobalEvents.Listen("PAUSE", this, pause);
		GlobalEvents.Listen("RESUME", this, resume);
	}

	void pause(EventNotifier.Event e) {
		PauseEvent pe = e as PauseEvent;
		if (!isAffected(pe.PauseGroup)) {
			return;
		}
		bool wasZero = _currentPausedLayers == 0;

		// Only pauses that affect this listener add their group value.
		_currentPausedLayers += (uint) pe.PauseGroup;
		
		if (wasZero && OnPause != null) {
			OnPause.Invoke(pe.Tag);
		}
	}

	void resume(EventNotifier.Event e) {
		ResumeEvent re = e as ResumeEvent;
		PauseController.PauseGroup group = re.PauseGroup;

		// Resumes that arrive while nothing is paused, or from groups that do not affect this
		// listener, are ignored. This means the count only shrinks for groups that pass the same
		// check used to add to it.
		if (_currentPausedLayers != 0 && isAffected(group)) {
			_currentPausedLayers = MathExtensions.Approach(_currentPausedLayers, 0, (uint)group);

			if (_currentPausedLayers == 0 && OnResume != null) {
				OnResume.Invoke(re.Tag);
			}
		}
	}

	private bool isAffected(PauseController.PauseGroup group) {
		// For example, with a PauseGroup of 2, an event group of 3 gives 3 & 2 = 2 and counts,
		// while a group of 1 gives 0 and is ignored. A PauseGroup of 0 is affected by every group.
		return (group & PauseGroup) == PauseGroup;
	}

	[System.Serializable]
	public class PauseListenerCallback : UnityEvent<string> { }
}
