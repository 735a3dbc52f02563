/*
 * Runs a line-tracing puzzle: knots and the links between them are built from a SymbolsLevelData,
 * and the player clicks knots to trace one path that must light every link exactly once. Knot and
 * link objects are recycled through pools. ClearBoard returns everything, then CreateKnots and
 * CreateLinks draw from the pools again, links last because they are placed between knot
 * positions. Clicks arrive from SymbolsKnot through SendMessage into OnKnotClicked, which extends
 * or rewinds _path and lights links. CheckWinCondition then either wins or, when the path's end
 * has no unlit link, schedules a restart. _completed blocks clicks while finished or restarting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SymbolsBoard : MinigameBase {

	public SymbolsLevelData LevelData;

	public GameObject KnotsContainer;
	public GameObject KnotPrefab;
	public GameObject LinkPrefab;

	public SymbolsLevelData[] SymbolsLevels;

	private const float DISTANCE_TO_PIN = 16f;
	private const float SPEED_TO_PIN = 100f;

	private const float MIN_DISTANCE_DIFF = -10f;
	private const float MAX_DISTANCE_DIFF = -4f;

	/// <summary>
	/// Keyed by knot Id. CreateLinks and SkipMinigame index it with 0 to Count-1, so a level's knot
	/// ids must be exactly that range.
	/// </summary>
	private Dictionary<int, SymbolsKnot> _knots = new Dictionary<int, SymbolsKnot>();
	private List<SymbolsKnot> _knotsPool = new List<SymbolsKnot>();

	/// <summary>
	/// Keyed by GetLinkId, so each unordered knot pair has at most one link.
	/// </summary>
	private Dictionary<string, SymbolsLink> _links = new Dictionary<string, SymbolsLink>();
	private List<SymbolsLink> _linksPool = new List<SymbolsLink>();

	/// <summary>
	/// Knots in click order, with the last entry as the path's current end; a knot revisited in
	/// Prev state appears again.
	/// </summary>
	private List<SymbolsKnot> _path = new List<SymbolsKnot>();

	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Pops the most recently pooled knot and reactivates it, or instantiates a new one under
	/// KnotsContainer at local origin; InitKnot later sets its position.
	/// </summary>
	public SymbolsKnot GetFreeKnot() {
		SymbolsKnot knot = null;
		if (_knotsPool.Count > 0) {
			int lastIndex = _knotsPool.Count - 1;
			knot = _knotsPool [lastIndex];
			_knotsPool.RemoveAt (lastIndex);
			knot.gameObject.SetActive (true);
		} else {
			GameObject go = Instantiate (KnotPrefab,Vector3.zero,Quaternion.identity);
			go.transform.SetParent (KnotsContainer.transform,false);
			go.transform.localPosition = Vector3.zero;
			knot = go.GetComponent<SymbolsKnot> ();
		}
		return knot;
	}

	public SymbolsLink GetFreeLink() {
		SymbolsLink link = null;
		if (_linksPool.Count > 0) {
			int lastIndex = _linksPool.Count - 1;
			link = _linksPool [lastIndex];
			_linksPool.RemoveAt (lastIndex);
			link.gameObject.SetActive (true);
		} else {
			Transform tr = Instantiate (LinkPrefab,Vector3.zero,Quaternion.identity).transform;
			tr.SetParent (KnotsContainer.transform,false);
			tr.localPosition = Vector3.zero;
			link = tr.GetComponent<SymbolsLink> ();
		}
		// As the container's first child, the link is drawn before, and so beneath, the knots.
		link.transform.SetAsFirstSibling ();
		return link;
	}
	/// <summary>
	/// A null entry at the given index falls back to level 0. Checking right after the build makes
	/// a level with no links win at once, since CheckWinCondition finds nothing unlit.
	/// </summary>
	public override void ReloadFromData(int level)
	{
		LevelData = SymbolsLevels [level];

		if (LevelData == null)
		{
			LevelData = SymbolsLevels [0];
		}
		ReloadFromData();

		_completed = false;

		CheckWinCondition();
	}
	public void ReloadFromData() {
		ClearBoard ();
		if (LevelData != null) {
			CreateKnots ();
			CreateLinks ();
			_completed = false;
		} else {
			Debug.LogError ("SELECT LEVEL!");
		}
	}

	/// <summary>
	/// Hides every knot and link, returns each to its pool and empties _path.
	/// </summary>
	private void ClearBoard() {
		_path.Clear ();
		foreach (KeyValuePair<string,SymbolsLink> item in _links) {
			_linksPool.Add (item.Value);
			item.Value.gameObject.SetActive (false);
		}
		_links.Clear ();
		foreach (KeyValuePair<int,SymbolsKnot> item in _knots) {
			_knotsPool.Add (item.Value);
			item.Value.gameObject.SetActive (false);
		}
		_knots.Clear ();
	}

	private void CreateKnots() {
		for (int i = 0; i < LevelData.Knots.Count; ++i) {
			SymbolsKnot knot = GetFreeKnot ();
			knot.InitKnot (LevelData.Knots [i]);
			// Dictionary.Add throws on a repeated Id.
			_knots.Add (knot.Id, knot);
		}
	}

	private void CreateLinks() {
		// Each pair is seen from both ends, and the ordered id turns the second visit into a
		// no-op. Every id in Links must belong to a knot of the level, or the position lookup
		// throws.
		for (int i = 0; i < _knots.Count; ++i) {
			SymbolsKnot knot = _knots[i];
			for (int j = 0; j < knot.Links.Count; j++) {
				string id = GetLinkId (knot.Id,knot.Links[j]);
				if (!_links.ContainsKey (id)) {
					SymbolsLink link = GetFreeLink ();
					link.InitLink (id,knot.transform.localPosition,_knots[knot.Links[j]].transform.localPosition);
					_links.Add (id,link);
				}
			}
		}
	}

	/// <summary>
	/// Smaller id first, so both directions share one key: (7, 3) and (3, 7) both give "3_7".
	/// </summary>
	private string GetLinkId(int id1,int id2) {
		if (id1 < id2) {
			return id1.ToString () + "_" + id2.ToString ();
		} else {
			return id2.ToString () + "_" + id1.ToString ();
		}
	}

	/// <summary>
	/// SymbolsKnot.OnDownSelector sends this message to the knot's grandparent, so KnotsContainer
	/// must be a direct child of this object. The branch taken depends on the clicked knot's state.
	/// </summary>
	public void OnKnotClicked(UnityEngine.Object knotObj) {
		if (_completed) {
			return;
		}
		SymbolsKnot knot = (SymbolsKnot)knotObj;
		// Clicking the path's end steps back one knot: it dims, leaves _path, its link to the new
		// end goes dark, and that knot becomes Last again without adding a count.
		if (knot.KnotState == SymbolsKnot.EKnotState.Last) {
			knot.TurnOff ();
			_path.RemoveAt (_path.Count - 1);
			if (_path.Count > 0) {
				SymbolsKnot prevKnot = _path [_path.Count - 1];
				TurnOffLinkBetweenKnots (knot,prevKnot);
				prevKnot.TurnLast (0);
			}
		} else if (knot.KnotState == SymbolsKnot.EKnotState.Prev) {
			SymbolsKnot prevKnot = _path [_path.Count - 1];
			if (!CanConnect (knot, prevKnot)) {
				knot.WrongClick ();
				return;
			}
			if (IsExistsLinkBetweenKnots (prevKnot, knot)) {
				knot.WrongClick ();
				return;
			}
			_path.Add (knot);
			TurnOnLinkBetweenKnots (knot,prevKnot);
			prevKnot.TurnPrev ();
			knot.TurnLast (1);
			CheckWinCondition ();
		} else {
			// An Off knot starts the path when the path is empty; otherwise it must list the
			// current end among its Links.
			if (_path.Count == 0 || CanConnect (knot,_path[_path.Count - 1])) {
				_path.Add (knot);
				if (_path.Count > 1) {
					_path [_path.Count - 2].TurnPrev ();
					TurnOnLinkBetweenKnots (knot,_path[_path.Count - 2]);
				}
				knot.TurnLast (1);
				CheckWinCondition ();
			} else {
				knot.WrongClick ();
			}
		}
	}

	/// <summary>
	/// Reads only knotA's Links, so adjacency is whatever the clicked knot declares.
	/// </summary>
	private bool CanConnect(SymbolsKnot knotA,SymbolsKnot knotB) {
		for (int i = 0; i < knotA.Links.Count; i++) {
			if (knotA.Links[i] == knotB.Id) {
				return true;
			}
		}
		return false;
	}

	private void TurnOnLinkBetweenKnots(SymbolsKnot knotA,SymbolsKnot knotB) {
		string id = GetLinkId (knotA.Id,knotB.Id);
		SymbolsLink link = _links [id];
		link.TurnOn ();
	}

	private void TurnOffLinkBetweenKnots(SymbolsKnot knotA,SymbolsKnot knotB) {
		string id = GetLinkId (knotA.Id,knotB.Id);
		SymbolsLink link = _links [id];
		link.TurnOff ();
	}

	private bool IsExistsLinkBetweenKnots(SymbolsKnot knotA,SymbolsKnot knotB) {
		string id = GetLinkId (knotA.Id,knotB.Id);
		// IsActive reads the link state, which TurnOn and TurnOff set before their fades begin.
		return _links.ContainsKey (id) && _links [id].IsActive ();
	}


	/// <summary>
	/// Gathers all direct children into a list first, then destroys each.
	/// </summary>
	private void RemoveChilderInGameObject(GameObject obj) {
		List<GameObject> childs = new List<GameObject> ();
		foreach (Transform child in obj.transform)
		{
			childs.Add (child.gameObject);
		}
		childs.ForEach( child => Destroy( child ) );
	}

	/// <summary>
	/// Win when every link is lit. Otherwise, if the path's end has no unlit link left, the path
	/// cannot go on: input is blocked, a sound plays, and the board rebuilds after one second.
	/// </summary>
	private void CheckWinCondition() {
		bool allActive = true;
		foreach (KeyValuePair<string,SymbolsLink> item in _links) {
			if (!item.Value.IsActive ()) {
				allActive = false;
				break;
			}
		}
		if (allActive) {
			_completed = true;
			OnWinMinigame ();
		} else {
			if (_path.Count > 0) {
				SymbolsKnot lastknot = _path [_path.Count - 1];
				bool hasEmptyLink = false;
				for (int i = 0; i < lastknot.Links.Count; i++) {
					if (!IsExistsLinkBetweenKnots (lastknot, _knots [lastknot.Links [i]])) {
						hasEmptyLink = true;
						break;
					}
				}
				if (!hasEmptyLink) {
					_completed = true;
					MusicManager.playSound ("symbols_dropoff");
					Invoke ("RestartMinigame",1f);
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds from the current LevelData, so a dead end restarts the same level.
	/// </summary>
	public override void RestartMinigame() {
		ReloadFromData ();
		_completed = false;
		CheckWinCondition ();
	}

	/// <summary>
	/// Lights every knot and link and reports a win, with the skip flag set.
	/// </summary>
	public override void SkipMinigame()
	{
		_skipped = true;
		_completed = true;
		for (int i=0;i<_knots.Count;++i) {
			_knots [i].TurnPrev ();
		}
		foreach (KeyValuePair<string,SymbolsLink> item in _links) {
			item.Value.TurnOn ();
		}
		OnWinMinigame ();
	}
	/// <summary>
	/// In edit mode only, draws each knot's declared links from the objects under KnotsContainer;
	/// an id with no matching knot draws its line to the world origin.
	/// </summary>
	void OnDrawGizmos() {
		if (!Application.isPlaying) {
			List<SymbolsKnot> _tmpKnots = new List<SymbolsKnot> ();
			foreach (Transform child in KnotsContainer.transform) {
				SymbolsKnot knot = child.GetComponent<SymbolsKnot>();
				_tmpKnots.Add (knot);
			}
			Gizmos.color = new Color (1f,0.5f,0.8f,1f);
			for (int i = 0; i < _tmpKnots.Count; i++) {
				for (int j = 0; j < _tmpKnots[i].Links.Count; j++) {
					Vector3 sourcePos = _tmpKnots [i].transform.position;
					Vector3 targetPos = new Vector3 (0f, 0f, 0f);
					for (int k = 0; k < _tmpKnots.Count; k++) {
						if (_tmpKnots [k].Id == _tmpKnots[i].Links[j]) {
							targetPos = _tmpKnots [k].transform.position;
							break;
						}
					}
					Gizmos.DrawLine (sourcePos,targetPos);
				}
			}
		}	
	}
}
