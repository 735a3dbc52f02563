using System;
using System.Collections.Generic;

/// <summary>
/// State of a battle area: whose turn it is, both defence meters (in percent, damage is taken off
/// them), both sequences and whether the player may leave the area now.
/// </summary>
[Serializable]
public class BattleData
{
	public float PlayerMeterFull = 100;
	public float EnemyMeterFull = 100;
	public float PlayerMeter;
	public float EnemyMeter;
	public BattlePlayer ActiveBattlePlayer;
	public BattleEnemyLogicDifficult EnemySkill;
	public bool Finished;
	public bool OpponentSkipsNextMove;
	public SequenceData SequencePlayer;
	public SequenceData SequenceEnemy;
	public int ActivatedPlayer = -1;
	public int ActivatedEnemy = -1;
	public List<ChipType> SeqPlayer = new List<ChipType>();
	public List<ChipType> SeqEnemy = new List<ChipType>();
	public AllowExitType AllowExitState;

	public BattleData()
	{
		Restart();
	}

	public void Restart()
	{
		PlayerMeter = PlayerMeterFull;
		EnemyMeter = EnemyMeterFull;
		ActiveBattlePlayer = BattlePlayer.Player;
		Finished = false;
		OpponentSkipsNextMove = false;
		AllowExitState = AllowExitType.Allow;
	}

	public void AllowExit()
	{
		AllowExitState = AllowExitType.Allow;
	}

	public void NotAllowExit()
	{
		AllowExitState = AllowExitType.NotAllow;
	}

	public void AllowMoveAgainExit()
	{
		AllowExitState = AllowExitType.PlayerMovesAgain;
	}

	public bool IsAllowExit()
	{
		return AllowExitState == AllowExitType.Allow;
	}

	public bool IsPlayerMovesAgain()
	{
		return AllowExitState == AllowExitType.PlayerMovesAgain;
	}
}
