/*
 * Shows the pre-play popup of a challenge level. OpenForm branches on which key the event carries:
 * "justopen" only shows, "play" starts at once and returns false, and "level" fills the window.
 * Start caches the widgets, builds the badge popup trigger and hides the window unless Dynamic, so
 * it must run before a "level" opening. The play button asks to abandon a different saved level
 * first. PlayLevel stores the level number and changes scene for challenge levels.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Match3;

public class ChallengePlayWindowController : BaseUIController {
	public GameObject BadgeBack { get; set; }
	public Text LevelText { get; set; }
	public Text LevelDescriptionText { get; set; }
	public Text FewestMovesText { get; set; }
	
	private int _level;
	private string _type;
	
	public PopupTrigger _popupTrigger;
	Text _playButtonText;
	UIButton _playButton;
	
    #region base
    public override bool OpenForm (EventData e) {
		TryRescale ();

        // The keys are tested in this order and the first match wins. Data carrying both "play"
        // and "level" starts the stored _level without filling the window.
        if (e.Data.ContainsKey ("justopen")) {
            return true;
        } else if (e.Data.ContainsKey ("play")) {
            PlayLevel ();
            return false;
        } else if (e.Data.ContainsKey ("level")) {
		    _level = (int) e.Data ["level"];

            // A saved level equal to this one shows "Resume", and any other shows "Play".
            if (Singleton<GameManager>.Instance.Settings.User.SavedLevel == _level)
            	_playButtonText.text = Localer.GetText("Resume");
            else
            	_playButtonText.text = Localer.GetText("Play");
            
            // The play button is reset on each opening: enabled, fully opaque, and its popup
            // trigger switched off.
            _playButton.Enable();
            _playButton.GetComponent<CanvasGroup>().alpha = 1f;
            _playButton.GetComponent<PopupTrigger>().SetActive (false);
            _playButton.GetComponent<PopupTrigger>().enabled = false;

            _type = (string) e.Data ["type"];
            LevelText.text = string.Format ("{0} {1}", Localer.GetText ("level"), _level);

            MatchLevelInfo levelInfo = null;
            // TryGetValue leaves levelInfo null for an unknown level, and FewestMovesText then
            // keeps its earlier text.
            Singleton<GameManager>.Instance.Settings.LevelsInfo.TryGetValue(_level, out levelInfo);

            if (levelInfo != null) {
                FewestMovesText.text = string.Format(Localer.GetText("FewestMoves"), levelInfo.FewestMoves);
            }

            BadgeBack.SetActive(true);

            if (!Singleton<GameManager>.Instance.Settings.User.LevelsStates[_level].Badge) {
                if (_popupTrigger != null) {
                    _popupTrigger.enabled = true;
                }
                BadgeBack.transform.Find ("Badge").GetComponent <Image> ().CrossFadeAlpha (0.0f, 0.0f, false);
            } else {
                if (_popupTrigger != null) {
                    _popupTrigger.enabled = true;
                }
                BadgeBack.transform.Find ("Badge").GetComponent <Image> ().CrossFadeAlpha (1.0f, 0.0f, false);
            }

            // Only "challenge" changes the description, and other types keep the previous text.
            if (_type == "challenge") {
                LevelDescriptionText.text = Localer.GetText ("ChallengeLevelDescription");
            }
        }
        
        return true;
    }
    
    void Start() {
        transform.localScale = Vector3.one;
        // -1 marks that no level has been chosen yet.
        _level = -1;

        Transform fon = transform.Find ("ChallengePlayWindowFon");

        LevelText = fon.Find ("LevelText").GetComponent <Text> ();
        LevelDescriptionText = fon.Find ("LevelDescriptionText").GetComponent <Text> ();
        FewestMovesText = fon.Find ("FewestMovesText").GetComponent<Text>();

        transform.Find ("ButtonSendAll").gameObject.SetActive (false);
        transform.Find ("HeartIcon").gameObject.SetActive (false);

        BadgeBack = fon.Find ("BadgeBack").gameObject;

        UnityEngine.Object popupPrefab = Resources.Load ("Prefabs/UI/play_window/PlayWindowBadgePopup");
        Transform parent = transform;

        _popupTrigger = BadgeBack.AddComponent <PopupTrigger> ();
        _popupTrigger.SetPopupPrefab (popupPrefab);
        _popupTrigger.SetParentForPopup (parent);
        _popupTrigger.SetTextId ("badge_rules_challenge");
        _popupTrigger.enabled = false;

        // The badge count and reward are written into the popup once, here at Start, and are not
        // refreshed on later openings.
        Transform canvas = _popupTrigger.GetPopupScript().transform;
        canvas.Find("CountText").GetComponent<Text>().text = Singleton<GameManager>.Instance.Player.GetBadgesCount().ToString();
        canvas.Find("NeededText").GetComponent<Text>().text = Localer.GetText("BadgesNeeded");
        canvas.Find("RewardAmount").GetComponent<Text>().text = Consts.REWARD_FOR_BADGE.ToString();

        Transform play = transform.Find ("PlayWindowPlayButton");

        _playButton = play.GetComponent<UIButton>();
        _playButtonText = play.Find ("Text").GetComponent <Text>();

        PopupTrigger trigger = _playButton.GetComponent<PopupTrigger>();
        trigger.SetActive(false);
        trigger.enabled = false;

        // Non-dynamic windows begin inactive and are shown through OpenForm.
        if (!Dynamic)
		   gameObject.SetActive(false);
    }
    
    public void StatisticWindowCloseButtonOnClick () {
        Hide();
    }
	
	public void PlayWindowPlayButtonOnClick () {
	    // A saved level exists only when SavedLevel > 0. For example, saved 12 with this level 15
	    // asks to confirm abandoning it, while saved 15 or 0 plays directly.
	    if (Singleton <GameManager>.Instance.Settings.User.SavedLevel > 0 && Singleton <GameManager>.Instance.Settings.User.SavedLevel != _level) {
            Hide();
		    EventData e = new EventData ("OnOpenFormNeededEvent");
		    e.Data ["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
		    e.Data ["type"] = "confirm_abandon";
            e.Data["parameter"] = "challenge";

            Singleton <GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent (e);
	    } else {
            PlayLevel();
	    }
	}

	private void PlayLevel () {
	    // CurrentLevelNumber is set for every type, but only "challenge" triggers the scene change
	    // below.
	    Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber = _level;

		if (!Consts.SWITCH_MUSIC_IN_START) {
			MusicManager.PlayMatch3Tracks ();
		}

        if (_type == "challenge") {
		    Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3_CHALLANGE);
        }
	}
    #endregion

    #region Replacement of controls
    public override void ReInit () {
		base.ReInit ();
	}
    #endregion
}
