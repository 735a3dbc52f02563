/*
 * MonoBehaviour that runs a match-3 level scene: it owns a MatchBoard, asks MapLoader for the
 * current level, waits until the "UICanvas" object exists, registers the board strategies and
 * initialises the board. A short delay later it sets _mapInitialized, and from then on Update
 * turns mouse button 0 into down, up and move calls on the board and ticks it every frame. Quick
 * restart tears the board down and repeats the same load path with _reloaded set. EventManager
 * handlers are subscribed in Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MatchManager : MonoBehaviour  {

    public MapLoader Map;
    public GameObject BoardGameObject;
    public GameObject BoardBackgroundObject;
    public Camera Camera;

    /// <summary>
    /// Created in Awake so event handlers have a board before the map loads; replaced with a fresh
    /// instance on each quick reload.
    /// </summary>
    MatchBoard _gameBoard;
    Canvas _canvas;

    /// <summary>
    /// Seconds since the last single mouse up; set to -1 after a double click, which stops it
    /// counting until the next single up.
    /// </summary>
    float _lastMouseUpEventTimer;
    Vector2 _lastMouseUpPosition;
    /// <summary>
    /// Gates Update and the debug overlay; false from Awake and during reloads until
    /// SetMapInitialized runs.
    /// </summary>
    bool _mapInitialized = false;

    GUIStyle _debugStyle;

    /// <summary>
    /// True after any quick restart and never reset, so every later reload passes true to the
    /// background and start/end sequence strategies.
    /// </summary>
    bool _reloaded = false;

    /// <summary>
    /// Holds the start time from Start, then the elapsed time once OnMapLoaded runs.
    /// </summary>
    float _loadTimer = 0f;

    void Awake()
    {
        _loadTimer = 0f;
        _debugStyle = new GUIStyle(); 
        _debugStyle.normal.textColor = Color.white;

        _mapInitialized = false;

        _gameBoard = new MatchBoard();

        _reloaded = false;

        _isTouch = false;
        _wasTouch = false;
        _touchPos = Vector2.zero;

        // Each subscription here has a matching removal in OnDestroy; adding one without the other
        // leaves the static event pointing at a destroyed component.
        EventManager.OnQuickRestartLevelPressed += OnQuickRestartLevelPressed;
        EventManager.OnFinishLevelButtonPressed += OnFinishLevelButtonPressed;
        EventManager.OnEventFromResurrectWindowEvent += OnEventFromResurrectWindowEvent;
        EventManager.OnNeedSaveLevelEvent       += OnNeedSaveLevelEvent;
        EventManager.Tutor8HintEvent += ShowTutor8Hint;

        MatchCheats.InputCheatcode = string.Empty;

        // In the editor cheats are always on, which also enables the debug overlay in OnGUI.
        if(Application.isEditor)
            MatchCheats.IsCheatEnabled = true;
    }

    void OnDestroy()
    {
        EventManager.OnQuickRestartLevelPressed -= OnQuickRestartLevelPressed;
        EventManager.OnFinishLevelButtonPressed -= OnFinishLevelButtonPressed;
        EventManager.OnEventFromResurrectWindowEvent -= OnEventFromResurrectWindowEvent;
        EventManager.OnNeedSaveLevelEvent       -= OnNeedSaveLevelEvent;
        EventManager.Tutor8HintEvent -= ShowTutor8Hint;

        // UnInit is called before the reference is dropped so the board can release what it
        // created.
        _gameBoard.UnInit();
        _gameBoard = null; 
    }

    #region Events

    void OnEventFromResurrectWindowEvent(EventData e)
    {
        // Only "resurrect" and "exitorretry_resurrect" are acted on; any other command is ignored.
        string command = (string)e.Data["command"];

        if( command == "resurrect" )
        { 
            // Resurrecting returns the board to normal play and lifts any pause.
            _gameBoard.BoardState = GameBoardState.GBS_Normal;
            _gameBoard.PauseType = BoardPauseType.BPT_None;
        }
        else if( command == "exitorretry_resurrect" )
        {
            // Leaving or retrying instead wipes the badge statistics and star points collected so
            // far.
            _gameBoard.MatchBoardData.BadgeStatistic.Badge = false;
            _gameBoard.MatchBoardData.BadgeStatistic.TrasureChestsOpened = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.ResourceVeinsDepleted = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.ItemsInStonesCollected = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.ClearedCrates = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.TotalChains = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.ClearedChains = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.TotalIronBars = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.ClearedIronBars = 0;
            _gameBoard.MatchBoardData.Scores.StarPoints = 0;
        }
    }

    public void OnFinishLevelButtonPressed(EventData data)
    {
        _gameBoard.FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
    }

    public void OnNeedSaveLevelEvent(EventData data)
    {
        _gameBoard.SaveCurrentLevel();
    }

    public void OnQuickRestartLevelPressed(EventData data)
    {
        // Set before the reload so the strategies created in OnMapLoaded receive true.
        _reloaded = true;

        _gameBoard.SetBoardValue(BoardValueType.BVT_QuickReloadLevel);

        // The reload waits 0.3 s; Invoke finds the method by its name string, so renaming the
        // method stops the reload without a compile error.
        Invoke("ReloadLevelAfterAnimation", 0.3f);
    }

    void ReloadLevelAfterAnimation()
    {
        // Cleared first so Update stops driving the old board while it is torn down and the map
        // reloads.
        _mapInitialized = false;

        _gameBoard.UnInit();

        _gameBoard = new MatchBoard();

        // The reload goes through TryOnMapLoaded, just as the first load in Start does.
        Map.LoadMap(Singleton<GameManager>.Instance.Settings.User.GetCurrentLevelName (), TryOnMapLoaded);
    }

    #endregion

    void Start()
    {
        // Shows the loader that SetMapInitialized hides once the board is ready.
        Singleton<GameManager>.Instance.EventManager.CallOnShowLoaderEvent(null);
        Singleton<GameManager>.Instance.AtlasFramesCache.PreloadAtlasFrames(MatchConsts.CELLS_ATLAS);
        Singleton<GameManager>.Instance.AtlasFramesCache.PreloadAtlasFrames(MatchConsts.CHIPS_ATLAS);
        Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger = false;
        
        // Start time of the load; OnMapLoaded turns it into a duration.
        _loadTimer = Time.realtimeSinceStartup;

        // An unassigned Map reference tests false, so the level is never loaded and only an error
        // is logged.
        if (Map)
            Map.LoadMap(Singleton<GameManager>.Instance.Settings.User.GetCurrentLevelName (), TryOnMapLoaded);
        else
            Debug.LogError("Map is not set to MatchManager component!"); 
    }

    void OnGUI()
    {
        if(_mapInitialized && MatchCheats.IsCheatEnabled)
        { 
            // Anchors the overlay at 22% of screen width and 97% of screen height; the version
            // block sits 150 pixels further right.
            Vector2 pos = new Vector2(Screen.width * 0.22f, Screen.height * 0.97f);
            
            GUI.Label(new Rect(Screen.width - 40, pos.y, 40, 20), "L:" + Singleton<GameManager>.Instance.Player.CurrentLevelNumber, _debugStyle);

            GUI.Label(new Rect(pos.x, pos.y, 100, 20), "Level tiles:", _debugStyle);
            string statistic =  string.Format( ("{0}/{1}"), Singleton<GameManager>.Instance.Player.MatchBoardData.BadgeStatistic.ClearedLevelTiles, 
                                                            Singleton<GameManager>.Instance.Player.MatchBoardData.BadgeStatistic.TotalLevelTiles );
            GUI.Label(new Rect( pos.x + 70 , pos.y, 100, 20), statistic , _debugStyle );

            pos.x += 150;
            GUI.Label(new Rect(pos.x, pos.y, 100, 20), "Version:", _debugStyle);
            GUI.Label(new Rect( pos.x + 50 , pos.y, 100, 20), Application.version , _debugStyle );
        }
    }

    bool IsPlayerTurn()
    {
        // Only Battle boards take turns; on any other board, or before the board has data, the
        // player may always act.
        if (_gameBoard.MatchBoardData != null &&
            _gameBoard.MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle)
            return _gameBoard.MatchBoardData.ActiveAreaData.BattleData.ActiveBattlePlayer == BattlePlayer.Player;

        return true;
    }

    public void OnMouseUp()
    {
    }

    bool _isTouch;
    bool _wasTouch;
    Vector2 _touchPos;
    void Update()
    {
        // While the board asks not to be updated, the whole frame is skipped, including the
        // _wasTouch update.
        if(_mapInitialized && _gameBoard.DoNotUpdate)
            return;

        if(_mapInitialized)
        {
            float delta = Time.deltaTime;

            MatchCheats.CheckMatchCheats(_gameBoard);

            if (_gameBoard != null)
            {
                _isTouch = Input.GetMouseButton (0);
                _touchPos = Input.mousePosition;
                if(Application.isEditor)
                {
                    _isTouch = Input.GetMouseButton (0);
                    if (_isTouch)
                        _touchPos = Input.mousePosition;
                }

                // No input is sent before the board has a mouse state, or during the opponent's
                // battle turn.
                if (_gameBoard.MouseState != null && IsPlayerTurn ())
                {
                    // The pointer counts as over UI when it is over an EventSystem object or any
                    // game window is open; board input is then blocked.
                    bool mouseOverUI = EventSystem.current.IsPointerOverGameObject () || Singleton<GameManager>.Instance.GameFlow.IsSomeWindow();

                    if(Application.isEditor)
                         mouseOverUI = EventSystem.current.IsPointerOverGameObject () || Singleton<GameManager>.Instance.GameFlow.IsSomeWindow();

                    if (!mouseOverUI)
                    {
                        // The double-click timer only advances while it is non-negative and the
                        // pointer is off the UI.
                        if(_lastMouseUpEventTimer >= 0) 
                            _lastMouseUpEventTimer += delta;

                        // Edge detection against the previous frame: a new press gives MouseDown,
                        // a release gives MouseUp, and every other frame, pressed or not, gives
                        // MouseMove.
                        if (_isTouch && !_wasTouch)
                        {
                            MouseDown (_touchPos, 0);
                        }
                        else if (!_isTouch && _wasTouch)
                        {
                            MouseUp (_touchPos, 0);
                        }
                        else
                        {
                            MouseMove (_touchPos);
                        }
                    } 
                    else if (mouseOverUI && _isTouch && !_wasTouch)
                    {
                        _gameBoard.SetBoardValue (BoardValueType.BVT_OnUIClicked);
                    }
                }

                // The board is ticked every frame after input, whether or not input was sent.
                _gameBoard.Update(delta);

                _wasTouch = _isTouch;
            }
        }
    }

    /// <summary>
    /// Polls every 0.1 s until "UICanvas" exists and has a Canvas; there is no retry limit.
    /// </summary>
    void TryOnMapLoaded(X_UniTMX.Map map)
    {
        GameObject canvasAsGO = GameObject.Find("UICanvas");

        if(canvasAsGO != null && canvasAsGO.GetComponent<Canvas>() != null)
            OnMapLoaded(map);
        else
            LeanTween.delayedCall( 0.1f,() => { TryOnMapLoaded(map); });
    }

    void OnMapLoaded(X_UniTMX.Map map)
    {
        // Reuses a shaker already on the board object, or adds one.
        _gameBoard.BoardShaker = BoardGameObject.GetComponent<MatchBoardShaker>();
        if (_gameBoard.BoardShaker == null)
            _gameBoard.BoardShaker = BoardGameObject.AddComponent<MatchBoardShaker>();

        _gameBoard.EffectsContainer.transform.parent = gameObject.transform;

        _gameBoard.AddBoardStrategy(new ItemInRockStrategy());
        _gameBoard.AddBoardStrategy(new SaveLoadStrategy());
        _gameBoard.AddBoardStrategy(new CrateStrategy());
        _gameBoard.AddBoardStrategy(new FogStrategy());
        _gameBoard.AddBoardStrategy(new StatisticStrategy());
        
        _gameBoard.AddBoardStrategy(new BackgroundStrategy(BoardBackgroundObject, _reloaded));
        _gameBoard.AddBoardStrategy(new ObstaclesStrategy(BoardGameObject));
        _gameBoard.AddBoardStrategy(new PortalStrategy());

        _gameBoard.AddBoardStrategy(new SignalsStrategy());

        _gameBoard.AddBoardStrategy(new TreasureChestStrategy());
        _gameBoard.AddBoardStrategy(new ResourcesStrategy());
        _gameBoard.AddBoardStrategy(new ResourceVeinStrategy());
        _gameBoard.AddBoardStrategy(new PowerUpStrategy());
        _gameBoard.AddBoardStrategy(new StartEndSequenceStrategy(_reloaded));
        _gameBoard.AddBoardStrategy(new EffectsStrategy());
        _gameBoard.AddBoardStrategy(new BoardItemsStrategy());

        _gameBoard.AddBoardStrategy(new CaveLevelStrategy());
        _gameBoard.AddBoardStrategy(new SecretCaveEntranceStrategy());
        _gameBoard.AddBoardStrategy(new BattleLevelStrategy());
        _gameBoard.AddBoardStrategy(new GemBlockerStrategy());
        // The two challenge strategies are added only when the current scene is the challenge
        // match-3 scene.
        if (Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3_CHALLANGE)
        {
            _gameBoard.AddBoardStrategy(new ChallengeLevelStrategy());
            _gameBoard.AddBoardStrategy(new ChallengeDialogsStrategy());
        }
        
        // The canvas is looked up again by name; if it is not found the board is initialised with
        // a null canvas.
        GameObject canvasAsGO = GameObject.Find("UICanvas");

        if(canvasAsGO != null)
            _canvas = canvasAsGO.GetComponent<Canvas>();
        else
            _canvas = null; 
        
        _gameBoard.Init(map, Camera, _canvas);

        // On the first load this becomes the seconds from Start to here; it is not read elsewhere
        // in this class.
        _loadTimer = Time.realtimeSinceStartup - _loadTimer;

        // A saved level is restored on the board; otherwise the player's inventory is reset for a
        // fresh start.
        if(Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
            _gameBoard.SetBoardValue(BoardValueType.BVT_RestoreLevel);
        else
            Singleton<GameManager>.Instance.Player.ResetInventory ();
        
        _gameBoard.TryInitMovesCounter(null);

        // Input and the overlay start 0.1 s after initialisation, again through a method-name
        // Invoke.
        Invoke("SetMapInitialized", 0.1f);
    }

    void SetMapInitialized()
    {
        _mapInitialized = true;

        _mapInitialized = true;

        // Hides the loader, which is called even after a quick reload where none was shown here.
        Singleton<GameManager>.Instance.EventManager.CallOnHideLoaderEvent(null);
    }

    // Handle the mouse button down.
    void MouseDown(Vector3 pos, int button)
    {
        // The position is stored and the board ticked with zero time so it sees the new position
        // before the mouse-down value.
        _gameBoard.MousePos = pos;

        _gameBoard.Update(0);

        _gameBoard.SetBoardValue(BoardValueType.BVT_OnMouseDown);
        
        // The mouse-down value is still sent during an input pause; only the mouse-state handler
        // is skipped.
        if (_gameBoard.PauseType != BoardPauseType.BPT_Input)
            _gameBoard.MouseState.MouseDown(pos, button);
    }

    // Handle the mouse button released.
    void MouseUp(Vector3 pos, int button)
    {
        // A release within 1.5 s and 30 pixels of the previous release is a double click: ups at
        // (100,100) then (110,120) 0.8 s later are about 22 pixels apart, so it fires; the timer
        // goes to -1, so a third up starts a new pair.
        if (_lastMouseUpEventTimer <= 1.5f && _lastMouseUpEventTimer >= 0 && 
            Vector3.Distance(pos, _lastMouseUpPosition) <= 30)
        {
            _gameBoard.MouseState.MouseDoubleClick(pos);
            _lastMouseUpEventTimer = -1;
        }
        else
        {
            _lastMouseUpEventTimer = 0;
            _lastMouseUpPosition = pos;
        }

        // The normal MouseUp is still sent after a double click, but not during an input pause.
        if (_gameBoard.PauseType != BoardPauseType.BPT_Input)
            _gameBoard.MouseState.MouseUp(pos, button);
    }

    // Handle the mouse moves.
    void MouseMove(Vector3 pos)
    {
        // During an input pause the stored mouse position is left unchanged as well.
        if (_gameBoard.PauseType != BoardPauseType.BPT_Input)
        {
            _gameBoard.MousePos = pos;
            _gameBoard.MouseState.MouseMove(pos);
        }
    }

    void ShowTutor8Hint( EventData e = null )
    {
        // The sign is -1 when the event data has a "hide" key, otherwise +1.
        int sign = 1;
        if( e.Data.ContainsKey("hide") ) sign = -1;
        _gameBoard.ShowHintForTutor8( sign );
    }

    /// <summary>
    /// Returns the current board, which is a different instance after each quick reload.
    /// </summary>
    public MatchBoard GetBoard()
    {
        return _gameBoard;
    }
}
