/*
 * Shows the results window after a challenge level. OpenForm treats the run as green when
 * MovesUsed ≤ FewestMoves. It fades in the check or cross and the token check, adds one slot
 * token, and records the win with that flag. On green it grants the badge reward after 1.5 s.
 * Otherwise it allows closing at once, shows the replay button and saves. Yes leads to the map
 * only once closing is allowed. Replay hides the window and raises a quick restart after the hide
 * tween.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeStatisticWindowController : BaseUIController {
	public GameObject ReplayButton;
	public GameObject BadgeBack;
    public Text LevelText;
    public Text FewestMovesText;
    public Text MovesUsedText;

    public Text FewestMovesCounterText;
    public Text MovesUsedCounterText;

    public CanvasGroup GreenCheck;
    public CanvasGroup RedCross;

    public CanvasGroup TokenGreenCheck;
    public CanvasGroup TokenRedCross;
    public CanvasGroup RewardIcon;


    private bool _canClose;
	
	#region base
	public override bool OpenForm (EventData e) {
		TryRescale ();
		
		int currentLevel = Singleton <GameManager>.Instance.Player.CurrentLevelNumber;
	
		ReplayButton.SetActive (false);

        LevelText.text = string.Format("{0} {1}", Localer.GetText("level"), currentLevel);
        // An empty string fills the placeholder, so these labels show only words. The numbers go
        // in the separate counter texts.
        FewestMovesText.text = string.Format (Localer.GetText ("FewestMoves"), string.Empty);
        MovesUsedText.text = string.Format (Localer.GetText ("MovesUsed"), string.Empty);

        FewestMovesCounterText.text = Singleton <GameManager>.Instance.Player.MatchBoardData.FewestMoves.ToString ();
        MovesUsedCounterText.text = Singleton <GameManager>.Instance.Player.MatchBoardData.MovesUsed.ToString ();

        // For example, with FewestMoves 10, using 10 moves is green and using 11 is red.
        bool isGreen = Singleton <GameManager>.Instance.Player.MatchBoardData.MovesUsed <= Singleton <GameManager>.Instance.Player.MatchBoardData.FewestMoves;

        // All four marks are zeroed so the fades replay on each opening. TokenRedCross stays
        // hidden in this method.
        GreenCheck.alpha = 0;
        RedCross.alpha = 0;

        TokenGreenCheck.alpha = 0;
        TokenRedCross.alpha = 0;

        MatchHelperTools.FadeInCanvasGroup(isGreen ? GreenCheck : RedCross, 0.3f).setDelay (1.0f);

        // The token check fades in on both outcomes, matching GiveReward, which runs every time.
        MatchHelperTools.FadeInCanvasGroup(TokenGreenCheck, 0.3f).setDelay(1.5f);
        LeanTween.delayedCall (1.0f, delegate () {
            MusicManager.playSound ("collect_item");
        });
        GiveReward();

        if (isGreen) {
            // The green path fades the badge's CanvasGroup in at 1.5 s. The red path hides the
            // badge Image instantly.
            CanvasGroup badge = BadgeBack.transform.Find("Badge").GetComponent<CanvasGroup>();

            badge.alpha = 0.0f;

            MatchHelperTools.FadeInCanvasGroup(badge, 0.3f).setDelay(1.5f);
        } else {
            BadgeBack.transform.Find ("Badge").GetComponent <Image> ().CrossFadeAlpha (0.0f, 0.0f, false);
        }

		BadgeBack.SetActive (true);

	    if (Singleton <GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList == 0) {
            // isGreen is passed through as the third argument, where the cave window passes true.
            Singleton<GameManager>.Instance.Player.OnWinLevel(Singleton<GameManager>.Instance.Player.CurrentLevelNumber,
                Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.Stars,
                isGreen, Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints);
        }

		_canClose = false;
		
		// On green, Yes stays a no-op until TryGetRewardForBadges runs 1.5 s later. On red there
		// is no badge reward, so closing and replay are enabled immediately.
		if (isGreen) {
		    Invoke ("TryGetRewardForBadges", 1.5f);
        } else {
		    _canClose = true;
        
		    ReplayButton.SetActive (true);

		    Singleton<GameManager>.Instance.Settings.Save(true);
        }

        return true;
    }

    private void GiveReward () {
        Singleton <GameManager>.Instance.Player.SlotTokens += 1;
    }

    void Start () {
		transform.localScale = Vector3.one;

		Transform fon = transform.Find ("ChallengeStatisticWindowFon");

        LevelText = fon.Find ("LevelText").GetComponent <Text> ();
        FewestMovesText = fon.Find ("FewestMovesText").GetComponent <Text> ();
        FewestMovesCounterText = fon.Find ("FewestMovesCounterText").GetComponent <Text> ();

        MovesUsedText = fon.Find ("MovesUsedText").GetComponent <Text> ();
        MovesUsedCounterText = fon.Find ("MovesUsedCounterText").GetComponent <Text> ();

        GreenCheck = fon.Find ("MovesCheck").GetComponent <CanvasGroup> ();
        RedCross = fon.Find ("MovesCross").GetComponent <CanvasGroup> ();

        TokenGreenCheck = fon.Find("TokenCheck").GetComponent<CanvasGroup>();
        TokenRedCross = fon.Find("TokenCross").GetComponent<CanvasGroup>();
        RewardIcon = fon.Find("RewardIcon").GetComponent<CanvasGroup>();

        ReplayButton = transform.Find ("ChallengeStatisticRestartButton").gameObject;
        BadgeBack = fon.Find ("BadgeBack").gameObject;
		gameObject.SetActive (false);
	}
	
	public override void ReInit () {
		base.ReInit ();
	}

	public void ButtonYesOnClick () {
		if (!_canClose) return;
		
		if (!Consts.SWITCH_MUSIC_IN_START) {
			MusicManager.PlayMapTrack ();
		}
		
		Singleton <GameManager>.Instance.GameFlow.TransitToScene (UIConsts.SCENE_ID.MAP);
	}
	
	public void ChallengeStatisticRestartButtonOnClick () {
		Hide ();
		// The delay equals the hide tween time, so the restart event is raised after the window
		// has finished hiding.
		Invoke ("RestartLevel", UIConsts.HIDE_TWEEN_TIME);
	}

	private void RestartLevel () {
		EventData e = new EventData ("OnQuickRestartLevelPressed");
		Singleton <GameManager>.Instance.EventManager.CallOnQuickRestartLevelPressed (e);
	}

	private void TryGetRewardForBadges () {
	    // The stage is read first and written back one higher after the gold is added, for example
	    // 3 becomes 4.
	    int badgeStage = Singleton <GameManager>.Instance.Settings.User.BadgesStage;

		LeanTween.delayedCall (0.5f, delegate () {
		    BadgeCompleteAnimation (Consts.REWARD_FOR_BADGE);
		});

        Singleton<GameManager>.Instance.Settings.User.AddGoldWithoutMessageGlobal(Consts.REWARD_FOR_BADGE);
        Singleton <GameManager>.Instance.Settings.User.BadgesStage = badgeStage + 1;

        Singleton <GameManager>.Instance.Settings.Save(true);

        // Closing is allowed only now, after the gold, the stage and the save are done.
        _canClose = true;
	}

    private void BadgeCompleteAnimation(int amount)
    {
        GameObject animationPrefab = Resources.Load("Prefabs/UI/statistic_window/BadgeCompleteAnimation", typeof(GameObject)) as GameObject;

        GameObject a = GameObject.Instantiate(animationPrefab, transform.position, transform.rotation);
        a.transform.SetParent(transform, false);
        // The animation is parented without keeping world position, then moved onto the badge so
        // it plays over it.
        a.transform.position = BadgeBack.transform.position;

        a.GetComponent<BadgeCompleteAnimation>().PlayAnimation(amount);

        Singleton<GameManager>.Instance.Settings.User.AddGoldGlobal(0, false);
    }
    #endregion
}
