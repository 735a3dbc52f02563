// Part of the Unity engine stand-in: reads the views (<path>.prefab.json) and ScriptableObject assets (<path>.asset.json)
// that stand in for Unity's serialized prefabs and assets; format in shared/design.md, "Views". See README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
	public static class Views
	{
		static Dictionary<string, Type> s_Types;
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>A game, plug-in or engine type by its name (or full name).</summary>
		public static Type FindType(string name)
		{
			if (s_Types == null)
			{
				foreach (var a in new[] { "Assembly-CSharp", "Plugins" })
					try { AppDomain.CurrentDomain.Load(a); } catch (Exception) { }
				s_Types = new Dictionary<string, Type>();
				foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == typeof(Object).Assembly ? 1 : 0))
				{
					Type[] types;
					try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
					foreach (var t in types.Where(t => typeof(Object).IsAssignableFrom(t) || t.IsEnum))
					{
						if (!s_Types.ContainsKey(t.Name)) s_Types[t.Name] = t;
						s_Types[t.FullName] = t;
					}
				}
			}
			Type found;
			if (s_Types.TryGetValue(name, out found)) return found;
			throw new ArgumentException("Unknown type in view: " + name);
		}

		class Build
		{
			public GameObject Root;
			public readonly List<Action> Late = new List<Action>();
		}

		internal static GameObject LoadPrefab(string file)
		{
			var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			var b = new Build();
			b.Root = BuildObject(doc.RootElement, null, b);
			foreach (var a in b.Late) a();
			return b.Root;
		}

		internal static ScriptableObject LoadAsset(string file)
		{
			var root = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).RootElement;
			var so = ScriptableObject.CreateInstance(FindType(root.GetProperty("type").GetString()));
			so.name = Path.GetFileName(file).Replace(".asset.json", "");
			JsonElement fields;
			if (root.TryGetProperty("fields", out fields)) SetFields(so, fields, new Build());
			return so;
		}

		static GameObject BuildObject(JsonElement e, Transform parent, Build b)
		{
			JsonElement v;
			var comps = e.TryGetProperty("components", out v) ? v.EnumerateArray().ToList() : new List<JsonElement>();
			var types = comps.Select(c => FindType(c.GetProperty("type").GetString())).ToList();
			bool rect = parent is RectTransform || types.Any(t => t == typeof(RectTransform) || Component.NeedsRect(t));
			var go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : "GameObject", true, rect);
			if (e.TryGetProperty("active", out v)) go.m_ActiveSelf = v.GetBoolean();
			if (e.TryGetProperty("tag", out v)) go.tag = v.GetString();
			if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
			if (parent != null) go.transform.SetParent(parent, false);
			for (int i = 0; i < comps.Count; i++)
			{
				var c = go.AddComponent(types[i]);
				var ce = comps[i];
				b.Late.Add(() => Configure(c, ce, b));
			}
			if (e.TryGetProperty("children", out v))
				foreach (var child in v.EnumerateArray()) BuildObject(child, go.transform, b);
			return go;
		}

		static void Configure(Component c, JsonElement e, Build b)
		{
			foreach (var p in e.EnumerateObject())
			{
				if (p.Name == "type") continue;
				if (p.Name == "fields") { SetFields(c, p.Value, b); continue; }
				if (p.Name == "enabled")
				{
					if (c is Behaviour) ((Behaviour)c).m_Enabled = p.Value.GetBoolean();
					else Set(Member(c.GetType(), "enabled"), c, p.Value.GetBoolean());
					continue;
				}
				var member = Member(c.GetType(), p.Name);
				if (member == null) throw new ArgumentException(c.GetType().Name + " has no member " + p.Name);
				var value = Get(member, c);
				if (p.Name == "triggers") { AddTriggers(value as IList, MemberType(member).GetGenericArguments()[0], p.Value, b); continue; }
				AddCalls((UnityEventBase)value, p.Value, b);
			}
		}

		static void AddTriggers(IList list, Type entryType, JsonElement e, Build b)
		{
			foreach (var p in e.EnumerateObject())
			{
				var entry = Activator.CreateInstance(entryType);
				var id = Member(entryType, "eventID");
				Set(id, entry, Enum.Parse(MemberType(id), p.Name));
				var cb = Member(entryType, "callback");
				if (Get(cb, entry) == null) Set(cb, entry, Activator.CreateInstance(MemberType(cb)));
				AddCalls((UnityEventBase)Get(cb, entry), p.Value, b);
				list.Add(entry);
			}
		}

		// "path:Type.Method" or "path:Type.Method(arg)"
		static void AddCalls(UnityEventBase ev, JsonElement calls, Build b)
		{
			foreach (var call in calls.EnumerateArray())
			{
				var s = call.GetString();
				int colon = s.IndexOf(':');
				var path = s.Substring(0, colon);
				var rest = s.Substring(colon + 1);
				string arg = null;
				int paren = rest.IndexOf('(');
				if (paren >= 0) { arg = rest.Substring(paren + 1, rest.LastIndexOf(')') - paren - 1); rest = rest.Substring(0, paren); }
				int dot = rest.LastIndexOf('.');
				var go = Find(b.Root, path);
				var typeName = rest.Substring(0, dot);
				Object target = typeName == "GameObject" ? (Object)go : go.GetComponent(FindType(typeName));
				if (target == null) throw new ArgumentException("Listener target not found: " + s);
				ev.AddPersistent(target, rest.Substring(dot + 1), arg);
			}
		}

		static GameObject Find(GameObject root, string path)
		{
			if (path == "") return root;
			var t = root.transform.Find(path);
			if (t == null) throw new ArgumentException("Path not found in view " + root.name + ": " + path);
			return t.gameObject;
		}

		static MemberInfo Member(Type t, string name)
		{
			for (var x = t; x != null; x = x.BaseType)
			{
				var f = x.GetField(name, Members | BindingFlags.DeclaredOnly);
				if (f != null) return f;
				var p = x.GetProperty(name, Members | BindingFlags.DeclaredOnly);
				if (p != null) return p;
			}
			return null;
		}
		static Type MemberType(MemberInfo m) { return m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType; }
		static object Get(MemberInfo m, object o) { return m is FieldInfo ? ((FieldInfo)m).GetValue(o) : ((PropertyInfo)m).GetValue(o); }
		static void Set(MemberInfo m, object o, object v)
		{
			if (m is FieldInfo) ((FieldInfo)m).SetValue(o, v); else ((PropertyInfo)m).SetValue(o, v);
		}

		static void SetFields(object target, JsonElement fields, Build b)
		{
			foreach (var p in fields.EnumerateObject())
			{
				var m = Member(target.GetType(), p.Name);
				if (m == null) throw new ArgumentException(target.GetType().Name + " has no field " + p.Name);
				Set(m, target, Convert(p.Value, MemberType(m), b));
			}
		}

		static object Convert(JsonElement e, Type t, Build b)
		{
			if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (typeof(Object).IsAssignableFrom(t)) return Reference(e.GetString(), t, b);
			if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt64());
			if (t == typeof(bool)) return e.GetBoolean();
			if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
			if (t == typeof(Color) && e.ValueKind == JsonValueKind.Object)
				return new Color(Num(e, "r"), Num(e, "g"), Num(e, "b"), e.TryGetProperty("a", out _) ? Num(e, "a") : 1f);
			if (t.IsArray)
			{
				var items = e.EnumerateArray().Select(x => Convert(x, t.GetElementType(), b)).ToArray();
				var arr = Array.CreateInstance(t.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
				return arr;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (var x in e.EnumerateArray()) list.Add(Convert(x, t.GetGenericArguments()[0], b));
				return list;
			}
			var o = Activator.CreateInstance(t, true);
			if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4) || t == typeof(Quaternion) || t == typeof(Rect))
			{
				foreach (var p in e.EnumerateObject())
				{
					var m = Member(t, p.Name);
					Set(m, o, System.Convert.ChangeType(p.Value.GetDouble(), MemberType(m), CultureInfo.InvariantCulture));
				}
				return o;
			}
			SetFields(o, e, b);
			return o;
		}

		static float Num(JsonElement e, string name) { return (float)e.GetProperty(name).GetDouble(); }

		// "a/b" a path in this view ("" the root), "a/b:Type" a component on it, "res:Path/In/Resources" a resource
		static Object Reference(string s, Type t, Build b)
		{
			if (s.StartsWith("res:")) return Resources.Load(s.Substring(4), t == typeof(Object) ? typeof(GameObject) : t);
			string typeName = null;
			int colon = s.IndexOf(':');
			if (colon >= 0) { typeName = s.Substring(colon + 1); s = s.Substring(0, colon); }
			var go = Find(b.Root, s);
			if (typeName != null) return go.GetComponent(FindType(typeName));
			if (t == typeof(GameObject) || t == typeof(Object)) return go;
			return go.GetComponent(t);
		}
	}
}
