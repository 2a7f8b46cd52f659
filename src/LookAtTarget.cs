/*
 * In each LateUpdate, turns this object part of the way toward the target. Nothing happens with no
 * target, or when the target is within 0.001 units, where the look direction is undefined.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Look At Target")]
public class LookAtTarget : MonoBehaviour
{
	public int level;

	public Transform target;

	public float speed = 8f;

	private Transform mTrans;

	private void Start()
	{
		this.mTrans = base.transform;
	}

	private void LateUpdate()
	{
		if (this.target != null)
		{
			Vector3 direction = this.target.position - this.mTrans.position;
			float distance = direction.magnitude;
			if (distance > 0.001f)
			{
				Quaternion to = Quaternion.LookRotation(direction);
				// The step fraction is speed times frame time, capped at 1. For example, 8 × 0.016
				// gives about 0.13 of the remaining turn per frame.
				this.mTrans.rotation = Quaternion.Slerp(this.mTrans.rotation, to, Mathf.Clamp01(this.speed * Time.deltaTime));
			}
		}
	}
}
