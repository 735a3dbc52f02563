/// <summary>
/// Kind of content in a board cell.
/// </summary>
public enum CellType
{
    CT_Empty,
    CT_Normal,
    CT_Obstacle,
    CT_ResourceVein,
    CT_TreasureChest,
    CT_Border,
    CT_Embelishment,
    CT_DrawTileAboveCell,
    CT_ItemInRock,
    CT_Crate,
    CT_GemBlocker,
    CT_SecretCaveEntrance,
    CT_IronBars,
    CT_Fog,
    CT_SpiderWeb
}
