/*
 * Waits for the room's boss combatant to die, then pushes loot lying near this object a fixed
 * distance sideways toward a target point. Both death events and a Z key press start the same
 * pass; each call runs its own pass two frames later, moving every collider on the loot layer
 * inside the check radius by one shared offset.
 */
using UnityEngine;
using System.Collections;

public class MonkeyBossMoveDroppedItems : MonoBehaviour
{
	public	Vector3	m_TargetPosition;
	public	float	m_AmountToMove = 3;
	
	public	float	m_CheckRadius = 1.5f;

	public	int	m_LootLayer = 19;
	
	void Start ()
	{
		RoomHelper.m_Instance.m_BossCombatant.JustDied += JustDied;
		RoomHelper.m_Instance.m_BossCombatant.CombatantHasDied += CombatantHasDied;
	}

	void OnDestroy()
	{
		if (RoomHelper.m_Instance != null)
		{
			RoomHelper.m_Instance.m_BossCombatant.JustDied -= JustDied;
			RoomHelper.m_Instance.m_BossCombatant.CombatantHasDied -= CombatantHasDied;
		}
	}

	void Update () 
	{
	    if (Input.GetKeyDown(KeyCode.Z))
	    {
	        CheckForItemsAndMove();
	    }
	}

	private void CombatantHasDied(Combatant deadCombatant)
	{
		CheckForItemsAndMove ();
	}

	private void JustDied()
	{
		CheckForItemsAndMove ();
	}

	void CheckForItemsAndMove()
	{
		StartCoroutine(CheckForItemsAndMoveDelayed());
	}

	IEnumerator CheckForItemsAndMoveDelayed()
	{
		yield return null;
		yield return null;
		
		// The mask 1 << m_LootLayer selects that single layer.
		Collider[] lootItems =  Physics.OverlapSphere(transform.position, m_CheckRadius, 1 << m_LootLayer);
		Vector3 offsetAmount = GetOffsetAmount();
		foreach (Collider c in lootItems)
		{
			if (c != null)
			{ 
				MoveItem(c.transform, offsetAmount);				
			}
		}
	}

	void MoveItem(Transform a_ItemTransform, Vector3 a_OffsetAmount)
	{
		if (a_ItemTransform != null)
		{
			Vector3 currPos	= a_ItemTransform.position;
			currPos	+=	a_OffsetAmount;
			a_ItemTransform.position = currPos;							
		}
	}

	Vector3 GetOffsetAmount()
	{
		// E.g. this object at the origin and target (4, 10, 3): y is dropped, (4, 0, 3) normalises
		// to (0.8, 0, 0.6), and times 3 gives (2.4, 0, 1.8).
		Vector3 offsetAmount =	(m_TargetPosition - transform.position);
		offsetAmount.y = 0;
		offsetAmount.Normalize();
		offsetAmount *= m_AmountToMove;
		
		return offsetAmount;
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1, 0, 0, 0.5f);
		Gizmos.DrawSphere(transform.position, m_CheckRadius);
		
		Gizmos.color = new Color(0, 0, 1, 0.5f);
		Gizmos.DrawSphere(transform.position + GetOffsetAmount(), m_CheckRadius);
	}

}
