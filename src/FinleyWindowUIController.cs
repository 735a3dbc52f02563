/*
 * Shows a scripted dialog in a speech bubble one localized line at a time, with an optional voice
 * clip for each line. OpenForm activates the window and schedules StartDialogs half a second
 * later. StartDialogs picks the "outro" dialog once the player is fully upgraded, and "Finley"
 * otherwise. Each line moves through ShowNextSpeech, then PlayVoiceCoroutine, then CompleteSpeech,
 * advanced by a mouse click or by the coroutine when the clip or an estimated reading time runs
 * out. These steps share _currentSpeech, _canClick and _isDialog. After the last line, OnEndDialog
 * hides the window, fades the camera blur and, unless the window was opened with "replay", raises
 * a follow-up event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FinleyWindowUIController : BaseUIController {

	protected DialogBubble m_Bubble;

	/// <summary>
	/// Lines of the dialog now showing, taken from the dialogs data entry named by _dialogName.
	/// </summary>
	private List<Speech> _speeches;
	/// <summary>
	/// Index into _speeches; it is set to -1 before the first ShowNextSpeech so that the increment
	/// lands on 0.
	/// </summary>
	private int _currentSpeech;
	private bool _isDialog;
	/// <summary>
	/// Set only once the voice delay for the current line has passed; it gates both the click in
	/// Update and the auto-advance in PlayVoiceCoroutine, so a line is not completed twice.
	/// </summary>
	private bool _canClick;
	private string _dialogName;
	private AudioSource _aSource;

	/// <summary>
	/// The "param" entry passed to OpenForm; "replay" suppresses the end-of-dialog events and
	/// forces the upgrades UI set on hide.
	/// </summary>
	private string _param = string.Empty;

	/// <summary>
	/// Caches the bubble under the background child, hides the window unless it is Dynamic, and
	/// adds an AudioSource for voice lines at the user's voice volume.
	/// </summary>
	private void Awake()
	{
		Transform fon = transform.Find("FinleyWindow_Fon");
		m_Bubble = fon.Find("FinleyBigBubble").GetComponent<DialogBubble>();
		_isDialog = false;
		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}
		_aSource = gameObject.AddComponent<AudioSource>();
		_aSource.volume = GameManager.Instance.Settings.User.VoiceVolume;
	}

	public override bool OpenForm(EventData e)
	{
		TryRescale();
		_param = (string)e.Data["param"];
		_isDialog = true;
		gameObject.SetActive(true);
		Invoke("StartDialogs", 0.5f);
		// Volume is read again on each open, so changes to the setting made since Awake take
		// effect.
		_aSource.volume = GameManager.Instance.Settings.User.VoiceVolume;
		return true;
	}

	private void StartDialogs()
	{
		if (GameManager.Instance.Player.IsAllUpgraded())
		{
			ShowDialog("outro");
		}
		else
		{
			ShowDialog("Finley");
		}
	}

	/// <summary>
	/// A left click anywhere completes the current line, but only while the dialog runs and
	/// _canClick allows it.
	/// </summary>
	private void Update()
	{
		if (_isDialog && _canClick && Input.GetMouseButtonDown(0))
		{
			CompleteSpeech();
		}
	}

	private void ButtonSkipOnClick()
	{
		if (_isDialog && _canClick && Input.GetMouseButtonDown(0))
		{
			CompleteSpeech();
		}
	}

	public override void ReInit()
	{
		base.ReInit();
	}

	private void ShowDialog(string dialogName)
	{
		_isDialog = true;
		_currentSpeech = -1;
		_canClick = false;
		_dialogName = dialogName;
		DialogsData data = GameManager.Instance.GameData.XMLdialogsData[_dialogName];
		_speeches = data.Speeches;
		ShowNextSpeech();
	}

	/// <summary>
	/// Advances to the next line, or ends the dialog once the index passes the last line; with 3
	/// speeches, the fourth call sees index 3 and calls OnEndDialog.
	/// </summary>
	protected void ShowNextSpeech()
	{
		_currentSpeech++;
		_canClick = false;
		if (_currentSpeech >= _speeches.Count)
		{
			OnEndDialog();
			return;
		}
		Speech current = _speeches[_currentSpeech];
		if (current.speaker != null && current.text != null)
		{

			// The localization key is the dialog name, an underscore and the speech's text field;
			// "[User]" in the result becomes the player's name.
			string text = Localer.GetText(_dialogName + "_" + current.text);
			text = text.Replace("[User]", GameManager.Instance.Player.Name);
			// The voice starts 0.3 s after the text, or 0.6 s if a bubble from the previous line
			// was still showing.
			float delay = 0.3f;
			if (IsBubbleShowing())
			{
				delay *= 2;
			}
			ShowText(text, current.bubbleSize);
			// Without a voice clip the line lasts 0.08 s per character, so a 50-character line
			// stays for 4 s.
			StartCoroutine(PlayVoiceCoroutine(delay, _dialogName, _currentSpeech, text.Length * 0.08f));
		}
		else
		{
			Debug.LogError("Something wrong with dialogs");
		}
	}

	/// <summary>
	/// Waits adelay, enables clicking, then plays the clip named like the localization key or waits
	/// lengthDelay; it auto-completes only if no click, dialog switch or line change happened
	/// meanwhile, checked against the captured dialogName and currentSpeech.
	/// </summary>
	protected IEnumerator PlayVoiceCoroutine(float adelay, string dialogName, int currentSpeech, float lengthDelay)
	{
		yield return new WaitForSeconds(adelay);
		string file = dialogName + "_" + _speeches[_currentSpeech].text;
		AudioClip clip = MusicManager.getSoundClip(file);
		_canClick = true;
		if (clip != null)
		{
			_aSource.clip = clip;
			_aSource.Play();
			yield return new WaitForSeconds(clip.length);
		}
		else
		{
			yield return new WaitForSeconds(lengthDelay);
		}
		if (_canClick && _dialogName == dialogName && _currentSpeech == currentSpeech && _isDialog)
		{
			CompleteSpeech();
		}
	}

	/// <summary>
	/// Stops the voice, hides the bubble and schedules the next line after 0.3 s if a bubble was
	/// hidden, or 0.1 s otherwise; on the last line it clears _isDialog so that clicks stop before
	/// OnEndDialog runs.
	/// </summary>
	protected void CompleteSpeech()
	{
		_canClick = false;
		_aSource.Stop();
		float delay = 0.1f;
		if (HideBubble())
		{
			delay = 0.3f;
		}
		if (_currentSpeech + 1 >= _speeches.Count)
		{
			_isDialog = false;
		}
		Invoke("ShowNextSpeech", delay);
	}

	/// <summary>
	/// Reports whether a visible bubble was actually hidden, which CompleteSpeech uses to choose
	/// its delay.
	/// </summary>
	public bool HideBubble()
	{
		if (m_Bubble != null && m_Bubble.IsShowing())
		{
			m_Bubble.HideBubble();
			return true;
		}
		return false;
	}

	protected void CreateBubble(string bubbleSize)
	{

		if (m_Bubble != null)
		{
			return;
		}

		m_Bubble.gameObject.GetComponent<UIButton>().enabled = false;
		m_Bubble.gameObject.GetComponent<Button>().enabled = false;
		m_Bubble.InitBubble();
	}

	public bool IsBubbleShowing()
	{

		if (m_Bubble == null)
		{

			return false;

		}
		return m_Bubble.IsShowing();
	}

	public void ShowText(string realText, string bubbleSize)
	{
		CreateBubble(bubbleSize);
		StartCoroutine(m_Bubble.ShowText(realText));
	}

	/// <summary>
	/// Hides the window; then, unless opened with "replay", it opens the confirm window with
	/// "final_message" when everything is upgraded, or sends a tutorial signal for the restore
	/// arrow otherwise.
	/// </summary>
	void OnEndDialog()
	{
		_isDialog = false;
		Hide();
		if (_param == "replay")
		{
			return;
		}
		if (GameManager.Instance.Player.IsAllUpgraded())
		{
			EventData data = new EventData("OnOpenFormNeededEvent");
			data.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
			data.Data["type"] = "final_message";
			data.Data["parameter"] = string.Empty;
			GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(data);
		}
		else
		{
			EventData data = new EventData("OnTutorSignalEvent");
			data.Data["id"] = -1;
			data.Data["message"] = "show_restore_arrow";
			GameManager.Instance.EventManager.CallOnTutorSignalEvent(data);
		}
	}

	/// <summary>
	/// Stops and clears the voice clip, then enables the main camera's BlurOptimized and tweens
	/// blurSize from 0 to 1 over one second before disabling it.
	/// </summary>
	public override void Hide()
	{
		_aSource.Stop();
 		_aSource.clip = null;
		base.Hide();
		UnityStandardAssets.ImageEffects.BlurOptimized blur =
			Camera.main.transform.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
		blur.enabled = true;
		blur.blurSize = 0f;
		LeanTween.value(
			Camera.main.gameObject,
			blur.blurSize,
			0, 1f)
			.setOnUpdate(
			(float val) =>
		{
			blur.blurSize = val;
		}).setOnComplete(
			() =>
			{
				blur.enabled = false;
			});
		// The upgrades UI set is forced back after every dialog except the outro, and after the
		// outro too when it was a replay.
		if ((_dialogName != "outro") || (_param == "replay"))
		{
			ShowUISet("upgrades", true);
		}
	}

	private void ShowUISet(string setid, bool force)
	{
		EventData data = new EventData("OnUISwitchNeededEvent");
		data.Data["setid"] = setid;
		data.Data["force"] = force;
		GameManager.Instance.EventManager.CallOnUISwitchNeededEvent(data);
	}
}
