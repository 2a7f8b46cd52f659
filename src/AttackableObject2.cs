/*
 * Base component for objects that take damage and carry conditions. GetAttacked checks allegiance,
 * subtracts armour from GetStat and passes the result to TakeDamage, which lowers health and
 * raises the damage and death events. Conditions are not changed directly: AddCondition and
 * RemoveCondition queue changes, and Update applies them after ticking every live condition. This
 * keeps m_Conditions from being modified while it is being enumerated.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackableObject2 : MonoBehaviour
{
	// Travelling Variables
	public Vector3		m_PreviousPosition = Vector3.zero;
	public Quaternion	m_PreviousRotation = Quaternion.identity;
	
	public bool			m_CanGetConditions;
	public float		m_MaxHealth;
	public float		m_CurrentHealth;
	public float		m_PreviousCurrentHealth;
	public bool			m_CanTakeDamage = true;
	public bool			m_AllowedToDie = true;
	public float		m_PreviousVelocity;
	public int			m_Allegiance;
	public float		m_LocalMaxHealth;
	public float		m_LocalCurrentHealth;
	public int			m_PreviousTarget;
	public bool 		m_HasDiedFromNetwork;
	
	protected Dictionary<string, float> m_Resistances;
	protected System.Collections.Generic.Dictionary<string, Condition>	m_Conditions			= new System.Collections.Generic.Dictionary<string, Condition>();
	protected System.Collections.Generic.Dictionary<string, Condition>	ConditionsToAdd			= new System.Collections.Generic.Dictionary<string, Condition>();
	protected System.Collections.Generic.List<string>					ConditionsToDelete		= new System.Collections.Generic.List<string>();
	public scrParticleEffectManager m_ParticleEffectHit;

	public event System.Action<float> JustTookDamage;
	public event System.Action<float> JustHealed;
	public event System.Action JustDied;
	public event System.Action<AttackInstance> GotAttacked;
	public event System.Action<AttackInstance> GotHelped;

	public virtual void TakeDamage(float a_Damage, bool a_KilledFromNetwork = false)
	{
		if ( ! m_CanTakeDamage )
		{
			return;
		}
		
		if(m_HasDiedFromNetwork) // Don't take any more damage from network if is dead
		{
			return;
		}
		
		// The flag is set before the damage checks, so even a zero-damage network call makes later
		// calls return at the check above.
		if(a_KilledFromNetwork)
		{
			m_HasDiedFromNetwork = true;
		}
		
		bool killedLocally = false;
		// Non-positive damage and objects that are already dead are ignored, so JustTookDamage
		// never fires for them.
		if ( a_Damage <= 0 || IsDead() )
		{
			return;
		}
		
		// Otherwise take the damage
		m_CurrentHealth -= a_Damage;
		if( JustTookDamage!=null ) JustTookDamage(a_Damage);
		
		// When dying is not allowed, health is held at 1 and the hit counts as a local kill.
		// Example: health 5 and damage 8 give -3, which is reset to 1.
		if ( ! m_AllowedToDie )
		{
			if ( m_CurrentHealth <= 0.0f )
			{
				m_CurrentHealth = 1;
				killedLocally = true;
			}
		}
		else
		{
			// Death is raised at 0 health or below, but IsDead is never true for a PetCombatant,
			// so pets never raise JustDied here.
			if ( IsDead() )
			{
				if( JustDied!=null) JustDied();
			}
		}
		
		if(killedLocally)
		{
			if(!a_KilledFromNetwork)
			{
				MultiplayerPhotonManager.Instance.OnCombatantKilled(this as Combatant, string.Empty);
			}
		}
	}
	
	private void Heal(float a_Healing)
	{
		// Non-positive amounts and dead objects are ignored; otherwise JustHealed is raised with
		// the amount.
		if ( a_Healing <= 0 || IsDead() )
		{
			return;
		}
		if( JustHealed != null) JustHealed(a_Healing);
	}
	
	public virtual void GetAttacked(AttackInstance atk, bool a_dontPassAttack = false)
	{
		// Damage lands on other allegiances, or on the same allegiance when friendly fire is
		// allowed.
		if( atk.m_Allegiance != m_Allegiance || atk.m_AllowFriendlyFire )
		{
			if(atk.m_PureDamage>0)
			{
				// Armour is subtracted, and a negative result becomes 1. Example: 10 damage
				// against 4 armour gives 6, and 3 against 4 gives 1. An exact 0 stays 0, which
				// TakeDamage ignores.
				float damageAgainstResistance = atk.m_PureDamage - GetStat("ARMOUR");
				if(damageAgainstResistance<0) damageAgainstResistance = 1;
				
				// The value after armour is written back into the caller's AttackInstance.
				atk.m_FinalDamage = damageAgainstResistance;
				TakeDamage(damageAgainstResistance);
			}
		}
		
		if ( m_CanGetConditions )
		{
			// Add to our conditions

			foreach ( Condition condition in atk.m_Conditions )
			{
				// Conditions are applied only when friendly fire is off: buffs go to the same
				// allegiance and debuffs go to other allegiances.
				if(!atk.m_AllowFriendlyFire)
				{
					if( (atk.m_Allegiance == m_Allegiance && condition.m_IsBuff) || 
						(atk.m_Allegiance != m_Allegiance && !condition.m_IsBuff) )
					{
						AddCondition(condition.m_ConditionID, condition);
					}
				}
			}
		}

	}
	
	public bool IsDead()
	{
		return ( m_CurrentHealth <= 0 && !(this is PetCombatant) ) ? true : false;
		
	}
	
	public void Setup( int a_MaxHealth )
	{
		m_CurrentHealth = m_MaxHealth = a_MaxHealth;
	}
	
	/// <summary>
	/// The base returns 0, so armour is 0 unless a subclass overrides this.
	/// </summary>
	public virtual float GetStat( string a_StatName )
	{
		return 0.0f;
	}
	
	public void		AddCondition( string a_ConditionID, Condition a_Condition )
	{
		// Within one frame, the first condition queued for an ID wins, and later ones with that ID
		// are dropped.
		if ( ! ConditionsToAdd.ContainsKey(a_ConditionID))
		{
			ConditionsToAdd.Add(a_ConditionID, a_Condition);
		}
	}

	public void		RemoveCondition( string a_ConditionID )
	{
		if ( ! ConditionsToDelete.Contains(a_ConditionID))
		{
			ConditionsToDelete.Add(a_ConditionID);
		}
	}
	
	public void		RemoveAllNegativeConditions()
	{
		// RemoveSelf is called on each debuff. Any removal it makes should go through the delete
		// queue, because this loop enumerates m_Conditions.
		foreach ( KeyValuePair<string, Condition> condition in m_Conditions)
		{
			if ( ! condition.Value.m_IsBuff )
			{
				condition.Value.RemoveSelf();
			}
		}
		
		// A poison effect under this child is destroyed, and a player's poisoned health bar is
		// ended.
		Transform lightManager = transform.Find("t2-light-GreenWeave");
		if ( lightManager != null )
		{
			Transform poisonEffect = lightManager.Find("poisonEffect");
			if ( poisonEffect != null )
			{
				if(this is PlayerCombatant)
				{
					(this as PlayerCombatant).EndPoisonedHealthBar();
				}
				
				Destroy(poisonEffect.gameObject);
			}
		}
	}
	
	protected virtual void	AddToConditionsDict()
	{
		foreach ( KeyValuePair<string, Condition> condition in ConditionsToAdd )
		{
			// An existing ID merges the new condition into the stored one. Either way, Init is
			// called on the incoming condition object.
			if ( m_Conditions.ContainsKey(condition.Key) )
			{
				m_Conditions[condition.Key].UpdateWithCondition(condition.Value);
			}
			else
			{
				m_Conditions.Add(condition.Key, condition.Value);
			}
			condition.Value.Init(this);
		}
		ConditionsToAdd.Clear();
	}

	protected void	RemoveFromConditionsDict()
	{
		foreach ( string key in ConditionsToDelete )
		{
			m_Conditions.Remove(key);
		}
		ConditionsToDelete.Clear();
	}

	protected virtual void	Update()
	{
		// Ticking happens before adds and deletes. A condition queued for both adding and deleting
		// in the same frame is added first and then removed.
		foreach ( KeyValuePair<string, Condition> condition in m_Conditions )
		{
			condition.Value.Update();
		}
		AddToConditionsDict();
		RemoveFromConditionsDict();
	}
	
	protected virtual void Awake()
	{
		
	}

	protected virtual void InitialiseVariables()
	{
	}
	
	protected virtual void ShowHitParticleEffect()
	{
		if(m_ParticleEffectHit != null)
		{
			// The cloned hit effect is parented to this object and set to destroy itself after a
			// while.
			scrParticleEffect spawnedHitParticle = m_ParticleEffectHit.GetClonedEffect();
			if(spawnedHitParticle != null)
			{
				spawnedHitParticle.gameObject.active = true;
	            spawnedHitParticle.target = transform;    // attach to a bone, this one is positioned relatively to its target      
	            spawnedHitParticle.TriggerEffect(gameObject); // say that you're linked to this object
	            spawnedHitParticle.transform.parent = transform; // attach effect to target for good ;)
				spawnedHitParticle.destroyAfterSomeTime = true;
			}
		}		
		
	}
	
}
