// Stand-in of UnityEngine.SceneManagement (Unity engine): a scene is built by the builder that the host registers for its name; see README.md.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		static int s_NextHandle = 1;
		internal static readonly Scene DontDestroy = new Scene("DontDestroyOnLoad", -1);
		readonly string m_Name;
		readonly int m_Index;
		internal readonly int handle;

		internal Scene(string name, int index) { m_Name = name; m_Index = index; handle = s_NextHandle++; }
		public string name { get { return m_Name; } }
		public int buildIndex { get { return m_Index; } }
		public bool IsValid() { return handle != 0; }
	}

	public static class SceneManager
	{
		internal static Scene s_Active = new Scene("", -1);
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		internal static void ClearLoaded() { sceneLoaded = null; }
		/// <summary>
		/// Always reports Single here; Unity passes the mode the scene was actually loaded with.
		/// </summary>
		internal static void RaiseLoaded(Scene s) { if (sceneLoaded != null) sceneLoaded(s, LoadSceneMode.Single); }
		public static Scene GetActiveScene() { return s_Active; }
		public static void LoadScene(string sceneName) { Player.RequestScene(sceneName); }
		public static void LoadScene(int sceneBuildIndex) { Player.RequestScene(Player.SceneName(sceneBuildIndex)); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Player.RequestScene(sceneName); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Player.RequestScene(Player.SceneName(sceneBuildIndex)); }
	}
}
