/*
 * Builds and shows a per-level leaderboard using a fixed set of six row objects. LeaderBoardList
 * merges bots or Facebook friends with the local users' best scores for the level into a list
 * sorted by points. It lifts the player above anyone with equal points, numbers the places and
 * maps the scrollbar onto a six-row window of that list. During play, a score event raises the
 * player row's shown points, and UpdateUserLeaderBoard rebuilds the ranking in place and slides
 * rows to their new slots with LeanTween. PlayListItem is one such row: it shows name, place,
 * points and avatar, and keeps the UniqueId used to match it to entries across rebuilds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayListItem : MonoBehaviour
{
    /// <summary>
    /// This is set only when the entry has a Facebook id and the user is logged in. Both button
    /// handlers send it.
    /// </summary>
    public string FacebookId;
    public Image Avatar;
    public Image Highlight;
    public Sprite DarkHighlight;
    public Text NameText;
    public Text PlaceText;
    public Text PointsText;
    public GameObject EnvelopeButton;
    public GameObject InviteButton;
    public Texture2D EmptyFacebookTexture;
    /// <summary>
    /// These cache the flags and place of the entry last shown. _place is also refreshed by
    /// InitItemDynamic and read by SortByPlace to reorder rows.
    /// </summary>
    bool _isUser;
    bool _isBot;
    int _place;

    /// <summary>
    /// This matches the row to its LeaderboardData across rebuilds. InitItemDynamic finds its entry
    /// by this value, not by position.
    /// </summary>
    public int UniqueId { get; set; }
    public List<Sprite> Avatars;
    public List<Sprite> EnemiesAvatars;

    public bool IsUser()
    {
        return _isUser;
    }

    public bool IsBot()
    {
        return _isBot;
    }

    public virtual void InitItem(LeaderboardData data, int place)
    {
        UniqueId = data.UniqueId;

        // The avatar texture is found by display name. If none is loaded, EmptyFacebookTexture is
        // used and wrapped in a sprite centred on the full texture.
        if (data.FacebookId != string.Empty && Singleton<GameManager>.Instance.Facebook.IsLoggedIn())
        {
            FacebookId = data.FacebookId;

            Texture2D t = AvatarManager.getAvatarByName(data.Name);
            if (t == null)
            {
                t = EmptyFacebookTexture;
            }
            Avatar.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));

        }

        NameText.text = data.Name;
        _place = data.Place;
        PlaceText.text = data.Place.ToString();
        PointsText.text = data.Points.ToString();
        _isUser = data.IsPlayer;
        _isBot = data.IsBot;
		// Bots take their picture from EnemiesAvatars and everyone else from Avatars, indexed by
		// AvatarId, so the matching list must have an entry at that index.
		if (!_isBot)
        {
            Avatar.sprite = Avatars[data.AvatarId];
        }
		else
        {
            Avatar.sprite = EnemiesAvatars[data.AvatarId];
        }

        // The invite and envelope buttons are changed only while logged in, so otherwise they keep
        // the prefab's state.
        if (Singleton<GameManager>.Instance.Facebook.IsLoggedIn())
        {
            // Points of -1 mark a friend who has not been invited, so the points column shows the
            // localized "Invite" and the invite button replaces the envelope.
            if (data.Points == -1)
            {
                EnvelopeButton.SetActive(false);
                PointsText.text = Localer.GetText("Invite");
                InviteButton.SetActive(true);
            }
            else
            {
                InviteButton.SetActive(false);
                // The envelope appears on every scored row except the one whose name equals the
                // current user's name.
                if (data.Name != Singleton<GameManager>.Instance.Settings.User.Name)
                {
                    EnvelopeButton.SetActive(true);
                }
                else
                {
                    EnvelopeButton.SetActive(false);
                }
            }
        }
    }

    public int GetPlace()
    {
        return _place;
    }

    /// <summary>
    /// Updates place and points from the entry with the same UniqueId, without touching name,
    /// avatar or buttons. If no entry matches, the row is left as it was.
    /// </summary>
    public virtual void InitItemDynamic(List<LeaderboardData> datas)
    {
        for (int i = 0; i < datas.Count; i++)
        {
            if (UniqueId == datas[i].UniqueId)
            {
                _place = datas[i].Place;
                PlaceText.text = datas[i].Place.ToString();

                // The player's own points are not overwritten here. SetPointsTextForce updates
                // them from score events instead.
                if (!_isUser)
                {
                    if(datas[i].Points == -1)
                    {
                        PointsText.text = Localer.GetText("Invite");
                    }
                    else
                    {
                        PointsText.text = datas[i].Points.ToString();
                    }

                   
                }
                return;
            }
        }
    }

    /// <summary>
    /// Only the player row reacts, and the shown number only ever goes up. For example, text "1200"
    /// with points 900 stays 1200. The text must hold an integer or int.Parse throws.
    /// </summary>
    public void SetPointsTextForce(int points)
    {
        if (_isUser)
        {
            int text_points = int.Parse(PointsText.text);
            if (text_points < points)
            {
                PointsText.text = points.ToString();
            }
        }
    }

    public virtual void DisableItem(int place)
    {
        NameText.text = string.Empty;
        PlaceText.text = place.ToString();
        PointsText.text = string.Empty;
        // Clears the texts but still shows the given place number, and hides the highlight.
        Highlight.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the player row shows the highlight. When needRepaint is set, every row gets white text
    /// and the dark highlight sprite, whether the row is highlighted or not.
    /// </summary>
    public void UpdateHighlight(int heartsCount, bool needRepaint = false)
    {
        if (_isUser)
        {
            Highlight.gameObject.SetActive(true);
            if (needRepaint)
            {
                PaintWhite();
            }
        }
        else
        {
            Highlight.gameObject.SetActive(false);
            if (needRepaint)
            {
                PaintWhite();
            }
        }
        UpdateEnvelope(heartsCount);
    }

    public void InviteButtonOnClick()
    {
        Singleton<GameManager>.Instance.Facebook.SendInviteForFriend(FacebookId);
    }

    public void EnvelopeButtonOnClick()
    {
        Singleton<GameManager>.Instance.Facebook.SendInviteForFriend(FacebookId);
    }

    /// <summary>
    /// The envelope is hidden whatever heartsCount is, so each UpdateHighlight call hides it again.
    /// </summary>
    public void UpdateEnvelope(int heartsCount)
    {
        EnvelopeButton.SetActive(false);
    }

    void PaintBlack()
    {
        NameText.color = Color.black;
        PlaceText.color = Color.black;
        PointsText.color = Color.black;
    }

    void PaintWhite()
    {
        // Sets all three texts to white and switches the highlight to the dark sprite.
        NameText.color = Color.white;
        PlaceText.color = Color.white;
        PointsText.color = Color.white;
        Highlight.sprite = DarkHighlight;
    }
}

public class LeaderBoardList : MonoBehaviour
{
    /// <summary>
    /// Rows are placed at START_Y - ITEMS_DY * index: row 0 sits at y 68 and row 5 at y -182.
    /// </summary>
    const int LIST_SIZE = 6;
    const float START_X = 148.0f;
    const float START_Y = 68.0f;
    const float ITEMS_DY = 50.0f;
    /// <summary>
    /// Animations run at this speed in local units per second, so moving one row (50 units) takes
    /// about 0.33 s.
    /// </summary>
    const float DYNAMIC_CHANGE_SPEED = 150.0f;
    const float DYNAMIC_CHANGE_DX = 50.0f;

    // PUBLIC MEMBERS
    public GameObject ScrollObject;  // scroll object with Scrollbar component

    // PRIVATE MEMBERS
    Scrollbar _scroll;
    /// <summary>
    /// These six pooled rows are created once in Init. ChangePositionsDynamic reorders this list so
    /// its order matches the rows' places on screen.
    /// </summary>
    List<PlayListItem> _scrollItems;
    /// <summary>
    /// This is the ranked entry list. After Refill it may be trimmed to six entries, while after
    /// RefillDynamic it holds everyone.
    /// </summary>
    List<LeaderboardData> _leaders;
    /// <summary>
    /// This is the UniqueId of the current user's entry, used to scroll the list to that user.
    /// </summary>
    int _currentUserId;
    int _level;
    int _maxScores;
    bool _needRepaint = false;
    /// <summary>
    /// This is the player's index in _leaders after MovePlayerUp. RefillDynamic compares it before
    /// and after to decide whether to animate.
    /// </summary>
    int _playersPlace;
	/// <summary>
	/// _inDynamicChange is true while a row animation is running. _needDynamicChange records a
	/// request that arrived during the animation, so it is replayed once the animation ends.
	/// </summary>
	bool _inDynamicChange = false;
	bool _needDynamicChange = false;
    bool _loadFacebookFriends = false;

    // ---------- ACTIONS ----------

    void Awake()
    {
        // The score-text event feeds SetPointsTextForce through the EventData overload. It is
        // unsubscribed in OnDestroy so the static event keeps no reference to a destroyed list.
        EventManager.OnScoreTextUpdatedEvent += UpdateUserLeaderBoard;
    }

    void OnDestroy()
    {
        EventManager.OnScoreTextUpdatedEvent -= UpdateUserLeaderBoard;
    }

    public void Init(int level, int maxScores, bool online = false)
    {
        _level = level;
        _maxScores = maxScores;

        _loadFacebookFriends = Singleton<GameManager>.Instance.Facebook.IsLoggedIn();
        // The scroll listener and the six rows are created only on the first Init. Later calls
        // reuse them, so the prefab chosen from the login state stays fixed even if the login
        // state changes.
        if (_leaders == null)
        {
            _scroll = ScrollObject.GetComponent<Scrollbar>();
            _scroll.onValueChanged.AddListener(OnScrollValueChanged);

            _scrollItems = new List<PlayListItem>();
            Object itemPrefab = null;
            if(_loadFacebookFriends)
            {
                itemPrefab = Resources.Load("Prefabs/UI/play_window/PlayListItemFacebook");
            }
            else
            {
                itemPrefab = Resources.Load("Prefabs/UI/play_window/PlayListItem");
            }

            for(int i=0; i<LIST_SIZE; ++i)
            {
                GameObject item = (GameObject)Instantiate(itemPrefab);
                item.transform.SetParent(transform);
                item.transform.localScale = Vector3.one;
                // Rows are stacked downward from START_Y and named by slot. ChangePositionsDynamic
                // renames them after reordering.
                item.transform.localPosition = new Vector3(START_X, START_Y - ITEMS_DY * i, 0.1f);
                item.name = "Item_" + i;
                _scrollItems.Add(item.GetComponent<PlayListItem>());
			}

			_leaders = new List<LeaderboardData>();
		}
        Refill(online);
    }

    public void Refill(bool online=false)
    {
        UserData user = Singleton<GameManager>.Instance.Settings.User;
        _leaders.Clear();

        int uniqueId = 0;
        // Slot i holds Facebook friend i if logged in and that friend exists, and otherwise a bot.
        // Here UniqueId and AvatarId both equal i.
        for (int i = 0; i < Consts.FAKE_ACCAUNTS_COUNT; i++)
        {
            LeaderboardData leaderData = new LeaderboardData();
            if (_loadFacebookFriends && Singleton<GameManager>.Instance.Facebook.FriendsList.Count > i)
            {
                FacebookFriend friend = Singleton<GameManager>.Instance.Facebook.FriendsList[i];
                leaderData.Name = friend.name;
                leaderData.UniqueId = uniqueId;
                leaderData.FacebookId = friend.id;
                if(friend.isInvited)
                {                   
                    leaderData.Points = (int)(friend.currentScore);
                }
                else
                {
                    leaderData.Points = -1;
                }
                
               
                leaderData.IsBot = false;
            }
            else
            {
                leaderData.Name = Localer.GetText("EnemyName_" + i);
                leaderData.UniqueId = uniqueId;
                leaderData.IsBot = true;
                // Bot points are a percentage of _maxScores from the table row for this level,
                // which is 1-based, hence _level - 1. For example, 40 with maxScores 5000 gives
                // 2000.
                leaderData.Points = (int)(Singleton<GameManager>.Instance.GameData.XMLfakePointsData[_level - 1].Percentages[i] * _maxScores / 100.0f);
            }

            leaderData.IsPlayer = false;
            leaderData.Place = 0;
            leaderData.AvatarId = uniqueId;
            _leaders.Add(leaderData);
            uniqueId++;

        }

        string userName = user.Name;
        foreach (KeyValuePair<string, UserData> pair in Singleton<GameManager>.Instance.Settings.Users)
        {
			LeaderboardData leaderData = new LeaderboardData();
            leaderData.Name = pair.Key;
            leaderData.UniqueId = uniqueId;
            // UniqueId advances only when an entry is added, so every id is the entry's position
            // in the list before sorting.
            if (_loadFacebookFriends && Singleton<GameManager>.Instance.Facebook.FriendsList.Count > uniqueId)
            {
                leaderData.FacebookId = LeaderBoard.LeaderboardManager.userID;
            }
            leaderData.Points = 0;
            leaderData.Place = 0;

            // The avatar index is taken from the stored user record with the same name as the key.
            leaderData.AvatarId = Singleton<GameManager>.Instance.Settings.Users[leaderData.Name].AvatarId;

            if (pair.Value.LevelsStates.ContainsKey(_level))
            {
                leaderData.Points = pair.Value.LevelsStates[_level].MaxPoints;
            }

            if (leaderData.Name == userName)
            {
                _currentUserId = leaderData.UniqueId;
                leaderData.IsPlayer = true;
                leaderData.IsBot = false;
                // In online mode the player's best is raised to the current match's StarPoints
                // when those are higher.
                if(online)
                {
                    int my_points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
                    if (my_points > leaderData.Points)
                    {
                        leaderData.Points = my_points;
                    }
                }
                _leaders.Add(leaderData);
                uniqueId++;
            }
            else if (leaderData.Points > 0)
            {
                leaderData.IsPlayer = false;
                leaderData.IsBot = false;
                _leaders.Add(leaderData);
                uniqueId++;
            }
        }

        // SortByPoints puts the highest points first. List.Sort is not stable, so entries with
        // equal points can come out in any order until MovePlayerUp runs.
        _leaders.Sort(SortByPoints);

        MovePlayerUp(true);
        // Scrolls so the player is visible and fills the six rows.
        SetCurrentItemNormStart();
    }

    public void RefillDynamic()
    {
		// Remembered so that rows are animated only when the player's rank actually changes.
		int playerPlaceBefore = _playersPlace;
        UserData user = Singleton<GameManager>.Instance.Settings.User;
        _leaders.Clear();

        int uniqueId = 0;
        for (int i = 0; i < Consts.FAKE_ACCAUNTS_COUNT; i++)
        {
			LeaderboardData leaderData = new LeaderboardData();
            if (_loadFacebookFriends && Singleton<GameManager>.Instance.Facebook.FriendsList.Count > i)
            {
                FacebookFriend friend = Singleton<GameManager>.Instance.Facebook.FriendsList[i];
                leaderData.Name = friend.name;
                leaderData.UniqueId = uniqueId;
                leaderData.FacebookId = friend.id;
                if (friend.isInvited)
                {
                    leaderData.Points = (int)(friend.currentScore);
                }
                else
                {
                    leaderData.Points = -1;
                }
                leaderData.IsBot = false;
            }
            else
            {
                leaderData.Name = Localer.GetText("EnemyName_" + i);
                leaderData.UniqueId = uniqueId;
                leaderData.Points = (int)(Singleton<GameManager>.Instance.GameData.XMLfakePointsData[_level - 1].Percentages[i] * _maxScores / 100.0f);
                leaderData.IsBot = true;
            }

            leaderData.IsPlayer = false;
            leaderData.Place = 0;
            leaderData.AvatarId = uniqueId;
            _leaders.Add(leaderData);
            uniqueId++;
        }

        string userName = user.Name;
        foreach (KeyValuePair<string, UserData> pair in Singleton<GameManager>.Instance.Settings.Users)
        {
			LeaderboardData leaderData = new LeaderboardData();
            leaderData.Name = pair.Key;
            leaderData.UniqueId = uniqueId;

            if (_loadFacebookFriends && Singleton<GameManager>.Instance.Facebook.FriendsList.Count > uniqueId)
            {
                leaderData.FacebookId = Singleton<GameManager>.Instance.Facebook.FriendsList[uniqueId].id;
            }
            leaderData.Points = 0;
            leaderData.Place = 0;

            leaderData.AvatarId = Singleton<GameManager>.Instance.Settings.Users[leaderData.Name].AvatarId;

            if (pair.Value.LevelsStates.ContainsKey(_level))
            {
                leaderData.Points = pair.Value.LevelsStates[_level].MaxPoints;
            }

            if (leaderData.Name == userName)
            {
                _currentUserId = leaderData.UniqueId;
                leaderData.IsPlayer = true;
                leaderData.IsBot = false;
                // Unlike Refill, this always merges the current match's StarPoints into the
                // player's entry.
                int my_points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
                if(my_points > leaderData.Points)
                {
                    leaderData.Points = my_points;
                }
                _leaders.Add(leaderData);
                uniqueId++;
            }
            else if (leaderData.Points > 0)
            {
                leaderData.IsPlayer = false;
                leaderData.IsBot = false;
                _leaders.Add(leaderData);
                uniqueId++;
            }
        }

        _leaders.Sort(SortByPoints);
		// Nothing is trimmed here, so every entry keeps its true place for InitItemDynamic to
		// match against.
		MovePlayerUp(false);

        for (int i = 0; i < _scrollItems.Count; i++)
        {
            _scrollItems[i].InitItemDynamic(_leaders);
            if (_scrollItems[i].IsUser())
            {
                // Moving the player row to the last sibling makes Unity UI draw it above the other
                // rows while they slide past each other.
                _scrollItems[i].transform.SetAsLastSibling();
            }
        }

        if (playerPlaceBefore != _playersPlace)
        {
			TryChangePositionsDynamic();
        }
    }

	void TryChangePositionsDynamic()
	{
		// If an animation is running, the request is only recorded, and
		// ContinueChangePositionsDynamic carries it out when that animation finishes.
		_needDynamicChange = true;
		if(!_inDynamicChange)
		{
			ChangePositionsDynamic();
		}
	}

	void ContinueChangePositionsDynamic()
	{
		// Runs after the longest tween. It clears the running flag and starts another pass only if
		// a change was requested in the meantime.
		_inDynamicChange = false;
		if (_needDynamicChange)
		{
			ChangePositionsDynamic();
		}
	}

    public void ChangePositionsDynamic()
    {
		_needDynamicChange = false;
		_inDynamicChange = false;

        // Finds the last active row. The scan starts at index 1, so row 0 counts as active, and
        // with all rows active maxItem stays 5.
        int maxItem = LIST_SIZE - 1;
        for (int i = 1; i < _scrollItems.Count; i++)
        {
            if(!_scrollItems[i].gameObject.activeSelf)
            {
                maxItem = i - 1;
                break;
            }
        }

        List<PlayListItem> disabledList = new List<PlayListItem>();
        // Inactive trailing rows are set aside so that only visible rows are sorted by place. They
        // are then re-appended at the end.
        for (int i = LIST_SIZE-1; i > maxItem; i--)
        {
            disabledList.Add(_scrollItems[i]);
            _scrollItems.RemoveAt(i);
        }

        _scrollItems.Sort(SortByPlace);

        for(int i=0; i<disabledList.Count; ++i)
        {
            _scrollItems.Add(disabledList[i]);
        }
        disabledList.Clear();

        float maxAnimateTime = 0.0f;
        for (int i = 0; i <= maxItem; i++)
		{
            GameObject item = _scrollItems[i].gameObject;
            float needY = START_Y - ITEMS_DY * i;

            item.name = "Item_" + i;

            // Only rows whose y differs from their slot are tweened. Time is distance over speed,
            // so moving from y 68 to -32 (100 units) takes about 0.67 s.
            if (needY != item.transform.localPosition.y)
			{

                float animateTime = Mathf.Abs(needY - item.transform.localPosition.y) / DYNAMIC_CHANGE_SPEED;
				_inDynamicChange = true;

                // Cancelling any running tween on the row first keeps an older target from
                // competing with the new one.
                LeanTween.cancel(item);
                LeanTween.moveLocalY(item, needY, animateTime).setEase(LeanTweenType.easeInOutSine);

                maxAnimateTime = Mathf.Max(maxAnimateTime, animateTime);
			}
        }

		if (_inDynamicChange)
		{
			// The 0.01 s margin lets every tween finish before the next pass reads the rows'
			// positions.
			Invoke("ContinueChangePositionsDynamic", maxAnimateTime + 0.01f);
		}
	}

	void MovePlayerUp(bool remove_middle=true)
	{
        _playersPlace = 0;
        // Finds the player's index in the sorted list. If the player is absent, it stays 0.
        for (int i = 0; i < _leaders.Count; i++)
        {
            if(_leaders[i].IsPlayer)
            {
                _playersPlace = i;
                break;
            }
        }
        // Moves the player upward past neighbours with equal points, so ties rank the player
        // first. For example, points 900, 500, 500 (player), 300 end with the player at index 1,
        // place 2.
        for (int i = _playersPlace - 1; i >= 0; i--)
        {
            if (_leaders[i].Points <= _leaders[i + 1].Points)
            {
                LeaderboardData temp = _leaders[i];
                _leaders[i] = _leaders[i + 1];
                _leaders[i + 1] = temp;
                _playersPlace = i;
            }
            else
            {
                break;
            }
        }

        // Places are assigned before any trimming, so rows keep the true rank even when entries in
        // between are removed.
        for (int i = 0; i < _leaders.Count; i++)
        {
            LeaderboardData temp = _leaders[i];
            temp.Place = i + 1;
            _leaders[i] = temp;
        }

        if(remove_middle)
        {
            // Не отображаем результаты игроков которые имеют очков меньше чем пользователь но находятся выше в списке
            // Такая ситуация может возникнуть только у рандомных результатов ( у друзей в facebook )
            if (_playersPlace > 5)
            {
                // For example, with the player at index 8, indices 4–6 are removed. The top four
                // remain, then the entry just above the player, then the player at index 5, the
                // last visible row.
                _leaders.RemoveRange(4, _playersPlace - 5);
            }
            // After trimming the middle, only the first six entries are kept.
            if (_leaders.Count > LIST_SIZE)
            {
                _leaders.RemoveRange(LIST_SIZE, _leaders.Count - LIST_SIZE);
            }
        }
    }

    static int SortByPoints(LeaderboardData o1, LeaderboardData o2)
    {
        // Negating the comparison sorts by points from highest to lowest.
        return -1 * o1.Points.CompareTo(o2.Points);
    }

    static int SortByPlace(PlayListItem o1, PlayListItem o2)
    {
        // Sorts rows by their cached place from lowest to highest, so first place comes first.
        return o1.GetPlace().CompareTo(o2.GetPlace());
    }

    void SetCurrentItemNormStart()
    {
        // Six or fewer entries fit without scrolling. In both branches the scrollbar is hidden,
        // but with more entries its value is still set so the window starts near the player.
        if (_leaders.Count < LIST_SIZE + 1)
        {
            _scroll.value = 0;
            _scroll.gameObject.SetActive(false);
        }
        else
        {
            _scroll.gameObject.SetActive(false);
            _scroll.value = ItemNumberToNorm(_currentUserId);
        }

        UpdateScrollList();
    }

    void UpdateScrollList()
    {
        // The scroll value picks the first leader shown. Rows past the end of the list are hidden,
        // and each visible row gets leaderId + 1 as its place.
        int leaderId = NormToItemNumber(_scroll.value);
        for (int i = 0; i < LIST_SIZE; i++)
        {
            if (leaderId >= _leaders.Count)
            {
                _scrollItems[i].gameObject.SetActive(false);
            }
            else
            {
                _scrollItems[i].gameObject.SetActive(true);
                _scrollItems[i].InitItem(_leaders[leaderId], (leaderId + 1));
            }
            leaderId++;
        }
        SelectItem();
    }

    void SelectItem()
    {
        for (int i = 0; i < LIST_SIZE; i++)
        {
            // Passes 0 hearts and the sticky repaint flag to every row.
            _scrollItems[i].UpdateHighlight(0, _needRepaint);
        }
    }

    void OnScrollValueChanged(float value)
    {
        // Refills the six rows from the new scroll position the same way UpdateScrollList does,
        // and then reapplies highlights.
        int leaderId = NormToItemNumber(_scroll.value);
        for (int i = 0; i < LIST_SIZE; i++)
        {
            if (leaderId >= _leaders.Count)
            {
                _scrollItems[i].gameObject.SetActive(false);
            }
            else
            {
                _scrollItems[i].gameObject.SetActive(true);
                _scrollItems[i].InitItem(_leaders[leaderId], (leaderId + 1));
            }
            leaderId++;
        }
        SelectItem();
    }

    int NormToItemNumber(float norm)
    {
        // Zero always means the top of the list.
        if (norm == 0)
        {
            return 0;
        }

        int count = _leaders.Count;
        // The scroll range covers count - 6 steps plus half a step. For example, with 10 entries
        // one step is 1/4.5 ≈ 0.222, and a value of 1 maps to index 4, showing entries 4 to 9.
        float oneItemSize = 1.0f / ((count - LIST_SIZE) + 0.5f);

        return (int)(norm / oneItemSize);
    }

    float ItemNumberToNorm(int itemId)
    {
        int itemNum = 0;
        for(int i=0; i<_leaders.Count; ++i)
        {
            if(_leaders[i].UniqueId == itemId)
            {
                itemNum = i;
                break;
            }
        }

        int count = _leaders.Count;

        // If the player is in the first six entries, the window stays at the top. This also
        // happens when the id is not found, since itemNum then stays 0.
        if (itemNum < LIST_SIZE)
        {
            return 0.0f;
        }

        // When fewer than six entries remain from the player onward, itemNum becomes count - 6,
        // which is the start of the last full page. For example, count 10 and index 7 become 4,
        // giving 4/4.5 ≈ 0.889.
        int remain = count - itemNum;
        if (remain < LIST_SIZE)
        {
            // offset so that highlighted element would be in the middle instead of the end
            itemNum -= LIST_SIZE - remain;
        }
        float oneItemSize = 1.0f / ((count - LIST_SIZE) + 0.5f);
        return itemNum * oneItemSize;
    }

    /// <summary>
    /// Once set, the flag is never cleared here, so every later SelectItem repaints the rows.
    /// </summary>
    public void SetNeedRepaint()
    {
        _needRepaint = true;
    }

    public void UpdateUserLeaderBoard(int points)
    {
        int level = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
        // Creates an opened, uncompleted, zero-star progress entry for the current level if none
        // exists, so the MaxPoints comparison below has an entry to read.
        if (!Singleton<GameManager>.Instance.Player.LevelsStates.ContainsKey(level))
        {
            LevelProgress levelProgress = new LevelProgress();
            levelProgress.Id = level;
            levelProgress.Stars = 0;
            levelProgress.Opened = true;
            levelProgress.Completed = false;
            Singleton<GameManager>.Instance.Player.LevelsStates.Add(level, levelProgress);
        }
        // The leaderboard is rebuilt only when the new points beat the stored best, and that best
        // is updated first.
        if(points > Singleton<GameManager>.Instance.Player.LevelsStates[level].MaxPoints)
        {
            Singleton<GameManager>.Instance.Player.LevelsStates[level].MaxPoints = points;
            RefillDynamic();
        }
    }

    void UpdateUserLeaderBoard(EventData e)
    {
        // Rows exist only after Init, so score events that arrive earlier are ignored.
        if (_scrollItems != null)
        {
            // The event payload's "points" value is unboxed to int and offered to every row, but
            // only the player row can change.
            int points = (int)e.Data["points"];
            for (int i = 0; i < _scrollItems.Count; i++)
            {
                _scrollItems[i].SetPointsTextForce(points);
            }
        }
    }
}
