/*
 * Drives the options window by finding its controls by child name, wiring each one to GameManager
 * settings or player state, and re-reading stored values into the controls whenever the window
 * opens. Awake wires everything once, and OpenForm then records the calling scene and calls
 * Refill. Refill assigns Toggle.isOn and Scrollbar.value after the listeners are attached, so any
 * control whose value actually changes fires its handler and writes that value back to settings.
 * The scene name decides which buttons show and what closing does, and Update keeps the fullscreen
 * toggle in step with the real screen mode.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class OptionsWindowUIController : BaseUIController
{

    public GameObject ButtonQuit { get; set; }

    public GameObject ButtonCredits { get; set; }

    public GameObject ButtonHelp { get; set; }

    public GameObject ButtonRestart { get; set; }

    public GameObject ButtonFacebook { get; set; }

    public OptionsScrollbar ScrollbarMusic { get; set; }

    public OptionsScrollbar ScrollbarSound { get; set; }

    public OptionsScrollbar ScrollbarVoice { get; set; }

    public Toggle CheckboxFullscreen { get; set; }

    public Toggle CheckboxTutorials { get; set; }

    public Toggle CheckboxRelaxedMode { get; set; }

    public Toggle CheckboxCustomCursor { get; set; }

    public Toggle CheckboxAnimations { get; set; }

    public Toggle CheckboxSkipMinigames { get; set; }

    public GameObject ModeButton { get; set; }

    private string _currentScene;

    /// <summary>
    /// Relaxed-mode state captured once in Awake; ButtonCloseOnClick compares against it to detect
    /// a change made while the window was open.
    /// </summary>
    private bool _relaxOnStart = false;

    private List<CustomCursorSelector> _cursorSelectors;

    /// <summary>
    /// Seconds the fullscreen toggle has disagreed with Screen.fullScreen; reset only after a
    /// resync, so leftover time carries into the next mismatch.
    /// </summary>
    private float _refreshTimer;

    /// <summary>
    /// One-time setup whose order matters: fields must be assigned before AddPopupsTriggers and
    /// ReInit use them, and listeners are attached before Refill so its assignments reach settings.
    /// </summary>
    private void Awake()
    {
        ClickOutside = false;

        GameObject container = HelperFunctions.GetChildGameObject(gameObject, "OptionsWindow");

        _cursorSelectors = new List<CustomCursorSelector>();            
        // Expects exactly three children named CustomCursorSelector_0 to CustomCursorSelector_2; a
        // missing one makes Find return null and the GetComponent call throw.
        for (int i = 0; i < 3; i++)
        {
            CustomCursorSelector cursor = container.transform.Find("CustomCursorSelector_"+i.ToString()).GetComponent<CustomCursorSelector>();
            cursor.InitSelector();
            _cursorSelectors.Add(cursor);
        }
        

        ButtonQuit = HelperFunctions.GetChildGameObject(container, "ButtonQuit");
        ButtonCredits = HelperFunctions.GetChildGameObject(container, "ButtonCredits");
        ButtonHelp = HelperFunctions.GetChildGameObject(container, "ButtonHelp");
        ButtonRestart = HelperFunctions.GetChildGameObject(container, "ButtonRestart");
        ButtonFacebook = HelperFunctions.GetChildGameObject(container, "ButtonFacebook");

        ScrollbarMusic = HelperFunctions.GetChildGameObject(container, "Scrollbar_Music").GetComponent<OptionsScrollbar>();
        ScrollbarMusic.AScrollbar.onValueChanged.AddListener(OnMusicValueChanged);

        ScrollbarSound = HelperFunctions.GetChildGameObject(container, "Scrollbar_Sound").GetComponent<OptionsScrollbar>();
        ScrollbarSound.AScrollbar.onValueChanged.AddListener(OnSoundValueChanged);

        ScrollbarVoice = HelperFunctions.GetChildGameObject(container, "Scrollbar_Voice").GetComponent<OptionsScrollbar>();
        ScrollbarVoice.AScrollbar.onValueChanged.AddListener(OnVoiceValueChanged);

        CheckboxFullscreen = HelperFunctions.GetChildGameObject(container, "Checkbox_Fullscreen").GetComponent<Toggle>();
        // Set before its listener is attached, so this initial value does not call SetFullScreen.
        CheckboxFullscreen.isOn = GameManager.Instance.Settings.User.Fullscreen;
        CheckboxFullscreen.onValueChanged.AddListener(OnFullscreenValueChanged);

        CheckboxTutorials = HelperFunctions.GetChildGameObject(container, "Checkbox_Tutorials").GetComponent<Toggle>();
        CheckboxTutorials.onValueChanged.AddListener(OnTutorialsValueChanged);

        CheckboxRelaxedMode = HelperFunctions.GetChildGameObject(container, "Checkbox_RelaxedMode").GetComponent<Toggle>();
        // The relaxed-mode toggle gets no listener here, so assigning it only displays the
        // player's current value.
        _relaxOnStart = GameManager.Instance.Player.RelaxedMode;
        CheckboxRelaxedMode.isOn = _relaxOnStart;

        CheckboxCustomCursor = HelperFunctions.GetChildGameObject(container, "Checkbox_CustomCursor").GetComponent<Toggle>();
        CheckboxCustomCursor.onValueChanged.AddListener(OnCustomCursorValueChanged);

        CheckboxAnimations = HelperFunctions.GetChildGameObject(container, "Checkbox_Animations").GetComponent<Toggle>();
        CheckboxAnimations.onValueChanged.AddListener(OnAnimationsValueChanged);

        CheckboxSkipMinigames = HelperFunctions.GetChildGameObject(container, "Checkbox_SkipMinigames").GetComponent<Toggle>();
        CheckboxSkipMinigames.onValueChanged.AddListener(OnSkipMinigamesValueChanged);

        ModeButton = HelperFunctions.GetChildGameObject(container, "ModeButton").gameObject;

        AddPopupsTriggers();

        ReInit();

        // Refill still runs after deactivation; _currentScene is null at that point, so the
        // non-match3 button layout is applied.
        if (!Dynamic)
            gameObject.SetActive(false);

        Refill();
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    private void Update()
    {
        UpdateInput();

        // Resyncs only after the mismatch has lasted more than 0.1 s: at 60 fps (deltaTime about
        // 0.0167) that is roughly six or seven frames. The resulting isOn change fires
        // OnFullscreenValueChanged with the actual screen state.
        if (Screen.fullScreen != CheckboxFullscreen.isOn)
        {
            if (_refreshTimer > 0.1f)
            {
                CheckboxFullscreen.isOn = Screen.fullScreen;
                _refreshTimer = 0;
            }
            else
                _refreshTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Expects e.Data["scene"] to hold a string; any other type makes the cast throw before the
    /// window is refilled.
    /// </summary>
    public override bool OpenForm(EventData e)
    {
        _currentScene = (string)e.Data["scene"];

        TryRescale();
        Refill();
        return true;
    }

    /// <summary>
    /// Copies stored settings into the controls; each assignment that changes a value invokes that
    /// control's handler, so settings are written back with the values just read.
    /// </summary>
    private void Refill()
    {
        // Only the match3 scene offers Quit and Restart; both are hidden everywhere else.
        if (_currentScene == "match3")
        {
            ButtonQuit.SetActive(true);
            ButtonRestart.SetActive(true);
            ButtonCredits.SetActive(false);
            ButtonFacebook.SetActive(false);
        }
        else
        {
            ButtonCredits.SetActive(true);
            ButtonQuit.SetActive(false);
            ButtonRestart.SetActive(false);
            ButtonFacebook.SetActive(false);
        }

        CheckboxCustomCursor.isOn = GameManager.Instance.Settings.User.CustomCursor;

        // Lets each selector re-read the cursor settings after the custom-cursor toggle may have
        // changed above.
        for (int i = 0; i < _cursorSelectors.Count; i++)
            _cursorSelectors[i].SetStateForce();

        CheckboxTutorials.isOn = GameManager.Instance.Settings.User.Tutorials;

        CheckboxAnimations.isOn = GameManager.Instance.Settings.User.ShowAnimations;

        CheckboxSkipMinigames.isOn = GameManager.Instance.Settings.User.SkipMinigames;

        // Uses the actual screen mode rather than the saved setting, so a mismatch is pushed to
        // SetFullScreen through the listener.
        CheckboxFullscreen.isOn = Screen.fullScreen;

        ScrollbarMusic.AScrollbar.value = GameManager.Instance.Settings.User.MusicVolume;
        ScrollbarSound.AScrollbar.value = GameManager.Instance.Settings.User.SoundVolume;
        ScrollbarVoice.AScrollbar.value = GameManager.Instance.Settings.User.VoiceVolume;
    }

    public void ButtonCloseOnClick()
    {
        Hide();

        // In match3 only the cursor trophy is rechecked; elsewhere a relaxed-mode change since
        // Awake clears the player's saved level.
        if (_currentScene == "match3")
            // Обновляем трофей
            GameManager.Instance.Settings.CheckCursorsTrophy();
        else
            // Обновляем сохраненный уровень
            if (_relaxOnStart != GameManager.Instance.Player.RelaxedMode)
                GameManager.Instance.Player.ClearSavedLevel();
    }

    public void ButtonCreditsOnClick()
    {
        Hide();

        GameManager.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.CREDITS_SCENE);
    }

    public void ButtonHelpOnClick()
    {
        Hide();

        // Asks for the help form opened at its first page, with "options" recorded as the caller.
        EventData e = new EventData("OnOpenFormNeededEvent");

        e.Data["form"] = UIConsts.FORM_ID.HELP;
        e.Data["caller"] = "options";
        e.Data["page"] = 0;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    public void ButtonRestartOnClick()
    {
        // Restart and Quit both hide this window and open the shared confirmation window; only the
        // type string differs.
        Hide();

        EventData e = new EventData("OnOpenFormNeededEvent");

        e.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        e.Data["type"] = "confirm_restart";
        e.Data["parameter"] = string.Empty;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    public void ButtonQuitOnClick()
    {
        Hide();

        EventData e = new EventData("OnOpenFormNeededEvent");

        e.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        e.Data["type"] = "confirm_quit";
        e.Data["parameter"] = string.Empty;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    public void ButtonFacebookOnClick()
    {
        // A logged-in user gets a logout confirmation; otherwise login starts at once with no
        // confirmation.
        if (GameManager.Instance.Facebook.IsLoggedIn())
        {
            EventData e = new EventData("OnOpenFormNeededEvent");

            e.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
            e.Data["type"] = "confirm_facebook_logout";
            e.Data["parameter"] = string.Empty;
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
        }
        else
        {
            GameManager.Instance.Facebook.Login();
        }
    }

    /// <summary>
    /// The event argument is not read; the label depends only on the current login state.
    /// </summary>
    private void RefreshButtonFacebook(EventData e)
    {
        if (GameManager.Instance.Facebook.IsLoggedIn())
            ButtonFacebook.GetComponent<UIButton>().Label = Localer.GetText("FBButtonLogout");
        else
            ButtonFacebook.GetComponent<UIButton>().Label = Localer.GetText("FBButtonConnect");
    }

    private void OnMusicValueChanged(float value)
    {
        GameManager.Instance.Settings.SetMusicVolume(value);
    }

    private void OnSoundValueChanged(float value)
    {
        GameManager.Instance.Settings.SetSoundVolume(value);
    }

    private void OnVoiceValueChanged(float value)
    {
        GameManager.Instance.Settings.SetVoiceVolume(value);
    }

    private void OnAmbientValueChanged(float value)
    {
        GameManager.Instance.Settings.SetAmbientVolume(value);
    }

    private void OnFullscreenValueChanged(bool value)
    {
        GameManager.Instance.Settings.SetFullScreen(value);
    }

    private void OnTutorialsValueChanged(bool value)
    {
        GameManager.Instance.Settings.SetTutorials(value);
    }

    /// <summary>
    /// In either match3 scene the switch goes through a "relaxed_mode" confirmation window; in
    /// other scenes the flag flips at once and the toggle mirrors it.
    /// </summary>
    private void ModeButtonOnClick()
    {
        if (GameManager.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3_CHALLANGE || GameManager.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3)
        {

            Hide();

            EventData e = new EventData("OnOpenFormNeededEvent");

            e.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
            e.Data["type"] = "relaxed_mode";
            e.Data["parameter"] = string.Empty;
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
        }
        else
        {
            bool relaxed = !GameManager.Instance.Player.RelaxedMode;
            GameManager.Instance.Player.RelaxedMode = relaxed;
            CheckboxRelaxedMode.isOn = relaxed;
        }


    }

    private void OnRelaxedModeValueChanged(bool value)
    {
        GameManager.Instance.Player.RelaxedMode = value;
    }

    /// <summary>
    /// Announces the cursor change, saves it, then shows every selector when enabled or hides every
    /// one when disabled.
    /// </summary>
    private void OnCustomCursorValueChanged(bool value)
    {
        EventData e = new EventData("OnChangeCursorSystemCustom");
        e.Data["custom"] = value;
        GameManager.Instance.EventManager.CallOnChangeCursorSystemCustom(e);

        GameManager.Instance.Settings.SetCustomCursor(value);

        if (value == true)
            for (int i = 0; i < _cursorSelectors.Count; i++)
                _cursorSelectors[i].ShowForce();
        else
            for (int i = 0; i < _cursorSelectors.Count; i++)
                _cursorSelectors[i].HideForce();
    }

    /// <summary>
    /// Writes the setting field directly rather than through a setter, and broadcasts the change
    /// only inside the match3 scene.
    /// </summary>
    private void OnAnimationsValueChanged(bool value)
    {
        GameManager.Instance.Settings.User.ShowAnimations = value;

        if (_currentScene == "match3")
        {
            EventData e = new EventData("OnUpdateAnimationsShowing");
            e.Data["s"] = value;
            GameManager.Instance.EventManager.CallOnUpdateAnimationsShowing(e);
        }
    }

    private void OnSkipMinigamesValueChanged(bool value)
    {
        GameManager.Instance.Settings.User.SkipMinigames = value;
    }

    /// <summary>
    /// Expects obj to be the chosen cursor name as a string. Turning the toggle on first runs
    /// OnCustomCursorValueChanged when it was off, so the selectors are shown before the name is
    /// stored and each selector's state is updated.
    /// </summary>
    public void CursorSelectorClicked(object obj)
    {
        string name = (string)obj;

        if (!CheckboxCustomCursor.isOn)
            CheckboxCustomCursor.isOn = true;

        GameManager.Instance.Settings.SetCustomCursorName(name);
        GameManager.Instance.Settings.SetCustomCursor(true);

        for (int i = 0; i < _cursorSelectors.Count; i++)
            _cursorSelectors[i].UpdateState();
    }

    /// <summary>
    /// Attaches a hover popup with a localized text id to the Label child of five toggles and to
    /// ModeButton, all sharing one loaded prefab and parented to this window.
    /// </summary>
    private void AddPopupsTriggers()
    {
        Object prefab = Resources.Load("Prefabs/UI/options_window/AutosizedPopup");

        Transform parent = transform;

        //Fullscreen
        GameObject g = CheckboxFullscreen.transform.Find("Label").gameObject;
        PopupTrigger popup = g.AddComponent<PopupTrigger>();
        popup.SetPopupPrefab(prefab);
        popup.SetParentForPopup(parent);
        popup.SetTextId("FullscreenPopup");

        //RelaxedMode
        g = ModeButton;
        popup = g.AddComponent<PopupTrigger>();
        popup.SetPopupPrefab(prefab);
        popup.SetParentForPopup(parent);
        popup.SetTextId("RelaxedModePopup");

        //CustomCursor
        g = CheckboxCustomCursor.transform.Find("Label").gameObject;
        popup = g.AddComponent<PopupTrigger>();
        popup.SetPopupPrefab(prefab);
        popup.SetParentForPopup(parent);
        popup.SetTextId("CustomCursorPopup");

        //Animations
        g = CheckboxAnimations.transform.Find("Label").gameObject;
        popup = g.AddComponent<PopupTrigger>();
        popup.SetPopupPrefab(prefab);
        popup.SetParentForPopup(parent);
        popup.SetTextId("AnimationsPopup");

        //Tutorials
        g = CheckboxTutorials.transform.Find("Label").gameObject;
        popup = g.AddComponent<PopupTrigger>();
        popup.SetPopupPrefab(prefab);
        popup.SetParentForPopup(parent);
        popup.SetTextId("TutorialsPopup");

        //SkipMinigames
        g = CheckboxSkipMinigames.transform.Find("Label").gameObject;
        popup = g.AddComponent<PopupTrigger>();
        popup.SetPopupPrefab(prefab);
        popup.SetParentForPopup(parent);
        popup.SetTextId("SkipMinigamesPopup");

    }

    /// <summary>
    /// Reapplies the text-dependent parts (Facebook label, tutorials label) and restores the
    /// restart button to clickable and fully opaque.
    /// </summary>
    public override void ReInit()
    {
        base.ReInit();

        RefreshButtonFacebook(new EventData("OnFacebookLoginClosed"));

        CheckboxTutorials.transform.Find("Label").GetComponent<Text>().text = Localer.GetText("Tutorials");

        ButtonRestart.GetComponent<Button>().interactable = true;
        ButtonRestart.GetComponent<CanvasGroup>().alpha = 1;
    }
}
