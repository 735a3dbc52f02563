using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button of a form: a click sends "<button name>OnClick" to the object CascadeLevel levels
/// above it (the form's controller).
/// </summary>
public class UIButton : MonoBehaviour
{
	public bool ClickSound = true;
	public int CascadeLevel = 1;

	public string Label
	{
		get { return transform.GetComponentInChildren<Text>().text; }
		set { transform.GetComponentInChildren<Text>().text = value; }
	}

	void Awake()
	{
		GetComponent<Button>().onClick.AddListener(OnClick);
	}

	void OnClick()
	{
		if (!IsActive())
			return;
		if (ClickSound)
			MusicManager.playSound("button_click");

		Transform parent = transform.parent;
		for (int i = 1; i < CascadeLevel; i++)
		{
			parent = parent.parent;
		}
		parent.SendMessage(name + "OnClick");
	}

	public virtual void Enable()
	{
		GetComponent<Button>().interactable = UIConsts.ENABLED_INTERACTABLE;
	}

	public virtual void Disable()
	{
		GetComponent<Button>().interactable = false;
	}

	public virtual bool IsActive()
	{
		return GetComponent<Button>().interactable;
	}
}
