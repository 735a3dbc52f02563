/*
 * Serializable shop offer record: item type, amount, tab, cost and currency, wood, stone and a
 * best-deal flag.
 */
using UnityEngine;

[System.Serializable]
public class ShopItemData : object {
	public GameData.ShopItemType Id;
	public int Amount;
	public int Tab;
	public float Cost;
	public string CostType;
	public bool BestDeal;

	public int Wood;

	public int Stone;

	public ShopItemData ()
	{
		BestDeal = false;
	}

}
