// Part of the Unity engine stand-in: Object.Instantiate. Clones the whole hierarchy, copies each component's serialized
// fields as Unity does (references inside the cloned tree point at the copies), then runs Awake/OnEnable. See README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static bool Building;
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Type[] s_EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(object) };

		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Tuple<Vector3, Quaternion> posRot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<Object, Object>();
			if (srcGo == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root;
			Building = true;
			try
			{
				root = CloneTree(srcGo, map, pairs);
				root.name = srcGo.name + "(Clone)";
				foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			}
			finally { Building = false; }
			Vector3 worldPos = srcGo.transform.position;
			Quaternion worldRot = srcGo.transform.rotation;
			if (parent != null)
			{
				root.transform.m_Parent = parent;
				parent.m_Children.Add(root.transform);
			}
			if (posRot != null) { root.transform.position = posRot.Item1; root.transform.rotation = posRot.Item2; }
			else if (parent != null && worldSpace) { root.transform.position = worldPos; root.transform.rotation = worldRot; }
			foreach (var p in pairs) if (p.Value is MonoBehaviour) Player.RegisterBuilt((MonoBehaviour)p.Value);
			Player.Activate(root);
			return original is GameObject ? (Object)root : map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name, false, src.transform is RectTransform);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			go.transform.CopyFrom(src.transform);
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (var c in src.m_Components.Skip(1))
			{
				if (c.m_Destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = go;
				if (c is Behaviour) ((Behaviour)copy).m_Enabled = ((Behaviour)c).m_Enabled;
				go.m_Components.Add(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (var child in src.transform.m_Children)
			{
				var cc = CloneTree(child.gameObject, map, pairs);
				cc.transform.m_Parent = go.transform;
				go.transform.m_Children.Add(cc.transform);
			}
			return go;
		}

		static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			for (var t = src.GetType(); t != null && !s_EngineBases.Contains(t); t = t.BaseType)
			{
				foreach (var f in t.GetFields(Declared))
				{
					if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!IsEngine(t) && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object value;
					if (TryClone(f.GetValue(src), f.FieldType, map, depth, out value)) f.SetValue(dst, value);
				}
			}
		}

		static bool TryClone(object v, Type declared, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			// A null field stays null in the copy here, while Unity's serializer gives a null
			// field of a custom serializable class a new instance.
			if (v == null) return true;
			var o = v as Object;
			if (o != null)
			{
				Object mapped;
				result = map.TryGetValue(o, out mapped) ? mapped : o;
				return true;
			}
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
			if (v is UnityEventBase)
			{
				result = ((UnityEventBase)v).CloneFor(x => { Object m; return x != null && map.TryGetValue(x, out m) ? m : x; });
				return true;
			}
			if (depth > 7) return false;
			if (t.IsArray)
			{
				var src = (Array)v;
				var arr = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					object e;
					if (TryClone(src.GetValue(i), t.GetElementType(), map, depth + 1, out e)) arr.SetValue(e, i);
				}
				result = arr;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v)
				{
					object e;
					list.Add(TryClone(x, t.GetGenericArguments()[0], map, depth + 1, out e) ? e : null);
				}
				result = list;
				return true;
			}
			if (t.IsSerializable || IsEngine(t))
			{
				if (typeof(IDictionary).IsAssignableFrom(t) && !IsEngine(t)) return false;
				var copy = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, copy, map, depth + 1);
				result = copy;
				return true;
			}
			return false;
		}
	}
}
