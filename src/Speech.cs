/// <summary>
/// One line of a dialog from Data/Dialogs/dialogsdata.
/// </summary>
public class Speech
{
	public string text;
	public string bubbleSize;
	public int place;
	public string side;
	public string speaker;
	public string add;
	public string portrait;
}
