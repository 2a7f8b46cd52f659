/*
 * Performs melee weapon hits: CheckDamage gathers colliders in a sphere ahead of the skill, keeps
 * combatants inside the owner's facing cone, and sends each a cloned attack whose damage comes
 * from CalcDamage, scaled by perk multipliers and optionally given a poison condition. CalcDamage
 * branches on owner type: players get weapon damage with a pseudo-random crit roll and level
 * bonus, pets a skill stat, and other owners the base calculation. CheckDamage sets m_NextAtk and
 * m_NextIsCombatant before each CalcDamage call, which reads both, and the perk helpers write
 * m_Perk_DamageMultiplier just before it is used. Update clears the same-target accumulator after
 * five seconds without a hit; the other public helpers adjust phase sound delays and animation
 * names from the weapon type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MeleeWeaponSkill_2 : WeaponSkill_2
{
    /// <summary>
    /// Moves the hit sphere's centre along the skill transform's forward axis.
    /// </summary>
    public float m_ForwardOffset = 0.0f;
    /// <summary>
    /// Radius of the hit sphere.
    /// </summary>
    public float m_AttackRange;
    /// <summary>
    /// Full cone width; CheckIfInFOV halves it for each side.
    /// </summary>
    public float m_AngleOfEffect;

    /// <summary>
    /// Caches the last swing duration so SetSkillCoef is called only when the attack speed or
    /// weapon changes it.
    /// </summary>
    private float m_LastSwingDuration = 0.0f;

    public bool m_isPoisonAttack = false;
    private bool m_HasInitialised = false;
    private string m_WeaponTypeUpper;
    private float m_DamageDelay;
    private PseudoRandomDistributionManager m_PRDM;
    /// <summary>
    /// The attack being built for the current hit target; CalcDamage marks it critical when the
    /// roll succeeds.
    /// </summary>
    private AttackInstance m_NextAtk;
    /// <summary>
    /// Cleared for non-combatant targets so CalcDamage skips the crit roll for them.
    /// </summary>
    private bool m_NextIsCombatant = true;
    /// <summary>
    /// Stays false when no collider is hit, which then cancels the phase sound.
    /// </summary>
    private bool m_SomethingWasHit = false;

    // Perk effect member variables
    protected float m_Perk_DamageMultiplier;
    /// <summary>
    /// Only ever assigned when the owner is a player, so Update's cast to PlayerCombatant sees a
    /// player owner.
    /// </summary>
    protected Combatant m_Perk_Accumulator_LastTarget;
    protected float m_Perk_Accumulator_LastAttackTime;


    public override void StartSkill(SkillInput a_SkillInput)
    {
        base.StartSkill(a_SkillInput);
    }

    protected void Start()
    {
    }

    public override void Update()
    {
        // Drops the stacked target once it leaves the hierarchy or has not been hit for over 5
        // seconds, and resets the aura speed to 0.
        if (m_Perk_Accumulator_LastTarget != null)
        {
            if (m_Perk_Accumulator_LastTarget.m_GameObject.activeInHierarchy == false ||
                m_Perk_Accumulator_LastAttackTime < scrTimeKeeper.Instance.f_time - 5.0f)
            {
                m_Perk_Accumulator_LastTarget = null;
                (m_Owner as PlayerCombatant).SetAuraEffectSpeed(0.0f);
            }
        }

        base.Update();
    }

    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides)
    {
        m_ForwardOffset = GetFloatValueFromDict(a_Overrides, "m_ForwardOffset", m_ForwardOffset);

        m_AttackRange = GetFloatValueFromDict(a_Overrides, "m_AttackRange", m_AttackRange);
        // Read second, so an "m_MeleeRange" key wins over "m_AttackRange" when both are present.
        m_AttackRange = GetFloatValueFromDict(a_Overrides, "m_MeleeRange", m_AttackRange);

        m_AngleOfEffect = GetFloatValueFromDict(a_Overrides, "m_AngleOfEffect", m_AngleOfEffect);

        // Stored as a float; any nonzero value enables poison.
        m_isPoisonAttack = !(GetFloatValueFromDict(a_Overrides, "m_isPoisonAttack", 0) == 0);
       
        // -1 is the absence marker, so an override explicitly set to -1 is ignored.
        float fBackswing = GetFloatValueFromDict(a_Overrides, "Fore_Duration", -1);
        float fProcessStart = GetFloatValueFromDict(a_Overrides, "Process_Start", -1);

        if (fBackswing != -1)
        {
            // Phase 2 starts 0.1 after the new phase 0 duration: a 0.6 fore duration moves it to
            // 0.7.
            m_SkillPhases[0].m_Duration = fBackswing;
            m_SkillPhases[2].m_StartTime = fBackswing + 0.1f;
        }

        if (fProcessStart != -1)
        {
            m_SkillPhases[1].m_StartTime = fProcessStart;
        }
        base.ReceiveOverrideDictionary(a_Overrides);
    }

    private void Init()
    {
        adv_Weapon refWeapon = m_Owner.m_Weapon;

        // Builds the constant tag from the weapon type, e.g. a SWORD type gives
        // "SWORD_DAMAGE_DELAY_FACTOR".
        m_WeaponTypeUpper = refWeapon.m_WeaponType.ToString().ToUpper();

        // Damage is calced on impact frame which is calced using constant data
        string sDamageDelayTag = m_WeaponTypeUpper + "_DAMAGE_DELAY_FACTOR";
        // The constant must exist, since its m_Float is read directly.
        adv_Constant damageDelay = ConstantsHolder.instance.GetByTag(sDamageDelayTag);
        m_DamageDelay = damageDelay.m_Float;

        // PRDM singleton
        m_PRDM = PseudoRandomDistributionManager.instance;
    }

    protected override float CalcDamage()
    {
        // If owner is player combatant
        if (m_Owner is PlayerCombatant)
        {
            // Calculating this in setup causes a lot of issues, the player weapon is set after spawn so calculating it cant
            // be done in start because we need to have a weapon. I rewrote this a bit to alleviate some null ref weapon exceptions.
            if (!m_HasInitialised)
            {
                // Init fetches the delay constant and PRD manager that the code below depends on.
                Init();
            }

            float fDamage = 0.0f;

            adv_Weapon currWeap = m_Owner.m_Weapon;

            float swingDuration = currWeap.SwingDuration;
            // Faster melee speed shortens the swing: 1.2 / 1.5 = 0.8.
            swingDuration /= m_Owner.MeleeAttackSpeed;

            if (swingDuration != m_LastSwingDuration)
            {
                m_LastSwingDuration = swingDuration;
                SetSkillCoef(swingDuration, m_DamageDelay);
            }

            // PRDM
            float critChance = currWeap.CalculateCriticalValue();
            string weaponDMG = "weaponDamage_melee";
            // The PRD entry is rebuilt when missing or when the weapon's crit chance differs from
            // the stored base chance, so the distribution always tracks the current chance.
            if (!m_PRDM.TagExists(weaponDMG) || m_PRDM.GetTagDetails(weaponDMG).m_BaseChance != critChance)
            {
                m_PRDM.RemoveEntry(weaponDMG);
                m_PRDM.SetupEntry(weaponDMG, critChance);
            }

            // Crit changes depending on if we are hitting a combatant or not
            bool doesCrit = false;
            // Only combatant targets roll for a crit; objects always take normal damage.
            if (m_NextIsCombatant)
            {
                doesCrit = m_PRDM.GetEventOutcome(weaponDMG);
            }

            // Damage will be based off of 'critting' or not
            // Being on the right order of condition phases
            float dmg;
            if (doesCrit)
            {
                // A crit deals three times the weapon's weaker non-crit damage and flags
                // m_NextAtk, so CheckDamage must assign it before calling.
                float weakerDMG = currWeap.CalculateWeakerDamageNoCrit();
                dmg = weakerDMG * 3;
                m_NextAtk.m_IsCritical = true;
            }
            else
            {
                dmg = adv_Weapon.CalculateDamage(currWeap.m_Level, currWeap.m_BaseDamage, currWeap.m_DamageSpread);
            }

            // Example: weapon damage 10, damage add 2, melee multiplier 1.5 give 18, then the
            // level bonus, the double-damage doubling and rounding up.
            fDamage = (dmg + m_Owner.m_DamageAdd) * m_Owner.m_MeleeDamageMultiplier;
            fDamage = PlayerBaseCombatData.CalculateBonusForLevel(m_Owner.GetLevel(), fDamage);
            if (m_Owner is PlayerCombatant && (m_Owner as PlayerCombatant).m_DoubleDamage)
                fDamage *= 2;
            return Mathf.CeilToInt(fDamage);
        }

        // If the owner is a pet use its skill stat as damage
        if (m_Owner is PetCombatant)
        {
            // Pets ignore weapons and use their level-scaled skill stat with a base of 3.
            return m_Owner.CalculateSkillStat(m_Owner.m_Level, 3, false);
        }

        float ffDamage = base.CalcDamage();
        if (m_Owner is PlayerCombatant && (m_Owner as PlayerCombatant).m_DoubleDamage)
            ffDamage *= 2;
        return ffDamage;
    }

    protected override void PopulateAttackInstances(Combatant a_Combatant)
    {
        base.PopulateAttackInstances(a_Combatant);
    }

    protected void CheckDamage()
    {
        // Reset on each call; if nothing is hit the phase sound is cancelled below.
        m_SomethingWasHit = false;
        if (m_Owner.CanAttack() && m_AttackInstances[0] != null)
        {
            // Clears the template's crit flag so each clone starts non-critical.
            m_AttackInstances[0].m_IsCritical = false;
            Vector3 vMeleeCenter = transform.position;
            vMeleeCenter += transform.forward * m_ForwardOffset;

            Collider[] aCollidersInRange = Physics.OverlapSphere(vMeleeCenter, m_AttackRange);
            foreach (Collider oCollider in aCollidersInRange)
            {
                Combatant oHit = oCollider.GetComponent<Combatant>();
                // Skips the owner's own collider.
                if (oHit != null && oHit.m_GameObject != m_Owner.m_GameObject)
                {
                    if (CheckIfInFOV(oHit.m_Transform))
                    {
                        // Perk Management - pre-attack
                        Perk_SameTargetDamageAccumulator(oHit);
                        Perk_LowHealthMoreDamage();
                        Perk_MoreEnemiesMoreDamage();

                        // Damage is scaled to phases
                        m_NextIsCombatant = true;
                        m_NextAtk = m_AttackInstances[0].Clone();
                        m_NextAtk.m_Allegiance = m_Owner.m_Allegiance;
                        // Example: CalcDamage 20, perk multiplier 0.3, damage mod 1 gives 20 × 1.3
                        // × 1 = 26.
                        m_NextAtk.m_PureDamage = CalcDamage() * (1 + m_Perk_DamageMultiplier) * m_Owner.m_DamageMod;
                        m_NextAtk.m_Target = oHit;
                        m_NextAtk.m_SkillType = this;
                        oHit.GetAttacked(AddPoisonCondition(m_NextAtk, oHit), false);
                        m_SomethingWasHit = true;
                    }
                }
                else
                {
                    // Non-combatant attackables get plain damage with no perks, allegiance, poison
                    // or crit.
                    AttackableObject2 oAttackableObject = oCollider.GetComponent<AttackableObject2>();
                    if (oAttackableObject != null && !(oAttackableObject is Combatant) && oCollider.gameObject != m_Owner.m_GameObject)
                    {
                        m_NextIsCombatant = false;
                        m_NextAtk = m_AttackInstances[0].Clone();
                        m_NextAtk.m_PureDamage = CalcDamage();
                        oAttackableObject.GetAttacked(m_NextAtk, false);
                        m_SomethingWasHit = true;
                    }
                }
            }
        }

        if (!m_SomethingWasHit)
        {
            m_CancelPhaseSound = true;
        }
    }

    protected void Perk_SameTargetDamageAccumulator(Combatant a_Target)
    {
        // The hit time updates on every combatant hit, even without the perk equipped.
        m_Perk_Accumulator_LastAttackTime = scrTimeKeeper.Instance.f_time;

        if (m_Owner is PlayerCombatant &&
            PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[0].m_Perk == DatabaseEquipment.UniquePerks.MELEE_SameTargetDamageAccumulator)
        {
            // Each repeat hit on the same target adds 0.1, capped at 0.5 after five repeats; a new
            // target resets it to 0.
            if (a_Target == m_Perk_Accumulator_LastTarget)
            {
                m_Perk_DamageMultiplier += 0.1f;
                m_Perk_DamageMultiplier = Mathf.Clamp(m_Perk_DamageMultiplier, 0.0f, 0.5f);
            }
            else
            {
                m_Perk_DamageMultiplier = 0.0f;
                m_Perk_Accumulator_LastTarget = a_Target;
            }

            // prototype graphic
            (m_Owner as PlayerCombatant).SetAuraEffectSpeed((m_Perk_DamageMultiplier * 20.0f) / 20.0f);
        }
    }

    protected void Perk_LowHealthMoreDamage()
    {
        if (m_Owner is PlayerCombatant &&
            PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[0].m_Perk == DatabaseEquipment.UniquePerks.MELEE_LowHealthMoreDamage)
        {
            // Below half health the bonus rises linearly: at 20% health (0.5 − 0.2) × 2 = 0.6,
            // reaching 1.0 at zero health.
            float healthDelta = m_Owner.CurrentHealth / m_Owner.m_MaxHealth;
            if (m_Owner is PlayerCombatant && healthDelta < 0.5f)
                m_Perk_DamageMultiplier = (0.5f - healthDelta) * 2.0f;
            else
                m_Perk_DamageMultiplier = 0.0f;
        }
    }

    protected void Perk_MoreEnemiesMoreDamage()
    {
        if (m_Owner is PlayerCombatant &&
            PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[0].m_Perk == DatabaseEquipment.UniquePerks.MELEE_MoreEnemiesMoreDamage)
        {
            // Adds 0.1 per recent attacker with no cap: 3 attackers give 0.3.
            m_Perk_DamageMultiplier = ((m_Owner as PlayerCombatant).m_Perk_RecentAttackersDict.Count) * 0.1f;
        }
    }

    protected AttackInstance AddPoisonCondition(AttackInstance a_AttackInstance, Combatant a_Enemy)
    {
        // A child named "poisonEffect" under this child transform marks an active poison, which
        // blocks reapplying; poison also needs the flag, a different allegiance and a non-tower
        // target.
        Transform poisonedEffect = a_Enemy.m_Transform.Find("t2-light-GreenWeave");
        if (m_isPoisonAttack && a_Enemy.m_Allegiance != this.m_Owner.m_Allegiance && (poisonedEffect == null || poisonedEffect.Find("poisonEffect") == null) && (a_Enemy as TowerCombatant) == null)
        {
            // The poisoned attack is a clone, so the attack passed in stays unchanged.
            AttackInstance poisonedAttack = a_AttackInstance.Clone();
            poisonedAttack.m_Conditions = new Condition[1];
            poisonedAttack.m_Conditions[0] = new OnTickCondition();
            poisonedAttack.m_Conditions[0].m_ConditionID = "KomodoPoison";
            poisonedAttack.m_Conditions[0].m_RefreshDuration = true;
            poisonedAttack.m_Conditions[0].m_DoesStack = false;
            poisonedAttack.m_Conditions[0].m_Actions = new ConditionAction[1];
            // Each tick removes health equal to the owner's level-scaled skill stat on a base of
            // 1, rounded up.
            poisonedAttack.m_Conditions[0].m_Actions[0] = new StatChangeAction("HEALTH", false, -Mathf.Ceil(m_Owner.CalculateSkillStat(m_Owner.m_Level, 1, false)));

            // Targets at level 4 or below take 2 ticks 2 apart; higher levels take 5 ticks 1
            // apart.
            if (a_Enemy.m_Level <= 4)
            {
                (poisonedAttack.m_Conditions[0] as OnTickCondition).m_TickInterval = 2;
                (poisonedAttack.m_Conditions[0] as OnTickCondition).m_TickNumber = 2;
            }
            else
            {
                (poisonedAttack.m_Conditions[0] as OnTickCondition).m_TickInterval = 1;
                (poisonedAttack.m_Conditions[0] as OnTickCondition).m_TickNumber = 5;
            }
            (poisonedAttack.m_Conditions[0] as OnTickCondition).m_TickAtTimeZero = false;
            (poisonedAttack.m_Conditions[0] as OnTickCondition).m_ChanceToOccur = 1;
            (poisonedAttack.m_Conditions[0] as OnTickCondition).m_IsBuff = false;
            // The particle lives 5 seconds; once it is parented under the child searched above and
            // renamed, it blocks further poison until destroyed.
            GameObject poisonedParticle = GameObject.Instantiate(ScriptReferenceConnector.Instance.m_PoisonedEffectPrefab, a_Enemy.m_Transform.position, Quaternion.identity) as GameObject;
            Destroy(poisonedParticle, 5);
            if (a_Enemy is PlayerCombatant)
            {
                poisonedParticle.transform.parent = a_Enemy.m_Transform.Find("t2-light-GreenWeave");
            }
            else
            {
                poisonedParticle.transform.parent = a_Enemy.m_Transform;
            }
            poisonedParticle.name = "poisonEffect";

            // Only the local player instance shows the 5-second poisoned health bar.
            if (a_Enemy is PlayerCombatant && PlayerCombatant.m_Instance == a_Enemy)
            {
                (a_Enemy as PlayerCombatant).StartPoisonedHealthBar(5);
            }

            return poisonedAttack;
        }

        return a_AttackInstance;
    }

    protected bool CheckIfInFOV(Transform target)
    {
        // The cone uses the owner's facing and half the effect angle on each side.
        Quaternion ownerFacing = Quaternion.LookRotation(m_Owner.m_Transform.forward);
        return Helper.CheckIfInFOV(transform, target, ownerFacing, m_AngleOfEffect / 2);
    }

    public override void InterruptSkill(bool a_ForceOverride)
    {
        // If it is a player
        if ((m_Owner is PlayerCombatant))
        {
            PlayerCombatant playPC = (PlayerCombatant)m_Owner;
            // Player owners have pending mouse orders cancelled before the base interrupt runs.
            playPC.CancelMouseInputOrders();
        }
        base.InterruptSkill(a_ForceOverride);
    }

    public void CheckSoundDelay()
    {
        // If the owner is a player delay the sound based off type of weapon
        if (m_Owner is PlayerCombatant)
        {
            adv_Weapon refWeapon = m_Owner.m_Weapon;

            float swingDuration = refWeapon.SwingDuration;
            // Divides by AttackSpeed here, unlike CalcDamage, which uses MeleeAttackSpeed.
            swingDuration /= m_Owner.AttackSpeed;
            float soundConstantDelay;
            if (refWeapon.m_WeaponType == WeaponClass.SWORD)
            {
                soundConstantDelay = ConstantsHolder.instance.GetByTag("SWORD_SOUND_DELAY").m_Float;
            }
            else if (refWeapon.m_WeaponType == WeaponClass.DAGGER || refWeapon.m_WeaponType == WeaponClass.SPEAR)
            {
                soundConstantDelay = ConstantsHolder.instance.GetByTag("DAGGER_SOUND_DELAY").m_Float;
            }
            else
            {
                soundConstantDelay = ConstantsHolder.instance.GetByTag("NORMAL_SWING_SOUND_DELAY").m_Float;
            }
            // The weapon constant is a fraction of the swing: 0.4 × 0.8 swing = 0.32 delay.
            soundConstantDelay *= swingDuration;

            // Full swing duration where the sound should play
            m_SkillPhases[0].m_SoundDelay = soundConstantDelay;
        }
        else if (m_Owner.m_SubSpeciesName == "Devin")
        {
            // If it is Devin (the enemy)
            float devinDelay = ConstantsHolder.instance.GetByTag("SWORD_SOUND_DELAY").m_Float;
            // For this sub-species the sword constant scales the phase 0 duration, as no weapon is
            // read.
            devinDelay *= m_SkillPhases[0].m_Duration;

            m_SkillPhases[0].m_SoundDelay = devinDelay;
        }
    }

    public void SetWeaponAnimation()
    {
        if (m_Owner is PlayerCombatant)
        {
            adv_Weapon refWeapon = m_Owner.m_Weapon;
            if (refWeapon.m_WeaponType == WeaponClass.DAGGER)
            {
                m_SkillPhases[(int)SkillPhaseName.Spoolup].m_AnimationToPlay = "Stab";
            }
            else if (refWeapon.m_WeaponType == WeaponClass.SWORD)
            {
                // Random.Range with integers excludes the maximum, so swords pick 1 or 2, axes and
                // spears 1 to 3, and other weapons always "attack1".
                m_SkillPhases[(int)SkillPhaseName.Spoolup].m_AnimationToPlay = "SwordAttack" + UnityEngine.Random.Range(1, 3);
            }
            else if (refWeapon.m_WeaponType == WeaponClass.AXE)
            {
                m_SkillPhases[(int)SkillPhaseName.Spoolup].m_AnimationToPlay = "AxeAttack" + UnityEngine.Random.Range(1, 4);
            }
            else if (refWeapon.m_WeaponType == WeaponClass.SPEAR || refWeapon.m_WeaponType == WeaponClass.STAFF)
            {
                m_SkillPhases[(int)SkillPhaseName.Spoolup].m_AnimationToPlay = "SpearAttack" + UnityEngine.Random.Range(1, 4);
            }
            else
            {
                m_SkillPhases[(int)SkillPhaseName.Spoolup].m_AnimationToPlay = "attack" + UnityEngine.Random.Range(1, 2);
            }
        }
    }

    public void SwitchToMelee()
    {
        // If the owner is a player switch to melee
        if (m_Owner is PlayerCombatant)
        {
            ((PlayerCombatant)m_Owner).SwitchToMelee();
        }
    }
}
