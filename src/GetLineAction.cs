/*
 * Blows a row or column outward from a starting cell. Start blows the starting cell at once and
 * plays two mirrored blast effects. It then walks up to 20 cells each way, stopping at the first
 * cell that cannot be blown, and schedules each blow on an inner worker after index/20 seconds.
 * The action completes when that worker has no actions left.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Action of geting line of chips (0)
/// </summary>
public class GetLineAction : ZAction
{	
	private MatchBoard _board;
	private Cell _startingCell;
	private ZActionWorker _worker;
	
	private BlowLineType _lineType;
	private bool _playPanSounds;
	
	public GetLineAction (MatchBoard board, Cell startingCell, BlowLineType lineType, bool playPanSounds = true)
	{
		BoardArea = startingCell.AreaIndex;
		
		_board = board;
		_startingCell = startingCell;
		_worker = new ZActionWorker();
		
		_lineType = lineType;
		_playPanSounds = playPanSounds;
	}	

	public override void Start ()
	{
		if (CouldBlowCell(_startingCell))
		{
			BlowChip (_startingCell);
		}
		
		BoardPos pos = _startingCell.BoardPos;
		if (_lineType == BlowLineType.Horizontal)
		{
			GameObject effectNode = MatchAnimFabrik.InstantiateBoardEffect("ComboBlowH", _startingCell.gameObject);
			Object.Destroy(effectNode, 2);
			GameObject effectNode2 = MatchAnimFabrik.InstantiateBoardEffect("ComboBlowH", _startingCell.gameObject);
			effectNode2.transform.Rotate(Vector3.down, 180);
			Object.Destroy(effectNode2, 2);
		}
		else
		{
			GameObject effectNode = MatchAnimFabrik.InstantiateBoardEffect("ComboBlowV", _startingCell.gameObject);
			Object.Destroy(effectNode, 2);
			GameObject effectNode2 = MatchAnimFabrik.InstantiateBoardEffect("ComboBlowV", _startingCell.gameObject);
			effectNode2.transform.Rotate(Vector3.left, 180);
			Object.Destroy(effectNode2, 2);
		}
		
		// The cell i steps away blows after i/20 s, so the tenth blows after 0.5 s; both sides use
		// the same timing, so the blast spreads evenly.
		for (int i = 1; i <= 20; i++)
		{
			Cell aCell = _board.GetCell (pos + new BoardPos( _lineType == BlowLineType.Horizontal ? i : 0,  _lineType == BlowLineType.Vertical ? i : 0) );
			if (!GetNextCell (aCell, i))
			{
				break;
			}
		}
		
		for (int i = 1; i <= 20; i++)
		{
			Cell aCell = _board.GetCell (pos - new BoardPos( _lineType == BlowLineType.Horizontal ? i : 0,  _lineType == BlowLineType.Vertical ? i : 0) );
			if (!GetNextCell (aCell, i))
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// A cell is blowable if it exists and is not a border. It must hold or be about to hold a
	/// chip, be a blocker, or have a tile strictly between TT_None and TT_Chain or a level tile.
	/// Item-in-rock, spider web, fog and gem blocker cells are excluded.
	/// </summary>
	private bool CouldBlowCell(Cell cell)
	{
		return cell != null 
			&& !cell.IsBorder ()
			&& (cell.IsChip() || cell.WillHaveChip () || cell.IsBlocker()  || ((cell.TileType > TileType.TT_None) && (cell.TileType < TileType.TT_Chain)) || cell.TileType == TileType.TT_LevelTile)
			&& cell.CellType != CellType.CT_ItemInRock 
			&& cell.CellType != CellType.CT_SpiderWeb
			&& cell.CellType != CellType.CT_Fog
			&& cell.CellType != CellType.CT_GemBlocker;
	}
	
	private bool GetNextCell(Cell cell, int index)
	{
		if (CouldBlowCell(cell))
		{
			_worker.AddParalelAction (new ExecuteAction (() => { BlowChip(cell); }, index/20f));
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Glowing chips go to BlowSpecialChip. Other chips are marked CA_SpecialChecked, which gives
	/// an uncovered cell's GetCellAction a 0.3 s duration, and are then cleared, scored and
	/// reported to OnMatch.
	/// </summary>
	private void BlowChip (Cell cell)
	{
		if (cell.IsGlowingChip())
		{
			_board.JustSwapedCells.Remove(cell);
			_board.BlowSpecialChip(cell);
		}
		else
		{
			cell.ChipAttributes.AddAttr(CellAttribute.CA_SpecialChecked);
			
			List<Cell> aCell = new List<Cell>();
			aCell.Add(cell);
			_board.AddParalelAction (new GetCellAction (_board, cell, true)).
				AddAction (new ExecuteAction (() => { _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, aCell); }, 0) );
			
			_board.AddScorePoints(cell, MatchConsts.POINTS_FOR_BOMBAMPHORA_PER_PIECE, false);
			// The tile under the cell is taken only when no chain or ice covers it.
			if (cell.TileType > TileType.TT_None && !cell.IsChain() && !cell.IsIce())
			{
				_board.AddParalelAction (new GetTileAction(_board, cell));
			}

			if (cell.IsGem())
			{
				_board.SetBoardValue(BoardValueType.BVT_CollectPortalGem, 0, 0, cell.BoardPos);
			}
			if (cell.IsGemBlockerKey())
			{
				_board.SetBoardValue(BoardValueType.BVT_CollectGemBlockerKey, 0, 0, cell.BoardPos);
			}
			
			if (_playPanSounds)
			{
				// Stereo pan is 0.1 per cell of offset along the line, so three cells in the
				// negative direction give -0.3.
				BoardPos offset = cell.BoardPos - _startingCell.BoardPos;
				int distance = _lineType == BlowLineType.Horizontal ? offset.x : offset.y;
				GameObject soundNode = new GameObject();
				soundNode.name = "_playPanSounds";
				soundNode.transform.SetParent(cell.transform);
				AudioSource source = soundNode.AddComponent<AudioSource>();
				source.loop = false;
				source.panStereo = distance * 0.1f;
				source.clip = MusicManager.getSoundClip("piece_pop");
				source.Play();
				source.volume = Singleton<GameManager>.Instance.Player.SoundVolume;
				Object.Destroy(soundNode, 1f);
			}
		}
	}
	
	public override void End ()
	{
		
	}
	
	public override void Update (float dt)
	{
		_worker.UpdateActions (dt);
		// Finishes when the worker holds no pending blows; the starting cell's blow already
		// happened in Start.
		if (_worker.GetAAction().Count == 0)
		{
			SetComplete ();
		}
	}
}
