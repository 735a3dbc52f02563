/*
 * Clears the chips from one or more cells, first setting covered cells aside. Start drops iced,
 * gem, fog and spider-web cells from the list, and strips one chain level from unlocked chained
 * cells, which are locked but keep their chips. The rest are locked, lose any running fall action,
 * are reported, and may get a fading effect. The chip objects are cleared on the first Update
 * through an inner worker. End unlocks cells, requests a refresh and checks badges. Start raises
 * FallCellAction.FallCount and End lowers it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Action of geting chips in cell (0)
/// </summary>
public class GetCellAction : ZAction
{
	private float _time;
	private float _endTime;
	
	private List<Cell> _cells;
	private bool _couldRefresh;
	private MatchBoard _board;
	private bool _showEffect;
	private List<Cell> _lockedCells;
	private ZActionWorker _worker;
	
	public GetCellAction (MatchBoard board, Cell cell, bool showEffect = true)
	{
		Init ();
		
		BoardArea = cell.AreaIndex;
		_board = board;
		_cells.Add (cell);
		_showEffect = showEffect;
		
		// A single cell already marked CA_SpecialChecked, and not a gem, iced or chained, holds
		// for 0.3 s instead of 0.01 s.
		if (!cell.IsGem() && !cell.IsIce () && !cell.IsChain() && cell.ChipAttributes.ContainsAttr(CellAttribute.CA_SpecialChecked))
		{
			_endTime = 0.3f;
		}
	}
	
	public GetCellAction (MatchBoard board, List<Cell> aCell, bool showEffect)
	{
		Init ();
		
		if (aCell.Count > 0)
		{
			BoardArea = aCell[0].AreaIndex;
		}
		_board = board;
		_cells.AddRange (aCell);
		_showEffect = showEffect;
	}
	
	private void Init()
	{
		_worker = new ZActionWorker ();
		_time = 0;
		_endTime = 0.01f;
		_cells = new List<Cell>();
		_couldRefresh = true;
		_board = null;
		_showEffect = true;
		_lockedCells = new List<Cell>();
	}
	
	public void SetDuration (float duration)
	{
		_endTime = duration;
	}
	
	private void TryRemoveOneLevelOfChain(Cell cell)
	{
		if (cell.IsChain ())
		{
			cell.Chain--;
			cell.UpdateChainObject (_board, true);
		}
	}
	
	private void RemoveChipObjects ()
	{
		foreach (var it in _cells)
		{
			_board.RemovedChipsCount ++;
			it.ChipType = ChipType.None;
			it.UpdateChipObject ();	
		}
	}
	
	public override void Start ()
	{
		List<Cell> cellCopy = new List<Cell>();
		cellCopy.AddRange(_cells);
		
		foreach (var it in cellCopy)
		{
			_board.JustSwapedCells.Remove(it);
			
			it.ChipAttributes.Reset();
			
			// An iced cell's chip is never cleared here; if the cell was flagged for bomb removal,
			// all its ice goes at once.
			if (it.IsIce())
			{
				if (it.RemoveIceWithBomb)
				{
					it.RemoveIceWithBomb = false;
					it.Ice = 0;
					it.UpdateIceObject(true);
					it.DestroyedWithBombOrPowerup = false;
				}
				//ice is unlocked by falling of chip
				_cells.Remove(it);
			}
			// Chained cells that are already locked skip this branch and stay in the list.
			if (it.IsChain() && !it.Locked)
			{
				TryRemoveOneLevelOfChain(it);
				_cells.Remove(it);
				it.DestroyedWithBombOrPowerup = false;
				_lockedCells.Add(it);
				it.Locked = true;
			}
			
			if (it.IsGem() || it.CellType == CellType.CT_Fog || it.CellType == CellType.CT_SpiderWeb)
			{
				_cells.Remove(it);
				it.DestroyedWithBombOrPowerup = false;
			}
		}
		
		foreach (var it in _cells)
		{	
			it.Locked = true;
			// A running fall action, such as a SqueezeChipAction, is broken so it stops driving a
			// chip that is being removed.
			if (it.FallingAction != null)
			{
				it.FallingAction.Break ();
			}
			
			if (it.IsChip ())
			{
				_board.SetBoardValue(BoardValueType.BVT_ChipGet, (int)it.ChipType, 0, it.BoardPos);
				
				if (_showEffect)
				{
					_board.AddParalelAction (new GetCellEffectAction (_board, it) );
				}
			}
		}
		
		// Delay 0 on the inner worker, which Update runs before checking the end time, so chips
		// are cleared on the first frame even with the 0.01 s duration.
		_worker.AddParalelAction (new ExecuteAction (() => { RemoveChipObjects(); }, 0) );
		FallCellAction.FallCount ++;
	}
	
	public override void End ()
	{
		// Cells that something is falling into stay locked; _lockedCells holds the chain cells
		// locked in Start.
		foreach (var it in _cells)
		{
			if (!it.FallingIntoThisCell)
			{
				it.Locked = false;
			}
			it.DestroyedWithBombOrPowerup = false;
		}
		
		foreach (var it in _lockedCells)
		{
			if (!it.FallingIntoThisCell)
			{
				it.Locked = false;
			}
			it.DestroyedWithBombOrPowerup = false;
		}
		
		// Calling SetCouldRefresh(false) before End skips the refresh request.
		if (_couldRefresh)
		{
			_board.SetMustRefresh (BoardArea, RefreshType.RT_Normal);
		}
		
		_cells.Clear ();
		
		FallCellAction.FallCount --;
		
		BadgeStatistic badgeStatistic = _board.MatchBoardData.ActiveAreaData.BadgeStatistic;
		badgeStatistic.CheckBadge (_board);
		if (badgeStatistic.TriggeredBadge)
		{
			if (badgeStatistic.TriggeredBadge)
			{
				badgeStatistic.TriggeredBadge = false;
			}
			
			_board.UpdateBoardStatistic ();
		}
	}
	
	public override void Update (float dt)
	{
		_worker.UpdateActions (dt);
		
		_time += dt;
		float norma1 = _time / _endTime; 
		if (norma1 >= 1)
		{
			norma1 = 1;
			SetComplete ();
		}
	}
	
	public void SetCouldRefresh (bool refresh)
	{
		_couldRefresh = refresh;
	}
}
