/*
 * Heals the owner by a share of their maximum health. Higher skill levels add a delayed second
 * heal, clear negative conditions and heal nearby allies. PopulateAttackInstances normalises
 * m_HealPercentage, fixes the heal amount into m_HealCondition and builds the single attack
 * instance. StartSkill points m_Target at the owner, and StartHeal then applies that instance to
 * m_Target and runs whichever extras Initialise unlocked. The three condition fields are shared
 * objects whose action arrays are rebuilt each time they are used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HealSkill_2 : Skill_2
{
    public OnTickCondition m_HealCondition;
    public OnTickCondition m_AllyHealCondition;
    public OnTickCondition m_HealOverTimeCondition;

    protected Combatant m_Target;
    private bool m_canApplyHealOverTime;
    private bool m_canRemoveBadEffects;
    private bool m_canPerformFriendlyHealBurst;

    public float m_HealPercentage = 0.15f;
    public GameObject m_HealWavePrefab;
    public float m_HealWaveRadius = 3f;
    public float m_HealWaveHealPercentage = 0.1f;
    public GameObject m_HealOverTimePrefab;
    public float m_HealOverTimePercentage = 0.01f;

    public HealSkill_2()
    {
    }

    public override void Initialise(Combatant a_Owner)
    {
        base.Initialise(a_Owner);     
        // Unlocks stack by level: level 1 adds the delayed heal, level 2 also removes negative
        // conditions, and level 3 also heals allies.
        this.m_canApplyHealOverTime = (this.m_SkillLevel >= 1);
        this.m_canRemoveBadEffects = (this.m_SkillLevel >= 2);
        this.m_canPerformFriendlyHealBurst = (this.m_SkillLevel >= 3);
    }

    public override void StartSkill(SkillInput a_SkillInput)
    {
        base.StartSkill(a_SkillInput);
        // The heal always targets the owner, whatever the skill input holds.
        this.m_Target = this.m_Owner;
    }

    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides)
    {
        this.m_HealWaveRadius = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_HealWaveRadius", this.m_HealWaveRadius, false);
        this.m_HealWaveHealPercentage = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_HealWaveHealPercentage", this.m_HealWaveHealPercentage, false);
        this.m_HealOverTimePercentage = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_HealOverTimePercentage", this.m_HealOverTimePercentage, false);
        base.ReceiveOverrideDictionary(a_Overrides);
    }

    protected override void PopulateAttackInstances(Combatant a_Combatant)
    {
        //Primary heal instance
        AttackInstance _atk = new AttackInstance();
        _atk.m_Owner = a_Combatant;
        _atk.m_Allegiance = a_Combatant.m_Allegiance;
        _atk.m_PureDamage = 0f;
        _atk.m_FinalDamage = 0f;
        _atk.m_AllowFriendlyFire = false;
        _atk.m_IsNegative = false;

        // Values above 1 are read as percents and divided by 100 until they are at most 1. So 15
        // becomes 0.15, while 150 becomes 1.5 and then 0.015.
        while (this.m_HealPercentage > 1f)
        {
            this.m_HealPercentage = this.m_HealPercentage / 100f;
        }
        // After clamping to the range 0.1 to 0.5, the level bonus is applied and written back into
        // the field. The 0.015 from above would first be raised to 0.1.
        this.m_HealPercentage = PlayerBaseCombatData.CalculateBonusForLevel(this.m_Owner.GetLevel(), Mathf.Clamp(this.m_HealPercentage, 0.1f, 0.5f), 0.2f);
        //Now just the condition for the heal instance
        this.m_HealCondition.m_Actions = new ConditionAction[1];
        // The heal amount is fixed here from the owner's MaxHealth at this moment. Later MaxHealth
        // changes do not alter it until the instances are built again.
        StatChangeAction _healAction = new StatChangeAction("HEALTH", false, this.m_HealPercentage * this.m_Owner.MaxHealth);
        this.m_HealCondition.m_Actions[0] = _healAction;
        _atk.m_Conditions = new Condition[1];
        _atk.m_Conditions[0] = this.m_HealCondition;
        this.m_AttackInstances = new AttackInstance[]
        {
            _atk
        };
    }

    public void StartHeal()
    {
        this.m_Owner.ShowHealParticleEffect();
        // Everything after the particle effect needs the attack instance built by
        // PopulateAttackInstances.
        if (this.m_AttackInstances[0] != null)
        {
            this.m_AttackInstances[0].m_Allegiance = this.m_Owner.m_Allegiance; // Reset allegiance incase it was changed 
            this.m_Target.GetAttacked(this.m_AttackInstances[0], false);
            if (this.m_canApplyHealOverTime)
            {
                base.StartCoroutine(DelayedHealOvertime());
            }
            if (this.m_canRemoveBadEffects)
            {
                this.m_Target.RemoveAllNegativeConditions();
            }
            if (this.m_canPerformFriendlyHealBurst)
            {
                //Heal wave prefab
                GameObject _hwa = UnityEngine.Object.Instantiate<GameObject>(this.m_HealWavePrefab, this.m_Owner.m_Transform.position, Quaternion.identity);
                // The heal wave visual is spawned at the owner and is only triggered when it
                // carries a scrParticleEffect.
                scrParticleEffect _hwpe = _hwa.GetComponent<scrParticleEffect>();
                if (_hwpe != null)
                {
                    _hwpe.gameObject.SetActive(true);
                    _hwpe.TriggerEffect(this.m_Owner.m_GameObject);
                    _hwpe.destroyAfterSomeTime = true;
                }
                Vector3 _pos = this.m_Owner.m_Transform.position;
                Collider[] _cols = Physics.OverlapSphere(_pos, this.m_HealWaveRadius);
                foreach (Collider _col in _cols)
                {
                    Combatant _com = _col.GetComponent<Combatant>();
					// Only other combatants of the owner's allegiance are healed, and towers are
					// skipped just below.
					if(_com != null && _com != this.m_Owner && _com.m_Allegiance == this.m_Owner.m_Allegiance)
					{
                        if (_com is TowerCombatant)
                            continue;

						AttackInstance _am = this.m_AttackInstances[0].Clone();
                        _am.m_Target = _com;
                        // The same m_AllyHealCondition is reused for every ally, with its action
                        // rebuilt from that ally's MaxHealth before each hit: 0.1 of 300 gives 30.
                        // This amount gets no level bonus.
                        this.m_AllyHealCondition.m_Actions = new ConditionAction[1];
                        StatChangeAction _healAction = new StatChangeAction("HEALTH", false, this.m_HealWaveHealPercentage * _com.MaxHealth);
                        this.m_AllyHealCondition.m_Actions[0] = _healAction;
                        _am.m_Conditions = new Condition[1];
                        _am.m_Conditions[0] = this.m_AllyHealCondition;
                        _com.GetAttacked(_am, false);

                        // Each healed ally gets its own heal effect. It is reparented to a
                        // PlayerMovementInterpolator when one is found under the ally, instead of
                        // staying on the combatant's transform.
                        scrParticleEffect _pclone = ScriptReferenceConnector.GetHealEffect().GetClonedEffect();
                        if(_pclone != null)
                        {
                            _pclone.gameObject.SetActive(true);
                            _pclone.target = _com.m_Transform;
                            _pclone.TriggerEffect(_com.m_GameObject);
                            _pclone.transform.parent = _com.m_Transform;

                            PlayerMovementInterpolator playerInterpolator = Helper.GetComponentInHierarchyDown<PlayerMovementInterpolator>(_com.m_GameObject);
                            if (playerInterpolator != null)
                            {
                                _pclone.transform.parent = playerInterpolator.transform;
                            }

                            _pclone.destroyAfterSomeTime = true;
						}
					}
                }
            }
        }
    }

    protected IEnumerator DelayedHealOvertime()
    {
        yield return new WaitForSeconds(0.5f);
        // Cloning the primary instance keeps its owner and allegiance. Its conditions are then
        // swapped, so the main heal is not applied a second time.
        AttackInstance hotAtk = this.m_AttackInstances[0].Clone();
        this.m_HealOverTimeCondition.m_Actions = new ConditionAction[1];
        // The amount is read from m_Target's MaxHealth when the half-second wait ends; with 0.01
        // and a MaxHealth of 500 it is 5.
        StatChangeAction hotAction = new StatChangeAction("HEALTH", false, this.m_HealOverTimePercentage * m_Target.MaxHealth);
        this.m_HealOverTimeCondition.m_Actions[0] = hotAction;
        hotAtk.m_Conditions = new Condition[1];
        hotAtk.m_Conditions[0] = this.m_HealOverTimeCondition;
        m_Target.GetAttacked(hotAtk, false);
        // The effect is parented to the owner so it stays with them.
        GameObject hotGO = UnityEngine.Object.Instantiate<GameObject>(this.m_HealOverTimePrefab, this.m_Owner.m_Transform.position, Quaternion.identity);
            scrParticleEffect hotpe = hotGO.GetComponent<scrParticleEffect>();
            if (hotpe != null)
            {
                hotpe.gameObject.SetActive(true);
                hotpe.TriggerEffect(this.m_Owner.m_GameObject);
                hotpe.transform.parent = this.m_Owner.m_Transform;
                hotpe.destroyAfterSomeTime = true;
            }
    }

}
