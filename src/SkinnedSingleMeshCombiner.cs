/*
 * Merges the main object's skinned renderer and those under the extra objects into one skinned
 * renderer on this object that reuses the main renderer's skeleton. AnalyseSkinMeshes maps each
 * main bone name to its index, and every source bone weight is rewritten through that map, so
 * extras must share bone names with the main skeleton. Textures are packed into one atlas with UVs
 * remapped per source, and the result gets an atlas material plus a silhouette material. The
 * coroutine moves the parent to the origin while it works, can spread the work over several
 * frames, and raises m_MeshCombining during a staggered run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
 
public class SkinnedSingleMeshCombiner : MonoBehaviour
{
    public GameObject combineMain;
    public GameObject[] combineExtras;
 
    public bool combineOnStart;
    
    /// <summary>
    /// Maps a bone name to its index in the main renderer's bones array; rebuilt on every combine.
    /// </summary>
    private Dictionary<string, int> boneMap;
    public bool m_MeshCombining = false;
    
    // Use this for initialization
    private void Start()
    {
        if (combineOnStart)
        {
			StartCoroutine(CombineMeshes(null));
        }
    }
        
    
	void LogFullName(GameObject go, bool andTransform){
		string fullName = "|" + go.name;
		if (andTransform){
			fullName = go.transform.eulerAngles.ToString() + " : " + fullName;
		}
	}

	public void AnalyseSkinMeshes()
	{
		SkinnedMeshRenderer Mainsmr = combineMain.GetComponentInChildren<SkinnedMeshRenderer>();
		boneMap = new Dictionary<string, int>();
		int i = 0;
		foreach (Transform bone in Mainsmr.bones) {
			// Duplicate bone names in the main renderer make Dictionary.Add throw, which ends the
			// combine.
			boneMap.Add(bone.name, i++);
			LogFullName(bone.gameObject, true);
		}
	}
	
	/// <summary>
	/// A name that is not found yields -1, which the caller stores in the weight as it is.
	/// </summary>
	int RemapBone(string a_BoneName)
	{
		int a_value = -1;
		if (boneMap.TryGetValue(a_BoneName, out a_value))
		{
			return a_value;
		}
		else
		{
			Debug.LogError("Could not remap bone: " + a_BoneName);
			return -1;
		}
	}

	
    public IEnumerator CombineMeshes(PlayerCombatant a_Player, bool a_mergeAsClone = false, bool a_deleteExtras = false, bool a_Stagger = false)
    {
    Vector3 _Position = transform.parent.position;
    transform.parent.position = Vector3.zero;
		// Only a staggered run raises the flag, and it is cleared just before the position is
		// restored, so callers can poll it while the coroutine spans frames.
		m_MeshCombining = a_Stagger;
		
	    AnalyseSkinMeshes();
    
        float startTime = Time.timeSinceLevelLoad;
        
	    ArrayList smrList = new ArrayList();
	    ArrayList animList = new ArrayList();
	    
	    // The main renderer is added first, so smRenderers[0] is that renderer, and its bones
	    // later become the combined bone list that boneMap indexes.
	    smrList.Add(combineMain.GetComponentInChildren<SkinnedMeshRenderer>());
	    
	    
	    for (int iGO = 0; iGO < combineExtras.Length; ++iGO)
	    {
	        smrList.AddRange(
	            combineExtras[iGO].GetComponentsInChildren<SkinnedMeshRenderer>(true)
	        );
	        
	        // Animations are gathered from the extras only, so they can be destroyed when
	        // a_deleteExtras is set.
	        animList.AddRange(
	            combineExtras[iGO].GetComponentsInChildren<Animation>(true)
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
			// Splits the work across frames at the midpoint. The parent's position is saved at the
			// start and restored at the end.
			if (a_Stagger && i == smRenderers.Length/2)
			{
				yield return null;
				transform.parent.position = Vector3.zero;
			}
			
            SkinnedMeshRenderer smr = smRenderers[i];
            BoneWeight[] meshBoneweight = smr.sharedMesh.boneWeights;
 
            for (int iBoneWeight = 0; iBoneWeight < meshBoneweight.Length; iBoneWeight++)
            {
				BoneWeight b = meshBoneweight[iBoneWeight];
				
				// Each source index is turned into a bone name through that renderer's own bones
				// array, then into the main skeleton's index.
				b.boneIndex0 = RemapBone(smr.bones[b.boneIndex0].name);
        		b.boneIndex1 = RemapBone(smr.bones[b.boneIndex1].name);
        		b.boneIndex2 = RemapBone(smr.bones[b.boneIndex2].name);
        		b.boneIndex3 = RemapBone(smr.bones[b.boneIndex3].name);

                boneWeights.Add(b);
            }
                              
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
            // One vertex count per renderer, in the same order as the textures, marking where each
            // source's vertices end for the UV loop.
            meshIndex[currMeshIndex++] = ci.mesh.vertexCount;
            
            ci.transform = smr.transform.localToWorldMatrix;
            combineInstances.Add(ci);
        }


        
        
            // Combine everything
        SkinnedMeshRenderer r = gameObject.AddComponent<SkinnedMeshRenderer>();
        
        // In any multiplayer scene the renderer keeps updating while off-screen.
        if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
        {
        	r.updateWhenOffscreen = true;
        }
        
        r.sharedMesh = new Mesh();
        r.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, true);
		
		{
	        Texture2D texture = new Texture2D(128, 128);
			Rect[] packingResult = texture.PackTextures(textures.ToArray(), 0, 2048, true);
	
	        // UV mapping
	        Vector2[] uv = r.sharedMesh.uv;
	        Vector2[] uv1 = new Vector2[uv.Length];
			
			int index = 0;
			int sum = 0;
	        for (int iUV = 0; iUV < uv1.Length; iUV++)
			{
				uv1[iUV].x = Mathf.Lerp(packingResult[index].xMin, packingResult[index].xMax, uv[iUV].x);
				uv1[iUV].y = Mathf.Lerp(packingResult[index].yMin, packingResult[index].yMax, uv[iUV].y);
				
				// Moves to the next atlas rect after the last vertex of the current source; for
				// example, counts [4, 6] switch at vertices 3 and 9.
				if (iUV >= meshIndex[index] + sum - 1)
				{
					sum += meshIndex[index];
					index++;
				}
			}
	        
	        Material courtyardMaterial = new Material(Shader.Find("Custom/PlayerCourtyard"));
	        courtyardMaterial.mainTexture = texture;

	        // Slot 0 holds the atlas; slot 1 holds the silhouette pass, which is read back as the
	        // player's outline material unless merging as a clone.
	        Material[] mats = new Material[2];

	        r.sharedMesh.uv = uv1;
	        mats[0] = courtyardMaterial;
	        r.sharedMaterial = courtyardMaterial;
	        
	        Material silhouetteMaterial = new Material(Shader.Find("Custom/CharacterSilhouette"));
	        silhouetteMaterial.SetColor("_SilhouetteColor", Combatant.PLAYER_SILHOUETTE_COLOUR);

	        mats[1] = silhouetteMaterial;
	        
	        r.sharedMaterials = mats;

			if (a_Player != null && !a_mergeAsClone)
			{
				a_Player.m_OutlineMaterial = r.sharedMaterials[1];
			}
        }
		
		if (a_Stagger)
		{
			yield return null;
		}
		// Repeated after each possible yield so the parent is back at the origin before world
		// matrices are read for the bind poses.
		transform.parent.position = Vector3.zero;

		
List<Transform> oBones = new List<Transform>();

		// The combined bones are exactly the main renderer's bones, matching the indices written
		// by RemapBone.
		foreach ( Transform t in smRenderers[0].bones ) oBones.Add( t );       
        
        
            // Pool matrices
        List<Matrix4x4> oBindPoses = new List<Matrix4x4>();

        for (int i = 0; i < oBones.Count; i++)
        {
            Transform oBone = oBones[i];
            // Bind poses come from each main bone's current pose and this object's transform, read
            // with the parent at the origin.
            oBindPoses.Add(oBone.worldToLocalMatrix * transform.worldToLocalMatrix);
        }

        r.bones = oBones.ToArray();
        r.sharedMesh.bindposes = oBindPoses.ToArray();

        r.sharedMesh.boneWeights = boneWeights.ToArray();

        r.castShadows = false;
        r.receiveShadows = false;
        r.sharedMesh.RecalculateBounds();
        
        if (a_Stagger)
		{
			yield return null;
		}
		transform.parent.position = Vector3.zero;
        
		if (a_mergeAsClone)
		{
			// As a clone, every material slot, the atlas slot included, switches to the silhouette
			// shader.
			for (int iMat = 0; iMat < r.materials.Length; ++iMat)
			{
				r.materials[iMat].shader = Shader.Find("Custom/CharacterSilhouette");
				r.materials[iMat].SetColor("_SilhouetteColor", Combatant.PLAYER_SILHOUETTE_COLOUR);
			}
		}
		
		if (a_Stagger)
		{
			yield return null;
		}
		transform.parent.position = Vector3.zero;
		
		if (a_deleteExtras)
		{
			// Destroys every source renderer, the main one included, along with the collected
			// Animations.
			foreach (SkinnedMeshRenderer smr in smRenderers)
			{
				Destroy(smr);
			}
			
			foreach (Animation anim in animList)
			{
				Destroy(anim);
			}
		}
		
		Debug.Log("SK Combiner took: " + (Time.timeSinceLevelLoad - startTime) + " secs");
		
		if (a_Stagger)
		{
			yield return null;
		}
		transform.parent.position = Vector3.zero;
		
		m_MeshCombining = false;

		// Restores the parent's position saved at the start.
		transform.parent.position = _Position;
	}
	
	/// <summary>
	/// Appends to the extras; the change takes effect on the next combine, since renderers are
	/// collected when a combine starts.
	/// </summary>
	public void AddToExtras(GameObject[] a_Extras)
	{
		List<GameObject> _extras = new List<GameObject>(combineExtras);
		_extras.AddRange(a_Extras);
		
		combineExtras = _extras.ToArray();
	}
}
