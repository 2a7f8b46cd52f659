/*
 * Weapon skill built on Skill_2. It rolls damage from the owner's damage stats, adds the summed
 * modifier and scales by the multiplier. It gives each combatant one hostile attack instance and
 * lets only forced interrupts reach the base class.
 */
using System;
using UnityEngine;

public class WeaponSkill_2 : Skill_2
{
    //buff/debuff stuff
    public float m_MultModifier = 1.0f;     //for buffs/debuffs on weapon skills
    protected float m_Modifier = 0;          //for on-equipment/item modifiers
    public int m_SumModifier = 0;           //cummulative sum of modifiers (from buffs and items)
    protected WeaponTriggerDetect m_WeaponDetector;
    protected float m_TimeRemaining;
    
    public const string m_WeaponDamageTag = "weaponDamage";
 
    protected new void Start()
    {
    }

   

	public override void Update()
	{

        base.Update();
	}

    protected virtual float CalcDamage()
    {
        // With a damage add of 10 and a range of 2, the roll falls between 8 and 12.
        float flDamage = UnityEngine.Random.Range(m_Owner.m_DamageAdd - m_Owner.m_DamageRange, m_Owner.m_DamageAdd + m_Owner.m_DamageRange);

        flDamage += (float)m_SumModifier;

        // For example, 13.2 times 1.5 is 19.8, which rounds up to 20.
        flDamage = Mathf.CeilToInt(flDamage * m_MultModifier);
        return flDamage;
    }
 
    protected override void PopulateAttackInstances(Combatant a_Combatant)
    {
        // Unity's equality check treats a destroyed component as null.
        if (this == null)
        {
            return;
        }

        transform.localPosition = Vector3.zero;

        AttackInstance ai = new AttackInstance();
        ai.m_Owner = a_Combatant;
        ai.m_Allegiance = a_Combatant.m_Allegiance;
        ai.m_AllowFriendlyFire = false;
        ai.m_IsNegative = true;
        m_AttackInstances = new AttackInstance[] { ai };

    }

    public override void InterruptSkill(bool a_ForceOverride)
    {
        // A non-forced interrupt is ignored, so the skill keeps running.
        if (a_ForceOverride)
        {
            base.InterruptSkill(a_ForceOverride);
        }
    }

    public void PlayerFaceTarget()
    {
        if (m_Owner is PlayerCombatant)
        { 
            (m_Owner as PlayerCombatant).TurnToFaceCurrTarget();
        }
    }
}
