/*
 * A straight-flying projectile that damages combatants it passes through, with optional knockback,
 * until it has gone a set distance or hit more than its pierce count. Init must be called to set
 * direction, range, speed and the attack before the trigger counts hits. OnTriggerEnter only
 * filters combatants and queues them in m_CombatantsCollided. The next Update clones the attack
 * for each queued combatant, applies it, and records the combatant in m_CombatantsAttacked so it
 * is never hit twice. DestroyMe hides the visuals at once and removes the object later.
 */
using UnityEngine;
using System.Collections.Generic;


public class AimedShotSkillInstance : SkillInstance
{
	public GameObject[] m_ArrowModels;
	public ParticleSystem[] m_ParticleEmitters;
	
	/// <summary>
	/// Set only by Init; until then Start turns the trigger off and OnTriggerEnter ignores
	/// contacts.
	/// </summary>
	private bool m_HasInit = false;
	private float m_MaxDistance;
	private float m_ProjectileSpeed;
	private Vector3 m_MoveDir;
	
	private float m_DistanceTravelled;
	/// <summary>
	/// Number of extra combatants the shot may pass through: with 0 the first hit destroys it, with
	/// 2 it is destroyed after the third distinct combatant.
	/// </summary>
	private int m_PierceCount;
	
	/// <summary>
	/// Stops movement in Update and makes DestroyMe run its body only once.
	/// </summary>
	private bool m_Destroyed = false;
	
	private float m_KnockBackDuration;
	
	/// <summary>
	/// Filled by OnTriggerEnter and emptied by Update at the end of each processing pass.
	/// </summary>
	private List<Combatant> m_CombatantsCollided = new List<Combatant>();
	/// <summary>
	/// Distinct combatants already damaged; its count is compared with m_PierceCount.
	/// </summary>
	private HashSet<Combatant> m_CombatantsAttacked = new HashSet<Combatant>();
	
	public string[] m_HitSounds;
	public Collider m_Trigger;
	
	private float m_KnockBackAmount;
	private bool m_ApplyKnockBack;
	// Use this for initialization
	void Start ()
	{	
		if(m_HasInit == false)
		{
			m_Trigger.enabled = false;
		}
		
	}
	
	public void Init(Vector3 a_Dir, float a_MaxDist, float a_Speed, AttackInstance a_AtkInstance, bool a_ApplyKnockBack = false, 
		float a_fKnockBackAmount = 0.0f, float a_fKnockBackDuration = 0.0f, int a_iPierceCount = 0)
	{
		m_AttackInstance = a_AtkInstance;
		// a_AtkInstance is stored as is, so setting the allegiance here also changes the caller's
		// object.
		m_AttackInstance.m_Allegiance = a_AtkInstance.m_Owner.m_Allegiance;
		m_MoveDir = a_Dir;
		m_MaxDistance = a_MaxDist;
		m_ProjectileSpeed = a_Speed;
		m_DistanceTravelled = 0.0f;
		m_PierceCount = a_iPierceCount;
		m_KnockBackDuration = a_fKnockBackDuration;
		m_Trigger.enabled = true;
		m_ApplyKnockBack = a_ApplyKnockBack;
		m_KnockBackAmount = a_fKnockBackAmount;
		
		// Knockback in Update pushes along transform.forward, so it has to match the travel
		// direction.
		transform.forward = a_Dir;
		
		m_HasInit = true;
	}
	
	void DestroyMe()
	{
		if(m_Destroyed == true)
		{
			return;
		}
		
		m_Destroyed = true;
		
		for(int i = 0; i < m_ArrowModels.Length; ++i)
		{
			if(m_ArrowModels[i] == null)
			{
				continue;
			}
			m_ArrowModels[i].SetActive(false);
		}
		
		for(int i = 0; i < m_ParticleEmitters.Length; ++i)
		{
			if(m_ParticleEmitters[i] == null)
			{
				continue;
			}
			m_ParticleEmitters[i].Stop();
		}
		// The object lingers m_KnockBackDuration + 0.1 seconds after it is hidden, e.g. 0.5 gives
		// 0.6 seconds.
		Destroy(this.gameObject, m_KnockBackDuration + 0.1f);
	}
	
	// Update is called once per frame
	protected override void Update ()
	{	
		if(m_Destroyed == true)
		{
			return;
		}
		
		// Example: speed 20 with a 0.05 frame step moves 1 unit this frame.
		float fMoveDistance = m_ProjectileSpeed * scrTimeKeeper.Instance.f_deltaTime;
		m_DistanceTravelled += fMoveDistance;
		
		transform.position += m_MoveDir * fMoveDistance;
		
		// The check comes after the move, so the last frame can overshoot m_MaxDistance by up to
		// one step, and hits queued for that frame are not applied.
		if(m_DistanceTravelled >= m_MaxDistance)
		{
			DestroyMe();
			return;
		}
		
		if(m_CombatantsCollided.Count > 0)
		{
			for(int i = 0; i < m_CombatantsCollided.Count; ++i)
			{
				Combatant comb = m_CombatantsCollided[i];
				
				// Each target gets its own clone, so whatever GetAttacked does to it stays with
				// that target.
				AttackInstance atkInstance = m_AttackInstance.Clone();
				
				comb.GetAttacked(atkInstance, false);
				
				if(m_ApplyKnockBack == true)
				{
					NavigationAgentComponent navAgent = comb.GetComponentInChildren<NavigationAgentComponent>();
					SteeringAgentComponent steerAgent = comb.GetComponentInChildren<SteeringAgentComponent>();
					Rigidbody rb = comb.GetComponentInChildren<Rigidbody>();

					
					// Knockback is skipped unless the combatant has all three of these components.
					if(navAgent != null && steerAgent != null && rb != null)
					{
						//go down nav branch to cancel animations etc.
						navAgent.CancelActiveRequest(true);
						navAgent.enabled = false;
						steerAgent.LockState(m_KnockBackDuration);
						
						Vector3 vRandVec = transform.forward;
						
						if(comb is PlayerCombatant)
						{
							// Only player combatants get a random turn of up to 25 degrees either
							// way about the vertical axis.
							vRandVec = Quaternion.AngleAxis(UnityEngine.Random.Range(-25.0f, 25.0f), Vector3.up) * vRandVec;
						}
						//apply knockback force
						rb.AddForce(vRandVec * m_KnockBackAmount * rb.mass, ForceMode.Impulse);
					}
					
				}
				
				m_CombatantsAttacked.Add(comb);
				
				// Once the pierce limit is passed, remaining queued combatants are not attacked
				// and are dropped by the Clear below.
				if(m_CombatantsAttacked.Count > m_PierceCount)
				{
					break;	
				}
			}
			m_CombatantsCollided.Clear();
			
			if(m_CombatantsAttacked.Count > m_PierceCount)
			{
				DestroyMe();
			}
		}
		
	}

	void OnTriggerEnter(Collider other)
	{
		if(m_HasInit == false)
			return;

		Combatant combatant = other.GetComponentInChildren<Combatant>();
		if(combatant != null)
		{
			if(combatant == m_AttackInstance.m_Owner)
				return;
			
			if(combatant.m_Allegiance == m_AttackInstance.m_Owner.m_Allegiance)
				return;
			
			// Combatants whose name starts with "Drina" never take a hit from this shot, and
			// neither do towers below.
			if(combatant.name.StartsWith("Drina"))
				return;
			
			if(combatant is TowerCombatant)
				return;
			
			// Without this a combatant already hit would be queued again each time it re-enters
			// the trigger.
			if (m_CombatantsAttacked.Contains(combatant))
				return;
			
			m_CombatantsCollided.Add(combatant);
		}	
	}
}
