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
public class MinigamesTests : IDisposable
{
	public class WinReceiver : MonoBehaviour
	{
		public int Wins;
		void OnWinMinigame(Object minigame) { Wins++; }
		void DisableUI() { }
	}

	readonly GameObject _camera, _window;
	readonly WinReceiver _receiver;
	MinigameBase _board;

	public MinigamesTests()
	{
		TestSetup.EnsureGameManager();
		_camera = new GameObject("UICamera");
		var cam = _camera.AddComponent<Camera>();
		cam.orthographicSize = Screen.height / 2f;
		_camera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10);
		_window = new GameObject("Window", typeof(RectTransform));
		_window.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		_receiver = _window.AddComponent<WinReceiver>();
		Input.mousePosition = Vector3.zero;
	}

	public void Dispose()
	{
		Object.DestroyImmediate(_window);
		Object.DestroyImmediate(_camera);
	}

	static void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += 1 / 30f) Player.Frame(1 / 30f);
	}

	T Open<T>(EMinigameType type) where T : MinigameBase
	{
		var prefab = Resources.Load<GameObject>("Prefabs/MatchPrefabsCache").GetComponent<MatchPrefabsCache>().Minigames[(int)type];
		var go = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		go.transform.SetParent(_window.transform, false);
		_board = go.GetComponent<MinigameBase>();
		_board.ReloadFromData(0);
		Run(0.1f);
		return (T)_board;
	}

	GameObject Child(string path) { return _board.transform.Find(path).gameObject; }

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

	void TurnUntilOpen(PipeSlot slot, Vector2 a, Vector2 b)
	{
		for (int n = 0; n < 4 && !MinigameBase._completed && !(slot.CheckMatrix(Vector2.one + a) && slot.CheckMatrix(Vector2.one + b)); n++)
			Click(slot.gameObject);
	}

	[Fact]
	public void PipesAreWonWhenThePooledPipesAreBackAndEveryEndMeetsAnother()
	{
		Open<PipesBoard>(EMinigameType.Pipes);
		foreach (var pool in new[] { Slot(0, 1), Slot(4, 1) })
			Drag(pool.gameObject, (pool.SlotType == PipeSlotType.Line ? Slot(2, 1) : Slot(3, 1)).gameObject);
		TurnUntilOpen(Slot(1, 1), Vector2.down, Vector2.right);
		TurnUntilOpen(Slot(2, 1), Vector2.left, Vector2.right);
		TurnUntilOpen(Slot(3, 1), Vector2.left, Vector2.up);
		Assert.True(MinigameBase._completed);
		Run(2.5f);
		Assert.Equal(1, _receiver.Wins);
	}

	[Fact]
	public void APipeDroppedNearestToNoFreeSlotGoesBackToItsSlot()
	{
		Open<PipesBoard>(EMinigameType.Pipes);
		var pool = Slot(0, 1);
		var type = pool.SlotType;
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
		Assert.Equal(0, _receiver.Wins);
		Click(Child("Picture_0/Item_2"));
		Assert.Equal(1, _receiver.Wins);
	}

	[Fact]
	public void ADifferenceFoundTwiceCountsOnce()
	{
		Open<DifferenceBoard>(EMinigameType.Difference);
		Click(Child("Picture_0/Item_0"));
		Click(Child("Picture_1/Item_0"));
		Assert.Equal("1 / 3", Child("NumbersPlate/ItemsFounded").GetComponent<UnityEngine.UI.Text>().text);
	}

	GameObject Pin(Vector3 pos) { return Child("GearsContainer").transform.Cast<Transform>().First(t => t.name == "extra" && t.localPosition == pos).gameObject; }

	[Fact]
	public void GearsAreWonWhenTheDriveReachesTheGoalGear()
	{
		Open<GearsBoard>(EMinigameType.Gears);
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
		Assert.True(gear.PinId >= 0);
		Assert.False(MinigameBase._completed);
		Assert.Equal(0, _receiver.Wins);
	}

	[Fact]
	public void APaintingIsWonWhenTheFilledCellsMatchTheClues()
	{
		Open<InvisiblePaintingBoard>(EMinigameType.InvisiblePainting);
		var slots = _board.GetComponentsInChildren<InvisiblePaintingFieldSlot>();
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
	}

	[Fact]
	public void NothingPoursIntoAFullFlask()
	{
		Open<PotionMixingBoard>(EMinigameType.PotionMixing);
		Pour(0, 1);
		Pour(0, 1);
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
		Drag(Knot(0), Knot(2), Knot(1), Knot(3), Knot(4));
		Assert.Equal(0, _receiver.Wins);
		Assert.All(_board.GetComponentsInChildren<SpellcastingKnot>(), k => Assert.False(k.Checked));
	}
}
