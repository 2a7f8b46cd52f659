/*
 * Plays a randomly picked sound tag at this object's position for hit, attack, defeat and other
 * events. Start caches the SoundManager singleton. Each Play method does nothing if its tag array
 * is null or empty or the cached manager is null, so calls made before Start are silent.
 */
using UnityEngine;

public class CombatantSoundManager : MonoBehaviour
{
	public string[] m_OnHitSoundTags;
	public string[] m_OnAttackSoundTags;
	public string[] m_OnDefeatedSoundTags;

	public string[] m_OtherSoundTags;


	protected SoundManager m_SoundManager;


	void Start()
	{
		m_SoundManager = SoundManager.Instance;
	}


	public void PlayOnHitSound()
	{
		if(m_OnHitSoundTags != null && m_OnHitSoundTags.Length > 0)
		{
			// Random.Range with int arguments excludes the upper bound, so with 3 tags the index
			// is 0, 1 or 2.
			string chosenSound = m_OnHitSoundTags[Random.Range(0, m_OnHitSoundTags.Length)];

			if(m_SoundManager != null)
			{
				m_SoundManager.PlaySound(chosenSound, transform.position);
			}
		}
	}


	public void PlayOnAttackSound()
	{
		if(m_OnAttackSoundTags != null && m_OnAttackSoundTags.Length > 0)
		{
			string chosenSound = m_OnAttackSoundTags[Random.Range(0, m_OnAttackSoundTags.Length)];

			if(m_SoundManager != null)
			{
				m_SoundManager.PlaySound(chosenSound, transform.position);
			}
		}
	}


	public void PlayOnDefeatedSound()
	{
		if(m_OnDefeatedSoundTags != null && m_OnDefeatedSoundTags.Length > 0)
		{
			string chosenSound = m_OnDefeatedSoundTags[Random.Range(0, m_OnDefeatedSoundTags.Length)];

			if(m_SoundManager != null)
			{
				m_SoundManager.PlaySound(chosenSound, transform.position);
			}
		}
	}

	public void PlayOtherSound()
	{
		if(m_OtherSoundTags != null && m_OtherSoundTags.Length > 0)
		{
			string chosenSound = m_OtherSoundTags[Random.Range(0, m_OtherSoundTags.Length)];
			
			if(m_SoundManager != null)
			{
				m_SoundManager.PlaySound(chosenSound, transform.position);
			}
		}
	}
}
