/*
 * Stores the pressed level number on the player, then switches to the challenge match-three scene.
 */
using UnityEngine;

public class ChallengeLevelsSelector : MonoBehaviour 
{
	public void OnLevelPressed(int iLevel)
	{
        Singleton<GameManager>.Instance.Player.CurrentLevelNumber = iLevel;
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3_CHALLANGE);
	}
}
