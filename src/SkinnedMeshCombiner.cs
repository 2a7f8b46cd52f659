/*
 * Merges every skinned mesh renderer under the root objects into one skinned renderer on this
 * object, with one atlas texture and one material. Bones from all sources are concatenated, and
 * each source's bone weights are shifted by the number of bones before it so the indices point
 * into the pooled list. Source textures are packed into an atlas, and each vertex's UVs are
 * remapped into its source's rect by walking per-renderer vertex counts. Unless merging as a clone
 * the source renderers are destroyed; as a clone the result gets a silhouette shader instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
public class SkinnedMeshCombiner : MonoBehaviour
{
    public GameObject[] combineRoots;
 
    public bool combineOnStart;
    public bool useShadows;

    public GameObject m_InheritScaleFrom;
    
    // Use this for initialization
    private void Start()
    {
        if (combineOnStart)
        {
            CombineMeshes();
        }
    }
        
    public void CombineMeshes(bool a_MergeAsClone = false, Shader a_Shader = null)
    {
        if (a_Shader == null)
        {
            a_Shader = Shader.Find("Unlit/Texture");
        }
        
        float time = Time.timeSinceLevelLoad;
        
	    ArrayList smrList = new ArrayList();
	    foreach (GameObject go in combineRoots) {
	        smrList.AddRange(
	            go.GetComponentsInChildren<SkinnedMeshRenderer>(true)
	        );
	    }
	
        SkinnedMeshRenderer[] smRenderers = new SkinnedMeshRenderer[smrList.Count];
        smrList.CopyTo(smRenderers);

            // Pool bones and weights
        List<Transform> bones = new List<Transform>();
        List<BoneWeight> boneWeights = new List<BoneWeight>();
        
        List<CombineInstance> combineInstances = new List<CombineInstance>();
        
        List<Texture2D> textures = new List<Texture2D>();

        int numSubs = 0;
        
	    foreach (SkinnedMeshRenderer smr in smRenderers) {
	        numSubs += smr.sharedMesh.subMeshCount;
	    }

        int[] meshIndex = new int[numSubs];
		int currMeshIndex = 0;

		// Combine bones with indexes
        for (int i = 0; i < smRenderers.Length; i++)
        {
            SkinnedMeshRenderer smr = smRenderers[i];
            BoneWeight[] meshBoneweight = smr.sharedMesh.boneWeights;
 
            foreach (BoneWeight bw in meshBoneweight)
            {
				BoneWeight b = bw;

				// Worked example: if the first renderer has 3 bones, its weights keep their
				// indices and currMeshIndex becomes 3, so the second renderer's bone 0 becomes 3,
				// its slot in the pooled list.
				b.boneIndex0 += currMeshIndex;
        		b.boneIndex1 += currMeshIndex;
        		b.boneIndex2 += currMeshIndex;
        		b.boneIndex3 += currMeshIndex;

                boneWeights.Add(b);
            }

			currMeshIndex += smr.bones.Length;
			
			foreach (Transform t in smr.bones)
			{
				bones.Add(t);
			}
                                
            // A renderer without a texture gets a 1x1 placeholder, so every renderer adds one
            // atlas rect in meshIndex order.
            if (smr.material.mainTexture != null)
			{
				textures.Add(smr.GetComponent<Renderer>().material.mainTexture as Texture2D);
			}
			else
			{
				Texture2D blank = new Texture2D(1, 1);
				blank.SetPixel(0, 0, Color.white);
				blank.Apply();
				textures.Add(blank);
			}
				
            CombineInstance ci = new CombineInstance();
            ci.mesh = smr.sharedMesh;
            // One vertex count per renderer, in the same order as the textures, so the UV loop can
            // tell where each source's vertices end in the merged mesh.
            meshIndex[i] = ci.mesh.vertexCount;
            
            ci.transform = smr.transform.localToWorldMatrix;
            combineInstances.Add(ci);
            
        	if (!a_MergeAsClone)
		    {
                // Unity defers Destroy to the end of the frame, so this renderer's data stays
                // readable for the rest of the method.
                Destroy(smr);
            }
        }
        
            // Pool matrices
        List<Matrix4x4> bindPoses = new List<Matrix4x4>();

        for (int i = 0; i < bones.Count; i++)
        {
            Transform bone = bones[i];
            // Bind poses are built from each bone's current pose and this object's transform at
            // combine time.
            bindPoses.Add(bone.worldToLocalMatrix * transform.worldToLocalMatrix);
        }

            // Combine everything
        SkinnedMeshRenderer r = gameObject.AddComponent<SkinnedMeshRenderer>();
        r.sharedMesh = new Mesh();
        // Merges the submeshes into one and applies each instance's matrix, so the vertices come
        // out in world space.
        r.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, true);
		
		if (m_InheritScaleFrom != null)
		{
			// We need to figure out a scale factor for vertices we're adding
			Vector3[] vertices = r.sharedMesh.vertices;
			
			// Inverting worldToLocal gives this object's local-to-world matrix, which is applied
			// to each merged vertex.
			Matrix4x4 inverterMatrix = transform.worldToLocalMatrix.inverse;
			Vector3 temp = m_InheritScaleFrom.transform.localScale;
			// The transformed vertices are then scaled by the inherited object's local scale.
			inverterMatrix = Matrix4x4.Scale(temp) * inverterMatrix;
			
			for (int i = 0; i < vertices.Length; i++ )
			{
				vertices[i] = inverterMatrix.MultiplyPoint3x4(vertices[i]);
			}
			r.sharedMesh.vertices = vertices;
		}

        Texture2D texture = new Texture2D(128, 128);
		// Uses zero padding and a 2048 maximum size, and makes the atlas non-readable afterwards;
		// the returned rects follow the textures' order and are in 0-1 UV units.
		Rect[] packingResult = texture.PackTextures(textures.ToArray(), 0, 2048, true);

        // UV mapping
        Vector2[] uv = r.sharedMesh.uv;
        Vector2[] uv1 = new Vector2[uv.Length];
		
		int index = 0;
		int sum = 0;
        for (int i = 0; i < uv1.Length; i++)
		{
			uv1[i].x = Mathf.Lerp(packingResult[index].xMin, packingResult[index].xMax, uv[i].x);
			uv1[i].y = Mathf.Lerp(packingResult[index].yMin, packingResult[index].yMax, uv[i].y);
			
			// Worked example: counts [4, 6] map vertices 0-3 to rect 0; at vertex 3, 3 >= 4+0-1,
			// so sum becomes 4 and index becomes 1; vertices 4-9 then use rect 1 until 9 >= 6+4-1.
			if (i >= meshIndex[index] + sum - 1)
			{
				sum += meshIndex[index];
				index++;
			}
		}
		
        Material collapsedMaterial = new Material(a_Shader);
        collapsedMaterial.mainTexture = texture;
        r.sharedMesh.uv = uv1;
        r.sharedMaterial = collapsedMaterial;
        
        r.castShadows = useShadows;
        r.receiveShadows = useShadows;

        r.bones = bones.ToArray();
        r.sharedMesh.boneWeights = boneWeights.ToArray();
        r.sharedMesh.bindposes = bindPoses.ToArray();

        r.sharedMesh.RecalculateBounds();
		
		if (a_MergeAsClone)
		{
			for (int iMat = 0; iMat < r.materials.Length; ++iMat)
			{
				r.materials[iMat].shader = Shader.Find("Custom/CharacterSilhouette");
				r.materials[iMat].SetColor("_SilhouetteColor", Combatant.PLAYER_SILHOUETTE_COLOUR);
			}
		}
 
		Debug.Log("SK Combiner took: " + (Time.timeSinceLevelLoad - time) + " secs");
    }
}
