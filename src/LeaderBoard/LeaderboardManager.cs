/*
 * Wraps the App42 game and scoreboard services for per-level leaderboards, keeping shared state in
 * static fields of LeaderboardManager. init must run first: it stores the user ID and access
 * token, builds both services and subscribes OnLeaderboardEvent to EventManager. Each request
 * names its board "level"+level and passes a callback object. Each callback class here turns the
 * result or exception into an EventData, puts the payload under "data" and raises it through
 * GameManager.Instance.EventManager. OnLeaderboardEvent then sorts payloads by runtime type: score
 * data goes to the Facebook component, and errors trigger recovery followed by a refresh of the
 * friends' ranking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;

namespace LeaderBoard
{
	public class SaveUserScore_CB : App42CallBack
	{
		public void OnException(System.Exception e)
		{
			Debug.Log("saveUserScore"+e.Message);
			var exception = (App42Exception)e;
			// App error 1500 resubmits the stored level and score up to five times. When the count
			// reaches 5, it is reset to 0 and no retry is made, so a later failure sequence starts
			// counting afresh.
			if (exception.GetAppErrorCode() == 1500) {
				if(LeaderboardManager.countError1500 < 5)
				{
					LeaderboardManager.CommitUserScore(LeaderboardManager.currentLevel, LeaderboardManager.currentScore);
					LeaderboardManager.countError1500++;
				}
				else
					LeaderboardManager.countError1500 = 0;
			}
				
			// App error 3002 creates the game for the current level, so a later commit has a board
			// to write to.
			if (exception.GetAppErrorCode() == 3002) {
				Debug.Log("-=LD_ERROR Create Game: SaveUserScore_CB if (exception.GetAppErrorCode() == 3002)");
				LeaderboardManager.createGame(LeaderboardManager.currentLevel);

			}
			// This error event is raised after the retries above as well. OnLeaderboardEvent may
			// then add its own 404 recovery on top of them.
			EventData eventData = new EventData(LeaderboardManager.APP42_ERROR);
			eventData.Data = new Dictionary<string, object>();
			eventData.Data.Add("data", exception);
			GameManager.Instance.EventManager.CallOnLeaderboardEvent(eventData);
		}

		public void OnSuccess(object response)
		{
			Debug.Log("saveUserScore callback OK.");
			EventData eventData = new EventData(LeaderboardManager.APP42_EVENT_SAVE_USER_SCORE);
			eventData.Data = new Dictionary<string, object>();
			eventData.Data.Add("data", response);
			GameManager.Instance.EventManager.CallOnLeaderboardEvent(eventData);
		}
	}
	public class EditScoreValueByID_CB : App42CallBack
	{
		public void OnException(System.Exception e)
		{
			var exception = (App42Exception)e;
			EventData eventData = new EventData(LeaderboardManager.APP42_ERROR);
			eventData.Data = new Dictionary<string, object>();
			eventData.Data.Add("data", exception);
			GameManager.Instance.EventManager.CallOnLeaderboardEvent(eventData);
		}

		public void OnSuccess(object response)
		{

			Game game = (Game)response;
			// Only logs each returned entry. The whole response is forwarded unchanged.
			for (int i = 0; i < game.GetScoreList().Count; i++)
			{
				Debug.Log("username is :  " + game.GetScoreList()[i].GetUserName());
				Debug.Log("value is : " + game.GetScoreList()[i].GetValue());
				Debug.Log("scoreId is :  " + game.GetScoreList()[i].GetScoreId());
			}
			EventData eventData = new EventData(LeaderboardManager.APP42_EDITSCORE_VALUE_BY_ID);
			eventData.Data = new Dictionary<string, object>();
			eventData.Data.Add("data", response);
			GameManager.Instance.EventManager.CallOnLeaderboardEvent(eventData);
		}
	}
	public class GetLeaderboard_CB : App42CallBack
	{
		public void OnException(System.Exception e)
		{
			var exception = (App42Exception)e;
			EventData eventData = new EventData(LeaderboardManager.APP42_ERROR);
			eventData.Data = new Dictionary<string, object>();
			eventData.Data.Add("data", exception);
			GameManager.Instance.EventManager.CallOnLeaderboardEvent(eventData);
		}

		public void OnSuccess(object response)
		{
			EventData eventData = new EventData(LeaderboardManager.APP42_EVENT_GET_LEADERBOARD);
			eventData.Data = new Dictionary<string, object>();
			eventData.Data.Add("data", response);
			GameManager.Instance.EventManager.CallOnLeaderboardEvent(eventData);
		}
	}
	
	public class GetLeaderboardPositionByGroup_CB : App42CallBack
	{
		
		public void OnException(System.Exception e)
		{
			var exception = (App42Exception)e;
			EventData eventData = new EventData(LeaderboardManager.APP42_ERROR);
			eventData.Data = new Dictionary<string, object>();
			eventData.Data.Add("data", exception);
			// The "byGroup" marker stops OnLeaderboardEvent from answering a failed friends'
			// ranking request with another friends' ranking request.
			eventData.Data.Add("byGroup", true);
			GameManager.Instance.EventManager.CallOnLeaderboardEvent(eventData);
		}

		public void OnSuccess(object response)
		{
			Game game = (Game)response;
			List<UserRangObject> listUserRang = new List<UserRangObject>();
			for (int i = 0; i < game.GetScoreList().Count; i++)
			{
				UserRangObject urObj = new UserRangObject();
				urObj.gameName = game.GetName();
				urObj.userName = game.GetScoreList()[i].GetUserName();
				// Rank comes from position in the returned list, so the first entry gets rank 1.
				urObj.rank = i+1;
				urObj.value = game.GetScoreList()[i].GetValue();
				urObj.scoreId = game.GetScoreList()[i].GetScoreId();
				listUserRang.Add(urObj);
			}
			EventData eventData = new EventData(LeaderboardManager.APP42_EVENT_GET_LEADERBOARD_POSITION_BY_GROUP);
			eventData.Data = new Dictionary<string, object>();
			eventData.Data.Add("data", listUserRang);
			GameManager.Instance.EventManager.CallOnLeaderboardEvent(eventData);
		}
	}
	public class LeaderboardManager {
		/// <summary>
		/// Event Key:
		/// - app42 event faceboock connect
		/// - app42 event create game
		/// - app42 event save user score
		/// - app42 event get leaderboard position
		/// - app42 event get leaderboard position by group
		/// - app42 event get leaderboard
		/// </summary>
		public const string APP42_EVENT_FACEBOOCK_CONNECT = "app42 event faceboock connect";
		public const string APP42_EVENT_CREATE_GAME = "app42 event create game";
		public const string APP42_EVENT_SAVE_USER_SCORE = "app42 event save user score";
		public const string APP42_EVENT_GET_LEADERBOARD_POSITION = "app42 event get leaderboard position";
		public const string APP42_EVENT_GET_LEADERBOARD_POSITION_BY_GROUP = "app42 event get leaderboard position by group";
		public const string APP42_EVENT_GET_LEADERBOARD = "app42 event get leaderboard";
		
		public const string APP42_GET_SCORES_BY_USER     = "app42 get scores by user";
		public const string APP42_EDITSCORE_VALUE_BY_ID  = "app42 editscore value by id";
	
		public const string APP42_ERROR                  = "app42 error";
		/// <summary>
		/// gameService and scoreBoardService stay unset until init runs, so every request method
		/// depends on init having been called first.
		/// </summary>
		public static GameService gameService;

		static public string userID;
		static public string accessToken;

		public static int countError0;
		public static int countError1500;
		/// <summary>
		/// currentLevel and currentScore are overwritten by the request methods and read back by
		/// the error callbacks and recovery steps.
		/// </summary>
		public static int currentLevel;
		public static int currentScore;
		
		static private EventController.MethodContainer Delegate;

		/// <summary>
		/// Resets the level to 1 and the score to 0, then builds both services and subscribes to
		/// leaderboard events.
		/// </summary>
		static public void init(string userID,string accessToken){
			LeaderboardManager.userID = userID;
			LeaderboardManager.accessToken = accessToken;
			currentLevel = 1;
			currentScore = 0;

			/////////////////////API Key
			App42API.Initialize("YOUR_APP42_API_KEY", "YOUR_APP42_SECRET_KEY");
			gameService = App42API.BuildGameService();
			scoreBoardService = App42API.BuildScoreBoardService();
			
			EventManager.OnLeaderboardEvent += OnLeaderboardEvent;


		}
		
		static void OnLeaderboardEvent(EventData e)
		{
			// Dispatch uses the runtime type name of the payload, so these strings must match the
			// Game and List<UserRangObject> type names exactly.
			string type = e.Data["data"].GetType ().ToString ();

			if (type != "com.shephertz.app42.paas.sdk.csharp.game.Game"
				&& type != "System.Collections.Generic.List`1[LeaderBoard.UserRangObject]") {

				// Any payload that is not a Game or a UserRangObject list is treated as an
				// App42Exception.
				App42Exception err = e.Data["data"] as App42Exception;
				int httpCode = err.GetHttpErrorCode();

				if (httpCode == 404) {
					// A 404 with app error 3016 commits a zero score for the current level. Any
					// other 404 creates the level's game instead.
					if (err.GetAppErrorCode() == 3016) {
						CommitUserScore (currentLevel, 0);
					} 
					else {
						createGame (currentLevel);
					}
				}
				// Every error, except one from the friends' ranking request itself, ends with a
				// refresh of the friends' ranking for the current level.
				if (!e.Data.ContainsKey("byGroup"))
					getLeaderboardPositionByGroup( currentLevel);

			} else {
				switch (type) 
				{
				case "com.shephertz.app42.paas.sdk.csharp.game.Game":
					 Game game = (Game)e.Data["data"];
					 // Passes the raw score list of a Game payload to the Facebook component.
					 GameManager.Instance.Facebook.SetFriendsScoresApp42(game.scoreList);
					 break;
				case "System.Collections.Generic.List`1[LeaderBoard.UserRangObject]":
					List<UserRangObject> urangList = (List<UserRangObject>)e.Data["data"];
						 List<FacebookFriend> ff = new List<FacebookFriend> ();
					for(int i=0; i< urangList.Count; i++)
						{
							// Each ranked entry becomes a FacebookFriend with an empty first
							// field, the user name and the score as a float.
							ff.Add (new FacebookFriend (string.Empty, urangList [i].userName, true, (float)urangList [i].value));
						}
					GameManager.Instance.Facebook.SetFriendsScores (ff);
					 break;
				}
				
	
			}
				
		}

		/// <summary>
		/// Does not save directly. It records the level and score, which the 1500 retry reads back,
		/// and then starts a lookup of the user's scores for that level.
		/// </summary>
		static public void CommitUserScore(int level, int score) {
			currentLevel = level;
			currentScore = score;
			getScoresByUser (currentLevel);
		}
	
		static public void getLeaderboard(int level, int limit=5)
		{
			GetLeaderboard_CB ss = new GetLeaderboard_CB();
		
			currentLevel = level;
			// The board name is built the same way in every request, so level 3 always maps to
			// "level3".
			string gameName          = "level"+level;
			// Fetches the top rankers among the user's Facebook connections, using the stored
			// access token. The limit defaults to 5.
			scoreBoardService.GetTopNRankersFromFacebook(gameName, accessToken, limit, ss);
		}
		static public void createGame(int level)
		{
			CreateGame_CB cc = new CreateGame_CB();
			string gameName          = "level"+level;
			// The description is the board name plus a suffix, for example "level3_description".
			gameService.CreateGame(gameName,gameName+"_description",cc);
		}
		static public void getScoresByUser(int level)
		{
			string gameName = "level"+level;
			GetScoresByUser_CB ss = new GetScoresByUser_CB();
			scoreBoardService.GetScoresByUser(gameName, userID, ss);
		}

		/// <summary>
		/// The parameter shadows the static currentLevel, so this call leaves the stored level
		/// unchanged.
		/// </summary>
		static public void saveUserScore(int currentLevel,int score)
		{
			SaveUserScore_CB ss = new SaveUserScore_CB();
			string gameName = "level"+currentLevel;
			scoreBoardService.SaveUserScore(gameName,userID,score,ss);
		} 
		static public void EditScoreValueByID(string scoreId, int score)
		{
			EditScoreValueByID_CB ss = new EditScoreValueByID_CB();
			scoreBoardService.EditScoreValueById(scoreId,score,ss);
		}

		static public void getLeaderboardPositionByGroup(int level)
		{
			Debug.Log("-=LD_ERROR: getLeaderboardPositionByGroup level=" + level);
			currentLevel = level;
			string gameName = "level"+level;
			GetLeaderboardPositionByGroup_CB ss = new GetLeaderboardPositionByGroup_CB();
			Debug.Log("-=LD_ERROR: scoreBoardService.GetTopNRankersByGroup gameName=" + gameName + " userID=" + userID  );
			IList<string> friendsIds = GameManager.Instance.Facebook.GetFriendsFBIDsList ();
			// Adds the player's own ID to the friends' IDs so the player is ranked among them.
			friendsIds.Add(userID);
			scoreBoardService.GetTopNRankersByGroup(gameName, friendsIds, ss);

		}
		public static ScoreBoardService scoreBoardService = null;
	}
}
