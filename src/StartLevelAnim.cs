/*
 * Shows a "level N" banner at the start of a level. The banner slides in from the right and fades
 * in, can be hidden by a click after a short delay, then slides out to the left, fades and
 * destroys itself. Start runs the sequence at once, or waits for the intro/outro-shown event when
 * the player still has an intro or outro pending. HideAnim is reached either from the coroutine's
 * timeout or from Update, and the _skipped flag lets only the first of these take effect.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class StartLevelAnim : MonoBehaviour
{
    const float MOVE_SPEED = 0.5f;

    /// <summary>
    /// True only while a click may hide the banner: from 0.5 s after the slide-in starts until
    /// HideAnim runs.
    /// </summary>
    bool _couldSkip;
    bool _skipped;

    float _moveDelta;

    public Text LevelNameOutlineText;
    public Text LevelNameText;

    public CanvasGroup CanvasGroup;

    public GameObject TextsContainer;

    void Start()
    {
        _skipped = false;
        // Off-screen distance. For example, a design width of 1000 gives 1200, so the container
        // starts 1200 units to the right and HideAnim sends it to -1200.
        _moveDelta = UIConsts.DESIGN_RESOLUTION.x * 1.2f;

        CanvasGroup.alpha = 0;
        TextsContainer.GetComponent<RectTransform>().anchoredPosition = new Vector3(_moveDelta, 0, 0);

        LevelNameText.text = string.Format("{0} {1}", Localer.GetText("level"), Singleton<GameManager>.Instance.Player.CurrentLevelNumberGlobal);
        LevelNameOutlineText.text = LevelNameText.text;

        if (Singleton<GameManager>.Instance.Player.IntroOutroState == EIntroOutroState.IntroNeeded ||
            Singleton<GameManager>.Instance.Player.IntroOutroState == EIntroOutroState.OutroNeeded)
        {
            EventManager.OnIntroOutroShowedEvent += OnIntroOutroShowed;
        }
        else
        {
            StartCoroutine("StartShowingSequence");
        }
    }

    void OnIntroOutroShowed(EventData e)
    {
        // Unsubscribes first, so a later event cannot start the sequence a second time.
        EventManager.OnIntroOutroShowedEvent -= OnIntroOutroShowed;

        StartCoroutine("StartShowingSequence");
    }

    IEnumerator StartShowingSequence()
    {
        _couldSkip = false;
        yield return new WaitForSeconds(0.2f);
        MusicManager.playSound("level_start_text_fly_in_out");
        LeanTween.moveLocal(TextsContainer, new Vector3(0, 0, 0), MOVE_SPEED).setEase(LeanTweenType.easeOutBack);
        LeanTween.value(gameObject, 0.0f, 1.0f, 0.25f).setOnUpdate((float val) =>
        {
            CanvasGroup.alpha = val;
        });

        yield return new WaitForSeconds(0.5f);
        _couldSkip = true;

        // About 3.7 s after the sequence starts, the banner hides itself unless a click already
        // hid it.
        yield return new WaitForSeconds(3);

        if (!_skipped)
        {
            HideAnim();
        }
    }

    void Update()
    {
        // GetMouseButton is true on every frame the button is held, so the flags, not the input,
        // keep HideAnim from running twice.
        if (Input.GetMouseButton(0) && _couldSkip && !_skipped)
        {
            HideAnim();
        }
    }

    void UnlockPowerUps()
    {
        EventData data = new EventData("OnPowerUpChangedEvent");
        data.Data["ShowUnlockAnim"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(data);

        EventData data2 = new EventData("OnStartLevelAnimationFinishedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnStartLevelAnimationFinishedEvent(data2);
    }

    void HideAnim()
    {
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.LEVEL_TO_SHOW_TUTOR_8)
        {
            // Runs 0.6 s later, before the object is destroyed at 1 s, so both events still fire.
            // On other levels this class raises neither event.
            Invoke("UnlockPowerUps", 0.6f);
        }

        MusicManager.playSound("level_start_text_fly_in_out");
        LeanTween.value(gameObject, 1.0f, 0.0f, 0.25f).setOnUpdate((float val) =>
        {
            CanvasGroup.alpha = val;
        }).setDelay(0.25f);

        LeanTween.moveLocal(TextsContainer, new Vector3(-_moveDelta, 0, 0), MOVE_SPEED).setEase(LeanTweenType.easeInBack);

        _couldSkip = false;
        _skipped = true;

        Destroy(gameObject, 1);
    }
}
