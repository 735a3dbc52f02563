/*
 * Game-over window that ends a session or lets the player buy extra moves. OpenForm decides which
 * controls to show: outside battle it shows a buy button labelled with move count and price,
 * dimmed if gold is short, and in battle it shows a locked notice. The resurrect handlers hide the
 * window first and run their work after UIConsts.SHOW_TWEEN_TIME. Buying spends gold, adds moves,
 * notifies listeners and puts the stored board back into normal, unpaused play. Retry and Exit
 * clear the saved level and change scene.
 */
using UnityEngine;
using UnityEngine.UI;

//Actually it's more gameoverwindow which is ending the session, and allow to restart with spending gold
public class ResurrectWindowUIController : BaseUIController
{
    private GameObject _resurrectButton;
    private GameObject _buyResurrectButton;
    private GameObject _lockedInfoText;
    
    private bool _isBattle;

    private GameObject _serverStatBtn;
    
    private Text _goldGlobalText;
    
    /// <summary>
    /// Set by OpenForm only when the event carries a "board" entry. Otherwise the previous board is
    /// kept, and the buy handler uses that one.
    /// </summary>
    private MatchBoard _board;

    protected override void Awake()
    {
        _resurrectButton = transform.Find("ResurrectButton").gameObject;
        _buyResurrectButton = transform.Find("BuyResurrectButton").gameObject;
        _lockedInfoText = transform.Find("ResurrectLockedInfo").gameObject;
        // The server statistics button starts hidden.
        _serverStatBtn = transform.Find("StatisticWindowSendServerButton").gameObject;
        _serverStatBtn.SetActive(false);
    }

    void Start()
    {
        this.gameObject.SetActive(false);
    }

    public override bool OpenForm(EventData e)
    {
        TryRescale();
        // Battle mode is signalled only by whether the "battle" key is present. Its value is not
        // read.
        _isBattle = e.Data.ContainsKey("battle");
        if (e.Data.ContainsKey("board"))
        {
            _board = (MatchBoard) e.Data["board"];
        }

        // canBuy is always true, so the branch depends only on _isBattle. The plain resurrect
        // button is hidden in both branches.
        bool canBuy = true;
        if (canBuy && !_isBattle)
        {
            _resurrectButton.SetActive(false);
            _buyResurrectButton.SetActive(true);
            Transform textsGroup = _buyResurrectButton.transform.Find("TextsGroup");
            Text buyButtonText = textsGroup.Find("Text").GetComponent<Text>();
            string probablyLocalizedString = Localer.GetText("ResurrectBuy");
            // The label is built as moves, localized text and price. With 5 moves and a price of
            // 10 it would read "5 <text> 10".
            probablyLocalizedString = Consts.RESSURECT_MOVES.ToString() + " " + probablyLocalizedString + " " + Consts.RESSURECT_PRICE.ToString();
            buyButtonText.text = probablyLocalizedString;

            CanvasGroup cg = _buyResurrectButton.GetComponent<CanvasGroup>();
            // The button is dimmed and made non-interactable when gold is below the price. This is
            // checked only once, when the form opens.
            if (Singleton<GameManager>.Instance.Player.GetGoldCountGlobal() < Consts.RESSURECT_PRICE)
            {
                cg.alpha = 0.4f;
                cg.interactable = false;
            }
            else
            {
                cg.alpha = 1f;
                cg.interactable = true;
            }

            _lockedInfoText.SetActive(false);
        }
        else
        {
            _resurrectButton.SetActive(false);
            _buyResurrectButton.SetActive(false);
            _lockedInfoText.SetActive(true);
        }

        return true;
    }

    public void ResurrectButtonOnClick()
    {
        Hide();
        
        // Invoke finds the handler by its name string, so renaming the handler breaks this call
        // without any compile error.
        Invoke("ResurrectButtonOnClickHandler", UIConsts.SHOW_TWEEN_TIME);
    }

    public void ResurrectButtonOnClickHandler()
    {
        EventData data = new EventData("OnEventFromResurrectWindowEvent");
        data.Data["command"] = "resurrect";
        Singleton<GameManager>.Instance.EventManager.CallOnEventFromResurrectWindowEvent(data);
    }

    public void BuyResurrectButtonOnClick()
    {
        Hide();
        Invoke("BuyResurrectButtonOnClickHandler", UIConsts.SHOW_TWEEN_TIME);
    }

    public void BuyResurrectButtonOnClickHandler()
    {
        // Gold is checked again because time passes between the click and this handler.
        if (Singleton<GameManager>.Instance.Player.GetGoldCountGlobal() < Consts.RESSURECT_PRICE)
        {
            return;
        }

        // Charges the price and adds RESSURECT_MOVES to the current move count, then broadcasts
        // the change.
        Singleton<GameManager>.Instance.Player.RemoveGoldGlobal(Consts.RESSURECT_PRICE);

        Singleton<GameManager>.Instance.Player.MatchBoardData.MoveCount += Consts.RESSURECT_MOVES;

        EventData data = new EventData("OnChangeMovesEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnChangeMovesEvent(data);

        // Puts the board back into normal, unpaused play. This requires _board to have been set by
        // an earlier OpenForm.
        _board.BoardState = GameBoardState.GBS_Normal;
        _board.PauseType = BoardPauseType.BPT_None;
    }

    public void RetryButtonOnClick()
    {
        // Clearing the saved level makes the match-3 scene start the level fresh.
        Singleton<GameManager>.Instance.Settings.User.ClearSavedLevel();
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
    }

    public void ExitButtonOnClick()
    {
        Singleton<GameManager>.Instance.Settings.User.ClearSavedLevel();
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
        // The flag is set after the scene transition has been requested.
        Singleton<GameManager>.Instance.Player.JustAfterWinLevel = true;
    }

    public void StatisticWindowSendServerButtonOnClick()
    {
        // Disables and hides the button so the session is posted once per click. The score is sent
        // with "iswin" set to "-1".
        _serverStatBtn.GetComponent<UIButton>().Disable();
        _serverStatBtn.SetActive(false);
        MatchLevelData matchBoardData = Singleton<GameManager>.Instance.Player.MatchBoardData;
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("scores", matchBoardData.Scores.StarPoints.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("iswin", "-1");
        Singleton<GameManager>.Instance.ServerStatistic.PostSessionToServer();
    }
}
