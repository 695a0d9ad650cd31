using UnityEngine;

/// <summary>
/// Approach steps a value toward a target by at most maxDelta and never overshoots it.
/// </summary>
public static class MathExtensions {

	public static float Approach(this float current, float target, float maxDelta) {
		return current < target ? Mathf.Min(current + maxDelta, target) : Mathf.Max(current - maxDelta, target);
	}

	public static int Approach(this int current, int target, int maxDelta) {
		return current < target ? Mathf.Min(current + maxDelta, target) : Mathf.Max(current - maxDelta, target);
	}

	/// <summary>
	/// Compares before subtracting, so stepping down past zero cannot wrap around.
	/// </summary>
	public static uint Approach(this uint current, uint target, uint maxDelta) {
		if (current < target) {
			return target - current > maxDelta ? current + maxDelta : target;
		}
		return current - target > maxDelta ? current - maxDelta : target;
	}
}
