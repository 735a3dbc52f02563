using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Rules of a challenge board: the map's "fewestmoves" is the target, and every matching swap
/// counts as a move used.
/// </summary>
public class ChallengeLevelStrategy : IBoardStrategy
{
	private ZActionWorker _actionWorker;
	
	public ChallengeLevelStrategy()
	{
		_actionWorker = new ZActionWorker();
	}

	public void OnUnInit()
	{
	}
	
	public void OnInit(MatchBoard board)
    {
		board.MatchBoardData.FewestMoves = board.MapData.GetPropertyAsInt("fewestmoves");
    }

	public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{
		if (type == RefreshType.RT_Humman && !board.MatchHandled)
		{
			board.MatchBoardData.MovesUsed++;
		}
	}
	
	public void Update(MatchBoard board, float dt)
	{
		_actionWorker.UpdateActions(dt);                
	}
	
	public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
	{
		if (type == BoardValueType.BVT_SaveLevel)
		{			
		}
		else if (type == BoardValueType.BVT_RestoreLevel)
		{
		}
	}

	public void OnLevelComplete(MatchBoard board) {}
}
