/*
 * Tracks a hittable object such as a chest from ALIVE through DYING to DEAD. Init resets the
 * on-death object lists, sets up hit points through Setup and hooks StartDying and PlayHitAnim to
 * the base class's death and damage events. Dying runs a death animation in a coroutine. When it
 * ends, the coroutine raises AnimationFinished into FinaliseDeath, which swaps the on-death
 * objects, raises DeathCompleted and then marks the object DEAD.
 */
using System;
using UnityEngine;
using System.Collections;

public class DestructibleObject : AttackableObject2
{	
    public string 	m_HitAnimationName;
    public string 	m_DeathAnimation;
    public string	m_AnimationWhileDead;
    private string	m_OriginalAnim;
    public bool 	m_DeactivateOnDeath = false;
	public bool		m_UseLootManager = true;
	
	// Opening animation stuff
	[NonSerialized]
	public float	m_AnimSkippingDeathDelay = -1.0f;
	
	
	public enum State
	{
		ALIVE,
		DYING,
		DEAD
	}
	
	public int 		m_HitsToDestroy = 3;
	
    private State m_State;
    private Animation m_Animation;
	public GameObject[] m_TunOnOnDeath;
	public GameObject[] m_TurnOffOnDeath;
    public ChestType m_ChestType;
	
    private Transform 		m_Transform;
    private LootManager		m_LootManager;


	
	// Event declarations
	private event Action AnimationFinished;
	public event Action<Vector3, ChestType> DeathCompleted;
	
	public State GetState()
	{
		return m_State;
	}
	
	
    public void Init()
    {
		if ( m_UseLootManager )
		{
        	LootManager lootManager = FindObjectOfType(typeof(LootManager)) as LootManager;
        	// Each Init call adds another subscription, so calling it twice would report the chest
        	// opening twice.
        	DeathCompleted += lootManager.OnChestOpened;
		}
		
		foreach( GameObject a in m_TunOnOnDeath )
		{
			a.SetActiveRecursively(false);
		}
		
		foreach( GameObject a in m_TurnOffOnDeath )
		{
			a.SetActiveRecursively(true);
		}
		
		
        m_Animation = gameObject.GetComponentInChildren<Animation>();
        if (m_Animation != null && m_Animation.clip != null)
        {
            m_OriginalAnim = m_Animation.clip.name;
        }
		
        Setup(m_HitsToDestroy);
		
		JustDied += StartDying;
		JustTookDamage += PlayHitAnim;
		
		m_State = State.ALIVE;
		
		m_Transform = transform;
    }
	
	
    /// <summary>
    /// Adapter matching the float-taking damage event; the damage amount is ignored.
    /// </summary>
    private void PlayHitAnim(float a_Damage)
    {
		ReallyPlayHitAnim();
    }
	public void ReallyPlayHitAnim()
    {
		Debug.Log("DestructibleObject::PlayHitAnim() - [ " + gameObject.name + " ] was just hit");
        if (m_Animation != null &&
            m_HitAnimationName != null &&
            m_HitAnimationName != string.Empty)
        {
            m_Animation.CrossFadeQueued(m_HitAnimationName, 0.2f, QueueMode.PlayNow);
        }
    }
	
	/// <summary>
	/// Handler for the base class's death event: finds the LootManager once and caches it, plays
	/// the open sound at the chest, then starts dying.
	/// </summary>
	public void StartDying()
	{
		// Get the chest loot manager.
     	if ( m_LootManager == null )
			m_LootManager = FindObjectOfType(typeof(LootManager)) as LootManager;
        m_LootManager.PlayOpenChestSound(transform.position);
		ReallyStartDying();
	}
	
    /// <summary>
    /// Starts dying without the sound; FinaliseDeath is hooked before the coroutine starts so the
    /// finish event has a listener.
    /// </summary>
    public void ReallyStartDying()
    {
        m_State = State.DYING;
		AnimationFinished += FinaliseDeath;
        StartCoroutine(WaitForAnimFinished(m_DeathAnimation));
    }

    private void FinaliseDeath()
    {
        // Unhooking first makes FinaliseDeath run only once per death.
        AnimationFinished -= FinaliseDeath;

		// Shut this thing down.
		if (m_DeactivateOnDeath)
        {
            gameObject.SetActiveRecursively(false);
        }
        else if (m_AnimationWhileDead != null && m_AnimationWhileDead != string.Empty)
        {
            m_Animation.CrossFadeQueued(m_AnimationWhileDead, 0.2f, QueueMode.PlayNow);
        }
		
		// Perform extra actions when completed.
		foreach( GameObject a in m_TunOnOnDeath )
		{
			a.SetActiveRecursively(true);
		}
		foreach( GameObject a in m_TurnOffOnDeath )
		{
			a.SetActiveRecursively(false);
		}
		
        // Listeners run while the state is still DYING; DEAD is set afterwards.
        if (DeathCompleted != null)
        {
            DeathCompleted(m_Transform.position, m_ChestType);
        }

        m_State = State.DEAD;		
    }
	
	
    private IEnumerator WaitForAnimFinished(string a_AnimToPlay)
    {
		// A negative delay, the default, plays the death clip to its end. Any value of zero or
		// more, as AutoChestActivator sets, crossfades and waits that many seconds instead. With
		// no clip or Animation, it waits a single frame.
		if ( m_AnimSkippingDeathDelay < 0.0f )
		{
			// Play the animation normally.
			
			if ( m_Animation != null && a_AnimToPlay != null && a_AnimToPlay != string.Empty )
				yield return StartCoroutine(m_Animation.WhilePlaying(a_AnimToPlay, 0.2f, QueueMode.PlayNow));
			else
				yield return null;
		}
		else
		{
			// Cross-fade to the animation and wait a fixed delay.
			m_Animation.CrossFade(a_AnimToPlay, 0.2f);
			yield return new WaitForSeconds( m_AnimSkippingDeathDelay );
		}
	
		
        // Raise event.
        if (AnimationFinished != null)
		{
            AnimationFinished();
		}
    }
	

	
	
	// This deactivates the destructible so that its not blowing up chests when the player is
	// in the "try your stuff out" phase of character creation.
	public void Deactivate()
	{
		// Removing handlers that were never added has no effect on C# events, so this works in any
		// state; both on-death lists end switched off.
		AnimationFinished -= FinaliseDeath;
		JustDied -= StartDying;
		JustTookDamage -= PlayHitAnim;

		foreach( GameObject a in m_TunOnOnDeath )
		{
			a.SetActiveRecursively(false);
		}
		
		foreach( GameObject a in m_TurnOffOnDeath )
		{
			a.SetActiveRecursively(false);
		}
	}
	
	
	// Generally called when gum can do damage again.
	public void Reactivate()
	{
		// Only an ALIVE object is reset, so a dead chest stays open. Handlers are added without
		// removing first, so without a prior Deactivate they would run twice.
		if (m_State == State.ALIVE)
		{
			foreach( GameObject a in m_TunOnOnDeath )
			{
				a.SetActiveRecursively(false);
			}
			
			foreach( GameObject a in m_TurnOffOnDeath )
			{
				a.SetActiveRecursively(true);
			}
			
			Setup(m_HitsToDestroy);
			
			JustTookDamage += PlayHitAnim;
			JustDied += StartDying;			
		}
    }
}
