using UnityEngine;

/// <summary>
/// The bottom piece of a cave: its chest opens and the plant is collected when the cave is dug out.
/// </summary>
public class CaveBottomAnimator : MonoBehaviour
{
	public GameObject ChestClosed;
	public GameObject ChestOpened;
	public GameObject Plant;

	public void PlayCollectPlantAnimation()
	{
		if (ChestClosed) ChestClosed.SetActive(false);
		ChestOpened.SetActive(true);
		if (Plant) LeanTween.moveLocalY(Plant, Plant.transform.localPosition.y + 1f, 1f).setDestroyOnComplete(true);
	}
}
