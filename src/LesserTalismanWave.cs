/*
 * Launches a travelling wave attack. It clones the wave prefab, places the clone one unit ahead of
 * the owner along its facing, and hands it the owner's damage, range and speed. The particle
 * effect is then played on the wave's transform.
 */
using UnityEngine;

public class LesserTalismanWave : LesserTalismanBase 
{
	public TalismanWaveAttack m_WaveAttackPrefab;
	public float m_Range = 5f;
	public float m_Damage = 5f;
	public float m_Speed = 1f;
	
	protected override LesserTalismanType TalismanType { get { return LesserTalismanType.Wave; } }
	
	public override void CastAbility() 
	{
		// The prefab is cloned through its GameObject, so GetComponent fetches the copy's
		// TalismanWaveAttack, not the prefab's.
		GameObject waveAttack = (GameObject)GameObject.Instantiate(m_WaveAttackPrefab.gameObject);
		TalismanWaveAttack attack = waveAttack.GetComponent<TalismanWaveAttack>();
		
		float pushForwardFromOwner = 1f; 
		
		Vector3 startPosition = m_Owner.transform.position;
		Vector3 direction = m_Owner.transform.forward;
		direction.Normalize();
		
		startPosition += direction * pushForwardFromOwner;
		
		attack.Initialise(m_Owner, m_Damage, m_Range, m_Speed, startPosition, direction);

        PlayParticleEffect(attack.transform, m_Owner.gameObject);
	}
}
