using UnityEngine;

/// <summary>
/// Base of the board pop-ups: shown at a point of the board, kept inside the screen, hidden by a
/// click outside (ClickOutside) or when the mouse leaves it (MouseOutside).
/// </summary>
public class BasePopUpController : MonoBehaviour
{
	public GameObject FonGameObject;
	public bool ClickOutside;
	public bool MouseOutside;

	protected RectTransform myRect
	{
		get { return GetComponent<RectTransform>(); }
	}

	public virtual void ReInit()
	{
	}

	public virtual void Show(Vector3 pos)
	{
		gameObject.SetActive(true);
		myRect.anchoredPosition3D = pos;
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Moves a centre-origin UI point so that the whole pop-up stays inside the design screen.
	/// </summary>
	protected Vector3 UiCorrect(Vector3 pos)
	{
		Vector2 half = myRect.sizeDelta / 2f;
		pos.x = Mathf.Clamp(pos.x, half.x - UIConsts.DESIGN_RESOLUTION.x / 2f, UIConsts.DESIGN_RESOLUTION.x / 2f - half.x);
		pos.y = Mathf.Clamp(pos.y, half.y - UIConsts.DESIGN_RESOLUTION.y / 2f, UIConsts.DESIGN_RESOLUTION.y / 2f - half.y);
		return pos;
	}

	protected void UpdateInput()
	{
		bool outside = !BaseUIController.IsMouseOver(myRect);
		if (outside && (MouseOutside || (ClickOutside && Input.GetMouseButtonDown(0))))
			Hide();
	}
}
