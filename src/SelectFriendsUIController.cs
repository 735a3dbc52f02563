/*
 * Opens the friend-selection dialog for a given purpose. OpenForm reads the window type, passes it
 * to the child dialog script before Init, and then calls ReInit. Non-dynamic instances hide
 * themselves in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectFriendsUIController : BaseUIController
{
    private WindowType _windowType;

    public enum WindowType
    {
        AskForLives
    }

    void Awake()
    {
        if (!Dynamic)
        {
            this.gameObject.SetActive(false);
        }
    }

    public override bool OpenForm(EventData e)
    {
        _windowType = (WindowType) e.Data["type"];
        SelectFriendsScript selectFriendsScript =
            this.gameObject.transform.FindChild("SelectFriendsDialog").GetComponent<SelectFriendsScript>();
        // The type is set before Init runs.
        selectFriendsScript.SetWindowType(_windowType);
        selectFriendsScript.Init();
        ReInit();

        return true;
    }
}
