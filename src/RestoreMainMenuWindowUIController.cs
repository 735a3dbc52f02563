/*
 * Controls the post-level menu panel, which has Play, Home and Trophy buttons. Show and Hide move
 * the panel between two anchored positions rather than deactivating it. While the object is
 * active, each frame updates the player's time played. It subscribes to lives-count changes in
 * Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;

public class RestoreMainMenuWindowUIController : BaseUIController
{
    private UIButton _buttonPlay;

    protected override void Awake()
    {
        base.Awake();
        // Paired with the removal in OnDestroy so that a destroyed panel no longer receives the
        // event.
        EventManager.OnLivesCountChangedEvent += OnLivesCountChanged;
    }

    protected override void OnDestroy()
    {
        EventManager.OnLivesCountChangedEvent -= OnLivesCountChanged;
        base.OnDestroy();
    }

    public void ButtonPlayOnClick()
    {
        // Match-3 music starts here only when music is not switched at scene start.
        if (!Consts.SWITCH_MUSIC_IN_START)
        {              
            MusicManager.PlayMatch3Tracks();
        }
        
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
    }

    public void ButtonHomeOnClick()
    {
        // Settings are saved before leaving for the main menu.
        Singleton<GameManager>.Instance.Settings.Save(true);
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
    }

    public void ButtonTrophyOnClick()
    {
        EventData openFormData = new EventData("OnOpenFormNeededEvent");
        openFormData.Data["form"] = UIConsts.FORM_ID.TROPHIES_WINDOW;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(openFormData);
    }

    public override void Show()
    {
        // The panel is slid into view by position. The GameObject's active state is not changed.
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
        UpdatePlayButton();
    }

    public override void Hide()
    {
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
    }

    void Update()
    {
        Singleton<GameManager>.Instance.Player.UpdateTimePlayed();
    }

    /// <summary>
    /// Finds and enables the Play button only on the first call. Later calls, including those from
    /// lives-count changes, change nothing once the reference is cached.
    /// </summary>
    private void UpdatePlayButton()
    {
        if (_buttonPlay == null)
        {
            _buttonPlay = transform.Find("ButtonPlay").GetComponent<UIButton>();
            _buttonPlay.Enable();
        }
    }

    private void OnLivesCountChanged(EventData e)
    {
        UpdatePlayButton();
    }
}
