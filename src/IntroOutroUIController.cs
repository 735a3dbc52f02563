/*
 * Hosts IntroOutroKeeper: OpenForm re-finds the keeper, restores full opacity and starts playback
 * with the event's "parameter". When the keeper reports OnIntroOutroCompleted, the player's
 * intro/outro state moves from Needed to Showed, the window hides and sound volume is restored.
 * Hiding raises the showed and hide-window events and fades both the sound and the CanvasGroup
 * over one second; only then does it pause the movie and deactivate the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntroOutroUIController : BaseUIController
{

	private IntroOutroKeeper _keeper;

	private CanvasGroup _group;

	private string _parameter = string.Empty;

	public override bool OpenForm(EventData e)
	{
		ReInit();
		TryRescale();
		_parameter = (string)e.Data["parameter"];
		return _keeper.Play(_parameter);
	}

	/// <summary>
	/// Adds a CanvasGroup when the object has none, because Hide fades the window through it.
	/// </summary>
	public override void ReInit()
	{
		base.ReInit();
		GameObject introOutroScreen = transform.Find("IntroOutroScreen").gameObject;
		_keeper = introOutroScreen.GetComponent<IntroOutroKeeper>();
		_group = gameObject.GetComponent<CanvasGroup>();
		if (_group == null)
		{
			_group = gameObject.AddComponent<CanvasGroup>();
		}
		_group.alpha = 1.0f;
	}

	public override void Show()
	{
		gameObject.SetActive(true);
		// Show places the window directly at the stop position, without a slide tween.
		_isHiding = true;
		myRect.anchoredPosition3D = UIConsts.STOP_POSITION;
		_isHiding = false;
		OnShowed();
	}

	public override void Hide()
	{
		_isHiding = true;

		EventData data = new EventData("OnIntroOutroShowedEvent");
		data.Data["parameter"] = _parameter;
		GameManager.Instance.EventManager.CallOnIntroOutroShowedEvent(data);
		GameManager.Instance.EventManager.CallOnHideWindowEvent(null);

		_keeper.FadeOutSound(UIConsts.SHOW_TWEEN_TIME);

		LeanTween.value(
			_group.gameObject,
			1.0f,
			0.0f, 1.0f)
			.setOnUpdate(
			(float val) =>
		{
			_group.alpha = val;
		}).setOnComplete(() => {
			_keeper.Pause();
			gameObject.SetActive(false);
			_isHiding = false;
			OnHided();
		});
	}

	public void OnIntroOutroCompleted()
	{
		ChangeIntroOutroState();
		Hide();
		GameManager.Instance.GameFlow.RestoreSoundVolume();
	}

	/// <summary>
	/// States other than IntroNeeded and OutroNeeded are left unchanged.
	/// </summary>
	private void ChangeIntroOutroState()
	{
		EIntroOutroState state = GameManager.Instance.Player.IntroOutroState;
		if (state == EIntroOutroState.IntroNeeded)
		{
			GameManager.Instance.Player.IntroOutroState = EIntroOutroState.IntroShowed;
		}
		else if (state == EIntroOutroState.OutroNeeded)
		{
			GameManager.Instance.Player.IntroOutroState = EIntroOutroState.OutroShowed;
		}
	}
}
