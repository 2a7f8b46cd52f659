/*
 * Base stats per weapon class; attack speed lerps from max to min duration.
 */
using UnityEngine;

public class adv_WeaponBaseStat
{
	public WeaponClass m_WeaponType;
	public float m_Damage;
	public float m_MinDuration;
	public float m_MaxDuration;
	public float m_Critical;
}
