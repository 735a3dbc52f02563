using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Dialogues, the intro and outro and the tutorials through the game's own classes, on a new profile.
/// </summary>
public class DialogsTests : GameTest
{
	/// <summary>
	/// Every test starts from fresh settings with one new user made current, so no tutorial or
	/// intro has been seen yet.
	/// </summary>
	public DialogsTests()
	{
		Boot();
		Manager.Settings = new PlayerSettings();
		Manager.Settings.AddUser("Ann");
		Manager.Settings.ChangeUser("Ann");
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
		Run(1f);
	}

	/// <summary>
	/// A form that exists but is inactive counts as not shown, so Assert.Null here means hidden,
	/// not destroyed.
	/// </summary>
	static GameObject Form(UIConsts.FORM_ID id)
	{
		GameObject form = Manager.GameFlow.GetFormFromID(id);
		return form != null && form.activeInHierarchy ? form : null;
	}

	static string Subtitle(GameObject window)
	{
		return window.transform.Find("IntroOutroScreen/Subtitles/Text").GetComponent<Text>().text;
	}

	[Fact]
	public void TheChallengeGreetingPlaysSpeechBySpeechOnClicksAndOnlyOnce()
	{
		// The greeting opens on its own; 1.3 seconds lets the first bubble's text appear.
		new ChallengeDialogsStrategy().OnInit(null);
		GameObject viewer = GameObject.Find("DialogsViewer(Clone)");
		GameObject next = viewer.transform.Find("big").gameObject;
		Func<string> bubble = () => viewer.transform.Find("Right_0/AMADEUS/BubblePlace/big/Text").GetComponent<Text>().text;
		Run(1.3f);
		Assert.Equal("Welcome to my challenge!", bubble());
		PointerInput.Click(next);
		Run(0.8f);
		Assert.Equal("Score as many points as you can with the moves you have.", bubble());
		PointerInput.Click(next);
		Run(1f);
		// Unity's == is true for a destroyed object, which Assert.Null would not see, so this
		// proves the viewer was destroyed.
		Assert.True(viewer == null);
		Assert.True(Manager.Player.IsTutorialShowed("ChallengeGreetings_1"));

		// The greeting is now marked as shown, so a second init must open no viewer.
		new ChallengeDialogsStrategy().OnInit(null);
		Assert.Null(GameObject.Find("DialogsViewer(Clone)"));
	}

	[Fact]
	public void ANewProfileSeesTheIntroTillSkippedThenTheFirstTutorialWithItsArrowOnce()
	{
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
		Run(4f);
		GameObject intro = Form(UIConsts.FORM_ID.INTRO_OUTRO_WINDOW);
		// Which intro subtitle is up after 4 seconds depends on timing, so any of intro_0 to
		// intro_3 passes.
		Assert.Contains(Subtitle(intro), Enumerable.Range(0, 4).Select(i => Localer.GetText("intro_" + i)));
		PointerInput.Click(intro.transform.Find("IntroOutroScreen/ButtonSkip").gameObject);
		Run(8f);
		Assert.Null(Form(UIConsts.FORM_ID.INTRO_OUTRO_WINDOW));
		Assert.Equal(EIntroOutroState.IntroShowed, Manager.Player.IntroOutroState);

		GameObject tutor = Form(UIConsts.FORM_ID.TUTOR);
		Assert.StartsWith("Swap two neighbouring items: click one", tutor.transform.Find("TutorFon/Text").GetComponent<Text>().text);
		Assert.True(tutor.GetComponentInChildren<ArrowScript>().gameObject.activeSelf);
		PointerInput.Click(tutor.transform.Find("TutorFon/ButtonOk").gameObject);
		Run(1f);
		Assert.Null(Form(UIConsts.FORM_ID.TUTOR));

		// On a second visit the state says the intro and the first tutorial were seen, so neither
		// may open again.
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
		Run(12f);
		Assert.Null(Form(UIConsts.FORM_ID.INTRO_OUTRO_WINDOW));
		Assert.Null(Form(UIConsts.FORM_ID.TUTOR));
	}

	[Fact]
	public void TheLastUpgradeBringsTheOutroBeforeTheNextLevel()
	{
		UserData player = Manager.Player;
		player.IntroOutroState = EIntroOutroState.IntroShowed;
		// Every upgrade but the last is at 1, and the gold is exactly the last one's price, so one
		// buy completes the castle.
		string last = Manager.GameData.UpgradesList.Last();
		foreach (string upgrade in Manager.GameData.UpgradesList)
			player.Upgrades[upgrade] = upgrade == last ? 0 : 1;
		player.UnchainedUpgrades = Manager.GameData.UpgradesList.Count;
		player.AddGoldGlobalSilent(Manager.GameData.UpgradesPrices[last]);
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
		Run(2f);
		UpgradeItem item = UnityEngine.Object.FindObjectsOfType<UpgradeItem>().First(i => i.UpgradeName == last);
		PointerInput.Down(item.gameObject, item.transform.position);
		Run(1f);
		Assert.True(player.IsAllUpgraded());
		Assert.Equal(EIntroOutroState.OutroNeeded, player.IntroOutroState);

		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
		Run(4f);
		GameObject outro = Form(UIConsts.FORM_ID.INTRO_OUTRO_WINDOW);
		Assert.Contains(Subtitle(outro), Enumerable.Range(0, 3).Select(i => Localer.GetText("outro_" + i)));
		// Gives the outro time to play out and close by itself, with no skip.
		Run(10f);
		Assert.Null(Form(UIConsts.FORM_ID.INTRO_OUTRO_WINDOW));
		Assert.Equal(EIntroOutroState.OutroShowed, player.IntroOutroState);
	}
}
