/*
 * Holds a weapon definition: a weapon type as an int, plus damage, minimum and maximum duration
 * and critical floats. These are saved and loaded through DatabaseBaseObject's dictionary pattern.
 * IsSameAs checks all five fields before deferring to the base class. ToWeaponBaseStat copies them
 * into an adv_WeaponBaseStat, casting the type to WeaponClass. CompareTo orders by weapon type
 * alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DatabaseWeaponType : DatabaseBaseObject
{
		/// <summary>
		/// Cast to WeaponClass in ToWeaponBaseStat; no range check is made.
		/// </summary>
		private int m_WeaponType;
		private float m_Damage;
		/// <summary>
		/// Both durations are stored as given; nothing here checks that the minimum is not above
		/// the maximum.
		/// </summary>
		private float m_MinDuration;
		private float m_MaxDuration;
		private float m_Critical;
	
#region Setup
		public DatabaseWeaponType () : base ()
		{
		
		}
		
		public DatabaseWeaponType (DatabaseWeaponType other) : base (other)
		{
				this.m_WeaponType = other.m_WeaponType;
				this.m_Damage = other.m_Damage;
				this.m_MinDuration = other.m_MinDuration;
				this.m_MaxDuration = other.m_MaxDuration;
				this.m_Critical = other.m_Critical;
		}
	
		public override string ToString ()
		{
				return string.Format ("WeaponType - {{WeaponType = {0}, Damage = {1}, Min Duration = {2}, Max Duration = {3}, Critical = {4}}}", m_WeaponType, m_Damage, m_MinDuration, m_MaxDuration, m_Critical);
		}
#endregion
#region Save and Load

		public override Dictionary<string, object> SaveToDictionary ()
		{				
				Dictionary<string, object> retVal = base.SaveToDictionary ();
				// LoadFromDictionary reads exactly these keys, with 0 as every fallback.
				retVal ["weaponType"] = m_WeaponType;
				retVal ["damage"] = m_Damage;
				retVal ["minDuration"] = m_MinDuration;
				retVal ["maxDuration"] = m_MaxDuration;
				retVal ["critical"] = m_Critical;
				return retVal;
		}
	
		public override void LoadFromDictionary (Dictionary<string, object> jsonDict, bool mainThread)
		{
				try {
						// Fields read before an exception keep their new values, the others stay
						// as they were, and the error is only logged.
						base.LoadFromDictionary (jsonDict, mainThread);
						m_WeaponType = GetValueFromDict<int> (jsonDict, "weaponType", 0);		
						m_Damage = GetFloatValueFromDict (jsonDict, "damage", 0.0f);		
						m_MinDuration = GetFloatValueFromDict (jsonDict, "minDuration", 0.0f);		
						m_MaxDuration = GetFloatValueFromDict (jsonDict, "maxDuration", 0.0f);		
						m_Critical = GetFloatValueFromDict (jsonDict, "critical", 0.0f);		
				} catch (Exception e) {
						Debug.LogWarning ("Error parsing data from json dict for class [" + ToString () + "] with error:\n" + e.ToString ());
				}
		}
#endregion
#region Getters and Setters
		public int GetWeaponType ()
		{
				return m_WeaponType;
		}
		public float GetDamage ()
		{
				return m_Damage;
		}
		public float GetMinDuration ()
		{
				return m_MinDuration;
		}
		public float GetMaxDuration ()
		{
				return m_MaxDuration;
		}
		public float GetCritical ()
		{
				return m_Critical;
		}
		public void SetWeaponType (int a_WeaponType)
		{
				m_WeaponType = a_WeaponType;
		}
		public void SetDamage (float a_Damage)
		{
				m_Damage = a_Damage;
		}
		public void SetMinDuration (float a_MinDuration)
		{
				m_MinDuration = a_MinDuration;
		}
		public void SetMaxDuration (float a_MaxDuration)
		{
				m_MaxDuration = a_MaxDuration;
		}
		public void SetCritical (float a_Critical)
		{
				m_Critical = a_Critical;
		}
#endregion
#region Comparators and Converters
		public override bool IsSameAs (DatabaseBaseObject baseOther)
		{
				DatabaseWeaponType other = baseOther as DatabaseWeaponType;
				if (other == null) {	
						return false;
				}
				if (m_WeaponType != other.m_WeaponType) {
						return false;
				}
				// Exact float comparison: a difference of any size, even rounding, returns false.
				if (m_Damage != other.m_Damage) {
						return false;
				}
				if (m_MinDuration != other.m_MinDuration) {
						return false;
				}
				if (m_MaxDuration != other.m_MaxDuration) {
						return false;
				}
				if (m_Critical != other.m_Critical) {
						return false;
				}
				// Reached only when all five fields match.
				return base.IsSameAs (baseOther);
		}

		public adv_WeaponBaseStat ToWeaponBaseStat ()
		{
				// An int with no WeaponClass member still casts, producing an unnamed enum value.
				return new adv_WeaponBaseStat () {
						m_WeaponType = (WeaponClass)GetWeaponType (),
						m_Damage = GetDamage (),
						m_MinDuration = GetMinDuration (),
						m_MaxDuration = GetMaxDuration (),
						m_Critical = GetCritical ()
				};
		}
		
		public override int CompareTo (object a_Other)
		{
				DatabaseWeaponType other = a_Other as DatabaseWeaponType;
				if (other == null) {
						return 1;
				}
				
				// Two records of the same type compare as 0 even if their damage or durations
				// differ, unlike IsSameAs, which checks every field. Type 1 against type 3 gives a
				// negative result.
				return m_WeaponType.CompareTo (other.m_WeaponType);
		}
#endregion

}
