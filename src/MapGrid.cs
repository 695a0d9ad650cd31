using UnityEngine;

/**
 * Maintains a 2D grid of positional information for the world.
 * This is a general utility class, and can be accessed from many places.
 */
public class MapGrid {
	private int _width, _height;
	public int Width { get { return _width; } }
	public int Height { get { return _height; } }

	/// <summary>
	/// World units per cell: cell (3, 2) sits at world (60, 40).
	/// </summary>
	public int GridSpaceSize = 20;
	public int SnapX = 32, SnapY = 17;

	public MapGrid(int width, int height) {
		_width = width;
		_height = height;
	}

	public Vector2 GridToWorld(int gridX, int gridY) {
		return new Vector2 (gridX, gridY) * GridSpaceSize;
	}

	public IntegerVector WorldToGrid(Vector2 pos) {
		// Rounds to the nearest cell, then clamps into the grid. World (29, 31) becomes (1.45,
		// 1.55), which gives cell (1, 2).
		return ClampPos(pos / GridSpaceSize);
	}

	//Snaps '-pos.x,-pos.y' to positions that align with the top left corner of the map
	public IntegerVector SnapPos(IntegerVector pos) {
		// Rounds to the nearest multiple, with ties going down. With SnapX 32, 50 becomes 64 and
		// 48 becomes 32. A negative remainder never exceeds half, so negative values always move
		// toward zero.
		int modX = pos.X % SnapX;
		int modY = pos.Y % SnapY;
		if (modX > SnapX / 2) {
			pos.X += SnapX - modX;
		} else {
			pos.X -= modX;
		}
		if (modY > SnapY / 2) {
			pos.Y += SnapY - modY;
		} else {
			pos.Y -= modY;
		}
		return pos;
	}

	public IntegerVector ClampPos(IntegerVector pos) {
		pos.X = Mathf.Clamp(pos.X, 0, Width - 1);
		pos.Y = Mathf.Clamp(pos.Y, 0, Height - 1);
		return pos;
	}

	/// <summary>
	/// Moves wrap at the grid edges: MoveLeft(0) gives Width - 1.
	/// </summary>
	public int MoveLeft(int x) {
		return (x <= 0) ? _width - 1 : x - 1;
	}
	public int MoveRight(int x) {
		return (x >= _width - 1) ? 0 : x + 1;
	}
	public int MoveDown(int y) {
		return (y <= 0) ? _height - 1 : y - 1;
	}
	public int MoveUp(int y) {
		return (y >= _height - 1) ? 0 : y + 1;
	}
}
