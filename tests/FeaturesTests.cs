/*
 * Plays the shipped levels' board features, obstacles and power-ups in the match-3 scene, one
 * fresh booted profile per test. Level loads a level through the game flow and returns its board.
 * Swap, Hover, Tap and ClickPowerUp drive the board through cell data, the fake mouse in Input and
 * the event manager, and Run advances the clock between steps. Clicks on UI buttons go through
 * PointerInput, which raises pointer events on the object's handlers as Unity's input module
 * would. Each test then checks the board data, the player's inventory, counters and gold, or the
 * active window.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Board features, obstacles and power-ups on the shipped levels that carry them, played in the
/// board scene as the game holds it (every strategy that MatchManager adds).
/// </summary>
public class FeaturesTests : GameTest
{
	/// <summary>
	/// The chip type that every Swap call here writes into the three cells it lines up, so the swap
	/// always completes a line of three.
	/// </summary>
	const ChipType T = (ChipType)9;

	/// <summary>
	/// xUnit builds a new instance for each fact, so every test boots the game and starts from a
	/// new profile named "f".
	/// </summary>
	public FeaturesTests()
	{
		Boot();
		NewProfile("f");
	}

	/// <summary>
	/// The level number must be set before the transit, because the scene is loaded by number.
	/// Run(4f) outlasts the fade-in, after which the first test sees the board pause end.
	/// </summary>
	static MatchBoard Level(int level)
	{
		Manager.Player.CurrentLevelNumber = level;
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
		Run(4f);
		return GameObject.FindWithTag("MatchManager").GetComponent<MatchManager>().GetBoard();
	}

	/// <summary>Sets chips (type, x, y, ...), swaps (x1, y1) with (x2, y2) and lets the board settle.</summary>
	static void Swap(MatchBoard board, int x1, int y1, int x2, int y2, params object[] chips)
	{
		// chips come in triples (type, x, y). For example, T,3,4,T,5,4,T,4,5 puts T at (3,4),
		// (5,4) and (4,5), and swapping (4,5) with (4,4) then brings T into (4,4), making a row of
		// three at y 4.
		for (int i = 0; i < chips.Length; i += 3)
		{
			Cell cell = board.GetCell((int)chips[i + 1], (int)chips[i + 2]);
			cell.ChipType = (ChipType)chips[i];
			// The cell's chip object is refreshed after its type changes, so what is drawn matches
			// the data before the swap.
			cell.UpdateChipObject();
		}
		// A refused swap fails the test here rather than leaving later asserts to fail for an
		// unclear reason.
		Assert.True(board.SwapCell(board.GetCell(x1, y1), board.GetCell(x2, y2)));
		Run(3f);
		// After three seconds, frames of 1/30 s are stepped while the board still has actions
		// queued, for at most 300 frames (ten seconds).
		for (int i = 0; i < 300 && board.GetAAction().Count > 0; i++) Run(1 / 30f);
	}

	/// <summary>
	/// The pointer is first parked at the screen origin so that moving it onto the cell is a change
	/// even if it already rested there; the second second lets any pop-up over that cell open.
	/// </summary>
	static void Hover(MatchBoard board, Cell cell)
	{
		Input.mousePosition = Vector3.zero;
		Run(0.1f);
		Input.mousePosition = board.GetCamera().WorldToScreenPoint(cell.transform.position);
		Run(1f);
	}

	/// <summary>
	/// A tap holds the left button for 0.1 s over the cell and then releases it.
	/// </summary>
	static void Tap(MatchBoard board, Cell cell)
	{
		Hover(board, cell);
		Input.SetMouseButton(0, true);
		Run(0.1f);
		Input.SetMouseButton(0, false);
		Run(0.1f);
	}

	/// <summary>
	/// Raises the power-up click event directly with the type as an int, skipping the dock button,
	/// and gives the board 0.2 s to enter the power-up mode.
	/// </summary>
	static void ClickPowerUp(GameData.PowerUpType type)
	{
		EventData e = new EventData("OnPowerUpClickedEvent");
		e.Data["type"] = (int)type;
		Manager.EventManager.CallOnPowerUpClickedEvent(e);
		Run(0.2f);
	}

	/// <summary>Finds the item on the dirt tile at (4, 7) and uses it from the pop-up of the obstacle at row 10.</summary>
	static ObstacleUnlockingData UseItemOnObstacle(MatchBoard board, GameData.ItemType item)
	{
		// Key 1 of the obstacle table is the obstacle this helper opens; the swap lines T up at
		// (3,7), (4,7) and (5,7), which digs up the item on the dirt tile.
		ObstacleUnlockingData obstacle = board.MatchBoardData.ObstaclesData[1];
		Swap(board, 4, 8, 4, 7, T, 3, 7, T, 5, 7, T, 4, 8);
		Assert.Equal(1, Manager.Player.GetObstcleItemsCount(item));
		Hover(board, board.GetCell(4, 10));
		// Hovering over the obstacle's cell opens its pop-up; the OK click must land on a hittable
		// object, or the assert fails.
		Assert.True(UnityEngine.EventSystems.PointerInput.Click(GameObject.Find("ButtonOk")));
		Run(2f);
		Assert.Equal(0, Manager.Player.GetObstcleItemsCount(item));
		return obstacle;
	}

	[Fact]
	public void ChipsDropInOnceTheBoardFadesInAndClearingEveryLevelTilePaysGoldAndShowsTheGoal()
	{
		// Loads the scene by hand instead of Level, so that the board can be checked one second
		// in, while it is still fading in.
		Manager.Player.CurrentLevelNumber = 2;
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
		Run(1f);
		MatchBoard board = GameObject.FindWithTag("MatchManager").GetComponent<MatchManager>().GetBoard();
		Assert.Equal(BoardPauseType.BPT_Input, board.PauseType);
		// During the fade-in the board still refuses input and the chips' art is fully
		// transparent.
		Assert.Equal(0f, board.GetCell(0, 0).ChipGameObject.transform.Find("art").GetComponent<SpriteRenderer>().color.a);
		Run(3f);
		Assert.Equal(BoardPauseType.BPT_None, board.PauseType);
		Assert.Equal(GameBoardState.GBS_Normal, board.BoardState);
		Assert.Equal(1f, board.GetCell(0, 0).ChipGameObject.transform.Find("art").GetComponent<SpriteRenderer>().color.a);
		Assert.Equal(4, board.MatchBoardData.BadgeStatistic.TotalLevelTiles);

		// Each swap makes a line of three at y 4 and then at y 3; together they clear all four
		// level tiles.
		Swap(board, 4, 5, 4, 4, T, 3, 4, T, 5, 4, T, 4, 5);
		Swap(board, 4, 2, 4, 3, T, 3, 3, T, 5, 3, T, 4, 2);

		Assert.Equal(4, board.MatchBoardData.BadgeStatistic.ClearedLevelTiles);
		// Only a lower bound is checked: four level tiles at the per-tile gold, while other gold
		// from the same moves may add to it.
		Assert.True(board.MatchBoardData.CollectedResources[ResourceType.Gold] >= 4 * Consts.GOLD_PER_GOLD_TILE);
		Assert.Equal(GameBoardState.GBS_LevelTilesCleared, board.BoardState);
	}

	[Fact]
	public void AnItemFoundOnTheBoardAndUsedOnItsObstacleOpensTheAreaBehindAndItsEyeButtonMovesBack()
	{
		MatchBoard board = Level(12);
		Assert.True(board.GetCell(4, 14).Locked);
		Vector3 background = GameObject.Find("BoardBackground").transform.position;

		// The key is found and used through the obstacle's pop-up; the extra two seconds let the
		// area open before the board is checked.
		ObstacleUnlockingData obstacle = UseItemOnObstacle(board, GameData.ItemType.OB_doorkey);
		Run(2f);

		Assert.True(obstacle.Unlocked);
		Assert.False(board.GetCell(4, 14).Locked);
		Assert.True(board.GetCell(4, 14).IsChip());
		Assert.Equal(1, board.MatchBoardData.ActiveArea);
		// The background has moved down, which shows that the camera followed the board into area
		// 1.
		Assert.True(GameObject.Find("BoardBackground").transform.position.y < background.y);

		// Hovering over the opened obstacle again shows its eye button fully opaque; clicking it
		// moves the board back to area 0.
		Hover(board, board.GetCell(4, 10));
		GameObject eye = GameObject.Find("ObstacleMoveButton");
		Assert.Equal(1f, eye.GetComponent<UnityEngine.UI.Image>().color.a);
		Assert.True(UnityEngine.EventSystems.PointerInput.Click(eye));
		Run(2f);
		Assert.Equal(0, board.MatchBoardData.ActiveArea);
	}

	[Fact]
	public void TheMinimapDrawsTheAreaThatAnObstacleOpensAndAClickOnAnotherOpenedAreaMovesTheBoardThere()
	{
		MatchBoard board = Level(12);
		MiniMap minimap = GameObject.Find("MiniMap").GetComponent<MiniMap>();
		Texture2D map = minimap.AImage.overrideSprite.texture;
		// Counts the black pixels of the minimap texture before the area opens, so that new
		// drawing shows as a higher count.
		int drawn = map.GetPixels().Count(c => c == Color.black);
		Assert.NotNull(minimap.MapNode.Find("MMObstacle_door(Clone)"));
		Vector3 background = GameObject.Find("BoardBackground").transform.position;

		UseItemOnObstacle(board, GameData.ItemType.OB_doorkey);
		Run(2f);
		Assert.Equal(1, board.MatchBoardData.ActiveArea);
		Assert.True(map.GetPixels().Count(c => c == Color.black) > drawn);
		Assert.Null(minimap.MapNode.Find("MMObstacle_door(Clone)"));

		// The pointer enters the map, then presses on the centre of area 0 (3 map pixels a cell, row 0 at the top).
		GameObject image = minimap.AImage.gameObject;
		UnityEngine.EventSystems.PointerInput.Move(image, image.transform.position);
		Run(0.5f);
		FieldAreaData area = board.MatchBoardData.AreaData[0];
		// Area 0's centre is turned from cell units into map pixels and then into a world point on
		// the image, which PointerInput treats as screen pixels.
		Vector2 point = image.transform.TransformPoint(area.Center.x * 3 - 300, (200 - area.Center.y) * 3 - 300, 0);
		// A press and release at one point with no move in between keeps the press eligible for a
		// click, so Up sends PointerClick to the image.
		UnityEngine.EventSystems.PointerInput.Down(image, point);
		UnityEngine.EventSystems.PointerInput.Up(image, point);
		Run(3f);

		Assert.Equal(0, board.MatchBoardData.ActiveArea);
		// Compares to two decimal places, since the board's return is animated and ends on a float
		// position.
		Assert.Equal(background.y, GameObject.Find("BoardBackground").transform.position.y, 2);
	}

	[Fact]
	public void AnObstacleThatNeedsAPuzzleOpensThePuzzleAndItsWinOpensTheArea()
	{
		// Marks every tutorial except "55" as shown, so that the only tutorial able to appear is
		// the one this obstacle's puzzle brings up.
		foreach (string id in Manager.GameData.XMLtutorialsData.Keys.Where(id => id != "55"))
			Manager.Player.SetTutorialShowed(id);
		Manager.Player.Tutorials = true;
		MatchBoard board = Level(14);

		ObstacleUnlockingData obstacle = UseItemOnObstacle(board, GameData.ItemType.OB_pipewrench);

		Assert.Equal(UIConsts.FORM_ID.TUTOR, GameFlow.CurrentActiveWindowId);
		// The OK button of the tutorial window leads on to the puzzle window; the obstacle must
		// stay locked until the puzzle is won.
		Assert.True(UnityEngine.EventSystems.PointerInput.Click(GameObject.Find("ButtonOk")));
		Run(1f);
		Assert.Equal(UIConsts.FORM_ID.MINIGAME_WINDOW, GameFlow.CurrentActiveWindowId);
		Assert.False(obstacle.Unlocked);
		GameObject window = Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.MINIGAME_WINDOW);
		// The win is triggered directly on the pipes board instead of solving the puzzle.
		window.GetComponentInChildren<PipesBoard>().OnWinMinigame();
		Run(5f);
		Assert.True(obstacle.Unlocked);
		Assert.False(board.GetCell(4, 14).Locked);
	}

	[Fact]
	public void AKeyFoundInTheGroundOpensTheChestFromItsPopupAndTheChestsItemReachesTheInventory()
	{
		MatchBoard board = Level(5);
		Cell chest = board.GetCell(4, 4);
		GameData.ItemType reward = chest.HiddenItem;
		Assert.NotEqual(GameData.ItemType.None, reward);
		int before = Manager.Player.GetItemsCount(reward);

		// The line at y 7 digs up the silver chest key on the dirt tile, so the inventory holds
		// exactly one.
		Swap(board, 4, 8, 4, 7, T, 3, 7, T, 5, 7, T, 4, 8);
		Assert.Equal(1, Manager.Player.GetItemsCount(GameData.ItemType.silver_treasure_chest_key));

		Hover(board, chest);
		// The click's result is not checked; the chest opening, the key spent and the reward
		// gained are.
		UnityEngine.EventSystems.PointerInput.Click(GameObject.Find("TCButtonOk"));
		Run(6f);

		Assert.True(board.MatchBoardData.TreasureChestsData[0].IsOpened);
		Assert.Equal(0, Manager.Player.GetItemsCount(GameData.ItemType.silver_treasure_chest_key));
		Assert.True(Manager.Player.GetItemsCount(reward) > before);
	}

	[Fact]
	public void AGoldChestTakesAGoldKey()
	{
		MatchBoard board = Level(5);
		// The chest's type becomes gold and both keys are given, so the test can show that the
		// gold key is spent and the silver one kept.
		board.MatchBoardData.TreasureChestsData[0].Type = TreasureChestType.TCT_ItemGold;
		Manager.Player.AddItem(GameData.ItemType.silver_treasure_chest_key, 1);
		Manager.Player.AddItem(GameData.ItemType.gold_treasure_chest_key, 1);

		Hover(board, board.GetCell(4, 4));
		UnityEngine.EventSystems.PointerInput.Click(GameObject.Find("TCButtonOk"));
		Run(6f);

		Assert.True(board.MatchBoardData.TreasureChestsData[0].IsOpened);
		Assert.Equal(0, Manager.Player.GetItemsCount(GameData.ItemType.gold_treasure_chest_key));
		Assert.Equal(1, Manager.Player.GetItemsCount(GameData.ItemType.silver_treasure_chest_key));
	}

	[Fact]
	public void MatchesBesideAResourceVeinPayGoldUntilItIsEmpty()
	{
		MatchBoard board = Level(3);
		// Single also asserts that level 3 has exactly one vein.
		ResourceVein vein = board.MatchBoardData.ResourceVeinsData.Single();

		Swap(board, 3, 4, 3, 3, T, 1, 3, T, 2, 3, T, 3, 4);

		// The first match beside the vein draws at least 9 from it, and every unit drawn is paid
		// as gold.
		Assert.True(vein.Capacity <= MatchConsts.ResourceVeinCapacity - 9);
		float gold = board.MatchBoardData.CollectedResources[ResourceType.Gold];
		Assert.Equal(MatchConsts.ResourceVeinCapacity - vein.Capacity, gold);
		// With only 3 left, the next match empties the vein and pays exactly 3 more gold.
		vein.Capacity = 3;
		Swap(board, 3, 4, 3, 3, T, 1, 3, T, 2, 3, T, 3, 4);
		Assert.True(vein.IsEmpty());
		Assert.Equal(gold + 3, board.MatchBoardData.CollectedResources[ResourceType.Gold]);
		Assert.True(board.GetCell(0, 0).FixedCellGameObject.activeSelf);
		Assert.Equal(1, board.MatchBoardData.BadgeStatistic.ResourceVeinsDepleted);
	}

	[Fact]
	public void GemsBroughtToTheBottomOpenThePortalThatTakesTheCameraToTheLinkedArea()
	{
		MatchBoard board = Level(13);
		// The portal is stored under key 1000 in the obstacle table, and the test checks its type
		// first.
		ObstacleUnlockingData portal = board.MatchBoardData.ObstaclesData[1000];
		Assert.Equal("portal", portal.Type);
		// Every gem in the first ten rows (90 cells of a nine-wide board) becomes food, so that
		// only the two portal gems placed below count.
		foreach (Cell gem in Enumerable.Range(0, 90).Select(i => board.GetCell(i % 9, i / 9)).Where(c => c.IsGem()).ToList())
		{
			gem.ChipType = ChipType.Food;
			gem.UpdateChipObject();
		}
		Assert.True(board.GetCell(4, 14).Locked);

		// The fourth triple puts a portal gem at (2,8); the swap moves it to (2,9) while T
		// completes the row at y 8.
		Swap(board, 2, 9, 2, 8, T, 1, 8, T, 3, 8, T, 2, 9, ChipType.PortalGem, 2, 8);
		Swap(board, 6, 9, 6, 8, T, 5, 8, T, 7, 8, T, 6, 9, ChipType.PortalGem, 6, 8);
		Run(2f);

		Assert.True(portal.Unlocked);
		Assert.False(board.GetCell(4, 14).Locked);
		// A tap on (4,0) after the portal opens takes the camera to area 1.
		Tap(board, board.GetCell(4, 0));
		Run(3f);
		Assert.Equal(1, board.MatchBoardData.ActiveArea);
	}

	[Fact]
	public void AGemKeyThatReachesTheBottomClearsTheBlockersOfItsColour()
	{
		MatchBoard board = Level(6);
		Assert.Equal(ChipType.BlueGemBlocker, board.GetCell(4, 7).ChipType);
		Assert.Equal(CellType.CT_GemBlocker, board.GetCell(0, 8).CellType);

		// The line at y 7 frees the gem key; eight more seconds let it fall and clear the blocker
		// cells of its colour.
		Swap(board, 4, 8, 4, 7, T, 3, 7, T, 5, 7, T, 4, 8);
		Run(8f);

		Assert.Equal(CellType.CT_Normal, board.GetCell(0, 8).CellType);
		Assert.Equal(CellType.CT_Normal, board.GetCell(8, 8).CellType);
		Assert.True(board.GetCell(8, 8).Enabled);
		Assert.Empty(Manager.Player.GemBlockerItems);
	}

	[Fact]
	public void ClearingTheRocksAroundAnItemFreesItIntoTheInventory()
	{
		MatchBoard board = Level(9);
		Cell rune = board.GetCell(6, 6);
		Assert.Equal(CellType.CT_ItemInRock, rune.CellType);
		GameData.ItemType item = rune.HiddenItem;
		Assert.NotEqual(GameData.ItemType.None, item);

		// The four swaps make lines of T at x 5, x 7, y 5 and y 7, one on each side of the rock
		// cell (6,6).
		Swap(board, 4, 7, 5, 7, T, 5, 5, T, 5, 6, T, 4, 7);
		Swap(board, 8, 7, 7, 7, T, 7, 5, T, 7, 6, T, 8, 7);
		Swap(board, 6, 4, 6, 5, T, 5, 5, T, 7, 5, T, 6, 4);
		Swap(board, 6, 8, 6, 7, T, 5, 7, T, 7, 7, T, 6, 8);

		Assert.Equal(CellType.CT_Normal, rune.CellType);
		Assert.Equal(1, board.MatchBoardData.BadgeStatistic.ItemsInStonesCollected);
		Assert.Equal(1, Manager.Player.GetItemsCount(item));
	}

	[Fact]
	public void AMatchBesideACrateBreaksItAndTheItemInsideGoesToTheInventory()
	{
		MatchBoard board = Level(2);
		Cell crate = board.GetCell(1, 7);
		Assert.Equal(CellType.CT_Crate, crate.CellType);
		Assert.Equal(GameData.ItemType.diamond, crate.HiddenItem);

		// The row at y 7 ends at (2,7), beside the crate at (1,7), while the crate at (0,8)
		// touches no matched cell and stays.
		Swap(board, 4, 8, 4, 7, T, 2, 7, T, 3, 7, T, 4, 8);

		Assert.Equal(CellType.CT_Normal, crate.CellType);
		Assert.True(crate.Enabled);
		Assert.Equal(CellType.CT_Crate, board.GetCell(0, 8).CellType);
		Assert.True(board.MatchBoardData.BadgeStatistic.ClearedCrates >= 1);
		Assert.Equal(1, Manager.Player.GetItemsCount(GameData.ItemType.diamond));
		// The bag's canvas group is fully shown when the item reaches the inventory.
		Assert.Equal(1f, GameObject.Find("Bag").GetComponent<CanvasGroup>().alpha);
	}

	[Fact]
	public void AMatchBesideFogLiftsIt()
	{
		MatchBoard board = Level(9);
		Assert.Equal(CellType.CT_Fog, board.GetCell(1, 8).CellType);

		// The row at y 7 covers (0,7) to (2,7), right above the fog cell (1,8).
		Swap(board, 2, 6, 2, 7, T, 0, 7, T, 1, 7, T, 2, 6);

		Assert.Equal(CellType.CT_Normal, board.GetCell(1, 8).CellType);
		Assert.True(board.GetCell(1, 8).Enabled);
	}

	[Fact]
	public void MatchingTheChipBehindIronBarsBreaksThemAndAMatchOnAChainedChipBreaksOneChain()
	{
		MatchBoard board = Level(7);
		Assert.Equal(CellType.CT_IronBars, board.GetCell(2, 8).CellType);
		Assert.Equal(2, board.GetCell(7, 5).Chain);

		// The first row passes through the barred cell (2,8), and the second through the chained
		// cell (6,5).
		Swap(board, 1, 7, 1, 8, T, 0, 8, T, 2, 8, T, 1, 7);
		Swap(board, 5, 4, 5, 5, T, 4, 5, T, 6, 5, T, 5, 4);

		Assert.Equal(CellType.CT_Normal, board.GetCell(2, 8).CellType);
		Assert.True(board.GetCell(2, 8).Enabled);
		Assert.Equal(CellType.CT_IronBars, board.GetCell(3, 8).CellType);
		Assert.Equal(1, board.MatchBoardData.BadgeStatistic.ClearedIronBars);
		Assert.Equal(0, board.GetCell(6, 5).Chain);
		Assert.Equal(1, board.MatchBoardData.BadgeStatistic.ClearedChains);
	}

	[Fact]
	public void AnInstaFireFoundOnTheBoardMeltsTheIceAndATornadoClearsTheWebs()
	{
		MatchBoard board = Level(8);
		Assert.Equal(1, board.GetCell(4, 8).Ice);
		Assert.Equal(CellType.CT_SpiderWeb, board.GetCell(0, 0).CellType);

		// The row at y 4 finds the fire item, which is used at once, so after the melt the player
		// holds none.
		Swap(board, 1, 3, 1, 4, T, 0, 4, T, 2, 4, T, 1, 3);
		Run(6f);
		Assert.False(board.GetCell(4, 8).IsIce());
		Assert.Equal(0, Manager.Player.GetObstcleItemsCount(GameData.ItemType.Insta_fire));

		Swap(board, 7, 3, 7, 4, T, 6, 4, T, 8, 4, T, 7, 3);
		Run(6f);
		Assert.Equal(CellType.CT_Normal, board.GetCell(0, 0).CellType);
		Assert.Equal(CellType.CT_Normal, board.GetCell(8, 0).CellType);

		// A fire with no ice left on the board still ends.
		EventData e = new EventData("OnUsePowerupAfterItemAnimEvent");
		e.Data["instaPowerupItem"] = GameData.GetStringFromInventoryItem(GameData.ItemType.Insta_fire);
		Manager.EventManager.CallOnUsePowerupAfterItemAnimEvent(e);
		Run(2f);
		// Neither a queued power-up action nor the power-up flag is left behind after the fire
		// ends.
		Assert.Empty(board.PowerUpWorker.GetAAction());
		Assert.False(board.MatchBoardData.IsPowerupWorks);
	}

	[Fact]
	public void AnInstaItemDueWhileTheBoardIsPausedIsDroppedAndTheBoardPlaysOn()
	{
		MatchBoard board = Level(8);
		// Raised while the board is paused, the tornado item queues no action; after the pause
		// ends, the next match still resolves and the webs stay.
		board.PauseType = BoardPauseType.BPT_Input;
		EventData e = new EventData("OnUsePowerupAfterItemAnimEvent");
		e.Data["instaPowerupItem"] = GameData.GetStringFromInventoryItem(GameData.ItemType.Insta_tornado);
		Manager.EventManager.CallOnUsePowerupAfterItemAnimEvent(e);
		Assert.Empty(board.PowerUpWorker.GetAAction());
		board.PauseType = BoardPauseType.BPT_None;

		Swap(board, 1, 3, 1, 4, T, 0, 4, T, 2, 4, T, 1, 3);
		Assert.Equal(CellType.CT_SpiderWeb, board.GetCell(0, 0).CellType);
		Assert.NotEqual(T, board.GetCell(1, 4).ChipType);
	}

	[Fact]
	public void ABombPickedFromTheDockGoesBackOnAPressOnTheHudAndDraggedOntoTheBoardClearsTheCellsAroundIt()
	{
		// The power-up state is set before the level loads, which gives the bomb a counter of 1 in
		// the dock.
		Manager.Player.PowerUpsState[GameData.PowerUpType.Bomb] = 1;
		MatchBoard board = Level(5);
		Assert.Equal(1, Manager.Player.PowerUpCounter[GameData.PowerUpType.Bomb]);
		GameObject bomb = GameObject.Find("PowerUpBomb");
		Assert.True(UnityEngine.EventSystems.PointerInput.Click(bomb));
		Run(0.3f);
		GameObject flag = GameObject.Find("LevelNameFlag");
		// A press and release on the level flag puts the picked bomb back without spending it,
		// leaving the board in matching mode.
		UnityEngine.EventSystems.PointerInput.Down(flag, flag.transform.position);
		Run(0.1f);
		UnityEngine.EventSystems.PointerInput.Up(flag, flag.transform.position);
		Run(0.3f);
		Assert.IsType<BoardMouseMatchingState>(board.MouseState);
		Assert.Equal(1, Manager.Player.PowerUpCounter[GameData.PowerUpType.Bomb]);

		Vector2 cell = board.GetCamera().WorldToScreenPoint(board.GetCell(4, 6).transform.position);
		// Down records the bomb's drag handler, and the move to the cell's screen point passes the
		// drag threshold, so BeginDrag and Drag reach it. The board is not UI, so the pointer is
		// over null.
		UnityEngine.EventSystems.PointerInput.Down(bomb, bomb.transform.position);
		Run(0.1f);
		UnityEngine.EventSystems.PointerInput.Move(null, cell);
		Run(0.3f);
		UnityEngine.EventSystems.PointerInput.Up(null, cell);
		Run(2f);

		Assert.Equal(0, Manager.Player.PowerUpCounter[GameData.PowerUpType.Bomb]);
		// The bomb turns the cells beside (4,6) to normal tiles, while the level tile at (4,2),
		// outside its reach, stays.
		Assert.Equal(TileType.TT_Normal_2, board.GetCell(3, 6).TileType);
		Assert.Equal(TileType.TT_Normal_2, board.GetCell(5, 6).TileType);
		Assert.Equal(TileType.TT_LevelTile, board.GetCell(4, 2).TileType);
		Assert.IsType<BoardMouseMatchingState>(board.MouseState);
	}

	[Fact]
	public void WithoutBombsTutorialThirtyFiveComesInsteadOfEightPointsAtTheBuyButtonAndGivesGold()
	{
		// Only tutorials 8 and 35 remain unshown. With the bomb unlocked but none left, the
		// tutorial window shows the arrow of tutorial 8 and the player gains 50 gold.
		foreach (string id in Manager.GameData.XMLtutorialsData.Keys.Where(id => id != "8" && id != "35"))
			Manager.Player.SetTutorialShowed(id);
		Manager.Player.Tutorials = true;
		Manager.Player.PowerUpsState[GameData.PowerUpType.Bomb] = 1;
		Manager.Player.PowerUpCounter[GameData.PowerUpType.Bomb] = 0;
		int gold = Manager.Player.GetGoldCountGlobal();
		Level(4);
		Run(6f);

		Assert.Equal(UIConsts.FORM_ID.TUTOR, GameFlow.CurrentActiveWindowId);
		Assert.True(GameObject.Find("arrow_tutor_8").activeSelf);
		Assert.Equal(gold + 50, Manager.Player.GetGoldCountGlobal());
	}

	[Fact]
	public void LightningStrikesEveryChipOfTheTappedColour()
	{
		MatchBoard board = Level(5);
		Cell target = board.GetCell(0, 8);
		ChipType colour = target.ChipType;
		// Counts the chips of the tapped colour over all 81 cells of the nine-by-nine board; right
		// after the tap each of them is locked by a strike.
		int count = Enumerable.Range(0, 81).Select(i => board.GetCell(i % 9, i / 9)).Count(c => c.ChipType == colour);

		ClickPowerUp(GameData.PowerUpType.Lightning);
		Tap(board, target);
		Run(0.1f);
		Assert.Equal(count, Enumerable.Range(0, 81).Select(i => board.GetCell(i % 9, i / 9)).Count(c => c.Locked));
		Run(3f);

		Assert.Equal(0, Manager.Player.PowerUpCounter[GameData.PowerUpType.Lightning]);
		Assert.Contains(GameData.PowerUpType.Lightning, board.MatchBoardData.UsedPowerupsHistory);
	}

	[Fact]
	public void TheMorningstarSmashesOneCellPerClickUntilItsHitsAreSpent()
	{
		MatchBoard board = Level(2);

		ClickPowerUp(GameData.PowerUpType.Morningstar);
		Tap(board, board.GetCell(0, 6));
		Run(1f);
		Assert.Equal(CellType.CT_Normal, board.GetCell(0, 7).CellType);
		Assert.IsType<BoardMousePowerUpState>(board.MouseState);
		// The hits come from the upgrade level plus the starting hits. The first tap and the loop
		// use hits - 1 of them; for example, with 3 hits the taps are (0,6) and (1,1), then (2,1)
		// is the last.
		int hits = Manager.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] + MatchConsts.MORNING_STAR_START_HIT;
		for (int x = 1; x < hits - 1; x++)
		{
			Tap(board, board.GetCell(x, 1));
			Run(1f);
		}
		Assert.IsType<BoardMousePowerUpState>(board.MouseState);
		// the last hit, and a click on another cell within the 0.1 s before that smash lands
		foreach (Cell cell in new[] { board.GetCell(hits - 1, 1), board.GetCell(hits, 1) })
		{
			Input.mousePosition = board.GetCamera().WorldToScreenPoint(cell.transform.position);
			// Frames of 0.01 s put the extra click on (hits,1) inside the 0.1 s before the last
			// smash lands; that click must neither smash nor lock its cell.
			UnityEngine.Player.Frame(0.01f);
			Input.SetMouseButton(0, true);
			UnityEngine.Player.Frame(0.01f);
			Input.SetMouseButton(0, false);
			UnityEngine.Player.Frame(0.01f);
		}
		Run(1f);
		Assert.IsType<BoardMouseMatchingState>(board.MouseState);
		Assert.Empty(board.PowerUpWorker.GetAAction());
		Assert.False(board.GetCell(hits, 1).Locked);
	}

	[Fact]
	public void BootsAddTwentyMoves()
	{
		MatchBoard board = Level(5);
		int moves = board.MatchBoardData.MoveCount;

		ClickPowerUp(GameData.PowerUpType.Boots);
		Run(1f);

		// Boots add exactly 20 to the move count.
		Assert.Equal(moves + 20, board.MatchBoardData.MoveCount);
	}

	[Fact]
	public void APowerUpIsBoughtWithGoldFromTheDockAndRefusedWithTooLittleGold()
	{
		Manager.Player.PowerUpsState[GameData.PowerUpType.Bomb] = 1;
		Manager.Player.PowerUpCounter[GameData.PowerUpType.Bomb] = 0;
		int cost = Manager.GameData.XMLPowerUpData[GameData.PowerUpType.Bomb].GoldBarsCosts;
		// One gold short of the price: the buy window opens, but the buy is refused, and both the
		// counter and the gold stay as they were.
		Manager.Player.AddGoldGlobal(cost - 1, false);
		Level(5);

		Assert.True(UnityEngine.EventSystems.PointerInput.Click(GameObject.Find("PowerUpBombAdd")));
		Run(1f);
		Assert.Equal(UIConsts.FORM_ID.POWERUP_BUY, GameFlow.CurrentActiveWindowId);
		UnityEngine.EventSystems.PointerInput.Click(GameObject.Find("PowerupBuyButton"));
		Run(1f);
		Assert.Equal(0, Manager.Player.PowerUpCounter[GameData.PowerUpType.Bomb]);
		Assert.Equal(cost - 1, Manager.Player.GetGoldCountGlobal());

		Assert.True(UnityEngine.EventSystems.PointerInput.Click(GameObject.Find("ButtonClose")));
		Run(1f);
		Manager.Player.AddGoldGlobal(1, false);
		Assert.True(UnityEngine.EventSystems.PointerInput.Click(GameObject.Find("PowerUpBombAdd")));
		Run(1f);
		Assert.True(UnityEngine.EventSystems.PointerInput.Click(GameObject.Find("PowerupBuyButton")));
		Run(1f);
		Assert.Equal(1, Manager.Player.PowerUpCounter[GameData.PowerUpType.Bomb]);
		// After one more gold the buy succeeds and the gold ends at 0, so the profile held no gold
		// beyond what the test added.
		Assert.Equal(0, Manager.Player.GetGoldCountGlobal());
		Assert.True(GameObject.Find("PowerUpBomb").activeInHierarchy);
	}

	[Fact]
	public void AFullPotionMeterGivesTheNextPowerUpClickedInTheDock()
	{
		Manager.Player.PowerUpsState[GameData.PowerUpType.Bomb] = 1;
		Level(5);
		GameObject free = GameObject.Find("PowerupMetter").transform.Find("Button").gameObject;
		Assert.False(free.activeSelf);

		// A resource event with the meter's full amount fills the potion meter and shows its
		// button; the next bomb clicked in the dock comes free.
		EventData e = new EventData("OnResourceCollectedInMatch3Event");
		e.Data["type"] = 3;
		e.Data["amount"] = PowerupMetter.MAX_FILLER_VALUE;
		Manager.EventManager.CallOnResourceCollectedInMatch3Event(e);
		Run(1.5f);
		Assert.True(UnityEngine.EventSystems.PointerInput.Click(free));
		Run(0.5f);
		Assert.True(UnityEngine.EventSystems.PointerInput.Click(GameObject.Find("PowerUpBomb")));
		Run(1.5f);

		// The bomb count rises from 1 to 2, the meter's button hides again, and the board stays in
		// matching mode.
		Assert.Equal(2, Manager.Player.PowerUpCounter[GameData.PowerUpType.Bomb]);
		Assert.False(free.activeSelf);
		Assert.IsType<BoardMouseMatchingState>(GameObject.FindWithTag("MatchManager").GetComponent<MatchManager>().GetBoard().MouseState);
	}
}
