/*
 * Builds a per-level leaderboard from bot entries and saved local user profiles. One slot shows
 * the entry ranked just above the current user, or the user's own "number one" texts when they
 * lead. Start polls until match-board scores exist, then InitData builds the list, sorts it by
 * points from highest down and calls UpdateAvatar. Every points or score event reruns
 * UpdateAvatar, which raises the user's points to the live star points and moves their entry up
 * with MovePlayerUp. An effect is spawned whenever the shown entry changes, except on the first
 * display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AvatarDock : MonoBehaviour
{
    /// <summary>
    /// Ordered from most points down; the current user's entry is found by matching _currentUserId.
    /// </summary>
    private List<LeaderboardData> _leaders;
    private int _currentUserId;
    private int _level;
 
    public Image AvatarImage;
    public List<Sprite> AvatarsSprites;
    public List<Sprite> EnemiesSprites;
    public Text NameText;
    public Text ScoreText;
    public GameObject EffectPrefab;

    /// <summary>
    /// UniqueId of the entry now shown. InitData sets -1 so that the first display spawns no
    /// effect.
    /// </summary>
    private int _currentAvatarOwner;
    
    private void Awake()
    {
        EventManager.OnPointsCountChangedEvent += OnPointsCountChanged;
        EventManager.OnAddScorePoints += OnAddScorePoints;
    }

    private void OnDestroy()
    {
        EventManager.OnPointsCountChangedEvent -= OnPointsCountChanged;
        EventManager.OnAddScorePoints -= OnAddScorePoints;
    }

    private void OnAddScorePoints(EventData e)
    {
        UpdateAvatar();
    }

    private void OnPointsCountChanged(EventData e)
    {
        UpdateAvatar();
    }
    
    private void UpdateAvatar()
    {
        int points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
        int playersPlace = 0;
        
        // Points only ever rise here: a live score at or below the stored points leaves the entry
        // alone, and playersPlace then stays 0, so MovePlayerUp does nothing.
        for (int i = 0; i < _leaders.Count; i++)
        {
            if ( _leaders[i].UniqueId == _currentUserId )
            {
                if ( _leaders[i].Points < points )
                {
                    LeaderboardData newLead = _leaders[i];
                    newLead.Points = points;
                    // Written back by index, so the change holds whether LeaderboardData is a
                    // struct or a class.
                    _leaders[i] = newLead;
                    playersPlace = i;
                }
                break;
            }
        }
        
        MovePlayerUp(playersPlace);
        
        // Searched again because MovePlayerUp may have changed the user's index.
        for (int i = 0; i < _leaders.Count; i++)
        {
            if ( _leaders[i].UniqueId == _currentUserId )
            {
                // At index 0 there is no entry above, so the slot shows the user's own avatar with
                // the rank texts.
                if ( i == 0 )
                {
                    AvatarImage.sprite = AvatarsSprites[_leaders[i].AvatarId];
                    NameText.text = Localer.GetText("YouAreRank");
                    ScoreText.text = Localer.GetText("NumberOne");

                    int ind = _currentAvatarOwner;
                    
                    if ( _currentAvatarOwner != _leaders[i].UniqueId )
                    {
                        _currentAvatarOwner = _leaders[i].UniqueId;
                        
                        if ( ind != -1 )
                        {
                            CreateEffect();
                        }
                    }
                }
                else
                {
                    // Non-bot entries and the player take sprites from AvatarsSprites, and bots
                    // take them from EnemiesSprites; both lists are indexed by AvatarId.
                    if ( _leaders[i-1].IsBot == false || _leaders[i-1].IsPlayer == true )
                    {
                        AvatarImage.sprite = AvatarsSprites[_leaders[i-1].AvatarId];
                    }
                    else
                    {
                        AvatarImage.sprite = EnemiesSprites[_leaders[i-1].AvatarId];
                    }
                    
                    NameText.text = _leaders[i-1].Name;
                    ScoreText.text = _leaders[i-1].Points.ToString();

                    int ind = _currentAvatarOwner;
                    
                    if ( _currentAvatarOwner != _leaders[i-1].UniqueId )
                    {
                        _currentAvatarOwner = _leaders[i-1].UniqueId;
                        
                        if ( ind != -1 )
                        {
                            CreateEffect();
                        }
                    }
                }
                break;
            }
        }
    }
    
    private void CreateEffect()
    {
        // Parented to the dock and reset to local origin and unit scale, then destroyed after four
        // seconds.
        GameObject obj = Instantiate(EffectPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        obj.transform.SetParent(transform);
        obj.transform.localScale = new Vector3(1f, 1f, 1f);
        obj.transform.localPosition = new Vector3(0, 0, 0);
        Destroy(obj, 4f);
    }

    private static int SortByPoints(LeaderboardData o1, LeaderboardData o2) 
    {
        // The negated comparison sorts from highest down, so 300 comes before 120. List.Sort is
        // unstable, so entries with equal points may end up in any order.
        return o1.Points.CompareTo(o2.Points) * -1;
    }
    
    public void OnCaveLevel()
    {
        // Called directly to unsubscribe both events before hiding. When Unity later calls
        // OnDestroy again, removing handlers that are no longer attached has no effect.
        OnDestroy();
        gameObject.SetActive(false);
    }
    
    private void TryInitData()
    {
        if ( Singleton<GameManager>.Instance.Player.MatchBoardData == null || Singleton<GameManager>.Instance.Player.MatchBoardData.Scores == null )
        {
            // Retries by name every half second until the match board and its Scores exist;
            // _leaders is not built before then.
            Invoke("TryInitData", 0.5f);
            return;
        }

        InitData();
    }

    private void Start()
    {
        TryInitData();
    }

    void InitData()
	{
        _level = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;

        _leaders = new List<LeaderboardData>();
        int supArrInd = 0;

        for ( int i = 0; i < Consts.FAKE_ACCAUNTS_COUNT; i++ )
        {
            LeaderboardData tLeaderBoardData;
            
            tLeaderBoardData = new LeaderboardData();

            tLeaderBoardData.Name = Localer.GetText(String.Format("EnemyName_{0}", i));
            // Bots take ids 0 to count-1, and users continue from there. supArrInd grows only when
            // an entry is added, so ids stay unique.
            tLeaderBoardData.UniqueId = supArrInd;
            tLeaderBoardData.IsPlayer = false;
            tLeaderBoardData.IsBot = true;
            tLeaderBoardData.Place = 0;
            
            // Bot points are a percentage of the third StarPointsNeeded entry: required 1000 at 45
            // gives 450, and the int cast truncates, so 33.3 gives 333.
            int required = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[2];
            
            // XMLfakePointsData is indexed by level minus one, so level 1 reads element 0.
            tLeaderBoardData.Points = (int)(Singleton<GameManager>.Instance.GameData.XMLfakePointsData[_level - 1].Percentages[i] * required / 100f);
            
            tLeaderBoardData.AvatarId = supArrInd;
            _leaders.Add(tLeaderBoardData);
            
            supArrInd++;
        }

        string currentName = Singleton<GameManager>.Instance.Settings.User.Name;
        
        foreach ( KeyValuePair<string, UserData> pair in Singleton<GameManager>.Instance.Settings.Users )
        {
            LeaderboardData data;
            
            data = new LeaderboardData();
            data.Name = pair.Key;
            data.UniqueId = supArrInd;
            data.Points = 0;
            data.Place = 0;

            data.AvatarId = Singleton<GameManager>.Instance.Settings.Users[data.Name].AvatarId;

            if ( pair.Value.LevelsStates.ContainsKey(_level) )
            {
                data.Points = pair.Value.LevelsStates[_level].MaxPoints;
            }
            
            // The current user is always added, even with 0 points; other users are added only if
            // they have points on this level.
            if ( data.Name == currentName )
            {
                _currentUserId = data.UniqueId;
                data.IsPlayer = true;
                data.IsBot = false;
                
                _leaders.Add(data);
                
                supArrInd++;
            }
            else if ( data.Points > 0 )
            {
                data.IsPlayer = false;
                data.IsBot = false;
                
                _leaders.Add(data);

                supArrInd++;
            }
        }

        _currentAvatarOwner = -1;
       
        _leaders.Sort(SortByPoints);
        
        UpdateAvatar();
    }

    void MovePlayerUp(int playersPlace)
    {
        // Walks upward, swapping while the entry above has the same or fewer points. For points
        // [500, 300, 200] with the user at index 2 raised to 400, the user swaps past 300 and
        // stops below 500. On a tie the user moves above.
        for ( int i = playersPlace - 1; i >= 0; --i )
        {
            if ( _leaders[i].Points <= _leaders[i + 1].Points )
            {
                LeaderboardData temporaryBackup = _leaders[i];
                _leaders[i] = _leaders[i + 1];
                _leaders[i + 1] = temporaryBackup;
            }
            else
            {
                break;
            }
        }
    }

    public void AvatarButtonOnClick()
    {
        // While LastLevelWinTrigger is set, clicking does not open the leaderboard.
        if ( Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger == true )
        {
            return;
        }
        
        EventData eData = new EventData("OnOpenFormNeededEvent");
        eData.Data["form"] = UIConsts.FORM_ID.LEADERBOARD;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
    }
}
