/*
 * Button helper that forwards clicks and drag starts to an ancestor by SendMessage, using a method
 * name built from this object's name plus a suffix. After each send it locks itself until a
 * timeout, so repeated clicks within that time are dropped.
 */
using Match3;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PowerUpUIButton : MonoBehaviour
{
    private Button _btn;
    private bool _active = true;
    public bool ClickSound = true;
    public int CascadeLevel = 1;

    void Awake()
    {
        _btn = GetComponent<Button>();
        // Keyboard and controller navigation is turned off for this button.
        UnityEngine.UI.Navigation nav = _btn.navigation;
        nav.mode = UnityEngine.UI.Navigation.Mode.None;
        _btn.navigation = nav;
    }

    public void PointerDown(BaseEventData data)
    {
    }

    private void SendMessageToHandler(string message)
    {
        if (_active)
        {
            if (ClickSound)
                MusicManager.playSound("button_click");
            _active = false;
            Invoke("antiMuliClick", UIConsts.ANTI_MULTI_CKLICK_TIMEOUT);
            Transform trans = this.transform.parent;
            // CascadeLevel 1 sends to the parent; 3 walks up to the great-grandparent.
            if (CascadeLevel > 1)
            {
                for (int i = 1; i < CascadeLevel; ++i)
                {
                    trans = trans.parent;
                }
            }
            // On an object named "Bomb" a click calls "BombOnClick"; RequireReceiver logs an error
            // when no such method exists.
            trans.SendMessage(this.name + message, null, SendMessageOptions.RequireReceiver);
        }
    }

    public void PointerBeginDrag(BaseEventData data)
    {
        SendMessageToHandler("OnDragged");
    }

    public void PointerClick(BaseEventData data)
    {
        SendMessageToHandler("OnClick");
    }

    /// <summary>
    /// Called by name from the Invoke above to end the lockout.
    /// </summary>
    void antiMuliClick()
    {
        _active = true;
    }

    public void Disable()
    {
        _btn.interactable = false;
    }

    public void Enable()
    {
        // During the lockout Enable does nothing, so the button stays non-interactable until it is
        // called again afterwards.
        if (_active)
            _btn.interactable = true;
    }

    public bool IsActive()
    {
        return _active && _btn.interactable;
    }
}
