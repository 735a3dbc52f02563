/// <summary>
/// Orientation of a blow line: Horizontal (0) or Vertical (1).
/// </summary>
public enum BlowLineType
{
    Horizontal,
    Vertical
}
