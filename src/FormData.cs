/// <summary>
/// The per-form data
/// </summary>
public class FormData
{
    /// <summary>
    /// Form's identifier
    /// </summary>
    public UIConsts.FORM_ID Id;

    /// <summary>
    /// The form name
    /// </summary>
    public string Name;

    /// <summary>
    /// The form type
    /// </summary>
    public int Type;

    public bool Dynamic;

    /// <summary>
    /// Id is not set here; it keeps the enum's default until assigned.
    /// </summary>
    public FormData(string name, int type, bool @dynamic = false)
    {
        Name = name;
        Type = type;
        Dynamic = @dynamic;
    }
}
