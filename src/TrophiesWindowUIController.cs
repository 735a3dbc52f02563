/*
 * Collects the row transforms named Trophy_0, Trophy_1 and so on once. On opening, it takes a
 * snapshot of the trophy keys and fills the rows one page at a time from the static trophy data
 * and the player's progress. The Prev and Next buttons wrap around from end to start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the player's trophies (GameData.XMLtrophiesData order), a page of rows at a time: name,
/// progress toward the target, reward and a check mark once completed.
/// </summary>
public class TrophiesWindowUIController : BaseUIController
{
	private List<Transform> _rows;
	private List<ETrophyType> _trophies;
	private int _page;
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
		Transform fon = transform.Find("TrophiesFon");
		_pageText = fon.Find("PageText").GetComponent<Text>();
		_rows = new List<Transform>();
		// The number of rows found sets the page size; the search stops at the first missing
		// index.
		for (int i = 0; fon.Find("Trophy_" + i) != null; i++)
			_rows.Add(fon.Find("Trophy_" + i));
	}

	public override bool OpenForm(EventData e)
	{
		TryRescale();
		_trophies = new List<ETrophyType>(Singleton<GameManager>.Instance.GameData.XMLtrophiesData.Keys);
		ShowPage(0);
		return true;
	}

	private void ShowPage(int page)
	{
		// Ceiling division: 10 trophies on 4 rows gives 3 pages.
		int pages = (_trophies.Count + _rows.Count - 1) / _rows.Count;
		// Adding pages before the modulo wraps -1 to the last page and pages back to 0. From page
		// 0 of 3, Prev shows the third page.
		_page = (page + pages) % pages;
		_pageText.text = (_page + 1) + "/" + pages;
		for (int i = 0; i < _rows.Count; i++)
		{
			int index = _page * _rows.Count + i;
			// Rows past the last trophy are hidden. With 10 trophies on 4 rows, the last page
			// shows two rows.
			_rows[i].gameObject.SetActive(index < _trophies.Count);
			if (index >= _trophies.Count)
				continue;
			ETrophyType type = _trophies[index];
			TrophyData data = Singleton<GameManager>.Instance.GameData.XMLtrophiesData[type];
			// Every listed trophy needs an entry in the player's TrophiesItems, or this lookup
			// throws.
			TrophyCompleteData state = Singleton<GameManager>.Instance.Player.TrophiesItems[type];
			_rows[i].Find("Name").GetComponent<Text>().text = Localer.GetText(type.ToString());
			_rows[i].Find("Progress").GetComponent<Text>().text = state.Param + "/" + data.Param;
			_rows[i].Find("Reward").GetComponent<Text>().text = data.Reward.ToString();
			_rows[i].Find("Check").gameObject.SetActive(state.Completed);
		}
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
	}
}
