// The scenes' root objects, built in code as the Unity scenes would hold them (one builder per scene name, registered
// in UIConsts.SCENE_NAMES order, which is the build order). Every scene has a "Main Camera", a "UICamera" and a
// "UICanvas" whose world units are screen pixels (its centre at the screen centre), and an EventSystem.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	public static class Scenes
	{
		public static void RegisterAll()
		{
			foreach (string name in UIConsts.SCENE_NAMES)
			{
				string scene = name;
				Player.RegisterScene(scene, () => Build(scene));
			}
			// The Facebook SDK's example scenes, each holding its menu (internal to the game's assembly).
			foreach (string menu in new[] { "AccessTokenMenu", "AppEvents", "AppLinks" })
			{
				System.Type type = typeof(GameManager).Assembly.GetType("Facebook.Unity.Example." + menu);
				Player.RegisterScene(menu, () => new GameObject(menu).AddComponent(type));
			}
		}

		static void Build(string scene)
		{
			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>();
			camera.AddComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = false;
			camera.transform.position = new Vector3(0, 0, -10);
			var uiCamera = new GameObject("UICamera").AddComponent<Camera>();
			uiCamera.orthographicSize = Screen.height / 2f;
			uiCamera.depth = 1;
			uiCamera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10);
			var canvas = Rect("UICanvas", null, new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
			canvas.sizeDelta = new Vector2(Screen.width, Screen.height);
			var c = canvas.gameObject.AddComponent<Canvas>();
			c.renderMode = RenderMode.ScreenSpaceCamera;
			c.worldCamera = uiCamera;
			new GameObject("EventSystem").AddComponent<EventSystem>();

			switch (scene)
			{
				case "StartGameScene": StartGameScene(); break;
				case "MainMenu": MainMenu(camera.GetComponent<Camera>()); break;
				case "GameBoardScene":
				case "GameBoardChallengeScene":
					new GameObject("SuperMapCamera") { tag = "SuperMapCamera" }.AddComponent<Camera>();
					new GameObject("SuperMapCameraBig") { tag = "SuperMapCameraBig" }.AddComponent<Camera>();
					Board(camera.GetComponent<Camera>());
					break;
				case "LevelsListScene":
					Rect("LevelsList", canvas, Vector3.zero).gameObject.AddComponent<LevelsListGUI>();
					ChallengeLevels(canvas);
					break;
				case "MapScene": ChallengeLevels(canvas); break;
			}
		}

		/// <summary>
		/// The GameManager object lives on through every scene, and with it what it holds: the prefabs cache and the
		/// loader splash shown while a scene loads. The scene also holds the time-bomb.
		/// </summary>
		static void StartGameScene()
		{
			var manager = new GameObject("GameManager");
			manager.AddComponent<GameManager>();
			var cache = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/MatchPrefabsCache"), manager.transform);
			cache.name = "MatchPrefabsCache";
			var loaderCanvas = Rect("LoaderCanvas", manager.transform, new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
			loaderCanvas.gameObject.AddComponent<Canvas>().sortingOrder = 100;
			var loader = Rect("LoaderSplash", loaderCanvas, Vector3.zero).gameObject;
			loader.SetActive(false);
			var splash = loader.AddComponent<LoaderSplash>();
			splash.m_CanvasGroup = loader.AddComponent<CanvasGroup>();
			splash.m_UIBlocker = Rect("UIBlocker", loader.transform, Vector3.zero).gameObject.AddComponent<Image>();
			splash.m_Image = Rect("Spinner", loader.transform, Vector3.zero).gameObject.AddComponent<Image>();
			loader.SetActive(true);
			// the build-expiry flag, armed, with the length and date that the code gives it
			var timeBomb = new GameObject("TimeBomb");
			timeBomb.SetActive(false);
			timeBomb.AddComponent<TimeBomb>().BombActivated = true;
			timeBomb.SetActive(true);
		}

		/// <summary>
		/// The castle (RestoreScript: an old and a new part "u_<upgrade>_s|f" per upgrade, their art missing) and the
		/// restored castle that replaces it once every upgrade is bought (RestoreScript.IsFinal), on the weather
		/// background "MainMenuFon".
		/// </summary>
		static void MainMenu(Camera camera)
		{
			camera.orthographicSize = 5.4f;
			var fon = new GameObject("MainMenuFon");
			var weather = fon.AddComponent<WeatherController>();
			// each weather's ambience: the sound names that its code plays (the clips load as placeholders)
			weather.NormalSounds = new List<string> { "weather_sun", "Wind" };
			weather.FogSounds = new List<string> { "weather_wind" };
			weather.RainSounds = new List<string> { "Rain" };
			weather.HeavyRainSounds = new List<string> { "weather_strong_rain", "weather_strong_rain_thunder" };
			weather.NormalObjects = Child("NormalObjects", fon);
			weather.FogObjects = Child("FogObjects", fon);
			weather.RainObjects = Child("RainObjects", fon);
			weather.HeavyRainObjects = Child("HeavyRainObjects", fon);
			weather.DefaultObjects = Child("DefaultObjects", fon);
			// the heavy rain's lightning, flashed by WeatherController (it picks among the list, so one at least)
			weather.Lightnings = new List<GameObject> { Child("Lightning", weather.HeavyRainObjects) };
			weather.Lightnings[0].SetActive(false);
			var restore = new GameObject("Restore").AddComponent<RestoreScript>();
			var effect = Resources.Load<GameObject>("Prefabs/Effects/RestoreUpgradeEffect");
			restore.PreviewUpgradeEffectPrefab = effect;
			restore.RestoreUpgradeEffectPrefabs = new List<GameObject> { effect };
			restore.RestoreNightToDayPrefab = Resources.Load<GameObject>("Prefabs/Effects/RestoreNightToDay");
			foreach (string upgrade in Singleton<GameManager>.Instance.GameData.UpgradesList)
				foreach (string state in new[] { "_s", "_f" })
				{
					var part = Child("u_" + upgrade + state, restore.gameObject);
					part.AddComponent<SpriteRenderer>();
					restore.TempUpgrades.Add(part);
				}
			var restored = new GameObject("RestoreFinal").AddComponent<RestoreScript>();
			restored.IsFinal = true;
			restored.Masks.Add(Child("RestoredCastle", restored.gameObject));
		}

		/// <summary>
		/// The match-3 board: MatchManager (tagged, as MiniMap and SuperMap look it up) with its map loader, board and
		/// background objects, on the camera that BoardCameraScaler fits to the board.
		/// </summary>
		static void Board(Camera camera)
		{
			camera.gameObject.AddComponent<BoardCameraScaler>();
			var manager = new GameObject("MatchManager") { tag = "MatchManager" };
			manager.SetActive(false);
			var mm = manager.AddComponent<MatchManager>();
			var board = Child("Board", manager);
			mm.Map = board.AddComponent<MapLoader>();
			mm.BoardGameObject = board;
			mm.BoardBackgroundObject = new GameObject("BoardBackground");
			mm.Camera = camera;
			manager.SetActive(true);
		}

		/// <summary>
		/// The challenge levels (those whose map has leveltype "challenge"), one button each, pressed through
		/// ChallengeLevelsSelector.OnLevelPressed(level).
		/// </summary>
		static void ChallengeLevels(RectTransform canvas)
		{
			var selector = Rect("ChallengeLevels", canvas, new Vector3(0, -300, 0)).gameObject.AddComponent<ChallengeLevelsSelector>();
			foreach (int level in new[] { 66, 67 })
			{
				var button = Rect("ChallengeLevel_" + level, selector.transform, new Vector3((level - 66.5f) * 100, 0, 0)).gameObject.AddComponent<Button>();
				button.onClick.AddListener(() => selector.OnLevelPressed(level));
				Rect("Text", button.transform, Vector3.zero).gameObject.AddComponent<Text>().text = "Challenge " + level;
			}
		}

		static GameObject Child(string name, GameObject parent)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		static RectTransform Rect(string name, Transform parent, Vector3 localPosition)
		{
			var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
			rect.SetParent(parent, false);
			rect.localPosition = localPosition;
			return rect;
		}
	}
}
