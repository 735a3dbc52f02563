using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Lives from StartGameScene on through every scene and owns the game's data, the profiles, the
/// events and the scene and form flow. A later copy (StartGameScene loaded again) removes itself.
/// </summary>
public class GameManager : Singleton<GameManager>
{
	public PlayerSettings Settings;
	public EventManager EventManager;
	public GameData GameData;
	public GameFlow GameFlow;
	public ZStat ServerStatistic;
	public FacebookManager Facebook;
	public AtlasFramesCache AtlasFramesCache;
	public MatchPrefabsCache PrefabsCache;
	public Dictionary<GameData.ItemType, Sprite> ItemSprites;
	public bool allowQuit;
	public bool isNeedReminder;

	private string _tutorialId;

	/// <summary>
	/// The current profile, the same object as Settings.User.
	/// </summary>
	public UserData Player { get { return Settings.User; } }

	protected override void Awake()
	{
		base.Awake();
		if (Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		EventManager = new EventManager();
		GameData = new GameData();
		GameData.Load();
		Settings = new PlayerSettings();
		GameFlow = new GameFlow();
		ServerStatistic = new ZStat();
		Facebook = new FacebookManager();
		AtlasFramesCache = new AtlasFramesCache();
		ItemSprites = new Dictionary<GameData.ItemType, Sprite>();
		foreach (GameData.ItemType item in Enum.GetValues(typeof(GameData.ItemType)))
			ItemSprites[item] = AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.ITEMS_ATLAS, item + ".png");
		SceneManager.sceneLoaded += OnSceneLoaded;
		EventManager.OnTrophyCompletedEvent += OnTrophyCompleted;
	}

	/// <summary>
	/// A completed trophy pays its reward in gold.
	/// </summary>
	private void OnTrophyCompleted(EventData e)
	{
		Player.AddGoldGlobal(GameData.XMLtrophiesData[(ETrophyType)e.Data["type"]].Reward, false);
	}

	void Start()
	{
		GameFlow.TransitToScene(UIConsts.SCENE_ID.SPLASH_SCENE);
	}

	/// <summary>
	/// Closing the game asks first through the exit window; once that allows it, the profiles are saved.
	/// </summary>
	void OnApplicationQuit()
	{
		if (!allowQuit)
		{
			Application.CancelQuit();
			EventData e = new EventData("OnOpenFormNeededEvent");
			e.Data["form"] = UIConsts.FORM_ID.EXIT_GAME_WINDOW;
			EventManager.CallOnOpenFormNeededEvent(e);
			return;
		}
		Settings.Save(true);
	}

	/// <summary>
	/// The main menu plays the profile's next level; with no profile yet, it asks for one first.
	/// </summary>
	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		EventManager.OnHideWindowEvent -= OnFirstProfileMade;
		if (scene.name == UIConsts.SCENE_NAMES[(int)UIConsts.SCENE_ID.MAINMENU])
			Player.CurrentLevelNumber = Player.GetNextLevelToPlay();
		if (scene.name == UIConsts.SCENE_NAMES[(int)UIConsts.SCENE_ID.MAINMENU] && Player.Name == PlayerSettings.DEFAULT_USER)
		{
			EventData e = new EventData("OnOpenFormNeededEvent");
			e.Data["form"] = UIConsts.FORM_ID.NEW_USER_WINDOW;
			e.Data["isforce"] = true;
			EventManager.CallOnOpenFormNeededEvent(e);
			EventManager.OnHideWindowEvent += OnFirstProfileMade;
		}
	}

	/// <summary>
	/// The main menu's forms were made before there was a profile (the daily rewards take the login day of the
	/// profile current then): once the new profile is made and its mode chosen, the main menu loads again for it.
	/// </summary>
	private void OnFirstProfileMade(EventData e)
	{
		if (Player.Name == PlayerSettings.DEFAULT_USER)
			return;
		EventManager.OnHideWindowEvent -= OnFirstProfileMade;
		GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
	}

	/// <summary>
	/// Opens the tutorial window for tutorial id and marks it shown, unless tutorials are off or,
	/// with checkShowed, the player has already seen it.
	/// </summary>
	public void ShowTutorial(string id, bool checkShowed = true)
	{
		if (!Player.Tutorials || (checkShowed && Player.IsTutorialShowed(id)))
			return;
		Player.SetTutorialShowed(id);
		_tutorialId = id;
		EventData e = new EventData("OnOpenFormNeededEvent");
		e.Data["form"] = UIConsts.FORM_ID.TUTOR;
		e.Data["id"] = id;
		EventManager.CallOnOpenFormNeededEvent(e);
	}

	public void ShowTutorialDelayed(string id, float delay, bool checkShowed = true)
	{
		StartCoroutine(ShowTutorialCoroutine(id, delay, checkShowed));
	}

	private IEnumerator ShowTutorialCoroutine(string id, float delay, bool checkShowed)
	{
		yield return new WaitForSeconds(delay);
		ShowTutorial(id, checkShowed);
	}

	/// <summary>
	/// Closes tutorial id, or with an empty id the last one shown.
	/// </summary>
	public void HideTutorial(string id)
	{
		EventData e = new EventData("OnTutorialCloseNeededEvent");
		e.Data["id"] = id == string.Empty ? _tutorialId : id;
		EventManager.CallOnTutorialCloseNeededEvent(e);
	}
}
