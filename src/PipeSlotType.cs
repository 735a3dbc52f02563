/// <summary>
/// The order is relied on: types from Line onward can be dragged and randomly turned.
/// </summary>
public enum PipeSlotType
{
	Empty,
	Locked,
	Start,
	End,
	Line,
	Corner,
	Cross,
	Triple
}
