/*
 * Removes one tile or blocker layer from a cell and records it. Start updates level-tile badge
 * counts, plays the sound, fades out any blocker object and spawns a destroy animation. It also
 * swaps the tile to TT_Normal_2 unless a tile lies under the blocker, then completes at once. End
 * turns cleared crates, iron bars and gem blockers into normal cells, updates trophies and badges,
 * and reports the old and new tile types.
 */
using UnityEngine;

/// <summary>
/// Action of getting the tile (0)
/// </summary>
public class GetTileAction : ZAction
{
	private MatchBoard _board;
	private Cell _cell;
	private TileType _cellPrevTileType;
	
	public GetTileAction(MatchBoard board, Cell tc)
	{
		BoardArea = tc.AreaIndex;
		_board = board;
		_cell = tc;
		_cellPrevTileType = TileType.TT_None;
	}
	
	/// <summary>
	/// Plays one sound matched to the tile type; types not listed stay silent.
	/// </summary>
	public static void PlaySoundEffectForTile(TileType tile)
	{
		if(tile == TileType.TT_Ground) { 
			MusicManager.playSingleSound("dirt_destroy"); 
		}
		if(tile == TileType.TT_Sand) { MusicManager.playSingleSound("sand_destroy"); }
		if(tile == TileType.TT_Grass) { MusicManager.playSingleSound("grass_destroy"); }
		if(tile == TileType.TT_Crate) { MusicManager.playSingleSound("crate_destroy"); }
		if(tile == TileType.TT_Dirt) { MusicManager.playSingleSound("dirt_blocker_cleared"); }
		if(tile == TileType.TT_TopDirt) { MusicManager.playSingleSound("dirt_blocker_cleared"); }
		if(tile == TileType.TT_LevelTile) { MusicManager.playSingleSound("goal_tile_remove"); }
		if(tile == TileType.TT_ItemRock) { MusicManager.playSingleSound("rune_rock_destroy"); }
	}
	
	public override void Start ()
	{
		if (_cell.TileType > TileType.TT_None)
		{
			BadgeStatistic badgeStatistic = _board.MatchBoardData.AreaData[_cell.AreaIndex].BadgeStatistic;
			// Level tiles are counted in both the board-wide and the area badge statistics.
			// Clearing the area's last one sets the flag that End acts on.
			if (_cell.TileType == TileType.TT_LevelTile)
			{
				_board.MatchBoardData.BadgeStatistic.ClearedLevelTiles ++;
				badgeStatistic.ClearedLevelTiles ++;
				
				if (!badgeStatistic.ContainsLevelTile())
				{
					badgeStatistic.TriggeredLevelTilesCleared = true;
				}
			}
			PlaySoundEffectForTile(_cell.TileType);
			bool useSoundEffectOnly = false;
			// A crate without a blocker object gets its sound but no destroy animation.
			if(_cell.CellType == CellType.CT_Crate && _cell.BlockerGameObject == null)
			{
				useSoundEffectOnly = true;
			}
			// Blocker objects under chain or ice are kept. Others fade out over 0.5 s (gem
			// blockers over 0.1 s) and are destroyed by the tween, while the cell's reference is
			// cleared at once.
			if (_cell.BlockerGameObject != null && !_cell.IsChain() && !_cell.IsIce())
			{
				float destroyTime = 0.5f;
				if (_cell.CellType == CellType.CT_GemBlocker)
				{
					destroyTime = 0.1f;
				}
				LeanTween.alpha(_cell.BlockerGameObject, 0f, destroyTime).setDestroyOnComplete(true);
				_cell.BlockerGameObject = null;
				
				if (_cell.TileType == TileType.TT_Dirt || _cell.TileType == TileType.TT_TopDirt || _cell.TileType == TileType.TT_GemBlocker)
				{
					MusicManager.playSingleSound("dirt_blocker_cleared");
				}
				if (_cell.TileType == TileType.TT_Crate)
				{
					MusicManager.playSingleSound("crate_destroy");
				}
			}
			
			string[] effectNames = new string[]
			{
				"tile2_destroy_anim",
				"tile3_destroy_anim",
				"tile4_destroy_anim",
				"tile5_destroy_anim",
				"tile6_destroy_anim",
				"tile7_destroy_anim",
				"tile8_destroy_anim",
				"itemsinrock_destroy_anim",
				"itemsinrock_destroy_anim",
				"grass_destroy_anim"
			};
			
			// The animation index counts from TT_Bottom, so a TT_Bottom tile uses the first name;
			// types ten or more steps beyond it get no animation.
			int pos = (int)_cell.TileType - (int)TileType.TT_Bottom;
			if (pos < effectNames.Length && !useSoundEffectOnly)
			{
				string effectName = effectNames[pos];
				string path = "Prefabs/Match3/TilesAnims/" + effectName;
				GameObject effect = Resources.Load(path, typeof(GameObject)) as GameObject;
				if (effect != null)
				{
					GameObject instEfect = GameObject.Instantiate(effect, _cell.transform.position, Quaternion.identity);
					instEfect.transform.parent = _cell.transform;
					Destroy(instEfect, 1.5f);
				}
			}

			// The old type is kept for End's reports.
			_cellPrevTileType = _cell.TileType;
 			// With a tile under the blocker, the type is left unchanged here, and End may restore
 			// the hidden tile.
 			if (!_cell.ContainsUnderBlockerTile)
				{
					_cell.TileType = TileType.TT_Normal_2;
					_cell.UpdateTileObject();
				}
		}
		SetComplete ();
	}	
	
	/// <summary>
	/// Crates, iron bars and gem blockers become enabled normal cells, and a stored under-blocker
	/// tile comes back. Crates count toward the crate trophy, and toward badge counts except on
	/// cave boards; iron bars always count.
	/// </summary>
	public override void End ()
	{	
		bool changeTile = false;
		
		if(_cell.CellType == CellType.CT_Crate)
		{
			Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.ClearXCrates, 1, true);
			changeTile = true;
			
			if (Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BoardType != BoardType.Cave)
            {
    			_board.MatchBoardData.BadgeStatistic.ClearedCrates ++;
			    _board.MatchBoardData.AreaData[_cell.AreaIndex].BadgeStatistic.ClearedCrates++;
            }
		}

		if(_cell.CellType == CellType.CT_IronBars)
		{
			changeTile = true;
			
			_board.MatchBoardData.BadgeStatistic.ClearedIronBars ++;
			_board.MatchBoardData.AreaData[_cell.AreaIndex].BadgeStatistic.ClearedIronBars ++;
		}
		
		if (_cell.CellType == CellType.CT_GemBlocker)
		{
			changeTile = true;
		}
		
		if (changeTile)
		{
			_cell.CellType = CellType.CT_Normal;
			_cell.Enabled = true;
			if (_cell.ContainsUnderBlockerTile) 
			{
				_cell.ContainsUnderBlockerTile = false;
				_cell.TileType = _cell.UnderBlockerTileType;
				_cell.UnderBlockerTileType = TileType.TT_None;
			}
			_cell.BlockerGameObject = null;
			_cell.UpdateTileObject();  //set default tile
		}
		
		BadgeStatistic badgeStatistic = _board.MatchBoardData.AreaData[_cell.AreaIndex].BadgeStatistic;
		badgeStatistic.CheckBadge (_board);
		// The board statistic is updated only after the area's last level tile is cleared, and is
		// told whether this action took a level tile.
		if (badgeStatistic.TriggeredLevelTilesCleared)
		{
			if (badgeStatistic.TriggeredLevelTilesCleared)
			{
				badgeStatistic.TriggeredLevelTilesCleared = false;
			}

			_board.UpdateBoardStatistic(_cellPrevTileType == TileType.TT_LevelTile);
		}
		
		// BVT_TileGet carries the new tile type and the type from before Start.
		_board.SetBoardValue(BoardValueType.BVT_TileGet, (int)_cell.TileType, (int)_cellPrevTileType, _cell.BoardPos);
		
		_cell = null;
	}
}
