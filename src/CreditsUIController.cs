/*
 * Controls the credits screen. Start runs ReInit and initialises the child CreditsScript. Show and
 * Hide move the panel between the UIConsts stop and start positions, and while the panel is active
 * each frame calls the player's UpdateTimePlayed.
 */
using UnityEngine;

public class CreditsUIController : BaseUIController 
{	
	// Use this for initialization
	void Start () 
	{	
		ReInit();
		
		Transform transCredits = this.transform.Find ("Credits");
		transCredits.GetComponent<CreditsScript>().InitCredits();
	}
	
	public override void Show()
	{
		// GameObject.Find returns null when no object named "UICanvas" exists, so that canvas must
		// be present.
		GameObject goUI = GameObject.Find("UICanvas");
		goUI.GetComponent<Canvas>().pixelPerfect = false;
		
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
	}

	public override void Hide()
	{	
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
		
		GameObject goUI = GameObject.Find("UICanvas");
		goUI.GetComponent<Canvas>().pixelPerfect = false;
	}
	
	// Update is called once per frame
	void Update () {
		
		UserData settings = Singleton<GameManager>.Instance.Player;
		settings.UpdateTimePlayed();
	}
	
	public override void ReInit()	{
		base.ReInit();
	}
	
}
