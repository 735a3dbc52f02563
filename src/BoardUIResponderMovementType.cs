/// <summary>
/// Axis of board UI responder movement: horizontal (0) or vertical (1).
/// </summary>
public enum BoardUIResponderMovementType
{
    HorizontalMovement,
    VerticalMovement
}
