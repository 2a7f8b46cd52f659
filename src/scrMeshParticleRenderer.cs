/*
 * Replaces the particles of a ParticleEmitter with pooled mesh objects. Start builds poolCount
 * inactive copies of mesh. Each LateUpdate copies every new particle's position, size, color and
 * motion onto the next pooled mesh, then clears the emitter's particles. Each mesh stays active
 * for its particle's start energy, counted down in scrTimeKeeper time.
 */
using UnityEngine;

public class scrMeshParticleRenderer : MonoBehaviour {
	protected ParticleEmitter pe;
	protected GameObject[] meshes;
	protected float[] energies;
	
	protected int idx;
	protected scrTimeKeeper sTK;
	
	public GameObject mesh;
	public int poolCount;
	
	void Start () {
		sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
		pe = GetComponent<ParticleEmitter>();
		
		meshes = new GameObject[poolCount];
		energies = new float[poolCount];
		
		for(int i = 0; i < poolCount; i++) {
			meshes[i] = Instantiate(mesh) as GameObject;
			meshes[i].SetActiveRecursively(false);
			
			meshes[i].transform.parent = transform;
			energies[i] = 0f;
		}
		idx = 0;
	}
	
	void LateUpdate() {
		if(pe.particleCount > 0) {
			foreach(Particle p in pe.particles) {
				meshes[idx].SetActiveRecursively(true);
				meshes[idx].transform.position = p.position;
				meshes[idx].transform.localScale = p.size*Vector3.one;
				meshes[idx].GetComponent<Renderer>().material.color = p.color;
				meshes[idx].GetComponent<Rigidbody>().angularVelocity = Random.onUnitSphere*p.angularVelocity;
				meshes[idx].GetComponent<Rigidbody>().velocity = p.velocity;
				
				energies[idx] = p.startEnergy;
				
				// Wraps round the pool, so more particles than poolCount reuse the
				// earliest-assigned meshes.
				idx++;
				if(idx >= poolCount) idx = 0;
			}
			pe.particles = null;
		}
		
		for(int i = 0; i < poolCount; i++) {
			if(energies[i] > 0) {
				energies[i] -= sTK.f_deltaTime;
				if(energies[i] <= 0) {
					meshes[i].SetActiveRecursively(false);
				}
			}
		}
	}
}
