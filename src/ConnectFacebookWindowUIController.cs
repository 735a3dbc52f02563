/*
 * Shows a login-choice window that offers Facebook or guest play. It listens for the Facebook
 * login-closed event from Awake until OnDestroy. Either choice ends in HideWithResult, which
 * raises MainLoginTypeWindowClosed carrying "FB" or "Guest" and then hides the window.
 */
using UnityEngine;

public class ConnectFacebookWindowUIController : BaseUIController {	
	// Use this for initialization
	protected override void Awake() {
		base.Awake();
		EventManager.OnFacebookLoginClosed += OnFacebookLoginClosed;
		
		// A non-dynamic window starts inactive, and OpenForm activates it later.
		if (!Dynamic) {
			gameObject.SetActive(false);
		}		
	}
	
	protected override void OnDestroy () {
		base.OnDestroy();
		EventManager.OnFacebookLoginClosed -= OnFacebookLoginClosed;
	}
	
	GameObject GetErrorText() {
		return gameObject.transform.FindChild("ConnectFacebookWindow").FindChild("ErrorText").gameObject;
	}
	
	void OnFacebookLoginClosed(EventData e) {
		// A "Fail" result leaves the window open with the error text shown so the player can
		// retry; any other result clears the error and reports "FB".
		if ((string)e.Data["Result"] == "Fail") {
			GetErrorText().SetActive(true);
		} else {
			GetErrorText().SetActive(false);
			
			HideWithResult("FB");
		}
	}
	
	public override bool OpenForm(EventData e) {
		gameObject.SetActive(true);
		return true;
	}
	
	public void PlayFacebookOnClick() {
		Singleton<GameManager>.Instance.Facebook.Login();
	}
	
	public void PlayGuestOnClick() {	
		HideWithResult("Guest");
	}
	
	void HideWithResult(string result) {
		EventData eventData = new EventData("MainLoginTypeWindowClosed");
		eventData.Data["Result"] = result;
		Singleton<GameManager>.Instance.EventManager.CallOnMainLoginTypeWindowClosed(eventData);
		
		Hide();
	}
}
