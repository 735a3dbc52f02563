/*
 * Drives the pre-level window: it shows a level's goal counts, gold-key flag, star thresholds,
 * badge state and a short leaderboard, and starts the match-3 scene. Start caches child objects,
 * creates six leaderboard rows from a prefab and hooks up the scrollbar. OpenForm with a "level"
 * key fills the texts and gets level data either from the settings cache or through a loader
 * callback. It then redraws the stars and rebuilds the leaderboard through Refill, MovePlayerUp
 * and the scroll helpers. UpdateStars and Refill index _pointsForStars, which only
 * OnMapLoadComplete fills, and the cached path calls it just before them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Match3;

public class PlayWindowUIController : BaseUIController
{
	/// <summary>
	/// Number of visible leaderboard rows; MovePlayerUp also uses the literals 5 and 6, so they
	/// change together.
	/// </summary>
	private const int LIST_SIZE = 6;
	/// <summary>
	/// Local position of the first row; row i sits ITEMS_DY lower, e.g. row 5 at y = 60 - 50*5 =
	/// -190.
	/// </summary>
	private const float START_X = 148.0f;
	private const float START_Y = 60.0f;
	private const float ITEMS_DY = 50.0f;

	private int _level;
	/// <summary>
	/// PlayLevel compares this with "challenge" to pick the scene.
	/// </summary>
	private string _type;

	public string MapsPath = "Levels";
	
	public PopupTrigger _popupTrigger;

	private List<PlayListItem> _scrollItems;
	private List<LeaderboardData> _leaders;
	/// <summary>
	/// UniqueId of the current user's leaderboard entry, assigned in Refill and looked up by
	/// ItemNumberToNorm.
	/// </summary>
	private int _currentUserId;
	
	private GameObject[] _stars;
	private GameObject _starsBacks;
	private List<GameObject> _targetScorePopups;
	/// <summary>
	/// Three score thresholds, one per star; index 2 is the three-star score that fake leaderboard
	/// points scale from.
	/// </summary>
	private List<int> _pointsForStars;
	/// <summary>
	/// Map position copied into user settings by PlayLevel.
	/// </summary>
	private Vector3 _pointPos;
	
	private UIButton _playButton;
	private Text _playButtonText;

	public GameObject BadgeBack { get; set; }
	public Image GoldKey { get; set; }
	public List<Text> CaptionTexts { get; set; }
	public List<Text> ValueTexts { get; set; }
	public List<int> Values { get; set; }
	public Text LevelText { get; set; }

	public Scrollbar Scroll { get; set; }
	bool _loadFacebookFriends;

	/// <summary>
	/// "justopen" shows the window unchanged, "play" starts the level and returns false, and
	/// "level" refreshes everything and then needs a string "type" entry; other data just returns
	/// true.
	/// </summary>
	public override bool OpenForm(EventData e)
	{
		TryRescale();
		if (e.Data.ContainsKey("justopen"))
		{
			return true;
		}
		if (e.Data.ContainsKey("play"))
		{
			PlayLevel();
			return false;
		}
		if (e.Data.ContainsKey("level"))
		{
			_level = (int)e.Data["level"];
			// Shows "Resume" when this level is the user's saved level, otherwise "Play".
			if (  Singleton<GameManager>.Instance.Settings.User.SavedLevel == _level  )
				_playButtonText.text = Localer.GetText("Resume");
			else
				_playButtonText.text = Localer.GetText("Play");

			_playButton.Enable( );
			_playButton.GetComponent<CanvasGroup>().alpha = 1.0f;

			// The play button's popup is hidden and disabled again on every open.
			_playButton.GetComponent<PopupTrigger>().SetActive(false);
			_playButton.GetComponent<PopupTrigger>().enabled = false;

			_type = (string)e.Data["type"];

			// Default map point, replaced when the event carries float "x" and "y" entries.
			_pointPos = new Vector2(18.64681f, 23.70441f);

			if (e.Data.ContainsKey("x"))
			{
				_pointPos.x = (float)e.Data["x"];
				_pointPos.y = (float)e.Data["y"];
			}
			LevelText.text = Localer.GetText("level") + " " + _level.ToString();
			MatchLevelInfo levelData = null;

			// TryGetValue leaves levelData null when the level is not cached, and the loader path
			// is taken instead.
			Singleton<GameManager>.Instance.Settings.LevelsInfo.TryGetValue(_level, out levelData);

			if (levelData == null)
			{
				new MatchMapDataLoader(UserData.ConvertToLevelName(_level), new Action<MatchMapDataLoader>(this.OnMapLoadComplete), _level);
			}
			else
			{
				OnMapLoadComplete(levelData);
			}
			
			CaptionTexts[0].text = Localer.GetText("TreasureChests");
			CaptionTexts[1].text = Localer.GetText("ResourceVeins");
			CaptionTexts[2].text = Localer.GetText("Rocks");
			CaptionTexts[3].text = Localer.GetText("GroundTiles");
			CaptionTexts[4].text = Localer.GetText("CratesAndDirt");
			
			BadgeBack.SetActive(true);
			// LevelsStates is indexed directly, so an entry for _level must exist. The badge image
			// fades instantly (duration 0) to transparent when the badge is missing and to opaque
			// when it is earned; both branches enable the rules popup.
			if ( !Singleton<GameManager>.Instance.Settings.User.LevelsStates[this._level].Badge)
			{				
				if ( _popupTrigger != null )
				{
					_popupTrigger.enabled = true;
				}
				GameObject badge = BadgeBack.transform.Find("Badge").gameObject;
				badge.GetComponent<Image>().CrossFadeAlpha(0f, 0f, false);
			}else{
				if ( _popupTrigger != null )
				{
					_popupTrigger.enabled = true;
				}
				
				GameObject badge = BadgeBack.transform.Find("Badge").gameObject;
				badge.GetComponent<Image>().CrossFadeAlpha(1f, 0f, false);
			}
			
			UpdateStars();
			
			Refill();
		}
		return true;
	}

	/// <summary>
	/// Hides the grey star background and all three stars.
	/// </summary>
	private void HideStars()
	{
		_starsBacks.SetActive(false);
		for (int i = 0; i < 3; i++) 
		{
			_stars[i].SetActive(false);
		}

	}

	public void ButtonSendAllOnClick()
	{

	}


	/// <summary>
	/// Activates each row and hands its index to DisableItem.
	/// </summary>
	private void HideLeaderboards()
	{
		for (int i = 0; i < LIST_SIZE; i++)
		{
			_scrollItems[i].gameObject.SetActive(true);
			_scrollItems[i].DisableItem(i);
		}
	}

	/// <summary>
	/// Earned stars get a raised alpha and the rest get alpha 0. All three stay active so their
	/// point popups still work. starsCount above 3 would index past the three stars.
	/// </summary>
	private void UpdateStars()
	{
		_starsBacks.SetActive(true);
		int starsCount = Singleton<GameManager>.Instance.Settings.User.LevelsStates[_level].Stars;
		
		int itemsCount = 0;
		itemsCount = 0;
		for (; itemsCount < starsCount; itemsCount++) 
		{
			_stars[itemsCount].SetActive(true);
			Color col = _stars[itemsCount].GetComponent<Image>().color;
			col.a = 255.0f;
			_stars[itemsCount].GetComponent<Image>().color = col;
			_stars[itemsCount].GetComponent<PopupTrigger>().SetText(_pointsForStars[itemsCount].ToString() + " " 
			                                                        + Localer.GetText("pts"));
		}
		for (int i = itemsCount; i < 3; i++) 
		{
			_stars[i].SetActive(true);
			Color col =  _stars[i].GetComponent<Image>().color;
			col.a = 0.0f;
			_stars[i].GetComponent<Image>().color = col;
			_stars[i].GetComponent<PopupTrigger>().SetText(_pointsForStars[i].ToString() + " " 
			                                               + Localer.GetText("pts"));
		}

		// With fewer than three stars, only the bubble at index starsCount is shown. It sits over
		// the next star to earn, shows that star's threshold, and replaces that star's own popup.
		// Example: 1 star shows bubble 1 over star 1 with _pointsForStars[1].
		if (starsCount >= 3)
		{
			for (int i = 0; i < _targetScorePopups.Count; i++) 
			{
				_targetScorePopups[i].SetActive(false);
				_stars[i].GetComponent<PopupTrigger>().enabled = true;
			}

		}
		else
		{
			for (int i = 0; i < _targetScorePopups.Count; i++) 
			{
				if (i != starsCount)
				{
					_targetScorePopups[i].SetActive(false);
					_stars[i].GetComponent<PopupTrigger>().enabled = true;
				}
				else
				{
					_targetScorePopups[i].SetActive(true);
					_stars[i].GetComponent<PopupTrigger>().enabled = false;
					Vector3 tempPos = _targetScorePopups[i].transform.localPosition;
					tempPos.x = _stars[starsCount].transform.localPosition.x;
					_targetScorePopups[i].transform.localPosition = tempPos;
					
					Text scoreText = _targetScorePopups[i].transform.Find("Score").GetComponent<Text>();
					scoreText.text = _pointsForStars[starsCount].ToString() + " " + Localer.GetText("pts");
				}
			}
		}
	}

	/// <summary>
	/// Builds _leaders from fake or friend entries plus saved local users. It sorts them by points,
	/// lets MovePlayerUp reorder and trim, and then resets the scroll and rows.
	/// </summary>
	private void Refill()
	{
		_leaders.Clear();
		int id = 0;
		int currentAvatarId = Singleton<GameManager>.Instance.Settings.User.AvatarId;

		for (int i = 0; i < Consts.FAKE_ACCAUNTS_COUNT; i++)
		{
			LeaderboardData leaderboardData = new LeaderboardData();

			// Friend i takes fake slot i when logged in to Facebook and the friends list is long
			// enough.
			if (_loadFacebookFriends && Singleton<GameManager>.Instance.Facebook.FriendsList.Count > i)
			{
				var friend = Singleton<GameManager>.Instance.Facebook.FriendsList[i];
				leaderboardData.Name = friend.name;
				leaderboardData.UniqueId = id;
				leaderboardData.FacebookId = friend.id;

				if(friend.isInvited)
				{
					// Points are a percentage of the three-star score, e.g. 80 * 5000 / 100 =
					// 4000; the fake data list is indexed by _level - 1.
					leaderboardData.Points = (int) (Singleton<GameManager>.Instance.GameData.XMLfakePointsData[_level - 1].Percentages[i] * _pointsForStars[2] / 100.0f);
				}
				else
				{
					// Friends not marked invited get -1 points.
					leaderboardData.Points = -1;
				}
			}
			else
			{
				leaderboardData.Name = Localer.GetText("FakePlayer_" + i);
				leaderboardData.UniqueId = id;
				leaderboardData.Points = (int) (Singleton<GameManager>.Instance.GameData.XMLfakePointsData[_level - 1].Percentages[i] * _pointsForStars[2] / 100.0f);
			}

			leaderboardData.IsPlayer = false;
			leaderboardData.Place = 0;
			// The entry whose id equals the user's avatar id gets another avatar: 6 for an even
			// id, otherwise 5 or 7 by _currentUserId parity. That field still holds the value from
			// the previous Refill at this point.
			if(id == currentAvatarId)
			{
				if(id%2 == 0)
				{
					leaderboardData.AvatarId = 6;
				}
				else if(_currentUserId % 2 == 0)
				{
					leaderboardData.AvatarId = 5;
				}
				else
				{
					leaderboardData.AvatarId = 7;
				}
			}
			else
			{
				leaderboardData.AvatarId = id;
			}
			_leaders.Add(leaderboardData);


			id++;
		}
		string currentPlayerName = Singleton<GameManager>.Instance.Settings.User.Name;
		// Saved users get ids after the fake entries. Only the current player and users with
		// positive points are added, and id advances only for added entries.
		foreach (KeyValuePair<string, UserData> user in Singleton<GameManager>.Instance.Settings.Users)
		{
			LeaderboardData leaderboardData = new LeaderboardData();
			leaderboardData.Name = user.Key;
			leaderboardData.UniqueId = id;
			if(_loadFacebookFriends && Singleton<GameManager>.Instance.Facebook.FriendsList.Count > id )
			{
				// The friend is picked by the running id, not by name.
				leaderboardData.FacebookId = Singleton<GameManager>.Instance.Facebook.FriendsList[id].id;
			}
			leaderboardData.Points = 0;
			leaderboardData.Place = 0;
			leaderboardData.AvatarId = Singleton<GameManager>.Instance.Settings.Users[leaderboardData.Name].AvatarId;

			if (user.Value.LevelsStates.ContainsKey(_level ))
			{
				leaderboardData.Points = user.Value.LevelsStates[_level].MaxPoints;
			}

			if (leaderboardData.Name == currentPlayerName)
			{
					_currentUserId = leaderboardData.UniqueId;
					leaderboardData.IsPlayer = true;
					_leaders.Add(leaderboardData);
					id++;
			}
			else if(leaderboardData.Points > 0)
			{
				leaderboardData.IsPlayer = false;
				_leaders.Add(leaderboardData);
				id++;
			}
		}
		
		// SortByPoints negates CompareTo, so the list runs from highest to lowest points.
		_leaders.Sort(SortByPoints);
		
		MovePlayerUp();
		
		SetCurrentItemNormStart();
		ReInit();
	}

	/// <summary>
	/// Finds the player (index 0 if none) and swaps it upward while the entry above has equal or
	/// fewer points. After the descending sort, this puts the player first among ties. It then
	/// numbers places from 1 and cuts the list to at most six entries, keeping the player visible.
	/// </summary>
	private void MovePlayerUp()
	{
		int id = 0;
		for (int i = 0; i < _leaders.Count; i++ )
		{
			if(_leaders[i].IsPlayer)
			{
				id = i;
				break;
			}
		}

		for(int i = id-1; i>=0; i--)
		{
			if(_leaders[i].Points <= _leaders[i+1].Points)
			{
				LeaderboardData temp = _leaders[i];
				_leaders[i] = _leaders[i+1];
				_leaders[i+1] = temp;
				id = i;
			}
			else
			{
				break;
			}
		}

		for(int i=0; i<_leaders.Count; i++)
		{
			LeaderboardData temp = _leaders[i];
			temp.Place = i + 1;
			_leaders[i] = temp;
		}


		// Places are assigned before the cut, so they keep real ranks. Example: player at 8
		// removes 3 entries from index 4, leaving the top four, the entry just above, and the
		// player at index 5.
		if(id > 5)
		{
			_leaders.RemoveRange(4, id-5);
		}
		if(_leaders.Count > 6)
		{
			_leaders.RemoveRange(6, _leaders.Count-6);
		}


	}

	private static int SortByPoints(LeaderboardData o1, LeaderboardData o2) 
	{
		return o1.Points.CompareTo(o2.Points) * -1;
	}

	/// <summary>
	/// MovePlayerUp caps the list at six, so when called from Refill the first branch runs: scroll
	/// at 0 and scrollbar hidden. Both branches hide the scrollbar.
	/// </summary>
	private void SetCurrentItemNormStart()
	{
		if(_leaders.Count < 7)
		{
			Scroll.value = 0.0f;
			Scroll.gameObject.SetActive(false);
		}
		else
		{
			Scroll.gameObject.SetActive(false);
			Scroll.value = ItemNumberToNorm(_currentUserId);
		}
		UpdateScrollList();
	}

	/// <summary>
	/// Fills LIST_SIZE rows starting at the entry chosen by the scroll value and hides rows past
	/// the list end; OnScrollValueChanged repeats this for scrollbar moves.
	/// </summary>
	private void UpdateScrollList()
	{
		int itemPosId = NormToItemNumber(Scroll.value);
		for (int i = 0; i < LIST_SIZE; i++)
		{
			if (itemPosId >= _leaders.Count)
			{
				_scrollItems[i].gameObject.SetActive(false);
			}
			else
			{
				_scrollItems[i].gameObject.SetActive(true);
				_scrollItems[i].InitItem(_leaders[itemPosId], itemPosId + 1);
			}
			itemPosId++;
		}
		SelectItem();
	}

	/// <summary>
	/// Clears the highlight on every row.
	/// </summary>
	private void SelectItem()
	{
		for (int i = 0; i < LIST_SIZE; i++)
		{
			_scrollItems[i].UpdateHighlight(0, false);
		}
	}

	void Start()
	{
		// Facebook login is read once here. It chooses the row prefab and whether the send-all
		// button and heart icon show.
		_loadFacebookFriends = Singleton<GameManager>.Instance.Facebook.IsLoggedIn();
		transform.localScale = Vector3.one;
		_pointsForStars = new List<int>();
		// -1 marks that no level has been opened yet.
		_level = -1;
		_leaders = new List<LeaderboardData>();

		Transform window = transform.Find("PlayWindowFon");

		CaptionTexts = new List<Text>();
		for (int i = 0; i < 5; i++)
		{
			CaptionTexts.Add(window.Find("CaptionText_" + i).GetComponent<Text>());
		}
		ValueTexts = new List<Text>();
		for (int i = 0; i < 5; i++)
		{
			ValueTexts.Add(window.Find("ValueText_" + i).GetComponent<Text>());
		}
		LevelText = window.Find("LevelText").GetComponent<Text>();

		Values = new List<int>()
		{
			0,0,0,0
		};


		if( Singleton<GameManager>.Instance.Facebook.IsLoggedIn() )
		{
			  transform.Find("ButtonSendAll").gameObject.SetActive(true);
			  transform.Find("ButtonSendAll").FindChild("Text").GetComponent<Text>().text = 
				Localer.GetText("ButtonSendAll");
			  transform.Find("HeartIcon").gameObject.SetActive(true);
		}else
		{
			transform.Find("ButtonSendAll").gameObject.SetActive(false);
			transform.Find("HeartIcon").gameObject.SetActive(false);	
		}

		Transform playButton = transform.Find("PlayWindowPlayButton");
		_playButton = playButton.GetComponent<UIButton>();
		_playButtonText = playButton.Find("Text").GetComponent<Text>();

		_playButton.GetComponent<PopupTrigger>().SetActive(false);
		_playButton.GetComponent<PopupTrigger>().enabled = false;

		// Stars start hidden until UpdateStars activates them.
		_stars = new GameObject[3];
		_stars[0] = transform.Find("PlayWindowStar_0").gameObject;
		_stars[1] = transform.Find("PlayWindowStar_1").gameObject;
		_stars[2] = transform.Find("PlayWindowStar_2").gameObject;

		_stars[0].SetActive(false);
		_stars[1].SetActive(false);
		_stars[2].SetActive(false);
		
		_starsBacks = transform.Find("PlayWindowGreyStars").gameObject;
		
		_targetScorePopups = new List<GameObject>();
		// Bubbles _1 to _3 land at indices 0 to 2, matching star indices in UpdateStars.
		for (int i = 1; i<4; i++)
		{
			_targetScorePopups.Add( transform.Find("PlayWindowBubble_" + i).gameObject );
		}
		
		GoldKey = window.Find("GoldKey").GetComponent<Image>();


		BadgeBack = window.Find("BadgeBack").gameObject;
		UnityEngine.Object prefab = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
		Transform parent = transform;
		// The badge rules popup trigger is added at runtime and stays disabled until OpenForm
		// enables it.
		_popupTrigger = BadgeBack.AddComponent<PopupTrigger>();
		_popupTrigger.SetPopupPrefab( prefab );
		_popupTrigger.SetParentForPopup( parent );
		_popupTrigger.SetTextId("badge_rules");
		_popupTrigger.enabled = false;

		// The popup's badge count, caption and reward are written once here.
		Transform popupTransform = _popupTrigger.GetPopupScript().transform;
		Transform countText = popupTransform.Find("CountText");
		countText.GetComponent<Text>().text = Singleton<GameManager>.Instance.Player.GetBadgesCount().ToString();
		Transform neededText = popupTransform.Find("NeededText");
		neededText.GetComponent<Text>().text = Localer.GetText("BadgesNeeded");

		Transform reward = popupTransform.Find("RewardAmount");
		reward.GetComponent<Text>().text = Consts.REWARD_FOR_BADGE.ToString();


		Scroll = HelperFunctions.GetChildGameObject(window.gameObject, "ScrollBar").GetComponent<Scrollbar>();
		Scroll.onValueChanged.AddListener(OnScrollValueChanged);


		_scrollItems = new List<PlayListItem>();
		UnityEngine.Object itemPrefab = null;
		if (_loadFacebookFriends)
		{
			itemPrefab = Resources.Load("Prefabs/UI/play_window/PlayListItemFacebook");
		}
		else
		{
			itemPrefab = Resources.Load("Prefabs/UI/play_window/PlayListItem");
		}
		// Rows are parented to this window and laid out from START_X/START_Y, stepping down by
		// ITEMS_DY.
		for (int i = 0; i < LIST_SIZE; i++)
		{
			GameObject itemGO = (GameObject)Instantiate(itemPrefab);
			itemGO.transform.SetParent(this.transform);
			itemGO.transform.localScale = Vector3.one;
			itemGO.transform.localPosition = new Vector3(START_X, START_Y - ITEMS_DY * i, 0.1f);
			itemGO.name = "Item_" + i;

			PlayListItem itemScript = itemGO.GetComponent<PlayListItem>();
			_scrollItems.Add(itemScript);
		}
		
		// Dynamic comes from the base class; when false, the window hides itself after setup.
		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}
	}

	private void OnScrollValueChanged(float value)
	{
		int itemPosId = NormToItemNumber(Scroll.value);
		for (int i = 0; i < LIST_SIZE; i++)
		{
			if (itemPosId >= _leaders.Count)
			{
				_scrollItems[i].gameObject.SetActive(false);
			}
			else
			{
				_scrollItems[i].gameObject.SetActive(true);
				_scrollItems[i].InitItem(_leaders[itemPosId], itemPosId + 1);
			}
			itemPosId++;
		}
		
		SelectItem();
	}
	
	
	/// <summary>
	/// A zero value maps to row 0. Otherwise the step is 1 / (count - 6 + 0.5); with 10 entries the
	/// step is about 0.222, so value 1 gives (int)4.5 = 4.
	/// </summary>
	private int NormToItemNumber(float norm)
	{
		if (norm == 0.0f)
		{
			return 0;
		}
		int itemsCount = _leaders.Count;
		float normValue = 1.0f / ((float)itemsCount - LIST_SIZE + 0.5f);
		return (int)(norm/normValue);
	}

	/// <summary>
	/// Finds the list index with the given UniqueId (0 if absent). Indices under six scroll to 0.
	/// Near the end, the index is pulled back so the window ends at the list's end. Example with 10
	/// entries and index 8: 2 from end, shifted to 4, returns 4 / 4.5 ≈ 0.89.
	/// </summary>
	private float ItemNumberToNorm(int itemId)
	{
		int currentItemId = 0;
		for (int i = 0; i < _leaders.Count; i++)
		{
			if(_leaders[i].UniqueId == itemId)
			{
				currentItemId = i;
				break;
			}
		}
		int itemsCount = _leaders.Count;
		if(currentItemId < LIST_SIZE)
		{
			return 0.0f;
		}
		int itemPosFromEnd = itemsCount - currentItemId;
		if(itemPosFromEnd < LIST_SIZE)
		{
			currentItemId -= LIST_SIZE - itemPosFromEnd;
		}
		float normValue = 1.0f / ((float)itemsCount - LIST_SIZE + 0.5f);
		return currentItemId * normValue;
	}

	public void StatisticWindowCloseButtonOnClick()
	{
		Hide();
	}

	bool CouldShowAdForPowerUp()
	{
		int powerupsCan = 0;
		foreach (var p in Singleton<GameManager>.Instance.Player.PowerUpsState)
		{
			if (p.Value > 0)
			{
				powerupsCan++;
			}

		}
		return false;
	}

	/// <summary>
	/// When a positive SavedLevel differs from this level, the window hides and asks for a
	/// "confirm_abandon" confirmation instead of playing.
	/// </summary>
	public void PlayWindowPlayButtonOnClick()
	{
		if (Singleton<GameManager>.Instance.Settings.User.SavedLevel > 0 
			&& Singleton<GameManager>.Instance.Settings.User.SavedLevel != _level)
		{
			Hide();
			EventData eventData = new EventData("OnOpenFormNeededEvent");
			eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
			eventData.Data["type"] = "confirm_abandon";
			eventData.Data["parameter"] = "normal";
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
		}
		else 
			if ( CouldShowAdForPowerUp()  )
			{
				Hide();
				EventData eventData = new EventData("OnOpenFormNeededEvent");
				eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
				eventData.Data["type"] = "confirm_adforpowerup";
				eventData.Data["parameter"] = "normal";
				Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
			}
			else
				PlayLevel();
	}

	/// <summary>
	/// Level number and map point are stored before the scene change. Music switches here unless
	/// Consts.SWITCH_MUSIC_IN_START is set. Any _type but "challenge", null included, loads the
	/// normal match-3 scene.
	/// </summary>
	private void PlayLevel()
	{
		Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber = _level;
		Singleton<GameManager>.Instance.Settings.User.MapLastPosX = _pointPos.x;
		Singleton<GameManager>.Instance.Settings.User.MapLastPosY = _pointPos.y;
		if(!Consts.SWITCH_MUSIC_IN_START)
		{
			MusicManager.PlayMatch3Tracks();
		}
		
		if (_type == "challenge")
			Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3_CHALLANGE);
		else
			Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
	}

	/// <summary>
	/// Loader callback: writes the five goal counts, shows the gold key opaque or transparent, and
	/// replaces the three star thresholds.
	/// </summary>
	private void OnMapLoadComplete(MatchMapDataLoader mapData)
	{
		ValueTexts[0].text = mapData.TreasureChestsCount.ToString();
		ValueTexts[1].text = mapData.ResourseVeinsCount.ToString();
		ValueTexts[2].text = mapData.RocksCount.ToString();
		ValueTexts[3].text = mapData.GroundTilesCount.ToString();
		ValueTexts[4].text = mapData.CratesAndDirts.ToString();

		if(mapData.IsGoldChest)
		{
			GoldKey.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		else
		{
			GoldKey.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		}

		_pointsForStars.Clear();
		for (int i = 0; i < 3; i++)
		{
			_pointsForStars.Add(mapData.Scores.StarPointsNeeded[i]);
		}
	}

	/// <summary>
	/// Same work as the loader overload, fed from cached level info.
	/// </summary>
	private void OnMapLoadComplete(MatchLevelInfo levelInfo)
	{
		ValueTexts[0].text = levelInfo.TreasureChestsCount.ToString();
		ValueTexts[1].text = levelInfo.ResourseVeinsCount.ToString();
		ValueTexts[2].text = levelInfo.RocksCount.ToString();
		ValueTexts[3].text = levelInfo.GroundTilesCount.ToString();
		ValueTexts[4].text = levelInfo.CratesAndDirts.ToString();
		
		if(levelInfo.IsGoldChest)
		{
			GoldKey.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		else
		{
			GoldKey.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		}
		
		_pointsForStars.Clear();
		for (int i = 0; i < 3; i++)
		{
			_pointsForStars.Add(levelInfo.Scores.StarPointsNeeded[i]);
		}
	}

	public override void ReInit()
	{
		base.ReInit();
	}
}
