/*
 * Controls one entry in a cursor choice list made of four named child images. InitSelector must
 * run first: it finds those children, registers pointer enter, exit and click handlers on the
 * EventTrigger, and clears the hover overlay. SetStateForce derives selection and visibility from
 * the user settings, while TurnOnForce takes selection from its argument. Hover fades the Over
 * image in and out for unselected entries. A click sends the cursor name to an ancestor that is
 * Cascade levels up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CustomCursorSelector : MonoBehaviour
{
	public string CursorName;
    public int Cascade = 1;
	
	public Image Selection { get; set; }
	public Image CursorSelected { get; set; }
	public Image CursorUnselected { get; set; }
	public Image Over { get; set; }

	private bool _isSelected;
	private bool _isHided;

	private EventTrigger _eventTrigger;
	
	public void InitSelector()
	{
		Selection = transform.Find("Selection").GetComponent<Image>();
		CursorSelected = transform.Find("CursorSelected").GetComponent<Image>();
		CursorUnselected = transform.Find("CursorUnselected").GetComponent<Image>();
		Over = transform.Find("Over").GetComponent<Image>();

		_eventTrigger = transform.GetComponent<EventTrigger>();
		if (_eventTrigger.triggers == null)
			_eventTrigger.triggers = new System.Collections.Generic.List<EventTrigger.Entry>();
		AddEventTrigger(OnEnterSelector, EventTriggerType.PointerEnter);
		AddEventTrigger(OnExitSelector, EventTriggerType.PointerExit);
		AddEventTrigger(OnClickSelector, EventTriggerType.PointerClick);

		UnhighlightForce();
	}

	void AddEventTrigger(UnityAction action, EventTriggerType triggerType)
	{
		EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
		// The event data is ignored, so any parameterless method can serve as a handler.
		trigger.AddListener((eventData) => action());
		EventTrigger.Entry entry = new EventTrigger.Entry { callback = trigger, eventID = triggerType };
		_eventTrigger.triggers.Add(entry);
	}

	public void SetStateForce()
	{
		_isSelected = CursorName == Singleton<GameManager>.Instance.Settings.User.CustomCursorName;
		_isHided = !Singleton<GameManager>.Instance.Settings.User.CustomCursor;

		if (_isSelected)
		{
			Selection.gameObject.SetActive(true);
			Over.color = new Color(1f, 1f, 1f, 1f);
		}
		else
		{
			Selection.gameObject.SetActive(false);
			Over.color = new Color(1f, 1f, 1f, 0f);
		}

		// When custom cursors are turned off, the overlay is cleared even for the selected entry.
		if (_isHided)
		{
			UnhighlightForce();
			HideForce();
		}
		else
		{
			ShowForce();
		}
	}

	public void TurnOnForce(bool isSelected)
	{
		_isSelected = isSelected;
		_isHided = false;
		
		if (_isSelected)
		{
			Selection.gameObject.SetActive(true);
			Over.color = new Color(1f, 1f, 1f, 1f);
		}
		else
		{
			Selection.gameObject.SetActive(false);
			Over.color = new Color(1f, 1f, 1f, 0f);
		}
		ShowForce();
	}

	public void UpdateState()
	{
		SetStateForce();
	}

	void UnhighlightForce()
	{
		Over.color = new Color(1f, 1f, 1f, 0f);
	}

	void Unhighlight()
	{
		// A selected entry keeps its full-alpha overlay, so pointer exit leaves it alone.
		if (_isSelected)
			return;

		GameObject gObj = Over.gameObject;
		LeanTween.cancel(gObj);
		float a = Over.color.a;
		// Duration scales with the remaining alpha so the fade speed stays constant: from alpha
		// 0.6 it takes 0.09 seconds.
		float t = 0.15f * a;
		LeanTween.value(gObj, a, 0f, t).setOnUpdate((float val) => {Over.color = new Color(1f, 1f, 1f, val);});
	}
	
	void Highlight()
	{
		if (_isSelected)
			return;
			
		GameObject gObj = Over.gameObject;
		LeanTween.cancel(gObj);
		float a = Over.color.a;
		// From alpha 0.6 the fade to full takes 0.06 seconds, the same rate as in Unhighlight.
		float t = 0.15f * (1f - a);
		LeanTween.value(gObj, a, 1f, t).setOnUpdate((float val) => { Over.color = new Color(1f, 1f, 1f, val); });
	}

	public void HideForce()
	{
		CursorUnselected.gameObject.SetActive(true);
		CursorSelected.gameObject.SetActive(false);
	}

	public void ShowForce()
	{
		CursorUnselected.gameObject.SetActive(false);
		CursorSelected.gameObject.SetActive(true);
	}

	void OnEnterSelector()
	{
		Highlight();
	}

	void OnExitSelector()
	{
		Unhighlight();
	}

	void OnClickSelector()
	{
        Transform parent = transform.parent;
        // Cascade = 1 targets the direct parent and Cascade = 3 the great-grandparent; values
        // below 2 never climb past the parent.
        for (int i = 1; i < Cascade; i++)
        {
            parent = parent.parent;
        }
        parent.SendMessage("CursorSelectorClicked", CursorName);
	}
}
