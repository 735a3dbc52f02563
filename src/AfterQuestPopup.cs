/*
 * Fades a popup in and out by tweening its CanvasGroup alpha over CHANGE_SPEED seconds, and fills
 * it with an inner content object built in Start. ShowAfterQuestPopup passes the reward to that
 * content and then fades in. SetBlacksmithType, SetSlotMachineType and ShowAfterQuestPopup all use
 * _innerData, so they need Start to have run first. While the popup is showing, a left click
 * schedules HidePopup, which fades the popup out and calls onHide.
 */
using UnityEngine;

public class AfterQuestPopup : MonoBehaviour
{
    public const float CHANGE_SPEED = 0.3f;
    public delegate void OnHide();
    public OnHide onHide;

    // inner apperance of popup
    AfterQuestWindowInnerData _innerData;

    /// <summary>
    /// Only gates the click-to-hide check in Update. It is cleared as soon as a hide starts, before
    /// the fade-out finishes.
    /// </summary>
    bool _isShowing;

    public void ShowAfterQuestPopup(GameData.RewardType rewardType, string rewardInfo)
    {
        _innerData.InitBase(rewardType, rewardInfo);
        ShowPopup();
    }
    public void HidePopupForce()
    {
        _isShowing = false;
        transform.GetComponent<CanvasGroup>().alpha = 0.0f;
    }
    public void HidePopup()
    {
        CanvasGroup group = transform.GetComponent<CanvasGroup>();

        // Stops any fade still running on this object, so two tweens never write alpha at once.
        // The new tween starts from the current alpha, so reversing halfway through a fade carries
        // on smoothly.
        LeanTween.cancel(gameObject);

        LeanTween.value(gameObject, group.alpha, 0.0f, CHANGE_SPEED).setOnUpdate(delegate(float val)
        {
            group.alpha = val;
        });

        _isShowing = false;

        onHide();
    }
    public void ShowPopup()
    {
        _isShowing = true;

        CanvasGroup group = transform.GetComponent<CanvasGroup>();

        LeanTween.cancel(gameObject);

        LeanTween.value(gameObject, group.alpha, 1.0f, CHANGE_SPEED).setOnUpdate(delegate(float val)
        {
            group.alpha = val;
        });
    }
    public void SetBlacksmithType()
    {
        _innerData.SetBlacksmithType();
    }
    public void SetSlotMachineType()
    {
        _innerData.SetSlotMachineType();
    }
    void Update()
    {
        if (_isShowing && Input.GetMouseButtonDown(0))
        {
            Invoke("HidePopup", 0.1f);
        }
    }
    void Start()
    {
        var windowData = Resources.Load("Prefabs/UI/afterquest_window/AfterQuestWindowInnerData", typeof(GameObject)) as GameObject;
        var dataGO = Instantiate(windowData, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
        dataGO.transform.SetParent(transform);
        // The negative local z places the content slightly in front of the popup's own plane.
        dataGO.transform.localPosition = new Vector3(0.0f, 0.0f, -.1f);
        dataGO.transform.SetAsLastSibling();
        dataGO.transform.localScale = Vector3.one;

        _innerData = dataGO.GetComponent<AfterQuestWindowInnerData>();
    }
}
