using UnityEngine;

/// <summary>
/// Homing orb that steers toward its target, hits on contact and splashes damage around the impact.
/// </summary>
public class scrSpell_Orb : scrSpellBase
{
	public float maxSpeed = 5f;
	public float spellLife = 10f;

	protected float lerpFactor;
	protected Vector3 lastVelocity;
	private bool hasHit;

	void Start()
	{
		MyStart();
		hasHit = false;
		lerpFactor = 0;
	}

	void Update ()
	{
		// Move to target
		if (target.CurrentHealth > 0) {
			// Speed eases toward full: at 60 fps it reaches about 1.7% of maxSpeed on the first
			// frame, so the orb starts slowly.
			lerpFactor = Mathf.Lerp (lerpFactor, 1, sTK.f_deltaTime);
			Vector3 targetDirection = target.transform.position - transform.position;
			
			transform.forward = Vector3.Slerp (transform.forward, (targetDirection), sTK.f_deltaTime * lerpFactor * 10);
			// lastVelocity holds the last frame's displacement so the orb keeps drifting the same
			// way after the target dies.
			lastVelocity = transform.position;
			transform.position += transform.forward * (lerpFactor * maxSpeed * sTK.f_deltaTime);
			lastVelocity = transform.position - lastVelocity;

			// Contact is a squared distance below 0.25, so within half a unit of the target's
			// pivot.
			if (targetDirection.sqrMagnitude < .25f) {
				doCollision(target.gameObject);
			}
		} // else keep moving in the last direction
		else {
			transform.position += lastVelocity;
		}
		
		// Life tick
		spellLife -= sTK.f_deltaTime;
		// Lifetime counts game time, so a paused game never expires orbs.
		if (spellLife < 0) {
			gameObject.SetActiveRecursively (false);
			GameObject.Destroy (gameObject, 1);
		}

		MyUpdate ();
	}
	
	public override void Shoot()
	{
		MyShoot();
	}

	private void doCollision(GameObject other)
	{
		// we fell to the ground - die
		if (other.layer == LayerMask.NameToLayer("ground")) {
			gameObject.SetActiveRecursively (false);
			GameObject.Destroy (gameObject, 1);
		}
			
		// Ignores the caster's own tag so the orb cannot hit its side.
		if (!dead && other.tag != casterTag) {
			AttackableObject aObj;
			
			// see if colliding thing has attackable base
			if ((aObj = other.GetComponent("AttackableObject") as AttackableObject) != null) {
				int damage = aObj.TakeHit (null);
				
				// hasHit keeps the sound, effect and splash to one round even if collision repeats
				// before destruction.
				if (!hasHit) {
					// Do sound effect
					if (soundFx != null && indexHit >= 0) {
						soundFx.PlaySFX (indexHit);
					}
					
					hasHit = true;
					
					Vector3 explosionPos = transform.position;
					float explosionModifier = 1;

					// Do particle effect
					if (hitEffect != null) {
						scrParticleEffect effect = hitEffect.GetFreeEffect ();
						effect.gameObject.active = true;
						effect.targetPos = transform.position;
						effect.TriggerEffect(gameObject);
					}
					
					// Do splash damage
					Collider[] colliders = Physics.OverlapSphere (explosionPos, explosionRadius * explosionModifier);
					foreach (Collider hit in colliders) {
						if (!hit)
							continue;

						// see if the hit thing has a rigidbody (if it does, it's a gameobject)
						if (hit.GetComponent<Rigidbody>())
						{
							if ((aObj = hit.gameObject.GetComponent("AttackableObject") as AttackableObject) != null) {
								int splashDamage = aObj.TakeHit (null);
								detonated = true;
							}
							hit.GetComponent<Rigidbody>().AddExplosionForce(power * explosionModifier, explosionPos, explosionRadius * explosionModifier, 3.0f);
						}
					}
				}
				
				// Hidden at once but destroyed a second later.
				gameObject.SetActiveRecursively (false);
				GameObject.Destroy (gameObject, 1);
			} 
		} // else it was our caster or an already dead unit - ignore	
	}
}
