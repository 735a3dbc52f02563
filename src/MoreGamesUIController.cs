/*
 * Shows one page per more-games link, each page a copy of the "Cont" group with a banner, a
 * screenshot and a localized caption. The player steps through the pages with fades and can open
 * the current page's link. Awake starts SetImages, which builds the pages and caches the arrow
 * buttons before its first yield, then loads the images one file at a time. ChangePage and
 * UpdateButtons keep _currentPage and the arrows in step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MoreGamesUIController : BaseUIController
{
	private const float CHANGE_SPEED = 0.25f;
	
	/// <summary>
	/// Page containers in page order, so index i matches link i and the image files numbered i. The
	/// first entry is the scene's own "Cont" object.
	/// </summary>
	private List<CanvasGroup> Groups;

    private int _currentPage;
	private int _pagesCount;
	
	private GameObject _buttonLeft;
	private GameObject _buttonRight;

    private void Awake()
    {
        StartCoroutine("SetImages");
    }

	private IEnumerator SetImages()
	{
		_pagesCount = Singleton<GameManager>.Instance.GameData.MoreGamesLinks.Count;
		_currentPage = 0;
		
		Transform tr = transform.Find("MoreGamesFon");
		
		_buttonLeft  = tr.Find("ButtonScrollLeft").gameObject;
		_buttonRight = tr.Find("ButtonScrollRight").gameObject;
		
		GameObject groupPrefab = tr.Find("Cont").gameObject;
		Groups = new List<CanvasGroup>();
		Groups.Add(groupPrefab.GetComponent<CanvasGroup>());
		
		// Starts at 1 because the existing "Cont" is page 0. With zero or one link no copies are
		// made and the list holds just that group. Copies start transparent so only page 0 shows.
		for (int i = 1; i < _pagesCount; i++)
		{
			GameObject newGroup = GameObject.Instantiate(groupPrefab, new Vector3(0,0,0), Quaternion.identity);
			newGroup.transform.SetParent(groupPrefab.transform.parent);
			
			newGroup.transform.localPosition = groupPrefab.transform.localPosition;
			newGroup.transform.localScale    = groupPrefab.transform.localScale;
			
			CanvasGroup grGp = newGroup.GetComponent<CanvasGroup>();
			grGp.alpha = 0.0f;
			Groups.Add(grGp);
		}

		UpdateButtons();
		
		for (int i = 0; i < Groups.Count; i++)
		{
			Transform trG = Groups[i].transform;
			
			Image banner = trG.Find("Banner").GetComponent<Image>();
			string urlB = "file://" + Application.streamingAssetsPath + "/MoreGamesBanner_" + i.ToString() + ".png";
			WWW wwwB = new WWW(urlB);
			// Yielding on the WWW resumes the coroutine once the local file has loaded, so the
			// pages fill in one after another.
			yield return wwwB;
			
			banner.sprite = Sprite.Create(wwwB.texture, new Rect(0,0,wwwB.texture.width,wwwB.texture.height), new Vector2(wwwB.texture.width/2, wwwB.texture.height/2));
			banner.SetNativeSize();
			
			Image screenshot = trG.Find("Screenshot").GetComponent<Image>();
			string urlS = "file://" + Application.streamingAssetsPath + "/MoreGamesScreenshot_" + i.ToString() + ".png";
			WWW wwwS = new WWW(urlS);
			yield return wwwS;
			
			screenshot.sprite = Sprite.Create(wwwS.texture, new Rect(0,0,wwwS.texture.width,wwwS.texture.height), new Vector2(wwwS.texture.width/2, wwwS.texture.height/2));
			screenshot.SetNativeSize();
		
			Text text = trG.Find("Text").GetComponent<Text>();
			text.text = Localer.GetText("MoreGamesBanner_" + i.ToString());			
		}
		
	    yield return null;
	}
	
	public override bool OpenForm (EventData e)
	{
		TryRescale ();
		ResetPages();
		
		return true;
	}
	
	private void ResetPages()
	{
		_currentPage = 0;
		
		for (int i = 0; i < Groups.Count; i++)
		{
	  	    // Cancels tweens still running on the group so an unfinished fade cannot overwrite the
	  	    // alpha set here.
	  	    LeanTween.cancel(Groups[i].gameObject);
			Groups[i].alpha = 0.0f;
		}
		
		if (Groups.Count > 0)
			Groups[0].alpha = 1.0f;
		
		UpdateButtons();
	}

	public void ButtonCloseOnClick()
	{
		Hide ();
	}
	
	public void ButtonDownloadOnClick()
	{
		Application.OpenURL(Singleton<GameManager>.Instance.GameData.MoreGamesLinks[_currentPage]);
	}
	
	public void ButtonScrollLeftOnClick()
	{
		ChangePage(-1);
	}
	
	public void ButtonScrollRightOnClick()
	{
		ChangePage(1);
	}
	
	private void ChangePage(int dPage)
	{
		int prevPage = _currentPage;
		_currentPage += dPage;
		// Out-of-range moves are undone and do nothing. On page 0, dPage -1 gives -1, so
		// _currentPage goes back to 0 and no fade runs.
		if (_currentPage < 0 || _currentPage >= Groups.Count)
		{
			_currentPage = prevPage;
			return;
		}
		
		Helpers.FadeOutCanvasGroup (Groups[prevPage].gameObject, Groups[prevPage], CHANGE_SPEED, true);
		Helpers.FadeInCanvasGroup (Groups[_currentPage].gameObject, Groups[_currentPage], CHANGE_SPEED, true);
		
		UpdateButtons();
	}
	
	private void UpdateButtons()
	{
		// The left arrow hides on the first page and the right arrow on the last; with a single
		// page both stay hidden.
		if (_currentPage <= 0)
			_buttonLeft.SetActive(false);
		else
			_buttonLeft.SetActive(true);
			
		if (_currentPage >= Groups.Count - 1)
			_buttonRight.SetActive(false);
		else
			_buttonRight.SetActive(true);
	}
}
