/*
 * Drives an enemy unit through a per-frame state machine. After a short loading delay it wanders,
 * and units entering its trigger volumes are collected as possible targets. One current target is
 * picked from them by the configured priority. ChooseCurrentTarget is the hub: trigger events,
 * hits, attack notifications and finished swings all lead to it, and it moves the unit into
 * attacking or wandering. Attacking walks to the target, swings on a cooldown and rolls each hit,
 * while a hit at low health can switch the unit to a timed flee. Death clears the target and parks
 * the unit in Idle, for which Update does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// NPCUnit
/// 
/// A non-player character unit that has a brain and can make decisions on their own
/// </summary>

[RequireComponent(typeof(AttackableNPC))]
public class NPCUnit : UnitAgent
{
	#region Attributes
	
	/// <summary>
	/// Selects which Update branch runs each frame. Idle, and any other value without a case,
	/// leaves the unit doing nothing beyond the base update.
	/// </summary>
	public NPCState m_State = NPCState.Loading;
	/// <summary>
	/// Seconds spent in Loading before the first StartWandering. It is counted down with the time
	/// keeper's delta time, so 0.5 ends after half a second of game time.
	/// </summary>
	private float m_LoadingCountdown = 0.5f;
	public bool m_ShouldWander = true;
	public NPCTargetingPriority m_TargetingPriority = NPCTargetingPriority.DistanceClosest;
    public UnitTrigger m_UnitSightTrigger;
    public UnitTrigger m_UnitAggroTrigger;
    /// <summary>
    /// Fraction of health at or below which a hit may trigger fleeing, compared with
    /// UnitStats.HealthPercentage. With 0.25 and an m_FleeChance of 0.5, each hit taken at a
    /// quarter health or less has an even chance of starting a flee.
    /// </summary>
    public float m_FleeHealthPercentage = 0.25f;
    public float m_FleeChance = 0.5f;
    protected bool m_IsFleeing = false;
    /// <summary>
    /// Seconds of flee left. StartFleeing sets it to 10 and UpdateFleeing counts it down; only a
    /// negative value lets ChooseCurrentTarget leave the flee state.
    /// </summary>
    protected float m_FleeTimer = 0f;
    public float m_AttackAnimHitPoint;
    public float m_AttackAnimDuration;
    /// <summary>
    /// Seconds until the next swing is allowed. It is reset to UnitStats.AttackRate at each swing
    /// and only counted down while a living target is held.
    /// </summary>
    protected float m_AttackCooldown = 0f;
    /// <summary>
    /// Time left in the current swing animation. Once the target is dead, retargeting waits for
    /// this to run out so the swing is not cut short.
    /// </summary>
    protected float m_AttackAnimCountdown = 0f;
    protected UnitAgent m_CurrentTarget = null;
    /// <summary>
    /// Candidates gathered from the triggers and from attack notifications. Duplicates are refused
    /// on add, and dead entries are purged at the start of every target choice.
    /// </summary>
    protected List<UnitAgent> m_PossibleTargets = new List<UnitAgent>();
	
	#endregion Attributes
	
	#region Properties
	
	public UnitAgent CurrentTarget { get { return m_CurrentTarget; } }
    /// <summary>
    /// Looks up the component on each access. When no target is held it logs a warning and returns
    /// null.
    /// </summary>
    protected AttackableObject CurrentAttackableObject
    {
        get
        {
            if (m_CurrentTarget != null)
            {
                return m_CurrentTarget.GetComponent<AttackableObject>();
            }
            else
            {
                Debug.LogWarning("Current target for unit [" + gameObject.name + "] is null! Cannot get attackable object!", gameObject);
                return null;
            }
        }
    }
	
	#endregion Properties

    #region Initialisation

    /// <summary>
    /// Sizes and wires the triggers. The sight trigger is only set up when the aggro trigger exists
    /// as well.
    /// </summary>
    protected override void InitialiseVariables()
    {
        base.InitialiseVariables();

        if (m_UnitAggroTrigger != null)
        {
            // The detection range is divided by the x scale, so a range of 10 on a unit scaled by
            // 2 gives a radius of 5.
            float aggroDistance = UnitStats.DetectionRange * (1f / transform.localScale.x);
            m_UnitAggroTrigger.SetCollisionRadius(aggroDistance);
            m_UnitAggroTrigger.OnTriggerEnterUnitAgent += UnitAgentInAggroRangeChance;
            m_UnitAggroTrigger.OnTriggerExitUnitAgent += UnitAgentLeftAggroRange;

            if (m_UnitSightTrigger != null)
            {
                // A sphere of half the aggro radius, centred that far ahead along local z, spans
                // from the unit's position to the full aggro distance in front of it, forming a
                // forward sight zone.
                m_UnitSightTrigger.SetCollisionRadius(aggroDistance / 2f);
                m_UnitSightTrigger.SetCollisionCenter(new Vector3(0, 0, aggroDistance / 2f));
                // Only entry is handled for sight, and it adds the unit without the detection
                // roll. Removal happens only when a unit leaves the aggro trigger.
                m_UnitSightTrigger.OnTriggerEnterUnitAgent += UnitAgentInSight;
            }
        }
    }

    #endregion Initialisation

    #region Updating

    protected override void Update()
    {
        base.Update();

        switch (m_State)
        {
            case NPCState.Loading:
                UpdateLoading();
                break;
            case NPCState.AttackingTarget:
                UpdateAttacking();
                break;
            case NPCState.Wandering:
                UpdateWandering();
                break;
            case NPCState.FleeingFromTarget:
                UpdateFleeing();
                break;
        }
    }

    private void UpdateLoading()
    {
        m_LoadingCountdown -= m_TimeKeeper.f_deltaTime;
        if (m_LoadingCountdown <= 0)
        {
            StartWandering();
        }
    }

    /// <summary>
    /// Runs each frame while attacking. With no target it retargets; with a living target it closes
    /// in or swings; with a dead one it waits out the swing animation before dropping it.
    /// </summary>
    private void UpdateAttacking()
    {
        if (m_CurrentTarget != null)
        {
            if (m_CurrentTarget.IsAlive)
            {
                // Check if close enough to attack the target
                float distanceToTarget = (m_CurrentTarget.transform.position - transform.position).magnitude;
                // This is the full 3D length between positions, so height differences count toward
                // range.
                if (distanceToTarget < UnitStats.AttackRange)
                {
                    // Attack the target
                    if (m_AttackCooldown <= 0f)
                    {
						// Start attack
						m_AttackCooldown = UnitStats.AttackRate;
	
						// Face the target
	                    Vector3 direction = m_CurrentTarget.transform.position - transform.position;
	                    direction.y = 0; // Don't adjust up/down
	                    // Setting forward from the flattened vector turns the unit only around the
	                    // vertical axis.
	                    transform.forward = direction;
	
						// Perform the attack with a bit of delay on the hit by the target
						if (Random.value < UnitStats.AttackChance)
	                    {
	                        // The hit is rolled against AttackChance once per swing. A miss still
	                        // plays the animation and spends the cooldown.
	                        m_CurrentTarget.AttackableObject.TakeHitDelayed(this, UnitStats.RandomAttackValue, m_AttackAnimHitPoint);
	                    }

						// Play the attack animation
	                    PlayAttackAnimation();
                        m_AttackAnimCountdown = m_AttackAnimDuration;

                        // Possibly choose new target for next attack
                        if (m_TargetingPriority != NPCTargetingPriority.Default)
                        {
                            // With Default priority the target is kept until it dies or leaves.
                            // Any other priority re-evaluates after each swing, which may switch
                            // targets mid-fight.
                            ChooseCurrentTarget();
                        }
                    }
                }
                else
                {
                    // Tell the navigation agent to go in the direction of the target
                    if (m_NavRequestCompleted)
                    {
                        // A new move request is sent only once the previous one has completed. The
                        // flag is cleared when a request is accepted, so at most one is
                        // outstanding.
                        if (MoveToGameObject(m_CurrentTarget.gameObject))
                        {
                            m_NavRequestCompleted = false;
                        }
                    }
                }
		
		        // Update cool down timer after attacks
		        m_AttackCooldown -= m_TimeKeeper.f_deltaTime;
            }
            else
            {
                // Target is now dead! Stop trying to attack them lol
                m_AttackAnimCountdown -= m_TimeKeeper.f_deltaTime;
                // The countdown is decremented before this check, so with 0 left it goes negative
                // and retargets on the first frame after the death is noticed.
                if (m_AttackAnimCountdown < 0)
                {
                    Debug.LogWarning("NPC [" + gameObject.name + "] was trying to attack target [" + m_CurrentTarget.gameObject.name + "], but they are now dead!", gameObject);
                    // This removal triggers a choice only if the target was still in the list, and
                    // the choice below runs either way. The countdown is then pinned at 0 so it
                    // stops going further negative.
                    RemovePossibleAttackTarget(m_CurrentTarget);
                    ChooseCurrentTarget();
                    m_AttackAnimCountdown = 0;
                }
            }
        }
        else
        {
            ChooseCurrentTarget();
        }
    }

    private void UpdateWandering()
    {
        // Choose random position
        if (m_NavRequestCompleted && m_Active)
        {
            // The flag is only cleared when the navigation agent accepts the request, so a
            // rejected destination is retried with a new one next frame.
            Vector3 destination = ChooseRandomDestination();
            if (m_NavigationAgent.MoveToPosition(destination, replanInterval: m_ReplanInterval))
            {
                m_NavRequestCompleted = false;
            }
        }
    }

    private void UpdateFleeing()
    {
        // Run away for a bit then find new target
        m_FleeTimer -= m_TimeKeeper.f_deltaTime;
        // Once the timer goes negative, this runs every frame until ChooseCurrentTarget leaves the
        // flee state. It leaves to attack, or to wander or idle when nothing is in the list.
        if (m_FleeTimer < 0)
        {
            ChooseCurrentTarget();
        }
        else
        {
            // While time remains, fleeing moves exactly like wandering, to random destinations.
            UpdateWandering();
        }
    }

    #endregion Updating

    #region Callbacks

    protected override float GetKnockbackStrength(UnitAgent versusUnit)
    {
        // Returns the same strength against every unit.
        return 0.1f;
    }

    protected override void OnUnitHit(UnitAgent attackingUnit, Vector3 location, float damage)
    {
        base.OnUnitHit(attackingUnit, location, damage);

        // Retargeting happens before the flee roll. So a hit can start an attack, and the same hit
        // can then replace it with fleeing.
        ChooseCurrentTarget();

        if (UnitStats.HealthPercentage <= m_FleeHealthPercentage)
        {
            if (Random.value < m_FleeChance)
            {
                StartFleeing(attackingUnit);
            }
        }
    }

    protected override void OnUnitKilled(UnitAgent attackingUnit, Vector3 location, float damage)
    {
        base.OnUnitKilled(attackingUnit, location, damage);

        m_CurrentTarget = null;
        // No Update case handles Idle, so the unit stops moving and attacking on death.
        m_State = NPCState.Idle;
    }

    #endregion Callbacks

    #region State Changes

    public void StartWandering()
    {
        if (m_ShouldWander)
        {
            // Cancelling the current request and marking it completed lets UpdateWandering issue a
            // fresh random destination on the next frame.
            m_NavigationAgent.CancelActiveRequest(true);
            m_NavRequestCompleted = true;
            m_State = NPCState.Wandering;
        }
        else
        {
            Debug.Log("Unit [" + gameObject.name + "] was told to wander, but bool says he shouldnt wander. Just gonna stand around...", gameObject);
            // Idle ends all per-frame behaviour until a new target found through
            // ChooseCurrentTarget changes the state.
            m_State = NPCState.Idle;
        }
    }

    private void StartAttacking()
    {
        if (m_CurrentTarget != null)
        {
            m_State = NPCState.AttackingTarget;
            // Tells the target it is under attack. An NPC or pet target then adds this unit to its
            // own candidates and may fight back.
            m_CurrentTarget.NotifyUnderAttack(this);
            MoveToGameObject(m_CurrentTarget.gameObject, true);
        }
    }

    private void StartFleeing(UnitAgent fleeFrom)
    {
        // A flee already in progress is not extended by further hits; only the first one sets the
        // 10-second timer.
        if (m_State != NPCState.FleeingFromTarget)
        {
            m_State = NPCState.FleeingFromTarget;
            m_FleeTimer = 10f;
        }
    }

    #endregion State Changes

    #region Choosing Target

    /// <summary>
    /// Runs on every change to the target list, on hits and after swings. It ends in either
    /// StartAttacking or StartWandering, except while fleeing with time left.
    /// </summary>
    private void ChooseCurrentTarget()
    {
        // Clear dead targets
        RemoveDeadTargets();

        // Choose new target
        switch (m_TargetingPriority)
        {
            case NPCTargetingPriority.RandomTarget:
                ChooseRandomTarget();
                break;
            case NPCTargetingPriority.Player:
                ChooseTargetPlayerFirst();
                break;
            case NPCTargetingPriority.Pet:
                ChooseTargetPetFirst();
                break;
            case NPCTargetingPriority.DistanceClosest:
                ChooseTargetClosestFirst();
                break;
            case NPCTargetingPriority.DistanceFurthest:
                ChooseTargetFurthestFirst();
                break;
            case NPCTargetingPriority.HealthLowest:
                ChooseTargetLowestHealthFirst();
                break;
            case NPCTargetingPriority.HealthHighest:
                ChooseTargetHighestHealthFirst();
                break;
            default:
                Debug.LogWarning("Unknown npc targeting priority [" + m_TargetingPriority + "]! Going to choose distance first...");
                ChooseTargetClosestFirst();
                break;
        }

        // Start attacking or wandering
        if (m_CurrentTarget == null)
        {
            // Strategies that filter by type leave null when nothing matches, so this falls back
            // to any candidate. For the distance and health strategies it only runs when the list
            // is empty, and then it also returns null.
            ChooseRandomTarget();
        }

        // Example: fleeing with m_FleeTimer at 3 and a target found leaves the state unchanged but
        // still updates m_CurrentTarget. At -0.01 the same call starts the attack.
        if (m_CurrentTarget != null)
        {
            // While fleeing with time left, a found target is ignored and the unit keeps
            // fleeing.
            if (m_State != NPCState.FleeingFromTarget || (m_State == NPCState.FleeingFromTarget && m_FleeTimer < 0f))
            {
                StartAttacking();
            }
        }
        else if (m_State != NPCState.FleeingFromTarget || m_FleeTimer < 0f)
        {
            StartWandering();
        }
	}

    private void RemoveDeadTargets()
    {
        // Iterating backwards keeps the remaining indexes valid while entries are removed.
        for (int i = m_PossibleTargets.Count - 1; i >= 0; i--)
        {
            if (m_PossibleTargets[i].IsAlive == false)
            {
                m_PossibleTargets.RemoveAt(i);
            }
        }
    }

    private void ChooseRandomTarget()
    {
        // Choose random if has a target available
        m_CurrentTarget = null;
        if (m_PossibleTargets.Count > 0)
        {
            // Random.Range with int bounds excludes the upper bound, so the index is always within
            // the list.
            m_CurrentTarget = m_PossibleTargets[Random.Range(0, m_PossibleTargets.Count)];
        }
    }

    private void ChooseTargetPlayerFirst()
    {
        m_CurrentTarget = null;
        // Every PlayerUnit overwrites the previous pick, so the last matching entry in list order
        // wins, and the result is null if none matches.
        foreach (UnitAgent unit in m_PossibleTargets)
        {
            if (unit is PlayerUnit)
            {
                m_CurrentTarget = unit;
            }
        }
    }

    private void ChooseTargetPetFirst()
    {
        m_CurrentTarget = null;
        // As with players, the last PlayerPetUnit in the list wins, and the result is null if
        // there is none.
        foreach (UnitAgent unit in m_PossibleTargets)
        {
            if (unit is PlayerPetUnit)
            {
                m_CurrentTarget = unit;
            }
        }
    }

    private void ChooseTargetClosestFirst()
    {
        UnitAgent closestUnit = null;
        float closestDistance = float.MaxValue;

        foreach (UnitAgent unit in m_PossibleTargets)
        {
            float distanceToUnit = Vector3.Distance(unit.transform.position, transform.position);
            // The strict comparison keeps the earlier entry on ties, and an empty list leaves
            // null.
            if (distanceToUnit < closestDistance)
            {
                closestDistance = distanceToUnit;
                closestUnit = unit;
            }
        }

        m_CurrentTarget = closestUnit;
    }

    private void ChooseTargetFurthestFirst()
    {
        UnitAgent furthestUnit = null;
        // Starting from float.MinValue means the first candidate always replaces it, since
        // distances are never negative.
        float furthestDistance = float.MinValue;

        foreach (UnitAgent unit in m_PossibleTargets)
        {
            float distanceToUnit = Vector3.Distance(unit.transform.position, transform.position);
            if (distanceToUnit > furthestDistance)
            {
                furthestDistance = distanceToUnit;
                furthestUnit = unit;
            }
        }

        m_CurrentTarget = furthestUnit;
    }

    private void ChooseTargetLowestHealthFirst()
    {
        UnitAgent lowestUnit = null;
        float lowestHealth = float.MaxValue;

        foreach (UnitAgent unit in m_PossibleTargets)
        {
            float unitHealth = unit.UnitStats.CurrentHealth;
            // Ties keep the earlier entry in the list.
            if (unitHealth < lowestHealth)
            {
                lowestHealth = unitHealth;
                lowestUnit = unit;
            }
        }

        m_CurrentTarget = lowestUnit;
    }

    private void ChooseTargetHighestHealthFirst()
    {
        UnitAgent lowestUnit = null;
        float lowestHealth = float.MinValue;

        foreach (UnitAgent unit in m_PossibleTargets)
        {
            float unitHealth = unit.UnitStats.CurrentHealth;
            // Ties keep the earlier entry, and an empty list leaves null.
            if (unitHealth > lowestHealth)
            {
                lowestHealth = unitHealth;
                lowestUnit = unit;
            }
        }

        m_CurrentTarget = lowestUnit;
    }

    private void AddPossibleAttackTarget(UnitAgent target)
    {
        // A unit already listed, or rejected by TargetIsValid, is ignored without retargeting.
        // Each genuine addition re-runs the target choice.
        if (TargetIsValid(target.AttackableObject) && m_PossibleTargets.Contains(target) == false)
        {
            m_PossibleTargets.Add(target);
            ChooseCurrentTarget();
        }
    }

    private void RemovePossibleAttackTarget(UnitAgent target)
    {
        // List.Remove returns false for a unit that is not present, so retargeting only follows an
        // actual removal.
        if (m_PossibleTargets.Remove(target))
        {
            ChooseCurrentTarget();
        }
    }

    private void UnitAgentInSight(UnitAgent target)
    {
        AddPossibleAttackTarget(target);
    }

    private void UnitAgentInAggroRangeChance(UnitAgent target)
    {
	    // Each entry into the aggro trigger rolls once. After a failed roll the unit is ignored
	    // until it re-enters, comes into sight or attacks this unit.
	    if (Random.value <= UnitStats.DetectionChance)
        {
            AddPossibleAttackTarget(target);
        }
    }

    private void UnitAgentLeftAggroRange(UnitAgent target)
    {
	RemovePossibleAttackTarget(target);
    }
    #endregion Choosing Target

    #region Parent Overrides

    public override bool TargetIsValid(AttackableObject target)
    {
        // Rejects itself and any object carrying an NPCUnit, so NPCs never target one another;
        // everything else goes to the base rules.
        if (target == m_MyAttackableObject)
        {
            return false;
        }

        // Never be friends with other NPCs
        NPCUnit npc = target.GetComponent<NPCUnit>();
        if (npc != null)
        {
            return false;
        }

        return base.TargetIsValid(target);
    }

    public override void NotifyUnderAttack(UnitAgent attackingUnit)
    {
        // Being attacked adds the attacker as a candidate, subject to TargetIsValid and the
        // duplicate check, and the addition then retargets.
        AddPossibleAttackTarget(attackingUnit);
    }

    #endregion Parent Overrides
}
