/*
 * Runs a strip of four upgrade items taken from the game's ordered upgrade list, lets the player
 * buy upgrades, and then scrolls forward to reveal the next group. Awake builds a pool of eight
 * inactive item objects and a sprite table keyed by upgrade name, and Start fills the strip at the
 * group holding the first unbought upgrade. The left and right buttons shift the strip one item at
 * a time by recycling a free pooled object, and the hover and click handlers raise events that
 * change an upgrade's shown variant or buy it. After each purchase a timed callback checks whether
 * every unchained upgrade is bought and, if so, steps the strip to the next group and unchains its
 * items. Meanwhile the static InUnchaining flag blocks manual scrolling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RestorePanel : MonoBehaviour
{
    /// <summary>
    /// This is the width of the strip: _orderedItems holds exactly this many slots, and the scroll
    /// bounds and group starts are computed from it.
    /// </summary>
    const int ITEMS_ON_PANEL = 4;

    /// <summary>
    /// The flag is static, so every instance shares it, and while it is true the arrow buttons
    /// ignore clicks.
    /// </summary>
    public static bool InUnchaining = false;

    public GameObject UpgradeItemPrefab;

    private List<UpgradeItem> _itemsPool;

    /// <summary>
    /// Indices 1 to ITEMS_ON_PANEL are the strip's places, while index 0 and the last entry are
    /// where items enter from and leave to during scrolls.
    /// </summary>
    public List<Vector3> SlotsPoses;
    private List<string> _upgradesOrder;

    private Dictionary<string, Sprite> _upgradesSprites;

    private List<UpgradeItem> _orderedItems;

    public Button ButtonLeft;
    public Button ButtonRight;

    /// <summary>
    /// Index in _upgradesOrder of the leftmost shown item.
    /// </summary>
    private int _currentItem = -1;
    private int _scrollToItem;
    /// <summary>
    /// The UnchainedUpgrades value to store once the automatic scroll reaches its target.
    /// </summary>
    private int _nextUnchainedCount;

    public Transform ItemsContainer;

    private UpgradeItem _upgradeOver;
    private UpgradeItem _upgradeClicked;

    /// <summary>
    /// Counts the purchase delays still running; unchaining waits until it drops to zero, so
    /// overlapping purchases trigger it only after the last delay ends.
    /// </summary>
    private int _inIopening;

    private string upgradeOverTemp = string.Empty;

    private ArrowScript _arrow;

    void Awake()
    {
        _inIopening = 0;
        EventManager.OnConfirmUpgradeEvent += OnConfirmUpgrade;
        EventManager.OnUserChangedEvent += OnUserChanged;
        EventManager.OnTutorSignalEvent += OnTutorSignal;
        _upgradesOrder = Singleton<GameManager>.Instance.GameData.UpgradesList;
        _upgradesSprites = new Dictionary<string, Sprite>();

        Sprite[] tmpSprites = Resources.LoadAll<Sprite>("art/ui/RestoreWindow/Items/");
        for (int i = 0; i < tmpSprites.Length; i++)
        {
            // Sprite names are split on underscores and the second part becomes the key, so every
            // sprite name needs an underscore and that part must match an upgrade name; a repeated
            // part makes Dictionary.Add throw.
            string[] name = tmpSprites[i].name.Split('_');
            _upgradesSprites.Add(name[1], tmpSprites[i]);
        }

        // The list is pre-filled with nulls because the strip code assigns by index, which a List
        // allows only for elements that already exist.
        _orderedItems = new List<UpgradeItem>();
        for (int i = 0; i < ITEMS_ON_PANEL; i++)
        {
            _orderedItems.Add(null);
        }

        _itemsPool = new List<UpgradeItem>();
        // The pool holds eight objects, twice the strip width, so an outgoing item can still be
        // hiding while a new one is shown; all of them start inactive at the entry position.
        var maxUpgradeItemsInPool = 8;
        for (int i = 0; i < maxUpgradeItemsInPool; i++)
        {
            GameObject item = Instantiate(UpgradeItemPrefab, Vector3.zero, Quaternion.identity);
            item.name = "item_" + i.ToString();
            item.transform.SetParent(ItemsContainer, false);
            item.transform.localPosition = SlotsPoses[0];
            UpgradeItem upgItemScript = item.GetComponent<UpgradeItem>();
            item.SetActive(false);
            _itemsPool.Add(upgItemScript);
        }
    }

    private void OnDestroy()
    {
        EventManager.OnConfirmUpgradeEvent -= OnConfirmUpgrade;
        EventManager.OnUserChangedEvent -= OnUserChanged;
        EventManager.OnTutorSignalEvent -= OnTutorSignal;
    }

    void Start()
    {
        InitRestorePanel(GetLastItemNumber());
        InUnchaining = false;
    }

    private void InitRestorePanel(int currentItem)
    {
        _upgradeOver = null;
        _currentItem = currentItem;
        InUnchaining = false;

        // The end is clamped so the loop never reads past the end of the upgrade list.
        int finish = _currentItem + ITEMS_ON_PANEL;
        if (finish > _upgradesOrder.Count)
        {
            finish = _upgradesOrder.Count;
        }

        // Pool objects 0 to 3 are reused for the strip here, whichever objects were active before.
        int j = 0;
        for (int i = _currentItem; i < finish; i++)
        {
            var upg = _itemsPool[j];
            _orderedItems[j] = _itemsPool[j];
            upg.transform.localPosition = SlotsPoses[j + 1];
            upg.InitItem(_upgradesOrder[i], _upgradesSprites[_upgradesOrder[i]], i);
            j++;
        }

        UpdateButtons();
    }

    private void UpdateButtons()
    {
        // Left is usable only when items exist before the strip, and right only when items remain
        // after it; for example, with 12 upgrades and _currentItem at 8, 8 + 4 >= 12 disables
        // right.
        if (_currentItem <= 0)
        {
            if (ButtonLeft.enabled)
                ButtonLeft.enabled = false;
        }
        else
        {
            if (!ButtonLeft.enabled)
                ButtonLeft.enabled = true;
        }

        if (_currentItem + ITEMS_ON_PANEL >= _upgradesOrder.Count)
        {
            if (ButtonRight.enabled)
                ButtonRight.enabled = false;
        }
        else
        {
            if (!ButtonRight.enabled)
                ButtonRight.enabled = true;
        }
    }

    /// <summary>
    /// Any inactive pooled object counts as free, and the method returns null when all eight are in
    /// use.
    /// </summary>
    private UpgradeItem GetFreeItem()
    {
        for (int i = 0; i < _itemsPool.Count; i++)
        {
            var item = _itemsPool[i];
            if (!item.gameObject.activeSelf)
            {
                return item;
            }
        }

        return null;
    }

    public void ButtonLeftOnClick()
    {
        if (InUnchaining)
            return;
        if (_currentItem <= 0)
            return;
        if (!ScrollLeft())
            return;
        UpdateButtons();
    }

    /// <summary>
    /// Влево
    /// </summary>
    private bool ScrollLeft()
    {
        var freeItem = GetFreeItem();
        // The method bails out before touching _currentItem, so a failed scroll leaves the strip
        // unchanged.
        if (freeItem == null)
        {
            return false;
        }

        _currentItem--;
        // The rightmost item leaves toward the last pose, the others shift one slot right, and the
        // new item enters from pose 0 into slot 1.
        var toHideItem = _orderedItems[_orderedItems.Count - 1];
        toHideItem.HideItem(SlotsPoses[SlotsPoses.Count-1].x);

        for (int i = _orderedItems.Count - 2; i >= 0; i--)
        {
            _orderedItems[i + 1] = _orderedItems[i];
        }

        freeItem.InitItem(_upgradesOrder[_currentItem], _upgradesSprites[_upgradesOrder[_currentItem]], _currentItem);

        freeItem.ShowItem(SlotsPoses[0], SlotsPoses[1].x);
        _orderedItems[0] = freeItem;

        for (int i = 1; i < _orderedItems.Count; i++)
        {
            _orderedItems[i].MoveToPos(SlotsPoses[i + 1].x);
        }

        return true;
    }

    public void ButtonRightOnClick()
    {
        if (InUnchaining)
            return;
        if (_currentItem + ITEMS_ON_PANEL >= _upgradesOrder.Count)
            return;
        if (!ScrollRight())
            return;
        UpdateButtons();
    }

    /// <summary>
    /// Вправо
    /// </summary>
    private bool ScrollRight()
    {
        var freeItem = GetFreeItem();
        if (freeItem == null)
        {
            return false;
        }

        _currentItem++;
        var toHideItem = _orderedItems[0];
        toHideItem.HideItem(SlotsPoses[0].x);

        for (int i = 1; i < _orderedItems.Count; i++)
        {
            _orderedItems[i - 1] = _orderedItems[i];
        }

        // After the increment, the new rightmost index is _currentItem + 3; for example,
        // _currentItem 4 becomes 5, and the upgrade at index 8 enters from the last pose.
        int lastItem = _currentItem + ITEMS_ON_PANEL - 1;

        freeItem.InitItem(_upgradesOrder[lastItem], _upgradesSprites[_upgradesOrder[lastItem]], lastItem);

        freeItem.ShowItem(SlotsPoses[SlotsPoses.Count-1], SlotsPoses[SlotsPoses.Count-2].x);
        _orderedItems[_orderedItems.Count - 1] = freeItem;
        
        for (int i = 0; i < _orderedItems.Count - 1; i++)
        {
            _orderedItems[i].MoveToPos(SlotsPoses[i + 1].x);
        }

        return true;
    }

    public void OnNormalItemEnter(UnityEngine.Object obj)
    {
        var item = (UpgradeItem)obj;
        // Only unbought items get the "f" variant and become _upgradeOver; the tutorial event is
        // raised either way, carrying the item's name.
        if (!item.Upgraded)
        {
            _upgradeOver = item;
            SetState(_upgradeOver, "f");
        }

        EventData eventForTutorial = new EventData("OnToggleUpgradeEvent");
        eventForTutorial.Data["upgrade"] = item.UpgradeName;
        Singleton<GameManager>.Instance.EventManager.CallOnToggleUpgradeEvent(eventForTutorial);
    }

    public void OnNormalItemExit()
    {
        if (_upgradeOver != null)
        {
            var itemBi = _upgradeOver;
            if (!itemBi.Upgraded)
            {
                SetState(itemBi, "s");
            }
        }
        _upgradeOver = null;

        // This event is raised without an "upgrade" key to signal that the pointer left an item.
        EventData eventForTutorialg = new EventData("OnToggleUpgradeEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnToggleUpgradeEvent(eventForTutorialg);
    }

    public void OnNormalItemEnterTemp(UnityEngine.Object obj)
    {
        var item = (TempUpgradesViewButton)obj;
        // The button's Number indexes _upgradesOrder directly, and the name is kept so the exit
        // handler reverts the same upgrade.
        int upgradeNumber = item.Number;
        string upgradeName = _upgradesOrder[upgradeNumber];

        upgradeOverTemp = upgradeName;
        SetStateTemp(upgradeOverTemp, "f");
    }

    public void OnNormalItemExitTemp()
    {
        SetStateTemp(upgradeOverTemp, "s");
    }

    void SetState(UpgradeItem item, string state)
    {
        SetState(item.UpgradeName, state);
    }

    void SetState(string itemName, string state)
    {
        EventData eventData = new EventData("OnChangeUpgradeVariantNeededEvent");
        eventData.Data["upgrade"] = itemName;
        eventData.Data["state"] = state;
        Singleton<GameManager>.Instance.EventManager.CallOnChangeUpgradeVariantNeededEvent(eventData);
    }

    void SetStateTemp(string upgradeName, string state)
    {
        // Call update upgrade state
        EventData eventData = new EventData("OnChangeUpgradeVariantNeededEvent");
        eventData.Data["upgrade"] = upgradeName;
        eventData.Data["state"] = state;
        Singleton<GameManager>.Instance.EventManager.CallOnChangeUpgradeVariantNeededEvent(eventData);
    }

    void OnConfirmUpgrade(EventData e)
    {
        // Only the presence of the "buy" key matters, not its value; without it, the clicked
        // upgrade returns to the "s" variant.
        var buy = e.Data.ContainsKey("buy");

        if (buy)
        {
            BuyUpgrade();
        }
        else
        {
            // Back to optional state
            SetState(_upgradeClicked, "s");
        }
    }

    public void OnNormalItemClicked(UnityEngine.Object obj)
    {
        var item = (UpgradeItem)obj;
        // The price is looked up before the upgraded check, so the name must be a key in
        // UpgradesPrices even for bought items.
        int upgradeCost = Singleton<GameManager>.Instance.GameData.UpgradesPrices[item.UpgradeName];

        if (item.Upgraded) // Already upgraded
            return;

        if (upgradeCost > Singleton<GameManager>.Instance.Player.GetGoldCountGlobal())
        {
            item.PlayNoMoneyAnimation();
            return;
        }

        // A click buys directly rather than waiting for the confirm event; _upgradeClicked is set
        // first because both BuyUpgrade and OnConfirmUpgrade read it.
        TryHideArrow();

        // Set green state to item
        SetState(item, "f");

        _upgradeOver = null;
        _upgradeClicked = item;
        BuyUpgrade();
    }

    private void UnsetPauseAndCatcher()
    {
        // Ends one purchase delay; the unchain check then runs, but it returns early while other
        // delays are still pending.
        _inIopening -= 1;
        TryUnchainNextUpgrades();
    }

    private void UnlockLastUpgradeFake()
    {
        // Marks the "flag" upgrade as bought, raises the buy event with both final and replay set,
        // and schedules UnsetPauseAndCatcher six seconds later, as a final purchase does.
        string upgradeForNow = "flag";
        SetState(upgradeForNow, "f");
        Singleton<GameManager>.Instance.Player.Upgrades[upgradeForNow] = 1;

        EventData e = new EventData("OnBuyUpgradeVariantEvent");
        e.Data["upgrade"] = upgradeForNow;
        e.Data["final"] = true;
        e.Data["replay"] = true;

        Singleton<GameManager>.Instance.EventManager.CallOnBuyUpgradeVariantEvent(e);

        Invoke("UnsetPauseAndCatcher", intro_time + 2);
    }

    private void BuyUpgrade()
    {
        // The flag is set before the delays start, so manual scrolling stays blocked until
        // TryUnchainNextUpgrades or StopUnchaining clears it.
        InUnchaining = true;

        string upgradeName = _upgradeClicked.UpgradeName;
        Singleton<GameManager>.Instance.Player.Upgrades[upgradeName] = 1;
        Singleton<GameManager>.Instance.Player.RemoveGoldGlobal(Singleton<GameManager>.Instance.GameData.UpgradesPrices[upgradeName]);
        _upgradeClicked.BuyAnimation();


        // When this purchase completes the set, the event carries "final", the "finley" UI set is
        // requested, and the outro is marked as needed.
        bool flag = Singleton<GameManager>.Instance.Player.IsAllUpgraded();

        float play_intro = intro_time;

        EventData eventData = new EventData("OnBuyUpgradeVariantEvent");
        eventData.Data["upgrade"] = upgradeName;
        if (flag)
        {
            eventData.Data["final"] = true; // Param for animation flag
            ShowUISet("finley", false);
            Singleton<GameManager>.Instance.Player.IntroOutroState = EIntroOutroState.OutroNeeded;
        }
        Singleton<GameManager>.Instance.EventManager.CallOnBuyUpgradeVariantEvent(eventData);

        // Counts the upgrades with a value above zero and reports that total to each trophy that
        // is still incomplete.
        int upgradedCount = 0;
        foreach (var pair in Singleton<GameManager>.Instance.Player.Upgrades)
        {
            if (pair.Value > 0)
                upgradedCount++;
        }

        if (!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.RebuildXUpgradesToTheCastle0].Completed)
        {
            Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.RebuildXUpgradesToTheCastle0, upgradedCount, false);
        }

        if (!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.RebuildXUpgradesToTheCastle1].Completed)
        {
            Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.RebuildXUpgradesToTheCastle1, upgradedCount, false);
        }

        if (!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.RebuildTheEntireCastle].Completed)
        {
            Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.RebuildTheEntireCastle, upgradedCount, false);
        }

        // A final purchase waits intro_time + 2 = 6 s before the unchain check, while any other
        // purchase waits 4 s.
        _inIopening += 1;
        if (flag)
        {
            Invoke("UnsetPauseAndCatcher", intro_time + 2);
        }
        else
        {
            Invoke("UnsetPauseAndCatcher", play_intro);
        }
    }

    private void ShowUISet(string setid, bool force)
    {
        EventData eventData = new EventData("OnUISwitchNeededEvent");
        eventData.Data["setid"] = setid;
        eventData.Data["force"] = force;
        Singleton<GameManager>.Instance.EventManager.CallOnUISwitchNeededEvent(eventData);
    }

    const float intro_time = 4f;

    public void TryUnchainNextUpgrades()
    {
        if (_inIopening > 0)
            return;

        _scrollToItem = Singleton<GameManager>.Instance.Player.UnchainedUpgrades;
        var total_upgrades = Singleton<GameManager>.Instance.GameData.UpgradesList.Count;

        // Nothing is left to unchain once every upgrade is unchained.
        if (_scrollToItem == total_upgrades)
        {
            InUnchaining = false;
            return;
        }

        int upgraded_count = 0;
        foreach (var pair in Singleton<GameManager>.Instance.Player.Upgrades)
        {
            if (pair.Value > 0)
                upgraded_count++;
        }

        // Unchaining proceeds only when every unchained upgrade has been bought, that is, when the
        // bought count equals UnchainedUpgrades.
        if (upgraded_count != _scrollToItem)
        {
            InUnchaining = false;
            return;
        }

        // With 12 upgrades, an unchained count of 4 gives a new count of 8 and a target of 4,
        // while a count of 8 gives 12 and a target of 8; the clamp keeps the strip's end at the
        // list's end.
        int toScroll = _scrollToItem + ITEMS_ON_PANEL;
        if (toScroll >= total_upgrades)
            toScroll = total_upgrades;

        if (_scrollToItem >= total_upgrades - ITEMS_ON_PANEL)
        {
            // Scroll to last position
            _scrollToItem = total_upgrades - ITEMS_ON_PANEL;
        }

        // Scrolling
        _nextUnchainedCount = toScroll;
        InUnchaining = true;
        // The buttons are disabled directly here, and StopUnchaining re-evaluates them once
        // unchaining ends.
        ButtonLeft.enabled = false;
        ButtonRight.enabled = false;

        ScrollToItem();
    }

    void ScrollToItem()
    {
        // When the strip reaches the target, the new count is stored and each item's TryUnchain
        // receives the time returned by the previous item, which chains their delays;
        // StopUnchaining runs 1.1 s after the last one.
        if (_currentItem == _scrollToItem)
        {
            Singleton<GameManager>.Instance.Player.UnchainedUpgrades = _nextUnchainedCount;

            // Scrolling finish, chain all
            float unchain_time = 0f;
            for (int i = 0; i < _orderedItems.Count; i++)
            {
                unchain_time = _orderedItems[i].TryUnchain(unchain_time);
            }
            Invoke("StopUnchaining", unchain_time + 1.1f);
        }
        else
        {
            // Scrolling
            if (_currentItem > _scrollToItem)
            {
                ScrollLeft();
            }
            else
            {
                ScrollRight();
            }

            // Schedule scrolling
            Invoke("ScrollToItem", 0.26f);
        }
    }

    void StopUnchaining()
    {
        InUnchaining = false;
        UpdateButtons();
    }

    protected void OnUserChanged(EventData e)
    {
        // A "replay_outro" key replays the flag unlock after one second; any other user change
        // deactivates the shown items and rebuilds the strip from the new player's progress.
        if (e.Data.ContainsKey("replay_outro"))
        {
            LeanTween.delayedCall(1f, ()=>UnlockLastUpgradeFake());
        }
        else
        {
            for (int i = 0; i < _orderedItems.Count; i++)
            {
                if (_orderedItems[i] != null)
                {
                    _orderedItems[i].gameObject.SetActive(false);
                    _orderedItems[i] = null;
                }
            }
            InitRestorePanel(GetLastItemNumber());
        }
    }

    int GetLastItemNumber()
    {
        // The scan stops at Count - 1 - ITEMS_ON_PANEL and returns the start of the first group
        // holding an unbought upgrade, rounded down to a multiple of four. With 12 upgrades, a
        // first unbought index of 6 gives 4, and if indices 0 to 7 are all bought the last group,
        // 8, is used. Every scanned name must be a key in Player.Upgrades.
        for (int i = 0; i <= _upgradesOrder.Count-1-ITEMS_ON_PANEL; i++)
        {
            var upgQuant = Singleton<GameManager>.Instance.Player.Upgrades[_upgradesOrder[i]];
            if (upgQuant < 1)
            {
                // Show the group of items this one belongs to
                int fromNumber = (i / ITEMS_ON_PANEL) * ITEMS_ON_PANEL;
                return fromNumber;
            }
        }

        return _upgradesOrder.Count - ITEMS_ON_PANEL;
    }

    #region Tutorial
    void TryShowArrow()
    {
        // The tutorial flag is set before the arrow is shown, so it appears at most once per
        // player.
        if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed("restore_arrow"))
        {
            Singleton<GameManager>.Instance.Player.SetTutorialShowed("restore_arrow");

            if (_arrow == null)
            {
                _arrow = Tutor.CreateArrow(true, transform);
                _arrow.gameObject.name = "restore_arrow";
                _arrow.SetFromTopToBottom();
                _arrow.transform.localPosition = new Vector3(-240f, 130f, -0.1f);
            }
            _arrow.ShowArrow();
        }
    }

    void TryHideArrow()
    {
        if (_arrow != null)
        {
            _arrow.HideArrow();
            // The object is destroyed 0.6 s after HideArrow is called and the reference is
            // dropped, so a later show would build a new arrow.
            Destroy(_arrow.gameObject, 0.6f);
            _arrow = null;
        }
    }

    void OnTutorSignal(EventData e)
    {
        int id = (int)e.Data["id"];

        // Only signals with id -1 are read for a message here, and other ids are ignored.
        if (id == -1)
        {
            string message = (string)e.Data["message"];

            if (message == "show_restore_arrow")
            {
                TryShowArrow();
            }
            else if (message == "hide_restore_arrow")
            {
                TryHideArrow();
            }
        }
    }
    #endregion
}
