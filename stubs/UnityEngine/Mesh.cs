// Stand-in for the Unity engine (UnityEngine.Mesh, BoneWeight, CombineInstance): mesh data kept as plain arrays in
// memory; CombineMeshes joins the vertex and uv arrays. Nothing is uploaded or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct BoneWeight
	{
		public int boneIndex0;
		public int boneIndex1;
		public int boneIndex2;
		public int boneIndex3;
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		BoneWeight[] m_BoneWeights = new BoneWeight[0];
		Matrix4x4[] m_BindPoses = new Matrix4x4[0];

		public Mesh()
		{
			subMeshCount = 1;
		}

		// Getters give copies, as in the engine.
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_UV.Clone(); }
			set { m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public BoneWeight[] boneWeights
		{
			get { return (BoneWeight[])m_BoneWeights.Clone(); }
			set { m_BoneWeights = value == null ? new BoneWeight[0] : (BoneWeight[])value.Clone(); }
		}

		public Matrix4x4[] bindposes
		{
			get { return (Matrix4x4[])m_BindPoses.Clone(); }
			set { m_BindPoses = value == null ? new Matrix4x4[0] : (Matrix4x4[])value.Clone(); }
		}

		public int vertexCount { get { return m_Vertices.Length; } }

		public int subMeshCount { get; set; }

		// Joins the meshes' vertices (moved by each one's matrix when useMatrices) and uvs, in order.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> verts = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			int subMeshes = 0;
			foreach (CombineInstance ci in combine)
			{
				if ((object)ci.mesh == null) continue;
				Vector3[] v = ci.mesh.m_Vertices;
				for (int i = 0; i < v.Length; i++)
				{
					verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v[i]) : v[i]);
					uvs.Add(i < ci.mesh.m_UV.Length ? ci.mesh.m_UV[i] : default(Vector2));
				}
				subMeshes++;
			}
			m_Vertices = verts.ToArray();
			m_UV = uvs.ToArray();
			subMeshCount = mergeSubMeshes ? 1 : Math.Max(1, subMeshes);
		}

		// Bounds are not kept: nothing here reads them back.
		public void RecalculateBounds() { }
	}
}
