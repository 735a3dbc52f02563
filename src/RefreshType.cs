/// <summary>
/// Why the board must refresh: RT_Humman is a refresh caused by the player's own move.
/// </summary>
public enum RefreshType
{
	RT_None,
	RT_Normal,
	RT_Humman
}
