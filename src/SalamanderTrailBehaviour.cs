/*
 * Reuses ElephantDunkBehaviour unchanged, only naming the behaviour after base initialisation.
 */
using UnityEngine;
using SampleClassLibrary;

public class SalamanderTrailBehaviour : ElephantDunkBehaviour
{
    public override void Initialise(AIManager a_AIManager)
    {
        base.Initialise(a_AIManager);
        m_BehaviourName = "Salamander Trail";
    }
}
