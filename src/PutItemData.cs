/// <summary>
/// An item to hide on the board; PredefinedPosition stays BoardPos.Zero for "any free cell".
/// </summary>
public class PutItemData
{
	public GameData.ItemType Item;
	public BoardPos PredefinedPosition = BoardPos.Zero;

	public override string ToString()
	{
		return Item + " " + PredefinedPosition;
	}
}
