/*
 * Armour item that works out its overall armour value once and caches it. A rarity rule clamps the
 * armour factor, base stats are filled in from BaseStatsManager when the base value is zero, and
 * growth constants from ConstantsHolder scale the result.
 */
using UnityEngine;

public class adv_Armour : adv_Equipment {

	#region variables

	public ArmourWeight m_WeightClass;
	
	/// <summary>
	/// The value -1 means not yet computed; the copy constructor carries the cached value across.
	/// </summary>
	private float m_OverallArmour = -1f;
	
	public float m_BaseArmour;
	public float m_BaseArmourFactor;
	
	public float m_SpeedModifier;

	public int m_Tier;

	public ArmourType m_ArmourType;
	
	#endregion

	#region functions

	public adv_Armour() : base()
	{
		// Nothing
	}
	
	/// <summary>
	/// Copy constructor.
	/// </summary>
	/// <param name='a_Copy'>
	/// A_ copy.
	/// </param>
	public adv_Armour(adv_Armour a_Copy) : base(a_Copy)
	{
		m_WeightClass = a_Copy.m_WeightClass;
		m_BaseArmour = a_Copy.m_BaseArmour;
		m_SpeedModifier = a_Copy.m_SpeedModifier;
		m_BaseArmourFactor = a_Copy.m_BaseArmourFactor;
		m_Tier = a_Copy.m_Tier;
		m_ArmourType = a_Copy.m_ArmourType;
		m_OverallArmour = a_Copy.m_OverallArmour;
	}
	
	public float OverallArmour()
	{
		// The first call of OverallArmour() should set the overall armour value.
		if (m_OverallArmour == -1f)
		{
			// RARE is set to 0.9 whatever its factor, even a lower one, while COMMON is only
			// capped when it is above 0.9.
			if ((m_BaseArmourFactor > 0.9f && m_Rarity == adv_ItemStructs.Rarity.COMMON) || 
				 m_Rarity == adv_ItemStructs.Rarity.RARE)
			{
				m_BaseArmourFactor = 0.9f;
			}
			else if (m_BaseArmourFactor > 1.0f &&  m_Rarity == adv_ItemStructs.Rarity.LEGENDARY)
			{
				m_BaseArmourFactor = 1.0f;
			}
			
			// A zero base value triggers loading defence and speed modifier from the entry for
			// this weight class and slot.
			if (this.m_BaseArmour == 0f)
			{
				BaseStatsManager.instance.LoadInArmourBaseStat(this);
			}
		
			float BaseStatFactor = ConstantsHolder.instance.GetByTag("MODIFIER_PLAYER_ARMOUR_LEVEL").m_Float;
			float BaseScalingFactor = ConstantsHolder.instance.GetByTag("MODIFIER_PLAYER_ARMOUR_SCALING").m_Float;
			int LevelCap = ConstantsHolder.instance.GetByTag("LEVEL_CAP").m_Integer;
		
			// For example, base 10, level factor 1.1, scaling 1, OriginalLevel 1, cap 10 and
			// armour factor 0.5 give 10·1·1 + 10·0.5 = 15.
			m_OverallArmour = m_BaseArmour * Mathf.Pow(BaseStatFactor, OriginalLevel - 1) * Mathf.Pow(BaseScalingFactor, LevelCap - OriginalLevel) + m_BaseArmour * m_BaseArmourFactor;
		}
				
		return m_OverallArmour;		
	}
	
	public string GetSpeedModString()
	{
		// Every weight class other than LIGHT reads as Slow.
		if (m_WeightClass == ArmourWeight.LIGHT)
		{
			return "Fast";
		}
		else 
		{
			return "Slow";
		}
	}

	#endregion
}
