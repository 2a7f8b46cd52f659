/*
 * Carries one attack's source, target, allegiance, damage and conditions between combatants. Clone
 * copies each field into a new instance, but the conditions array is a reference type, so the
 * clone and the original share the same array.
 */
using UnityEngine;

public class AttackInstance
{
	public Combatant	m_Owner;
	public Combatant	m_Target;
	public int			m_Allegiance;
	public float		m_PureDamage;
	public float		m_FinalDamage;
	public Condition[]	m_Conditions = new Condition[0];
	public bool			m_AllowFriendlyFire = false;
	public bool			m_IsNegative	= true;
	public bool			m_IsCritical = false;
	public Skill_2		m_SkillType = null;
	
	public AttackInstance		Clone()
	{
		AttackInstance newAttack = new AttackInstance();
		
		newAttack.m_Owner			= m_Owner;
		newAttack.m_Target			= m_Target;
		newAttack.m_Allegiance		= m_Allegiance;
		newAttack.m_PureDamage		= m_PureDamage;
		newAttack.m_FinalDamage		= m_FinalDamage;
		newAttack.m_Conditions		= m_Conditions;
		newAttack.m_AllowFriendlyFire = m_AllowFriendlyFire;
		newAttack.m_IsNegative		= m_IsNegative;
		newAttack.m_IsCritical		= m_IsCritical;
		newAttack.m_SkillType		= m_SkillType;
		
		return newAttack;
	}
}
