/*
 * Runs a throw skill that places area snares. StartSkill stores the targeted point and recomputes
 * the level-dependent values. SpoolUp, TossObject and SpoolDown then halt the owner, snap the
 * target onto valid path floor and launch the PlayEffect_LaySnare coroutine. That coroutine frees
 * room under the snare cap, spawns a BananaTossInstance arc for each target point and, after the
 * display time, a BananaSkillInstance for each point. UpdateSkillData derives cast range, snare
 * radius, cap, phase timing and the MultiAoESVD layout from m_SkillLevel, and m_SnareInstances
 * holds the live snares, oldest first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BananaSkill : Skill_2
{
	// Data members
	// =====================================
	public GameObject m_SnareThrowEffectPrefab;
	public GameObject m_SnareSkillInstancePrefab;

	// Data members, data
	//		=====
	// Throw Range
	public float	m_ThrowRange_Base = 0.5f;
	public float	m_ThrowRange_Bonus = 1.5f;
	/// <summary>
	/// Each *AppliedAtLevel value is compared as m_SkillLevel &gt;= value - 1. With the default 3,
	/// the range bonus applies from m_SkillLevel 2 upward, and 0.5 * 1.5 gives a cast range of
	/// 0.75.
	/// </summary>
	public int		m_ThrowRange_BonusAppliedAtLevel = 3;
	// Snare Count
	public int		m_SnareCount_Base = 2;
	public int		m_SnareCount_Bonus1 = 2;
	/// <summary>
	/// Count bonuses add rather than multiply: with defaults the cap is 2 below m_SkillLevel 1, 4
	/// from 1, and 6 from 3; the same two thresholds pick 2 or 3 snares per throw.
	/// </summary>
	public int		m_SnareCount_Bonus1AppliedAtLevel = 2;
	public int		m_SnareCount_Bonus2 = 2;
	public int		m_SnareCount_Bonus2AppliedAtLevel = 4;
	// Trigger radius
	public float	m_TriggerRadius_Base = 0.3f;
	public float	m_TriggerRadius_Bonus = 1.5f;
	public int		m_TriggerRadius_BonusAppliedAtLevel = 2;
	// Snare radius
	public float	m_SnareRadius_Base = 0.5f;
	public float	m_SnareRadius_Bonus = 1.5f;
	public int		m_SnareRadius_BonusAppliedAtLevel = 3;
	// Stun duration
	public float	m_StunDuration_Base = 2.0f;
	public float	m_StunDuration_Bonus1 = 1.0f;
	public int		m_StunDuration_Bonus1AppliedAtLevel = 2;
	/// <summary>
	/// Both stun bonuses add seconds: defaults give 2 s, 3 s from m_SkillLevel 1, and 4 s from
	/// m_SkillLevel 3.
	/// </summary>
	public float	m_StunDuration_Bonus2 = 1.0f;
	public int		m_StunDuration_Bonus2AppliedAtLevel = 4;
	// Debugging pre-throw effect display time
	public float	m_ThrowEffect_PreDisplayDelay = 0.5f;
	/// <summary>
	/// The pre-display delay is both the wait before the arcs appear and the length of skill phase
	/// 0; the display duration is both the arc flight time and the wait before the snares spawn.
	/// </summary>
	public float	m_ThrowEffect_DisplayDuration = 0.3f;
	
	// Throwing min cooldown
	public float	m_SnarePlacementMinimumCooldown = 5f;
	// Throw arc angle
	public float	m_SnareThrowArcAngle = 60f;
	// Hits allies or not
	public int		m_HitsAllies = 1;

	/// <summary>
	/// Raises the throw origin this many units above the owner's transform position.
	/// </summary>
	public float	m_ThrowHandHeightOffset = 0.6f;

	// Data members, instances
	//		=====
	List<BananaSkillInstance>	m_SnareInstances = new List<BananaSkillInstance>();
	// TRIGGER RADIUS
	float	m_fInstance_TriggerRadius;
	// SNARE RADIUS
	float	m_fInstance_SnareRadius;
	// MAX COUNT
	int		m_iInstance_SnareMaxCount;
	// Default cooldown
	float	m_DefaultCooldown;
	// Phase input data
	Vector3 m_TargetedPosition = Vector3.zero;

	// Use this for initialization
	void Start ()
	{
		m_DefaultCooldown = m_Cooldown;
	}

	// Initialisation
	// =====================================
	public override void Initialise( Combatant a_Owner )
	{
		base.Initialise(a_Owner);
		// Runs after base.Initialise so the derived values follow whatever the base has set;
		// UpdateSkillData indexes m_SkillPhases 0 to 2, so the skill needs at least three phases.
		UpdateSkillData();
	}

	/// <summary>
	/// Each key is the field's own name, with the field's current value passed alongside; the base
	/// call comes last, after these class fields are set.
	/// </summary>
	public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides)
	{	
		// Throw Range			
		m_ThrowRange_Base				= GetFloatValueFromDict ( a_Overrides, "m_ThrowRange_Base",					m_ThrowRange_Base,					 false);
		m_ThrowRange_Bonus				= GetFloatValueFromDict ( a_Overrides, "m_ThrowRange_Bonus",				m_ThrowRange_Bonus,					 false);
		m_ThrowRange_BonusAppliedAtLevel= GetValueFromDict<int>( a_Overrides, "m_ThrowRange_BonusAppliedAtLevel",	m_ThrowRange_BonusAppliedAtLevel,	 false);
		// Snare Count			
		m_SnareCount_Base				= GetValueFromDict<int>( a_Overrides, "m_SnareCount_Base",					m_SnareCount_Base,					 false);
		m_SnareCount_Bonus1				= GetValueFromDict<int>( a_Overrides, "m_SnareCount_Bonus1",				m_SnareCount_Bonus1,					 false);
		m_SnareCount_Bonus1AppliedAtLevel= GetValueFromDict<int>( a_Overrides, "m_SnareCount_Bonus1AppliedAtLevel",	m_SnareCount_Bonus1AppliedAtLevel,	 false);
		m_SnareCount_Bonus2				= GetValueFromDict<int>( a_Overrides, "m_SnareCount_Bonus2",				m_SnareCount_Bonus2,					 false);
		m_SnareCount_Bonus2AppliedAtLevel= GetValueFromDict<int>( a_Overrides, "m_SnareCount_Bonus2AppliedAtLevel",	m_SnareCount_Bonus2AppliedAtLevel,	 false);
		// Trigger Radius							
		m_TriggerRadius_Base			= GetFloatValueFromDict ( a_Overrides, "m_TriggerRadius_Base",				m_TriggerRadius_Base,				 false);
		m_TriggerRadius_Bonus			= GetFloatValueFromDict ( a_Overrides, "m_TriggerRadius_Bonus",				m_TriggerRadius_Bonus,				 false);
		m_TriggerRadius_BonusAppliedAtLevel= GetValueFromDict<int>( a_Overrides, "m_TriggerRadius_BonusAppliedAtLevel",m_TriggerRadius_BonusAppliedAtLevel,false);
		// Snare Radius							
		m_SnareRadius_Base				= GetFloatValueFromDict ( a_Overrides, "m_SnareRadius_Base",				m_SnareRadius_Base,					 false);
		m_SnareRadius_Bonus				= GetFloatValueFromDict ( a_Overrides, "m_SnareRadius_Bonus",				m_SnareRadius_Bonus,				 false);
		m_SnareRadius_BonusAppliedAtLevel= GetValueFromDict<int>( a_Overrides, "m_SnareRadius_BonusAppliedAtLevel", m_SnareRadius_BonusAppliedAtLevel,   false);
		// Stun Duration							
		m_StunDuration_Base				= GetFloatValueFromDict ( a_Overrides, "m_StunDuration_Base",				m_StunDuration_Base,				 false);
		m_StunDuration_Bonus1			= GetFloatValueFromDict ( a_Overrides, "m_StunDuration_Bonus1",				m_StunDuration_Bonus1,				 false);
		m_StunDuration_Bonus1AppliedAtLevel= GetValueFromDict<int>( a_Overrides, "m_StunDuration_Bonus1AppliedAtLevel",m_StunDuration_Bonus1AppliedAtLevel,false);
		m_StunDuration_Bonus2			= GetFloatValueFromDict ( a_Overrides, "m_StunDuration_Bonus2",				m_StunDuration_Bonus2,				 false);
		m_StunDuration_Bonus2AppliedAtLevel= GetValueFromDict<int>( a_Overrides, "m_StunDuration_Bonus2AppliedAtLevel",m_StunDuration_Bonus2AppliedAtLevel,false);
		// Hits Allies				
		m_HitsAllies						= GetValueFromDict<int>( a_Overrides, "m_HitsAllies",						m_HitsAllies,				 false);
		// Throw Effect
		m_ThrowEffect_PreDisplayDelay	= GetFloatValueFromDict(a_Overrides, "m_ThrowEffect_PreDisplayDelay", m_ThrowEffect_PreDisplayDelay, false);
		m_ThrowEffect_DisplayDuration	= GetFloatValueFromDict(a_Overrides, "m_ThrowEffect_DisplayDuration", m_ThrowEffect_DisplayDuration, false);
		// Throwing Cooldown
		m_SnarePlacementMinimumCooldown = GetFloatValueFromDict(a_Overrides, "m_SnarePlacementMinimumCooldown", m_SnarePlacementMinimumCooldown, false);
		// Throw Arc Angle
		m_SnareThrowArcAngle			= GetFloatValueFromDict (a_Overrides, "m_SnareThrowArcAngle",		m_SnareThrowArcAngle,				false);

		// Set the class-specific data before handover
		base.ReceiveOverrideDictionary(a_Overrides);
	}
	// =====================================

	public override void StartSkill( SkillInput a_SkillInput )
	{
		base.StartSkill(a_SkillInput);
		// Stored before SpoolUp snaps it to path floor; recomputing here picks up any level change
		// since Initialise.
		m_TargetedPosition = a_SkillInput.m_TargetedPostion;
		UpdateSkillData();
	}

	private void UpdateSkillData()
	{
		// Set cast range
		m_CastRange = m_ThrowRange_Base;
		if (m_SkillLevel >= m_ThrowRange_BonusAppliedAtLevel -1)
		{ 
			m_CastRange *= m_ThrowRange_Bonus;
		}
		// SNARE RADIUS
		m_fInstance_SnareRadius = m_SnareRadius_Base;
		// Snare radius multiplies: 0.5 * 1.5 = 0.75 from m_SkillLevel 2 with defaults, and this
		// radius feeds both the snare instances and the MultiAoESVD spacing.
		if (m_SkillLevel >= m_SnareRadius_BonusAppliedAtLevel -1 )
		{
			m_fInstance_SnareRadius *= m_SnareRadius_Bonus;
		}
		// MAX COUNT
		m_iInstance_SnareMaxCount = m_SnareCount_Base;
		if (m_SkillLevel >= m_SnareCount_Bonus1AppliedAtLevel -1)
		{
			m_iInstance_SnareMaxCount += m_SnareCount_Bonus1;
		}
		if (m_SkillLevel >= m_SnareCount_Bonus2AppliedAtLevel -1)
		{
			m_iInstance_SnareMaxCount += m_SnareCount_Bonus2;
		}		
		// Update anim phase durations		
		m_SkillPhases[0].m_StartTime = 0f;
		m_SkillPhases[0].m_Duration = m_ThrowEffect_PreDisplayDelay;
		// Phase 1 starts halfway through phase 0 and phase 2 follows phase 1: with defaults phase
		// 0 runs 0 to 0.5, phase 1 0.25 to 0.55, and phase 2 0.55 to 1.05.
		m_SkillPhases[1].m_StartTime = m_SkillPhases[0].m_StartTime + m_SkillPhases[0].m_Duration * 0.5f;
		m_SkillPhases[1].m_Duration = m_ThrowEffect_DisplayDuration;
		m_SkillPhases[2].m_StartTime = m_SkillPhases[1].m_StartTime + m_SkillPhases[1].m_Duration;
		m_SkillPhases[2].m_Duration = 0.5f;


		// The layout is updated only when the visual data is a MultiAoESVD; PlayEffect_LaySnare
		// casts it without this check.
		MultiAoESVD multiAoesvd = m_SkillVisualData as MultiAoESVD;
		if(multiAoesvd != null)
		{
			// Graphic count follows TossObject's snare count: three points form a triangle, so
			// radius 0.75 gives offsets (0,0,0), (1.5,0,-0.75) and (-1.5,0,-0.75).
			if (m_SkillLevel >= m_SnareCount_Bonus2AppliedAtLevel -1)
			{
				multiAoesvd.SetGraphicCount(3);
				multiAoesvd.m_TargetPoints[0].m_vOffsetFromTarget = Vector3.zero;
				multiAoesvd.m_TargetPoints[1].m_vOffsetFromTarget = new Vector3(m_fInstance_SnareRadius * 2, 0, m_fInstance_SnareRadius * -1);
				multiAoesvd.m_TargetPoints[2].m_vOffsetFromTarget = new Vector3(m_fInstance_SnareRadius * -2, 0, m_fInstance_SnareRadius * -1);
			}			
			else if (m_SkillLevel >= m_SnareCount_Bonus1AppliedAtLevel -1)
			{
				// Two points sit one radius either side and half a radius toward negative z:
				// radius 0.5 gives (0.5,0,-0.25) and (-0.5,0,-0.25).
				multiAoesvd.SetGraphicCount(2);
				multiAoesvd.m_TargetPoints[0].m_vOffsetFromTarget = new Vector3(m_fInstance_SnareRadius * 1, 0, m_fInstance_SnareRadius * -0.5f);
				multiAoesvd.m_TargetPoints[1].m_vOffsetFromTarget = new Vector3(m_fInstance_SnareRadius * -1, 0, m_fInstance_SnareRadius * -0.5f);
			}
			else
			{
				multiAoesvd.SetGraphicCount(1);
				multiAoesvd.m_TargetPoints[0].m_vOffsetFromTarget = Vector3.zero;
			}

			multiAoesvd.SetRadius(m_fInstance_SnareRadius);
			multiAoesvd.SetOwnerPos(transform.position);
			// PlayEffect_LaySnare reads the points later through SetInputTarget and
			// GetActiveTargetPoints.
			multiAoesvd.Disable();
		}
	}

	/// <summary>
	/// Builds a zero-damage attack whose only effect is the stun from AddStun, with allegiance -1
	/// when there is no owner. Friendly fire is allowed on the attack, and ally filtering is left
	/// to BananaSkillInstance.
	/// </summary>
	protected AttackInstance MakeAttack( Combatant a_Target )
	{
		AttackInstance a_AttackInstance = new AttackInstance();

		a_AttackInstance.m_Owner = m_Owner;

		if (m_Owner != null)
		{
			a_AttackInstance.m_Allegiance = m_Owner.m_Allegiance;
		}
		else
		{
			a_AttackInstance.m_Allegiance = -1;
		}

		a_AttackInstance.m_FinalDamage = a_AttackInstance.m_PureDamage = 0.0f;
		a_AttackInstance.m_AllowFriendlyFire = true;

		AddStun( ref a_AttackInstance);

		return a_AttackInstance;
	}

	/// <summary>
	/// Replaces the attack's conditions with a single non-stacking stun that is applied with chance
	/// 1 and refreshes its duration; the status action and the condition length share one duration.
	/// </summary>
	protected void AddStun( ref AttackInstance a_refAttack )
	{
		float fDuration = m_StunDuration_Base;
		if (m_SkillLevel >= m_StunDuration_Bonus1AppliedAtLevel - 1)
		{
			fDuration += m_StunDuration_Bonus1;
		}
		if (m_SkillLevel >= m_StunDuration_Bonus2AppliedAtLevel - 1)
		{
			fDuration += m_StunDuration_Bonus2;
		}

		KnockbackStunCondition cond = new KnockbackStunCondition();
		cond.m_ConditionID					= "Net Snare Condition";
		cond.m_Actions						= new ConditionAction[1];
		cond.m_Actions[0]					= new StatusChangeAction( StatusChangeTypes.STUN, fDuration);
		cond.m_ConditionLength				= fDuration;
		cond.m_isHidden						= false;
		cond.m_IsBuff						= false;
		cond.m_DoesStack					= false;
		cond.m_StacksInPower				= false;
		cond.m_RefreshDuration				= true;
		cond.m_ConditionIntensity			= 0;
		cond.m_ChanceToOccur				= 1f;
		cond.m_Target						= a_refAttack.m_Target;

		cond.m_ConditionID					= "stun";

		a_refAttack.m_Conditions			= new Condition[1];

		a_refAttack.m_Conditions[0]		= cond;
	}
	// =========================================


	// Spool Up
	//	=====
	void SpoolUp()
	{
		// Halt Owner movement
		StartCoroutine(ToggleMovement(false, 0f ));
		// Confirm targeted position
		ConfirmTargetPosition();
		// Face it
		if (m_Owner != null)
		{
			// Turns over 0.2 seconds toward the point ConfirmTargetPosition has just snapped, so
			// that call must come first.
			StartCoroutine(m_Owner.TurnToFaceTarget(m_TargetedPosition, 0.2f));
		}
	}

	// Block Placement
	//	=====
	void TossObject()
	{
		// Only player-owned skills call PetSkillTriggered.
		if ((m_Owner as PlayerCombatant) != null)
		{
			PetSkillTriggered(true);
		}
		
		// The origin is 0.1 units from the owner toward the target, plus the hand height: owner at
		// (0,0,0) aiming at (5,0,0) gives (0.1,0.6,0). A target on the owner's own position
		// normalises to zero, so the origin sits straight above the owner.
		Vector3 vOffset = m_TargetedPosition - m_Owner.gameObject.transform.position;
		vOffset.Normalize();
		vOffset *= 0.1f;
		vOffset +=  m_Owner.gameObject.transform.position;
		vOffset.y += m_ThrowHandHeightOffset;

		
		if (m_SkillLevel >= m_SnareCount_Bonus2AppliedAtLevel - 1)
		{
			// This count only sizes the room made under the cap; how many snares spawn comes from
			// the MultiAoESVD points set in UpdateSkillData with the same thresholds.
			StartCoroutine(PlayEffect_LaySnare(vOffset, m_TargetedPosition, 3));
		}
		else if (m_SkillLevel >= m_SnareCount_Bonus1AppliedAtLevel - 1)
		{
			StartCoroutine(PlayEffect_LaySnare(vOffset, m_TargetedPosition, 2));
		}
		else
		{
			StartCoroutine(PlayEffect_LaySnare(vOffset, m_TargetedPosition, 1));
		}
	}

	// Spool Down
	//	=====
	void SpoolDown()
	{
		// Resume owner movement
		StartCoroutine(ToggleMovement(true, 0.3f));
	}

	// Target position stuff
	//			=====
	private void ConfirmTargetPosition()
	{
		// Needs m_Owner and its nav agent, and replaces the target with a floor position that the
		// path terrain returns.
		m_TargetedPosition = m_Owner.m_NavAgent.PathTerrain.GetValidPathFloorPos(m_TargetedPosition, false);
	}
	
	// Confirmed, so do it
	IEnumerator PlayEffect_LaySnare(Vector3 a_vOrigin, Vector3 a_vTarget, int a_iCount)
	{
		// Snare count stuff
		m_SnareInstances.RemoveAll(BananaSkillInstance.SnareWasDestroyed);
		// Drops null or expired entries, then destroys the oldest snares until the new ones fit:
		// cap 4, throwing 2, with 3 live snares removes one. A negative cap means no limit, and
		// the Count > 0 test ends the loop when the cap is below the throw count.
		while ((m_SnareInstances.Count > 0) && ((m_iInstance_SnareMaxCount > -1) && (m_SnareInstances.Count > (m_iInstance_SnareMaxCount - a_iCount)) ))
		{
			BananaSkillInstance NextDestroy = m_SnareInstances[0];
			m_SnareInstances.RemoveAt(0);
			NextDestroy.DestroySnare();
		}


		// Pre-throw delay
		yield return new WaitForSeconds( m_ThrowEffect_PreDisplayDelay );

		List<Vector3> listPositions = new List<Vector3>();
		// Direct cast: the visual data must be a MultiAoESVD at this point.
		MultiAoESVD _SkillVisualDataMulti = (MultiAoESVD) m_SkillVisualData;
		_SkillVisualDataMulti.SetInputTarget( a_vTarget );
		listPositions = _SkillVisualDataMulti.GetActiveTargetPoints();
		for (int i = 0; i < listPositions.Count; ++i)
		{
			// Play effect on owner personally
			GameObject ThrowEffect = (GameObject) Instantiate(m_SnareThrowEffectPrefab, a_vOrigin, m_Owner.transform.rotation );
			BananaTossInstance ThrowObjScript = ThrowEffect.GetComponent<BananaTossInstance>();
			ThrowObjScript.InitiateEffect(a_vOrigin, listPositions[i], m_ThrowEffect_DisplayDuration);
		}

		// Wait until animations have completed ( approximately )
		yield return new WaitForSeconds(m_ThrowEffect_DisplayDuration);

		// Allies hit or not
		bool bHitsAllies = true;
		// m_HitsAllies is an int: 0 means false and any other value means true.
		if (m_HitsAllies == 0) // Boolean
		{
			bHitsAllies = false;
		}

		// TRIGGER radius
		float fTriggerRad = m_TriggerRadius_Base;
		// With defaults the trigger radius is 0.3, or 0.45 from m_SkillLevel 1.
		if (m_SkillLevel >= m_TriggerRadius_BonusAppliedAtLevel - 1)
		{
			fTriggerRad *= m_TriggerRadius_Bonus;
		}
		
		// Add skill instances
		for (int i = 0; i < listPositions.Count; ++i)
		{	
			// Instantiate
			GameObject InstanceEffect = (GameObject) Instantiate(m_SnareSkillInstancePrefab, listPositions[i], m_Owner.transform.rotation );
			// Build attack instance ( array of 1 )
			AttackInstance a_AttackInstance = MakeAttack(null);
			if (a_AttackInstance == null)
			{
				yield break;
			}
			BananaSkillInstance InstanceEffectScript = InstanceEffect.GetComponent<BananaSkillInstance>();
			// Added in spawn order, which the cap loop relies on when it removes the oldest first.
			m_SnareInstances.Add(InstanceEffectScript);
			// Make attack instance
			InstanceEffectScript.InitiateEffect(fTriggerRad, m_fInstance_SnareRadius, ref a_AttackInstance, m_Owner,  ref m_SoundManager, bHitsAllies );
		}

		// Finish off the ability with a movement reset
		StartCoroutine(ToggleMovement(true, 0.3f));
	}

}
