/// <summary>
/// Board kinds; None comes last with value 5, not zero.
/// </summary>
public enum BoardType
{
    Normal,
    Challenge,
    Cave,
    Battle,
    Castle,
    None
}
