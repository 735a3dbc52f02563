/// <summary>
/// Start and needed amounts of one flask.
/// </summary>
[System.Serializable]
public struct PotionMixingFlaskData
{
	public int AmountAtStart;
	public int NeededAmount;
}
