/*
 * Shows the player's items in a fixed grid of eight slots, split into pages. Start builds the
 * slots once and hides the window. Each Show calls Reset, which returns to page 0 and rebuilds the
 * pages from the user's inventory. RefillSlots fills slots from the current page, blanks the rest
 * and updates the arrow buttons. The arrow buttons move between the existing pages without
 * rebuilding them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class InventoryUIController : BaseUIController
{

	/// <summary>
	/// 2 rows × 4 columns gives 8 slots, matching the page size of 8 used in InitSlots.
	/// </summary>
	private const int SLOTS_ROWS = 2;
	private const int SLOTS_COLS = 4;
	/// <summary>
	/// Spacing between slots, and the container's local position, which is where the top-left slot
	/// sits.
	/// </summary>
	private const float SLOTS_DX = 190f;
	private const float SLOTS_DY = 250f;
	private const float SLOTS_START_X = -285f;
	private const float SLOTS_START_Y = 107f;

	private List<InventorySlot> Slots { get; set; }

	private GameObject _slotsContainer;

	private int _currentPage;

	/// <summary>
	/// Each page maps item type to count, with at most 8 entries.
	/// </summary>
	private List<Dictionary<GameData.ItemType, int>> _pages;

	private GameObject _leftButton;
	private GameObject _rightButton;

	private Transform _inventoryFon;

	private void Start()
	{
		_currentPage = 0;

		_pages = new List<Dictionary<GameData.ItemType, int>>();

		_leftButton = transform.Find("InventoryButtonLeft").gameObject;
		_rightButton = transform.Find("InventoryButtonRight").gameObject;

		_inventoryFon = transform.Find("InventoryFon");

		CreateSlots();
		gameObject.SetActive(false);
	}

	private void CreateSlots()
	{
		Slots = new List<InventorySlot>();

		_slotsContainer = new GameObject();
		_slotsContainer.name = "SlotsContainer";
		// Scale and position are set after parenting, so they are relative to this window.
		_slotsContainer.transform.parent = transform;
		_slotsContainer.transform.localScale = new Vector3(1f, 1f, 1f);
		_slotsContainer.transform.localPosition = new Vector3(SLOTS_START_X, SLOTS_START_Y, 0f);

		for (int i = 0; i < SLOTS_ROWS; i++)
		{
			for (int j = 0; j < SLOTS_COLS; j++)
			{
				GameObject slot = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/inventory/InventorySlot"));
				slot.name = "InventorySlot";
				slot.transform.SetParent(_slotsContainer.transform, false);
				// Slots step right by SLOTS_DX per column and down by SLOTS_DY per row; row 1,
				// column 2 sits at (380, -250) in the container.
				slot.transform.localPosition = new Vector3(SLOTS_DX * j, -(i * SLOTS_DY), 0f);

				InventorySlot currentSlot = slot.GetComponent<InventorySlot>();
				currentSlot.InitSlot();
				Slots.Add(currentSlot);
			}
		}
	}

	public void InventoryButtonCloseOnClick()
	{
		Hide();
	}

	/// <summary>
	/// Refreshes the summary counters first, then rebuilds all pages from the inventory.
	/// </summary>
	private void InitSlots()
	{
		// Recalculate items
		UpdateStars();
		UpdateBadges();
		UpdateSilverKeys();
		UpdateTickets();

		_pages.Clear();
		var tmpPage = new Dictionary<GameData.ItemType, int>();
		foreach (var kvp in GameManager.Instance.Settings.User.InventoryItems)
		{
			// Only item types whose numeric value lies in 6..27 inclusive and whose count is
			// positive are listed.
			if (!((((int)kvp.Key >= 6)) && (((int)kvp.Key <= 27))))
			{
				continue;
			}

			int count = kvp.Value;
			if (count <= 0)
			{
				continue;
			}
			tmpPage[kvp.Key] = count;
			// A page closes at 8 items, so 19 qualifying items give pages of 8, 8 and 3.
			if (tmpPage.Count == 8)
			{
				_pages.Add(tmpPage);
				tmpPage = new Dictionary<GameData.ItemType, int>();
			}
		}
		if (tmpPage.Count > 0)
		{
			_pages.Add(tmpPage);
		}
		// With no items, one empty page is still added, so _pages[_currentPage] at page 0 in
		// RefillSlots exists.
		if (_pages.Count == 0)
		{
			_pages.Add(tmpPage);
		}

		RefillSlots();
	}

	/// <summary>
	/// Items fill slots in dictionary enumeration order; the remaining slots get ItemType.None,
	/// count 0 and no sprite.
	/// </summary>
	private void RefillSlots()
	{
		int currentPageItems = 0;
		var itemsSprites = GameManager.Instance.ItemSprites;

		// refill slots for current page
		foreach (var kvp in _pages[_currentPage])
		{
			var itemSlot = Slots[currentPageItems];
			itemSlot.RefillSlot(kvp.Key, kvp.Value, itemsSprites[kvp.Key]);

			currentPageItems++;
		}

		// refill other slots with empty items (count = 0)
		for (int i = currentPageItems; i < Slots.Count; i++)
		{
			var itemSlot = Slots[i];
			itemSlot.RefillSlot(GameData.ItemType.None, 0, null);
		}

		UpdateArrowButtons();
	}

	/// <summary>
	/// Rebuilds the contents, plays the slide-in sound and tweens the window from START_POSITION to
	/// STOP_POSITION with the shared ease and delay.
	/// </summary>
	public override void Show()
	{
		Reset();
		MusicManager.playSound("menu_slide_in");
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
		LeanTween.value(gameObject, UIConsts.START_POSITION, UIConsts.STOP_POSITION, UIConsts.SHOW_TWEEN_TIME)
			 .setEase(UIConsts.SHOW_EASE)
			 .setDelay(UIConsts.SHOW_DELAY_TIME)
			 .setOnUpdate((Vector3 val) =>
		{
			gameObject.GetComponent<RectTransform>().anchoredPosition3D = val;
		}, null);
	}

	public override void Reset()
	{
		_currentPage = 0;
		InitSlots();
	}

	/// <summary>
	/// The badges, stars and tickets summaries are only hidden, and only if they are found.
	/// </summary>
	public void UpdateBadges()
	{
		Transform item = _inventoryFon.Find("SBadges");
		if (item != null)
		{
			item.gameObject.SetActive(false);
		}
	}

	public void UpdateStars()
	{
		Transform item = _inventoryFon.Find("SStars");
		if (item != null)
		{
			item.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Writes the silver key count into the SSilverKeys text and closes its popup if it has a
	/// PopupTrigger; unlike the other three, it does not check that SSilverKeys exists.
	/// </summary>
	public void UpdateSilverKeys()
	{
		Transform item = _inventoryFon.Find("SSilverKeys");
		item.Find("Text").GetComponent<Text>().text =
			 GameManager.Instance.Settings.User.GetItemsCount(GameData.ItemType.silver_treasure_chest_key).ToString();

		PopupTrigger pt = item.GetComponent<PopupTrigger>();
		if (pt != null)
		{
			pt.HidePopup();
		}
	}

	public void UpdateTickets()
	{
		Transform item = _inventoryFon.Find("STickets");
		if (item != null)
		{
			item.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The left arrow is hidden on the first page and the right arrow on the last, so with a single
	/// page both are hidden.
	/// </summary>
	public void UpdateArrowButtons()
	{
		if (_currentPage == 0)
		{
			_leftButton.SetActive(false);
		}
		else
		{
			_leftButton.SetActive(true);
			_leftButton.transform.GetComponent<UIButton>().Enable();
		}

		if (_currentPage >= _pages.Count - 1)
		{
			_rightButton.SetActive(false);
		}
		else
		{
			_rightButton.SetActive(true);
			_rightButton.transform.GetComponent<UIButton>().Enable();
		}
	}

	/// <summary>
	/// The bounds checks keep _currentPage within 0 to _pages.Count - 1.
	/// </summary>
	public void InventoryButtonLeftOnClick()
	{
		if (_currentPage > 0)
		{
			_currentPage--;
			RefillSlots();
		}
	}

	public void InventoryButtonRightOnClick()
	{
		if (_currentPage < _pages.Count - 1)
		{
			_currentPage++;
			RefillSlots();
		}
	}
}
