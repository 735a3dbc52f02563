using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A knot of a symbols level; LinkedKnots holds the ids of the knots it joins.
/// </summary>
[System.Serializable]
public struct SymbolsKnotData
{
	public int Id;
	public Vector3 Pos;
	public List<int> LinkedKnots;
}
