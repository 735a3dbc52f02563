/*
 * Clears a 3x3 block of cells around `_pos`. `Start` marks the centre cell with a glow-explosion
 * board value and, after 0.2 s on the private worker, runs `StartGetCell`. That step fills the
 * shared `_cells` list from `GetCells`, queues tile pickups and calls `SetComplete`. `End` then
 * works through `_cells` in order: it sets flags, collects gems and keys, adds score, runs the
 * match and queues the cell action. It clears the list and schedules a refresh. Because `Update`
 * only advances `_worker`, the delayed collection fires only while `Update` keeps being called.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bomb : PowerUpsBase
{
    /// <summary>
    /// Filled in `StartGetCell` and read and emptied in `End`, so `End` sees the cells from the
    /// most recent collection.
    /// </summary>
    private List<Cell> _cells;
    private ZActionWorker _worker;

    public Bomb()
    {
        _cells = new List<Cell>();
        _worker = new ZActionWorker();
    }

    public override void Start()
    {
        base.Start();

        BoardArea = _board.MatchBoardData.ActiveArea;

        // The collection is deferred by 0.2 s on `_worker`, not on the board's queue, so it
        // depends on this object's `Update`.
        _worker.AddParalelAction(new ExecuteAction(() =>
        {
            StartGetCell();
        }, 0.2f));

        Cell cell = _board.GetCell(_pos.x, _pos.y);
        if (cell != null)
        {
            // Runs only when the centre cell exists; otherwise the effect is skipped and the
            // collection still runs.
            _board.SetBoardValue(BoardValueType.BVT_GlowChipExplosion, (int)ChipType.Amphora, 0, cell.BoardPos);
        }
    }

    private void StartGetCell()
    {
        List<Cell> cells = GetCells(GameData.PowerUpType.Bomb, _board, _pos);
        foreach(Cell tc in cells)
        {
            _cells.Add(tc);
            // Tile pickups are queued only for non-fog cells whose tile type ranks above
            // `TT_CoinTile`. The cell must not be a blocker (iron bars excepted), ice or chain.
            // Every gathered cell still goes into `_cells`.
            if (tc.CellType != CellType.CT_Fog && tc.TileType > TileType.TT_CoinTile)
                if (!tc.IsBlocker() || (tc.TileType == TileType.TT_IronBars))
                    if (!tc.IsIce() && !tc.IsChain())
                    {
                        ZAction action = new GetTileAction(_board, tc);
                        _board.AddParalelAction(action);
                   }
        }   

        // Completion is signalled right after the pickups are queued, without waiting for them to
        // run.
        SetComplete();
    }

    public override void End()
    {
        base.End();

        foreach(Cell tc in _cells)
        {
            tc.DestroyedWithBombOrPowerup = true;

            if (tc.IsIce())
                tc.RemoveIceWithBomb = true;

            if(tc.IsGem())
                _board.SetBoardValue(BoardValueType.BVT_CollectPortalGem, 0, 0, tc.BoardPos);

            if(tc.IsGemBlockerKey())
                _board.SetBoardValue(BoardValueType.BVT_CollectGemBlockerKey, 0, 0, tc.BoardPos);

            _board.AddScorePoints(tc, MatchConsts.POINTS_FOR_BOMBAMPHORA_PER_PIECE);
        }
        _board.MatchCore.CheckPowerUpChips(_board, _cells);

        _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, _cells);

        GetCellAction getCellAction = new GetCellAction(_board, _cells, true);
        getCellAction.SetDuration(0.6f);
        _board.AddAction(getCellAction);

        _board.SetBoardValue(BoardValueType.BVT_EndBonus, (int)GameData.PowerUpType.Bomb, 0, BoardPos.Zero);

        _cells.Clear();

        // The refresh is delayed 0.65 s, just after the 0.6 s duration given to the
        // `GetCellAction` above.
        _board.AddParalelAction(new ExecuteAction(() =>
        {
            _board.SetMustRefresh(BoardArea, RefreshType.RT_Normal);

        }, 0.65f));
    }

    public override void Update(float dt)
    {
        _worker.UpdateActions(dt);
    }

    public override bool CanRunBonus()
    {
        Cell cell = _board.GetCell(_pos.x, _pos.y);
        if (cell != null)
        {
            if ((cell.IsChip() && cell.TileType > TileType.TT_None) ||
                cell.CellType == CellType.CT_Crate ||
                cell.TileType == TileType.TT_IronBars ||
                cell.CellType == CellType.CT_ItemInRock ||
                (cell.TileType > TileType.TT_CoinTile && cell.TileType < TileType.TT_CloudTile) ||
                cell.TileType == TileType.TT_LevelTile)
            {
                return true;
            }
        }
        return false;
    }

    public override bool CanFinishBonus()
    {
        return false;
    }

    /// <summary>
    /// With `i` = 1, `dx` and `dy` each run from -1 to 1, so nine positions including the centre
    /// are checked. Cells must pass `CanGetCell` and must not be item-in-rock, ice or spider web.
    /// So item-in-rock cells accepted by `CanGetCell` are still left out here.
    /// </summary>
    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
    {
        List<Cell> cells = new List<Cell>();

        int i = 1;

        for (int dx = -i; dx <= i; dx++)
            for (int dy = -i; dy <= i; dy++)
            {
                Cell tc = board.GetCell(pos.x + dx, pos.y + dy);
                if (CanGetCell(board, tc) &&
                    tc.CellType != CellType.CT_ItemInRock &&
                    !tc.IsIce() &&
                    tc.CellType != CellType.CT_SpiderWeb)
                    cells.Add(tc);
            }

        return cells;
    }

    public static bool CanGetCell(MatchBoard board, Cell tc)
    {
        // Rejects missing cells, so `GetCells` can probe positions outside the board without its
        // own null check.
        if (tc)
        {
            if ((tc.Enabled && tc.IsChip() && !tc.Locked && !tc.ChipAttributes.ContainsAttr(CellAttribute.CA_DontMove)) ||
                tc.CellType == CellType.CT_ItemInRock ||
                tc.CellType == CellType.CT_Crate ||
                tc.TileType == TileType.TT_IronBars ||
                tc.CellType == CellType.CT_Fog ||
                (tc.TileType > TileType.TT_CoinTile && tc.TileType < TileType.TT_CloudTile) ||
                tc.TileType == TileType.TT_LevelTile) 
            {
                // Even an eligible cell is refused unless its position lies inside the board's
                // `ActiveRect`.
                if (MatchHelperTools.IsPointInRect(tc.BoardPos, board.ActiveRect))
                    return true;
            }
        }
        return false;
    }
}
