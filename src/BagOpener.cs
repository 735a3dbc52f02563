/*
 * Plays a bag open and close animation as a flip-book in which only the image at _currentFrame is
 * opaque, and Invoke steps one frame every Speed seconds. An add-item event opens the bag and
 * extends its open time to the largest requested value. Update counts that time down only once the
 * bag is fully Opened, then plays the closing frames back to frame 0. Group is visible while the
 * bag animates and ButtonsGroup while it is closed. Opening and closing cancel pending Invoke
 * calls, so the two step chains do not run together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BagOpener : MonoBehaviour
{
    public List<Image> Frames;
    public CanvasGroup ButtonsGroup;
    public CanvasGroup Group;
    public float Speed = 0.025f;
    private int _currentFrame = 0;
    private BagState _state = BagState.Closed;
    private float _timeToClose;

    private void Awake()
    {
        EventManager.OnNeedAddItemToBagEvent += OnNeedAddItemToBag;
        
        CloseBagForce();
    }

    void OnDestroy()
    {
        EventManager.OnNeedAddItemToBagEvent -= OnNeedAddItemToBag;
    }

    void OnNeedAddItemToBag(EventData e)
    {
        float time = (float)e.Data["time"];

        // An Opening or Opened bag is left alone so its animation does not restart, while a
        // closing one reverses from its current frame.
        if (_state == BagState.Closed || _state == BagState.Closing)
        {
            OpenBag();
        }

        // Taking the max means a short request never cuts a longer wait: 2 seconds left and a new
        // 1.5 keeps 2, and after OpenBag has reset the timer to 0 the new time wins.
        _timeToClose = Mathf.Max(time, _timeToClose);
    }

    void Update()
    {
        if (_state == BagState.Opened)
        {
            // The timer runs only in Opened, so the wait starts after the last frame is reached.
            _timeToClose -= Time.deltaTime;

            if (_timeToClose <= 0)
            {
                CloseBag();
            }
        }

        if (Input.GetKeyDown(KeyCode.T))
        {
            OpenBag();
        }
    }

    void CloseBagForce()
    {
        _state = BagState.Closed;
        LeanTween.cancel(ButtonsGroup.gameObject);
        ButtonsGroup.alpha = 0;
        SetFrameForce(0);
        _timeToClose = 0;
        ButtonsGroup.alpha = 1;
        Group.alpha = 0;
    }

    void CloseBag()
    {
        _state = BagState.Closing;
        CancelInvoke();

        _timeToClose = 0;

        PlayingClosing();
    }

    void OpenBag()
    {
        _state = BagState.Opening;

        _timeToClose = 0;
        CancelInvoke();
        PlayingOpening();
        ButtonsGroup.alpha = 0;
        Group.alpha = 1;
    }

    /// <summary>
    /// Cancels tweens on every frame and leaves only frame f opaque, so the flip-book starts from a
    /// known state.
    /// </summary>
    void SetFrameForce(int f)
    {
        _currentFrame = f;
        for (int i = 0; i < Frames.Count; ++i)
        {
            LeanTween.cancel(Frames[i].gameObject);

            Color color = Frames[i].color;

            if (f == i)
            {
                color.a = 1f;
            }
            else
            {
                color.a = 0;
            }

            Frames[i].color = color;
        }
    }

    void PlayingClosing()
    {
        // Frame 0 is the closed image; reaching it ends the chain and swaps the groups back.
        if (_currentFrame == 0)
        {
            _state = BagState.Closed;

            ButtonsGroup.alpha = 1;
            Group.alpha = 0;
            return;
        }

        Helpers.SetImageAlpha(Frames[_currentFrame], 0);
        _currentFrame--;
        Helpers.SetImageAlpha(Frames[_currentFrame], 1);

        // Invoke looks up PlayingClosing by name, so the method name must stay in sync.
        Invoke("PlayingClosing", Speed);
    }

    void PlayingOpening()
    {
        // Stops at the last frame; with 5 frames and Speed 0.025, opening from frame 0 takes 4
        // steps and reaches Opened after about 0.1 seconds.
        if (_currentFrame == Frames.Count - 1)
        {
            _state = BagState.Opened;
            return;
        }

        Helpers.SetImageAlpha(Frames[_currentFrame], 0);
        _currentFrame++;
        Helpers.SetImageAlpha(Frames[_currentFrame], 1);

        Invoke("PlayingOpening", Speed);
    }
}
