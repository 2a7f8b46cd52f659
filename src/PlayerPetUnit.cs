/*
 * Runs a companion unit bound to a PlayerUnit owner. It registers itself with the owner, follows
 * the owner's follow object by default, and collects units entering its attack trigger as possible
 * targets. ChooseCurrentTarget picks one by the configured priority and switches to attacking only
 * when the pet is active and either the owner is in combat or m_FightBeforeOwnerIsInCombat is set;
 * otherwise it returns to following. The attack loop closes in, swings on a cooldown, rolls each
 * hit and waits out the swing animation before dropping a dead target. The steering agent's
 * arrival distance is switched between following and attacking.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// PlayerPetUnit.cs
/// 
/// A companion NPC that follows the player around and is friendly to them. Can be like a pet
/// </summary>

[RequireComponent(typeof(AttackablePlayerPetUnit))]
public class PlayerPetUnit : UnitAgent
{
    #region Attributes

    /// <summary>
    /// Must be assigned before initialisation, since it is used there and in targeting without a
    /// null check.
    /// </summary>
    public PlayerUnit m_Owner;

    /// <summary>
    /// Idle, set on death, has no Update case, so the pet stops acting.
    /// </summary>
    public PetState m_State = PetState.Loading;
    private float m_LoadingCountdown = 0.5f;
    public PetActiveState m_ActiveState;
    public PetTargetingPriority m_TargetingPriority;
    /// <summary>
    /// When true, the pet engages targets even while the owner is not in combat.
    /// </summary>
    public bool m_FightBeforeOwnerIsInCombat;
    /// <summary>
    /// Must be assigned, as it is sized and subscribed during initialisation without a null check.
    /// Entry adds a candidate and exit removes one.
    /// </summary>
    public UnitTrigger m_AttackTrigger;
    public float m_AttackAnimHitPoint;
    public float m_AttackAnimDuration;
    protected float m_AttackCooldown = 0f;
    protected float m_AttackAnimCountdown = 0f;
    protected UnitAgent m_CurrentTarget = null;
    protected SteeringAgentComponent m_SteeringAgent;
    /// <summary>
    /// Candidates from the attack trigger and from attack notifications. Duplicates are refused,
    /// and dead entries are purged at each target choice.
    /// </summary>
    protected List<UnitAgent> m_PossibleTargets = new List<UnitAgent>();

    #endregion Attributes

    #region Properties

    public UnitAgent CurrentTarget { get { return m_CurrentTarget; } }
    public SteeringAgentComponent SteeringAgent { get { return m_SteeringAgent; } }

    #endregion Properties

    #region Initialisation

    protected override void InitialiseVariables()
    {
        base.InitialiseVariables();

        // The steering agent is written by StartFollowing and StartAttacking, so the component
        // must be present on the same object.
        m_SteeringAgent = GetComponent<SteeringAgentComponent>();
        m_Owner.AddPet(this);

        // Uses the range divided by the x scale, so a range of 8 at scale 2 gives a radius of 4.
        float attackDistance = UnitStats.DetectionRange * (1f / transform.localScale.x);
        m_AttackTrigger.SetCollisionRadius(attackDistance);
        m_AttackTrigger.OnTriggerEnterUnitAgent += UnitAgentInAttackRange;
        m_AttackTrigger.OnTriggerExitUnitAgent += UnitAgentLeftAttackRange;
    }

    #endregion Initialisation

    #region Updating

    protected override void Update()
    {
        base.Update();

        switch (m_State)
        {
            case PetState.Loading:
                UpdateLoading();
                break;
            case PetState.Attacking:
                UpdateAttacking();
                break;
            case PetState.Following:
                UpdateFollowing();
                break;
            case PetState.Fleeing:
                UpdateFleeing();
                break;
        }
    }

    private void UpdateLoading()
    {
        m_LoadingCountdown -= m_TimeKeeper.f_deltaTime;
        if (m_LoadingCountdown <= 0)
        {
            StartFollowing();
        }
    }

    /// <summary>
    /// Each frame while attacking: with no target it retargets, with a living target it closes in
    /// or swings, and with a dead one it waits out the animation. Retargeting after a swing is
    /// skipped only for the Default priority.
    /// </summary>
    private void UpdateAttacking()
    {
        if (m_CurrentTarget != null)
        {
            if (m_CurrentTarget.IsAlive)
            {
                // Check if close enough to attack the target
                float distanceToTarget = (m_CurrentTarget.transform.position - transform.position).magnitude;
                // This is the full 3D distance. StartAttacking sets the steering stop distance to
                // 0.75 of AttackRange, so arrival normally lands inside this check.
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
                        transform.forward = direction;

                        // Perform the attack with a bit of delay on the hit by the target
                        if (Random.value < UnitStats.AttackChance)
                        {
                            // A missed roll still plays the animation and spends the cooldown.
                            m_CurrentTarget.AttackableObject.TakeHitDelayed(this, UnitStats.RandomAttackValue, m_AttackAnimHitPoint);
                        }

                        // Play the attack animation
                        PlayAttackAnimation();
                        m_AttackAnimCountdown = m_AttackAnimDuration;

                        // Possibly choose new target for next attack
                        if (m_TargetingPriority != PetTargetingPriority.Default)
                        {
                            ChooseCurrentTarget();
                        }
                    }
                }
                else
                {
                    // Tell the navigation agent to go in the direction of the target
                    if (m_NavRequestCompleted)
                    {
                        // At most one move request is outstanding: a new one is only sent after
                        // the previous completes, and the flag is cleared once a request is
                        // accepted.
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
                // The pet gives up on a dead target only after the swing finishes.
                // RemovePossibleAttackTarget retargets only if the target was still listed, and
                // the choice below runs either way.
                if (m_AttackAnimCountdown < 0)
                {
                    Debug.LogWarning("NPC [" + gameObject.name + "] was trying to attack target [" + m_CurrentTarget.gameObject.name + "], but they are now dead!", gameObject);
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

    private void UpdateFollowing()
    {
        if (m_NavRequestCompleted && m_Active)
        {
            // A new move to the owner's follow object is requested each time the previous request
            // completes, so the pet keeps trailing a moving owner.
            if (MoveToGameObject(m_Owner.m_PlayerPetFollowGO, true))
            {
                m_NavRequestCompleted = false;
            }
        }
    }

    /// <summary>
    /// Switches to Following directly rather than through StartFollowing, so the steering arrival
    /// distance is left as it was.
    /// </summary>
    private void UpdateFleeing()
    {
        // Pet never runs away! They always stay by the players side
        m_State = PetState.Following;
    }

    #endregion Updating

    #region Overrides

    protected override float GetKnockbackStrength(UnitAgent versusUnit)
    {
        // Returns the same strength regardless of the other unit.
        return 0.1f;
    }

    protected override void OnUnitKilled(UnitAgent attackingUnit, Vector3 location, float damage)
    {
        base.OnUnitKilled(attackingUnit, location, damage);

        m_CurrentTarget = null;
        // Idle has no Update case, so clearing the target and setting Idle stops all pet
        // behaviour.
        m_State = PetState.Idle;
    }

    #endregion Overrides

    #region State Changes

    private void StartFollowing()
    {
        Debug.Log("Player pet starting to follow owner.");
        // An arrival distance of 1 keeps the pet close to the follow object.
        m_SteeringAgent.m_arrivalDistance = 1f;
        m_State = PetState.Following;
    }

    private void StartAttacking()
    {
        if (m_CurrentTarget != null)
        {
            Debug.Log("Player pet starting to attack [" + m_CurrentTarget.gameObject.name + "]!", m_CurrentTarget);
            // Stopping at three quarters of the attack range, e.g. 1.5 for a range of 2, leaves
            // the pet inside the distance UpdateAttacking needs to swing.
            m_SteeringAgent.m_arrivalDistance = UnitStats.AttackRange * 0.75f;
            m_State = PetState.Attacking;
            // Notifying the target lets NPC and pet targets add this pet as a candidate of their
            // own.
            m_CurrentTarget.NotifyUnderAttack(this);
            MoveToGameObject(m_CurrentTarget.gameObject, true);
        }
    }

    #endregion State Changes

    #region Choosing Targets

    /// <summary>
    /// Runs on each real list change, after swings, on owner-under-attack notices and while
    /// attacking with no target. Every call ends by starting either attacking or following.
    /// </summary>
    private void ChooseCurrentTarget()
    {
        // Clear dead targets
        RemoveDeadTargets();

        // Choose new target
        switch (m_TargetingPriority)
        {
            case PetTargetingPriority.RandomTarget:
                ChooseRandomTarget();
                break;
            case PetTargetingPriority.ClosestToPet:
                ChooseTargetClosestToPetFirst();
                break;
            case PetTargetingPriority.FurthestFromPet:
                ChooseTargetFurthestFromPetFirst();
                break;
            case PetTargetingPriority.ClosestToOwner:
                ChooseTargetClosestToOwnerFirst();
                break;
            case PetTargetingPriority.FurthestFromOwner:
                ChooseTargetFurthestFromOwnerFirst();
                break;
            case PetTargetingPriority.AttackingPet:
                ChooseTargetAttackingPetFirst();
                break;
            case PetTargetingPriority.AttackingOwner:
                ChooseTargetAttackingOwnerFirst();
                break;
            case PetTargetingPriority.LowestHealth:
                ChooseTargetLowestHealthFirst();
                break;
            case PetTargetingPriority.HighestHealth:
                ChooseTargetHighestHealthFirst();
                break;
            default:
                Debug.LogWarning("Unknown pet targeting priority [" + m_TargetingPriority + "]! Going to choose distance first...");
                ChooseTargetClosestToPetFirst();
                break;
        }

        // Choose random target if no specific one
        if (m_CurrentTarget == null)
        {
            // Fallback for strategies that can leave the target null. When the list is empty it
            // yields null and the pet follows.
            ChooseRandomTarget();
        }

        // Logs on every call, including after each swing for non-Default priorities.
        Debug.Log("Pet updating target. Current target = [" + m_CurrentTarget + "], owner is in combat = [" + m_Owner.IsInCombat + "], fight anyway = [" + m_FightBeforeOwnerIsInCombat + "].");

        // Start attacking or wandering
        if (m_CurrentTarget != null && m_ActiveState == PetActiveState.Active)
        {
            if (m_Owner.IsInCombat || m_FightBeforeOwnerIsInCombat)
            {
                StartAttacking();
            }
            else
            {
                // Don't attack until the player attacks if not during combat
                StartFollowing();
            }
        }
        else
        {
            // Reached when the pet is inactive or no candidate exists.
            StartFollowing();
        }
    }
	
	#endregion Choosing Targets

    #region Possible Target Management

    private void RemoveDeadTargets()
    {
        for (int i = m_PossibleTargets.Count - 1; i >= 0; i--)
        {
            if (m_PossibleTargets[i].IsAlive == false)
            {
                m_PossibleTargets.RemoveAt(i);
            }
        }

        // Unlike the list purge, this also drops a dead current target, which matters for
        // strategies that leave m_CurrentTarget untouched.
        if (m_CurrentTarget != null && m_CurrentTarget.IsAlive == false)
        {
            m_CurrentTarget = null;
        }
    }

    private void ChooseRandomTarget()
    {
        // Choose random if has a target available
        m_CurrentTarget = null;
        if (m_PossibleTargets.Count > 0)
        {
            // Integer Random.Range excludes the upper bound, so the index stays in range.
            m_CurrentTarget = m_PossibleTargets[Random.Range(0, m_PossibleTargets.Count)];
        }
    }

    private void ChooseTargetClosestToPetFirst()
    {
        UnitAgent closestUnit = null;
        float closestDistance = float.MaxValue;

        foreach (UnitAgent unit in m_PossibleTargets)
        {
            // The strict comparison keeps the earlier entry on ties, and an empty list leaves
            // null.
            float distanceToUnit = Vector3.Distance(unit.transform.position, transform.position);
            if (distanceToUnit < closestDistance)
            {
                closestDistance = distanceToUnit;
                closestUnit = unit;
            }
        }

        m_CurrentTarget = closestUnit;
    }

    private void ChooseTargetFurthestFromPetFirst()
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

    private void ChooseTargetClosestToOwnerFirst()
    {
        UnitAgent closestUnit = null;
        float closestDistance = float.MaxValue;

        foreach (UnitAgent unit in m_PossibleTargets)
        {
            // Distances are measured from the owner, not the pet, so the pick follows threats near
            // the player's position.
            float distanceToUnit = Vector3.Distance(unit.transform.position, m_Owner.transform.position);
            if (distanceToUnit < closestDistance)
            {
                closestDistance = distanceToUnit;
                closestUnit = unit;
            }
        }

        m_CurrentTarget = closestUnit;
    }

    private void ChooseTargetFurthestFromOwnerFirst()
    {
        UnitAgent furthestUnit = null;
        float furthestDistance = float.MinValue;

        foreach (UnitAgent unit in m_PossibleTargets)
        {
            float distanceToUnit = Vector3.Distance(unit.transform.position, m_Owner.transform.position);
            if (distanceToUnit > furthestDistance)
            {
                furthestDistance = distanceToUnit;
                furthestUnit = unit;
            }
        }

        m_CurrentTarget = furthestUnit;
    }

    private void ChooseTargetAttackingPetFirst()
    {
        // Only NPCUnit and PlayerPetUnit candidates are checked, and the first whose CurrentTarget
        // is this pet wins. With no match, m_CurrentTarget keeps what it held before, and if that
        // is non-null the random fallback is skipped.
        foreach (UnitAgent unit in m_PossibleTargets)
        {
            if (unit is NPCUnit)
            {
                NPCUnit npc = (unit as NPCUnit);
                if (npc.CurrentTarget == this)
                {
                    m_CurrentTarget = unit;
                    return;
                }
            }
            else if (unit is PlayerPetUnit)
            {
                PlayerPetUnit pet = (unit as PlayerPetUnit);
                if (pet.CurrentTarget == this)
                {
                    m_CurrentTarget = unit;
                    return;
                }
            }
        }
    }

    private void ChooseTargetAttackingOwnerFirst()
    {
        // Same scan as above, but it matches units whose CurrentTarget is the owner.
        foreach (UnitAgent unit in m_PossibleTargets)
        {
            if (unit is NPCUnit)
            {
                NPCUnit npc = (unit as NPCUnit);
                if (npc.CurrentTarget == m_Owner)
                {
                    m_CurrentTarget = unit;
                    return;
                }
            }
            else if (unit is PlayerPetUnit)
            {
                PlayerPetUnit pet = (unit as PlayerPetUnit);
                if (pet.CurrentTarget == m_Owner)
                {
                    m_CurrentTarget = unit;
                    return;
                }
            }
        }
    }

    private void ChooseTargetLowestHealthFirst()
    {
        UnitAgent lowestUnit = null;
        float lowestHealth = float.MaxValue;

        foreach (UnitAgent unit in m_PossibleTargets)
        {
            float unitHealth = unit.UnitStats.CurrentHealth;
            // Ties keep the earlier entry, and an empty list leaves null.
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
        // Invalid or already listed units are ignored, and each new candidate triggers a target
        // choice.
        if (TargetIsValid(target.AttackableObject) && m_PossibleTargets.Contains(target) == false)
        {
            m_PossibleTargets.Add(target);
            ChooseCurrentTarget();
        }
    }

    private void RemovePossibleAttackTarget(UnitAgent target)
    {
        // Retargets only when the unit was actually in the list.
        if (m_PossibleTargets.Remove(target))
        {
            ChooseCurrentTarget();
        }
    }

    private void UnitAgentInAttackRange(UnitAgent target)
    {
        AddPossibleAttackTarget(target);
    }

    private void UnitAgentLeftAttackRange(UnitAgent target)
    {
        RemovePossibleAttackTarget(target);
    }

    #endregion Possible Taret Management

    #region Parent Overrides

    public override bool TargetIsValid(AttackableObject target)
    {
        // Rejects itself and its owner; other units, NPCs included, go to the base rules.
        if (target == m_MyAttackableObject)
        {
            return false;
        }

        // Never be friends with owner
        if (target == m_Owner.AttackableObject)
        {
            return false;
        }

        return base.TargetIsValid(target);
    }

    public override void NotifyUnderAttack(UnitAgent attackingUnit)
    {
        // An attacker becomes a candidate even if it is outside the attack trigger, and the
        // addition then retargets.
        AddPossibleAttackTarget(attackingUnit);
    }

    /// <summary>
    /// The attacking unit is not added. The pet re-runs the choice over the candidates it already
    /// has, which can start an attack once the owner counts as in combat.
    /// </summary>
    public void NotifyOwnerUnderAttack(UnitAgent attackingUnit)
    {
        // Go defend them
        ChooseCurrentTarget();
    }

    #endregion Parent Overrides
}
