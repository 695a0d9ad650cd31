/*
 * Integer rectangle stored as origin plus size, with inclusive min edges and exclusive max edges
 * (X + Width, Y + Height), so Contains and Overlaps treat it as half-open.
 */
using UnityEngine;

[System.Serializable]
public struct IntegerBounds {
	public int X;
	public int Y;
	public int Width;
	public int Height;

	/// <summary>
	/// Integer division: X 2 and Width 5 give a center of 4.
	/// </summary>
	public int CenterX { get { return X + (Width / 2); } }
	public int CenterY { get { return Y + (Height / 2); } }

	public int MinX { get { return X; } set { X = value; } }
	public int MinY { get { return Y; } set { Y = value; } }
	public int MaxX { get { return X + Width; } set { Width = value - X; } }
	public int MaxY { get { return Y + Height; } set { Height = value - Y; } }

	public IntegerBounds(int x, int y, int width, int height) {
		X = x;
		Y = y;
		Width = width;
		Height = height;
	}

	/// <summary>
	/// Takes inclusive maxima and adds one: min 2 and max 5 give Width 4, so MaxX is 6, Contains(5,
	/// y) is true and Contains(6, y) is false.
	/// </summary>
	public static IntegerBounds ConstructFromMinMax(int minX, int minY, int maxX, int maxY) {
		return new IntegerBounds(minX, minY, maxX - minX + 1, maxY - minY + 1);
	}

	public bool Contains(int x, int y) {
		return x >= MinX && x < MaxX && y >= MinY && y < MaxY;
	}

	public bool Overlaps(IntegerBounds other) {
		int x1 = other.MinX;
		int y1 = other.MinY;
		int x2 = other.MaxX;
		int y2 = other.MaxY;

		// Per axis, the ranges intersect when an edge of either lies inside the other; edges that
		// only touch do not count, so [0,4) and [4,8) give false.
		return ((x1 >= MinX && x1 < MaxX) || (x2 > MinX && x2 <= MaxX) || (MinX >= x1 && MinX < x2) || (MaxX > x1 && MaxX <= x2)) &&
					 ((y1 >= MinY && y1 < MaxY) || (y2 > MinY && y2 <= MaxY) || (MinY >= y1 && MinY < y2) || (MaxY > y1 && MaxY <= y2));
	}
}
