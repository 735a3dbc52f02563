using UnityEngine;

/// <summary>
/// The bottom piece of a cave: its chest opens when the cave is dug out.
/// </summary>
public class CaveBottomAnimator : MonoBehaviour
{
	public GameObject ChestOpened;

	public void PlayCollectPlantAnimation()
	{
		ChestOpened.SetActive(true);
	}
}
