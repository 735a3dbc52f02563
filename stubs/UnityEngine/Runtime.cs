// Stand-in of Unity's Application, Debug, Time, Input, Screen, Cursor, PlayerPrefs and Camera (Unity engine); see README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum CursorMode { Auto, ForceSoftware }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		LeftShift = 304, LeftControl = 306, Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Application
	{
		/// <summary>
		/// Fixed answers whatever the machine or project: not the editor, a Windows player and
		/// version "1.0"; Unity reports the real platform and the version set in the player
		/// settings.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static string version { get { return "1.0"; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		/// <summary>A folder under the user's home; the environment variable UNITY_PERSISTENT_DATA_PATH points it elsewhere.</summary>
		public static string persistentDataPath
		{
			get
			{
				var p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "unity3d-game");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		static bool s_QuitCancelled;
		/// <summary>Sends OnApplicationQuit to the live behaviours; unless one calls CancelQuit, the host ends its loop.</summary>
		public static void Quit()
		{
			s_QuitCancelled = false;
			Player.SendToAll("OnApplicationQuit");
			if (s_QuitCancelled) return;
			Player.Quitting = true;
			Debug.Log("Application.Quit");
		}
		public static void CancelQuit() { s_QuitCancelled = true; }
		/// <summary>
		/// OpenURL only writes the address to the console and CaptureScreenshot writes no file;
		/// Unity opens the address in a browser and saves a PNG.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		public static void CaptureScreenshot(string filename) { }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// realtimeSinceStartup advances by the frame lengths the host passes, not by wall-clock
		/// time as in Unity, and timeSinceLevelLoad equals time rather than restarting at each
		/// scene load.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get { return time; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void Advance(float seconds)
		{
			frameCount++;
			unscaledDeltaTime = seconds;
			unscaledTime += seconds;
			realtimeSinceStartup += seconds;
			deltaTime = seconds * timeScale;
			time += deltaTime;
		}
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>Holds what the host sets: mouse position and buttons, keys, touches.</summary>
	public static class Input
	{
		static readonly bool[] s_Buttons = new bool[3], s_Down = new bool[3], s_Up = new bool[3];
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>(), s_KeysUp = new HashSet<KeyCode>();
		static readonly List<Touch> s_Touches = new List<Touch>();

		public static Vector3 mousePosition { get; set; }
		public static bool anyKeyDown { get { return s_KeysDown.Count > 0 || s_Down.Any(b => b); } }
		public static bool GetMouseButton(int button) { return s_Buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return s_Down[button]; }
		public static bool GetMouseButtonUp(int button) { return s_Up[button]; }
		public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }
		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }

		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed && !s_Buttons[button]) s_Down[button] = true;
			if (!pressed && s_Buttons[button]) s_Up[button] = true;
			s_Buttons[button] = pressed;
		}
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && s_Keys.Add(key)) s_KeysDown.Add(key);
			if (!pressed && s_Keys.Remove(key)) s_KeysUp.Add(key);
		}
		internal static void Reset()
		{
			mousePosition = Vector3.zero;
			for (int i = 0; i < 3; i++) s_Buttons[i] = false;
			s_Keys.Clear();
			s_Touches.Clear();
			EndFrame();
		}
		internal static void EndFrame()
		{
			for (int i = 0; i < 3; i++) s_Down[i] = s_Up[i] = false;
			s_KeysDown.Clear();
			s_KeysUp.Clear();
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1366;
		public static int height { get; set; } = 768;
		public static bool fullScreen { get; set; }
		public static Resolution[] resolutions
		{
			// A fixed list of three resolutions; Unity lists the modes the monitor supports.
			get { return new[] { new Resolution { width = 1024, height = 768 }, new Resolution { width = 1366, height = 768 }, new Resolution { width = 1920, height = 1080 } }; }
		}
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
	}

	/// <summary>A dictionary saved as a file under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath))
					{
						int i = line.IndexOf('=');
						if (i > 0) s_Values[line.Substring(0, i)] = line.Substring(i + 1);
					}
				return s_Values;
			}
		}
		/// <summary>
		/// Every set or delete rewrites the whole file at once; Unity keeps changes in memory until
		/// Save is called or the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); Save(); }
		public static int GetInt(string key, int defaultValue = 0) { string v; int r; return Values.TryGetValue(key, out v) && int.TryParse(v, out r) ? r : defaultValue; }
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static string GetString(string key, string defaultValue = "") { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void Save() { File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "=" + kv.Value)); }
	}

	/// <summary>Orthographic screen/world conversion; Camera.main is the enabled camera tagged MainCamera.</summary>
	public class Camera : Behaviour
	{
		public delegate void CameraCallback(Camera cam);
		public static CameraCallback onPostRender;
		public float orthographicSize = 5f;
		public bool orthographic = true;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public Color backgroundColor;
		public float depth;
		public int cullingMask = -1;

		public static Camera main
		{
			get
			{
				foreach (var go in GameObject.s_All)
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					var c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		/// <summary>
		/// Both conversions treat the camera as unrotated and orthographic whatever the
		/// orthographic field says; Unity uses the camera's full transform, and a perspective
		/// projection when it is not orthographic.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			float h = orthographicSize, w = orthographicSize * aspect;
			return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * w, c.y + (p.y / Screen.height * 2f - 1f) * h, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var c = transform.position;
			float h = orthographicSize, w = orthographicSize * aspect;
			return new Vector3(((p.x - c.x) / w + 1f) * 0.5f * Screen.width, ((p.y - c.y) / h + 1f) * 0.5f * Screen.height, p.z - c.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
		public Vector3 WorldToViewportPoint(Vector3 p) { return ScreenToViewportPoint(WorldToScreenPoint(p)); }
		public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(ViewportToScreenPoint(p)); }
	}
}
