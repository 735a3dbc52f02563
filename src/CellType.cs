/// <summary>
/// Kind of content in a board cell. CT_Embelishment comes last: MiniMap.FormColors reads a colour for every
/// type from CT_Empty through it.
/// </summary>
public enum CellType
{
    CT_Empty,
    CT_Normal,
    CT_Obstacle,
    CT_ResourceVein,
    CT_TreasureChest,
    CT_Border,
    CT_DrawTileAboveCell,
    CT_ItemInRock,
    CT_Crate,
    CT_GemBlocker,
    CT_SecretCaveEntrance,
    CT_IronBars,
    CT_Fog,
    CT_SpiderWeb,
    CT_Embelishment
}
