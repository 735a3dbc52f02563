using UnityEngine;

/// <summary>
/// Slot machine form; SlotMachineController (two levels below) does the spinning. It opens with
/// an arrow at its button unless Data["arrow"] is false.
/// </summary>
public class SlotMachineUIController : BaseUIController
{
	private ArrowScript _arrow;

	void Start()
	{
		ReInit();
		if (!Dynamic)
			gameObject.SetActive(false);
	}

	public override bool OpenForm(EventData e)
	{
		TryRescale();
		if (!e.Data.ContainsKey("arrow") || (bool)e.Data["arrow"])
			ShowArrowAtButton();
		return true;
	}

	private void ShowArrowAtButton()
	{
		if (_arrow == null)
		{
			_arrow = Tutor.CreateArrow(true, transform);
			_arrow.SetFromRightToLeft();
			_arrow.transform.localPosition = new Vector3(Consts.ARROW_AT_SLOT_MACHINE_BUTTON_X, Consts.ARROW_AT_SLOT_MACHINE_BUTTON_Y, 0f);
		}
		_arrow.ShowArrow();
	}

	public void HideArrowAtButton()
	{
		if (_arrow != null)
			_arrow.HideArrow();
	}

	void ButtonCloseOnClick()
	{
		HideArrowAtButton();
		Hide();
	}
}
