/*
 * A clickable node of the symbols puzzle. It holds its Id and the ids it may connect to, forwards
 * pointer-down events to the board, and shows one of three states by fading its image colour.
 * Every colour change first cancels tweens running on Obj, so only one fade plays at a time.
 * ActiveLinksCount rises through TurnLast and falls through TurnOff, which decides whether an
 * undone knot drops to Off or stays Prev.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using UnityEngine.EventSystems;

public class SymbolsKnot : MonoBehaviour {

	/// <summary>
	/// Last marks the path's current end, Prev a knot visited earlier, and Off one not on the path.
	/// </summary>
	public enum EKnotState {
		Prev,
		Last,
		Off
	}

	private const float TURN_OFF_TIME = 0.2f;
	private const float TURN_LAST_TIME = 0.2f;
	private const float TURN_PREV_TIME = 0.1f;
	private const float SHOW_WRONG_TIME = 0.1f;

	public Color Color_Off;
	public Color Color_Last;
	public Color Color_Prev;
	public Color Color_Wrong;

	public GameObject Obj;
	public Image AImage;

	public int Id;

	public int ActiveLinksCount;

	public EKnotState KnotState = EKnotState.Off;

	public List<int> Links = new List<int>();

	protected EventTrigger _eventTrigger;

	// Use this for initialization
	void Start () {
		// Start runs once per object, so a knot reused from the pool does not gain a second
		// listener.
		InitTriggers ();
	}

	public void InitKnot(SymbolsKnotData kData) {
		Id = kData.Id;
		name = Id.ToString ();
		TurnOffForce ();
		Links.Clear ();
		for (int i = 0; i < kData.LinkedKnots.Count; i++) {
			Links.Add (kData.LinkedKnots [i]);
		}
		transform.localPosition = kData.Pos;
		ActiveLinksCount = 0;
	}

	/// <summary>
	/// Unlike InitKnot, this neither clears Links nor resets the colour, so each call appends the
	/// linked ids again.
	/// </summary>
	public void InitKnotInEditor(SymbolsKnotData kData) {
		Id = kData.Id;
		name = Id.ToString ();
		for (int i = 0; i < kData.LinkedKnots.Count; i++) {
			Links.Add (kData.LinkedKnots [i]);
		}
		transform.localPosition = kData.Pos;
		ActiveLinksCount = 0;
	}

	#region Triggers

	public void InitTriggers() {
		// If AddComponent yields nothing, an EventTrigger already on the object is used instead.
		_eventTrigger = gameObject.AddComponent<EventTrigger>();

		if( !_eventTrigger )
		{
			_eventTrigger = transform.GetComponent<EventTrigger>();
		}

		if( _eventTrigger.triggers == null )
		{
			_eventTrigger.triggers = new List<EventTrigger.Entry>();
		}

		AddEventTrigger(OnDownSelector, EventTriggerType.PointerDown );
	}

	private void OnDownSelector(BaseEventData beventData)
	{
		if(!enabled)
			return;

		// Expects the SymbolsBoard two levels up: knot, then KnotsContainer, then the board's
		// object.
		transform.parent.parent.SendMessage ("OnKnotClicked",this);

	}

	private void AddEventTrigger(UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType triggerType)
	{
		EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
		trigger.AddListener((eventData) => action(eventData));

		EventTrigger.Entry entry = new EventTrigger.Entry() { callback = trigger, eventID = triggerType };
		_eventTrigger.triggers.Add(entry);
	}

	#endregion

	#region Color Action


	public void TurnOffForce() {
		LeanTween.cancel (Obj);
		KnotState = EKnotState.Off;
		AImage.color = Color_Off;

		ActiveLinksCount = 0;
	}

	public void TurnOff() {
		MusicManager.playSound ("symbols_selectnode");
		ActiveLinksCount -= 1;
		// Clamped so repeated undo never drops below zero. For example, a count of 2 becomes 1 and
		// the knot stays Prev; a count of 1 becomes 0 and it turns Off.
		if (ActiveLinksCount < 0) {
			ActiveLinksCount = 0;
		}

		if (ActiveLinksCount == 0) {
			LeanTween.cancel (Obj);
			KnotState = EKnotState.Off;
			LeanTween.value (Obj, AImage.color, Color_Off, TURN_OFF_TIME).setOnUpdate((Color val) => {
				AImage.color = val;
			});
		} else {
			LeanTween.cancel (Obj);
			KnotState = EKnotState.Prev;
			LeanTween.value (Obj, AImage.color, Color_Prev, TURN_OFF_TIME).setOnUpdate((Color val) => {
				AImage.color = val;
			});
		}
	}

	public void TurnPrev() {
		LeanTween.cancel (Obj);
		KnotState = EKnotState.Prev;
		LeanTween.value (Obj, AImage.color, Color_Prev, TURN_PREV_TIME).setOnUpdate((Color val) => {
			AImage.color = val;
		});
	}

	public void TurnLast(int addLink) {
		MusicManager.playSound ("symbols_selectnode");
		// TurnLast(0) is used when the path rewinds onto this knot, restoring its Last look
		// without counting another link.
		ActiveLinksCount += addLink;
		LeanTween.cancel (Obj);
		KnotState = EKnotState.Last;
		LeanTween.value (Obj, AImage.color, Color_Last, TURN_LAST_TIME).setOnUpdate((Color val) => {
			AImage.color = val;
		});
	}

	public void WrongClick() {
		MusicManager.playSound ("symbols_wrong_click");
		LeanTween.cancel (Obj);
		LeanTween.value (Obj, AImage.color, Color_Wrong, 0.2f).setOnUpdate((Color val) => {
			AImage.color = val;
		}).setOnComplete(()=>{
			if (KnotState == EKnotState.Prev) {
				TurnPrev ();
			} else if (KnotState == EKnotState.Off) {
				TurnOff ();
			}
		});
	}

	#endregion

}
