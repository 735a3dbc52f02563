using UnityEngine;

/// <summary>
/// A tutorial arrow: fades in and out, and turns to point along one of the screen directions. Its
/// art ("Image") points right and bounces along the arrow.
/// </summary>
public class ArrowScript : MonoBehaviour
{
	private const float FADE_TIME = 0.5f;

	public void ShowArrow()
	{
		LeanTween.cancel(gameObject);
		gameObject.SetActive(true);
		LeanTween.alpha(gameObject, 1f, FADE_TIME);
	}

	public void HideArrow()
	{
		LeanTween.cancel(gameObject);
		LeanTween.alpha(gameObject, 0f, FADE_TIME).setOnComplete(() => gameObject.SetActive(false));
	}

	public void SetFromLeftToRight()
	{
		transform.localEulerAngles = Vector3.zero;
	}

	public void SetFromRightToLeft()
	{
		transform.localEulerAngles = new Vector3(0f, 0f, 180f);
	}

	public void SetFromTopToBottom()
	{
		transform.localEulerAngles = new Vector3(0f, 0f, -90f);
	}
}
