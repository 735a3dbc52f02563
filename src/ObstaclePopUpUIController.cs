/*
 * Shows a pop-up beside an obstacle naming the item needed to clear it, and raises an item-used
 * event when the player confirms. Show and hide requests arrive through EventManager events
 * subscribed in Awake. The show handler stores the obstacle id, looks up its item in the current
 * board data and builds or reuses an icon and a label. The OK button is dimmed and disabled when
 * the player holds none of that item. Pointer enter and exit triggers set the static IsOver flag,
 * which Show and Hide reset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;

public class ObstaclePopUpUIController : BasePopUpController {
    /// <summary>
    /// Static, so every instance shares it and it can be read without a reference. It is true only
    /// while the pointer is over the pop-up.
    /// </summary>
    public static bool IsOver;
    private int _obstacleId;
    private string _itemName;
    private GameData.ItemType _itemType;
    private GameObject _iconItem;
    private GameObject _labelItem;
    private GameObject _buttonOk;
    private EventTrigger _eventTrigger;

    /// <summary>
    /// Offsets from the pop-up centre: the icon sits 100 units left, the label 50 right and 30 up.
    /// </summary>
    private Vector3 _iconItemPos  = new Vector3(-100, 0, 0);
    private Vector3 _iconLabelPos = new Vector3( 50, 30, 0);
    
    private void Start() {
        ClickOutside = true;
        MouseOutside = false;
        ReInit();
        gameObject.SetActive(false);
        // Runs after deactivation; each call to InitTriggers appends another enter and exit pair
        // to the trigger list.
        InitTriggers();
        IsOver = false;
    }
    
    private void Update() {
        UpdateInput();
    }

    public void ButtonOkOnClick() {
		Hide();
        
        EventData data = new EventData("OnObstacleItemUsedEvent");
        data.Data["itemName"] = _itemName;
        data.Data["obstacleId"] = _obstacleId;
        // Marks the use as coming from this pop-up, with the item and obstacle id that Show
        // recorded.
        data.Data["handled_by_obstacle"] = true;
        
        Singleton<GameManager>.Instance.EventManager.CallOnObstacleItemUsedEvent(data);
    }

    public override void Show (Vector3 pos)
    {
        IsOver = false;
        gameObject.SetActive (true);
        // _obstacleId must already be set, as OnShowObstaclePopupEvent does; after ReInit it is
        // -1.
        _itemName = Singleton<GameManager>.Instance.Player.MatchBoardData.ObstaclesData[_obstacleId].Item;
        addIconImage(_iconItemPos);
        addIconLabel(_iconLabelPos);

        Image icon = _iconItem.GetComponent<Image>();
        Text label = HelperFunctions.GetChildGameObject(_buttonOk, "Label").GetComponent<Text>();
        Color iconColor  = icon.color;
        Color labelColor = label.color;

        _itemType = GameData.GetInventoryItemFromString(_itemName);
        
        // A count of zero gives half alpha on the icon and label and a non-interactable button.
        // Any positive count restores full alpha and interaction.
        if (Singleton<GameManager>.Instance.Player.GetObstcleItemsCount(_itemType) > 0)
        {
            iconColor.a = 1;
            labelColor.a = 1;
            _buttonOk.GetComponent<Button>().interactable = true;
        }
        else
        {
            iconColor.a = 0.5f;
            labelColor.a = 0.5f;
            _buttonOk.GetComponent<Button>().interactable = false;
        }

        icon.color = iconColor;
        label.color = labelColor;
        
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = pos;        
    }
    
    private void addIconLabel(Vector3 pos) {
        RectTransform rectTr;
        Text componentText;

        // The label object is created on the first Show and reused after that; only its layout and
        // text are refreshed.
        if (_labelItem == null) {
            _labelItem = new GameObject();
            _labelItem.name = "labrlItem";
            _labelItem.transform.parent = gameObject.transform;
            
            rectTr = _labelItem.AddComponent<RectTransform>();
            componentText = _labelItem.AddComponent<Text>();
            componentText.font = (Font)Resources.Load("Fonts/MinionPro-Bold");
            componentText.fontSize = 26;
            componentText.alignment = TextAnchor.MiddleCenter;
            componentText.color = UIConsts.MATCH_POPUP_TEXT_COLOR;
        }
        else {
            rectTr = _labelItem.GetComponent<RectTransform>();
            componentText = _labelItem.GetComponent<Text>();
        }
        
        rectTr.pivot = new Vector2(0.5f,0.5f);
        rectTr.anchorMin = new Vector2(0.5f,0.5f);
        rectTr.anchorMax = new Vector2(0.5f,0.5f);
        // A fixed 200 by 70 box anchored at the pop-up centre.
        rectTr.sizeDelta = new Vector2(200,70);
        rectTr.anchoredPosition3D = pos;
        // The localized prefix is followed directly by the localized item name, with no separator
        // added.
        componentText.text = Localer.GetText("ObstaclePopupRequiresText") + Localer.GetText(_itemName);
        componentText.transform.localScale = new Vector3(1,1,1);
    }

    private void addIconImage(Vector3 pos) {
        RectTransform rectTr;
        Image comp;
        
        if (_iconItem == null) {
            _iconItem = new GameObject();
            _iconItem.name = "iconItem";
            _iconItem.transform.parent = gameObject.transform;
            rectTr = _iconItem.AddComponent<RectTransform>();
            comp = _iconItem.AddComponent<Image>();
        }
        else {
            rectTr = _iconItem.GetComponent<RectTransform>();
            comp = _iconItem.GetComponent<Image>();
        }
        
        Sprite iconItem = null; 
        GameData.ItemType itemType = GameData.GetInventoryItemFromString(_itemName);
        // The sprite comes from GameManager's per-type table, keyed by the type parsed from the
        // item name.
        iconItem = Singleton<GameManager>.Instance.ItemSprites[itemType];
        
        rectTr.anchoredPosition3D = new Vector3(0,0,0);
        rectTr.pivot = new Vector2(0.5f,0.5f);
        rectTr.anchorMin = new Vector2(0.5f,0.5f);
        rectTr.anchorMax = new Vector2(0.5f,0.5f);
        rectTr.anchoredPosition3D = pos;
        comp.sprite = iconItem;
        // SetNativeSize sizes the icon to its sprite, so icons of different sizes keep their own
        // dimensions.
        comp.SetNativeSize();
        comp.transform.localScale = new Vector3(1,1,1);
    }
    
    public override void Hide() {
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
        gameObject.SetActive (false);
        IsOver = false;
    }
    
    private void OnShowObstaclePopupEvent(EventData e) {
        // Show requests are ignored while this tutorial state value is non-zero.
        if (BombPowerUpDock._tutor_8_state != 0)
            return;
        
        _obstacleId = (int)e.Data["obstacleId"];
        // The event coordinates must be boxed floats; UiCorrect adjusts them before positioning.
        Vector3 pos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        pos = UiCorrect(pos);
        Show(pos);
    }
    
    private void OnHideObstaclePopupEvent(EventData e) {
        Hide();
    }
    
    public override void ReInit() {
        FonGameObject = HelperFunctions.GetChildGameObject(gameObject, "ObstaclePopUpFon");
        // The root RectTransform takes the background's size before base.ReInit runs.
        GetComponent<RectTransform>().sizeDelta = FonGameObject.GetComponent<RectTransform>().sizeDelta;
        base.ReInit();
        // -1 means no obstacle is selected until the next show event. The button stays
        // non-interactable until Show checks the item count.
        _obstacleId = -1;
        _buttonOk = HelperFunctions.GetChildGameObject(gameObject, "ButtonOk");
        _buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ObstaclePopupUseButton");
        _buttonOk.GetComponent<Button>().interactable = false;
    }
    
    private void Awake() {
        EventManager.OnShowObstaclePopupEvent 		+= OnShowObstaclePopupEvent;
        EventManager.OnHideObstaclePopupEvent 		+= OnHideObstaclePopupEvent;
    }
    
    private void OnDestroy() {
        EventManager.OnShowObstaclePopupEvent 		-= OnShowObstaclePopupEvent;
        EventManager.OnHideObstaclePopupEvent 		-= OnHideObstaclePopupEvent;
    }
    
    private Vector3 LocalToFixed(Vector3 pos) {
        pos.x = (UIConsts.DESIGN_RESOLUTION.x / 2 - pos.x) * -1.0f;
        pos.y = +UIConsts.DESIGN_RESOLUTION.y / 2 - pos.y;
        return pos;
    }
    
    private void AddEventTrigger(UnityEngine.Events.UnityAction action, EventTriggerType triggerType) {
        EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
        // Wraps a parameterless action so the pointer event data is discarded.
        trigger.AddListener((eventData) => action());
        
        EventTrigger.Entry entry = new EventTrigger.Entry {
            callback = trigger,
            eventID = triggerType
        };
        _eventTrigger.triggers.Add(entry);
    }
    
    protected virtual void OnPointerEnter() {
        IsOver = true;
    }

    protected virtual void OnPointerExit() {
        IsOver = false;
    }
    
    public void InitTriggers() {
        // Reuses the EventTrigger already cached in _eventTrigger; otherwise adds one to this
        // object.
        if (!_eventTrigger) {
            _eventTrigger = gameObject.AddComponent<EventTrigger>();
        }

        if (_eventTrigger.triggers == null) {
            _eventTrigger.triggers = new List<EventTrigger.Entry>();
        }

        AddEventTrigger(OnPointerEnter, EventTriggerType.PointerEnter);
        AddEventTrigger(OnPointerExit, EventTriggerType.PointerExit);
    }
}
