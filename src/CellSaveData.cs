using System;

/// <summary>
/// Snapshot of one cell in a saved level (Cell.Save/Load).
/// </summary>
[Serializable]
public class CellSaveData
{
	public bool Visible;
	public CellType CellType;
	public int Obstacleid;
	public int AreaIndex;
	public ChipType ChipType;
	public int Chain;
	public int Ice;
	public TileType TileType;
	public GameData.ItemType HiddenItem;
	public bool ContainsUnderBlockerTile;
	public TileType UnderBlockerTileType;
	public bool Locked;
	public bool Enabled;
	public bool ContainsObstacleArt;
	public BoardPos BoardPos;
}
