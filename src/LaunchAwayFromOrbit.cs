/*
 * Releases an orbiting body by stopping its orbit and setting the rigidbody's velocity straight
 * away from the orbit centre. OnLaunch either launches at once or arms a wait that FixedUpdate
 * checks. That wait ends when the orbit's circle position crosses a target, with the code treating
 * positions one apart as the same point. Returning to the pool zeroes the velocity and makes the
 * body kinematic again.
 */
using NaughtyAttributes;
using UnityEngine;

public class LaunchAwayFromOrbit : MonoBehaviour, IPausable {
	public float LaunchSpeed = 8;
	public ApproachOrbitAroundPoint OrbitScript;
	public Rigidbody2D Rigidbody;

	public bool LaunchAtSpecificCirclePos;

	[ShowIf("LaunchAtSpecificCirclePos")]
	public float CirclePosToLaunchAt;

	[ShowIf("LaunchAtSpecificCirclePos")]
	public Transform FlipLaunchCirclePosToMatchScale;

	private bool _launching;
	private float _prevCircPos;
	private float _launchPos;

	void FixedUpdate() {
		if(_launching) {
			float circPos = OrbitScript.CirclePosition;

			//adjust target if needed
			if(Mathf.Abs(_launchPos - circPos) > 0.5f) {
				// Shifts the current position down by one when it is more than half a turn from
				// the target, so the crossing test works across the wrap.
				circPos--;
			}

			//check if we should launch
			if(_prevCircPos <= _launchPos && circPos >= _launchPos) {
				// Passes the exact target to the orbit script before the launch stops it.
				OrbitScript.Run(_launchPos);
				launch();
			}
			else {
				_prevCircPos = circPos;
			}
		}
	}

	public void OnLaunch() {
		if(LaunchAtSpecificCirclePos) {
			_launching = true;
			_prevCircPos = OrbitScript.CirclePosition;
			_launchPos = CirclePosToLaunchAt;

			//adjust target if facing the other direction
			if(FlipLaunchCirclePosToMatchScale != null && FlipLaunchCirclePosToMatchScale.lossyScale.x < 0) {
				// When the reference transform is mirrored, the target moves half a turn: 0.2
				// becomes 0.7 and 0.8 becomes 0.3.
				_launchPos += (_launchPos >= 0.5f ? -1 : 1) * 0.5f;
			}

			//adjust previous pos if needed
			if(Mathf.Abs(_launchPos - _prevCircPos) > 0.5f) {
				_prevCircPos -= 1;
			}
		}
		else {
			launch();
		}
	}

	public void OnLaunchForceImmediate() {
		launch();
	}

	private void launch() {
		_launching = false;
		OrbitScript.Stop();

		// This is the direction from the body to the centre; it is negated below so the velocity
		// points outward.
		Vector2 dirAway = ((Vector2)OrbitScript.OrbitCenter.position - (Vector2)transform.position).normalized;
		Rigidbody.isKinematic = false;
		Rigidbody.velocity = -dirAway * LaunchSpeed;
	}

	void OnReturnToPool() {
		_launching = false;
		Rigidbody.velocity = Vector2.zero;
		Rigidbody.isKinematic = true;
	}
}
