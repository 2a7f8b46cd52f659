using UnityEngine;
using SampleClassLibrary;

/// <summary>
/// Behaviour for Salamander breath skill.
/// </summary>
public class SalamanderBreath2Behaviour : ElephantDunkBehaviour
{
    /// <summary>
    /// Same skill behaviour as the parent; only the name differs.
    /// </summary>
    public override void Initialise(AIManager a_AIManager)
    {
        base.Initialise(a_AIManager);
        m_BehaviourName = "Salamander Breath 2";
    }
}
