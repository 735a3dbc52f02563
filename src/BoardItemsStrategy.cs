/*
 * Places hidden collectible items into board cells when a level starts, and pays them out with
 * their on-screen effects when those cells are cleared. OnInit places items in a fixed order: item
 * batches declared in map layer properties first, then treasure chest, rock, ground and crate
 * cells. One shared needed-items dictionary and the _tempAddedItems tally carry across these
 * steps, so earlier steps use up needed items and item types before later ones run. At play time,
 * OnSetValue starts the CollectItem coroutine, then CollectItemOnScreen runs the show animation,
 * and StartFlyItemToPanel sends each item to the inventory, obstacle or power-up path. OnInit
 * subscribes two EventManager handlers and OnUnInit removes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BoardItemsStrategy : IBoardStrategy
{
    public const float MINIMUM_HEIGHT_TO_FLY_ITEM = 140f;

    /// <summary>
    /// Batches built from "putitem" layer properties in OnInit; each one is filled with candidate
    /// cells, processed, and the list is cleared in the same call.
    /// </summary>
    private List<ItemPlacingBatchData> _placingJobs;
    private MatchBoard _board;
    /// <summary>
    /// Count of each item type placed so far during OnInit. GenerateItemsForCells removes these
    /// types from its source list, so one type is not reused across groups. It is cleared at the
    /// start and end of OnInit.
    /// </summary>
    private Dictionary<GameData.ItemType, int> _tempAddedItems = new Dictionary<GameData.ItemType, int>();
    /// <summary>
    /// When true, OnInit places a third fewer ground items and divides the crate item count by
    /// three.
    /// </summary>
    private bool _levelAlreadyPlayed;
    /// <summary>
    /// OnInit appends every gold treasure chest item type to this list.
    /// </summary>
    private List<GameData.ItemType> _itemToChangeArtefactInGTC;

    public BoardItemsStrategy()
    {
        _itemToChangeArtefactInGTC = new List<GameData.ItemType>();
        _placingJobs = new List<ItemPlacingBatchData> ();
        _levelAlreadyPlayed = false;
    }

    /// <summary>
    /// Detaches the two handlers that OnInit attached, so this strategy stops reacting once the
    /// board releases it.
    /// </summary>
    public void OnUnInit()
    {
        EventManager.OnUpdateAnimationsShowing -= OnUpdateAnimationsShowing;
        EventManager.OnCollectItemWithoutCellEvent -= OnCollectItemWithoutCellEvent;
    }

    /// <summary>
    /// Handles a collect that has no board cell. "Position", "Item" and "Count" are cast straight
    /// from the event data, while "ConvertPos" is optional and defaults to true. The coroutine runs
    /// on GameManager because there is no Cell to host it.
    /// </summary>
    void OnCollectItemWithoutCellEvent (EventData e)
    {
        var convertPostion = true;
        if (e.Data.ContainsKey("ConvertPos"))
        {
            convertPostion = (bool)e.Data["ConvertPos"];
        }
        GameManager.Instance.StartCoroutine(CollectItemOnScreen((Vector3)e.Data["Position"], (GameData.ItemType)e.Data["Item"], (int)e.Data["Count"], convertPostion));
    }

    /// <summary>
    /// Finds the chest whose Pos equals the cell's position. If none matches, it falls back to the
    /// silver item chest type, so such a cell goes into the silver group.
    /// </summary>
    private TreasureChestType GetTreasureChestTypeByCell(Cell cell)
    {
        foreach(TreasureChest chest in GameManager.Instance.Player.MatchBoardData.TreasureChestsData)
        {
            if (chest.Pos == cell.BoardPos)
                return chest.Type;
        }
        return TreasureChestType.TCT_ItemSilver;
    }

    /// <summary>
    /// Assigns at most one item type per cell and returns the cells that got an item. The cell
    /// count can be larger than the returned list when the filtered source runs short.
    /// itemsNeededDict is the caller's dictionary and is decremented in place, so later calls see
    /// fewer needed items.
    /// </summary>
    private List<Cell> GenerateItemsForCells(List<GameData.ItemType> itemsSource, List<Cell> cells, Dictionary<GameData.ItemType, int> itemsNeededDict)
    {
        // Works on a copy so the shared item lists from the items data are not changed.
        itemsSource = new List<GameData.ItemType>(itemsSource);
        foreach(KeyValuePair<GameData.ItemType, int> itemInfo in _tempAddedItems)
        {
            // Only one occurrence of each already placed type is removed, since List.Remove drops
            // the first match.
            if (itemsSource.Contains(itemInfo.Key))
                itemsSource.Remove(itemInfo.Key);
                
        }
        List<Cell> placedItems = new List<Cell>();
        
        int cellsCount = cells.Count;

        if (cellsCount > 0)
        {
            List<GameData.ItemType> tmp = new List<GameData.ItemType>();
            tmp.AddRange(itemsSource);
            foreach(GameData.ItemType iType in itemsSource)
            {
                // Insta-charger types are left out of these random groups.
                if (GameData.IsItemInstaCharger(iType))
                    tmp.Remove(iType);
                
            }
            
            itemsSource = tmp;
            // Shuffling before the stable OrderBy below means types the player owns in equal
            // amounts come out in random order.
            SharpTools.Shuffle(itemsSource);
            Dictionary<GameData.ItemType, int> haveItemsDict = new Dictionary<GameData.ItemType, int>();
            // Genarate dicitonary  <Type, Count>
            foreach (GameData.ItemType item in itemsSource)
            {
                // Dictionary.Add throws on a repeated key, so each item type may appear only once
                // in the filtered source.
                haveItemsDict.Add(item, GameManager.Instance.Player.GetItemsCount(item));
            }
            // Clear itemsSource
            itemsSource.Clear();
            // Fill source by possibly less needed items
            foreach (KeyValuePair<GameData.ItemType, int> kvp in haveItemsDict.OrderBy(key => key.Value))
            {
                itemsSource.Add(kvp.Key);
            }

            List<GameData.ItemType> neededSortedList = new List<GameData.ItemType>();
            // Needed types are visited from largest to smallest remaining need. Each promoted type
            // is inserted at index 0, so the type promoted last ends up first. Example: needs
            // {A:2, C:1} with both promoted give C, then A, at the front.
            foreach(KeyValuePair<GameData.ItemType, int> kvp in itemsNeededDict.OrderByDescending(key => key.Value))
            {
                neededSortedList.Add(kvp.Key);
            }
            int chanceToPlace = 85;
            List<GameData.ItemType> tempList = new List<GameData.ItemType>();
            tempList.AddRange(itemsSource);
            foreach(GameData.ItemType item in neededSortedList)
            {
                for(int i = 0; i < tempList.Count; ++i)
                {
                    if (tempList[i] == item)
                    {
                        // A type is promoted only if it is still needed, the GetChance(85) roll
                        // succeeds, and cellsCount shows an unassigned cell. This caps promotions
                        // at the number of cells.
                        if (itemsNeededDict.ContainsKey(item) && itemsNeededDict[item] > 0 && MatchHelperTools.GetChance(chanceToPlace))
                        {
                            if (cellsCount > 0)
                            {
                                // Add priority on item
                                GameData.ItemType tmpVal = item;
                                itemsSource.Remove(item);
                                itemsSource.Insert(0, tmpVal);
                                itemsNeededDict[item] --;
                                cellsCount --;
                            }
                        }
                        // Only the first match in the snapshot matters, because each type occurs
                        // once.
                        break;
                    }
                }
            }

            // Hands out items front to back. Example: the player owns A:5, B:0, C:2, so the order
            // is [B, C, A]. With no promotions and two cells, the cells get B and C.
            foreach(Cell cell in cells)
            {
                if (itemsSource.Count > 0)
                {
                    cell.HiddenItem = itemsSource[0];
                    // Recording the placement lets later calls in OnInit skip this type.
                    OnItemAddedToCell(itemsSource[0]);
                    itemsSource.RemoveAt(0);
                    placedItems.Add(cell);
                }
            }
        }

        return placedItems;
    }

    /// <summary>
    /// Order matters here. Layer batches go first, then chests, rocks, ground and crates, and each
    /// step can only use cells and types that earlier steps left free.
    /// </summary>
    public void OnInit(MatchBoard board)
    {
        _board = board;

        var flipped = GameManager.Instance.Player.FlippedLevel;
        EventManager.OnUpdateAnimationsShowing += OnUpdateAnimationsShowing;
        EventManager.OnCollectItemWithoutCellEvent += OnCollectItemWithoutCellEvent;
        List<Cell> cells = new List<Cell>();

        // Clears any leftover tally so this level's placement starts from empty.
        _tempAddedItems.Clear();

        if (GameManager.Instance.Player.LevelsStates.ContainsKey(GameManager.Instance.Player.CurrentLevelNumber))
            _levelAlreadyPlayed = GameManager.Instance.Player.LevelsStates[GameManager.Instance.Player.CurrentLevelNumber].Completed;
        else
            _levelAlreadyPlayed = false;

        _levelAlreadyPlayed = false;

        // Counts every "putitem" property, including ones whose item name fails to resolve.
        int staticItemsCount = 0;
        foreach(var layer in board.MapData.Layers)
        {
            if(layer.Properties != null)
            {
                // Only these three layer names can declare item placements.
                if (layer.NameWithoutIndex == "Main" || layer.NameWithoutIndex == "New" || layer.NameWithoutIndex == "HiddenArea")
                {
                    List<PutItemData> putItemDataList = new List<PutItemData>();
                    foreach (var property in layer.Properties)
                    {
                        if(property.Name.StartsWith("putitem"))
                        {
                            PutItemData itemData = new PutItemData();

                            // A name such as putitem[3,5] pins the item to cell x=3, y=5. A name
                            // with no brackets, or without exactly two comma-separated values,
                            // leaves the position to be chosen at random.
                            if (property.Name.Contains("["))
                            {
                                int start = property.Name.IndexOf('[')+1;
                                int end = property.Name.IndexOf(']');
                                string coords = property.Name.Substring(start, end-start);
                                string[] coordsStrings = coords.Split(new char[] {','});

                                if (coordsStrings.Length == 2)
                                {
                                    BoardPos cellPos = new BoardPos();
                                    cellPos.x = int.Parse(coordsStrings[0]);
                                    cellPos.y = int.Parse(coordsStrings[1]);

                                    if (flipped)
                                    {
                                        // Mirrors the column for flipped levels. With width 10,
                                        // x=2 becomes 10-2-1=7.
                                        cellPos.x = layer.Width - cellPos.x - 1;
                                    }

                                    itemData.PredefinedPosition = cellPos;
                                }
                            }

                            string rVal = property.RawValue;
                            // The bare chest key name is read as the silver chest key.
                            if (rVal == "treasure_chest_key")
                                rVal = "silver_treasure_chest_key";

                            itemData.Item = GameData.GetInventoryItemFromString(rVal);
                            // Names that resolve to None are logged and dropped from the batch.
                            if (itemData.Item != GameData.ItemType.None)
                            {
                                putItemDataList.Add(itemData);
                            }
                            else
                            {
                                Debug.LogError("BoardItemsStrategy: ItemPlacingBatchData error item name <" + rVal + ">");
                            }
                            ++staticItemsCount;
                        }
                    }

                    if (putItemDataList.Count > 0)
                    {
                        ItemPlacingBatchData itemPlacingBatchData = new ItemPlacingBatchData();
                        // A batch is matched to cells through the cell's AreaIndex. A layer named
                        // exactly "HiddenArea" uses -2, so it is matched with cells whose
                        // AreaIndex is -2.
                        itemPlacingBatchData.AreaIndex = layer.Index;
                        // hack, need to add valid Name on generated level.
                        if (layer.Name == "HiddenArea")
                            itemPlacingBatchData.AreaIndex = -2;
                        foreach (PutItemData item in putItemDataList)
                        {
                            itemPlacingBatchData.ItemsList.Add(item);
                        }

                        _placingJobs.Add(itemPlacingBatchData);
                    }
                }
            }
        }

        if (_placingJobs.Count > 0)
        {
            for(int i = 0; i < board.BoardSize.x; ++i)
            {
                for(int j = 0; j < board.BoardSize.y; ++j)
                {
                    Cell cell = board.GetCell(i, j);
                    // Candidates are free ground cells, crate cells that have a crate tile, or fog
                    // cells. Each candidate joins every batch that has the same area index.
                    if (cell != null && (IsGroundCellForItem(board, cell) || (cell.CellType == CellType.CT_Crate && cell.TileType == TileType.TT_Crate) || cell.CellType == CellType.CT_Fog))
                    {
                        foreach(ItemPlacingBatchData placingJob in _placingJobs)
                        {
                            if (placingJob.AreaIndex == cell.AreaIndex)
                                placingJob.CellsList.Add(cell);
                        }
                    }
                }
            }

            foreach(ItemPlacingBatchData data in _placingJobs)
            {
                ProcessPlacementBatch(data);
                // Both statistics increase by one per batch, not per item. Area statistics are
                // only touched for non-negative area indexes.
                board.MatchBoardData.BadgeStatistic.TotalItems++;
                if (data.AreaIndex >= 0)
                    _board.MatchBoardData.AreaData[data.AreaIndex].BadgeStatistic.TotalItems++;
            }
            // The jobs are cleared so that a later OnInit starts with no old batches.
            _placingJobs.Clear();
        }

        List<Cell> tmpItemInSilverTC = new List<Cell>();
        List<Cell> tmpItemInGoldTC = new List<Cell>();
        List<Cell> tmpCrateCells = new List<Cell>();

        List<Cell> tmpItemInRockCells = new List<Cell>();
        for(int i = 0; i < board.BoardSize.x; ++i)
        {
            for(int j = 0; j < board.BoardSize.y; ++j)
            {
                Cell cell = board.GetCell(i, j);
                if (cell != null)
                {
                    // Cells in Cave areas are skipped. Cells with a negative area index skip the
                    // area lookup and are always scanned.
                    if (cell.AreaIndex < 0 || GameManager.Instance.Player.MatchBoardData.AreaData[cell.AreaIndex].BoardType != BoardType.Cave)
                    {
                        // Only cells that have no item yet, including none from the layer batches,
                        // go into the random groups.
                        if (cell.HiddenItem == GameData.ItemType.None)
                        {
                            if (IsGroundCellForItem(board, cell) || cell.CellType == CellType.CT_Fog || cell.CellType == CellType.CT_SpiderWeb)
                            {
                                cells.Add(cell);
                            }
                            // Each chest start cell goes to the silver or gold group, using
                            // GetTreasureChestTypeByCell.
                            if (cell.TileAttributes.ContainsAttr(CellAttribute.CA_TC_Start))
                            {
                                if (GetTreasureChestTypeByCell(cell) == TreasureChestType.TCT_ItemSilver)
                                    tmpItemInSilverTC.Add (cell);
                                else
                                    tmpItemInGoldTC.Add (cell);
                            }

                            if (cell.CellType == CellType.CT_ItemInRock)
                            {
                                tmpItemInRockCells.Add (cell);
                            }

                            if (cell.TileType == TileType.TT_Crate)
                            {
                                tmpCrateCells.Add(cell);
                            }
                        }
                    }
                }
            }
        }

        // This one dictionary is passed to every GenerateItemsForCells call below and is
        // decremented as needed items are placed.
        Dictionary<GameData.ItemType, int> neededItems = GameManager.Instance.Settings.GetItemsNeeded();
        string str = "Needed items befor placement: ";
        List<GameData.ItemType> toplace = new List<GameData.ItemType>();
        if (neededItems.Count > 0)
        {
            foreach(KeyValuePair<GameData.ItemType, int> keyVal in neededItems)
            {
                for (int i = 0; i < keyVal.Value; ++i)
                {
                    toplace.Add (keyVal.Key);
                    str += keyVal.Key.ToString() + ", ";
                }
            }
        }
        CollectibleItemsData itemsData = GameManager.Instance.GameData.XMLItemsData;

        // Silver chests are filled first, so they get first pick of needed items.
        GenerateItemsForCells(itemsData.ItemsInSilverTreasureChest, tmpItemInSilverTC, neededItems);

        List<GameData.ItemType> itemsInGoldTreasureChest = itemsData.ItemsInGoldTreasureChest;

        GenerateItemsForCells(itemsInGoldTreasureChest, tmpItemInGoldTC, neededItems);
        foreach (GameData.ItemType chestItem in itemsData.ItemsInGoldTreasureChest)
        {
            _itemToChangeArtefactInGTC.Add(chestItem);
        }

        List<GameData.ItemType> itemsForRockAndCave = new List<GameData.ItemType>();
        itemsForRockAndCave.InsertRange(0, itemsData.ItemsInRocks);
        List<Cell> tmpItemsInRocks = new List<Cell>();
        SharpTools.Shuffle(tmpItemInRockCells);
        // The cells are shuffled first, so when there are more rock cells than item types, which
        // rocks stay empty is random.
        tmpItemsInRocks.InsertRange(0, GenerateItemsForCells(itemsForRockAndCave, tmpItemInRockCells, neededItems));
        foreach (Cell cell in tmpItemsInRocks)
        {
            // Rocks that received an item are disabled and refreshed to show the item inside.
            cell.Enabled = false;
            cell.UpdateItemInRock();
        }
        //
        // Ground tiles placement
        //
        if(_board.MatchBoardData.ActiveAreaData.BoardType == BoardType.Castle)
        {
            // Takes 2.5% of the candidates, floored and capped at 20. Example: 400 cells give 10,
            // and 1000 cells give 25, which is capped to 20.
            int ground_items_count = Mathf.FloorToInt(Mathf.Min(20, cells.Count*0.025f));
            SharpTools.Shuffle(cells);
            List<Cell> items_placement = new List<Cell>();
            for (int j = 0; j < ground_items_count; ++j)
            {
                Cell cell = cells[0];
                // The pick and its 3x3 neighbourhood are removed from the pool, so no two ground
                // items are adjacent.
                cells.RemoveAt(0);
                for(int x = -1; x <= 1; ++x)
                {
                    for(int y = -1; y <= 1; ++y)
                    {
                        Cell cellToTest = board.GetCell(cell.BoardPos.x+x, cell.BoardPos.y+y);
                        if (cellToTest != null)
                        {
                            cells.Remove(cellToTest);
                        }
                    }
                }
                items_placement.Add(cell);
            }

            if (_levelAlreadyPlayed)
            {
                // On a replay a third, rounded down, is dropped from the front. Example: 10 picks
                // lose 3 and leave 7.
                int elements_count = items_placement.Count/3;
                if (elements_count > 0)
                {
                    items_placement.RemoveRange(0, elements_count);
                }
            }

            GenerateItemsForCells(itemsData.ItemsInGroundTiles, items_placement, neededItems);
        }

        // Takes 5% of crate cells, floored and capped at 20. Example: 100 crates give 5, and a
        // replay divides by three in integers to give 1.
        int crate_items_count = Mathf.FloorToInt(Mathf.Min(20, tmpCrateCells.Count*0.05f));
        if (_levelAlreadyPlayed)
        {
            crate_items_count /= 3;
        }
        List<Cell> crate_placement = new List<Cell>();
        SharpTools.Shuffle(tmpCrateCells);
        for(int j = 0; j < crate_items_count; ++j)
        {
            Cell cell = tmpCrateCells[0];
            tmpCrateCells.RemoveAt(0);
            crate_placement.Add(cell);
        }

        GenerateItemsForCells(itemsData.ItemsInCrates, crate_placement, neededItems);

        str = "Needed items after placement: ";
        toplace = new List<GameData.ItemType>();
        if (neededItems.Count > 0)
        {
            foreach(KeyValuePair<GameData.ItemType, int> keyVal in neededItems)
            {
                for (int i = 0; i < keyVal.Value; ++i)
                {
                    toplace.Add (keyVal.Key);
                    str += keyVal.Key.ToString() + ", ";
                }
            }
        }

        // Clears the tally so the next OnInit starts from zero.
        _tempAddedItems.Clear();
    }

    /// <summary>
    /// Item kind is judged by name: the "Insta_" prefix, the "OB_" prefix, or an exact match for
    /// "map" or "journal".
    /// </summary>
    public static bool IsInstaCharge(string itemName)
    {
        return itemName.StartsWith("Insta_");
    }

    public static bool IsObstacleItem(string itemName)
    {
        return itemName.StartsWith("OB_");
    }

    public static bool IsMapItem(string itemName)
    {
        return itemName == "map";
    }

    public static bool IsJournalItem(string itemName)
    {
        return itemName == "journal";
    }

    /// <summary>
    /// A cell qualifies when its tile is one of the five ground types and no cell in its 3x3 block,
    /// itself included, holds a hidden item whose integer value is non-negative.
    /// </summary>
    private bool IsGroundCellForItem(MatchBoard board, Cell cell)
    {
        bool isGroundCell = (cell != null && 
            (cell.TileType == TileType.TT_Ground ||
            cell.TileType == TileType.TT_Grass ||
            cell.TileType == TileType.TT_Sand ||
            cell.TileType == TileType.TT_Dirt ||
            cell.TileType == TileType.TT_TopDirt));

        if (isGroundCell)
        {
            for(int x = -1; x <= 1; ++x)
            {
                for(int y = -1; y <= 1; ++y)
                {
                    Cell cellToTest = board.GetCell(cell.BoardPos.x+x, cell.BoardPos.y+y);
                    if (cellToTest != null && (int)cellToTest.HiddenItem >= 0)
                    {
                        return false;
                    }
                }
            }
        }

        return isGroundCell;
    }

    /// <summary>
    /// Places the batch's items one by one. Each placed cell and its neighbours leave the pool, so
    /// random picks never touch an earlier item. Items that come after the pool runs out are logged
    /// and skipped.
    /// </summary>
    private void ProcessPlacementBatch(ItemPlacingBatchData batchData)
    {
        if (batchData.CellsList.Count > 0)
        {
            foreach(PutItemData itemData in batchData.ItemsList)
            {
                if (batchData.CellsList.Count > 0)
                {
                    Cell cell = null;
                    // A position equal to BoardPos.Zero counts as unset, so a predefined cell at
                    // (0,0) gets a random cell instead.
                    if (itemData.PredefinedPosition != BoardPos.Zero)
                    {
                        cell = _board.GetCell(itemData.PredefinedPosition);
                    }
                    else
                    {                    
                        cell = batchData.CellsList[UnityEngine.Random.Range(0, batchData.CellsList.Count)];
                    }

                    // A predefined cell that is not in the pool is still used; in that case Remove
                    // has no effect.
                    batchData.CellsList.Remove(cell);
                    cell.HiddenItem = itemData.Item;
                    OnItemAddedToCell(itemData.Item);
                    // Remove all neighbours from list
                    RemoveNeighboursCells(batchData.CellsList, cell);
                }
                else
                {
                    Debug.Log("ITEMS: cannot place - " + itemData.ToString() + ", not enough cells.");
                }
            }
        }
    }

    /// <summary>
    /// Adds one to the tally for the type, creating the entry at 1 the first time.
    /// </summary>
    private void OnItemAddedToCell(GameData.ItemType iType)
    {
        if (!_tempAddedItems.ContainsKey(iType))
        {
            _tempAddedItems.Add(iType, 1);
        }
        else
        {
            _tempAddedItems[iType]++;
        }
    }

    /// <summary>
    /// Removes the 3x3 block centred on the cell, which includes the cell itself.
    /// </summary>
    private void RemoveNeighboursCells(List<Cell> cells, Cell cell)
    {
        for(int x = -1; x <= 1; ++x)
        {
            for(int y = -1; y <= 1; ++y)
            {
                RemoveCellFromList(cells, cell.BoardPos + new BoardPos(x, y));
            }
        }
    }

    /// <summary>
    /// Removes the first cell at the position and stops. The break matters, because changing a list
    /// during foreach throws on the next step.
    /// </summary>
    private void RemoveCellFromList(List<Cell> cells, BoardPos cellPos)
    {
        foreach(var cell in cells)
        {
            if (cell.BoardPos == cellPos)
            {
                cells.Remove(cell);
                break;
            }
        }
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    /// <summary>
    /// When a tile is taken or an item is collected at a cell that holds an item, this reports the
    /// find and starts collection. The float value is read as a TileType.
    /// </summary>
    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_TileGet || type == BoardValueType.BVT_CollectItem)
        {
            Cell cell = board.GetCell(boardPos.x, boardPos.y);
            if (cell != null && (int)cell.HiddenItem >= 0)
            {
                // Collect item
                float signOfCount = 1;
                TileType ttype = (TileType)(int)value;
                if (ttype == TileType.TT_ItemRock)
                {
                    // An item that comes from a rock tile is reported with a count sign of -1 in
                    // the HiddenItemFound value.
                    signOfCount = -1f;
                }

                GameData.ItemType itemId = cell.HiddenItem;
                board.SetBoardValue(BoardValueType.BVT_HiddenItemFound, (int)itemId, signOfCount, cell.BoardPos);
                int itemCount = 1;
                cell.StartCoroutine(CollectItem(board, itemId, boardPos, itemCount));
            }
        }
    }

    private TreasureChest GetTreasureChestByCell(Cell cellToTest)
    {
        if (cellToTest)
        {
            foreach (TreasureChest chestData in _board.MatchBoardData.TreasureChestsData)
            {
                foreach (Cell cell in chestData.Cells)
                {
                    if (cell.BoardPos == cellToTest.BoardPos)
                        return chestData;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Runs all its work before its single yield. It grants the item, updates statistics, clears
    /// the cell and then starts the on-screen sequence.
    /// </summary>
    System.Collections.IEnumerator CollectItem(MatchBoard board, GameData.ItemType itemId, BoardPos boardPos, int forcecount = 1)
    {
        Cell cell = board.GetCell(boardPos.x, boardPos.y);

        if (itemId != GameData.ItemType.None)
        {
            string itemName = GameData.GetStringFromInventoryItem(itemId);
            int count = forcecount;

            // Silver chest minigame
            if (cell.CellType == CellType.CT_TreasureChest)
            {
                TreasureChest chestData = GetTreasureChestByCell(cell);
                if (chestData.Type == TreasureChestType.TCT_ItemSilver && itemId != GameData.ItemType.treasure_map)
                {
                    // Random.Range with integers excludes the upper bound, so silver chest items
                    // other than the treasure map give 1 or 2.
                    count = UnityEngine.Random.Range(1, 3); // returns 1 or 2
                }
            }

            // Obstacle items are not added to the user's item store here. StartFlyItemToPanel
            // registers them through AddObstacleItem instead.
            if (!IsObstacleItem(itemName))
            { 
                for (int i = 0; i < count; ++i)
                    GameManager.Instance.Settings.User.AddItem(itemId, 1);
            }
            
            board.MatchBoardData.BadgeStatistic.CollectedItems++;
            if (cell.AreaIndex >= 0)
                _board.MatchBoardData.AreaData[cell.AreaIndex].BadgeStatistic.CollectedItems++;
            MusicManager.playSound("collect_item");
            // Clearing the hidden item after granting stops the same cell from paying out again,
            // because OnSetValue checks HiddenItem.
            cell.HiddenItem = GameData.ItemType.None;
            cell.UpdateItemInRock();

            cell.StartCoroutine(CollectItemOnScreen(cell.transform.position, itemId, count));
        }

        yield return null;
    }

    /// <summary>
    /// Fires the show-animation event at the screen position, waits just under the collect
    /// animation time, then starts the fly from a point raised by MIN_ITEM_POSITION_TO_FLY.
    /// </summary>
    System.Collections.IEnumerator CollectItemOnScreen(Vector3 position, GameData.ItemType itemId, int count, bool convertPos = true)
    {
        Vector3 screenPos = position;
        if (convertPos)
        {
            screenPos = this._board.ConvertPositionFromLocalToScreenSpace(position);
        }
        EventData data = new EventData("OnItemCollectedShowAnimaion");
        data.Data["x"] = screenPos.x;
        data.Data["y"] = screenPos.y;
        data.Data["item"] = itemId;
        data.Data["moveup"] = true;
        data.Data["count"] = count;
        GameManager.Instance.EventManager.CallOnItemCollectedShowAnimaion(data);

        yield return new WaitForSeconds(Match3MainMenuWindowUIController.COLLECT_ANIMATION_TIME-0.001f);

        Vector3 endPos = screenPos;
        endPos += new Vector3(0, Match3MainMenuWindowUIController.MIN_ITEM_POSITION_TO_FLY, 0);
        StartFlyItemToPanel(itemId, endPos, count);
    }

    /// <summary>
    /// Schedules a board statistics refresh after 3 seconds, then sends the item down one path.
    /// Obstacle names are checked first, then the bomb, then other "Insta_" names or
    /// "treasure_map", and anything else goes to the inventory.
    /// </summary>
    private void StartFlyItemToPanel(GameData.ItemType itemId, Vector3 screenPos, int count)
    {
        LeanTween.delayedCall(3f, delegate()
           { 
                _board.UpdateBoardStatistic(false);
           });

        if(itemId == GameData.ItemType.OB_battleshield && !GameManager.Instance.Player.IsTutorialShowed("57")){
            GameManager.Instance.ShowTutorialDelayed("57", 0.5f, false);
        }
        string itemName = GameData.GetStringFromInventoryItem(itemId);
        if (IsObstacleItem(itemName))
        {
            CollectObstacleItem(itemName, screenPos);
        }
        else if (itemId == GameData.ItemType.Insta_bomb)
        {
            // Insta_bomb is tested before the general "Insta_" check, so it takes the bomb path
            // with its cap of 1.
            CollectBombCharger(itemName, screenPos, count);
        }
        else if (IsInstaCharge(itemName) || (itemName == "treasure_map"))
        {
            CollectInstaCharger(itemName, screenPos, count);
        }
        else
        {
            CollectInventoryItem(itemName, screenPos);
        }
    }

    /// <summary>
    /// Registers the item as an obstacle item, fires the event, and grants the linked power-up
    /// after 1.2 times the obstacle fly time, so the grant comes after the fly effect.
    /// </summary>
    private void CollectInstaCharger(string itemName, Vector3 pos, int count)
    {
        GameManager.Instance.Player.AddObstacleItem(GameData.GetInventoryItemFromString(itemName));

        EventData data = new EventData("OnObstacleItemCollectedEvent");
        data.Data["x"] = pos.x;
        data.Data["y"] = pos.y;
        data.Data["itemName"] = itemName;
        GameManager.Instance.EventManager.CallOnObstacleItemCollectedEvent(data);

        GameData.ItemType item = GameData.GetInventoryItemFromString(itemName);

        GameData.PowerUpType powerupId = MatchHelperTools.GetPowerUpForInsta(item);
        LeanTween.delayedCall (UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME*1.2f, delegate() {
            AddPowerUpFromInstacharge(powerupId, count);
        });
    }

    /// <summary>
    /// Follows the same event and delay as CollectInstaCharger, but grants the bomb power-up
    /// through the user settings counter.
    /// </summary>
    private void CollectBombCharger(string itemName, Vector3 pos, int count)
    {
        GameManager.Instance.Player.AddObstacleItem(GameData.GetInventoryItemFromString(itemName));

        EventData data = new EventData("OnObstacleItemCollectedEvent");
        data.Data["x"] = pos.x;
        data.Data["y"] = pos.y;
        data.Data["itemName"] = itemName;
        GameManager.Instance.EventManager.CallOnObstacleItemCollectedEvent(data);

        LeanTween.delayedCall (UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME*1.2f, delegate() {
            AddBombPowerUpFromInstacharge(count);
        });
    }

    private void AddBombPowerUpFromInstacharge(int count)
    {
        int curCount = GameManager.Instance.Settings.User.PowerUpCounter[GameData.PowerUpType.Bomb];
        curCount += count;
        // The bomb count is capped at 1. Example: 0 plus 2 gives 1.
        if (curCount > 1)
        {
            curCount = 1;
        }
        GameManager.Instance.Settings.User.PowerUpCounter[GameData.PowerUpType.Bomb] = curCount;
        EventData data = new EventData("OnPowerUpChangedEvent");
        GameManager.Instance.EventManager.CallOnPowerUpChangedEvent(data);
    }

    /// <summary>
    /// Adds to the Player's power-up counter and signals BVT_PowerUpCollected to the board with
    /// value 0 at BoardPos.Zero.
    /// </summary>
    private void AddPowerUpFromInstacharge(GameData.PowerUpType powerup, int count)
    {
        GameManager.Instance.Player.PowerUpCounter[powerup] += count;

        _board.SetBoardValue(BoardValueType.BVT_PowerUpCollected, (int)powerup, 0, BoardPos.Zero);
    }

    /// <summary>
    /// Only fires the collected event for inventory items, since CollectItem has already added them
    /// to the user settings.
    /// </summary>
    private void CollectInventoryItem(string itemName, Vector3 pos)
    {
        EventData data = new EventData("OnInvenoryItemCollectedEvent");
        data.Data["x"] = pos.x;
        data.Data["y"] = pos.y;
        data.Data["itemName"] = itemName;
        GameManager.Instance.EventManager.CallOnInvenoryItemCollectedEvent(data);
    }

    /// <summary>
    /// Registers the obstacle item with the player, then fires the collected event with its screen
    /// position.
    /// </summary>
    private void CollectObstacleItem(string itemName, Vector3 pos)
    {
        GameManager.Instance.Player.AddObstacleItem(GameData.GetInventoryItemFromString(itemName));

        EventData data = new EventData("OnObstacleItemCollectedEvent");
        data.Data["x"] = pos.x;
        data.Data["y"] = pos.y;
        data.Data["itemName"] = itemName;
        GameManager.Instance.EventManager.CallOnObstacleItemCollectedEvent(data);        
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }

    /// <summary>
    /// Forwards the EventManager signal to the stored board. It relies on OnInit having set _board
    /// first.
    /// </summary>
    private void OnUpdateAnimationsShowing(EventData e)
    {
        _board.UpdateAnimationsShowing();
    }
}
