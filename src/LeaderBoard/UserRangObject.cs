namespace LeaderBoard {
	/// <summary>
	/// One leaderboard row from an App42 score.
	/// </summary>
	public class UserRangObject
	{
		public string gameName;
		public string userName;
		public int rank;
		public double value;
		public string scoreId;
	}
}
