/*
 * Forms one touch point of the tracing board. At Start it adds pointer enter and exit handlers
 * that forward itself via SendMessage to its grandparent, and InitKnot places it from level data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class SpellcastingKnot : MonoBehaviour {
    public const float KNOT_RADIUS = 40f;
    public GameObject Obj;
    public Image AImage;
    public int Id;
    public bool Checked;
    /// <summary>
    /// Created at Start and holds the enter and exit entries.
    /// </summary>
    protected EventTrigger _eventTrigger;

    void Start() {
        InitTriggers();
    }

    public void InitKnot(SpellcastingKnotData kData) {
        Id = kData.Id;
        name = Id.ToString();
        // Runtime knots start with an invisible image; the editor variant below keeps the image
        // colour.
        AImage.color = new Color(1f, 1f, 1f, 0f);
        transform.localPosition = kData.Pos;
        transform.localScale = new Vector3(kData.Scale, kData.Scale, 1f);
    }

    public void InitKnotInEditor(SpellcastingKnotData kData) {
        Id = kData.Id;
        name = Id.ToString();
        transform.localPosition = kData.Pos;
        transform.localScale = new Vector3(kData.Scale, kData.Scale, 1f);
    }

    public void InitTriggers() {
        // Falls back to an existing EventTrigger if the add returns nothing.
        _eventTrigger = gameObject.AddComponent<EventTrigger>();
        if (!_eventTrigger)
            _eventTrigger = transform.GetComponent<EventTrigger>();
        if (_eventTrigger.triggers == null)
            _eventTrigger.triggers = new List<EventTrigger.Entry>();

        AddEventTrigger(OnEnterSelector, EventTriggerType.PointerEnter);
        AddEventTrigger(OnExitSelector, EventTriggerType.PointerExit);
    }

    void OnEnterSelector(BaseEventData beventData) {
        if (!this.enabled)
            return;
        // The grandparent must be the board object that handles OnKnotEnter; a disabled knot sends
        // nothing.
        transform.parent.parent.SendMessage("OnKnotEnter", this);
    }

    void OnExitSelector(BaseEventData beventData) {
        if (!this.enabled)
            return;
        transform.parent.parent.SendMessage("OnKnotExit", this);
    }

    void AddEventTrigger(UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType triggerType) {
        var trigger = new EventTrigger.TriggerEvent();
        // The listener wraps the action so one trigger entry exists per event type.
        trigger.AddListener((eventData) => action.Invoke(eventData));
        var eventTrigger = new EventTrigger.Entry { callback = trigger, eventID = triggerType };
        _eventTrigger.triggers.Add(eventTrigger);
    }


}
