/*
 * Walks an AI unit along an ordered list of waypoints while no enemy or attacker is present.
 * UpdateAI switches it on, cancels navigation and selects the waypoint at the current index, first
 * adopting a path from the room's spawn points if no list is set. While enabled, Update keeps the
 * unit upright and, once the last request is completed, aims at a random spot near the current
 * waypoint and sends the navigation agent there. Arrival advances the index, failure lets Update
 * retry, and when no waypoint is set Update picks the nearest one.
 */
using System.Xml.Schema;
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class WayPointWanderBehaviour : BaseBehaviour
{
	public Transform[]				m_WayPoints;
	public Transform				m_CurrentWaypoint;
	public int						m_CurrentWaypointNum;
	public float					m_ReplanInterval			= 1;
	public float					m_RotationSpeed				= 3;

	protected Vector3				m_StartingPoint;

	protected Transform				m_Transform;
	
	private	bool					m_IsHijacked				= false;
	
	public const float WayPointMaxRadius					 	= 1.5f;

	private int m_GroundLayer 									= -1;
	
	public float m_WalkAnimSpeedModifier						= 1;
	public float m_RunAnimSpeedModifier     					= 1;

	public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides, string[] a_SkillTags = null)
	{
	}

	public override void ReceiveSkills(string[] a_SkillTags)
	{
	}
    
	public override string[] GetOverrideStrings()
	{
		return new string[]
		{
			"m_WanderRadius",
			"m_WanderSpeed",
			"m_RotationSpeed",
			"m_IdleTimeMin",
			"m_IdleTimeMax",
			"m_ReplanInterval",
			"m_MaxTimeToDestination"
		};
	}
	
	public override void Initialise(AIManager a_AIManager)
	{
		m_BehaviourName     = "WayPointWander";

		base.Initialise(a_AIManager);
		
		// Cancel previous delegates
		m_AIManager.m_NavigationAgent.OnNavigationRequestSucceeded -= TargetReached;
		m_AIManager.m_NavigationAgent.OnNavigationRequestFailed -= MoveToRandomInRange;
		m_AIManager.m_Combatant.MoveSpeedChanged -= UpdateMovementSpeed;
		
		// Initialise delegates
		m_AIManager.m_NavigationAgent.OnNavigationRequestSucceeded += TargetReached;
		m_AIManager.m_NavigationAgent.OnNavigationRequestFailed += MoveToRandomInRange;
		m_AIManager.m_Combatant.MoveSpeedChanged += UpdateMovementSpeed;

		m_Transform = this.transform;
		
		// Reset only rewinds the index; m_CurrentWaypoint is set later by UpdateAI.
		Reset();
	}
	
	
	
	public override void Reset()
	{
		m_CurrentWaypointNum = 0;
	}
	
	// Update is called once per frame
	void Update()
	{
	    if (m_IsEnabled)
		{
		    StandUpright();

		    if (m_CurrentWaypoint != null)
			{
			    // Find a neighbour to go to.
			    if(m_AIManager.m_NavRequestCompleted)
				{
				    // Start iterating to new point.
				    Vector3 wayPointDestination = GetWayPointDestination();
				
				    // The turn uses the randomised destination, and the slerp covers
				    // m_RotationSpeed * deltaTime of the remaining angle, e.g. 3 * 0.02 = 0.06 per
				    // frame.
				    Vector3 relativePosition = wayPointDestination - m_Transform.position;
				    Quaternion newRotation = Quaternion.LookRotation(relativePosition);
				
				    // Rotate towards the target.
				    m_Transform.rotation = Quaternion.Slerp(m_Transform.rotation, newRotation,
				                                            m_RotationSpeed * scrTimeKeeper.Instance.f_deltaTime);
					
				    // Only an accepted request marks navigation pending; if MoveToPosition returns
				    // false the flag stays set and the next frame tries again with a new random
				    // spot.
				    if(m_AIManager.m_NavigationAgent.MoveToPosition(wayPointDestination, m_ReplanInterval))
					{
						m_AIManager.m_NavRequestCompleted = false;
					}
				}
			}
		    else if (m_AIManager.m_Detection.CurrentEnemy == null)
		    {
			    // Reached when the list ran out or no waypoint was set; while an enemy is in sight
			    // this branch is skipped.
			    FindClosestWayPoint();
			    Debug.LogWarning("[AI_Pathing]: Enemy was unable to locate path, reassessing pathing options.");
		    }
		}
	}

	void FindClosestWayPoint()
	{
	    // Keeps the waypoint with the smallest squared distance and moves the index to it. An empty
	    // or null array leaves m_CurrentWaypoint null.
	    float LongestDistance = float.MaxValue;
	    Transform ClosestWayPoint = null;

	    if (m_WayPoints != null)
	    {
	        foreach (Transform way in m_WayPoints)
	        {
	            float Distance = (way.position - m_Transform.position).sqrMagnitude;
	            if (Distance < LongestDistance)
	            {
	                ClosestWayPoint = way;
	                LongestDistance = Distance;
	            }
            }

	        if (ClosestWayPoint != null)
	        {
	            m_CurrentWaypointNum = Array.IndexOf(m_WayPoints, ClosestWayPoint);
	        }
	    }

	    m_CurrentWaypoint = ClosestWayPoint;
    }

    Vector3 GetWayPointDestination()
    {
        // The offset is drawn in a sphere of radius WayPointMaxRadius and the height reset to the
        // waypoint's, so the spot lies up to 1.5 units away horizontally.
        Vector3 wayPointDestination = m_CurrentWaypoint.position;
        wayPointDestination += UnityEngine.Random.insideUnitSphere * WayPointMaxRadius;
        wayPointDestination.y = m_CurrentWaypoint.position.y;
	    return wayPointDestination;
    }

	Transform GetCurrentWayPoint()
    {
        // With no list yet, the nearest path from the room manager is adopted, which also sets the
        // index.
        if (m_WayPoints == null)
        {
            SuperWayPointDeterminingHackToRuleThemAll();
        }

	    if (m_CurrentWaypointNum < m_WayPoints.Length)
	    {
	        return m_WayPoints[m_CurrentWaypointNum];
	    }

	    return null;
    }

    Transform GetNextWayPoint()
    {
        if (m_WayPoints == null)
        {
            SuperWayPointDeterminingHackToRuleThemAll();
        }

        // The index moves only when a later waypoint exists: with 3 waypoints, index 1 returns
        // element 2 and becomes 2, while index 2 returns null and stays 2.
        if (m_CurrentWaypointNum < m_WayPoints.Length - 1)
	    {
	        return m_WayPoints[++m_CurrentWaypointNum];
	    }

	    return null;
    }

	void StandUpright()
	{
	    // Keeps only the yaw, removing any pitch or roll, such as from looking at a destination at
	    // another height.
	    m_Transform.eulerAngles = new Vector3(0, m_Transform.eulerAngles.y, 0);
	}

	public override void UpdateAI()
	{
		// Activation sets the completed flag and cancels the agent's request so Update issues a
		// fresh destination on the next frame.
		m_AIManager.m_SteeringAgent.m_maxSpeed = m_AIManager.GetMovementSpeed();		
		m_IsEnabled = true;
		m_AIManager.m_NavRequestCompleted = true;
		m_AIManager.m_NavigationAgent.CancelActiveRequest(true);
	    m_CurrentWaypoint = GetCurrentWayPoint();
	}

	protected void UpdateMovementSpeed(float prevVal, float newVal)
	{
		m_AIManager.m_SteeringAgent.m_maxSpeed = newVal;
	}

	public override void StopAI()
	{
		m_IsEnabled = false;
	}

	public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
	{
		float ChanceOfBehaviour 										= 0;	
		
		// The behaviour is offered only to a living unit with an AI manager, no detected enemy and
		// no last attacker; the answer is all or nothing, 0 or 1.
		if (m_AIManager != null && !m_AIManager.m_IsDead && !a_AIDetection.GetEnemyDetected() && m_AIManager.m_LastAttackedBy == null)
		{
			// check if we aren't using a specialised behaviour here
			ElephantDunkBehaviour EB = GetComponent<ElephantDunkBehaviour>();
			// An enabled ElephantDunkBehaviour on the same object takes precedence, so this
			// returns 0.
			if (EB != null && EB.m_IsEnabled)
			{
				ChanceOfBehaviour = 0;		
			}
			else
			{
				// At the moment this is the only place in which we are guaranteed to find a path appropriate to the unit
				ChanceOfBehaviour = 1;
			}
		}

		return ChanceOfBehaviour;
	}
	
	void MoveToRandomInRange()
	{
		// On a failed request the flag is set back to completed so Update picks a new random spot
		// near the same waypoint next frame.
		m_AIManager.m_NavigationAgent.CancelActiveRequest(true);
		m_AIManager.m_NavRequestCompleted = true;
		
		Debug.LogWarning("Didn't make it destination, trying again...");
	}

    void TargetReached()
    {
        if (m_IsEnabled)
        {
            m_AIManager.m_NavigationAgent.CancelActiveRequest(true);
	        m_AIManager.m_NavRequestCompleted = true;

	        m_CurrentWaypoint = GetNextWayPoint();
        }
    }

    void QuickTargetReached()
    {
    }

    void OnDestroy()
    {
	    if (m_AIManager != null && m_AIManager.m_NavigationAgent != null)
	    {
		    m_AIManager.m_NavigationAgent.OnNavigationRequestSucceeded -= TargetReached;
		    m_AIManager.m_NavigationAgent.OnNavigationRequestFailed -= MoveToRandomInRange;
	    }
    }
    
	void OnCollisionEnter(Collision collision)
	{
	}

    public void SuperWayPointDeterminingHackToRuleThemAll() 
    {
        // Player units search spawn points 0 to 3 and all others 4 to 7, so m_UnitSpawnPoints
        // needs at least 4 entries for players and 8 for others, each with a PathKeeper.
        if(m_AIManager.m_Combatant.m_Allegiance == Allegiance.Player)
        {
            float LongestDistance = float.MaxValue;
            int CurrentIndex = -1;
            int WaypointArrayIndex = -1;

            for (int Array = 0; Array < 4; Array++)
            {
                for (int Index = 0; Index < AnD_RoomManager.Instance.m_UnitSpawnPoints[Array].GetComponent<PathKeeper>().m_Waypoints.Length; Index++)
                {
                    Transform tran = AnD_RoomManager.Instance.m_UnitSpawnPoints[Array].GetComponent<PathKeeper>().m_Waypoints[Index];
                    // Squared distance keeps the same order as distance without a square root; the
                    // strict < keeps the first of equally near waypoints.
                    float Distance = (tran.position - m_Transform.position).sqrMagnitude;
                    if (Distance < LongestDistance)
                    {
                        LongestDistance = Distance;
                        WaypointArrayIndex = Array;
                        CurrentIndex = Index;
                    }
                }
            }

            if (WaypointArrayIndex > -1 && CurrentIndex > -1)
            {
                // The unit adopts the whole path holding the nearest waypoint and starts from that
                // waypoint's index.
                m_WayPoints = AnD_RoomManager.Instance.m_UnitSpawnPoints[WaypointArrayIndex].GetComponent<PathKeeper>().m_Waypoints;
                m_CurrentWaypointNum = CurrentIndex;
                m_CurrentWaypoint = m_WayPoints[CurrentIndex];
            }
        }
        else
        {
            float LongestDistance = float.MaxValue;
            int CurrentIndex = -1;
            int WaypointArrayIndex = -1;

            for (int Array = 4; Array < 8; Array++)
            {
                for (int Index = 0; Index < AnD_RoomManager.Instance.m_UnitSpawnPoints[Array].GetComponent<PathKeeper>().m_Waypoints.Length; Index++)
                {
                    Transform tran = AnD_RoomManager.Instance.m_UnitSpawnPoints[Array].GetComponent<PathKeeper>().m_Waypoints[Index];
                    float Distance = (tran.position - m_Transform.position).sqrMagnitude;
                    if (Distance < LongestDistance)
                    {
                        LongestDistance = Distance;
                        WaypointArrayIndex = Array;
                        CurrentIndex = Index;
                    }
                }
            }

            if (WaypointArrayIndex > -1 && CurrentIndex > -1)
            {
                m_WayPoints = AnD_RoomManager.Instance.m_UnitSpawnPoints[WaypointArrayIndex].GetComponent<PathKeeper>().m_Waypoints;
                m_CurrentWaypointNum = CurrentIndex;
                m_CurrentWaypoint = m_WayPoints[CurrentIndex];
            }
        }
    }
}
