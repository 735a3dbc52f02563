/*
 * Drives one match-three level: Init builds per-area bounds from the map, rerolls any starting
 * line of three equal chips, initialises the registered strategies and points the camera at an
 * area. After that, Update runs once per frame. It tracks which cell is under the pointer, runs
 * Refresh for every area queued through SetMustRefresh, advances MatchCore, the strategies and
 * cell animations, then steps the action queues. SwapCell tests a swap by trading chip types,
 * queues the swap action, spends a move and ticks tutorial countdowns. Refresh either reports
 * matches through OnMatch or, once chips settle, decides win, failure, battle turns or finish.
 * Level state sits on the player singleton, strategies hear everything through SetBoardValue, and
 * UnInit undoes Init's event subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using X_UniTMX;

public class MatchBoard : ZActionWorker
{
	/// <summary>
	/// Width and height of the map in cells, set in Init. x counts columns and y counts rows, and
	/// both are used as loop bounds for whole-board scans.
	/// </summary>
	public Vector2 BoardSize { get; private set; }

	/// <summary>
	/// Default camera travel time in seconds, used by MoveCameraToArea, MoveCameraToPos and
	/// GoToNextArea.
	/// </summary>
	public const float BOARD_MOVE_TIME = 1.0f;
	
	private Camera _camera = null;
	private Cell _selCell = null;
	/// <summary>
	/// Board position of the first cell of the last accepted swap; Refresh hands it to OnMatch as
	/// the match's last cell.
	/// </summary>
	private BoardPos _lastSelCel;

	/// <summary>
	/// Reads and writes through the player singleton, so the level data belongs to the player
	/// rather than to this board, and the constructor's assignment replaces whatever the player
	/// held.
	/// </summary>
	public MatchLevelData MatchBoardData {
		get {
			return Singleton<GameManager>.Instance.Player.MatchBoardData;
		}
		set {
			Singleton<GameManager>.Instance.Player.MatchBoardData = value;
		}
	}
	private ZAction _selectAction;
	/// <summary>
	/// Incremented once per OnMatch and used to pick the match sound. Refresh treats a value above
	/// zero as a cascade that has just settled, then sets it back to 0.
	/// </summary>
	private int _cascadeCounter = 0;
	public bool DoNotUpdate = false;
	public int RemovedChipsCount = 0;
	public MatchStrategy MatchCore = new MatchStrategy();
	/// <summary>
	/// Area indices queued by SetMustRefresh. Being a set, several requests for the same area
	/// within a frame lead to a single Refresh, and Update empties it after running them.
	/// </summary>
	private HashSet<int> _refreshBoardSchedule = new HashSet<int>();
	public bool MousePressed = false;

	/// <summary>
	/// Once RT_Humman, SetMustRefresh will not overwrite it; only a Refresh of the area that was
	/// active puts it back to RT_None.
	/// </summary>
	public RefreshType RefreshType;
	public Vector3 MousePos;
	public Map MapData;
	
	public GameBoardState BoardState = GameBoardState.GBS_StartLevelAnimation;
	
	/// <summary>
	/// Strategies receive OnInit, OnMatch, OnSetValue, Update and OnUnInit in the order they were
	/// added with AddBoardStrategy.
	/// </summary>
	private List<IBoardStrategy> _strategiesList = new List<IBoardStrategy>();
	
	public bool MatchHandled;
	
	/// <summary>
	/// Remembered by FinishLevel so that Refresh can call FinishLevel again with the same command
	/// once the pre-finish bomb blowing has ended.
	/// </summary>
	private BoardValueType _finishBoardCommand = BoardValueType.BVT_AllLevelStuffCleared;
	
	private Canvas _canvas;
	/// <summary>
	/// FallCellAction.FallCount as seen at the end of the previous Refresh of the active area; the
	/// battle branch of Refresh only acts when this is nonzero.
	/// </summary>
	private int _prevFallCount = 0;
	public BoardMouseStateBase MouseState;
	/// <summary>
	/// BPT_None permits selection and swaps; BPT_Strategys skips the refresh, strategy and
	/// animation part of Update; BPT_Actions stops action updates; finishing and failure set
	/// BPT_Input.
	/// </summary>
	public BoardPauseType PauseType = BoardPauseType.BPT_None;
	/// <summary>
	/// Multiplier on MatchConsts.HALF_AREA_SIZE in GetRectForArea; 1 gives one half-size on each
	/// side of an area's center, 2 doubles the rectangle.
	/// </summary>
	public int ActiveRectExtender;
	/// <summary>
	/// Bounds of the active area in board cells as (min x, min y, max x, max y), stored in x, y, z,
	/// w and recomputed by RecalcActiveArea.
	/// </summary>
	public Vector4 ActiveRect;
	public Cell CellOnMouse;
	public List<Cell> JustSwapedCells;
	public bool ClearSwappedCells;
	/// <summary>
	/// Set by every swap that counts as a move, and consumed by the battle branch of Refresh, which
	/// raises OnEndBattleTurn once and clears it.
	/// </summary>
	private bool _changePlayerTriggered = false;
	private bool _playerMadeMoveInBattle = false;
	public GameObject EffectsContainer;
		
	public GameData.PowerUpType ActivePowerUp;
	
	public bool IsPowerupDragging;
	
	/// <summary>
	/// A second action queue, stepped in Update right after this board's own actions and paused by
	/// the same BPT_Actions check.
	/// </summary>
	public ZActionWorker PowerUpWorker;

	public MatchBoardShaker BoardShaker;

    /// <summary>
    /// Tutorial countdowns share one convention: -1 means idle, a positive value is the number of
    /// accepted swaps still to go, and reaching 0 shows the tutorial and returns the counter to -1.
    /// </summary>
    bool _tutor51Showed = false;
    int _tutor51Counter = -1;
    private int _tutor2Counter = -1;
    private int _tutor4Counter = -1;
    private int _tutor5_6Counter = -1;
    private int _tutor7Counter = -1;
    private int _tutor10Counter = -1;
    private int _tutor12Counter = -1;
    private int _tutor13Counter = -1;
    private int _tutor39Counter = -1;
    private int _tutor48Counter = -1;
    private int _tutor52Counter = -1;

	public Camera GetCamera ()
	{
		return _camera;
	}
	
	public Canvas GetCanvas()
	{
		return _canvas;
	}
	
	/// <summary>
	/// Resets all board state and gives the player a fresh MatchLevelData, so a board must be built
	/// before Init reads level data. It also creates the effects container object in the scene,
	/// which UnInit destroys.
	/// </summary>
	public MatchBoard ()
	{
		ActivePowerUp = GameData.PowerUpType.None;
		IsPowerupDragging = false;
		ActiveRectExtender = 1;
		MatchBoardData = new MatchLevelData();
		MatchCore = new MatchStrategy();
		_selCell = null;
		_cascadeCounter = 0;
        RefreshType = RefreshType.RT_None;
		_refreshBoardSchedule = new HashSet<int>();
		_strategiesList = new List<IBoardStrategy>();
		BoardState = GameBoardState.GBS_StartLevelAnimation;
		JustSwapedCells = new List<Cell>();
		
		// Input starts in the matching mouse state bound to this board.
		MouseState = new BoardMouseMatchingState(this);
		PauseType = BoardPauseType.BPT_None;
		MousePressed = false;
		
		EffectsContainer = new GameObject();
		EffectsContainer.name = "BoardEffectsAndIcons";
		
		PowerUpWorker = new ZActionWorker();
		MatchHandled = false;

		_finishBoardCommand = BoardValueType.BVT_AllLevelStuffCleared;

		RemovedChipsCount = 0;
		ClearSwappedCells = false;
		
		// These two trophy fields are declared near Update; they must be created here because
		// SwapCell adds to the list.
		_makeXMatchesIn5SecondsTimes = new List<float>();
		_makeXMatchesIn5SecondsCurrent = 0f;

        _playerMadeMoveInBattle = false;

        // Tutorial 51 is looked up once per board; later it is marked shown locally, when SwapCell
        // displays it.
        _tutor51Showed = Singleton<GameManager>.Instance.Player.IsTutorialShowed("51");
        _tutor51Counter = -1;

        _tutor2Counter = -1;
        _tutor4Counter = -1;
        _tutor5_6Counter = -1;
        _tutor7Counter = -1;
        _tutor10Counter = -1;
        _tutor12Counter = -1;
        _tutor39Counter = -1;
        _tutor48Counter = -1;
        _tutor52Counter = -1;
	}
	
	/// <summary>
	/// Maps the cell's world position onto canvas coordinates through
	/// ConvertPositionFromLocalToScreenSpace, truncates x and y to whole numbers, and raises
	/// OnAddScorePoints with the points and the offset flag.
	/// </summary>
	public void AddScorePoints(Cell cell, int points, bool useOffset = false)
	{
		Vector3 clearedCell = cell.transform.position;
		clearedCell = ConvertPositionFromLocalToScreenSpace(clearedCell);
		EventData e = new EventData("OnAddScorePoints");
		e.Data["x"] = (int)clearedCell.x;
		e.Data["y"] = (int)clearedCell.y;
		e.Data["points"] = points;
		e.Data["useOffset"] = useOffset;
		Singleton<GameManager>.Instance.EventManager.CallOnAddScorePoints(e);
	}

	/// <summary>
	/// Turns a placeholder chip into Reserved; any other chip type and a null cell are left alone.
	/// </summary>
	private void InitChipForChallenge(Cell cell)
	{
		if(cell != null && cell.ChipType == ChipType.AvailableForPlacement)
		{
			cell.ChipType = ChipType.Reserved;
		}
	}
	
	/// <summary>
	/// Drops the already-checked flag so the special chip is processed again, marks it as just
	/// swapped, clears the selection and queues a refresh of the chip's area, where the next
	/// Refresh lets MatchCore handle it.
	/// </summary>
	public void BlowSpecialChip(Cell bomb)
	{
		bomb.ChipAttributes.RemAttr(CellAttribute.CA_SpecialChecked);
		JustSwapedCells.Add(bomb);
		SetSelectCell(null);
		SetMustRefresh(bomb.AreaIndex, RefreshType.RT_Normal);
	}
	
	/// <summary>
	/// Has to run after the constructor and before Update. Steps in order: store map, camera and
	/// canvas; load scores and moves for the current level; build area data cell by cell; reroll
	/// starting lines of three; initialise strategies; place the camera; hide caves; start tutorial
	/// timing; subscribe to events.
	/// </summary>
	public void Init(Map mapData, Camera camera, Canvas canvas)
	{
		DoNotUpdate = false;
		this._prevFallCount = 0;
		this._camera = camera;
		this._canvas = canvas;
		MapData = mapData;
		
		BoardSize = new Vector2(mapData.Width, mapData.Height);

        // Level numbers start at 1 while the data tables start at index 0, so level 3 reads
        // Scores[2]; the Moves lookup below uses the same offset.
        MatchBoardData.InitData(Singleton<GameManager>.Instance.GameData.Scores[Singleton<GameManager>.Instance.Player.CurrentLevelNumber - 1]);

		// Obstacle and gem blocker lists on the player are cleared so entries from an earlier
		// level do not carry over.
		Singleton<GameManager>.Instance.Player.ObstacleItems.Clear();
		Singleton<GameManager>.Instance.Player.GemBlockerItems.Clear();
		
		// Opens a statistics session tagged with the map name, the level number and a win flag of
		// "0".
		Singleton<GameManager>.Instance.ServerStatistic.StartLevelSession();
		Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("levelname", mapData.MapObject.name);
		Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("levelnumber", Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString());
		Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("iswin", "0");
		
		//put moves count
		int movesCount = Singleton<GameManager>.Instance.GameData.Moves[Singleton<GameManager>.Instance.Player.CurrentLevelNumber - 1];
		// The extra moves are zero here, so MoveCount equals the table value.
		int extraMovesLevel = 0;
		MatchBoardData.MoveCount = movesCount + extraMovesLevel;
		
		//reset battle moves
		MatchBoardData.MovesUsedCave = 0;
		MatchBoardData.MovesUsedBattle = 0;
		
		// Cave state starts as Completed and drops to NotVisited only when the scan finds a cave
		// entrance, so a level without a cave never waits on one in the finish checks.
		MatchBoardData.BadgeStatistic.CaveState = ECaveState.Completed;
		
		for(int row=0; row<BoardSize.y; ++row)
		{
			for(int col=0; col<BoardSize.x; ++col)
			{
				Cell cell = MapData.GetCell(col, row);
				// Cells with a negative area index belong to no area and add nothing to area
				// bounds; they still get InitChipAsFalling below.
				if(cell.AreaIndex >= 0)
				{
					if(cell.IsChip() || cell.IsBlocker() || cell.TileType != TileType.TT_None)
					{
						FieldAreaData fieldAreaData = null;
						
						// The first qualifying cell of an area creates its data from the map layer
						// named "Main" for area 0 or "New-N" for area N, so area 2 reads layer
						// "New-2".
						if(!MatchBoardData.AreaData.ContainsKey(cell.AreaIndex))
						{
							string layerName = "Main";
							if(cell.AreaIndex > 0) { layerName = String.Format("New-{0}", cell.AreaIndex); }
							Layer superLayer = mapData.GetLayer(layerName);
							
							fieldAreaData = new FieldAreaData(superLayer, cell.AreaIndex, Singleton<GameManager>.Instance.Player.CurrentLevelNumber);
							
							MatchBoardData.AreaData[cell.AreaIndex] = fieldAreaData;
						}
						else
						{
							fieldAreaData = MatchBoardData.AreaData[cell.AreaIndex];
						}
						
						// Each qualifying cell widens the area's bounding box, and the center is
						// recomputed every time, so after the scan it matches the full box.
						fieldAreaData.BoundRectTL.x = Mathf.Min(cell.BoardPos.x, fieldAreaData.BoundRectTL.x);
						fieldAreaData.BoundRectTL.y = Mathf.Min(cell.BoardPos.y, fieldAreaData.BoundRectTL.y);
						fieldAreaData.BoundRectRB.x = Mathf.Max(cell.BoardPos.x, fieldAreaData.BoundRectRB.x);
						fieldAreaData.BoundRectRB.y = Mathf.Max(cell.BoardPos.y, fieldAreaData.BoundRectRB.y);
						
						fieldAreaData.CalcCenter();
					}
				}
				
				//set cave state
				if (cell.CellType == CellType.CT_SecretCaveEntrance)
				{
					MatchBoardData.BadgeStatistic.CaveState = ECaveState.NotVisited;
				}
				
				// Runs for every cell on the map, inside or outside an area.
				MatchCore.InitChipAsFalling(this, cell);
			}
		}
		
		//avoid 3 chips in row (horizontal)
		for(int col = 0; col < BoardSize.y; ++col)
		{
			// Walks each board row from left to right (the outer index runs over y and GetCell
			// takes the inner index as x), counting runs of equal ordinary chips. On the third
			// equal chip, that cell is rerolled and the run restarts at that cell with count 1;
			// for A A A B the third A is replaced, then B starts a new run.
			int colNum = 0;
			ChipType colCellId = ChipType.None;
			
			for(int row = 0; row < BoardSize.x; ++row)
			{
				Cell cell = MapData.GetCell(row, col);
				ChipType cellId = cell.ChipType;
				
				// Ordinary chips are the enum values from Food to GreenBottle inclusive; any other
				// type ends the current run with a count of 0.
				if((cellId >= ChipType.Food &&  cellId <= ChipType.GreenBottle))
				{
					if(cellId == colCellId)
					{
						if(++colNum == 3)
						{
							// The four neighbour types go in as exclusions, so as long as
							// GetRandomChipIdExcept keeps to them the new chip matches no adjacent
							// cell and cannot start a new line of three.
							List<ChipType> types = GetNearestChipsTypes(cell);
							cell.ChipType = MatchCore.GetRandomChipIdExcept(this, cell.AreaIndex, types);
							cell.UpdateChipObject();
							colCellId = ChipType.None;
							colNum = 1;
						}
					}
					else
					{
						colCellId = cellId;
						colNum = 1;
					}
				}
				else
				{
					colCellId = ChipType.None;
					colNum = 0;
				}
			}
		}
		
		//avoid 3 chips in row (vertical)
		for(int row = 0; row < BoardSize.x; ++row)
		{
			// The same run check as above, walking each column from top to bottom; it runs after
			// the row pass, on chips the row pass may already have changed.
			int rowNum = 0;
			ChipType rowCellId = ChipType.None;
			
			for(int col = 0; col < BoardSize.y; ++col)
			{
				Cell cell = MapData.GetCell(row, col);
				ChipType cellId = cell.ChipType;
				
				if((cellId >= ChipType.Food &&  cellId <= ChipType.GreenBottle))
				{
					if(cellId == rowCellId)
					{
						if(++rowNum == 3)
						{
							List<ChipType> types = GetNearestChipsTypes(cell);
							cell.ChipType = MatchCore.GetRandomChipIdExcept(this, cell.AreaIndex, types);
							cell.UpdateChipObject();
							rowCellId = ChipType.None;
							rowNum = 1;
						}
					}
					else
					{
						rowCellId = cellId;
						rowNum = 1;
					}
				}
				else
				{
					rowCellId = ChipType.None;
					rowNum = 0;
				}
			}
		}
		
		// Strategies are initialised after every chip is placed and rerolled, so they see the
		// final starting board.
		foreach(var strategy in _strategiesList)
		{
			strategy.OnInit(this);
		}
		
		// For a level with no saved state the camera first jumps to cell (6, 0) and then glides to
		// area 0 over one second; saved levels skip both moves here.
		if(!Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
		{
			MoveCameraToPos(new BoardPos(6, 0), false);
			MoveCameraToArea(0, true, 1f);
		}
		
		//hide caves from SuperMapCamera
		foreach(var fad in MatchBoardData.AreaData)
		{
			// HideAreaFromSuperMap puts every cell of a cave area, plus a one-cell margin, on the
			// cave map layer.
			if (fad.Value.BoardType == BoardType.Cave) { HideAreaFromSuperMap(fad.Value); }
		}
		
		// When an intro or outro is pending, the post-intro work waits for OnIntroOutroShowed,
		// which unsubscribes itself so it runs once; otherwise it starts at once.
		if(Singleton<GameManager>.Instance.Player.IntroOutroState == EIntroOutroState.IntroNeeded ||
           Singleton<GameManager>.Instance.Player.IntroOutroState == EIntroOutroState.OutroNeeded)
		{
			EventManager.OnIntroOutroShowedEvent += OnIntroOutroShowed;
		}
		else
		{
			AfterIntroOutro();
		}
		
        // Both handlers are removed again in UnInit.
        EventManager.OnTutorialWindowClosedEvent += OnTutorialWindowClosed;
        EventManager.OnBattleWonMessageShowedEvent += OnBattleWonMessageShowed;
	}
	
	/// <summary>
	/// Returns the chip types of the four orthogonal neighbours in the order above, below, left,
	/// right.
	/// </summary>
	List<ChipType> GetNearestChipsTypes(Cell cell)
	{
		List<ChipType> res = new List<ChipType>();
		
		int x = cell.BoardPos.x;
		int y = cell.BoardPos.y;
		
		res.Add(GetCell(x, y - 1).ChipType);
		res.Add(GetCell(x, y + 1).ChipType);
		res.Add(GetCell(x - 1, y).ChipType);
		res.Add(GetCell(x + 1, y).ChipType);
		
		return res;
	}
	
	/// <summary>
	/// Unsubscribes before continuing so a second intro or outro event does not repeat
	/// AfterIntroOutro.
	/// </summary>
	private void OnIntroOutroShowed(EventData e)
	{
		EventManager.OnIntroOutroShowedEvent -= OnIntroOutroShowed;
		
        AfterIntroOutro();
	}
	
    /// <summary>
    /// Schedules CheckTutors five seconds later and sends BVT_CheckLevel to the strategies.
    /// </summary>
    private void AfterIntroOutro()
    {
		LeanTween.delayedCall(5f, ()=> {CheckTutors();});
		
		SetBoardValue(BoardValueType.BVT_CheckLevel);
    }
	
	/// <summary>
	/// Polls every 0.1 seconds until the main match menu form exists, then starts its MovesCounter
	/// child; it keeps rescheduling itself for as long as the form is missing.
	/// </summary>
	public void TryInitMovesCounter(EventData eData)
	{
		GameObject goBoard = Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MATCH3_MAIN_MENU);
		if(goBoard)
		{
			goBoard.transform.Find("MovesCounter").GetComponent<MovesCounter>().DelayedStart();
		}
		else
		{
			LeanTween.delayedCall(0.1f, ()=> {TryInitMovesCounter(eData);});
		}
	}
	
	public void QuickRestart()
	{
	}
	
	/// <summary>
	/// Asks MatchCore for possible moves inside the active rectangle and, when more than two cells
	/// come back, swaps the first two through the normal SwapCell path.
	/// </summary>
	public void MatchOnCheat()
	{
		List<Cell> moves = new List<Cell>();
		MatchCore.GetCanMatch(this, moves, ActiveRect);
		
		if(moves.Count > 2)
		{
			SwapCell(moves[0], moves[1]);
		}
	}

	/// <summary>
	/// The state is set to Unloading before actions are reset, and strategies get BVT_UnloadLevel
	/// before OnUnInit. The references are cleared afterwards; delayed CheckTutors calls that fire
	/// later return early because MapData is null.
	/// </summary>
	public void UnInit()
	{
		BoardState = GameBoardState.GBS_Unloading;
		ResetActions();
		SetBoardValue(BoardValueType.BVT_UnloadLevel);
		foreach (var strategy in _strategiesList)
		{
			strategy.OnUnInit();
		}
		
		_camera = null;
		_selectAction = null;
		_selCell = null;
		MatchCore = null;
		MapData = null;
		MouseState = null;
		JustSwapedCells.Clear();
		
		_strategiesList.Clear();
		UnityEngine.GameObject.Destroy(EffectsContainer);
		EffectsContainer = null;
		
        EventManager.OnTutorialWindowClosedEvent -= OnTutorialWindowClosed;
        EventManager.OnBattleWonMessageShowedEvent -= OnBattleWonMessageShowed;
	}
	
	/// <summary>
	/// Does nothing once the level is marked Finished. Otherwise it refreshes the active area's
	/// badge, sums level state over every area and raises at most one notification: the active
	/// board is cleared, the level is complete, or the active area's level tiles are gone. With
	/// checkLevelTileOnly it may also add the last-tiles hint.
	/// </summary>
	public void UpdateBoardStatistic(bool checkLevelTileOnly = false)
	{
		if(MatchBoardData.BadgeStatistic.Finished) { return; }
		
		// CheckBadge updates the active area's statistic before anything below reads it.
		BadgeStatistic stat = MatchBoardData.ActiveAreaData.BadgeStatistic;
		stat.CheckBadge(this, false);
		
		//check if level is completed
		int totalLevelTiles = 0;
		bool isAllCleared = true;
		bool isEverythingCleared = true;
		
		// isAllCleared needs a badge in every area. isEverythingCleared ignores caves, counts a
		// battle area as done once its BattleData is Finished (or when it has none), and needs
		// AllCleared elsewhere. totalLevelTiles adds the uncleared level tiles of every area.
		foreach(var areaData in MatchBoardData.AreaData)
		{
			if(!areaData.Value.BadgeStatistic.Badge)
			{
				isAllCleared = false;
			}
			if (areaData.Value.BoardType == BoardType.Battle)
			{
				if (areaData.Value.BattleData != null && !areaData.Value.BattleData.Finished) { isEverythingCleared = false; }
			}
			else if (areaData.Value.BoardType != BoardType.Cave && !areaData.Value.BadgeStatistic.AllCleared)
			{
				isEverythingCleared = false;
			}
			//count level tiles
			totalLevelTiles += areaData.Value.BadgeStatistic.TotalLevelTiles - areaData.Value.BadgeStatistic.ClearedLevelTiles;
		}
		
		bool isExistsBattle = false;
		bool isBattleFinished = false;
		// A battle counts as present if the active area carries BattleData or is of Battle type;
		// it counts as finished only with BattleData that reports Finished.
		isExistsBattle = (MatchBoardData.ActiveAreaData.BattleData != null || MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle);
		isBattleFinished = isExistsBattle && MatchBoardData.ActiveAreaData.BattleData != null && MatchBoardData.ActiveAreaData.BattleData.Finished;
		
		// Handles a cleared active board while the level as a whole is unfinished: finished
		// battle, or non-battle area with everything cleared. The notice is marked for the
		// minimap, and a refresh of the active area follows two seconds later.
		if((isExistsBattle && isBattleFinished && !isEverythingCleared) ||
           (!isExistsBattle && stat.AllCleared && !isEverythingCleared))
		{
			//board cleared
			EventData e = new EventData("OnShowLevelTilesClearedNotify");
			e.Data["Type"] = ClearedTilesNotification.NotifyType.BoardCleared;
			if(MatchBoardData.ActiveAreaData.BattleData != null)
			{
				e.Data["BoardType"] = BoardType.Battle;
			}
			else
			{
				e.Data["BoardType"] = MatchBoardData.ActiveAreaData.BoardType;
			}
			e.Data["mark_minimap"] = true;
			Singleton<GameManager>.Instance.EventManager.CallOnShowLevelTilesClearedNotify(e);
			
			
			PreRefresh();
			AddParalelAction(new ExecuteAction(()=> {Refresh(MatchBoardData.ActiveArea);}, 2f));
			
			// The board-cleared sound plays at most once per area and is skipped for battle and
			// cave boards, though the flag is still set for them.
			if (!MatchBoardData.ActiveAreaData.PlayedBoardClearedSound)
			{
				if ((BoardType)e.Data["BoardType"] != BoardType.Battle && (BoardType)e.Data["BoardType"] != BoardType.Cave)
				{
					MusicManager.playSound("board_cleared");
				}
				MatchBoardData.ActiveAreaData.PlayedBoardClearedSound = true;
			}
		}
		else
		{
			// When every area is done, the level finishes only if the cave state is Completed;
			// otherwise the level flags are cleared and play goes on.
			if(isEverythingCleared)
			{
				if (MatchBoardData.BadgeStatistic.CaveState != ECaveState.Completed)
				{
					MatchBoardData.BadgeStatistic.AllCleared = false;
					MatchBoardData.BadgeStatistic.TriggeredLevelTilesCleared = false;
					isEverythingCleared = false;
				}
				else
				{
					MatchBoardData.BadgeStatistic.TriggeredLevelTilesCleared = false;
					MatchBoardData.BadgeStatistic.AllCleared = false;
					FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
					isEverythingCleared = false;
				}
			}
			else if(!isExistsBattle && !stat.ContainsLevelTile() && checkLevelTileOnly && !isAllCleared)
			{
				// Sent only when called with checkLevelTileOnly, outside a battle, with no level
				// tiles left in the active area and with some area still lacking its badge; the
				// sound plays once per area.
				EventData e = new EventData("OnShowLevelTilesClearedNotify");
				e.Data["Type"] = ClearedTilesNotification.NotifyType.LevelTilesCleared;
				if(MatchBoardData.ActiveAreaData.BattleData != null)
				{
					e.Data["BoardType"] = BoardType.Battle;
				}
				else
				{
					e.Data["BoardType"] = MatchBoardData.ActiveAreaData.BoardType;
				}
				Singleton<GameManager>.Instance.EventManager.CallOnShowLevelTilesClearedNotify(e);
				
				if (!MatchBoardData.ActiveAreaData.PlayedLevelTilesClearedSound)
				{
					MusicManager.playSound("all_red_tiles_cleared");
					MatchBoardData.ActiveAreaData.PlayedLevelTilesClearedSound = true;
				}
			}
		}
		
		// Once per level, when three or fewer level tiles remain across all areas, every level
		// tile cell on the whole board gets a particle spawner. For example, 5 total minus 3
		// cleared leaves 2, which triggers it.
		if(checkLevelTileOnly && totalLevelTiles <= 3 && !MatchBoardData.AddedLastLevelTilesHint)
		{
			MatchBoardData.AddedLastLevelTilesHint = true;
			for(int x=0; x<BoardSize.x; x++)
			{
				for(int y=0; y<BoardSize.y; y++)
				{
					Cell cell = GetCell(x,y);
					if(cell.TileType == TileType.TT_LevelTile)
					{
						cell.TileGameObject.AddComponent<LastLevelTilesParticleSpawner>();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Builds a rectangle centred on the area's center, extended by HALF_AREA_SIZE times
	/// ActiveRectExtender on each side. Cave areas also shift the top edge and the bottom edge by
	/// the cave modifiers.
	/// </summary>
	public Vector4 GetRectForArea(int areaIndex)
	{
		FieldAreaData fieldAreaData = MatchBoardData.AreaData[areaIndex];
		
		if (fieldAreaData.BoardType == BoardType.Cave)
		{
			return new Vector4(
				fieldAreaData.Center.x - MatchConsts.HALF_AREA_SIZE.x * ActiveRectExtender,
				fieldAreaData.Center.y - MatchConsts.HALF_AREA_SIZE.y * ActiveRectExtender + BoardCameraScaler.CAVE_RECT_MODIFIER.CaveRectDyMin,
				fieldAreaData.Center.x + MatchConsts.HALF_AREA_SIZE.x * ActiveRectExtender,
				fieldAreaData.Center.y + MatchConsts.HALF_AREA_SIZE.y * ActiveRectExtender + BoardCameraScaler.CAVE_RECT_MODIFIER.CaveRectDyMax
				);
		}
		
		return new Vector4(
			fieldAreaData.Center.x - MatchConsts.HALF_AREA_SIZE.x * ActiveRectExtender,
			fieldAreaData.Center.y - MatchConsts.HALF_AREA_SIZE.y * ActiveRectExtender,
			fieldAreaData.Center.x + MatchConsts.HALF_AREA_SIZE.x * ActiveRectExtender,
			fieldAreaData.Center.y + MatchConsts.HALF_AREA_SIZE.y * ActiveRectExtender
			);
	}
	
	public void RecalcActiveArea()
	{
		ActiveRect = GetRectForArea(MatchBoardData.ActiveArea);
	}
	
	/// <summary>
	/// Records the previous area, makes the given one active and recomputes ActiveRect before
	/// anything else reads it. The board UI event fires at once when animated and after 0.25
	/// seconds otherwise. Caves turn off the super map camera instead of moving the view. Tutorial
	/// 51 is then re-armed if the new area contains iron bars.
	/// </summary>
	public void MoveCameraToArea(int area, bool animated = true, float moveTime = BOARD_MOVE_TIME, float offsetX = 0f, float offsetY = 0f)
	{
		Vector3 offset = Vector3.zero;
		
		FieldAreaData areaData = MatchBoardData.AreaData[area];
		MatchBoardData.PrevArea = MatchBoardData.ActiveArea;
		MatchBoardData.ActiveArea = area;
		
		RecalcActiveArea();
		
		EventData changeUIEvent = new EventData("OnChangeBoardUIEvent");
		changeUIEvent.Data["areaIndex"] = area;
		changeUIEvent.Data["UpdateBoardUI"] = true;
		changeUIEvent.Data["BoardType"] = MatchBoardData.ActiveAreaData.BoardType;
		
		if(animated)
		{
			Singleton<GameManager>.Instance.EventManager.CallOnChangeBoardUIEvent(changeUIEvent);
		}
		else
		{
			LeanTween.delayedCall(0.25f, ()=> {
				Singleton<GameManager>.Instance.EventManager.CallOnChangeBoardUIEvent(changeUIEvent);
			});
		}
		
		// HALF_CELL_SIZE is divided by 100 to turn board units into world units, the same factor
		// GetBoardPos and GetCellOnPoint use, so the camera sits half a cell below the area
		// center.
		offset.y-=MatchConsts.HALF_CELL_SIZE.y/100f;
		offset.x += offsetX;
		offset.y += offsetY;
		
		// Tells strategies a move has started: id 1 for animated and 0 for instant, with the
		// travel time as the value.
		SetBoardValue(BoardValueType.BVT_CameraMovesToBoard, animated ? 1 : 0, moveTime, BoardPos.Zero);
		if(areaData.BoardType != BoardType.Cave) { MoveCameraToPos(areaData.Center, animated, offset, moveTime); }
		else { GameObject.FindGameObjectWithTag("SuperMapCamera").GetComponent<Camera>().enabled = false; }

        // Cleared first so that leaving an area with iron bars disarms tutorial 51, even when the
        // new area has none.
        _tutor51Counter = -1;

        if (!_tutor51Showed)
        {
            if (IsBoardContainGrid())
            {
                _tutor51Counter = Consts.MOVES_TO_SHOW_TUTOR_51;
            }
        }
	}

    /// <summary>
    /// Checks only the interior of ActiveRect: both scans start one cell in from the minimum edge
    /// and stop before the maximum edge. Returns true at the first iron bars cell.
    /// </summary>
    public bool IsBoardContainGrid()
    {
        Vector4 rect = ActiveRect;

        for (int y = (int)rect.y + 1; y < rect.w; y++)
        {
            for (int x = (int)rect.x + 1; x < rect.z; x++)
            {
                Cell cell = GetCell(x, y);
                if (cell != null && cell.IsIronBars())
                {
                    return true;
                }
            }
        }

        return false;
    }
	
	/// <summary>
	/// The target is the cell's world position plus the offset, rounded to two decimals (3.14159
	/// becomes 3.14), at a fixed depth of -5. Running tweens on the camera are cancelled first so
	/// two moves never run together. CameraMovedToBoard runs when the tween ends, or five seconds
	/// later for an instant move.
	/// </summary>
	public void MoveCameraToPos(BoardPos pos, bool animated = true, Vector3 offset = default(Vector3), float moveTime = BOARD_MOVE_TIME)
	{
		Cell c = MapData.GetCell(pos);
		Vector3 targetPos = c.transform.position + offset;
		
		//round target camera position to 2 digits
		targetPos.x = Mathf.Round(targetPos.x * 100) / 100;
		targetPos.y = Mathf.Round(targetPos.y * 100) / 100;
		
		targetPos.z = -5;
		if(animated)
		{
			LeanTween.cancel(_camera.gameObject);
			LeanTween
				.move(_camera.gameObject, targetPos, moveTime)
				.setEase(LeanTweenType.easeInOutSine)
				.setOnComplete(()=>{CameraMovedToBoard();});
		}
		else
		{
			LeanTween.cancel(_camera.gameObject);
			_camera.transform.position = targetPos;
			LeanTween.delayedCall(5f, ()=>{CameraMovedToBoard();});
		}
		
		SetBoardValue(BoardValueType.BVT_CameraMoves, animated ? 1 : 0, moveTime, pos);
	}
	
	/// <summary>
	/// Tells strategies the camera has arrived, then schedules CheckTutors five seconds later,
	/// unless an intro or outro is pending; in that case AfterIntroOutro schedules it.
	/// </summary>
	private void CameraMovedToBoard()
	{
		SetBoardValue(BoardValueType.BVT_CameraMovedToBoard);
		
		//call CheckTutors
		if(Singleton<GameManager>.Instance.Player.IntroOutroState != EIntroOutroState.IntroNeeded &&
            Singleton<GameManager>.Instance.Player.IntroOutroState != EIntroOutroState.OutroNeeded)
		{
			LeanTween.delayedCall(5f, ()=> {CheckTutors();});
		}
	}
	
	/// <summary>
	/// Treats area indices as 0 to Count-1 and wraps: with three areas, going past area 2 returns
	/// to area 0.
	/// </summary>
	public void GoToNextArea()
	{
		MatchBoardData.ActiveArea++;
		if (MatchBoardData.ActiveArea >= MatchBoardData.AreaData.Count)
		{
			MatchBoardData.ActiveArea = 0;
		}
		MoveCameraToArea(MatchBoardData.ActiveArea, true, BOARD_MOVE_TIME);
		
	}

	/// <summary>
	/// Returns false while paused, when MatchCore rejects the pair, or when a Normal board has no
	/// moves left. An accepted pair is always animated: a swap that forms no match and involves no
	/// glowing chip is animated without using a move, while any other swap uses a move, updates
	/// battle and trophy state, and marks cells for processing. Either way the selection ends and
	/// tutorial countdowns tick.
	/// </summary>
	public bool SwapCell(Cell cell1, Cell cell2)
	{
		if(PauseType != BoardPauseType.BPT_None)
			return false;

		bool result = MatchCore.CanSwap(this, cell1, cell2);
		
		if(result)
		{
			// Only Normal boards need moves left; Challenge, Battle and Cave boards accept swaps
			// at any move count.
			if(MatchBoardData.MoveCount > 0 ||
               MatchBoardData.ActiveAreaData.BoardType == BoardType.Challenge ||
               MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle ||
               MatchBoardData.ActiveAreaData.BoardType == BoardType.Cave )
			{
				_lastSelCel = cell1.BoardPos;
				// The chip types are traded only to probe for matches and are traded back right
				// away; the visible exchange is done by CCellSwapAction.
				ChipType t = cell1.ChipType;
				cell1.ChipType = cell2.ChipType;
				cell2.ChipType = t;
				
				List<Cell> moved = new List<Cell>();
				MatchCore.GetMachedCells(this, moved, true);
				
				t = cell1.ChipType;
				cell1.ChipType = cell2.ChipType;
				cell2.ChipType = t;
				
				// A match somewhere else on the board does not make this swap count; one of the
				// two swapped cells, compared by unique id, has to be in the match.
				bool includesSwappedCell = moved.Exists(c => c.GetUniqueId() == cell1.GetUniqueId())
					|| moved.Exists(c => c.GetUniqueId() == cell2.GetUniqueId());
				
				// A glowing chip makes the swap count even without a match, and it is queued in
				// JustSwapedCells either way.
				bool isGlowing = cell1.IsGlowingChip() || cell2.IsGlowingChip();
				
				if(isGlowing)
				{
					if (cell1.IsGlowingChip()) JustSwapedCells.Add(cell1);
					if (cell2.IsGlowingChip()) JustSwapedCells.Add(cell2);
				}
				
				ZAction a = null;
				// The no-match swap passes true as the action's third argument and uses no move;
				// the counted swap passes false.
				if((moved.Count == 0 || !includesSwappedCell) && !isGlowing)
				{
					a = new CCellSwapAction(this, cell1, cell2, true, true);
				}
				else
				{
					MatchHandled = false;
					UseMove();
					
					a = new CCellSwapAction(this, cell1, cell2, false, true);
					
					_changePlayerTriggered = true;
					if (MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle)
					{
						// Whether this counts as the player's move depends on which side is active
						// in the battle data at the moment of the swap.
						if (MatchBoardData.ActiveAreaData.BattleData.ActiveBattlePlayer == BattlePlayer.Enemy) _playerMadeMoveInBattle = false;
						else _playerMadeMoveInBattle = true;
					}
				
					if(moved.Contains(cell1)) JustSwapedCells.Add(cell1);
					if(moved.Contains(cell2)) JustSwapedCells.Add(cell2);
					
					// Keeps the seconds between consecutive counted swaps; the first entry is the
					// time since the board was built. Going back from the newest entry, once the
					// sum passes five seconds every older entry is dropped. With [10, 1, 1.5, 2]
					// and a new 1, the sums run 1, 3, 4.5, 5.5, so the 10 is removed and 4 entries
					// remain. The trophy event fires when the count equals the trophy parameter
					// exactly.
					if(!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.MakeXMatchesIn5Seconds].Completed)
					{
						float _timeFromLastMove5Moves = _makeXMatchesIn5SecondsCurrent;
						_makeXMatchesIn5SecondsCurrent = 0f;
						
						_makeXMatchesIn5SecondsTimes.Add(_timeFromLastMove5Moves);
						float summ = 0f;
						for(int i = _makeXMatchesIn5SecondsTimes.Count - 1; i > 0; i--)
						{
							summ += _makeXMatchesIn5SecondsTimes[i];
							if(summ > 5f)
							{
								for(int j = i - 1; j >= 0; j--)
									_makeXMatchesIn5SecondsTimes.RemoveAt(j);
								
								break;
							}
						}
						
						if(_makeXMatchesIn5SecondsTimes.Count == Singleton<GameManager>.Instance.GameData.XMLtrophiesData[ETrophyType.MakeXMatchesIn5Seconds].Param)
						{
							Singleton<GameManager>.Instance.Player.OnTrophyEvent(
								ETrophyType.MakeXMatchesIn5Seconds,
								Singleton<GameManager>.Instance.GameData.XMLtrophiesData[ETrophyType.MakeXMatchesIn5Seconds].Param
							);
						}
					}
				}
				
				AddParalelAction(a);
				// The selection is cleared and its highlight action completed, so no stale
				// highlight stays on the moved chip.
				_selCell = null;
				if(_selectAction != null)
				{
					_selectAction.SetComplete();
					_selectAction = null;
				}

                // This and every countdown below tick on any swap accepted above, including a
                // no-match swap that is animated without using a move.
                if (!_tutor51Showed)
                {
                    if (_tutor51Counter > 0)
                    {
                        _tutor51Counter--;
                        if (_tutor51Counter == 0)
                        {
                            _tutor51Showed = true;
                            _tutor51Counter = -1;
                            Singleton<GameManager>.Instance.ShowTutorial("51", false);
                        }
                    }
                }
				
				// tutor 2
				if(_tutor2Counter > 0)
				{
					_tutor2Counter--;
					if(_tutor2Counter==0)
					{
						Singleton<GameManager>.Instance.ShowTutorialDelayed("2", 0.1f, false);
						
						_tutor2Counter=-1;
					}
				}
				
				// tutor 4
				if(_tutor4Counter > 0)
				{
					_tutor4Counter--;
					if(_tutor4Counter==0)
					{
						Singleton<GameManager>.Instance.ShowTutorialDelayed("4", 0.1f, false);
						
						_tutor4Counter=-1;
					}
				}
				
				// tutor 5
				// tutor 6
                if (_tutor5_6Counter > 0)
                {
                    _tutor5_6Counter--;
                    if (_tutor5_6Counter == 0)
                    {
						// Shows whichever of tutorials 5 and 6 is still unshown. Both local flags
						// are true by the end of these checks in every case, so the tutorial 50
						// level is set to the next level whenever tutorial 50 has not been shown.
						bool tutorial_5 = Singleton<GameManager>.Instance.Player.IsTutorialShowed("5");
						bool tutorial_6 = Singleton<GameManager>.Instance.Player.IsTutorialShowed("6");
						
						if(!tutorial_5)
						{
							tutorial_5 = true;
							Singleton<GameManager>.Instance.ShowTutorialDelayed("5", 0.1f, false);
						}
						
						if(!tutorial_6)
						{
							tutorial_6 = true;
							Singleton<GameManager>.Instance.ShowTutorialDelayed("6", 0.1f, false);
						}
						
						if(tutorial_5 && tutorial_6 && !Singleton<GameManager>.Instance.Player.IsTutorialShowed("50"))
						{
							Singleton<GameManager>.Instance.Player.Tutor_50_level = Singleton<GameManager>.Instance.Player.CurrentLevelNumber + 1;
						}
						
						_tutor5_6Counter=-1;
                    }
                }
				
				//tutor 7
				if(_tutor7Counter > 0)
				{
					_tutor7Counter--;
					if(_tutor7Counter==0)
					{
						Singleton<GameManager>.Instance.ShowTutorialDelayed("7", 0.1f, false);
						
						_tutor7Counter=-1;
					}
				}
				
				//tutor 10
                if (_tutor10Counter > 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_10 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_10)
                {
                    // Countdowns 10 to 52 only tick while the player is on their configured level
                    // and area, so swaps in other areas leave them unchanged.
                    _tutor10Counter--;

                    if (_tutor10Counter == 0)
                    {
                        Singleton<GameManager>.Instance.ShowTutorialDelayed("10", 0.1f, false);
                        _tutor10Counter = -1;
                    }
                }
				
				//tutor 12
                if (_tutor12Counter > 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_12 && 
					Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_12)
                {
                    _tutor12Counter--;

                    if (_tutor12Counter == 0)
                    {
                        Singleton<GameManager>.Instance.ShowTutorialDelayed("12", 0.1f, false);
                        _tutor12Counter = -1;
                    }
                }
				
				//tutor 13
                if (_tutor13Counter > 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_13 && 
					Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_13)
                {
                    _tutor13Counter--;

                    if (_tutor13Counter == 0)
                    {
                        Singleton<GameManager>.Instance.ShowTutorialDelayed("13", 0.1f, false);
                        _tutor13Counter = -1;
                    }
                }
				
				//tutor 39
                if (_tutor39Counter > 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_39 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_39)
                {
                    _tutor39Counter--;

                    if (_tutor39Counter == 0)
                    {
                        // ShowTutor39 checks its own conditions again, and the counter goes back
                        // to -1 even if no ice is found and nothing is shown.
                        ShowTutor39();
                        _tutor39Counter = -1;
                    }
                }
				
				//tutor 48
                if (_tutor48Counter > 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_48 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_48)
                {
                    _tutor48Counter--;

                    if (_tutor48Counter == 0)
                    {
                        ShowTutor48();
                        _tutor48Counter = -1;
                    }
                }
				
				//tutor 52
                if (_tutor52Counter > 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_52 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_52)
                {
                    _tutor52Counter--;

                    if (_tutor52Counter == 0)
                    {
                        Singleton<GameManager>.Instance.ShowTutorialDelayed("52", 0.1f, false);
                        _tutor52Counter = -1;
                    }
                }
				
				return true;
			}
		}

		return false;
	}

    /// <summary>
    /// Disarms tutorial 51 at once, then decides after one second, once ActiveRect may have
    /// changed, whether to re-arm it for the current area.
    /// </summary>
    public void ResetTutor51Counter()
    {
        if (!_tutor51Showed)
        {
            _tutor51Counter = -1;

            LeanTween.delayedCall(1f, () =>
                {
                    if (IsBoardContainGrid())
                    {
                        _tutor51Counter = Consts.MOVES_TO_SHOW_TUTOR_51;
                    }
                    else
                    {
                        _tutor51Counter = -1;
                    }
                });
        }
    }
	
	/// <summary>
	/// Only Normal boards spend moves, and not in relaxed mode: MoveCount drops and MovesUsed
	/// rises, so 1 becomes 0 and the next settled cascade in Refresh runs the out-of-moves check.
	/// Cave and Battle areas only count usage, and Challenge areas count nothing.
	/// </summary>
	public void UseMove()
	{
		if(MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
		{
			if(!Singleton<GameManager>.Instance.Player.RelaxedMode)
			{
				MatchBoardData.MoveCount --;
				MatchBoardData.MovesUsed ++;
				Singleton<GameManager>.Instance.EventManager.CallOnChangeMovesEvent(new EventData("OnChangeMovesEvent"));
			}
		}
		else if(MatchBoardData.ActiveAreaData.BoardType == BoardType.Cave)
		{
			MatchBoardData.MovesUsedCave ++;
		}
		else if(MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle)
		{
			MatchBoardData.MovesUsedBattle ++;
		}
	}
		
	
	public void ResetCascadeCounter()
	{
		_cascadeCounter = 0;
	}
	
	/// <summary>
	/// Strategies see the match before the cascade count rises. The sound index is capped at 8, so
	/// the first match in a chain plays "match_create_1" and the tenth plays "match_create_8".
	/// </summary>
	public void OnMatch(RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{
		foreach(var strategy in _strategiesList)
		{
			strategy.OnMatch(this, type, lastCell, aDellCell);
		}
		
		_cascadeCounter++;

        MusicManager.playSound("match_create_" + Mathf.Min(_cascadeCounter, 8).ToString());
	}
	
	/// <summary>
	/// Works in two phases. The first call marks the level Finished, sets
	/// GBS_BlowingAllBeforeFinish and pauses input; if bombs or amphoras remain they are blown and
	/// Refresh calls back here when none are left, otherwise the recursive call goes straight to
	/// the second phase. The second phase finalises badges and, only for BVT_AllLevelStuffCleared,
	/// sets Win and forwards the command after 0.7 seconds.
	/// </summary>
	public void FinishLevel(BoardValueType finishCommand)
	{
		MatchBoardData.BadgeStatistic.Finished = true;
		MouseState.MouseDown(Vector2.zero, 1);

		// The free power-up event carries the FinishLevel flag, as in the out-of-moves path of
		// Refresh.
		EventData eventDataPowerUp = new EventData("OnFreePowerUpClickedEvent");
		eventDataPowerUp.Data["FinishLevel"] = true;
		Singleton<GameManager>.Instance.EventManager.CallOnFreePowerUpClickedEvent(eventDataPowerUp);
		
		
		if (finishCommand == BoardValueType.BVT_AllLevelStuffCleared)
		{
			EventData eventData = new EventData("OnShowGoalAchievedPopup");
			eventData.Data["HideButton"] = true;
			Singleton<GameManager>.Instance.EventManager.CallOnShowGoalAchievedPopup(eventData);
		}
		
		_finishBoardCommand = finishCommand;
		// Checked before either branch: it decides between finishing now and blowing the remaining
		// bombs first.
		bool isFieldContainsBombsOrAmphoras = MatchCore.IsFieldContainsBombsOrAmphoras(this);
		
		if(BoardState == GameBoardState.GBS_BlowingAllBeforeFinish &&  !isFieldContainsBombsOrAmphoras)
		{
			MatchBoardData.CheckBadge(this, true);
			PauseType = BoardPauseType.BPT_Input;
			
			if (finishCommand == BoardValueType.BVT_AllLevelStuffCleared)
			{
				BoardState = GameBoardState.GBS_Win;
				Singleton<GameManager>.Instance.Player.LastLevelWinTrigger = true;
				AddParalelAction(new ExecuteAction(()=> {SetBoardValue(finishCommand);}, 0.7f));
			}
		}
		else
		{
			BoardState = GameBoardState.GBS_BlowingAllBeforeFinish;
			Singleton<GameManager>.Instance.Player.LastLevelWinTrigger = true;
			PauseType = BoardPauseType.BPT_Input;
			
			if(isFieldContainsBombsOrAmphoras)
			{
				MatchCore.BlowAllBombsBeforeFinish(this);
			}
			else
			{
				FinishLevel(_finishBoardCommand);
			}
		}
	}
	
	/// <summary>
	/// On a Normal board only the active rectangle is regenerated, with the maximum edges excluded;
	/// on any other board type the whole map is.
	/// </summary>
	private void ReshuffleChips()
	{
		if(MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
		{
			for (int x = (int)ActiveRect.x; x < ActiveRect.z; ++x)
			{
				for (int y = (int)ActiveRect.y; y < ActiveRect.w; ++y)
				{
					GenerateNewChipForReshuffle(x,y);
				}
			}
		}
		else
		{
			for(int row=0; row<BoardSize.y; ++row)
			{
				for(int col=0; col<BoardSize.x; ++col)
				{
					GenerateNewChipForReshuffle(col, row);
				}
			}
		}
	}
	
	/// <summary>
	/// Regenerates chips up to five times, until MatchCore reports at least two cells in possible
	/// moves; after five attempts the last board stays. It then queues a drop-in animation for each
	/// regenerated chip inside the active rectangle only, and lifts the pause.
	/// </summary>
	public void Reshuffle()
	{
		//check if there are matches
		bool needReshuffle = false;
		int cycles = 0;
		do
		{
			ReshuffleChips();
			List<Cell> moves = new List<Cell>();
			Vector4 rect = new Vector4();
			rect.x = ActiveRect.x;
			rect.y = ActiveRect.y;
			rect.w = ActiveRect.w;
			rect.z = ActiveRect.z;
			MatchCore.GetCanMatch(this, moves, rect);
			needReshuffle = moves.Count < 2;
			cycles++;
		} while (needReshuffle && cycles < 5);

		for (int y = (int)ActiveRect.y; y < ActiveRect.w; ++y)
		{
			for (int x = (int)ActiveRect.x; x < ActiveRect.z; ++x)
			{
				Cell cell = GetCell(x, y);
				if (cell != null && cell.IsChip())
				{
					if(cell.CellType == CellType.CT_Normal || cell.CellType == CellType.CT_Obstacle)
					{
						if(!cell.IsGem() && !cell.IsGemBlockerKey() && cell.ChipGameObject != null)
						{
							AddParalelAction(new NewCellAction(this, cell.ChipType, cell, MatchConsts.NewCellOffset.y));
						}
					}
				}
			}
		}
		
		PauseType = BoardPauseType.BPT_None;
	}
	
	/// <summary>
	/// Only ordinary or obstacle cells holding a chip object get a new type from MatchCore; gems,
	/// gem blocker keys and cells without a chip object are kept.
	/// </summary>
	private void GenerateNewChipForReshuffle(int col, int row)
	{
		Cell cell = GetCell(col, row);

		if(cell != null && cell.IsChip())
		{	
            if (cell.CellType == CellType.CT_Normal || cell.CellType == CellType.CT_Obstacle)
            {
                if (!cell.IsGem() && !cell.IsGemBlockerKey() && cell.ChipGameObject != null)
                {
                    cell.ChipType = MatchCore.GetNextChipId(this, col, row, cell.AreaIndex);
		
                    cell.UpdateChipObject();
                }
            }
		}
	}

	/// <summary>
	/// Makes the refreshed area active for the duration of the call so that MatchCore and every
	/// ActiveRect-based check work on it, then restores the previous area and rectangle at the end.
	/// Settle logic (badges, finish, failure, challenge and battle checks) runs only for the area
	/// that was already active, once nothing matched and no chip is falling.
	/// </summary>
	public void Refresh(int areaBoard)
    {
		int temp_AA = MatchBoardData.ActiveArea;
        bool isActive = areaBoard == temp_AA;
		MatchBoardData.ActiveArea = areaBoard;
		
		RecalcActiveArea();
		
        List<Cell> deleted = new List<Cell>();
		
		if(MatchCore != null)
		{
			MatchCore.CheckBoard(this, deleted);
		}
			
        // Matches found means the board is still cascading, and the rest waits for a later
        // Refresh; for a player-triggered refresh, MatchHandled records that the swap produced its
        // match.
        if (deleted.Count > 0)
        {
			OnMatch(RefreshType, _lastSelCel, deleted);
			if(RefreshType == global::RefreshType.RT_Humman) { MatchHandled = true; }
		}
		else if (FallCellAction.FallCount == 0 && isActive)
		{
			MatchBoardData.CheckBadge(this, true);
			
			BadgeStatistic badgeStatistic = MatchBoardData.ActiveAreaData.BadgeStatistic;
			// Both trigger flags are cleared before UpdateBoardStatistic so each notification it
			// raises fires once.
			if (badgeStatistic.TriggeredBadge || badgeStatistic.TriggeredLevelTilesCleared)
			{
				if (badgeStatistic.TriggeredBadge) { badgeStatistic.TriggeredBadge = false; }
				if (badgeStatistic.TriggeredLevelTilesCleared) { badgeStatistic.TriggeredLevelTilesCleared = false; }
				
				UpdateBoardStatistic(true);
			}
			
			// The second half of FinishLevel: either finish now or keep blowing bombs until the
			// field has none.
			if(BoardState == GameBoardState.GBS_BlowingAllBeforeFinish)
			{
				if(!MatchCore.IsFieldContainsBombsOrAmphoras(this))
				{
					FinishLevel(_finishBoardCommand);
				}
				else
				{
					MatchCore.BlowAllBombsBeforeFinish(this);
				}
			}
			else if(MatchBoardData.BadgeStatistic.AllCleared)
			{
				// As in UpdateBoardStatistic, an unfinished cave blocks the finish and the flags
				// are cleared; a completed cave finishes the level only from a Normal board.
				if (MatchBoardData.BadgeStatistic.CaveState != ECaveState.Completed)
				{
					MatchBoardData.BadgeStatistic.AllCleared = false;
					MatchBoardData.BadgeStatistic.TriggeredLevelTilesCleared = false;
				}
				else if(MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
				{
					MatchBoardData.BadgeStatistic.TriggeredLevelTilesCleared = false;
					MatchBoardData.BadgeStatistic.AllCleared = false;
					FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
				}
			}
			//level tiles only
			else if(MatchBoardData.BadgeStatistic.ClearedLevelTiles >= MatchBoardData.BadgeStatistic.TotalLevelTiles && BoardState == GameBoardState.GBS_Normal)
			{
				// Only on a Normal board in GBS_Normal; the switch to GBS_LevelTilesCleared keeps
				// this branch from firing again.
				if(MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
				{
					BoardState = GameBoardState.GBS_LevelTilesCleared;
					SetBoardValue(BoardValueType.BVT_AllLevelTilesCleared);
				}
			}
			//calc moves
			else if(_cascadeCounter > 0)
			{
				// When a cascade has settled, a Normal board with no moves left and unpaused input
				// either fails after a 0.7 second delay (state GBS_Normal), or wins if its level
				// tiles are already cleared and the cave has been visited or completed.
				SetBoardValue(BoardValueType.BVT_CascadesFinished);
				if(MatchBoardData.MoveCount <= 0 &&
                   MatchBoardData.ActiveAreaData.BoardType != BoardType.Challenge &&
                   MatchBoardData.ActiveAreaData.BoardType != BoardType.Battle &&
                   MatchBoardData.ActiveAreaData.BoardType != BoardType.Cave)
				{
					if(BoardState == GameBoardState.GBS_Normal || BoardState == GameBoardState.GBS_LevelTilesCleared)
					{
						if (PauseType == BoardPauseType.BPT_None)
						{
							if(BoardState == GameBoardState.GBS_Normal)
							{
								MouseState.MouseDown(Vector2.zero, 1);

								EventData eventDataPowerUp = new EventData("OnFreePowerUpClickedEvent");
								eventDataPowerUp.Data["FinishLevel"] = true;
								Singleton<GameManager>.Instance.EventManager.CallOnFreePowerUpClickedEvent(eventDataPowerUp);

								MusicManager.playSound("ran_out_of_moves");

								BoardState = GameBoardState.GBS_Failed;
								AddParalelAction(new ExecuteAction(()=> {SetBoardValue(BoardValueType.BVT_OutOfMoves);}, 0.7f));
							}
							else if(BoardState == GameBoardState.GBS_LevelTilesCleared)
							{
								if(MatchBoardData.BadgeStatistic.CaveState == ECaveState.Visited ||
                                   MatchBoardData.BadgeStatistic.CaveState == ECaveState.Completed)
								{
									FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
								}
							}
						}
					}
				}
				
				// Cleared so the move checks run once per cascade chain, not on every idle
				// refresh.
				_cascadeCounter = 0;
			}
			
			// A Challenge area is won when no cell in the active rectangle holds a chip; both
			// loops stop at the first chip they find.
			if(MatchBoardData.ActiveAreaData.BoardType == BoardType.Challenge)
			{
				bool empty = true;
				for (int x = (int)ActiveRect.x; x < ActiveRect.z && empty; ++x)
				{
					for (int y = (int)ActiveRect.y; y < ActiveRect.w && empty; ++y)
					{
						Cell cell = GetCell(x, y);
						if (cell != null && cell.IsChip())
						{
							empty = false;
						}
					}
				}
				
				if(empty)
				{
					PauseType = BoardPauseType.BPT_Input;
					
					BoardState = GameBoardState.GBS_Win;
					AddParalelAction(new ExecuteAction(()=> {SetBoardValue(BoardValueType.BVT_AllChipsCleared);}, 1f));
				}
			}
			else if(MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle)
			{
				// Acts only on the first idle refresh after chips were falling. Priority order:
				// blow remaining bombs, else end the turn after a counted swap, else let the
				// player leave when they move again.
				if(_prevFallCount != 0)
				{
					if(MatchCore.IsFieldContainsBombsOrAmphoras(this))
					{
						MatchCore.BlowAllBombsBeforeFinish(this);
					}
					else if(_changePlayerTriggered)
					{
						EventData e = new EventData("OnEndBattleTurn");
						Singleton<GameManager>.Instance.EventManager.CallOnEndBattleTurn(e);
						_changePlayerTriggered = false;
					}
					else if (MatchBoardData.ActiveAreaData.BattleData.IsPlayerMovesAgain())
					{
						MatchBoardData.ActiveAreaData.BattleData.AllowExit();
					}
				}
			}
		}
		
		// Refreshes of other areas do not reset RefreshType or the fall count, so a queued player
		// refresh survives them.
		if(isActive)
		{
			RefreshType = RefreshType.RT_None;
			_prevFallCount = FallCellAction.FallCount;
		}
		MatchBoardData.ActiveArea = temp_AA;
		RecalcActiveArea();
    }
	
	public void PreRefresh()
	{
	}
	
	float _makeXMatchesIn5SecondsCurrent = 0f;
	List<float> _makeXMatchesIn5SecondsTimes;
	
	/// <summary>
	/// The trophy timer uses Time.deltaTime, while the dt argument drives MatchCore, strategies,
	/// animations and actions.
	/// </summary>
	public void Update(float dt)
	{
		_makeXMatchesIn5SecondsCurrent += Time.deltaTime;
		
		// When the pointer moves to a different cell, the old one gets a leave action and the new
		// one an enter action, but only for unlocked, enabled, plain chips that are not ice or
		// chained and only while no button is held; a running hover action is completed first.
		// Leaving the board reports position (-1, -1).
		Cell cell = GetCellOnPoint(MousePos);
		if(cell != CellOnMouse)
		{
			if(CellOnMouse != null && CellOnMouse != cell)
			{
				SetBoardValue(BoardValueType.BVT_OnCellMouseLeave, 0, 0f, CellOnMouse.BoardPos);
				if (CellOnMouse.Locked == false && CellOnMouse.Enabled && CellOnMouse.IsChip() && !CellOnMouse.IsIce() && !CellOnMouse.IsChain() && !MousePressed)
				{
					if(CellOnMouse.MouseOverAction != null)
					{
						CellOnMouse.MouseOverAction.SetComplete();
					}
					AddParalelAction(new MouseLeaveCellAction(CellOnMouse));
				}
			}

			CellOnMouse = cell;
			
			if(cell != null)
			{
				if (cell.Locked == false && cell.Enabled && cell.IsChip() && !cell.IsIce() && !cell.IsChain() && !MousePressed)
				{
					if(cell.MouseOverAction != null)
					{
						cell.MouseOverAction.SetComplete();
					}
					
					if(!MousePressed)
					{
						AddParalelAction(new MouseEnterCellAction(cell));
					}
				}
				SetBoardValue(BoardValueType.BVT_OnCellMouseEnter, 0, 0f, cell.BoardPos);
			}
			else
			{
				SetBoardValue(BoardValueType.BVT_OnCellMouseEnter, 0, 0f, new BoardPos(-1, -1));
			}
		}

        if (PauseType != BoardPauseType.BPT_Strategys)
        {
			int activeArea = MatchBoardData.ActiveArea;
			// While chips are falling, the active area refreshes every frame even when nothing
			// queued it; if it is queued, the loop below handles it, so it does not refresh twice
			// in one frame.
			if(!_refreshBoardSchedule.Contains(activeArea))
			{
				if(FallCellAction.FallCount > 0)
				{
					Refresh(activeArea);
				}
			}
			
            // Refresh must not add to this set synchronously, because changing a HashSet during
            // foreach throws InvalidOperationException.
            foreach(int i in _refreshBoardSchedule)
			{
				Refresh(i);
			}
			_refreshBoardSchedule.Clear();

            if (MatchCore != null)
            {
                MatchCore.Update(this, dt);
            }
			
			foreach(var strategy in _strategiesList)
			{
				strategy.Update(this, dt);
			}

            // Animations run on every cell of the active rectangle including both maximum edges,
            // plus the row just above its top edge.
            for (int i = (int)ActiveRect.x; i <= ActiveRect.z; ++i)
            {
                for (int j = (int)ActiveRect.y - 1; j <= ActiveRect.w; ++j)
                {
                    Cell cell1 = GetCell(i, j);
                    if (cell1 != null)
                    {
                        cell1.UpdateAnimations(dt);

                    }
                }
            }
        }

        if (PauseType != BoardPauseType.BPT_Actions)
        {
            UpdateActions(dt);
            PowerUpWorker.UpdateActions(dt);
        }
	}

	/// <summary>
	/// All four edges count as inside, unlike the interior scans elsewhere, which skip the edge
	/// rows and columns.
	/// </summary>
	public bool IsCellInActiveRect(Cell cell)
	{
		BoardPos pos = cell.BoardPos;
		return pos.x >= ActiveRect.x && pos.x <= ActiveRect.z && pos.y >= ActiveRect.y && pos.y <= ActiveRect.w; 
	}

	public void AddBoardStrategy(IBoardStrategy strategy)
	{
		_strategiesList.Add(strategy);
	}

	/// <summary>
	/// The viewport point (0 to 1) is scaled to the canvas rectangle and shifted by its pivot,
	/// giving coordinates relative to the pivot. With an 800 by 600 canvas and pivot (0.5, 0.5),
	/// viewport (0.75, 0.5) becomes (600, 300), then (200, 0).
	/// </summary>
	public Vector3 ConvertPositionFromLocalToScreenSpace(Vector3 localPos)
	{
		var pos = _camera.WorldToViewportPoint(localPos);
		var rect = _canvas.GetComponent<RectTransform>();
		pos.x *= rect.rect.width;
		pos.y *= rect.rect.height;
		pos.x -= rect.rect.width * rect.pivot.x;
		pos.y -= rect.rect.height * rect.pivot.y;
		return pos;
	}
	
	/// <summary>
	/// The camera's world position multiplied by 100 on all axes, or zero once UnInit has dropped
	/// the camera.
	/// </summary>
	public Vector3 GetBoardPos()
	{
		if(_camera != null)
		{
			Vector3 temp = new Vector3(_camera.transform.position.x*100.0f,
				_camera.transform.position.y*100.0f,
				_camera.transform.position.z*100.0f);
			return temp;
		}
		
		return Vector3.zero;
	}
	
	public ChipType GetRandomChipForCell(Cell cell)
	{
		return MatchCore.GetNextChipId(this, cell.BoardPos.x, cell.BoardPos.y, cell.AreaIndex);
	}
	
	/// <summary>
	/// Gives Reserved for a missing cell or one without a chip, so only real chips report their
	/// type.
	/// </summary>
	public ChipType GetCellId(Int32 i1, Int32 i2)
	{
		Cell cell = GetCell(i1,i2);
		if(cell && cell.IsChip())
			return cell.ChipType;

		return ChipType.Reserved;
	}
	
	public Cell GetCell(int x, int y)
	{
		return MapData.GetCell(x, y);
	}

	public Cell GetCell(BoardPos pos)
	{
		return MapData.GetCell(pos);
	}

	/// <summary>
	/// The world point is multiplied by 100, moved by half a cell, flipped on y so rows grow
	/// downward, and divided by the cell size. The int cast truncates toward zero, so values from
	/// -1 to 1 all land in index 0.
	/// </summary>
	public Cell GetCellOnPoint(Vector2 pos)
	{
		Vector3 worldPoint = _camera.ScreenToWorldPoint(pos) * 100;
		worldPoint.x+=MatchConsts.HALF_CELL_SIZE.x;
		worldPoint.y*=-1;
		worldPoint.y-=MatchConsts.HALF_CELL_SIZE.y;
		worldPoint.x/=MatchConsts.CELL_SIZE.x;
		worldPoint.y/=MatchConsts.CELL_SIZE.y;
		
		return GetCell((int)worldPoint.x, (int)worldPoint.y);
	}
	
	public Cell GetSelectCell()
	{
		return _selCell;
	}
	
	/// <summary>
	/// -1 means the active area. A player refresh type, once set, is kept until Refresh of the
	/// active area resets it.
	/// </summary>
	public void SetMustRefresh(int boardArea = -1, RefreshType type = RefreshType.RT_Normal)
	{
		if(boardArea == -1) { boardArea = MatchBoardData.ActiveArea; }
		if(RefreshType != global::RefreshType.RT_Humman)
		{
			RefreshType = type;
		}
		
		_refreshBoardSchedule.Add(boardArea);
	}
	
	public void SetBoardValue(BoardValueType type)
	{
		SetBoardValue(type, 0, 0f, BoardPos.Zero);
	}
	
	/// <summary>
	/// The only path through which the board reports events to strategies; each one receives the
	/// call in order with the same arguments.
	/// </summary>
	public void SetBoardValue(BoardValueType type, int id, float value = 0f, BoardPos boardPos = default(BoardPos))
	{
		foreach(var strategy in _strategiesList)
		{
			strategy.OnSetValue(this, type, id, value, boardPos);
		}
	}
	
	/// <summary>
	/// While paused nothing changes and false is returned. If MatchCore allows the cell, it becomes
	/// the selection, the old highlight is completed and a new one starts for a non-null cell.
	/// Otherwise the selection and its highlight are cleared and false is returned.
	/// </summary>
	public bool SetSelectCell(Cell cell)
	{
		if(PauseType != BoardPauseType.BPT_None)
			return false;

		if(MatchCore != null &&  MatchCore.CanSelect(this, cell))
		{
			_selCell = cell;
			
			if(_selectAction != null)
			{
				_selectAction.SetComplete();
				_selectAction = null;
			}
			
			if(_selCell)
			{
				_selectAction = new DefaultSelectCellAction(_selCell);
				AddParalelAction(_selectAction);
			}
					
			return true;
		}

		_selCell = null;
		if(_selectAction != null)
		{
			_selectAction.SetComplete();
			_selectAction = null;
		}
		return false;
	}
	
    /// <summary>
    /// Records the current level number as the saved level, replaces the saved data with an empty
    /// instance and then broadcasts BVT_SaveLevel to the strategies.
    /// </summary>
    public void SaveCurrentLevel()
    {
        Singleton<GameManager>.Instance.Settings.User.SavedLevel = Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber;
        
        Singleton<GameManager>.Instance.Settings.User.SavedLevelData = new SavedLevelData();
        SetBoardValue(BoardValueType.BVT_SaveLevel);
    }
	
	/// <summary>
	/// 1 shows the hint; any other value hides it.
	/// </summary>
	public void ShowHintForTutor8(int show)
	{
		if(show == 1)
		{
			ShowHintForTutor8();
		}
		else
		{
			HideHintForTutor8();
		}
	}
	
	/// <summary>
	/// The effect is named so that HideHintForTutor8 can find it among the children of the same
	/// cell.
	/// </summary>
	private void ShowHintForTutor8()
	{
		Cell bombCell = GetCell(Consts.TUTOR_8_CELL_X, Consts.TUTOR_8_CELL_Y);
        GameObject go = MatchAnimFabrik.InstantiateBoardEffect("BaseTile_tutor_8_outlinr", bombCell.gameObject);
		go.name = "tutor_8_effect";
	}
	
	/// <summary>
	/// Does nothing when no child with that name exists.
	/// </summary>
	private void HideHintForTutor8()
	{
		Cell bombCell = GetCell(Consts.TUTOR_8_CELL_X, Consts.TUTOR_8_CELL_Y);
		Transform cellTrans = bombCell.transform.Find("tutor_8_effect");
		if(cellTrans != null)
		{
			UnityEngine.Object.Destroy(cellTrans.gameObject);
		}
	}
 
	
	public bool IsPlayerMadeMoveInBattle()
	{
		return _playerMadeMoveInBattle;
	}
	
	public void SetPlayerMadeMoveInBattle(bool b)
	{
		_playerMadeMoveInBattle = b;
	}
	
	/// <summary>
	/// Applies the player's animation setting to every chip cell that belongs to an area, across
	/// the whole map.
	/// </summary>
	public void UpdateAnimationsShowing()
	{
		bool b = Singleton<GameManager>.Instance.Player.ShowAnimations;
		
		for(int y = 0; y < BoardSize.y; y++)
		{
			for(int x = 0; x < BoardSize.x; x++)
			{
				Cell cell = MapData.GetCell(x, y);
				
				if(cell.AreaIndex >= 0 && cell.IsChip())
				{
					cell.UpdateAnimationShowing(b);
				}
			}
		}
	}
	
	/// <summary>
	/// Global mode needs the cave visited or completed, then every non-cave area cleared and every
	/// battle finished. Local mode scans the interior of the active rectangle and fails on any
	/// blocker, ice, chain, gem, gem blocker key, crate, fog or tile from TT_LevelTile upward, and
	/// on a cave entrance unless the cave is completed.
	/// </summary>
	public bool IsClearedAll(bool global)
	{
		//is in cave
		bool isInCave = (MatchBoardData.BadgeStatistic.CaveState == ECaveState.Visited || MatchBoardData.BadgeStatistic.CaveState == ECaveState.Completed);
		
		if (global && !isInCave) { return false; }
		
		//global
		if (global)
		{
			bool allAreaCleared = true;
			foreach (KeyValuePair<int, FieldAreaData> fad in MatchBoardData.AreaData)
			{
				if (fad.Value.BoardType == BoardType.Battle)
				{
					if (fad.Value.BattleData != null && !fad.Value.BattleData.Finished) { allAreaCleared = false; }
				}
				else if (fad.Value.BoardType != BoardType.Cave && !fad.Value.BadgeStatistic.AllCleared)
				{
					allAreaCleared = false;
					break;
				}
			}
			
			return allAreaCleared;
		}
		
		// local
		bool allClearedMinusCaveMarker = (MatchBoardData.BadgeStatistic.CaveState == ECaveState.Completed);

		Vector4 rect = ActiveRect;
		for(int y = (int)rect.y + 1; y < rect.w; ++y)
		{
			for(int x = (int)rect.x + 1; x < rect.z; ++x)
			{
				Cell cell = GetCell(x, y);
				
				//no cave entrance
				if (cell != null)
				{
					if (!allClearedMinusCaveMarker && cell.CellType == CellType.CT_SecretCaveEntrance) { return false; }
					
					if(cell.IsBlocker() || 
	                   cell.IsIce() ||
                       cell.IsChain() ||
	                   cell.IsGem() ||
	                   cell.IsGemBlockerKey() ||
	                   cell.IsCrate() ||
	                   cell.CellType == CellType.CT_Fog || 
	                   cell.TileType >= TileType.TT_LevelTile)
					{
						return false;
					}
				}
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Scans the interior of the active rectangle row by row, so the first entry is the
	/// top-left-most ice cell.
	/// </summary>
	public List<Cell> FindAllIceCellsOnBoard()
	{
		List<Cell> resultCells = new List<Cell>();
		
		Vector4 rect = ActiveRect;
		for(int y = (int)rect.y + 1; y < rect.w; ++y)
		{
			for(int x = (int)rect.x + 1; x < rect.z; ++x)
			{
				Cell cell = GetCell(x, y);
				if(cell != null)
					if(cell.IsIce())
						resultCells.Add(cell);
			}
		}
		
		return resultCells;
	}

    /// <summary>
    /// Same interior scan and ordering as FindAllIceCellsOnBoard, matching on CellType.
    /// </summary>
    public List<Cell> FindAllCellsOnBoardWithType(CellType cellType)
    {
        List<Cell> resultCells = new List<Cell>();

        Vector4 rect = ActiveRect;
        if (MapData == null)
        {
            Debug.LogError("MapData = null!!");
        }
        for (int y = (int)rect.y + 1; y < rect.w; ++y)
        {
            for (int x = (int)rect.x + 1; x < rect.z; ++x)
            {
                Cell cell = GetCell(x, y);
                if (cell != null)
                    if (cell.CellType == cellType)
                        resultCells.Add(cell);
            }
        }

        return resultCells;
    }

    /// <summary>
    /// Only on a Normal board, when tutorial 39 is unshown and ice exists: the arrow is made once,
    /// on the first ice cell, to its right and scaled down on the top effects layer. It is then
    /// shown with the tutorial, and any tutorial window close removes it.
    /// </summary>
    void ShowTutor39()
    {
        if(!Singleton<GameManager>.Instance.Player.IsTutorialShowed("39"))
        {
            if(MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
            {
                List<Cell> cells = FindAllIceCellsOnBoard();

                if(cells.Count > 0)
                {
                    if(_arrowAtIce_39 == null)
                    {
                        Transform cellTransform = cells[0].transform;

                        _arrowAtIce_39 = Tutor.CreateArrow(false, cellTransform);
                        _arrowAtIce_39.gameObject.name = "arrow_at_ice";
                        _arrowAtIce_39.transform.localPosition = new Vector3(0.6f, 0, -1);
                        _arrowAtIce_39.SetFromRightToLeft();
                        _arrowAtIce_39.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
                        _arrowAtIce_39.transform.Find("Image").GetComponent<SpriteRenderer>().sortingLayerName = "TopEffects";
                    }

                    _arrowAtIce_39.ShowArrow();

                    Singleton<GameManager>.Instance.ShowTutorial("39", false);
                }
            }
        }
        
    }

    /// <summary>
    /// The hide starts at once and the object is destroyed 0.6 seconds later; the reference is
    /// cleared in any case, so the next show builds a new arrow.
    /// </summary>
    void TryHideArrowAtIce_38()
    {
        if (_arrowAtIce_39 != null)
        {
            _arrowAtIce_39.HideArrow();
            GameObject.Destroy(_arrowAtIce_39.gameObject, 0.6f);
        }

        _arrowAtIce_39 = null;
    }

    /// <summary>
    /// Same pattern as ShowTutor39, pointing at the first spider web cell in the active area's
    /// interior.
    /// </summary>
    void ShowTutor42()
    {
        if(!Singleton<GameManager>.Instance.Player.IsTutorialShowed("42"))
        {
            if(MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
            {
                List<Cell> cells = FindAllCellsOnBoardWithType(CellType.CT_SpiderWeb);

                if(cells.Count > 0)
                {
                    if(_arrowAtWeb_42 == null)
                    {
                        Transform cellTransform = cells[0].transform;

                        _arrowAtWeb_42 = Tutor.CreateArrow(false, cellTransform);
                        _arrowAtWeb_42.gameObject.name = "arrow_at_web";
                        _arrowAtWeb_42.transform.localPosition = new Vector3(0.6f, 0, -1);
                        _arrowAtWeb_42.SetFromRightToLeft();
                        _arrowAtWeb_42.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
                        _arrowAtWeb_42.transform.Find("Image").GetComponent<SpriteRenderer>().sortingLayerName = "TopEffects";
                    }

                    _arrowAtWeb_42.ShowArrow();

                    Singleton<GameManager>.Instance.ShowTutorial("42", false);
                }
            }
        }
    }

    void TryHideArrowAtWeb_42()
    {
        if (_arrowAtWeb_42 != null)
        {
            _arrowAtWeb_42.HideArrow();
            GameObject.Destroy(_arrowAtWeb_42.gameObject, 0.6f);
        }

        _arrowAtWeb_42 = null;
    }

    /// <summary>
    /// Same pattern, pointing at the first gem blocker cell.
    /// </summary>
    void ShowTutor45()
    {
        if(!Singleton<GameManager>.Instance.Player.IsTutorialShowed("45"))
        {
            if(MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
            {
                List<Cell> cells = FindAllCellsOnBoardWithType(CellType.CT_GemBlocker);

                if(cells.Count > 0)
                {
                    if(_arrowAtBlocker_45 == null)
                    {
                        Transform cellTransform = cells[0].transform;

                        _arrowAtBlocker_45 = Tutor.CreateArrow(false, cellTransform);
                        _arrowAtBlocker_45.gameObject.name = "arrow_at_blocker";
                        _arrowAtBlocker_45.transform.localPosition = new Vector3(0.6f, 0, -1);
                        _arrowAtBlocker_45.SetFromRightToLeft();
                        _arrowAtBlocker_45.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
                        _arrowAtBlocker_45.transform.Find("Image").GetComponent<SpriteRenderer>().sortingLayerName = "TopEffects";
                    }

                    _arrowAtBlocker_45.ShowArrow();

                    Singleton<GameManager>.Instance.ShowTutorial("45", false);
                }
            }
        }
    }

    void TryHideArrowAtBlocker_45()
    {
        if (_arrowAtBlocker_45 != null)
        {
            _arrowAtBlocker_45.HideArrow();
            GameObject.Destroy(_arrowAtBlocker_45.gameObject, 0.6f);
        }

        _arrowAtBlocker_45 = null;
    }

    /// <summary>
    /// Same pattern for fog, except that the arrow sits to the left of the cell and points from
    /// left to right.
    /// </summary>
    void ShowTutor48()
    {
        if(!Singleton<GameManager>.Instance.Player.IsTutorialShowed("48"))
        {
            if(MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
            {
                List<Cell> cells = FindAllCellsOnBoardWithType(CellType.CT_Fog);

                if(cells.Count > 0)
                {
                    if(_arrowAtFog_48 == null)
                    {
                        Transform cellTransform = cells[0].transform;

                        _arrowAtFog_48 = Tutor.CreateArrow(false, cellTransform);
                        _arrowAtFog_48.gameObject.name = "arrow_at_fog";
                        _arrowAtFog_48.transform.localPosition = new Vector3(-0.8f, 0, -1);
                        _arrowAtFog_48.SetFromLeftToRight();
                        _arrowAtFog_48.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
                        _arrowAtFog_48.transform.Find("Image").GetComponent<SpriteRenderer>().sortingLayerName = "TopEffects";
                    }

                    _arrowAtFog_48.ShowArrow();

                    Singleton<GameManager>.Instance.ShowTutorial("48", false);
                }
            }
        }
    }

    void TryHideArrowAtFog_48()
    {
        if (_arrowAtFog_48 != null)
        {
            _arrowAtFog_48.HideArrow();
            GameObject.Destroy(_arrowAtFog_48.gameObject, 0.6f);
        }

        _arrowAtFog_48 = null;
    }

    /// <summary>
    /// Points at the last iron bars cell in scan order, the bottom-right-most in the interior.
    /// </summary>
    void ShowTutor49()
    {
        if(!Singleton<GameManager>.Instance.Player.IsTutorialShowed("49"))
        {
            if(MatchBoardData.ActiveAreaData.BoardType == BoardType.Normal)
            {
                List<Cell> cells = FindAllCellsOnBoardWithType(CellType.CT_IronBars);

                if(cells.Count > 0)
                {
                    if(_arrowAtGrid_49 == null)
                    {
                        Transform cellTransform = cells[cells.Count - 1].transform;

                        _arrowAtGrid_49 = Tutor.CreateArrow(false, cellTransform);
                        _arrowAtGrid_49.gameObject.name = "arrow_at_grid";
                        _arrowAtGrid_49.transform.localPosition = new Vector3(0.6f, 0, -1);
                        _arrowAtGrid_49.SetFromRightToLeft();
                        _arrowAtGrid_49.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
                        _arrowAtGrid_49.transform.Find("Image").GetComponent<SpriteRenderer>().sortingLayerName = "TopEffects";
                    }

                    _arrowAtGrid_49.ShowArrow();

                    Singleton<GameManager>.Instance.ShowTutorial("49", false);
                }
            }
        }
    }

    void TryHideArrowAtGrid_49()
    {
        if (_arrowAtGrid_49 != null)
        {
            _arrowAtGrid_49.HideArrow();
            GameObject.Destroy(_arrowAtGrid_49.gameObject, 0.6f);
        }

        _arrowAtGrid_49 = null;
    }

    /// <summary>
    /// Closing any tutorial window removes every tutorial arrow.
    /// </summary>
    void OnTutorialWindowClosed(EventData e)
    {
        TryHideArrowAtIce_38();
        TryHideArrowAtWeb_42();
        TryHideArrowAtBlocker_45();
        TryHideArrowAtFog_48();
        TryHideArrowAtGrid_49();
    }

    ArrowScript _arrowAtIce_39 = null;
    ArrowScript _arrowAtWeb_42 = null;
    ArrowScript _arrowAtBlocker_45 = null;
    ArrowScript _arrowAtFog_48 = null;
    ArrowScript _arrowAtGrid_49 = null;

    /// <summary>
    /// Runs a few seconds after the camera settles or the intro ends. It shows some tutorials at
    /// once and arms move countdowns for others, based on the current level and active area.
    /// Countdowns 10, 12, 13, 39 and 52 are armed only when idle, so repeated checks do not restart
    /// them; 2, 4, 5/6, 7 and 48 are reset on every call.
    /// </summary>
    void CheckTutors()
    {
        if (MapData == null)
        {
            return;
        }

        float delay = 0.1f;
        
        //tutor 1
        if(Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_1 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("1"))
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("1", delay, false);
        }

        //tutor 2
        if(!Singleton<GameManager>.Instance.Player.RelaxedMode && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("2"))
        {
            _tutor2Counter = Consts.MOVES_TO_SHOW_TUTOR_2;
        }
		
		//tutor 3
		if(Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_3 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("3"))
		{
			Singleton<GameManager>.Instance.ShowTutorialDelayed("3", delay, false);
		}
		
		//tutor 4
		if(Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_4 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_4 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("4"))
		{
			_tutor4Counter = Consts.MOVES_TO_SHOW_TUTOR_4;
		}
		
		//tutor 5
		if(Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber >= Consts.LEVEL_TO_SHOW_TUTOR_5 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("5"))
		{
			// Tutorials 5 and 6 share one countdown, and whichever condition holds sets the same
			// value.
			_tutor5_6Counter = Consts.MOVES_TO_SHOW_TUTOR_5_AND_6;
		}
		
		//tutor 6
		if(Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber >= Consts.LEVEL_TO_SHOW_TUTOR_6 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("6"))
		{
			_tutor5_6Counter = Consts.MOVES_TO_SHOW_TUTOR_5_AND_6;
		}
		
		//tutor 7
		if(Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_7 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("7"))
		{
			_tutor7Counter = Consts.MOVES_TO_SHOW_TUTOR_7;
		}

        //tutor 10
        if (_tutor10Counter < 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_10 && 
			Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_10 && 
			!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("10"))
        {
            _tutor10Counter = Consts.MOVES_TO_SHOW_TUTOR_10;
        }
		
		//tutor 12
        if (_tutor12Counter < 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_12 && 
			Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_12 && 
			!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("12"))
        {
            _tutor12Counter = Consts.MOVES_TO_SHOW_TUTOR_12;
        }
		
		//tutor 13
        if (_tutor13Counter < 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_13 && 
			Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_13 && 
			!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("13"))
        {
            _tutor13Counter = Consts.MOVES_TO_SHOW_TUTOR_13;
        }

		//tutor 18
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_18 && 
			Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_18 && 
			!Singleton<GameManager>.Instance.Player.IsTutorialShowed("18"))
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("18", delay, false);
        }

        //tutor 21
        if (Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BoardType == BoardType.Cave && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("21"))
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("21", delay, false);
        }

        //tutor 27
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_27 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_27 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("27"))
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("27", delay, false);
        }

        //tutor 39
        if (_tutor39Counter < 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_39 && 
			Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_39 && 
			!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("39"))
        {

            _tutor39Counter = Consts.MOVES_TO_SHOW_TUTOR_39;
        }

        //tutor 42
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_42 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_42)
        {
            ShowTutor42();
        }

        //tutor 45
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_45 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_45)
        {
            ShowTutor45();
        }

        //tutor 48
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_48 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_48)
        {
            _tutor48Counter = Consts.MOVES_TO_SHOW_TUTOR_48;
        }

        //tutor 49
        if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_49 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_49)
        {
            ShowTutor49();
        }

        //tutor 52
        if (_tutor52Counter < 0 && Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_52 && 
			Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_52 && 
			!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("52"))
        {
            _tutor52Counter = Consts.MOVES_TO_SHOW_TUTOR_52;
        }

        //tutor 54
        if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_54 && 
			Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_54 && 
			!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("54"))
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("54", delay, false);
        }


        //tutor 8
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_8 && Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea == Consts.AREA_TO_SHOW_TUTOR_8 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("8"))
        {
            // The tutorial 8 request goes out as an event 0.2 seconds later instead of showing a
            // tutorial directly.
            EventData eventData = new EventData("OnNeedTutor8Event");
			
			LeanTween.delayedCall(0.2f, () => {Singleton<GameManager>.Instance.EventManager.CallOnNeedTutor8Event(eventData);});
        }
    }
	
	/// <summary>
	/// Despite its name, y runs across columns and x across rows, matching GetCell(column, row).
	/// The box is the area's bounds widened by one cell on each side, and null cells are skipped.
	/// </summary>
	private void HideAreaFromSuperMap(FieldAreaData fad)
	{
		for (int y = (fad.BoundRectTL.x) - 1; y <= (fad.BoundRectRB.x) + 1; y++)
		{
			for (int x = (fad.BoundRectRB.y) + 1; x >= (fad.BoundRectTL.y) - 1; x--)
			{
				Cell cell = GetCell(y, x);
				if (cell != null)
				{
					cell.transform.SetLayer(Consts.CAVE_MAP_LAYER);
				}
			}
		}
	}
    /// <summary>
    /// A won battle can complete the level, so the statistics are checked again.
    /// </summary>
    private void OnBattleWonMessageShowed(EventData e)
    {
        UpdateBoardStatistic();
    }
}
