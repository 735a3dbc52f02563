using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Only runs queued actions each frame; it has no other board rules.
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
    }

	public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{
		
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
