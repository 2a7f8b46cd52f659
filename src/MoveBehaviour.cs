using JsonFx.Json;
using SimpleAI;
using System.Collections.Generic;
using UnityEngine;

// Behaviour that moves the character from a start position towards an end position.
public class MoveBehaviour : BaseBehaviour
{
    public bool m_IsMoving;

    public Vector3 m_StartPos;
    public Vector3 m_EndPos;

    public float m_ReplanInterval = 1.0f;

    protected NavigationAgentComponent m_NavigationAgent; // The navigation agent on this AI enemy.
    protected SimpleAI.Navigation.PathGrid m_PathGrid;
    protected SteeringAgentComponent m_SteeringAgent;
    /// <summary>
    /// Set true in Start, so the first UpdateAI issues the move request; a request issued sets it
    /// false.
    /// </summary>
    protected bool m_NavRequestCompleted = false;

    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        m_NavRequestCompleted = true;

        // The component we want should be right on this GameObject.
        // Always set the script references you need in Awake or Start, rather than OnEnable.
        m_NavigationAgent = GetComponent<NavigationAgentComponent>();
        m_SteeringAgent = GetComponent<SteeringAgentComponent>();

        // If, for some reason, the terrain property on the NavigationAgentComponent isn't set, we should log the error.
        if (m_NavigationAgent.PathTerrain == null || !(m_NavigationAgent.PathTerrain is SimpleAI.Navigation.PathGrid))
        {
            Debug.LogError("UnitAgent was built to work with a PathGrid terrain; can't use it on other terrain types.");
        }
        else
        {
            m_PathGrid = m_NavigationAgent.PathTerrain as SimpleAI.Navigation.PathGrid;
        }
    }

    /// <summary>
    /// Initialises the behaviours targets.
    /// </summary>
    /// <param name="a_AIManager">The AI manager that this behaviour is attached to.</param>
    public override void Initialise(AIManager a_AIManager)
    {
        // Initialise Behaviour vars
        base.Initialise(a_AIManager);
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Set target and set behaviours Then Update manager on behaviours state, should be a seperate class.
    /// </summary>
    public override void UpdateAI()
    {
        // A zero start position is treated as unset, and in that case UpdateAI does nothing.
        // Because of this, the world origin cannot be used as a start point.
        if (m_StartPos != Vector3.zero)
        {
            if (m_NavRequestCompleted)
            {
                // The character is teleported to the start before the path request, so the path is
                // planned from m_StartPos.
                transform.position = m_StartPos;

                // Continue to move to GameObject, or start a move action
                if (m_NavigationAgent.MoveToPosition(m_EndPos, m_ReplanInterval))
                {
                    m_NavRequestCompleted = false;
                }
            }
        }
    }

    /// <summary>
    /// Chance for use of behaviour.
    /// </summary>
    /// <param name="a_Combatant">The players encapsulation of some typical MOBA characteristics, like health and attacking.</param>
    /// <param name="a_AIDetection">The AI detection script for this AI GameObject.</param>
    /// <returns>Chance value as a float with 1.0f being guaranteed.</returns>
    public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
    {
        // This behaviour is never picked by chance. It has to be driven by calling UpdateAI
        // directly.
        return 0.0f;
    }

    /// <summary>
    /// Stop this behaviour and reset all its values.
    /// </summary>
    public override void StopAI()
    {
        m_IsEnabled = false;
    }

    /// <summary>
    /// Act when the target has been reached.
    /// </summary>
    private void TargetReached()
    {
        // Check if this behaviour is enabled
        if (m_IsEnabled == true)
        {
        }
    }

    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides, string[] a_SkillTags = null)
    {
    }

    public override string[] GetOverrideStrings()
    {
        return null;
    }

    public override void ReceiveSkills(string[] a_SkillTags)
    {
    }
}
