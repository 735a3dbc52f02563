// Stand-in of UnityEngine.Events (Unity engine): runtime listeners plus the persistent (editor-wired) calls that views declare; see README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	public abstract class UnityEventBase
	{
		internal class PersistentCall
		{
			public Object Target;
			public string Method;
			public string Argument;
		}

		internal List<PersistentCall> m_Persistent = new List<PersistentCall>();

		internal void AddPersistent(Object target, string method, string argument)
		{
			m_Persistent.Add(new PersistentCall { Target = target, Method = method, Argument = argument });
		}

		internal UnityEventBase CloneFor(Func<Object, Object> remap)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			copy.m_Persistent = m_Persistent.Select(p => new PersistentCall { Target = remap(p.Target), Method = p.Method, Argument = p.Argument }).ToList();
			return copy;
		}

		public int GetPersistentEventCount() { return m_Persistent.Count; }
		public abstract void RemoveAllListeners();

		protected void InvokePersistent(object[] args)
		{
			foreach (var p in m_Persistent.ToArray())
			{
				if (p.Target == null) continue;
				var ms = p.Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == p.Method).ToList();
				MethodInfo method = null;
				object[] callArgs = null;
				if (p.Argument != null)
				{
					method = ms.FirstOrDefault(m => m.GetParameters().Length == 1);
					if (method != null) callArgs = new[] { ConvertArgument(p.Argument, method.GetParameters()[0].ParameterType) };
				}
				if (method == null && args.Length > 0)
				{
					method = ms.FirstOrDefault(m => m.GetParameters().Length == args.Length);
					callArgs = args;
				}
				if (method == null)
				{
					method = ms.FirstOrDefault(m => m.GetParameters().Length == 0);
					callArgs = new object[0];
				}
				if (method == null)
				{
					Debug.LogError("Persistent listener " + p.Target.GetType().Name + "." + p.Method + " not found");
					continue;
				}
				try { method.Invoke(p.Target, callArgs); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			}
		}

		static object ConvertArgument(string s, Type t)
		{
			if (t == typeof(string)) return s;
			if (t.IsEnum) return Enum.Parse(t, s);
			// A persistent argument whose parameter is a UnityEngine.Object type becomes null in
			// this stub, while Unity passes the object that was wired in the editor.
			if (typeof(Object).IsAssignableFrom(t)) return null;
			return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
		}

		protected static void Safe(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> m_Calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { m_Calls.Add(call); }
		public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }
		public override void RemoveAllListeners() { m_Calls.Clear(); }
		public void Invoke()
		{
			InvokePersistent(new object[0]);
			foreach (var c in m_Calls.ToArray()) Safe(() => c());
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }
		public override void RemoveAllListeners() { m_Calls.Clear(); }
		public void Invoke(T0 arg0)
		{
			InvokePersistent(new object[] { arg0 });
			foreach (var c in m_Calls.ToArray()) Safe(() => c(arg0));
		}
	}

	public class UnityEvent<T0, T1> : UnityEventBase
	{
		readonly List<UnityAction<T0, T1>> m_Calls = new List<UnityAction<T0, T1>>();
		public void AddListener(UnityAction<T0, T1> call) { m_Calls.Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { m_Calls.Remove(call); }
		public override void RemoveAllListeners() { m_Calls.Clear(); }
		public void Invoke(T0 arg0, T1 arg1)
		{
			InvokePersistent(new object[] { arg0, arg1 });
			foreach (var c in m_Calls.ToArray()) Safe(() => c(arg0, arg1));
		}
	}
}
