/*
 * Shows the challenge greeting dialog only until it has been marked as shown. On that first run
 * OnInit builds a DialogsViewer, hooks its events and starts the dialog. When the dialog ends, it
 * records the greeting as shown, destroys the viewer and shows the bubble dialog. On later runs
 * the bubble is shown 1.5 s after init, through a worker ticked in Update. Every match sends an
 * "update" command to the bubble dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeDialogsStrategy : IBoardStrategy {
    private const string AMADEUS_DIALOG_ID = "ChallengeGreetings_1";
    private GameObject _dialogsViewerObject;
    private DialogsViewer _dialogsViewer;
	private ZActionWorker _worker;

	public ChallengeDialogsStrategy() {}

	public void OnUnInit() {}
	
	public void OnInit(MatchBoard board)
    {
		_worker = new ZActionWorker();
		// The tutorial flag set in OndEndDialogs decides between the full dialog and the delayed
		// bubble.
		if (Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed(AMADEUS_DIALOG_ID) == false) {
			GameObject go = Resources.Load<GameObject>("Prefabs/UI/DialogsViewer");
			_dialogsViewerObject = MonoBehaviour.Instantiate(go, new Vector3(0,0,0), Quaternion.identity);
			_dialogsViewer = _dialogsViewerObject.GetComponent<DialogsViewer>();
			_dialogsViewer.InitDialogsViewer();
			_dialogsViewer.OnStartDialogs += OndStartDialogs;
			_dialogsViewer.OnEndDialogs += OndEndDialogs;
			_dialogsViewer.OnNeedAddQuest += OnNeedAddQuest;
			// Each right speaker is moved down by half the design resolution height before the
			// dialog starts.
			foreach(GameObject o in _dialogsViewer.RightSpeakers) {
				Vector3 p = o.transform.localPosition;
				p.y = -UIConsts.DESIGN_RESOLUTION.y / 2;
				o.transform.localPosition = p;
			}
			_dialogsViewer.ShowDialog(AMADEUS_DIALOG_ID);
			UpdateDialog();
		}
		else {
			_worker.AddParalelAction(new ExecuteAction(() => { ShowBubleDialog(); }, 1.5f));
		}
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell) {
		UpdateDialog();
    }

    private void UpdateDialog() {
		EventData e = new EventData("OnEventToAmadeusDialog");
	    e.Data["command"] = "update";
        Singleton<GameManager>.Instance.EventManager.CallOnEventToAmadeusDialog(e);
	}

	public void Update(MatchBoard board, float dt) {
		_worker.UpdateActions(dt); 
	}
	
	public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
	{
		if (type == BoardValueType.BVT_SaveLevel)
		{			
		}
		else if (type == BoardValueType.BVT_RestoreLevel)
		{
		}
	}

	public void OnLevelComplete(MatchBoard board) {}

    /// <summary>
    /// The greeting is marked shown before the viewer is destroyed, so later inits take the
    /// bubble-only path.
    /// </summary>
    private void OndEndDialogs(string lastDialog)
    {
		Singleton<GameManager>.Instance.Settings.User.SetTutorialShowed(AMADEUS_DIALOG_ID);
        MonoBehaviour.Destroy(_dialogsViewerObject);
        _dialogsViewerObject = null;
        _dialogsViewer = null;
		ShowBubleDialog();
    }
	
	/// <summary>
	/// Sends "show" followed by "update", so the bubble appears with current content.
	/// </summary>
	private void ShowBubleDialog() {
		EventData e = new EventData("OnEventToAmadeusDialog");
	    e.Data["command"] = "show";
        Singleton<GameManager>.Instance.EventManager.CallOnEventToAmadeusDialog(e);
		UpdateDialog();
	}

    private void OndStartDialogs()
    {
    }

    private void OnNeedAddQuest(string questId)
    {
    }

}
