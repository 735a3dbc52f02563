/// <summary>
/// Three exit outcomes: Allow, NotAllow and PlayerMovesAgain, valued 0 to 2.
/// </summary>
public enum AllowExitType
{
    Allow,
    NotAllow,
    PlayerMovesAgain
}
