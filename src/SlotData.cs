using UnityEngine;

/// <summary>
/// One cell of a pipes level.
/// </summary>
[System.Serializable]
public struct SlotData
{
	public Vector2 BoardPos;
	public PipeSlotType SlotType;
	public bool RemoveOnLoad;
	public float Rotation;
}
