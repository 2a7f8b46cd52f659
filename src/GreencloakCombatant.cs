using UnityEngine;

/// <summary>
/// Archer that idles while attacking and, on request, runs along z to a new position, then faces
/// back.
/// </summary>
public class GreencloakCombatant : Combatant
{
	public float m_ZOffset;
	private float m_NewZ;

	private enum GreencloakState
	{
		MOVING,
		ATTACKING
	}

	private GreencloakState m_State = GreencloakState.ATTACKING;

	// 1 = up, -1 = down (for moving)
	private int m_Direction = 1; 
	private float m_ArcherMoveSpeed = 4.0f;


	public void ActivateCombat(bool active)
	{
		// Combat and movement are exclusive: enabling combat stops movement and the reverse.
		m_ArcherMoving = !active;
		RangedAttackBehaviour ranged = GetComponent<RangedAttackBehaviour>();
		ranged.m_IsEnabled = active;
	}

	public void StartMoving(float newZ)
	{
		// The target z is the requested position plus this archer's own offset.
		m_NewZ = newZ + m_ZOffset;

		// Already at the target: no animation change or state switch happens.
		if(transform.position.z != m_NewZ)
		{
			// stop all animations
			m_AnimManager.Animations_Stop();
			//move animation on
			m_AnimManager.PlayRunAnimation();
			// start new updates
			m_ArcherMoving = true;

			m_State = GreencloakState.MOVING;

			// depending on whether we are heading up or down the temple we need to adjust the animation
			if(transform.position.z < m_NewZ)
			{
				m_Direction = 1;
				// face right
				ChangeYRotation(0.0f);
			}
			else
			{
				m_Direction = -1;
				// face left
				ChangeYRotation(180.0f);
			}
		}
	}

	// change horizontal rotation
	private void ChangeYRotation(float newRotY)
	{
		// Writes the angle straight into the quaternion's y component rather than building a
		// rotation from degrees.
		transform.rotation = new Quaternion(
			transform.rotation.x,
			newRotY,
			transform.rotation.z,
			transform.rotation.w); 
	}

	private void Moving()
	{
		// going upwards
		if (m_Direction == 1)
		{
			if(transform.position.z < m_NewZ)
			{
				transform.position += Vector3.forward * Time.deltaTime * m_ArcherMoveSpeed;
			}
			else
			{
				// Snaps exactly onto the target so overshoot from the frame step does not build
				// up.
				transform.position =
					new Vector3 (transform.position.x, transform.position.y, m_NewZ);
				BackToNormal();
			}
		}
		// going downwards
		else if(m_Direction == -1)
		{
			if(transform.position.z > m_NewZ)
			{
				transform.position -= Vector3.forward * Time.deltaTime * m_ArcherMoveSpeed;
			}
			else
			{
				transform.position =
					new Vector3 (transform.position.x, transform.position.y, m_NewZ);

				BackToNormal();
			}
		}
	}

	// time for us to go back to attacking
	private void BackToNormal()
	{
		m_State = GreencloakState.ATTACKING;
		m_AnimManager.PlayIdleAnimation();
		// After arriving the archer turns to face the opposite way from its travel.
		if(m_Direction == 1)
		{
			ChangeYRotation(180.0f);
		}
		else
		{
			ChangeYRotation(0.0f);
		}
		m_ArcherMoving = false;
	}

	/// <summary>
	/// Replaces the base Update completely; base combatant update logic does not run for this
	/// archer.
	/// </summary>
	protected override void Update()
	{
		// STATES UPDATE
		ManageGreencloak();
	}
	
	private void ManageGreencloak()
	{
		switch (m_State)
		{
		case GreencloakState.ATTACKING:
			break;
		case GreencloakState.MOVING:
			Moving();
			break;
		}
	}
}
