using System;
using System.Collections.Generic;

/// <summary>
/// A level saved in the middle of play: every cell by its unique id, the board values and the
/// obstacle and gem blocker keys collected so far.
/// </summary>
[Serializable]
public class SavedLevelData
{
	[Serializable]
	public class DictCells : SerializableDictionary<int, CellSaveData> { }

	public DictCells Cells = new DictCells();
	public MatchBoardSaveData BoardData = new MatchBoardSaveData();
	public List<string> CollectedOBItems = new List<string>();
	public List<GameData.ItemType> CollectedGemBlockerItems = new List<GameData.ItemType>();
}
