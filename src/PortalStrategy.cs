/*
 * Turns map layers named "Portal" into paired portals and handles the gems that open them. OnInit
 * builds one PortalData per layer that has a matching obstacle, turns random chips in that
 * portal's gems area into portal gems, and restores saved progress. Gems go into the portal's
 * slots on BVT_CheckGems, where a gem must be resting on the bottom, or on BVT_CollectPortalGem,
 * which forces it. Filling every slot schedules UnlockPortal, and clicking a full portal sends
 * BVT_FlyUsingPortal, which opens the linked side and moves the camera. Update runs the delayed
 * actions in _actionWorker and now and then shows falling-arrow effects below gems, which are
 * tracked in _cellsWithEffects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One portal's state. Id is GemsAreaIndex + 1000 and is the key into the board's obstacle data and
/// the saved PortalsData.
/// </summary>
class PortalData
{
    public int Id;
    public int LinkedAreaIndex;
    public int GemsAreaIndex;
    public int SlotsCount;
    public int CollectedGems;
    public Cell CenterCell;
    public GameObject Slots;
}

public class PortalStrategy : IBoardStrategy
{
    private MatchBoard _board;
    /// <summary>
    /// Runs every delayed callback this class schedules, and Update advances it, so nothing here
    /// fires unless Update is called.
    /// </summary>
    private ZActionWorker _actionWorker;

    private List<PortalData> _portals;
    private GameObject _unlockedPortalEffectPrefab;

    private ArrowScript _arrowAtPortal;

    private float _gemsEffectTimer;
    private float _gemsEffectTime;

    /// <summary>
    /// Maps each cell that has a falling-arrow effect to that effect object, so a cell never gets
    /// two effects at once.
    /// </summary>
    private Dictionary<Cell, GameObject> _cellsWithEffects;

    /// <summary>
    /// Bounds in seconds for the random pause between effect waves. Random.Range with ints excludes
    /// the maximum, so the later pauses are 7 to 11 seconds.
    /// </summary>
    private int GEMS_EFFECT_DELAY_MIN = 7;
    private int GEMS_EFFECT_DELAY_MAX = 12;

    private bool _isFlipped;

    public PortalStrategy()
    {
        _portals = new List<PortalData>();
        _actionWorker = new ZActionWorker();

        _gemsEffectTimer = 0.0f;
        // The first wave waits the full maximum of 12 seconds. Later waves use a random pause.
        _gemsEffectTime = GEMS_EFFECT_DELAY_MAX;

        _cellsWithEffects = new Dictionary<Cell, GameObject>();

        // The flip setting is read once here. OnInit uses it to mirror obstacle columns and to
        // move the slot object.
        _isFlipped = Singleton<GameManager>.Instance.Player.FlippedLevel;
    }
    
    public void OnUnInit()
    {
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
        // This prefab is copied by CreateUnlockedPortalEffect each time a portal is shown as
        // unlocked.
        _unlockedPortalEffectPrefab = Resources.Load("Prefabs/Effects/Portal", typeof(GameObject)) as GameObject;

        foreach (X_UniTMX.TileLayer l in board.MapData.Layers)
        {
            if (l.NameWithoutIndex == "Portal")
            {
                PortalData portal = new PortalData();
                portal.LinkedAreaIndex = l.GetPropertyAsInt("LinkedAreaIndex");
                portal.SlotsCount = l.GetPropertyAsInt("GemsCount");
                portal.GemsAreaIndex = l.GetPropertyAsInt("GemsAreaIndex");
                // For example, a GemsAreaIndex of 3 gives Id 1003, and that Id is looked up in
                // ObstaclesData just below.
                portal.Id = portal.GemsAreaIndex + 1000;
                portal.CollectedGems = 0;

                // A layer with no obstacle entry under this Id is skipped entirely and never added
                // to _portals.
                if (_board.MatchBoardData.ObstaclesData.ContainsKey(portal.Id))
                {
                    ObstacleUnlockingData unlockObst = _board.MatchBoardData.ObstaclesData[portal.Id];
                    BoardPos obstCoodrs = unlockObst.CellPosWithType;
                    if (_isFlipped)
                    {
                        // Mirrors the column in a flipped level. With a layer width of 10, x = 2
                        // becomes 10 - 2 - 1 = 7.
                        obstCoodrs.x = l.Width - obstCoodrs.x - 1;
                    }
                    portal.CenterCell = _board.GetCell(obstCoodrs);

                    if (portal.SlotsCount > 0)
                    {
                        string portalSrcName = unlockObst.Flipped ? "PortalSlotsFlipped" : "PortalSlots";
                        GameObject slots = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/Match3/Board/" + portalSrcName, portal.CenterCell.gameObject);
                        // The slots start fully transparent. UnlockPortal or BVT_ShowPortalSlots
                        // fades them in later.
                        MatchHelperTools.LeanTweenAlphaRecursive(slots, 0.0f, 0.01f);
                        portal.Slots = slots;

                        if (_isFlipped)
                        {
                            slots.transform.localPosition = new Vector3(0.1f, 0.08f, 0.0f);
                            slots.transform.eulerAngles = new Vector3(0.0f, 0.0f, -11.0f);
                        }
                    }


                    List<Cell> aGemCell = new List<Cell>();
                    // The first GetCell argument runs over BoardSize.x and the second over
                    // BoardSize.y, so every board position is visited once.
                    for (int y = 0; y < _board.BoardSize.x; y++)
                    {
                        for (int x = 0; x < _board.BoardSize.y; x++)
                        {
                            Cell cell = board.GetCell(y, x);

                            // A chip qualifies if it is in this portal's gems area, has a type at
                            // or below GreenBottle, sits in a normal cell, and is neither iced nor
                            // chained. It also must not already rest on the bottom, so that it
                            // still has to fall to be collected.
                            if (cell != null && cell.AreaIndex == portal.GemsAreaIndex && cell.IsChip() && cell.ChipType <= ChipType.GreenBottle &&
                                cell.CellType == CellType.CT_Normal && !IsGemCellBottom(cell) && !cell.IsIce() && !cell.IsChain())
                            {
                                aGemCell.Add(cell);
                            }
                        }
                    }

                    // Shuffling makes the choice of gem cells random on each load.
                    SharpTools.Shuffle(aGemCell);

                    // Takes the first SlotsCount cells from the shuffled list. If there are fewer
                    // candidates than slots, aGemCell[0] throws on the empty list.
                    for (int i = 1; i <= portal.SlotsCount; i++)
                    {
                        Cell cellToMark = aGemCell[0];
                        cellToMark.ChipType = ChipType.PortalGem;
                        cellToMark.UpdateChipObject();
                        aGemCell.RemoveAt(0);


                        // This per-area counter is what Update checks before showing effects.
                        // CollectPortalGem lowers it again.
                        _board.MatchBoardData.AreaData[cellToMark.AreaIndex].PortalGems++;
                    }

                    _portals.Add(portal);
                }
            }
        }


        if (Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
        {
            MatchBoardSaveData saveBoardData = (MatchBoardSaveData)Singleton<GameManager>.Instance.Player.SavedLevelData.BoardData;

            foreach (PortalData m_portal in _portals)
            {
                // The dictionary indexer throws if a portal Id is missing, so the save must hold
                // an entry for every portal that BVT_SaveLevel wrote.
                int endGemsCount = saveBoardData.PortalsData[m_portal.Id];

                if (endGemsCount > 0)
                {
                    m_portal.CollectedGems = endGemsCount;

                    for (int i = 0; i < endGemsCount; i++)
                    {
                        PortalSlots slotsComp = m_portal.Slots.GetComponent<PortalSlots>();
                        slotsComp.AttachGemFromLoad(ChipType.PortalGem);
                    }

                    // A portal that was already full is shown as unlocked again and its linked
                    // area is reopened. There is no sound or tutorial arrow, unlike the live
                    // unlock in UnlockPortal.
                    if (m_portal.CollectedGems == m_portal.SlotsCount && m_portal.CollectedGems > 0)
                    {
                        PortalData portal = m_portal;
                        PortalData linkedPortal = GetLinkedPortal(portal);

                        CreateUnlockedPortalEffect(portal);
                        CreateUnlockedPortalEffect(linkedPortal);

                        _board.SetBoardValue(BoardValueType.BVT_UnlockPortalLockedArea, linkedPortal.Id, portal.LinkedAreaIndex);
                    }
                }

            }
        }
    }

    //EFFECTS---
    private void CreateUnlockedPortalEffect(PortalData portal)
    {
        GameObject bgObj = portal.CenterCell.gameObject;
        // Only the direct children's sprites are faded from alpha 0 to 1 over 0.5 seconds. Deeper
        // descendants keep their prefab alpha.
        GameObject unlockFX = UnityEngine.Object.Instantiate(_unlockedPortalEffectPrefab, _unlockedPortalEffectPrefab.transform.position, _unlockedPortalEffectPrefab.transform.rotation);

        foreach (Transform child in unlockFX.transform)
        {
            SpriteRenderer childSpriteRenderer = child.gameObject.GetComponent<SpriteRenderer>();

            if (childSpriteRenderer != null)
            {
                Color newColor = childSpriteRenderer.color;
                newColor.a = 0.0f;
                childSpriteRenderer.color = newColor;

                LeanTween.alpha(child.gameObject, 1.0f, 0.5f);
            }
        }

        // Passing false to SetParent keeps the prefab's local position and rotation, placed
        // relative to the portal's center cell.
        unlockFX.transform.SetParent(bgObj.transform, false);
    }

    private void UnlockPortal(int portalId, bool quiet)
    {
        // The obstacle is always unlocked under the given Id. The two branches below differ only
        // in what else they do.
        _board.SetBoardValue(BoardValueType.BVT_UnlockObstacle, portalId, 0.0f);

        PortalData portal = GetPortalDataFromObstacle(portalId);
        PortalData linkedPortal = GetLinkedPortal(portal);

        // In the normal path, both slot objects fade in, the sound plays, effects appear on both
        // ends, the tutorial arrow is offered, and the linked area is unlocked.
        if (!quiet)
        {
            if (portal.Slots != null)
            {
                MatchHelperTools.LeanTweenAlphaRecursive(portal.Slots, 1.0f, 1.0f);
            }
            if (linkedPortal.Slots != null)
            {
                MatchHelperTools.LeanTweenAlphaRecursive(linkedPortal.Slots, 1.0f, 1.0f);
            }

            MusicManager.playSound("portal_activate");
            CreateUnlockedPortalEffect(portal);
            CreateUnlockedPortalEffect(linkedPortal);

            TryShowPortalArrow(portal);
            _board.SetBoardValue(BoardValueType.BVT_UnlockPortalLockedArea, linkedPortal.Id, portal.LinkedAreaIndex);
        }
        else
        {
            // In the quiet path, used when arriving through BVT_FlyUsingPortal, this portal's own
            // gems area is unlocked without effects, and an area-unlocked event is raised for
            // LinkedAreaIndex.
            _board.SetBoardValue(BoardValueType.BVT_UnlockPortalLockedArea, portal.Id, portal.GemsAreaIndex, new BoardPos(-1, 1));

            EventData data = new EventData("OnAreaUnlockedEvent");
            data.Data["area"] = portal.LinkedAreaIndex;
            data.Data["force"] = false;
            Singleton<GameManager>.Instance.EventManager.CallOnAreaUnlockedEvent(data);
        }
    }

    private bool IsGemCellBottom(Cell cell)
    {
        // Rows grow downward here, so y + 1 is the cell directly below.
        Cell bottomCell = _board.GetCell(cell.BoardPos + new BoardPos(0, 1));

        // Returns true only if the cell below exists, holds no chip, is disabled, and is not a
        // crate, dirt or top-dirt tile. When the cell below is off the board, the result is false.
        if (bottomCell != null && !bottomCell.IsChip() &&
            !bottomCell.Enabled && bottomCell.TileType != TileType.TT_Crate && bottomCell.TileType != TileType.TT_Dirt &&
            bottomCell.TileType != TileType.TT_TopDirt)
        {
            return true;
        }
        return false;
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
        // Delayed actions run first, so callbacks scheduled on earlier frames fire before new
        // effects are queued.
        _actionWorker.UpdateActions(dt);


        //Effects for gems on active field
        if (board.MatchBoardData.ActiveAreaData.PortalGems > 0)
        {
            _gemsEffectTimer += dt;

            if (_gemsEffectTimer >= _gemsEffectTime)
            {
                _gemsEffectTime = UnityEngine.Random.Range(GEMS_EFFECT_DELAY_MIN, GEMS_EFFECT_DELAY_MAX);
                _gemsEffectTimer = 0.0f;

                // ActiveRect is read as left x, top y, right z and bottom w, and both ends are
                // included.
                for (int y = (int)_board.ActiveRect.y; y <= (int)_board.ActiveRect.w; ++y)
                {
                    for (int x = (int)_board.ActiveRect.x; x <= (int)_board.ActiveRect.z; ++x)
                    {
                        Cell gem = _board.GetCell(x, y);
                        if (gem != null && gem.IsGem())
                        {
                            // Each gem starts its effect after a random whole delay of 0 to 4
                            // seconds, which spreads out the wave. The gem variable is declared
                            // inside the loop, so each closure keeps its own cell.
                            _actionWorker.AddParalelAction(new ExecuteAction(() => { CreateEffectForGem(gem); }, UnityEngine.Random.Range(0, 5)));
                        }
                    }
                }
            }
        }
    }

    private void CreateEffectForGem(Cell gem)
    {
        // The gem may have been collected during the random delay, so it is checked again.
        if (!gem.IsGem())
        {
            return;
        }

        // Walks down from the cell below the gem for at most AREA_SIZE.y rows. It stops at the
        // first border, blocker, gem or cell that already has an effect.
        for (int i = gem.BoardPos.y + 1; i <= gem.BoardPos.y + MatchConsts.AREA_SIZE.y; ++i)
        {
            BoardPos checkPos = gem.BoardPos;
            checkPos.y = i;

            Cell bottomCell = _board.GetCell(checkPos);

            if (bottomCell != null && !bottomCell.IsBorder() && !bottomCell.IsBlocker() && !bottomCell.IsGem() && !_cellsWithEffects.ContainsKey(bottomCell))
            {
                GameObject effectObj = MatchAnimFabrik.InstantiateBoardEffect("Arrow_fall", bottomCell.gameObject);
                // Each arrow removes itself after 5 seconds, unless CheckEffects removes it
                // sooner.
                _actionWorker.AddParalelAction(new ExecuteAction(() => { RemoveCellWithEffect(bottomCell); }, 5.0f));

                _cellsWithEffects.Add(bottomCell, effectObj);
            }
            else
                break;
        }
    }

    private void RemoveCellWithEffect(Cell cell)
    {
        if (_cellsWithEffects.ContainsKey(cell))
        {
            GameObject effect = _cellsWithEffects[cell];

            ParticleSystem ps = effect.GetComponent<ParticleSystem>();
            var main = ps.main;
            // Running the particles at five times speed plays them out quickly before the object
            // is destroyed 2 seconds later.
            main.simulationSpeed = 5.0f;

            effect = effect.transform.GetChild(0).gameObject;
            ps = effect.GetComponent<ParticleSystem>();

            UnityEngine.Object.Destroy(_cellsWithEffects[cell], 2.0f);

            // Taking the cell out of the dictionary right away lets CreateEffectForGem place a new
            // effect there.
            _cellsWithEffects.Remove(cell);
        }
    }

    private void CheckEffects()
    {
        // Cells are gathered first because RemoveCellWithEffect changes _cellsWithEffects, and
        // changing a Dictionary while looping over it throws.
        List<Cell> cellsToDestroyEffects = new List<Cell>();

        foreach (KeyValuePair<Cell, GameObject> cellEffectPair in _cellsWithEffects)
        {
            Cell cell = cellEffectPair.Key;

            // Looks up to AREA_SIZE.y rows above the cell, stopping at row 0. An arrow with no gem
            // anywhere in that range is removed.
            int startPos = (int)Mathf.Max(cell.BoardPos.y - MatchConsts.AREA_SIZE.y, 0);
            BoardPos checkPos = cell.BoardPos;
            bool hasGemsAbove = false;

            for (int i = cell.BoardPos.y - 1; i >= startPos; --i)
            {
                checkPos.y = i;
                Cell topCell = _board.GetCell(checkPos);

                if (topCell != null && topCell.IsGem())
                {
                    hasGemsAbove = true;
                }
            }

            if (!hasGemsAbove)
            {
                cellsToDestroyEffects.Add(cell);
            }
        }

        for (int i = 0; i < cellsToDestroyEffects.Count; ++i)
        {
            Cell cellToDestroyEffect = cellsToDestroyEffects[i];
            RemoveCellWithEffect(cellToDestroyEffect);
        }
    }

    //---END_EFFECTS


    private PortalData GetPortalForCell(Cell cell)
    {
        for (int j = 0; j < _portals.Count; j++)
        {
            PortalData portal = _portals[j];
            // Returns the first portal whose gems area holds the cell and that has a slot object,
            // or null if there is none.
            if (portal.GemsAreaIndex == cell.AreaIndex && portal.Slots != null)
            {
                return portal;
            }
        }

        return null;
    }

    private void CollectPortalGem(Cell tc, PortalData portal, bool forceCollect = false)
    {
        if (tc != null && tc.IsGem())
        {
            // Unless forceCollect is set, only a gem resting on the bottom, as IsGemCellBottom
            // judges it, is collected.
            if (IsGemCellBottom(tc) || forceCollect)
            {
                PortalSlots targetSlotsComp = portal.Slots.GetComponent<PortalSlots>();
                targetSlotsComp.AttachGem(tc);

                tc.ChipType = ChipType.None;
                tc.UpdateChipObject();
                // The emptied cell is unlocked so the board can refill it.
                tc.Locked = false;

                _board.MatchBoardData.AreaData[tc.AreaIndex].PortalGems--;

                portal.CollectedGems++;

                // This tests for an exact match, so the unlock is scheduled once, on the gem that
                // fills the last slot. It runs after 1 second.
                if (portal.CollectedGems == portal.SlotsCount)
                {
                    _actionWorker.AddParalelAction(new ExecuteAction(() => UnlockPortal(portal.Id, false), 1.0f));
                }

                // The area is refreshed after 0.1 seconds. After 10 seconds the active area is
                // recalculated with an extender of 1.
                _actionWorker.AddParalelAction(new ExecuteAction(() => { _board.SetMustRefresh(tc.AreaIndex); }, 0.1f));
                _actionWorker.AddParalelAction(new ExecuteAction(() => { _board.ActiveRectExtender = 1; _board.RecalcActiveArea(); }, 10.0f));
                _board.UpdateBoardStatistic(false);
                // Removes arrows that no longer have a gem above them now that this gem is gone.
                CheckEffects();
            }

        }
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_CheckGems)
        {
            for (int j = 0; j < _portals.Count; j++)
            {
                PortalData portal = _portals[j];
                // Only portals whose gems area is the current active area, and that have slots,
                // are checked against the cells of the active rectangle.
                if (portal.GemsAreaIndex == _board.MatchBoardData.ActiveArea && portal.Slots != null)
                {
                    for (int y = (int)board.ActiveRect.y; y <= (int)board.ActiveRect.w; y++)
                    {
                        for (int x = (int)board.ActiveRect.x; x <= (int)board.ActiveRect.z; x++)
                        {
                            Cell tc = board.GetCell(x, y);

                            CollectPortalGem(tc, portal);
                        }
                    }
                }
            }

            CheckEffects();
        }
        else if (type == BoardValueType.BVT_CollectPortalGem)
        {
            Cell tc = _board.GetCell(boardPos);
            PortalData portal = GetPortalForCell(tc);
            // Forced collection skips the bottom rule, so the gem at boardPos is taken wherever it
            // is.
            CollectPortalGem(tc, portal, true);
        }
        else if (type == BoardValueType.BVT_FlyUsingPortal)
        {
            PortalData portalSrcMy = GetPortalDataFromObstacle(id);
            PortalData portalSrcLinked = GetLinkedPortal(portalSrcMy);

            if (portalSrcMy != null && portalSrcLinked != null)
            {
                int idxArea = portalSrcMy.LinkedAreaIndex;

                // The flag becomes false only when the linked portal's obstacle was still locked
                // and has just been marked unlocked. So the quiet unlock and the area event happen
                // only on the first trip.
                bool flag = true;

                foreach (KeyValuePair<int, ObstacleUnlockingData> elem in board.MatchBoardData.ObstaclesData)
                {
                    if (elem.Value.Id == portalSrcLinked.Id && !elem.Value.Unlocked)
                    {
                        elem.Value.Unlocked = true;
                        flag = false;
                        break;
                    }
                }

                if (!flag)
                {
                    UnlockPortal(portalSrcLinked.Id, true);

                    EventData data = new EventData("OnAreaUnlockedEvent");
                    data.Data["area"] = idxArea;
                    data.Data["force"] = false;
                    Singleton<GameManager>.Instance.EventManager.CallOnAreaUnlockedEvent(data);
                }

                // The camera first jumps to the linked portal, then moves to the linked area over
                // 1 second.
                _board.MoveCameraToPos(portalSrcLinked.CenterCell.BoardPos);
                _board.SetBoardValue(BoardValueType.BVT_MovingToNewBoard);
                _board.MoveCameraToArea(idxArea, true, 1.0f, 0.0f, 0.0f);

                // The statistics update and the tile shine both wait 2 seconds, which gives the
                // camera move time to run.
                _actionWorker.AddParalelAction(new ExecuteAction(() => { _board.UpdateBoardStatistic(true); }, 2.0f));
                _actionWorker.AddParalelAction(new ExecuteAction(() => { _board.SetBoardValue(BoardValueType.BVT_ShineLevelTiles); }, 2.0f));

                // Using a portal marks the arrow tutorial as shown, so the arrow will not appear
                // again.
                TryHidePortalArrow();
            }
        }
        else if (type == BoardValueType.BVT_OnMouseDown)
        {
            // Clicks are ignored while a power-up, gems or chest sequence is running.
            // PowerUpStrategy sets IsPowerupWorks when it fires instant items.
            if (_board.MatchBoardData.IsPowerupWorks || _board.MatchBoardData.IsGemsWorks || _board.MatchBoardData.IsChestWorks)
            {
                return;
            }

            if (board.CellOnMouse != null && board.CellOnMouse.CellType == CellType.CT_Obstacle && !board.CellOnMouse.IsChip())
            {
                PortalData portal = GetPortalDataFromObstacle(board.CellOnMouse.Obstacleid);

                // Only a portal with every slot filled, clicked on its obstacle cell with no chip,
                // starts a trip.
                if (portal != null && portal.CollectedGems == portal.SlotsCount)
                {
                    MusicManager.playSound("portal_use");
                    board.SetBoardValue(BoardValueType.BVT_FlyUsingPortal, board.CellOnMouse.Obstacleid);
                }
            }
        }
        else if (type == BoardValueType.BVT_SaveLevel)
        {
            MatchBoardSaveData saveBoardData = (MatchBoardSaveData)Singleton<GameManager>.Instance.Player.SavedLevelData.BoardData;

            foreach (PortalData portal in _portals)
            {
                // Dictionary.Add throws if the Id is already present, so PortalsData must not
                // already hold these portals when saving.
                saveBoardData.PortalsData.Add(portal.Id, portal.CollectedGems);
            }
        }
        else if (type == BoardValueType.BVT_ShowPortalSlots)
        {
            PortalData portal = GetPortalDataFromObstacle(id);
            if (portal != null && portal.Slots != null)
            {
                MatchHelperTools.LeanTweenAlphaRecursive(portal.Slots, 1.0f, 0.5f);
            }
        }
    }

    private PortalData GetPortalDataFromObstacle(int obstacleId)
    {
        foreach (PortalData p in _portals)
        {
            // Searches in order and returns the first portal with this obstacle Id, or null if
            // there is none.
            if (p.Id == obstacleId)
            {
                return p;
            }
        }

        return null;
    }

    private PortalData GetLinkedPortal(PortalData portal)
    {
        // First looks for a portal whose LinkedAreaIndex points back to this portal's gems area,
        // and the last match wins. If none is found, it takes a portal whose gems area is this
        // portal's LinkedAreaIndex. For example, portal A has gems area 2 and links to 5, and
        // portal B has gems area 5 and links to 2. Then A's link is B.
        PortalData linkedPortal = null;

        foreach (PortalData p in _portals)
        {
            if (portal.GemsAreaIndex == p.LinkedAreaIndex)
            {
                linkedPortal = p;
            }
        }

        if (linkedPortal == null)
        {
            foreach (PortalData p in _portals)
            {
                if (portal.LinkedAreaIndex == p.GemsAreaIndex)
                {
                    linkedPortal = p;
                }
            }
        }

        return linkedPortal;
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }

    private void TryShowPortalArrow(PortalData portal)
    {
            // The arrow is shown only until the "portal_arrow" tutorial has been marked, which
            // TryHidePortalArrow does.
            if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("portal_arrow"))
            {
                // The arrow is created once and reused on later calls while it is still alive.
                if (_arrowAtPortal == null)
                {
                    Transform portal_pos = portal.CenterCell.transform;

                    _arrowAtPortal = Tutor.CreateArrow(false, portal_pos);
                    _arrowAtPortal.gameObject.name = "arrow_at_portal";
                    _arrowAtPortal.transform.localPosition = new Vector3(Consts.ARROW_AT_PORTAL_X, Consts.ARROW_AT_PORTAL_Y, -1.0f);
                    _arrowAtPortal.SetFromRightToLeft();
                    _arrowAtPortal.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);

                    _arrowAtPortal.transform.Find("Image").GetComponent<SpriteRenderer>().sortingLayerName = "TopEffects";
                }

                _arrowAtPortal.ShowArrow();
            }
    }

    private void TryHidePortalArrow()
    {
        // The tutorial is marked as shown even if no arrow exists.
        Singleton<GameManager>.Instance.Settings.User.SetTutorialShowed("portal_arrow");

        if (_arrowAtPortal != null)
        {
            _arrowAtPortal.HideArrow();
            // The short delay before Destroy lets HideArrow play. The field is cleared so that a
            // later show would create a new arrow.
            UnityEngine.Object.Destroy(_arrowAtPortal.gameObject, 0.6f);
        }

        _arrowAtPortal = null;
    }
}
