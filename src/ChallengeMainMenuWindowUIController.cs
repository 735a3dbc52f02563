/*
 * Runs the HUD of the challenge match-3 scene. Start calls ReInit, which hides the level-select
 * button, pins the menu button to the top-left corner and blocks the restart button for 1.5 s.
 * Update shows or hides level select each frame to follow MatchCheats.IsCheatEnabled. Show and
 * Hide move the panel between fixed anchored positions instead of deactivating it. The menu button
 * asks for the options window.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeMainMenuWindowUIController : BaseUIController {
	private GameObject _intro;
	private GameObject _homeButton;
	private GameObject _levelSelectButton;
	private Button _restartButton;

	#region base
	void Start () { 
		ReInit ();
		
		gameObject.AddComponent <CanvasGroup> ();

		if (Consts.SWITCH_MUSIC_IN_START) {
			MusicManager.PlayMatch3Tracks ();
		}
	}

	public void ButtonMenuOnClick () {
		EventData callOpenForm = new EventData ("OnOpenFormNeededEvent");
		callOpenForm.Data ["form"] = UIConsts.FORM_ID.OPTIONS_WINDOW;
		callOpenForm.Data ["scene"] = "match3";

		Singleton <GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent (callOpenForm);
	}
	
	public override void Show () {
		gameObject.GetComponent <RectTransform> ().anchoredPosition3D = UIConsts.STOP_POSITION;
	}
	
	public override void Hide () {
		gameObject.GetComponent <RectTransform> ().anchoredPosition3D = UIConsts.START_POSITION;
	}
	
	/// <summary>
	/// The button comes back 1.5 s later through a string-named Invoke. Repeated calls schedule
	/// several re-enables.
	/// </summary>
	public void BlockRestartButton () {
		_restartButton.interactable = false;
		Invoke ("EnableRestartButton", 1.5f);
	}

	/// <summary>
	/// A quick restart disables the button for 1.5 s so the event is not raised twice in a row.
	/// </summary>
	private void RestartCLButtonOnClick () {
		EventData e = new EventData ("OnQuickRestartLevelPressed");
		Singleton <GameManager>.Instance.EventManager.CallOnQuickRestartLevelPressed (e);
		BlockRestartButton ();
	}
	
	private void EnableRestartButton () {
		_restartButton.interactable = true;
	}
	#endregion

	#region Replacement of controls
	public override void ReInit () {
		base.ReInit ();

		GameObject button = transform.Find ("ButtonSelectLevel").gameObject;
		_levelSelectButton = button;
		_levelSelectButton.SetActive (false);

		_homeButton = transform.Find ("ButtonMenu").gameObject;
		RectTransform rt = _homeButton.GetComponent <RectTransform> ();
		if (_homeButton != null && rt != null) {
			// Vector2.up anchors to the top-left. A 100×40 button lands at (110, -30), keeping a
			// 10-unit margin.
			rt.anchorMin = Vector2.up;
			rt.anchorMax = Vector2.up;
			rt.anchoredPosition = new Vector2 (rt.rect.width + 10, -(rt.rect.height / 2 + 10));
		}

		_restartButton = transform.Find ("RestartCLButton").gameObject.GetComponent <Button> ();
		
		BlockRestartButton ();
	}

	public void ButtonSelectLevelOnClick () {
		Singleton <GameManager>.Instance.GameFlow.TransitToScene (UIConsts.SCENE_ID.DEBUG_LEVELLIST);
	}
	#endregion

	#region Callbacks
	protected override void Awake () {
		base.Awake ();
		// With no button cached, Update changes nothing until ReInit assigns it.
		_levelSelectButton = null;
	}

	protected override void OnDestroy () {
		base.OnDestroy ();
	}
	#endregion

	void Update () {
		// SetActive is called only when the state differs from the cheat flag, not every frame.
		if (MatchCheats.IsCheatEnabled && _levelSelectButton != null && _levelSelectButton.activeSelf == false) {
			_levelSelectButton.SetActive (true);
		}

		if (!MatchCheats.IsCheatEnabled && _levelSelectButton != null && _levelSelectButton.activeSelf == true) {
			_levelSelectButton.SetActive (false);
		}
	}
}
