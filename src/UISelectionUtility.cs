using UnityEngine;
using UnityEngine.UI;

public static class UISelectionUtility {

	/// <summary>
	/// The active, interactable Selectable other than from that lies furthest along direction from
	/// the origin transform while staying close: each candidate in front of the origin scores its
	/// distance along direction over its squared distance, and the highest wins. A zero direction
	/// or no origin finds nothing and gives null.
	/// </summary>
	public static Selectable FindNextSelectable(Selectable from, Transform origin, Vector3 direction) {
		if (origin == null || direction == Vector3.zero) {
			return null;
		}
		direction = direction.normalized;
		Selectable best = null;
		float bestScore = 0f;
		foreach (Selectable candidate in Selectable.allSelectablesArray) {
			if (candidate == from || !candidate.IsInteractable() || !candidate.isActiveAndEnabled) {
				continue;
			}
			Vector3 offset = candidate.transform.position - origin.position;
			float along = Vector3.Dot(direction, offset);
			if (along <= 0f) {
				continue;
			}
			float score = along / offset.sqrMagnitude;
			if (score > bestScore) {
				bestScore = score;
				best = candidate;
			}
		}
		return best;
	}
}
