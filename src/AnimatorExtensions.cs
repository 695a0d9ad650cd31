using UnityEngine;

public static class AnimatorExtensions {

	/// <summary>
	/// Puts every parameter back to its default and the animator back in its entry state.
	/// </summary>
	public static void Reset(this Animator self) {
		self.Rebind();
	}
}
