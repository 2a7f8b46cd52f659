using UnityEngine;

/// <summary>
/// A melee based weapon
/// </summary>
public class UnitWeaponMelee : UnitWeapon
{
	/// <summary>
	/// The range to attack targets in
	/// </summary>
	public float m_AttackRange = 2f;
	/// <summary>
	/// The FOV to attack targets in
	/// </summary>
	public float m_AttackFOV = 60f;
	/// <summary>
	/// Attacks the targets this weapon can attack
	/// </summary>
	/// <param name="experienceCallback">Call back</param>
	/// <param name="damageMultiplier">Modifier to the damage</param>
	public override void DoAttack(System.Action<int> experienceCallback, float damageMultiplier)
	{
		// Sum of experience from every target hit by this swing. It stays 0 when nothing is hit.
		int currentXP = 0;

		// The sphere is centred on the owner, not on the weapon. A target with several colliders
		// inside the sphere is hit once per collider.
		Collider[] colliders = Physics.OverlapSphere(m_Owner.transform.position, m_AttackRange, m_AttackLayerMask);

		foreach (Collider col in colliders)
		{
			AttackableObject target = col.GetComponent<AttackableObject>();
			if (target != null && m_Owner.TargetIsValid(target))
			{
				if (CheckIfInFOV(target.transform))
				{
					// Damage is rolled separately for each target, so one swing can deal different
					// amounts to different targets.
					float currentDamage = m_Owner.UnitStats.RandomAttackValue;
					currentDamage *= damageMultiplier;

					currentXP += target.TakeHit(m_Owner, currentDamage);
				}
			}
		}

		// The callback gets the summed experience once per attack, even when that sum is 0.
		if (experienceCallback != null)
			experienceCallback(currentXP);
	}

	private bool CheckIfInFOV(Transform target)
	{
		// Uses the owner's current facing, so turning before the attack changes which targets
		// count as in front.
		Quaternion lastKnownRotation = Quaternion.LookRotation(m_Owner.transform.forward);

		return Helper.CheckIfInFOV(m_Owner.transform, target, lastKnownRotation, m_AttackFOV);
	}
}
