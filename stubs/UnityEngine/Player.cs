// Stand-in of the Unity player loop (Unity engine): the one clock that drives lifecycle messages, coroutines, Invoke and deferred Destroy.
// Only the host program (and tests) call Player.Frame; game code never does. See README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Player
	{
		class InvokeEntry { public MonoBehaviour Owner; public string Method; public float At; public float Repeat; }
		class DestroyEntry { public Object Target; public float At; }

		static readonly List<MonoBehaviour> s_Live = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<DestroyEntry> s_Destroys = new List<DestroyEntry>();
		static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
		static readonly List<string> s_SceneOrder = new List<string>();
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		static string s_PendingScene;
		static AsyncOperation s_PendingOp;
		internal static bool Quitting;

		/// <summary>Set by Application.Quit; the host ends its loop.</summary>
		public static bool QuitRequested { get { return Quitting; } }

		public static void RegisterScene(string name, Action build)
		{
			if (name == null || !s_SceneBuilders.ContainsKey(name)) s_SceneOrder.Add(name);
			s_SceneBuilders[name] = build;
		}
		internal static int SceneIndex(string name) { return s_SceneOrder.IndexOf(name); }
		internal static string SceneName(int index) { return index >= 0 && index < s_SceneOrder.Count ? s_SceneOrder[index] : null; }

		internal static AsyncOperation RequestScene(string name)
		{
			if (name == null || !s_SceneBuilders.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			s_PendingScene = name;
			s_PendingOp = new AsyncOperation();
			return s_PendingOp;
		}

		static void LoadPendingScene()
		{
			if (s_PendingScene == null || (s_PendingOp != null && !s_PendingOp.allowSceneActivation)) return;
			var name = s_PendingScene;
			var op = s_PendingOp;
			s_PendingScene = null;
			s_PendingOp = null;
			foreach (var go in GameObject.s_All.ToArray())
			{
				if (go.transform.parent == null && go.m_Scene.handle != Scene.DontDestroy.handle && !go.m_Destroyed) DestroyNow(go);
			}
			SceneManager.s_Active = new Scene(name, SceneIndex(name));
			s_SceneBuilders[name]();
			op.m_Done = true;
			SceneManager.RaiseLoaded(SceneManager.s_Active);
		}

		/// <summary>For tests: the player as a new run finds it. Every object is destroyed (OnDestroy runs), no scene is
		/// registered, no scene, timer, coroutine or destroy is pending, nothing handles sceneLoaded, the input is released (the pointer over no UI) and time runs at normal speed.</summary>
		public static void Reset()
		{
			// the scene's objects go first, then those kept across scenes, as when the player closes
			foreach (var go in GameObject.s_All.OrderBy(g => g.m_Scene.handle == Scene.DontDestroy.handle).ToArray()) if (go.transform.parent == null) DestroyNow(go);
			s_Live.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			s_SceneBuilders.Clear();
			s_SceneOrder.Clear();
			s_PendingScene = null;
			s_PendingOp = null;
			Quitting = false;
			SceneManager.ClearLoaded();
			Input.Reset();
			EventSystems.EventSystem.PointerOverGameObject = false;
			Time.timeScale = 1f;
		}

		/// <summary>Runs one frame of the given length: Start, Update, Invoke, coroutines, LateUpdate, end of frame, OnGUI, destroys.</summary>
		public static void Frame(float seconds)
		{
			// Unity also runs FixedUpdate and the physics step at fixed intervals within a frame;
			// this loop never calls FixedUpdate.
			Time.Advance(seconds);
			LoadPendingScene();
			RunStarts();
			foreach (var b in s_Live.ToArray()) if (b.m_Started && b.isActiveAndEnabled && !b.m_Destroyed) Call(b, "Update");
			foreach (var e in s_Invokes.ToArray())
			{
				if (!s_Invokes.Contains(e) || Time.time < e.At) continue;
				if (e.Owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
				if (e.Repeat >= 0) e.At += Mathf.Max(e.Repeat, 0.0001f); else s_Invokes.Remove(e);
				Call(e.Owner, e.Method);
			}
			RunCoroutines(false);
			foreach (var b in s_Live.ToArray()) if (b.m_Started && b.isActiveAndEnabled && !b.m_Destroyed) Call(b, "LateUpdate");
			// Here coroutines waiting on WaitForEndOfFrame resume before OnGUI runs; in Unity they
			// resume at the very end of the frame, after rendering and OnGUI.
			RunCoroutines(true);
			GUI.BeginFrame();
			foreach (var b in s_Live.ToArray()) if (b.m_Started && b.isActiveAndEnabled && !b.m_Destroyed) Call(b, "OnGUI");
			// Timed destroys take effect here only after OnGUI; Unity completes a pending Destroy
			// after the Update loop and before rendering, so there OnGUI of the same frame no
			// longer sees the object.
			foreach (var d in s_Destroys.ToArray())
			{
				if (Time.time < d.At) continue;
				s_Destroys.Remove(d);
				if (!d.Target.m_Destroyed) DestroyNow(d.Target);
			}
			Input.EndFrame();
		}

		static void RunStarts()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				var pending = s_Live.Where(b => !b.m_Started && b.m_Awoken && b.isActiveAndEnabled && !b.m_Destroyed && !Doomed(b)).ToArray();
				if (pending.Length == 0) return;
				foreach (var b in pending)
				{
					if (b.m_Started || b.m_Destroyed || !b.isActiveAndEnabled) continue;
					b.m_Started = true;
					Call(b, "Start");
				}
			}
		}

		// Unity's rule: a behaviour destroyed before its Start (in Awake or OnEnable) never starts, so never updates.
		static bool Doomed(MonoBehaviour b)
		{
			return s_Destroys.Any(d => d.At <= Time.time && (d.Target == b || (d.Target is GameObject g && b.transform.IsChildOf(g.transform))));
		}

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = type.FullName + "::" + name + "/" + argCount;
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found)) return found;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToList();
				found = ms.FirstOrDefault(m => m.GetParameters().Length == Math.Max(argCount, 0))
					?? (argCount == 1 ? ms.FirstOrDefault(m => m.GetParameters().Length == 0) : null)
					?? (argCount < 0 ? ms.FirstOrDefault(m => m.GetParameters().Length == 1) : null);
				if (found != null) break;
			}
			s_Methods[key] = found;
			return found;
		}

		static void Call(Component c, string method) { CallMessage(c, method, null, false); }

		internal static void SendToAll(string method) { foreach (var b in s_Live.ToArray()) if (b.isActiveAndEnabled && !b.m_Destroyed) Call(b, method); }

		internal static bool CallMessage(Component c, string method, object value, bool withValue)
		{
			var m = FindMethod(c.GetType(), method, withValue ? (value != null ? 1 : -1) : 0);
			if (m == null) return false;
			var ps = m.GetParameters();
			object[] args = ps.Length == 0 ? new object[0] : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				var result = m.Invoke(c, args);
				if (result is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)result, method);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return true;
		}

		internal static void ComponentAdded(Component c)
		{
			var b = c as MonoBehaviour;
			if (b == null || c.gameObject.m_IsAsset || Cloner.Building) return;
			s_Live.Add(b);
			if (c.gameObject.activeInHierarchy) Wake(b);
		}

		internal static void RegisterBuilt(MonoBehaviour b) { s_Live.Add(b); }

		static void Wake(MonoBehaviour b)
		{
			if (!b.m_Awoken)
			{
				b.m_Awoken = true;
				Call(b, "Awake");
			}
			if (b.m_Enabled && !b.m_OnEnabledCalled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
			{
				b.m_OnEnabledCalled = true;
				Call(b, "OnEnable");
			}
		}

		static void Sleep(MonoBehaviour b)
		{
			if (b.m_OnEnabledCalled)
			{
				b.m_OnEnabledCalled = false;
				Call(b, "OnDisable");
			}
		}

		static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (var t in go.transform.m_Children.ToArray())
				foreach (var g in Subtree(t.gameObject)) yield return g;
		}

		/// <summary>Runs Awake/OnEnable (or OnDisable) for a subtree whose activeInHierarchy changed.</summary>
		internal static void ActiveChanged(GameObject go, bool was)
		{
			if (go.m_IsAsset || Cloner.Building) return;
			bool now = go.activeInHierarchy;
			if (now == was) return;
			foreach (var g in Subtree(go).ToArray())
			{
				foreach (var b in g.m_Components.OfType<MonoBehaviour>().ToArray())
				{
					if (b.m_Destroyed) continue;
					if (now && g.activeInHierarchy) Wake(b);
					else if (!now)
					{
						Sleep(b);
						StopCoroutines(b, c => true);
					}
				}
			}
		}

		internal static void Activate(GameObject root)
		{
			if (!root.activeInHierarchy) return;
			foreach (var g in Subtree(root).ToArray())
				if (g.activeInHierarchy)
					foreach (var b in g.m_Components.OfType<MonoBehaviour>().ToArray()) if (!b.m_Destroyed) Wake(b);
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			var b = behaviour as MonoBehaviour;
			if (b == null || b.gameObject == null || b.gameObject.m_IsAsset || !b.gameObject.activeInHierarchy) return;
			if (b.m_Enabled) Wake(b); else Sleep(b);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_Destroys.Add(new DestroyEntry { Target = obj, At = Time.time + Mathf.Max(0f, t) });
		}

		internal static void DestroyNow(Object obj)
		{
			var go = obj as GameObject;
			if (go != null)
			{
				if (go.m_Destroyed) return;
				var all = Subtree(go).ToArray();
				foreach (var g in all) foreach (var b in g.m_Components.OfType<MonoBehaviour>().ToArray()) Sleep(b);
				foreach (var g in all) foreach (var b in g.m_Components.OfType<MonoBehaviour>().ToArray()) if (b.m_Awoken && !b.m_Destroyed) Call(b, "OnDestroy");
				if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
				foreach (var g in all)
				{
					foreach (var c in g.m_Components) Forget(c);
					g.m_Destroyed = true;
					GameObject.s_All.Remove(g);
				}
				return;
			}
			var comp = obj as Component;
			if (comp != null && !(comp is Transform))
			{
				var b = comp as MonoBehaviour;
				if (b != null)
				{
					Sleep(b);
					if (b.m_Awoken && !b.m_Destroyed) Call(b, "OnDestroy");
				}
				if (comp.gameObject != null) comp.gameObject.m_Components.Remove(comp);
				Forget(comp);
				return;
			}
			if (comp is Transform) { DestroyNow(comp.gameObject); return; }
			obj.m_Destroyed = true;
		}

		static void Forget(Component c)
		{
			c.m_Destroyed = true;
			var b = c as MonoBehaviour;
			if (b == null) return;
			s_Live.Remove(b);
			StopCoroutines(b, x => true);
			s_Invokes.RemoveAll(e => e.Owner == b);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in s_Coroutines.ToArray())
			{
				if (c.m_Owner == owner && which(c))
				{
					c.m_Done = true;
					s_Coroutines.Remove(c);
				}
			}
		}

		static void Step(Coroutine c)
		{
			while (true)
			{
				var top = c.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
					c.m_Stack.Clear();
				}
				if (c.m_Done) return;
				if (!more)
				{
					if (c.m_Stack.Count > 0) c.m_Stack.Pop();
					if (c.m_Stack.Count == 0)
					{
						c.m_Done = true;
						s_Coroutines.Remove(c);
						return;
					}
					continue;
				}
				var cur = top.Current;
				if (cur is IEnumerator)
				{
					c.m_Stack.Push((IEnumerator)cur);
					continue;
				}
				c.m_Wait = cur;
				c.m_Frame = Time.frameCount;
				var w = cur as WaitForSeconds;
				if (w != null) c.m_ResumeAt = Time.time + w.m_Seconds;
				return;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.activeInHierarchy)
				{
					c.m_Done = true;
					s_Coroutines.Remove(c);
					continue;
				}
				var w = c.m_Wait;
				bool ready;
				if (w is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame) ready = false;
				else if (w is WaitForSeconds) ready = Time.time >= c.m_ResumeAt && Time.frameCount > c.m_Frame;
				else if (w is Coroutine) ready = ((Coroutine)w).m_Done;
				else if (w is AsyncOperation) ready = ((AsyncOperation)w).isDone;
				else if (w is WWW) ready = ((WWW)w).isDone;
				else if (w is CustomYieldInstruction) ready = !((CustomYieldInstruction)w).keepWaiting;
				else ready = Time.frameCount > c.m_Frame;
				if (ready) Step(c);
			}
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, At = Time.time + time, Repeat = repeat });
		}
		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			s_Invokes.RemoveAll(e => e.Owner == owner && (method == null || e.Method == method));
		}
		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_Invokes.Any(e => e.Owner == owner && (method == null || e.Method == method));
		}
	}
}
