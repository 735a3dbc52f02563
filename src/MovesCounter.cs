/*
 * Shows the player's remaining moves and animates changes to that number. Awake subscribes to the
 * event handlers unless relaxed mode is on; DelayedStart then creates the action worker, caches
 * child objects and draws the starting count, and Update does nothing until it has run. A
 * move-change event tweens the shown number toward the player's MoveCount, and each step goes
 * through UpdateCount. UpdateCount turns the blink-and-shake warning on for 1 to 10 moves. The
 * morningstar events cross-fade the move counter with a separate morningstar icon and counter.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MovesCounter : MonoBehaviour {

	public GameObject PlusPowerUpPrefab;

	private const int MIN_MOVES_TO_START_SHAKE = 10;
	private const float MAX_SHAKE_STRENGTH = 3.0f;
	/// <summary>
	/// Seconds per move of difference: going from 30 to 10 moves tweens over 0.005 * 20 = 0.1 s.
	/// </summary>
	private const float CHANGE_SPEED = 0.005f;
	private const float SHOW_HIDE_SPEED = 0.2f;
	private const float MORNING_CHANGE_SPEED = 0.2f;

	public Text CounterText;
	public Text MovesText;
	public GameObject BackImage;
	/// <summary>
	/// Number currently on screen, and the start value for the next count tween.
	/// </summary>
	private int _currentCount;
	private EventTrigger _eventTrigger;

	private GameObject _textLabel;

	private GameObject _morningstarIcon;
	private GameObject _morningstarCounter;

	//---------------------------------------------------

	public Text Moves;
	public Text PlusMoves;
	public Text TotalMoves;
	public Image Icon;
	public List<Sprite> HorseSprites;
	public Sprite OilCanSprite;
	public GameObject Line;

	public Color NormalColor;
	public Color GoodColor;
	public Color MalnColor;
	public Color NeutralColor;
	public Color HealthyColor;
	public Color DyingColor;
	public Color BadColor;

	public GameObject RelaxedModeLabel;

	private bool _updateBlinkShake;
	private float _blickTimer;
	private float _shakeStrength;
	/// <summary>
	/// Resting position of BackImage; shake offsets are added to it each frame, never accumulated.
	/// </summary>
	private Vector3 _startShakePos;

	private ZActionWorker _actionWorker;

	public void DelayedStart () {
		if(Singleton<GameManager>.Instance.Player.RelaxedMode){
			SetRelaxed();
			return;
		}
        else{
    		RelaxedModeLabel.SetActive(false);
        }

		_actionWorker = new ZActionWorker();

		// Recorded before any shake can move the image.
		_startShakePos = BackImage.transform.localPosition;
		_blickTimer = 0;
		_updateBlinkShake = false;

		// Found by child name; the morningstar handlers and FadeToGameObject use these objects.
		_morningstarIcon = HelperFunctions.GetChildGameObject(gameObject, "MorningstarIcon");
		_morningstarCounter = HelperFunctions.GetChildGameObject(gameObject, "MorningstarCounter");

		_textLabel = HelperFunctions.GetChildGameObject(gameObject, "TextLabel");

		// Sets the text and also the shake state for the starting count.
		UpdateCount(Singleton<GameManager>.Instance.Player.MatchBoardData.MoveCount);

		Text textLabel = _textLabel.GetComponent<Text>();
		textLabel.text = Localer.GetText("moves");
	}

	/// <summary>
	/// Called by name through Invoke in OnChangeMovesEvent, so renaming it silently stops the
	/// popup. Text fades in over 0.2 s and starts fading out at 0.75 s, ending at 0.95 s, just
	/// before the object is destroyed at 1.1 s.
	/// </summary>
	private void PlayPopupAddEffect() {
		GameObject itemGO = GameObject.Instantiate(PlusPowerUpPrefab, transform.position, transform.rotation);
		Text coinText = itemGO.transform.Find("Text").GetComponent<Text>();
		coinText.text = "+20";
		
		// worldPositionStays false keeps the prefab's local values relative to this counter.
		itemGO.transform.SetParent(transform, false);
		
		GameObject go = itemGO.transform.Find("Text").gameObject;
		
		Vector3 shiftVector = PowerupBuyWindowUIController.BUY_POWERUP_EFFECT_DISTANCE;
		
		LeanTween.moveLocal(itemGO, shiftVector, 1f).setEase(LeanTweenType.easeOutQuad);
		LeanTween.textAlpha(go.GetComponent<RectTransform>(), 1f, 0.2f);
		LeanTween.textAlpha(go.GetComponent<RectTransform>(), 0f, 0.2f).setDelay(0.75f);
		
		GameObject.Destroy(itemGO, 1.1f);
	}

	private void AddEventTrigger(UnityEngine.Events.UnityAction action, EventTriggerType triggerType) {
		EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
		trigger.AddListener((eventData) => { action(); });
		EventTrigger.Entry entry = new EventTrigger.Entry(){ callback = trigger, eventID = triggerType };
		_eventTrigger.triggers.Add(entry);
	}

	private void SetRelaxed(){
		CounterText.gameObject.SetActive(false);
		MovesText.gameObject.SetActive(false);
		BackImage.SetActive(false);
		RelaxedModeLabel.SetActive(true);
	}

	/// <summary>
	/// Negative numbers already carry their minus sign, so only zero and positive values get a "+";
	/// zero shows as "+0" in the neutral color.
	/// </summary>
	private void ColorizeOilCan(int extraMoves) {
		if (extraMoves > 0) {
			PlusMoves.text = "+" + extraMoves;
			PlusMoves.color = GoodColor;
			TotalMoves.color = GoodColor;
		} else if (extraMoves < 0) {
			PlusMoves.text = "" + extraMoves;
			PlusMoves.color = BadColor;
			TotalMoves.color = BadColor;
		} else {
			PlusMoves.text = "+" + extraMoves;
			PlusMoves.color = NeutralColor;
			TotalMoves.color = NeutralColor;
		}
	}

	/* Event handlers -------------------------------------------------------------------- */

	private void OnChangeMovesEvent(EventData e) {
		// Payload keys pick the path: "relax" and "textonly" return early without tweening, while
		// "UsePowerUpEffect" plays its effect and then falls through to the normal count tween.
		if(e.Data.ContainsKey("relax")){
			SetRelaxed();
			return;
		}
		if(e.Data.ContainsKey("textonly")){
			// Sets the text directly, so neither _currentCount nor the shake state changes.
			CounterText.text = (string)e.Data["count"];
			return;
		}

		if (e.Data.ContainsKey("UsePowerUpEffect")){
			GameObject go = MatchAnimFabrik.InstantiateBoardEffect("BootsTrail_particle", gameObject);
			Vector3 pos = go.transform.localPosition;
			pos.y -= 170;
			go.transform.localPosition = pos;
			// The trail follows the spline stored under "chip_get_2", moved by _actionWorker in
			// Update over 0.5 s.
			List<Vector3> routePoints = Singleton<GameManager>.Instance.GameData.XMLSplineData[string.Format("chip_get_{0}", 2)];
			MoveSplineAction moveSplineActio = new MoveSplineAction(go, routePoints, pos, Vector3.zero, 0.5f);
			_actionWorker.AddParalelAction(moveSplineActio);
			GameObject.Destroy(go, 2.5f);
			// Delayed 0.5 s so the "+20" popup appears as the trail reaches its end.
			Invoke ("PlayPopupAddEffect", 0.5f);
		}

		int moves = Singleton<GameManager>.Instance.Player.MatchBoardData.MoveCount;
		// Cancelling keeps an older count tween from overwriting the new one; if the counts are
		// equal the duration is zero.
		LeanTween.cancel(CounterText.gameObject);
		LeanTween.value(CounterText.gameObject,_currentCount,moves,CHANGE_SPEED*Mathf.Abs(moves-_currentCount)).setOnUpdate((float val)=>{
			// The cast truncates, so intermediate values step through whole numbers.
			UpdateCount((int)val);
		});
	}

	/// <summary>
	/// Shake strength rises as moves run out: 10 moves gives (11 - 10) * 0.3 = 0.3, and 1 move
	/// gives 3.0. Zero or more than 10 moves turns the effect off.
	/// </summary>
	private void UpdateCount(int count) {
		if(CounterText != null) {
			CounterText.text = count.ToString();
			_currentCount = count;
			if (count <= MIN_MOVES_TO_START_SHAKE && count > 0) {
				_updateBlinkShake = true;
				_shakeStrength = (11 - count) * 0.3f;
			} else {
				_updateBlinkShake = false;
			}
		}
	}

	void Update () {
		if (_actionWorker == null) {
			return;
		}
		_actionWorker.UpdateActions(Time.deltaTime);
		if (_updateBlinkShake) { // moves text colors
			_blickTimer += Time.deltaTime;
			// Every 2 s the labels blink white to red and back, 0.4 s each way; the timer then
			// restarts.
			if (_blickTimer >= 2.0f) {
				LeanTween.value(gameObject, Color.white, Color.red, 0.4f).setOnUpdateColor((Color val) => {
					MovesText.color = val;
					CounterText.color = val;
				}).setOnComplete(() => {
					LeanTween.value(gameObject, Color.red, Color.white, 0.4f).setOnUpdateColor((Color val) => {
						MovesText.color = val;
						CounterText.color = val;
					});
				});
				_blickTimer = 0;
			}
		    // Re-rolled every frame: x is offset between -strength and 0, and y is offset between
		    // -strength and +strength.
		    BackImage.transform.localPosition = _startShakePos + new Vector3(UnityEngine.Random.Range(-_shakeStrength, 0), UnityEngine.Random.Range(-_shakeStrength, _shakeStrength));
		}
	}

	/// <summary>
	/// Starts from the first Graphic's alpha and applies the same value to every Graphic on the
	/// object. An object with no Graphic is left unchanged.
	/// </summary>
	private void FadeToGameObject(GameObject obj, float toAlpha) {
		Component[] list = obj.GetComponents(typeof(Graphic));
		if (list.Length > 0) {
			float fromAlpha = (list[0] as Graphic).color.a;
			LeanTween.value(obj, fromAlpha, toAlpha, SHOW_HIDE_SPEED).setOnUpdate((float val)=>{
				foreach (Component comp in list) {
					Graphic graphObj = comp as Graphic;
					Color color = graphObj.color;
					color.a = val;
					graphObj.color = color;
				}
			});
		}
	}

	/// <summary>
	/// Hides the moves number and label while the morningstar counter and icon fade in; the hide
	/// event reverses all four.
	/// </summary>
	private void OnMorningstarCounterShowEvent(EventData e) {
		FadeToGameObject(CounterText.gameObject, 0f);
		FadeToGameObject(_textLabel, 0f);
		FadeToGameObject(_morningstarCounter, 1f);
		FadeToGameObject(_morningstarIcon, 1f);
	}

	private void OnMorningstarCounterHideEvent(EventData e) {
		FadeToGameObject(CounterText.gameObject, 1f);
		FadeToGameObject(_textLabel, 1f);
		FadeToGameObject(_morningstarCounter, 0f);
		FadeToGameObject(_morningstarIcon, 0f);		
	}

	private void OnMorningstarCounterUpdateEvent(EventData e) {
		// Writes whatever is in "count" through ToString, so any payload type is accepted.
		_morningstarCounter.GetComponent<Text>().text = e.Data["count"].ToString();
	}

	private void OnOpenFormNeededEvent(EventData e) {
	}

	void Awake() {
		// In relaxed mode no handler is subscribed, so no move events reach this counter.
		if(Singleton<GameManager>.Instance.Player.RelaxedMode){
			return;
		}
		EventManager.OnChangeMovesEvent += OnChangeMovesEvent;
		EventManager.OnMorningstarCounterShowEvent += OnMorningstarCounterShowEvent;
		EventManager.OnMorningstarCounterHideEvent += OnMorningstarCounterHideEvent;
		EventManager.OnMorningstarCounterUpdateEvent += OnMorningstarCounterUpdateEvent;
		EventManager.OnOpenFormNeededEvent += OnOpenFormNeededEvent;
	}

	void OnDestroy() {
		// Removing a handler that was never added has no effect, so this also runs cleanly after a
		// relaxed-mode Awake.
		EventManager.OnChangeMovesEvent -= OnChangeMovesEvent;
		EventManager.OnMorningstarCounterShowEvent -= OnMorningstarCounterShowEvent;
		EventManager.OnMorningstarCounterHideEvent -= OnMorningstarCounterHideEvent;
		EventManager.OnMorningstarCounterUpdateEvent -= OnMorningstarCounterUpdateEvent;
		EventManager.OnOpenFormNeededEvent -= OnOpenFormNeededEvent;
	}

}
