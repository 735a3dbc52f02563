/*
 * Turns board value notifications into resources collected in the match and announces them through
 * GameManager events. Tile pickups and won gold show a screen-space effect, then are credited one
 * second later. Resource amounts sent by other strategies are credited at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourcesStrategy : IBoardStrategy
{
	MatchBoard _board;
	
	public ResourcesStrategy ()
	{
		
	}
	
	public void OnUnInit()
	{

	}
	
	public void OnInit (MatchBoard board)
	{
		_board = board;
	}

	public void CreateResourceEffect(Vector3 pos, int chipType)
	{
		pos = _board.ConvertPositionFromLocalToScreenSpace(pos);

		EventData data = new EventData("OnShowAddResourceEffect");
		data.Data["x"] = pos.x;
		data.Data["y"] = pos.y;
		data.Data["type"] = chipType;
		Singleton<GameManager>.Instance.EventManager.CallOnShowAddResourceEffect(data);
	}
	
	public void OnMatch (MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{

	}
	
	/// <summary>
	/// Adds to the player's MatchBoardData totals, not the board argument's, then broadcasts the
	/// running total truncated to int.
	/// </summary>
	private void ReceiveResource(MatchBoard board, ResourceType rt, float count)
	{
		Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources [rt] += count;
		
		float total = Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[rt];
		EventData data = new EventData("OnResourceCollectedInMatch3Event");
		data.Data["type"] = rt;
		data.Data["amount"] = (int)total;
		Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedInMatch3Event(data);
		
	}
	
	public void Update (MatchBoard board, float dt)
	{
	}
	
	public void ReceiveGoldResourceForLevelTileDelayer()
	{
		ReceiveResource (_board, ResourceType.Gold, Consts.GOLD_PER_GOLD_TILE);
	}

	public void ReceiveGoldResourceDelayer(int amount)
	{
		ReceiveResource (_board, ResourceType.Gold, amount);
	}
	
	public void OnSetValue (MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
	{
		// For BVT_TileGet, value carries the tile type as a float; only level tiles give gold,
		// GOLD_PER_GOLD_TILE after one second.
		if (type == BoardValueType.BVT_TileGet) {
			TileType tt = (TileType)(int)value;
			if(tt == TileType.TT_LevelTile )
			{
				Cell c = board.GetCell(boardPos);
				CreateResourceEffect(c.transform.position, 1);
				LeanTween.delayedCall(1.0f, () => {
					ReceiveGoldResourceForLevelTileDelayer();
				});
			}
		} else if (type == BoardValueType.BVT_WonGold) {
			Cell c = board.GetCell(boardPos);
			CreateResourceEffect(c.transform.position, 1);
			LeanTween.delayedCall(1.0f, () => {
				ReceiveGoldResourceDelayer(id);
			});
		} else if (type == BoardValueType.BVT_ReceiveResource ) {
			
			// id is the ResourceType; value is truncated to int before being added.
			ReceiveResource(board, (ResourceType)id, (int)value);
			
		}else if (type == BoardValueType.BVT_SaveLevel) {


		} else if (type == BoardValueType.BVT_RestoreLevel) {
			
			
		}
	}
	
	public void OnLevelComplete (MatchBoard board)
	{
		
	}
}
