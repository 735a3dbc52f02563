/*
 * Plays the collapse of a match of four or more into one cell and turns that cell into a special
 * chip. Start picks as center the first matched cell found in the board's just-swapped list. It
 * strips one chain or ice layer from covered cells, reports the match, and sends a clone of each
 * remaining chip flying toward the center while the real chips are cleared. Update unlocks the
 * emptied cells after 30% of the 0.8 s run, and End destroys the clones and calls
 * createGlowingPiece on the center. Start raises FallCellAction.FallCount and End lowers it; with
 * no swapped cell in the match, nothing flies and the action completes at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlyCellToCenterAction : ZAction
{
	/// <summary>
	/// Number of cells in the match as passed in, counted before covered cells are dropped.
	/// createGlowingPiece and the stun flag use it, so a five-cell match where one cell keeps its
	/// ice still makes a bomb.
	/// </summary>
	private int _chainSize;
	private float _time;
	private float _endTime;
	private List<Cell> _cells;
	private MatchBoard _board;
	/// <summary>
	/// The matched cell that was just swapped. Every flight targets it, and it keeps its chip; null
	/// means nothing flies.
	/// </summary>
	private Cell _centerMatchCell;
	/// <summary>
	/// Clone chip objects flying to the center; End destroys them.
	/// </summary>
	private List<GameObject> _flyingNodes;
	/// <summary>
	/// Set once Update has unlocked the non-center cells, so the unlock happens only once.
	/// </summary>
	private bool _cellsUnlocked;
	private bool _isFirstMatch;
	
	/// <summary>
	/// Read in the constructor from the player's FlippedLevel; when set, the x part of each flight
	/// vector is mirrored.
	/// </summary>
	private bool _isFlipped;
	
	public FlyCellToCenterAction (MatchBoard board, List<Cell> aCells, bool firstMatch)
	{
		_cells = aCells;
		_time = 0;
		_endTime = 0.8f;
		_board = board;
		_centerMatchCell = null;
		_flyingNodes = new List<GameObject>();
		_cellsUnlocked = false;
		_isFirstMatch = firstMatch;
		
		if (aCells.Count > 0)
		{
			this.BoardArea = aCells[0].AreaIndex;
		}
		
		_isFlipped = Singleton<GameManager>.Instance.Player.FlippedLevel;
	}
	
	public override void Start ()
	{
		// The first matched cell that the board lists as just swapped becomes the center; if
		// several are listed, list order decides.
		foreach (var it in _cells)
		{
			if (_board.JustSwapedCells.Contains(it))
			{
				_centerMatchCell = it;
				break;
			}
		}
		
		_chainSize = _cells.Count;
		
		// Iterates over a copy because covered cells are removed from _cells inside the loop.
		List<Cell> cellsCopy = new List<Cell>();
		cellsCopy.AddRange(_cells);
		
		foreach (var it in cellsCopy)
		{
			// A chained cell loses one chain level, or else an iced cell one ice level, and the
			// crate check is reported for it. A cell still covered afterwards (level at least 1)
			// is dropped from _cells, so it neither flies nor loses its chip.
			if (it.IsIce() || it.IsChain())
			{
				if (it.IsChain())
				{
					it.Chain--;
					it.UpdateChainObject(_board, true);
				}
				else if (it.IsIce())
				{
					it.Ice--;
					it.UpdateIceObject(true);
				}
				
				_board.SetBoardValue(BoardValueType.BVT_CheckCrate, (int)it.ChipType, 0, it.BoardPos);
				if (it.Chain >= 1 || it.Ice >= 1)
				{
					_cells.Remove(it);
				}
			}
			// Every matched cell is taken off the just-swapped list, covered or not.
			_board.JustSwapedCells.Remove(it);
		}
		
		if (_centerMatchCell)
		{
			if (_board.MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle)
			{
				EventData evData = new EventData("OnAttackInBattle");
				// The center's screen position divided by 100 goes into the battle event. A match
				// of five or more also stuns, and the opponent skips its next move.
				Vector3 pos = _board.ConvertPositionFromLocalToScreenSpace(_centerMatchCell.transform.position) / 100f;
				evData.Data["x"] = pos.x;
				evData.Data["y"] = pos.y;
				evData.Data["damage"] = MatchConsts.DAMAGE_MATCH4;
				evData.Data["stun"] = _chainSize >= 5;
				evData.Data["match4"] = true;
				Singleton<GameManager>.Instance.EventManager.CallOnAttackInBattle(evData);
				if (_chainSize >= 5)
				{
					_board.MatchBoardData.ActiveAreaData.BattleData.OpponentSkipsNextMove = true;
				}
			}
			
			BoardPos pos2 = _centerMatchCell.BoardPos;
			// On the first match, the position passed to OnMatch is (0, 0) instead of the
			// center's.
			if (_isFirstMatch)
			{
				pos2 = new BoardPos(0, 0);
			}
			
			_board.OnMatch(RefreshType.RT_Humman, pos2, _cells);
			
			foreach (var it in _cells)
			{
				// Every remaining cell is locked during the flight; Update unlocks the others and
				// End unlocks the center.
				it.Locked = true;
				if (it.IsChip())
				{
					GameObject nodeClone = MatchAnimFabrik.InstantiateChipObject(it.ChipType, it.gameObject);
					// The clone and all its child renderers move to the TopEffects sorting layer
					// so it draws above the board.
					SetSortingLayerRecursively(nodeClone.gameObject, "TopEffects");
					
					_board.SetBoardValue(BoardValueType.BVT_ChipGet, (int)it.ChipType, 0, it.BoardPos);
					
					_flyingNodes.Add(nodeClone);
					
					// dist is the center's position minus the cell's, used as the clone's local
					// target. A cell at x 2 and a center at x 5 give dist.x 3, or -3 on a flipped
					// level.
					Vector3 dist;
					if (_isFlipped)
					{
						dist.x = it.gameObject.transform.position.x - _centerMatchCell.gameObject.transform.position.x;
						dist.y = _centerMatchCell.gameObject.transform.position.y - it.gameObject.transform.position.y;
						dist.z = _centerMatchCell.gameObject.transform.position.z - it.gameObject.transform.position.z;
					}
					else
					{
						dist = _centerMatchCell.gameObject.transform.position - it.gameObject.transform.position;
					}
					// The tween and the spline action both drive the clone for 0.79 s, just under
					// _endTime, so they finish before End destroys it. The spline is
					// ChipGlowingMove1 or ChipGlowingMove2, since the int form of Random.Range
					// excludes its upper bound.
					LeanTween.moveLocal(nodeClone, dist, _endTime - 0.01f).setEase(LeanTweenType.easeInOutBack);
					List<Vector3> spline = Singleton<GameManager>.Instance.GameData.XMLSplineData[string.Format("ChipGlowingMove{0}", Random.Range(1, 3))];
					MoveSplineAction action = new MoveSplineAction (nodeClone, spline, nodeClone.transform.localPosition, dist, _endTime - 0.01f);
					_board.AddParalelAction (action);
				}
			}
			
			// The real chips of all cells but the center are cleared and counted as removed only
			// after the clones were built from their chip types.
			foreach (var it in _cells)
			{
				if (it != _centerMatchCell)
				{
					it.ChipType = ChipType.None;
					it.UpdateChipObject ();
					_board.RemovedChipsCount++;
				}
			}
			
			_board.SetMustRefresh (BoardArea, RefreshType.RT_Normal);
		}
		else
		{
			SetComplete ();
		}
		
		// Incremented even when Start completes at once; End decrements it.
		FallCellAction.FallCount ++;
	}
	
	/// <summary>
	/// Sets the sorting layer on this object's renderer, if it has one, then on every descendant,
	/// depth first.
	/// </summary>
	public void SetSortingLayerRecursively(GameObject obj, string sortingLayer)
	{
		Renderer rend = obj.GetComponent<Renderer>();
		if (rend != null)
		{
			rend.sortingLayerName = sortingLayer;
		}
		
		foreach (Transform child in obj.transform)
		{
			SetSortingLayerRecursively(child.gameObject, sortingLayer);
		}
	}
	
	/// <summary>
	/// Runs its cleanup only when a center was found: unlocks the center, destroys the clones,
	/// makes the special chip and requests a refresh.
	/// </summary>
	public override void End ()
	{
		if (_centerMatchCell)
		{
			_centerMatchCell.Locked = false;
			foreach (var it in _flyingNodes)
			{
				Destroy (it);
			}
			
			createGlowingPiece (_centerMatchCell, _chainSize);
			
			_cells.Clear();
			
			_board.SetMustRefresh (BoardArea, RefreshType.RT_Normal);
		}
		
		FallCellAction.FallCount --;
	}
	
	/// <summary>
	/// Completes once elapsed time reaches 0.8 s. At 30% (0.24 s), every non-center cell is
	/// unlocked, well before the flight ends.
	/// </summary>
	public override void Update (float dt)
	{
		_time += dt;
		float norma1 = _time / _endTime;
		if (norma1 >= 1)
		{
	    	norma1 = 1;
			SetComplete ();
		}
		if (norma1 > 0.3f && !_cellsUnlocked)
		{
			foreach (var it in _cells)
			{
				if (it != _centerMatchCell)
				{
					it.Locked = false;
				}
			}
			_cellsUnlocked = true;
		}
	}
	
	/// <summary>
	/// Plays the creation sound and effect for any size, then sets the chip by size: 4 makes an
	/// Amphora, 5 or more a Bomb, and below 4 the cell keeps its chip. Per-level match counters
	/// exist for sizes 4 to 7 only, so an eight-cell match makes a bomb but updates no counter.
	/// </summary>
	private void createGlowingPiece(Cell cell, int size)
	{
		bool isSpecialChip = false;
		MusicManager.playSound("bomb_amphora_create");
		
		GameObject bombCreatedEffect = MatchAnimFabrik.InstantiateBoardEffect("BombAmphoreCreated", cell.gameObject);
		GameObject.Destroy(bombCreatedEffect, 3f);
		
		if (size == 4)
		{
			cell.ChipType = ChipType.Amphora;
			cell.UpdateChipObject();
			isSpecialChip = true;
			
			// Tutorial 5 or 6 shows the first time an amphora or a bomb is made. When the second
			// of the two appears, Tutor_50_level becomes the next level number; tutorial 50 shows
			// once the player reaches that level, and the value is then reset to -1.
			if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("5"))
			{
				Singleton<GameManager>.Instance.ShowTutorial("5");
				
				//5 tutor going before 6 tutor
				if (Singleton<GameManager>.Instance.Player.IsTutorialShowed("6"))
				{
					Singleton<GameManager>.Instance.Player.Tutor_50_level = Singleton<GameManager>.Instance.Player.CurrentLevelNumber + 1;
				}
			}
			
			if (Singleton<GameManager>.Instance.Player.Tutor_50_level >= 0 && 
				Singleton<GameManager>.Instance.Player.CurrentLevelNumber >= Singleton<GameManager>.Instance.Player.Tutor_50_level &&
				!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("50"))
			{
				Singleton<GameManager>.Instance.Player.Tutor_50_level = -1;
				Singleton<GameManager>.Instance.ShowTutorial("50");
			}
			
			// Each amphora counts toward all three amphora-creation trophies.
			Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.CreateXAmphoras0, 1, true);
			Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.CreateXAmphoras1, 1, true);
			Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.CreateXAmphoras2, 1, true);
		}
		else if (size >= 5)
		{
			cell.ChipType = ChipType.Bomb;
			cell.UpdateChipObject();
			isSpecialChip = true;
			
			if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("6"))
			{	
				Singleton<GameManager>.Instance.ShowTutorial("6");
				
				//5 tutor going before 6 tutor
				if (Singleton<GameManager>.Instance.Player.IsTutorialShowed("5"))
				{
					Singleton<GameManager>.Instance.Player.Tutor_50_level = Singleton<GameManager>.Instance.Player.CurrentLevelNumber + 1;
				}
			}
			
			if (Singleton<GameManager>.Instance.Player.Tutor_50_level >= 0 && 
				Singleton<GameManager>.Instance.Player.CurrentLevelNumber >= Singleton<GameManager>.Instance.Player.Tutor_50_level &&
				!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("50"))
			{
				Singleton<GameManager>.Instance.Player.Tutor_50_level = -1;
				Singleton<GameManager>.Instance.ShowTutorial("50");
			}
		}
		
		if (size == 4)
		{
			_board.MatchBoardData.Match4 ++;
			// When the level's match-4 count reaches the trophy parameter (say the third match-4
			// with parameter 3), the trophy event is sent with that parameter as amount. It is
			// sent again on later matches until the trophy is Completed.
			if (!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.MakeXMatch4InALevel].Completed)
			{
				int nTimes = Singleton<GameManager>.Instance.GameData.XMLtrophiesData[ETrophyType.MakeXMatch4InALevel].Param;
				if (_board.MatchBoardData.Match4 >= nTimes)
				{
					Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.MakeXMatch4InALevel, nTimes, false);
				}
			}
		}
		
		if (size == 5)
		{
			_board.MatchBoardData.Match5 ++;
			if (!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.MakeXMatch5InALevel].Completed)
			{
				int nTimes = Singleton<GameManager>.Instance.GameData.XMLtrophiesData[ETrophyType.MakeXMatch5InALevel].Param;
				if (_board.MatchBoardData.Match5 >= nTimes)
				{
					Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.MakeXMatch5InALevel, nTimes, false);
				}
			}
		}
		
		if (size == 6)
		{
			_board.MatchBoardData.Match6 ++;
			if (!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.MakeXMatch6InALevel].Completed)
			{
				int nTimes = Singleton<GameManager>.Instance.GameData.XMLtrophiesData[ETrophyType.MakeXMatch6InALevel].Param;
				if (_board.MatchBoardData.Match6 >= nTimes)
				{
					Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.MakeXMatch6InALevel, nTimes, false);
				}
			}
		}
		
		if (size == 7)
		{
			_board.MatchBoardData.Match7 ++;
			if (!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.MakeXMatch7InALevel].Completed)
			{
				int nTimes = Singleton<GameManager>.Instance.GameData.XMLtrophiesData[ETrophyType.MakeXMatch7InALevel].Param;
				if (_board.MatchBoardData.Match7 >= nTimes)
				{
					Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.MakeXMatch7InALevel, nTimes, false);
				}
			}
		}
		
		if (isSpecialChip)
		{
			// The idle effect is parented to the new chip's object.
			GameObject effectNode = MatchAnimFabrik.InstantiateBoardEffect("SpecialChipIdleEffect", cell.ChipGameObject);
		}
	}
}
