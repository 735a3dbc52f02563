/*
 * Handles the no-moves-left window. Retry restarts the level, exit records the level as finished
 * and returns to the main menu, and an optional button posts session statistics. Awake and
 * OnDestroy pair the subscriptions to the statistics result events. ReInit caches the statistics
 * button that OpenForm and the result handlers use.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class NoMoveWindowUIController : BaseUIController
{
  private GameObject _serverStatBtn;

    protected override void Awake()
    {
        EventManager.OnStatisticSendOk += OnStatisticSendOk;
        EventManager.OnStatisticSendFail += OnStatisticSendFail;
    }

    protected override void OnDestroy()
    {
        EventManager.OnStatisticSendOk -= OnStatisticSendOk;
        EventManager.OnStatisticSendFail -= OnStatisticSendFail;
    }

    public override bool OpenForm (EventData e)
    {
    	TryRescale ();
      _serverStatBtn.SetActive(true);
    	return true;
    }

	// Use this for initialization
    void Start()
    {
		ReInit ();

        // Stays active only when Dynamic is set; otherwise it starts hidden.
        if (!Dynamic)
            gameObject.SetActive(false);
    }

    public void NoMoveRetryButtonOnClick()
    {
       // The restart event is delayed by the hide tween time so it fires after the window has
       // finished hiding.
       Invoke("CallRestartEvent", UIConsts.HIDE_TWEEN_TIME);
       Hide();
    }

    public void NoMoveExitButtonOnClick()
    {   
        Singleton<GameManager>.Instance.Settings.User.ClearSavedLevel();
        Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger = true;

        // Exit counts as a win for the current level, with zero for the other arguments, after the
        // saved level has been cleared.
        Singleton<GameManager>.Instance.Player.OnWinLevel(Singleton<GameManager>.Instance.Player.CurrentLevelNumber, 0, false, 0);
        Singleton<GameManager>.Instance.Settings.Save(true);
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);		
        Singleton<GameManager>.Instance.Player.JustAfterWinLevel = true;
    }
    
    public void CallRestartEvent()
    {
    	EventData data = new EventData("OnQuickRestartLevelPressed");
  		  Singleton<GameManager>.Instance.EventManager.CallOnQuickRestartLevelPressed(data);		
    }

    public override void ReInit()
    {
        base.ReInit();
        transform.Find("NoMoveCaptionText").GetComponent<Text>().text = Localer.GetText("NoMove");
        _serverStatBtn = transform.Find("StatisticWindowSendServerButton").gameObject;
        _serverStatBtn.transform.Find("Text").GetComponent<Text>().text = Localer.GetText("SendStats");
    }

    private void ReinitTabsDescription()
    {
    }


  public void StatisticWindowSendServerButtonOnClick()
  {
    // The button is disabled and hidden so the statistics are posted once per opening; OpenForm
    // shows it again.
    _serverStatBtn.GetComponent<UIButton>().Disable();
    _serverStatBtn.SetActive(false);
    MatchLevelData matchData = Singleton<GameManager>.Instance.Player.MatchBoardData;

    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("scores", matchData.Scores.StarPoints.ToString());
    // The outcome is sent as iswin -1, with the star points as scores.
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("iswin", "-1");
    Singleton<GameManager>.Instance.ServerStatistic.PostSessionToServer();   
  }

  private void OnStatisticSendOk(EventData e)
  {
    _serverStatBtn.transform.Find("Text").GetComponent<Text>().text = Localer.GetText("SendStatsOk");
  }

  private void OnStatisticSendFail(EventData e)
  {
    _serverStatBtn.transform.Find("Text").GetComponent<Text>().text = Localer.GetText("SendStatsFail");
    // Re-enables the button after a failed post; it stays hidden until OpenForm reactivates it.
    _serverStatBtn.GetComponent<UIButton>().Enable();
  }	  
}
