// Stand-in for the Unity engine (UnityEngine.Material, Shader): a material keeps its shader and named properties in
// memory so the code reads back what it set; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		Shader(string name)
		{
			m_Name = name;
		}

		// There are no shader assets here: every name gives one shader object of that name, the same one each time.
		public static Shader Find(string name)
		{
			// In Unity, Shader.Find gives null for a name it does not know; this stub never does,
			// except for a null name.
			if (name == null) return null;
			Shader shader;
			if (!s_Shaders.TryGetValue(name, out shader))
			{
				shader = new Shader(name);
				s_Shaders[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		int m_RenderQueue = -1;

		public Material(Shader shader)
		{
			this.shader = shader;
			m_Name = shader == null ? string.Empty : shader.name;
			m_Colors["_Color"] = Color.white;
			m_Textures["_MainTex"] = null;
		}

		public Material(Material source)
		{
			shader = source.shader;
			m_Name = source.name;
			m_RenderQueue = source.m_RenderQueue;
			foreach (KeyValuePair<string, Color> kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
			foreach (KeyValuePair<string, float> kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
			foreach (KeyValuePair<string, Texture> kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
			foreach (KeyValuePair<string, Vector4> kv in source.m_Vectors) m_Vectors[kv.Key] = kv.Value;
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		// -1 means "the shader's queue"; the default shaders draw in the geometry queue.
		public int renderQueue
		{
			get { return m_RenderQueue < 0 ? 2000 : m_RenderQueue; }
			set { m_RenderQueue = value; }
		}

		/// <summary>
		/// In Unity, this answers from the properties the shader declares; in this stub it is true
		/// only for _Color, _MainTex and names already set on this material or copied from its
		/// source.
		/// </summary>
		public bool HasProperty(string propertyName)
		{
			return m_Colors.ContainsKey(propertyName) || m_Floats.ContainsKey(propertyName)
				|| m_Textures.ContainsKey(propertyName) || m_Vectors.ContainsKey(propertyName);
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			if (m_Colors.TryGetValue(propertyName, out c)) return c;
			Vector4 v;
			if (m_Vectors.TryGetValue(propertyName, out v)) return v;
			return default(Color);
		}

		public void SetColor(string propertyName, Color color)
		{
			m_Colors[propertyName] = color;
		}

		public float GetFloat(string propertyName)
		{
			float f;
			return m_Floats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public void SetFloat(string propertyName, float value)
		{
			m_Floats[propertyName] = value;
		}

		public int GetInt(string propertyName)
		{
			return (int)GetFloat(propertyName);
		}

		public void SetInt(string propertyName, int value)
		{
			SetFloat(propertyName, value);
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_Textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			m_Textures[propertyName] = texture;
		}

		public void SetVector(string propertyName, Vector4 vector)
		{
			m_Vectors[propertyName] = vector;
		}
	}
}
