/// <summary>
/// Drag direction along an axis: none, forward or back.
/// </summary>
public enum DragDirection
{
    DD_None,
    DD_Forward,
    DD_Back
}
