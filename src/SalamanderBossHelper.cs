/*
 * Registers itself at Awake as the shared instance, exposing the fire-breath transform and three
 * particle systems.
 */
using UnityEngine;

public class SalamanderBossHelper : MonoBehaviour
{
	public	static	SalamanderBossHelper	m_Instance;
	
	public	Transform	m_FireBreathForwardTransform;

	public	ParticleSystem	m_Particle1;
	public	ParticleSystem	m_Particle2;
	public	ParticleSystem	m_Particle3;

	void Awake()
	{
		m_Instance = this;
	}
}
