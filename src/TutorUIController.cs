using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows tutorial Data["id"] from GameData.XMLtutorialsData: its text ("tutorial_<id>") placed at
/// X/Y, aligned by Align, with an arrow when IsArrow. Closing raises OnTutorialWindowClosedEvent;
/// OnTutorialCloseNeededEvent for the shown id closes it too.
/// </summary>
public class TutorUIController : BaseUIController
{
	private string _id;
	private RectTransform _fon;
	private Text _text;
	private ArrowScript _arrow;

	protected override void Awake()
	{
		base.Awake();
		ReInit();
		EventManager.OnTutorialCloseNeededEvent += OnTutorialCloseNeeded;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		EventManager.OnTutorialCloseNeededEvent -= OnTutorialCloseNeeded;
	}

	void Start()
	{
		if (!Dynamic)
			gameObject.SetActive(false);
	}

	public override void ReInit()
	{
		base.ReInit();
		_fon = (RectTransform)transform.Find("TutorFon");
		_text = _fon.Find("Text").GetComponent<Text>();
		_fon.Find("ButtonOk").GetComponent<UIButton>().Label = Localer.GetText("ok");
	}

	public override bool OpenForm(EventData e)
	{
		TryRescale();
		_id = (string)e.Data["id"];
		TutorialData data = Singleton<GameManager>.Instance.GameData.XMLtutorialsData[_id];

		_fon.anchoredPosition = new Vector2(data.X, data.Y);
		_text.text = Localer.GetText("tutorial_" + _id).Replace("{ct}", Localer.GetText("click"));
		_text.alignment = data.Align == "left" ? TextAnchor.MiddleLeft : data.Align == "right" ? TextAnchor.MiddleRight : TextAnchor.MiddleCenter;

		if (data.IsArrow)
		{
			if (_arrow == null)
				_arrow = Tutor.CreateArrow(true, _fon);
			_arrow.ShowArrow();
		}
		else if (_arrow != null)
		{
			_arrow.HideArrow();
		}
		// Tutorial 35 sends the player to the bomb dock's buy button (BombPowerUpDock.OnTutor35).
		if (_id == "35")
			Singleton<GameManager>.Instance.EventManager.CallOnTutor35Event(new EventData("OnTutor35Event"));
		return true;
	}

	void ButtonOkOnClick()
	{
		Hide();
		if (_arrow != null)
			_arrow.HideArrow();
		EventData e = new EventData("OnTutorialWindowClosedEvent");
		e.Data["id"] = _id;
		Singleton<GameManager>.Instance.EventManager.CallOnTutorialWindowClosedEvent(e);
		// The obstacle that opened tutorial 55 goes on to its puzzle once it is read.
		if (_id == "55")
			Singleton<GameManager>.Instance.EventManager.CallOnPlayObstacleUnlockAnimEvent(new EventData("OnPlayObstacleUnlockAnimEvent"));
	}

	private void OnTutorialCloseNeeded(EventData e)
	{
		if (gameObject.activeSelf && !_isHiding && (string)e.Data["id"] == _id)
			ButtonOkOnClick();
	}
}
