/*
 * Filled by AddItem. Each item goes into the dictionary by type and into every hiding-place list
 * whose flag it sets, so one type can sit in several lists.
 */
using System.Collections.Generic;

/// <summary>
/// All collectible items by type, plus the lists of items each hiding place can hold.
/// </summary>
public class CollectibleItemsData
{
	public Dictionary<GameData.ItemType, CollectibleItemData> ItemsData = new Dictionary<GameData.ItemType, CollectibleItemData>();
	public List<GameData.ItemType> ItemsInSilverTreasureChest = new List<GameData.ItemType>();
	public List<GameData.ItemType> ItemsInGoldTreasureChest = new List<GameData.ItemType>();
	public List<GameData.ItemType> ItemsInGroundTiles = new List<GameData.ItemType>();
	public List<GameData.ItemType> ItemsInRocks = new List<GameData.ItemType>();
	public List<GameData.ItemType> ItemsInCrates = new List<GameData.ItemType>();

	public void AddItem(CollectibleItemData item)
	{
		// A repeated type replaces the dictionary entry, but the lists only grow. The type then
		// appears twice and stays in lists that the new entry no longer flags.
		ItemsData[item.ItemType] = item;
		if (item.InSilverTreasureChests) ItemsInSilverTreasureChest.Add(item.ItemType);
		if (item.InGoldTreasureChests) ItemsInGoldTreasureChest.Add(item.ItemType);
		if (item.InGroundTiles) ItemsInGroundTiles.Add(item.ItemType);
		if (item.InRocks) ItemsInRocks.Add(item.ItemType);
		if (item.InCrates) ItemsInCrates.Add(item.ItemType);
	}
}
