using UnityEngine;

/// <summary>
/// Element of a UI set: shown when OnUISwitchNeededEvent names its SetId, hidden for any other
/// set; "force" switches at once instead of fading.
/// </summary>
public class UISetsChanger : MonoBehaviour
{
	private const float SHOW_HIDE_TIME = 0.3f;

	public string SetId;

	private void Awake()
	{
		EventManager.OnUISwitchNeededEvent += OnUISwitchNeeded;
	}

	private void OnDestroy()
	{
		EventManager.OnUISwitchNeededEvent -= OnUISwitchNeeded;
	}

	private void OnUISwitchNeeded(EventData e)
	{
		bool animated = !(bool)e.Data["force"];
		if ((string)e.Data["setid"] == SetId)
			ShowElement(animated);
		else
			HideElement(animated);
	}

	protected virtual void ShowElement(bool animated)
	{
		SetVisible(true, animated);
	}

	protected virtual void HideElement(bool animated)
	{
		SetVisible(false, animated);
	}

	private void SetVisible(bool visible, bool animated)
	{
		CanvasGroup group = GetComponent<CanvasGroup>();
		group.interactable = visible;
		group.blocksRaycasts = visible;
		LeanTween.cancel(gameObject);
		if (animated)
			LeanTween.value(gameObject, group.alpha, visible ? 1f : 0f, SHOW_HIDE_TIME).setOnUpdate((float val) => { group.alpha = val; });
		else
			group.alpha = visible ? 1f : 0f;
	}
}
