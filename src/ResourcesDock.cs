/*
 * Displays the gold counter and resource effects, either for the current match-3 board or for the
 * player's global totals, as chosen by IsInMatch3 in Awake. Resource events supply a target count;
 * SetCount tweens the shown number toward it through UpdateCount, while SetCountForce jumps
 * straight to it. Effects for types 1 to 3 fly along random splines to slots stacked beside the
 * dock, and vein-depleted events spawn a popup that rises and fades. Counters is built in Start
 * with Gold only, and its starting value arrives from a coroutine that waits for the game data to
 * exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class ResourcesDock : MonoBehaviour
{
	/// <summary>
	/// Read in both Awake and OnDestroy to pick the event to subscribe to and unsubscribe from, so
	/// it has to keep the same value between them.
	/// </summary>
	public bool IsInMatch3 = true;

	GameObject[] _effectPrefabs;
	GameObject _resourcePotPrefab;
	/// <summary>
	/// Seconds per unit of counter change, capped at 3 s; a 100-gold change animates for 2.5 s,
	/// while 200 would take 5 s and is cut to 3 s.
	/// </summary>
	const float CHANGE_SPEED = 0.025f;
	const float RESOURCES_EFFECT_OFFSET = 100f;
	ZActionWorker _worker;

	public Dictionary<ResourceType, ResourceCounter> Counters {get; set;}

	void Awake () {
		if (IsInMatch3) {
			EventManager.OnResourceCollectedInMatch3Event += OnResourceCollectedInMatch3;
		} else {
			EventManager.OnResourceCollectedGlobalEvent += OnResourceCollectedGlobal;
		}

		EventManager.OnResourceVeinDepleted += OnResourceVeinDepleted;
		EventManager.OnShowAddResourceEffect += OnShowAddResourceEffect;

		_effectPrefabs = new GameObject[3];
		_effectPrefabs [0] = Resources.Load ("Prefabs/Effects/ResourcesEffect1", typeof(GameObject)) as GameObject;
		_effectPrefabs [1] = Resources.Load ("Prefabs/Effects/ResourcesEffect2", typeof(GameObject)) as GameObject;
		_effectPrefabs [2] = Resources.Load ("Prefabs/Effects/ResourcesEffect3", typeof(GameObject)) as GameObject;
		_resourcePotPrefab = Resources.Load ("Prefabs/UI/match_3_main_menu/ResourcePotPopup", typeof(GameObject)) as GameObject;

		_worker = new ZActionWorker();
	}

	void Update ()
	{
		_worker.UpdateActions(Time.deltaTime);
	}

	void OnDestroy () {
		if (IsInMatch3) {
			EventManager.OnResourceCollectedInMatch3Event -= OnResourceCollectedInMatch3;
		} else {
			EventManager.OnResourceCollectedGlobalEvent -= OnResourceCollectedGlobal;
		}
		EventManager.OnResourceVeinDepleted -= OnResourceVeinDepleted;
		EventManager.OnShowAddResourceEffect -= OnShowAddResourceEffect;
	}

	void OnResourcePotCollectedEvent(EventData e) {
        

		string type = (string)e.Data["type"];
		int count = (int)e.Data["count"];
		Vector3 startPos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
		// The point is moved into the parent's space and raised by half the design resolution
		// height.
		startPos = TransformPositionFromScreenToLocalUI (startPos);
		startPos.y += UIConsts.DESIGN_RESOLUTION.y / 2f;

		GameObject go = Instantiate<GameObject>(_resourcePotPrefab, Vector3.zero, Quaternion.identity);
		go.GetComponent<ResourcePotPopup> ().StartAnimation (type, count);

		go.transform.SetParent(transform.parent.transform, false);
		go.transform.localPosition =  startPos;
	}

	Vector3 TransformPositionFromScreenToLocalUI(Vector3 startPos)
	{
		// Conversion is an offset by the negated local position of the parent.
		startPos += transform.parent.transform.localPosition * -1f;

		return startPos;
	}

	void OnShowAddResourceEffect(EventData e) {
		int type = (int)e.Data ["type"];

		if (type > 3)
			return;

        

		if (Singleton<GameManager>.Instance.Player.ShowAnimations) {

			Vector3 startPos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
			// Targets sit 150 units left of the dock and are stacked by type: y offset 100 - (type
			// - 1) * 100 gives +100 for type 1, 0 for type 2 and -100 for type 3.
			Vector3 endPos = transform.parent.transform.InverseTransformPoint (transform.position) + new Vector3(-1f * 150f,
				RESOURCES_EFFECT_OFFSET - (type - 1) * RESOURCES_EFFECT_OFFSET, 0);

			GameObject go = Instantiate<GameObject>(_effectPrefabs[type - 1], Vector3.zero, Quaternion.identity);
			go.transform.SetParent(transform.parent.transform, false);
			go.transform.localPosition =  startPos;

			List<Vector3> points = Singleton<GameManager>.Instance.GameData.XMLSplineData[string.Format("chip_get_{0}", UnityEngine.Random.Range(1, 4))];
			MoveSplineAction mva = new MoveSplineAction(go, points, startPos, endPos, 1f);
			_worker.AddParalelAction (mva);
			Destroy (go, 1.5f);
		}
	}

	void OnResourceVeinDepleted (EventData e) {
		GameObject go = CreateResourceVeinPopup ("Prefabs/UI/match_3_main_menu/ResourceVeinDepletedPopup", e);
		go.transform.Find ("Text").GetComponent<Text> ().text = Localer.GetText ("ResourceVeinDepleted");
	}

	GameObject CreateResourceVeinPopup (string popupName, EventData e)
	{
		GameObject go = MatchAnimFabrik.InstantiateObjectWithName (popupName, gameObject, false, false);
		Vector3 position = new Vector3 ((float)e.Data ["x"], (float)e.Data ["y"], 0f);
		go.transform.SetParent (transform.parent.transform, false);
		go.transform.localPosition = position;
		// The popup rises 60 units over 1.3 s and is destroyed when that move completes. Alpha
		// fades in over 0.2 s and back out over 0.2 s after a 1 s delay.
		LeanTween.moveLocal (go, position + new Vector3(0f, 60f, 0f), 1.3f).setEase (LeanTweenType.easeInOutSine).setDestroyOnComplete (true);

		CanvasGroup group = go.GetComponent<CanvasGroup> ();
		group.alpha = 0f;
		LeanTween.value (go, group.alpha, 1f, 0.2f).setOnUpdate ((float val) => group.alpha = val);
		LeanTween.value (go, 1.0f, 0f, 0.2f).setDelay (1f).setOnUpdate ((float val) => group.alpha = val);

		return go;
	}

	void OnResourceCollectedInMatch3 (EventData e)
	{
		// A forced gold update ignores the event amount and re-reads the board's collected gold,
		// then animates to it.
		if (e.Data.ContainsKey ("update_gold_force")) {
			SetCount (ResourceType.Gold, (int)Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[ResourceType.Gold]);
		} else {
			int type = (int)e.Data ["type"];

			if (type > 2)
				return;

			// Types above 2 are ignored; the amount is the new total for the counter, not an
			// increment.
			int amount = (int)e.Data ["amount"];

			if (e.Data.ContainsKey ("force")) {
				SetCountForce ((ResourceType)type, amount);
			} else {
				SetCount ((ResourceType)type, amount);
			}
		}
	}

	void OnResourceCollectedGlobal (EventData e)
	{
		ResourceType type = (ResourceType)e.Data ["type"];

		// In global mode, the count comes from the player's stored total rather than from the
		// event.
		int amount = Singleton<GameManager> .Instance.Player.GetResourceCountGlobal (type);

		if (e.Data.ContainsKey ("force")) {
			SetCountForce (type, amount);
		} else {
			SetCount (type, amount);
		}
	}

	void Start () {
		Counters = new Dictionary<ResourceType, ResourceCounter>();

		ResourceCounter counter = new ResourceCounter ();
		counter.AText = transform.Find("GoldCount").GetComponent<Text>();
		Counters [ResourceType.Gold] = counter;

		StartCoroutine(SetStartValues());
	}

	IEnumerator SetStartValues ()
	{
		// Waits one frame at a time until the GameManager, the player and, in match-3, the board's
		// collected-resources map with a Gold entry all exist, then sets gold without animation.
		do {
			yield return null;
		} while (Singleton<GameManager>.Instance == null);

		do {
			yield return null;
		} while (Singleton<GameManager>.Instance.Player == null);

		UserData player = Singleton<GameManager>.Instance.Player;

		int gold;

		if (IsInMatch3) {
			do {
				yield return null;
			} while (player.MatchBoardData == null);

			do {
				yield return null;
			} while (player.MatchBoardData.CollectedResources == null);

			do {
				yield return null;
			} while (!player.MatchBoardData.CollectedResources.ContainsKey(ResourceType.Gold));

			gold = (int)player.MatchBoardData.CollectedResources [ResourceType.Gold];
		} else {
			gold = player.GetGoldCountGlobal ();
		}

		SetCountForce (ResourceType.Gold, gold);
	}

	void SetCount(ResourceType type, int count){
		Counters [type].Count = count;

		GameObject go = Counters [type].AText.gameObject;

		// Cancelling earlier tweens on the text makes the new animation start from CurrentCount,
		// the value actually on screen.
		LeanTween.cancel (go);

		float animTime = CHANGE_SPEED * Mathf.Abs (Counters [type].Count - Counters [type].CurrentCount);
		if (animTime > 3f)
			animTime = 3f;
		LeanTween.value (go, Counters [type].CurrentCount, Counters [type].Count, animTime)
			.setOnUpdate ((float val) => UpdateCount (type, (int)val));
	}

	void SetCountForce(ResourceType type, int count){
		// Types without a counter are silently skipped.
		if (Counters.ContainsKey (type)) {
			GameObject go = Counters [type].AText.gameObject;

			LeanTween.cancel (go);

			Counters [type].Count = count;
			UpdateCount (type, count);
		}
	}

	void UpdateCount (ResourceType type, int count){
		Counters [type].AText.text = count.ToString ();
		// CurrentCount is the value the next SetCount tween starts from.
		Counters [type].CurrentCount = count;
	}

	/// <summary>
	/// Per-resource display state: the text to write, the target Count, and the CurrentCount shown.
	/// </summary>
	public class ResourceCounter
	{
		public Text AText;
		public int Count;
		public int CurrentCount;
	}
}
