/*
 * Turns match results into signals: for player-driven matches, and battle turns of either side, it
 * sends OnMatchSwapEvent with the two chip types involved, and for other matches it counts a
 * cascade and reports the count to the trophy system. _firstGlowPieceSequenceType carries a chip
 * type across calls for long match sequences, and _cascadeSize resets whenever this branch claims
 * a match.
 */
using UnityEngine;
using System.Collections.Generic;

public class SignalsStrategy : IBoardStrategy
{
	public SignalsStrategy ()
	{
		_firstGlowPieceSequenceType = ChipType.Reserved;
	}

	public void OnUnInit()
	{
	}

	public  void OnInit(MatchBoard board)
	{
		_cascadeSize = 0;
	}

	public  void OnMatch (MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{
		bool isBattle = board.MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle;
		bool isBoardOfBattleAndPlayer = false;
		BattlePlayer crtBattlePlayer = BattlePlayer.None;
		if (isBattle)
		{
			crtBattlePlayer = Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.ActiveBattlePlayer;
			isBoardOfBattleAndPlayer = crtBattlePlayer == BattlePlayer.Player || crtBattlePlayer == BattlePlayer.Enemy;
		}
		// A counted cascade is any match this branch doesn't claim; e.g. a human swap of three
		// Reds resets _cascadeSize to 0, and two chained refill matches then report 1 and 2.
		bool increaseCascade = true;
		if (type == RefreshType.RT_Humman || isBoardOfBattleAndPlayer)

		{
			if (aDellCell.Count > 0)
			{
				if (!board.MatchHandled || isBattle) //WORKAROUND only for battle
				{
					increaseCascade = false;

					if (isBoardOfBattleAndPlayer && crtBattlePlayer == BattlePlayer.Enemy)
					{
						increaseCascade = false;
					}

					// type1 is the chip type at lastCell when that cell was removed, else the
					// first removed cell's; type2 is the first different type found, or Reserved
					// when all match.
					ChipType type1 = aDellCell[0].ChipType;
					ChipType type2 = ChipType.Reserved;

					foreach (Cell c in aDellCell)
					{
						if (c.BoardPos == lastCell)
						{
							type1 = c.ChipType;
						}
					}

					foreach (Cell c in aDellCell)
					{
						if (c.ChipType != type1)
						{
							type2 = c.ChipType;
							break;
						}
					}
	
					// For more than three cells, a lastCell of Zero only remembers the first
					// cell's type; a later call pairs that remembered type with its own first
					// cell's type, or, with nothing remembered, sends type1 and type2.
					if (aDellCell.Count > 3)
					{
						if (lastCell == BoardPos.Zero) //all sequence
						{
							_firstGlowPieceSequenceType = aDellCell[0].ChipType;
						}
						else if (_firstGlowPieceSequenceType == ChipType.Reserved) //first chip or chips with swapping with other kind of chip in match4
						{
							CallOnMatchSwapEvent(type1, type2);
							_firstGlowPieceSequenceType = ChipType.Reserved;
						}
						else //last chip in glow sequence and it takes the first one as a second type
						{
							CallOnMatchSwapEvent(_firstGlowPieceSequenceType, aDellCell[0].ChipType);
							_firstGlowPieceSequenceType = ChipType.Reserved;
						}
					}
					else
					{
						// A remembered type stands in for type2 on a short match and is then
						// cleared.
						if (_firstGlowPieceSequenceType != ChipType.Reserved)
						{
							type2 = _firstGlowPieceSequenceType;
							_firstGlowPieceSequenceType = ChipType.Reserved;
						}
						CallOnMatchSwapEvent(type1, type2);
					}
				}
			}
		}

		// During the player's battle turn, a normal refresh that continues the cascade calls
		// AllowMoveAgainExit.
		if (increaseCascade && type == RefreshType.RT_Normal && isBattle)
		{
			if (Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.ActiveBattlePlayer == BattlePlayer.Player)
			{
				Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.AllowMoveAgainExit();
			}
		}

		if (increaseCascade)
		{
			_cascadeSize += 1;
			//FOR TROPHIES
			Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.HaveXConsecutiveMatchesWithOneMove, _cascadeSize, false);

		}
		else
		{
			_cascadeSize = 0;
		}
	}

	private void CallOnMatchSwapEvent(ChipType type1, ChipType type2)
	{
		EventData e = new EventData("OnMatchSwapEvent");
		e.Data["typeA"] = type1;
		e.Data["typeB"] = type2;
		Singleton<GameManager>.Instance.EventManager.CallOnMatchSwapEvent(e);
	}

	public  void Update(MatchBoard board, float dt)
	{
	}

	public  void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
	{
		if (type == BoardValueType.BVT_SaveLevel)
		{
		}
		else if (type == BoardValueType.BVT_RestoreLevel)
		{
		}
		else if (type == BoardValueType.BVT_TileGet)
		{
			// Reports the changed tile's position to the minimap.
			EventData e = new EventData("OnMinimapTileChangedEvent");
			e.Data["x"] = boardPos.x;
			e.Data["y"] = boardPos.y;
			Singleton<GameManager>.Instance.EventManager.CallOnMinimapTileChangedEvent(e);
		}
	}

	public void OnLevelComplete(MatchBoard board)
	{
	}

	/// <summary>
	/// Chip type held between OnMatch calls; Reserved means none is held.
	/// </summary>
	private ChipType _firstGlowPieceSequenceType;
	private int _cascadeSize;
}
