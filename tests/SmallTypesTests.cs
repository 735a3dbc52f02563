/*
 * Unit checks of small game types. Each test builds its objects directly without booting the game;
 * only the arrow test advances frames through the Player loop. The saver tests write to a temp
 * file and delete it in finally, even when an assertion fails. Each check traces concrete values
 * through a type's operators or round-trips it through a saver.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

public class SmallTypesTests
{
	[Fact]
	public void BoardPosIsAValueKeyWithPerAxisArithmetic()
	{
		var chests = new HashSet<BoardPos> { new BoardPos(2, 4) };
		// (2,3)+(0,1) gives a new value (2,4); Contains finds it, so BoardPos hashes and compares
		// by value.
		Assert.Contains(new BoardPos(2, 3) + new BoardPos(0, 1), chests);
		// Per axis: 3 - 4 = -1 and 5 - 3 = 2.
		Assert.Equal(new BoardPos(-1, 2), new BoardPos(3, 5) - new BoardPos(4, 3));
		Assert.Equal(new BoardPos(6, 9), new BoardPos(2, 3) * 3);
		Assert.True(new BoardPos() == BoardPos.Zero && new BoardPos(0, 1) != BoardPos.Zero);
		// Euclidean distance: dx 3, dy 4, √(9 + 16) = 5.
		Assert.Equal(5f, new BoardPos(1, 1).DistanceTo(new BoardPos(4, 5)));
	}

	[Fact]
	public void AreaCenterIsTheMiddleOfItsBoundsRoundedDown()
	{
		var area = new FieldAreaData { BoundRectTL = new BoardPos(3, 0), BoundRectRB = new BoardPos(16, 11) };
		area.CalcCenter();
		// (3 + 16) / 2 = 9.5 → 9 and (0 + 11) / 2 = 5.5 → 5.
		Assert.Equal(new BoardPos(9, 5), area.Center);
	}

	[Fact]
	public void ProfileDictionariesComeBackThroughBothSavers()
	{
		string file = Path.GetTempFileName();
		try
		{
			var levels = new UserData.LevelsProgress();
			levels.Add(1, new LevelProgress { Id = 1, Opened = true, Completed = true, Stars = 3, MaxPoints = 4200 });
			levels.Add(2, new LevelProgress { Id = 2, Opened = true });

			XMLSaver<UserData.LevelsProgress>.Save(levels, file);
			var loaded = XMLSaver<UserData.LevelsProgress>.Load(file);
			// Keys come back in insertion order, 1 then 2.
			Assert.Equal(new[] { 1, 2 }, loaded.Keys);
			Assert.True(loaded[1].Completed && loaded[1].Stars == 3 && loaded[1].MaxPoints == 4200);
			Assert.False(loaded[2].Completed);

			// The same file is overwritten in the binary format.
			BinarySaver.Save(levels, file);
			loaded = (UserData.LevelsProgress)BinarySaver.Load(file);
			Assert.Equal(4200, loaded[1].MaxPoints);
			Assert.True(loaded[2].Opened);
		}
		finally
		{
			File.Delete(file);
		}
	}

	[Fact]
	public void SavedLevelComesBackThroughTheProfileSaver()
	{
		string file = Path.GetTempFileName();
		try
		{
			var saved = new SavedLevelData();
			saved.Cells.Add(30007, new CellSaveData { BoardPos = new BoardPos(3, 7), TileType = TileType.TT_LevelTile, ChipType = ChipType.Wood, Enabled = true });
			saved.BoardData.MoveCount = 12;
			saved.BoardData.AreaData = new MatchLevelData.DictAreaData();
			saved.BoardData.AreaData[0] = new FieldAreaData { Index = 0, BoardType = BoardType.Cave, CaveData = new CaveData { LastBlowingLine = 4 } };
			saved.BoardData.OpenedResourceVeins.Add(new ResourceVeinSaveData { Id = 2, Capacity = 5 });
			saved.BoardData.PortalsData.Add(1003, 2);
			saved.CollectedGemBlockerItems.Add(GameData.ItemType.oval_gem);
			// One file holds the nested dictionaries, lists and area data set above.
			BinarySaver.Save(saved, file);

			var loaded = (SavedLevelData)BinarySaver.Load(file);
			CellSaveData cell = loaded.Cells[30007];
			Assert.True(cell.BoardPos == new BoardPos(3, 7) && cell.TileType == TileType.TT_LevelTile && cell.ChipType == ChipType.Wood && cell.Enabled);
			Assert.Equal(12, loaded.BoardData.MoveCount);
			Assert.Equal(4, loaded.BoardData.AreaData[0].CaveData.LastBlowingLine);
			Assert.Equal(5, loaded.BoardData.OpenedResourceVeins[0].Capacity);
			Assert.Equal(2, loaded.BoardData.PortalsData[1003]);
			Assert.Equal(GameData.ItemType.oval_gem, loaded.CollectedGemBlockerItems[0]);
		}
		finally
		{
			File.Delete(file);
		}
	}

	[Fact]
	public void CellAttributesAreIndependentFlagsAndACopyDoesNotShareThem()
	{
		var chip = new CellAttributes();
		chip.AddAttr(CellAttribute.CA_GlowingPiece7);
		chip.AddAttr(CellAttribute.CA_SpecialChecked);
		// Copy constructor; removing a flag from the original after copying must not change the
		// copy.
		var copy = new CellAttributes(chip);
		chip.RemAttr(CellAttribute.CA_SpecialChecked);

		Assert.True(chip.ContainsAttr(CellAttribute.CA_GlowingPiece7));
		// Holding GlowingPiece7 does not imply holding GlowingPieceX.
		Assert.False(chip.ContainsAttr(CellAttribute.CA_GlowingPieceX) || chip.ContainsAttr(CellAttribute.CA_SpecialChecked));
		Assert.True(copy.ContainsAttr(CellAttribute.CA_SpecialChecked));

		chip.Reset();
		// AddAttr with another set adds all of that set's flags.
		chip.AddAttr(copy);
		Assert.True(chip.ContainsAttr(CellAttribute.CA_GlowingPiece7) && chip.ContainsAttr(CellAttribute.CA_SpecialChecked));
	}

	[Fact]
	public void TileTypeOrderKeepsTheRangesTheBoardChecks()
	{
		// Walkable floors (Cell.WillHaveChip) are TT_None..TT_Normal_2; the floors a normal cell can carry
		// must lie in the minimap's TT_Normal_1..TT_Normal_Red sprite range, and the clearable ones at
		// or above TT_LevelTile (MatchBoard's "cleared" check) and inside (TT_CoinTile, TT_CloudTile).
		foreach (TileType floor in new[] { TileType.TT_Ground, TileType.TT_Grass, TileType.TT_Sand })
		{
			Assert.True(floor > TileType.TT_Normal_2 && floor >= TileType.TT_LevelTile);
			Assert.True(floor > TileType.TT_CoinTile && floor < TileType.TT_CloudTile);
			Assert.True(floor >= TileType.TT_Normal_1 && floor <= TileType.TT_Normal_Red);
		}
		Assert.True(TileType.TT_LevelTile > TileType.TT_Normal_2 && TileType.TT_LevelTile <= TileType.TT_Normal_Red);
		Assert.Equal(0, (int)TileType.TT_None);
		Assert.Equal(1, (int)TileType.TT_Bottom);
		// With Bottom at 1, TT_Grass is therefore 10.
		Assert.Equal(9, TileType.TT_Grass - TileType.TT_Bottom);
		// GetTileAction's rock effect (index 7 or 8 from Bottom) and ItemInRockStrategy's check of a cleared tile (>= 9).
		Assert.Equal(9, (int)TileType.TT_ItemRock);
	}

	[Fact]
	public void BoardArrowFadesOutWithinTheCallersDestroyDelay()
	{
		var cell = new UnityEngine.GameObject("Cell");
		ArrowScript arrow = Tutor.CreateArrow(false, cell.transform);
		UnityEngine.SpriteRenderer art = arrow.transform.Find("Image").GetComponent<UnityEngine.SpriteRenderer>();
		arrow.ShowArrow();
		// A full second lets the arrow show before it is hidden.
		UnityEngine.Player.Frame(1f);

		arrow.HideArrow();
		// 11 frames of 0.05 s, 0.55 s in all, are enough for the fade to reach alpha 0 and
		// deactivate the arrow.
		for (int i = 0; i < 11; i++) UnityEngine.Player.Frame(0.05f);
		Assert.Equal(0f, art.color.a);
		Assert.False(arrow.gameObject.activeSelf);
		// Hiding leaves the arrow parented under the cell.
		Assert.Same(cell.transform, arrow.transform.parent);
	}
}
