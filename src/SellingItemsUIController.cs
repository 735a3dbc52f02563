/*
 * Screen where the blacksmith buys the player's items. OpenForm builds a list of the items for
 * sale with a total value and shows it five rows at a time with up and down buttons. If the player
 * is not fully upgraded, a voiced dialog runs first and keeps the trade button disabled until it
 * ends. Each speech advances on a click or when its voice or timed text finishes. Trading fades
 * out the rows, broadcasts a gold-collected event and moves to the main menu.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SellingItemsUIController : BaseUIController
{
    /// <summary>
    /// Number of visible row slots. The Scroll container needs at least this many children.
    /// </summary>
    private const  int SCROLL_SIZE = 5;
    
    private Transform _tradeButton;
    
    protected DialogBubble m_Bubble = null;
    
    private List<Speech> _speeches;
    private int _currentSpeech;
    
    private bool _isDialog;
    private bool _canClick;
    
    private string _dialogName;
    
    private AudioSource _aSource;
    
    private int _totalValue;

    private ArrowScript _arrow;

    /// <summary>
    /// Row slots taken from the Scroll children in hierarchy order. The three lists below are
    /// parallel and share the same index for each item.
    /// </summary>
    private List<GameObject> Items;
    private List<GameData.ItemType> _itemsTypes = new List<GameData.ItemType>();
    private List<int> _itemsCounts = new List<int>();
    private List<Sprite> _itemsSprites = new List<Sprite>();

    private Transform _listContainer;
    private int _currentItem = 0;
    
    private GameObject _buttonUp;
    private GameObject _buttonDown;
    private GameObject _finley;
     
    void Awake()
    {
        Transform fon = transform.Find("SellingItems_Fon");
        _finley = fon.Find("Finley").gameObject;
        _tradeButton = fon.Find("ButtonTrade");
        
        m_Bubble = fon.Find("Bubble").GetComponent<DialogBubble>();
        
        _listContainer = fon.Find("Scroll");
        _buttonUp = fon.Find("ButtonUp").gameObject;
        _buttonDown = fon.Find("ButtonDown").gameObject;
        
        
        Items = new List<GameObject>();

        // Each child of Scroll becomes one row slot.
        foreach (Transform child in _listContainer)
        {
            Items.Add(child.gameObject);
        }
        
        m_Bubble.gameObject.SetActive(false);
        _isDialog = false;
        
        if (!Dynamic)
        {
            gameObject.SetActive(false);
        }


        // A dedicated source plays the voice lines. Its volume is refreshed again in OpenForm.
        _aSource = gameObject.AddComponent<AudioSource>();
        _aSource.volume = Singleton<GameManager>.Instance.Settings.User.VoiceVolume;
    }

    public override bool OpenForm(EventData e)
    {
        TryRescale();
        
        // The form expects both an "items" entry and a "value" entry. The shown total is
        // recomputed from item costs in FormListOfItems.
        UserData.DictInventoryItems inventoryItemsForSale = (UserData.DictInventoryItems) e.Data["items"];
        int totalValue = (int) e.Data["value"];
        FormListOfItems(inventoryItemsForSale, totalValue);

        // A fully upgraded player skips the dialog, and the trade button is usable straight away.
        if (Singleton<GameManager>.Instance.Player.IsAllUpgraded())
        {
            _finley.SetActive(false);
            _isDialog = false;
            _tradeButton.GetComponent<UIButton>().Enable();
        }
        else
        {
            _finley.SetActive(true);
            _isDialog = true;
            gameObject.SetActive(true);
            _tradeButton.GetComponent<UIButton>().Disable();
            // The dialog starts 0.5 s later. Its count argument is the dictionary's entry count,
            // which includes entries with a count of zero even though the list skips those.
            LeanTween.delayedCall(0.5f, () => StartDialogs(inventoryItemsForSale.Count));

            _aSource.volume = Singleton<GameManager>.Instance.Settings.User.VoiceVolume;
        }

        return true;
    }

    private void Greeting()
    {
        // Integer Range excludes its upper bound, so one of the greetings 1 to 7 is picked.
        int soundNum = UnityEngine.Random.Range(1, 8);
        AudioClip aClip = MusicManager.getSoundClip("blacksmith_greeting_" + soundNum);
        _aSource.clip = aClip;
        _aSource.Play();
    }

    private void StartDialogs(int itemsCount)
    {
        string dialogName = String.Empty;

        if (itemsCount == 0)
        {
            // Cycles the zero-items dialog index 1, 2, 0, 1 and so on. A stored value of 2 becomes
            // 3, which wraps to 0.
            int lastFinleyZero = Singleton<GameManager>.Instance.Player.LastFinleyZero + 1;
            if (lastFinleyZero > 2)
            {
                lastFinleyZero = 0;
            }

            Singleton<GameManager>.Instance.Player.LastFinleyZero = lastFinleyZero;

            dialogName = "finley_zero_items_" + lastFinleyZero;
        }
        else
        {
            Singleton<GameManager>.Instance.Settings.User.SetTutorialShowed("buyer");
            // Cycles the dialog for a non-empty sale through 0 to 14 in the same way. It also
            // marks the "buyer" tutorial as shown.
            int lastFinleyNotZero = Singleton<GameManager>.Instance.Player.LastFinleyNotZero + 1;
            if (lastFinleyNotZero > 14)
            {
                lastFinleyNotZero = 0;
            }

            Singleton<GameManager>.Instance.Player.LastFinleyNotZero = lastFinleyNotZero;

            dialogName = "finley_many_items_" + lastFinleyNotZero;
        }

        ShowDialog(dialogName);
    }

    /// <summary>
    /// While a speech can be skipped, a left mouse press completes it early.
    /// </summary>
    void Update()
    {
        if (_isDialog && _canClick && Input.GetMouseButtonDown(0))
        {
            CompleteSpeech();
        }
    }

    /// <summary>
    /// Keeps only entries with a count above zero and adds count times unit cost to the total.
    /// Three items costing 10 plus one costing 25 give 55. The list then restarts at the top.
    /// </summary>
    private void FormListOfItems(UserData.DictInventoryItems inventoryItemsForSale, int totalValue)
    {
        _totalValue = 0;
        _itemsTypes.Clear();
        _itemsCounts.Clear();
        _itemsSprites.Clear();

        Dictionary<GameData.ItemType, Sprite> itemSprites = Singleton<GameManager>.Instance.ItemSprites;

        foreach (KeyValuePair<GameData.ItemType, int> keyValuePair in inventoryItemsForSale)
        {
            if (keyValuePair.Value > 0)
            {
                _totalValue += keyValuePair.Value * Singleton<GameManager>.Instance.GameData.XMLItemsData.ItemsData[keyValuePair.Key].Cost;

                _itemsTypes.Add(keyValuePair.Key);
                _itemsCounts.Add(keyValuePair.Value);
                _itemsSprites.Add(itemSprites[keyValuePair.Key]);
            }
        }

        Transform fon = transform.Find("SellingItems_Fon");

        Transform totalValueTransform = fon.Find("TotalValue");
        Text totalValueText = totalValueTransform.Find("Text").GetComponent<Text>();

        totalValueText.text = Localer.GetText("ItemsOfValue") + _totalValue;

        _currentItem = 0;
        UpdateItemsList();
    }

    private void UpdateItemsList()
    {
        int counter = 0;
        // Fills slots from _currentItem onwards. With 7 items and _currentItem at 2, items 2 to 6
        // fill slots 0 to 4.
        for (int i = _currentItem; i < Mathf.Min(_itemsTypes.Count, _currentItem + SCROLL_SIZE); i++)
        {
            GameObject go = Items[counter];
            go.SetActive(true);
            
            Text goText = go.GetComponent<Text>();
            int itemCount = _itemsCounts[i];

            if (itemCount > 1)
            {
                goText.text = Localer.GetText(_itemsTypes[i].ToString()) + " x" + itemCount;
            }
            else
            {
                goText.text = Localer.GetText(_itemsTypes[i].ToString());
            }
            
            Image goImage = go.transform.Find("Image").GetComponent<Image>();
            goImage.sprite = _itemsSprites[i];

            counter++;
        }

        // Slots without an item are hidden. With 3 items, slots 3 and 4 are turned off.
        for (int i = counter; i < SCROLL_SIZE; i++)
        {
            Items[i].SetActive(false);
        }

        UpdateArrowButtons();
    }

    /// <summary>
    /// Up shows when scrolled down at all. Down shows while items remain below the window.
    /// </summary>
    private void UpdateArrowButtons()
    {
        _buttonUp.SetActive(_currentItem > 0);
        // With 7 items, down is shown at offsets 0 and 1 and hidden at 2. With 5 or fewer items it
        // never shows.
        _buttonDown.SetActive(_currentItem < _itemsTypes.Count - SCROLL_SIZE);
    }

    public void ButtonUpOnClick()
    {
        _currentItem--;
        UpdateItemsList();
    }

    public void ButtonDownOnClick()
    {
        _currentItem++;
        UpdateItemsList();
    }

    public override void ReInit()
    {
        base.ReInit();
    }

    /// <summary>
    /// Loads the speeches for the named dialog from the XML data. _currentSpeech starts at -1 so
    /// the first ShowNextSpeech shows speech 0.
    /// </summary>
    private void ShowDialog(string dialogName)
    {
        _isDialog = true;

        _currentSpeech = -1;
        _canClick = false;
        _dialogName = dialogName;
        DialogsData dialogData = Singleton<GameManager>.Instance.GameData.XMLdialogsData[_dialogName];
        _speeches = dialogData.Speeches;
        ShowNextSpeech();
    }

    protected void ShowNextSpeech()
    {
        _currentSpeech++;
        _canClick = false;

        // Running past the last speech ends the dialog.
        if (_currentSpeech >= _speeches.Count)
        {
            OnEndDialog();
            return;
        }

        Speech speech = _speeches[_currentSpeech];

        if (speech.speaker != null && speech.text != null)
        {
            string realText = Localer.GetText(_dialogName + "_" + speech.text);
            // The voice waits 0.3 s, or 0.6 s when a bubble is already showing.
            float delay = 0.3f;
            
            if (IsBubbleShowing())
            {
                delay *= 2f;
            }
            
            ShowText(realText, speech.bubbleSize);

            // Passes the current dialog name and speech index so the coroutine can tell if the
            // speech has changed by the time it resumes.
            StartCoroutine(PlayVoiceCoroutine(delay, _dialogName, _currentSpeech, realText));
        }
        else
        {
            Debug.LogError("Something wrong with dialogs");
        }
    }

    /// <summary>
    /// Plays the speech's voice clip and then waits for the clip's length. Without a clip it waits
    /// 0.08 s per character, so 50 characters take 4 s. After that it advances only if the same
    /// speech is still current and clickable.
    /// </summary>
    protected IEnumerator PlayVoiceCoroutine(float adelay, string dialogName, int currentSpeech, string realText)
    {
        yield return new WaitForSeconds(adelay);

        // The file name uses the field _currentSpeech as it is when the first wait ends, not the
        // currentSpeech argument.
        string file = dialogName + "_" + _speeches[_currentSpeech].text;

        AudioClip clip = MusicManager.getSoundClip(file);
        _aSource.clip = clip;
        _aSource.Play();
        _canClick = true;

        if (clip != null)
        {
            yield return new WaitForSeconds(clip.length);
        }
        else
        {
            yield return new WaitForSeconds(realText.Length * 0.08f);
        }

        if (_canClick && _dialogName == dialogName && _currentSpeech == currentSpeech)
        {
            CompleteSpeech();
        }
    }

    /// <summary>
    /// Stops the voice and schedules the next speech. The delay is 0.3 s if a bubble had to be
    /// hidden, else 0.1 s. Invoke finds ShowNextSpeech by its name string.
    /// </summary>
    protected void CompleteSpeech()
    {
        _canClick = false;
        _aSource.Stop();

        float delay = 0.1f;

        if (HideBubble())
        {
            delay = 0.3f;
        }

        Invoke("ShowNextSpeech", delay);
    }

    public bool HideBubble()
    {
        if (m_Bubble != null && m_Bubble.IsShowing())
        {
            m_Bubble.HideBubble();
            return true;
        }

        return false;
    }

    protected void CreateBubble(string bubbleSize)
    {
        // A bubble found in Awake is simply reactivated. The prefab below is only created when
        // there is no bubble yet.
        if (m_Bubble != null)
        {
            m_Bubble.gameObject.SetActive(true);
            return;
        }

        GameObject bubbleObject = null;


        // The new bubble is named after the size, its button components are switched off, and it
        // is flipped and mirrored on x before being placed under this window.
        bubbleObject = (GameObject) Instantiate(Resources.Load("Prefabs/UI/Dialogues/DialogBigBubble"));

        bubbleObject.name = bubbleSize;

        m_Bubble = bubbleObject.GetComponent<DialogBubble>();
        m_Bubble.GetComponent<UIButton>().enabled = false;
        m_Bubble.GetComponent<Button>().enabled = false;

        m_Bubble.InitBubble();
        m_Bubble.Flip();


        m_Bubble.transform.parent = this.transform;
        m_Bubble.transform.localScale = new Vector3(-1, 1, 1);

        m_Bubble.transform.localPosition = new Vector3(-170, 80, 0);
    }

    public bool IsBubbleShowing()
    {
        if (m_Bubble == null)
        {
            return false;
        }

        return m_Bubble.IsShowing();
    }

    public void ShowText(string realText, string bubbleSize)
    {
        CreateBubble(bubbleSize);
        StartCoroutine(m_Bubble.ShowText(realText));
    }

    /// <summary>
    /// Hides the bubble, enables the trade button and restores music volume, then may show the
    /// tutorial arrow.
    /// </summary>
    private void OnEndDialog()
    {
        m_Bubble.gameObject.SetActive(false);
        
        _isDialog = false;
        _canClick = false;
        _tradeButton.GetComponent<UIButton>().Enable();

        MusicManager.setMusicVolume(Singleton<GameManager>.Instance.Settings.User.MusicVolume, 1);

        TryShowArrow();

    }

    /// <summary>
    /// The arrow is shown only once per player. The flag is set before the arrow is created.
    /// </summary>
    private void TryShowArrow()
    {
        if (Singleton<GameManager>.Instance.Player.IsTutorialShowed("selling_arrow"))
        {
            return;
        }

        Singleton<GameManager>.Instance.Player.SetTutorialShowed("selling_arrow");

        if (_arrow == null)
        {
            _arrow = Tutor.CreateArrow(true, transform);
            _arrow.gameObject.name = "selling_arrow";
            _arrow.SetFromTopToBottom();
            _arrow.transform.localPosition = new Vector3(141f, -217f, 0f);
        }

        _arrow.ShowArrow();
    }

    private void TryHideArrow()
    {
        if (_arrow != null)
        {
            _arrow.HideArrow();
            // Destruction waits 0.6 s so the hide can play first. The field is cleared at once.
            Destroy(_arrow.gameObject, 0.6F);
            _arrow = null;
        }
    }

    /// <summary>
    /// Stops and clears the voice so it does not keep playing after the window is hidden.
    /// </summary>
    public override void Hide()
    {
        _aSource.Stop();
        _aSource.clip = null;

        base.Hide();
    }

    /// <summary>
    /// Disables scrolling and hides the trade button, so the trade can start only once.
    /// </summary>
    public void ButtonTradeOnClick()
    {
        _buttonUp.GetComponent<UIButton>().Disable();
        _buttonDown.GetComponent<UIButton>().Disable();

        TryHideArrow();
        _tradeButton.gameObject.SetActive(false);

        float animationTime = 0.25f;

        // Fades each slot in turn, hidden ones included. Slot i starts at i × 0.25 s and takes
        // 0.25 s.
        for (int i = 0; i < Items.Count; i++)
        {
            GameObject itemGo = Items[i];
            CanvasGroup group = itemGo.GetComponent<CanvasGroup>();
            LeanTween.value(itemGo, 1f, 0f, animationTime).setDelay(i * animationTime).setOnUpdate(
                (float val) => group.alpha = val);
        }
        
        EventData data = new EventData("OnResourceCollectedGlobalEvent");
        data.Data["type"] = ResourceType.Gold;
        Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedGlobalEvent(data);

        // Waits one fade step longer than the slot count, with a minimum of 1 s. Five slots give
        // 1.5 s, after the last fade has ended at 1.25 s.
        float timeToWait = (Items.Count + 1) * animationTime;
        if (timeToWait < 1f)
        {
            timeToWait = 1f;
        }

        LeanTween.delayedCall(timeToWait, () => ToNextScene());
    }

    /// <summary>
    /// Hides the window, resets RestoreLevelNumberAfterLevelList to 0, and starts the map music
    /// unless music switches at scene start. It then goes to the main menu and sets
    /// JustAfterWinLevel.
    /// </summary>
    private void ToNextScene()
    {
        Hide();
        Singleton<GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList = 0;
        if (!Consts.SWITCH_MUSIC_IN_START)
        {
            MusicManager.PlayMapTrack();
        }

        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
        Singleton<GameManager>.Instance.Player.JustAfterWinLevel = true;
    }
}
