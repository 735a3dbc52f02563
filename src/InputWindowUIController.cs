/*
 * Each OpenForm sets the caption and empties the field; both buttons then just hide the window.
 */
using UnityEngine.UI;

/// <summary>
/// Asks for a line of text under the caption Localer.GetText(Data["type"]).
/// </summary>
public class InputWindowUIController : BaseUIController
{
	private Text _caption;
	private InputField _input;

	protected override void Awake()
	{
		base.Awake();
		ReInit();
	}

	void Start()
	{
		if (!Dynamic)
			gameObject.SetActive(false);
	}

	public override void ReInit()
	{
		base.ReInit();
		_caption = transform.Find("InputWindowFon/Text").GetComponent<Text>();
		_input = transform.Find("InputWindowFon/InputField").GetComponent<InputField>();
	}

	public override bool OpenForm(EventData e)
	{
		TryRescale();
		_caption.text = Localer.GetText((string)e.Data["type"]);
		// Cleared on each open so the last entry does not carry over.
		_input.text = string.Empty;
		return true;
	}

	/// <summary>
	/// The entered text is not read here.
	/// </summary>
	void ButtonOkOnClick()
	{
		Hide();
	}

	void ButtonCancelOnClick()
	{
		Hide();
	}
}
