/// <summary>
/// Hide modes: horizontal, vertical or alpha, numbered from zero.
/// </summary>
public enum EHideDirection
{
    Horizontal,
    Vertical,
    Alpha
}
