/*
 * Heals the caster by adding m_HealAmount to its current health, after playing the talisman's
 * particle effect.
 */
using UnityEngine;

public class LesserTalismanHeal : LesserTalismanBase 
{
	public float m_HealAmount = 5f;
	
	protected override LesserTalismanType TalismanType { get { return LesserTalismanType.Heal; } }
	
	public override void CastAbility() 
	{
		PlayParticleEffect();
		
		m_Owner.UnitStats.CurrentHealth += m_HealAmount;
	}
}
