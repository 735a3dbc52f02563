/*
 * Plays the intro or outro movie on a RawImage, with timed, localized subtitles and a delayed skip
 * button. Play selects the movie from its param and starts the subtitle chain. If the movie
 * carries audio, Play also plays it and schedules completion one second before it ends.
 * PlayNextSubtitle and ShowSubtitleText call each other through tween callbacks, stepping
 * _subtitlesId through the durations listed for the prefix. Completion, whether by timer, by the
 * end of the subtitles or by the skip button, is reported to the parent through the
 * OnIntroOutroCompleted message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class IntroOutroKeeper : MonoBehaviour
{
	private const float SHOW_SUBTITLE_TIME = 0.5f;
	private const float HIDE_SUBTITLE_TIME = 0.25f;
	private const bool SEPARATE_AUDIO_FILES = true;

	public RawImage RawImage;
	public MovieTexture IntroMovie;
	public MovieTexture OutroMovie;
	public MovieTexture Movie;
	public AudioSource ASource;
	public UIButton SkipButton;
	public Text AText;
	public CanvasGroup ATextGroup;

	/// <summary>
	/// Index of the current subtitle; it is reset to -1 at the last entry, and the fade-out
	/// callback reads that as the end of the sequence.
	/// </summary>
	private int _subtitlesId;
	/// <summary>
	/// Either "intro" or "outro"; it serves as the subtitle data key and as the prefix for
	/// localization and sound names.
	/// </summary>
	private string _prefix;

	public bool Play(string param) 
	{
		ATextGroup.alpha = 0;
		_prefix = param;
		if (param == "intro")
		{
			Movie = IntroMovie;
		}
		else if (param == "outro")
		{
			Movie = OutroMovie;
		}
		else
		{
			Debug.LogError("WRONG PARAM!");
			return false;
		}

		RawImage.texture = Movie;
		Movie.Play();

		_subtitlesId = -1;
		ASource.volume = GameManager.Instance.Player.VoiceVolume;
		PlayNextSubtitle();

		if (Movie.audioClip != null)
		{
			ASource.clip = Movie.audioClip;
			ASource.Play();
			// The delayed call is attached to the skip button object, so skipping or the end of
			// the subtitles can cancel it with LeanTween.cancel.
			LeanTween.delayedCall(SkipButton.gameObject, ASource.clip.length - 1, () =>
			{
				transform.parent.SendMessage("OnIntroOutroCompleted");
			});
		}

		// The skip button stays hidden for the first 2 seconds.
		SkipButton.gameObject.SetActive(false);
		Invoke("ShowSkipButton", 2f);
		return true;
	}

	/// <summary>
	/// Waits the subtitle's listed duration, or the current clip's length when a clip is set, fades
	/// out any visible text, then shows the next line. At the last entry the index becomes -1, so
	/// the fade-out after that wait reports completion instead.
	/// </summary>
	private void PlayNextSubtitle()
	{
		_subtitlesId++;
		if (GameManager.Instance.GameData.XMLIntroOutroData[_prefix].Count <= _subtitlesId)
		{
			return;
		}

		float time = GameManager.Instance.GameData.XMLIntroOutroData[_prefix][_subtitlesId] ;
		if (ASource.clip != null)
		{
			time = ASource.clip.length ;
		}

		if (GameManager.Instance.GameData.XMLIntroOutroData[_prefix].Count - 1 == _subtitlesId)
		{
			_subtitlesId = -1;
		}

		LeanTween.delayedCall(AText.gameObject, time, () =>
		{
			if (ATextGroup.alpha > 0)
			{
				LeanTween.value(AText.gameObject, ATextGroup.alpha, 0, HIDE_SUBTITLE_TIME).setOnUpdate(
					(float val) =>
					{
						ATextGroup.alpha = val;
					}).setOnComplete(() =>
					{
						if (_subtitlesId >= 0)
						{
							ShowSubtitleText();
						}
						else
						{
							LeanTween.cancel(SkipButton.gameObject);
							transform.parent.SendMessage("OnIntroOutroCompleted");
						}
					}
					);
			}
			else
			{
				ShowSubtitleText();
			}
		});
	}

	private void HideSubtitleText()
	{
		if (ATextGroup.alpha == 0)
		{
			return;
		}

		LeanTween.value(AText.gameObject, ATextGroup.alpha, 0, HIDE_SUBTITLE_TIME).setOnUpdate(
			(float val) =>
			{
				ATextGroup.alpha = val;
			});
	}

	/// <summary>
	/// Sets the text for "&lt;prefix&gt;_&lt;id&gt;", fades it in over SHOW_SUBTITLE_TIME and then
	/// chains PlayNextSubtitle, while playing the sound clip of the same name.
	/// </summary>
	private void ShowSubtitleText()
	{
		string name = _prefix + "_" + (_subtitlesId);
		AText.text = Localer.GetText(name);
		LeanTween.value(AText.gameObject, ATextGroup.alpha, 1, SHOW_SUBTITLE_TIME).setOnUpdate(
			(float val) =>
			{
				ATextGroup.alpha = val;
			}).setOnComplete(() =>
			{
				PlayNextSubtitle();
			}
		);

		ASource.clip = MusicManager.getSoundClip(name);
		ASource.Play();
	}

	public void Pause()
	{
		Movie.Pause();
	}

	/// <summary>
	/// Cancels pending subtitle tweens and fades any visible text, then fades the audio volume to
	/// zero over the given time before stopping it.
	/// </summary>
	public void FadeOutSound(float time)
	{
		LeanTween.cancel(AText.gameObject);
		HideSubtitleText();
		if (ASource.isPlaying)
		{
			LeanTween.value(gameObject, ASource.volume, 0f, time).setOnUpdate(
				(float val) =>
				{
					ASource.volume = val;
				}).setOnComplete(() =>
				{
					ASource.Stop();
				});
		}
	}

	private void ShowSkipButton()
	{
		SkipButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// Disables the button and cancels the scheduled completion before notifying the parent.
	/// </summary>
	public void ButtonSkipOnClick()
	{
		SkipButton.Disable();
		LeanTween.cancel(SkipButton.gameObject);

		transform.parent.SendMessage("OnIntroOutroCompleted");
	}
}
