/*
 * Places gem keys on the board from map-layer properties, lets them be collected once they sit
 * above an empty slot, and opens matching gem blockers when a collected key is used. OnInit turns
 * each layer's key properties into a placing job, picks candidate chip cells and writes gem chip
 * types into them, raising each area's GemBlockerKeys count. Board values reaching OnSetValue
 * drive collection: a collected key goes into the player's GemBlockerItems, and after delays
 * OnCheckGemBlockers spends keys whose blocker type is present. Update periodically plays
 * falling-arrow effects below uncollected gems, tracked in _cellsWithEffects until a timer or
 * CheckEffects removes them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GemBlockerStrategy : IBoardStrategy {

	private MatchBoard _board;

	/// <summary>
	/// Runs only this strategy's arrow-effect timers and is advanced in Update; unlock animations
	/// go through the board's own action queue instead.
	/// </summary>
	private ZActionWorker _actionWorker;

	private GameObject _unlockedPortalEffectPrefab;
	private float _gemsEffectTimer;
	/// <summary>
	/// Wait before the next arrow-effect pass; it starts at GEMS_EFFECT_DELAY_MAX, so the first
	/// pass comes after 12 seconds, then is redrawn as a whole number from 7 to 11.
	/// </summary>
	private float _gemsEffectTime;
	private int GEMS_EFFECT_DELAY_MIN = 7;
	private int GEMS_EFFECT_DELAY_MAX = 12;

	/// <summary>
	/// Filled and emptied within OnInit, with one job for each map layer that declares at least one
	/// gem key.
	/// </summary>
	private List<ItemPlacingBatchData> _placingJobs;

	/// <summary>
	/// Maps each cell showing an arrow effect to its effect object, so a cell carries at most one
	/// effect and the object can be found again for removal.
	/// </summary>
	private Dictionary<Cell, GameObject> _cellsWithEffects;

	public GemBlockerStrategy() {
		_actionWorker = new ZActionWorker();
		_gemsEffectTimer = 0.0f;
		_gemsEffectTime = GEMS_EFFECT_DELAY_MAX;
		_cellsWithEffects = new Dictionary<Cell, GameObject>();
		_placingJobs = new List<ItemPlacingBatchData>();
	}

	/// <summary>
	/// Detaches the same two handlers OnInit attaches; the events are reached through the type, so
	/// without this call they keep calling this strategy after its board is gone.
	/// </summary>
	public void OnUnInit() {
		EventManager.OnUnlockGemLockersEvent -= OnUnlockGemLockersEvent;
		EventManager.OnTutorialWindowClosedEvent -= OnTutorialWindowClosed;
	}

	public void OnInit(MatchBoard board) {
		EventManager.OnUnlockGemLockersEvent += OnUnlockGemLockersEvent;
		EventManager.OnTutorialWindowClosedEvent += OnTutorialWindowClosed;

		_board = board;
		foreach (X_UniTMX.Layer layer in _board.MapData.Layers) {
			if (layer.Properties != null) {
				if (layer.NameWithoutIndex == "Main" || layer.NameWithoutIndex == "New" || layer.NameWithoutIndex == "HiddenArea") {

					List<string> gemKeys = new List<string>();
					List<BoardPos> gemKeyPositions = new List<BoardPos>();

					foreach (X_UniTMX.Property prop in layer.Properties) {
						// For a property named "putgemblockerkey[3,5]", the raw value plus "_gem"
						// names the item type and the bracketed part gives the fixed board
						// position (3,5).
						if (prop.Name.StartsWith ("putgemblockerkey")) {
							string item = prop.RawValue;
							gemKeys.Add(item);

							if (prop.Name.Contains("[")) {
								int start = prop.Name.IndexOf('[') + 1;
								int end = prop.Name.IndexOf(']');
								string boardPosString = prop.Name.Substring(start, end - start);
								string[] splits = boardPosString.Split(',');
								if (splits.Length == 2) {
									BoardPos bp;
									bp.x = int.Parse(splits[0]);
									bp.y = int.Parse(splits[1]);
									gemKeyPositions.Add(bp);
								}
							} else {
								BoardPos bp;
								bp.x = 0;
								bp.y = 0;
								gemKeyPositions.Add(bp);
							}
						}
					}
					if (gemKeys.Count > 0) {
						ItemPlacingBatchData placingJob = new ItemPlacingBatchData();
						placingJob.AreaIndex = layer.Index;
						// Hidden-area jobs use area index -2, so they only match cells whose
						// AreaIndex is -2.
						if (layer.Name == "HiddenArea") {
							placingJob.AreaIndex = -2;
						}

						for (int i = 0; i < gemKeys.Count; ++i) {
							string item = gemKeys [i];

							PutItemData itemData = new PutItemData();

							GameData.ItemType gemItemType = GameData.GetInventoryItemFromString(item + "_gem");
							if (gemItemType != GameData.ItemType.None) {
								itemData.Item = gemItemType;
								itemData.PredefinedPosition = gemKeyPositions[i];
								placingJob.ItemsList.Add(itemData);
							} else {
								// An unknown name is logged and skipped; its entry in
								// gemKeyPositions stays, so index i still pairs each name with its
								// own position.
								Debug.LogError("GemBlockerStrategy: ItemPlacingBatchData error item name <" + item + ">");
							}
						}

						_placingJobs.Add(placingJob);
					}
				}
			}
		}

		if (_placingJobs.Count > 0) {
			for (int x = 0; x < (int)board.BoardSize.x; ++x) {
				for (int y = 0; y < (int)board.BoardSize.y; ++y) {
					Cell cell = board.GetCell(x, y);

					if (cell.IsChip() ||
						cell.CellType == CellType.CT_Crate
						&& cell.TileType == TileType.TT_Crate) {
						foreach (var placingJob in _placingJobs) {
							// A cell becomes a candidate only if it is in the job's area, holds a
							// chip whose numeric type is below 14, is a normal cell, is not above
							// an empty slot, and has no ice or chain.
							if(placingJob.AreaIndex == cell.AreaIndex
								&& cell.IsChip()
								&& (int)cell.ChipType < 14
								&& cell.CellType == CellType.CT_Normal                
								&& !IsGemCellBottom(cell)
								&& !cell.IsIce()
								&& !cell.IsChain()) {
								placingJob.CellsList.Add(cell);
							}
						}
					}
				}
			}

			foreach (var placingJob in _placingJobs) {
				ProcessPlacementBatch(placingJob);	
			}

			_placingJobs.Clear();
		}
	}

	public void OnUnlockGemLockersEvent(EventData e) {
		string key = (string)e.Data ["key"];
		Cell startCell = (Cell)e.Data ["start_cell"];

		GameData.ItemType itemCollected = GameData.GetInventoryItemFromString(key);

		TryUnlockBlockersWithKey(itemCollected, startCell);
	}

	/// <summary>
	/// Targets every gem-blocker cell of the key's type inside the active area's bounding
	/// rectangle, both bounds inclusive.
	/// </summary>
	private void TryUnlockBlockersWithKey(GameData.ItemType key, Cell startCell) {
		int gemBlocker = GetBlockerForKey(key);
		FieldAreaData fieldAreaData = _board.MatchBoardData.ActiveAreaData;
		List<Cell> unlockTargets = new List<Cell>();
		for (int y = fieldAreaData.BoundRectTL.y; y <= fieldAreaData.BoundRectRB.y; y++) {
			for (int x = fieldAreaData.BoundRectTL.x; x <= fieldAreaData.BoundRectRB.x; x++) {
				Cell cell = _board.GetCell(x, y);
				if (cell != null) {
					if (cell.CellType == CellType.CT_GemBlocker && cell.GemBlockerType == gemBlocker) {
						unlockTargets.Add(cell);
					}
				}
			}
		}

		if (unlockTargets.Count > 0) {
			List<Cell> sortedTargets = new List<Cell>();
			sortedTargets.InsertRange (0, unlockTargets);

			BoardPos startPos = startCell.BoardPos;
			// Sorted by ascending distance, so the blocker nearest startCell blows first.
			sortedTargets.Sort((Cell a, Cell b) => {
				float distA = a.BoardPos.DistanceTo(startPos);
				float distB = b.BoardPos.DistanceTo(startPos);
				if (distA > distB) {
					return 1;
				} else if (distA < distB) {
					return -1;
				}
				return 0;
			});

			// Steps are staggered: with three targets, blows run at 0.1, 0.2 and 0.3 seconds and
			// key chips spawn at 0, 0.08 and 0.16, so each key appears just before its blocker
			// blows.
			float delayBlow = 0.1f;
			float delayKeySpawn = 0.0f;
			ChipType chipType = GetChipTypeFromKey(key);

			for (int i = 0; i < sortedTargets.Count; i++) {
				Cell blocker = sortedTargets [i];
				_board.AddParalelAction (new ExecuteAction (delegate {
					BlowBlocker(blocker);
				}, delayBlow));

				_board.AddParalelAction (new ExecuteAction (delegate {
					SpawnKeyInBlocker(chipType, blocker);
				}, delayKeySpawn));

				delayBlow += 0.1f;
				delayKeySpawn += 0.08f;
			}

			// Clears the player's IsGemsWorks flag half a second after the unlock starts, however
			// many blockers are still animating.
			LeanTween.delayedCall(0.5f, delegate() {
				OnGemsUnlockCompleted();
			});
		}
	}

	/// <summary>
	/// Queues the tile removal at once and a normal refresh of the blocker's area 0.2 seconds
	/// later.
	/// </summary>
	private void BlowBlocker(Cell blocker) {
		ZAction getAction = new GetTileAction (_board, blocker);
		_board.AddParalelAction (new ExecuteAction (delegate {
			_board.SetMustRefresh(blocker.AreaIndex, RefreshType.RT_Normal);
		}, 0.2f));
		_board.AddParalelAction (getAction);
	}

	private void SpawnKeyInBlocker(ChipType chipType, Cell blocker) {
		MatchAnimFabrik.InstantiateChipObject (chipType, blocker.BlockerGameObject);
	}

	private void OnGemsUnlockCompleted() {
		Singleton<GameManager>.Instance.Player.MatchBoardData.IsGemsWorks = false;
	}

	/// <summary>
	/// Spends one candidate per item: a nonzero predefined position picks that cell, mirrored in x
	/// on flipped levels, otherwise a random candidate is taken. The chosen cell leaves the
	/// candidate list, so two random gems never share a cell; items beyond the candidates are only
	/// logged.
	/// </summary>
	private void ProcessPlacementBatch(ItemPlacingBatchData batchData) {

		foreach(PutItemData itemData in batchData.ItemsList) {
			if (batchData.CellsList.Count > 0) {
				Cell cell = null;

				if (itemData.PredefinedPosition != BoardPos.Zero) {
					if (!Singleton<GameManager>.Instance.Player.FlippedLevel) {
						cell = _board.GetCell(itemData.PredefinedPosition);
					} else {
						BoardPos flippedPosition;
						// Mirrors the column: on a map 9 wide, column 2 becomes 9 - 2 - 1 = 6, and
						// the row is kept.
						flippedPosition.x = _board.MapData.Width - itemData.PredefinedPosition.x - 1;
						flippedPosition.y = itemData.PredefinedPosition.y;
						cell = _board.GetCell(flippedPosition);
					}
				} else {
					cell = batchData.CellsList [UnityEngine.Random.Range(0, batchData.CellsList.Count)];
				}
				batchData.CellsList.Remove(cell);

				// The chip value is 17 plus GetGemBlockerChipFromItem's result; the area's
				// GemBlockerKeys count then tracks gems still on the board.
				cell.ChipType = (ChipType)(17 + GetGemBlockerChipFromItem(itemData.Item));
				cell.UpdateChipObject();
				_board.MatchBoardData.AreaData[cell.AreaIndex].GemBlockerKeys += 1;
			} else {
				Debug.Log("ITEMS: cannot place gem - " + itemData.ToString() + ", not enough cells.");
			}
		}
	}

	/// <summary>
	/// True when the cell one row down (y + 1) exists, holds no chip, is disabled and is none of
	/// the listed obstacles. Placement avoids such cells and unforced collection requires them.
	/// </summary>
	bool IsGemCellBottom(Cell cell) {
		Cell bottomCell = _board.GetCell(cell.BoardPos + new BoardPos(0, 1));
		if (bottomCell != null &&
			!bottomCell.IsChip() &&
			!bottomCell.Enabled
			&& bottomCell.TileType != TileType.TT_Crate
			&& bottomCell.TileType != TileType.TT_Dirt
			&& bottomCell.TileType != TileType.TT_TopDirt
			&& bottomCell.CellType != CellType.CT_Fog
			&& bottomCell.CellType != CellType.CT_IronBars
			&& bottomCell.CellType != CellType.CT_SpiderWeb
			&& bottomCell.CellType != CellType.CT_GemBlocker
		    && bottomCell.CellType != CellType.CT_ItemInRock
		) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// IBoardStrategy methods
	/// </summary>
	public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{

	}

	/// <summary>
	/// While the active area still has gem keys, each pass schedules an arrow effect below every
	/// gem in the active rectangle, each delayed a random whole 0 to 4 seconds so they do not start
	/// together.
	/// </summary>
	public void Update(MatchBoard board, float dt) {
		_actionWorker.UpdateActions (dt);

		if (board.MatchBoardData.ActiveAreaData.GemBlockerKeys > 0) {
			_gemsEffectTimer += dt;
			if (_gemsEffectTimer >= _gemsEffectTime) {
				_gemsEffectTime = UnityEngine.Random.Range(GEMS_EFFECT_DELAY_MIN, GEMS_EFFECT_DELAY_MAX);
				_gemsEffectTimer = 0.0f;

				// ActiveRect's x and y are the first column and row, z and w the last, all
				// inclusive.
				for (int y = (int)_board.ActiveRect.y; y <= (int)_board.ActiveRect.w; ++y) {
					for (int x = (int)_board.ActiveRect.x; x <= (int)_board.ActiveRect.z; ++x) {
						Cell gem = _board.GetCell(x, y);
						if (gem != null && gem.IsGemBlockerKey()) {
							_actionWorker.AddParalelAction(new ExecuteAction(delegate
								{
									CreateEffectForGem(gem);
								}, UnityEngine.Random.Range(0, 5)));
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Walks down up to AREA_SIZE.y rows from the gem, marking each cell with an "Arrow_fall"
	/// effect until a missing, border, blocker, gem or already-marked cell stops it; each effect is
	/// removed after 5 seconds. The gem check repeats because the call runs after a delay.
	/// </summary>
	void CreateEffectForGem(Cell gem) {
		if (!gem.IsGemBlockerKey()) {
			return;
		}
	
		for (int i = gem.BoardPos.y + 1; i <= gem.BoardPos.y + MatchConsts.AREA_SIZE.y; ++i) {
			BoardPos bottomPos = gem.BoardPos;
			bottomPos.y = i;

			Cell bottomCell = _board.GetCell(bottomPos);
			if (bottomCell != null && !bottomCell.IsBorder() && !bottomCell.IsBlocker()
				&& !bottomCell.IsGemBlockerKey() && !_cellsWithEffects.ContainsKey(bottomCell)) {

				GameObject go = MatchAnimFabrik.InstantiateBoardEffect("Arrow_fall", bottomCell.gameObject);
					
				_actionWorker.AddParalelAction(new ExecuteAction(delegate
					{
						RemoveCellWithEffect(bottomCell);
					}, 5.0f));

				_cellsWithEffects.Add(bottomCell, go);
			} else {
				break;
			}
		}
	}

	/// <summary>
	/// Speeds the particles up fivefold, destroys the object two seconds later, and drops the entry
	/// at once so the cell can take a new effect.
	/// </summary>
	void RemoveCellWithEffect(Cell cell) {
		if (_cellsWithEffects.ContainsKey(cell)) {
			GameObject go = _cellsWithEffects[cell];

			ParticleSystem part = go.GetComponent<ParticleSystem>();
			ParticleSystem.MainModule main = part.main;
			main.simulationSpeed = 5.0f;

			go = go.transform.GetChild(0).gameObject;
			part = go.GetComponent<ParticleSystem>();

			UnityEngine.Object.Destroy(_cellsWithEffects[cell], 2.0f);	
			_cellsWithEffects.Remove(cell);
		}
	}

	/// <summary>
	/// Removes effects with no gem above them within AREA_SIZE.y rows, clamped at row 0. Cells are
	/// gathered first because removing from the dictionary while enumerating it would throw.
	/// </summary>
	void CheckEffects() {
		List<Cell> cellsToRemove = new List<Cell>();

		foreach(KeyValuePair<Cell, GameObject> entry in _cellsWithEffects) {
			Cell cell = entry.Key;

			int topBoundY = (int)Mathf.Max(cell.BoardPos.y - MatchConsts.AREA_SIZE.y, 0.0f);

			BoardPos topPos = cell.BoardPos;
			bool foundGem = false;

			for (int i = cell.BoardPos.y - 1; i >= topBoundY; --i) {
				topPos.y = i;
				Cell neighbour = _board.GetCell(topPos);
				if (neighbour != null && neighbour.IsGemBlockerKey()) {
					foundGem = true;
				}
			}
			if (!foundGem) {
				cellsToRemove.Add(cell);
			}
		}

		for (int i = 0; i < cellsToRemove.Count; ++i) {
			Cell cell = cellsToRemove[i];
			RemoveCellWithEffect(cell);
		}
	}

	/// <summary>
	/// Collects only when the cell holds a gem key and either sits above an empty slot or
	/// forceCollect is set.
	/// </summary>
	void CollectGemBlockerKey(Cell tc, bool forceCollect = false) {
		if (tc != null && tc.IsGemBlockerKey()) {

			if (IsGemCellBottom(tc) || forceCollect) {

				GameData.ItemType gemItem = GetKeyItemFromCell(tc);

				Vector3 screenPos = _board.ConvertPositionFromLocalToScreenSpace(tc.transform.position);

				EventData data = new EventData("OnItemCollectedShowAnimaion");
				data.Data["x"] = screenPos.x;
				data.Data["y"] = screenPos.y;
				data.Data["item"] = gemItem;
				data.Data["moveup"] = false;
				data.Data["count"] = 1;
			
				// The chip type clears at once, while the chip object update, unlock, key-count
				// decrement and refresh wait two seconds for the collect animation.
				tc.ChipType = ChipType.None;	
				Singleton<GameManager>.Instance.EventManager.CallOnItemCollectedShowAnimaion(data);

				LeanTween.delayedCall(2.0f, delegate() {
					tc.UpdateChipObject();
					tc.Locked = false;
					_board.MatchBoardData.AreaData[tc.AreaIndex].GemBlockerKeys -= 1;
					_board.SetMustRefresh(tc.AreaIndex, RefreshType.RT_Normal);
					_board.UpdateBoardStatistic(false);
					
					CheckEffects();
				});

				LeanTween.delayedCall(Match3MainMenuWindowUIController.COLLECT_ANIMATION_TIME, delegate() {
					StartFlyItemToPanel(gemItem, screenPos, 1);
				});
			}
		}
	}

	/// <summary>
	/// Records the key in GemBlockerItems, credits it as an obstacle item, raises the fly event,
	/// and two seconds later checks whether a blocker can now be opened.
	/// </summary>
	public void StartFlyItemToPanel(GameData.ItemType itemId, Vector3 screenPos, int count) {
		Singleton<GameManager>.Instance.Player.GemBlockerItems.Add(itemId);

		string flyingItemName = GameData.GetStringFromInventoryItem(itemId);
		Singleton<GameManager>.Instance.Player.AddObstacleItem(GameData.GetInventoryItemFromString(flyingItemName));
		
		EventData data = new EventData("OnObstacleItemCollectedEvent");
		data.Data ["x"] = screenPos.x;
		data.Data ["y"] = screenPos.y;
		data.Data ["itemName"] = flyingItemName;
		data.Data ["NoScale"] = true;
		Singleton<GameManager>.Instance.EventManager.CallOnObstacleItemCollectedEvent(data);
		
		LeanTween.delayedCall(2.0f, delegate() {
			OnCheckGemBlockers();
		});
	}

	/// <summary>
	/// Keeps one cell per blocker type, the last found scanning row by row, so each held key is
	/// spent on at most one blocker per check.
	/// </summary>
	public void OnCheckGemBlockers() {

		Dictionary<int, Cell> gemsNewCells = new Dictionary<int, Cell> ();

		FieldAreaData fieldAreaData = _board.MatchBoardData.ActiveAreaData;
		for (int y = fieldAreaData.BoundRectTL.y; y <= fieldAreaData.BoundRectRB.y; y++) {
			for (int x = fieldAreaData.BoundRectTL.x; x <= fieldAreaData.BoundRectRB.x; x++) {
				Cell cell = _board.GetCell(x, y);
				if (cell != null) {
					if (cell.CellType == CellType.CT_GemBlocker) {
						gemsNewCells[cell.GemBlockerType] = cell;
					}
				}
			}
		}

		if (gemsNewCells.Count > 0) {
			foreach (KeyValuePair<int, Cell> entry in gemsNewCells) {
				GameData.ItemType key = GetKeyForBlocker(entry.Value);
				if (Singleton<GameManager>.Instance.Player.GemBlockerItems.Contains(key)) {
					UnlockBlocker(key, entry.Value);
				}
			}
		}
	}

	/// <summary>
	/// Removing the key from GemBlockerItems after raising the event keeps a later check from
	/// spending it twice; one of two sounds plays at even odds, plus a third.
	/// </summary>
	private void UnlockBlocker(GameData.ItemType key, Cell cell) {
		Vector3 screenPos = _board.ConvertPositionFromLocalToScreenSpace(cell.transform.position);

		EventData data_usekey = new EventData("OnGemBlockerKeyUsedEvent");
		data_usekey.Data["itemName"] = GameData.GetStringFromInventoryItem(key);
		data_usekey.Data["position"] = screenPos;
		data_usekey.Data["start_cell"] = cell;
		data_usekey.Data["canvas"] = _board.GetCanvas();
		Singleton<GameManager>.Instance.EventManager.CallOnGemBlockerKeyUsedEvent(data_usekey);
		
		Singleton<GameManager>.Instance.Player.GemBlockerItems.Remove(key);

		if (UnityEngine.Random.Range(0,2) == 0) {
			MusicManager.playSound("obstacle gem goes to obstacle");
		} else {
			MusicManager.playSound("obstacle gem goes to obstacle_2");
		}
		MusicManager.playSound("battle board bomb stuns opponent");
	}

	private GameData.ItemType GetKeyItemFromCell(Cell cell) {
		switch (cell.ChipType) {
			case ChipType.BlueGemBlocker:
				return GameData.ItemType.triangle_gem;
			case ChipType.OrangeGemBlocker:
				return GameData.ItemType.diamond_gem;
			case ChipType.RedGemBlocker:
				return GameData.ItemType.circle_gem;
			case ChipType.GreenGemBlocker:
				return GameData.ItemType.oval_gem;
		}
		return GameData.ItemType.None;
	}

	private ChipType GetChipTypeFromKey(GameData.ItemType key) {
		switch (key) {
			case GameData.ItemType.triangle_gem:
				return ChipType.BlueGemBlocker;
			case GameData.ItemType.diamond_gem:
				return ChipType.OrangeGemBlocker;
			case GameData.ItemType.circle_gem:
				return ChipType.RedGemBlocker;
			case GameData.ItemType.oval_gem:
				return ChipType.GreenGemBlocker;
		}
		// Keys outside the four gem items fall back to BlueGemBlocker.
		return ChipType.BlueGemBlocker;
	}

	/// <summary>
	/// Blocker types 1 to 4 give the four gem items; any other type, or a cell that is not a gem
	/// blocker, gives None.
	/// </summary>
	private GameData.ItemType GetKeyForBlocker(Cell blocker) {
		if (blocker.CellType == CellType.CT_GemBlocker) {
			switch (blocker.GemBlockerType) {
				case 1:
					return GameData.ItemType.triangle_gem;
				case 2:
					return GameData.ItemType.diamond_gem;
				case 3:
					return GameData.ItemType.circle_gem;
				case 4:
					return GameData.ItemType.oval_gem;
			}
		}
		return GameData.ItemType.None;
	}

	/// <summary>
	/// One more than GetGemBlockerChipFromItem for the same key, so a key whose enum value is 49
	/// gives blocker type 2.
	/// </summary>
	private int GetBlockerForKey(GameData.ItemType key) {
		return (int)key - 48 + 1;
	}

	/// <summary>
	/// BVT_CheckGemBlockerKey tries an unforced collection on every active cell, then prunes stale
	/// effects; BVT_CollectGemBlockerKey forces collection at boardPos; BVT_CameraMovedToBoard
	/// rechecks held keys against blockers.
	/// </summary>
	public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos) {
		if (type == BoardValueType.BVT_CheckGemBlockerKey) {

			for (int y = (int)board.ActiveRect.y; y <= (int)board.ActiveRect.w; ++y) {
				for (int x = (int)board.ActiveRect.x; x <= (int)board.ActiveRect.z; ++x) {
					Cell cell = board.GetCell(x, y);
					CollectGemBlockerKey(cell, false);
				}
			}

			CheckEffects();

		} else if (type == BoardValueType.BVT_CollectGemBlockerKey) {
			Cell cell = _board.GetCell(boardPos);	
			CollectGemBlockerKey(cell, forceCollect:true);

		} else if (type == BoardValueType.BVT_CameraMovedToBoard) {
			OnCheckGemBlockers();
		}	
	}
	public void OnLevelComplete(MatchBoard board)
	{

	}

	public static int GetGemBlockerChipFromItem(GameData.ItemType item) {
		return (int)item - 48;
	}

	void OnTutorialWindowClosed(EventData e) {

	}
}
