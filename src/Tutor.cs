using UnityEngine;
using UnityEngine.UI;

public static class Tutor
{
	/// <summary>
	/// Puts a tutorial arrow under parent at its local origin. The arrow view draws with a sprite on
	/// the board; a UI arrow draws the same sprite with a UI Image instead.
	/// </summary>
	public static ArrowScript CreateArrow(bool isUI, Transform parent)
	{
		GameObject arrow = (GameObject)Object.Instantiate(Resources.Load("Prefabs/UI/Tutor/Arrow"));
		arrow.transform.SetParent(parent, false);
		if (isUI)
		{
			GameObject image = arrow.transform.Find("Image").gameObject;
			SpriteRenderer spriteRenderer = image.GetComponent<SpriteRenderer>();
			image.AddComponent<Image>().sprite = spriteRenderer.sprite;
			Object.Destroy(spriteRenderer);
		}
		return arrow.GetComponent<ArrowScript>();
	}
}
