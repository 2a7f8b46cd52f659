/*
 * Keeps a ring of scrParticleEffect clones under this object and hands them out in turn. Init may
 * rebuild the pool, then DeactivateAll resets, hides and rewinds; GetFreeEffect resets and shows
 * the effect at the cursor without checking whether it is still playing.
 */
using UnityEngine;

public class scrParticleEffectManager : MonoBehaviour {
	
	public scrParticleEffect[] particlePool;
	public scrParticleEffect particle;
	
	public int poolSize;
	
	protected int idx;
	
	public bool buildPool = true;
		
	void Start () {
		Init();
	}

	public void Init() {
		// Instantiate a pool of particle effects
		if (buildPool) {
			if (particlePool != null) {
				foreach (scrParticleEffect eF in particlePool)
					Destroy(eF.gameObject);
			}
			
			particlePool = new scrParticleEffect[poolSize];
			for (int i = 0; i < poolSize; i++)
			{
				particlePool[i] = Instantiate (particle) as scrParticleEffect;
				particlePool[i].transform.parent = transform;
			}
		}

		// now deactivate and reset them
		DeactivateAll();
	}
	
	public void DeactivateAll() {
		foreach (scrParticleEffect eF in particlePool) {
			eF.Init();
			eF.gameObject.SetActive(false);
		}
		
		idx = 0;
	}
	
	public scrParticleEffect GetFreeEffect() {
		// Needs a non-empty pool; with poolSize 3 the cursor runs 0, 1, 2, 0.
		scrParticleEffect retEF = particlePool[idx];
		retEF.Init();
		retEF.gameObject.SetActive(true);
		
		idx++;
		if (idx >= particlePool.Length)
			idx = 0;
		
		return retEF;
	}

	public scrParticleEffect GetClonedEffect() {
		return Instantiate(particle) as scrParticleEffect;
	}
}
