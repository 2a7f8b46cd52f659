/*
 * Base defence and speed modifier for one weight class and equipment slot.
 */
using UnityEngine;

public class adv_ArmourBaseStat
{
	public ArmourWeight m_WeightClass;
	public EquipmentSlot m_EqType;
	public float m_Defence;
	public float m_SpeedMod;
}
