// Stand-in of Unity's Animator, Collider2D, Gizmos and immediate-mode GUI (Unity engine): holders and no-ops, nothing is drawn;
// GUI keeps the labels of the frame's OnGUI pass for the host to print; see README.md.
namespace UnityEngine
{
	public sealed class Animator : Behaviour
	{
		string m_State;
		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { m_State = stateName; }
		public void Rebind() { m_State = null; }
	}

	public class Collider2D : Behaviour { }

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public sealed class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public sealed class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		static readonly System.Collections.Generic.List<string> s_Labels = new System.Collections.Generic.List<string>();

		/// <summary>The texts that the last OnGUI pass drew, in order.</summary>
		public static string[] Labels { get { return s_Labels.ToArray(); } }
		internal static void BeginFrame() { s_Labels.Clear(); }

		public static void Label(Rect position, string text) { s_Labels.Add(text); }
		public static void Label(Rect position, string text, GUIStyle style) { s_Labels.Add(text); }
	}
}
