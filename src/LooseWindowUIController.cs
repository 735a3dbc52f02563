/*
 * Loss window. OpenForm stores the board from the event's "board" entry. Relax hides the window,
 * then switches the board into relaxed play with one move. Exit clears the saved level, saves
 * settings and returns to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class LooseWindowUIController : BaseUIController
{
	private MatchBoard _board;


	public override bool OpenForm(EventData e)
	{
		// CallRelaxEvent depends on this board being set first.
		_board = (MatchBoard) e.Data ["board"];

        TryRescale();

		return true;
	}


	void Start ()
	{
		ReInit ();

		if (!Dynamic)
		{
			gameObject.SetActive (false);
		}
	}

	public void RelaxButtonOnClick()
	{
        // Waiting the hide tween time lets the window finish sliding out before play resumes.
        LeanTween.delayedCall(UIConsts.HIDE_TWEEN_TIME, () =>
        {
            CallRelaxEvent();
        });
		
        Hide ();
	}

	public void ExitButtonOnClick()
	{
		Singleton<GameManager>.Instance.Settings.User.ClearSavedLevel ();
		Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger = false;
		Singleton<GameManager>.Instance.Settings.Save (true);
		Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
		Singleton<GameManager>.Instance.Player.JustAfterWinLevel = false;
	}

	public void CallRelaxEvent()
	{
		Singleton<GameManager>.Instance.Player.RelaxedMode = true;
		_board.BoardState = GameBoardState.GBS_Normal;
		_board.MouseState = new BoardMouseMatchingState (_board);
		// One move is granted, and the event's relax flag lets listeners tell this apart from an
		// ordinary move change.
		_board.MatchBoardData.MoveCount = 1;
		EventData d = new EventData ("OnChangeMovesEvent");
		d.Data ["relax"] = true;
		Singleton<GameManager>.Instance.EventManager.CallOnChangeMovesEvent (d);
	}

}
