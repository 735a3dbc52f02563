/// <summary>
/// A single slot machine; closing it raises OnOneSlotMachineClosed.
/// </summary>
public class SimpleSlotMachineUIController : BaseUIController
{
	void Start()
	{
		ReInit();
		if (!Dynamic)
			gameObject.SetActive(false);
	}

	public override bool OpenForm(EventData e)
	{
		TryRescale();
		return true;
	}

	void ButtonCloseOnClick()
	{
		Hide();
		Singleton<GameManager>.Instance.EventManager.CallOnOneSlotMachineClosed(new EventData("OnOneSlotMachineClosed"));
	}
}
