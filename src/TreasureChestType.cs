/// <summary>
/// Two chest kinds, silver and gold, each marked with the TCT_ prefix.
/// </summary>
public enum TreasureChestType
{
	TCT_ItemSilver,
	TCT_ItemGold
}
