using System;

/// <summary>
/// The player's record of one level, saved with the profile.
/// </summary>
[Serializable]
public class LevelProgress
{
	public int Id;
	public bool Opened;
	public bool Completed;
	public bool Badge;
	public int Stars;
	public int MaxPoints;
}
