// Stand-in of Unity's asset types (Unity engine): missing art loads as blank placeholders; see README.md.
using System;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		internal int m_Width = 100, m_Height = 100;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public Color GetPixel(int x, int y)
		{
			// A coordinate outside the texture gives Color.clear in this stub, and so does every
			// pixel of a texture with no pixels set, while Unity clamps or repeats an out-of-range
			// coordinate by the texture's wrap mode.
			if (m_Pixels == null || x < 0 || y < 0 || x >= m_Width || y >= m_Height) return Color.clear;
			return m_Pixels[y * m_Width + x];
		}
		public Color[] GetPixels() { return m_Pixels == null ? new Color[m_Width * m_Height] : (Color[])m_Pixels.Clone(); }
		public void SetPixel(int x, int y, Color c)
		{
			if (m_Pixels == null) m_Pixels = new Color[m_Width * m_Height];
			if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = c;
		}
		public void SetPixels(Color[] colors) { m_Pixels = (Color[])colors.Clone(); }
		public void Apply() { }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name };
		}
		internal static Sprite Blank(string name)
		{
			var tex = new Texture2D(100, 100) { name = name };
			var s = Create(tex, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
			s.name = name;
			return s;
		}
	}

	public sealed class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; internal set; } = 1f;
	}

	public sealed class Font : Object { }

	public sealed class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader in this stub, unlike Unity, which returns null when no
		/// shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { name = source.name; color = source.color; shader = source.shader; mainTexture = source.mainTexture; }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public void SetFloat(string propertyName, float value) { }
		/// <summary>
		/// SetFloat and SetColor ignore their arguments in this stub, while Unity sets the named
		/// shader property; so SetColor with "_Color" changes color in Unity but leaves it as it
		/// was here.
		/// </summary>
		public void SetColor(string propertyName, Color value) { }
	}

	public sealed class MovieTexture : Texture
	{
		// A missing movie (the placeholder) is blank and silent: it has no sound track.
		public AudioClip audioClip { get; internal set; }
		public bool isPlaying { get; private set; }
		public float duration { get { return audioClip != null ? audioClip.length : 0f; } }
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}
}
