/// <summary>
/// Drag axis: none, vertical or horizontal, numbered from zero.
/// </summary>
public enum DragType
{
    DT_None,
    DT_Vertical,
    DT_Horizontal
}
