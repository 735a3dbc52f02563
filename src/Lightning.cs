/*
 * Strikes every chip across the active rect that shares the selected cell's chip type. `Start`
 * gathers those cells and sorts them nearest-first to `_pos`. It locks each one and staggers
 * `AddCellWithLightning` every 0.03 s from 0.1 s, then draws one branch bolt.
 * `AddCellWithLightning` either detonates glowing chips or records the cell in `_cells` and fades
 * it 0.2 s later. `Update` animates branches, advances the worker and completes one second after
 * the last strike. `End` unlocks, matches and collects the recorded cells.
 */
using System.Collections.Generic;
using UnityEngine;

public class Lightning : PowerUpsBase
{
    private GameObject _branchPrefab;
    private GameObject _boltPrefab;
    private List<GameObject> _branchesObj;
    private float _time;
    private float _endTime;
    private ZActionWorker _worker;
    private List<Cell> _cells;

    public Lightning()
    {
        _time = 0;
        _endTime = 5f;
        _worker = new ZActionWorker();
        _cells = new List<Cell>();
        _branchesObj = new List<GameObject>();
    }

    public override bool OnMouseDown(Cell cell)
    {
        // Tapping is never consumed by this power-up.
        return false;
    }

    private void CreateBranchLightning(Vector3 pos1, Vector3 pos2)
    {
        GameObject branchGO = Object.Instantiate(_branchPrefab);
        BranchLightning branch = branchGO.GetComponent<BranchLightning>();
        branch.Initialize(pos1, pos2, _boltPrefab);

        _branchesObj.Add(branchGO);
    }

    public override void Start()
    {
        base.Start();

        _branchPrefab = Resources.Load("Prefabs/Match3/Board/Effects/Lightning/Branch", typeof(GameObject)) as GameObject;
        _boltPrefab = Resources.Load("Prefabs/Match3/Board/Effects/Lightning/Bolt", typeof(GameObject)) as GameObject;

        MusicManager.playSound("lightning");

        List<Cell> cells = GetCells(GameData.PowerUpType.Lightning, _board, _pos);

        List<Cell> tmpCells = new List<Cell>();
        // The cells are copied into `tmpCells` before sorting, so the order is set on this list
        // only.
        tmpCells.InsertRange(0, cells);

        
        // Sorts by ascending distance to `_pos`, so strikes spread outward from the selected
        // position.
        tmpCells.Sort((a, b) =>
        {
            float distA = a.BoardPos.DistanceTo(_pos);
            float distB = b.BoardPos.DistanceTo(_pos);

            if (distA > distB)
                return 1;
            else if (distA < distB)
                return -1;
            else
                return 0;
        });

        float delay = 0.1f;
        for (int i = 0; i < tmpCells.Count; i++)
        {
            Cell cell = tmpCells[i];
            cell.Locked = true;
            // The fourth cell, for example, is struck at 0.1 + 3 × 0.03 = 0.19 s.
            _worker.AddParalelAction(new ExecuteAction(() => { AddCellWithLightning(cell); }, delay));
            delay += 0.03f;
        }

        // With ten cells the delay reaches 0.1 + 10 × 0.03 = 0.4, so `_endTime` is 1.4 s.
        _endTime = delay + 1;

        // Indexing `[0]` needs `GetCells` to have returned at least one cell. The branch rises 6
        // units above the nearest one.
        Vector3 startPos = tmpCells[0].transform.position;
        CreateBranchLightning(startPos, startPos + new Vector3(0, 6, 0)  );
    }

    private void AddCellWithLightning(Cell cell)
    {
        

        GameObject instance = MatchAnimFabrik.InstantiateBoardEffect("Lightning", cell.gameObject);
        Object.Destroy(instance, 0.6f);


        // Glowing chips are detonated at once and unlocked. They never enter `_cells`, so `End`
        // does not process them.
        if (cell.IsGlowingChip())
        {
            _board.BlowSpecialChip(cell);
            cell.Locked = false;
        }
        else
        {
            _cells.Add(cell);

            // Tile pickup is skipped for ice and chain cells, which are handled in
            // `RemoveChipFromCell` instead.
            if (cell.TileType > TileType.TT_CoinTile && !cell.IsIce() && !cell.IsChain())
            {

                ZAction action = new GetTileAction(_board, cell);
                _board.AddParalelAction(action);
            }

            // Pieces with the `GlowingPieceX` or `GlowingPiece7` attributes, amphoras and bombs
            // are not faded. They stay locked in `_cells` until `End` unlocks them.
            if (!cell.ChipAttributes.ContainsAttr(CellAttribute.CA_GlowingPieceX) &&
                cell.ChipType != ChipType.Amphora && cell.ChipType != ChipType.Bomb &&
                !cell.ChipAttributes.ContainsAttr(CellAttribute.CA_GlowingPiece7))
            {
                _worker.AddParalelAction(new ExecuteAction(() => { RemoveChipFromCell(cell); }, 0.2f));
          
                // Ice and chain cells are taken out of `_cells`, so `End` leaves them alone. They
                // are collected on their own by `RemoveChipFromCell`.
                if (cell.IsIce() || cell.IsChain())
                {
                    _cells.Remove(cell);
                }
            }        
        }
    }

    /// <summary>
    /// Part two
    /// Destroy the chip
    /// </summary>
    private void RemoveChipFromCell(Cell cell)
    {
        // Ice and chain cells are unlocked and collected through their own cell action. Other
        // chips only have their visual faded to transparent, and `End` collects them.
        if (cell.IsIce() || cell.IsChain())
        {
            if(cell.IsIce())
                cell.Ice = 1;

            cell.Locked = false;
            _board.AddAction(new GetCellAction(_board, cell, false));
        }
        else if (cell.ChipGameObject != null )
        {
            LeanTween.alpha(cell.ChipGameObject, 0, 0.01f);
        }

        // Every cell struck here gets a crate check and per-piece score, whichever branch above
        // ran.
        _board.SetBoardValue(BoardValueType.BVT_CheckCrate, 0, 0, cell.BoardPos);
        _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_POWERUP_PER_PIECE);
    }

    public override void End()
    {
        base.End();

        foreach (GameObject branchObject in _branchesObj)
        {
            Object.Destroy(branchObject);
        }

        foreach (Cell tc in _cells)
        {
            tc.DestroyedWithBombOrPowerup = true;
            tc.Locked = false;
        }
        _board.MatchCore.CheckPowerUpChips(_board, _cells);

        _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, _cells);
        _board.AddAction(new GetCellAction(_board, _cells, false));

        _board.SetBoardValue(BoardValueType.BVT_EndBonus, (int)GameData.PowerUpType.Lightning, 0, BoardPos.Zero);

        _cells.Clear();
    }

    public override void Update(float dt)
    {

        // Walks backwards so `RemoveAt` does not skip a branch. Finished branches are destroyed;
        // the rest are advanced and drawn.
        for (int i = _branchesObj.Count - 1; i >= 0; i--)
        {
            BranchLightning branch = _branchesObj[i].GetComponent<BranchLightning>();
            if (branch.IsComplete)
            {
                Object.Destroy(_branchesObj[i]);
                _branchesObj.RemoveAt(i);
            }
            else
            {
                branch.UpdateBranch();
                branch.Draw();
            }
        }

        _worker.UpdateActions(dt);
        _time += dt;
        // `_endTime` is set in `Start`, so completion follows one second after the last scheduled
        // strike.
        if (_time > _endTime)
        {

            SetComplete();
        }
    }

    public override bool CanRunBonus()
    {
        Cell cell = _board.GetCell(_pos.x, _pos.y);
        // Requires a chip cell with a tile type above `TT_None` that is not a gem. `GetCells`
        // reads this cell's chip type.
        if (cell != null && cell.IsChip() && cell.TileType > TileType.TT_None && !cell.IsGem())
        {
            return true;
        }
        return false;
    }

    public override bool CanFinishBonus()
    {
        return false;
    }

    /// <summary>
    /// Unlike Fire's interior scan, this one includes the rect's edges (`&lt;=` on both bounds). It
    /// keeps cells that `PowerUpsBase.CanGetCell` accepts, that match the selected cell's chip type
    /// and that are not gems. The selected cell must exist once any candidate passes that check.
    /// </summary>
    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
    {
        List<Cell> cells = new List<Cell>();

        Cell selectedCell = board.GetCell(pos.x, pos.y);

        for (int dy = (int)board.ActiveRect.y; dy <= board.ActiveRect.w; dy++)
            for (int dx = (int)board.ActiveRect.x; dx <= board.ActiveRect.z; dx++)
            {
                Cell tc = board.GetCell(dx, dy);

                if (!PowerUpsBase.CanGetCell(board, tc))
                    continue;
                
                if (tc.ChipType == selectedCell.ChipType && !tc.IsGem())
                {
                    cells.Add(tc);
                }
            }

        return cells;
    }
}
