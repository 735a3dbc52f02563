/// <summary>
/// Board pause kinds: none, input, strategies or actions, numbered from zero.
/// </summary>
public enum BoardPauseType
{
    BPT_None,
    BPT_Input,
    BPT_Strategys,
    BPT_Actions
}
