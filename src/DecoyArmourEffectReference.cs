/*
 * Exposes shield and sparkles particle systems for other components to use.
 */
using UnityEngine;

public class DecoyArmourEffectReference : MonoBehaviour 
{
	public ParticleSystem m_ShieldPs;
	public ParticleSystem m_SparklesPs;
}
