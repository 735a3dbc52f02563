/// <summary>
/// One leaderboard row: ids, name, points, avatar, place, and player or bot flags.
/// </summary>
public struct LeaderboardData
{
    public int UniqueId;
    public string FacebookId;
    public string Name;
    public int Points;
    public int AvatarId;

    public bool IsPlayer;
    public bool IsBot;
    public int Place;
}
