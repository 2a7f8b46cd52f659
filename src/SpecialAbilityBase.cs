/*
 * Base for abilities bound to a unit. Initialise stores the owner and then calls the SetupAbility
 * hook; CastAbility does nothing until a subclass overrides it.
 */
using UnityEngine;

public class SpecialAbilityBase : MonoBehaviour 
{
	protected UnitAgent m_Owner;
	
	public AbilityTargetType m_AbilityTargetType;
	
	public void Initialise(UnitAgent owner)
	{
		m_Owner = owner;
		
		SetupAbility();
	}
	
	protected virtual void SetupAbility()
	{
	}
	
	public virtual void CastAbility()
	{
	}
}
