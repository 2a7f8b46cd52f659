/*
 * Holds transforms for jump points, rock holds and rock drop spots, and at Awake registers itself
 * as the shared instance and builds one jump-down point per raised jump point. Each jump-down
 * point is a copy of the raised point, lowered to the center's height, pulled part of the way
 * toward the center and parented under this object, at the same index as its source.
 */
using UnityEngine;

public class MonkeyBossHelper : MonoBehaviour
{
	public  static MonkeyBossHelper	m_Instance;
	
	public Transform[]              m_InnerJumpPoints;
	public  float                   m_AmountMoveTowardsCenterForJumpDown                    = 0.25f;
	public Transform[]              m_InnerRaisedJumpPoints;
	public  Transform               m_CenterPosition;
	private Transform[]             m_InnerRaisedJumpDownPointsPrivate;
	public Transform[]				m_OuterJumpPoints;

	#region Rock_Hold_Transforms
	public Transform				m_MonkeySmallRockHoldTransform;
	public Transform				m_MonkeyLargeRockHoldTransform;
	#endregion
	
	#region Debris_Fall_Area_Transforms
	public Transform[]				m_PossibleRockDropPositions;	
	#endregion

	public Transform[] m_InnerRaisedJumpDownPoints
    {
	    get { return m_InnerRaisedJumpDownPointsPrivate; }
    }

	void Awake()
	{
		// A later Awake of another instance replaces this one.
		m_Instance = this;
		
		SetupInnerJumpDownTransforms ();
	}

	void SetupInnerJumpDownTransforms () 
	{
		if (m_CenterPosition == null)
		{
			m_CenterPosition = this.transform;
		}

	    m_InnerRaisedJumpDownPointsPrivate = new Transform[m_InnerRaisedJumpPoints.Length];
		for (int i = 0; i < m_InnerRaisedJumpPoints.Length; i++) 
		{
			GameObject posObj = Object.Instantiate (m_InnerRaisedJumpPoints[i].gameObject) as GameObject;
			posObj.name += "_JumpDown";
			
			Vector3 originalPos = m_InnerRaisedJumpPoints [i].position;
			Vector3 centerPos = m_CenterPosition.position;
			
			originalPos.y = centerPos.y;
			
			// E.g. raised point (10, 5, 0), center (0, 0, 0), amount 0.25: flattened to (10, 0,
			// 0), result (7.5, 0, 0).
			Vector3 newPos = Vector3.Lerp (originalPos, centerPos, m_AmountMoveTowardsCenterForJumpDown);
			posObj.transform.position = newPos;
			
			posObj.transform.parent = this.transform;
			
			m_InnerRaisedJumpDownPointsPrivate [i] = posObj.transform;
		}
	}
}
