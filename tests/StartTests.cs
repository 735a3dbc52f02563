/*
 * Drives the game's real manager through its start-up flow. The constructor boots the first scene,
 * so the static Manager exists before any helper runs. Each test then sets a profile, opens forms
 * by raising the open-form event or by simulated clicks, advances frames with Run, and checks form
 * visibility, the current window id and the profiles. Building a fresh PlayerSettings after an
 * action checks what was saved, because the new instance holds the profiles written earlier.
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
/// The start through the game's own classes: profiles saved where ZStat reads them (under the application-data
/// folder, a fresh one through XDG_CONFIG_HOME), the boot into the main menu asking for a profile, GameFlow's
/// forms, tutorials, sounds and texts.
/// </summary>
public class StartTests : GameTest
{
	/// <summary>
	/// The base constructor resets engine state and the profile folder first, and only then does
	/// Boot run, so every test starts from a freshly loaded first scene.
	/// </summary>
	public StartTests()
	{
		Boot();
	}

	static void Click(GameObject form, string path)
	{
		// The path is relative to the form, for example "NewUserWindowFon/InputField". If Find
		// gets no match it returns null, and reading .gameObject then throws.
		PointerInput.Click(form.transform.Find(path).gameObject);
		// This runs about a second of 1/30 s frames, which lets the click's handlers and the form
		// animations finish before any assertion.
		Run(1f);
	}

	static bool Shown(UIConsts.FORM_ID id)
	{
		GameObject form = Manager.GameFlow.GetFormFromID(id);
		// activeInHierarchy is also false when a parent is inactive, and a form that GetFormFromID
		// cannot find counts as not shown.
		return form != null && form.activeInHierarchy;
	}

	static void Open(UIConsts.FORM_ID id, params object[] data)
	{
		EventData e = new EventData("OnOpenFormNeededEvent");
		e.Data["form"] = id;
		// The extra arguments are taken as key/value pairs, so they need an even count with string
		// keys. For example, ("type", "confirm_restart", "parameter", "") yields Data["type"] =
		// "confirm_restart" and Data["parameter"] = "".
		for (int i = 0; i < data.Length; i += 2) e.Data[(string)data[i]] = data[i + 1];
		// No frames run here, so callers follow this with Run before they look for the form.
		Manager.EventManager.CallOnOpenFormNeededEvent(e);
	}

	static void ToMainMenuAs(string name)
	{
		// This replaces the settings with a fresh set and selects a named profile. The main menu
		// then opens normally instead of opening the new-user window, as it does in the first test
		// when only the default profile exists.
		Manager.Settings = new PlayerSettings();
		Manager.Settings.AddUser(name);
		Manager.Settings.ChangeUser(name);
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
		Run(1f);
	}

	[Fact]
	public void WithNoProfileTheMainMenuAsksForOneAndTheNewProfileIsFoundAgain()
	{
		Manager.Settings = new PlayerSettings();
		// In the empty folder from the base constructor, a new PlayerSettings holds only the
		// default profile.
		Assert.Equal(new[] { PlayerSettings.DEFAULT_USER }, Manager.Settings.Users.Keys.ToArray());

		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
		Run(2f);
		Assert.Equal(UIConsts.FORM_ID.NEW_USER_WINDOW, GameFlow.CurrentActiveWindowId);
		GameObject newUser = Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.NEW_USER_WINDOW);
		// The cancel button stays hidden, so this window can only be answered through
		// NewUserButtonOkForce.
		Assert.False(newUser.transform.Find("NewUserButtonCancel").gameObject.activeSelf);
		newUser.transform.Find("NewUserWindowFon/InputField").GetComponent<InputField>().text = "Ann";
		Click(newUser, "NewUserButtonOkForce");
		// After the name is accepted, the relaxed-mode question follows, and answering yes sets
		// RelaxedMode on the new profile.
		Click(Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.RELAXED_MODE), "RelaxedButtonYes");

		Assert.Equal("Ann", Manager.Player.Name);
		Assert.Same(Manager.Settings.User, Manager.Player);
		Assert.True(Manager.Player.RelaxedMode);
		Assert.False(Manager.GameFlow.IsSomeWindow());
		// The restore-main-menu form resting at STOP_POSITION shows the menu slid back into place
		// once no window is open.
		Assert.Equal(UIConsts.STOP_POSITION, Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.RESTORE_MAIN_MENU).GetComponent<RectTransform>().anchoredPosition3D);
		// Reloading shows that Ann was saved and that the default profile is no longer listed.
		Assert.Equal(new[] { "Ann" }, new PlayerSettings().Users.Keys.ToArray());
	}

	[Fact]
	public void APlayerAddedFromTheListNeedsAFreeNameChoosesTheModeAndReturnsToTheList()
	{
		ToMainMenuAs("Ann");
		// These cursor settings go on Ann before Bob is added, and later they are checked to still
		// belong to Ann.
		Manager.Settings.SetCustomCursorName("custom_cursor_2");
		Manager.Settings.SetCustomCursor(true);
		Open(UIConsts.FORM_ID.USER_SELECTION_WINDOW);
		Run(1f);
		Click(Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.USER_SELECTION_WINDOW), "ButtonAddNew");
		GameObject newUser = Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.NEW_USER_WINDOW);
		InputField input = newUser.transform.Find("NewUserWindowFon/InputField").GetComponent<InputField>();
		Button ok = newUser.transform.Find("NewUserButtonOk").GetComponent<Button>();

		input.text = "Ann";
		// Typing a name that is already taken shows the not-available text and disables OK. A free
		// name makes OK usable again.
		Assert.True(newUser.transform.Find("NewUserWindowFon/NotAvailableText").gameObject.activeSelf);
		Assert.False(ok.interactable);
		input.text = "Bob";
		Assert.True(ok.interactable);
		Click(newUser, "NewUserButtonOk");
		Click(Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.RELAXED_MODE), "RelaxedButtonNo");

		Assert.Equal("Bob", Manager.Player.Name);
		Assert.False(Manager.Player.RelaxedMode);
		Assert.True(Manager.Settings.Users["Ann"].CustomCursor);
		Assert.Equal("custom_cursor_2", Manager.Settings.Users["Ann"].CustomCursorName);
		Assert.Equal(UIConsts.FORM_ID.USER_SELECTION_WINDOW, GameFlow.CurrentActiveWindowId);
		// The list returns with Ann as its second item.
		Assert.Equal("Ann", Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.USER_SELECTION_WINDOW).transform.Find("Item_1/Text").GetComponent<Text>().text);
	}

	[Fact]
	public void TheMainMenuOpensThePlayerListAndTheExitWindowWhoseNoClosesIt()
	{
		ToMainMenuAs("Ann");
		GameObject menu = Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAIN_MENU);
		Click(menu, "ButtonUsers");
		Assert.Equal(UIConsts.FORM_ID.USER_SELECTION_WINDOW, GameFlow.CurrentActiveWindowId);
		Click(Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.USER_SELECTION_WINDOW), "ButtonClose");

		Click(menu, "ButtonExit");
		GameObject exit = Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.EXIT_GAME_WINDOW);
		Assert.Equal(UIConsts.FORM_ID.EXIT_GAME_WINDOW, GameFlow.CurrentActiveWindowId);
		Assert.Equal(Localer.GetText("exit_game"), exit.transform.Find("ExitWindowFon/Text").GetComponent<Text>().text);
		Click(exit, "ButtonNo");

		Assert.False(Shown(UIConsts.FORM_ID.EXIT_GAME_WINDOW));
	}

	[Fact]
	public void RemovingTheCurrentProfileSwitchesToAnotherAndRemovingTheLastLeavesDefault()
	{
		PlayerSettings settings = new PlayerSettings();
		settings.AddUser("Ann");
		settings.AddUser("Bob");
		settings.ChangeUser("Ann");
		// Removing the default profile leaves only Ann and Bob, so the next removals test
		// switching between real profiles.
		settings.RemoveUser(PlayerSettings.DEFAULT_USER);

		settings.RemoveUser("Ann");
		Assert.Equal("Bob", settings.User.Name);
		// The switch to Bob is saved as well, as a freshly loaded PlayerSettings shows.
		Assert.Equal("Bob", new PlayerSettings().User.Name);

		settings.RemoveUser("Bob");
		Assert.Equal(PlayerSettings.DEFAULT_USER, settings.User.Name);
		// Removing the last named profile brings back the default profile as the only saved
		// profile.
		Assert.Equal(new[] { PlayerSettings.DEFAULT_USER }, new PlayerSettings().Users.Keys.ToArray());
	}

	[Fact]
	public void UserSelectionSwitchesTheProfileOnClose()
	{
		ToMainMenuAs("Ann");
		Manager.Settings.AddUser("Bob");

		Open(UIConsts.FORM_ID.USER_SELECTION_WINDOW);
		Run(1f);
		GameObject selection = Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.USER_SELECTION_WINDOW);
		Assert.Equal("Bob", selection.transform.Find("Item_0/Text").GetComponent<Text>().text);
		Click(selection, "Item_0");
		// The checks come only after the list is closed, because the test expects the choice to
		// take effect on close.
		Click(selection, "ButtonClose");

		Assert.Equal("Bob", Manager.Player.Name);
		Assert.Equal("Bob", new PlayerSettings().User.Name);
	}

	[Fact]
	public void AFormAskedForWhileTheSceneLoadsOpensOnceItsFormsHaveStarted()
	{
		ToMainMenuAs("Ann");
		// Unity raises sceneLoaded after the scene loads but before its objects' Start runs. The
		// request therefore arrives before the scene's forms have started.
		UnityEngine.Events.UnityAction<Scene, LoadSceneMode> ask = (scene, mode) => Open(UIConsts.FORM_ID.TROPHIES_WINDOW);
		SceneManager.sceneLoaded += ask;
		try
		{
			Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
			Run(1f);
		}
		finally
		{
			// The handler is removed even if the load throws, so later scene loads do not ask for
			// the window again.
			SceneManager.sceneLoaded -= ask;
		}

		Assert.True(Shown(UIConsts.FORM_ID.TROPHIES_WINDOW));
		Assert.Equal(UIConsts.FORM_ID.TROPHIES_WINDOW, GameFlow.CurrentActiveWindowId);
		Assert.True(Manager.GameFlow.IsSomeWindow());
	}

	[Fact]
	public void AFormTheSceneDoesNotHoldIsMadeWhenOpenedAndGoesWhenHidden()
	{
		ToMainMenuAs("Ann");
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.TEMP_SCENE);
		Run(1f);
		// TEMP_SCENE holds no confirm window, so none exists until one is asked for.
		Assert.Null(Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.CONFIRM_WINDOW));

		Open(UIConsts.FORM_ID.CONFIRM_WINDOW, "type", "confirm_restart", "parameter", "");
		Run(1f);
		GameObject confirm = Manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.CONFIRM_WINDOW);
		Assert.True(confirm.GetComponent<ConfirmWindowUIController>().Dynamic);
		Click(confirm, "ButtonNo");

		// Unity's overloaded == treats a destroyed object as null. This check passes after the
		// form is destroyed even though the reference is still set, while Assert.Null would fail.
		Assert.True(confirm == null);
		Assert.Equal(UIConsts.SCENE_ID.TEMP_SCENE, Manager.GameFlow.GetCurrentScene());
	}

	[Fact]
	public void ATutorialShowsOnceAndNotWhenTutorialsAreOff()
	{
		ToMainMenuAs("Ann");

		// The 0.5 s delay falls inside the one-second Run that follows.
		Manager.ShowTutorialDelayed("1", 0.5f);
		Run(1f);
		Assert.True(Shown(UIConsts.FORM_ID.TUTOR));
		Assert.True(Manager.Player.IsTutorialShowed("1"));
		Manager.HideTutorial(string.Empty);
		Run(1f);
		Assert.False(Shown(UIConsts.FORM_ID.TUTOR));

		// Tutorial "1" has already been seen, and tutorials are off for "2". Neither call opens
		// the tutor, and "2" is not recorded as seen.
		Manager.ShowTutorial("1");
		Manager.Settings.SetTutorials(false);
		Manager.ShowTutorial("2");
		Run(1f);
		Assert.False(Shown(UIConsts.FORM_ID.TUTOR));
		Assert.False(Manager.Player.IsTutorialShowed("2"));
	}

	[Fact]
	public void ASingleSoundDoesNotRestartAndALevelTrackIsNeverTheLastOne()
	{
		MusicManager.playSingleSound("crate_destroy");
		// A second call while the first is still playing must not start another source, so exactly
		// one playing source holds the clip.
		MusicManager.playSingleSound("crate_destroy");
		AudioClip clip = MusicManager.getSoundClip("crate_destroy");
		Assert.Single(GameObject.Find("MusicManager").GetComponents<AudioSource>(), s => s.isPlaying && s.clip == clip);

		// The base class seeds Random with 1, so these 20 picks repeat on every run, and each pick
		// must differ from the track before it.
		for (int i = 0; i < 20; i++)
		{
			string last = Manager.Player.LastMatch3Track;
			MusicManager.PlayMatch3Tracks();
			Assert.NotEqual(last, Manager.Player.LastMatch3Track);
		}
	}

	[Fact]
	public void TextsComeFromTheTableAndAnUnknownKeyIsItself()
	{
		Assert.Equal("Yes", Localer.GetText("yes"));
		// An unknown key comes back as the key itself.
		Assert.Equal("no_such_key", Localer.GetText("no_such_key"));
	}
}
