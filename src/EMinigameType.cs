/// <summary>
/// Minigame kinds start at Pipes (0); None is -1 and Last ends the list.
/// </summary>
public enum EMinigameType
{
    None = -1,
    Pipes,
    Difference,
    Gears,
    InvisiblePainting,
    Symbols,
    PotionMixing,
    Spellcasting,
    Last
}
