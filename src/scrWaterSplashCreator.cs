/*
 * Plays a water splash effect, plus the sound if sfx is set, at any object tagged tagString that
 * hits or enters this object.
 */
using UnityEngine;

public class scrWaterSplashCreator : MonoBehaviour {
	
	public scrParticleEffectManager waterSplashEffect;
	public string tagString;
	public scrAudioMute sfx;
	public int sfxIndex;

	void OnCollisionEnter(Collision other) {
		DoSomething (other.gameObject);
	}
	
	void OnTriggerEnter(Collider other) {
		DoSomething (other.gameObject);
	}
	
	/// <summary>
	/// Collision and trigger entries both run this same check.
	/// </summary>
	void DoSomething(GameObject other) {
		if (other.tag == tagString) {
			scrParticleEffect effect = waterSplashEffect.GetFreeEffect();
			effect.gameObject.active = true;
			effect.targetPos = other.transform.position;
			effect.TriggerEffect(other);

			if (sfx != null) { 
				sfx.PlaySFX(sfxIndex);
			}
		}
	}
}
