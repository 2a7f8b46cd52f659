/*
 * Launches a moving wave from the owner toward a targeted point. StartSkill stores that point, and
 * UseCascade then stops the owner and builds a new holder object. The holder carries a trigger box
 * just ahead of the owner, the wave's particle prefab and a CascadeSkillInstance that receives the
 * speed, origin, box length, lifespan and a level-3 flag. A zero target position falls back to one
 * unit ahead of the owner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CascadeSkill_g : Skill_2 
{
	public float m_PushSpeed = 100f;
	public float m_CascadeLifespan = 4f;
	public GameObject m_CascadePrefab;
	public Vector3 m_CascadeColliderSize = new Vector3(2f, 2f, 6f);
	
	private Vector3 m_TargetPosition;

	public GameObject m_SlidingPenguinPrefab;
	public float m_SlidingPenguinAppearDelay = 0.6f;

	public override void ReceiveOverrideDictionary (Dictionary<string, object> a_Overrides)
	{
		m_PushSpeed = GetFloatValueFromDict(a_Overrides, "m_PushSpeed", m_PushSpeed);
		m_CascadeLifespan = GetFloatValueFromDict(a_Overrides, "m_CascadeLifespan", m_CascadeLifespan);
		base.ReceiveOverrideDictionary (a_Overrides);
	}

	/// <summary>
	/// Level 1 raises push speed from 100 to 150, and level 2 stretches the lifespan from 4 to 6
	/// seconds.
	/// </summary>
	public override void Initialise (Combatant a_Owner)
	{
		base.Initialise (a_Owner);

		if (m_SkillLevel >= 1)
			m_PushSpeed *= 1.5f;

		if (m_SkillLevel >= 2)
			m_CascadeLifespan *= 1.5f;
	}
	
	public override void StartSkill(SkillInput a_SkillInput)
	{
		base.StartSkill(a_SkillInput);
		m_TargetPosition = a_SkillInput.m_TargetedPostion;
	}
	
	protected void UseCascade()
	{
		PetSkillTriggered(true);
		
		// Cancelling the nav request and zeroing velocity keep the owner in place while the wave
		// is spawned.
		m_Owner.m_NavAgent.CancelActiveRequest(true);
		m_Owner.m_RigidBody.velocity = Vector3.zero;

		Transform tHolder = new GameObject("CascadeInstance").transform;
		tHolder.position = m_Owner.m_Transform.position;

		//Create the collider
		BoxCollider tBCol = tHolder.gameObject.AddComponent<BoxCollider>();
		tBCol.size = m_CascadeColliderSize;
		// The centre sits half the box length plus 1.5 owner radii ahead in local space, so with z
		// = 6 and radius 0.5 the box spans 0.75 to 6.75; the owner's collider must be a
		// CapsuleCollider.
		tBCol.center = new Vector3(0f, 0f, m_CascadeColliderSize.z * 0.5f + (m_Owner.GetComponent<Collider>() as CapsuleCollider).radius * 1.5f);
		tBCol.isTrigger = true;
		
		//Instantiate the ps
		GameObject tPS = Instantiate(m_CascadePrefab, tHolder.position, Quaternion.identity) as GameObject;
		tPS.transform.parent = tHolder;
		scrParticleEffect psEff = tPS.GetComponent<scrParticleEffect>();
		if (psEff != null)
		{
			psEff.TriggerEffect(tHolder.gameObject);
		}
		
		CascadeSkillInstance tInstance = tHolder.gameObject.AddComponent<CascadeSkillInstance>();

		if (m_TargetPosition == Vector3.zero) m_TargetPosition = m_Owner.m_Transform.position + (m_Owner.m_Transform.forward);
		// The collider offset is set in local space before this rotation, so turning the holder
		// aims the whole box at the target.
		tHolder.LookAt(m_TargetPosition);

		tInstance.Initialise (m_PushSpeed, m_Owner.m_Transform.position, m_CascadeColliderSize.z, m_CascadeLifespan, m_Owner, m_SkillLevel >= 3);
		tInstance.EnableSkillInstance (null);
	}

	/// <summary>
	/// Waits m_SlidingPenguinAppearDelay seconds, spawns the penguin prefab at the given pose and
	/// disables physical collision between it and the owner.
	/// </summary>
	protected IEnumerator DelaySlidingPenguin(Vector3 a_PenguinAppearPosition, Quaternion a_PenguinDirection)
	{
		yield return new WaitForSeconds(m_SlidingPenguinAppearDelay);
		Collider tPenguinCollider = (Instantiate(m_SlidingPenguinPrefab, a_PenguinAppearPosition, a_PenguinDirection) as GameObject).GetComponent<Collider>();
		Physics.IgnoreCollision(tPenguinCollider, m_Owner.GetComponent<Collider>());
	}
}
