/// <summary>
/// Four bag states, including the in-between Opening and Closing phases.
/// </summary>
public enum BagState
{
    Closed,
    Opening,
    Closing,
    Opened
}
