/*
 * Asks whether relaxed mode should be on and stores the answer on the player. Unless the form was
 * opened with the parameter "true", it then requests the user selection window.
 */
using UnityEngine;

//this dialogue is re-used in several situations
public class RelaxedModeUIController : BaseUIController
{
    private string _parameter;

    //relaxed mode select window
    public override bool OpenForm(EventData e)
    {
        ReInit();
        // Kept until the player answers and read by TryCallChosePlayerWindow.
        _parameter = (string) e.Data["parameter"];

        return true;
    }

    protected void Start()
    {
    }

    public override void ReInit()
    {
        base.ReInit();
    }

    private void RelaxedButtonYesOnClick()
    {
        Hide();
        Singleton<GameManager>.Instance.Player.RelaxedMode = true;
        TryCallChosePlayerWindow();
    }

    private void RelaxedButtonNoOnClick()
    {
        Hide();
        Singleton<GameManager>.Instance.Player.RelaxedMode = false;
        TryCallChosePlayerWindow();
    }

    private void TryCallChosePlayerWindow()
    {
        // Any value other than the exact string "true", including null, leads on to the user
        // selection window.
        if (_parameter != "true")
        {
            EventData openFormData = new EventData("OnOpenFormNeededEvent");
            openFormData.Data["form"] = UIConsts.FORM_ID.USER_SELECTION_WINDOW;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(openFormData);
        }
    }
}
