// Stand-in for the Unity engine (UnityEngine.Object): kept in memory; a destroyed object compares equal to null as in the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID = 1;

		internal string m_Name = string.Empty;
		internal bool m_Destroyed;
		internal int m_InstanceID;

		public Object()
		{
			m_InstanceID = s_NextInstanceID++;
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_InstanceID; }

		public override int GetHashCode() { return m_InstanceID; }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return CompareBaseObjects(this, other as Object);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsNullOrDestroyed(Object o)
		{
			return (object)o == null || o.m_Destroyed;
		}

		static bool CompareBaseObjects(Object a, Object b)
		{
			bool an = IsNullOrDestroyed(a);
			bool bn = IsNullOrDestroyed(b);
			if (an && bn) return true;
			if (an || bn) return false;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
		public static implicit operator bool(Object exists) { return !IsNullOrDestroyed(exists); }

		// ---- creation / destruction ----

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, false, default(Vector3), default(Quaternion));
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, null, true, position, rotation);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Clone(original, parent, false, default(Vector3), default(Quaternion));
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null, false, default(Vector3), default(Quaternion));
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, false, default(Vector3), default(Quaternion));
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNullOrDestroyed(obj)) return;
			EngineLoop.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNullOrDestroyed(obj)) return;
			// allowDestroyingAssets is ignored here; Unity refuses to destroy an asset unless it
			// is true.
			EngineLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNullOrDestroyed(target)) return;
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			// This stub marks the root of any object's hierarchy, whereas Unity applies
			// DontDestroyOnLoad only to root objects and logs a warning for the rest.
			if ((object)go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		// ---- finding ----

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineLoop.FindObjects(type, false))
				return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			// An array of the type asked for, as the engine gives it (so "as UILabel[]" holds).
			List<Object> found = new List<Object>(EngineLoop.FindObjects(type, false));
			Object[] array = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(array);
			return array;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in EngineLoop.FindObjects(typeof(T), false))
				list.Add((T)o);
			return list.ToArray();
		}

		internal Object ShallowCopy()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_InstanceID = s_NextInstanceID++;
			copy.m_Destroyed = false;
			return copy;
		}

		// Stand-in hooks for the other stand-ins: called when the object is destroyed, and on a copy made by Instantiate
		// once the serialized fields have been copied (before Awake), to take over state kept otherwise.
		internal virtual void OnStandInDestroy() { }
		internal virtual void OnStandInCopied(Object original) { }
	}
}
