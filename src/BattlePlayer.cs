/// <summary>
/// Battle side: Player, Enemy or Common, with None explicitly set to zero.
/// </summary>
public enum BattlePlayer
{
    None = 0,
    Player,
    Enemy,
    Common
}
