// Stand-in for the Unity engine's Object.Instantiate: copies a GameObject tree with its components and the values of
// their serialized fields (public or [SerializeField], not [NonSerialized]); references to objects inside the copied
// tree point at the copies, others are kept. Fields of the engine's own stand-in components are all copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxDepth = 7;

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
		{
			if ((object)original == null || original.m_Destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");

			GameObject srcRoot = original as GameObject;
			if ((object)srcRoot == null && original is Component) srcRoot = ((Component)original).m_GameObject;
			if ((object)srcRoot == null)
			{
				Object copy = original.ShallowCopy();
				copy.m_Name = original.m_Name + "(Clone)";
				ScriptableObject so = copy as ScriptableObject;
				if ((object)so != null) ScriptableObject.s_Instances.Add(so);
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyTree(srcRoot, map, pairs);
			foreach (KeyValuePair<Component, Component> p in pairs)
				CopyFields(p.Key, p.Value, map, 0);
			foreach (KeyValuePair<Component, Component> p in pairs)
				p.Value.OnStandInCopied(p.Key);
			root.m_Name = srcRoot.m_Name + "(Clone)";

			Transform rt = root.m_Transform;
			Transform st = srcRoot.m_Transform;
			if ((object)parent != null)
			{
				rt.m_Parent = parent;
				parent.m_Children.Add(rt);
			}
			if (setPose)
			{
				rt.position = position;
				rt.rotation = rotation;
			}
			else if ((object)parent == null)
			{
				rt.localPosition = st.position;
				rt.localRotation = st.rotation;
			}

			List<GameObject> tree = new List<GameObject>();
			root.CollectTree(tree);
			Dictionary<GameObject, bool> was = new Dictionary<GameObject, bool>();
			foreach (GameObject g in tree) was[g] = false;
			EngineLoop.ActivityChanged(tree, was);

			object result;
			return map.TryGetValue(original, out result) ? (Object)result : root;
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.m_Name, false);
			map[src] = dst;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.isStatic = src.isStatic;
			dst.hideFlags = src.hideFlags;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			Transform st = src.m_Transform, dt = dst.m_Transform;
			map[st] = dt;
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			foreach (Component c in src.m_Components)
			{
				if (c.m_Destroyed || c is Transform) continue;
				Component copy = EngineLoop.CreateComponent(dst, c.GetType());
				Behaviour b = copy as Behaviour;
				if ((object)b != null) b.m_Enabled = ((Behaviour)c).m_Enabled;
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.m_Transform.m_Children)
			{
				if (child.m_Destroyed) continue;
				GameObject cc = CopyTree(child.m_GameObject, map, pairs);
				cc.m_Transform.m_Parent = dt;
				dt.m_Children.Add(cc.m_Transform);
			}
			return dst;
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject);
		}

		// The fields a copy takes over, of the type and its bases.
		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] found;
			if (s_Fields.TryGetValue(type, out found)) return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool engineStandIn = t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (engineStandIn || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
						list.Add(f);
				}
			}
			found = list.ToArray();
			s_Fields[type] = found;
			return found;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				object value;
				if (CopyValue(f.GetValue(src), map, depth, out value))
					f.SetValue(dst, value);
			}
		}

		// False when the value is of a kind the engine doesn't copy (the copy keeps what its constructor gave it).
		static bool CopyValue(object v, Dictionary<object, object> map, int depth, out object result)
		{
			result = v;
			if (v == null) return true;
			Object o = v as Object;
			if ((object)o != null)
			{
				object mapped;
				if (map.TryGetValue(o, out mapped)) result = mapped;
				return true;
			}
			Type vt = v.GetType();
			// Any struct is assigned whole, so its private unmarked fields are copied too and
			// Object references inside it still point at the original tree. Unity copies a custom
			// struct only when it is [Serializable], takes only its serialized fields and remaps
			// references inside it.
			if (vt.IsValueType || v is string) return true;
			if (depth >= MaxDepth) return false;
			Array arr = v as Array;
			if (arr != null)
			{
				if (arr.Rank != 1) return false;
				// Elements that are themselves arrays or lists are copied here. Unity does not
				// serialize such nested containers, so its clone keeps what the constructor gave.
				Array copy = Array.CreateInstance(vt.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
				{
					object e;
					if (CopyValue(arr.GetValue(i), map, depth + 1, out e)) copy.SetValue(e, i);
				}
				result = copy;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)v)
				{
					object e;
					copy.Add(CopyValue(item, map, depth + 1, out e) ? e : null);
				}
				result = copy;
				return true;
			}
			if (vt.IsSerializable && !vt.IsAbstract && !typeof(Delegate).IsAssignableFrom(vt)
				&& (vt.Namespace == null || !vt.Namespace.StartsWith("System", StringComparison.Ordinal)))
			{
				// The copy takes the value's runtime type, so a derived instance stays derived.
				// Unity's serializer, without [SerializeReference], rebuilds the field as its
				// declared type.
				object copy = RuntimeHelpers.GetUninitializedObject(vt);
				ConstructorInfo ctor = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor != null)
				{
					try { ctor.Invoke(copy, null); }
					catch (TargetInvocationException) { }
				}
				CopyFields(v, copy, map, depth + 1);
				result = copy;
				return true;
			}
			return false;
		}
	}
}
