/*
 * Runs a ranged aimed-shot skill. It derives aim time, knockback length and arrow count from
 * m_SkillLevel and lays them out as start times on the skill's phase array. It fires one to three
 * projectiles along a horizontal aim direction fixed when the skill starts. StartSkill refreshes
 * the phase timings and turns the owner, then SpoolUp, Aim, the three Fire methods and SpoolDown
 * drive movement, the bow visuals and the shots. Each arrow clones the attack template built in
 * PopulateAttackInstances, recomputes its damage, gets a stun condition and goes to a spawned
 * AimedShotSkillInstance.
 */
using UnityEngine;
using System.Collections.Generic;

public class AimedShotSkill_2 : Skill_2
{
    public AimedShotSkillInstance m_InstancePrefab;

    public Vector3 m_ProjectileOffset;

    public float m_ProjectileSpeed = 5f;
    public float m_MaxDistance = 10f;
    public float m_BaseDamage = 5f;

    public float m_AimDuration_Level1 = 2.5f;
    public float m_AimDuration_Level2 = 2.2f;
    public float m_AimDuration_Level3 = 2f;
    public float m_AimDuration_Level4 = 1.5f;

    public float m_DamageMultiplier_Level2 = 1.1f;
    public float m_DamageMultiplier_Level3 = 1.25f;

    public float m_KnockBackDuration_Base = 0.5f;
    public float m_KnockBackDurationBonus_Level2 = 0.5f;
    public float m_KnockBackDurationBonus_Level3 = 0.5f;
    public float m_KnockBackDurationBonus_Level4 = 0.5f;

    public float m_fKnockBackImpulse = 3f;

    public int m_PierceTargets_PierceCountPerArrow = 1;
    public int m_PierceTargets_AppliedAtLevel = 4;
    public int m_SecondArrowAtLevel = 2;
    public int m_ThirdArrowAtLevel = 3;

    /// <summary>
    /// Flattened, unit-length direction captured in StartSkill; every arrow of one cast flies along
    /// it, so the direction does not follow a target that moves mid-cast.
    /// </summary>
    private Vector3 m_Instance_AimDirection;

    /// <summary>
    /// Stun and knockback length for the current cast, rebuilt by UpdateSkillData and read both by
    /// AddStun and by each projectile's Init.
    /// </summary>
    private float m_Instance_KnockBackDuration;

    public GameObject m_BowModel;

    public ParticleSystem[] m_AimEffectParticles;
    public GameObject m_CoEWarningGraphic;
    public Vector3 m_vGraphicOffset;

    public override void Initialise(Combatant a_Owner)
    {
        base.Initialise(a_Owner);

        UpdateSkillData();

        // Only player owners get the bow reparented onto their ranged weapon holder at a fixed
        // local offset; for any owner the bow then starts hidden until SetBowVisualState shows it.
        if ( m_Owner is PlayerCombatant )
        {
            m_BowModel.transform.SetParent( ( m_Owner as PlayerCombatant ).m_RangedWeaponHolder.transform );
            m_BowModel.transform.localPosition = new Vector3( 0.269f, -0.094f, -0.093f );
            m_BowModel.transform.localRotation = new Quaternion( 0, 294, 90, 0 ); 
            m_BowModel.transform.localRotation = Quaternion.Euler( 0, 294, 90 );
            m_BowModel.transform.localScale = Vector3.one;
        }

        m_BowModel.SetActive( false );
    }

    public override void StartSkill(SkillInput a_SkillInput)
    {
        base.StartSkill(a_SkillInput);

        // Recomputed on every start, so level changes and override values take effect on the next
        // cast.
        UpdateSkillData();

        // The y component is zeroed before normalising so the shot stays horizontal; if the target
        // is straight above or on the caster, Normalize yields a zero vector and the turn target
        // becomes the caster's own position.
        m_Instance_AimDirection = a_SkillInput.m_TargetedPostion - transform.position;
        m_Instance_AimDirection.y = 0;
        m_Instance_AimDirection.Normalize();

        // A point 100 units out along the aim gives TurnToFaceTarget a distant target, so the
        // owner ends up facing the direction the arrows will use.
        Vector3 _TurnTarget = transform.position + ( m_Instance_AimDirection * 100.0f );

        StartCoroutine( m_Owner.TurnToFaceTarget( _TurnTarget, 0.2f ) );
    }

    protected override void PopulateAttackInstances(Combatant a_Combatant)
    {
        AttackInstance _Instance = new AttackInstance();

        // This rounded damage only seeds the template; FireArrow overwrites both damage fields on
        // each clone with its own unrounded, level-scaled value.
        int _Damage = Mathf.CeilToInt( m_Owner.CalculateSkillStat( m_Owner.m_Level, m_BaseDamage ) );

        _Instance.m_PureDamage = _Damage;
        _Instance.m_FinalDamage = _Damage;

        _Instance.m_Owner = a_Combatant;
        _Instance.m_Allegiance = a_Combatant.m_Allegiance;
        _Instance.m_AllowFriendlyFire = false;
        _Instance.m_IsNegative = true;

        m_AttackInstances = new AttackInstance[] { _Instance } ;
    }

    /// <summary>
    /// Each key matches a field name, and a missing key keeps the field's current value. The pierce
    /// fields are not read here. Changes reach the phase timings only at the next UpdateSkillData
    /// call.
    /// </summary>
    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides)
    {
        m_ProjectileSpeed = DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_ProjectileSpeed", m_ProjectileSpeed );
        m_MaxDistance = DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_MaxDistance", m_MaxDistance );

        m_BaseDamage = DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_BaseDamage", m_BaseDamage );

        m_AimDuration_Level1 = DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_AimDuration_Level1", m_AimDuration_Level1 );
        m_AimDuration_Level2 = DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_AimDuration_Level2", m_AimDuration_Level2 );
        m_AimDuration_Level3 = DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_AimDuration_Level3", m_AimDuration_Level3 );
        m_AimDuration_Level4 = DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_AimDuration_Level4", m_AimDuration_Level4 );

        m_DamageMultiplier_Level2 = DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_DamageMultiplier_Level2", m_DamageMultiplier_Level2 );
        m_DamageMultiplier_Level3 = DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_DamageMultiplier_Level3", m_DamageMultiplier_Level3 );

        m_KnockBackDuration_Base = DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_KnockBackDuration_Base", m_KnockBackDuration_Base );
        m_KnockBackDurationBonus_Level2 = DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_KnockBackDurationBonus_Level2", m_KnockBackDurationBonus_Level2 );
        m_KnockBackDurationBonus_Level3 = DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_KnockBackDurationBonus_Level3", m_KnockBackDurationBonus_Level3 );
        m_KnockBackDurationBonus_Level4 = DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_KnockBackDurationBonus_Level4", m_KnockBackDurationBonus_Level4 );

        m_fKnockBackImpulse = DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_fKnockBackImpulse", m_fKnockBackImpulse );

        m_SecondArrowAtLevel = DatabaseBaseObject.GetValueFromDict<int>( a_Overrides, "m_SecondArrowAtLevel", m_SecondArrowAtLevel );
        m_ThirdArrowAtLevel = DatabaseBaseObject.GetValueFromDict<int>( a_Overrides, "m_ThirdArrowAtLevel", m_ThirdArrowAtLevel );

        base.ReceiveOverrideDictionary( a_Overrides );
    }

    /// <summary>
    /// m_SkillLevel is treated as zero-based: 0 uses the Level1 aim time, 1 uses Level2, 2 uses
    /// Level3, and 3 or more uses Level4. Knockback bonuses do not add up; each level gets the base
    /// plus one bonus. Example with the defaults at m_SkillLevel 1: aim time 2.2 and knockback 0.5
    /// + 0.5 = 1.0. The second arrow is on because 1 &gt;= 2 - 1, and the third is off because 1
    /// &lt; 3 - 1.
    /// </summary>
    void UpdateSkillData()
    {
        float _AimDuration = 0;

        if ( m_SkillLevel >= 3 )
            _AimDuration = m_AimDuration_Level4;
        else if ( m_SkillLevel == 2 )
            _AimDuration = m_AimDuration_Level3;
        else if ( m_SkillLevel == 1 )
            _AimDuration = m_AimDuration_Level2;
        else
            _AimDuration = m_AimDuration_Level1;

        m_Instance_KnockBackDuration = m_KnockBackDuration_Base;

        if ( m_SkillLevel == 1 )
            m_Instance_KnockBackDuration += m_KnockBackDurationBonus_Level2;

        if ( m_SkillLevel == 2 )
            m_Instance_KnockBackDuration += m_KnockBackDurationBonus_Level3;

        if ( m_SkillLevel == 3 )
            m_Instance_KnockBackDuration += m_KnockBackDurationBonus_Level4;

        // Phases chain end to end, with each start equal to the previous start plus its duration
        // and phase 1's duration replaced by the level's aim time. A change to an earlier duration
        // therefore shifts every later phase.
        m_SkillPhases[0].m_StartTime = 0;

        m_SkillPhases[1].m_StartTime = m_SkillPhases[0].m_StartTime + m_SkillPhases[0].m_Duration;
        m_SkillPhases[1].m_Duration = _AimDuration;

        m_SkillPhases[2].m_StartTime = m_SkillPhases[1].m_StartTime + m_SkillPhases[1].m_Duration;
        
        float _StartTime = m_SkillPhases[2].m_StartTime + m_SkillPhases[2].m_Duration;
        
        // An enabled extra-arrow phase is slotted into the chain and advances _StartTime. A
        // disabled one gets a start 2 seconds past where phase 5 will begin, and its Fire method
        // checks the level too, so it fires nothing.
        if ( m_SkillLevel >= ( m_SecondArrowAtLevel - 1 ) )
        {
            m_SkillPhases[3].m_StartTime = _StartTime;
            _StartTime += m_SkillPhases[3].m_Duration;
        }
        else
        {
            m_SkillPhases[3].m_StartTime = _StartTime + 2;
        }

        if ( m_SkillLevel >= ( m_ThirdArrowAtLevel - 1 ) )
        {
            m_SkillPhases[4].m_StartTime = _StartTime;
            _StartTime += m_SkillPhases[4].m_Duration;
        }
        else
        {
            m_SkillPhases[4].m_StartTime = _StartTime + 2;
        }

        // Phase 5 starts right after the last enabled arrow phase, so the cast is shorter when
        // fewer arrows are fired.
        m_SkillPhases[5].m_StartTime = _StartTime;
    }

    void SpoolUp()
    {
        if ( m_Owner is PlayerCombatant )
        {
            PetSkillTriggered( true );
        }

        // Movement is toggled off here; Aim passes true with its window to turn it back on, unless
        // the owner is stunned.
        StartCoroutine( ToggleMovement( false, 0 ) );
    }

    void Aim()
    {
        SetBowVisualState( true );
        m_CoEWarningGraphic.SetActive( true );
        m_CoEWarningGraphic.transform.localPosition = m_vGraphicOffset;
        m_CoEWarningGraphic.transform.localRotation = Quaternion.identity;

        // The window spans the aim phase less 0.02 seconds plus each enabled extra-arrow phase.
        // With the defaults at m_SkillLevel 2 that is 2.0 - 0.02 plus the durations of phases 3
        // and 4.
        float _Duration = m_SkillPhases[1].m_Duration - 0.02f;

        if ( m_SkillLevel >= ( m_SecondArrowAtLevel - 1 ) )
            _Duration += m_SkillPhases[3].m_Duration;

        if ( m_SkillLevel >= ( m_ThirdArrowAtLevel - 1 ) )
            _Duration += m_SkillPhases[4].m_Duration;

        if ( m_Owner.m_IsStunned == false )
            StartCoroutine( ToggleMovement( true, _Duration ) );
    }

    void Fire_FirstStrike()
    {
        FireArrow();
    }

    void Fire_SecondStrike()
    {
        if ( m_SkillLevel >= ( m_SecondArrowAtLevel - 1 ) )
            FireArrow();
    }

    void Fire_ThirdStrike()
    {
        if ( m_SkillLevel >= ( m_ThirdArrowAtLevel - 1 ) )
            FireArrow();
    }

    void SpoolDown()
    {
        m_CoEWarningGraphic.SetActive( false );
        SetBowVisualState( false );
    }

    void FireArrow()
    {
        // Each arrow works on its own clone of the template from PopulateAttackInstances, which
        // the following lines modify.
        AttackInstance _Attack = m_AttackInstances[0].Clone();

        float _Damage = m_Owner.CalculateSkillStat( m_Owner.m_Level, m_BaseDamage );

        // Example: a stat of 10 at m_SkillLevel 2 becomes 12.5, and 25 with double damage active.
        // The random spread of plus or minus m_DamageRandomFactor then scales it; a factor of 0.1
        // gives 22.5 to 27.5.
        if ( m_SkillLevel >= 2 )
            _Damage *= m_DamageMultiplier_Level3;
        else if ( m_SkillLevel == 1 )
            _Damage *= m_DamageMultiplier_Level2;

        AddStun( ref _Attack );

        if ( m_Owner != null && m_Owner is PlayerCombatant && ( m_Owner as PlayerCombatant ).m_DoubleDamage )
            _Damage *= 2;

        _Damage += _Damage * Random.Range( -m_DamageRandomFactor, m_DamageRandomFactor );

        _Attack.m_FinalDamage = _Attack.m_PureDamage = _Damage;

        int _PierceCount = 0;

        // With the defaults, pierce applies from m_SkillLevel 3 and gives each arrow a pierce
        // count of 1; below that the count stays 0.
        if ( m_SkillLevel >= ( m_PierceTargets_AppliedAtLevel - 1 ) )
            _PierceCount = m_PierceTargets_PierceCountPerArrow;

        // The projectile spawns at the caster's position plus the offset added in world space,
        // unrotated, and receives the aim direction, range, speed, finished attack, knockback
        // impulse, knockback duration and pierce count.
        AimedShotSkillInstance _Projectile = Instantiate( m_InstancePrefab ) as AimedShotSkillInstance;
        _Projectile.transform.position = transform.position + m_ProjectileOffset;
        _Projectile.Init( m_Instance_AimDirection, m_MaxDistance, m_ProjectileSpeed, _Attack, true, m_fKnockBackImpulse, m_Instance_KnockBackDuration, _PierceCount );
    }

    /// <summary>
    /// Replaces any conditions on the attack with a single stun condition that lasts
    /// m_Instance_KnockBackDuration, has chance 1 and refreshes its duration rather than stacking.
    /// It targets whatever m_Target the attack already holds.
    /// </summary>
    protected void AddStun( ref AttackInstance a_refAttack )
    {
        KnockbackStunCondition _Condition = new KnockbackStunCondition();
        _Condition.m_ConditionID = "Aimed Shot knockback condition";
        _Condition.m_Actions = new ConditionAction[1];
        _Condition.m_Actions[0] = new StatusChangeAction( StatusChangeTypes.STUN, m_Instance_KnockBackDuration );
        _Condition.m_ConditionLength = m_Instance_KnockBackDuration;
        _Condition.m_isHidden = false;
        _Condition.m_IsBuff = false;
        _Condition.m_DoesStack = false;
        _Condition.m_StacksInPower = false;
        _Condition.m_RefreshDuration = true;
        _Condition.m_ConditionIntensity = 0.0f;
        _Condition.m_ChanceToOccur = 1;
        _Condition.m_Target = a_refAttack.m_Target;
        _Condition.m_ConditionID = "stun";

        a_refAttack.m_Conditions = new Condition[1];
        a_refAttack.m_Conditions[0] = _Condition;
    }

    /// <summary>
    /// The bow mesh is shown or hidden only when the loaded scene is the dungeon level. The aim
    /// particles are played or stopped in every scene, and null slots are skipped.
    /// </summary>
    private void SetBowVisualState( bool a_bActive )
    {
        bool bIsDungeon = false;

    	if ( Application.loadedLevelName == "scGameLevel_Dungeon" )
    		bIsDungeon = true;

        if ( bIsDungeon )
            m_BowModel.SetActive( a_bActive );

        for ( int i = 0; i < m_AimEffectParticles.Length; i++ )
        {
            if ( m_AimEffectParticles[ i ] == null )
                continue;

            if ( a_bActive )
                m_AimEffectParticles[ i ].Play();
            else
                m_AimEffectParticles[ i ].Stop();
        }
    }
}
