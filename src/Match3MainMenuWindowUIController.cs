/*
 * Drives the match-3 screen's UI: it reacts to item-collection and board events, animates
 * collected items flying to docks, and handles the cave-exit, menu, inventory and level-select
 * buttons. Awake subscribes the event handlers and OnDestroy removes them. The handlers read dock
 * objects that ReInit finds by child name, and ReInit runs from Start. Start either requests the
 * intro/outro window and starts music once that window reports it was shown, or starts music at
 * once. Flying icons are temporary objects created under this object's parent, moved with
 * LeanTween and removed by tween completion or destroy timers. The cave-exit and menu buttons
 * share the _allowExitCave flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Контроллер сцены с мэтчем
/// </summary>
public class Match3MainMenuWindowUIController : BaseUIController
{
	#region Constants
	//время анимации вылетания монетки и снижения монетки в доке
	public static float COLLECT_ANIMATION_TIME = 2;
	//минимальное расстояние между началом работы анимации и конечным положением полета монеты
	public static float MIN_ITEM_POSITION_TO_FLY = 70;
	#endregion

    /// <summary>
    /// Loaded in Start and read only by OnItemCollectedShowAnimaion; if that event arrives before
    /// Start, Instantiate gets a null prefab.
    /// </summary>
    private GameObject _sunburstPrefab;
    private GameObject _itemNamePrefab;
    /// <summary>
    /// Awake sets this to null and ReInit assigns it. Update's null check skips the cheat toggle
    /// until it is set.
    /// </summary>
    private GameObject _levelSelectButton = null;
    /// <summary>
    /// Made non-interactable when a cave exit is requested, and interactable again when
    /// OnChangeBoardUI reports a cave board.
    /// </summary>
    private CanvasGroup _caveExitButtonGroup;
    private GameObject _goldDock;
    private GameObject _btnInventory;
	private GameObject _obstacleContainer;
    private GameObject _bombDock;
    //позиция остановки для монетки.
    Vector3 _gold_stopPos;
    /// <summary>
    /// Starts true. CaveBackButtonOnClick clears it so that repeated exits are ignored, and
    /// OnChangeBoardUI sets it again on a cave board. ButtonMenuOnClick also checks it.
    /// </summary>
    private bool _allowExitCave = true;
    #region UI callbacks
    // Use this for initialization
    void Start () 
	{
        // Runs first so that the dock references and the level caption exist before any other step
        // uses them.
        ReInit();
        _sunburstPrefab = Resources.Load("Prefabs/Effects/Sunburst/SunburstMatch3", typeof(GameObject)) as GameObject;
        _itemNamePrefab = Resources.Load("Prefabs/Match3/Board/Effects/CollectingItemCaption", typeof(GameObject)) as GameObject;

        // IntroNeeded and OutroNeeded both open the same form; only the "parameter" value tells
        // the form which one to play.
        if (Singleton<GameManager>.Instance.Player.IntroOutroState == EIntroOutroState.IntroNeeded || Singleton<GameManager>.Instance.Player.IntroOutroState == EIntroOutroState.OutroNeeded)
        {
            EventData eventData = new EventData("OnOpenFormNeededEvent");
            eventData.Data["form"] = UIConsts.FORM_ID.INTRO_OUTRO_WINDOW;
            if (Singleton<GameManager>.Instance.Player.IntroOutroState == EIntroOutroState.IntroNeeded)
            {
                eventData.Data["parameter"] = "intro";
            }
            else
            {
                eventData.Data["parameter"] = "outro";
            }
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
            
            // Subscribed after the form is requested. The handler removes itself, so music starts
            // only once.
            EventManager.OnIntroOutroShowedEvent += OnIntroOutroShowed;
        }
        else
        {
            PlayAllSoundsAndMusic();
        }

        // Runs in both branches, whether or not an intro/outro is shown.
        Singleton<GameManager>.Instance.Settings.CheckCursorsTrophy();
    }

    private void OnIntroOutroShowed(EventData e)
    {
        // Unsubscribing before playing means a second OnIntroOutroShowed event cannot restart the
        // tracks.
        EventManager.OnIntroOutroShowedEvent -= OnIntroOutroShowed;
        PlayAllSoundsAndMusic();
    }

    private void PlayAllSoundsAndMusic()
    {
        MusicManager.PlayMatch3Tracks();
    }

    private void Update()
    {
        bool cheatsEnabled = MatchCheats.IsCheatEnabled;
        // Comparing with activeSelf first means SetActive is called only when the cheat flag
        // actually changes, not on every frame.
        if (_levelSelectButton != null && _levelSelectButton.activeSelf != cheatsEnabled)
        {
            _levelSelectButton.SetActive(cheatsEnabled);
        }
        // Called every frame, so played time keeps accumulating while this screen is alive.
        Singleton<GameManager>.Instance.Player.UpdateTimePlayed();
    }
    #region UI коллбэки

    /// <summary>
    /// Событие показывает анимацию сбора итема
    /// Ожидается, что e будет содержать xy позиции для монетки, количество и признак moveup
    /// </summary>
    void OnItemCollectedShowAnimaion(EventData e)
    {
        // The event must carry "x" and "y" boxed as float, "moveup" as bool, "count" as int and
        // "item" as ItemType; unboxing a value of any other type throws InvalidCastException.
        Vector3 item_pos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        bool moveUp = (bool)e.Data["moveup"];
        int item_count = (int)e.Data["count"];

        // Turns the incoming point into coordinates relative to this controller before using it as
        // the container's anchored position.
        item_pos = TransformPositionFromScreenToLocalUI(item_pos);

        GameData.ItemType itemType = (GameData.ItemType)e.Data["item"];
        string itemTypeName = GameData.GetStringFromInventoryItem(itemType);
        //создаем контейнер тут
        GameObject itemContainer = new GameObject();
        itemContainer.name = "FloatingIcon_" + itemTypeName;
        itemContainer.transform.SetParent(this.gameObject.transform.parent, false);

        RectTransform itemContainerRectTransform = itemContainer.AddComponent<RectTransform>();
        itemContainerRectTransform.pivot = new Vector2(0.5f, 0.5f);
        itemContainerRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        itemContainerRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        itemContainerRectTransform.sizeDelta = new Vector2(0f, 0f);
        itemContainerRectTransform.anchoredPosition = item_pos;
        itemContainerRectTransform.localScale = Vector3.one;
        // As the last sibling under the shared parent, the container is drawn above the other UI.
        itemContainer.transform.SetAsLastSibling();
        
        CanvasGroup itemGroup = itemContainer.AddComponent<CanvasGroup>();
        // Starts invisible and is faded to 1 over 0.5 s further down.
        itemGroup.alpha = 0;
        itemGroup.blocksRaycasts = false;

        // Timeline: the sunburst grows from 0 to 1 over 1 s, then from 1.5 s it fades and shrinks
        // over 0.5 s. It ends at 2 s, together with the container's COLLECT_ANIMATION_TIME move.
        GameObject sunburst = GameObject.Instantiate(_sunburstPrefab, Vector3.zero, Quaternion.identity);
        sunburst.transform.SetParent(itemContainer.transform, false);
        sunburst.transform.localScale = Vector3.zero;
        LeanTween.scale(sunburst, Vector3.one, 1.0f);
        LeanTween.value(sunburst, 1.0f, 0f, 0.5f).setDelay(1.5f).setOnUpdate((float val)=>
            {
                // Needs a CanvasGroup on the sunburst prefab root; the caption prefab needs one as
                // well.
                sunburst.GetComponent<CanvasGroup>().alpha = val;
            }
        );
        LeanTween.scale(sunburst, Vector3.zero, 0.5f).setDelay(1.5f);

        GameObject itemName = GameObject.Instantiate(_itemNamePrefab, Vector3.zero, Quaternion.identity);
        itemName.transform.SetParent(itemContainer.transform, false);
        string name = Localer.GetText(itemTypeName);
        // A count above 1 uses the "_plural" key with the number in front: a count of 3 gives "3 "
        // plus the plural text. A count of 1 or less shows the singular text with no number.
        if (item_count > 1)
        {
            name = Localer.GetText(itemTypeName + "_plural");
            name = string.Format("{0} {1}", item_count, name);
        }
        itemName.transform.Find("Text").GetComponent<Text>().text = name;
        LeanTween.value(itemName, 1.0f, 0f, 0.5f).setDelay(1.5f).setOnUpdate((float val) =>
        {
            itemName.GetComponent<CanvasGroup>().alpha = val;
        }
        );

        // addTreasureImage first parents the icon beside this object and starts a 5 s destroy
        // timer. Here the icon is moved into the container at its centre, so it leaves with the
        // container after 2 s.
        GameObject treasureImage = addTreasureImage(Vector3.zero, itemTypeName);
        treasureImage.transform.SetParent(itemContainer.transform, false);

        // Only the y value is used: an item at y 100 rises to y 170.
        Vector3 betweenPosition = item_pos + new Vector3(0, Match3MainMenuWindowUIController.MIN_ITEM_POSITION_TO_FLY, 0);

        LeanTween.value(itemContainer, 0, 1, 0.5f).setOnUpdate((float val) =>
        {
            itemGroup.alpha = val;
        }   
        );
        // Without moveUp, the tween goes to the current y, so the container stays in place. The
        // tween still exists so that setDestroyOnComplete removes it after COLLECT_ANIMATION_TIME.
        if (moveUp)
            LeanTween.moveLocalY(itemContainer, betweenPosition.y, COLLECT_ANIMATION_TIME).setDestroyOnComplete(true);
        else
            LeanTween.moveLocalY(itemContainer, (itemContainer.transform.localPosition).y, COLLECT_ANIMATION_TIME).setDestroyOnComplete(true);
    }

    /// <summary>
    /// Переводит позицию точки из системы Screen во вреемнную
    /// Нужно это цифры ожидаемые в игровом коде UI это Position тянутся из системы
    /// Screen.x Screen.y, в то время как UI ожидает отсчет в трансформах от его трансформа т.е base.transform.localPosition
    /// </summary>
    private Vector3 TransformPositionFromScreenToLocalUI(Vector3 startPos)
    {
        // Example: a point at (500, 300) with this transform at local (480, 270) becomes (20, 30).
        startPos -= base.transform.localPosition;
        return startPos;
    }

    private void OnInvenoryItemCollectedEvent(EventData e)
    {
        // The target is 50 left and 20 above the inventory button: a button at (400, -300) gives
        // (350, -280).
        Vector3 DesignerVelocityPreviewStartEvent = _btnInventory.transform.localPosition - new Vector3(50, -20, 0);
        // openBag stays true here, so the bag is told to expect an item.
        CollectItem(e, DesignerVelocityPreviewStartEvent);
    }

    /// <summary>
    /// Выбор типа итема и отработка события прилетания итема но уже с учетом
    /// того какой итем собран - разные коллекции и доки под их приемку
    /// </summary>
    private void OnObstacleItemCollectedEvent(EventData e)
    {
        string itemName = (string)e.Data["itemName"];
        ObstacleUnlockingItemsDock obstacleContainer = _obstacleContainer.GetComponent<ObstacleUnlockingItemsDock>();
        Vector3 dst_pos = Vector3.zero;
        // "Insta_bomb" flies to 45 units right of the bomb dock. Any other name flies to its slot
        // offset added to the obstacle dock's position, and GetSlotPosition must know that name.
        if (itemName == "Insta_bomb")
        {
            dst_pos = _bombDock.transform.localPosition;
            dst_pos.x += 45;
        }
            
        else
            dst_pos = _obstacleContainer.transform.localPosition + obstacleContainer.GetSlotPosition(itemName);
        // Obstacle items do not raise the bag event.
        CollectItem(e, dst_pos, false);

    }

    /// <summary>
    /// А ведь это фактически классический mediator паттерн.
    /// </summary>
    private void CollectItem(EventData e, Vector3 stopPos, bool openBag = true)
    {
        // Here x and y are used as the anchored position directly, without
        // TransformPositionFromScreenToLocalUI.
        Vector3 item_pos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        string itemName = (string)e.Data["itemName"];
        GameObject currentTreasureImage = addTreasureImage(item_pos, itemName);
        Image iconImage = currentTreasureImage.GetComponent<Image>();
        // After EFFECTS_FLY_OBSTACLE_DELAY_TIME, the icon moves from the event point to stopPos
        // with cubic ease-in-out over EFFECTS_FLY_OBSTACLE_TWEEN_TIME.
        LeanTween.value(currentTreasureImage, item_pos, stopPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).
        setEase(LeanTweenType.easeInOutCubic).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME).setOnUpdate((Vector3 val) =>
        {
            currentTreasureImage.GetComponent<RectTransform>().anchoredPosition3D = val;
        }, null);
        // The icon fades over 0.5 s; the fade's delay is the fly duration, counted from now.
        LeanTween.value(currentTreasureImage, 1, 0, 0.5f).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setOnUpdate((float val) =>
            {
                Color color = iconImage.color;
                color.a = val;
                iconImage.color = color;
            }
        );

        //анимация масштаба для итема прибывающего из мэтча
        float endScale = ObstacleUnlockingItemsDock.ITEMS_SCALE_IN_SLOT;
        // A bomb shrinks to nothing. The "NoScale" check comes afterwards, so it forces scale 1
        // even for a bomb.
        if (itemName == "Insta_bomb") 
        {
            endScale = 0;
        }
        if (e.Data.ContainsKey("NoScale"))
        {
            endScale = 1;
        }
        // The scale tween starts 0.1 s from now, with the same duration as the flight.
        LeanTween.scale(currentTreasureImage, new Vector3(endScale, endScale, endScale), UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setDelay(0.1f).setOnComplete(() =>
        {
            // Only the bomb icon is detached and destroyed 0.1 s after scaling ends. Other icons
            // are removed by the 5 s timer set in addTreasureImage.
            if (itemName == "Insta_bomb")
            {
                currentTreasureImage.transform.SetParent(null);
                Destroy(currentTreasureImage, 0.1f);
            }
        });

        if (openBag)
        {
            EventData eventData2 = new EventData("OnNeedAddItemToBagEvent");
            // Fly time plus the 0.5 s fade tells the bag listener when the icon's animation is
            // over.
            eventData2.Data["time"] = UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME + 0.5f;
            Singleton<GameManager>.Instance.EventManager.CallOnNeedAddItemToBagEvent(eventData2);
        }
    }

    /// <summary>
    /// Добавление картинки-иконки монетки для плавного полета анимации
    /// </summary>
    GameObject addTreasureImage(Vector3 pos, string itemName)
    {
        GameObject iconTreasure = new GameObject();
        iconTreasure.name = "_iconTreasure";
        CanvasGroup canvasGroup = iconTreasure.AddComponent<CanvasGroup>();
        canvasGroup.blocksRaycasts = false;
        // The parent is set before RectTransform is added. Adding RectTransform replaces the plain
        // Transform, and the parent is kept.
        iconTreasure.transform.SetParent(this.gameObject.transform.parent, false);

        RectTransform treasureRectTransform = iconTreasure.AddComponent<RectTransform>();
        Image imageComponent = iconTreasure.AddComponent<Image>();
        GameData.ItemType itemType = GameData.GetInventoryItemFromString(itemName);
        // The sprite lookup indexes the dictionary directly, so an item type with no entry throws
        // KeyNotFoundException.
        Sprite sprite = Singleton<GameManager>.Instance.ItemSprites[itemType];
        imageComponent.sprite = sprite;
        treasureRectTransform.anchoredPosition3D = new Vector3(0, 0, 0);
        treasureRectTransform.pivot = new Vector2(0.5f, 0.5f);
        treasureRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        treasureRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        treasureRectTransform.sizeDelta = new Vector2(0f, 0f);
        // This second assignment is the one that counts: the icon starts at pos relative to the
        // parent's centre anchor.
        treasureRectTransform.anchoredPosition3D = pos;
        // Called after sizeDelta was zeroed, so the final size is the sprite's native pixel size.
        imageComponent.SetNativeSize();
        imageComponent.transform.localScale = new Vector3(1f, 1f, 1f);

        // The timer runs regardless of any tweens, so every icon is gone 5 s after creation unless
        // something destroyed it earlier.
        Destroy(iconTreasure, 5);
        return iconTreasure;
    }

    public override void ReInit()
    {
        base.ReInit();
        // Each named child must exist. Find returns null for a missing child, and .gameObject on
        // null throws.
        _goldDock = transform.Find("ResourcesDock").gameObject;
        _gold_stopPos = _goldDock.transform.localPosition;
        _gold_stopPos.x -= 150;
        _gold_stopPos.y += 130;
        _caveExitButtonGroup = transform.Find("CaveBackButton").gameObject.GetComponent<CanvasGroup>();
        _btnInventory = transform.Find("ButtonInventory").gameObject;
        _obstacleContainer = transform.Find("ObstacleUnlockingItemsDock").gameObject;
        _bombDock = transform.Find("BombPowerUpDock").gameObject;

        GameObject levelNameFlag = HelperFunctions.GetChildGameObject(gameObject, "LevelNameFlag");
        GameObject levelNameObject = HelperFunctions.GetChildGameObject(levelNameFlag, "Text");
        Text levelNameText = levelNameObject.GetComponent<Text>();
        // Shows the localized "level" word followed by the global level number, e.g. the word plus
        // " 12".
        levelNameText.text = string.Format("{0} {1}", Localer.GetText("level"), Singleton<GameManager>.Instance.Player.CurrentLevelNumberGlobal);

        // Each ReInit call creates one more CursorController child.
        GameObject cursorControllerObj = new GameObject();
        cursorControllerObj.name = typeof(CursorController).Name;
        cursorControllerObj.AddComponent<CursorController>();
        cursorControllerObj.transform.SetParent(this.gameObject.transform, false);

        // The start-of-level animation is put last among the siblings so it draws above the rest
        // of this window.
        GameObject startAnim = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/UI/match_3_main_menu/StartLevelAnim", gameObject, true);
        startAnim.transform.SetAsLastSibling();
        startAnim.transform.localScale = Vector3.one;

        _levelSelectButton = HelperFunctions.GetChildGameObject(gameObject, "ButtonSelectLevel");
        // Hidden here; Update shows it only while cheats are enabled.
        _levelSelectButton.SetActive(false);
    }

    // мэтч отдает событие какая доска будет активна
    private void OnChangeBoardUI(EventData e)
    {
        // Only a cave board re-enables the exit button and the flag; other board types leave both
        // as they are.
        if (Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BoardType == BoardType.Cave)
        {
            _caveExitButtonGroup.interactable = true;
            _allowExitCave = true;
        }
    }

    private void CaveBackButtonOnClick()
    {
        // Ignores clicks while an exit is pending or the cave is already completed. CaveData is
        // dereferenced here, so a cave board must be active.
        if (!_allowExitCave || Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.CaveData.Completed)
        {
            return;
        }
        // Both guards are cleared before the event is raised, so repeat clicks do nothing until
        // OnChangeBoardUI reports a cave board again.
        _allowExitCave = false;
        _caveExitButtonGroup.interactable = false;
        EventData eventData = new EventData("OnCaveExitEvent");
        eventData.Data["ExitCave"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnCaveExitEvent(eventData);
    }
    #endregion

    #region Hook on events
    protected override void Awake()
    {
        base.Awake();
        EventManager.OnInvenoryItemCollectedEvent += OnInvenoryItemCollectedEvent;
        EventManager.OnItemCollectedShowAnimaion += OnItemCollectedShowAnimaion;
        EventManager.OnObstacleItemCollectedEvent += OnObstacleItemCollectedEvent;
        EventManager.OnChangeBoardUIEvent += OnChangeBoardUI;
        // A BattleMainMenuUIController is attached to this same object whenever this controller
        // wakes.
        gameObject.AddComponent<BattleMainMenuUIController>();
        _levelSelectButton = null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stopping a coroutine by its string name only affects coroutines started through the
        // string overload of StartCoroutine.
        StopCoroutine("PlayWindSoundCoroutine");
        EventManager.OnInvenoryItemCollectedEvent -= OnInvenoryItemCollectedEvent;
        EventManager.OnItemCollectedShowAnimaion -= OnItemCollectedShowAnimaion;
        EventManager.OnObstacleItemCollectedEvent -= OnObstacleItemCollectedEvent;
        EventManager.OnChangeBoardUIEvent -= OnChangeBoardUI;
    }
    #endregion
    #endregion

    protected override void OnDeactivate()
    {
        // OnDeactivate and OnActivate require a child named "ScoreDock" with a ScoreDock
        // component.
        transform.Find("ScoreDock").GetComponent<ScoreDock>().DeactivateTriggers();
    }

    protected override void OnActivate()
    {
        transform.Find("ScoreDock").GetComponent<ScoreDock>().ActivateTriggers();
    }
    
    Vector3 localToFixed(Vector3 pos)
    {
        // The result has its origin at the centre of the design resolution, with y pointing up.
        // With a width of 1000 and a height of 800, (600, 100) becomes (100, 300).
        pos.x = (UIConsts.DESIGN_RESOLUTION.x / 2f - pos.x) * -1f;
        pos.y = (UIConsts.DESIGN_RESOLUTION.y / 2f - pos.y);
        return pos;
    }

    public void DisableMenu()
    {
        // Sends "Disable" to every component on this object and its children, then turns off the
        // score triggers.
        BroadcastMessage("Disable");
        OnDeactivate();
    }

    public void EnableMenu()
    {
        BroadcastMessage("Enable");
        OnActivate();
    }

    public IEnumerator PlayWindSoundCoroutine()
    {
        // The clip length is read once. The loop replays "Wind" each time that many seconds pass,
        // until the coroutine is stopped or the object is destroyed.
        float time = MusicManager.GetSoundLength("Wind");
        while (true)
        {
            MusicManager.playSound("Wind");
            yield return new WaitForSeconds(time);
        }
    }

    public override void Show()
    {
        // Show and Hide only move the window between two fixed positions; the object stays active.
        this.gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
    }

    public override void Hide()
    {
        this.gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
    }

    public void ButtonInventoryOnClick()
    {
        Singleton<GameManager>.Instance.GameFlow.ShowFormFromID(UIConsts.FORM_ID.INVENTORY);
    }

    public void ButtonMenuOnClick()
    {
        // On cave boards the options form is blocked under the same conditions as the cave exit;
        // other boards open it directly.
        if (Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.CaveData != null)
        {
            if (!_allowExitCave || Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.CaveData.Completed)
            {
                return;
            }
        }
        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.OPTIONS_WINDOW;
        eventData.Data["scene"] = "match3";
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }

    public void ButtonSelectLevelOnClick()
    {
        //меняем всегда сцену вручную
        Singleton<GameManager>.Instance.Settings.Save(false);
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST);
    }
}
