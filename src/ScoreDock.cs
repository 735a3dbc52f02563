/*
 * Drives the match-3 score panel: it listens for point events from EventManager, adds points to
 * the player's StarPoints and animates the shown number toward that total. Each added score can
 * spawn a floating "+N" popup and, when animations are on, a particle moved along a spline by a
 * ZActionWorker ticked in Update. Three star bars fill from the thresholds in StarPointsNeeded,
 * and reaching one lights its glow, plays a sound and spawns an effect. Setup waits in TryInit
 * until the board scores exist; then Init resets the bars and fills the popup trigger texts.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScoreDock : MonoBehaviour
{
	/// <summary>
	/// One flag per star, set once its bar fills; a set flag makes UpdateStar skip that star from
	/// then on. ResetScores rebuilds it as three false entries.
	/// </summary>
	public List<bool> StarsObtained
	{
		get;
		set;
	}

	public List<PopupTrigger> PopupTriggers { get; set; }

	private const float CHANGE_SPEED = 0.07f;			// Seconds per point
	private const float MAX_TIME = 1.5f;				// seconds, do not allow animation takes more than this ammount of time
	public GameObject EffectPrefab;
	public GameObject LeanTweenObject;

	private Text _pointsText;
	/// <summary>
	/// _count is the target the tween runs toward; _currentCount is the value SetPointsForce last
	/// showed.
	/// </summary>
	private int _count;
	private int _currentCount;

	/// <summary>
	/// Masks, Stars, Glows, Lines, StarsWidths and LinesStarsWidths are indexed by star 0 to 2, so
	/// each needs at least three entries.
	/// </summary>
	public List<GameObject> Masks;
	public List<GameObject> Stars;
	public List<GameObject> Glows;
	public List<GameObject> Lines;
	public List<float> StarsWidths;
	public List<float> LinesStarsWidths;

	private static readonly Vector3 POINTS_POPUP_ANIM_END_OFFSET = new Vector3(0, 100, 0);
	private static readonly Vector3 DOUBLE_POINTS_OFFSET = new Vector3(0, 30, 0);

	public GameObject CaveLevelTextPrefab;

	private GameObject _popupPrefab;
	private GameObject _popupPrefabParticle;
	private ZActionWorker _worker;

	void Awake()
	{
		_worker = new ZActionWorker();
		// Subscribed here and removed in OnDestroy, which OnCaveLevel also calls to stop score
		// updates.
		EventManager.OnPointsCountChangedEvent += OnPointsCountChanged;
		EventManager.OnAddScorePoints += OnAddScorePoints;

		_popupPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/AddScorePointsAnim", typeof(GameObject)) as GameObject;
		_popupPrefabParticle = Resources.Load("Prefabs/Match3/Board/Effects/ScroreTrail_particle", typeof(GameObject)) as GameObject;
	}

	void OnDestroy()
	{
		EventManager.OnPointsCountChangedEvent -= OnPointsCountChanged;
		EventManager.OnAddScorePoints -= OnAddScorePoints;
	}

	private void OnAddScorePoints(EventData e)
	{
		// Needs integer "points", "x" and "y". Optional keys: "dontneedanim" (any value) skips the
		// popup, "popuptext" replaces the "+N" label, "useOffset" moves the popup up by 30, and
		// "force" sets the number at once instead of tweening.
		int count = (int)e.Data["points"];
		bool noAnim = e.Data.ContainsKey("dontneedanim");
		var popuptext = string.Empty;
		if(e.Data.ContainsKey("popuptext"))
		{
			popuptext = (string)e.Data["popuptext"];
		}
		Vector3 spawnPos = new Vector2((int)e.Data["x"], (int)e.Data["y"]);
		var useOffset = false;
		if(e.Data.ContainsKey("useOffset"))
		{
			useOffset = (bool)e.Data["useOffset"];
		}
		if (useOffset)
		{
			spawnPos += DOUBLE_POINTS_OFFSET;
		}

		GameObject popupObject = null;
		Text popupText = null;
		GameObject popupParticle = null;
		if (!noAnim)
		{
			popupObject = Instantiate(_popupPrefab, transform.position, transform.rotation);
			// spawnPos is applied as a local position under this object's grandparent.
			popupObject.transform.SetParent(transform.parent.transform.parent, false);
			popupObject.transform.localPosition = spawnPos;
			popupParticle = popupObject.transform.Find("Text").gameObject;
			popupText = popupParticle.GetComponent<Text>();
			if (popuptext == string.Empty)
				popupText.text = string.Format("+{0}", count);
			else
				popupText.text = popuptext;
			// Starts invisible; the textAlpha tweens below fade it in and out.
			var c = popupText.color;
			c.a = 0;
			popupText.color = c;
		}

		// Points are added before the display is refreshed, so both handlers below read the new
		// total.
		Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints += count;

		UpdateStarsReal(Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints);
		if (e.Data.ContainsKey("force"))
		{
			OnPointsCountChanged2(e);
		}
		else
		{
			OnPointsCountChanged(e);
		}

		if (!noAnim)
		{
			LeanTween.moveLocal(popupObject, spawnPos + POINTS_POPUP_ANIM_END_OFFSET, 1).setEase(LeanTweenType.easeOutQuad);

			if (Singleton<GameManager>.Instance.Player.ShowAnimations)
			{
				var p = Instantiate(_popupPrefabParticle, transform.position, transform.rotation);
				p.transform.SetParent(gameObject.transform, false);
				// The particle is parented to this object rather than the grandparent, so spawnPos
				// is shifted by this object's local position.
				spawnPos += transform.localPosition * -1;
				p.transform.localPosition = spawnPos;
				// Picks one of "chip_get_1" to "chip_get_3"; Random.Range with int arguments
				// excludes the upper bound 4.
				var points = Singleton<GameManager>.Instance.GameData.XMLSplineData[string.Format("chip_get_{0}", Random.Range(1, 4))];
				var moveSpline = new MoveSplineAction(p, points, spawnPos, Vector3.zero, 1);
				_worker.AddParalelAction(moveSpline);
				Destroy(p, 2);
			}else
			{
				popupObject.transform.Find("Particle System").gameObject.SetActive(false);
			}
			LeanTween.textAlpha(popupText.GetComponent<RectTransform>(), 1, 0.2f);
			// Fades in over 0.2 s and fades out from 0.75 s to 0.95 s; the object is destroyed at
			// 1.1 s, after the 1 s rise ends.
			LeanTween.textAlpha(popupText.GetComponent<RectTransform>(), 0, 0.2f).setDelay(0.75f);

			Destroy(popupObject, 1.1f);
		}
	}

	public void OnCaveLevel()
	{
		// Unsubscribes from point events and hides the panel; the cave-level text takes its place
		// as last sibling, so it draws on top.
		OnDestroy();
		gameObject.SetActive(false);
		var caveLevelText = Instantiate(CaveLevelTextPrefab, CaveLevelTextPrefab.transform.position, Quaternion.identity);
		caveLevelText.transform.SetParent(transform.parent, false);
		caveLevelText.transform.SetAsLastSibling();
	}

	void Update()
	{
		_worker.UpdateActions(Time.deltaTime);
	}

	void OnPointsCountChanged(EventData e)
	{
		int count = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
		SetPoints(count);
	}

	void OnPointsCountChanged2(EventData e)
	{
		int count = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
		SetPointsForce(count);
	}

	void Start()
	{
		TryInit();
	}

	void TryInit()
	{
		// Retries every 0.5 s until the board data and scores exist, because Init reads
		// StarPointsNeeded and StarPoints.
		if (Singleton<GameManager>.Instance.Player.MatchBoardData != null &&
			Singleton<GameManager>.Instance.Player.MatchBoardData.Scores != null)
			Init();
		else
			Invoke("TryInit", 0.5f);
	}

	void Init()
	{
		if (Singleton<GameManager>.Instance.Settings.LevelsInfo.ContainsKey(Singleton<GameManager>.Instance.Player.CurrentLevelNumber)
			&& Singleton<GameManager>.Instance.Settings.LevelsInfo[Singleton<GameManager>.Instance.Player.CurrentLevelNumber].LevelType == BoardType.Cave)
		{
			OnCaveLevel();
		}

		StarsObtained = new List<bool>();
		transform.Find("ScoreText").GetComponent<Text>().text = Localer.GetText("Score");

		_pointsText = transform.Find("PointsText").GetComponent<Text>();
		// _pointsText must be set first, because ResetScores calls SetPointsForce.
		ResetScores();
		// A restored level jumps straight to the saved total with no tween.
		if (Singleton<GameManager>.Instance.Player.MatchBoardData.RestoreLevelFromSavedState)
		{
			int count = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
			SetPointsForce(count);
		}
	}

	private void ResetScores()
	{
		StarsObtained.Clear();
		for (var i = 0; i < 3; ++i)
			StarsObtained.Add(false);
		for (var i=0; i < 3; ++i)
			Glows[i].SetActive(false);

		_count = 0;
		
		SetPointsForce(_count);

		PopupTriggers = new List<PopupTrigger>();

		string PointsNeededText = Localer.GetText("PointsNeeded");
		int points = 0;
		// Children SPP_0 to SPP_2 each show the points needed for their star, with "{0}" in the
		// localized text replaced by the threshold.
		for (var i=0; i < 3; ++i)
		{
			PopupTrigger trigger = transform.Find("SPP_" + i.ToString()).GetComponent<PopupTrigger>();
			PopupTriggers.Add(trigger);

			points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i];

			string text = PointsNeededText.Replace("{0}", points.ToString());

			trigger.SetText(text + " " + Localer.GetText("pts"));
			trigger.GetPopupScript().DirectionX = 1;
			trigger.GetPopupScript().ExtraDX = 0.6f;
			trigger.GetPopupScript().DirectionY = -1;
			trigger.GetPopupScript().ExtraDY = 0;
		}
	}

	private void SetPointsForce(int points)
	{
		// Shows points at once, refreshes all three bars and raises OnScoreTextUpdatedEvent; the
		// tween in SetPoints calls this on each step.
		_currentCount = points;
		_pointsText.text = points.ToString();

		for (var i=0; i < 3; ++i)
			UpdateStar(i, points);

		EventData eData = new EventData("OnScoreTextUpdatedEvent");
		eData.Data["points"] = points;
		Singleton<GameManager>.Instance.EventManager.CallOnScoreTextUpdatedEvent(eData);

	}

	private void SetPoints(int count)
	{
		_count = count;

		UpdateStarsReal(count);

		// Cancels any running count tween, so the new one starts from the last shown value.
		LeanTween.cancel(LeanTweenObject);
		// Example: 100 to 120 gives 20 × 0.07 = 1.4 s; 100 to 200 would give 7 s and is capped at
		// 1.5 s.
		float time = CHANGE_SPEED * Mathf.Abs(_count - _currentCount);
		if (time > MAX_TIME) time = MAX_TIME;
		// Each update truncates the float to int before it is shown.
		LeanTween.value(LeanTweenObject, _currentCount, _count, time)
			   .setOnUpdate((float val) =>
				{
					SetPointsForce((int)val);
				});
	}

	private void UpdateStarsReal(int count)
	{
		// Scans from the highest threshold down and stores the first star reached; if none is
		// reached, Stars stays unchanged.
		for (var i = 2; i >= 0; --i)
		{ 
			if (Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i] <= count)
			{
				Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.Stars = i + 1;
				break;
			}
		}
	}

	private void UpdateStar(int number, int points)
	{
		if (Singleton<GameManager>.Instance.Player.MatchBoardData == null || StarsObtained[number])
			return;

		float maxPoints = 0;
		if (number > 0)
		{
			// Each bar covers only the band between the previous threshold and its own. Example:
			// thresholds 1000, 2500, 4000 with 1800 points give star 1 800/1500 ≈ 0.53, and star 2
			// gets -700, which is clamped to 0.
			maxPoints = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[number] - Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[number - 1];
			points -= Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[number - 1];
		}
		else
		{
			maxPoints = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[0];
		}

		if (points < 0)
			points = 0;

		// maxPoints is a float, so this division is not truncated.
		float koef = points / maxPoints;

		if (koef > 1)
			koef = 1;

		// The moving line marker is hidden when the bar is empty or full.
		if (koef == 1 || koef == 0)
			Lines[number].SetActive(false);
		else
			Lines[number].SetActive(true);
		Lines[number].transform.localPosition = new Vector3(LinesStarsWidths[number] * koef, 0, 0);

		// koef is now the unfilled fraction; 0 means this star has just been reached.
		koef = 1-koef;

		if (koef == 0)
		{
			// The sound is skipped while LastLevelWinTrigger is set.
			if(!Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger)
				MusicManager.playSound("new_star_achieved");
			StarsObtained[number] = true;
			Glows[number].SetActive(true);
			CreateEffect(number);
		}

		// The mask width is StarsWidths times the filled fraction.
		float res = StarsWidths[number] * (1 - koef);

		Masks[number].transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, res);
	}

	public void ActivateTriggers()
	{
		// Does nothing while the panel is hidden, as after OnCaveLevel.
		if (!gameObject.activeSelf)
			return;

		for (var i=0; i < PopupTriggers.Count; ++i)
		{
			PopupTriggers[i].SetActive(true);

		}			
	}

	public void DeactivateTriggers()
	{
		if (!gameObject.activeSelf)
			return;

		for (var i=0; i < PopupTriggers.Count; ++i)
			PopupTriggers[i].SetActive(false);
	}

	private void CreateEffect(int starNumber)
	{
		// The effect sits at the centre of the star's glow, scaled 1.5 in x and y, and is
		// destroyed after 4 seconds.
		GameObject effect = Instantiate(EffectPrefab, new Vector3(0, 0, 0), Quaternion.identity);
		effect.transform.SetParent(Glows[starNumber].transform);
		effect.transform.localScale = new Vector3(MAX_TIME, MAX_TIME, 1);
		effect.transform.localPosition = new Vector3(0, 0, 0);
		Destroy(effect, 4);

		// Pulses the star up to 1.1 scale and back with a ping-pong loop.
		LeanTween.scale(Stars[starNumber], new Vector3(1.1f, 1.1f, 1f), 0.2f).setLoopPingPong().setLoopCount(2).setEase(LeanTweenType.easeInOutSine);
	}
}
