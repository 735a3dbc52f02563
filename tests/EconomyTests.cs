using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Gold, items and rewards through the main menu's windows as a player reaches them: the shop, the castle
/// upgrades, the daily rewards, the slot machine, the trophies, and after a won level the badge and the sale of
/// the items found.
/// </summary>
public class EconomyTests : GameTest
{
	public EconomyTests()
	{
		Boot();
	}

	/// <summary>
	/// Unlike the dialog tests' helper, this one does not check that the form is active.
	/// </summary>
	static Transform Form(UIConsts.FORM_ID id)
	{
		return Manager.GameFlow.GetFormFromID(id).transform;
	}

	static void Click(UIConsts.FORM_ID id, string path, float seconds = 1f)
	{
		PointerInput.Click(Form(id).Find(path).gameObject);
		Run(seconds);
	}

	static string Text(UIConsts.FORM_ID id, string path)
	{
		return Form(id).Find(path).GetComponent<Text>().text;
	}

	/// <summary>A new profile (intro seen, no tutorials) with that gold, at the main menu.</summary>
	static UserData ToMainMenu(int gold, Action<UserData> setup = null)
	{
		NewProfile("Ann").AddGoldGlobal(gold);
		if (setup != null)
			setup(Manager.Player);
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
		Run(2f);
		return Manager.Player;
	}

	static bool Interactable(UIConsts.FORM_ID id, string path)
	{
		return Form(id).Find(path).GetComponent<Button>().interactable;
	}

	[Fact]
	public void TheShopSellsForGoldAndRefusesWhatThePlayerCannotPay()
	{
		UserData user = ToMainMenu(300);
		Click(UIConsts.FORM_ID.RESTORE_MAIN_MENU, "GoldPanel/PlusButton");
		Click(UIConsts.FORM_ID.SHOP, "Tab1");
		const string items = "ShopScrollRect/ItemsMask/Content1/";

		// With 300 gold the 3-feather pack at 270 is affordable and the 5-feather pack is not.
		Assert.Equal("270", Text(UIConsts.FORM_ID.SHOP, items + "PhoenixFeathers3/CostText"));
		Assert.True(Interactable(UIConsts.FORM_ID.SHOP, items + "PhoenixFeathers3/ButtonBuy"));
		Assert.False(Interactable(UIConsts.FORM_ID.SHOP, items + "PhoenixFeathers5/ButtonBuy"));
		int feathers = user.Feathers;

		Click(UIConsts.FORM_ID.SHOP, items + "PhoenixFeathers3/ButtonBuy", 4f);

		// 300 - 270 leaves 30.
		Assert.Equal(30, user.GetGoldCountGlobal());
		Assert.Equal(feathers + 3, user.Feathers);
		Assert.Equal("30", Text(UIConsts.FORM_ID.RESTORE_MAIN_MENU, "GoldPanel/CountText"));
		Assert.False(Interactable(UIConsts.FORM_ID.SHOP, items + "SlotToken/ButtonBuy"));
		// A click on the disabled button must change neither gold nor tokens.
		Click(UIConsts.FORM_ID.SHOP, items + "SlotToken/ButtonBuy");
		Assert.Equal(30, user.GetGoldCountGlobal());
		Assert.Equal(0, user.SlotTokens);

		Click(UIConsts.FORM_ID.SHOP, "Tab0");
		Click(UIConsts.FORM_ID.SHOP, "ShopScrollRect/ItemsMask/Content0/BagOfGold/ButtonBuy");
		// The bag of gold adds 100: 30 + 100 = 130.
		Assert.Equal(130, user.GetGoldCountGlobal());
	}

	[Fact]
	public void APartsPreviewShowsItFinishedAndAnUpgradeSpendsGoldRebuildsItAndIsKeptAndOneTooDearIsRefused()
	{
		UserData user = ToMainMenu(200);
		GameObject oldRoof = GameObject.Find("Restore").transform.Find("u_roof_s").gameObject;
		GameObject newRoof = GameObject.Find("Restore").transform.Find("u_roof_f").gameObject;
		Assert.True(oldRoof.activeSelf);
		Assert.False(newRoof.activeSelf);
		// The first click shows the finished roof as a preview and the second click hides it
		// again, all without spending.
		Click(UIConsts.FORM_ID.RESTORE_MAIN_MENU, "RestorePanel/TempUpgradesButtons/TempUpgradesViewButton_0");
		Assert.True(newRoof.activeSelf);
		Click(UIConsts.FORM_ID.RESTORE_MAIN_MENU, "RestorePanel/TempUpgradesButtons/TempUpgradesViewButton_0");
		Assert.False(newRoof.activeSelf);

		Click(UIConsts.FORM_ID.RESTORE_MAIN_MENU, "RestorePanel/ItemsContainer/item_0", 5f);

		// The roof costs 100: 200 - 100 = 100.
		Assert.Equal(100, user.GetGoldCountGlobal());
		Assert.False(oldRoof.activeSelf);
		Assert.True(newRoof.activeSelf);
		Assert.True(Form(UIConsts.FORM_ID.RESTORE_MAIN_MENU).Find("RestorePanel/ItemsContainer/item_0/CheckMark").gameObject.activeSelf);
		Assert.Equal(1, user.TrophiesItems[ETrophyType.RebuildXUpgradesToTheCastle0].Param);

		// The walls cost more than the 100 left, so gold and the walls' level stay unchanged.
		Click(UIConsts.FORM_ID.RESTORE_MAIN_MENU, "RestorePanel/ItemsContainer/item_1", 2f);

		Assert.Equal(100, user.GetGoldCountGlobal());
		Assert.Equal(0, user.Upgrades["walls"]);
		// Going home saves the profile, and a new PlayerSettings reads back what was saved.
		Click(UIConsts.FORM_ID.RESTORE_MAIN_MENU, "ButtonHome", 2f);
		UserData saved = new PlayerSettings().User;
		Assert.Equal(1, saved.Upgrades["roof"]);
		Assert.Equal(100, saved.GetGoldCountGlobal());
	}

	[Fact]
	public void TheLastUpgradeCompletesTheCastleAndTurnsTheMenuToFinley()
	{
		// Every upgrade but the flag is done, and the 2500 gold is exactly the flag's price.
		UserData user = ToMainMenu(2500, u =>
		{
			foreach (string name in u.Upgrades.Keys.ToList())
				u.Upgrades[name] = name == "flag" ? 0 : 1;
			u.UnchainedUpgrades = u.Upgrades.Count;
		});
		string flag = "RestorePanel/ItemsContainer/item_3";
		Assert.Equal("2500", Text(UIConsts.FORM_ID.RESTORE_MAIN_MENU, flag + "/Price/Text"));
		GameObject restored = GameObject.Find("RestoreFinal").transform.Find("RestoredCastle").gameObject;
		Assert.False(restored.activeSelf);

		Click(UIConsts.FORM_ID.RESTORE_MAIN_MENU, flag, 2f);

		Assert.True(user.IsAllUpgraded());
		// all the gold paid, then the three rebuild trophies' rewards
		Assert.Equal(100 + 250 + 500, user.GetGoldCountGlobal());
		Assert.True(user.TrophiesItems[ETrophyType.RebuildTheEntireCastle].Completed);
		// The panel is hidden at once; the restored castle appears only after the 5-second wait.
		Assert.Equal(0f, Form(UIConsts.FORM_ID.RESTORE_MAIN_MENU).Find("RestorePanel").GetComponent<CanvasGroup>().alpha);
		Run(5f);
		Assert.True(restored.activeSelf);
		Assert.Empty(GameObject.Find("Restore").GetComponentsInChildren<SpriteRenderer>());
	}

	[Fact]
	public void TheDailyRewardsGiveTheDaysRewardOncePerLoginDayFromTheFirstProfilesFirstDayOn()
	{
		// Settings with no user make the main menu open the new-user window.
		Manager.Settings = new PlayerSettings();
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
		Run(2f);
		Form(UIConsts.FORM_ID.NEW_USER_WINDOW).Find("NewUserWindowFon/InputField").GetComponent<InputField>().text = "Ann";
		Click(UIConsts.FORM_ID.NEW_USER_WINDOW, "NewUserButtonOkForce");
		Click(UIConsts.FORM_ID.RELAXED_MODE, "RelaxedButtonYes", 2f);
		UserData user = Manager.Player;
		Assert.Equal(Enumerable.Range(1, 30), user.DailyRewardsTable.Select(r => r.DayNum));
		Assert.All(user.DailyRewardsTable, r => Assert.True(r.Amount >= 1 && r.Amount <= 25));
		// Day 1 is forced to 7 gold so that its payout can be checked exactly.
		user.DailyRewardsTable[0].RewardType = GameData.DailyRewardType.DRT_Gold;
		user.DailyRewardsTable[0].Amount = 7;
		Click(UIConsts.FORM_ID.MAIN_MENU, "ButtonSlotMachine");
		Click(UIConsts.FORM_ID.SLOT_MACHINE, "SlotMachineFon/SlotMachine/ButtonDailyRewards");
		const string day = "SlotsContainer/DailyRewardsSlot_";
		// On day 1 of the 30-day table, 29 days remain.
		Assert.Equal("29 days left", Text(UIConsts.FORM_ID.DAILY_REWARDS, "DailyRewardsObj/Background/txtResetInfo"));
		Assert.True(Form(UIConsts.FORM_ID.DAILY_REWARDS).Find(day + "1/ButtonSlot").gameObject.activeSelf);
		Assert.False(Form(UIConsts.FORM_ID.DAILY_REWARDS).Find(day + "2/ButtonSlot").gameObject.activeSelf);

		Click(UIConsts.FORM_ID.DAILY_REWARDS, day + "1/ButtonSlot");

		Assert.Equal(7, user.GetGoldCountGlobal());
		Assert.Equal(1, user.DailyRewardsTable[0].Collected);
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
		Run(2f);
		// After a reload the collected day stays closed, and day 2 is not open before a new login
		// day.
		Assert.False(Form(UIConsts.FORM_ID.DAILY_REWARDS).Find(day + "1/ButtonSlot").gameObject.activeSelf);
		Assert.False(Form(UIConsts.FORM_ID.DAILY_REWARDS).Find(day + "2/ButtonSlot").gameObject.activeSelf);

		// Moving the last login back one day makes the next load count a second game day.
		user.lastLoginDate = DateTime.Now.AddDays(-1);
		Manager.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
		Run(2f);
		Assert.Equal(2, user.gameDayCount);
		Assert.True(Form(UIConsts.FORM_ID.DAILY_REWARDS).Find(day + "2/ButtonSlot").gameObject.activeSelf);
	}

	[Fact]
	public void ASpinTakesATokenAndPaysWhatTheReelsShow()
	{
		UserData user = ToMainMenu(0, u => u.SlotTokens = 8);
		Click(UIConsts.FORM_ID.MAIN_MENU, "ButtonSlotMachine");
		SlotController[] reels = Form(UIConsts.FORM_ID.SLOT_MACHINE).GetComponentsInChildren<SlotController>();
		// A fixed seed makes the reel outcomes repeat from run to run.
		UnityEngine.Random.InitState(3);
		int checkedSpins = 0;
		// The loop stops early if the machine is still playing, and the count check below then
		// fails.
		for (int spin = 0; spin < 8 && !Form(UIConsts.FORM_ID.SLOT_MACHINE).GetComponentInChildren<SlotMachineController>().isPlay; spin++)
		{
			int[] before = { user.GetGoldCountGlobal(), user.Feathers, user.PowerUpCounter.Values.Sum(), user.GetItemsCount(GameData.ItemType.silver_treasure_chest_key) };
			Click(UIConsts.FORM_ID.SLOT_MACHINE, "SlotMachineFon/SlotMachine/KnobeUp", 6f);
			// One token per spin out of 8: after spin n (from 0), 7 - n remain.
			Assert.Equal(7 - spin, user.SlotTokens);
			int[] paid = { user.GetGoldCountGlobal() - before[0], user.Feathers - before[1], user.PowerUpCounter.Values.Sum() - before[2],
				user.GetItemsCount(GameData.ItemType.silver_treasure_chest_key) - before[3] };
			// The largest group of reels sharing a stop position; a count of 1 means all three
			// differ.
			var same = reels.GroupBy(r => r.winPosition).OrderByDescending(g => g.Count()).First();
			// per symbol (gold, feather, -, powerups) for a pair and a triple; all different: 2 or 50 gold or a silver key
			int[][] pays = same.Count() == 1 ? new[] { new[] { 2, 0, 0, 0 }, new[] { 50, 0, 0, 0 }, new[] { 0, 0, 0, 1 } }
				: new[] { new[] { same.Count() == 3 ? 20 : 5, 0, 0, 0 }, new[] { 0, same.Count() == 3 ? 5 : 1, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, same.Count() == 3 ? 5 : 1, 0 } };
			// A pair or triple of a known symbol (key below 4) allows only that symbol's pay, not
			// any row of the table.
			if (same.Count() > 1 && same.Key < 4)
				pays = new[] { pays[same.Key] };
			Assert.Contains(pays, p => p.SequenceEqual(paid));
			checkedSpins++;
			// A press and release at screen point (10, 10) between spins.
			Host.Program.Execute("down 10 10");
			Host.Program.Execute("up 10 10");
			Run(1f);
		}
		Assert.Equal(8, checkedSpins);
	}

	[Fact]
	public void ATrophyCompletesAtItsTargetAndTheTrophiesWindowShowsIt()
	{
		UserData user = ToMainMenu(0);
		int completed = 0;
		// The handler is removed in finally so that a failed assert does not leave it on the
		// static event for later tests.
		EventController.MethodContainer count = e => completed++;
		EventManager.OnTrophyCompletedEvent += count;
		try
		{
			user.OnTrophyEvent(ETrophyType.HaveXConsecutiveMatchesWithOneMove, 3);
			// Passing 3 to this trophy leaves its Param at 0.
			Assert.Equal(0, user.TrophiesItems[ETrophyType.HaveXConsecutiveMatchesWithOneMove].Param);
			// Three rebuild events complete this trophy, and that one completion moves
			// GetAllOtherTrophies to 1.
			user.OnTrophyEvent(ETrophyType.RebuildXUpgradesToTheCastle0, 3);
			user.OnTrophyEvent(ETrophyType.RebuildXUpgradesToTheCastle0, 3);
			user.OnTrophyEvent(ETrophyType.RebuildXUpgradesToTheCastle0, 3);
		}
		finally
		{
			EventManager.OnTrophyCompletedEvent -= count;
		}
		Assert.Equal(1, completed);
		Assert.Equal(1, user.TrophiesItems[ETrophyType.GetAllOtherTrophies].Param);

		Click(UIConsts.FORM_ID.RESTORE_MAIN_MENU, "ButtonTrophy");

		Assert.Equal(UIConsts.FORM_ID.TROPHIES_WINDOW, GameFlow.CurrentActiveWindowId);
		Assert.Equal("4/4", Text(UIConsts.FORM_ID.TROPHIES_WINDOW, "TrophiesFon/Trophy_0/Progress"));
		Assert.True(Form(UIConsts.FORM_ID.TROPHIES_WINDOW).Find("TrophiesFon/Trophy_0/Check").gameObject.activeSelf);
		Assert.False(Form(UIConsts.FORM_ID.TROPHIES_WINDOW).Find("TrophiesFon/Trophy_1/Check").gameObject.activeSelf);
	}

	/// <summary>From level 2 on, the level's treasures are sold to Finley after the results.</summary>
	static MatchBoard PlayLevel2(Action<UserData> setup)
	{
		ToMainMenu(0, u =>
		{
			// Marking level index 1 completed makes the play button start level 2.
			u.LevelsStates[1].Completed = true;
			setup(u);
		});
		Click(UIConsts.FORM_ID.RESTORE_MAIN_MENU, "ButtonPlay", 6f);
		return UnityEngine.Object.FindObjectOfType<MatchManager>().GetBoard();
	}

	[Fact]
	public void TheItemsFoundInALevelShowInTheInventoryAndAreSoldToFinleyAfterTheWin()
	{
		UserData user = null;
		// The profile is captured from the setup callback, since PlayLevel2 returns only the
		// board.
		MatchBoard board = PlayLevel2(u => user = u);
		user.AddItem(GameData.ItemType.gold_nugget, 2);
		user.AddItem(GameData.ItemType.diamond);
		// The house item is not a treasure, so it is neither priced in the sale nor sold.
		user.AddItem(GameData.ItemType.HouseWinderfall);
		Click(UIConsts.FORM_ID.MATCH3_MAIN_MENU, "ButtonInventory");
		Transform slots = Form(UIConsts.FORM_ID.INVENTORY).Find("SlotsContainer");
		InventorySlot nuggets = slots.GetChild(0).GetComponent<InventorySlot>();
		Assert.Equal(new[] { "2", "100" }, new[] { nuggets.Text.text, nuggets.PriceText.text });
		Assert.Equal("200", slots.GetComponentsInChildren<InventorySlot>()[1].PriceText.text);
		Assert.False(slots.GetComponentsInChildren<InventorySlot>()[3].Icon.gameObject.activeSelf);
		Click(UIConsts.FORM_ID.INVENTORY, "InventoryButtonClose");
		board.FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
		Run(10f);
		// The sale's gold is already in this total and already saved before the trade window
		// opens.
		int gold = user.GetGoldCountGlobal();
		Assert.Equal(0, user.GetItemsCount(GameData.ItemType.gold_nugget));
		Assert.Equal(1, user.GetItemsCount(GameData.ItemType.HouseWinderfall));

		Click(UIConsts.FORM_ID.STATISTIC_WINDOW, "StatisticWindowOkButton", 2f);

		Assert.Equal(UIConsts.FORM_ID.SELLING_ITEMS, GameFlow.CurrentActiveWindowId);
		const string fon = "SellingItems_Fon/";
		// The nuggets' 100 plus the diamond's 200 makes 300.
		Assert.Equal("Items of value: 300", Text(UIConsts.FORM_ID.SELLING_ITEMS, fon + "TotalValue/Text"));
		Assert.Equal("Gold nugget x2", Text(UIConsts.FORM_ID.SELLING_ITEMS, fon + "Scroll/Item_0"));
		Assert.Equal("Diamond", Text(UIConsts.FORM_ID.SELLING_ITEMS, fon + "Scroll/Item_1"));
		Assert.False(Form(UIConsts.FORM_ID.SELLING_ITEMS).Find(fon + "Scroll/Item_2").gameObject.activeSelf);
		Assert.True(new PlayerSettings().User.GetGoldCountGlobal() == gold && gold >= 300);
		Run(5f);
		Click(UIConsts.FORM_ID.SELLING_ITEMS, fon + "ButtonTrade", 4f);

		Assert.Equal(UIConsts.SCENE_ID.MAINMENU, Manager.GameFlow.GetCurrentScene());
		// The trade button only leaves for the menu; the gold stays as it was.
		Assert.Equal(gold, user.GetGoldCountGlobal());
	}

	[Fact]
	public void ABadgeNeedsEveryGoalOfTheLevelAndPaysItsRewardWithTheResults()
	{
		UserData user = null;
		MatchBoard board = PlayLevel2(u => user = u);
		BadgeStatistic badge = board.MatchBoardData.BadgeStatistic;
		foreach (FieldAreaData area in board.MatchBoardData.AreaData.Values)
			area.BadgeStatistic.AllCleared = true;
		badge.ClearedLevelTiles = badge.TotalLevelTiles;
		badge.ClearedCrates = badge.TotalCrates;
		badge.ItemsInStonesCollected = badge.ItemsInStonesTotal;
		// Every goal is met except one unopened treasure chest, so the first check must refuse the
		// badge.
		badge.TrasureChestsTotal = 1;

		board.MatchBoardData.CheckBadge(board, true);
		Assert.False(badge.Badge);
		badge.TrasureChestsOpened = 1;
		board.MatchBoardData.CheckBadge(board, true);
		Assert.True(badge.Badge);

		board.FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
		Run(10f);

		Assert.Equal(UIConsts.FORM_ID.STATISTIC_WINDOW, GameFlow.CurrentActiveWindowId);
		Assert.True(board.MatchBoardData.CollectedResources[ResourceType.Gold] >= Consts.REWARD_FOR_BADGE);
		Assert.Equal(1, user.BadgesStage);
		// The badge is saved under level index 2 for the level just played.
		Assert.True(new PlayerSettings().User.LevelsStates[2].Badge);
		Transform window = Form(UIConsts.FORM_ID.STATISTIC_WINDOW);
		// Among several badge animations, only the window's direct child holds the reward text.
		Assert.Equal("250", window.GetComponentsInChildren<BadgeCompleteAnimation>().Single(b => b.transform.parent == window).AText.text);
	}
}
