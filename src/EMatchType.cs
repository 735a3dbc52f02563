/// <summary>
/// Match kind: Unknown, Match4 or Match5, numbered from zero.
/// </summary>
public enum EMatchType
{
    Unknown,
    Match4,
    Match5
}
