using UnityEngine;

/// <summary>
/// Thorn wall skill: a row of thorn segments with one trigger box that applies the slow and the
/// damage through WallOfThornsSkillInstance.
/// </summary>
public class WallOfThornsSkill_2 : Skill_2
{
	public GameObject[] m_WallOfThornsPrefabs;	// random selection of thorns
	public GameObject m_Portcullis;
	
	public float m_Distance = 3.0f;
	public Vector3 m_WallCentre = new Vector3(0,0,0);
	public Vector3 m_WallSize = new Vector3(4.5f, 1, 1f);
	
	public float m_SlowDownAmount = 0.5f;
	public float m_SlowDownDuration = 2.5f;
	
	public float m_WallAttackFactor = 0.5f;// default : 50%
	
	private Vector3 m_TargetPosition;
	
	public override void Initialise( Combatant a_Owner )
	{
		base.Initialise(a_Owner);
		
		// upgrade for the duration
		if(m_SkillLevel >= 1)
		{
			m_SlowDownDuration *= 2;
		}
		
		if(m_SkillLevel >= 2)
		{
			m_Cooldown *= 0.5f;
		}

		if(m_SkillLevel >= 3)
		{
			m_WallSize = new Vector3(m_WallSize.x*2, m_WallSize.y, m_WallSize.z);
		}
	}
	
	#region Data Override Functions 
	public override void ReceiveOverrideDictionary(System.Collections.Generic.Dictionary<string, object> a_Overrides)
	{
		m_Distance = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_Distance", m_Distance);
		m_SlowDownAmount = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_SlowDownAmount", m_SlowDownAmount);
		m_SlowDownDuration = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_SlowDownDuration", m_SlowDownDuration);
		m_WallAttackFactor = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_WallAttackFactor", m_WallAttackFactor);
		
		base.ReceiveOverrideDictionary(a_Overrides);
	}
	#endregion

	public override void StartSkill(SkillInput a_SkillInput)
	{
		base.StartSkill(a_SkillInput);
		
		m_TargetPosition = a_SkillInput.m_TargetedPostion;
	}
	
	
	protected override void PopulateAttackInstances(Combatant a_Combatant)
	{
		// Create new attack instance and copy over or set default values
		AttackInstance attack = new AttackInstance();
		
		attack.m_Owner = a_Combatant;
		attack.m_Allegiance = a_Combatant.m_Allegiance;
		// Damage is the owner's m_DamageAdd with no scaling; the wall instance applies
		// m_WallAttackFactor on top.
		attack.m_PureDamage = a_Combatant.m_DamageAdd;
		attack.m_FinalDamage = a_Combatant.m_DamageAdd;
		attack.m_AllowFriendlyFire = false;
		attack.m_IsNegative = true;
		
		m_AttackInstances = new AttackInstance[]{attack};
	}
	
	protected void Start()
	{

	}

	public void SpawnThornWallMesh()
	{
		SpawnThornWallMesh(true);
	}

	public void SpawnThornWallMesh(bool a_UseMouseInput)
	{
		GameObject master = new GameObject("WallParent");
		
		// Calculate new values for the wall based on the player position
		// and facing direction (don't use mouse, use direction player is facing).
		// Has been updated to be scalable.		
		
		Vector3 pos = m_TargetPosition;	// Should now be a target position sent in the function.
		

		// Without mouse input the wall goes m_Distance ahead of the owner plus m_WallCentre, and
		// it ignores m_TargetPosition.
		if (!a_UseMouseInput)
			pos = m_Owner.m_Transform.position + ((m_Owner.m_Transform.forward * m_Distance) + m_WallCentre);
		
		// Left vector.
		Vector3 innerLeft = new Vector3(-1,0,0);
		
		// Right vector.
		Vector3 innerRight = new Vector3(1, 0, 0);
		
		// set position.
		master.transform.position = pos;
		
		// Work out the direction to face. (Rotate to face mouse).
		if(a_UseMouseInput)
		{
			// Facing the owner turns the wall side-on to the line from the caster.
			master.transform.LookAt(m_Owner.m_Transform.position);
		}
		else
		{
			master.transform.rotation = m_Owner.m_Transform.rotation;
		}
		
		float wallWidth = m_WallSize.x;
		
		// Segment count is the width rounded down; a width under 1 gives zero segments and a
		// division by zero in the gap. For 4.5: four segments, gap 1.125.
		int wallIntegerWidth = Mathf.FloorToInt(wallWidth);
		
		float wallGap = wallWidth / wallIntegerWidth;
		
		Vector3 start;
		
		// Dynamic size.
		BoxCollider wallColliderMain = master.AddComponent<BoxCollider>();
		wallColliderMain.transform.rotation = master.transform.rotation;
		wallColliderMain.size = m_WallSize;
		wallColliderMain.isTrigger = true;

		// if its an odd number, start from the side and move across
		bool isOdd = wallIntegerWidth % 2 == 0 ? false : true;
		
		// Puts the first segment half the wall's whole-number width to the left; an odd count
		// moves it a further half gap.
		start = innerLeft * wallIntegerWidth / 2;
		if( isOdd)
		{
			start += (innerLeft * wallGap) / 2;
		}
		
		for(int i = 0 ; i < wallIntegerWidth ; ++i)
		{
			GameObject currentSegment = (GameObject)Instantiate(GetRandomThorn(), Vector3.zero, Quaternion.identity);
			Transform t = currentSegment.transform;
			t.parent = master.transform;
			t.localPosition = start + (innerRight * wallGap) * i;
			t.localRotation = Quaternion.Euler(0, Random.Range(0.0f,360.0f), 0);
			t.localScale = new Vector3(wallGap, 1f, 1f);
			
			// if node is blocked dont spawn wall
			if(m_Owner is PlayerCombatant)
			{
				// Player walls drop segments that fall on blocked or out-of-bounds path nodes; the
				// trigger box still covers the full width.
				if(m_Owner.m_NavAgent.PathTerrain.IsNodeBlocked(m_Owner.m_NavAgent.PathTerrain.GetPathNodeIndex(t.position)) || 
					!m_Owner.m_NavAgent.PathTerrain.IsInBounds(t.position))
				{
					Destroy(currentSegment);
				}
			}
			
			// thorn colliders are 1 meter sticks at the moment so this works 
			// fine with no recalculate. if mesh collider, calling recalculate
			// on the collider break.
			wallColliderMain.center = new Vector3(isOdd ? -1 : -0.5f, 0, 0);
		}
					
		// spawn portcullis
		if(m_Portcullis != null)
		{
			GameObject porticullis = (GameObject)Instantiate(m_Portcullis, Vector3.zero, Quaternion.identity);
			Transform p = porticullis.transform;
			p.parent = master.transform;
			p.localEulerAngles = Vector3.zero;
			
			if(m_SkillLevel >= 3)
			{
				p.localScale = new Vector3(p.localScale.x*2, p.localScale.y, p.localScale.z);
				p.localPosition = new Vector3(-1.0f, 0, 0);
			}
			else
			{
				p.localPosition = new Vector3(-0.5f, 0, 0);
			}
			
			p.GetComponent<PortcullisBehaviour>().ActivatePorticullis();		
		}
		
		// add wall of thorns skill instance to calculate effects of trap
		WallOfThornsSkillInstance wallOfThorns = master.AddComponent<WallOfThornsSkillInstance>();
		// Slow duration scales with owner level at 20 percent per level, starting from the value
		// already doubled at level 1.
		float movementSpeedModLevel = PlayerBaseCombatData.CalculateBonusForLevel(m_Owner.GetLevel(), m_SlowDownDuration, 0.2f); // 20% 
		
		wallOfThorns.Initialise(m_SlowDownAmount, movementSpeedModLevel, m_WallAttackFactor);
		wallOfThorns.EnableSkillInstance(m_AttackInstances[0]);
	}
	
	protected GameObject GetRandomThorn()
	{
		// Throws if the prefab array is empty.
		return m_WallOfThornsPrefabs[Random.Range(0, m_WallOfThornsPrefabs.Length)];
	}
	
	protected Vector3 GetFaceToMousePosition()
	{
		// create a plane through the owner's position
		Vector3 zero = m_Owner.m_Transform.position;
		
		Plane plane = new Plane(Vector3.up, zero);
		
		Ray worldRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		
		float enter = 0.0f;
		if(plane.Raycast(worldRay, out enter))
		{
			Vector3 hitPoint = worldRay.GetPoint(enter);
			Vector3 dirDifference = hitPoint - zero;
			// Sets y to the owner's height rather than zero before normalising, so the returned
			// direction can tilt when the owner is off the ground.
			dirDifference.y = zero.y;
			dirDifference = dirDifference.normalized;
			
			return dirDifference;
		}
		
		// A zero vector means the mouse ray never met the ground plane.
		return Vector3.zero;
	}
}
