/// <summary>
/// Enemy logic levels from Stupid (0) to Hardest (5); None is -1.
/// </summary>
public enum BattleEnemyLogicDifficult
{
    None = -1,
    Stupid,
    Easy,
    Medium,
    Normal,
    Strong,
    Hardest
}
