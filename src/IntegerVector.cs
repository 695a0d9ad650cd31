/*
 * Integer 2D point with component-wise arithmetic and value equality that converts implicitly to
 * and from Unity's Vector2. Conversion from Vector2 rounds each component, so a round trip drops
 * fractions.
 */
using UnityEngine;

[System.Serializable]
public struct IntegerVector {
	public int X;
	public int Y;

	public IntegerVector(int x = 0, int y = 0) {
		X = x;
		Y = y;
	}

	public IntegerVector(Vector2 v) {
		// Mathf.RoundToInt sends halves to the even integer, so 2.5 becomes 2 and 3.5 becomes 4.
		X = Mathf.RoundToInt(v.x);
		Y = Mathf.RoundToInt(v.y);
	}

	public static IntegerVector Zero { get { return new IntegerVector(0, 0); } }

	//Operator overloading

	public static IntegerVector operator +(IntegerVector v1, IntegerVector v2) {
		return new IntegerVector(v1.X + v2.X, v1.Y + v2.Y);
	}

	public static IntegerVector operator -(IntegerVector v1, IntegerVector v2) {
		return new IntegerVector(v1.X - v2.X, v1.Y - v2.Y);
	}

	public static IntegerVector operator *(IntegerVector v, int i) {
		return new IntegerVector(v.X * i, v.Y * i);
	}

	public static IntegerVector operator /(IntegerVector v, int i) {
		// Integer division truncates toward zero per component: (-3, 5) / 2 gives (-1, 2); a
		// divisor of zero throws.
		return new IntegerVector(v.X / i, v.Y / i);
	}

	//Conversion

	public static implicit operator Vector2(IntegerVector v) {
		return new Vector2(v.X, v.Y);
	}

	/// <summary>
	/// Implicit yet lossy: assigning a Vector2 of (1.6, -0.4) gives (2, 0).
	/// </summary>
	public static implicit operator IntegerVector(Vector2 v) {
		return new IntegerVector(v);
	}

	//Equality

	public static bool operator ==(IntegerVector v1, IntegerVector v2) {
		return v1.X == v2.X && v1.Y == v2.Y;
	}

	public static bool operator !=(IntegerVector v1, IntegerVector v2) {
		return !(v1 == v2);
	}

	public override bool Equals (object obj)
	{
		if (obj is IntegerVector) {
			return this == (IntegerVector)obj;
		}
		return base.Equals (obj);
	}

	public override int GetHashCode()
	{
		return base.GetHashCode ();
	}
}
