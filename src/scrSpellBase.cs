/*
 * Shared state and helpers for spell projectiles. A subclass such as scrSpell_Orb calls MyStart
 * from Start to find the scrTimeKeeper, calls MyShoot from its Shoot override and sets detonated,
 * which HasDetonated reports.
 */
using UnityEngine;

public class scrSpellBase : MonoBehaviour
{
	public float explosionRadius = 5f;
	public float power = 10f;
	public UnitAgent caster;
	public string casterTag;
	public AttackableObject target;
	public SpellType spellType;
	public int puLevel;

	public scrParticleEffectManager hitEffect;
	public scrParticleEffectManager shootEffect;
	public scrAudioMute soundFx;
	public int indexShoot = -1;
	public int indexHit = -1;

	protected bool detonated = false;
	protected bool dead = false;
	protected bool dying = false;
	protected float dieTimer = 0;
	protected float dieDelay = 8f;
	protected bool notifiedTower = false;
	protected bool hasHitTarget = false;
	
	protected scrTimeKeeper sTK;

	public bool HasDetonated()
	{
		return detonated;
	}

	/// <summary>
	/// An indexShoot of -1, the default, leaves the sound off; the effect comes from shootEffect
	/// and follows this transform.
	/// </summary>
	protected void MyShoot()
	{
		// Do sound effect
		if (soundFx != null && indexShoot >= 0) {
			soundFx.PlaySFX (indexShoot);
		}
		
		// Do particle effect
		if (shootEffect != null) {
			scrParticleEffect effect = shootEffect.GetFreeEffect ();
			effect.gameObject.SetActiveRecursively (true);
			effect.target = transform;
			effect.TriggerEffect(gameObject);
		}
	}

	public virtual void Shoot()
	{
	}

	protected void MyStart()
	{
		hasHitTarget = false;
		sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
	}

	protected void MyUpdate()
	{
	}

}
