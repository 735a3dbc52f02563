using System.Collections.Generic;

/// <summary>
/// Scores of the made-up leaderboard rivals of one level, in percent of its top score.
/// </summary>
public class FakePointsData
{
	public List<float> Percentages;
}
