/*
 * Plays scripted dialogues by name on a single UI layer. Each name is looked up in GameManager's
 * XMLdialogsData, and ShowNextSpeech steps through its Speeches on Invoke timers. Each text speech
 * plays a voice clip, and either the clip ending or a click runs CompleteSpeech to move on. After
 * the last speech, CloseCurrentDialogue fades everything out and TryShowNextDialogue starts the
 * next queued name; when none are left, it raises OnEndDialogs. InitDialogsViewer must run before
 * anything else.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class DialogsViewer : MonoBehaviour
{
	public Image Back;
	public Image Frame;

	public List<GameObject> RightSpeakers;
	public List<GameObject> LeftSpeakers;
	public Image Haze;

	public CanvasGroup SkipButtonGroup;
	public Button SkipButton;

	public List<GameObject> AvailableCharacters;

	/// <summary>
	/// Holds the characters added in the current dialogue, keyed by their add name, and is cleared
	/// when the dialogue closes.
	/// </summary>
	private Dictionary<string, Character> 	_characters;	
	/// <summary>
	/// First-in-first-out queue of names requested while a dialogue was already showing.
	/// </summary>
	private List<string>					_dialoguesToShow;
	private List<Speech>					_speeches;
	/// <summary>
	/// Index into _speeches. It is -1 before the first speech, so the first increment selects 0.
	/// </summary>
	private int								_currentSpeech;
	private bool							_canClick;
	private bool							_isShowing;
	private string							_dialogName;
	private string							_lastDialogName;

	public const float CHANGE_BACK_SPEED   = 0.5f;
	public const float SHOW_DIALOG_SPEED   = 1f;
	public const LeanTweenType ZOOMING_TWEEN = LeanTweenType.easeInOutQuad;

	public delegate void OnStartDialogsDelegate();
	public OnStartDialogsDelegate OnStartDialogs;
	public delegate void OnEndDialogsDelegate(string lastDialog);
	public OnEndDialogsDelegate OnEndDialogs;
	public UnityStandardAssets.ImageEffects.BlurOptimized MapBlur { get; set; }
	public UnityStandardAssets.ImageEffects.BlurOptimized MapBlurUi { get; set; }
	public delegate void OnNeedAddQuestDelegate(string questId);
	public OnNeedAddQuestDelegate OnNeedAddQuest;
	
	public void InitDialogsViewer()
	{
		_characters = new Dictionary<string, Character>();
		_dialoguesToShow = new List<string>();
		_speeches = new List<Speech>();
		_currentSpeech = -1;
		_canClick = false;
		_isShowing = false;
		_dialogName = string.Empty;
		_lastDialogName = string.Empty;

		HideSkipButtonForce();

		Haze.CrossFadeAlpha(0f, 0f, false);
		Back.CrossFadeAlpha(0f, 0f, false);
		Frame.CrossFadeAlpha(0f, 0f, false);
		transform.GetComponent<CanvasGroup>().blocksRaycasts = false;

		MapBlur = Camera.main.gameObject.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
		if (MapBlur)
		{
			MapBlur.enabled = false;
		}

		GameObject u = GameObject.Find("UICamera");
		if (u != null) {
			MapBlurUi = u.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
			if (MapBlurUi)
			{
				MapBlurUi.enabled = false;
			}
		}
	}

	protected void TryShowNextDialogue()
	{
		if (_dialoguesToShow.Count > 0) {
			string nextDialog = _dialoguesToShow[0];
			_dialoguesToShow.RemoveAt(0);
			// A name missing from the data is dropped and the next one is tried, so a bad name
			// never stalls the queue.
			if (!ShowDialog(nextDialog)) {
				TryShowNextDialogue();
			}
		} else {
			// The queue is empty, so the whole sequence ends here, and OnEndDialogs receives the
			// name of the last dialogue that closed.
			_isShowing = false;
			HideHaze();
			if (OnEndDialogs != null) {
				OnEndDialogs(_lastDialogName);

				if (MapBlur!=null)
				{
					ZoomOutMap();
				}
			}
		}
	} 

	public bool IsShowing()
	{
		return _isShowing;
	}

	/// <summary>
	/// Only the first request fires OnStartDialogs. Names requested while a dialogue is showing
	/// wait in the queue and later run without it.
	/// </summary>
	public void TryShowDialogue(string dialogName)
	{
		if (_isShowing)
		{
			_dialoguesToShow.Add(dialogName);
		}
		else
		{
			OnStartDialogs();

			ShowDialog(dialogName);
		}
	}

	public bool ShowDialog(string dialogName)
	{
		// Returns false before touching any state, leaving the viewer as it was.
		if (!Singleton<GameManager>.Instance.GameData.XMLdialogsData.ContainsKey(dialogName))
		{
			Debug.Log("Dialog " + dialogName + " not exists!");
			return false;
		}

		_dialogName = dialogName;

		if (MapBlur != null)
		{
			ZoomInMap();
		}

		GetComponent<AudioSource>().volume = Singleton<GameManager>.Instance.Settings.User.SoundVolume;

		// Music is only ever lowered here. If the player's music volume is already at or below the
		// dialogue level, it is left unchanged.
		if (Consts.DIALOGS_MUSIC_VOLUME < Singleton<GameManager>.Instance.Settings.User.MusicVolume) {
			MusicManager.setMusicVolume(Consts.DIALOGS_MUSIC_VOLUME, 1f);
		}
	
		_currentSpeech = -1;
		_canClick = false;

		_isShowing = true;
		
		DialogsData dd = Singleton<GameManager>.Instance.GameData.XMLdialogsData[dialogName];
		_speeches = dd.Speeches;
		ShowHaze();

		// A BackId of 0 or below shows no background for this dialogue.
		if (dd.BackId > 0)
		{
			ShowBack(dd.BackId);
		}

		if (dd.CanSkip)
		{
			ShowSkipButton();
		} else
		{
			HideSkipButtonForce();
		}

		Invoke("ShowNextSpeech", 0.5f);

		return true;
	}

	protected void ShowNextSpeech()
	{
		
		// _speeches is null after the dialogue closes, so a pending Invoke of this method does
		// nothing then.
		if (_speeches == null) 
			return;
		
		_currentSpeech++;
		_canClick = false;
		

		if (_currentSpeech >= _speeches.Count) {
			CloseCurrentDialogue();
			return;
		}

		Speech speech = _speeches[_currentSpeech];

		// An add speech has no text. The character is brought on, and the next speech follows
		// after 0.3 s with no click or voice.
		if (speech.add != null)
		{
			AddCharacter(speech);
			Invoke("ShowNextSpeech", 0.3f);
			return;
		}

		if ((speech.speaker != null)&&(speech.text != null)) {
			if (speech.speaker == "NARRATOR") {

				float adelay = 0.3f;
				StartCoroutine(PlayVoiceCoroutine(adelay, _dialogName, _currentSpeech));

			} 
			else {
				// The speaker must have been added by an earlier add speech in this dialogue, or
				// this lookup fails.
				Character ch = _characters[speech.speaker];
				// The key joins the dialogue name and the speech text with an underscore. For
				// example, dialogue "intro" with text "hello" gives "intro_hello", and the same
				// key names the voice clip.
				string realText = Localer.GetText(_dialogName+"_"+speech.text);

				float adelay = 0.3f;
				
				// A bubble that is already showing fades out for 0.3 s before fading back in, so
				// the voice waits 0.6 s instead of 0.3 s.
				if (ch.IsBubbleShowing()) {
					adelay *= 2f;
				}

				ch.ShowText(realText, speech.bubbleSize);

				StartCoroutine(PlayVoiceCoroutine(adelay, _dialogName, _currentSpeech));
			}
		}	
		else 
		{
			Debug.LogError("Something wrong with dialogs");
		}
	}

	private void SetCanClick()
	{
		_canClick = true;
	}

	void Update () {
	}

	public void SkipButtonOnClick() {
		if (_canClick) {

			HideSkipButton();
			CompleteSpeech(true);
		}
	
	}

	public void bigOnClick()
	{
		NextButtonOnClick();
	}

	public void NextButtonOnClick()
	{
		if (_canClick) {

			CompleteSpeech(false);
		}
		
	}

	private void AddCharacter(Speech speech)
	{

		if (_characters.ContainsKey(speech.add)) 
			return;

		GameObject char_ = null;

		for(int i=0; i<AvailableCharacters.Count; i++)
		{
			
			if (AvailableCharacters[i].name == speech.add)
			{	

				char_ = Instantiate(AvailableCharacters[i], new Vector3(0f, 0f, 0f), Quaternion.identity);
				char_.name = speech.add;

				Character c = char_.GetComponent<Character>();

				if (speech.portrait != string.Empty && speech.portrait != null) {
					c.InitCharacter(speech.portrait);
				}
				else
				{
					c.InitCharacter("Main");
				}

				_characters.Add(speech.add, c);
				
				// Left-side speakers use the negated offset and are mirrored. Any other side value
				// places the character on the right.
				if (speech.side == "left")
				{					
					char_.transform.parent = LeftSpeakers[speech.place].transform;
					char_.transform.localPosition = -c.m_dXdY;
					char_.transform.localScale = new Vector3(1f, 1f, 1f);

					c.Flip();

				} else
				{
					char_.transform.parent = RightSpeakers[speech.place].transform;
					char_.transform.localScale = new Vector3(1f, 1f, 1f);
					char_.transform.localPosition = c.m_dXdY;
				}

				c.ShowCharacter();

				break;			
			}

		}
	}

	protected void CloseCurrentDialogue()
	{
		_lastDialogName = _dialogName;
		_dialogName = string.Empty;

		foreach(var item in _characters)
		{
			item.Value.HideCharacter();
		}
		_characters.Clear();

		_speeches = null;

		HideBack();
		HideSkipButton();

		// Input stays blocked between queued dialogues. TryShowNextDialogue releases it when the
		// queue is finally empty.
		if (_dialoguesToShow.Count == 0)
			HideHaze();

		// Waits CHANGE_BACK_SPEED for the background fade before the next dialogue or the end
		// callback.
		Invoke("TryShowNextDialogue", CHANGE_BACK_SPEED);

	}

	protected void HideBack()
	{
		Back.CrossFadeAlpha(0f, CHANGE_BACK_SPEED, false);
		Frame.CrossFadeAlpha(0f, CHANGE_BACK_SPEED, false);
	}

	protected void ShowBack(int backId)
	{
		// Loads the background sprite from Resources using the id as a suffix, so id 3 loads
		// "art/dialogues/backs/dialogue_bg_3".
		Back.sprite = Resources.Load<Sprite>("art/dialogues/backs/dialogue_bg_" + backId);
		Back.SetNativeSize();
		Back.CrossFadeAlpha(1f, CHANGE_BACK_SPEED, false);
		Frame.CrossFadeAlpha(1f, CHANGE_BACK_SPEED, false);
	}

	protected void HideHaze()
	{
		// Only toggles input blocking on the viewer's CanvasGroup; no alpha changes here.
		this.transform.GetComponent<CanvasGroup>().blocksRaycasts = false;
	}

	protected void ShowHaze()
	{
		this.transform.GetComponent<CanvasGroup>().blocksRaycasts = true;
	}

	/// <summary>
	/// Clicks are accepted once the voice starts. After the clip length, or 1 s when no clip loads,
	/// the speech completes on its own. It does so only if no click has already completed it and
	/// the same dialogue and speech index are still current, which stops a double advance.
	/// </summary>
	protected IEnumerator PlayVoiceCoroutine(float adelay, string dialogName, int currentSpeech)
	{
		yield return new WaitForSeconds(adelay);
		
		var file = dialogName + "_" + _speeches[_currentSpeech].text;
		AudioClip myclip = Resources.Load("Sounds/Dialogs/"+file) as AudioClip;
		GetComponent<AudioSource>().clip = myclip;
		GetComponent<AudioSource>().Play();

		SetCanClick();

		if (myclip != null) {
			yield return new WaitForSeconds(myclip.length);
		} else {
			yield return new WaitForSeconds(1f);
		}

		if (_canClick && _dialogName == dialogName && _currentSpeech == currentSpeech)
		{
			CompleteSpeech(false);
		}
	}

	protected void PlaySound(string file)
	{
		AudioClip myclip = Resources.Load("Sounds/Dialogs/"+file) as AudioClip;
		GetComponent<AudioSource>().PlayOneShot(myclip);
	}

	protected void CompleteSpeech(bool trySkip)
	{
		// Clearing _canClick first means repeat clicks are ignored until the next voice starts.
		_canClick = false;
		GetComponent<AudioSource>().Stop();	

		float delay = 0.1f;

		// Waits 0.3 s, the bubble fade time, if any bubble was visible, and 0.1 s otherwise.
		foreach(var ch in _characters)
		{
			if (ch.Value.HideBubble()) {
				delay = 0.3f;
			}
		}

		if (trySkip) {
			// The increment in ShowNextSpeech turns this into 667. That is at or past the end of
			// any dialogue with 667 speeches or fewer, so the dialogue closes.
			_currentSpeech = 666;
			Invoke("ShowNextSpeech", delay);
		} else {
			Invoke("ShowNextSpeech", delay);
		}
	}

	protected void HideSkipButton()
	{		
		Helpers.FadeOutCanvasGroup(SkipButtonGroup.gameObject, SkipButtonGroup, 0.2f, false);		
		SkipButton.enabled = false;
	}

	protected void HideSkipButtonForce()
	{		
		SkipButton.enabled = false;
		SkipButtonGroup.alpha = 0f;
	}

	protected void ShowSkipButton()
	{		
		SkipButton.enabled = true;
		Helpers.FadeInCanvasGroup(SkipButtonGroup.gameObject, SkipButtonGroup, 0.2f, true);
	}

	private void ZoomInMap() {
	}

	private void ZoomOutMap() {
	}

	private void DisableBlur() {
		MapBlur.enabled = false;
		if (MapBlurUi != null) {
			MapBlurUi.enabled = false;
		}
	}
}
