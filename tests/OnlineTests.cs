/*
 * Drives the online features through real UI forms. The constructor writes a two-friend list for
 * the Facebook layer to read, creates two profiles with the second one current, opens the main
 * menu and gives the current level a 3000-point score table. Helpers open forms by raising the
 * open-form event, click children by path, and read leaderboard rows as name, place and points.
 * Tests share static state (FB.SentRequests, EventManager events, environment variables), so each
 * test clears or unsubscribes what it touches, and Dispose logs out and unsets the variables. The
 * statistics tests run a one-shot TCP server and route the game's HTTP post to it as a proxy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using com.shephertz.app42.paas.sdk.csharp.game;
using Facebook.Unity;
using Facebook.Unity.Example;
using LeaderBoard;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The online parts through the game's classes, on the stand-ins: the level leaderboard (local profiles, bots,
/// Facebook friends, App42 scores), Facebook login, invites and asks for lives, and the statistics post, which
/// reaches a loopback server only through http_proxy.
/// </summary>
public class OnlineTests : GameTest
{
	public OnlineTests()
	{
		Directory.CreateDirectory(Dir);
		// Two friends, ids 1001 and 1002, in this order; the leaderboard and friend-selection
		// tests expect exactly these two.
		File.WriteAllText(Path.Combine(Dir, "friends.json"), "[{\"id\":\"1001\",\"name\":\"Nell\"},{\"id\":\"1002\",\"name\":\"Otto\"}]");
		// Set before Boot() so the login made in later tests reads this file; Dispose clears the
		// variable again.
		Environment.SetEnvironmentVariable("FB_STUB_FRIENDS", Path.Combine(Dir, "friends.json"));
		// The sent-request list is static and outlives a test, so it is emptied here for
		// Assert.Single to see only this test's requests.
		FB.SentRequests.Clear();
		Boot();
		// A fresh settings object with two added profiles; ChangeUser makes the second one
		// current, so the first starts with no score on any level.
		Manager.Settings = new PlayerSettings();
		Manager.Settings.AddUser("Bob");
		Manager.Settings.AddUser("Ann");
		Manager.Settings.ChangeUser("Ann");
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
		// Lets the scene transition finish before any form is looked up.
		Run(2f);
		// A 3000-point table sets the scale that the leaderboard's bots are built from.
		Manager.Player.MatchBoardData = new MatchLevelData { Scores = new ScoresData(3000) };
	}

	public override void Dispose()
	{
		// Logging out keeps a login from carrying into the next test, since the Facebook manager
		// is reached through the shared Manager.
		Manager.Facebook.Logout();
		Environment.SetEnvironmentVariable("FB_STUB_FRIENDS", null);
		// Unsetting http_proxy stops later HTTP traffic from going to a listener port that is
		// already closed.
		Environment.SetEnvironmentVariable("http_proxy", null);
		base.Dispose();
	}

	static GameObject Open(UIConsts.FORM_ID form, params object[] data)
	{
		EventData e = new EventData("OnOpenFormNeededEvent");
		e.Data["form"] = form;
		// Extra arguments are key/value pairs: even indexes must be string keys and each must have
		// a following value, or the cast or data[i + 1] throws. For example ("type", AskForLives)
		// sets e.Data["type"].
		for (int i = 0; i < data.Length; i += 2) e.Data[(string)data[i]] = data[i + 1];
		Manager.EventManager.CallOnOpenFormNeededEvent(e);
		// One second of frames lets the form finish opening before it is fetched.
		Run(1f);
		return Manager.GameFlow.GetFormFromID(form);
	}

	static void Click(GameObject form, string path)
	{
		// The assertion fails the test when PointerInput reports that the click did not land on
		// the object.
		Assert.True(PointerInput.Click(form.transform.Find(path).gameObject));
		Run(1f);
	}

	static string[] Row(GameObject leaderboard, int i)
	{
		// Rows are children named Item_0, Item_1 and so on; a missing row leaves item null, and
		// the lookup below then throws.
		Transform item = leaderboard.transform.Find("LeaderBoardList/Item_" + i);
		// Columns come back as name, place and points, in the order the tests' expected arrays
		// use.
		return new[] { "NameText", "PlaceText", "PointsText" }.Select(t => item.Find(t).GetComponent<Text>().text).ToArray();
	}

	static void LogIn()
	{
		// Opens the connect window and presses its Facebook button; every Facebook test starts
		// with this.
		Click(Open(UIConsts.FORM_ID.CONNECTFACEBOOK_WINDOW), "PlayFacebook");
	}

	[Fact]
	public void AfterALevelItsScoreIsSavedAndTheLeaderboardRanksItAmongBotsAndProfiles()
	{
		// The statistic window does this after a level: the best score of the level is kept.
		Manager.Player.MatchBoardData.Scores.StarPoints = 2500;
		GameObject leaderboard = Open(UIConsts.FORM_ID.LEADERBOARD);
		// Called directly with the level's points, as the game does after a level; it stores the
		// best score and also rebuilds the rows.
		leaderboard.GetComponentInChildren<LeaderBoardList>().UpdateUserLeaderBoard(2500);
		Assert.Equal(2500, Manager.Player.LevelsStates[1].MaxPoints);
		// Item_2 shows place 3: with the bots described below, 2500 sits behind 3390 and 2910 and
		// ahead of 2490.
		Assert.Equal(new[] { "Ann", "3", "2500" }, Row(leaderboard, 2));

		// Switching to the first profile on the same level with the same 3000-point table, then
		// hiding and reopening the board, makes it rebuild from that profile's data.
		Manager.Settings.ChangeUser("Bob");
		Manager.Player.CurrentLevelNumber = 1;
		Manager.Player.MatchBoardData = new MatchLevelData { Scores = new ScoresData(3000) };
		leaderboard.GetComponent<LeaderboardUIController>().Hide();
		leaderboard = Open(UIConsts.FORM_ID.LEADERBOARD);

		// Bots at 113, 97, 83, 66 and 49 % of 3000; Ann's 2500 is third, Bob with no score last.
		Assert.Equal(new[] { "Ann", "3", "2500" }, Row(leaderboard, 2));
		// The first profile has no score on the level, so it shows 0 points and the last place.
		Assert.Equal(new[] { "Bob", "7", "0" }, Row(leaderboard, 5));
	}

	[Fact]
	public void LoggingInWithFacebookListsTheFriendsAndTheirInviteButtonSendsAnInvite()
	{
		List<string> results = new List<string>();
		// Collects each Result the login window reports when it closes.
		EventController.MethodContainer onClosed = e => results.Add((string)e.Data["Result"]);
		EventManager.OnMainLoginTypeWindowClosed += onClosed;
		// The handler is removed in finally because EventManager's events are static and would
		// otherwise keep it for later tests.
		try { LogIn(); }
		finally { EventManager.OnMainLoginTypeWindowClosed -= onClosed; }
		// A single "FB" result means the window reported one Facebook login.
		Assert.Equal(new[] { "FB" }, results);
		Assert.False(Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.CONNECTFACEBOOK_WINDOW).activeSelf);

		GameObject leaderboard = Open(UIConsts.FORM_ID.LEADERBOARD);
		// Reads the first six rows; friends without a score carry "Invite" in the points column.
		string[][] rows = Enumerable.Range(0, 6).Select(i => Row(leaderboard, i)).ToArray();
		Assert.Contains(new[] { "Nell", "5", "Invite" }, rows);
		Assert.Contains(new[] { "Otto", "6", "Invite" }, rows);

		// The invite button of Item_4 sends to id 1001; a request with no action type is an invite
		// rather than an ask.
		Click(leaderboard, "LeaderBoardList/Item_4/InviteButton");
		SentAppRequest invite = Assert.Single(FB.SentRequests);
		Assert.Equal(new[] { "1001" }, invite.To);
		Assert.Null(invite.ActionType);
	}

	[Fact]
	public void AskingForLivesGoesToTheFriendsLeftChecked()
	{
		LogIn();
		// The "type" pair goes into the open event's data and selects the ask-for-lives layout.
		GameObject window = Open(UIConsts.FORM_ID.SELECTFRIENDS_WINDOW, "type", SelectFriendsUIController.WindowType.AskForLives);
		Transform grid = window.transform.Find("SelectFriendsDialog/AllScrollView/Grid");
		// Grid children follow the order of the friend file.
		Assert.Equal(new[] { "Nell", "Otto" }, grid.Cast<Transform>().Select(t => t.Find("Name").GetComponent<Text>().text));

		// Friends start checked, so this click unchecks the first one and leaves only the second
		// to receive the ask.
		Click(grid.GetChild(0).gameObject, "CheckBox_Mode");
		Click(window, "SelectFriendsDialog/ButtonSendAll");

		SentAppRequest ask = Assert.Single(FB.SentRequests);
		Assert.Equal(OGActionType.ASKFOR, ask.ActionType);
		Assert.Equal(new[] { "Otto" }, ask.To);
		// Sending the asks also closes the window.
		Assert.False(window.activeSelf);
	}

	[Fact]
	public void WithFacebookAWonLevelsBestScoreIsKeptOnlineAndRankedWithTheFriends()
	{
		LogIn();
		// Creates the App42 game for level 1 and gives friend 1002 a score of 100000 there, so the
		// friend ranks ahead of the player below.
		new GameService().CreateGame("level1", "", null);
		new ScoreBoardService().SaveUserScore("level1", "1002", 100000, null);
		Manager.Player.IntroOutroState = EIntroOutroState.IntroShowed;
		Manager.Player.Tutorials = false;
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
		// Entering the level loads the friends' online scores; six seconds covers that load, which
		// the next line checks.
		Run(6f);
		Assert.Equal(100000f, Manager.Facebook.FriendsList.Single(f => f.id == "1002").currentScore);

		List<UserRangObject> ranks = null;
		// Keeps the last event whose data is a rank list; events with other data leave ranks
		// unchanged.
		EventController.MethodContainer onLeaderboard = e => ranks = e.Data["data"] as List<UserRangObject> ?? ranks;
		EventManager.OnLeaderboardEvent += onLeaderboard;
		try
		{
			// Ends the level as won with everything cleared, which brings up the statistic window;
			// ten seconds lets it and the score upload finish.
			UnityEngine.Object.FindObjectOfType<MatchManager>().GetBoard().FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
			Run(10f);
			Click(Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.STATISTIC_WINDOW), "StatisticWindowOkButton");
		}
		finally { EventManager.OnLeaderboardEvent -= onLeaderboard; }

		int best = Manager.Player.LevelsStates[1].MaxPoints;
		Assert.True(best > 0);
		// Each rank reads user:rank:value; the friend's 100000 is first and the local player's
		// best is second, so best must stay below 100000.
		Assert.Equal(new[] { "1002:1:100000", "local-user:2:" + best }, ranks.Select(r => r.userName + ":" + r.rank + ":" + r.value));
	}

	/// <summary>A loopback HTTP server answering one request with 200 "OK"; returns the request as received.</summary>
	static Task<string> ServeOnce(TcpListener listener)
	{
		return Task.Run(() =>
		{
			// Accepts one connection and reads the whole request before sending the reply.
			using (TcpClient client = listener.AcceptTcpClient())
			using (NetworkStream stream = client.GetStream())
			{
				MemoryStream received = new MemoryStream();
				byte[] buffer = new byte[65536];
				string text = "";
				// end is the index of the blank line that ends the headers; length is the body
				// size from Content-Length, and stays 0 until that header is seen.
				int end, length = 0;
				// Reads until the headers are complete and the bytes received reach header end + 4
				// (the blank line) + body length. For example, headers ending at 200 with
				// Content-Length: 50 need 254 bytes.
				while ((end = text.IndexOf("\r\n\r\n")) < 0 || received.Length < end + 4 + length)
				{
					received.Write(buffer, 0, stream.Read(buffer, 0, buffer.Length));
					// Latin1 maps each byte to one char, so string indexes equal byte offsets in
					// the received data.
					text = Encoding.Latin1.GetString(received.ToArray());
					string header = text.Split("\r\n").FirstOrDefault(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase));
					// Substring(15) skips the "Content-Length:" prefix, which is 15 characters
					// long.
					if (header != null) length = int.Parse(header.Substring(15).Trim());
				}
				// A fixed 200 reply with a 2-byte body; Connection: close tells the client not to
				// reuse the socket.
				byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nOK");
				stream.Write(reply, 0, reply.Length);
				return text;
			}
		});
	}

	/// <summary>The no-moves window's "Send statistics" button pressed; returns the button's text once the post ends.</summary>
	static string SendStatistics(int proxyPort)
	{
		// Routes the game's HTTP client through the loopback listener as its proxy.
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + proxyPort);
		// The window is instantiated under the UI canvas directly rather than opened through
		// GameFlow.
		GameObject window = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/nomove_window"), GameObject.Find("UICanvas").transform);
		window.GetComponent<NoMoveWindowUIController>().Dynamic = true;
		// A short run lets the window set its button text before the text is checked.
		Run(0.1f);
		Text text = window.transform.Find("StatisticWindowSendServerButton/Text").GetComponent<Text>();
		Assert.Equal("Send statistics", text.text);
		Click(window, "StatisticWindowSendServerButton");
		Stopwatch clock = Stopwatch.StartNew();
		// The post completes outside frame time, so this loop advances frames and sleeps real time
		// until the button text changes or 20 seconds pass. On a timeout the unchanged text is
		// returned, and the caller's assertion fails.
		while (text.text == "Send statistics" && clock.Elapsed.TotalSeconds < 20)
		{
			Player.Frame(1 / 30f);
			System.Threading.Thread.Sleep(10);
		}
		return text.text;
	}

	[Fact]
	public void TheStatisticsPostReachesTheServerThroughTheProxyAndReportsSuccess()
	{
		// Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		try
		{
			// The server starts before the post, so the connection finds an accept already
			// waiting.
			Task<string> request = ServeOnce(listener);
			Assert.Equal("Statistics sent.", SendStatistics(((IPEndPoint)listener.LocalEndpoint).Port));
			// Result blocks until the server has read the whole request.
			string received = request.Result;
			// Through a proxy, the request line carries the full target address rather than just a
			// path.
			Assert.StartsWith("POST http://stats.example/zgstat/poststat.php? ", received);
			// The multipart field iswin has the value -1, which follows the blank line after its
			// part headers.
			Assert.Contains("name=iswin\r\n\r\n-1", received);
			Assert.Contains("name=filedata", received);
		}
		finally { listener.Stop(); }
	}

	[Fact]
	public void TheStatisticsPostWithNoServerReportsFailure()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		// Starting and stopping a listener yields a port that was free and now has nothing
		// listening, so the post's connection is refused.
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();

		Assert.Equal("Statistics could not be sent.", SendStatistics(port));
	}

	[Fact]
	public void TheFacebookExampleScenesRunTheirMenus()
	{
		// A scene from the SDK's examples, loaded directly; the short run lets its menu start.
		SceneManager.LoadScene("AppLinks");
		Run(0.1f);
		MenuBase menu = UnityEngine.Object.FindObjectOfType<MenuBase>();
		menu.Press("Get App Link");
		// The press is handled when the menu draws its GUI, and after that Status holds the
		// result.
		menu.DrawGui();
		Assert.Equal("Success - Check log for details", menu.Status);
	}
}
