/*
 * Wraps single commands for a PlayerCombatant as objects: CallAction carries out the command,
 * CanBeInterrupted reports whether it may be cut short, and InterruptAction stops it. The base
 * class does nothing and is always interruptible; subclasses move the player's nav agent, start a
 * tagged skill, or run the basic attack, delegating interruption to the skill involved.
 */
using UnityEngine;

public class PlayerAction
{
    /// <summary>
    /// The player each action acts on, set once in the constructor.
    /// </summary>
    protected PlayerCombatant m_Target;

    protected PlayerAction(PlayerCombatant a_Target)
    {
        m_Target = a_Target;
    }

    public virtual void CallAction()
    {
    }
    public virtual bool CanBeInterrupted()
    {
        return true;
    }

    public virtual void InterruptAction()
    {
    }
}

public class P_MoveAction : PlayerAction
{
    public Vector3 m_MoveTo;

    public float m_TimeSig;

    public P_MoveAction(Vector3 a_PosToMoveTo, PlayerCombatant a_Target)
        : base(a_Target)
    {
        m_MoveTo = a_PosToMoveTo;
        // Records the time keeper's current time when the move is created.
        m_TimeSig = scrTimeKeeper.Instance.f_time;
    }

    public override void CallAction()
    {
        // Starts the nav agent towards the point and stores it as the player's current target
        // position.
        m_Target.m_NavAgent.MoveToPosition(m_MoveTo, 0.1f);
        m_Target.m_CurrTargetPos = m_MoveTo;
    }

    public override bool CanBeInterrupted()
    {
        return true;
    }
}

public class P_UseSkillAction : PlayerAction
{ 
    public string m_SkillTag = "";
    public SkillInput m_SkillInput;

    public P_UseSkillAction(string a_SkillTag, SkillInput a_SkillInput, PlayerCombatant a_Target)
        : base(a_Target)
    {
        m_SkillTag = a_SkillTag;
        m_SkillInput = a_SkillInput;
    }

    /// <summary>
    /// Two skill actions match when tag, targeted combatant reference and targeted position all
    /// agree; Unity's Vector3 comparison treats positions within a tiny tolerance as equal.
    /// </summary>
    public bool IsEqualTo(P_UseSkillAction a_Other)
    {
        if (m_SkillTag != a_Other.m_SkillTag)
        {
            return false;
        }
        if (m_SkillInput.m_TargetedCombatant != a_Other.m_SkillInput.m_TargetedCombatant)
        {
            return false;
        }
        if (m_SkillInput.m_TargetedPostion != a_Other.m_SkillInput.m_TargetedPostion)
        {
            return false;
        }

        return true;
    }

    public override void CallAction()
    {
        m_Target.GetSkill(m_SkillTag).StartSkill(m_SkillInput);
    }

    public override bool CanBeInterrupted()
    {
        // Interruption is decided by the skill itself, looked up by tag at call time.
        return m_Target.GetSkill(m_SkillTag).CanBeInterrupted();
    }

    public override void InterruptAction()
    {
        m_Target.GetSkill(m_SkillTag).InterruptSkill();
    }
}

public class P_UseBasicAttack : PlayerAction
{
    public P_UseBasicAttack(PlayerCombatant a_Target) : base(a_Target) { }

    public override void CallAction()
    {
        m_Target.ProcessBasicAttack();
    }

    public override bool CanBeInterrupted()
    {
        // Uses the skill of whichever weapon skill index is current when asked, which may differ
        // from the one active when the attack started.
        return m_Target.GetSkill(m_Target.m_WeaponSkills[m_Target.m_CurrentWeaponSkillUsed].m_SkillTag).CanBeInterrupted();
    }

    public override void InterruptAction()
    {
        m_Target.GetSkill(m_Target.m_WeaponSkills[m_Target.m_CurrentWeaponSkillUsed].m_SkillTag).InterruptSkill();
    }
}
