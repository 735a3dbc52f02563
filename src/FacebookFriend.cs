/// <summary>
/// A Facebook friend of the player as the leaderboards show it; invited friends show their score.
/// </summary>
public class FacebookFriend
{
	public string id;
	public string name;
	public bool isInvited;
	public float currentScore;

	public FacebookFriend(string id, string name, bool isInvited, float currentScore)
	{
		this.id = id;
		this.name = name;
		this.isInvited = isInvited;
		this.currentScore = currentScore;
	}
}
