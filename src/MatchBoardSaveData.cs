using System;
using System.Collections.Generic;

/// <summary>
/// The board values of a saved level (SaveLoadStrategy) and the state of its chests, veins,
/// obstacles, portals and cave entrances.
/// </summary>
[Serializable]
public class MatchBoardSaveData
{
	/// <summary>
	/// Closed subclasses give the fields concrete types that both savers can write.
	/// </summary>
	[Serializable]
	public class DictEntrancesStates : SerializableDictionary<int, SecretCaveEntranceData.SecretCaveEntranceDataState> { }

	[Serializable]
	public class DictPortalsData : SerializableDictionary<int, int> { }

	public ScoresData Scores;
	public int MoveCount;
	public int ExtraMoveCount;
	public int MovesUsed;
	public int MovesUsedCave;
	public int MovesUsedBattle;
	public int ActiveArea;
	public int ActiveAreaIndex;
	public int GoldTreasureChestKeysAvailable;
	public int SilverTreasureChestKeysAvailable;
	public BadgeStatistic BadgeStatistic;
	public int Match3;
	public int Match4;
	public int Match5;
	public int Match6;
	public int Match7;
	public int FewestMoves;
	public MatchLevelData.DictCollectedResources CollectedResources;
	public MatchLevelData.DictAreaData AreaData;
	public SequenceData SequenceData;
	public bool CaveWasVisited;
	public bool BattleWasVisited;
	public int ActiveCaveIndex;
	/// <summary>
	/// The collections start empty, so a new save writes empty lists rather than nulls.
	/// </summary>
	public List<int> OpenedTreasureChests = new List<int>();
	public List<ResourceVeinSaveData> OpenedResourceVeins = new List<ResourceVeinSaveData>();
	public List<int> OpenedObstacles = new List<int>();
	/// <summary>
	/// Keyed by int, through SerializableDictionary so the XML save can hold it.
	/// </summary>
	public DictEntrancesStates EntrancesStates = new DictEntrancesStates();
	public DictPortalsData PortalsData = new DictPortalsData();
}
