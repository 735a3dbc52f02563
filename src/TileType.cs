/// <summary>
/// The order is relied on: None..Normal_2 are walkable floors, (None, Chain) is what a line blast
/// reaches, (CoinTile, CloudTile) what a bonus clears, LevelTile and above count as not cleared,
/// Normal_1..Normal_Red index the minimap tile sprites and GetTileAction's effects count from Bottom.
/// </summary>
public enum TileType
{
	TT_None,
	TT_Bottom,
	TT_Normal_0,
	TT_Normal_1,
	TT_Normal_2,
	TT_Chain,
	TT_CoinTile,
	TT_LevelTile,
	TT_Ground,
	TT_ItemRock,
	TT_Grass,
	TT_Sand,
	TT_CloudTile,
	TT_Normal_Red,
	TT_Crate,
	TT_Dirt,
	TT_TopDirt,
	TT_GemBlocker,
	TT_IronBars
}
