/*
 * Plays caster effects for talisman abilities: the helpers take a free effect from the assigned
 * pool, activate it, aim it at a target (the owner by default) and trigger it, doing nothing when
 * the pool or a free effect is missing.
 */
using UnityEngine;

public class LesserTalismanBase : SpecialAbilityBase
{
	public scrParticleEffectManager m_CasterParticleEffect;
	public LayerMask m_AttackLayerMask;

	protected virtual LesserTalismanType TalismanType
	{
		get { return LesserTalismanType.Base; }
	}

	protected void PlayParticleEffect()
	{
		PlayParticleEffect(m_Owner.transform, m_Owner.gameObject);
	}

	protected void PlayParticleEffect(Transform target, GameObject owner)
	{
		if (m_CasterParticleEffect != null)
		{
			scrParticleEffect effect = m_CasterParticleEffect.GetFreeEffect();

			if (effect != null)
			{
				effect.gameObject.active = true;
				effect.target = target;
				effect.TriggerEffect(owner);
			}
		}
	}
}
