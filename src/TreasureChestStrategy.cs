/*
 * Runs the treasure chests on a match-3 board. OnInit builds the chest list from the map's
 * TreasureChests layer, mirroring x on flipped levels. It links each chest to the cells around it,
 * sets their visibility by area, reopens chests recorded in a saved level and subscribes to two
 * static events. Hovering near an unopened chest arms _overCell, and Update shows the popup after
 * 0.2 seconds. A key-used event becomes an unlock board value. After 2.4 seconds the chest is
 * scored, its key spent and its art swapped. One second later it gives its reward, refreshes the
 * area after 4 more seconds, and clears IsChestWorks. OnUnInit removes the event handlers that
 * OnInit adds.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreasureChestStrategy : IBoardStrategy
{
    #region Static & constants
    /// <summary>
    /// Score points added at the chest's anchor cell when it finishes unlocking.
    /// </summary>
    static int SCORE_FOR_OPEN_TC = 50;

    /// <summary>
    /// Largest distance, in WorldToScreenPoint screen units, between the mouse and the chest's
    /// anchor cell at which hovering arms the popup.
    /// </summary>
    static float POPUP_HOTZONE_RADIUS = 60;    // radius
    #endregion Static & constants
    #region Fields

    private MatchBoard _board;
    private ZActionWorker _actionWorker;

    private TreasureChest _unlockingChest;
    private Texture2D _openedChestsTexture;

    /// <summary>
    /// Cell being hovered over. While it is set and no popup is visible, Update counts _overTimer
    /// up toward showing the popup.
    /// </summary>
    private Cell _overCell;
    private float _overTimer;
    private bool _popupVisible;
    /// <summary>
    /// Set when the popup opens, so the next BVT_MouseLeaveOnUI only clears this flag instead of
    /// closing the popup.
    /// </summary>
    private bool _ignoreMouseEnterUI;

    #endregion Fields

    #region Basic

    public TreasureChestStrategy()
    {
        _overTimer = 0;
        _overCell = null;
        _popupVisible = false;
        _actionWorker = new ZActionWorker();
        _unlockingChest = null;
        _ignoreMouseEnterUI = false;
    }

    #endregion

    #region IBoardStrategy

    public void OnUnInit()
    {
        EventManager.OnChestKeyUsedEvent -= OnChestKeyUsedEvent;
        EventManager.OnHideTreasureChestPopupEvent -= OnHideTreasureChestPopupEvent;
    }
    public void OnInit(MatchBoard board)
    {
        _board = board;

        bool flipBoardData = Singleton<GameManager>.Instance.Player.FlippedLevel;
        // Cleared first so that running OnInit again does not duplicate chests.
        board.MatchBoardData.TreasureChestsData.Clear();

        // if flipped -> then chests should be flipped too
        if (flipBoardData)
        {
            foreach (X_UniTMX.TileLayer tileLayer in board.MapData.Layers)
                if (tileLayer.NameWithoutIndex == "TreasureChests")
                {
                    for (int i = 0; i < tileLayer.Tiles.Width; ++i)
                    {
                        for (int j = 0; j < tileLayer.Tiles.Height; ++j)
                        {
                            X_UniTMX.Tile tile = tileLayer.Tiles[i, j];

                            if (tile != null && tile.HasProperty("ChestType"))
                            {
                                TreasureChest chest = new TreasureChest();
                                // Ids follow the current list count, so they run 0, 1, 2 in scan
                                // order and equal each chest's list index.
                                chest.Id = board.MatchBoardData.TreasureChestsData.Count;
                                // Any ChestType value other than "goldenkey" makes a silver chest.
                                if (tile.GetPropertyAsString("ChestType") == "goldenkey")
                                    chest.Type = TreasureChestType.TCT_ItemGold;
                                else
                                    chest.Type = TreasureChestType.TCT_ItemSilver;
                                // Mirrors the column. With a layer width of 10, i = 2 becomes x =
                                // 7.
                                chest.Pos = new BoardPos(tileLayer.Tiles.Width - i - 1, j);
                                chest.IsOpened = false;

                                board.MatchBoardData.TreasureChestsData.Add(chest);
                            }
                        }
                    }
                }
        }
        else
        {
            foreach (X_UniTMX.TileLayer tileLayer in board.MapData.Layers)
                if (tileLayer.NameWithoutIndex == "TreasureChests")
                {
                    for (int i = 0; i < tileLayer.Tiles.Width; ++i)
                    {
                        for (int j = 0; j < tileLayer.Tiles.Height; ++j)
                        {
                            X_UniTMX.Tile tile = tileLayer.Tiles[i, j];

                            if (tile != null && tile.HasProperty("ChestType"))
                            {
                                TreasureChest chest = new TreasureChest();
                                chest.Id = board.MatchBoardData.TreasureChestsData.Count;
                                if (tile.GetPropertyAsString("ChestType") == "goldenkey")
                                    chest.Type = TreasureChestType.TCT_ItemGold;
                                else
                                    chest.Type = TreasureChestType.TCT_ItemSilver;
                                chest.Pos = new BoardPos(i, j);
                                chest.IsOpened = false;

                                board.MatchBoardData.TreasureChestsData.Add(chest);
                            }
                        }
                    }
                }
        }

        string textureResourcepath = "art/match3/board/openchests_sheet";
        _openedChestsTexture = Resources.Load<Texture2D>(textureResourcepath);

        Dictionary<int, TreasureChest> chestsId = new Dictionary<int, TreasureChest>();

        foreach (TreasureChest chest in board.MatchBoardData.TreasureChestsData)
        {
            Cell chestCell = board.GetCell(chest.Pos.x, chest.Pos.y);

            // Reads the chest object on the anchor cell, so every chest position must map to a
            // cell that has one.
            chest.Flipped = chestCell.ChestGameObject.transform.localScale.x < 0;

            int areaIndex = chestCell.AreaIndex;

            // Covers offsets from -size/2 to size/2 on each axis using integer division. A size of
            // 3 gives offsets -1 to 1, which is a 3x3 block around the anchor. Cells off the board
            // are skipped.
            for (int i = -MatchConsts.TreasureChestSize.x / 2; i <= MatchConsts.TreasureChestSize.x / 2; ++i)
            {
                for (int j = -MatchConsts.TreasureChestSize.y / 2; j <= MatchConsts.TreasureChestSize.y / 2; ++j)
                {
                    Cell cell = board.GetCell(chest.Pos.x + i, chest.Pos.y + j);
                    if (cell)
                    {
                        chest.Cells.Add(cell);

                        // The last non-negative area index found in scan order wins. If there is
                        // none, the anchor cell's area is kept.
                        if (cell.AreaIndex >= 0)
                            areaIndex = cell.AreaIndex;
                    }
                }
            }

            chest.AreaIndex = areaIndex;

            // Only chests in areas 0, -1 or -2 start visible.
            bool isChestVisible = areaIndex == 0 || areaIndex == -2 || areaIndex == -1;
            foreach (Cell cell in chest.Cells)
            {
                cell.Visible =  isChestVisible;
                if (cell.ChestGameObject != null)
                {
                    cell.ChestGameObject.SetActive(isChestVisible);
                    // Only footprint cells that carry a chest object are moved into the chest's
                    // area.
                    cell.AreaIndex = areaIndex;
                }
            }

            // The per-area total is counted here. The board-wide total is set from the list count
            // further down instead.
            board.MatchBoardData.AreaData[chest.AreaIndex].BadgeStatistic.TrasureChestsTotal++;

            chestsId.Add(chest.Id, chest);
        }

        if (Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
        {
            // Every saved id must exist in chestsId, or the dictionary indexer throws
            // KeyNotFoundException. Restored chests swap their art without the fade.
            foreach (int id in Singleton<GameManager>.Instance.Player.SavedLevelData.BoardData.OpenedTreasureChests)
            {
                TreasureChest chest = chestsId[id];
                chest.IsOpened = true;
                SwapOpenedTextureInChestCells(chest, false);
            }
        }

        // Key counters restart at zero on each init. Keys found on the board raise them later.
        board.MatchBoardData.GoldTreasureChestKeysAvailable = 0;
        board.MatchBoardData.SilverTreasureChestKeysAvailable = 0;
        board.MatchBoardData.BadgeStatistic.TrasureChestsTotal = board.MatchBoardData.TreasureChestsData.Count;

        // These are static events, so OnUnInit must run to stop a discarded strategy from still
        // receiving them.
        EventManager.OnChestKeyUsedEvent += OnChestKeyUsedEvent;
        EventManager.OnHideTreasureChestPopupEvent += OnHideTreasureChestPopupEvent;
    }

    /// <summary>
    /// The popup is told to start at the cell under the mouse and end at the chest's anchor cell,
    /// both converted by the board to screen space.
    /// </summary>
    void ShowPopup(TreasureChest chest)
    {
        Cell cell = _board.GetCell(chest.Pos);
        Vector3 overCellPosWS = _board.ConvertPositionFromLocalToScreenSpace(_board.CellOnMouse.transform.position);   // cellPosWS = worldSpace
        Vector3 chestCellPosWS = _board.ConvertPositionFromLocalToScreenSpace(cell.transform.position);

        EventData ed = new EventData("OnShowTreasureChestPopupEvent");
        ed.Data["x"] = overCellPosWS.x;
        ed.Data["y"] = overCellPosWS.y;
        ed.Data["finalX"] = chestCellPosWS.x;
        ed.Data["finalY"] = chestCellPosWS.y;
        ed.Data["chestId"] = chest.Id;
        ed.Data["flipped"] = chest.Flipped;
        Singleton<GameManager>.Instance.EventManager.CallOnShowTreasureChestPopupEvent(ed);

        _popupVisible = true;
        _ignoreMouseEnterUI = true;
    }

    /// <summary>
    /// Only clears the visible flag and leaves _overCell set. While the mouse stays on that cell,
    /// Update shows the popup again 0.2 seconds later.
    /// </summary>
    void OnHideTreasureChestPopupEvent(EventData e)
    {
        _popupVisible = false;
    }

    /// <summary>
    /// Also clears _overCell, unlike OnHideTreasureChestPopupEvent, so the popup does not reappear
    /// until a new mouse-enter arms it.
    /// </summary>
    void ClosePopup()
    {
        EventData ed = new EventData("OnHideTreasureChestPopupEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnHideTreasureChestPopupEvent(ed);
        _popupVisible = false;
        _overCell = null;
    }

    void OnChestKeyUsedEvent(EventData e)
    {
        e.Log();
        // The event data must hold a boxed int under chestId, or the cast throws.
        int chestId = (int)e.Data["chestId"];

        TreasureChest chest = GetTreasureChestById(chestId);
        chest.IsOpened = true;

        // unlock until the end of animation
        if (chest != null)
        {
            // The BVT_UnlockTreasureChest branch of OnSetValue schedules the delayed finish for
            // this chest.
            _board.SetBoardValue(BoardValueType.BVT_UnlockTreasureChest, chest.Id, 0.0f, BoardPos.Zero);
            // The key is taken from the inventory count matching the chest type.
            Singleton<GameManager>.Instance.Player.InventoryItems[chest.Type == TreasureChestType.TCT_ItemGold ? GameData.ItemType.gold_treasure_chest_key : GameData.ItemType.silver_treasure_chest_key]--;
        }
    }
    
    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
        
    }

    public void Update(MatchBoard board, float dt)
    {
        _actionWorker.UpdateActions(dt);
        // Counts up only while a cell is armed and no popup is showing. At 60 frames per second,
        // 0.2 seconds is about 12 frames.
        if (_overCell && !_popupVisible)
        {
            _overTimer += dt;
            if (_overTimer >= 0.2f)
            {
                TreasureChest chest = GetTreasureChestByCell(_overCell);
                ShowPopup(chest);
                _overTimer = 0;
            }
        }
    }
    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        // The cheat path finishes right away, skipping the 2.4 second wait, and only for a chest
        // that is not yet opened.
        if (type == BoardValueType.BVT_UnlockTreasureChestByCheat)
        {
            Cell cellInChest = board.GetCell(boardPos);
            TreasureChest chest = GetTreasureChestByCell(cellInChest);
            if (chest != null && !chest.IsOpened)
            {
                FinishUnlockingAnimation(chest);
            }
        }
        else if (type == BoardValueType.BVT_UnlockTreasureChest)
        {
            TreasureChest chest = GetTreasureChestById(id);
            // Stays true until GiveReward's 4.1 second delayed call clears it, about 2.4 + 1 + 4.1
            // = 7.5 seconds after this point.
            _board.MatchBoardData.IsChestWorks = true;
            _actionWorker.AddParalelAction(new ExecuteAction(delegate
            {
                FinishUnlockingAnimation(chest);

            }, 2.4f));
        }
        else if (type == BoardValueType.BVT_HiddenItemFound)
        {
            Cell cell = board.GetCell(boardPos);
            if (cell && cell.HiddenItem >= 0)
            {
                // A negative value picks the rune sound. Any other value picks the item sound.
                if (value < 0)
                {
                    MusicManager.playSingleSound("collect_chronicle_rune");
                }
                else
                {
                    MusicManager.playSingleSound("collect_item");
                }

                if (cell.HiddenItem == GameData.ItemType.gold_treasure_chest_key)
                {
                    // The key counter rises after .8 * 2.5 = 2.0 seconds.
                    _actionWorker.AddParalelAction(new ExecuteAction(delegate
                    {
                        _board.MatchBoardData.GoldTreasureChestKeysAvailable++;
                    }, .8f * 2.5f));
                }
                else if (cell.HiddenItem == GameData.ItemType.silver_treasure_chest_key)
                {
                    _actionWorker.AddParalelAction(new ExecuteAction(delegate
                    {
                        _board.MatchBoardData.SilverTreasureChestKeysAvailable++;
                    }, .8f * 2.5f));
                }
            }
        }
        // A mouse-enter on a cell that is not an inaccessible, visible chest cell closes the
        // popup. On a valid chest cell the popup is armed only when the mouse is within
        // POPUP_HOTZONE_RADIUS; otherwise nothing changes.
        if (type == BoardValueType.BVT_OnCellMouseEnter)
        {
            var cell = board.GetCell(boardPos.x, boardPos.y);
            if (cell != null && MatchHelperTools.IsPointInRect(boardPos, board.ActiveRect) &&
                cell.CellType == CellType.CT_TreasureChest && cell.ChestGameObject != null &&
                cell.ChestGameObject.activeSelf &&
                !cell.IsChip() && !cell.TileAttributes.ContainsAttr(CellAttribute.CA_OB_Accessible))  
            {
                TreasureChest chest = GetTreasureChestByCell(cell);
                if (chest != null && !chest.IsOpened)
                {
                    Cell chestCell = board.GetCell(chest.Pos);
                    Vector3 cellPositionWS = Camera.main.WorldToScreenPoint(chestCell.transform.position);
                    Vector3 mousePositionWS = Input.mousePosition;
                    float cellsDistance = Vector3.Distance(mousePositionWS, cellPositionWS);

                    if (cellsDistance < POPUP_HOTZONE_RADIUS)
                    {
                        _overCell = cell;
                        _overTimer = 0;
                    }
                }
            }
            else
            {
                ClosePopup();
            }
        }
        else if (type == BoardValueType.BVT_MouseLeaveOnUI)
        {
            // The first leave after a popup opens is swallowed by the flag. Any later leave
            // disarms the hover and closes a visible popup.
            if (_ignoreMouseEnterUI == false)
            {
                _overTimer = 0;
                _overCell = null;

                if (_popupVisible)
                {
                    ClosePopup();
                }
            }
            else
            {
                _ignoreMouseEnterUI = false;
            }
        }
        else if (type == BoardValueType.BVT_SaveLevel)
        {
        }
        else if (type == BoardValueType.BVT_RestoreLevel)
        {
        }
    }

    /// <summary>
    /// Linear search over the chest list. Returns null for an unknown id.
    /// </summary>
    TreasureChest GetTreasureChestById(int id)
    {
        foreach (TreasureChest chest in _board.MatchBoardData.TreasureChestsData)
        {
            if (id == chest.Id)
                return chest;
        }
        return null;
    }
    /// <summary>
    /// Matches by BoardPos against each chest's footprint cells and returns the first chest that
    /// contains the cell. Returns null for a null cell or a cell in no chest.
    /// </summary>
    TreasureChest GetTreasureChestByCell(Cell cellToTest)
    {
        if (cellToTest)
        {
            foreach (TreasureChest chest in _board.MatchBoardData.TreasureChestsData)
            {
                foreach (Cell curCell in chest.Cells)
                {
                    if (curCell.BoardPos == cellToTest.BoardPos)
                        return chest;
                }
            }
        }

        return null;
    }
    
    /// <summary>
    /// Scores the chest, spends one available key of its type, counts it as opened board-wide and
    /// in its area, and marks it opened. It then swaps in the opened art and schedules GiveReward
    /// one second later.
    /// </summary>
    void FinishUnlockingAnimation(TreasureChest chest)
    {
        Cell cell = _board.GetCell(chest.Pos);

        _board.AddScorePoints(cell, SCORE_FOR_OPEN_TC, false);
        MusicManager.playSound("treasure_chest_unlock");

        _unlockingChest = chest;

        if (_unlockingChest != null)
        {
            if (_unlockingChest.Type == TreasureChestType.TCT_ItemGold)
            {
                _board.MatchBoardData.GoldTreasureChestKeysAvailable--;
            }
            else
            {
                _board.MatchBoardData.SilverTreasureChestKeysAvailable--;
            }

            _board.MatchBoardData.BadgeStatistic.TrasureChestsOpened++;
            _board.MatchBoardData.AreaData[chest.AreaIndex].BadgeStatistic.TrasureChestsOpened++;

            _unlockingChest.IsOpened = true;

            ClosePopUp();
            SwapOpenedTextureInChestCells(_unlockingChest);

            _actionWorker.AddParalelAction(new ExecuteAction(delegate
            {
                GiveReward(chest);
            }, 1));
        }
    }

    /// <summary>
    /// Replaces each chest-layer sprite on the chest's cells with the same rectangle cut from the
    /// opened-chests sheet, so that sheet must share the closed art's layout. When animated, a
    /// clone of the closed object fades out over HIDE_TWEEN_TIME on top of the new sprite and is
    /// then destroyed. Otherwise the clone is destroyed at once.
    /// </summary>
    void SwapOpenedTextureInChestCells(TreasureChest chest, bool animated = true)
    {
        foreach (Cell cell in chest.Cells)
        {
            var chestGameObj = cell.GetGameObjectFromLayer(MatchConsts.TILED_LAYER_CHEST);
            if (chestGameObj != null)
            {
                var curSprite = chestGameObj.GetComponent<SpriteRenderer>();
                var cloneTCObj = GameObject.Instantiate(chestGameObj);
                cloneTCObj.transform.position = chestGameObj.transform.position;
                curSprite.sprite = Sprite.Create(_openedChestsTexture, curSprite.sprite.rect, new Vector2(0.5f, 0.5f), curSprite.sprite.pixelsPerUnit);

                if (animated)
                {
                    LeanTween.alpha(cloneTCObj, 0.0f, UIConsts.HIDE_TWEEN_TIME).setOnComplete(delegate()
                    {
                        MonoBehaviour.Destroy(cloneTCObj);
                    });
                }
                else
                {
                    MonoBehaviour.Destroy(cloneTCObj);
                }
            }
        }
    }

    /// <summary>
    /// The reward is the anchor cell's HiddenItem, which is collected through a board value. The
    /// board statistics update after 2 seconds and the chest's area refreshes after 4 seconds.
    /// </summary>
    void GiveReward(TreasureChest chest)
    {
        var cell = _board.GetCell(chest.Pos);

        int bombsLeft = Singleton<GameManager>.Instance.Settings.User.PowerUpCounter[GameData.PowerUpType.Bomb];

        // Applies only when the player has no bombs left. Random.Range(1, 101) gives 1 to 100, so
        // a CHANCE_TO_PUT_BOMN_INTO_CHEST of 30 replaces the item with a bomb 30 percent of the
        // time.
        if (bombsLeft == 0 && Random.Range(1, 101) <= Consts.CHANCE_TO_PUT_BOMN_INTO_CHEST)
        {
            cell.HiddenItem = GameData.ItemType.Insta_bomb;
        }

        _board.SetBoardValue(BoardValueType.BVT_CollectItem, (int)cell.HiddenItem, 0.0f, cell.BoardPos);

        _actionWorker.AddParalelAction(new ExecuteAction(delegate
        {
                _board.UpdateBoardStatistic(false);

        }, 2.0f));

        _actionWorker.AddParalelAction(new ExecuteAction(delegate
        {
            _board.SetMustRefresh(cell.AreaIndex, RefreshType.RT_Normal);

        }, 4.0f));

        // Fires 0.1 seconds after the area refresh and ends the IsChestWorks period. It is tied to
        // the cell's game object.
        LeanTween.delayedCall(cell.gameObject, 4.1f, delegate()
        {
            _board.MatchBoardData.IsChestWorks = false;
        });
    }
    void ClosePopUp()
    {
    }
    public void OnLevelComplete(MatchBoard board)
    {
        
    }
    #endregion
}
