/*
 * Test menu window that shows and hides by moving between the stop and start positions, returns to
 * the main menu, and asks the event manager to open the minigame window in the test scene for a
 * given minigame type and level.
 */
using UnityEngine;

public class TestMinigamesMenuUIController : BaseUIController
{
    private void Start()
    {
    }

    public void ButtonExitOnClick()
    {
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
    }

    public void OpenMinigame(EMinigameType mgType, int level)
    {
        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.MINIGAME_WINDOW;
        e.Data["scene"] = "TestMinigamesScene";
        e.Data["type"] = mgType;
        e.Data["level"] = level;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    public override void Show()
    {
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
    }

    public override void Hide()
    {
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
    }
}
