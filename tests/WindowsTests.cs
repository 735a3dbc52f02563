/*
 * Starts every test in the main menu by booting and transiting, then waiting three seconds. A test
 * opens a form through the open-form event with optional key/value data, clicks its controls, and
 * checks visibility, the current window and the events the controllers raise. Handlers that a test
 * adds to EventManager's static events are removed in finally blocks.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The window rules through the real GameFlow and controllers in the main menu scene: a form opens on
/// OnOpenFormNeededEvent, slides in and becomes the current window; its buttons reach the controller
/// (also from nested containers); hiding clears the current window; the confirm window routes its answer
/// by Data["type"].
/// </summary>
public class WindowsTests : GameTest
{
	public WindowsTests()
	{
		Boot();
		Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
		Run(3f);
	}

	/// <summary>
	/// This runs a second after raising the event, then returns the form that GetFormFromID finds,
	/// which is null if none was made.
	/// </summary>
	static GameObject Open(UIConsts.FORM_ID form, params object[] data)
	{
		EventData e = new EventData("OnOpenFormNeededEvent");
		e.Data["form"] = form;
		for (int i = 0; i < data.Length; i += 2) e.Data[(string)data[i]] = data[i + 1];
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
		Run(1f);
		return Singleton<GameManager>.Instance.GameFlow.GetFormFromID(form);
	}

	static void Click(GameObject form, string path)
	{
		PointerInput.Click(form.transform.Find(path).gameObject);
		Run(1f);
	}

	static bool Shown(GameObject form)
	{
		return form != null && form.activeInHierarchy;
	}

	[Fact]
	public void FormOpensOnTheEventBecomesCurrentAndItsCloseButtonHidesIt()
	{
		GameObject form = Open(UIConsts.FORM_ID.TROPHIES_WINDOW);

		Assert.True(Shown(form));
		// Reaching STOP_POSITION shows that the slide-in has finished.
		Assert.Equal(UIConsts.STOP_POSITION, form.GetComponent<RectTransform>().anchoredPosition3D);
		Assert.Equal(UIConsts.FORM_ID.TROPHIES_WINDOW, GameFlow.CurrentActiveWindowId);
		Assert.Same(form, GameFlow.CurrentActiveWindow);
		// The first trophy's name is the localized text keyed by the enum member's name.
		Assert.Equal(Localer.GetText(ETrophyType.RebuildXUpgradesToTheCastle0.ToString()),
			form.transform.Find("TrophiesFon/Trophy_0/Name").GetComponent<Text>().text);

		Click(form, "ButtonClose");

		Assert.False(Shown(form));
		Assert.Equal(UIConsts.FORM_ID.NONE, GameFlow.CurrentActiveWindowId);
	}

	[Fact]
	public void NestedButtonReachesItsFormAndHelpClosesBackToTheOptions()
	{
		GameObject options = Open(UIConsts.FORM_ID.OPTIONS_WINDOW, "scene", "mainmenu");
		// This button sits inside the OptionsWindow container, so the click has to reach the
		// form's controller through a nested child.
		Click(options, "OptionsWindow/ButtonHelp");

		GameObject help = Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.HELP);
		Assert.True(Shown(help));
		Assert.False(Shown(options));
		Click(help, "ButtonNext");
		// After one Next click, the page text reads "2/N", where N is the number of help pages in
		// the game data.
		Assert.Equal("2/" + Singleton<GameManager>.Instance.GameData.XMLhelpPagesData.Count,
			help.transform.Find("HelpFon/PageText").GetComponent<Text>().text);

		Click(help, "ButtonClose");

		Assert.False(Shown(help));
		// Closing help brings the options window back and makes it the current window again.
		Assert.True(Shown(Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.OPTIONS_WINDOW)));
		Assert.Equal(UIConsts.FORM_ID.OPTIONS_WINDOW, GameFlow.CurrentActiveWindowId);
	}

	[Fact]
	public void ConfirmWindowSendsTheBattleReplayAnswer()
	{
		string result = null;
		EventController.MethodContainer onAnswer = e => result = (string)e.Data["result"];
		EventManager.OnRestartBattleLevelConfirmClickedEvent += onAnswer;
		try
		{
			GameObject form = Open(UIConsts.FORM_ID.CONFIRM_WINDOW, "type", "confirm_replay_battle", "parameter", "battle");
			// The replay-battle confirmation hides its OK button, so the player answers with yes
			// or no.
			Assert.False(form.transform.Find("ButtonOk").gameObject.activeSelf);

			Click(form, "ButtonNo");

			Assert.Equal("no", result);
			Assert.False(Shown(form));
		}
		finally
		{
			EventManager.OnRestartBattleLevelConfirmClickedEvent -= onAnswer;
		}
	}

	[Fact]
	public void ConfirmingDeleteUserRemovesTheProfileAndReturnsToTheUserList()
	{
		PlayerSettings settings = Singleton<GameManager>.Instance.Settings;
		settings.AddUser("spare");

		// For the delete_user type, the parameter is the name of the profile to remove.
		GameObject form = Open(UIConsts.FORM_ID.CONFIRM_WINDOW, "type", "delete_user", "parameter", "spare");
		Click(form, "ButtonYes");

		Assert.False(settings.Users.ContainsKey("spare"));
		Assert.Equal(UIConsts.FORM_ID.USER_SELECTION_WINDOW, GameFlow.CurrentActiveWindowId);
	}

	[Fact]
	public void TheTempScreenHomeButtonGoesBackToTheMainMenu()
	{
		GameFlow flow = Singleton<GameManager>.Instance.GameFlow;
		flow.TransitToScene(UIConsts.SCENE_ID.TEMP_SCENE);
		Run(2f);

		Click(flow.GetFormFromID(UIConsts.FORM_ID.TEMP_WINDOW), "MapButtonHome");
		// Two more seconds let the scene transition back to the main menu complete.
		Run(2f);

		Assert.Equal(UIConsts.SCENE_ID.MAINMENU, flow.GetCurrentScene());
	}

	[Fact]
	public void TutorShowsItsTextAndClosesOnRequestReportingTheId()
	{
		string closed = null;
		EventController.MethodContainer onClosed = e => closed = (string)e.Data["id"];
		EventManager.OnTutorialWindowClosedEvent += onClosed;
		try
		{
			GameObject form = Open(UIConsts.FORM_ID.TUTOR, "id", "1");
			// The shown text is tutorial_1 with each "{ct}" replaced by the localized text for
			// "click".
			Assert.Equal(Localer.GetText("tutorial_1").Replace("{ct}", Localer.GetText("click")), form.transform.Find("TutorFon/Text").GetComponent<Text>().text);

			EventData close = new EventData("OnTutorialCloseNeededEvent");
			close.Data["id"] = "1";
			// A close request carrying id "1" must close the tutor and raise the closed event with
			// the same id.
			Singleton<GameManager>.Instance.EventManager.CallOnTutorialCloseNeededEvent(close);
			Run(1f);

			Assert.Equal("1", closed);
			Assert.False(Shown(form));
		}
		finally
		{
			EventManager.OnTutorialWindowClosedEvent -= onClosed;
		}
	}

	[Fact]
	public void ShopOpensOnTheTabOfTheAskedItem()
	{
		GameObject shop = Open(UIConsts.FORM_ID.SHOP, "tab", "SlotToken");
		// Asking for the SlotToken tab shows Content1 and hides Content0.
		Assert.True(shop.transform.Find("ShopScrollRect/ItemsMask/Content1").gameObject.activeSelf);
		Assert.False(shop.transform.Find("ShopScrollRect/ItemsMask/Content0").gameObject.activeSelf);
	}
}
