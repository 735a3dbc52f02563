// The start: plays the Unity player's part. Registers a builder for each scene, loads StartGameScene, runs frames
// and reads commands from standard input (or from the file named as the argument), one a line; '#' starts a comment.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	public static class Program
	{
		public const float FrameTime = 1f / 30f;

		public static int Main(string[] args)
		{
			Console.OutputEncoding = Encoding.UTF8;
			Scenes.RegisterAll();
			UnityEngine.SceneManagement.SceneManager.LoadScene(0);
			Run(0.5f);
			var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			string line;
			while (!Player.QuitRequested && (line = input.ReadLine()) != null)
			{
				int hash = line.IndexOf('#');
				if (hash >= 0) line = line.Substring(0, hash);
				line = line.Trim();
				if (line.Length == 0) continue;
				try { Execute(line); }
				catch (Exception e) { Console.WriteLine("Error: " + e.Message); }
			}
			return 0;
		}

		/// <summary>Runs frames of 1/30 s for that much game time.</summary>
		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds && !Player.QuitRequested; t += FrameTime) Player.Frame(FrameTime);
		}

		public static void Execute(string line)
		{
			var parts = line.Split(new[] { ' ' }, 2);
			var cmd = parts[0];
			var arg = parts.Length > 1 ? parts[1].Trim() : "";
			switch (cmd)
			{
				case "wait": Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
				case "click": PointerInput.Click(Require(arg)); Player.Frame(FrameTime); break;
				case "down": case "move": case "up": Pointer(cmd, arg); break;
				case "key":
					var key = (KeyCode)Enum.Parse(typeof(KeyCode), arg);
					Input.SetKey(key, true);
					Player.Frame(FrameTime);
					Input.SetKey(key, false);
					break;
				case "type":
					var sp = arg.Split(new[] { ' ' }, 2);
					var field = Require(sp[0]).GetComponent<InputField>();
					field.text = sp.Length > 1 ? sp[1] : "";
					field.onEndEdit.Invoke(field.text);
					Player.Frame(FrameTime);
					break;
				case "show": Console.Write(Show(arg.Length == 0 ? null : Require(arg))); break;
				case "quit": Application.Quit(); break;
				default: throw new ArgumentException("unknown command " + cmd);
			}
		}

		static void Pointer(string cmd, string arg)
		{
			var sp = arg.Split(' ');
			GameObject go = null;
			Vector2 pos;
			float x, y;
			if (sp.Length == 2 && float.TryParse(sp[0], out x) && float.TryParse(sp[1], out y)) pos = new Vector2(x, y);
			else
			{
				go = Require(arg);
				pos = go.transform is RectTransform || Camera.main == null ? (Vector2)go.transform.position : (Vector2)Camera.main.WorldToScreenPoint(go.transform.position);
			}
			Input.mousePosition = pos;
			if (cmd != "move") Input.SetMouseButton(0, cmd == "down");
			if (go != null)
			{
				if (cmd == "down") PointerInput.Down(go, pos);
				else if (cmd == "move") PointerInput.Move(go, pos);
				else PointerInput.Up(go, pos);
			}
			Player.Frame(FrameTime);
		}

		/// <summary>An active object by path ("a/b/c" from a scene root) or by name.</summary>
		public static GameObject Find(string nameOrPath)
		{
			var roots = GameObject.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToList();
			foreach (var r in roots)
			{
				if (!nameOrPath.Contains("/")) break;
				var first = nameOrPath.Split('/')[0];
				if (r.name != first) continue;
				var t = r.Find(nameOrPath.Substring(first.Length + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return GameObject.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == nameOrPath);
		}

		static GameObject Require(string nameOrPath)
		{
			var go = Find(nameOrPath);
			if (go == null) throw new ArgumentException("no active object " + nameOrPath);
			return go;
		}

		/// <summary>The active hierarchy below an object (all scene roots by default): names, component types, Text values.</summary>
		public static string Show(GameObject root)
		{
			var sb = new StringBuilder();
			var roots = root != null ? new[] { root.transform } : GameObject.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray();
			foreach (var r in roots) Show(r, 0, sb);
			return sb.ToString();
		}

		static void Show(Transform t, int depth, StringBuilder sb)
		{
			if (!t.gameObject.activeInHierarchy) return;
			var types = t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name);
			sb.Append(new string(' ', depth * 2)).Append(t.name);
			if (types.Any()) sb.Append(" [").Append(string.Join(", ", types)).Append("]");
			var text = t.GetComponent<Text>();
			if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append("\"");
			sb.AppendLine();
			foreach (Transform c in t) Show(c, depth + 1, sb);
		}
	}
}
