/*
 * Burns every ice cell in the interior of the board's active rect. `Start` enables, locks and sets
 * fire to each one. It records them in `_newlySpreadedCells` and schedules `FinishFireOnCell` for
 * each. The first finishes at 0.6 s and each later one 0.1 s after the one before.
 * `FinishFireOnCell` removes the effect, matches and collects the cell, and completes the power-up
 * once no pending cell remains. With no ice cells, `Start` completes at once, and `End` clears the
 * board's `IsPowerupWorks` flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class Fire : PowerUpsBase
{
    private ZActionWorker _worker;
    /// <summary>
    /// Base delay before the first burning cell finishes; the per-cell stagger is added on top.
    /// </summary>
    private float FIRE_SPREAD_SPEED = 0.6f;
    /// <summary>
    /// Cells still burning; completion is tied to this list becoming empty.
    /// </summary>
    private List<Cell> _newlySpreadedCells;

    /// <summary>
    /// Fire effect for each burning cell, added in `BurnCell` and removed in `FinishFireOnCell`.
    /// </summary>
    private Dictionary<Cell, GameObject> _fireEffects;

    public Fire()
    {
        _newlySpreadedCells = new List<Cell>();
        _fireEffects = new Dictionary<Cell, GameObject>();
        _worker = new ZActionWorker();
    }

    public override void Start()
    {
        base.Start();

        Vector4 activeRect = _board.ActiveRect;

        float burnDelay = 0.0f;

        // Starts one past `x`/`y` and stops before `z`/`w`, so border rows and columns are
        // skipped. For example, a rect of (0,0,9,9) scans indices 1 to 8.
        for (int line = (int)activeRect.y + 1; line < activeRect.w; line++)
        {
            for (int column = (int)activeRect.x + 1; column < activeRect.z; column++)
            {
                Cell cell = _board.GetCell(column, line);
                if (cell != null && cell.IsIce())
                {
                    cell.Enabled = true;
                    BurnCell(null, cell);
                    _newlySpreadedCells.Add(cell);

                    // The loop-local `cell` gives each closure its own cell. The third ice cell
                    // found finishes at 0.6 + 0.2 = 0.8 s.
                    _worker.AddParalelAction(new ExecuteAction(() => { FinishFireOnCell(cell); }, FIRE_SPREAD_SPEED + burnDelay));

                    burnDelay += 0.1f;
                }
            }
        }

        if (_newlySpreadedCells.Count == 0)
        {
            SetComplete();
        }
    }

    public override void End()
    {
        base.End();

        _board.MatchBoardData.IsPowerupWorks = false;
    }

    private void BurnCell(Cell fromCell, Cell toCell)
    {
        if (fromCell == null) //if we use power-up anywhere (not spreading from existing fire spot)
            MusicManager.playSound("fire_powerup_start");
        else //if we do spreading from existing spot
            MusicManager.playSound("fire_powerup_extend");
        
        // The cell stays locked while it burns; `FinishFireOnCell` unlocks it only if it is still
        // ice.
        toCell.Locked = true;
        GameObject instance = MatchAnimFabrik.InstantiateBoardEffect("FireAnimation", toCell.gameObject);
        if (!_fireEffects.ContainsKey(toCell)) {
            _fireEffects[toCell] = instance;
        }

        if (toCell.IsGem()) {
            _board.SetBoardValue(BoardValueType.BVT_CollectPortalGem, 0, 0, toCell.BoardPos);
        }
    }

    private void CreateBlackDust(Cell cell, GameObject objToBurn)
    {
        LeanTween.alpha(objToBurn, 0.0f, 0.2f);

        GameObject blackDust = MatchAnimFabrik.InstantiateBoardEffect("Ash", cell.gameObject);

        Object.Destroy(blackDust, 1.0f);

        _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_POWERUP_PER_PIECE);
    }

    private void StopFireEffectInGameObject(GameObject obj)
    {
        ParticleSystem particleSystem = obj.GetComponent<ParticleSystem>();
        if (particleSystem != null)
        {
            ParticleSystem.MainModule main = particleSystem.main;
            // Only looping is turned off; objects without a particle system are left as they are.
            main.loop = false;
        }
    }   

    private void FinishFireOnCell(Cell cell)
    {
        // The indexer requires an entry for the cell, which `BurnCell` stored before this call was
        // scheduled.
        GameObject fireEffect = _fireEffects[cell];
        StopFireEffectInGameObject(fireEffect);
        // Disable fire effect in childs.
        foreach (Transform child in fireEffect.transform)
        {
            StopFireEffectInGameObject(child.gameObject);
        }

        Object.Destroy(fireEffect);
        _fireEffects.Remove(cell);

        // Marks the ice for bomb removal and releases the lock that `BurnCell` set.
        if (cell.IsIce())
        {
            cell.RemoveIceWithBomb = true;
            cell.Locked = false;
        }

        cell.DestroyedWithBombOrPowerup = true;
        List<Cell> cells = new List<Cell>();
        cells.Add(cell);
        // `OnMatch` takes a list, so the single cell is wrapped in one.
        _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, cells);

        _board.AddParalelAction(new GetCellAction(_board, cell, false));
        _board.SetMustRefresh(cell.AreaIndex, RefreshType.RT_Normal);

        _newlySpreadedCells.Remove(cell);

        // The stagger makes the last scheduled cell the last to finish, so completion follows the
        // final burn.
        if (_newlySpreadedCells.Count == 0)
        {
            SetComplete();
        }
    }

    private static bool CouldBurnCell(Cell cell, ChipType dropedChipType)
    {
        // A cell qualifies when it is unlocked and is either a crate tile or ice. From
        // `White_Cucumber` upward, an unlocked, unchained cell with the same chip type as the
        // dropped chip also qualifies.
        bool can = !cell.Locked && (cell.TileType == TileType.TT_Crate || cell.IsIce());

        if (dropedChipType >= ChipType.White_Cucumber)
        {
            can = can || (dropedChipType == cell.ChipType && !cell.IsChain() && !cell.Locked);
        }

        return can;
    }

    public override void Update(float dt)
    {
        base.Update(dt);

        _worker.UpdateActions(dt);
    }

    public override bool CanRunBonus()
    {
        return true;
    }

    public override bool CanFinishBonus()
    {
        return false;
    }

    /// <summary>
    /// Returns an empty list whatever the arguments; `Start` finds its cells by scanning the board
    /// itself.
    /// </summary>
    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
    {
        List<Cell> cells = new List<Cell>();

        return cells;
    }

    /// <summary>
    /// Accepts unlocked cells inside `ActiveRect` that are an enabled unchained chip, a crate cell
    /// with a crate tile, or ice.
    /// </summary>
    public static bool CanGetCell(MatchBoard board, Cell tc)
    {
        if (tc && !tc.Locked)
        {
            if ((tc.Enabled && tc.IsChip() && !tc.Locked && !tc.IsChain()) ||
                (tc.CellType == CellType.CT_Crate && tc.TileType == TileType.TT_Crate) ||
                tc.IsIce())
            {
                if (MatchHelperTools.IsPointInRect(tc.BoardPos, board.ActiveRect))
                    return true;
            }
        }
        return false;
    }
}
