/*
 * Hit volume for a skill that stays live for m_Duration units of scrTimeKeeper time after
 * EnableSkillInstance, and damages each combatant that enters its trigger with a cloned copy of
 * the attack. EnableSkillInstance has to run first: it stores the attack, copies the owner's
 * allegiance and doubles damage for a player owner with m_DoubleDamage. The instance ends on
 * timeout or, when m_ImmediatelyStopOnDeath is set, on the owner's death, and is then disabled and
 * its GameObject destroyed.
 */
using UnityEngine;

public class SkillInstance : MonoBehaviour
{
    public AttackInstance m_AttackInstance;

    protected float m_StartTime;
    public float m_Duration;
    public bool m_IsEnabled;
    public bool m_ImmediatelyStopOnDeath;

    void Start()
    {

    }

    protected virtual void Update()
    {
        if (m_ImmediatelyStopOnDeath
            && m_IsEnabled
            && m_AttackInstance != null
            && m_AttackInstance.m_Owner.IsDead())
        {
            OnSkillInstanceEnded();
        }

        // Elapsed time comes from scrTimeKeeper and is measured from m_StartTime, which is set on
        // enable.
        if (m_IsEnabled
            && (scrTimeKeeper.Instance.f_time - m_StartTime) > m_Duration)
        {
            OnSkillInstanceEnded();
        }
    }

    public virtual void EnableSkillInstance(AttackInstance atk)
    {
        m_IsEnabled = true;
        m_AttackInstance = atk;
        m_AttackInstance.m_Allegiance = m_AttackInstance.m_Owner.m_Allegiance;

		if(atk.m_Owner == null)
			Debug.Log("-- m_Owner is null!");
		
        if ( ! (atk.m_Owner is PlayerCombatant) )
            Debug.Log("-- m_Owner is not a PlayerCombatant");
		else if (!(atk.m_Owner as PlayerCombatant).m_DoubleDamage)
			Debug.Log("-- Owning player does not have 2x damage boost!");
		
        if (atk.m_Owner is PlayerCombatant && (atk.m_Owner as PlayerCombatant).m_DoubleDamage)
        {
            Debug.Log("-- Applying 2x dmg");
            // Both pure and final damage double, so 40 becomes 80.
            atk.m_PureDamage *= 2.0f;
            atk.m_FinalDamage *= 2.0f;
        }

        m_StartTime = scrTimeKeeper.Instance.f_time;

    }

    protected virtual void OnTriggerEnter(Collider other)
    {
		if (!m_IsEnabled) return;
        Combatant _Combatant = other.GetComponentInChildren<Combatant>();
        if (_Combatant != null)
        {
            // Each target gets its own clone, so setting m_Target leaves the shared attack
            // untouched for later hits.
            AttackInstance _AttackInstance = m_AttackInstance.Clone();
            _AttackInstance.m_Target = _Combatant;
            _Combatant.GetAttacked(_AttackInstance, false);
        }
    }

    protected virtual void OnTriggerStay(Collider other)
    {
        
    }

    protected virtual void OnTriggerExit(Collider other)
    {
        
    }

    protected virtual void OnSkillInstanceEnded()
    {
        m_IsEnabled = false;
        Destroy(gameObject);
    }
}
