/*
 * Shows the result of a cave level. It fills the level label and badge, and one second later fades
 * in the check with a sound. Unless RestoreLevelNumberAfterLevelList is nonzero, it records the
 * win. After 1.5 s it grants the badge gold, increments BadgesStage and saves, and only then lets
 * the Yes button leave for the main menu. Start caches the child widgets and deactivates the
 * window.
 */
using UnityEngine;
using UnityEngine.UI;

public class CaveStatisticWindowUIController : BaseUIController {
	public GameObject BadgeBack;
	public Text LevelText;

	private CanvasGroup _check;
	private bool _canClose;

	#region base
	public override bool OpenForm (EventData e) {
		TryRescale ();

		int currentLevel = Singleton <GameManager>.Instance.Player.CurrentLevelNumber;
		LevelText.text = string.Format ("{0} {1}", Localer.GetText ("level"), currentLevel);

		BadgeBack.SetActive (true);
		BadgeBack.transform.Find ("Badge").GetComponent <Image> ().CrossFadeAlpha (1.0f, 0.0f, false);

		// Alpha is reset to zero so the fade-in replays on every opening.
		_check.alpha = 0;
		MatchHelperTools.FadeInCanvasGroup (_check, 0.3f).setDelay (1.0f);
		LeanTween.delayedCall (1.0f, delegate () {
			MusicManager.playSound ("collect_item");
		});

		if (Singleton <GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList == 0) {
            Singleton<GameManager>.Instance.Player.OnWinLevel(currentLevel,
                Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.Stars, true, Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints);
        }

		// Invoke finds the method by its string name, so renaming TryGetRewardForBadges silently
		// stops the reward and the closing.
		Invoke ("TryGetRewardForBadges", 1.5f);

		// This stays false until TryGetRewardForBadges sets it, so Yes is ignored for the first
		// 1.5 s.
		_canClose = false;

		return true;
	}

	void Start () {
		transform.localScale = Vector3.one;

		Transform fon = transform.Find ("CaveStatisticWindowFon");
		_check = fon.Find ("Check").GetComponent <CanvasGroup> ();
		LevelText = fon.Find ("LevelText").GetComponent <Text> ();
		BadgeBack = fon.Find ("BadgeBack").gameObject;

		gameObject.SetActive (false);
	}
	
	public override void ReInit () {
		base.ReInit ();
	}

	public void ButtonYesOnClick () {
		// Clicks before the badge reward has been granted do nothing.
		if (!_canClose) return;

		if (!Consts.SWITCH_MUSIC_IN_START) {
			MusicManager.PlayMapTrack ();
		}
		
		Singleton <GameManager>.Instance.GameFlow.TransitToScene (UIConsts.SCENE_ID.MAINMENU);
		Singleton <GameManager>.Instance.Player.JustAfterWinLevel = true;
	}
    #endregion

    private void TryGetRewardForBadges() {
	    // The stage is read before the gold is added and then written back one higher, for example
	    // 3 becomes 4.
	    int badgeStage = Singleton <GameManager>.Instance.Settings.User.BadgesStage;

		// The animation is scheduled 0.5 s later, after the gold and save below have already
		// happened.
		LeanTween.delayedCall (0.5f, delegate () {
		    BadgeCompleteAnimation (Consts.REWARD_FOR_BADGE);
		});

		Singleton<GameManager>.Instance.Settings.User.AddGoldWithoutMessageGlobal(Consts.REWARD_FOR_BADGE);
		Singleton <GameManager>.Instance.Settings.User.BadgesStage = badgeStage + 1;

		Singleton <GameManager>.Instance.Settings.Save (true);

		_canClose = true;
	}

	private void BadgeCompleteAnimation (int amount) {
		GameObject animationPrefab = Resources.Load ("Prefabs/UI/statistic_window/BadgeCompleteAnimation", typeof (GameObject)) as GameObject;

		GameObject a = GameObject.Instantiate (animationPrefab, transform.position, transform.rotation);
		a.transform.SetParent (transform, false);
		a.transform.position = BadgeBack.transform.position;

		a.GetComponent <BadgeCompleteAnimation> ().PlayAnimation (amount);

		Singleton <GameManager>.Instance.Settings.User.AddGoldGlobal (0, false);
	}
}
