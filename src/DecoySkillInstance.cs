/*
 * A decoy that, while enabled, makes hostile AI-controlled combatants entering its trigger treat
 * its own dummy combatant as their last attacker. Initialise sets the owner, finds the dummy and
 * raises the player's decoy flag. EnableSkillInstance starts the timer, and once the duration
 * passes Update plays an effect and starts a delayed destroy that clears the flag.
 */
using UnityEngine;
using System.Collections;

public class DecoySkillInstance : SkillInstance {

	Combatant m_Owner;
	Combatant m_DummyCombatant;
	
	public DecoySkillInstance() { }
	
	public void Initialise(Combatant a_Owner, float a_Duration)
	{
		m_Owner = a_Owner;
		// The dummy is looked up among this object's own components and children.
		m_DummyCombatant = gameObject.GetComponentInChildren<Combatant>();
		m_Duration = a_Duration;
		
		// Cleared only in DelayedDestroy, so the flag stays raised until the decoy is actually
		// removed.
		PlayerCombatant.m_Instance.m_isDecoyActive = true;
	}
	
	protected override void OnTriggerEnter(Collider other)
	{
		if(m_IsEnabled == false)
		{
			return;
		}
		
		Combatant otherCombatant = other.gameObject.GetComponentInChildren<Combatant>();
		if(otherCombatant != null)
		{
			if(otherCombatant.m_Allegiance != m_Owner.m_Allegiance)
			{
				// Only combatants with an AIManager are redirected.
				AIManager AI = otherCombatant.GetComponentInChildren<AIManager>();
				if(AI != null)
				{
					otherCombatant.LastAttackedByChangedEvent(m_DummyCombatant);
				}
			}
		}
	}
	
	public override void EnableSkillInstance(AttackInstance atk)
	{
		m_IsEnabled = true;
		m_StartTime = scrTimeKeeper.Instance.f_time;
		
	}
	
	protected override void Update()
	{
		if(m_IsEnabled == true)
		{
			if(scrTimeKeeper.Instance.f_time - m_StartTime > m_Duration)
			{
				m_IsEnabled = false;
                ShowParticleEffect();
				// The coroutine also waits 0.2 seconds first, so the object goes about 0.7 seconds
				// after expiry.
				StartCoroutine(DelayedDestroy(0.5f));
			}
		}
	}
	
	System.Collections.IEnumerator DelayedDestroy(float a_Delay)
	{
        yield return new WaitForSeconds(0.2f);
        yield return new WaitForSeconds(a_Delay);
		
		PlayerCombatant.m_Instance.m_isDecoyActive = false;
		Destroy(this.gameObject);
	}

    void ShowParticleEffect()
    {
        scrParticleEffectManager effects = ScriptReferenceConnector.GetDecoyEffect();
        if (effects != null)
        {
            // The cloned effect follows this transform and is set to remove itself after a time.
            scrParticleEffect effect = effects.GetClonedEffect();
            if (effect != null)
            {
                effect.gameObject.SetActive(true);
                effect.target = this.transform;
                effect.TriggerEffect(gameObject);
                effect.destroyAfterSomeTime = true;
            }
        }
    }
}
