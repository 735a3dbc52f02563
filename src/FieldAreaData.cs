using System;
using UnityEngine;

/// <summary>
/// One play area of a level, built from its Tiled layer ("Main" or "New-N"). The layer property
/// "leveltype" (cave, battle, challenge, castle) sets the board type, otherwise Normal. The bounds
/// start empty and grow as MatchBoard.Init adds the area's cells.
/// </summary>
[Serializable]
public class FieldAreaData
{
	public int Index;
	public BoardType BoardType;
	public int ChipsSet;
	public bool Active;
	public BoardPos BoundRectTL;
	public BoardPos BoundRectRB;
	public BoardPos Center;
	public BadgeStatistic BadgeStatistic;
	public BattleData BattleData;
	public CaveData CaveData;
	public int GemBlockerKeys;
	public int PortalGems;
	public bool PlayedBoardClearedSound;
	public bool PlayedLevelTilesClearedSound;

	public FieldAreaData() { }

	public FieldAreaData(X_UniTMX.Layer layer, int index, int levelNumber)
	{
		Index = index;
		Active = index == 0;
		BoundRectTL = new BoardPos(int.MaxValue, int.MaxValue);
		BoundRectRB = new BoardPos(int.MinValue, int.MinValue);
		BadgeStatistic = new BadgeStatistic();
		BadgeStatistic.InitData();

		BoardType = BoardType.Normal;
		string levelType = layer.HasProperty("leveltype") ? layer.GetPropertyAsString("leveltype") : string.Empty;
		if (levelType == "cave") BoardType = BoardType.Cave;
		if (levelType == "battle") BoardType = BoardType.Battle;
		if (levelType == "challenge") BoardType = BoardType.Challenge;
		if (levelType == "castle") BoardType = BoardType.Castle;

		// The same chip set rule as Cell.OnAddTileToCell uses for the area's cells.
		if (layer.HasProperty("ChipsSet"))
		{
			ChipsSet = layer.GetPropertyAsInt("ChipsSet");
		}
		else
		{
			ChipsSet = (levelNumber % Consts.SETS_GROUPS_AMOUNT) * Consts.SETS_IN_GROUP_AMOUNT + (index % Consts.SETS_IN_GROUP_AMOUNT);
		}

		if (BoardType == BoardType.Battle)
		{
			BattleData = new BattleData();
			BattleData.EnemySkill = Singleton<GameManager>.Instance.GameData.EnemiesAiLevels[levelNumber - 1];
		}
	}

	public void CalcCenter()
	{
		Center = (BoundRectTL + BoundRectRB) / 2;
	}
}
