/*
 * Drives one bomb power-up slot on the match-3 dock. It maps the player's bomb count and unlock
 * state onto five child objects: the empty slot, the button, the counter, the add button and the
 * lock. Handlers hooked in Awake and removed in OnDestroy react to game events, and taps send
 * click, buy-window and meter events back through the shared event manager. Which path a tap takes
 * depends on shared state: the static tutorial-8 state, the armed power-up in _selectedPowerup and
 * the _arrowsNotVisible toggle. The arrows are built 0.1 s after Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BombPowerUpDock : MonoBehaviour
{    
    /// <summary>
    /// Spawned as the floating "+" over the button when a power-up is added from the meter. It is
    /// parented to the button and destroyed after 1.1 s.
    /// </summary>
    public GameObject PlusPowerUpPrefab;
    
    /// <summary>
    /// These children are found by name in Start. Together they show one of three layouts: active
    /// (bombs left), non-active (unlocked but none left) or locked.
    /// </summary>
    private GameObject _PowerUpBombEmpty;
    private GameObject _PowerUpBomb;
    private GameObject _PowerUpBombCounter;
    private Text _PowerUpBombCounterLabelCount;
    private GameObject _PowerUpBombAdd;
    private GameObject _PowerUpBombLock;

    /// <summary>
    /// Loaded from Resources in Start and spawned at the button only when a slot in state 0 is
    /// unlocked with the animation.
    /// </summary>
    private GameObject _unlockEffectPrefab;
    private GameObject _unlockEffectPrefab2;

    /// <summary>
    /// None when nothing is armed. It holds the type while a power-up that needs a target tap waits
    /// on the field, and UnSelectPowerup clears it.
    /// </summary>
    private GameData.PowerUpType _selectedPowerup;
    /// <summary>
    /// True while the free-power-up arrows are hidden, and flipped only by ShowHideArrows. While
    /// false, tapping the button adds a power-up from the meter instead of using one.
    /// </summary>
    private bool _arrowsNotVisible;
    /// <summary>
    /// Static, so Awake resets it for each new dock. Once it reaches 2, OnPowerUpDropedOnFieldEvent
    /// ignores drops.
    /// </summary>
    public static int _tutor_8_state; // 0 -> there is not a sense for tutorial, 1 -> tutor started, 2 -> tutor finished. 

    /// <summary>
    /// Start fills only the Bomb key. Handlers that index it directly assume a type that is
    /// present, while OnPowerUpUsedEvent checks ContainsKey first.
    /// </summary>
    private Dictionary<GameData.PowerUpType, Button> _buttonsByType;
    /// <summary>
    /// One arrow per registered button whose player state is not negative. It is null until the
    /// delayed CreateArrows runs.
    /// </summary>
    private List<CanvasGroup> _arrows;
    /// <summary>
    /// A single arrow shared by tutorials 8 and 35, placed at a different local position by each.
    /// </summary>
    private CanvasGroup _arrowForTutors_8_35;


    private void Start()
    {
        _selectedPowerup = GameData.PowerUpType.None;
        _arrowsNotVisible = true;

        _buttonsByType = new Dictionary<GameData.PowerUpType, Button>();

        _PowerUpBombEmpty = HelperFunctions.GetChildGameObject(gameObject, "PowerUpBombEmpty");

        _PowerUpBomb = HelperFunctions.GetChildGameObject(gameObject, "PowerUpBomb");
        _buttonsByType[GameData.PowerUpType.Bomb] = _PowerUpBomb.GetComponent<Button>();
        
        _PowerUpBombCounter = HelperFunctions.GetChildGameObject(gameObject, "PowerUpBombCounter");
        _PowerUpBombCounterLabelCount = HelperFunctions.GetChildGameObject(_PowerUpBombCounter, "LabelCount").GetComponent<Text>();

        _PowerUpBombAdd = HelperFunctions.GetChildGameObject(gameObject, "PowerUpBombAdd");

        _PowerUpBombLock = HelperFunctions.GetChildGameObject(gameObject, "PowerUpBombLock");
             
        _unlockEffectPrefab = Resources.Load<GameObject>("Prefabs/Match3/Board/Effects/Bonus_unlock_particle"); //LoadPrefab
        _unlockEffectPrefab2 = Resources.Load<GameObject>("Prefabs/Match3/Board/Effects/PowerUpSlotOpen_particle"); //LoadPrefab

        // Every child is hidden first, so the state setters called next start from a known layout.
        Reset();

        // Called without an event, so couldUnlock is false and a slot in state 0 just shows as
        // locked on first display.
        OnPowerUpChangedEvent();

        // Runs 0.1 s later. Until then both arrow fields are null, and HideArrowForTutor_8_35
        // returns early in that case.
        Invoke("CreateArrows", 0.1f);
    }

    private void Reset()
    {
        // CheckPowerUpBtnState parses this label with int.Parse, so it must hold an integer
        // string. OnPowerUpChangedEvent overwrites it right after Reset.
        _PowerUpBombCounterLabelCount.text = "-1";

        _PowerUpBombEmpty.SetActive(false);
        _PowerUpBomb.SetActive(false);
        _PowerUpBombCounter.SetActive(false);
        _PowerUpBombAdd.SetActive(false);
        _PowerUpBombLock.SetActive(false);

    }

    /// <summary>
    /// Active layout: button and counter are shown, the button's popup trigger is turned off and
    /// any popup opened from the empty slot is force-hidden.
    /// </summary>
    private void SetActivePowerUpButton(GameObject empty, GameObject btn, GameObject counter, GameObject addBtn, GameObject locker)
    {
        empty.SetActive(false);
        btn.SetActive(true);
        counter.SetActive(true);
        addBtn.SetActive(false);
        locker.SetActive(false);

        btn.GetComponent<PopupTrigger>().enabled = false;
        PopupTrigger emptyPopupTrigger = empty.GetComponent<PopupTrigger>();
        if (emptyPopupTrigger)
        {
            emptyPopupTrigger.enabled = false;
            if (emptyPopupTrigger.GetPopupScript())
            {
                emptyPopupTrigger.GetPopupScript().HidePopupForce();
            }
        }
    }

    /// <summary>
    /// Non-active layout: the empty slot and an interactable add button are shown, and any popup
    /// opened from the button is force-hidden. The empty slot's trigger is only disabled, not
    /// hidden.
    /// </summary>
    private void SetNonActivePowerUpButton(GameObject empty, GameObject btn, GameObject counter, GameObject addBtn, GameObject locker)
    {
        empty.SetActive(true);
        btn.SetActive(false);
        counter.SetActive(false);
        addBtn.SetActive(true);
        addBtn.GetComponent<Button>().interactable = true;
        locker.SetActive(false);

        PopupTrigger btnPopupTrigger = btn.GetComponent<PopupTrigger>();
        if (btnPopupTrigger)
        {
            btnPopupTrigger.enabled = false;
            if (btnPopupTrigger.GetPopupScript())
            {
                btnPopupTrigger.GetPopupScript().HidePopupForce();
            }
        }

        PopupTrigger emptyPopupTrigger = empty.GetComponent<PopupTrigger>();
        if (emptyPopupTrigger)
        {
            emptyPopupTrigger.enabled = false;
        }
    }

    /// <summary>
    /// Locked layout: the empty slot shows under the lock with no add button. Popups opened from
    /// either the button or the empty slot are force-hidden.
    /// </summary>
    private void SetLockedPowerUpButton(GameObject empty, GameObject btn, GameObject counter, GameObject addBtn, GameObject locker)
    {
        empty.SetActive(true);
        btn.SetActive(false);
        counter.SetActive(false);
        addBtn.SetActive(false);
        locker.SetActive(true);

        PopupTrigger btnPopupTrigger = btn.GetComponent<PopupTrigger>();
        if (btnPopupTrigger)
        {
            btnPopupTrigger.enabled = false;
            if (btnPopupTrigger.GetPopupScript())
            {
                btnPopupTrigger.GetPopupScript().HidePopupForce();
            }
        }

        PopupTrigger emptyPopupTrigger = empty.GetComponent<PopupTrigger>();
        if (emptyPopupTrigger)
        {
            emptyPopupTrigger.enabled = false;
            if (emptyPopupTrigger.GetPopupScript())
            {
                emptyPopupTrigger.GetPopupScript().HidePopupForce();
            }
        }
    }

    /// <summary>
    /// Reads the unlock state from the user settings. Above 0 means unlocked, and the counter label
    /// then picks active or non-active. -1, or 0 without couldUnlock, means locked. 0 with
    /// couldUnlock plays the unlock sequence. Other negative values match no branch and leave the
    /// layout as it is.
    /// </summary>
    private void CheckPowerUpBtnState(GameData.PowerUpType type, Text counterText, GameObject empty, GameObject btn, GameObject counter, GameObject addBtn, GameObject locker, bool couldUnlock = false)
    {
        int state = Singleton<GameManager>.Instance.Settings.User.PowerUpsState[type];

        if (state > 0)
        {
            // The label was just set from the player's bomb counter, so a count of 0 gives the
            // non-active layout and 3 gives the active one.
            if (int.Parse(counterText.text) > 0)
            {
                SetActivePowerUpButton(empty, btn, counter, addBtn, locker);
            }
            else
            {
                SetNonActivePowerUpButton(empty, btn, counter, addBtn, locker);
            }
        }
        else
        {
            if (state == -1 || (state == 0 && !couldUnlock))
            {
                SetLockedPowerUpButton(empty, btn, counter, addBtn, locker);
            }
            else
            {
                if (state == 0 && couldUnlock)
                {
                    // create effect
                    GameObject effect = Instantiate(_unlockEffectPrefab, btn.transform.position, Quaternion.identity);
                    effect.transform.SetParent(transform);

                    // After the lock fades out over 0.1 s, the state is written as 1 and the
                    // refresh reruns with a null event. On that second pass state > 0, so the
                    // unlock cannot play twice.
                    LeanTween.alpha(locker, 0.0f, 0.1f).setOnComplete(() =>
                    {
                        Singleton<GameManager>.Instance.Settings.User.PowerUpsState[type] = 1;
                        OnPowerUpChangedEvent(null);
                    });

                    // Both effects are parented to the dock and remove themselves after 3 s and 5
                    // s, outliving the 0.1 s fade.
                    Destroy(effect, 3.0f);

                    MusicManager.playSound("new_power-up_unlock");

                    // create effect
                    GameObject effect2 = Instantiate(_unlockEffectPrefab2, btn.transform.position, Quaternion.identity);
                    effect2.transform.SetParent(transform);
                    Destroy(effect2, 5.0f);
                }
            }
        }

    }

    private void OnPowerUpChangedEvent(EventData e = null)
    {
        // The unlock animation is allowed only when the event carries the ShowUnlockAnim key.
        bool couldUnlock = e != null && e.Data.ContainsKey("ShowUnlockAnim");

        _PowerUpBombCounterLabelCount.text = Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Bomb].ToString();
        if (Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Bomb] > 0)
        {
            // Re-rolled on every refresh while the player has bombs. The integer Random.Range
            // excludes its upper bound, so the result is 1, 2 or 3.
            Singleton<GameManager>.Instance.Player.ChestsToPuttingInstaBomb = UnityEngine.Random.Range(1, 4);
        }
        
        CheckPowerUpBtnState(GameData.PowerUpType.Bomb, _PowerUpBombCounterLabelCount, _PowerUpBombEmpty, _PowerUpBomb, _PowerUpBombCounter, _PowerUpBombAdd, _PowerUpBombLock, couldUnlock);
    }

    public void PowerUpBombAddOnClick()
    {
        // Closes tutorial 35 and its arrow before requesting the bomb buy window.
        Singleton<GameManager>.Instance.HideTutorial("35");
        HideArrowForTutor_8_35();
        OpenPowerupBuyWindow(GameData.PowerUpType.Bomb);
    }

    public void PowerUpBombEmptyOnClick()
    {
    }

    public void PowerUpBombOnClick()
    {
        // If tutorial 8 is running, CheckBombPowerupTutorial ends it and hides the arrow itself.
        // Otherwise the arrow is hidden here, and the click coroutine runs in both cases.
        bool _isGoing = CheckBombPowerupTutorial();

        if (!_isGoing)
        {
            HideArrowForTutor_8_35();
        }
        StartCoroutine(OnAvailablePowerupButtonClicked(GameData.PowerUpType.Bomb));
    }

    public void PowerUpBombOnDragged()
    {
        // A drag goes through SendClickedPowerupEvent, which sends the click event at once without
        // the 0.1 s wait and without setting _selectedPowerup.
        CheckBombPowerupTutorial();
        OnAvailablePowerupButtonDragged(GameData.PowerUpType.Bomb);
    }

    /// <summary>
    /// Acts only in state 1. It moves the state to 2, hides tutorial 8 and its arrow, disables the
    /// main menu and raises Tutor8HintEvent, then returns true. Any other state returns false with
    /// no effect.
    /// </summary>
    private bool CheckBombPowerupTutorial()
    {
        if (_tutor_8_state == 1) // hit tutor 8 to power up
        {
            _tutor_8_state = 2;
            Singleton<GameManager>.Instance.HideTutorial("8");
            HideArrowForTutor_8_35();
            GameObject go = Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MATCH3_MAIN_MENU);
            Match3MainMenuWindowUIController mainMenutWindow = go.GetComponent<Match3MainMenuWindowUIController>();
            mainMenutWindow.DisableMenu();
            EventData ed = new EventData("Tutor8HintEvent");
            Singleton<GameManager>.Instance.EventManager.CallTutor8HintEvent(ed);

            return true;
        }

        return false;
    }
    

    /// <summary>
    /// Makes the button non-interactable for timeDelay seconds, then interactable again.
    /// </summary>
    IEnumerator DisableEnableButton(Button btn, float timeDelay)
    {
        btn.interactable = false;
        yield return new WaitForSeconds(timeDelay);
        btn.interactable = true;
    }

    private void OnEmptyPowerupButtonClicked(GameData.PowerUpType type)
    {
        // Only while the arrows are shown and the blue potion meter has reached its maximum does
        // tapping the empty slot add a power-up from the meter.
        if (!_arrowsNotVisible)
        {
            if (Singleton<GameManager>.Instance.Player.BluePotionsMeter >= PowerupMetter.MAX_FILLER_VALUE)
            {
                AddPowerupFromMeter(type);
            }
        }        
    }

    private void AddPowerupFromMeter(GameData.PowerUpType type)
    {
        // Toggles the arrows, which hides them here because every caller only reaches this while
        // they are visible.
        ShowHideArrows();

        Button btn = _buttonsByType[type];
        RectTransform btnRect = btn.GetComponent<RectTransform>();
        RectTransform dock = gameObject.GetComponent<RectTransform>();

        EventData ed = new EventData("OnAddPowerUpFromMeterEvent");
        ed.Data["type"] = (int)type;
        // The event position is the button's anchored position plus the dock's. For example, a
        // button at (40, 0) in a dock at (0, -300) gives x 40 and y -300.
        ed.Data["x"] = btnRect.anchoredPosition3D.x + dock.anchoredPosition3D.x;
        ed.Data["y"] = btnRect.anchoredPosition3D.y + dock.anchoredPosition3D.y;
        Singleton<GameManager>.Instance.EventManager.CallOnAddPowerUpFromMeterEvent(ed);

        GameObject plusBomb = Instantiate(PlusPowerUpPrefab, btn.transform.position, btn.transform.rotation);
        plusBomb.transform.SetParent(btn.transform, false);
        GameObject textPlusBomb = plusBomb.transform.Find("Text").gameObject;

        Vector3 plusBombPos = PowerupBuyWindowUIController.BUY_POWERUP_EFFECT_DISTANCE;
        if (type == GameData.PowerUpType.Bomb)
        {
            // Bombs rise half the shared vertical distance, so a y of 100 would become 50.
            plusBombPos.y /= 2.0f;
        }

        // The "+" rises over 1 s. Its text fades in over 0.2 s, then fades out from 0.75 s to 0.95
        // s, just before the object is destroyed at 1.1 s.
        LeanTween.moveLocal(plusBomb, plusBombPos, 1.0f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.textAlpha(textPlusBomb.GetComponent<RectTransform>(), 1f, 0.2f);
        LeanTween.textAlpha(textPlusBomb.GetComponent<RectTransform>(), 0f, 0.2f).setDelay(0.75f);

        Destroy(plusBomb, 1.1f);
    }

    private void SendClickedPowerupEvent(GameData.PowerUpType type)
    {
        if (!_arrowsNotVisible)
        {
            AddPowerupFromMeter(type);
        }
        else
        {
            // For power-ups that need a target tap (RunWithoutClick false), and always for
            // Morningstar, the button is disabled until a drop or use event turns it back on.
            if (!Singleton<GameManager>.Instance.GameData.XMLPowerUpData[type].RunWithoutClick || type == GameData.PowerUpType.Morningstar)
            {
                Button btn = _buttonsByType[type];
                btn.interactable = false;
            }

            EventData ed = new EventData("OnPowerUpClickedEvent");
            ed.Data["type"] = (int)type;
            Singleton<GameManager>.Instance.EventManager.CallOnPowerUpClickedEvent(ed);
        }
    }

    /// <summary>
    /// Also scheduled 0.2 s after a drop. A click on a different type cancels that pending call so
    /// it cannot clear the new selection.
    /// </summary>
    private void UnSelectPowerup()
    {
        _selectedPowerup = GameData.PowerUpType.None;
    }

    IEnumerator OnAvailablePowerupButtonClicked(GameData.PowerUpType type)
    {
        // Clicking the power-up that is already armed does nothing.
        if (_selectedPowerup != type)
        {
            if (_selectedPowerup != GameData.PowerUpType.None)
            {
                CancelInvoke("UnSelectPowerup");
            }

            if (!_arrowsNotVisible)
            {
                AddPowerupFromMeter(type);
            }
            else
            {
                // Power-ups that run without a target fire immediately and leave nothing selected.
                if (Singleton<GameManager>.Instance.GameData.XMLPowerUpData[type].RunWithoutClick)
                {
                    EventData powerupClickedEd = new EventData("OnPowerUpClickedEvent");
                    powerupClickedEd.Data["type"] = (int)type;
                    Singleton<GameManager>.Instance.EventManager.CallOnPowerUpClickedEvent(powerupClickedEd);

                    UnSelectPowerup();
                }
                else
                {
                    // Otherwise the power-up is armed: the button is disabled and the type is
                    // recorded. The click event follows one tenth of a second later.
                    Button btn = _buttonsByType[type];
                    btn.interactable = false;

                    _selectedPowerup = type;

                    yield return new WaitForSeconds(0.1f);

                    EventData ed = new EventData("OnPowerUpClickedEvent");
                    ed.Data["type"] = (int)type;
                    Singleton<GameManager>.Instance.EventManager.CallOnPowerUpClickedEvent(ed);
                }
            }
        }

        yield return null;        
    }

    private void OnAvailablePowerupButtonDragged(GameData.PowerUpType type)
    {
        SendClickedPowerupEvent(type);
    }

    /// <summary>
    /// Asks the event manager to open the POWERUP_BUY form for the given power-up, tagged with the
    /// screen it came from.
    /// </summary>
    private void OpenPowerupBuyWindow(GameData.PowerUpType atype, string fromScreen="")
    {
        EventData ed = new EventData("OnOpenFormNeededEvent");
        ed.Data["form"] = UIConsts.FORM_ID.POWERUP_BUY;
        ed.Data["powerup"] = atype;
        ed.Data["fromScreen"] = fromScreen;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(ed);
    }

    private void OpenPowerupBuyWindowNoGold(GameData.PowerUpType atype, string fromScreen = "")
    {
        EventData ed = new EventData("OnOpenFormNeededEvent");
        ed.Data["form"] = UIConsts.FORM_ID.POWERUP_BUY;
        ed.Data["powerup"] = atype;
        ed.Data["fromScreen"] = fromScreen;
        // The same request as OpenPowerupBuyWindow, plus the resurrect_patch flag.
        ed.Data["resurrect_patch"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(ed);
    }

    /// <summary>
    /// True when the global gold count is at least the power-up's gold cost. For example, gold 50
    /// against a cost of 50 returns true.
    /// </summary>
    private bool IsEnoughGold(GameData.PowerUpType atype)
    {
        int gold = Singleton<GameManager>.Instance.Settings.User.GetGoldCountGlobal();
        int have = Singleton<GameManager>.Instance.GameData.XMLPowerUpData[atype].GoldBarsCosts;
        if (gold >= have)
            return true;
        else
            return false;
    }

    private bool IsTouch()
    {
        // In the editor the left mouse button counts as a touch. On devices, any active touch
        // counts.
        if (Application.isEditor)
            return Input.GetMouseButton(0);
        else
            return Input.touchCount > 0;
    }

    /// <summary>
    /// Waits frame by frame until the finger or mouse is released, then re-enables the button.
    /// </summary>
    IEnumerator EnableButtonOnMouseUp(Button btn)
    {
        while (IsTouch())
            yield return null;

        btn.interactable = true;
    }

    private void OnPowerUpDropedOnFieldEvent(EventData e)
    {
        // Once tutorial 8 has finished, drops leave the button and selection untouched.
        if (_tutor_8_state == 2)
            return;

        GameData.PowerUpType type = (GameData.PowerUpType)e.Data["type"];
        Button btn = _buttonsByType[type];
        bool waitForMouseUp = (bool)e.Data["waitformouseup"];
        // When the event asks to wait for mouse-up, the button stays disabled until release. This
        // keeps the same press from triggering it again.
        if (waitForMouseUp)
        {
            StartCoroutine(EnableButtonOnMouseUp(btn));
        }
        else
        {
            btn.interactable = true;
        }

        Invoke("UnSelectPowerup", 0.2f);
    }

    private void OnPowerUpUsedEvent(EventData e)
    {
        GameData.PowerUpType type = (GameData.PowerUpType)e.Data["type"];
        // Unregistered types are ignored. For a registered type the button is re-enabled and the
        // selection is cleared at once, not with the 0.2 s delay used after a drop.
        if (_buttonsByType.ContainsKey(type))
        {
            Button btn = _buttonsByType[type];
            btn.interactable = true;

            UnSelectPowerup();
        }
    }

    private void OnEventFromResurrectWindowEvent(EventData e)
    {
        string cmd = (string)e.Data["command"];
        if (cmd == "resurrect")
        {
            Debug.LogError("OnEventFromResurrectWindowEvent ???");
        }
        else
        {
            // "buyresurrect" opens the Boots buy window from the "resurrect" screen. If the event
            // carries resurrect_patch, that flag is passed on; any other command is ignored.
            if (cmd == "buyresurrect")
            {
                if(e.Data.ContainsKey("resurrect_patch"))
                    OpenPowerupBuyWindowNoGold(GameData.PowerUpType.Boots, "resurrect");
                else
                    OpenPowerupBuyWindow(GameData.PowerUpType.Boots, "resurrect");
            }
        }
    }    
    
    public void ActivateTriggers()
    {
        _PowerUpBomb.GetComponent<PopupTrigger>().SetActive(false);
    }

    public void DeactivateTriggers()
    {
        _PowerUpBomb.GetComponent<PopupTrigger>().SetActive(false);
    }

    /// <summary>
    /// Force-hides the bomb button's popup if one is open. OnFreePowerUpClickedEvent calls this
    /// when a level finishes.
    /// </summary>
    public void HidePowerupPopups()
    {
        PopupTrigger bombPopup = _PowerUpBomb.GetComponent<PopupTrigger>();
        if (bombPopup.GetPopupScript() != null)
        {
            bombPopup.GetPopupScript().HidePopupForce();
        }
    }

    private void CreateArrows()
    {
        _arrows = new List<CanvasGroup>(); 
        foreach (var cur in _buttonsByType)
        {
            // Skips types whose player state is negative. Note this reads Player.PowerUpsState,
            // not the user settings that CheckPowerUpBtnState uses.
            if (Singleton<GameManager>.Instance.Player.PowerUpsState[cur.Key] < 0)
                continue;

            Button curButton = cur.Value;
            GameObject arrow = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/UI/match_3_main_menu/FreePowerupArrowNew", gameObject, false, false);
            arrow.name = "arrow_" + cur.Value.gameObject.name;
            // Placed 0.3 world units right of the button at 70% scale, and left inactive and
            // transparent until ShowHideArrows fades it in.
            arrow.transform.position = curButton.transform.position + new Vector3(0.3f, 0f, 0f);
            arrow.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
            CanvasGroup arrowCanvasGrpup = arrow.GetComponent<CanvasGroup>();
            arrowCanvasGrpup.alpha = 0f;
            arrow.SetActive(false);

            _arrows.Add(arrowCanvasGrpup);
        }

        // for tutorial 8 & 35
        GameObject arrowTutorial_8 = MatchAnimFabrik.InstantiateObjectWithName("Prefabs/UI/match_3_main_menu/FreePowerupArrowNew", gameObject, false, false);
        // The tutorial arrow gets no position here; ShowArrowForTutor_8 and ShowArrowForTutor_35
        // each place it.
        arrowTutorial_8.name = "arrow_tutor_8";
        arrowTutorial_8.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
        _arrowForTutors_8_35 = arrowTutorial_8.GetComponent<CanvasGroup>();
        _arrowForTutors_8_35.alpha = 0f;
        arrowTutorial_8.SetActive(false);
    }

    private void ShowHideArrows()
    {
        for (int i=0; i<_arrows.Count; ++i)
        {
            CanvasGroup arrow = _arrows[i];
            GameObject arrowGO = arrow.gameObject;
            // Each arrow is activated before fading so the tween runs. Any running tween is
            // cancelled first so the two fades never overlap.
            arrowGO.SetActive(true);

            if (_arrowsNotVisible)
            {
                LeanTween.cancel(arrowGO);
                MatchHelperTools.FadeInCanvasGroup(arrow, 0.25f);
            }
            else
            {
                LeanTween.cancel(arrowGO);
                MatchHelperTools.FadeOutCanvasGroup(arrow, 0.25f).setOnComplete(() =>
                {
                    arrow.gameObject.SetActive(false);
                });
            }
        }
        // The flag flips only after the loop, so every arrow follows the state from before the
        // call.
        _arrowsNotVisible = !_arrowsNotVisible;
    }

    private void OnFreePowerUpClickedEvent(EventData e)
    {
        // With tutor9, the bomb button is re-enabled (re-rolling the chest count) if bombs remain.
        // Otherwise the empty slot is re-enabled.
        if (e.Data.ContainsKey("tutor9"))
        {
            ActivateTriggers();
            if (Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Bomb] > 0)
            {
                _PowerUpBomb.GetComponent<Button>().interactable = true;
                Singleton<GameManager>.Instance.Player.ChestsToPuttingInstaBomb = UnityEngine.Random.Range(1, 4);
            }
            else
            {
                _PowerUpBombEmpty.GetComponent<Button>().interactable = true;
            }
        }

        // At level end, popups are closed and the arrows keep their state. Otherwise the arrows
        // toggle.
        if (e.Data.ContainsKey("FinishLevel"))
        {
            HidePowerupPopups();
        }
        else
        {
            ShowHideArrows();
        }
    }

    // insta charge stuff
    private void OnInstaChargeCollectedEvent(EventData e)
    {
        // Turns the event point into dock-local space: y is flipped, the dock's position is
        // removed, then the result is shifted to a centre origin. For example, with a dock at (0,
        // -800) and a design resolution of 1080 by 1920, (540, 960) becomes (540, -960), then
        // (540, -160), then (0, 800).
        Vector3 fromPos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        fromPos.y *= -1;
        fromPos += transform.localPosition * -1;
        fromPos.x -= UIConsts.DESIGN_RESOLUTION.x / 2;
        fromPos.y += UIConsts.DESIGN_RESOLUTION.y / 2;

        string itemName = (string)e.Data["itemName"];
        GameObject currentTreasureImage = addInstaImage(fromPos, itemName);
        Image iconImage = currentTreasureImage.GetComponent<Image>();

        GameData.ItemType treasureType = GameData.GetInventoryItemFromString(itemName);
        // The item type maps to a power-up whose button is the flight target, so that power-up
        // must be registered in _buttonsByType.
        GameData.PowerUpType boosterType = MatchHelperTools.GetPowerUpForInsta(treasureType);

        Vector3 toPos = _buttonsByType[boosterType].transform.localPosition;
        // The image flies for the tween time after the set delay. The fade and the shrink, 0.5 s
        // each, start after a delay equal to only the flight time, and the shrink's completion
        // destroys the image.
        LeanTween.value(currentTreasureImage, fromPos, toPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setEase(LeanTweenType.easeInOutCubic)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
            .setOnUpdate((Vector3 val) =>
            {
                RectTransform rectTransform = currentTreasureImage.GetComponent<RectTransform>();
                rectTransform.anchoredPosition3D = val;
            });

        LeanTween.value(currentTreasureImage, 1f, 0f, 0.5f)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setOnUpdate((float val) =>
            {
                Color c = iconImage.color;
                c.a = val;
                iconImage.color = c;
            });

        LeanTween.scale(currentTreasureImage, Vector3.zero, 0.5f)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setOnComplete(() =>
            {
                currentTreasureImage.transform.SetParent(null);
                Destroy(currentTreasureImage);
            });
    }

    /// <summary>
    /// Builds the flying icon at runtime. Its CanvasGroup lets taps pass through. Centred anchors
    /// and pivot make anchoredPosition3D an offset from the dock centre, matching the coordinates
    /// built in OnInstaChargeCollectedEvent.
    /// </summary>
    private GameObject addInstaImage(Vector3 pos, string itemName)
    {
        GameObject go = new GameObject();

        go.name = "_iconInstaCharge";
        CanvasGroup canvasGroup = go.AddComponent<CanvasGroup>();
        canvasGroup.blocksRaycasts = false;
        go.transform.parent = gameObject.transform;
        RectTransform rt = go.AddComponent<RectTransform>();
        Image im = go.AddComponent<Image>();
        // The sprite comes from the items atlas frame named after the item plus ".png".
        // SetNativeSize then overrides the zero sizeDelta.
        Sprite mySprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.ITEMS_ATLAS, itemName + ".png");
        im.sprite = mySprite;
        rt.anchoredPosition3D = new Vector3(0, 0, 0);
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.anchorMin = new Vector2(0.5f, 0.5f);
        rt.anchorMax = new Vector2(0.5f, 0.5f);
        rt.sizeDelta = new Vector2(0, 0);
        rt.anchoredPosition3D = pos;
        im.SetNativeSize();
        im.transform.localScale = new Vector3(1f, 1f, 1f);

        return go;
    }

    #region events

    private void Awake()
    {
        // The tutorial state is static and would otherwise carry over from an earlier dock. The
        // handlers are hooked here so they exist before Start runs.
        _tutor_8_state = 0;
        EventManager.OnPowerUpChangedEvent += OnPowerUpChangedEvent;
        EventManager.OnPowerUpDropedOnFieldEvent += OnPowerUpDropedOnFieldEvent;
        EventManager.OnPowerUpUsedEvent += OnPowerUpUsedEvent;
        EventManager.OnEventFromResurrectWindowEvent += OnEventFromResurrectWindowEvent;
        EventManager.OnFreePowerUpClickedEvent += OnFreePowerUpClickedEvent;
        EventManager.OnInstaChargeCollectedEvent += OnInstaChargeCollectedEvent;

        EventManager.OnNeedTutor8Event += OnNeedTutor8;
        EventManager.OnTutor35Event += OnTutor35;
    }

    private void OnDestroy()
    {
        // Each subscription made in Awake is removed here, so the static events stop calling this
        // destroyed dock.
        EventManager.OnPowerUpChangedEvent -= OnPowerUpChangedEvent;
        EventManager.OnPowerUpDropedOnFieldEvent -= OnPowerUpDropedOnFieldEvent;
        EventManager.OnPowerUpUsedEvent -= OnPowerUpUsedEvent;
        EventManager.OnEventFromResurrectWindowEvent -= OnEventFromResurrectWindowEvent;
        EventManager.OnFreePowerUpClickedEvent -= OnFreePowerUpClickedEvent;
        EventManager.OnInstaChargeCollectedEvent -= OnInstaChargeCollectedEvent;

        EventManager.OnNeedTutor8Event -= OnNeedTutor8;
        EventManager.OnTutor35Event -= OnTutor35;
    }

    private void OnNeedTutor8(EventData e = null)
    {
        // With no bombs and tutorial 35 not yet shown, tutorial 35 is shown instead, and tutorials
        // 8 and 34 are marked as shown.
        if (Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Bomb] == 0 
            && !Singleton<GameManager>.Instance.Player.IsTutorialShowed("35"))
        {                        
            Singleton<GameManager>.Instance.ShowTutorial("35", false);

            // set shown tutorial here!
            Singleton<GameManager>.Instance.Player.SetTutorialShowed("8");
            Singleton<GameManager>.Instance.Player.SetTutorialShowed("34");
        }
        else
        {  
            // Otherwise, if tutorial 8 is not yet recorded in the user settings, the loop acts
            // once on the first power-up whose state is non-negative. With tutorials off, it just
            // marks 8 as shown; with them on, it shows tutorial 8 and its arrow.
            if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("8"))
            {
                foreach (var cur in Singleton<GameManager>.Instance.Settings.User.PowerUpsState)
                {
                    if (cur.Value >= 0)
                    {
                        if (Singleton<GameManager>.Instance.Player.Tutorials == false)
                        {
                            // set shown tutorial here!
                            Singleton<GameManager>.Instance.Player.SetTutorialShowed("8");
                        }
                        else
                        {
                            Singleton<GameManager>.Instance.ShowTutorial("8", false);
                            ShowArrowForTutor_8();
                        }

                        break;
                    }
                }
            }
        }
    }

    private void OnTutor35(EventData e = null)
    {
        ShowArrowForTutor_35();
    }

    private void ShowArrowForTutor_8()
    {        
        // State 1 sends the next bomb tap or drag through CheckBombPowerupTutorial.
        _tutor_8_state = 1;

        GameObject arrow = _arrowForTutors_8_35.gameObject;
        // Placed 65 units right of the dock's origin, faded in over 0.25 s. The bomb button's
        // trigger and interactivity are turned on so the player can follow the hint.
        _arrowForTutors_8_35.transform.localPosition = new Vector3(65f, 0f, 0f);
        arrow.SetActive(true);
        LeanTween.cancel(arrow);
        MatchHelperTools.FadeInCanvasGroup(_arrowForTutors_8_35, 0.25f);

        _PowerUpBomb.GetComponent<PopupTrigger>().SetActive(true);
        _PowerUpBomb.GetComponent<Button>().interactable = true;
    }

    private void ShowArrowForTutor_35()
    {
        // Same arrow as tutorial 8 but 14 units lower, so it points at the add button instead of
        // the bomb.
        const int ARROW_TUTOR_35_Y_SHIFT = -14;

        GameObject arrow = _arrowForTutors_8_35.gameObject;
        arrow.SetActive(true);
        _arrowForTutors_8_35.transform.localPosition = new Vector3(65f, ARROW_TUTOR_35_Y_SHIFT, 0f);
        LeanTween.cancel(arrow);
        MatchHelperTools.FadeInCanvasGroup(_arrowForTutors_8_35, 0.25f);

        // Grants 50 global gold so the player can afford a bomb from the buy window, then makes
        // the add button interactable.
        Singleton<GameManager>.Instance.Settings.User.AddGoldGlobal(50, false);

        _PowerUpBomb.GetComponent<PopupTrigger>().SetActive(true);
        _PowerUpBombAdd.GetComponent<Button>().interactable = true;
    }

    private void HideArrowForTutor_8_35()
    {
        // Returns early when the arrow is not built yet or already hidden. Otherwise it fades out
        // over 0.25 s and is deactivated at the end.
        if (_arrowForTutors_8_35 == null || !_arrowForTutors_8_35.gameObject.activeSelf)
        {
            return;
        }

        GameObject arrow = _arrowForTutors_8_35.gameObject;
        arrow.SetActive(true);
        LeanTween.cancel(arrow);
        MatchHelperTools.FadeOutCanvasGroup(_arrowForTutors_8_35, 0.25f).setOnComplete(() =>
        {
            _arrowForTutors_8_35.gameObject.SetActive(false);
        });
    }    
    #endregion
}
