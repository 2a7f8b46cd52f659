/*
 * Shared base for units. On Start it caches its AttackableObject, stats, navigation agent, time
 * keeper and Animation, subscribes to hit, kill and navigation events, and requires a PathGrid
 * terrain. Each frame it advances combat and regen timers and picks idle, walk or run from
 * rigidbody speed unless an attack plays. It also counts down timed animations. FixedUpdate
 * applies knockback set up when a hit arrives. All timing reads the scrTimeKeeper, and subclasses
 * extend the virtual hooks while calling the base versions.
 */
using UnityEngine;
using SimpleAI.Navigation;

[RequireComponent(typeof(NavigationAgentComponent))]
[RequireComponent(typeof(UnitStats))]
[RequireComponent(typeof(AttackableObject))]
public class UnitAgent : MonoBehaviour
{
	protected NavigationAgentComponent m_NavigationAgent;
	protected PathGrid m_PathGrid;
	public float m_ReplanInterval = 1.0f;

	public Animation m_Animation;
	
	public string m_IdleAnimationName = "idle";
	public string m_WalkAnimationName = "walk";
	public string m_RunAnimationName = "run";
	public string m_AttackAnimationName = "attack";
	public float m_WalkAnimSpeedModifier = 1.0f;
	public float m_RunAnimSpeedModifier = 1.0f;

	public AnimationType m_AnimationType;
	/// <summary>
	/// Seconds left of a timed animation such as an attack; negative means none, and Update then
	/// skips the countdown.
	/// </summary>
	protected float m_AnimationTimeRemaining = -1;

	// For deciding which idle, walk, run to play.
	public float m_WalkMinVelocity = 0.25f;
	public float m_RunMinVelocity = 2.0f;
	public float m_CrossfadeAmount = 0.3f;

	public Rigidbody m_RigidBody;

	protected bool m_NavRequestCompleted;

	protected bool m_Active;

	protected scrTimeKeeper m_TimeKeeper;

	protected UnitStats m_UnitStats;
	protected AttackableObject m_MyAttackableObject;

	[HideInInspector] public int m_OriginalTileIndex;

	// Knockback
	protected float m_TotalKnockbackTime;
	protected float m_KnockbackTimeCounted;
	protected Vector3 m_KnockbackDirection;
	protected float m_KnockbackStrength;

	protected float m_TimeSinceLastAttacked = 0f;

	protected float m_HealthRegenTicker = 0f;

	public AttackableObject AttackableObject { get { return m_MyAttackableObject; } }
	public UnitStats UnitStats { get { return m_UnitStats; } }
	/// <summary>
	/// Counts as dead when the GameObject is inactive, even with health left.
	/// </summary>
	public bool IsAlive { get { return gameObject.active && m_UnitStats.CurrentHealth > 0f; } }
	public bool IsBeingKnockedBack { get { return m_TotalKnockbackTime > 0f; } }
	/// <summary>
	/// Same ten-second threshold RegenerateHealthTick uses to switch regen rates.
	/// </summary>
	public bool IsInCombat { get { return m_TimeSinceLastAttacked < 10f; } }

	public float CurrentVelocityMagnitude
	{
		get { return m_RigidBody.velocity.magnitude; }
	}
	
	private void Awake()
	{
	}

	/// <summary>
	/// Called first in Start; overrides that use m_Animation or the time keeper must call this
	/// before their own setup.
	/// </summary>
	protected virtual void InitialiseVariables()
	{
		m_MyAttackableObject = GetComponent<AttackableObject>();
		m_MyAttackableObject.OnHit += OnUnitHit;
		m_MyAttackableObject.OnKilled += OnUnitKilled;

		m_UnitStats = GetComponent<UnitStats>();

		m_NavRequestCompleted = true;

		m_NavigationAgent = GetComponent<NavigationAgentComponent>();
		m_NavigationAgent.OnNavigationRequestFailed += OnNavigationRequestFailed;
		m_NavigationAgent.OnNavigationRequestSucceeded += OnNavigationRequestSucceeded;

		m_Active = true;

		m_TimeKeeper = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;

		if( m_Animation == null )
		{
			m_Animation = gameObject.GetComponentInChildren<Animation>();
		}

		if( m_Animation != null )
		{
			// Overwritten each frame by UpdateAnimations, which multiplies these modifiers by
			// velocity.
			m_Animation[ m_WalkAnimationName ].speed = m_WalkAnimSpeedModifier;
			m_Animation[ m_RunAnimationName ].speed = m_RunAnimSpeedModifier;

			m_Animation[ m_IdleAnimationName ].wrapMode = WrapMode.Loop;
			m_Animation[ m_WalkAnimationName ].wrapMode = WrapMode.Loop;
			m_Animation[ m_RunAnimationName ].wrapMode = WrapMode.Loop;
		}
	}

	private void OnDestroy()
	{
		if( m_NavigationAgent != null )
		{
			m_NavigationAgent.OnNavigationRequestFailed -= OnNavigationRequestFailed;
			m_NavigationAgent.OnNavigationRequestSucceeded -= OnNavigationRequestSucceeded;
		}

		CleanupOnDestroy();
	}

	protected virtual void CleanupOnDestroy()
	{
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
		CancelNavigation();
	}

	void Start()
	{
		InitialiseVariables();

		// A missing or non-grid terrain is only logged, leaving m_PathGrid null.
		if( m_NavigationAgent.PathTerrain == null || !(m_NavigationAgent.PathTerrain is PathGrid) )
		{
			Debug.LogError("UnitAgent was built to work with a PathGrid terrain; can't use it on other terrain types.");
		}
		else
		{
			m_PathGrid = m_NavigationAgent.PathTerrain as PathGrid;
		}

		PlayIdleAnimation();
	}

	// Update is called once per frame
	protected virtual void Update()
	{
		m_TimeSinceLastAttacked += m_TimeKeeper.f_deltaTime;

		// One regen tick per second; adding 1 keeps the overshoot, so -0.2 becomes 0.8 and the
		// average stays one tick per second.
		m_HealthRegenTicker -= m_TimeKeeper.f_deltaTime;
		if( m_HealthRegenTicker < 0f )
		{
			RegenerateHealthTick();
			m_HealthRegenTicker += 1f;
		}

		UpdateAnimations();

		// Count any remaining time for the current animations.. and volunteer for others... (for attacks, for example)
		if( m_AnimationTimeRemaining >= 0f )
		{
			// When this crosses zero a locomotion clip is chosen by speed, which clears the
			// Attacking type so UpdateAnimations resumes next frame. The counter then stays
			// negative until another timed animation sets it.
			m_AnimationTimeRemaining -= m_TimeKeeper.f_deltaTime;
			if( m_AnimationTimeRemaining < 0 )
			{
				// Animation has finished, so set to idle.. unless moving.
				// Choose an animation based on velocity - these mins can all be overriden
				// from the inspector!
				float currentSpeed = CurrentVelocityMagnitude;
				if( currentSpeed < m_WalkMinVelocity )
				{
					PlayIdleAnimation();
				}
				else if( currentSpeed < m_RunMinVelocity )
				{
					PlayWalkAnimation();
				}
				else
				{
					PlayRunAnimation();
				}
			}
		}
	}

	protected virtual void UpdateAnimations()
	{
		// Keep ticking on our walk/run animations, despite other animations playing!
		// Change speed of the anim based on velocity!
		float velocity = CurrentVelocityMagnitude;
		if( m_Animation != null )
		{
			// Playback rate follows speed: at speed 2 with modifier 1 the clip runs at double
			// rate, and a stationary unit's walk and run clips stop.
			m_Animation[ m_WalkAnimationName ].speed = velocity * m_WalkAnimSpeedModifier;
			m_Animation[ m_RunAnimationName ].speed = velocity * m_RunAnimSpeedModifier;
		}

		// Update our animation if we're not busy doing something else!
		if( m_AnimationType != AnimationType.Attacking )
		{
			// Choose an animation based on velocity - these mins can all be overriden
			// from the inspector!
			if( velocity < m_WalkMinVelocity )
			{
				// With default thresholds, speed 0.2 plays idle, 1.0 walk, 2.0 or more run;
				// CrossFade is reissued every frame.
				PlayIdleAnimation();
			}
			else if( velocity < m_RunMinVelocity )
			{
				PlayWalkAnimation();
			}
			else
			{
				PlayRunAnimation();
			}
		}
	}

	/// <summary>
	/// The CurrentHealth setter caps the result at HealthUpperLimit; with default stats at level 1
	/// a tick adds 0.1 in combat and 2.25 outside it.
	/// </summary>
	protected virtual void RegenerateHealthTick()
	{
		float regenAmount = UnitStats.HealthRegenInCombat;

		if( m_TimeSinceLastAttacked >= 10f )
		{
			regenAmount = UnitStats.HealthRegenOutOfCombat;
		}

		UnitStats.CurrentHealth += regenAmount;
	}

	void FixedUpdate()
	{
		// Apply knock back to any conducting forces as well.
		if( m_KnockbackTimeCounted < m_TotalKnockbackTime )
		{
			m_KnockbackTimeCounted += m_TimeKeeper.f_deltaTime;
			if( m_KnockbackTimeCounted >= m_TotalKnockbackTime )
			{
				// When the time runs out all knockback state is cleared, so IsBeingKnockedBack
				// turns false.
				m_KnockbackStrength = 0f;
				m_KnockbackTimeCounted = 0f;
				m_TotalKnockbackTime = 0f;
				m_KnockbackDirection = Vector3.zero;
			}
			else
			{
				// Lerp the "height" to make it look better
				Vector3 knockbackDir = m_KnockbackDirection;

				// The vertical push falls linearly from +0.75 at the start to 0 halfway, then to
				// -0.75 at the end: t = 0.25 gives 0.375 and t = 0.75 gives -0.375, a lift
				// followed by a push down.
				float t = Mathf.Clamp01(m_KnockbackTimeCounted / m_TotalKnockbackTime);
				float revert = 0.75f;
				if( t < 0.5f )
				{
					knockbackDir.y = revert * Mathf.Clamp01((0.5f - t) / 0.5f);
				}
				else
				{
					knockbackDir.y = -revert * Mathf.Clamp01((t - 0.5f) / 0.5f);
				}
				GetComponent<Rigidbody>().AddForce(knockbackDir * m_KnockbackStrength, ForceMode.Force);
			}
		}
	}

	public virtual void PlayAttackAnimation()
	{
		if( m_Animation == null )
		{
			return;
		}

		m_AnimationType = AnimationType.Attacking;

		// The countdown is clip length minus the fade, at least 0.1: a 1.0 s clip with a 0.3 s
		// fade counts 0.7 s, and a clip shorter than the fade still counts 0.1 s.
		m_Animation.CrossFade(m_AttackAnimationName, m_CrossfadeAmount);

		// Set the time remaining based on this animation length
		m_AnimationTimeRemaining = Mathf.Max(0.1f, m_Animation[ m_AttackAnimationName ].length - m_CrossfadeAmount);
	}

	public virtual void PlayIdleAnimation()
	{
		m_AnimationType = AnimationType.Idle;

		if( m_Animation != null )
		{
			m_Animation.CrossFade(m_IdleAnimationName, m_CrossfadeAmount);
		}
	}

	public virtual void PlayWalkAnimation()
	{
		m_AnimationType = AnimationType.Walking;

		if( m_Animation != null )
		{
			m_Animation.CrossFade(m_WalkAnimationName, m_CrossfadeAmount);
		}
	}

	public virtual void PlayRunAnimation()
	{
		m_AnimationType = AnimationType.Running;

		if( m_Animation != null )
		{
			m_Animation.CrossFade(m_RunAnimationName, m_CrossfadeAmount);
		}
	}

	public void CancelNavigation()
	{
		m_NavigationAgent.CancelActiveRequest();
	}

	protected Vector3 ChooseRandomDestination()
	{
		return Vector3.zero;
	}

	public bool MoveToGameObject(GameObject go, bool cancelVelocity = true)
	{
		// Any running request is cancelled first, optionally keeping current velocity, and the
		// result comes from the new request.
		m_NavigationAgent.CancelActiveRequest(cancelVelocity);
		return m_NavigationAgent.MoveToGameObject(go, m_ReplanInterval);
	}

	public bool MoveToPosition(Vector3 pos, bool cancelVelocity = true)
	{
		m_NavigationAgent.CancelActiveRequest(cancelVelocity);
		return m_NavigationAgent.MoveToPosition(pos, m_ReplanInterval);
	}

	public virtual void NotifyUnderAttack(UnitAgent attackingUnit)
	{
		// Do one or more things...
	}

	public virtual bool TargetIsValid( AttackableObject target )
	{
		if( target == null )
		{
			return false;
		}

		return true;
	}

	protected virtual float GetKnockbackStrength(UnitAgent versusUnit)
	{
		return 0f;
	}

	/// <summary>
	/// Only a positive attacker strength pushes, so attackers returning the base value of 0 never
	/// do. Force is 50 times that strength, each hit adds 0.75 s so rapid hits lengthen the push,
	/// and the direction points away from the attacker.
	/// </summary>
	protected virtual void DoKnockback(UnitAgent attackingUnit)
	{
		if( attackingUnit.GetKnockbackStrength(this) > 0f )
		{
			m_KnockbackStrength = 50f * attackingUnit.GetKnockbackStrength(this);
			m_TotalKnockbackTime += 0.75f;
			
			m_KnockbackDirection = transform.position - attackingUnit.transform.position;
			m_KnockbackDirection.Normalize();
		}
	}

	protected virtual void OnUnitHit(UnitAgent attackingUnit, Vector3 location, float damage)
	{
		// Play some hit graphics on our agent...
		Debug.Log("OnUnitHit on me [" + gameObject.name + "] being attacked by [" + (attackingUnit != null ? attackingUnit.name : "null") + "].");

		// Do a knock back animation (apply force at a normal) to the attacking point, if this unit is mobile
		if( attackingUnit != null)
		{
			DoKnockback(attackingUnit);
		}

		// Opens the ten-second in-combat window used by regen and IsInCombat.
		m_TimeSinceLastAttacked = 0f;
	}

	protected virtual void OnUnitKilled(UnitAgent attackingUnit, Vector3 location, float damage)
	{
	}

	protected virtual void OnNavigationRequestSucceeded()
	{
		m_NavRequestCompleted = true;
	}

	protected virtual void OnNavigationRequestFailed()
	{
		m_NavRequestCompleted = true;
	}
}
