/*
 * Copies board state into the player's SavedLevelData on BVT_SaveLevel and writes it back on
 * BVT_RestoreLevel. Saving stores each cell under its unique id, copies counters and area data,
 * and lists opened chests, vein capacities and unlocked obstacles. Restoring loads cells, trims
 * rune stone borders, resets area side data and checks whether all level tiles are collected. UI
 * steps run 0.1 s later through the private ZActionWorker, which only advances while Update is
 * called.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaveLoadStrategy : IBoardStrategy
{
	MatchBoard _board;

	ZActionWorker _worker;

	/// <summary>
	/// Set during restore and read by UpdateUI to decide on the goal popup.
	/// </summary>
	bool _allTilesCollected;

	public SaveLoadStrategy ()
	{
		_worker = new ZActionWorker();
		_allTilesCollected = false;
	}

	public void OnUnInit()
	{

	}

	public void OnInit (MatchBoard board)
	{
		_board = board;
	}

	public void OnMatch (MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{

	}

	public void Update (MatchBoard board, float dt)
	{
		_worker.UpdateActions(dt);
	}

	public void OnSetValue (MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
	{
		if (type == BoardValueType.BVT_SaveLevel) {

			SavedLevelData savedData = Singleton<GameManager>.Instance.Player.SavedLevelData;


			//save cells state
			for (int i = 0; i < _board.BoardSize.x; ++i) {
				for (int j = 0; j < _board.BoardSize.y; ++j) {
					Cell cell = board.GetCell(i, j);
					if(cell != null)
					{
						// Entries are keyed by the cell's unique id, created on first save and
						// reused afterwards; positions without a cell get no entry.
						int key = cell.GetUniqueId();
						if(!savedData.Cells.ContainsKey(key))
						{
							savedData.Cells.Add(key, new CellSaveData());
						} 
						
						cell.Save(savedData.Cells[key]);

					}
				}
			}

			//save board values

			MatchBoardSaveData boardData = savedData.BoardData;
			boardData.Scores = board.MatchBoardData.Scores;
			boardData.MoveCount = board.MatchBoardData.MoveCount;
			boardData.ExtraMoveCount = board.MatchBoardData.ExtraMoveCount;
			boardData.MovesUsed = board.MatchBoardData.MovesUsed;
			boardData.MovesUsedCave = board.MatchBoardData.MovesUsedCave;
			boardData.MovesUsedBattle = board.MatchBoardData.MovesUsedBattle;
			boardData.ActiveArea = board.MatchBoardData.ActiveArea;
			boardData.GoldTreasureChestKeysAvailable = board.MatchBoardData.GoldTreasureChestKeysAvailable;
			boardData.SilverTreasureChestKeysAvailable = board.MatchBoardData.SilverTreasureChestKeysAvailable;
			boardData.BadgeStatistic = board.MatchBoardData.BadgeStatistic;
			boardData.Match3 = board.MatchBoardData.Match3;
			boardData.Match4 = board.MatchBoardData.Match4;
			boardData.Match5 = board.MatchBoardData.Match5;
			boardData.Match6 = board.MatchBoardData.Match6;
			boardData.Match7 = board.MatchBoardData.Match7;
			boardData.FewestMoves = board.MatchBoardData.FewestMoves;
			boardData.CollectedResources = board.MatchBoardData.CollectedResources;
			boardData.AreaData = board.MatchBoardData.AreaData;
			boardData.ActiveAreaIndex = board.MatchBoardData.ActiveArea;
			boardData.SequenceData = board.MatchBoardData.SequenceData;
			boardData.CaveWasVisited = board.MatchBoardData.CaveWasVisited;
			boardData.BattleWasVisited = board.MatchBoardData.BattleWasVisited;

			foreach (var it in board.MatchBoardData.TreasureChestsData) {
				if(it.IsOpened)
				{
					boardData.OpenedTreasureChests.Add(it.Id);
				}
			}

			// Every vein is written with its capacity, empty or not; ResourceVeinStrategy.OnInit
			// reads these back by id.
			foreach (var it in board.MatchBoardData.ResourceVeinsData) {
				ResourceVeinSaveData save = new ResourceVeinSaveData();
				save.Id = it.Id;
				save.Capacity = it.Capacity;
				boardData.OpenedResourceVeins.Add(save);
			}

			foreach (var it in board.MatchBoardData.ObstaclesData) {
				if(it.Value.Unlocked)
				{
					boardData.OpenedObstacles.Add(it.Value.Id);
				}
			}

			// Sends Save = true; the matching Load event is sent from UpdateUI.
			EventData obstaclesSaveData = new EventData ("OnObstacleItemSaveLoadEvent");
			obstaclesSaveData.Data ["Save"] = true;
			Singleton<GameManager>.Instance.EventManager.CallOnObstacleItemSaveLoadEvent (obstaclesSaveData);

		} else if (type == BoardValueType.BVT_RestoreLevel) {

			_board.MatchBoardData.RestoreLevelFromSavedState = true;

			SavedLevelData savedData = Singleton<GameManager>.Instance.Player.SavedLevelData;
			
			
			//load cells state
			for (int i = 0; i < _board.BoardSize.x; ++i) {
				for (int j = 0; j < _board.BoardSize.y; ++j) {
					Cell cell = board.GetCell(i, j);
					if(cell != null)
					{
						int key = cell.GetUniqueId();
						// A cell with no saved entry gets an empty one, so Load always receives a
						// record.
						if(!savedData.Cells.ContainsKey(key))
						{
							savedData.Cells.Add(key, new CellSaveData());
						} 

						// When Load returns true, rune borders on the right and lower neighbours
						// are checked.
						if(cell.Load(savedData.Cells[key]))
						{
							ClearRuneStoneBridge(board, cell.BoardPos, new BoardPos(1, 0));
							ClearRuneStoneBridge(board, cell.BoardPos, new BoardPos(0, 1));
						}

					}
				}
			}

			//load board values
			
			MatchBoardSaveData boardData = savedData.BoardData;
			board.MatchBoardData.Scores = boardData.Scores;
			board.MatchBoardData.MoveCount = boardData.MoveCount;
			board.MatchBoardData.ExtraMoveCount = boardData.ExtraMoveCount;
			board.MatchBoardData.MovesUsed = boardData.MovesUsed;
			board.MatchBoardData.MovesUsedCave = boardData.MovesUsedCave;
			board.MatchBoardData.MovesUsedBattle = boardData.MovesUsedBattle;
			// ActiveArea is assigned again below from ActiveAreaIndex, and that later value is
			// kept.
			board.MatchBoardData.ActiveArea = boardData.ActiveArea;
			board.MatchBoardData.GoldTreasureChestKeysAvailable = boardData.GoldTreasureChestKeysAvailable;
			board.MatchBoardData.SilverTreasureChestKeysAvailable = boardData.SilverTreasureChestKeysAvailable;
			board.MatchBoardData.BadgeStatistic = boardData.BadgeStatistic;
			board.MatchBoardData.Match3 = boardData.Match3;
			board.MatchBoardData.Match4 = boardData.Match4;
			board.MatchBoardData.Match5 = boardData.Match5;
			board.MatchBoardData.Match6 = boardData.Match6;
			board.MatchBoardData.Match7 = boardData.Match7;
			board.MatchBoardData.FewestMoves = boardData.FewestMoves;
			board.MatchBoardData.CollectedResources = boardData.CollectedResources;
			board.MatchBoardData.AreaData = boardData.AreaData;
			board.MatchBoardData.ActiveArea = boardData.ActiveAreaIndex;
			board.MatchBoardData.SequenceData = boardData.SequenceData;
			board.MatchBoardData.CaveWasVisited = boardData.CaveWasVisited;
			board.MatchBoardData.BattleWasVisited = boardData.BattleWasVisited;

			// Non-cave areas drop cave data; non-battle areas drop battle data unless that battle
			// is finished.
			foreach (var it in board.MatchBoardData.AreaData) {
				if(it.Value.BoardType != BoardType.Cave)
				{
					it.Value.CaveData = null;
				}

				if(it.Value.BoardType != BoardType.Battle)
				{
					if(it.Value.BattleData != null && it.Value.BattleData.Finished == false)
						it.Value.BattleData = null;
				}
			}
			//check if all tiles were collected
			_allTilesCollected = true;
			// Tiles count as collected only when no saved area's badge statistic contains a level
			// tile; with no areas the flag stays true.
			foreach (var it in boardData.AreaData) {
				FieldAreaData data = it.Value;
				if(data.BadgeStatistic.ContainsLevelTile())
				{
					_allTilesCollected = false;
				}
			}
			
			if (_allTilesCollected) {
				_board.BoardState = GameBoardState.GBS_LevelTilesCleared;
			}

			_board.MoveCameraToArea (board.MatchBoardData.ActiveArea, false);
			//intermediar action to have the path set from MoveCameraToArea
			_worker.AddParalelAction(new ExecuteAction(()=>
			{
				UpdateUI();
			},0.1f));



		}
	}

	/// <summary>
	/// Checks the neighbour at boardPos + offset and the cell one up and one left of it: boardPos +
	/// (0,-1) for offset (1,0), boardPos + (-1,0) for (0,1). If the neighbour has rune borders and
	/// is not CT_ItemInRock, all borders are destroyed when that diagonal cell is not
	/// CT_ItemInRock; otherwise one is hidden.
	/// </summary>
	private void ClearRuneStoneBridge(MatchBoard board, BoardPos boardPos, BoardPos offset)
	{
		Cell cellToClear = board.GetCell(boardPos.x + offset.x, boardPos.y + offset.y);
		Cell runeStone = cellToClear != null ? board.GetCell(cellToClear.BoardPos.x - 1, cellToClear.BoardPos.y - 1) : null;
        bool containsRune = runeStone && runeStone.CellType == CellType.CT_ItemInRock;

        if (cellToClear != null && cellToClear.RuneBordersObjects != null && cellToClear.RuneBordersObjects.Count > 0 && cellToClear.CellType != CellType.CT_ItemInRock)
        {
            if (!containsRune)
            {
				foreach (GameObject go in cellToClear.RuneBordersObjects) {
					Object.Destroy(go);
				}
				cellToClear.RuneBordersObjects.Clear();
				cellToClear.RuneBordersObjects = null;
            }
            else
            {
                // Index 0 is hidden for the right-hand neighbour, the last index for the lower
                // one.
                int indexToDisable = cellToClear.RuneBordersObjects.Count - 1;
                if (offset == new BoardPos(1, 0))
                {
                    indexToDisable = 0;
                }

                cellToClear.RuneBordersObjects[indexToDisable].SetActive(false);
            }
        }
	}

	/// <summary>
	/// Runs from the worker after the camera move; the saved level is cleared only after the Load
	/// event is sent.
	/// </summary>
	private void UpdateUI()
	{


			if(_allTilesCollected)
			{
				EventData data = new EventData("OnShowGoalAchievedPopup");
				data.Data["ShowButtonWothoutAnim"] = true;
				Singleton<GameManager>.Instance.EventManager.CallOnShowGoalAchievedPopup (data);
			}
			
			EventData obstaclesLoadData = new EventData ("OnObstacleItemSaveLoadEvent");
			obstaclesLoadData.Data ["Load"] = true;
			Singleton<GameManager>.Instance.EventManager.CallOnObstacleItemSaveLoadEvent (obstaclesLoadData);

			Singleton<GameManager>.Instance.Settings.User.ClearSavedLevel ();

	}
	
	public void OnLevelComplete (MatchBoard board)
	{

	}
}
