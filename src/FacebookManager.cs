using System.Collections.Generic;
using com.shephertz.app42.paas.sdk.csharp.game;
using Facebook.Unity;
using LeaderBoard;
using UnityEngine.SceneManagement;

/// <summary>
/// The player's Facebook side: sign-in, the friends list with the friends' level scores, invites
/// and requests for lives. A friend counts as invited once a score of theirs is known.
/// </summary>
public class FacebookManager
{
	public List<FacebookFriend> FriendsList = new List<FacebookFriend>();

	private bool _leaderboardReady;

	public FacebookManager()
	{
		FB.Init();
		SceneManager.sceneLoaded += OnSceneLoaded;
		EventManager.OnSceneLoadEvent += OnSceneLoad;
	}

	/// <summary>
	/// The friends' scores on the level the match-3 scene plays, for its leaderboard.
	/// </summary>
	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (IsLoggedIn() && scene.name == UIConsts.SCENE_NAMES[(int)UIConsts.SCENE_ID.MATCH3])
			LeaderboardManager.getLeaderboardPositionByGroup(Singleton<GameManager>.Instance.Player.CurrentLevelNumber);
	}

	/// <summary>
	/// Leaving a won level, once its results have counted every bonus: its best score goes online.
	/// </summary>
	private void OnSceneLoad(EventData e)
	{
		GameManager manager = Singleton<GameManager>.Instance;
		UserData player = manager.Player;
		if (IsLoggedIn() && player.LastLevelWinTrigger && manager.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3)
			LeaderboardManager.CommitUserScore(player.CurrentLevelNumber, player.LevelsStates[player.CurrentLevelNumber].MaxPoints);
	}

	public bool IsLoggedIn()
	{
		return FB.IsLoggedIn;
	}

	public void Login()
	{
		FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, OnLogin);
	}

	public void Logout()
	{
		FB.LogOut();
		FriendsList.Clear();
	}

	/// <summary>
	/// Reports "OK" or "Fail" through OnFacebookLoginClosed; a sign-in also connects the
	/// leaderboards (once a run) and reads the friends.
	/// </summary>
	private void OnLogin(ILoginResult result)
	{
		EventData e = new EventData("OnFacebookLoginClosed");
		if (result.Error != null || result.Cancelled || !FB.IsLoggedIn)
		{
			e.Data["Result"] = "Fail";
			Singleton<GameManager>.Instance.EventManager.CallOnFacebookLoginClosed(e);
			return;
		}
		if (!_leaderboardReady)
		{
			_leaderboardReady = true;
			LeaderboardManager.init(result.AccessToken.UserId, result.AccessToken.TokenString);
		}
		FB.API("me/friends", HttpMethod.GET, OnFriends);
		e.Data["Result"] = "OK";
		Singleton<GameManager>.Instance.EventManager.CallOnFacebookLoginClosed(e);
	}

	private void OnFriends(IGraphResult result)
	{
		if (result.Error != null)
			return;
		FriendsList.Clear();
		foreach (object item in (List<object>)result.ResultDictionary["data"])
		{
			Dictionary<string, object> friend = (Dictionary<string, object>)item;
			FriendsList.Add(new FacebookFriend((string)friend["id"], (string)friend["name"], false, 0f));
		}
	}

	public IList<string> GetFriendsFBIDsList()
	{
		List<string> ids = new List<string>();
		foreach (FacebookFriend friend in FriendsList)
			ids.Add(friend.id);
		return ids;
	}

	/// <summary>
	/// Scores from a leaderboard, whose user names are the players' Facebook ids.
	/// </summary>
	public void SetFriendsScoresApp42(IList<Game.Score> scores)
	{
		foreach (Game.Score score in scores)
			SetFriendScore(score.GetUserName(), (float)score.GetValue());
	}

	public void SetFriendsScores(List<FacebookFriend> scores)
	{
		foreach (FacebookFriend score in scores)
			SetFriendScore(score.name, score.currentScore);
	}

	private void SetFriendScore(string id, float value)
	{
		foreach (FacebookFriend friend in FriendsList)
		{
			if (friend.id == id)
			{
				friend.currentScore = value;
				friend.isInvited = true;
			}
		}
	}

	public void SendInviteForFriend(string id)
	{
		FB.AppRequest("Come and play " + Consts.PROJECT_NAME + " with me!", new List<string> { id }, null, null, null, "", Consts.PROJECT_NAME);
	}

	public void AskForLivesFromFriendsRequest(List<string> ids)
	{
		FB.AppRequest("Please send me a life!", OGActionType.ASKFOR, "life", ids, "", Consts.PROJECT_NAME);
	}
}
