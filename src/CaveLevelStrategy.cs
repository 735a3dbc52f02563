/*
 * Runs a cave sub-board inside a match board. OnInit creates the cave bottom and lantern fader,
 * finds the first area whose BoardType is Cave, and hides that area's cells unless it is already
 * the active area. On BVT_CameraMovesToBoard the strategy becomes active only for a cave area: it
 * reads the bounds, restores any progress saved in CaveData, and places the camera, lantern and
 * cave bottom. While active, each dirt tile taken on a deeper row moves the camera down, saves
 * progress and updates the depth meter. Reaching the bottom row plays the ending, gives the reward
 * and returns to the main board.
 */
using UnityEngine;
using System.Collections.Generic;

public class CaveLevelStrategy : IBoardStrategy
{
	private MatchBoard _board;
	
	/// <summary>
	/// Vertical offset passed with every cave camera move made in OnSetValue.
	/// </summary>
	private const float CAMERA_DY = 0.47f;
	
	/// <summary>
	/// The ground lines are the top (TL.y) and bottom (RB.y) rows of the cave area, and _totalLines
	/// is their difference, used as the meter's denominator. _lastBlowingLine is the deepest row
	/// where dirt has been cleared so far.
	/// </summary>
	private int _cameraStartLine = 0;
	private int _lastBlowingLine = 0;
	private int _groundStartLine = 0;
	private int _groundEndLine = 0;
	private int _totalLines = 0;
	/// <summary>
	/// True only while the active area is a cave. It gates Update, which ticks the action worker,
	/// and the dirt handling in OnSetValue.
	/// </summary>
	private bool _active = false;
	private ZActionWorker _actionWorker;
	
	private CaveBottomAnimator _caveBottom;
	private GameObject _lanternFader;
	
	/// <summary>
	/// The lantern follows the camera by its displacement from _cameraStartPosition, which
	/// ShowFader captures.
	/// </summary>
	private Vector3 _lanternStartPosition;
	private Vector3 _cameraStartPosition;

	/// <summary>
	/// Stays -1 until OnInit finds a cave area. TurnOnCaveBoard and TurnOffCaveBoard index AreaData
	/// with it.
	/// </summary>
	private int _caveAreaIndex = -1;

	public CaveLevelStrategy()
	{
		_actionWorker = new ZActionWorker();
	}

	public void OnUnInit()
	{
		EventManager.OnPlayFinalCaveAnimation -= OnPlayFinalCaveAnimation;
		EventManager.OnCaveExitEvent -= OnCaveExitEvent;
	}
	
	/// <summary>
	/// The event subscriptions made here are removed again in OnUnInit.
	/// </summary>
	public void OnInit(MatchBoard board)
	{
		EventManager.OnPlayFinalCaveAnimation += OnPlayFinalCaveAnimation;
		EventManager.OnCaveExitEvent += OnCaveExitEvent;

		_board = board;

		GameObject go = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/Match3/Board/Backgrounds/Cave_bottom", board.EffectsContainer);
		_caveBottom = go.GetComponent<CaveBottomAnimator>();
		_caveBottom.gameObject.SetActive(false);
		
		_lanternFader = MatchAnimFabrik.InstantiateLanternFader(5, board.EffectsContainer);
		_lanternFader.transform.localScale = new Vector3(BoardCameraScaler.CAVE_RECT_MODIFIER.LanternScale, BoardCameraScaler.CAVE_RECT_MODIFIER.LanternScale, 1);
		// Fades the lantern out at once so it stays hidden until ShowFader fades it back in.
		LeanTween.alpha(_lanternFader, 0, 0.1f);
		_lanternStartPosition = _lanternFader.transform.position;
		_cameraStartPosition = Vector3.zero;
		
		foreach (KeyValuePair<int, FieldAreaData> pair in _board.MatchBoardData.AreaData)
		{
			if (pair.Value.BoardType == BoardType.Cave)
			{
				_caveAreaIndex = pair.Value.Index;
				break;
			}
		}

		// A level that starts on a non-cave area keeps the cave cells hidden until the camera
		// moves there.
		if (_caveAreaIndex > -1 && _board.MatchBoardData.ActiveAreaData.Index != _caveAreaIndex)
		{
			TurnOffCaveBoard(_board);
		}
	}

	private void OnPlayFinalCaveAnimation(EventData e)
	{
	}

	public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{
		
	}
	
	public void Update(MatchBoard board, float dt)
	{
		if (_active)
		{
			_actionWorker.UpdateActions(dt);
			
			// Lantern = start position plus how far the camera moved since ShowFader. For example,
			// a camera 2 units lower moves the lantern 2 units lower too.
			Vector3 lanternOffset = _lanternStartPosition + (board.GetCamera().transform.position - _cameraStartPosition);
			
			// The position is saved before the extra dx/dy offsets are added. On restore it
			// becomes _lanternStartPosition again, and the offsets are applied on top once more.
			_board.MatchBoardData.ActiveAreaData.CaveData.LanternFaderPositionX = lanternOffset.x;
			_board.MatchBoardData.ActiveAreaData.CaveData.LanternFaderPositionY = lanternOffset.y;
			_board.MatchBoardData.ActiveAreaData.CaveData.LanternFaderPositionZ = lanternOffset.z;
			lanternOffset.y += BoardCameraScaler.CAVE_RECT_MODIFIER.LanternExtraDy;
			lanternOffset.x += BoardCameraScaler.CAVE_RECT_MODIFIER.LanternExtraDx;
			_lanternFader.transform.position = lanternOffset;
		}
	}
	
	private void UpdateMeter(bool animated = true)
	{
		// Progress is the number of rows cleared below the top, capped at _totalLines. With top
		// 10, bottom 30 and last row 18, the position is 8/20 = 0.4.
		float progress = Mathf.Min(_totalLines, _lastBlowingLine - _groundStartLine);
		float normalizedProgress = (float)progress / _totalLines;
		
		EventData e = new EventData("OnCaveMarkerPositionChangedEvent");
		e.Data["Position"] = normalizedProgress;
		e.Data["Animated"] = animated;

		Singleton<GameManager>.Instance.EventManager.CallOnCaveMarkerPositionChangedEvent(e);
	}
	
	public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
	{
		if (_active)
		{
			// The tile type arrives in the float value, so it is cast through int.
			TileType tileType = (TileType)(int)value;
			
		    if (type == BoardValueType.BVT_TileGet)
		    {
		    	if (tileType == TileType.TT_Dirt || tileType == TileType.TT_TopDirt)
		    	{
		    		// Only a row deeper than any cleared before advances the cave. Dirt on rows
		    		// already passed changes nothing.
		    		if (boardPos.y > _lastBlowingLine)
					{
						_lastBlowingLine = boardPos.y;
						
						_board.MatchBoardData.ActiveAreaData.CaveData.LastBlowingLine = _lastBlowingLine;
						
						// Keeps the camera centre two rows above the deepest cleared row. With top
						// 10 and last row 15, the centre becomes 10 + 3 = 13.
						int cameraDelta = ((_lastBlowingLine - _groundStartLine) - 2);
						board.MatchBoardData.ActiveAreaData.Center.y = _cameraStartLine + cameraDelta;
						
						_board.RecalcActiveArea();
						_board.MoveCameraToPos(board.MatchBoardData.ActiveAreaData.Center, true, new Vector3(0, CAMERA_DY, 0), 1.0f);
						
						// Clearing dirt on the bottom row ends the cave: the no-more-moves check
						// is turned off, input is paused, the area is marked Completed and the
						// final sequence starts instead of a meter update.
						if (boardPos.y >= _groundEndLine)
						{
							_board.MatchCore.SetCheckNoMoreMove(false);
							
							_board.PauseType = BoardPauseType.BPT_Input;
							
							_board.MatchBoardData.ActiveAreaData.CaveData.Completed = true;
							MoveCameraToCaveBottom(boardPos);
						}
						else
						{
							UpdateMeter();
						}
					}
		    	}
			}
		}
		
		// Runs whether or not the strategy is active, so every move to a board decides again
		// whether cave handling is on.
		if (type == BoardValueType.BVT_CameraMovesToBoard)
		{
			_active = (_board.MatchBoardData.ActiveAreaData.BoardType == BoardType.Cave);
			if (_active)
			{
				if (_board.MatchBoardData.ActiveAreaData.CaveData == null)
				{
					_board.MatchBoardData.ActiveAreaData.CaveData = new CaveData();
				}
				
				BoardPos RB = _board.MatchBoardData.ActiveAreaData.BoundRectRB;
				BoardPos TL = _board.MatchBoardData.ActiveAreaData.BoundRectTL;
				
				// All cave state is reset from the area bounds before any saved progress is
				// applied.
				_groundStartLine = TL.y;
				_lastBlowingLine = _groundStartLine;
				_cameraStartLine = _groundStartLine;
				_groundEndLine = RB.y;
				_totalLines = _groundEndLine - _groundStartLine;
				
				// Start position for lantern fader = center of cell
				int cellCenterX = TL.x + ((RB.x - TL.x) / 2);
				Cell cell = _board.GetCell(cellCenterX, _groundStartLine);
				_lanternFader.transform.position = cell.transform.position;
				// The lantern's start is shifted left by half a cell width scaled by 1/100.
				_lanternStartPosition = cell.transform.position - new Vector3(MatchConsts.HALF_CELL_SIZE.x / 100, 0, 0);

				// A saved LastBlowingLine other than -1 is treated as progress from an earlier
				// visit. The camera jumps there without animation, and the lantern resumes from
				// its saved position.
				if (_board.MatchBoardData.ActiveAreaData.CaveData.LastBlowingLine != -1)
				{
					_lastBlowingLine = _board.MatchBoardData.ActiveAreaData.CaveData.LastBlowingLine;
					
					int cameraDelta = ((_lastBlowingLine - _groundStartLine) - 2);
					board.MatchBoardData.ActiveAreaData.Center.y = _cameraStartLine + cameraDelta;
					
					_board.RecalcActiveArea();
					_board.MoveCameraToPos(board.MatchBoardData.ActiveAreaData.Center, false, new Vector3(0, CAMERA_DY, 0), 1.0f);

					_lanternStartPosition = new Vector3(_board.MatchBoardData.ActiveAreaData.CaveData.LanternFaderPositionX,
														_board.MatchBoardData.ActiveAreaData.CaveData.LanternFaderPositionY,
														_board.MatchBoardData.ActiveAreaData.CaveData.LanternFaderPositionZ);
				}
				else
				{
					// On a fresh cave the camera centres three rows below the top row.
					_board.MatchBoardData.ActiveAreaData.Center.y = _groundStartLine + 3;
					_board.RecalcActiveArea();
					
					BoardPos center = board.MatchBoardData.ActiveAreaData.Center;
					_board.MoveCameraToPos(center, false, new Vector3(0, CAMERA_DY, 0), 1.0f);
				}

				TurnOnCaveBoard(_board);
				
				// The lantern is shown 0.1 s later, and only for an unfinished cave. By then the
				// unanimated camera move is done, so ShowFader records the settled camera
				// position.
				if (!_board.MatchBoardData.ActiveAreaData.CaveData.Completed)
				{
					LeanTween.delayedCall(0.1f, ShowFader);
				}
				
				Vector4 area = new Vector4(board.MatchBoardData.ActiveAreaData.BoundRectTL.x,
											board.MatchBoardData.ActiveAreaData.BoundRectTL.y,
											board.MatchBoardData.ActiveAreaData.BoundRectRB.x,
											board.MatchBoardData.ActiveAreaData.BoundRectRB.y);
				
				// The cave bottom sits at the horizontal middle of the area, two rows below its
				// bottom bound. Its y is negated before it is used as a local position.
				BoardPos cavePos = new BoardPos((int)(area.x + (area.z - area.x) / 2), (int)(area.w + 2));
				
				Vector3 pos2 = (cavePos.ToVector3ScreenPos() / 100);
				pos2.y *= -1;
				_caveBottom.gameObject.transform.localPosition = pos2;

				// The intro window opens only on the first visit recorded in the board data, 1 s
				// after arrival.
				if (!_board.MatchBoardData.CaveWasVisited)
				{
					_board.MatchBoardData.CaveWasVisited = true;
					LeanTween.delayedCall(1.0f, () =>
					{
						ShowWindowBeforeCave();
					});
				}

				// Scheduled at 0.11 s, just after ShowFader, so the meter jumps to the current
				// depth without animation.
				LeanTween.delayedCall(0.11f, () =>
				{
					UpdateMeter(false);
				});
			}
		}
	}

	private void ShowWindowBeforeCave()
	{
		EventData e = new EventData("OnOpenFormNeededEvent");
		e.Data["form"] = UIConsts.FORM_ID.CAVE_BATTLE_WINDOW;
		e.Data["setting"] = "cave";
		// The prize shown equals the nuggets per cave multiplied by the cost of one gold nugget
		// item.
		e.Data["prize"] = Consts.GOLD_NUGGETS_PER_CAVE * Singleton<GameManager>.Instance.GameData.XMLItemsData.ItemsData[GameData.ItemType.gold_nugget].Cost;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
	}
	
	private void ShowFader()
	{
		_cameraStartPosition = _board.GetCamera().transform.position;
		
		LeanTween.alpha(_lanternFader, 1, 0.1f);
	}
	
	public void OnLevelComplete(MatchBoard board)
	{
	}
	
	/// <summary>
	/// Turns the super map camera back on and reports the result as 1 (finished) or 0 (exited).
	/// After a 1 s delay the lantern fades out, and the cave cells are hidden once the fade
	/// completes.
	/// </summary>
	private void MoveBackOnBoard(bool finish)
	{
		// Switching on super map camera
		GameObject.FindGameObjectWithTag("SuperMapCamera").GetComponent<Camera>().enabled = true;

		_board.SetBoardValue(BoardValueType.BVT_CaveLevelFinished, finish ? 1 : 0, 0, BoardPos.Zero);

		LeanTween.alpha(_lanternFader, 0, 0.1f).setDelay(1).setOnComplete( () =>
		{
			TurnOffCaveBoard(_board);
		});
	}

	/// <summary>
	/// Needs a valid _caveAreaIndex. The loop covers the bounds widened by one cell on each side,
	/// so border cells are hidden too. Input pause is cleared, and board statistics are refreshed 3
	/// s later.
	/// </summary>
	private void TurnOffCaveBoard(MatchBoard board)
	{
		FieldAreaData areaData = _board.MatchBoardData.AreaData[_caveAreaIndex];

		BoardPos RB = areaData.BoundRectRB;
		BoardPos TL = areaData.BoundRectTL;
		
		_groundStartLine = TL.y;
		
		for (int stepX = TL.x - 1; stepX <= RB.x + 1; stepX++)
		{
			for (int stepY = TL.y - 1; stepY <= RB.y + 1; stepY++)
			{
				Cell cell = _board.GetCell(stepX, stepY);
				if (cell)
				{
					cell.gameObject.SetActive(false);
				}
			}
		}

		_caveBottom.gameObject.SetActive(false);

		_board.PauseType = BoardPauseType.BPT_None;

		LeanTween.delayedCall(3, () =>
		{
			_board.UpdateBoardStatistic(true);
		});
	}

	/// <summary>
	/// Mirror of TurnOffCaveBoard over the same widened rectangle. It shows the cells and the cave
	/// bottom.
	/// </summary>
	private void TurnOnCaveBoard(MatchBoard board)
	{
		FieldAreaData areaData = _board.MatchBoardData.AreaData[_caveAreaIndex];
		
		BoardPos RB = areaData.BoundRectRB;
		BoardPos TL = areaData.BoundRectTL;
		
		_groundStartLine = TL.y;

		for (int stepX = TL.x - 1; stepX <= RB.x + 1; stepX++)
		{
			for (int stepY = TL.y - 1; stepY <= RB.y + 1; stepY++)
			{
				Cell cell = _board.GetCell(stepX, stepY);
				if (cell)
				{
					cell.gameObject.SetActive(true);
				}
			}
		}

		_caveBottom.gameObject.SetActive(true);
	}

	private void OnCaveExitEvent(EventData e)
	{
		MoveBackOnBoard(false);
	}
	
	/// <summary>
	/// Adds the nuggets and emits a collect event from the opened chest's position. After 3 s it
	/// marks the badge cave state Completed and leaves with finish = true.
	/// </summary>
	public void GiveReward(BoardPos pos)
	{
		MusicManager.playSound("rewarding sound of the cave");
		
		// Add nuggets
		Singleton<GameManager>.Instance.Player.AddItem(GameData.ItemType.gold_nugget, Consts.GOLD_NUGGETS_PER_CAVE);

		EventData e = new EventData("OnCollectItemWithoutCellEvent");
		Vector3 itemsFromChest = _caveBottom.GetComponent<CaveBottomAnimator>().ChestOpened.transform.position;
		e.Data["Position"] = itemsFromChest;
		e.Data["Item"] = GameData.ItemType.gold_nugget;
		e.Data["Count"] = Consts.GOLD_NUGGETS_PER_CAVE;
		Singleton<GameManager>.Instance.EventManager.CallOnCollectItemWithoutCellEvent(e);
		LeanTween.delayedCall(3.0f, () =>
		{
			Singleton<GameManager>.Instance.Player.MatchBoardData.BadgeStatistic.CaveState = ECaveState.Completed;
			MoveBackOnBoard(true);
		});
	}
	
	
	/// <summary>
	/// Tells the meter to move to the bottom and starts the final cave animation. It then pans the
	/// camera over 4 s to one row below the cleared row, clamped to the last board row: with pos.y
	/// = 30 on a board 31 rows high, the centre is min(31, 30) = 30.
	/// </summary>
	private void MoveCameraToCaveBottom(BoardPos pos)
	{
		EventData moveToBottom = new EventData("OnCaveMarkerPositionChangedEvent");
		moveToBottom.Data["MoveToBotoom"] = true;
		Singleton<GameManager>.Instance.EventManager.CallOnCaveMarkerPositionChangedEvent(moveToBottom);
		
		EventData initCaveBottom = new EventData("OnPlayFinalCaveAnimation");
		initCaveBottom.Data["plantName"] = "hemlock_dew";
		Singleton<GameManager>.Instance.EventManager.CallOnPlayFinalCaveAnimation(initCaveBottom);

		int center = (int)Mathf.Min(pos.y + 1, _board.BoardSize.y - 1);
		
		_board.MatchBoardData.ActiveAreaData.Center.y = center;
		_board.MoveCameraToPos(_board.MatchBoardData.ActiveAreaData.Center, true, new Vector3(0, -2, 0), 4.0f);
		
		_board.PauseType = BoardPauseType.BPT_Input;
		
		// The reward and the plant animation are queued with 4.0f on the local worker. They only
		// progress while Update ticks it, which needs _active.
		_actionWorker.AddParalelAction(new ExecuteAction(() =>
		{
			GiveReward(pos);
		}, 4.0f));
		
		_actionWorker.AddParalelAction(new ExecuteAction(() =>
		{
			_caveBottom.PlayCollectPlantAnimation();
		}, 4.0f));

		// The trophy counter is bumped only while that trophy is not yet completed.
		if (!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.ExplodeXCaveLevels].Completed)
			Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.ExplodeXCaveLevels, 1, true);
	}
	
}
