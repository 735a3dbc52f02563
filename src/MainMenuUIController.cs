using UnityEngine;

/// <summary>
/// Main menu outside the levels: options, profiles, more games, the slot machine and exit. Like the
/// other menus it is shown and hidden by moving between the UIConsts positions.
/// </summary>
public class MainMenuUIController : BaseUIController
{
	void Start()
	{
		ReInit();
		transform.Find("ButtonMoreGames").gameObject.SetActive(Singleton<GameManager>.Instance.GameData.ShowMoreGames);
	}

	public override void Show()
	{
		GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
	}

	public override void Hide()
	{
		GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
	}

	void ButtonOptionsOnClick()
	{
		OpenOtherForm(UIConsts.FORM_ID.OPTIONS_WINDOW, "scene", "mainmenu");
	}

	void ButtonUsersOnClick()
	{
		OpenOtherForm(UIConsts.FORM_ID.USER_SELECTION_WINDOW, null, null);
	}

	void ButtonMoreGamesOnClick()
	{
		OpenOtherForm(UIConsts.FORM_ID.MORE_GAMES, null, null);
	}

	void ButtonSlotMachineOnClick()
	{
		OpenOtherForm(UIConsts.FORM_ID.SLOT_MACHINE, null, null);
	}

	void ButtonExitOnClick()
	{
		OpenOtherForm(UIConsts.FORM_ID.EXIT_GAME_WINDOW, null, null);
	}

	private void OpenOtherForm(UIConsts.FORM_ID form, string key, object value)
	{
		EventData e = new EventData("OnOpenFormNeededEvent");
		e.Data["form"] = form;
		if (key != null)
			e.Data[key] = value;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
	}
}
