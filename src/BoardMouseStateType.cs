/// <summary>
/// Board mouse mode: none, matching or power-up, numbered from zero.
/// </summary>
public enum BoardMouseStateType
{
    BMST_None,
    BMST_Matching,
    BMST_PowerUp
}
