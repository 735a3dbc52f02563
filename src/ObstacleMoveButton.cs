/*
 * Floating button placed near an obstacle. A show event fades it in at the event's coordinates,
 * kept inside the canvas. A click raises a clicked event carrying the stored obstacle id. A hide
 * event fades it out, then parks it at STARTING_POSITION and deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObstacleMoveButton : MonoBehaviour
{
    private const float HIDE_SHOW_BUTTON_TIME = 0.2f;
    private static Vector3 STARTING_POSITION = new Vector3(0,UIConsts.DESIGN_RESOLUTION.y);
    private Image _image;
    /// <summary>
    /// -1 means no obstacle is shown, and clicks are ignored.
    /// </summary>
    private int _lastShownObstacleId;

    private RectTransform _rectTransform;
    private Canvas _canva;

	private void Awake () {
        EventManager.OnShowObstacleMoveButtonEvent += OnShowObstacleMoveButtonEvent;
        EventManager.OnHideObstacleMoveButtonEvent += OnHideObstacleMoveButtonEvent;
	}

    private void OnDestroy()
    {
        EventManager.OnShowObstacleMoveButtonEvent -= OnShowObstacleMoveButtonEvent;
        EventManager.OnHideObstacleMoveButtonEvent -= OnHideObstacleMoveButtonEvent;
    }

    private void OnShowObstacleMoveButtonEvent(EventData e)
    {
        // After the last-level win trigger is set, show requests are ignored.
        if (Singleton<GameManager>.Instance.Player.LastLevelWinTrigger)
        {
            return;
        }
        gameObject.SetActive(true);
        // Unboxing needs the payload to hold exactly a float and an int; any other type throws
        // InvalidCastException.
        Vector3 pos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        _lastShownObstacleId = (int) e.Data["obstacleId"];
        ClampPositionIntoScreen(pos);

        Color color = _image.color;
        // Cancelling stops a running hide tween, whose completion would otherwise deactivate the
        // button just shown.
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, color.a, 1, HIDE_SHOW_BUTTON_TIME).setOnUpdate((float val)=>
        {
            color.a = val;
            _image.color = color;
        });
    }

    public void OnButtonClicked()
    {
        if (Singleton<GameManager>.Instance.Player.LastLevelWinTrigger)
        {
            return;
        }
        if (_lastShownObstacleId >= 0)
        {
            EventData eventData = new EventData("OnObstacleMoveButtonClickedEvent");
            eventData.Data["obstacleId"] = _lastShownObstacleId;
            Singleton<GameManager>.Instance.EventManager.CallOnObstacleMoveButtonClickedEvent(eventData);
        }
    }

    private void OnHideObstacleMoveButtonEvent(EventData e)
    {
        Color color = _image.color;
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, color.a, 0, HIDE_SHOW_BUTTON_TIME).setOnUpdate((float val) =>
        {
            color.a = val;
            _image.color = color;
        }).setOnComplete(()=>
        {
            transform.localPosition = STARTING_POSITION;
            gameObject.SetActive(false);
        });
        // Cleared at once, so a click during the fade-out sends nothing.
        _lastShownObstacleId = -1;
    }

    /// <summary>
    /// Uses the canvas half-size as bounds around zero. Horizontal edges are widened by factors of
    /// 1.7 on the right and 2.7 on the left. For example, with a 1080-wide canvas (bound 540), a
    /// 100-wide button, pivot 0.5 and x 500: right = 500 + 100 * 1.7 * 0.5 = 585, so x becomes 500
    /// + 540 - 585 = 455.
    /// </summary>
    private void ClampPositionIntoScreen(Vector3 pos)
    {
        // Applied first so the edge calculations read the new position.
        _rectTransform.anchoredPosition3D = pos;

        Vector2 resolution = _canva.GetComponent<RectTransform>().sizeDelta / 2;

        float up = _rectTransform.anchoredPosition3D.y + _rectTransform.sizeDelta.y * _rectTransform.pivot.y;
        float down = _rectTransform.anchoredPosition3D.y - _rectTransform.sizeDelta.y * _rectTransform.pivot.y;
        float right = _rectTransform.anchoredPosition3D.x + _rectTransform.sizeDelta.x * 1.7f * _rectTransform.pivot.x;
        float left = _rectTransform.anchoredPosition3D.x - _rectTransform.sizeDelta.x * 2.7f * _rectTransform.pivot.x;

        if (up > resolution.y)
        {
            pos.y += resolution.y - up;
        }
        if (down < -resolution.y)
        {
            // Pushes upward by the overshoot: with a bound of 960 and a bottom edge at -1000, y
            // rises by 40.
            pos.y += Mathf.Abs(down) - resolution.y;
        }
        if (right > resolution.x)
        {
            pos.x += resolution.x - right;
        }
        if (left < -resolution.x)
        {
            pos.x += Mathf.Abs(left) - resolution.x;
        }

        _rectTransform.anchoredPosition3D = pos;
    }

	private void Start () 
    {
        //init pos
        transform.localPosition = STARTING_POSITION;
        //init alpha
        _image = GetComponent<Image>();
        // Starts invisible with no obstacle, so a click before any show event does nothing.
        Color color = _image.color;
        color.a = 0;
        _image.color = color;
        _lastShownObstacleId = -1;

        _canva = GetComponentInParent<Canvas>();
        _rectTransform = GetComponent<RectTransform>();
	}
}
