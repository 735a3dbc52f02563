// Stand-in of Unity's Animator, Collider2D, Gizmos and immediate-mode GUI (Unity engine): holders and no-ops, nothing is drawn; see README.md.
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
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
	}
}
