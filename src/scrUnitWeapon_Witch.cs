/*
 * Ranged weapon: each DoAttack clones spellBolt at spawnPoint, gives the clone its caster, target
 * and this object's tag, then calls Shoot.
 */
using UnityEngine;

public class scrUnitWeapon_Witch : scrUnitWeaponBase {

	public scrSpellBase spellBolt;
	public Transform spawnPoint;
	
	// Use this for initialization
	void Start () {
		sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
		sUA = GetComponent("UnitAgent") as UnitAgent;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public override void DoAttack(UnitAgent me, AttackableObject target) {
		if (spellBolt != null) {
			GameObject newObj;
			newObj = GameObject.Instantiate(spellBolt.gameObject) as GameObject;
			newObj.transform.position = spawnPoint.position;
			newObj.transform.forward = spawnPoint.forward;
			scrSpellBase newSpellBase = newObj.GetComponent("scrSpellBase") as scrSpellBase;
			newSpellBase.caster = me;
			// The spell ignores objects with this tag, so it does not hit units tagged like the
			// caster.
			newSpellBase.casterTag = gameObject.tag;
			newSpellBase.target = target;
			newSpellBase.Shoot();
		}
	}
}
