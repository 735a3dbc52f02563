/// <summary>
/// One effect on an obstacle's art: its prefab name, local position (X, Y; Xf, Yf when flipped) and
/// whether it shows while locked, unlocked or both.
/// </summary>
public struct ObstaclesParticlesData
{
	public string Name;
	public float X;
	public float Y;
	public float Xf;
	public float Yf;
	public bool Locked;
	public bool Unlocked;
}
