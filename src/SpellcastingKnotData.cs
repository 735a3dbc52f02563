/*
 * Serializable knot record holding an id, a position and a scale.
 */
using UnityEngine;

[System.Serializable]
public struct SpellcastingKnotData
{
	public int Id;
	public Vector3 Pos;
	public float Scale;
}
