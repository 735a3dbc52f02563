/*
 * A UI meter fills from match-3 resource events of type 3. When it reaches MAX_FILLER_VALUE, it
 * hides itself and slides in a button that grants a free powerup. Each incoming total goes to
 * SetPoints, which tweens from _currentCount toward the new value; every tween step passes through
 * SetPointsForce into UpdateMask. UpdateMask resizes the mask, moves the line and, when the meter
 * is full, swaps the meter for the button. Granting the powerup through OnAddPowerUpFromMeterEvent
 * clears the player's BluePotionsMeter and drains the meter back to zero. Type-4 resource effects
 * fly along a spline to this object, driven by a ZActionWorker that Update ticks every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PowerupMetter : MonoBehaviour
{
	public Image BottleIcon;
	public GameObject Grey;
	public GameObject Line;
	public GameObject Mask;
	public GameObject Meter;
	public GameObject Button;
	public Button ButtonComponent;

	/// <summary>
	/// Seconds of fill animation per point of difference, capped at MAX_TIME; a 10-point change
	/// takes 0.5 s, while a 40-point change would take 2 s and is cut to 1 s.
	/// </summary>
	const float CHANGE_SPEED = 0.05f;
	const float MAX_TIME = 1.0f;
	const float METER_HIDE_Y_POS = -100f;
	const float BUTTON_HIDE_X_POS = 200f;
	/// <summary>
	/// Point total at which the meter counts as full and the free powerup button appears.
	/// </summary>
	public static int MAX_FILLER_VALUE = 500;

	/// <summary>
	/// Full height of the grey area in local units; both the mask height and the line position are
	/// scaled from it.
	/// </summary>
	public float GreyHeight = 0;

	GameObject _resourceEffect;
	int _count = 0;
	/// <summary>
	/// Value currently displayed, updated on every tween step; _count holds the target the tween is
	/// heading to.
	/// </summary>
	int _currentCount = 0;
	ZActionWorker _worker;

	GameObject _popupObject;
	float _startPosX;

	CanvasGroup _arrow;

	/// <summary>
	/// Tutorial arrow state: 0 means no arrow, 1 means the arrow is shown, 2 means the arrow was
	/// clicked and is hiding, which blocks further button clicks.
	/// </summary>
	int _tutor9state = 0;

	void Awake ()
	{
		EventManager.OnOpenFormNeededEvent += OnOpenFormNeededEvent;
		EventManager.OnResourceCollectedInMatch3Event += OnResourceCollectedInMatch3;
		EventManager.OnAddPowerUpFromMeterEvent += OnAddPowerUpFromMeterEvent;
		EventManager.OnShowAddResourceEffect += OnShowAddResourceEffect;

		BottleIcon.sprite = MatchAnimFabrik.GetChipSprite (4);
		BottleIcon.SetNativeSize ();

		_worker = new ZActionWorker ();

		// Remembers the button's shown x position, then shifts it left by BUTTON_HIDE_X_POS so it
		// starts off to the side; later tweens move it back to _startPosX to reveal it.
		RectTransform buttemTransform = Button.GetComponent<RectTransform> ();
		_startPosX = buttemTransform.localPosition.x;
		buttemTransform.anchoredPosition3D = buttemTransform.anchoredPosition3D - new Vector3 (BUTTON_HIDE_X_POS, 0f, 0f);
		Button.SetActive (false);

		_resourceEffect = Resources.Load ("Prefabs/Effects/ResourcesEffect4", typeof(GameObject)) as GameObject;
	}

	void Update ()
	{
		_worker.UpdateActions (Time.deltaTime);
	}

	void OnDestroy ()
	{
		EventManager.OnShowAddResourceEffect -= OnShowAddResourceEffect;
		EventManager.OnOpenFormNeededEvent -= OnOpenFormNeededEvent;
		EventManager.OnResourceCollectedInMatch3Event -= OnResourceCollectedInMatch3;
		EventManager.OnAddPowerUpFromMeterEvent -= OnAddPowerUpFromMeterEvent;
	}

	void OnOpenFormNeededEvent (EventData e)
	{
		if ((UIConsts.FORM_ID)e.Data ["form"] == UIConsts.FORM_ID.STATISTIC_WINDOW) {
			ButtonComponent.interactable = false;
		}
	}

	void OnAddPowerUpFromMeterEvent (EventData e)
	{
		// A powerup grant ends any running arrow tutorial and resets the state so clicks are
		// accepted again.
		if (_tutor9state != 0) {
			_tutor9state = 0;
			Singleton<GameManager>.Instance.HideTutorial (string.Empty);
		}

		MusicManager.playSound ("rewarding chime 28");

		GameData.PowerUpType type = (GameData.PowerUpType)e.Data ["type"];

		LeanTween.moveLocalX (Button, _startPosX - BUTTON_HIDE_X_POS, 0.5f).setOnComplete (() => {
			Button.SetActive (false);
		});
		LeanTween.moveLocalY (Meter, 0f, 0.5f);

		AddPowerup (type);

		Singleton<GameManager>.Instance.Player.BluePotionsMeter = 0;

		// Starting the drain just below the full value keeps grad under 1 in UpdateMask, so the
		// full-meter branch does not fire again; 499 points to 0 would take 24.95 s and is capped
		// to 1 s.
		_currentCount = MAX_FILLER_VALUE - 1;

		SetPoints (0);

		// UpdateMask deactivated the popup object when the meter filled, so it is restored here.
		_popupObject.SetActive (true);
	}

	void AddPowerup (GameData.PowerUpType type)
	{
		Singleton<GameManager>.Instance.Player.PowerUpCounter [type]++;

		EventData eData = new EventData ("OnPowerUpChangedEvent");

		EventManager eventManager = Singleton<GameManager>.Instance.EventManager;
		eventManager.CallOnPowerUpChangedEvent (eData);
	}

	void OnShowAddResourceEffect (EventData e)
	{
		int type = (int)e.Data ["type"];

		// Only type 4 is drawn here; ResourcesDock handles types up to 3.
		if (type != 4) return;

		Vector3 startPos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
		// The target is this meter's position in the parent's local space, the same space the
		// effect is placed in after SetParent below.
		Vector3 endPos = transform.parent.transform.InverseTransformPoint (transform.position);

		GameObject go = Instantiate<GameObject>(_resourceEffect, Vector3.zero, Quaternion.identity);
		go.transform.SetParent(transform.parent.transform, false);
		go.transform.localPosition =  startPos;

		// Random.Range with int bounds excludes the maximum, so one of the splines chip_get_1 to
		// chip_get_3 is chosen.
		List<Vector3> points = Singleton<GameManager>.Instance.GameData.XMLSplineData[string.Format("chip_get_{0}", UnityEngine.Random.Range(1, 4))];
		MoveSplineAction mva = new MoveSplineAction(go, points, startPos, endPos, 1f);
		_worker.AddParalelAction (mva);
		// The effect is destroyed 0.5 s after its 1 s flight ends.
		Destroy(go, 1.5f);
	}

	void OnResourceCollectedInMatch3 (EventData e)
	{
		if (e.Data.ContainsKey ("type")) {
			int type = (int)e.Data ["type"];

			if (type == 3) {
				// The amount is used as the new absolute total passed to SetPoints, not added to
				// it; it is ignored once the displayed value has reached the full mark.
				int amount = (int)e.Data ["amount"];

				if (_currentCount < MAX_FILLER_VALUE) {
					SetPoints (amount);
				}
			}
		}
	}

	void Start ()
	{
		_popupObject = transform.Find ("PopupObject").gameObject;

		// With no powerup unlocked, the meter stops listening for fills, disables itself (so
		// Update stops ticking the worker) and hides its popup.
		if (!MatchHelperTools.IsAnyPowerupUnlocked ()) {
			EventManager.OnResourceCollectedInMatch3Event -= OnResourceCollectedInMatch3;
			enabled = false;
			_popupObject.SetActive (false);
			return;
		}

		SetPosesUpdated ();

		// The tutorial arrow is created invisible, with alpha 0 and inactive; ShowArrow fades it
		// in.
		GameObject particlesGo = MatchAnimFabrik.InstantiateObjectWithName ("Prefabs/UI/match_3_main_menu/FreePowerupArrowNew", gameObject, false, false);
		particlesGo.name = "arrow_tutor_B";
		particlesGo.transform.localScale = new Vector3 (0.7f, 0.7f, 1f);
		_arrow = particlesGo.GetComponent<CanvasGroup> ();
		_arrow.alpha = 0f;
		particlesGo.SetActive (false);

		_tutor9state = 0;
	}

	void SetPosesUpdated ()
	{
		// The display snaps to zero and then animates up to the player's saved BluePotionsMeter.
		ResetScores ();
		SetPoints (Singleton<GameManager>.Instance.Player.BluePotionsMeter);
	}

	void ResetScores ()
	{
		_count = 0;
		SetPointsForce (_count);
	}

	void SetPointsForce (int points)
	{
		int oldPoints = _currentCount;
		_currentCount = points;
		UpdateMask (points, oldPoints);
	}

	void SetPoints (int count)
	{
		_count = count;

		GameObject go = this.gameObject;

		// Cancelling every tween on this object lets a new target start from the value currently
		// shown, instead of fighting an older tween.
		LeanTween.cancel (go);

		float animTime = CHANGE_SPEED * Mathf.Abs (_count - _currentCount);
		if (animTime > MAX_TIME)
			animTime = MAX_TIME;
		LeanTween.value (go, _currentCount, _count, animTime)
				 .setOnUpdate ((float val) => SetPointsForce ((int)val));
	}

	void UpdateMask (int points, int oldPoints)
	{
		float divider = MAX_FILLER_VALUE;

		if (points < 0)
			points = 0;

		float grad = points / divider;

		// The chime plays only when the value is rising into the full range, not when a step stays
		// at or above it.
		if (grad >= 1f) {

			if (points > oldPoints) {
				MusicManager.playSound ("rewarding chime 31");
			}

			// The popup is hidden through its PopupTrigger before the object is deactivated.
			transform.Find ("PopupObject").GetComponent<PopupTrigger> ().GetPopupScript ().HidePopup ();
			_popupObject.SetActive (false);
			grad = 1f;
			Button.SetActive (true);
			LeanTween.moveLocalX (Button, _startPosX, 0.5f);
			LeanTween.moveLocalY (Meter, METER_HIDE_Y_POS, 0.5f);
		}

		// The mask shrinks as the meter fills; with GreyHeight 200 and 250 points, grad is 0.5 and
		// the mask height is 100.
		float maskHeight = GreyHeight * (1f - grad);

		Mask.transform.GetComponent<RectTransform> ().SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, maskHeight);

		Vector3 linePosition = Line.transform.localPosition;
		// The line moves from -GreyHeight/2 - 3 when empty to GreyHeight/2 - 3 when full; with
		// height 200 and grad 0.5, it sits at -3.
		linePosition.y = grad * GreyHeight - GreyHeight / 2f - 3f;
		Line.transform.localPosition = linePosition;
	}

	public void OnFreePowerUpButtonClicked ()
	{
		if (_tutor9state == 2)
			return;

		MusicManager.playSound ("button_click");

		EventData eventData = new EventData ("OnFreePowerUpClickedEvent");
		// A click during the tutorial hides the arrow and tags the event so listeners can tell it
		// came from the tutorial step.
		if (_tutor9state == 1) {
			HideArrow ();
			eventData.Data ["tutor9"] = true;
		}
		Singleton<GameManager>.Instance.EventManager.CallOnFreePowerUpClickedEvent (eventData);
	}

	void ShowArrow ()
	{
		GameObject go = _arrow.gameObject;
		_arrow.transform.localPosition = new Vector3 (150f, -15f, 0f);
		go.SetActive (true);
		LeanTween.cancel (go);
		MatchHelperTools.FadeInCanvasGroup (_arrow, 0.25f);

		_tutor9state = 1;
	}

	void HideArrow ()
	{
		// The state is set before the fade starts, so any click during the fade-out returns early.
		_tutor9state = 2;
		GameObject go = _arrow.gameObject;
		go.SetActive (true);
		LeanTween.cancel (go);
		MatchHelperTools.FadeOutCanvasGroup (_arrow, 0.25f).setOnComplete (() => {
			_arrow.gameObject.SetActive(false);
		});
	}

}
