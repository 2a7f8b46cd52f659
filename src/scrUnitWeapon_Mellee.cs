using UnityEngine;

public class scrUnitWeapon_Mellee : scrUnitWeaponBase {
	
	public int minDamage = 0; // the amount of damage to be taken on attack
	public int maxDamage = 0; // the amount of damage to be taken on attack
	public float attackAnimHitPoint = 0;
	public scrParticleEffectManager attackEffect;
	
	// Use this for initialization
	void Start () {
		sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
		sUA = GetComponent("UnitAgent") as UnitAgent;
	}
	
	public override void DoAttack(UnitAgent me, AttackableObject target) {
		// Random.Range on ints excludes the max, so damage is min to max-1; equal values give
		// exactly min.
		target.TakeHitDelayed(me, Random.Range(minDamage, maxDamage), attackAnimHitPoint, null);
	}

}
