/*
 * Slides a UI element on or off screen when the board changes. AfterUIInitialized records the
 * current anchored position as the visible one, computes a hidden position HIDE_WIDTH beyond it on
 * the chosen axis, and snaps the element there. Each UpdateBoardUI event shows the element if its
 * BoardType is listed in VisibleOnBoard and hides it otherwise. The first event after
 * initialization snaps into place, and later ones tween over one second. Showing and hiding also
 * notify components on the same object through SendMessage.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoardUIResponder : MonoBehaviour
{
    public BoardUIResponderMovementType Movement;
    public BoardType[] VisibleOnBoard;
    private RectTransform _rectTransform;
    /// <summary>
    /// Captured in AfterUIInitialized; both stay zero until it runs.
    /// </summary>
    private Vector3 _visiblePosition;
    private Vector3 _notVisiblePosition;
    private bool _justInitialized;
    static readonly float HIDE_WIDTH = 200.0f;

    void Awake()
    {
        EventManager.OnChangeBoardUIEvent += ChangeBoardUIEvent;

        _rectTransform = GetComponent<RectTransform>();
    }

    void OnDestroy()
    {
        EventManager.OnChangeBoardUIEvent -= ChangeBoardUIEvent;
    }

    void Start()
    {
    }

    public void AfterUIInitialized()
    {
        _visiblePosition = _rectTransform.anchoredPosition3D;

        _notVisiblePosition = _visiblePosition;


        if (Movement == BoardUIResponderMovementType.HorizontalMovement)
        {
            // Example: visible x = -50 gives hidden x = -(50 + 200) = -250, and an element with
            // pivot.x of 1 flips this to +250.
            _notVisiblePosition.x = -1.0f * (Mathf.Abs(_visiblePosition.x) + HIDE_WIDTH);
            if (_rectTransform.pivot.x == 1.0f)
            {
                _notVisiblePosition.x *= -1.0f;
            }
        }
        else
        if (Movement == BoardUIResponderMovementType.VerticalMovement)
        {
            // Same rule on y: the hidden y is |y| + 200, positive when pivot.y is 1 and negative
            // otherwise.
            _notVisiblePosition.y = -1.0f * (Mathf.Abs(_visiblePosition.y) + HIDE_WIDTH);
            if (_rectTransform.pivot.y == 1.0f)
            {
                _notVisiblePosition.y *= -1.0f;
            }
        }

        _rectTransform.anchoredPosition3D = _notVisiblePosition;

        // Makes the next board event snap instead of animate, so the first layout appears without
        // a slide.
        _justInitialized = true;

    }

    void ChangeBoardUIEvent(EventData e)
    {
        // Events without the UpdateBoardUI key are ignored, and those with it must also carry
        // BoardType.
        if (e.Data.ContainsKey("UpdateBoardUI"))
        {
            BoardType pBoardType = (BoardType)e.Data["BoardType"];

            bool visible = false;

            // An empty VisibleOnBoard leaves visible false, so the element is hidden on every
            // board.
            if (VisibleOnBoard.Length > 0)
            {
                for (int i = 0; i < VisibleOnBoard.Length; ++i)
                {
                    if (pBoardType == VisibleOnBoard[i])
                    {
                        visible = true;
                    }
                }
            }

            if (visible)
            {
                ShowMeter(!_justInitialized);
            }
            else
            {
                HideMeter(!_justInitialized);
            }
            _justInitialized = false;
        }
    }

    void HideMeter(bool animated)
    {
        // DontRequireReceiver lets the message go unanswered without an error.
        transform.SendMessage("BoardUIResponderHide", null, SendMessageOptions.DontRequireReceiver);
        if (animated)
        {
            // Starts from the current position rather than from either end, so a reversal
            // mid-slide begins where the element is.
            LeanTween.value(gameObject, _rectTransform.anchoredPosition3D, _notVisiblePosition, 1.0f).setOnUpdate(((pos) =>
            {
                _rectTransform.anchoredPosition3D = pos;
            })).setOnComplete(() =>
            {
            });
        }
        else
        {
            _rectTransform.anchoredPosition3D = _notVisiblePosition;
        }
    }

    void ShowMeter(bool animated)
    {
        transform.SendMessage("BoardUIResponderShow", null, SendMessageOptions.DontRequireReceiver);
        if (animated)
        {
            LeanTween.value(gameObject, _rectTransform.anchoredPosition3D, _visiblePosition, 1.0f).setOnUpdate(((pos) =>
            {
                _rectTransform.anchoredPosition3D = pos;
            }));
        }
        else
        {
            _rectTransform.anchoredPosition3D = _visiblePosition;
        }
    }
}
