/*
 * Builds the shop's tabs once from the children named Tab0, Tab1 and so on, placing one slot for
 * each shop item in its tab's content row. On opening, it selects the tab that holds the requested
 * item and scrolls so that item shows. Scroll positions are normalized from 0 to 1 over the slots
 * that do not fit on screen, and ItemToNorm and ScrollToNearest share that mapping. Slot amounts
 * refresh on open, on each tab change and whenever a resource is collected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shop: one tab per ShopItemData.Tab, each a horizontal row of item slots that snaps to the
/// nearest slot. Data["tab"] is "gold" or the ShopItemType to show first.
/// </summary>
public class ShopUIController : BaseUIController
{
	public GameObject ItemSlotPrefab;
	/// <summary>
	/// Horizontal spacing between slots in local units: slot n sits at n * ItemsDX.
	/// </summary>
	public float ItemsDX = 260f;
	/// <summary>
	/// Number of slots visible at once; only the slots beyond these scroll.
	/// </summary>
	public int ItemsOnScreen = 3;

	private ShopScrollRect _scroll;
	private List<ShopTab> _tabs;
	private List<RectTransform> _contents;
	private List<List<ItemSlotUIController>> _slots;
	private int _currentTab;
	/// <summary>
	/// Where the shop was opened from. ButtonCloseOnClick reads this and _powerup to decide where
	/// to go back to.
	/// </summary>
	private string _fromScreen;
	private object _powerup;

	protected override void Awake()
	{
		base.Awake();
		ReInit();
		EventManager.OnResourceCollectedGlobalEvent += OnResourceCollectedGlobal;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		EventManager.OnResourceCollectedGlobalEvent -= OnResourceCollectedGlobal;
	}

	void Start()
	{
		if (!Dynamic)
			gameObject.SetActive(false);
	}

	public override void ReInit()
	{
		base.ReInit();
		// The _slots check makes ReInit build tabs and slots only once; later calls run only the
		// base.
		if (_slots != null)
			return;
		_scroll = transform.Find("ShopScrollRect").GetComponent<ShopScrollRect>();
		_scroll.Init(this);
		_tabs = new List<ShopTab>();
		_contents = new List<RectTransform>();
		_slots = new List<List<ItemSlotUIController>>();
		// Tabs are found by consecutive names and the search stops at the first gap. Tab0 and Tab1
		// with no Tab2 gives two tabs.
		for (int i = 0; transform.Find("Tab" + i) != null; i++)
		{
			_tabs.Add(transform.Find("Tab" + i).GetComponent<ShopTab>());
			_contents.Add((RectTransform)_scroll.ItemsMaskObject.transform.Find("Content" + i));
			_slots.Add(new List<ItemSlotUIController>());
		}
		foreach (KeyValuePair<GameData.ShopItemType, ShopItemData> kvp in Singleton<GameManager>.Instance.GameData.XMLshopItemsData)
		{
			// Each item's Tab must index a found tab, or this lookup throws.
			List<ItemSlotUIController> tab = _slots[kvp.Value.Tab];
			GameObject slot = Instantiate(ItemSlotPrefab);
			slot.name = kvp.Key.ToString();
			slot.transform.SetParent(_contents[kvp.Value.Tab], false);
			// The position uses the count before this slot is added. With the default spacing, the
			// third slot of a tab lands at 2 * 260 = 520.
			slot.transform.localPosition = new Vector3(tab.Count * ItemsDX, 0f, 0f);
			ItemSlotUIController controller = slot.GetComponent<ItemSlotUIController>();
			controller.InitItemSlot(kvp.Key);
			tab.Add(controller);
		}
	}

	public override bool OpenForm(EventData e)
	{
		TryRescale();
		_fromScreen = e.Data.ContainsKey("fromScreen") ? (string)e.Data["fromScreen"] : null;
		_powerup = e.Data.ContainsKey("powerup") ? e.Data["powerup"] : null;

		string tab = e.Data.ContainsKey("tab") ? (string)e.Data["tab"] : "gold";
		// "gold" maps to BagOfGold. Any other value must be a ShopItemType name, or Enum.Parse
		// throws.
		GameData.ShopItemType item = tab == "gold" ? GameData.ShopItemType.BagOfGold : (GameData.ShopItemType)Enum.Parse(typeof(GameData.ShopItemType), tab);
		SelectTab(Singleton<GameManager>.Instance.GameData.XMLshopItemsData[item].Tab);
		// This is set after SelectTab, which resets the position to 0. If the item is not found,
		// FindIndex gives -1, which ItemToNorm clamps to 0.
		_scroll.AScrollRect.horizontalNormalizedPosition = ItemToNorm(_slots[_currentTab].FindIndex(s => s.GetItemType() == item));
		UpdateAmounts();
		return true;
	}

	private void SelectTab(int tab)
	{
		_currentTab = tab;
		for (int i = 0; i < _tabs.Count; i++)
		{
			_contents[i].gameObject.SetActive(i == tab);
			if (i == tab)
				_tabs[i].SetSelectedState();
			else
				_tabs[i].SetNormalState();
		}
		_scroll.SetContent(_contents[tab]);
		_scroll.AScrollRect.horizontalNormalizedPosition = 0f;
	}

	private float ItemToNorm(int item)
	{
		// With 7 slots and 3 on screen there are 4 steps, so slot 2 maps to 0.5. With 3 or fewer
		// slots everything fits and the position stays 0.
		int steps = _slots[_currentTab].Count - ItemsOnScreen;
		return steps > 0 ? Mathf.Clamp01((float)item / steps) : 0f;
	}

	/// <summary>
	/// Snaps the row so that a slot starts at its left edge.
	/// </summary>
	public void ScrollToNearest()
	{
		int steps = _slots[_currentTab].Count - ItemsOnScreen;
		if (steps <= 0)
			return;
		float from = _scroll.AScrollRect.horizontalNormalizedPosition;
		// Rounds the current position to the nearest whole step. At 0.6 with 4 steps, 2.4 rounds
		// to 2, so the row tweens to 0.5.
		float to = ItemToNorm(Mathf.RoundToInt(from * steps));
		// Cancelling first stops an earlier snap tween from fighting this one.
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, from, to, UIConsts.SCROLL_TIME).setEase(UIConsts.SCROLL_EASE).setOnUpdate((float val) =>
		{
			_scroll.AScrollRect.horizontalNormalizedPosition = val;
		});
	}

	private void UpdateAmounts()
	{
		foreach (ItemSlotUIController slot in _slots[_currentTab])
			slot.UpdateAmounts();
	}

	private void OnResourceCollectedGlobal(EventData e)
	{
		UpdateAmounts();
	}

	/// <summary>
	/// Reached by name through the tab button's UIButton message.
	/// </summary>
	void Tab0OnClick()
	{
		SelectTab(0);
		UpdateAmounts();
	}

	void Tab1OnClick()
	{
		SelectTab(1);
		UpdateAmounts();
	}

	/// <summary>
	/// Goes back to the slot machine or to the powerup purchase that sent the player here.
	/// </summary>
	void ButtonCloseOnClick()
	{
		Hide();
		EventData e = new EventData("OnOpenFormNeededEvent");
		if (_fromScreen == "slotmachine")
		{
			e.Data["form"] = UIConsts.FORM_ID.SLOT_MACHINE;
			e.Data["arrow"] = false;
		}
		else if (_powerup != null)
		{
			e.Data["form"] = UIConsts.FORM_ID.POWERUP_BUY;
			e.Data["powerup"] = _powerup;
		}
		else
			return;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
	}
}
