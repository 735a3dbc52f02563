/*
 * Builds a popup from the prefab the first time it is needed and shows it while the pointer is
 * over this UI object, hiding it when the pointer leaves. GetPopupScript is the one place the
 * popup is created. The text setters and OnPointerEnter go through it and share the Popup field.
 * SetActive(false) stops later pointer entries from showing the popup and also hides the one
 * already shown.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows its popup (an AutosizedPopup made from PopupPrefab under ParentForPopup) while the
/// pointer is over this object.
/// </summary>
public class PopupTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public Object PopupPrefab;
	public Transform ParentForPopup;
	public string TextId;
	public GameObject Popup;

	private bool _active = true;

	public void SetPopupPrefab(Object prefab)
	{
		PopupPrefab = prefab;
	}

	public void SetParentForPopup(Transform parent)
	{
		ParentForPopup = parent;
	}

	public void SetTextId(string textId)
	{
		TextId = textId;
		GetPopupScript().SetText(Localer.GetText(textId));
	}

	public void SetText(string text)
	{
		GetPopupScript().SetText(text);
	}

	public void SetActive(bool active)
	{
		_active = active;
		if (!active)
			HidePopup();
	}

	public AutosizedPopup GetPopupScript()
	{
		if (Popup == null && PopupPrefab != null)
		{
			Popup = (GameObject)Instantiate(PopupPrefab);
			// When no parent is set, the popup goes under this object's own parent, so it sits
			// beside the trigger. Passing false keeps the prefab's local layout instead of its
			// world position.
			Popup.transform.SetParent(ParentForPopup != null ? ParentForPopup : transform.parent, false);
			AutosizedPopup popup = Popup.GetComponent<AutosizedPopup>();
			if (!string.IsNullOrEmpty(TextId))
				popup.SetText(Localer.GetText(TextId));
			// A new popup starts hidden, and OnPointerEnter is what shows it.
			popup.HidePopupForce();
		}
		return Popup != null ? Popup.GetComponent<AutosizedPopup>() : null;
	}

	public void HidePopup()
	{
		if (Popup != null)
			Popup.GetComponent<AutosizedPopup>().HidePopup();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (!enabled || !_active)
			return;
		AutosizedPopup popup = GetPopupScript();
		// Moving it to the end of its siblings draws it above the other children of the same
		// parent.
		popup.transform.SetAsLastSibling();
		popup.ShowPopup();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		HidePopup();
	}
}
