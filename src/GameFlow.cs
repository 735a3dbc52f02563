/*
 * The constructor registers each scene's name, menu, scene forms and dynamic forms, and only
 * MATCH3 also gets the pop-ups. OnSceneLoaded makes the non-dynamic views and indexes just the
 * FORM ones by id in _forms. Until OpenWaitingForms runs, OnOpenFormNeeded queues requests in
 * _waiting; after that, requests go straight to Open. Open finds or makes the view and activates
 * and shows it only when the controller's OpenForm returns true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using static UIConsts;

/// <summary>
/// Scenes and forms. When a scene loads, the views of its forms and pop-ups (its SceneData) are
/// made under its "UICanvas"; one frame later, when they have started (and the hidden ones hidden
/// themselves), the scene's menu form is shown and the forms asked for meanwhile are opened. A
/// dynamic form, or one the scene does not hold, is made when it is opened.
/// </summary>
public class GameFlow
{
	/// <summary>
	/// Cleared to none on every scene load.
	/// </summary>
	public static FORM_ID CurrentActiveWindowId = FORM_ID.NONE;
	public static GameObject CurrentActiveWindow;
	public static string SceneToTransit;

	/// <summary>
	/// FORM views are indexed in _forms by id. POP_UP views are made with the scene but never
	/// indexed, so Open cannot reach them.
	/// </summary>
	private const int FORM = 0;
	private const int POP_UP = 1;

	private List<SceneData> _scenes = new List<SceneData>();
	private SceneData _scene;
	private Transform _canvas;
	private Dictionary<FORM_ID, GameObject> _forms = new Dictionary<FORM_ID, GameObject>();
	/// <summary>
	/// Non-null only from a registered scene's load until OpenWaitingForms takes it; null means
	/// requests open at once.
	/// </summary>
	private List<EventData> _waiting;

	public GameFlow()
	{
		FORM_ID[] none = new FORM_ID[0];
		FORM_ID[] windows =
		{
			FORM_ID.OPTIONS_WINDOW, FORM_ID.EXIT_GAME_WINDOW, FORM_ID.CONFIRM_WINDOW, FORM_ID.HELP, FORM_ID.TUTOR,
			FORM_ID.SHOP, FORM_ID.LEADERBOARD, FORM_ID.DAILY_REWARDS, FORM_ID.SLOT_MACHINE, FORM_ID.SIMPLE_SLOT_MACHINE,
			FORM_ID.SELECTFRIENDS_WINDOW, FORM_ID.CONNECTFACEBOOK_WINDOW, FORM_ID.TROPHIES_WINDOW
		};
		// The in-level form list shared by both match-3 scenes: the common windows plus the forms
		// used inside a level.
		FORM_ID[] level = windows.Concat(new[]
		{
			FORM_ID.INVENTORY, FORM_ID.STATISTIC_WINDOW, FORM_ID.NOMOVE_WINDOW, FORM_ID.RESHUFFLE_ANIMATION,
			FORM_ID.FINISHLEVEL_WINDOW, FORM_ID.POWERUP_BUY, FORM_ID.RESURRECT_WINDOW, FORM_ID.LOOSE_WINDOW
		}).ToArray();
		// Pop-ups are built with the two-argument FormData, so they are neither dynamic nor given
		// an Id.
		List<FormData> popUps = POP_UP_NAMES.Select(name => new FormData(name, POP_UP)).ToList();
		FORM_ID[] dialogs = { FORM_ID.MINIGAME_WINDOW, FORM_ID.CAVE_BATTLE_WINDOW, FORM_ID.INTRO_OUTRO_WINDOW, FORM_ID.OUTRO, FORM_ID.MORE_GAMES };
		FORM_ID[] profiles = { FORM_ID.MAIN_MENU, FORM_ID.USER_SELECTION_WINDOW, FORM_ID.INPUT_WINDOW, FORM_ID.PLAY_WINDOW };
		FORM_ID[] profileDialogs = { FORM_ID.NEW_USER_WINDOW, FORM_ID.RELAXED_MODE, FORM_ID.MORE_GAMES, FORM_ID.OUTRO };

		AddScene(SCENE_ID.SPLASH_SCENE, FORM_ID.SPLASH_WINDOW, none, none);
		AddScene(SCENE_ID.MAINMENU, FORM_ID.RESTORE_MAIN_MENU, windows.Concat(profiles).Concat(new[] { FORM_ID.SPECIAL_PLAY_WINDOW }), profileDialogs);
		// MAP's menu is MAIN_MENU, which AddScene already adds, so Skip(1) drops MAIN_MENU (the
		// first profile entry) to avoid adding it twice.
		AddScene(SCENE_ID.MAP, FORM_ID.MAIN_MENU, windows.Concat(profiles.Skip(1)).Concat(new[] { FORM_ID.CHALLENGE_PLAY_WINDOW }), profileDialogs);
		// AddScene returns the scene so the pop-ups can be appended to MATCH3's list alone.
		AddScene(SCENE_ID.MATCH3, FORM_ID.MATCH3_MAIN_MENU, level.Concat(new[] { FORM_ID.SUPER_MAP_WINDOW,
			FORM_ID.SELLING_ITEMS, FORM_ID.FINLEY_WINDOW, FORM_ID.CAVE_STATISTIC_WINDOW }), dialogs).Forms.AddRange(popUps);
		AddScene(SCENE_ID.MATCH3_CHALLANGE, FORM_ID.CHALLENGE_MAIN_MENU, level.Concat(new[] { FORM_ID.CHALLENGE_PLAY_WINDOW,
			FORM_ID.CHALLENGE_STATISTIC_WINDOW }), dialogs);
		AddScene(SCENE_ID.CREDITS_SCENE, FORM_ID.CREDITS, none, none);
		AddScene(SCENE_ID.TEMP_SCENE, FORM_ID.TEMP_WINDOW, none, none);
		AddScene(SCENE_ID.TEST_MINIGAMES_SCENE, FORM_ID.TEST_MINIGAMES, new[] { FORM_ID.CONFIRM_WINDOW }, new[] { FORM_ID.MINIGAME_WINDOW });

		SceneManager.sceneLoaded += OnSceneLoaded;
		EventManager.OnOpenFormNeededEvent += OnOpenFormNeeded;
	}

	private SceneData AddScene(SCENE_ID id, FORM_ID menu, IEnumerable<FORM_ID> forms, IEnumerable<FORM_ID> dynamicForms)
	{
		SceneData scene = new SceneData(SCENE_NAMES[(int)id]);
		scene.Menu = FORM_NAMES[(int)menu];
		// The menu goes in first as a non-dynamic form, so it is always made on load and
		// OpenWaitingForms can find it by name.
		foreach (FORM_ID form in new[] { menu }.Concat(forms))
			AddForm(scene, form, false);
		foreach (FORM_ID form in dynamicForms)
			AddForm(scene, form, true);
		_scenes.Add(scene);
		return scene;
	}

	private void AddForm(SceneData scene, FORM_ID id, bool dynamic)
	{
		FormData form = new FormData(FORM_NAMES[(int)id], FORM, dynamic);
		form.Id = id;
		scene.Forms.Add(form);
	}

	private void OnSceneLoaded(Scene loaded, LoadSceneMode mode)
	{
		// Views indexed for the previous scene are dropped here, so lookups start empty.
		_forms.Clear();
		CurrentActiveWindow = null;
		CurrentActiveWindowId = FORM_ID.NONE;
		_scene = _scenes.Find(s => s.Name == loaded.name);
		GameObject canvas = GameObject.Find("UICanvas");
		_canvas = canvas == null ? null : canvas.transform;
		// An unregistered scene gets no views and no queue, so its form requests open at once and
		// create their views on demand.
		if (_scene == null)
		{
			_waiting = null;
			return;
		}
		foreach (FormData form in _scene.Forms)
		{
			if (form.Dynamic)
				continue;
			// If "UICanvas" is missing, _canvas is null and views are instantiated with no parent.
			GameObject go = CreateView(form.Name);
			if (form.Type == FORM)
				_forms[form.Id] = go;
		}
		_waiting = new List<EventData>();
		// GameFlow is not a MonoBehaviour, so the coroutine runs on GameManager.
		Singleton<GameManager>.Instance.StartCoroutine(OpenWaitingForms(_scene));
	}

	private IEnumerator OpenWaitingForms(SceneData scene)
	{
		// Waiting a frame lets each new view's Start run first. Otherwise a non-dynamic form shown
		// now would deactivate itself right after.
		yield return null;
		// If another registered scene loaded during that frame, this run stops, and that scene's
		// own coroutine handles its queue.
		if (scene != _scene)
			yield break;
		List<EventData> waiting = _waiting;
		// The queue is taken and nulled before opening. The menu request from ShowFormFromID and
		// any requests raised during the loop then open directly instead of being queued again or
		// added to the list being iterated.
		_waiting = null;
		ShowFormFromID(scene.Forms.Find(f => f.Name == scene.Menu).Id);
		foreach (EventData e in waiting)
			Open(e);
	}

	private GameObject CreateView(string name)
	{
		// With worldPositionStays false, the prefab keeps its local layout under the canvas.
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/" + name), _canvas, false);
		go.name = name;
		return go;
	}

	private void OnOpenFormNeeded(EventData e)
	{
		if (_waiting != null)
			_waiting.Add(e);
		else
			Open(e);
	}

	private void Open(EventData e)
	{
		FORM_ID id = (FORM_ID)e.Data["form"];
		GameObject go = GetFormFromID(id);
		// A dynamic form, or one not in this scene, is made now. It is marked Dynamic before its
		// Start runs and is indexed, so later opens reuse it until the next scene load.
		if (go == null)
		{
			go = CreateView(FORM_NAMES[(int)id]);
			((BaseUIController)go.GetComponent(CLASS_NAMES[(int)id])).Dynamic = true;
			_forms[id] = go;
		}
		BaseUIController controller = (BaseUIController)go.GetComponent(CLASS_NAMES[(int)id]);
		// When OpenForm returns false, the view is neither activated nor shown.
		if (controller.OpenForm(e))
		{
			go.SetActive(true);
			controller.Show();
		}
	}

	public GameObject GetFormFromID(FORM_ID id)
	{
		GameObject go;
		_forms.TryGetValue(id, out go);
		return go;
	}

	public void ShowFormFromID(FORM_ID id)
	{
		EventData e = new EventData("OnOpenFormNeededEvent");
		e.Data["form"] = id;
		// Going through OnOpenFormNeeded means that during a scene's first frame this request
		// waits in the queue too.
		OnOpenFormNeeded(e);
	}

	/// <summary>
	/// A window other than the scene's menu is open (menus never become the active window).
	/// </summary>
	public bool IsSomeWindow()
	{
		// activeInHierarchy makes a window count as closed once it or any parent is deactivated.
		return CurrentActiveWindow != null && CurrentActiveWindow.activeInHierarchy;
	}

	public SCENE_ID GetCurrentScene()
	{
		// An unregistered scene name gives IndexOf's -1, cast to SCENE_ID.
		return (SCENE_ID)Array.IndexOf(SCENE_NAMES, SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// Loads the scene in the background; OnSceneLoadEvent hands the load to the loader splash.
	/// </summary>
	public void TransitToScene(SCENE_ID id)
	{
		// SceneToTransit is set before the load starts, so listeners of the event can read the
		// target name.
		SceneToTransit = SCENE_NAMES[(int)id];
		EventData e = new EventData("OnSceneLoadEvent");
		e.Data["loadAsync"] = SceneManager.LoadSceneAsync(SceneToTransit);
		Singleton<GameManager>.Instance.EventManager.CallOnSceneLoadEvent(e);
	}

	public void RestoreSoundVolume()
	{
		MusicManager.setMusicVolume(Singleton<GameManager>.Instance.Settings.User.MusicVolume, 1f);
	}
}
