/*
 * Each test opens a minigame prefab under a parent holding a WinReceiver and plays it with
 * simulated pointer presses, moves and releases. It then asserts on the static completion flag,
 * the receiver's win count or the board's children. The constructor builds the camera and the
 * parent first; Open parents the board there, reloads it and advances time before any input. Drag
 * and Click advance time after each gesture so assertions see settled state. The last two tests
 * open the board through MinigameWindow and check the player's records and nuggets.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each board from MatchPrefabsCache.Minigames, opened as MinigameWindow opens it (under a parent that receives
/// OnWinMinigame and DisableUI), played with pointer events under a "UICamera" whose world units are screen pixels.
/// </summary>
public class MinigamesTests : GameTest
{
	/// <summary>
	/// Wins counts OnWinMinigame calls, so a test can tell one win from two; DisableUI is accepted
	/// and ignored.
	/// </summary>
	public class WinReceiver : MonoBehaviour
	{
		public int Wins;
		void OnWinMinigame(Object minigame) { Wins++; }
		void DisableUI() { }
	}

	/// <summary>
	/// xUnit builds a new instance per test, so each test gets its own camera, parent and receiver.
	/// </summary>
	readonly GameObject _camera, _window;
	readonly WinReceiver _receiver;
	MinigameBase _board;

	public MinigamesTests()
	{
		EnsureGameManager();
		_camera = new GameObject("UICamera");
		var cam = _camera.AddComponent<Camera>();
		// Centred on the screen with an orthographic size of half its height, the camera maps a
		// world unit to a pixel: on a 1920×1080 screen it sits at (960, 540) and shows 540 units
		// each way.
		cam.orthographicSize = Screen.height / 2f;
		_camera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10);
		_window = new GameObject("Window", typeof(RectTransform));
		_window.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		_receiver = _window.AddComponent<WinReceiver>();
		Input.mousePosition = Vector3.zero;
	}

	T Open<T>(EMinigameType type) where T : MinigameBase
	{
		// The Minigames list is indexed by the enum value, so each EMinigameType must match its
		// prefab's position in that list.
		var prefab = Resources.Load<GameObject>("Prefabs/MatchPrefabsCache").GetComponent<MatchPrefabsCache>().Minigames[(int)type];
		var go = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		// Parenting under _window, with the prefab's local layout kept, is what lets the win
		// message reach _receiver.
		go.transform.SetParent(_window.transform, false);
		_board = go.GetComponent<MinigameBase>();
		_board.ReloadFromData(0);
		Run(0.1f);
		return (T)_board;
	}

	GameObject Child(string path) { return _board.transform.Find(path).gameObject; }

	/// <summary>
	/// With nothing to pass over, the release lands on from, so Drag(x) is a single tap, which is
	/// how the painting test uses it.
	/// </summary>
	static void Drag(GameObject from, params GameObject[] over)
	{
		PointerInput.Down(from, from.transform.position);
		Player.Frame(1 / 30f);
		foreach (var go in over)
		{
			PointerInput.Move(go, go.transform.position);
			Player.Frame(1 / 30f);
		}
		var last = over.Length > 0 ? over[over.Length - 1] : from;
		PointerInput.Up(last, last.transform.position);
		Run(0.5f);
	}

	static void Click(GameObject go)
	{
		PointerInput.Click(go);
		Run(0.3f);
	}

	// Pipes: slot (i, j) opens towards direction d when its matrix is set at (1,1) + d
	PipeSlot Slot(int i, int j) { return Child(string.Format("SlotsContainer/Slot [{0},{1}]", i, j)).GetComponent<PipeSlot>(); }

	/// <summary>
	/// Clicks at most four times, stopping once both openings are set or the board is complete; for
	/// a = down and b = right it checks the matrix at (1, 0) and (2, 1).
	/// </summary>
	void TurnUntilOpen(PipeSlot slot, Vector2 a, Vector2 b)
	{
		for (int n = 0; n < 4 && !MinigameBase._completed && !(slot.CheckMatrix(Vector2.one + a) && slot.CheckMatrix(Vector2.one + b)); n++)
			Click(slot.gameObject);
	}

	[Fact]
	public void PipesAreWonWhenThePooledPipesAreBackAndEveryEndMeetsAnother()
	{
		Open<PipesBoard>(EMinigameType.Pipes);
		// The pooled pipes at (0, 1) and (4, 1) fill the gap in row 1: a Line goes to (2, 1), any
		// other type to (3, 1).
		foreach (var pool in new[] { Slot(0, 1), Slot(4, 1) })
			Drag(pool.gameObject, (pool.SlotType == PipeSlotType.Line ? Slot(2, 1) : Slot(3, 1)).gameObject);
		TurnUntilOpen(Slot(1, 1), Vector2.down, Vector2.right);
		TurnUntilOpen(Slot(2, 1), Vector2.left, Vector2.right);
		TurnUntilOpen(Slot(3, 1), Vector2.left, Vector2.up);
		Assert.True(MinigameBase._completed);
		// The win message follows the completed flag, so the count is checked only after 2.5 s
		// more.
		Run(2.5f);
		Assert.Equal(1, _receiver.Wins);
	}

	[Fact]
	public void APipeDroppedNearestToNoFreeSlotGoesBackToItsSlot()
	{
		Open<PipesBoard>(EMinigameType.Pipes);
		var pool = Slot(0, 1);
		var type = pool.SlotType;
		// (0, 0) is Locked, so the drop is refused and the pipe, with its type, stays in (0, 1).
		Drag(pool.gameObject, Slot(0, 0).gameObject);
		Assert.Equal(type, pool.SlotType);
		Assert.NotNull(pool.Pipe);
		Assert.Equal(PipeSlotType.Locked, Slot(0, 0).SlotType);
	}

	[Fact]
	public void DifferencesAreWonWhenEachIsFoundInEitherPicture()
	{
		Open<DifferenceBoard>(EMinigameType.Difference);
		Click(Child("Picture_0/Item_0"));
		Click(Child("Picture_1/Item_1"));
		// Two of the three differences are found, one in each picture, so there is no win yet.
		Assert.Equal(0, _receiver.Wins);
		Click(Child("Picture_0/Item_2"));
		Assert.Equal(1, _receiver.Wins);
	}

	[Fact]
	public void ADifferenceFoundTwiceCountsOnce()
	{
		Open<DifferenceBoard>(EMinigameType.Difference);
		Click(Child("Picture_0/Item_0"));
		// Item 0 found again in the other picture still counts once.
		Click(Child("Picture_1/Item_0"));
		Assert.Equal("1 / 3", Child("NumbersPlate/ItemsFounded").GetComponent<UnityEngine.UI.Text>().text);
	}

	/// <summary>
	/// First throws when no "extra" pin sits at that local position.
	/// </summary>
	GameObject Pin(Vector3 pos) { return Child("GearsContainer").transform.Cast<Transform>().First(t => t.name == "extra" && t.localPosition == pos).gameObject; }

	[Fact]
	public void GearsAreWonWhenTheDriveReachesTheGoalGear()
	{
		Open<GearsBoard>(EMinigameType.Gears);
		// The gear must be movable and have a goal that differs from its start, so the drag really
		// moves it.
		var gear = _board.GetComponentsInChildren<Gear>().First(g => !g.IsFixed() && g.GoalPos != g.StartPos);
		Drag(gear.gameObject, Pin(gear.GoalPos));
		Run(1f);
		Assert.Equal(1, _receiver.Wins);
	}

	[Fact]
	public void AGearOnAPinOutOfTheTrainDoesNotWin()
	{
		Open<GearsBoard>(EMinigameType.Gears);
		var gear = _board.GetComponentsInChildren<Gear>().First(g => !g.IsFixed() && g.GoalPos != g.StartPos);
		Drag(gear.gameObject, Pin(new Vector3(0, 200, 0)));
		Run(1f);
		// A PinId of zero or more shows the gear did land on the pin, yet nothing is won.
		Assert.True(gear.PinId >= 0);
		Assert.False(MinigameBase._completed);
		Assert.Equal(0, _receiver.Wins);
	}

	[Fact]
	public void APaintingIsWonWhenTheFilledCellsMatchTheClues()
	{
		Open<InvisiblePaintingBoard>(EMinigameType.InvisiblePainting);
		var slots = _board.GetComponentsInChildren<InvisiblePaintingFieldSlot>();
		// A slot outside the clues is filled first, so filling every correct slot still gives no
		// win; tapping that slot again clears it and wins.
		var wrong = slots.First(s => !s.CorrectChecked);
		Drag(wrong.gameObject);
		foreach (var s in slots.Where(s => s.CorrectChecked)) Drag(s.gameObject);
		Assert.Equal(0, _receiver.Wins);
		Drag(wrong.gameObject);
		Assert.Equal(1, _receiver.Wins);
	}

	GameObject Knot(int id) { return Child("KnotsContainer/" + id); }

	[Fact]
	public void SymbolsAreWonWhenEveryLinkIsDrawnOnce()
	{
		Open<SymbolsBoard>(EMinigameType.Symbols);
		// These clicks draw links 0-1, 1-2, 2-4, 4-3, 3-2, 2-0 and 0-3; the ninth click draws 3-1
		// and wins.
		foreach (var id in new[] { 0, 1, 2, 4, 3, 2, 0, 3 }) Click(Knot(id));
		Assert.Equal(0, _receiver.Wins);
		Click(Knot(1));
		Assert.Equal(1, _receiver.Wins);
	}

	[Fact]
	public void ASymbolsPathAtADeadEndStartsOver()
	{
		Open<SymbolsBoard>(EMinigameType.Symbols);
		Click(Knot(4));
		Click(Knot(0));
		Assert.Equal(SymbolsKnot.EKnotState.Off, Knot(0).GetComponent<SymbolsKnot>().KnotState);
		// After 4-2, 2-3 and 3-4, knot 4 has no undrawn link left, so after 1.2 s every link
		// clears and knot 4 is Off.
		foreach (var id in new[] { 2, 3, 4 }) Click(Knot(id));
		Run(1.2f);
		Assert.All(_board.GetComponentsInChildren<SymbolsLink>(), l => Assert.False(l.IsActive()));
		Assert.Equal(SymbolsKnot.EKnotState.Off, Knot(4).GetComponent<SymbolsKnot>().KnotState);
		Assert.Equal(0, _receiver.Wins);
	}

	GameObject Flask(int i) { return Child("Flask_" + i); }

	void Pour(int from, int to)
	{
		Click(Flask(from));
		Click(Flask(to));
	}

	[Fact]
	public void PotionsAreWonWhenEveryFlaskHoldsItsNeededAmount()
	{
		Open<PotionMixingBoard>(EMinigameType.PotionMixing);
		Pour(0, 2);
		Pour(2, 1);
		Pour(0, 2);
		Pour(2, 1);
		Run(4f);
		Assert.Equal(1, _receiver.Wins);

		// Reloading and then skipping counts as a second win.
		_board.ReloadFromData(0);
		_board.SkipMinigame();
		Run(4f);
		Assert.Equal(2, _receiver.Wins);
	}

	[Fact]
	public void NothingPoursIntoAFullFlask()
	{
		Open<PotionMixingBoard>(EMinigameType.PotionMixing);
		Pour(0, 1);
		Pour(0, 1);
		// After the first pour the amounts are 2, 3 and 0; the second pour into flask 1 changes
		// nothing.
		Assert.Equal(new[] { 2, 3, 0 }, Enumerable.Range(0, 3).Select(i => Flask(i).GetComponent<PotionMixingFlask>().Amount));
	}

	[Fact]
	public void ASpellIsWonWhenTheRuneIsTracedInItsOrder()
	{
		Open<SpellcastingBoard>(EMinigameType.Spellcasting);
		Drag(Knot(0), Knot(1), Knot(2), Knot(3), Knot(4));
		Assert.Equal(1, _receiver.Wins);
	}

	[Fact]
	public void ASpellTracedOutOfOrderFailsAndClearsTheKnots()
	{
		Open<SpellcastingBoard>(EMinigameType.Spellcasting);
		// With knots 1 and 2 swapped there is no win, and every knot is unchecked.
		Drag(Knot(0), Knot(2), Knot(1), Knot(3), Knot(4));
		Assert.Equal(0, _receiver.Wins);
		Assert.All(_board.GetComponentsInChildren<SpellcastingKnot>(), k => Assert.False(k.Checked));
	}

	// MinigameWindow as an obstacle opens it (MINIGAME_WINDOW {type, obstacleId}).
	MinigameWindow Window(EMinigameType type)
	{
		GameManager manager = EnsureGameManager();
		// The prefab cache is loaded only when the manager has none.
		if (manager.PrefabsCache == null)
			manager.PrefabsCache = Resources.Load<GameObject>("Prefabs/MatchPrefabsCache").GetComponent<MatchPrefabsCache>();
		var window = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/minigame_window"), _window.transform, false).GetComponent<MinigameWindow>();
		var e = new EventData("OnOpenFormNeededEvent");
		e.Data["type"] = type;
		e.Data["obstacleId"] = 7;
		window.OpenForm(e);
		window.Show();
		Run(1f);
		_board = window.GetComponentInChildren<MinigameBase>();
		return window;
	}

	[Fact]
	public void ASolvedPuzzleIsRecordedForItsLevelPaysANuggetAndCloses()
	{
		UserData player = EnsureGameManager().Player;
		player.CurrentLevelNumber = 5;
		int nuggets = player.GetItemsCount(GameData.ItemType.gold_nugget);
		MinigameWindow window = Window(EMinigameType.Difference);
		foreach (var item in new[] { "Picture_0/Item_0", "Picture_1/Item_1", "Picture_0/Item_2" }) Click(Child(item));
		Run(3f);
		// The record key names the level set above, 5.
		Assert.Contains("Difference_0_5", player.MinigamesCompleted);
		Assert.Equal(nuggets + Consts.GOLD_NUGGETS_PER_MINIGAME, player.GetItemsCount(GameData.ItemType.gold_nugget));
		Assert.False(window.gameObject.activeSelf);
	}

	[Fact]
	public void ASkippedPuzzleIsConfirmedThenClosesUnrecordedAndUnpaid()
	{
		GameManager manager = EnsureGameManager();
		int nuggets = manager.Player.GetItemsCount(GameData.ItemType.gold_nugget);
		int done = manager.Player.MinigamesCompleted.Count;
		MinigameWindow window = Window(EMinigameType.Pipes);
		// Yes leaves the window open behind a second confirm, and only that confirm's Ok closes
		// it.
		Click(window.ButtonClose);
		Click(manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.CONFIRM_WINDOW).transform.Find("ButtonYes").gameObject);
		Run(1f);
		Assert.True(window.gameObject.activeSelf);
		Click(manager.GameFlow.GetFormFromID(UIConsts.FORM_ID.CONFIRM_WINDOW).transform.Find("ButtonOk").gameObject);
		Run(1f);
		Assert.False(window.gameObject.activeSelf);
		Assert.Equal(done, manager.Player.MinigamesCompleted.Count);
		Assert.Equal(nuggets, manager.Player.GetItemsCount(GameData.ItemType.gold_nugget));
	}
}
