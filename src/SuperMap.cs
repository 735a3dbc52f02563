/*
 * Runs the corner minimap of the match screen. Hovering enlarges it and swaps in a zoom cursor,
 * and a press switches from the small minimap camera to a big overview camera and asks for the
 * super-map window. At a global level of 2 or below, Awake turns the camera off and deactivates
 * the object. Otherwise Awake subscribes to events and adds pointer triggers. Start then polls
 * through TryInit until board data is initialized; after that, InitMiniMap bounds the normal and
 * battle areas and InitPart2 frames the big camera and places completed marks. _openedAreas
 * collects unlocked non-cave areas for the window, and _mIcons tracks marks by id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SuperMap : MonoBehaviour
{
    const float MIN_CAMERA_SIZE = 10.0f;
    const float CAMERA_SIZE_PER_CELL = 0.5f;

    const float MIN_SCALE = 0.95f;
    const float MAX_SCALE = 1.00f;

    const float JUMP_TIME = 0.75f;
    const float SCALE_SPEED = 0.3f;

    public GameObject BoardCompletedPrefab;

    public RawImage AImage;
    public GameObject Obj;
    EventTrigger _eventTrigger;

    /// <summary>
    /// Icon instances keyed by id, for example "sm_completed_3". AttachIconToBoard does nothing for
    /// an id that is already present.
    /// </summary>
    Dictionary<string, Transform> _mIcons;

    public Transform MapNode;

    /// <summary>
    /// Set between pointer enter and pointer exit or press. While it is set, the next two fields
    /// hold the player's previous cursor settings.
    /// </summary>
    bool _bIsJumpCursor;
    bool _bCustomCursor;
    string _customCursorName;

    public GameObject JumpObject;

    Camera _SuperCamera;
    Camera _SuperCameraBig;

    Vector3 _visiblePosition;
    Vector3 _notVisiblePosition;

    RectTransform _rectTransform;

    MatchBoard _board;

    BoardPos _bigCameraCenter;
    float _bigCameraSize;

    int _width_in_cells;
    int _height_in_cells;
    int _baseSizeInCells;

    /// <summary>
    /// Area ids treated as opened on the map. Only the keys matter, and every value added is true.
    /// </summary>
    Dictionary<int, bool> _openedAreas;

    void Awake()
    {
        _SuperCamera = GameObject.FindGameObjectWithTag("SuperMapCamera").GetComponent<Camera>();
        _SuperCameraBig = GameObject.FindGameObjectWithTag("SuperMapCameraBig").GetComponent<Camera>();

        _SuperCameraBig.enabled = false;
        // Returns before any subscription, so none of the handlers run. The removals in OnDestroy
        // are still harmless, because removing an unsubscribed delegate from a C# event does
        // nothing.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumberGlobal <= 2)
        {
            _SuperCamera.enabled = false;
            this.gameObject.SetActive(false);
            return;
        }

        EventManager.OnAreaUnlockedEvent += OnAreaUnlocked;
        EventManager.OnTutorialWindowClosedEvent += OnTutorialWindowClosed;

        _openedAreas = new Dictionary<int, bool>();

        _rectTransform = Obj.GetComponent<RectTransform>();

        _bIsJumpCursor = false;
        _bCustomCursor = false;
        _customCursorName = string.Empty;

        _mIcons = new Dictionary<string, Transform>();

        _minimapShowing = true;

        EventManager.OnChestKeyUsedEvent += OnChestKeyUsed;
        EventManager.OnObstacleWasUnlockedEvent += OnObstacleWasUnlocked;
        EventManager.OnResourceVeinDepleted += OnResourceVeinDepleted;
        EventManager.OnShowLevelTilesClearedNotify += OnShowLevelTilesClearedNotify;

        InitTriggers();

        // Starts at the small scale; OnEnterSelector grows it to 1.
        gameObject.transform.localScale = new Vector3(MIN_SCALE, MIN_SCALE, 1);
    }

    ArrowScript _arrow;

    void Start()
    {
        _visiblePosition = _rectTransform.anchoredPosition3D;
        _notVisiblePosition = _visiblePosition;
        _notVisiblePosition.x = -185;

        TryInit();

        // Shows the minimap tutorial on its level only if it has not been shown yet, 3 s after
        // Start.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_53 && !Singleton<GameManager>.Instance.Player.IsTutorialShowed("53"))
        {
            LeanTween.delayedCall(3.0f, () =>
            {
                ShowTutor53();
            });
        }
    }

    void ShowTutor53()
    {
        // Whether the arrow appears depends on the tutorials setting, but the tutorial window is
        // requested either way.
        if (Singleton<GameManager>.Instance.Player.Tutorials)
        {
            if (_arrow == null)
            {
                _arrow = Tutor.CreateArrow(true, transform);
                _arrow.gameObject.name = "arrow_at_minimap";
                _arrow.SetFromTopToBottom();
                _arrow.transform.localPosition = new Vector3(105, 170, -0.1f);
            }
            _arrow.ShowArrow();
        }
        Singleton<GameManager>.Instance.ShowTutorial("53", false);
    }

    void OnTutorialWindowClosed(EventData e)
    {
        // Nulling the field makes ShowTutor53 build a fresh arrow instead of reusing the one being
        // destroyed.
        if (_arrow != null)
        {
            _arrow.HideArrow();
            Destroy(_arrow.gameObject, 0.6f);
            _arrow = null;
        }
    }

    void TryInit()
    {
        // Re-invokes itself every 0.1 s until board data is initialized, then runs InitMiniMap
        // before InitPart2, which needs its results.
        if (Singleton<GameManager>.Instance.Player.MatchBoardData != null && Singleton<GameManager>.Instance.Player.MatchBoardData.Initialized)
        {
            InitMiniMap();
            InitPart2();
        }
        else
        {
            Invoke("TryInit", 0.1f);
        }
    }

    void InitMiniMap()
    {
        // Sentinels that the loop narrows to the smallest top-left and largest bottom-right
        // coordinates of all Normal and Battle areas. Caves and other board types do not widen the
        // box.
        int left = 9999;
        int right = 0;
        int top = 9999;
        int bottom = 0;

        foreach (var pair in Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData)
        {
            if (pair.Value.BoardType != BoardType.Normal && pair.Value.BoardType != BoardType.Battle)
                continue;

            BoardPos tl = pair.Value.BoundRectTL;
            BoardPos rb = pair.Value.BoundRectRB;

            int l = tl.x;
            int t = tl.y;
            int r = rb.x;
            int b = rb.y;

            if (l < left)
                left = l;
            if (r > right)
                right = r;
            if (t < top)
                top = t;
            if (b > bottom)
                bottom = b;
        }

        // Integer midpoint: left 3 and right 8 give x 5.
        _bigCameraCenter.x = (left + right) / 2;
        _bigCameraCenter.y = (top + bottom) / 2;

        _width_in_cells = right - left;
        _height_in_cells = bottom - top;

        // The larger side of the box decides the zoom, so the whole box fits in both directions.
        _baseSizeInCells = Mathf.Max(_width_in_cells, _height_in_cells);
    }

    void InitPart2()
    {
        GameObject mm = GameObject.FindGameObjectWithTag("MatchManager");
        _board = mm.GetComponent<MatchManager>().GetBoard();

        // Takes x and y from the board cell at the center computed in InitMiniMap, and fixes z at
        // -5.
        Vector3 vec = _board.GetCell(_bigCameraCenter).transform.position;
        vec.z = -5;
        _SuperCameraBig.transform.position = vec;

        // Gives 0.5 orthographic size per cell of the larger side, with a floor of 10. A 30-cell
        // side gives 15; a 12-cell side gives 6, which is raised to 10.
        _bigCameraSize = CAMERA_SIZE_PER_CELL * _baseSizeInCells;

        if (_bigCameraSize < MIN_CAMERA_SIZE)
            _bigCameraSize = MIN_CAMERA_SIZE;

        _SuperCameraBig.orthographicSize = _bigCameraSize;

        // Area 0 and the active area are always added, alongside any ids OnAreaUnlocked added
        // before the data was ready.
        if (!_openedAreas.ContainsKey(0))
            _openedAreas.Add(0, true);

        int cur_area = Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea;
        if (!_openedAreas.ContainsKey(cur_area))
            _openedAreas.Add(cur_area, true);

        foreach (var pair in _openedAreas)
        {
            int key = pair.Key;
            if (Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData.ContainsKey(key))
            {
                FieldAreaData fieldAreaData = Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData[key];
                // Caves never get a completed mark. Other opened areas get one only when their
                // badge statistic reports AllCleared.
                if (fieldAreaData.BoardType != BoardType.Cave)
                {
                    if (fieldAreaData.BadgeStatistic.AllCleared)
                    {
                        AttachBoarCompletedMark(fieldAreaData.Index, fieldAreaData.Center);
                    }
                }
            }
        }
    }

    void OnDestroy()
    {
        EventManager.OnAreaUnlockedEvent -= OnAreaUnlocked;
        EventManager.OnChestKeyUsedEvent -= OnChestKeyUsed;
        EventManager.OnObstacleWasUnlockedEvent -= OnObstacleWasUnlocked;
        EventManager.OnResourceVeinDepleted -= OnResourceVeinDepleted;
        EventManager.OnShowLevelTilesClearedNotify -= OnShowLevelTilesClearedNotify;
        EventManager.OnTutorialWindowClosedEvent -= OnTutorialWindowClosed;
    }

    public void InitTriggers()
    {
        // If AddComponent yields nothing, an EventTrigger already on the object is used instead.
        // The triggers list is created when it is null.
        _eventTrigger = gameObject.AddComponent<EventTrigger>();
        if (!_eventTrigger)
            _eventTrigger = transform.GetComponent<EventTrigger>();
        if (_eventTrigger.triggers == null)
            _eventTrigger.triggers = new List<EventTrigger.Entry>();

        AddEventTrigger(new UnityEngine.Events.UnityAction<BaseEventData>(OnEnterSelector), EventTriggerType.PointerEnter);
        AddEventTrigger(new UnityEngine.Events.UnityAction<BaseEventData>(OnExitSelector), EventTriggerType.PointerExit);
        AddEventTrigger(new UnityEngine.Events.UnityAction<BaseEventData>(OnDownSelector), EventTriggerType.PointerDown);
    }

    private void AddEventTrigger(UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType triggerType)
    {
        EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
        // Wraps the action so each entry gets its own TriggerEvent with one listener.
        trigger.AddListener((eventData) => action(eventData));

        EventTrigger.Entry entry = new EventTrigger.Entry
        {
            callback = trigger,
            eventID = triggerType
        };

        _eventTrigger.triggers.Add(entry);
    }

    private void OnEnterSelector(BaseEventData beventData)
    {
        // Ignored while the component is disabled, after BoardUIResponderHide, or while the small
        // camera is off, for example during the big-map view.
        if (!this.enabled || !_minimapShowing)
            return;
        if (!_SuperCamera.enabled)
            return;

        LeanTween.cancel(gameObject);
        // Cancels any running shrink first. The duration scales with the remaining distance: from
        // 0.95 it is (1 - 0.95) * 0.3 = 0.015 s.
        LeanTween.scale(gameObject, new Vector3(1, 1, 1), (1 - gameObject.transform.localScale.x) * SCALE_SPEED);

        SetJumpCursor();
    }

    private void OnExitSelector(BaseEventData beventData)
    {
        if (!this.enabled || !_minimapShowing)
            return;
        if (!_SuperCamera.enabled)
            return;

        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, new Vector3(MIN_SCALE, MIN_SCALE, 1), (gameObject.transform.localScale.x - MIN_SCALE) * SCALE_SPEED);

        ReleaseJumpCursor();
    }

    void OnDownSelector(BaseEventData beventData)
    {
        // Also requires _bIsJumpCursor, so a press counts only after a pointer enter that passed
        // the same checks.
        if (!this.enabled || !_minimapShowing || !_bIsJumpCursor)
            return;
        if (!_SuperCamera.enabled)
            return;
        // Swaps to the big camera, then raises the form event carrying the center, the board and
        // the opened areas.
        _SuperCamera.enabled = false;

        _SuperCameraBig.enabled = true;

        EventData data = new EventData("OnOpenFormNeededEvent");
        data.Data["form"] = UIConsts.FORM_ID.SUPER_MAP_WINDOW;
        data.Data["_bigCameraCenter"] = _bigCameraCenter;
        data.Data["_board"] = _board;
        data.Data["_openedAreas"] = _openedAreas;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);

        LeanTween.cancel(gameObject);
        // Same shrink as pointer exit, followed by restoring the saved cursor.
        LeanTween.scale(gameObject, new Vector3(MIN_SCALE, MIN_SCALE, 1), (gameObject.transform.localScale.x - MIN_SCALE) * SCALE_SPEED);

        ReleaseJumpCursor();
    }

    void ClearIcons()
    {
        foreach (var item in _mIcons)
        {
            // Unparents each icon before Destroy, because Unity's Destroy only takes effect at the
            // end of the frame.
            item.Value.SetParent(null);
            Destroy(item.Value.gameObject);
        }

        _mIcons.Clear();
    }

    void SetJumpCursor()
    {
        // Guard keeps a repeated enter from saving the zoom cursor over the player's own settings.
        if (!_bIsJumpCursor)
        {
            _bIsJumpCursor = true;
            _bCustomCursor = Singleton<GameManager>.Instance.Player.CustomCursor;
            _customCursorName = Singleton<GameManager>.Instance.Player.CustomCursorName;
            Singleton<GameManager>.Instance.Player.CustomCursorName = "custom_cursor_zoom";
            Singleton<GameManager>.Instance.Player.CustomCursor = true;
            Singleton<GameManager>.Instance.Settings.SetCustomCursor(true);
        }
    }

    void ReleaseJumpCursor()
    {
        // Restores both the player fields and the active cursor from the values saved in
        // SetJumpCursor.
        if (_bIsJumpCursor)
        {
            _bIsJumpCursor = false;
            Singleton<GameManager>.Instance.Player.CustomCursorName = _customCursorName;
            Singleton<GameManager>.Instance.Player.CustomCursor = _bCustomCursor;
            Singleton<GameManager>.Instance.Settings.SetCustomCursor(_bCustomCursor);
        }
    }

    bool _minimapShowing = true;

    public void BoardUIResponderHide()
    {
        _minimapShowing = false;
        // Snaps to the small scale with no tween. The pointer handlers stay inert until
        // BoardUIResponderShow.
        gameObject.transform.localScale = new Vector3(MIN_SCALE, MIN_SCALE, 1);
    }

    public void BoardUIResponderShow()
    {
        _minimapShowing = true;
    }

    void OnChestKeyUsed(EventData e)
    {
    }

    void OnObstacleWasUnlocked(EventData e)
    {
    }

    void OnResourceVeinDepleted(EventData e)
    {
    }

    void OnShowLevelTilesClearedNotify(EventData e)
    {
        // Requires a "mark_minimap" key in the event data, and an active area that is not a cave
        // and is fully cleared.
        if (e.Data.ContainsKey("mark_minimap") &&
            _board.MatchBoardData.ActiveAreaData.BoardType != BoardType.Cave &&
            _board.MatchBoardData.ActiveAreaData.BadgeStatistic.AllCleared)
        {
            AttachBoarCompletedMark(_board.MatchBoardData.ActiveAreaData.Index, _board.MatchBoardData.ActiveAreaData.Center);
        }
    }

    void AttachBoarCompletedMark(int areaId, BoardPos boardPos)
    {
        // The id includes the area, so repeated notifications for one area add a single mark,
        // placed 0.5 below the area's center cell.
        AttachIconToBoard("sm_completed_" + areaId, BoardCompletedPrefab, boardPos, 0, -0.5f);
    }

    bool IsOpenedArea(int id)
    {
        return _openedAreas.ContainsKey(id);
    }

    void OnAreaUnlocked(EventData e)
    {
        // Unknown area ids and caves are ignored; other ids are added once.
        int areaId = (int)e.Data["area"];
        if (!Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData.ContainsKey(areaId))
            return;

        FieldAreaData fieldAreaData = Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData[areaId];
        if (fieldAreaData.BoardType == BoardType.Cave)
            return;

        if (!_openedAreas.ContainsKey(areaId))
            _openedAreas.Add(areaId, true);
    }

    // icons

    void AttachIconToBoard(string id, GameObject prefab, BoardPos boardPos, float dx = 0, float dy = 0)
    {
        if (!_mIcons.ContainsKey(id))
        {
            // Parents the icon to the cell's parent without keeping its world position, then
            // writes the cell's transform.position plus dx and dy as the icon's localPosition.
            Transform icon = Instantiate(prefab).transform;
            Cell cell = _board.GetCell(boardPos);
            icon.SetParent(cell.transform.parent, false);
            Vector3 pos = cell.transform.position;
            pos.x += dx;
            pos.y += dy;
            icon.localPosition = pos;
            _mIcons[id] = icon;
        }
    }

    void DetachIconFromBoard(string id)
    {
        if (_mIcons.ContainsKey(id))
        {
            Transform icon = _mIcons[id];
            // Removes the entry from the dictionary first, then destroys the icon.
            _mIcons.Remove(id);
            Destroy(icon.gameObject, 0);
        }
    }
}
