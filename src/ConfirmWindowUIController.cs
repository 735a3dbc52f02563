/*
 * Each OpenForm stores the type, parameter and optional shadow and sets up the buttons and text. A
 * click hides the window and hands its answer to Answer. Answer switches on the stored type and
 * then raises an event, changes profile or settings state, or asks GameFlow for another form
 * through OpenOtherForm. The fields live from OpenForm until the click, so a second OpenForm
 * before an answer replaces them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Yes/no question, or a message with OK, chosen by Data["type"]; the answer goes to whatever
/// the opener waits for. The text is the localised type, with "{0}" replaced by Data["parameter"].
/// </summary>
public class ConfirmWindowUIController : BaseUIController
{
	private string _type;
	private string _parameter;
	private GameObject _shadow;

	private GameObject _buttonYes;
	private GameObject _buttonNo;
	private GameObject _buttonOk;
	private Text _text;

	protected override void Awake()
	{
		base.Awake();
		ReInit();
	}

	void Start()
	{
		// GameFlow marks a form it makes on demand as Dynamic before its Start runs, so that form
		// stays visible. A form made with the scene hides itself here until GameFlow opens it.
		if (!Dynamic)
			gameObject.SetActive(false);
	}

	public override void ReInit()
	{
		base.ReInit();
		_buttonYes = transform.Find("ButtonYes").gameObject;
		_buttonNo = transform.Find("ButtonNo").gameObject;
		_buttonOk = transform.Find("ButtonOk").gameObject;
		_buttonYes.GetComponent<UIButton>().Label = Localer.GetText("yes");
		_buttonNo.GetComponent<UIButton>().Label = Localer.GetText("no");
		_buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ok");
		_text = transform.Find("ConfirmWindowFon/Text").GetComponent<Text>();
	}

	public override bool OpenForm(EventData e)
	{
		TryRescale();
		// Both keys are cast to string, so the opener must supply them; "shadow" is the only
		// optional key.
		_type = (string)e.Data["type"];
		_parameter = (string)e.Data["parameter"];
		_shadow = e.Data.ContainsKey("shadow") ? (GameObject)e.Data["shadow"] : null;

		// Only these four types show a lone OK button. For example, "battle_won" shows OK alone,
		// while "confirm_quit" or any unlisted type shows yes and no.
		bool message = _type == "skipped_puzzle" || _type == "battle_won" || _type == "final_200" || _type == "final_message";
		_buttonOk.SetActive(message);
		_buttonYes.SetActive(!message);
		_buttonNo.SetActive(!message);
		// Localer returns the key itself for an unknown type. Every "{0}" in the text becomes the
		// parameter, such as the user name passed with "delete_user".
		_text.text = Localer.GetText(_type).Replace("{0}", _parameter);
		return true;
	}

	void ButtonYesOnClick()
	{
		// Hide runs first, so the window is already closing when Answer opens the next form or
		// raises its event.
		Hide();
		Answer(true);
	}

	void ButtonNoOnClick()
	{
		Hide();
		Answer(false);
	}

	void ButtonOkOnClick()
	{
		// OK passes true; none of the four message branches in Answer read the flag.
		Hide();
		Answer(true);
	}

	private void Answer(bool yes)
	{
		GameManager manager = Singleton<GameManager>.Instance;
		EventManager events = manager.EventManager;
		// A type with no case here closes the window with no further effect.
		switch (_type)
		{
		case "delete_user":
			if (yes)
			{
				// The parameter is the name of the profile to remove. The user selection window
				// reopens after either answer.
				manager.Settings.RemoveUser(_parameter);
				events.CallOnUserChangedEvent(new EventData("OnUserChangedEvent"));
			}
			OpenOtherForm(UIConsts.FORM_ID.USER_SELECTION_WINDOW, null, null);
			break;
		case "confirm_abandon":
			// The play window ("normal") or the challenge play window reopens, or starts its level
			// once the saved one is dropped.
			if (yes)
				manager.Player.ClearSavedLevel();
			// The parameter picks the window and the answer picks the key. For example,
			// "challenge" with yes opens CHALLENGE_PLAY_WINDOW with Data["play"] = true, while
			// another parameter with no opens PLAY_WINDOW with Data["justopen"] = true.
			OpenOtherForm(_parameter == "challenge" ? UIConsts.FORM_ID.CHALLENGE_PLAY_WINDOW : UIConsts.FORM_ID.PLAY_WINDOW, yes ? "play" : "justopen", true);
			break;
		case "confirm_adforpowerup":
			// Either answer opens the play window with "play".
			OpenOtherForm(UIConsts.FORM_ID.PLAY_WINDOW, "play", true);
			break;
		case "confirm_skip_puzzle":
			if (yes)
				events.CallOnConfirmSkipPuzzleEvent(new EventData("OnConfirmSkipPuzzleEvent"));
			break;
		case "skipped_puzzle":
			events.CallOnSkipedPuzzleMessageShowedEvent(new EventData("OnSkipedPuzzleMessageShowedEvent"));
			break;
		case "confirm_replay_battle":
			EventData replay = new EventData("OnRestartBattleLevelConfirmClickedEvent");
			// The answer goes in Data["result"] as the string "yes" or "no", so listeners hear
			// both answers.
			replay.Data["result"] = yes ? "yes" : "no";
			events.CallOnRestartBattleLevelConfirmClickedEvent(replay);
			break;
		case "battle_won":
			events.CallOnBattleWonMessageShowedEvent(new EventData("OnBattleWonMessageShowedEvent"));
			break;
		case "final_200":
			// This branch needs the opener to have passed "shadow". The fade and the delayed
			// Destroy use the same HIDE_TWEEN_TIME, so the shadow goes once it has faded.
			Helpers.FadeOutCanvasGroup(_shadow, _shadow.GetComponent<CanvasGroup>(), UIConsts.HIDE_TWEEN_TIME, false);
			Destroy(_shadow, UIConsts.HIDE_TWEEN_TIME);
			manager.GameFlow.RestoreSoundVolume();
			break;
		case "final_message":
			EventData set = new EventData("OnUISwitchNeededEvent");
			set.Data["setid"] = "upgrades";
			set.Data["force"] = false;
			events.CallOnUISwitchNeededEvent(set);
			break;
		case "confirm_restart":
			if (yes)
				events.CallOnQuickRestartLevelPressed(new EventData("OnQuickRestartLevelPressed"));
			break;
		case "confirm_quit":
			if (yes)
			{
				// The save event is raised before the transit starts loading the main menu.
				events.CallOnNeedSaveLevelEvent(new EventData("OnNeedSaveLevelEvent"));
				manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
			}
			break;
		case "confirm_facebook_logout":
			if (yes)
				manager.Facebook.Logout();
			break;
		case "relaxed_mode":
			if (yes)
			{
				// The mode flips on each yes, then the same quick restart as "confirm_restart" is
				// requested.
				manager.Player.RelaxedMode = !manager.Player.RelaxedMode;
				events.CallOnQuickRestartLevelPressed(new EventData("OnQuickRestartLevelPressed"));
			}
			break;
		}
	}

	/// <summary>
	/// Builds an OnOpenFormNeededEvent carrying the form id and at most one extra key; a null key
	/// sends the form alone.
	/// </summary>
	private void OpenOtherForm(UIConsts.FORM_ID form, string key, object value)
	{
		EventData e = new EventData("OnOpenFormNeededEvent");
		e.Data["form"] = form;
		if (key != null)
			e.Data[key] = value;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
	}
}
