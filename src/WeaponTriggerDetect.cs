/*
 * Turns a weapon trigger collider into hit events during a limited window. Enable opens the
 * window, plays a random swing sound and clears the hit memory. Update counts the window down with
 * scrTimeKeeper delta time and calls Disable when it runs out. While the window is open, each
 * trigger entry raises HitCombatant with a combatant's GameObject or an AttackableObject2's
 * GameObject, skipping the owner and any repeat hit on the same combatant within
 * m_TimeBetweenEachDetect.
 */
using UnityEngine;

public class WeaponTriggerDetect : MonoBehaviour
{
	public event System.Action<GameObject> HitCombatant;

	public string[] m_SwingSoundIDs;
	public string[] m_HitSoundIDs;
	public float m_TimeBetweenEachDetect = 0.8f;

	protected Combatant m_LastHit;

	protected Combatant m_Combatant;
	protected float m_TimeSinceLastHit;
	protected float m_TimeLeft;

	protected SoundManager m_SoundManager;

	protected bool m_IsEnabled = false;

	private void Awake()
	{
		m_SoundManager = SoundManager.Instance;
		m_IsEnabled = false;
		// The owner is looked up among the parent's children, so a weapon parented next to its
		// combatant cannot hit that combatant.
		m_Combatant = transform.parent.GetComponentInChildren<Combatant>();
	}

	private void HitCombatantEvent(GameObject a_Combatant)
	{
		if (HitCombatant != null)
		{
			HitCombatant(a_Combatant);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (m_IsEnabled)
		{
			Combatant hitCombatant = other.gameObject.GetComponentInChildren<Combatant>();
			AttackableObject2 hitObject = other.gameObject.GetComponent<AttackableObject2>();

			if (hitCombatant != null)
			{
				// The same target entering again within 0.8 s, the default, is ignored. A
				// different target replaces the memory, so hitting A, then B, then A reports A
				// twice.
				if (hitCombatant == m_LastHit && m_TimeSinceLastHit > 0.0f)
				{
					//do nothing
				}
				else if (hitCombatant != m_Combatant)
				{
					HitCombatantEvent(hitCombatant.m_GameObject);

					m_LastHit = hitCombatant;
					m_TimeSinceLastHit = m_TimeBetweenEachDetect;

					if (m_HitSoundIDs.Length > 0)
					{
						//play random hit sound
						string soundID = m_HitSoundIDs[Random.Range(0, m_HitSoundIDs.Length)];

						m_SoundManager.PlaySound(soundID, transform.position, 0.0f, false);
					}
				}
			}
			else if (hitObject != null)
			{
				// Attackable objects get no repeat guard and no hit sound.
				HitCombatantEvent(hitObject.gameObject);
			}
		}
	}

	void Update()
	{
		if (m_IsEnabled)
		{

			float deltaTime = scrTimeKeeper.Instance.f_deltaTime;
			if (m_TimeSinceLastHit > 0.0f)
			{
				m_TimeSinceLastHit -= deltaTime;
			}

			m_TimeLeft -= deltaTime;
			if (m_TimeLeft <= 0.0f)
			{
				Disable();
			}
		}
	}

	public void Enable(float a_Duration)
	{
		m_IsEnabled = true;


		if (m_SwingSoundIDs.Length > 0)
		{
			//play random swing sound
			string soundID = m_SwingSoundIDs[Random.Range(0, m_SwingSoundIDs.Length)];

			m_SoundManager.PlaySound(soundID, transform.position, .5f, false);
		}

		m_TimeLeft = a_Duration;
		m_TimeSinceLastHit = 0.0f;
		m_LastHit = null;
	}

	public void Disable()
	{
		m_IsEnabled = false;
		m_TimeSinceLastHit = 0.0f;
	}

	public bool IsEnabled()
	{
		return m_IsEnabled;
	}

}
