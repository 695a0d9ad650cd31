using UnityEngine;

public static class VectorExtensions {

	/// <summary>
	/// Moves current toward target by at most maxDelta. Note the argument order, which differs from
	/// MathExtensions.Approach.
	/// </summary>
	public static Vector2 Approach(Vector2 current, float maxDelta, Vector2 target) {
		return Vector2.MoveTowards(current, target, maxDelta);
	}

	/// <summary>
	/// Rotates the vector clockwise by degrees; a negative angle turns it counterclockwise.
	/// </summary>
	public static Vector2 VectorAtAngle(this Vector2 self, float degrees) {
		float rad = degrees * Mathf.Deg2Rad;
		float cos = Mathf.Cos(rad);
		float sin = Mathf.Sin(rad);
		return new Vector2(self.x * cos + self.y * sin, self.y * cos - self.x * sin);
	}

	/// <summary>
	/// Eases each axis from start toward target with the (t, b, c, d) easing function.
	/// </summary>
	public static Vector2 EaseTowards(this Vector2 start, Vector2 target, float t, float duration, Easing.EasingDelegate easing) {
		return new Vector2(easing(t, start.x, target.x - start.x, duration), easing(t, start.y, target.y - start.y, duration));
	}

	/// <summary>
	/// A random float between range.x and range.y, both inclusive.
	/// </summary>
	public static float RandomValue(this Vector2 range) {
		return Random.Range(range.x, range.y);
	}

	public static Vector2 xy(this Vector3 self) {
		return new Vector2(self.x, self.y);
	}
}
