/*
 * Places the popup at the mouse in its parent's local space and fades its CanvasGroup. It needs a
 * RectTransform parent, a CanvasGroup on itself and a child named "Text". Each fade first cancels
 * the object's tweens, so a show and a hide never overlap.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hint popup shown beside the mouse pointer: DirectionX/Y pick the side, ExtraDX/DY move it
/// further by parts of its size.
/// </summary>
public class AutosizedPopup : MonoBehaviour
{
	private const float SHOW_HIDE_TIME = 0.2f;

	public int DirectionX = 1;
	public int DirectionY = 1;
	public float ExtraDX;
	public float ExtraDY;

	public void SetText(string text)
	{
		transform.Find("Text").GetComponent<Text>().text = text;
	}

	public void ShowPopup()
	{
		RectTransform rt = GetComponent<RectTransform>();
		Vector2 pos;
		RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform.parent, Input.mousePosition, null, out pos);
		// Moves the centre by half the size plus ExtraDX parts of it: width 200, DirectionX -1 and
		// ExtraDX 0.5 move it 200 left.
		pos.x += DirectionX * rt.sizeDelta.x * (0.5f + ExtraDX);
		pos.y += DirectionY * rt.sizeDelta.y * (0.5f + ExtraDY);
		rt.anchoredPosition = pos;
		FadeTo(1f);
	}

	public void HidePopup()
	{
		FadeTo(0f);
	}

	public void HidePopupForce()
	{
		LeanTween.cancel(gameObject);
		GetComponent<CanvasGroup>().alpha = 0f;
	}

	private void FadeTo(float alpha)
	{
		CanvasGroup group = GetComponent<CanvasGroup>();
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, group.alpha, alpha, SHOW_HIDE_TIME).setOnUpdate((float val) => { group.alpha = val; });
	}
}
