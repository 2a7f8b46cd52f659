// Stand-in for the Unity engine (UnityEngine.GameObject): an in-memory scene object holding its components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		internal bool m_IsTemplate;       // a prefab/asset (Resources): not in the scene, no messages
		internal bool m_DestroyQueued;
		string m_Tag = "Untagged";
		int m_Layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			if (components != null)
				foreach (Type t in components)
					AddComponent(t);
		}

		internal GameObject(string name, bool template)
		{
			m_Name = name;
			m_IsTemplate = template;
			m_Transform = Transform.Create();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (!template)
				EngineLoop.Register(this);
		}

		public GameObject gameObject { get { return this; } }

		// In the scene (not a prefab/asset template nor under one).
		internal bool InScene
		{
			get
			{
				for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
					if (t.m_GameObject.m_IsTemplate) return false;
				return true;
			}
		}
		public Transform transform { get { return m_Transform; } }

		public string tag
		{
			get { return m_Tag; }
			// Any string is accepted as a tag, and null becomes "Untagged". Unity throws for a tag
			// that is not defined in its tag list.
			set { m_Tag = value ?? "Untagged"; }
		}

		public int layer
		{
			get { return m_Layer; }
			// Any int is stored. Unity logs an error for a layer outside 0 to 31 and does not set
			// it.
			set { m_Layer = value; }
		}

		public bool isStatic { get; set; }

		public bool CompareTag(string tag) { return m_Tag == tag; }

		// ---- activity ----

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed) return false;
				for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf || t.m_GameObject.m_IsTemplate) return false;
				return true;
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value) return;
			List<GameObject> all = new List<GameObject>();
			CollectTree(all);
			Dictionary<GameObject, bool> was = new Dictionary<GameObject, bool>();
			foreach (GameObject g in all) was[g] = g.activeInHierarchy;
			m_ActiveSelf = value;
			EngineLoop.ActivityChanged(all, was);
		}

		public void SetActiveRecursively(bool state)
		{
			if (m_Destroyed) return;
			List<GameObject> all = new List<GameObject>();
			CollectTree(all);
			Dictionary<GameObject, bool> was = new Dictionary<GameObject, bool>();
			foreach (GameObject g in all) was[g] = g.activeInHierarchy;
			foreach (GameObject g in all) g.m_ActiveSelf = state;
			EngineLoop.ActivityChanged(all, was);
		}

		internal void CollectTree(List<GameObject> into)
		{
			into.Add(this);
			foreach (Transform c in m_Transform.m_Children)
				c.m_GameObject.CollectTree(into);
		}

		// ---- components ----

		public Component AddComponent(Type componentType)
		{
			return EngineLoop.AddComponent(this, componentType);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			if ((object)type == null) return null;
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T) return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && TypeNameMatches(c.GetType(), type)) return c;
			return null;
		}

		internal static bool TypeNameMatches(Type t, string name)
		{
			for (; (object)t != null && t != typeof(Object); t = t.BaseType)
				if (t.Name == name || t.FullName == name) return true;
			return false;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			GetComponents(list);
			return list.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T) results.Add((T)(object)c);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			Component c = GetComponent(type);
			if ((object)c != null) return c;
			foreach (Transform child in m_Transform.m_Children)
			{
				c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
				if ((object)c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, list);
			T[] result = new T[list.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)(object)list[i];
			return result;
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		internal void CollectInChildren(Type type, bool includeInactive, List<Component> into)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) into.Add(c);
			foreach (Transform child in m_Transform.m_Children)
				child.m_GameObject.CollectInChildren(type, includeInactive, into);
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				Component c = t.m_GameObject.GetComponent(type);
				if ((object)c != null) return c;
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component[] GetComponentsInParent(Type type)
		{
			return GetComponentsInParent(type, false);
		}

		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
				list.AddRange(t.m_GameObject.GetComponents(type));
			}
			return list.ToArray();
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			Component[] found = GetComponentsInParent(typeof(T), includeInactive);
			T[] result = new T[found.Length];
			for (int i = 0; i < found.Length; i++) result[i] = (T)(object)found[i];
			return result;
		}

		// ---- messages ----

		public void SendMessage(string methodName)
		{
			Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Messages.Send(this, methodName, null, false, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Messages.Send(this, methodName, value, true, options);
		}

		public void BroadcastMessage(string methodName)
		{
			Messages.Broadcast(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			Messages.Broadcast(this, methodName, parameter, true, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			Messages.Broadcast(this, methodName, null, false, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			Messages.Broadcast(this, methodName, parameter, true, options);
		}

		public void SendMessageUpwards(string methodName)
		{
			Messages.Upwards(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			Messages.Upwards(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			Messages.Upwards(this, methodName, null, false, options);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			Messages.Upwards(this, methodName, value, true, options);
		}

		// ---- finding ----

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name[0] == '/';
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineLoop.AllGameObjects())
			{
				if (go.m_Name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				Transform t = go.m_Transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t.m_Parent;
					if ((object)t == null || t.m_GameObject.m_Name != parts[i]) { ok = false; break; }
				}
				if (ok && rooted && (object)t.m_Parent != null) ok = false;
				if (ok) return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined just matches nothing and gives null here. Unity throws for
			// it.
			foreach (GameObject go in EngineLoop.AllGameObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) return go;
			return null;
		}

	}
}
