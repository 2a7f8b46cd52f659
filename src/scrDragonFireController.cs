/*
 * Cycles two particle emitters. Normal fire runs for normalLength plus a random 0 to 10 seconds,
 * then stops. After changeOverDelay the dragon fire emits for dragonLength. After another
 * changeOverDelay normal fire resumes, and the cycle restarts with a new random delay.
 */
using UnityEngine;

public class scrDragonFireController : MonoBehaviour {
	public ParticleEmitter normalFire;
	public ParticleEmitter dragonFire;
	public float normalLength;
	public float changeOverDelay;
	public float dragonLength;
	
	protected float ticker;
	protected float randomDelay;
	
	// Use this for initialization
	void Start () {
		
		randomDelay = Random.value*10f;
	}
	
	// Update is called once per frame
	void Update () {
		ticker += Time.deltaTime;
		// Thresholds are tested from largest to smallest, so only the latest phase reached applies
		// each frame.
		if(ticker > (normalLength+randomDelay+changeOverDelay+dragonLength+changeOverDelay)){
			dragonFire.emit = false;
			normalFire.emit = true;
			ticker = 0f;
			randomDelay = Random.value*10f;
		} else if(ticker > (normalLength+randomDelay+changeOverDelay+dragonLength)){
			dragonFire.emit = false;
		} else if(ticker > (normalLength+randomDelay+changeOverDelay)){
			dragonFire.emit = true;
		} else if(ticker > (normalLength+randomDelay)){
			normalFire.emit = false;
		}
	}
}
