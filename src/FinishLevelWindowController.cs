/*
 * Controls the end-of-level window. OpenForm rescales it and loads the statistics panel. The
 * finish button hides the window and raises FinishLevelButtonPressed once the show tween time has
 * passed.
 */
using UnityEngine;

public class FinishLevelWindowController : BaseUIController
{
	/// <summary>
	/// Set during that delay so repeated clicks cannot queue a second FinishLevel.
	/// </summary>
	private bool btnFinishClicked = false;
	
	public override bool OpenForm(EventData e) {
	    TryRescale();
		transform.Find("FinishLevelBack").GetComponent<FinishLevelWindowStatistic>().InitData();
	    return true;
	}
	
	void Start () {
		ReInit();
		gameObject.SetActive(false);
	}
	
	public void ButtonCloseOnClick()
	{
		Hide();
	}
	
	public void FinishLevelButtonOnClick() {
		if (!btnFinishClicked) {
			Hide();
			
			Invoke ("FinishLevel", UIConsts.SHOW_TWEEN_TIME);
			btnFinishClicked = true;
		}
	}
	
	void FinishLevel() {
		// Cleared before the event is raised so the button works again the next time the window
		// opens.
		btnFinishClicked = false;
		EventData eventData = new EventData("OnFinishLevelButtonPressed");
		Singleton<GameManager>.Instance.EventManager.CallOnFinishLevelButtonPressed(eventData);
	}
	
	public void KeepPlayButtonOnClick() {
		//close current window
		Hide();
	}
	
	public override void ReInit() {
		base.ReInit();
	}
}
