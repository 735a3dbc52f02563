/*
 * ReInit finds the three texts under HelpFon; OpenForm keeps the caller and shows the asked-for
 * page. The prev and next buttons step through ShowPage, which wraps at both ends.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Help book: each page of GameData.XMLhelpPagesData ("a b") shows the texts of two tutorials.
/// Opened with Data["page"] and Data["caller"]; closing goes back to the options when they
/// opened it.
/// </summary>
public class HelpUIController : BaseUIController
{
	private int _page;
	private string _caller;
	private Text _leftText;
	private Text _rightText;
	private Text _pageText;

	protected override void Awake()
	{
		base.Awake();
		ReInit();
	}

	void Start()
	{
		if (!Dynamic)
			gameObject.SetActive(false);
	}

	public override void ReInit()
	{
		base.ReInit();
		Transform fon = transform.Find("HelpFon");
		_leftText = fon.Find("LeftText").GetComponent<Text>();
		_rightText = fon.Find("RightText").GetComponent<Text>();
		_pageText = fon.Find("PageText").GetComponent<Text>();
	}

	public override bool OpenForm(EventData e)
	{
		TryRescale();
		_caller = (string)e.Data["caller"];
		ShowPage((int)e.Data["page"]);
		return true;
	}

	private void ShowPage(int page)
	{
		int count = Singleton<GameManager>.Instance.GameData.XMLhelpPagesData.Count;
		// Adding count wraps one step past either end, so the page list must hold at least one
		// page. With 5 pages, -1 gives (−1+5)%5 = 4, and 5 gives 0.
		_page = (page + count) % count;
		// Each entry needs two ids separated by one space; "a b" shows "tutorial_a" on the left
		// and "tutorial_b" on the right.
		string[] ids = Singleton<GameManager>.Instance.GameData.XMLhelpPagesData[_page].Split(' ');
		_leftText.text = Localer.GetText("tutorial_" + ids[0]).Replace("{ct}", Localer.GetText("click"));
		_rightText.text = Localer.GetText("tutorial_" + ids[1]).Replace("{ct}", Localer.GetText("click"));
		// Shown 1-based: index 4 of 5 reads "5/5".
		_pageText.text = (_page + 1) + "/" + count;
	}

	void ButtonPrevOnClick()
	{
		ShowPage(_page - 1);
	}

	void ButtonNextOnClick()
	{
		ShowPage(_page + 1);
	}

	void ButtonCloseOnClick()
	{
		Hide();
		if (_caller == "options")
		{
			UIConsts.SCENE_ID scene = Singleton<GameManager>.Instance.GameFlow.GetCurrentScene();
			EventData e = new EventData("OnOpenFormNeededEvent");
			e.Data["form"] = UIConsts.FORM_ID.OPTIONS_WINDOW;
			// Either match-3 scene reopens the options with "match3"; every other scene uses
			// "mainmenu".
			e.Data["scene"] = scene == UIConsts.SCENE_ID.MATCH3 || scene == UIConsts.SCENE_ID.MATCH3_CHALLANGE ? "match3" : "mainmenu";
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
		}
	}
}
