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
				case "click":
					// an object of the world (a board cell) is clicked with the mouse at its screen point
					var target = Require(arg);
					if (!(target.transform is RectTransform)) { Pointer("down", arg); Pointer("up", arg); break; }
					PointerInput.Click(target);
					Player.Frame(FrameTime);
					break;
				case "down": case "move": case "up": Pointer(cmd, arg); break;
				case "key":
					var key = (KeyCode)Enum.Parse(typeof(KeyCode), arg);
					Input.SetKey(key, true);
					Player.Frame(FrameTime);
					Input.SetKey(key, false);
					break;
				case "type":
					var sp = arg.Split(new[] { ' ' }, 2);
					// on a Scrollbar: drags its handle to that value (0..1)
					var bar = Require(sp[0]).GetComponent<Scrollbar>();
					if (bar != null) { bar.value = float.Parse(sp[1], System.Globalization.CultureInfo.InvariantCulture); Player.Frame(FrameTime); break; }
					var field = Require(sp[0]).GetComponent<InputField>();
					field.text = sp.Length > 1 ? sp[1] : "";
					field.onEndEdit.Invoke(field.text);
					Player.Frame(FrameTime);
					break;
				case "show":
					Console.Write(Show(arg.Length == 0 ? null : Require(arg)));
					// what the last frame's OnGUI drew (the board's diagnostics while cheats are on)
					foreach (var label in GUI.Labels) Console.WriteLine("GUI.Label \"" + label + "\"");
					break;
				case "quit": Application.Quit(); break;
				// a developer's scene that no game path loads (TestMinigamesScene), opened as from the editor
				case "scene": UnityEngine.SceneManagement.SceneManager.LoadScene(arg); Player.Frame(FrameTime); break;
				// a form that no game path opens (the Facebook windows), opened as from the editor: open <FORM_ID> [key=value ...]
				case "open": Open(arg.Split(' ')); Player.Frame(FrameTime); break;
				// the Facebook SDK's example menus (their scenes): presses one of their buttons, then runs their OnGUI
				case "gui":
					foreach (var menu in UnityEngine.Object.FindObjectsOfType<Facebook.Unity.Example.MenuBase>()) { menu.Press(arg); menu.DrawGui(); }
					Player.Frame(FrameTime);
					break;
				default: throw new ArgumentException("unknown command " + cmd);
			}
		}

		static void Open(string[] args)
		{
			var e = new EventData("OnOpenFormNeededEvent");
			e.Data["form"] = Enum.Parse(typeof(UIConsts.FORM_ID), args[0]);
			foreach (var pair in args.Skip(1).Select(a => a.Split(new[] { '=' }, 2)))
			{
				int number;
				e.Data[pair[0]] = int.TryParse(pair[1], out number) ? (object)number : pair[1];
			}
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
		}

		static void Pointer(string cmd, string arg)
		{
			var sp = arg.Split(' ');
			GameObject go = null;
			Vector2 pos;
			float x, y;
			if (sp.Length == 2 && float.TryParse(sp[0], out x) && float.TryParse(sp[1], out y)) go = PointerInput.Hit(pos = new Vector2(x, y));
			else
			{
				go = Require(arg);
				pos = go.transform is RectTransform || Camera.main == null ? (Vector2)go.transform.position : (Vector2)Camera.main.WorldToScreenPoint(go.transform.position);
			}
			if (cmd == "down") PointerInput.Down(go, pos);
			else if (cmd == "move") PointerInput.Move(go, pos);
			else
			{
				// a real mouse reaches the point of release while still pressed
				if (Input.GetMouseButton(0) && (Vector2)Input.mousePosition != pos) { PointerInput.Move(go, pos); Player.Frame(FrameTime); }
				PointerInput.Up(go, pos);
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
			// "name@n": the n-th active object of that name (0 the first), as in a list of clones
			int n = 0, k = nameOrPath.LastIndexOf('@');
			if (k > 0 && int.TryParse(nameOrPath.Substring(k + 1), out n)) nameOrPath = nameOrPath.Substring(0, k);
			return GameObject.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == nameOrPath).Skip(n).FirstOrDefault();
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
			var label = t.GetComponent<Text>();
			var input = t.GetComponent<InputField>();
			var text = label != null ? label.text : input != null ? input.text : null;
			if (!string.IsNullOrEmpty(text)) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append("\"");
			var toggle = t.GetComponent<Toggle>();
			if (toggle != null) sb.Append(toggle.isOn ? " (on)" : " (off)");
			var scrollbar = t.GetComponent<Scrollbar>();
			if (scrollbar != null) sb.Append(" (").Append(scrollbar.value.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append(")");
			sb.AppendLine();
			foreach (Transform c in t) Show(c, depth + 1, sb);
		}
	}
}
