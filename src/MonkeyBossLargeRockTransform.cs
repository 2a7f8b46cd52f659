/*
 * Each frame places this object halfway between the two hand transforms, averaging their
 * positions, local scales and rotations, so it follows both hands.
 */
using UnityEngine;

public class MonkeyBossLargeRockTransform : MonoBehaviour
{
	private Transform 	m_Transform;
	public	Transform	m_LeftHand;
	public	Transform	m_RightHand;

	void Awake()
	{
		m_Transform = this.transform;
	}

	void Update()
	{
		m_Transform.position = Vector3.Lerp(m_LeftHand.position, m_RightHand.position, 0.5f);
		m_Transform.localScale = Vector3.Lerp(m_LeftHand.localScale, m_RightHand.localScale , 0.5f);
		m_Transform.rotation = Quaternion.Lerp(m_LeftHand.rotation, m_RightHand.rotation , 0.5f);
	}
}
