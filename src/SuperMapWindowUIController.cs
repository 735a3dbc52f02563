/*
 * A fading overlay shows a map image of the whole board; a pointer press on it is turned into a
 * board cell, and pressing an opened Normal or Battle area other than the current one closes the
 * window and raises an area-clicked event. OpenForm caches the scene cameras, board and map centre
 * on first open, then refreshes the scale, current area and opened-area set on every open. The big
 * map camera is switched off after each frame it renders, so each TurnOnSuperCameraBig call yields
 * one rendered frame. Hide fades alpha to zero and only then runs HideReal, which deactivates the
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class SuperMapWindowUIController : BaseUIController
{
	private const float SHOW_HIDE_TIME = 0.5f;
	private const float PIXELS_PER_CELL_WITH_CAMERA_1 = 313f;
	private CanvasGroup _canvasGroup;
	private SuperMapFon _inner;
	private Camera _SuperCamera;
	private Camera _SuperCameraBig;
	private EventTrigger _eventTrigger;
	private Camera _UICamera;
	private BoardPos _bigCameraCenter;
	private float _pixels_per_cell;
	private MatchBoard _board;
	private int _currentArea;
	private Dictionary<int, bool> _openedAreas;

	#region Standart stuff
	protected override void Awake ()
	{
		base.Awake ();
		// Camera.onPostRender is static and fires for every camera, so the handler is removed in
		// OnDestroy to stop a destroyed window from being called.
		Camera.onPostRender += MyPostRender;
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		Camera.onPostRender -= MyPostRender;
	}
	#endregion

	public override bool OpenForm (EventData e)
	{
		_isHiding = false;
		// A null canvas group marks the first open; _bigCameraCenter and _board are read only
		// then, so later values under those keys are ignored.
		if (_canvasGroup == null) {
			GameObject goinner = transform.Find ("SuperMapFon").gameObject;
			_canvasGroup = goinner.GetComponent<CanvasGroup> ();
			_inner = goinner.GetComponent<SuperMapFon> ();
			_SuperCamera = GameObject.FindGameObjectWithTag ("SuperMapCamera").GetComponent<Camera> ();
			_SuperCameraBig = GameObject.FindGameObjectWithTag ("SuperMapCameraBig").GetComponent<Camera> ();

			_bigCameraCenter = (BoardPos)e.Data ["_bigCameraCenter"];
			_board = (MatchBoard)e.Data ["_board"];
		}
		_currentArea = Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea;
		// Pixels per cell shrink as the camera zooms out: an orthographic size of 5 gives 313 / 5
		// = 62.6.
		_pixels_per_cell = PIXELS_PER_CELL_WITH_CAMERA_1 / (_SuperCameraBig.orthographicSize);
		// The opened-area set is taken fresh from each open event, unlike the board and centre.
		_openedAreas = (Dictionary<int, bool>)e.Data ["_openedAreas"];
		_inner.UpdateStatsList ();

		_canvasGroup.alpha = 0;
		LeanTween.value(_canvasGroup.gameObject, 0f, 1f, SHOW_HIDE_TIME).setOnUpdate(delegate(float val) {
			_canvasGroup.alpha = val;
		});

		return true;
	}

	private void TurnOffSuperCameraBig ()
	{
		_SuperCameraBig.enabled = false;
	}

	public void TurnOnSuperCameraBig ()
	{
		if (_SuperCameraBig != null) {
			_SuperCameraBig.enabled = true;
		}
	}

	/// <summary>
	/// Runs after any camera renders; only the big map camera is turned off, after its frame is
	/// finished.
	/// </summary>
	public void MyPostRender (Camera cam)
	{
		if (cam == _SuperCameraBig) {
			TurnOffSuperCameraBig ();
		}
	}

	public void ButtonCloseOnClick ()
	{
		if (_isHiding) {
			return;
		}
		Hide ();
	}

	private void Start ()
	{
		ReInit ();
		_UICamera = GameObject.Find ("UICamera").GetComponent<Camera> ();
		InitTriggers ();
		gameObject.SetActive (false);
	}

	#region UI screens
	
	public override void Show ()
	{
		Reset ();
		myRect.anchoredPosition3D = UIConsts.STOP_POSITION;
		_isHiding = false;
		Active = true;
		OnShowed ();
	}
	
	public override void Hide ()
	{
		// The small map camera comes back at once, while the fade is still running.
		_SuperCameraBig.enabled = false;
		_SuperCamera.enabled = true;
		_isHiding = true;
		Singleton<GameManager>.Instance.EventManager.CallOnHideWindowEvent (null);
		// The fade starts from the current alpha, so hiding during the fade-in does not jump to
		// full opacity first.
		LeanTween.value (_canvasGroup.gameObject, _canvasGroup.alpha, 0f, SHOW_HIDE_TIME).setOnUpdate (delegate(float val) {
			_canvasGroup.alpha = val;
		}).setOnComplete (delegate() {
			HideReal ();
		});
		
	}
	
	/// <summary>
	/// Runs when the fade-out completes; _isHiding stays true until here, so clicks and closes are
	/// ignored meanwhile.
	/// </summary>
	private void HideReal ()
	{
		myRect.anchoredPosition3D = UIConsts.START_POSITION;
		gameObject.SetActive (false);
		Active = false;
		_isHiding = false;
		OnHided ();
	}
	
	
	#endregion
	#region Triggers

	private void InitTriggers ()
	{
		// Falls back to an existing EventTrigger when AddComponent yields none.
		_eventTrigger = gameObject.AddComponent<EventTrigger> ();
		if (!_eventTrigger) {
			_eventTrigger = transform.GetComponent<EventTrigger> ();
		}
		if (_eventTrigger.triggers == null) {
			_eventTrigger.triggers = new List<EventTrigger.Entry> ();  
		}
		
		AddEventTrigger (OnDownSelector, EventTriggerType.PointerDown);
	}
	
	/// <summary>
	/// Each call appends a new entry whose callback forwards the event data to the given action.
	/// </summary>
	void AddEventTrigger (UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType triggerType)
	{
		EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent ();
		trigger.AddListener ((eventData) => action (eventData));
		
		EventTrigger.Entry entry = new EventTrigger.Entry () { callback = trigger, eventID = triggerType };
		_eventTrigger.triggers.Add (entry);
	}
	
	private void OnDownSelector (BaseEventData beventData)
	{
		if (!enabled || _isHiding)
			return;
		
		// The press position comes from Input.mousePosition, not from the event data.
		Vector3 pos = Input.mousePosition;
		Vector2 localPoint;
		RectTransform area = _inner.AImage.rectTransform;
		
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle (area, pos, _UICamera, out localPoint)) {
			return;
		}
		
		int pix_x_from_center = (int)(localPoint.x);
		int pix_y_from_center = (int)(localPoint.y);
		// Presses more than 512 local units from the image centre on either axis are ignored.
		if (pix_x_from_center < -512 || pix_x_from_center > 512 || pix_y_from_center < -512 || pix_y_from_center > 512) {
			return;
		}
		
		// With 62.6 pixels per cell and centre (10, 10), local point (125.2, 62.6) maps to x = 2 +
		// 10 = 12 and y = -1 + 10 = 9; UI y is negated because board y runs the other way, and the
		// int cast truncates toward zero.
		int x = (int)(pix_x_from_center / _pixels_per_cell + _bigCameraCenter.x);
		int y = (int)(-pix_y_from_center / _pixels_per_cell + _bigCameraCenter.y);
		
		if (x < 0 || y < 0) {
			return;
		}
		
		Cell c = _board.GetCell (x, y);
		if (c == null) {
			return;
		}
		
		int area_index = c.AreaIndex;
		
		// Pressing the current area only closes the window; -2 marks an area not yet opened and -3
		// one whose type is neither Normal nor Battle, and any negative index leaves without
		// action.
		if (area_index >= 0) {
			if (_currentArea == area_index) {
				Hide ();
				return;
			}
			// if area is not opened
			if (!_openedAreas.ContainsKey (area_index)) {
				area_index = -2;
			} else if (_board.MatchBoardData.AreaData [area_index].BoardType != BoardType.Normal && _board.MatchBoardData.AreaData [area_index].BoardType != BoardType.Battle) {
				area_index = -3;
			}
		}
		
		if (area_index >= 0) {
			// try to jump
			if(_board.MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle && !_board.MatchBoardData.ActiveAreaData.BattleData.IsAllowExit())
				return;
			// The jump is skipped, with the window left open, while a battle forbids leaving or
			// while any of the powerup, gems or chest flags is set.
			if(!(_board.MatchBoardData.IsPowerupWorks || _board.MatchBoardData.IsGemsWorks || _board.MatchBoardData.IsChestWorks)){
			Hide ();
			
			EventData e = new EventData ("OnAreaClickedEvent");
			e.Data ["area"] = area_index;
			Singleton<GameManager>.Instance.EventManager.CallOnAreaClickedEvent (e);
			}
		}
	}
	
	
	#endregion
}
