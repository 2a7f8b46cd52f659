/*
 * Pulls nearby enemies toward the owner and, in a separate coroutine, stages a pet charge through
 * the owner. UseSuck checks that the owner can attack, drops the owner to layer 0, gathers enemies
 * inside m_RadiusOfEffect and sends each one a clone of the single attack instance built by
 * PopulateAttackInstances. Non-player targets get a Rigidbody impulse, while player targets get a
 * cloned knockback stun. DelayedTigerCharge hides the pet, moves it to the far side of the owner,
 * runs a TigerAmbushChargeInstance for half a second, then re-enables the pet and sets the owner's
 * layer back to 12, undoing UseSuck's change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GetOverHereSkill_g : Skill_2
{
    public float m_RadiusOfEffect = 5.0f;
    public float m_BurstDamageFactor;
    /// <summary>
    /// Negative so that the owner-to-target direction multiplied by it points back toward the
    /// owner, which turns the impulse into a pull.
    /// </summary>
    public float m_PushAmount = -400.0f;
    public float m_StunDuration = 0.6f;

    public KnockbackStunCondition m_StunConditionTemplate;
    public GameObject m_ChargeTrailRendererPrefab;
    public float m_TigerChargeStartDistance = 4.0f;
    public float m_TigerChargeBaseDamage = 15;

    public GetOverHereSkill_g()
    {
    }

    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides)
    {
        this.m_BurstDamageFactor = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_BurstDamageFactor", this.m_BurstDamageFactor, false);
        this.m_RadiusOfEffect = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_RadiusOfEffect", this.m_RadiusOfEffect, false);
        this.m_PushAmount = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_PushAmount", this.m_PushAmount, false);
        this.m_StunDuration = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_StunDuration", this.m_StunDuration, false);
        base.ReceiveOverrideDictionary(a_Overrides);
    }

    public override void Initialise(Combatant a_Owner)
    {
        base.Initialise(a_Owner);
        // Level upgrades stack, so level 3 gets all three. With the default values a level 3 skill
        // has radius 7.5, push -600 and a stun of 1.2 seconds.
        if (this.m_SkillLevel >= 1)
        {
            this.m_RadiusOfEffect = this.m_RadiusOfEffect * 1.5f;
        }
        if (this.m_SkillLevel >= 2)
        {
            this.m_PushAmount = this.m_PushAmount * 1.5f;
        }
        if (this.m_SkillLevel >= 3)
        {
            this.m_StunDuration = this.m_StunDuration * 2.0f;
        }
    }

    public override void Update()
    {
        base.Update();
    }

    protected override void PopulateAttackInstances(Combatant a_Combatant)
    {
        AttackInstance _atk = new AttackInstance();
        _atk.m_Owner = a_Combatant;
        _atk.m_Allegiance = a_Combatant.m_Allegiance;
        _atk.m_PureDamage = a_Combatant.m_DamageAdd;
        _atk.m_FinalDamage = a_Combatant.m_DamageAdd;
        _atk.m_AllowFriendlyFire = false;
        _atk.m_IsNegative = true;
        // Burst damage is the combatant's m_DamageAdd scaled by m_BurstDamageFactor and
        // m_SkillDamageModifier and rounded up, then given the level bonus. For example
        // m_DamageAdd 10, factor 1.5 and modifier 1 give 15 before the bonus. The level is read
        // from m_Owner, not a_Combatant, so m_Owner must already be set.
        float _burstDamage = Mathf.CeilToInt(_atk.m_PureDamage * m_BurstDamageFactor * m_SkillDamageModifier);
        _burstDamage = PlayerBaseCombatData.CalculateBonusForLevel(this.m_Owner.GetLevel(), _burstDamage, 0.2f);
        _atk.m_PureDamage = _atk.m_FinalDamage = _burstDamage;

        this.m_AttackInstances = new AttackInstance[]
        {
            _atk
        };
    }

    protected void UseSuck()
    {
        // Does nothing unless the owner can attack and an attack instance exists, so in that case
        // neither the layer change nor the effect happens.
        if (this.m_Owner.CanAttack() && this.m_AttackInstances[0] != null)
        {
            //Start of code to ignore self for collisions
            this.m_Owner.gameObject.layer = 0;

            // Player owners skip this step; other owners have their AI disabled for 1.25 seconds.
            if (!(this.m_Owner is PlayerCombatant))
            {
                StartCoroutine(DelayedAIToggle());
            }

            //End of code to ignore self for collisions

            this.ShowParticleEffect();
            Vector3 _pos = this.m_Owner.m_Transform.position;
            Collider[] _cols = Physics.OverlapSphere(_pos, this.m_RadiusOfEffect);
            foreach (Collider _col in _cols)
            {
                Combatant _com = _col.GetComponent<Combatant>();
                // Only other combatants of a different allegiance that can take damage are hit.
                if (_com != null && _com != this.m_Owner && _com.m_Allegiance != this.m_Owner.m_Allegiance && _com.m_CanTakeDamage)
                {
                    AttackInstance _att = this.m_AttackInstances[0].Clone();
                    // Allegiance is set on each clone so the hit counts for the owner's side even
                    // if the template's allegiance was changed.
                    _att.m_Allegiance = this.m_Owner.m_Allegiance;
                    _att.m_Target = _com;

                    /// Randomize the damage
                    _att.m_PureDamage = _att.m_PureDamage + (_att.m_PureDamage) * UnityEngine.Random.Range(-m_DamageRandomFactor, m_DamageRandomFactor);

                    // 2x damage
                    if (this.m_Owner is PlayerCombatant && (this.m_Owner as PlayerCombatant).m_DoubleDamage)
                    {
                        // Doubling comes after the random spread and before rounding, so 18.4
                        // becomes 36.8 and then 37.
                        _att.m_PureDamage = _att.m_PureDamage*2.0f;
                    }
                    
                    // Both damage fields get the same rounded-up whole value, so 20.2 becomes 21.
                    _att.m_FinalDamage = _att.m_PureDamage = Mathf.CeilToInt(_att.m_PureDamage);

                    Debug.Log("-- Pull skill inflicting [" + _att.m_PureDamage.ToString() + "] damage");
                    // Unit direction from the owner to the target. Multiplied by the negative push
                    // amount, it points back at the owner.
                    Vector3 _vSuck = (_com.m_Transform.position - this.m_Owner.m_Transform.position).normalized;

                    // Making distance in percentage and push amount in percentage and calculating the push force amount
                    // Higher radius -> Lower push force | Lower radius -> Higher push force
                    float percentRadius = Vector3.Distance(this.m_Owner.transform.position, _com.transform.position);
                    // The ratio is distance over radius, so it grows with distance. A target 2.5
                    // away in a radius of 5 gets 0.5, and with a push of -400 finalPushVal is
                    // -200.
                    percentRadius = percentRadius / this.m_RadiusOfEffect;
                    float finalPushVal = (this.m_PushAmount * percentRadius);
                    // Non-player targets with a Rigidbody get the full m_PushAmount impulse
                    // whatever their distance. finalPushVal is used only for player targets,
                    // through the stun's knockback impulse.
                    if (!(_com is PlayerCombatant))
                    {
                        Rigidbody _theRB = _com.GetComponentInChildren<Rigidbody>();
                        if (_theRB != null)
                        {
                            _theRB.AddForce(_vSuck * this.m_PushAmount, ForceMode.Impulse);
                        }
                    }
                    else
                    {
                        this.AddStunCondition(_att, _vSuck * finalPushVal);
                    }
                    // The attack is sent after the force or stun is set up, so a player target
                    // receives the stun condition with this hit.
                    _com.GetAttacked(_att, false);
                }
            }
        }
    }

    //undo code to ignore self for collisions
    protected IEnumerator DelayedAIToggle()
    {
        // Uses GetComponent, so the owner must carry an AIManager or the call throws before the
        // wait.
        this.m_Owner.GetComponent<AIManager>().DisableAI();

        yield return new WaitForSeconds(1.25f);

        this.m_Owner.GetComponent<AIManager>().EnableAI();
    }
    protected IEnumerator DelayedTigerCharge()
    {
        // The pet is hidden and its collider disabled for the whole charge; both are restored near
        // the end.
        SeriouslyDisablePet();
        m_PetGameObject.GetComponent<Collider>().enabled = false;

        yield return new WaitForSeconds(0.3f); //Let the pet disappear for a sec 

        ShowPetQuickTeleportEffect(m_PetTransform, false);

        yield return new WaitForSeconds(0.05f); //A miniscule delay to precess the move of the pet

        // Atan2 of the owner-minus-pet x and z, turned back through Sin and Cos, gives the unit
        // direction from pet to owner on the ground plane. With the pet at (0,0,0) and the owner
        // at (0,0,3), the angle is 0 and the offset is (0,0,1), so the pet moves to (0,0,7) on the
        // owner's far side.
        float angleToPet = Mathf.Atan2(m_Owner.m_Transform.position.x - m_PetTransform.position.x, m_Owner.m_Transform.position.z - m_PetTransform.position.z);
        Vector3 petOffset = new Vector3(Mathf.Sin(angleToPet), 0, Mathf.Cos(angleToPet)); 

        m_PetTransform.position = m_Owner.m_Transform.position + petOffset * m_TigerChargeStartDistance;
        m_PetTransform.LookAt(m_Owner.m_Transform.position);

        ShowPetQuickTeleportEffect(m_PetTransform, false);

        yield return new WaitForSeconds(0.2f);

        m_PetManager.PetPlayAnimation("attack", 0);

        GameObject _petChargeParticles = ShowChargeEffectOnPet();
        m_PetTransform.LookAt(m_Owner.m_Transform.position);

        TigerAmbushChargeInstance _tchi = m_PetGameObject.AddComponent<TigerAmbushChargeInstance>();
        // The modifier, doubled when a player owner has double damage, is handed to the charge
        // instance rather than applied to m_TigerChargeBaseDamage here.
        float fDmgModifier = m_SkillDamageModifier;
        // 2x damge then double it 
        if (this.m_Owner is PlayerCombatant && (this.m_Owner as PlayerCombatant).m_DoubleDamage)
        {
            fDmgModifier *= 2.0f;
        }
        if(_tchi != null)
            _tchi.Initialise(fDmgModifier, m_DamageRandomFactor);

        // The trail is parented to the pet and raised slightly so it moves with the charge.
        Transform _tchifx = Instantiate(m_ChargeTrailRendererPrefab,m_PetTransform.position,Quaternion.identity).transform;
        _tchifx.parent = m_PetTransform;
        _tchifx.localPosition = new Vector3(0, 0.25f, 0);

        _tchi.m_BaseDamage = m_TigerChargeBaseDamage; 
        _tchi.m_Owner = m_Owner;


        // The charge instance stays on the pet for half a second before it is destroyed.
        yield return new WaitForSeconds(0.5f);

        //Make the effect detatch itself
        _tchifx.parent = m_Owner.m_Transform.root;
        // Detaching the trail to the owner's root and setting autodestruct lets it finish on its
        // own once the pet no longer carries it.
        _tchifx.GetComponent<TrailRenderer>().autodestruct = true; 
        Destroy(_tchi);

        // This is skipped when ShowChargeEffectOnPet has not returned an object. It returns null when no
        // effect manager or clone exists.
        if (_petChargeParticles != null)
        {
            _petChargeParticles.transform.parent = m_Owner.m_Transform.root;
            _petChargeParticles.SetActive(false);
        }

        m_PetGameObject.GetComponent<Collider>().enabled = true;
        SeriouslyEnablePet();
        
        PetSkillTriggered(true);
        //Re-enable the layer collisions
        this.m_Owner.gameObject.layer = 12;
    }

    /// <summary>
    /// The template is cloned on each call so every target gets its own knockback impulse and
    /// length without changing the shared template. Any conditions already on atk are replaced by
    /// this single stun.
    /// </summary>
    private void AddStunCondition(AttackInstance atk, Vector3 a_vPullImpulse)
    {
        KnockbackStunCondition _stun = this.m_StunConditionTemplate.Clone();
        _stun.m_ConditionLength = this.m_StunDuration;
        _stun.m_Actions = new ConditionAction[1];
        _stun.m_KnockBackImpulse = a_vPullImpulse;
        StatusChangeAction _slowAction = new StatusChangeAction(StatusChangeTypes.STUN, this.m_StunDuration);

        _stun.m_Actions[0] = _slowAction;
        atk.m_Conditions = new Condition[1];
        atk.m_Conditions[0] = _stun;
    }
    /// <summary>
    /// The effect is parented to the owner, so it follows them until it destroys itself.
    /// </summary>
    public void ShowParticleEffect()
    {
        scrParticleEffectManager _peffect = ScriptReferenceConnector.GetGetOverHereEffect();
        if(_peffect != null){
            scrParticleEffect _pclone = _peffect.GetClonedEffect();
            if(_pclone != null)
            {
                _pclone.gameObject.SetActive(true);
                _pclone.target = m_Owner.m_Transform;
                _pclone.TriggerEffect(m_Owner.m_GameObject);
                _pclone.transform.parent = m_Owner.m_Transform;
                _pclone.destroyAfterSomeTime = true;
            }
        }
    }
    /// <summary>
    /// Returns the activated effect object so DelayedTigerCharge can detach and hide it later, or
    /// null when no manager or clone is available.
    /// </summary>
    public GameObject ShowChargeEffectOnPet()
    {
        scrParticleEffectManager _peffect = ScriptReferenceConnector.GetChargeEffect();
        GameObject _returnGameObject = null;
        if(_peffect != null){
            scrParticleEffect _pclone = _peffect.GetClonedEffect();
            if(_pclone != null)
            {
                _pclone.gameObject.SetActive(true);
                _pclone.target = m_PetTransform;
                _pclone.TriggerEffect(m_PetGameObject);
                _pclone.transform.parent = m_PetTransform;
                _pclone.destroyAfterSomeTime = true;
                _returnGameObject = _pclone.gameObject;
            }
        }
        return _returnGameObject;
    }

}
