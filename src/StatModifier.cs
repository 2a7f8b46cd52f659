using UnityEngine;
using System;

[ Serializable ]
public class StatModifier
{
	/// <summary>
	/// ID of the modifier
	/// </summary>
	public string m_StatID; //! Stat id of the modifier

	/// <summary>
	/// Type of stat to modified.
	/// </summary>
	public Stats m_StatType;

	/// <summary>
	/// True if it refers to a multiplicative stat.
	/// </summary>
	public bool m_IsMultiplier;

	/// <summary>
	/// Modifying intensity.
	/// </summary>
	public float m_Intensity;


	/// <summary>
	/// Returns a string that represents the current object.
	/// </summary>
	public override string ToString()
	{
		// add the sign of the number
		string str = ( m_Intensity > 0.0f ? "+ " : "- " );

		// first add decimal bit depending on the type of stat
		float magnitude = Mathf.Abs( m_Intensity );
		// Multipliers are shown as percentages to one decimal: 0.25 becomes "25.0%". Flat values
		// drop the fraction, so 2.9 shows as "2".
		str += (m_IsMultiplier ? ( magnitude * 100.0f ).ToString( "F1" ) + "%" : ( (int)magnitude ).ToString());
		
		// now cat the actual name
		str += " " + Enum.GetName( typeof( Stats ),m_StatType );
		
		return str;

	}
}
