/*
 * A power-up that lets the player smash single cells by clicking, with a hit budget drawn from its
 * upgrade level. Start shows a hit counter. Each accepted click locks the cell, plays a smash
 * animation and schedules SmashCell 0.1 s later on a private action worker that Update advances.
 * SmashCell plays the effects, feeds the cell into the board's match handling, updates the
 * counter, and completes the power-up when no hits remain. End hides the counter and reports the
 * use, unless Break ended it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MorningStar : PowerUpsBase
{
    private ZActionWorker _worker;
    private int           _hitsCount;
    private bool          _breaked;

    public MorningStar()
    {
        _worker    = new ZActionWorker();
        // The hit budget is the saved Morningstar upgrade level plus MORNING_STAR_START_HIT.
        _hitsCount = Singleton<GameManager>.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] + MatchConsts.MORNING_STAR_START_HIT;
        _breaked   = false;
        IsUsed     = false;
    }

    /// <summary>
    /// Becomes true on the first accepted click and never resets.
    /// </summary>
    public bool IsUsed { get; private set; }

    public override void Update(float dt)
    {
        base.Update(dt);
        _worker.UpdateActions(dt);
    }

    public override void End()
    {
        base.End();

        EventData evt1 = new EventData("OnMorningstarCounterHideEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnMorningstarCounterHideEvent(evt1);

        // Break sets this flag, so an aborted power-up does not report a use.
        if(_breaked == false)
        {
            EventData evt = new EventData("OnPowerUpUsedEvent");
            evt.Data["type"] = (int)_type;
            Singleton<GameManager>.Instance.EventManager.CallOnPowerUpUsedEvent(evt);
        }
    }

    public override void Start()
    {
        base.Start();

        EventData evt = new EventData("OnMorningstarCounterShowEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnMorningstarCounterShowEvent(evt);

        UpdateCounter();
    }

    public override bool CanRunBonus()
    {
        return true;
    }

    /// <summary>
    /// Returns at most one cell: the one at pos if CanGetCell accepts it and it is not
    /// CT_ItemInRock, otherwise an empty list. The base version returns null.
    /// </summary>
    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
    {
        List<Cell> cells = new List<Cell>();

        Cell tc = board.GetCell(pos.x, pos.y);
        if(CanGetCell(board, tc) && tc.CellType != CellType.CT_ItemInRock)
        {
            cells.Add(tc);
        }
        return cells;
    }

    public static bool CanGetCell(MatchBoard board, Cell tc)
    {
        if (tc)
        {
            // Unlike the base check, a crate qualifies without the enabled, chip, lock and movable
            // tests, but it must still lie inside ActiveRect.
            if (((tc.Enabled && tc.IsChip() && !tc.Locked && !tc.ChipAttributes.ContainsAttr(CellAttribute.CA_DontMove)) || tc.CellType == CellType.CT_Crate) && MatchHelperTools.IsPointInRect(tc.BoardPos, board.ActiveRect))
            {
                return true;
            }
        }
        return false;
    }

    public override bool OnMouseDown(Cell cell)
    {
        if(_hitsCount > 0)
        {
            // Locked so nothing else takes the cell during the 0.1 s delay; SmashCell unlocks it.
            cell.Locked = true;

            EventData evt = new EventData("OnPlaySmashAnim");
            Singleton<GameManager>.Instance.EventManager.CallOnPlaySmashAnim(evt);

            _worker.AddParalelAction(new ExecuteAction(() => { SmashCell(cell); }, 0.1f));

            // Hits are spent at click time rather than at smash time, so fast clicks cannot go
            // over the budget.
            _hitsCount--;

            IsUsed = true;
        }

        // True only if hits remain after this click: with one hit left, a click smashes and
        // returns false.
        return _hitsCount >= 1;
    }

    private void UpdateCounter()
    {
        EventData evt = new EventData("OnMorningstarCounterUpdateEvent");
        evt.Data["count"] = _hitsCount;
        Singleton<GameManager>.Instance.EventManager.CallOnMorningstarCounterUpdateEvent(evt);
    }

    public void SmashCell(Cell cell)
    {
        // Tile types above 1 that are neither ice nor chain also get a GetTileAction.
        if ((int)cell.TileType > 1 && cell.IsIce() == false && cell.IsChain() == false)
        {
            ZAction getTileAction = new GetTileAction(_board, cell);
            _board.AddParalelAction(getTileAction);
        }

        _board.BoardShaker.ShakeBoard(0.03f, 0.2f);

        Vector3 pos = _board.ConvertPositionFromLocalToScreenSpace(cell.transform.position);
        WaveExploPostProcessing.Get(Camera.main).StartIt(pos, 0.01f);

        GameObject particle = MatchAnimFabrik.InstantiateBoardEffect("Bulava_particle", cell.gameObject);
        GameObject.Destroy(particle, 1f);

        MusicManager.playSound("morningstar_hit");

        if (cell.IsIce() == true)
            cell.RemoveIceWithBomb = true;

        cell.Locked = false;

        List<Cell> cells = new List<Cell>();

        // The cell is flagged as destroyed by a power-up before it goes through OnMatch.
        cell.DestroyedWithBombOrPowerup = true;
        cells.Add(cell);
        _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, cells);

        // A glowing chip is blown through BlowSpecialChip; any other cell is collected with
        // GetCellAction.
        if (cell.IsGlowingChip())
        {
            _board.BlowSpecialChip(cell);
        }
        else
        {
            _board.AddParalelAction(new GetCellAction(_board, cells, false));
        }

        _board.SetBoardValue(BoardValueType.BVT_CheckCrate, 0, 0, cell.BoardPos);
        _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_POWERUP_PER_PIECE);

        if (cell.IsGem() == true)
        {
            _board.SetBoardValue(BoardValueType.BVT_CollectPortalGem, 0, 0, cell.BoardPos);
        }

        UpdateCounter();

        // Completion happens on the last smash, not the last click, so the final delayed smash
        // runs before End.
        if (_hitsCount == 0)
        {
            SetComplete();
        }
    }

    public override void Break()
    {
        _breaked = true;
        SetComplete();
    }
}
