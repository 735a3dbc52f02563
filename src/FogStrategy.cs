/*
 * Clears fog cells that sit orthogonally next to cells removed by a match or checked through
 * BVT_CheckCrate, or a single cell named through BVT_ClearFogOnCell. Clearing collects any hidden
 * item and turns off the particle fog. It hides the blocker sprite and destroys the blocker after
 * 2 s. After 0.8 s the cell becomes a normal enabled cell, its area is refreshed and the minimap
 * is told to redraw it.
 */
using UnityEngine;
using System.Collections.Generic;

public class FogStrategy : IBoardStrategy
{
	private MatchBoard _board;

	public FogStrategy() {}

	public void OnUnInit() {}
	
	public void OnInit(MatchBoard board) {
		_board = board;
	}

	public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{
		foreach (Cell cell in aDellCell)
		{
			CheckFog(board, cell.BoardPos);
		}
	}
	
	public void Update(MatchBoard board, float dt) {}
	
	public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
	{
		if (type == BoardValueType.BVT_CheckCrate)
		{
			CheckFog(board, boardPos);
		}
		else if (type == BoardValueType.BVT_ClearFogOnCell)
		{
			Cell cell = _board.GetCell(boardPos);
			ClearFogOnCell(cell);
		}
		else if (type == BoardValueType.BVT_SaveLevel)
		{			
		}
		else if (type == BoardValueType.BVT_RestoreLevel)
		{
		}
	}
	
	private void CheckFog(MatchBoard board, BoardPos cellPos)
	{
		for (int diffY = -1; diffY <= 1; diffY++)
		{
			for (int diffX = -1; diffX <= 1; diffX++)
			{
				// Only the four orthogonal neighbours pass this test. The centre and the diagonals
				// have equal absolute offsets.
				if (Mathf.Abs(diffX) != Mathf.Abs(diffY))
				{
					Cell cell = board.GetCell(cellPos.x + diffX, cellPos.y + diffY);
					if (cell != null && cell.CellType == CellType.CT_Fog)
					{
						ClearFogOnCell(cell);
					}
				}
			}
		}
	}
	
	private void ClearFogOnCell(Cell cell)
	{
		MusicManager.playSound("fog tile disappears");

		// Any hidden item is collected even when the cell has no blocker object.
		if (cell.HiddenItem != GameData.ItemType.None)
		{
			_board.SetBoardValue(BoardValueType.BVT_CollectItem, 0, 0, cell.BoardPos);
		}

		if (cell.BlockerGameObject != null)
		{
			Transform t = cell.BlockerGameObject.transform.GetChild(0);
			if (t != null)
			{
				ParticleFogController fog = t.GetComponent<ParticleFogController>();
				if (fog != null)
				{
					fog.TurnOffFog();
				}
			}
			cell.BlockerGameObject.GetComponent<SpriteRenderer>().enabled = false;
			GameObject.Destroy(cell.BlockerGameObject, 2.0f);
			LeanTween.delayedCall(0.8f, () => { UnlockCell(cell); });
			// The reference is cleared right away, so a second clear on the same cell skips the
			// fade, destroy and unlock steps already scheduled.
			cell.BlockerGameObject = null;
		}
	}
	
	/// <summary>
	/// Runs 0.8 s after the fog fades. It turns the cell into a normal, enabled cell, marks its
	/// area for refresh and asks the minimap to update that position.
	/// </summary>
	private void UnlockCell(Cell cell)
	{
		cell.CellType = CellType.CT_Normal;
		cell.Enabled = true;
		_board.SetMustRefresh(cell.AreaIndex, RefreshType.RT_Normal);

		EventData e = new EventData("OnMinimapUpdateCellNeededEvent");
		e.Data["x"] = cell.BoardPos.x;
		e.Data["y"] = cell.BoardPos.y;
		Singleton<GameManager>.Instance.EventManager.CallOnMinimapUpdateCellNeededEvent(e);
	}

	public void OnLevelComplete(MatchBoard board) {}
}
