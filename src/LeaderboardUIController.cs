/*
 * Leaderboard popup. OpenForm fills the list for the current level, using the third star
 * threshold, and marks the form active half a second later. Update polls star points and refills
 * the list whenever they change, and Show slides the panel in.
 */
using UnityEngine;
using UnityEngine.UI;


public class LeaderboardUIController : BaseUIController
{
	private LeaderBoardList _leaderBoard;
	private MatchLevelData _data;
	private int _points = 0;

	public override bool OpenForm(EventData e)
	{
		TryRescale();

        // A second open while active is ignored. Active is set only after the 0.5 s delay, though,
        // so an open within that window passes.
        if (Active)
        {
           return false;
        }
        

        int levelNumber = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
        _data = Singleton<GameManager>.Instance.Player.MatchBoardData;

		// Index 2 is the third star threshold, so at least three entries are needed.
		_leaderBoard.Init(levelNumber, _data.Scores.StarPointsNeeded[2], true);
		_points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
        Invoke ("SetActiveUI", 0.5f);
		return true;
	}

    void SetActiveUI()
    {
        Active = true;
    }

	void Start () 
    {
		ReInit();
		ClickOutside = true;
		// OpenForm and Update rely on this lookup.
		_leaderBoard = transform.Find("LeaderBoardList").GetComponent<LeaderBoardList>() ;
		_leaderBoard.SetNeedRepaint();

		gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateInput();
		// Caching the points means the list is refilled only on a change, not every frame.
		if(_points != Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints)
		{
			_points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
			_leaderBoard.Refill(true);
		}
		
	}

    public override void Show()
    {
        Reset();

        Invoke("PlaySound", 0.1f);
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
        LeanTween.value(gameObject, UIConsts.START_POSITION, UIConsts.STOP_POSITION, UIConsts.SHOW_TWEEN_TIME).
            setEase(UIConsts.SHOW_EASE).
            setDelay(UIConsts.SHOW_DELAY_TIME).
            setOnUpdate((Vector3 val) =>
            {
                gameObject.GetComponent<RectTransform>().anchoredPosition3D = val;
            });
    }

    private void PlaySound()
    {
        MusicManager.playSound("menu_slide_in");
    }
}
