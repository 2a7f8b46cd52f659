// Stand-in for the Unity engine (UnityEngine.Resources, ResourceRequest, TextAsset, ScriptableObject): text files
// under EngineLoop.ResourcesFolder load as TextAsset; any other asset asked for by type is a blank placeholder of that
// type (a prefab is an inactive-free template GameObject outside the scene that Instantiate copies).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Text files under the resources folder load as a new TextAsset on each call; the folder
	/// lookup falls back to case-insensitive names. Any other request gets a blank placeholder,
	/// cached per path and type. A GameObject or component placeholder is built on a template
	/// GameObject, which is passed to EngineLoop.PrefabBuilder when one is set. Async loads
	/// complete before they are returned.
	/// </summary>
	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];

		public TextAsset() { }

		public TextAsset(string text)
		{
			m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
		}

		// Stand-in only: a text asset over raw bytes (asset bundles, Resources files).
		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes ?? new byte[0];
		}

		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}

		public byte[] bytes { get { return m_Bytes; } }

		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
		internal static readonly List<ScriptableObject> s_Instances = new List<ScriptableObject>();

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			s_Instances.Add(so);
			Messages.CallLifecycleOn(so, "Awake");
			Messages.CallLifecycleOn(so, "OnEnable");
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		internal override void OnStandInDestroy()
		{
			s_Instances.Remove(this);
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;

		public Object asset { get { return m_Asset; } }
	}

	public sealed class Resources
	{
		static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		static string Folder
		{
			get
			{
				if (string.IsNullOrEmpty(EngineLoop.ResourcesFolder))
					EngineLoop.ResourcesFolder = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
				return EngineLoop.ResourcesFolder;
			}
		}

		// The file for a Resources path (without extension), case-insensitive as in the engine; null if none.
		static string FindTextFile(string path)
		{
			string folder = Folder;
			if (!Directory.Exists(folder) || string.IsNullOrEmpty(path)) return null;
			string full = Path.Combine(folder, path.Replace('\\', '/').TrimStart('/'));
			foreach (string ext in s_TextExtensions)
				if (File.Exists(full + ext)) return full + ext;
			string dir = Path.GetDirectoryName(full);
			string file = Path.GetFileName(full);
			dir = FindDirectory(folder, Path.GetRelativePath(folder, dir));
			if (dir == null) return null;
			foreach (string f in Directory.GetFiles(dir))
				if (string.Equals(Path.GetFileNameWithoutExtension(f), file, StringComparison.OrdinalIgnoreCase)
					&& Array.IndexOf(s_TextExtensions, Path.GetExtension(f).ToLowerInvariant()) >= 0)
					return f;
			return null;
		}

		static string FindDirectory(string root, string relative)
		{
			string current = root;
			if (relative == ".") return root;
			foreach (string part in relative.Split('/', '\\'))
			{
				if (part.Length == 0 || part == ".") continue;
				string next = Path.Combine(current, part);
				if (!Directory.Exists(next))
				{
					next = null;
					foreach (string d in Directory.GetDirectories(current))
						if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase)) { next = d; break; }
					if (next == null) return null;
				}
				current = next;
			}
			return current;
		}

		static TextAsset LoadText(string file)
		{
			TextAsset t = new TextAsset();
			t.m_Bytes = File.ReadAllBytes(file);
			t.m_Name = Path.GetFileNameWithoutExtension(file);
			return t;
		}

		static string AssetName(string path)
		{
			path = path.Replace('\\', '/').TrimEnd('/');
			int slash = path.LastIndexOf('/');
			return slash >= 0 ? path.Substring(slash + 1) : path;
		}

		// A blank asset of the type, made once per path and type.
		static Object Placeholder(string path, Type type)
		{
			string key = path.ToLowerInvariant() + "|" + type.FullName;
			Object o;
			if (s_Cache.TryGetValue(key, out o) && !o.m_Destroyed) return o;
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				o = new GameObject(AssetName(path), true);
				if (EngineLoop.PrefabBuilder != null) EngineLoop.PrefabBuilder(path, (GameObject)o);
			}
			else if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract) return null;
				GameObject go = new GameObject(AssetName(path), true);
				if (EngineLoop.PrefabBuilder != null) EngineLoop.PrefabBuilder(path, go);
				o = type == typeof(Transform) ? go.m_Transform : go.GetComponent(type) ?? EngineLoop.CreateComponent(go, type);
			}
			else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
			{
				ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				o = (Object)RuntimeHelpers.GetUninitializedObject(type);
				if (ctor != null)
				{
					try { ctor.Invoke(o, null); }
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
				}
				else
				{
					ConstructorInfo baseCtor = typeof(Object).GetConstructor(Type.EmptyTypes);
					baseCtor.Invoke(o, null);
				}
				o.m_Name = AssetName(path);
			}
			else
			{
				return null;
			}
			s_Cache[key] = o;
			return o;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string file = FindTextFile(path);
				if (file != null) return LoadText(file);
				if (type == typeof(TextAsset)) return null;
			}
			// Where the engine gives null for a path with no asset, this stub gives a blank
			// placeholder of the asked type, and a GameObject when Object is asked for. Only a
			// TextAsset request with no file gives null.
			return Placeholder(path, type == typeof(Object) ? typeof(GameObject) : type);
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		// Only the text files of the folder are there to be found.
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> list = new List<Object>();
			if (systemTypeInstance != typeof(TextAsset) && systemTypeInstance != typeof(Object)) return list.ToArray();
			string folder = Folder;
			if (!Directory.Exists(folder)) return list.ToArray();
			string dir = FindDirectory(folder, (path ?? string.Empty).Replace('\\', '/').Trim('/'));
			if (dir == null) return list.ToArray();
			string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string f in files)
				if (Array.IndexOf(s_TextExtensions, Path.GetExtension(f).ToLowerInvariant()) >= 0)
					list.Add(LoadText(f));
			return list.ToArray();
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object[] all = LoadAll(path, typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
			return result;
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return LoadAsync(path, typeof(Object));
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest r = new ResourceRequest();
			// The asset is loaded at once, before the request is returned, where the engine loads
			// it over later frames.
			r.m_Asset = Load(path, type);
			r.Complete();
			return r;
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is unloaded and cached placeholders stay. The operation is only marked
			// complete, where the engine frees assets that nothing references.
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}
}
