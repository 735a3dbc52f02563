/*
 * Runs the end-of-level results window for the match-three board. OpenForm fills the labels from
 * the player's MatchBoardData and starts StartAnimatingStatistic, a coroutine that awards star and
 * badge gold, turns leftover moves into score points through tweens, reveals the collected-object
 * counts, records the win and sells sellable inventory for gold. Score changes are sent out as
 * OnAddScorePoints events, and the leaderboard is then refreshed from _data.Scores.StarPoints. A
 * mouse press seen in Update sets _skippedAnimation, which cuts every WaitOrSkip pause short and
 * makes the moves tween finish at once. ReInit, called from Start, must have resolved the child
 * objects before OpenForm uses them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using static GameData;

public class StatisticWindowUIController : BaseUIController
{
    /// <summary>
    /// Seconds waited before the sequence starts and again after the gold is counted.
    /// </summary>
    private const float DELAY_TIME = 1f;
    /// <summary>
    /// Seconds per leftover move for the move-to-points tween; when the total passes one second the
    /// code switches to MIN_EXTRA_MOVE_TIME, then to a flat one second.
    /// </summary>
    private const float EXTRA_MOVE_TIME = 0.12f;
    private const float MIN_EXTRA_MOVE_TIME = 0.04f;
    private const int MIN_EXTRA_MOVE_RATE = 7;

    /// <summary>
    /// Both prefabs are loaded from Resources in Start, which replaces any value set in the
    /// Inspector.
    /// </summary>
    public Object BadgeCompletePrefab;
    public Object PopupPrefab;

    /// <summary>
    /// Worked out in OpenForm and kept so the coroutine can write them back to the labels when it
    /// reveals the other counts.
    /// </summary>
    private string _caveResult = "0/0";
    private string _battleResult = "0/0";
    /// <summary>
    /// Indexed by (int)ResourceType; ReInit fills only the Gold slot.
    /// </summary>
    private Text[] _resourcesCounters;
    private LeaderBoardList _leaderBoard;

    private StarsController _starsController;
    private GameObject _badge;
    private GameObject _badgeIcon;
    private Text _levelNameText;
    private Text _chestsCountText;
    private Text _caveCountText;
    private Text _battleCountText;
    private Text _rocksCountText;
    private Text _cratesCountText;
    private Text _movesLeftCountText;
    private GameObject _movesLeftText;
    private GameObject _okBtn;
    private GameObject _restartBtn;

    private MatchLevelData _data;
    /// <summary>
    /// Set by Update on a mouse press and cleared near the start of each results sequence; while it
    /// is set, WaitOrSkip returns at once.
    /// </summary>
    private bool _skippedAnimation;
    private ZActionWorker _worker;
    /// <summary>
    /// True once leftover moves have been turned into points, or from the start in relaxed mode,
    /// where no tween runs; if it is still false after the wait, the tween is cancelled.
    /// </summary>
    private bool _movePointsAdded = false;

    public PopupTrigger _popupTrigger;

    /// <summary>
    /// Gate for both buttons: false from OpenForm until ShowButton runs.
    /// </summary>
    private bool _canClose;

    /// <summary>
    /// Sellable items removed from the inventory at the end of the sequence, and their total Cost,
    /// both handed to the selling form by the OK button.
    /// </summary>
    private UserData.DictInventoryItems _inventoryItemsForSale;
    private int _totalItemsValue;

    private bool _isRelaxedMode;

    public StatisticWindowUIController()
    {
    }
    /// <summary>
    /// The events are static, so each subscription made here is removed in OnDestroy; otherwise
    /// they would keep calling into a destroyed window.
    /// </summary>
    protected override void Awake()
    {
        _worker = new ZActionWorker();

        EventManager.OnStatisticSendOk += OnStatisticSendOk;
        EventManager.OnStatisticSendFail += OnStatisticSendFail;
    }

    protected override void OnDestroy()
    {
        EventManager.OnStatisticSendOk -= OnStatisticSendOk;
        EventManager.OnStatisticSendFail -= OnStatisticSendFail;
    }

    private void OnStatisticSendOk(EventData e)
    {
    }

    private void OnStatisticSendFail(EventData e)
    {
    }

    public override bool OpenForm(EventData e)
    {
        TryRescale();

        // Read before UpdateMovesCounterForce and CountStars, which both branch on it.
        _isRelaxedMode = Singleton<GameManager>.Instance.Player.RelaxedMode;
        _badgeIcon.SetActive(false);

        int levelNum = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
        _data = Singleton<GameManager>.Instance.Player.MatchBoardData;

        // Outside relaxed mode this seeds the moves label with the real count, which
        // UpdateMovesCounter later parses as the previous value.
        UpdateMovesCounterForce(_data.MoveCount);

        _levelNameText.text = Localer.GetText("LevelName") + " " + Singleton<GameManager>.Instance.Player.CurrentLevelNumberGlobal;

        _chestsCountText.text = "0/" + _data.BadgeStatistic.TrasureChestsTotal;

        // Reset on every open so results from an earlier level do not carry over.
        _caveResult = "0/0";
        _battleResult = "0/0";

        _caveCountText.text = _caveResult;
		_battleCountText.text = _battleResult;

		// Only cave and battle areas change these results; with several areas of one kind, the
		// last one enumerated decides. An area with no cave or battle data counts as 0/1.
		foreach (var item in _data.AreaData)
		{
			if (item.Value.BoardType == BoardType.Cave)
            {
                if (item.Value.CaveData != null)
                {
                    if (item.Value.CaveData.Completed)
                    {
                        _caveCountText.text = "1/1";
                        _caveResult = "1/1";
                    }
                    else
                    {
                        _caveCountText.text = "0/1";
                        _caveResult = "0/1";
                    }
                }
				else
				{
					_caveCountText.text = "0/1";
                    _caveResult = "0/1";
                }
            }

            // BoardType.None is counted as a battle area.
            if (item.Value.BoardType == BoardType.Battle || item.Value.BoardType == BoardType.None)
            {
                if (item.Value.BattleData != null)
                {
                    if (item.Value.BattleData.Finished)
                    {
                        _battleCountText.text = "1/1";
                        _battleResult = "1/1";
                    }
                    else
                    {
                        _battleCountText.text = "0/1";
                        _battleResult = "0/1";
                    }
                }
				else
				{
					_battleCountText.text = "0/1";
                    _battleResult = "0/1";
                }
            }
		}

        // These counters show zero of the total until the moves have been turned into points.
        _rocksCountText.text = "0/" + _data.BadgeStatistic.ItemsInStonesTotal;
        _cratesCountText.text = "0/" + _data.BadgeStatistic.TotalCrates;

        // Only the key's presence matters; its value is never read. The flag gates the badge gold,
        // the badge score bonus and recording the win.
        bool giveMoveBonus = e.Data.ContainsKey("giveMoveBonus");
        gameObject.SetActive(true);

        int starsCount = 0;
        // A badge always yields three stars, whatever the score.
        if (_data.BadgeStatistic.Badge)
        {
            starsCount = 3;
        }
        else
        {
            starsCount = CountStars(giveMoveBonus);
        }

        _starsController.PlayStars(starsCount);

        _leaderBoard.Init(levelNum, _data.Scores.StarPointsNeeded[2], false);

        EventData eventData = new EventData("OnHideLevelTilesClearedNotify");
        Singleton<GameManager>.Instance.EventManager.CallOnHideLevelTilesClearedNotify(eventData);

        EventData pointsData = new EventData("OnPointsCountChangedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnPointsCountChangedEvent(pointsData);

        _leaderBoard.UpdateUserLeaderBoard(_data.Scores.StarPoints);

        // The sequence runs as a coroutine on this object; the buttons hidden below come back only
        // at its end, through ShowButton.
        StartCoroutine(StartAnimatingStatistic(giveMoveBonus, starsCount));

        _canClose = false;
        _okBtn.SetActive(false);
        _restartBtn.SetActive(false);

        return true;
    }

    //-----------------------------------------------------------------------------------
    IEnumerator WaitOrSkip(float delay)
    {
        // Counts frame time instead of using WaitForSeconds, so a skip set mid-wait ends it on the
        // next frame; if the flag is already set, it ends without yielding.
        float timer = 0f;
        while (timer < delay && !_skippedAnimation)
        {
            timer += Time.deltaTime;
            yield return null;
        }
    }
    
    //-----------------------------------------------------------------------------------
    private int CountStars(bool giveMoveBonus)
    {
        // The score includes the bonus the leftover moves will earn later, so the stars shown at
        // once match the final score. The loop tests three, two, then one star and returns i+1 as
        // soon as the points above threshold i-1 fill the band up to threshold i, which amounts to
        // pts >= StarPointsNeeded[i].
        int pts = _data.Scores.StarPoints;
        if (!_isRelaxedMode)
        {
            pts += _data.MoveCount * MatchConsts.POINTS_FOR_MOVE_BONUS;
        }

        float needed = 0f;
        int temp = pts;

        // With thresholds 1000, 2000 and 3000 and 2500 points: i=2 leaves 500 of a 1000 band, so
        // prc is 0.5 and the test fails; i=1 leaves 1500 of 1000, clamped to 1, so 1 - 1 = 0 and
        // it returns 2.
        for (int i = 2; i >= 0; i--)
        {
            pts = temp;
            // With zero or fewer points the threshold maths is skipped and pts ends at 0, so prc
            // becomes 1 and no star is granted.
            if (pts > 0)
            {
                if (i > 0)
                {
                    needed = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i] - Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i-1];
                    pts -= Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i-1];
                }
                else
                {
                    needed = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i];
                }
            }

            if (pts < 0)
            {
                pts = 0;
            }

            float prc = 0f;
            if (needed > 0)
            {
                // pts is an int and needed a float, so this is a float division.
                prc = pts / needed;
            }

            if (prc > 1f)
            {
                prc = 1f;
            }

            prc = 1f - prc;

            if (prc == 0)
            {
                return i+1;
            }
        }
		
        // Reached only when the score is below the first threshold.
        return 0;

    }

    //-----------------------------------------------------------------------------------
    IEnumerator StartAnimatingStatistic(bool giveMoveBonus, int starsCount)
    {
        // Gives the window and the star animation time to appear before counting starts.
        yield return new WaitForSeconds(DELAY_TIME);

        // In relaxed mode no move tween is started, so the moves are marked as handled and the
        // cancel below does not run.
        _movePointsAdded = _isRelaxedMode;

        // Cleared after the opening wait, so a press during that first second skips nothing.
        _skippedAnimation = false;

        if (starsCount > 0)
        {
            int gold = 0;
            // Star n is worth n * GOLD_PER_STAR, so the total is GOLD_PER_STAR * n(n+1)/2; three
            // stars give 6 * GOLD_PER_STAR.
            for (int i = 1; i <= starsCount; i++)
            {
                gold += (i * Consts.GOLD_PER_STAR);
            }
            _data.CollectedResources[ResourceType.Gold] += gold;
        }

        int rewardForBadge = 0;
        if (_data.BadgeStatistic.Badge && giveMoveBonus)
        {
            rewardForBadge = Consts.REWARD_FOR_BADGE;
        }

        {
            // The level's whole Gold amount, including gold collected on the board, is counted up
            // on screen and added to the user's global gold once, here.
            _data.CollectedResources[ResourceType.Gold] += rewardForBadge;
            CreateCounterForResource(ResourceType.Gold);
            Singleton<GameManager>.Instance.Settings.User.AddGoldGlobal((int)_data.CollectedResources[ResourceType.Gold]);
        }

        yield return StartCoroutine(WaitOrSkip(DELAY_TIME));

        {
            // Moves count to points

            float atime = 0.1f;

            // At EXTRA_MOVE_TIME per move, up to eight moves take at most 0.96 s, with a popup for
            // every move. From nine moves (1.08 s) the rate drops to 0.04 s with a popup every
            // five moves. From 26 moves (1.04 s) the tween is capped at one second with a popup
            // every seven moves.
            if (!_isRelaxedMode)
            {
                atime = EXTRA_MOVE_TIME * _data.MoveCount;
                int movesToPopup = 1;

                if (atime > 1f)
                {
                    atime = MIN_EXTRA_MOVE_TIME * _data.MoveCount;
                    movesToPopup = 5;
                }

                if (atime > 1f)
                {
                    atime = 1f;
                    movesToPopup = 7;
                }
                

                int popupCount = 0;


                // The tween counts the label down from MoveCount to zero. On each frame
                // UpdateMovesCounter2 awards points for the moves dropped since the last frame,
                // and popupCount carries over between frames through the closure.
                LeanTween.value(_movesLeftCountText.gameObject, _data.MoveCount, 0, atime).setOnUpdate((float val) =>
                {
                    UpdateMovesCounter2((int)val, ref popupCount, movesToPopup);

                }).setOnComplete(() =>
                {
                    // Set before the final call so the cancel check sees the moves as converted;
                    // UpdateMovesCounter then awards whatever moves remain between the last
                    // frame's value and zero.
                    _movePointsAdded = true;

                    UpdateMovesCounter(0, ref popupCount, movesToPopup);
                });
            }

            // In relaxed mode this is a plain 0.1 s pause.
            yield return StartCoroutine(WaitOrSkip(atime));

            if (!_movePointsAdded)
            {
                // Passing true makes LeanTween run the completion callback, so a skipped tween
                // still turns all remaining moves into points.
                LeanTween.cancel(_movesLeftCountText.gameObject, true);
            }
            {
                // A badge shows three stars even if the score fell short; GiveArtificialPoints
                // then lifts the score past the three-star threshold so the two agree.
                if (_data.BadgeStatistic.Badge && Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.Stars < 3)
                {
                    GiveArtificialPoints();
                }
            }
        }

        // Revealed only now, after the moves have been turned into points.
        _chestsCountText.text = _data.BadgeStatistic.TrasureChestsOpened + "/" + _data.BadgeStatistic.TrasureChestsTotal;
        _caveCountText.text = _caveResult;
		_battleCountText.text = _battleResult;
		_rocksCountText.text = _data.BadgeStatistic.ItemsInStonesCollected + "/" + _data.BadgeStatistic.ItemsInStonesTotal;
        _cratesCountText.text = _data.BadgeStatistic.ClearedCrates + "/" + _data.BadgeStatistic.TotalCrates;

        if (_data.BadgeStatistic.Badge && giveMoveBonus)
        {
            // A fixed 250-point bonus, sent from the badge's on-screen position.
            GivePoints(_badge, 250);

            _leaderBoard.UpdateUserLeaderBoard(_data.Scores.StarPoints);

            _badgeIcon.SetActive(true);
            MusicManager.playSound("rewarding chime 55");

        }

        // Runs whether or not giveMoveBonus was given; with no badge it only refreshes the popup.
        TryGetRewardForBadges();

        // The win is recorded only when the bonus flag is present and
        // RestoreLevelNumberAfterLevelList is zero.
        if (giveMoveBonus && Singleton<GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList == 0)
        {
            Singleton<GameManager>.Instance.Player.OnWinLevel(Singleton<GameManager>.Instance.Player.CurrentLevelNumber, Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.Stars, _data.BadgeStatistic.Badge, Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints);
            UpdateBadgePopoup();
        }

        yield return new WaitForSeconds(0.5f);
        _inventoryItemsForSale = new UserData.DictInventoryItems();
        _totalItemsValue = 0;
        // Iterates a copy of the inventory, so setting counts to zero inside the loop does not
        // change the collection being enumerated.
        foreach (KeyValuePair<ItemType, int> kvp in new List<KeyValuePair<ItemType, int>>(Singleton<GameManager>.Instance.Player.InventoryItems))
        {
            // Only items with a positive count whose data marks them sellable are taken. Each one
            // is cleared from the inventory and adds count * Cost; for example, 3 items of cost 20
            // add 60.
            if (kvp.Value > 0 && Singleton<GameManager>.Instance.GameData.XMLItemsData.ItemsData[kvp.Key].IsCanSell)
            {
                _inventoryItemsForSale.Add(kvp.Key, kvp.Value);
                _totalItemsValue += kvp.Value * (Singleton<GameManager>.Instance.GameData.XMLItemsData.ItemsData[kvp.Key].Cost);
                Singleton<GameManager>.Instance.Player.InventoryItems[kvp.Key] = 0;
            }
        }

        // The gold is granted and the settings saved before the buttons appear, so the player
        // keeps the value even without opening the selling form.
        Singleton<GameManager>.Instance.Player.AddGoldGlobal(_totalItemsValue);
        Singleton<GameManager>.Instance.Settings.Save(true);
        ShowButton();
    }


    /// <summary>
    /// Ends the sequence; the button handlers act only after this.
    /// </summary>
    private void ShowButton()
    {
        _restartBtn.SetActive(true);
        _okBtn.SetActive(true);

        _canClose = true;
    }

    //-----------------------------------------------------------------------------------
    private void TryGetRewardForBadges()
    {
        // Each badge earned raises the user's BadgesStage by one; the reward animation starts half
        // a second later.
        if (_data.BadgeStatistic.Badge)
        {
            LeanTween.delayedCall(0.5f, () =>
            {
                BadgeCompleteAnimation(Consts.REWARD_FOR_BADGE);
            });

            int badgesStage = Singleton<GameManager>.Instance.Settings.User.BadgesStage;

            Singleton<GameManager>.Instance.Settings.User.BadgesStage = badgesStage + 1;
        }

        UpdateBadgePopoup();
    }

    //-----------------------------------------------------------------------------------
    void BadgeCompleteAnimation(int amount)
    {
        // Created under this window, then placed 0.2 units above the badge icon in world space.
        GameObject badgeCompleteAnim = Instantiate(BadgeCompletePrefab, transform.position, transform.rotation) as GameObject;
        badgeCompleteAnim.transform.SetParent(transform, false);
        badgeCompleteAnim.transform.position = _badgeIcon.transform.position + new Vector3(0, 0.2f);
        badgeCompleteAnim.GetComponent<BadgeCompleteAnimation>().PlayAnimation(amount);
        Singleton<GameManager>.Instance.Settings.User.AddGoldGlobal(0);
    }

    private void CreateCounterForResource(ResourceType res)
    {
        // Counts the label from 0 to the collected amount over one second. The text and the
        // counting sound change only when the integer value changes, so the sound plays once per
        // unit, not once per frame.
        LeanTween.value(_resourcesCounters[(int)res].gameObject, 0, _data.CollectedResources[res], 1f).setOnUpdate((float val) =>
        {
            string oldVal = _resourcesCounters[(int)res].text;
            string newVal = ((int)val).ToString();

            if (oldVal != newVal)
            {
                _resourcesCounters[(int)res].text = newVal;
                MusicManager.playSingleSound("level_summary_counting");
            }
        });
    }

    /// <summary>
    /// Turns the anchored position into coordinates with x measured from the left edge and y
    /// measured downward from the top of the design resolution; anchored (0,0) maps to the centre,
    /// (W/2, H/2).
    /// </summary>
    private void GivePoints(GameObject gameObject, int points)
    {
        EventData ed = new EventData("OnAddScorePoints");

        RectTransform rt = gameObject.GetComponent<RectTransform>();
        ed.Data["x"] = (int)(rt.anchoredPosition.x + UIConsts.DESIGN_RESOLUTION.x / 2);
        ed.Data["y"] = (int)((UIConsts.DESIGN_RESOLUTION.y / 2) - rt.anchoredPosition.y);
        ed.Data["points"] = points;
        ed.Data["dontneedanim"] = true;

        Singleton<GameManager>.Instance.EventManager.CallOnAddScorePoints(ed);

    }

    private void GiveArtificialPoints()
    {
        // Brings the score to the three-star threshold plus a random extra of 0 to 49, since
        // Random.Range with int bounds excludes the upper one.
        int pts = (Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[2] - _data.Scores.StarPoints) + Random.Range(0,50);

        EventData ed = new EventData("OnAddScorePoints");
        ed.Data["dontneedanim"] = true;
        ed.Data["x"] = 0;
        ed.Data["y"] = 0;
        ed.Data["points"] = pts;

        Singleton<GameManager>.Instance.EventManager.CallOnAddScorePoints(ed);
    }

    private void Start()
    {
        // Loaded before ReInit, which hands PopupPrefab to the popup trigger.
        BadgeCompletePrefab = Resources.Load("Prefabs/UI/statistic_window/BadgeCompleteAnimation", typeof(GameObject)) as GameObject;
        PopupPrefab = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");

        ReInit();

        // The window stays hidden until OpenForm activates it.
        gameObject.SetActive(false);
    }

    private void Update()
    {
        _worker.UpdateActions(Time.deltaTime);

        if (!_skippedAnimation)
        {
            // GetMouseButton is true while the button is held, so a press held across the reset
            // sets the flag again on the next frame.
            if (Input.GetMouseButton(0))
            {
                _skippedAnimation = true;
            }
        }
    }

    public void StatisticWindowOkButtonOnClick()
    {
        // Ignored until the results sequence has finished.
        if (!_canClose)
        {
            return;
        }

        Hide();
        // Early levels go straight to the main menu.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumberGlobal < 2)
        {
            ToNextScene();
        }
        else
        {
            
            // The selling form is skipped only when nothing was sold and everything is upgraded;
            // otherwise it opens with the sold items and their total value.
            if(_inventoryItemsForSale.Count == 0 && Singleton<GameManager>.Instance.Player.IsAllUpgraded())
            {
                ToNextScene();
            }
            else
            {
                Singleton<GameManager>.Instance.Player.FirstItemWasFounded = true;
                EventData ed = new EventData("OnOpenFormNeededEvent");

                ed.Data["form"] = UIConsts.FORM_ID.SELLING_ITEMS;
                ed.Data["items"] = _inventoryItemsForSale;
                ed.Data["value"] = _totalItemsValue;

                Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(ed);
            }
        }
    }

    private void ToNextScene()
    {
        // Cleared so that the next results window records its win (see the check before
        // OnWinLevel).
        Singleton<GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList = 0;
        if (!Consts.SWITCH_MUSIC_IN_START)
        {
            MusicManager.PlayMapTrack();
        }
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
        Singleton<GameManager>.Instance.Player.JustAfterWinLevel = true;
    }

    public void StatisticWindowRestartButtonOnClick()
    {
        if (!_canClose)
        {
            return;
        }

        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
    }

    public override void ReInit()
    {
        base.ReInit();

        // Children are found by exact name; if one is missing, the .gameObject or GetComponent
        // call on it throws here.
        _okBtn = transform.Find("StatisticWindowOkButton").gameObject;
        _restartBtn = transform.Find("StatisticWindowRestartButton").gameObject;
        _badge = transform.Find("StatisticWindowBadge").gameObject;
        _badgeIcon = _badge.transform.Find("Badge").gameObject;
        Transform innerData = transform.Find("StatisticWindowInnerData");

        _levelNameText = innerData.Find("LevelNameText").GetComponent<Text>();
        _chestsCountText = innerData.Find("ChestsCountText").GetComponent<Text>();
        _caveCountText = innerData.Find("CaveCountText").GetComponent<Text>();
		_battleCountText = innerData.Find("BattleCountText").GetComponent<Text>();
		_rocksCountText = innerData.Find("RocksCountText").GetComponent<Text>();
        _cratesCountText = innerData.Find("CratesCountText").GetComponent<Text>();

        Text movesLeftText = innerData.Find("MovesLeftText").GetComponent<Text>();
        movesLeftText.text = Localer.GetText("MovesLeft");

        _movesLeftCountText = innerData.Find("MovesLeftCountText").GetComponent<Text>();

        _movesLeftText = innerData.Find("MovesLeftText").gameObject;

        _starsController = transform.Find("StatisticWindowStars").gameObject.GetComponent<StarsController>();
        
        Transform parentForPopup = transform;
        
        // The trigger is added to the badge object in code and given the prefab loaded in Start.
        _popupTrigger = _badge.AddComponent<PopupTrigger>();
        _popupTrigger.SetPopupPrefab(PopupPrefab);
        _popupTrigger.SetParentForPopup(parentForPopup);
        _popupTrigger.SetTextId("badge_rules");
        _popupTrigger.enabled = true;

        UpdateBadgePopoup();

        // Sized for three ResourceType slots; only Gold is wired to a label.
        _resourcesCounters = new Text[3];
        _resourcesCounters[(int)ResourceType.Gold] = innerData.Find("FoodCounter").GetComponent<Text>();
        _resourcesCounters[(int)ResourceType.Gold].text = "0";

        _leaderBoard = transform.Find("LeaderBoardList").GetComponent<LeaderBoardList>();
    }

    private void UpdateBadgePopoup()
    {
        // Takes the popup instance from the trigger and rewrites its texts on every call, so it
        // always shows the current reward amount.
        Transform t = _popupTrigger.GetPopupScript().transform;
        Text text = t.Find("NeededText").GetComponent<Text>();
        text.text = Localer.GetText("BadgesNeeded");
        text = t.Find("RewardAmount").GetComponent<Text>();
        text.text = Consts.REWARD_FOR_BADGE.ToString();
    }

    private void UpdateMovesCounterForce(int counter)
    {
        // In relaxed mode the moves label and its caption are hidden instead of updated.
        if (!_isRelaxedMode)
        {
            string newVal = counter.ToString();
            _movesLeftCountText.text = newVal;
        }
        else
        {
            _movesLeftCountText.gameObject.SetActive(false);
            _movesLeftText.SetActive(false);
        }
    }

    /// <summary>
    /// Awards points for the moves the label dropped since its last value: diff moves times
    /// POINTS_FOR_MOVE_BONUS. popupCount collects the dropped moves; once it reaches movesToPopup,
    /// the popup text is sent and the count drops by movesToPopup. With movesToPopup 5 and drops of
    /// 2, 2 and 2, the third call reaches 6, shows the popup and leaves 1.
    /// </summary>
    private void UpdateMovesCounter(int counter, ref int popupCount, int movesToPopup)
    {
        string oldVal = _movesLeftCountText.text;
        string newVal = counter.ToString();

        if (oldVal != newVal)
        {
            _movesLeftCountText.text = newVal;
            MusicManager.playSingleSound("level_summary_counting");

            // The label must hold an integer here; OpenForm set it from MoveCount.
            int diff = int.Parse(oldVal) - counter;

            popupCount += diff;

            if(popupCount >= movesToPopup)
            {
                AddScorePoints(diff * MatchConsts.POINTS_FOR_MOVE_BONUS, false);
                popupCount -= movesToPopup;
            }
            else
            {
                AddScorePoints(diff * MatchConsts.POINTS_FOR_MOVE_BONUS, true);
            }



            EventData ed = new EventData("OnChangeMovesEvent");

            ed.Data["textonly"] = true;
            ed.Data["count"] = newVal;

            Singleton<GameManager>.Instance.EventManager.CallOnChangeMovesEvent(ed);
        }
    }

    /// <summary>
    /// The same bookkeeping as UpdateMovesCounter, used on the tween's frames; it sends points
    /// through AddScorePoints2, which places them at the moves label.
    /// </summary>
    private void UpdateMovesCounter2(int counter, ref int popupCount, int movesToPopup)
    {
        string oldVal = _movesLeftCountText.text;
        string newVal = counter.ToString();

        if (oldVal != newVal)
        {
            _movesLeftCountText.text = newVal;
            MusicManager.playSingleSound("level_summary_counting");

            int diff = int.Parse(oldVal) - counter;

            popupCount += diff;

            if (popupCount >= movesToPopup)
            {
                AddScorePoints2(diff * MatchConsts.POINTS_FOR_MOVE_BONUS, false);
                popupCount -= movesToPopup;
            }
            else
            {
                AddScorePoints2(diff * MatchConsts.POINTS_FOR_MOVE_BONUS, true);
            }

            EventData ed = new EventData("OnChangeMovesEvent");

            ed.Data["textonly"] = true;
            ed.Data["count"] = newVal;

            Singleton<GameManager>.Instance.EventManager.CallOnChangeMovesEvent(ed);
        }
    }

    /// <summary>
    /// Sent from position (0,0). dontNeedAnim only decides whether popuptext is included, while the
    /// event's dontneedanim is always true. The leaderboard is refreshed after the event, reading
    /// StarPoints as the listeners left it.
    /// </summary>
    public void AddScorePoints(int points, bool dontNeedAnim)
    {
        Vector3 pos = Vector3.zero;
        EventData ed = new EventData("OnAddScorePoints");

        ed.Data["x"] = (int)pos.x;
        ed.Data["y"] = (int)pos.y;
        ed.Data["points"] = points;
        ed.Data["useOffset"] = false;
        if (!dontNeedAnim)
        {
            ed.Data["popuptext"] = "+" + MatchConsts.POINTS_FOR_MOVE_BONUS.ToString();
        }

        ed.Data["dontneedanim"] = true;

        Singleton<GameManager>.Instance.EventManager.CallOnAddScorePoints(ed);
        _leaderBoard.UpdateUserLeaderBoard(_data.Scores.StarPoints);
    }

    public void AddScorePoints2(int points, bool dontNeedAnim)
    {
        // Starts from the moves label's world position, so the points come from it; the event also
        // carries force set to true.
        Vector3 pos = _movesLeftCountText.transform.position;

        pos = ConvertPositionFromLocalToScreenSpace(pos);

        EventData ed = new EventData("OnAddScorePoints");

        ed.Data["x"] = (int)pos.x;
        ed.Data["y"] = (int)pos.y;
        ed.Data["points"] = points;
        ed.Data["useOffset"] = false;
        ed.Data["force"] = true;

        if (!dontNeedAnim)
        {
            ed.Data["popuptext"] = "+" + MatchConsts.POINTS_FOR_MOVE_BONUS.ToString();
        }

        ed.Data["dontneedanim"] = true;

        Singleton<GameManager>.Instance.EventManager.CallOnAddScorePoints(ed);
        _leaderBoard.UpdateUserLeaderBoard(_data.Scores.StarPoints);
    }

    public Vector3 ConvertPositionFromLocalToScreenSpace(Vector3 localPos)
    {
        // Scales by 100, shifts x by half the design width and takes y as its distance from half
        // the design height; (0, 2, 0) becomes (W/2, |200 - H/2|).
        Vector3 pos = localPos * 100;

        pos.x += UIConsts.DESIGN_RESOLUTION.x / 2;
        pos.y = Mathf.Abs(-UIConsts.DESIGN_RESOLUTION.y / 2 + pos.y);
        
        return pos;
    }

    private void ReinitTabsDescription()
    {
        
    }
}
