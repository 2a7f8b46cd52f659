using UnityEngine;

/// <summary>
/// Contains the implementations of the weapons
/// </summary>
public class UnitWeapon : MonoBehaviour
{
	/// <summary>
	/// Reference to the timekeeper
	/// </summary>
	protected scrTimeKeeper m_TimeKeeper;
	/// <summary>
	/// The owner of this weapon
	/// </summary>
	protected UnitAgent m_Owner;
	/// <summary>
	/// The layermask to attack with.
	/// </summary>
	protected LayerMask m_AttackLayerMask;
	/// <summary>
	/// The strength of the knockback this weapon does
	/// </summary>
	public float m_KnockbackStrength = 1f;

	/// <summary>
	/// Initialises the weapon
	/// </summary>
	public virtual void Initialise(UnitAgent owner, LayerMask attackLayerMask)
	{
		// The lookup runs only while no timekeeper is cached, so calling Initialise again keeps
		// the first one found.
		if (m_TimeKeeper == null)
			m_TimeKeeper = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
		// Owner and mask are replaced on every call, so a weapon can be handed to another unit by
		// calling Initialise again.
		m_Owner = owner;
		m_AttackLayerMask = attackLayerMask;
	}

	/// <summary>
	/// Attacks the targets this weapon can attack
	/// </summary>
	/// <param name="experienceCallback">Call back</param>
	/// <param name="damageMultiplier">Modifier to the damage</param>
	public virtual void DoAttack(System.Action<int> experienceCallback, float damageMultiplier)
	{
	}
}
