// Stand-in for the Unity engine (UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer, TrailRenderer,
// MeshFilter, Light): components that keep their settings and materials in memory; nothing is drawn or lit.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_SharedMaterials;
		bool m_MaterialsInstanced;

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public bool useLightProbes { get; set; }

		// A renderer here stands for one made in the editor, so it starts with one default material of its own.
		Material[] Shared
		{
			get
			{
				if (m_SharedMaterials == null)
				{
					Material m = new Material(Shader.Find("Standard"));
					m.name = "Default-Material";
					m_SharedMaterials = new Material[] { m };
				}
				return m_SharedMaterials;
			}
		}

		public Material sharedMaterial
		{
			get { Material[] m = Shared; return m.Length > 0 ? m[0] : null; }
			set
			{
				Material[] m = (Material[])Shared.Clone();
				if (m.Length == 0) m = new Material[1];
				m[0] = value;
				m_SharedMaterials = m;
				m_MaterialsInstanced = false;
			}
		}

		// A copy of the array, as in the engine: changing an element of it does not change the renderer.
		public Material[] sharedMaterials
		{
			get { return (Material[])Shared.Clone(); }
			set
			{
				m_SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
				m_MaterialsInstanced = false;
			}
		}

		// The first use makes this renderer's own copies of its shared materials.
		void InstanceMaterials()
		{
			if (m_MaterialsInstanced) return;
			Material[] m = (Material[])Shared.Clone();
			for (int i = 0; i < m.Length; i++)
			{
				if (m[i] == null) continue;
				Material copy = new Material(m[i]);
				copy.name = m[i].name + " (Instance)";
				m[i] = copy;
			}
			m_SharedMaterials = m;
			m_MaterialsInstanced = true;
		}

		public Material material
		{
			get { InstanceMaterials(); return sharedMaterial; }
			set { sharedMaterial = value; m_MaterialsInstanced = true; }
		}

		public Material[] materials
		{
			get { InstanceMaterials(); return (Material[])m_SharedMaterials.Clone(); }
			set { sharedMaterials = value; m_MaterialsInstanced = true; }
		}

		// Unit-sized box at the object's position.
		public Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.one); }
		}

		public bool isVisible
		{
			get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		Mesh m_SharedMesh;

		public bool updateWhenOffscreen { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];

		// Stands for the mesh asset the renderer was made with: an empty mesh unless one is given.
		public Mesh sharedMesh
		{
			get
			{
				if ((object)m_SharedMesh == null) m_SharedMesh = new Mesh();
				return m_SharedMesh;
			}
			set { m_SharedMesh = value; }
		}
	}

	public class MeshFilter : Component
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];

		public void SetVertexCount(int count)
		{
			Array.Resize(ref m_Positions, Math.Max(0, count));
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index >= 0 && index < m_Positions.Length) m_Positions[index] = position;
		}
	}

	public class TrailRenderer : Renderer
	{
		bool m_Autodestruct;

		public float time { get; set; } = 5f;

		// With autodestruct the object goes once its trail has faded: `time` seconds from here.
		public bool autodestruct
		{
			get { return m_Autodestruct; }
			set
			{
				if (value && !m_Autodestruct && gameObject != null) Object.Destroy(gameObject, time);
				m_Autodestruct = value;
			}
		}
	}

	public class Light : Behaviour
	{
	}
}
