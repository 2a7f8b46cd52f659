/*
 * Base input component that caches the sibling UnitController and Combatant in Awake and exposes
 * them. It also holds a suspend flag that the action methods check first. SuspendInput and
 * ReleaseInput only set and clear that flag and do not nest, so one release undoes any number of
 * suspends.
 */
using UnityEngine;

public class InputController : MonoBehaviour
{   
    protected Combatant m_Combatant;
    protected UnitController m_Controller;

    protected bool m_InputSuspended;

    protected void Awake()
    {
        // GetComponent returns null when the sibling is missing, so both getters can return null.
        this.m_Controller = base.GetComponent<UnitController>();
        this.m_Combatant = base.GetComponent<Combatant>();
    }

    public Combatant GetCombatant()
    {
        return this.m_Combatant;
    }
    
    public UnitController GetUnitController()
    {
        return this.m_Controller;
    }
    
    public void SuspendInput()
    {        
        this.m_InputSuspended = true;
    }

    public void ReleaseInput()
    {
        this.m_InputSuspended = false;
    }   

    public void UseSkill(string a_SkillTag)
    {
        if (this.m_InputSuspended)
        {
            return;
        }
    }
}
