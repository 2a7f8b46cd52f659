/*
 * Base for unit weapons; DoAttack does nothing until a subclass overrides it.
 */
using UnityEngine;

public class scrUnitWeaponBase : MonoBehaviour {

	protected scrTimeKeeper sTK;
	protected UnitAgent sUA;

	public virtual void DoAttack(UnitAgent me, AttackableObject target) {}

}
