/*
 * Checks that saved state survives a full write and read of the save file. Restart() builds
 * PlayerSettings anew, which reads the profiles back; tests write first with Settings.Save(true)
 * or through the exit window. Cells() flattens a board into one string, so a restored board is
 * compared with the board before saving in one assertion. VeinBoard() builds a small board from an
 * inline map instead of a level scene, so the save and restore strategies can be driven directly.
 */
using System;
using System.IO;
using System.Linq;
using Match3;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Saving through the game's own savers: the profiles in the file that ZStat uploads (BinarySaver, at a fresh
/// XDG_CONFIG_HOME), a level left in the middle through the exit window, and its board brought back cell by cell
/// with its moves, score and veins at the next start.
/// </summary>
public class SavingTests : GameTest
{
	public SavingTests()
	{
		Boot();
		NewProfile("k");
		// Quitting is disallowed, so Application.Quit opens the exit window.
		Manager.allowQuit = false;
	}

	/// <summary>The next start: the profiles as read back from the save file.</summary>
	static void Restart()
	{
		Manager.Settings = new PlayerSettings();
	}

	static MatchBoard Level(int level)
	{
		Manager.Player.CurrentLevelNumber = level;
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
		Run(4f);
		return GameObject.FindWithTag("MatchManager").GetComponent<MatchManager>().GetBoard();
	}

	static string Cells(MatchBoard board)
	{
		// Row by row from y = 0, with x inner, so a 2 x 2 board lists (0,0);(1,0);(0,1);(1,1).
		// Each cell is its type, chip, tile, visibility and lock joined by '/'.
		return string.Join(";", Enumerable.Range(0, (int)board.BoardSize.y).SelectMany(y => Enumerable.Range(0, (int)board.BoardSize.x).Select(x => board.GetCell(x, y)))
			.Select(c => c.CellType + "/" + c.ChipType + "/" + c.TileType + "/" + c.Visible + "/" + c.Locked));
	}

	[Fact]
	public void ALevelLeftThroughTheExitWindowComesBackCellByCellAtTheNextStart()
	{
		MatchBoard board = Level(1);
		// Two cheat matches, each followed by time for falling and refilling, the second longer,
		// so the snapshot is of a still board.
		board.MatchOnCheat();
		Run(3f);
		board.MatchOnCheat();
		Run(8f);
		string cells = Cells(board);
		MatchLevelData played = board.MatchBoardData;
		Assert.Equal(2, played.MovesUsed);
		Assert.True(played.Scores.StarPoints > 0);

		Application.Quit();
		Run(1f);
		Assert.Equal(UIConsts.FORM_ID.EXIT_GAME_WINDOW, GameFlow.CurrentActiveWindowId);
		// Yes in the exit window saves the level before the quit is handled.
		PointerInput.Click(GameFlow.CurrentActiveWindow.transform.Find("ButtonYes").gameObject);
		Run(1f);

		Restart();
		// The reloaded profile still marks the level as saved.
		Assert.True(Manager.Player.IsCurrentLevelSaved());
		board = Level(1);
		Assert.Equal(cells, Cells(board));
		Assert.Equal(played.MovesUsed, board.MatchBoardData.MovesUsed);
		Assert.Equal(played.MoveCount, board.MatchBoardData.MoveCount);
		Assert.Equal(played.Scores.StarPoints, board.MatchBoardData.Scores.StarPoints);
		// Entering the level consumes the save.
		Assert.False(Manager.Player.IsCurrentLevelSaved());
	}

	/// <summary>
	/// An 8 x 8 board of level tiles with a gold vein (6 x 4 cells) in its top left corner, its lowest row on the
	/// board's area.
	/// </summary>
	static MatchBoard VeinBoard()
	{
		// Index i is x = i % 8, y = i / 8. Gid 2 (tile id 1, level tile) fills columns 6-7 and
		// rows 4-7; row 3 of columns 0-5 gets gid 1 (empty); rows 0-2 there get 0, no tile. For
		// example, i = 27 is (3, 3) → "1", and i = 30 is (6, 3) → "2".
		string main = string.Join(",", Enumerable.Range(0, 64).Select(i => i % 8 >= 6 || i / 8 > 3 ? "2" : i / 8 == 3 ? "1" : "0"));
		// Only cell 0 gets gid 3, tile id 2, which carries the gold vein type.
		string veins = string.Join(",", Enumerable.Range(0, 64).Select(i => i == 0 ? "3" : "0"));
		string tmx = "<map width=\"8\" height=\"8\" tilewidth=\"68\" tileheight=\"68\"><properties><property name=\"scores\" value=\"100\"/></properties>" +
			"<tileset firstgid=\"1\" name=\"t\" tilewidth=\"68\" tileheight=\"68\" tilecount=\"9\">" +
			"<tile id=\"0\"><properties><property name=\"cell_type\" value=\"empty\"/></properties></tile>" +
			"<tile id=\"1\"><properties><property name=\"cell_type\" value=\"leveltile\"/></properties></tile>" +
			"<tile id=\"2\"><properties><property name=\"veintype\" value=\"rt_gold\"/></properties></tile></tileset>" +
			"<layer name=\"Main\" width=\"8\" height=\"8\"><data encoding=\"csv\">" + main + "</data></layer>" +
			"<layer name=\"Resource veins\" width=\"8\" height=\"8\"><data encoding=\"csv\">" + veins + "</data></layer></map>";
		X_UniTMX.Map map = null;
		// map is set by the callback and must be filled by the time the constructor returns,
		// because Init uses it next.
		new X_UniTMX.Map("veins", tmx, false, m => map = m);
		MatchBoard board = new MatchBoard();
		// Strategies are added before Init so they take part in building and restoring the board.
		board.AddBoardStrategy(new SaveLoadStrategy());
		board.AddBoardStrategy(new ResourceVeinStrategy());
		board.Init(map, Camera.main, GameObject.Find("UICanvas").GetComponent<Canvas>());
		return board;
	}

	[Fact]
	public void ASavedBoardKeepsItsCellsMovesScoreAndVeinsThroughTheSaveFile()
	{
		Manager.Player.CurrentLevelNumber = 1;
		MatchBoard board = VeinBoard();
		board.GetCell(7, 7).ChipType = ChipType.Bomb;
		board.GetCell(6, 6).Visible = false;
		board.MatchBoardData.MovesUsed = 3;
		board.MatchBoardData.Scores.StarPoints = 450;
		// An emptied vein checks that its capacity is restored, not only its place.
		board.MatchBoardData.ResourceVeinsData[0].Capacity = 0;
		string cells = Cells(board);

		// The level is saved into the profile and the file written, then read back; a new unsaved
		// board then has the saved level restored onto it.
		board.SaveCurrentLevel();
		Manager.Settings.Save(true);
		Restart();
		board = VeinBoard();
		board.SetBoardValue(BoardValueType.BVT_RestoreLevel);

		Assert.Equal(cells, Cells(board));
		Assert.Equal(3, board.MatchBoardData.MovesUsed);
		Assert.Equal(450, board.MatchBoardData.Scores.StarPoints);
		ResourceVein vein = board.MatchBoardData.ResourceVeinsData[0];
		Assert.True(vein.IsEmpty());
		// The vein's cell keeps its vein type, and its fixed object is shown again.
		Assert.True(board.GetCell(0, 0).FixedCellGameObject.activeSelf);
		Assert.Equal(CellType.CT_ResourceVein, board.GetCell(0, 0).CellType);
	}

	[Fact]
	public void AProfileKeepsItsGoldProgressItemsUpgradesTrophiesAndOptionsThroughTheSaveFile()
	{
		UserData user = Manager.Player;
		user.OnTrophyEvent(ETrophyType.ViewEntireCredits, 1);
		user._Resources[ResourceType.Gold] = 1234;
		user.LevelsStates[1].Completed = true;
		user.LevelsStates[1].Stars = 2;
		user.CurrentLevelNumber = 2;
		user.AddItem(GameData.ItemType.gold_nugget, 5);
		user.Upgrades[Manager.GameData.UpgradesList[0]] = 1;
		Manager.Settings.SetMusicVolume(0.25f);
		Manager.Settings.SetTutorials(false);
		user.SkipMinigames = true;
		Manager.Settings.SetCustomCursorName("custom_cursor_2");
		Manager.Settings.UserSelectionNorm = new Vector2(6, 0.5f);
		Manager.Settings.LevelsInfo[2] = new MatchLevelInfo { RocksCount = 7, Scores = new ScoresData(3000) };

		Manager.Settings.Save(true);
		// Exactly one save.die exists under the test directory, so the write went to one place.
		Assert.Single(Directory.GetFiles(Dir, "save.die", SearchOption.AllDirectories));
		Restart();

		user = Manager.Player;
		Assert.Equal("k", user.Name);
		Assert.Equal(1234, user._Resources[ResourceType.Gold]);
		Assert.True(user.LevelsStates[1].Completed);
		Assert.Equal(2, user.LevelsStates[1].Stars);
		Assert.Equal(2, user.CurrentLevelNumber);
		Assert.Equal(5, user.GetItemsCount(GameData.ItemType.gold_nugget));
		Assert.Equal(1, user.Upgrades[Manager.GameData.UpgradesList[0]]);
		Assert.True(user.TrophiesItems[ETrophyType.ViewEntireCredits].Completed);
		Assert.Equal(0.25f, user.MusicVolume);
		Assert.False(user.Tutorials);
		Assert.True(user.SkipMinigames);
		Assert.Equal(new[] { "custom_cursor_2" }, user.CustomCursorsUsed);
		// The default user comes first, ahead of k.
		Assert.Equal(new[] { PlayerSettings.DEFAULT_USER, "k" }, Manager.Settings.Users.Keys.ToArray());
		Assert.Equal(new Vector2(6, 0.5f), Manager.Settings.UserSelectionNorm);
		// The top star threshold equals the 3000 passed to ScoresData.
		Assert.Equal(3000, Manager.Settings.LevelsInfo[2].Scores.StarPointsNeeded[2]);
	}
}
