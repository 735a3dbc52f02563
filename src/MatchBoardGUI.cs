/*
 * Labels the match board with the current level and opens the debug level list scene on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchBoardGUI : MonoBehaviour {

	public Text LevelNameText;

	public void Start()
	{
		// Text reads as the global level number, " / ", then the level name.
		LevelNameText.text = Singleton<GameManager>.Instance.Player.CurrentLevelNumberGlobal + " / " + Singleton<GameManager>.Instance.Player.GetCurrentLevelName();
	}

	public void ShowLevelSelectScreen()
	{
		Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST);
	}
}
