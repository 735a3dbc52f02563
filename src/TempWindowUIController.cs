/*
 * Minimal window: Show moves it to the on-screen position, its home button loads the main menu
 * scene, and Start disables the button's PopupTrigger.
 */
using UnityEngine;

public class TempWindowUIController : BaseUIController
{
    GameObject _homeButton;

    private void Start()
    {
        _homeButton = transform.Find("MapButtonHome").gameObject;
        _homeButton.transform.GetComponent<PopupTrigger>().enabled = false;
    }

    public void MapButtonHomeOnClick()
    {
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
    }

    public override void Show()
    {
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
    }
}
