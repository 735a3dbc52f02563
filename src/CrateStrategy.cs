/*
 * Breaks crates and blocking obstacles next to cleared cells. Each removed cell from a match, or
 * one position given through BVT_CheckCrate, is checked against its four orthogonal neighbours,
 * and each crate or blocker found is taken and scored.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrateStrategy : IBoardStrategy
{
	public CrateStrategy() {}

	public void OnUnInit() {}
	
	public void OnInit(MatchBoard board) {}

	public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell) 
	{
		foreach (Cell cell in aDellCell)
		{
			CheckCrate(board, cell.BoardPos);
		}
	}
	
	public void Update(MatchBoard board, float dt) 
	{
		
	}
	
	public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos) 
	{
		if (type == BoardValueType.BVT_CheckCrate)
		{
			CheckCrate(board, boardPos);
		}
		else if (type == BoardValueType.BVT_SaveLevel)
		{			
		}
		else if (type == BoardValueType.BVT_RestoreLevel)
		{
		}
	}

	private void CheckCrate(MatchBoard board, BoardPos cellPos)
	{
		for (int diffY = -1; diffY <= 1; diffY++)
		{
			for (int diffX = -1; diffX <= 1; diffX++)
			{
				// Equal absolute offsets are skipped, which excludes the centre (0,0) and the four
				// diagonals, leaving only the up, down, left and right neighbours.
				if (Mathf.Abs(diffX) != Mathf.Abs(diffY))
				{
					Cell cell = board.GetCell(cellPos.x + diffX, cellPos.y + diffY);
					// A null check covers neighbours off the board edge. Obstacles count only when
					// IsBlocker is true.
					if (cell != null && (cell.CellType == CellType.CT_Crate || (cell.CellType == CellType.CT_Obstacle && cell.IsBlocker())))
					{
						// The tile removal is queued as a board action, the cell is enabled, and
						// blocker points are added for it.
						ZAction action = new GetTileAction(board, cell);
						board.AddParalelAction(action);
						cell.Enabled = true;
						board.AddScorePoints(cell, MatchConsts.POINTS_FOR_BLOCKER);
					}
				}
			}
		}
	}

	public void OnLevelComplete(MatchBoard board) {}
}
