/*
 * Slides a notification banner in from 100 units above its resting position and back out again,
 * driven by show and hide events. Start records the resting position and parks the banner at the
 * hidden offset. A show request runs ShowSequence, which swaps the icon and text only when the
 * notification type changes. A hide request stops that coroutine and slides the banner out.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ClearedTilesNotification : MonoBehaviour {
    public enum NotifyType
    {
        LevelTilesCleared = 0,
        BoardCleared = 1
    }

    public GameObject LevelTileIcon;
    public Text NotifyText;
    
    private const float MOVE_OFFSET = 100.0f;
    private const float HIDE_SHOW_TIME = 0.5f;

    private Vector3 _startPosition;
    private Vector3 _endPosition;
    private NotifyType _currentNotifyType;
    private NotifyType _nextNotifyType;
    private RectTransform _rectTransform;

    void Start () 
    {
        // Subscribing in Start means show or hide events raised before this object's first frame
        // are not received.
        EventManager.OnShowLevelTilesClearedNotify += OnShowLevelTilesClearedNotify;
        EventManager.OnHideLevelTilesClearedNotify += OnHideLevelTilesClearedNotify;

        _rectTransform = gameObject.GetComponent<RectTransform>();
        _startPosition = _rectTransform.anchoredPosition3D;
        _endPosition = _startPosition + new Vector3(0.0f, MOVE_OFFSET, 0.0f);
        _rectTransform.anchoredPosition3D = _endPosition;

        // Because the current type starts as LevelTilesCleared, the first tiles-cleared show keeps
        // whatever icon and text the object already has.
        _currentNotifyType = NotifyType.LevelTilesCleared;
    }

    void OnDestroy()
    {
        EventManager.OnShowLevelTilesClearedNotify -= OnShowLevelTilesClearedNotify;
        EventManager.OnHideLevelTilesClearedNotify -= OnHideLevelTilesClearedNotify;
    }
    
    private void OnShowLevelTilesClearedNotify(EventData e)
    {
        bool stayOnScreen = false;
        // Cave boards get no notification, and Battle boards keep it on screen instead of hiding
        // it after 4.5 seconds.
        if (e.Data.ContainsKey("BoardType"))
        {
            if ((BoardType) e.Data["BoardType"] == BoardType.Cave) 
                return;
            if ((BoardType) e.Data["BoardType"] == BoardType.Battle)
                stayOnScreen = true;
        }

        _nextNotifyType = (NotifyType)e.Data["Type"];
        // Starting the coroutine by name is what lets StopCoroutine("ShowSequence") in the hide
        // handler stop it.
        StartCoroutine("ShowSequence", stayOnScreen);
    }

    void OnHideLevelTilesClearedNotify(EventData e)
    {
        StopCoroutine("ShowSequence");
        HidePopup();
    }

    private void HidePopup()
    {
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, _rectTransform.anchoredPosition3D, _endPosition, HIDE_SHOW_TIME).setOnUpdate((Vector3 val) =>
        {
            _rectTransform.anchoredPosition3D = val;
        }).setEase(LeanTweenType.easeInBack);
    }

    private IEnumerator ShowSequence(bool stayOnScreen)
    {
        LeanTween.cancel(gameObject);

        // A type change first hides the banner and waits out the 0.5-second hide tween, so the
        // text never changes while the banner is visible.
        if (_currentNotifyType != _nextNotifyType)
        {
            HidePopup();

            yield return new WaitForSeconds(HIDE_SHOW_TIME);

            if (_nextNotifyType == NotifyType.BoardCleared)
            {
                LevelTileIcon.SetActive(false);
                NotifyText.text = Localer.GetText("BoardClearedNotify");
            }
            else
            {
                LevelTileIcon.SetActive(true);
                NotifyText.text = Localer.GetText("TilesClearedNotify");
            }

            _currentNotifyType = _nextNotifyType;
        }

        LeanTween.value(gameObject, _rectTransform.anchoredPosition3D, _startPosition, HIDE_SHOW_TIME).setOnUpdate((Vector3 val) =>
        {
            _rectTransform.anchoredPosition3D = val;
        }).setEase(LeanTweenType.easeOutBack);

        if (!stayOnScreen)
        {
            yield return new WaitForSeconds(4.5f);

            LeanTween.value(gameObject, _rectTransform.anchoredPosition3D, _endPosition, HIDE_SHOW_TIME).setOnUpdate((Vector3 val) =>
            {
                _rectTransform.anchoredPosition3D = val;
            }).setEase(LeanTweenType.easeInBack);
        }

        yield return null;
    }
}
