// Stand-in for the SimpleAI pathfinding library (NavigationAgentComponent): takes a move request (to a position, or to
// a GameObject that is followed and re-planned every replan interval), plans it on the path agent's terrain with A* and
// hands the path to the SteeringAgentComponent. OnNavigationRequestSucceeded is raised when the steering agent arrives;
// OnNavigationRequestFailed when no path exists (or the followed object is gone), from this component's next Update, so
// a caller that sets its own flags after MoveToPosition returns sees the event after them.
using System;
using System.Collections.Generic;
using SimpleAI.Navigation;
using UnityEngine;

[RequireComponent(typeof(PathAgentComponent))]
[RequireComponent(typeof(SteeringAgentComponent))]
public class NavigationAgentComponent : MonoBehaviour
{
	public event Action OnNavigationRequestSucceeded;
	public event Action OnNavigationRequestFailed;

	PathAgentComponent m_PathAgent;
	SteeringAgentComponent m_Steering;

	bool m_Active;
	bool m_Failed;
	Vector3 m_TargetPosition;
	GameObject m_TargetObject;
	bool m_FollowsObject;
	float m_ReplanInterval;
	float m_ReplanTimer;

	public PathAgentComponent PathAgent
	{
		get
		{
			if (m_PathAgent == null)
			{
				m_PathAgent = GetComponent<PathAgentComponent>();
			}
			return m_PathAgent;
		}
	}

	public PathTerrain PathTerrain
	{
		get { return PathAgent != null ? PathAgent.PathTerrain : null; }
	}

	internal bool HasActiveRequest
	{
		get { return m_Active; }
	}

	SteeringAgentComponent Steering
	{
		get
		{
			if (m_Steering == null)
			{
				m_Steering = GetComponent<SteeringAgentComponent>();
			}
			return m_Steering;
		}
	}

	/// <summary>
	/// Starts a request to walk to a position. False when there is no terrain to plan on (nothing is raised then).
	/// </summary>
	public bool MoveToPosition(Vector3 targetPosition, float replanInterval = 1f)
	{
		m_TargetObject = null;
		m_FollowsObject = false;
		return StartRequest(targetPosition, replanInterval);
	}

	/// <summary>
	/// Starts a request to walk to a GameObject, re-planned every replanInterval seconds as it moves.
	/// </summary>
	public bool MoveToGameObject(GameObject target, float replanInterval = 1f)
	{
		if (target == null)
		{
			return false;
		}
		m_TargetObject = target;
		m_FollowsObject = true;
		return StartRequest(target.transform.position, replanInterval);
	}

	/// <summary>
	/// Drops the request without raising either event; the steering agent stops following its path (and, with
	/// cancelVelocity, stops the body).
	/// </summary>
	public void CancelActiveRequest(bool cancelVelocity = true)
	{
		m_Active = false;
		m_Failed = false;
		m_TargetObject = null;
		m_FollowsObject = false;
		if (Steering != null)
		{
			Steering.StopPath(this, cancelVelocity);
		}
	}

	bool StartRequest(Vector3 targetPosition, float replanInterval)
	{
		if (PathTerrain == null)
		{
			Debug.LogWarning("NavigationAgentComponent on [" + name + "] has no path terrain to plan on.");
			return false;
		}
		m_TargetPosition = targetPosition;
		m_ReplanInterval = replanInterval;
		m_Active = true;
		m_Failed = false;
		Plan();
		return true;
	}

	void Plan()
	{
		m_ReplanTimer = m_ReplanInterval;
		List<Vector3> path = PathTerrain != null ? PathTerrain.FindPath(transform.position, m_TargetPosition) : null;
		if (path == null)
		{
			// Raised from the next Update.
			m_Failed = true;
			if (Steering != null)
			{
				Steering.StopPath(this, true);
			}
			return;
		}
		if (Steering != null)
		{
			Steering.FollowPath(this, path);
		}
	}

	void Update()
	{
		if (!m_Active)
		{
			return;
		}

		if (!m_Failed && m_FollowsObject)
		{
			if (m_TargetObject == null)
			{
				m_Failed = true;
			}
			else
			{
				m_ReplanTimer -= Time.deltaTime;
				if (m_ReplanTimer <= 0f)
				{
					m_TargetPosition = m_TargetObject.transform.position;
					Plan();
				}
			}
		}

		if (m_Failed)
		{
			m_Active = false;
			m_Failed = false;
			m_TargetObject = null;
			m_FollowsObject = false;
			if (OnNavigationRequestFailed != null)
			{
				OnNavigationRequestFailed();
			}
		}
	}

	/// <summary>
	/// Called by the steering agent at the end of the path. A followed object that has moved away since is planned for
	/// again instead.
	/// </summary>
	internal void PathEndReached()
	{
		if (!m_Active || m_Failed)
		{
			return;
		}
		if (m_FollowsObject && m_TargetObject != null)
		{
			Vector3 offset = m_TargetObject.transform.position - transform.position;
			offset.y = 0f;
			if (offset.magnitude > Steering.m_arrivalDistance + 0.01f)
			{
				m_TargetPosition = m_TargetObject.transform.position;
				Plan();
				return;
			}
		}
		m_Active = false;
		m_TargetObject = null;
		m_FollowsObject = false;
		if (OnNavigationRequestSucceeded != null)
		{
			OnNavigationRequestSucceeded();
		}
	}
}
