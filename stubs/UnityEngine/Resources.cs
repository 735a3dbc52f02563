// Stand-in of UnityEngine.Resources (Unity engine): files under the Resources folder beside the game; views are
// <path>.prefab.json, ScriptableObjects <path>.asset.json, text assets <path>.xml|.tmx|.txt|.json|.bytes; missing art is a blank placeholder. See README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static readonly string[] s_TextExtensions = { ".xml", ".tmx", ".txt", ".json", ".bytes" };

		/// <summary>The Resources folder beside the game assembly.</summary>
		public static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			path = path.Replace('\\', '/').Trim('/');
			var key = path + "|" + type.FullName;
			Object found;
			if (s_Cache.TryGetValue(key, out found) && found != null) return found;
			found = LoadUncached(path, type);
			s_Cache[key] = found;
			return found;
		}

		static Object LoadUncached(string path, Type type)
		{
			var full = Path.Combine(Root, path);
			var last = path.Substring(path.LastIndexOf('/') + 1);
			bool any = type == typeof(Object);
			if ((any || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && File.Exists(full + ".prefab.json"))
			{
				var go = Views.LoadPrefab(full + ".prefab.json");
				return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
			}
			if ((any || typeof(ScriptableObject).IsAssignableFrom(type)) && File.Exists(full + ".asset.json"))
				return Views.LoadAsset(full + ".asset.json");
			if (any || type == typeof(TextAsset))
			{
				foreach (var ext in s_TextExtensions)
					if (File.Exists(full + ext)) return new TextAsset(File.ReadAllText(full + ext)) { name = last };
				if (type == typeof(TextAsset)) return null;
			}
			if (any)
			{
				if (path.StartsWith("Sounds/", StringComparison.OrdinalIgnoreCase)) type = typeof(AudioClip);
				else if (path.StartsWith("Fonts/", StringComparison.OrdinalIgnoreCase)) type = typeof(Font);
				else type = typeof(GameObject);
			}
			// Unity's Resources.Load gives null when nothing at the path fits the type; here a
			// blank placeholder of the asked kind comes back instead, with null only for a
			// TextAsset or a type Placeholder does not handle.
			return Placeholder(type, last);
		}

		internal static Object Placeholder(Type type, string name)
		{
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var go = new GameObject(name, true);
				go.AddComponent(typeof(SpriteRenderer));
				((SpriteRenderer)go.GetComponent(typeof(SpriteRenderer))).sprite = Sprite.Blank(name);
				return type == typeof(GameObject) ? (Object)go : go.GetComponent(type);
			}
			if (type == typeof(Sprite)) return Sprite.Blank(name);
			if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(100, 100) { name = name };
			if (type == typeof(AudioClip)) return new AudioClip { name = name };
			if (type == typeof(Font)) return new Font { name = name };
			if (type == typeof(MovieTexture)) return new MovieTexture { name = name };
			if (type == typeof(Material)) return new Material((Shader)null) { name = name };
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			var dir = Path.Combine(Root, path.Replace('\\', '/').Trim('/'));
			if (!Directory.Exists(dir)) return new T[0];
			return Directory.GetFiles(dir).Select(f => Path.GetFileName(f))
				.Select(f => f.EndsWith(".prefab.json") ? f.Substring(0, f.Length - 12) : f.EndsWith(".asset.json") ? f.Substring(0, f.Length - 11) : Path.GetFileNameWithoutExtension(f))
				.Distinct().Select(n => Load(path.TrimEnd('/') + "/" + n, typeof(T)) as T).Where(o => o != null).ToArray();
		}

		public static Object GetBuiltinResource(Type type, string path) { return Placeholder(type, path); }
		public static T GetBuiltinResource<T>(string path) where T : Object { return (T)Placeholder(typeof(T), path); }
		/// <summary>
		/// UnloadUnusedAssets returns an already finished operation and UnloadAsset does nothing;
		/// Unity frees unused assets, or the given one, from memory.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
		public static void UnloadAsset(Object assetToUnload) { }
	}
}
