/*
 * Opens the cave or battle intro inside CaveBattleInner according to "setting", then hides itself
 * after SHOWING_TIME seconds.
 */
using UnityEngine;

public class CaveBattleWindowUIController : BaseUIController {
	private float SHOWING_TIME = 3f;

	public override bool OpenForm (EventData e) {
		TryRescale ();
		string setting = (string) e.Data ["setting"];
		int prize = (int) e.Data ["prize"];

	    CaveBattleInner inner = transform.Find ("CaveBattleFon").GetComponent <CaveBattleInner> ();

	    if (setting == "cave") {
		    inner.ShowCave (prize);
		} else if (setting == "battle") {
			// "ailevel" is read only for battles, so cave events can omit it.
			BattleEnemyLogicDifficult difficult = (BattleEnemyLogicDifficult) e.Data ["ailevel"];
		    inner.ShowBattle (difficult, prize);
		}

		LeanTween.delayedCall (SHOWING_TIME, delegate () {
			Hide ();

			// After the first battle intro, tutorial 38 is signalled when tutorials are on.
			// Otherwise it is simply marked shown.
			if (setting == "battle" && !Singleton <GameManager>.Instance.Player.IsTutorialShowed ("38")) {
				if (Singleton <GameManager>.Instance.Player.Tutorials) {
					EventData showTutor = new EventData ("OnTutorSignalEvent");
					showTutor.Data ["id"] = 38;

					Singleton <GameManager>.Instance.EventManager.CallOnTutorSignalEvent (showTutor);
				} else {
					Singleton <GameManager>.Instance.Player.SetTutorialShowed ("38");
				}
			}
		});

		return true;
	}
}
