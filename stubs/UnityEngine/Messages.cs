// Stand-in for the Unity engine's script messaging: finds message methods (Awake, Update, SendMessage targets...) on the
// components by reflection (public or private, inherited too), cached per type, and calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		static bool IsEngineBase(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(Transform);
		}

		// All instance methods named 'name' of the type, the most derived first.
		static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_Cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				s_Cache[type] = byName;
			}
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && !m.IsAbstract)
					{
						bool overridden = false;
						foreach (MethodInfo seen in list)
							if (seen.GetBaseDefinition() == m.GetBaseDefinition() && SameParams(seen, m)) { overridden = true; break; }
						if (!overridden) list.Add(m);
					}
			found = list.ToArray();
			byName[name] = found;
			return found;
		}

		static bool SameParams(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] pa = a.GetParameters(), pb = b.GetParameters();
			if (pa.Length != pb.Length) return false;
			for (int i = 0; i < pa.Length; i++)
				if (pa[i].ParameterType != pb[i].ParameterType) return false;
			return true;
		}

		static bool Accepts(Type paramType, object value)
		{
			if (value == null) return !paramType.IsValueType || Nullable.GetUnderlyingType(paramType) != null;
			return paramType.IsInstanceOfType(value);
		}

		// Picks the method to call for a message and the arguments to pass; null if there is none.
		static MethodInfo Pick(Type type, string name, object value, bool hasValue, out object[] args)
		{
			args = null;
			MethodInfo[] methods = Methods(type, name);
			if (methods.Length == 0) return null;
			if (hasValue)
			{
				foreach (MethodInfo m in methods)
				{
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 1 && Accepts(p[0].ParameterType, value)) { args = new object[] { value }; return m; }
				}
			}
			foreach (MethodInfo m in methods)
				if (m.GetParameters().Length == 0) { args = new object[0]; return m; }
			if (!hasValue)
			{
				foreach (MethodInfo m in methods)
				{
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 1)
					{
						args = new object[] { p[0].ParameterType.IsValueType ? Activator.CreateInstance(p[0].ParameterType) : null };
						return m;
					}
				}
			}
			return null;
		}

		static object Call(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		// A message of the frame loop (Awake, Start, Update, OnEnable...): a method without parameters; one returning an
		// IEnumerator runs as a coroutine.
		internal static void CallLifecycle(MonoBehaviour mb, string name)
		{
			foreach (MethodInfo m in Methods(mb.GetType(), name))
			{
				if (m.GetParameters().Length != 0) continue;
				object result = Call(m, mb, null);
				IEnumerator routine = result as IEnumerator;
				if (routine != null) Coroutines.Start(mb, routine, name);
				return;
			}
		}

		// A message to a ScriptableObject (Awake, OnEnable): a method without parameters.
		internal static void CallLifecycleOn(ScriptableObject so, string name)
		{
			for (Type t = so.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && m.GetParameters().Length == 0) { Call(m, so, null); return; }
		}

		// Calls the message on one component; true if it had a receiver.
		internal static bool SendTo(Component c, string name, object value, bool hasValue)
		{
			if (c.m_Destroyed) return false;
			object[] args;
			MethodInfo m = Pick(c.GetType(), name, value, hasValue, out args);
			if (m == null) return false;
			object result = Call(m, c, args);
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour mb = c as MonoBehaviour;
			if (routine != null && (object)mb != null) Coroutines.Start(mb, routine, name);
			return true;
		}

		// Messages don't reach inactive objects (disabled scripts of an active object get them).
		static bool SendToObject(GameObject go, string name, object value, bool hasValue)
		{
			bool received = false;
			if (!go.activeInHierarchy) return false;
			foreach (Component c in go.m_Components.ToArray())
				if (SendTo(c, name, value, hasValue)) received = true;
			return received;
		}

		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			if ((object)go == null || go.m_Destroyed) return;
			bool received = SendToObject(go, name, value, hasValue);
			if (!received && options == SendMessageOptions.RequireReceiver && go.activeInHierarchy)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void Broadcast(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			if ((object)go == null || go.m_Destroyed) return;
			List<GameObject> tree = new List<GameObject>();
			go.CollectTree(tree);
			bool received = false;
			foreach (GameObject g in tree)
				if (!g.m_Destroyed && SendToObject(g, name, value, hasValue))
					received = true;
			if (!received && options == SendMessageOptions.RequireReceiver && go.activeInHierarchy)
				Debug.LogError("BroadcastMessage " + name + " has no receiver!");
		}

		internal static void Upwards(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			if ((object)go == null || go.m_Destroyed) return;
			bool received = false;
			for (Transform t = go.m_Transform; (object)t != null; t = t.m_Parent)
				if (SendToObject(t.m_GameObject, name, value, hasValue)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// StartCoroutine(string[, value]): calls the method and gives back the IEnumerator it returns.
		internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string name, object value, bool hasValue)
		{
			object[] args;
			MethodInfo m = Pick(mb.GetType(), name, value, hasValue, out args);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return null;
			return Call(m, mb, args) as IEnumerator;
		}

		// Invoke/InvokeRepeating: a method without parameters; false if there is none.
		internal static bool CallByName(MonoBehaviour mb, string name)
		{
			foreach (MethodInfo m in Methods(mb.GetType(), name))
			{
				if (m.GetParameters().Length != 0) continue;
				Call(m, mb, null);
				return true;
			}
			return false;
		}

	}
}
