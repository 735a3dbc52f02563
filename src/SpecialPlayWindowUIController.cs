/*
 * Shows the chosen special level's number and, on Play, stores it as the player's current level
 * before loading the match-3 scene.
 */
using UnityEngine.UI;

/// <summary>
/// Play window of a special level: Data["level"] is played in the match-3 scene.
/// </summary>
public class SpecialPlayWindowUIController : BaseUIController
{
	private int _level;
	private Text _levelText;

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
		_levelText = transform.Find("SpecialPlayWindowFon/LevelText").GetComponent<Text>();
	}

	public override bool OpenForm(EventData e)
	{
		TryRescale();
		// Data must hold an int under "level", or this cast fails.
		_level = (int)e.Data["level"];
		_levelText.text = Localer.GetText("level") + " " + _level;
		return true;
	}

	void ButtonPlayOnClick()
	{
		Hide();
		// The level number is stored before the scene change so the match-3 scene can read it.
		Singleton<GameManager>.Instance.Player.CurrentLevelNumber = _level;
		Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
	}

	void ButtonCloseOnClick()
	{
		Hide();
	}
}
