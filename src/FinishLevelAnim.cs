/*
 * Plays the goal-achieved popup and reveals the finish button in response to one event, whose keys
 * choose between disabling the button, showing it at once or running the full animation. The full
 * sequence slides and fades the popup in, then holds it for three seconds. It then fades the
 * popup's background and text while the check mark flies to the button, shrinks the check, pops
 * the button in and hides the popup, taking about 4.3 seconds in all.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FinishLevelAnim : MonoBehaviour 
{
    private const float MOVE_SPEED = 0.5f;

    public GameObject Popup;
    public CanvasGroup PopupCanvasGroup;
    public GameObject PopupCheck;
    public GameObject PopupBackAndText;
    public GameObject FinishButton;

    private void Awake()
    {        
        EventManager.OnShowGoalAchievedPopup += OnShowGoalAchievedPopup;
    }

    private void OnDestroy()
    {        
        EventManager.OnShowGoalAchievedPopup -= OnShowGoalAchievedPopup;
    }

    private void OnShowGoalAchievedPopup(EventData e)
    {
        if (e.Data.ContainsKey("HideButton"))
        {
            var finishButton = FinishButton.GetComponent<Button>();
            finishButton.interactable = false;
            MatchHelperTools.FadeOutCanvasGroup(finishButton.GetComponent<CanvasGroup>(), 0.2f);
        }
        else if (e.Data.ContainsKey("ShowButtonWothoutAnim"))
        {
            ShowButtonWithoutAnimation();
        }
        else
        {
            StartCoroutine(StartFinishLevelAnimationCoroutine());
        }
    }

    private void Start () 
    {
	    FinishButton.SetActive(false);

        var rectTransform = GetComponent<RectTransform>();
        // Zero offsets stretch this rect to exactly fill its anchors.
        rectTransform.offsetMax = Vector2.zero;
        rectTransform.offsetMin = Vector2.zero;
    }

    private void FinishButtonOnClick()
    {
        // The 0.1-second delay goes through Invoke by name, so ShowFinishWindow must keep that
        // name.
        Invoke("ShowFinishWindow", 0.1f);
    }

    private void ShowFinishWindow()
    {
        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.FINISHLEVEL_WINDOW;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }

    private IEnumerator StartFinishLevelAnimationCoroutine()
    {
        RectTransform popupRect = Popup.GetComponent<RectTransform>();
        // The popup lands at anchored position zero with an overshooting ease, while its alpha
        // reaches 1 within the first quarter second.
        LeanTween.value(Popup, popupRect.anchoredPosition3D, Vector3.zero, 0.5f).setOnUpdate(
            (Vector3 pos) =>
            {
                popupRect.anchoredPosition3D = pos;
            }).setEase(LeanTweenType.easeOutBack);

        LeanTween.value(gameObject, 0.0f, 1.0f, 0.25f).setOnUpdate(
            (float val) =>
            {
                PopupCanvasGroup.alpha = val;
            });
        yield return new WaitForSeconds(3);
        
        CanvasGroup popupBackAndTextCanvasGroup = PopupBackAndText.GetComponent<CanvasGroup>();
        LeanTween.value(Popup, 1.0f, 0.0f, 1.0f).setOnUpdate(
            (float val) => 
                {
                    popupBackAndTextCanvasGroup.alpha = val;
                });

        LeanTween.moveLocal(PopupCheck, FinishButton.transform.localPosition, 1f).setEase(LeanTweenType.easeInOutBack);

        yield return new WaitForSeconds(1);

        LeanTween.scale(PopupCheck, Vector3.zero, 0.5f).setEase(LeanTweenType.easeInBack);
        
        yield return new WaitForSeconds(0.3f);

        // The button starts at zero scale so that the easeOutBack tween grows it with a slight
        // overshoot.
        FinishButton.transform.localScale = Vector3.zero;
        FinishButton.SetActive(true);
        LeanTween.scale(FinishButton, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);

        Popup.SetActive(false);

        // Tutorial 26 is requested only when the level is at or past its threshold and the
        // tutorial is not yet marked as shown.
        if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber >= Consts.LEVEL_TO_SHOW_TUTOR_26 &&
            !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("26"))
        {
            Singleton<GameManager>.Instance.ShowTutorial("26", false);
        }
    }

    private void ShowButtonWithoutAnimation()
    {
        PopupCanvasGroup.alpha = 1f;
        FinishButton.SetActive(true);
        FinishButton.transform.localScale = Vector3.one;
    }
}
