/*
 * Handles one player cell. Pointer events toggle its checkmark, extend drag strokes through the
 * board's static drag fields, and ask the parent board to refresh clues or test for a win. The
 * cell also caches whether its mark equals the solution, which the board's win check reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InvisiblePaintingFieldSlot : InvisiblePaintingSlot
{
	private const float CHECKMARK_APPEAR_TIME = 0.2f;
	private const float CHECKMARK_HIDE_TIME = 0.2f;

	public GameObject Checkmark;

	public int X;
	public int Y;

	private EventTrigger _eventTrigger;
	private bool _isCorrect = true;

	private void Start()
	{
		InitTriggers();
	}

	/// <summary>
	/// Adds an EventTrigger if the object has none, then registers the enter, down and up handlers.
	/// </summary>
	public void InitTriggers()
	{
		if (!_eventTrigger)
			_eventTrigger = gameObject.AddComponent<EventTrigger>();

		if (_eventTrigger.triggers == null)
			_eventTrigger.triggers = new List<EventTrigger.Entry>();

		AddEventTrigger(OnEnterSelector, EventTriggerType.PointerEnter);
		AddEventTrigger(OnDownSelector, EventTriggerType.PointerDown);
		AddEventTrigger(OnUpSelector, EventTriggerType.PointerUp);
	}

	private void AddEventTrigger(UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType triggerType)
	{
		EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
		trigger.AddListener((eventData) => action.Invoke(eventData));
		EventTrigger.Entry entry = new EventTrigger.Entry
		{
			callback = trigger,
			eventID = triggerType
		};

		_eventTrigger.triggers.Add(entry);
	}

	/// <summary>
	/// Ignored once the minigame is completed. A press starts a stroke, and the cell's new state
	/// becomes the colour the stroke paints.
	/// </summary>
	void OnDownSelector(BaseEventData beventData)
	{
		if ((MinigameBase._completed))
			return;

		SetChecked(!Checked);

		InvisiblePaintingBoard.DRAG_X = X;
		InvisiblePaintingBoard.DRAG_Y = Y;
		InvisiblePaintingBoard.DRAG_COLOR = Checked;
		InvisiblePaintingBoard.IS_DRAG = true;

		InvisiblePaintingBoard puzzle = transform.parent.GetComponent<InvisiblePaintingBoard>();
		puzzle.UpdateDigits(X, Y);
	}

	void OnUpSelector(BaseEventData beventData)
	{
		if ((MinigameBase._completed))
			return;

		InvisiblePaintingBoard puzzle = transform.parent.GetComponent<InvisiblePaintingBoard>();
		puzzle.EndDrag();
	}

	/// <summary>
	/// While a stroke is active, a cell flips only if it differs from the stroke colour and shares
	/// the origin's column or row. For example, pressing unmarked (2,3) sets the colour to true.
	/// Entering unmarked (2,5) then marks it, (4,4) is ignored as off the line, and an already
	/// marked (5,3) is left alone.
	/// </summary>
	void OnEnterSelector(BaseEventData beventData)
	{
		if (InvisiblePaintingBoard.IS_DRAG)
		{
			if (Checked != InvisiblePaintingBoard.DRAG_COLOR)
			{
				if (X == InvisiblePaintingBoard.DRAG_X || Y == InvisiblePaintingBoard.DRAG_Y)
				{
					SetChecked(!Checked);

					InvisiblePaintingBoard puzzle = transform.parent.GetComponent<InvisiblePaintingBoard>();
					puzzle.UpdateDigits(X, Y);
				}
			}
		}
	}

	/// <summary>
	/// Loads the solution value, clears the player mark and resets the checkmark scale in case a
	/// tween left it shrunk.
	/// </summary>
	public override void InitSlot(bool isChecked, int xx, int yy)
	{
		CorrectChecked = isChecked;
		Checked = false;
		Checkmark.SetActive(Checked);
		Checkmark.transform.localScale = Vector3.one;
		X = xx;
		Y = yy;

		_isCorrect = CorrectChecked == Checked;
	}

	/// <summary>
	/// Cancelling the running tween first keeps a pending hide from completing later and
	/// deactivating a mark that was just checked again.
	/// </summary>
	private void SetChecked(bool isChecked)
	{
		Checked = isChecked;
		LeanTween.cancel(Checkmark);
		if (isChecked)
		{
			Checkmark.transform.localScale = new Vector3(0f, 0f, 0f);
			Checkmark.SetActive(true);

			LeanTween.scale(Checkmark, new Vector3(1,1,1), CHECKMARK_APPEAR_TIME);
		}
		else
		{
			Checkmark.transform.localScale = new Vector3(1f, 1f, 1f);
			LeanTween.scale(Checkmark, new Vector3(0, 0, 1), CHECKMARK_HIDE_TIME).setOnComplete(() =>
			{
				Checkmark.SetActive(false);
			});
		}

		_isCorrect = CorrectChecked == Checked;
	}

	public override bool IsCorrect()
	{
		return _isCorrect;
	}

	/// <summary>
	/// Reveal: solution cells end up checked, and the other cells are unchecked while their
	/// background fades out.
	/// </summary>
	public override void Hide()
	{
		if (CorrectChecked)
		{
			if (!Checked)
				SetChecked(true);
		}
		else
		{
			if (Checked)
				SetChecked(false);

			LeanTween.value(gameObject, 1, 0, 0.3f).setOnUpdate(delegate (float val)
			{
				Color color = new Color(1, 1, 1, val);
				Back.color = color;
			});
		}
	}
}
