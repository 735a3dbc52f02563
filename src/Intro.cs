/*
 * Plays the intro: it starts a music track, slowly scales the picture up, and after 2.8 seconds
 * shows the narration text and plays the voice clip. A skip button appears two seconds after that.
 * Whether skipped or run to the end, the finish chains timed steps: fade to black, hide the
 * picture, text and shadow, fade back, then detach, raise the intro-complete event, start the map
 * track and destroy the object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Intro : MonoBehaviour
{
	/// <summary>
	/// True only while narration runs. OnEndNarrator clears it, so the ending runs once even if a
	/// skip and the natural end both happen.
	/// </summary>
	private bool _canSkip;
	public CanvasGroup SkipButtonGroup;
	public Image Image;
	public Image BlackImage;
	public Text AText;
	public Image Shadow;
	public AudioClip _clip;
	
	void Start ()
	{
		MusicManager.PlayTrack("Track_9", 2f);
        GetComponent<AudioSource>().volume = Singleton<GameManager>.Instance.Settings.User.SoundVolume;
        
        // Music is lowered to INTRO_MUSIC_VOLUME, one second in, only when the user's setting is
        // above it.
        if ( Consts.INTRO_MUSIC_VOLUME < Singleton<GameManager>.Instance.Settings.User.MusicVolume )
        {
            Invoke("ChangeVolumeForce", 1f);
        }
        
        _canSkip = false;
		
		BlackImage.CrossFadeAlpha(0, 1, false);
		SkipButtonGroup.alpha = 0f;
		
		// The scale tween lasts twice the clip length, or 7 seconds with no clip.
		float time = 7f;
		if(_clip != null) time = _clip.length * 2;

		LeanTween.scale(Image.gameObject, new Vector3(1, 1, 1), time);
		GameObject.Find("UICanvas").GetComponent<Canvas>().pixelPerfect = false;
		AText.gameObject.GetComponent<CanvasGroup>().alpha = 0f;
		StartCoroutine(PlayVoiceCoroutine(2.8f, "intro", _clip) );
        SkipButtonGroup.gameObject.SetActive(false);
        SkipButtonGroup.transform.GetComponent<UIButton>().Label = Localer.GetText("Skip");
        transform.localScale = Vector3.one;
	}
	
	void Update ()
	{

	}
    private void ChangeVolumeForce()
    {
        MusicManager.setMusicVolume(Consts.INTRO_MUSIC_VOLUME, 0f);
    }
	
	public void ButtonSkipOnClick()
	{
		if ( _canSkip == true )
		{
			OnEndNarrator();
		}
	}
	
	protected IEnumerator PlayVoiceCoroutine(float adelay, string dialogName, AudioClip clip)
	{
		yield return new WaitForSeconds(adelay);
		AText.text = Localer.GetText(dialogName + "_text");
		GetComponent<AudioSource>().clip = clip;
		GetComponent<AudioSource>().Play();
		_canSkip = true;
		
		Helpers.FadeInCanvasGroup(AText.gameObject, AText.gameObject.GetComponent<CanvasGroup>(), 0.5f, true);
		
		yield return new WaitForSeconds(2f);
        SkipButtonGroup.gameObject.SetActive(true);
		Helpers.FadeInCanvasGroup(SkipButtonGroup.gameObject, SkipButtonGroup, 1f, true);
		
		if(clip != null)
		{
			// The 2 seconds already waited are subtracted, so narration ends one clip length after
			// playback began: a 10 s clip ends 10 s after Play.
			yield return new WaitForSeconds(clip.length - 2f);
		}
		else
		{
			yield return new WaitForSeconds(1f);
		}
		
		if ( _canSkip == true )
		{
			OnEndNarrator();
		}
	}
	
	private void OnEndNarrator()
	{
		_canSkip = false;
        GetComponent<AudioSource>().Stop();

		BlackImage.CrossFadeAlpha(1, 1, false);
		// The extra 0.1 s lets the one-second fade to black finish before the hidden step runs.
		Invoke("HideBlackImage", 1.1f);
		
		// Stops any fade-in still running on the skip button before fading it out.
		LeanTween.cancel(SkipButtonGroup.gameObject);
		Helpers.FadeOutCanvasGroup(SkipButtonGroup.gameObject, SkipButtonGroup, 0.25f, true);
		SkipButtonGroup.transform.GetComponent<UIButton>().Disable();
	}
	
	private void HideBlackImage() 
	{
		BlackImage.CrossFadeAlpha(0, 1, false);
		BlackImage.transform.GetComponent<CanvasGroup>().blocksRaycasts = true;
		Image.gameObject.SetActive(false);
		AText.gameObject.SetActive(false);	
		Shadow.gameObject.SetActive(false);

		Invoke("CloseIntro", 1.1f);
	}
	
	private void CloseIntro() 
	{
		transform.parent.SetParent(null);
		EventData eData = new EventData("OnIntroCompleteEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnIntroCompleteEvent(eData);
        Destroy(this.gameObject, 0.1f);
        MusicManager.PlayMapTrack();
        GameObject.Find("UICanvas").GetComponent<Canvas>().pixelPerfect = false;
    }
}
