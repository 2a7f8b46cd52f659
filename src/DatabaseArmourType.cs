/*
 * Holds an armour definition: a weight class and an equipment slot as ints, plus defence and speed
 * modifier floats. These are saved and loaded through DatabaseBaseObject's dictionary pattern.
 * IsSameAs checks all four fields before deferring to the base class. ToArmourBaseStat builds an
 * adv_ArmourBaseStat by casting the ints to ArmourWeight and EquipmentSlot. CompareTo sorts by
 * slot and then by weight class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DatabaseArmourType : DatabaseBaseObject
{
	/// <summary>
	/// These ints are cast to ArmourWeight and EquipmentSlot in ToArmourBaseStat.
	/// </summary>
	private int m_ArmourWeightClass;
	private int m_EqType;
	private float m_Defence;
	private float m_SpeedMod;

#region Setup
	public DatabaseArmourType() : base() 
	{
		
	}
	public DatabaseArmourType(DatabaseArmourType other) : base(other) 
	{
		this.m_ArmourWeightClass = other.m_ArmourWeightClass;
		this.m_EqType = other.m_EqType;
		this.m_Defence = other.m_Defence;
		this.m_SpeedMod = other.m_SpeedMod;
	}
	
	public override string ToString()
	{
		return string.Format("ArmourType - {{WeightClass = {0}, EqType = {1}, Defence = {2}, SpeedMod = {3}}}",
			              m_ArmourWeightClass, m_EqType, m_Defence, m_SpeedMod);
	}
#endregion
#region Save and Load
	public override Dictionary<string, object> SaveToDictionary()
	{
		Dictionary<string, object> retVal = base.SaveToDictionary();
		// The key is spelled "armorWeightClass", unlike the field; LoadFromDictionary reads the
		// same spelling.
		retVal["armorWeightClass"] = m_ArmourWeightClass;
		retVal["eqType"] = m_EqType;
		retVal["defence"] = m_Defence;
		retVal["speedMod"] = m_SpeedMod;
		return retVal;
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
	{
		try
		{
			// Fields read before an exception keep their new values and the rest keep their old
			// ones; the error is only logged.
			base.LoadFromDictionary(jsonDict, mainThread);
			m_ArmourWeightClass = GetValueFromDict<int>(jsonDict, "armorWeightClass", 0);
			m_EqType = GetValueFromDict<int>(jsonDict, "eqType", 0);		
			m_Defence = GetFloatValueFromDict(jsonDict, "defence", 0.0f);		
			m_SpeedMod = GetFloatValueFromDict(jsonDict, "speedMod", 0.0f);		
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for class [" + ToString() + "] with error:\n" + e.ToString());
		}
	}
#endregion
#region Getters and Setters
	public int GetArmourWeightClass()
	{
		return m_ArmourWeightClass;
	}
	public int GetEqType()
	{
		return m_EqType;
	}
	public float GetDefence()
	{
		return m_Defence;
	}
	public float GetSpeedMod()
	{
		return m_SpeedMod;
	}
	public void SetArmourWeightClass(int a_ArmourWeightClass)
	{
		m_ArmourWeightClass = a_ArmourWeightClass;
	}
	public void SetEqType(int a_EqType)
	{
		m_EqType = a_EqType;
	}
	public void SetDefence(float a_Defence)
	{
		m_Defence = a_Defence;
	}
	public void SetSpeedMod(float a_SpeedMod)
	{
		m_SpeedMod = a_SpeedMod;
	}
#endregion
#region Comparators and Converters
		public override bool IsSameAs(DatabaseBaseObject baseOther)
		{
				DatabaseArmourType other = baseOther as DatabaseArmourType;
				if(other == null)
				{	
						return false;
				}
				if(m_ArmourWeightClass != other.m_ArmourWeightClass)
				{
						return false;
				}
				if(m_EqType != other.m_EqType)
				{
						return false;
				}
				// Floats are compared with exact !=, so values that differ only by rounding make
				// this return false.
				if(m_Defence != other.m_Defence)
				{
						return false;
				}
				if(m_SpeedMod != other.m_SpeedMod)
				{
						return false;
				}
				// Only when every field here matches does the base class comparison decide the
				// result.
				return base.IsSameAs(baseOther);
		}	
	
		public adv_ArmourBaseStat ToArmourBaseStat()
		{
				// Casting an int that has no matching enum member still succeeds and gives an
				// unnamed enum value.
				return new adv_ArmourBaseStat()
				{
						m_WeightClass = (ArmourWeight)GetArmourWeightClass(),
						m_EqType = (EquipmentSlot)GetEqType(),
						m_Defence = GetDefence(),
						m_SpeedMod = GetSpeedMod()
				};
		}
		public override int CompareTo (object a_Other)
		{
				DatabaseArmourType other = a_Other as DatabaseArmourType;
				if(other == null)
				{
						return 1;
				}
				
				// Slot decides first, weight class only breaks ties. Slot 1 weight 2 against slot
				// 1 weight 0 is positive; slot 0 against slot 1 is negative whatever the weights.
				if(m_EqType == other.m_EqType)
				{
						return m_ArmourWeightClass.CompareTo(other.m_ArmourWeightClass);
				}
				return m_EqType.CompareTo(other.m_EqType);
		}
#endregion

}
