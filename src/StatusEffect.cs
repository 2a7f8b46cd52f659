/*
 * Component that tags a game object with a status effect type.
 */
using UnityEngine;

public class StatusEffect : MonoBehaviour 
{
	public StatusEffectType m_EffectType;
}
