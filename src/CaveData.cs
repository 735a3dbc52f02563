using System;

/// <summary>
/// Progress of a cave area: the deepest dug line (-1 before any) and the lantern glow position.
/// </summary>
[Serializable]
public class CaveData
{
	public bool Completed;
	public int LastBlowingLine = -1;
	public float LanternFaderPositionX;
	public float LanternFaderPositionY;
	public float LanternFaderPositionZ;
}
