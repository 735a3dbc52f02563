/*
 * Lets the player pick a user from the names in Settings.Users, listed in reverse of their
 * enumeration order. LIST_SIZE reusable list items show the names, and a scrollbar pages through
 * them. Awake builds the items once. OpenForm refills the names and restores the scroll position
 * saved in Settings.UserSelectionNorm. Each scroll change relabels the items and reapplies the
 * highlight. Clicking an item only changes the pending selection. The close button saves the
 * scroll state and switches the active user if the selection differs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UserSelectionWindowUIController : BaseUIController {

	private const int LIST_SIZE	= 4;
	private const float START_X = 0f;
	private const float START_Y = 100f;
	private const float ITEMS_DY	= 43f;

	List<string> _usersNames;
	string _currentUser;

	public Scrollbar Scroll { get; set; }

	List<GameObject> _scrollItems;

	public UserSelectionWindowUIController() {

	}

	public override bool OpenForm(EventData e) {
		TryRescale();
		Refill();
		return true;
	}
	
	void OnScrollValueChanged (float value) {
		UpdateScrollList();	
	}

	void Refill() {
		ReInit();

		_currentUser = Singleton<GameManager>.Instance.Settings.User.Name;
		_usersNames.Clear();

		List<string> all = new List<string>();
		foreach(KeyValuePair<string, UserData> item in Singleton<GameManager>.Instance.Settings.Users) {
			all.Add(item.Key);
		}

		// reversing
		for(int i=all.Count-1; i>=0; i--) {
			_usersNames.Add(all[i]);
		}

		SetCurrentItemNormStart();
	}

	void SetCurrentItemNormStart() {
		// With four or fewer names, every name fits in the items, so the scrollbar is hidden and
		// reset to the top.
		if (_usersNames.Count < 5) {
			Scroll.value = 0f;
			Scroll.gameObject.SetActive(false);
		} else {
			Scroll.gameObject.SetActive(true);
			// getting last viewed users count
			Vector2 info = Singleton<GameManager>.Instance.Settings.UserSelectionNorm;
			// UserSelectionNorm holds the name count and the scroll value from the last close.
			if ((int)info.x == _usersNames.Count) {
				// same as last time, getting same norm
				Scroll.value = info.y;
			} else {
				// different, recalculate for new size 
				if (info.x == 0) {
					Scroll.value = 0f;
				} else {
					// Scales the old position by the ratio of the counts. For example, norm 0.5
					// saved with 8 names becomes 0.5 * 10 / 8 = 0.625 with 10 names.
					Scroll.value = info.y * _usersNames.Count / info.x;
				}
				// saving new data
				Singleton<GameManager>.Instance.Settings.UserSelectionNorm = new Vector2(_usersNames.Count, Scroll.value);
			}
		}
		UpdateScrollList();
	}

	/// <summary>
	/// Maps a scroll value to the first visible name index using a step of 1 / (count - 3.5). For
	/// example, 10 names give a step of about 0.154, so norm 1 gives index 6 (names 6 to 9 shown)
	/// and norm 0.5 gives index 3.
	/// </summary>
	int NormToItemNumber(float norm) {
		if (norm == 0) {
			return 0;
		}
		int ln   = _usersNames.Count;
		float nnn = 1f / (ln - 4 + 0.5f);
		int c    = (int) (norm / nnn);
		return c;
	}

	/// <summary>
	/// Indexes below 4 map to 0. An index within the last four is pulled back by 4 minus its
	/// distance from the end. For example, index 9 of 10 becomes 6, which gives 6 / 6.5 ≈ 0.923.
	/// </summary>
	float ItemNumberToNorm(int item) {
		int ln = _usersNames.Count;
		if (item < 4) {
			return 0;
		}
		int d = ln - item;
		if (d < 4) {
			item -= (4 - d);
		}

		float nnn = 1f / (ln - 4 + 0.5f);
		float c = item * nnn;

		return c;
	}

	void Awake() {
		Scroll = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_Users").GetComponent<Scrollbar>();
		Scroll.onValueChanged.AddListener(OnScrollValueChanged);

		_scrollItems = new List<GameObject>();
		for(int i=0; i<LIST_SIZE; i++) {
			GameObject item = (GameObject)Instantiate(Resources.Load("Prefabs/UI/user_selection_window/UserListItem"));
			item.transform.SetParent(transform);
			// Items stack downward from y 100 in steps of 43, that is at 100, 57, 14 and -29.
			item.transform.localPosition 	= new Vector3(START_X, START_Y - ITEMS_DY*i, 0.1f);
			item.transform.localScale		= Vector3.one;
			item.name = "Item_"+i;
			_scrollItems.Add(item);
		}

		_usersNames = new List<string>();
		_currentUser = string.Empty;

		// init UI for Dynamic forms - opened at start
		if (!Dynamic) {
			gameObject.SetActive(false);
		}
	}

	void UpdateScrollList() {
		int start = NormToItemNumber(Scroll.value);
		for(int i = 0; i<LIST_SIZE; i++) {
			// Slots past the end of the list are hidden. For example, a start of 2 with 5 names
			// hides the last slot.
			if (start >= _usersNames.Count) {
				_scrollItems[i].SetActive(false);
			} else {
				_scrollItems[i].SetActive(true);
				_scrollItems[i].transform.Find("Text").GetComponent<Text>().text = _usersNames[start];
			}
			start++;
		}

		// The highlight is reapplied because scrolling moves names between slots.
		SelectItem(_currentUser);
	}

	void ButtonCloseOnClick() {
		Hide();

		// saving info about last viewed users count
		Singleton<GameManager>.Instance.Settings.UserSelectionNorm = new Vector2(_usersNames.Count, Scroll.value);

		// Switches the user and raises the event only when the pending selection differs from the
		// active user.
		if (_currentUser != Singleton<GameManager>.Instance.Settings.User.Name) {
			// change user also Saving data
			Singleton<GameManager>.Instance.Settings.ChangeUser(_currentUser);

			// call user changed
			EventData eventData = new EventData("OnUserChangedEvent");
			Singleton<GameManager>.Instance.EventManager.CallOnUserChangedEvent(eventData);
		}
	}

	void ButtonDeleteOnClick() {
		Hide();
		EventData eventData = new EventData("OnOpenFormNeededEvent");
		eventData.Data["form"] 		= UIConsts.FORM_ID.CONFIRM_WINDOW;
		eventData.Data["type"] 		= "delete_user";
		eventData.Data["parameter"]	= _currentUser;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
	}

	void ButtonAddNewOnClick() {
		Hide();
		EventData eventData = new EventData("OnOpenFormNeededEvent");
		eventData.Data["form"] 	= UIConsts.FORM_ID.NEW_USER_WINDOW;
		eventData.Data["isforce"]	= false;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
	}

	/// <summary>
	/// Each handler's number matches the "Item_" name given to that slot in Awake, and selects that
	/// slot index.
	/// </summary>
	void Item_0OnClick() {
		SelectItem(0);
	}
	
	void Item_1OnClick() {
		SelectItem(1);
	}
	
	void Item_2OnClick() {
		SelectItem(2);
	}
	
	void Item_3OnClick() {
		SelectItem(3);
	}

	/// <summary>
	/// The selection is the slot's label text, not an index into _usersNames. A slot is highlighted
	/// by disabling its button and showing its SL and SR images.
	/// </summary>
	void SelectItem(int number) {
		GameObject item = _scrollItems[number];
		string newUser = item.transform.Find("Text").GetComponent<Text>().text;
		
		if (_currentUser == newUser) return;
		
		for(int i=0; i<LIST_SIZE; i++) {
			_scrollItems[i].GetComponent<Button>().interactable = true;
			_scrollItems[i].transform.Find("SL").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
			_scrollItems[i].transform.Find("SR").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
		}
		
		_currentUser = newUser;
		item.GetComponent<Button>().interactable = false;
		
		item.transform.Find("SL").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
		item.transform.Find("SR").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
	}
	
	void SelectItem(string newUser) {
		for(int i=0; i<LIST_SIZE; i++) {
			_scrollItems[i].GetComponent<Button>().interactable = true;
			_scrollItems[i].transform.Find("SL").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
			_scrollItems[i].transform.Find("SR").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
		}

		// The first slot whose label equals the name gets the highlight. If none matches,
		// _currentUser stays unchanged and no slot is highlighted.
		for (int i=0; i<LIST_SIZE; i++) {
			GameObject item = _scrollItems[i];
			Text txt 		= item.transform.Find("Text").GetComponent<Text>();

			if (txt.text == newUser) {
				_currentUser = newUser;
				item.GetComponent<Button>().interactable = false;

				item.transform.Find("SL").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
				item.transform.Find("SR").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);

				break;
			}
		}
	}

	public override void ReInit() {
		base.ReInit();
	}
}
