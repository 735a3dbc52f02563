/*
 * Exercises the options window and the screens it leads to, each test starting from a freshly
 * booted profile named k with quitting disabled. Helpers move between the main menu and a level
 * scene and wait out transitions in frame time. Options() opens the window from whichever scene is
 * current, so a test's first scene decides which buttons the window shows. Input is simulated by
 * clicking named children, by setting toggles and scrollbars directly, or by pressing keys across
 * two frames. Assertions read the profile through Manager.Player and read the UI state back from
 * the forms.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The options window and what it reaches, through the game's own code in the host's scenes: volumes,
/// display and game preferences kept in the profile, the custom cursor and its trophy, credits, more games, help,
/// the exit window, cheats, the castle's weather and the time bomb's check.
/// </summary>
public class OptionsTests : GameTest
{
	public OptionsTests()
	{
		Boot();
		NewProfile("k");
		// With quitting disallowed, Application.Quit opens the exit window instead of ending the
		// run; the exit test depends on this.
		Manager.allowQuit = false;
	}

	static void Click(GameObject form, string path)
	{
		// The result of the click is not checked; a missing path still throws when .gameObject is
		// read.
		PointerInput.Click(form.transform.Find(path).gameObject);
		Run(1f);
	}

	static void Key(KeyCode key)
	{
		// The key is held for one frame and released on the next, so code that checks key-down and
		// key-up each sees its edge.
		Input.SetKey(key, true);
		Player.Frame(1 / 30f);
		Input.SetKey(key, false);
		Player.Frame(1 / 30f);
	}

	static GameObject Form(UIConsts.FORM_ID id)
	{
		return Manager.GameFlow.GetFormFromID(id);
	}

	static void MainMenu()
	{
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
		// Three seconds let the menu scene load and its forms open.
		Run(3f);
	}

	static MatchBoard Level(int level)
	{
		Manager.Player.CurrentLevelNumber = level;
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
		Run(4f);
		// The board comes from the object tagged MatchManager; the four-second run before it lets
		// the scene finish building.
		return GameObject.FindWithTag("MatchManager").GetComponent<MatchManager>().GetBoard();
	}

	/// <summary>The options window, opened from the main menu or from a level's HUD.</summary>
	static Transform Options()
	{
		// Inside a level the HUD's menu button opens the options; elsewhere the main menu's
		// options button does.
		if (Manager.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3)
			Click(Form(UIConsts.FORM_ID.MATCH3_MAIN_MENU), "ButtonMenu");
		else
			Click(Form(UIConsts.FORM_ID.MAIN_MENU), "ButtonOptions");
		Assert.Equal(UIConsts.FORM_ID.OPTIONS_WINDOW, GameFlow.CurrentActiveWindowId);
		return Form(UIConsts.FORM_ID.OPTIONS_WINDOW).transform.Find("OptionsWindow");
	}

	[Fact]
	public void VolumesGoToTheProfileAndTheMusicAndSoundsPlayAtThem()
	{
		MainMenu();
		Transform options = Options();
		// Setting a scrollbar value raises its change event, which writes the volume to the
		// profile without any click.
		options.Find("Scrollbar_Music").GetComponent<Scrollbar>().value = 0.8f;
		options.Find("Scrollbar_Sound").GetComponent<Scrollbar>().value = 0.2f;
		options.Find("Scrollbar_Voice").GetComponent<Scrollbar>().value = 0.1f;

		Assert.Equal(0.8f, Manager.Player.MusicVolume);
		Assert.Equal(0.2f, Manager.Player.SoundVolume);
		Assert.Equal(0.1f, Manager.Player.VoiceVolume);
		AudioSource[] sources = GameObject.Find("MusicManager").GetComponents<AudioSource>();
		// The first AudioSource on MusicManager plays the music.
		Assert.Equal(0.8f, sources[0].volume);
		MusicManager.StopAllSounds();
		MusicManager.playSound("menu_slide_in");
		// The sound may start on a source added after the first read, so both arrays are searched
		// for a playing source other than the music one.
		Assert.Equal(0.2f, sources.Concat(GameObject.Find("MusicManager").GetComponents<AudioSource>()).First(s => s.isPlaying && s != sources[0]).volume);
	}

	[Fact]
	public void FullScreenFollowsTheToggleAndTheWindowAndIsSetAgainAtTheNextStart()
	{
		Screen.fullScreen = true;
		MainMenu();
		Transform options = Options();
		Toggle fullscreen = options.Find("Checkbox_Fullscreen").GetComponent<Toggle>();
		// One click turns fullscreen off in the window, the toggle and the profile together.
		Click(options.gameObject, "Checkbox_Fullscreen");
		Assert.False(Screen.fullScreen);
		Assert.False(fullscreen.isOn);
		Assert.False(Manager.Player.Fullscreen);

		// Changing the window from outside and then running frames makes the toggle and the
		// profile follow it.
		Screen.fullScreen = true;
		Run(0.5f);
		Assert.True(fullscreen.isOn);
		Assert.True(Manager.Player.Fullscreen);

		// The toggle is set off and the profile saved, then the window is forced fullscreen;
		// loading the settings afresh applies the saved off value to the screen.
		fullscreen.isOn = false;
		Manager.Settings.Save(true);
		Screen.fullScreen = true;
		Manager.Settings = new PlayerSettings();
		Assert.False(Screen.fullScreen);
	}

	[Fact]
	public void TutorialsAnimationsAndPuzzleTogglesSetTheProfileAndAnimationsTellTheLevel()
	{
		Level(1);
		bool? shown = null;
		// Records the last showing flag sent to the level.
		EventController.MethodContainer listener = e => shown = (bool)e.Data["s"];
		EventManager.OnUpdateAnimationsShowing += listener;
		try
		{
			Transform options = Options();
			Click(options.gameObject, "Checkbox_Tutorials");
			Click(options.gameObject, "Checkbox_Animations");
			Click(options.gameObject, "Checkbox_SkipMinigames");
		}
		finally
		{
			// Removed in finally because the event is static and would keep the handler for later
			// tests.
			EventManager.OnUpdateAnimationsShowing -= listener;
		}

		// Each click flips one toggle, leaving tutorials on, animations off and minigame skipping
		// on.
		Assert.True(Manager.Player.Tutorials);
		Assert.False(Manager.Player.ShowAnimations);
		// Assert.Equal with false also fails when shown is still null, that is, when no event was
		// sent.
		Assert.Equal(false, shown);
		Assert.True(Manager.Player.SkipMinigames);
	}

	[Fact]
	public void ChangingTheModeInTheMainMenuDropsTheSavedLevelOnClose()
	{
		// A saved level is set up before the menu opens, so closing the window has something to
		// drop.
		Manager.Player.SavedLevel = 1;
		Manager.Player.SavedLevelData = new SavedLevelData();
		MainMenu();
		Transform options = Options();
		Click(options.gameObject, "ModeButton");
		Assert.True(Manager.Player.RelaxedMode);
		Assert.True(options.Find("Checkbox_RelaxedMode").GetComponent<Toggle>().isOn);
		// The mode change takes effect on closing: the saved level index becomes -1 and its data
		// becomes null.
		Click(options.gameObject, "ButtonClose");

		Assert.Equal(-1, Manager.Player.SavedLevel);
		Assert.Null(Manager.Player.SavedLevelData);
	}

	[Fact]
	public void QuitInALevelAsksThenSavesTheLevelAndGoesToTheMainMenu()
	{
		Level(1);
		Transform options = Options();
		// The restart button is shown when the window is opened from a level.
		Assert.True(HelperFunctions.GetChildGameObject(options.gameObject, "ButtonRestart").activeSelf);
		Click(options.gameObject, "ButtonQuit");
		// The confirm window must show the localized quit question.
		Assert.Contains(Form(UIConsts.FORM_ID.CONFIRM_WINDOW).GetComponentsInChildren<Text>(), t => t.text == Localer.GetText("confirm_quit"));
		Click(Form(UIConsts.FORM_ID.CONFIRM_WINDOW), "ButtonYes");
		// Extra time for the scene transition back to the menu.
		Run(2f);

		Assert.Equal(UIConsts.SCENE_ID.MAINMENU, Manager.GameFlow.GetCurrentScene());
		// Quitting this way saves the level in progress.
		Assert.True(Manager.Player.IsCurrentLevelSaved());
	}

	[Fact]
	public void AChosenCursorTurnsCustomCursorsOnAndTryingAllThreeEarnsTheTrophyAndItsRewardWhenClosedInALevel()
	{
		MainMenu();
		Transform options = Options();
		// Selectors are clicked from the last down to 0, so selector 0 ends up chosen after all
		// three have been tried.
		for (int i = 2; i >= 0; i--)
			Click(options.gameObject, "CustomCursorSelector_" + i);
		Assert.True(options.Find("Checkbox_CustomCursor").GetComponent<Toggle>().isOn);
		Assert.True(Manager.Player.CustomCursor);
		Assert.Equal("custom_cursor_0", Manager.Player.CustomCursorName);
		Assert.True(options.Find("CustomCursorSelector_0/Selection").gameObject.activeSelf);
		Assert.False(options.Find("CustomCursorSelector_2/Selection").gameObject.activeSelf);
		Click(options.gameObject, "ButtonClose");
		// Closing in the main menu does not award the trophy, even though all three cursors were
		// tried.
		Assert.False(Manager.Player.TrophiesItems[ETrophyType.TryAllCustomCursors].Completed);

		int gold = Manager.Player.GetGoldCountGlobal();
		Level(1);
		// Closing the window inside a level awards it and adds the trophy's reward from the game
		// data to the gold.
		Click(Options().gameObject, "ButtonClose");
		Assert.True(Manager.Player.TrophiesItems[ETrophyType.TryAllCustomCursors].Completed);
		Assert.Equal(gold + Manager.GameData.XMLtrophiesData[ETrophyType.TryAllCustomCursors].Reward, Manager.Player.GetGoldCountGlobal());
	}

	[Fact]
	public void CreditsCountForTheTrophyOnlyWhenWatchedToTheEnd()
	{
		MainMenu();
		Click(Options().gameObject, "ButtonCredits");
		Run(1f);
		Assert.Equal(UIConsts.SCENE_ID.CREDITS_SCENE, Manager.GameFlow.GetCurrentScene());
		// A mouse press during the credits skips them back to the menu without counting toward the
		// trophy.
		Input.SetMouseButton(0, true);
		Player.Frame(1 / 30f);
		Input.SetMouseButton(0, false);
		Run(2f);
		Assert.Equal(UIConsts.SCENE_ID.MAINMENU, Manager.GameFlow.GetCurrentScene());
		Assert.Equal(0, Manager.Player.TrophiesItems[ETrophyType.ViewEntireCredits].Param);

		Click(Options().gameObject, "ButtonCredits");
		// 25 seconds let the credits play to the end, which raises the trophy's parameter to 1.
		Run(25f);
		Assert.Equal(UIConsts.SCENE_ID.MAINMENU, Manager.GameFlow.GetCurrentScene());
		Assert.Equal(1, Manager.Player.TrophiesItems[ETrophyType.ViewEntireCredits].Param);
	}

	[Fact]
	public void MoreGamesShowsTheShippedGamesAndItsPagesOpenTheirLinks()
	{
		// Console output is captured because opening a link is logged there; the original writer
		// is restored in finally.
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		MainMenu();
		Click(Form(UIConsts.FORM_ID.MAIN_MENU), "ButtonMoreGames");
		GameObject window = Form(UIConsts.FORM_ID.MORE_GAMES);
		Run(1f);
		Assert.Equal("First game", window.transform.Find("MoreGamesFon/Cont/Text").GetComponent<Text>().text);
		// Left scroll is hidden on the first page; one step right reaches the last page, where
		// right scroll is hidden, so two games are shown.
		Assert.False(window.transform.Find("MoreGamesFon/ButtonScrollLeft").gameObject.activeSelf);
		Click(window, "MoreGamesFon/ButtonScrollRight");
		Assert.False(window.transform.Find("MoreGamesFon/ButtonScrollRight").gameObject.activeSelf);
		try
		{
			Console.SetOut(output);
			Click(window, "ButtonDownload");
		}
		finally
		{
			Console.SetOut(console);
		}
		// The download button opens the link of the game currently shown.
		Assert.Contains("OpenURL: https://example.com/games/second", output.ToString());
	}

	[Fact]
	public void HelpPagesTurnRoundAndCloseBackToTheOptions()
	{
		MainMenu();
		Click(Options().gameObject, "ButtonHelp");
		GameObject help = Form(UIConsts.FORM_ID.HELP);
		// Help starts at page 1 of 12.
		Assert.Equal("1/12", help.transform.Find("HelpFon/PageText").GetComponent<Text>().text);
		Assert.Equal(Localer.GetText("tutorial_2"), help.transform.Find("HelpFon/RightText").GetComponent<Text>().text);
		// Prev from the first page wraps round to the last one.
		Click(help, "ButtonPrev");
		Assert.Equal("12/12", help.transform.Find("HelpFon/PageText").GetComponent<Text>().text);
		Assert.Equal(Localer.GetText("tutorial_53"), help.transform.Find("HelpFon/RightText").GetComponent<Text>().text);
		Click(help, "ButtonClose");

		Assert.Equal(UIConsts.FORM_ID.OPTIONS_WINDOW, GameFlow.CurrentActiveWindowId);
	}

	[Fact]
	public void ClosingTheGameAsksFirstAndNoKeepsTheLevelGoing()
	{
		Level(1);
		// With allowQuit false, Quit opens the exit window.
		Application.Quit();
		Run(1f);
		Assert.Equal(UIConsts.FORM_ID.EXIT_GAME_WINDOW, GameFlow.CurrentActiveWindowId);
		Click(Form(UIConsts.FORM_ID.EXIT_GAME_WINDOW), "ButtonNo");

		// No closes the window without saving the level and leaves quitting disallowed.
		Assert.False(Manager.GameFlow.IsSomeWindow());
		Assert.False(Manager.allowQuit);
		Assert.False(Manager.Player.IsCurrentLevelSaved());
	}

	[Fact]
	public void TypingTheCheatCodeInALevelTurnsTheCheatKeysOnAndOff()
	{
		MatchBoard board = Level(1);
		// Cheats are switched off first, so F1 is shown to do nothing: no move is used.
		MatchCheats.IsCheatEnabled = false;
		Key(KeyCode.F1);
		Run(2f);
		Assert.Equal(0, board.MatchBoardData.MovesUsed);

		foreach (char c in MatchCheats.CHEAT_CODE)
			Key((KeyCode)c);
		Assert.True(MatchCheats.IsCheatEnabled);
		Assert.Equal("Cheats enabled!", GameObject.Find("CheatsEnabled(Clone)").GetComponentInChildren<Text>().text);
		// With cheats on, a GUI label shows the level number.
		Assert.Equal("L:1", GUI.Labels[0]);
		Key(KeyCode.F1);
		Run(2f);
		// F1 now uses one move.
		Assert.Equal(1, board.MatchBoardData.MovesUsed);

		foreach (char c in MatchCheats.CHEAT_CODE)
			Key((KeyCode)c);
		// Typing the code again turns cheats off and clears the labels.
		Assert.False(MatchCheats.IsCheatEnabled);
		Assert.Empty(GUI.Labels);
	}

	[Fact]
	public void TheCastleHasRandomWeatherUntilEverythingIsRebuiltThenSun()
	{
		MainMenu();
		WeatherController weather = GameObject.Find("MainMenuFon").GetComponent<WeatherController>();
		Assert.NotEqual(EWeatherType.Sun, weather.WeatherType);
		GameObject[] groups = { weather.NormalObjects, weather.FogObjects, weather.RainObjects, weather.HeavyRainObjects };
		// Exactly one group is active, and its index equals the weather value: 0 normal, 1 fog, 2
		// rain, 3 heavy rain.
		Assert.Equal(new[] { (int)weather.WeatherType }, Enumerable.Range(0, 4).Where(i => groups[i].activeSelf));

		// Marking the outro as shown and every upgrade as built, then reloading the menu, gives
		// sun.
		Manager.Player.IntroOutroState = EIntroOutroState.OutroShowed;
		foreach (string upgrade in Manager.GameData.UpgradesList)
			Manager.Player.Upgrades[upgrade] = 1;
		MainMenu();
		weather = GameObject.Find("MainMenuFon").GetComponent<WeatherController>();
		Assert.Equal(EWeatherType.Sun, weather.WeatherType);
	}

	[Fact]
	public void TheStartSceneSetsTheTimeBombWhichGoesOffOnlyWhenActivatedAndPastItsLength()
	{
		// A second Boot runs the start scene again, which stores 1 under TimeBomb.
		Boot();
		Assert.Equal(1, PlayerPrefs.GetInt("TimeBomb", -1));

		// A bomb added without being armed writes 0.
		new GameObject("UnarmedBomb").AddComponent<TimeBomb>();
		Assert.Equal(0, PlayerPrefs.GetInt("TimeBomb", -1));

		GameObject later = new GameObject("LaterBomb");
		// The object is inactive while the component is added, so the armed flag and length are
		// set before the component runs; activating it then runs it with those values.
		later.SetActive(false);
		TimeBomb far = later.AddComponent<TimeBomb>();
		far.BombActivated = true;
		far.timebombLength = 1000000;
		later.SetActive(true);
		// Armed but not past its length, the bomb still writes 0.
		Assert.Equal(0, PlayerPrefs.GetInt("TimeBomb", -1));
	}
}
