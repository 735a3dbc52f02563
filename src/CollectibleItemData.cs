/// <summary>
/// One entry of Data/ItemsData: where the item can be hidden and what it sells for.
/// </summary>
public class CollectibleItemData
{
	public GameData.ItemType ItemType;
	public bool InSilverTreasureChests;
	public bool InGoldTreasureChests;
	public bool InGroundTiles;
	public bool InRocks;
	public bool InCrates;
	public int Cost;
	public bool IsCanSell;
}
