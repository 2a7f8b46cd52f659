// Stand-in for the SimpleAI pathfinding library (SteeringAgentComponent, with the members the game added to it:
// StickSteering, PlayArbitraryAnimation, m_permaDead...): walks the path its NavigationAgentComponent found, point by
// point on the XZ plane, at m_maxSpeed (slower inside m_slowingDistance of the end), turned to face the way it goes
// unless rotation is disabled. It arrives within m_arrivalDistance of the last point, then tells the navigation agent
// (whose success comes first, as the agent is the first to listen) and raises OnSteeringRequestSucceeded. The speed is given to the object's Rigidbody as its
// velocity when the body is not kinematic (src/ reads that velocity for its walk/run animations, zeroes it to stop, and
// locks the steering while a knock-back velocity plays out); otherwise the transform is moved each Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SteeringAgentComponent : MonoBehaviour
{
	public float m_maxSpeed = 5f;
	public float m_arrivalDistance = 0.5f;
	public float m_slowingDistance = 1f;

	// Set by src/ once the owner's death animation has played: from then on it neither moves nor plays other animations.
	public bool m_permaDead;

	public event Action OnSteeringRequestSucceeded;

	// The slowest speed inside the slowing distance, as a share of m_maxSpeed, so the end is always reached.
	const float MinSlowingShare = 0.2f;

	List<Vector3> m_Path;
	int m_PathIndex;
	NavigationAgentComponent m_PathOwner;
	bool m_RotationEnabled = true;
	float m_LockTimeLeft;
	float m_CurrentSpeed;
	bool m_SteeredBody;

	public bool IsLocked()
	{
		return m_LockTimeLeft > 0f;
	}

	/// <summary>
	/// Stops steering for the given seconds (the body keeps whatever velocity it is given meanwhile).
	/// </summary>
	public void LockState(float seconds)
	{
		m_LockTimeLeft = Mathf.Max(m_LockTimeLeft, seconds);
	}

	public void EnableRotation()
	{
		m_RotationEnabled = true;
	}

	public void DisableRotation()
	{
		m_RotationEnabled = false;
	}

	/// <summary>
	/// Sets the playing clips of the object's Animation to run at the given movement speed's share of m_maxSpeed (the
	/// agent's own current speed when none is given), so a walk or run keeps pace with the ground.
	/// </summary>
	public void UpdateAnimationSpeed()
	{
		Rigidbody body = GetComponent<Rigidbody>();
		UpdateAnimationSpeed(body != null && !body.isKinematic ? Flat(body.velocity).magnitude : m_CurrentSpeed);
	}

	public void UpdateAnimationSpeed(float speed)
	{
		Animation animation = GetComponentInChildren<Animation>();
		if (animation == null || m_maxSpeed <= 0f)
		{
			return;
		}
		foreach (AnimationState state in animation)
		{
			if (animation.IsPlaying(state.name))
			{
				state.speed = speed / m_maxSpeed;
			}
		}
	}

	/// <summary>
	/// Joystick steering for this frame: a non-zero direction drops the path being walked and moves that way at up to
	/// m_maxSpeed (scaled by the stick's length); a zero one stops the agent when it has no path.
	/// </summary>
	public void StickSteering(Vector3 direction)
	{
		if (IsLocked() || m_permaDead || !enabled)
		{
			return;
		}
		direction.y = 0f;
		if (direction.sqrMagnitude < 0.0001f)
		{
			if (m_Path == null)
			{
				Move(Vector3.zero, 0f);
			}
			return;
		}
		if (m_Path != null && m_PathOwner != null)
		{
			m_PathOwner.CancelActiveRequest(false);
		}
		float share = Mathf.Min(direction.magnitude, 1f);
		Move(direction.normalized, m_maxSpeed * share);
	}

	/// <summary>
	/// Plays a clip of the object's Animation; with a_Restart it starts again from its beginning.
	/// </summary>
	public void PlayArbitraryAnimation(string animationName, bool a_Restart)
	{
		if (m_permaDead)
		{
			return;
		}
		Animation animation = GetComponentInChildren<Animation>();
		if (animation == null || animation[animationName] == null)
		{
			Debug.LogWarning("SteeringAgentComponent on [" + name + "] has no animation [" + animationName + "] to play.");
			return;
		}
		if (a_Restart)
		{
			animation.Stop(animationName);
		}
		animation.Play(animationName);
	}

	internal void FollowPath(NavigationAgentComponent owner, List<Vector3> path)
	{
		m_PathOwner = owner;
		m_Path = path;
		m_PathIndex = 0;
	}

	internal void StopPath(NavigationAgentComponent owner, bool cancelVelocity)
	{
		if (owner != m_PathOwner && m_PathOwner != null)
		{
			return;
		}
		m_Path = null;
		m_PathOwner = null;
		if (cancelVelocity)
		{
			Move(Vector3.zero, 0f);
		}
	}

	void OnDisable()
	{
		if (m_SteeredBody)
		{
			Move(Vector3.zero, 0f);
		}
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;
		if (m_LockTimeLeft > 0f)
		{
			m_LockTimeLeft -= deltaTime;
			if (m_LockTimeLeft <= 0f && m_Path == null)
			{
				// Steering takes the body back from the knock-back: with nowhere to go, it stops.
				Move(Vector3.zero, 0f);
			}
			return;
		}
		if (m_permaDead)
		{
			if (m_SteeredBody)
			{
				Move(Vector3.zero, 0f);
			}
			return;
		}
		if (m_Path == null)
		{
			return;
		}

		Vector3 position = transform.position;
		Vector3 end = m_Path[m_Path.Count - 1];
		float toEnd = Flat(end - position).magnitude;
		if (toEnd <= m_arrivalDistance + 0.001f)
		{
			Arrive();
			return;
		}

		// Points already reached are passed by.
		Vector3 toPoint = Flat(m_Path[m_PathIndex] - position);
		while (m_PathIndex < m_Path.Count - 1 && toPoint.magnitude < 0.01f)
		{
			m_PathIndex++;
			toPoint = Flat(m_Path[m_PathIndex] - position);
		}

		float speed = m_maxSpeed;
		if (m_slowingDistance > 0f && toEnd < m_slowingDistance)
		{
			speed *= Mathf.Max(toEnd / m_slowingDistance, MinSlowingShare);
		}
		// Never past the point aimed at within one frame.
		float distance = toPoint.magnitude;
		if (deltaTime > 0f && speed * deltaTime > distance)
		{
			speed = distance / deltaTime;
		}
		Move(distance > 0f ? toPoint / distance : Vector3.zero, speed);
	}

	void Arrive()
	{
		NavigationAgentComponent owner = m_PathOwner;
		m_Path = null;
		m_PathOwner = null;
		Move(Vector3.zero, 0f);
		if (owner != null)
		{
			owner.PathEndReached();
		}
		if (OnSteeringRequestSucceeded != null)
		{
			OnSteeringRequestSucceeded();
		}
	}

	/// <summary>
	/// Moves along a flat unit direction at a speed for this frame: as the velocity of a non-kinematic Rigidbody (its
	/// vertical part kept), else by moving the transform.
	/// </summary>
	void Move(Vector3 direction, float speed)
	{
		Vector3 velocity = direction * speed;
		m_CurrentSpeed = speed;
		Rigidbody body = GetComponent<Rigidbody>();
		if (body != null && !body.isKinematic)
		{
			body.velocity = new Vector3(velocity.x, body.velocity.y, velocity.z);
			m_SteeredBody = speed > 0f;
		}
		else if (speed > 0f)
		{
			transform.position = transform.position + velocity * Time.deltaTime;
		}

		if (speed > 0f && m_RotationEnabled && direction.sqrMagnitude > 0f)
		{
			transform.rotation = Quaternion.LookRotation(direction);
		}
	}

	static Vector3 Flat(Vector3 v)
	{
		v.y = 0f;
		return v;
	}
}
