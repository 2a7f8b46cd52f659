/*
 * On a collision with anything not tagged "BouncySurface", spawns a copy of explosionEmitter at
 * this position, emits 50 particles from it and destroys this object.
 */
using UnityEngine;

public class scrPhoton : MonoBehaviour
{
	
	public ParticleEmitter explosionEmitter;
	
	protected bool detonated = false;
	
	protected Vector3 originScale;
	
	
	
	public float explosionRadius = 5.0f;
	public float power = 10.0f;
    
	void Start ()
	{
		originScale = transform.localScale;
	}
	
	void Update ()
	{
		
	}
	
	void OnCollisionEnter(Collision other)
	{
		if (other.gameObject.tag != "BouncySurface")
		{
			// Guards against a second spawn if another collision arrives before the delayed
			// Destroy takes effect.
			if (!detonated)
			{
				detonated = true;
			
			    GameObject exPart = Instantiate(explosionEmitter.gameObject) as GameObject;
				exPart.transform.position = transform.position;
				
				exPart.active = true;
				
				exPart.GetComponent<ParticleEmitter>().Emit(50);
			}
			
			Destroy (gameObject);
		}
	}
}
