using System;
using UnityEngine;

/// <summary>
/// Base of every form: opened by GameFlow through OpenForm, then shown by sliding in from
/// START_POSITION and hidden by sliding back out.
/// </summary>
public class BaseUIController : MonoBehaviour
{
	public bool Dynamic;
	public bool Active;
	public bool ClickOutside;

	protected bool _isHiding;
	protected RectTransform myRect
	{
		get { return GetComponent<RectTransform>(); }
	}

	protected virtual void Awake()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	public virtual bool OpenForm(EventData e)
	{
		return true;
	}

	public virtual void ReInit()
	{
	}

	public virtual void Reset()
	{
	}

	protected virtual void OnActivate()
	{
	}

	protected virtual void OnDeactivate()
	{
	}

	public virtual void Show()
	{
		gameObject.SetActive(true);
		Reset();
		_isHiding = false;
		GameManager.Instance.EventManager.CallOnShowWindowEvent(null);
		MusicManager.playSound("menu_slide_in");
		LeanTween.cancel(gameObject);
		myRect.anchoredPosition3D = UIConsts.START_POSITION;
		LeanTween.value(gameObject, UIConsts.START_POSITION, UIConsts.STOP_POSITION, UIConsts.SHOW_TWEEN_TIME)
			.setEase(UIConsts.SHOW_EASE)
			.setDelay(UIConsts.SHOW_DELAY_TIME)
			.setOnUpdate((Vector3 val) => { myRect.anchoredPosition3D = val; })
			.setOnComplete(() =>
			{
				Active = true;
				OnShowed();
			});
	}

	public virtual void Hide()
	{
		_isHiding = true;
		GameManager.Instance.EventManager.CallOnHideWindowEvent(null);
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, myRect.anchoredPosition3D, UIConsts.START_POSITION, UIConsts.HIDE_TWEEN_TIME)
			.setEase(UIConsts.HIDE_EASE)
			.setDelay(UIConsts.HIDE_DELAY_TIME)
			.setOnUpdate((Vector3 val) => { myRect.anchoredPosition3D = val; })
			.setOnComplete(() =>
			{
				_isHiding = false;
				Active = false;
				if (Dynamic)
					Destroy(gameObject);
				else
					gameObject.SetActive(false);
				OnHided();
			});
	}

	protected void OnShowed()
	{
		GameFlow.CurrentActiveWindow = gameObject;
		GameFlow.CurrentActiveWindowId = (UIConsts.FORM_ID)Array.IndexOf(UIConsts.CLASS_NAMES, GetType());
	}

	protected void OnHided()
	{
		if (GameFlow.CurrentActiveWindow == gameObject)
		{
			GameFlow.CurrentActiveWindow = null;
			GameFlow.CurrentActiveWindowId = UIConsts.FORM_ID.NONE;
		}
	}

	/// <summary>
	/// Scales the form down when the screen is narrower than the design aspect.
	/// </summary>
	protected void TryRescale()
	{
		float scale = Mathf.Min(1f, (float)Screen.width / Screen.height * UIConsts.DESIGN_RESOLUTION.y / UIConsts.DESIGN_RESOLUTION.x);
		transform.localScale = new Vector3(scale, scale, 1f);
	}

	/// <summary>
	/// With ClickOutside, a click outside the form's rect hides it.
	/// </summary>
	protected void UpdateInput()
	{
		if (!ClickOutside || !Active || _isHiding || !Input.GetMouseButtonDown(0))
			return;
		if (!IsMouseOver(myRect))
			Hide();
	}

	/// <summary>
	/// Whether the mouse is inside rect, in the canvas units that its parent (the UI canvas) spans
	/// over the screen.
	/// </summary>
	public static bool IsMouseOver(RectTransform rect)
	{
		Rect canvas = ((RectTransform)rect.parent).rect;
		Vector2 mouse = new Vector2(Input.mousePosition.x / Screen.width * canvas.width + canvas.xMin, Input.mousePosition.y / Screen.height * canvas.height + canvas.yMin);
		return new Rect(rect.anchoredPosition - rect.sizeDelta / 2f, rect.sizeDelta).Contains(mouse);
	}
}
