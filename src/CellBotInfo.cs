/// <summary>
/// Pairs a board position with a chip type and a blocked flag.
/// </summary>
public struct CellBotInfo
{
    public BoardPos BoardPos;
    public ChipType ChipType;
    public bool Blocked;
}
