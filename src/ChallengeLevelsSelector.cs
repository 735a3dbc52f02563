using UnityEngine;

public class ChallengeLevelsSelector : MonoBehaviour 
{
	public void OnLevelPressed(int iLevel)
	{
        // iLevel is ignored; every button opens the same challenge scene.
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3_CHALLANGE);
	}
}
