// Stand-in for the Unity engine (UnityEngine.AssetBundle, AssetBundleCreateRequest, AssetBundleManifest, Hash128):
// a bundle here is a plain folder of the project whose files are its assets, or a zip archive (a file, or bytes in
// memory) whose entries are its assets. Text files load as TextAsset, PNG files as Texture2D; asked for another type,
// an asset that is there gives a placeholder object of that type. Data that is no bundle gives null.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		// asset path inside the bundle ('/' separated) -> its bytes
		readonly Dictionary<string, Func<byte[]>> m_Assets = new Dictionary<string, Func<byte[]>>(StringComparer.OrdinalIgnoreCase);

		AssetBundle(string name)
		{
			m_Name = name;
		}

		// A folder gives a bundle of its files, a file a bundle of the zip archive in it; anything else gives null.
		internal static AssetBundle FromPath(string path)
		{
			if (Directory.Exists(path))
			{
				AssetBundle bundle = new AssetBundle(Path.GetFileName(path.TrimEnd('/', '\\')));
				foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
				{
					bundle.m_Assets[Path.GetRelativePath(path, file).Replace('\\', '/')] = () => File.ReadAllBytes(file);
				}
				return bundle;
			}
			if (File.Exists(path))
				return FromArchive(File.ReadAllBytes(path), Path.GetFileNameWithoutExtension(path));
			return null;
		}

		internal static AssetBundle FromArchive(byte[] data, string name)
		{
			if (data == null) return null;
			try
			{
				AssetBundle bundle = new AssetBundle(name);
				using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
				{
					foreach (ZipArchiveEntry entry in zip.Entries)
					{
						if (entry.FullName.EndsWith("/")) continue;
						MemoryStream content = new MemoryStream();
						using (Stream s = entry.Open()) s.CopyTo(content);
						byte[] bytes = content.ToArray();
						bundle.m_Assets[entry.FullName] = () => bytes;
					}
				}
				return bundle;
			}
			catch (InvalidDataException)
			{
				Debug.LogError("The AssetBundle could not be loaded: the data is not an asset bundle.");
				return null;
			}
		}

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest();
			request.m_AssetBundle = FromArchive(binary, string.Empty);
			request.Complete();
			return request;
		}

		// An asset answers to its path in the bundle or its file name, with or without the extension.
		string Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (m_Assets.ContainsKey(name)) return name;
			foreach (string key in m_Assets.Keys)
			{
				string file = key.Substring(key.LastIndexOf('/') + 1);
				if (string.Equals(file, name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.ChangeExtension(key, null), name, StringComparison.OrdinalIgnoreCase))
					return key;
			}
			return null;
		}

		public bool Contains(string name)
		{
			return Find(name) != null;
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return LoadAsset(name, typeof(T)) as T;
		}

		public Object LoadAsset(string name, Type type)
		{
			string key = Find(name);
			if (key == null) return null;
			string assetName = Path.GetFileNameWithoutExtension(key);
			byte[] bytes = m_Assets[key]();
			if (type == null) type = typeof(Object);

			bool isPng = key.EndsWith(".png", StringComparison.OrdinalIgnoreCase);
			if (isPng && type.IsAssignableFrom(typeof(Texture2D)))
			{
				Texture2D texture = new Texture2D(2, 2);
				texture.LoadImage(bytes);
				texture.name = assetName;
				return texture;
			}
			if (!isPng && type.IsAssignableFrom(typeof(TextAsset)))
				return new TextAsset(bytes) { name = assetName };
			if (type == typeof(AssetBundleManifest))
				return AssetBundleManifest.Parse(System.Text.Encoding.UTF8.GetString(bytes), assetName);
			return Placeholder(type, assetName);
		}

		// The asset is there, but its content is not one this stand-in can read: a blank object of the asked type (a
		// GameObject is a template outside the scene, as a prefab is).
		static Object Placeholder(Type type, string name)
		{
			if (type == typeof(GameObject) || type == typeof(Object))
				return new GameObject(name, true);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract) return null;
				GameObject go = new GameObject(name, true);
				return type == typeof(Transform) ? go.transform : EngineLoop.CreateComponent(go, type);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				so.name = name;
				return so;
			}
			if (type == typeof(Texture2D) || type == typeof(Texture))
				return new Texture2D(8, 8) { name = name };
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			try
			{
				Object o = (Object)Activator.CreateInstance(type, true);
				o.name = name;
				return o;
			}
			catch (MissingMethodException)
			{
				return null;
			}
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_AssetBundle;

		public AssetBundle assetBundle { get { return m_AssetBundle; } }
	}

	public struct Hash128
	{
		uint m_U32_0, m_U32_1, m_U32_2, m_U32_3;

		internal Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
		{
			m_U32_0 = u32_0;
			m_U32_1 = u32_1;
			m_U32_2 = u32_2;
			m_U32_3 = u32_3;
		}

		internal static Hash128 Parse(string hashString)
		{
			uint[] parts = new uint[4];
			for (int i = 0; i < 4 && hashString != null && hashString.Length >= (i + 1) * 8; i++)
				parts[i] = Convert.ToUInt32(hashString.Substring(i * 8, 8), 16);
			return new Hash128(parts[0], parts[1], parts[2], parts[3]);
		}

		public override string ToString()
		{
			return m_U32_0.ToString("x8") + m_U32_1.ToString("x8") + m_U32_2.ToString("x8") + m_U32_3.ToString("x8");
		}
	}

	// Read from the text of the bundle's "AssetBundleManifest" asset, in the layout of the engine's .manifest files:
	//   Info_0:
	//     Name: bundlename
	//     Hash: 0123...        (optional)
	//     Dependencies:
	//       Dependency_0: otherbundle
	public class AssetBundleManifest : Object
	{
		readonly List<string> m_Bundles = new List<string>();
		readonly Dictionary<string, List<string>> m_Dependencies = new Dictionary<string, List<string>>();
		readonly Dictionary<string, Hash128> m_Hashes = new Dictionary<string, Hash128>();

		internal static AssetBundleManifest Parse(string text, string name)
		{
			AssetBundleManifest manifest = new AssetBundleManifest();
			manifest.m_Name = name;
			string current = null;
			foreach (string rawLine in text.Split('\n'))
			{
				string line = rawLine.Trim();
				int colon = line.IndexOf(':');
				if (colon < 0) continue;
				string key = line.Substring(0, colon).Trim();
				string value = line.Substring(colon + 1).Trim();
				if (key == "Name" && value.Length > 0)
				{
					current = value;
					manifest.m_Bundles.Add(current);
					manifest.m_Dependencies[current] = new List<string>();
				}
				else if (current != null && key == "Hash")
					manifest.m_Hashes[current] = Hash128.Parse(value);
				else if (current != null && key.StartsWith("Dependency_") && value.Length > 0)
					manifest.m_Dependencies[current].Add(value);
			}
			return manifest;
		}

		public string[] GetAllAssetBundles()
		{
			return m_Bundles.ToArray();
		}

		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			Hash128 hash;
			return m_Hashes.TryGetValue(assetBundleName, out hash) ? hash : new Hash128();
		}

		// The bundle's dependencies and theirs, each once.
		public string[] GetAllDependencies(string assetBundleName)
		{
			List<string> result = new List<string>();
			Stack<string> todo = new Stack<string>();
			todo.Push(assetBundleName);
			while (todo.Count > 0)
			{
				List<string> deps;
				if (!m_Dependencies.TryGetValue(todo.Pop(), out deps)) continue;
				foreach (string d in deps)
				{
					if (d == assetBundleName || result.Contains(d)) continue;
					result.Add(d);
					todo.Push(d);
				}
			}
			return result.ToArray();
		}
	}
}
