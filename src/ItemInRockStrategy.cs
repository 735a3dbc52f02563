using System.Collections.Generic;
using UnityEngine;

// Defines the new strategy.
public class ItemInRockStrategy: IBoardStrategy
{
	private List<Cell> _itemsInRock;
	private ZActionWorker _actionWorker;

	public ItemInRockStrategy()
	{
		_itemsInRock = new List<Cell>(); // Список оставшихся рун.
		_actionWorker = new ZActionWorker();
	}
	
	// Деинициализирует стратегию. 
	public void OnUnInit()
	{
		// Здесь ничего не делаем.
	}
	
	// Инициализирует стратегию для заданного поля.
	public void OnInit(MatchBoard board)
	{
		for (int i = 0; i < board.BoardSize.x; i++)
			for (int j = 0; j < board.BoardSize.y; j++)
			{
				Cell cell = board.GetCell(i, j);
				if (cell && cell.CellType == CellType.CT_ItemInRock)
				{
					// Если никогда не сохранялись, или сохранялись, но руна невидима на сохраненном поле - добавляем в список, увеличиваем счетчик рун.
					bool bInvisible = false;
					if (Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
					{
						CellSaveData cellData = Singleton<GameManager>.Instance.Player.SavedLevelData.Cells[cell.GetUniqueId()];
						// A saved cell that is now CT_Normal was collected before saving, so it is
						// neither counted nor ringed again.
						bInvisible = (cellData.CellType == CellType.CT_Normal);
					}
					if (!bInvisible)
					{
						_itemsInRock.Add(cell); // Добавляем в конец списка рун
						board.MatchBoardData.AreaData[cell.AreaIndex].BadgeStatistic.ItemsInStonesTotal++;
					}
				}
			}

		foreach (var rune in _itemsInRock)
		{
			BoardPos boardPos = rune.BoardPos;
			int iRockType = 0;
			// iRockType runs 0..8 in row-major order over the 3×3 ring, so the item cell itself is
			// 4; e.g. x=1, y=-1 gives 2.
			for (int y = -1; y <= 1; y++)
				for (int x = -1; x <= 1; x++)
				{
					MakeRock(board.GetCell(boardPos.x + x, boardPos.y + y), iRockType);
					iRockType++;
				}
		}
		// The board total is set from the list, while the per-area totals above are incremented.
		board.MatchBoardData.BadgeStatistic.ItemsInStonesTotal = _itemsInRock.Count;
  }
	
	// Происходит при завершении хода.
	public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{
		// Ничего не делаем.
	}
	
	// Обновляет данные на поле.
	public void Update(MatchBoard board, float dt)
	{
		_actionWorker.UpdateActions(dt);
	}
	
	// Обрабатывает установку значений на поле.
	public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
	{
		if (type == BoardValueType.BVT_TileGet)
		{ // Клетка взята в руку.
			Cell cell = board.GetCell(boardPos.x, boardPos.y);
			if (cell != null)
			{
			  if (value >= 9f)
			  {
			    CheckRunes(board);  // Удаление рун, открытых пока.
			  }
			}
		}
		else if (type == BoardValueType.BVT_CellBecomeVisibleOnMap)
		{ // На клетке произошло что-то.
			Cell cell = board.GetCell(boardPos.x, boardPos.y);
			if (cell.CellType == CellType.CT_ItemInRock)
			{
				ShowRuneIcon(cell);
			}
		}
		else if (type == BoardValueType.BVT_RevealVeinsOnMap)
		{
			foreach (Cell cell in _itemsInRock)
				ShowRuneIcon(cell);
		}
		else if (type == BoardValueType.BVT_SaveLevel)
		{
			// Ничего не делаем.
		}
		else if (type == BoardValueType.BVT_RestoreLevel)
		{
			// Re-checking after a restore collects items whose rings were already cleared.
			CheckRunes(board);
		}
	}

	// Происходит когда пользователь завершает уровень.
	public void OnLevelComplete(MatchBoard board)
	{
	}
	
  // Спавн камня на клетке.
  private void MakeRock(Cell cell, int iRockType)
	{
		if (cell)
			if (cell.Enabled || cell.CellType == CellType.CT_ItemInRock)
			{
				cell.TileType = TileType.TT_ItemRock;

				string frameName = string.Format("rune_{0}", iRockType);
				GameObject fromObj = MatchAnimFabrik.InstantiateRockItem(frameName, cell.gameObject);
				fromObj.GetComponent<SpriteRenderer>().sortingLayerName = "Tiles";
				cell.TileGameObject = fromObj;
				// Rock sprites start active only for cells in area 0 or below.
				cell.TileGameObject.SetActive(cell.AreaIndex <= 0);

				if (cell.RuneBordersObjects == null) cell.RuneBordersObjects = new List<GameObject>();
				// Frames 0 and 4 get no border sprites.
				if (iRockType != 0 && iRockType != 4)
				{
					frameName = string.Format("runeborder_{0}", iRockType);
					AddRockBorderToCell(cell, frameName);
					frameName = string.Format("runeborder_{0}_1", iRockType);
					if (Singleton<GameManager>.Instance.AtlasFramesCache.ContainsFrame(MatchConsts.CELLS_ATLAS, frameName))
						AddRockBorderToCell(cell, frameName);
				}

				cell.TileGameObject.layer = Consts.SUPER_MAP_LAYER;

				if (cell.RuneBordersObjects != null)
					for (int i = 0; i < cell.RuneBordersObjects.Count; i++)
					{
						cell.RuneBordersObjects[i].layer = Consts.SUPER_MAP_LAYER;
					}
			}
	}

	// Добавляет границу к руне.
	// Args				: borderName -> имя объекта границы.
	//					  cell -> клетка, с которой объект будет создаваться.
	// Return		: ничего.
	private void AddRockBorderToCell(Cell cell, string borderName)
	{
		GameObject borderObj = MatchAnimFabrik.InstantiateRockItem(borderName, cell.gameObject);
		borderObj.GetComponent<SpriteRenderer>().sortingLayerName = "Tiles";
		borderObj.GetComponent<SpriteRenderer>().sortingOrder = 1;
		borderObj.SetActive(cell.AreaIndex <= 0);
		cell.RuneBordersObjects.Add(borderObj);
	}

	// Проверяет 1 ячейку вокруг руны.
	private void CheckRock(MatchBoard board, int id, BoardPos runePos, Cell cell, ref bool result)
	{
		// result is only ever set to true, so any one remaining rock among the eight neighbours
		// keeps the item locked.
		if (cell && cell.TileType == TileType.TT_ItemRock) result = true;
		if (cell != null && cell.TileType == TileType.TT_Normal_2)
		{
			if (cell.RuneBordersObjects != null)
			{
				foreach (GameObject obj in cell.RuneBordersObjects)
					GameObject.Destroy(obj);
				cell.RuneBordersObjects.Clear();
				cell.RuneBordersObjects = null;
			}

			ClearRuneStoneBridge(board, cell.BoardPos, new BoardPos(1, 0));
			ClearRuneStoneBridge(board, cell.BoardPos, new BoardPos(0, 1));
		}
	}

	void ClearRuneStoneBridge(MatchBoard board, BoardPos boardPos, BoardPos offset)
	{
		Cell cell = board.GetCell(boardPos.x + offset.x, boardPos.y + offset.y);
		// The cell one step up and left of the neighbour; if it is an item cell, the neighbour
		// still borders that ring.
		Cell above = cell ? board.GetCell(cell.BoardPos.x - 1, cell.BoardPos.y - 1) : null;
		bool isRune = above && above.CellType == CellType.CT_ItemInRock;
		if (cell != null && cell.RuneBordersObjects != null && cell.RuneBordersObjects.Count > 0 && cell.CellType != CellType.CT_ItemInRock)
		{
			if (!isRune)
			{
				foreach (GameObject obj in cell.RuneBordersObjects)
					GameObject.Destroy(obj);
				cell.RuneBordersObjects.Clear();
				cell.RuneBordersObjects = null;
			}
			else
			{
				int id = cell.RuneBordersObjects.Count - 1;
				// Only one border is hidden: the first for the right neighbour, the last for the
				// one below.
				if (offset == new BoardPos(1, 0)) id = 0;
				cell.RuneBordersObjects[id].SetActive(false);
			}
		}
	}

	// Проверяет, не взяты ли руны в руку если взяты, то разбивает соответствующие камни.
	private void CheckRunes(MatchBoard board)
	{
		foreach(var rune in new List<Cell>(_itemsInRock))
		  if (rune.CellType == CellType.CT_ItemInRock)
			{
			  bool bHasRock = false;
			  BoardPos runePos = rune.BoardPos;
			  int iID = 0;
			  for (int y = -1; y <= 1; y++)
				  for (int x = -1; x <= 1; x++)
					{
					  // The centre is skipped, but iID still advances so it matches iRockType from
					  // OnInit.
					  if (x != 0 || y != 0)
						  CheckRock(board, iID, runePos, board.GetCell(runePos.x + x, runePos.y + y), ref bHasRock);
						iID++;
					}

				if (!bHasRock)
				{
					board.MatchBoardData.BadgeStatistic.ItemsInStonesCollected++;
					board.MatchBoardData.AreaData[rune.AreaIndex].BadgeStatistic.ItemsInStonesCollected++;
					// The loop enumerates a copy of the list, so removing here is safe and every
					// freed item is collected in the same call.
					_itemsInRock.Remove(rune);
					// The lambda captures this rune; the action runs through _actionWorker, which
					// only advances in Update.
					_actionWorker.AddParalelAction(new ExecuteAction(() => RemoveRuneTile(board, rune), 0f));
					rune.ItemInRockGameObject.GetComponent<TileAreaClip>().ShowAll();
					// A collected cell becomes normal; on a saved level that CT_Normal type is
					// what OnInit treats as already collected.
					rune.CellType = CellType.CT_Normal;
					rune.ChipType = ChipType.None;
					rune.Enabled = true;
					continue;
				}
			}
	}

	private void RemoveRuneTile(MatchBoard board, Cell rune)
	{
	  board.AddParalelAction(new GetTileAction(board, rune));
	  board.AddScorePoints(rune, MatchConsts.POINTS_FOR_ITEM_IN_ROCK, false);
	}
	
  // Показывает руну 
  private void ShowRuneIcon(Cell cell)
  {
  }
}
