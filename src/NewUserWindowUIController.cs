/*
 * Collects a name, an avatar and a cursor choice for a new player profile, then creates that
 * profile and switches to it. Refill saves the current user's cursor settings before previewing
 * the default cursor, so the cursor controls can write straight into the current user's settings
 * while the window is open. Typing validates the name and enables the visible OK button. OK moves
 * the chosen cursor onto the new user and restores the saved values to the old one, while Cancel
 * only restores them. In forced mode Cancel is hidden and a separate OK button is used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class NewUserWindowUIController : BaseUIController {
    public Toggle CheckboxCustomCursor { get; set; } 
    private InputField AInputField { get; set; }
    private InputField _input { get; set; }
    
    private GameObject _button_ok;
    private GameObject _button_ok_force;
    private GameObject _button_cancel;
    
    private AvatarPicker _avatarPicker;
    
	private bool _isForce = false;
	
	private List<CustomCursorSelector> _cursorSelectors;
	
	private Transform _notAvailableText;
    private bool _prevUserCursor;
    private string _prevUserCursorName;
    private Text _Placeholder;

    public override bool OpenForm(EventData e)
    {
        // Cast without a check, so the opening event must carry a bool under "isforce".
        _isForce = (bool)(e.Data["isforce"]);
        gameObject.SetActive(true);
        Refill();
		return true;
    }

    private void Disable() { 
    }

    private void Enable() {
    }

    protected override void Awake()
    {
        CheckboxCustomCursor = HelperFunctions.GetChildGameObject(gameObject, "Checkbox_CustomCursor").GetComponent<Toggle>();
        _button_ok           = transform.Find("NewUserButtonOk").gameObject;
        _button_ok_force     = transform.Find("NewUserButtonOkForce").gameObject;
        _button_cancel       = transform.Find("NewUserButtonCancel").gameObject;
        
        _notAvailableText    = transform.Find("NewUserWindowFon").Find("NotAvailableText");
        _notAvailableText.gameObject.SetActive(false);
        
        _avatarPicker        = transform.Find("AvatarPicker").GetComponent<AvatarPicker>();
        
        _cursorSelectors = new List<CustomCursorSelector>();
        // Expects exactly three selector children, named CustomCursorSelector_0 to
        // CustomCursorSelector_2.
        for(int i = 0; i < 3; i++)
        {
			Transform TR = transform.Find("CustomCursorSelector_" + i.ToString());
			CustomCursorSelector CS = TR.GetComponent<CustomCursorSelector>();
			CS.InitSelector();
			_cursorSelectors.Add(CS);  
        }
        
        CheckboxCustomCursor.onValueChanged.AddListener(OnCustomCursorValueChanged);

        _input = transform.Find("NewUserWindowFon").Find("InputField").GetComponent<InputField>();
        var se = new InputField.SubmitEvent();
        se.AddListener(InputWindowOnEndEdit);
        _input.onEndEdit = se;
        var oce = new InputField.OnChangeEvent();
        oce.AddListener(InputWindowOnValueChanged);
        _input.onValueChanged = oce;
        _Placeholder = _input.transform.Find("Placeholder").GetComponent<Text>();  
    }

    private void Refill()
    {
        // Snapshot of the current user's cursor settings. OK and Cancel write these back because
        // the preview below changes them.
        _prevUserCursor = Singleton<GameManager>.Instance.Settings.User.CustomCursor;
        _prevUserCursorName = Singleton<GameManager>.Instance.Settings.User.CustomCursorName;

        Singleton<GameManager>.Instance.Settings.SetCustomCursorName("custom_cursor_0");
        Singleton<GameManager>.Instance.Settings.SetCustomCursor(false);
        // Setting isOn to a different value raises onValueChanged, which runs
        // OnCustomCursorValueChanged and hides the selectors.
        CheckboxCustomCursor.isOn = Singleton<GameManager>.Instance.Settings.User.CustomCursor;
        for(int i = 0; i < _cursorSelectors.Count; i++)
        {
        	_cursorSelectors[i].SetStateForce();
        }
        
		_button_ok.SetActive(false);
		_button_ok_force.SetActive(false);
		
		// Forced mode offers no way out: Cancel is hidden and only the force OK button shows.
		// Either OK button starts disabled until InputWindowOnValueChanged accepts a name.
		if (_isForce)
		{
			_button_cancel.SetActive(false);
			_button_ok_force.SetActive(true);
			
			_button_ok_force.GetComponent<UIButton>().Disable();
		}
		else
		{
			_button_cancel.SetActive(true);
			_button_ok.SetActive(true);
			
			_button_ok.GetComponent<UIButton>().Disable();
		}
		
		Transform tr = transform.Find("NewUserWindowFon");
		AInputField = tr.Find("InputField").GetComponent<InputField>();
        _Placeholder.text = Localer.GetText("NewUserPlaceholder");
		AInputField.text = string.Empty;
        AInputField.characterLimit = Consts.USER_NAME_MAX_LENGTH;
        AInputField.Select();
		
		_notAvailableText.GetComponent<Text>().text = Localer.GetText("NotAvailableUserName");
        _avatarPicker.ResetPicker();
    }

    private void Start()
    {
    }

    private void InputWindowOnEndEdit (string value)
    {
    }

    private void InputWindowOnValueChanged (string value)
    {
    	if (IsAvailableName(value))
    	{
    		if (_isForce)
    			_button_ok_force.GetComponent<UIButton>().Enable();
			  else
			  	_button_ok.GetComponent<UIButton>().Enable();
    	}
    	else
    	{
    		if (_isForce)
    			_button_ok_force.GetComponent<UIButton>().Disable();
			  else
			  	_button_ok.GetComponent<UIButton>().Disable();
    	}
	}

    private bool IsAvailableName(string name)
    {
    	_notAvailableText.gameObject.SetActive(false);
    	// Empty and "default" are refused without a message. A name equal to an existing user key,
    	// compared case-sensitively, also shows the not-available text, which is cleared at the
    	// start of every check.
    	if (name == string.Empty || name == "default")
    		return false;

		foreach (KeyValuePair<string, UserData> pair in Singleton<GameManager>.Instance.Settings.Users)
		{
			if (pair.Key == name)
			{
				_notAvailableText.gameObject.SetActive(true);
				return false;
			}
		}    	

    	return true;
    }
		
	private void NewUserButtonOkOnClick()
	{
		Hide();

        string name = AInputField.text;
        // The window's cursor choice is stored in the current user's settings, so it is read out
        // before the previous values are restored, then applied again after ChangeUser. For
        // example, if the previous user had the cursor off and the player picks custom_cursor_2,
        // the old user ends with it off and the new one with custom_cursor_2 on.
        string customCursorName = Singleton<GameManager>.Instance.Settings.User.CustomCursorName;
        bool customCursor = Singleton<GameManager>.Instance.Settings.User.CustomCursor;
        Singleton<GameManager>.Instance.Settings.SetCustomCursorName(_prevUserCursorName);
        Singleton<GameManager>.Instance.Settings.SetCustomCursor(_prevUserCursor);
		Singleton<GameManager>.Instance.Settings.AddUser(name);
        Singleton<GameManager>.Instance.Settings.ChangeUser(name);
        Singleton<GameManager>.Instance.Settings.SetCustomCursorName(customCursorName);
        Singleton<GameManager>.Instance.Settings.SetCustomCursor(customCursor);
        Singleton<GameManager>.Instance.Settings.User.AvatarId = _avatarPicker.GetAvatarId();
		// Drops the "default" profile once a named profile exists.
		Singleton<GameManager>.Instance.Settings.RemoveUser("default");
		Singleton<GameManager>.Instance.Settings.Save(true);
		
		EventData eventData = new EventData("OnUserChangedEvent");
		Singleton<GameManager>.Instance.EventManager.CallOnUserChangedEvent(eventData);
		
		EventData dataOpen = new EventData ("OnOpenFormNeededEvent");
    	dataOpen.Data ["form"] = UIConsts.FORM_ID.RELAXED_MODE;
        dataOpen.Data["type"] = "relaxed_mode";
        // The relaxed-mode form receives the forced flag as the string "true" or "false".
        if (_isForce)
		    dataOpen.Data["parameter"] = "true";
        else
            dataOpen.Data["parameter"] = "false";
		
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(dataOpen);
    }

    private void NewUserButtonOkForceOnClick()
    {
		NewUserButtonOkOnClick();
    }

    private void NewUserButtonCancelOnClick()
    {
        Singleton<GameManager>.Instance.Settings.SetCustomCursorName(_prevUserCursorName);
        Singleton<GameManager>.Instance.Settings.SetCustomCursor(_prevUserCursor);
		Hide();
		
		// Only a non-forced window returns to user selection; in a forced one Cancel is hidden.
		if (!_isForce)
		{
			EventData data = new EventData ("OnOpenFormNeededEvent");
	    	data.Data ["form"] = UIConsts.FORM_ID.USER_SELECTION_WINDOW;
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
		}
    }
    
    public void CursorSelectorClicked(object obj)
    {
    	// The selector sends its cursor name as an object, which must be a string.
    	string cursorName = (string)obj;

        // Turning the checkbox on fires OnCustomCursorValueChanged, which enables custom cursors
        // and shows every selector before the chosen name is stored.
        if (!CheckboxCustomCursor.isOn)
    		CheckboxCustomCursor.isOn = true;

        Singleton<GameManager>.Instance.Settings.SetCustomCursorName(cursorName);
        Singleton<GameManager>.Instance.Settings.SetCustomCursor(true);

    	for(int i = 0; i < _cursorSelectors.Count; i++)
    	{
    		// Each selector is asked to update after the name changes.
    		_cursorSelectors[i].UpdateState();
    	}
    }

    public override void ReInit()
    {
        base.ReInit();
    }

    private void OnCustomCursorValueChanged(bool value)
    {
        Singleton<GameManager>.Instance.Settings.SetCustomCursor(value);
        
        if (value)
        	for(int i = 0; i < _cursorSelectors.Count; i++)
        		_cursorSelectors[i].ShowForce();
        else	
        	for(int i = 0; i < _cursorSelectors.Count; i++)
        		_cursorSelectors[i].HideForce();        		
    }

    // Update is called once per frame
    void Update()
    {
        // Keyboard handling runs only while this window is the active one.
        if (GameFlow.CurrentActiveWindowId != UIConsts.FORM_ID.NEW_USER_WINDOW)
            return;

        if (AInputField.text == string.Empty)
            _Placeholder.enabled = true;
        else
            _Placeholder.enabled = false;

        // Return acts as a click on whichever OK button is shown and enabled, checked in that
        // order, so it does nothing while the name is invalid.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            if (_button_ok.activeSelf && _button_ok.GetComponent<UIButton>().IsActive())
                _button_ok.SendMessage("OnClick");
            else
            if (_button_ok_force.activeSelf && _button_ok_force.GetComponent<UIButton>().IsActive())
                _button_ok_force.SendMessage("OnClick");
        }
    }
}
