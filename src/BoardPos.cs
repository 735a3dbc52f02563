/*
 * Cell coordinates as a value type, with component-wise arithmetic, equality on both fields,
 * straight-line distance and a position scaled by the cell size.
 */
using System;
using UnityEngine;

/// <summary>
/// A cell position on the board: x is the column, y the row (rows grow downward).
/// </summary>
[Serializable]
public struct BoardPos
{
	public int x;
	public int y;

	public static BoardPos Zero = new BoardPos(0, 0);

	public BoardPos(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public float DistanceTo(BoardPos pos)
	{
		// Euclidean distance, not a count of steps: (0,0) to (3,4) gives 5.
		return Mathf.Sqrt((pos.x - x) * (pos.x - x) + (pos.y - y) * (pos.y - y));
	}

	public Vector3 ToVector3ScreenPos()
	{
		return new Vector3(x * MatchConsts.CELL_SIZE.x, y * MatchConsts.CELL_SIZE.y, 0);
	}

	public static BoardPos operator +(BoardPos a, BoardPos b) { return new BoardPos(a.x + b.x, a.y + b.y); }
	public static BoardPos operator -(BoardPos a, BoardPos b) { return new BoardPos(a.x - b.x, a.y - b.y); }
	public static BoardPos operator *(BoardPos a, int k) { return new BoardPos(a.x * k, a.y * k); }
	/// <summary>
	/// Integer division truncates toward zero: (-3, 5) / 2 is (-1, 2).
	/// </summary>
	public static BoardPos operator /(BoardPos a, int k) { return new BoardPos(a.x / k, a.y / k); }
	public static bool operator ==(BoardPos a, BoardPos b) { return a.x == b.x && a.y == b.y; }
	public static bool operator !=(BoardPos a, BoardPos b) { return !(a == b); }

	public override bool Equals(object obj)
	{
		return obj is BoardPos && this == (BoardPos)obj;
	}

	public override int GetHashCode()
	{
		// * binds before ^, so (1, 2) hashes to 397 ^ 2 = 399. Equal positions give equal hashes,
		// as Equals needs.
		return x * 397 ^ y;
	}

	public override string ToString()
	{
		return "(" + x + ", " + y + ")";
	}
}
