/*
 * Each test boots the game with a new profile, reaches a match-3, challenge or level-list scene
 * through GameFlow, and drives the board mostly by direct swaps, board values and raised events.
 * Pointer or mouse input is used only for the level list, the cave entrance and the area map.
 * Level sets both level numbers before loading MATCH3, Battle builds on Level(10), and Board finds
 * the live board by tag after each load. Between steps, Run advances game time so animations, AI
 * turns and forms settle before assertions read board data, form texts or player items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game modes through the scenes and levels that hold them: the battle area of level 10 (behind its
/// battle-entrance obstacle), the secret cave of level 11, the challenge levels 66 and 67, relaxed mode, the
/// level list and the area map.
/// </summary>
public class ModesTests : GameTest
{
	public ModesTests()
	{
		Boot();
		NewProfile("g");
	}

	static MatchBoard Board()
	{
		return GameObject.FindWithTag("MatchManager").GetComponent<MatchManager>().GetBoard();
	}

	static MatchBoard Level(int level)
	{
		// CurrentLevelNumber and CurrentLevelNumberGlobal are both set before the transit, and
		// Run(4f) covers the scene load.
		Manager.Player.CurrentLevelNumber = Manager.Player.CurrentLevelNumberGlobal = level;
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
		Run(4f);
		return Board();
	}

	static void Click(UIConsts.FORM_ID form, string path)
	{
		PointerInput.Click(Manager.GameFlow.GetFormFromID(form).transform.Find(path).gameObject);
		Run(1f);
	}

	/// <summary>A possible swap of the active area, as the hint finds it.</summary>
	static void Swap(MatchBoard board)
	{
		List<Cell> moves = new List<Cell>();
		// The first two cells GetCanMatch lists are swapped; with fewer than two, the index
		// throws.
		board.MatchCore.GetCanMatch(board, moves, board.ActiveRect);
		Assert.True(board.SwapCell(moves[0], moves[1]));
	}

	/// <summary>Level 10 with its battle entrance opened: the camera is on the battle, its intro card shown and gone.</summary>
	static BattleData Battle()
	{
		MatchBoard board = Level(10);
		// BVT_UnlockObstacle with value 1 opens the entrance; the card is asserted at 3 s, and the
		// area type only after 4 s more.
		board.SetBoardValue(BoardValueType.BVT_UnlockObstacle, 1);
		Run(3f);
		Assert.Equal(UIConsts.FORM_ID.CAVE_BATTLE_WINDOW, GameFlow.CurrentActiveWindowId);
		Run(4f);
		Assert.Equal(BoardType.Battle, board.MatchBoardData.ActiveAreaData.BoardType);
		return board.MatchBoardData.ActiveAreaData.BattleData;
	}

	static void Attack(float damage)
	{
		// Raises the attack event directly at (0, 0) with the given damage; two seconds let the
		// meters update.
		EventData e = new EventData("OnAttackInBattle");
		e.Data["x"] = 0f;
		e.Data["y"] = 0f;
		e.Data["damage"] = damage;
		Manager.EventManager.CallOnAttackInBattle(e);
		Run(2f);
	}

	static string Text(UIConsts.FORM_ID form, string path)
	{
		return Manager.GameFlow.GetFormFromID(form).transform.Find(path).GetComponent<Text>().text;
	}

	/// <summary>
	/// No line of three and no swap making one, then one swap for each side: T at (0, 20), (1, 20) and (2, 19) (and
	/// (3, 20) for a line of four), U at (6, 20), (7, 20) and (8, 19).
	/// </summary>
	static void Layout(MatchBoard board, bool four)
	{
		for (int y = 12; y <= 20; y++)
			for (int x = 0; x < 9; x++)
			{
				Cell cell = board.GetCell(x, y);
				// Base types (x + y) % 5 + 1 run 1 to 5 along each row and column, so neighbours
				// always differ: (0, 20), (1, 20) and (2, 20) get 1, 2 and 3.
				cell.ChipType = (ChipType)((x + y) % 5 + 1);
				// For (2, 19), y == 20 is false and x == 2 is true, so it takes type 9; (2, 20)
				// has both true and keeps its base type; with four, (3, 20) gives true against
				// false and takes 9.
				if (y >= 19 && (x < 3 || x > 5 || (four && x == 3)) && (y == 20) != (x == 2 || x == 8))
					cell.ChipType = x < 4 ? (ChipType)9 : (ChipType)10;
				cell.UpdateChipObject();
			}
	}

	[Fact]
	public void AfterThePlayersMatchTheAiSwapsOnItsTurnAndHandsTheTurnBack()
	{
		BattleData battle = Battle();
		MatchBoard board = Board();
		Layout(board, false);

		// Swapping (2, 19) with (2, 20) moves the type-9 chip into row 20 beside (0, 20) and (1,
		// 20), making a line of three.
		Assert.True(board.SwapCell(board.GetCell(2, 19), board.GetCell(2, 20)));
		Run(2f);
		Assert.Equal(BattlePlayer.Enemy, battle.ActiveBattlePlayer);
		// Six more seconds cover the enemy's swap; MovesUsedBattle 2 counts the moves of both
		// sides.
		Run(6f);

		Assert.Equal(2, board.MatchBoardData.MovesUsedBattle);
		Assert.Equal(BattlePlayer.Player, battle.ActiveBattlePlayer);
	}

	[Fact]
	public void AMatchOfFourEndsTheTurnOnlyOnceItsChipsHaveFlownAndFallen()
	{
		BattleData battle = Battle();
		MatchBoard board = Board();
		Layout(board, true);
		bool moving = false;
		// Records whether any fly, fall or new-cell action was still queued when a turn ended;
		// false after the run means each turn ended only once those actions had settled.
		EventManager.OnEndBattleTurn += e => moving |= board.GetAAction().Exists(a => a is FlyCellToCenterAction || a is FallCellAction || a is NewCellAction);

		Assert.True(board.SwapCell(board.GetCell(2, 19), board.GetCell(2, 20)));
		Run(10f);

		Assert.False(moving);
		Assert.Equal(BattlePlayer.Player, battle.ActiveBattlePlayer);
		Assert.Equal(2, board.MatchBoardData.MovesUsedBattle);
	}

	[Fact]
	public void AnAttackThatEmptiesTheEnemyMeterWinsTheBattleAndItsGold()
	{
		BattleData battle = Battle();
		MatchLevelData data = Board().MatchBoardData;
		float gold = data.CollectedResources[ResourceType.Gold];

		// The sequence damage alone takes the enemy meter to 80/100, short of a win.
		Attack(MatchConsts.DAMAGE_SEQUENCE);
		Assert.Equal("80/100", Text(UIConsts.FORM_ID.MATCH3_MAIN_MENU, "EnemyDefenceMeter/DefenceCounter"));
		Assert.False(battle.Finished);
		Attack(100);

		Assert.True(battle.Finished);
		Assert.Equal(BoardType.None, data.ActiveAreaData.BoardType);
		Assert.Equal(Localer.GetText("battle_won"), Text(UIConsts.FORM_ID.CONFIRM_WINDOW, "ConfirmWindowFon/Text"));
		Click(UIConsts.FORM_ID.CONFIRM_WINDOW, "ButtonOk");
		Run(3f);
		// The battle's gold reaches the level's resources only after Ok and a further 3 s.
		Assert.Equal(gold + Consts.GOLD_PER_BATTLE, data.CollectedResources[ResourceType.Gold]);
	}

	[Fact]
	public void AnAttackThatEmptiesThePlayersMeterLosesAndTheReplayRestoresBothMeters()
	{
		BattleData battle = Battle();
		// With the enemy active, the attack drains the player's meter to 0 and asks for a replay
		// instead of finishing the battle.
		battle.ActiveBattlePlayer = BattlePlayer.Enemy;

		Attack(100);

		Assert.Equal(0, battle.PlayerMeter);
		Assert.False(battle.Finished);
		Assert.Equal(Localer.GetText("confirm_replay_battle"), Text(UIConsts.FORM_ID.CONFIRM_WINDOW, "ConfirmWindowFon/Text"));
		// Yes is the replay: both meters then read full and the player moves first.
		Click(UIConsts.FORM_ID.CONFIRM_WINDOW, "ButtonYes");
		Assert.Equal(battle.PlayerMeterFull, battle.PlayerMeter);
		Assert.Equal(BattlePlayer.Player, battle.ActiveBattlePlayer);
		Assert.Equal("100/100", Text(UIConsts.FORM_ID.MATCH3_MAIN_MENU, "PlayerDefenceMeter/DefenceCounter"));
	}

	[Fact]
	public void TheTreasureMapOpensTheCaveAndItsBottomPaysANuggetAndLeadsBack()
	{
		MatchBoard board = Level(11);
		MatchLevelData data = board.MatchBoardData;
		Manager.Player.AddObstacleItem(GameData.ItemType.treasure_map);
		Manager.EventManager.CallOnTryUnlockCaveEvent(new EventData("OnTryUnlockCaveEvent"));
		Run(3f);

		// A raw mouse press and release over cell (4, 9), converted from world to screen by the
		// board's camera, enters the cave.
		Input.mousePosition = board.GetCamera().WorldToScreenPoint(board.GetCell(4, 9).transform.position);
		Input.SetMouseButton(0, true);
		Run(0.1f);
		Input.SetMouseButton(0, false);
		Run(3f);
		Assert.Equal(BoardType.Cave, data.ActiveAreaData.BoardType);
		Assert.Equal(ECaveState.Visited, data.BadgeStatistic.CaveState);
		Assert.Equal(UIConsts.FORM_ID.CAVE_BATTLE_WINDOW, GameFlow.CurrentActiveWindowId);
		Run(4f);
		int nuggets = Manager.Player.GetItemsCount(GameData.ItemType.gold_nugget);

		// Getting the tile at (4, 20) leaves the cave open; only (4, 21) completes it.
		board.SetBoardValue(BoardValueType.BVT_TileGet, (int)TileType.TT_Normal_2, (float)TileType.TT_Dirt, new BoardPos(4, 20));
		Assert.False(data.ActiveAreaData.CaveData.Completed);
		board.SetBoardValue(BoardValueType.BVT_TileGet, (int)TileType.TT_Normal_2, (float)TileType.TT_Dirt, new BoardPos(4, 21));
		Assert.True(data.ActiveAreaData.CaveData.Completed);
		Run(10f);

		Assert.Equal(nuggets + Consts.GOLD_NUGGETS_PER_CAVE, Manager.Player.GetItemsCount(GameData.ItemType.gold_nugget));
		Assert.Equal(ECaveState.Completed, data.BadgeStatistic.CaveState);
		Assert.Equal(0, data.ActiveArea);
	}

	[Fact]
	public void AChallengeChosenFromTheListAndClearedInItsFewestMovesEarnsTheBadge()
	{
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST);
		Run(2f);
		PointerInput.Click(GameObject.Find("ChallengeLevel_67"));
		Run(4f);
		MatchBoard board = Board();
		MatchLevelData data = board.MatchBoardData;
		Assert.Equal(UIConsts.SCENE_ID.MATCH3_CHALLANGE, Manager.GameFlow.GetCurrentScene());
		Assert.Equal(2, data.FewestMoves);

		for (int i = 0; i < 2; i++)
		{
			// The same swap at (4, 2) and (4, 3) is made twice, which uses exactly the 2 moves.
			Assert.True(board.SwapCell(board.GetCell(4, 2), board.GetCell(4, 3)));
			Run(3f);
		}
		Assert.Equal("Moves left: 0", Text(UIConsts.FORM_ID.CHALLENGE_MAIN_MENU, "Amadeus/MovesText"));
		Run(4f);

		Assert.Equal(UIConsts.FORM_ID.CHALLENGE_STATISTIC_WINDOW, GameFlow.CurrentActiveWindowId);
		Assert.Equal("2", Text(UIConsts.FORM_ID.CHALLENGE_STATISTIC_WINDOW, "ChallengeStatisticWindowFon/MovesUsedCounterText"));
		// A fully visible MovesCheck and BadgesStage 1 show the target was met.
		Assert.Equal(1f, Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.CHALLENGE_STATISTIC_WINDOW).transform.Find("ChallengeStatisticWindowFon/MovesCheck").GetComponent<CanvasGroup>().alpha);
		Assert.Equal(1, Manager.Settings.User.BadgesStage);
	}

	[Fact]
	public void AChallengeTakesNoNewChipsAndAMoveOverItsFewestFailsTheBadge()
	{
		// Only CurrentLevelNumber is set here, and the scene is entered directly rather than from
		// the list.
		Manager.Player.CurrentLevelNumber = 67;
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3_CHALLANGE);
		Run(4f);
		MatchBoard board = Board();
		// Lowering the target to 1 makes the second swap one move over it.
		board.MatchBoardData.FewestMoves = 1;

		Assert.True(board.SwapCell(board.GetCell(4, 0), board.GetCell(4, 1)));
		Run(3f);
		// Both swapped cells are empty after the match, so no new chips fall in.
		Assert.False(board.GetCell(4, 0).IsChip());
		Assert.False(board.GetCell(4, 1).IsChip());
		Assert.True(board.SwapCell(board.GetCell(4, 2), board.GetCell(4, 3)));
		Run(7f);

		Assert.Equal(UIConsts.FORM_ID.CHALLENGE_STATISTIC_WINDOW, GameFlow.CurrentActiveWindowId);
		Assert.Equal(2, board.MatchBoardData.MovesUsed);
		// A fully visible MovesCross and BadgesStage 0 mark the missed target, with MovesUsed at
		// 2.
		Assert.Equal(1f, Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.CHALLENGE_STATISTIC_WINDOW).transform.Find("ChallengeStatisticWindowFon/MovesCross").GetComponent<CanvasGroup>().alpha);
		Assert.Equal(0, Manager.Settings.User.BadgesStage);
	}

	[Fact]
	public void RelaxedModeSpendsNoMoveSoTheLastOneNeverRunsOut()
	{
		MatchBoard board = Level(3);
		// With one move left, the relaxed swap keeps the count at 1 and the board Normal; the next
		// swap, made without relaxed mode, leaves the board Failed.
		board.MatchBoardData.MoveCount = 1;
		Manager.Player.RelaxedMode = true;

		Swap(board);
		Run(3f);
		Assert.Equal(1, board.MatchBoardData.MoveCount);
		Assert.Equal(GameBoardState.GBS_Normal, board.BoardState);

		Manager.Player.RelaxedMode = false;
		Swap(board);
		Run(3f);
		Assert.Equal(GameBoardState.GBS_Failed, board.BoardState);
	}

	[Fact]
	public void TheLevelListOpensTheClickedLevel()
	{
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST);
		Run(2f);

		PointerInput.Click(GameObject.Find("LevelBtn_12"));
		Run(4f);

		Assert.Equal(UIConsts.SCENE_ID.MATCH3, Manager.GameFlow.GetCurrentScene());
		// The map object named MV_R12 shows that the clicked level's map is the one loaded.
		Assert.Equal("MV_R12", Board().MapData.MapObject.name);
	}

	[Fact]
	public void TheAreaMapJumpsToAnOpenedAreaClickedOnIt()
	{
		BattleData battle = Battle();
		GameObject map = GameObject.Find("SuperMap");
		PointerInput.Down(map, map.transform.position);
		Run(1f);
		Assert.Equal(UIConsts.FORM_ID.SUPER_MAP_WINDOW, GameFlow.CurrentActiveWindowId);

		// Area 0's cell (4, 4): the map spans rows 0..20 around cell (4, 10), 313 / 10 pixels a cell.
		GameObject window = Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.SUPER_MAP_WINDOW);

		// 190 / 31.3 is about 6 cells up from row 10, which lands on row 4, and 10 pixels stays
		// inside column 4.
		PointerInput.Down(window, window.transform.Find("SuperMapFon/AImage").position + new Vector3(10, 190, 0));
		Run(2f);

		Assert.Equal(0, Board().MatchBoardData.ActiveArea);
		Assert.Equal(UIConsts.FORM_ID.NONE, GameFlow.CurrentActiveWindowId);
	}
}
