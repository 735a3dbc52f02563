/*
 * Controls the confirm-exit window. Start and ReInit fill the Yes and No buttons and the caption
 * with localized text. Choosing Yes sets allowQuit, raises the save-level event and then calls
 * Application.Quit after 0.1 seconds through Invoke. No and Close only hide the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitGameWindowUIController : BaseUIController {
	
	public override bool OpenForm(EventData e) {
	    
	    return true;	    
	}
	
	void Start () {
		ReInit();
		if (!Dynamic) {
			gameObject.SetActive(false);
		}
	}
	
	public void ButtonCloseOnClick() {
		Hide();
	}
	
	public void ButtonYesOnClick() {
		Singleton<GameManager>.Instance.allowQuit = true;
		// The window hides only when isNeedReminder is set; otherwise it stays on screen until the
		// app quits.
		if(Singleton<GameManager>.Instance.isNeedReminder){
		   Hide();
		}
		
		EventData e = new EventData("OnNeedSaveLevelEvent");
		Singleton<GameManager>.Instance.EventManager.CallOnNeedSaveLevelEvent(e);		
		
		// Invoke takes the method by its name, so renaming Quit would break the delayed call
		// without a compile error.
		Invoke("Quit", 0.1f);
	}
	
	void Quit() {
		Application.Quit();
	}
	
	public void ButtonNoOnClick() {
		Hide();
	}
	
	public override void ReInit() {
		base.ReInit();
		
		// The child objects are looked up by name, so renaming them in the prefab breaks these
		// lookups.
		GameObject go = HelperFunctions.GetChildGameObject(gameObject, "ButtonYes");
	    go.GetComponent<UIButton>().Label = Localer.GetText("yes");		
	
		GameObject gno = HelperFunctions.GetChildGameObject(gameObject, "ButtonNo");
	    gno.GetComponent<UIButton>().Label = Localer.GetText("no");	
		
		GameObject goFon = HelperFunctions.GetChildGameObject(gameObject, "ExitWindowFon");
		
		GameObject goText = HelperFunctions.GetChildGameObject(goFon, "Text");
		Text goCaption = goText.GetComponent<Text>();
		goCaption.text = Localer.GetText("exit_game");		
	}
	
}
