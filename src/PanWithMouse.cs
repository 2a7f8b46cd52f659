/*
 * Tilts the object away from its starting local rotation according to where the mouse is relative
 * to the screen centre. It eases toward that tilt using the time delta from its base class. A
 * range below 0.1 is raised to 0.1 before it is used as a divisor.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Pan With Mouse")]
public class PanWithMouse : IgnoreTimeScale
{
	private Transform mTrans;

	private Quaternion mStart;

	public Vector2 degrees = new Vector2(5f, 3f);

	public float range = 1f;

	private Vector2 mRot = Vector2.zero;

	private void Start()
	{
		this.mTrans = base.transform;
		this.mStart = this.mTrans.localRotation;
	}

	private void Update()
	{
		float deltaTime = this.UpdateRealTimeDelta();
		Vector3 mousePosition = Input.mousePosition;
		float halfWidth = (float)Screen.width * 0.5f;
		float halfHeight = (float)Screen.height * 0.5f;
		if (this.range < 0.1f)
		{
			this.range = 0.1f;
		}
		// Example: on an 800-wide screen with the mouse at x 600 and range 1, (600 − 400) / 400 =
		// 0.5, so the target yaw is 0.5 × degrees.x = 2.5 degrees.
		float x = Mathf.Clamp((mousePosition.x - halfWidth) / halfWidth / this.range, -1f, 1f);
		float y = Mathf.Clamp((mousePosition.y - halfHeight) / halfHeight / this.range, -1f, 1f);
		this.mRot = Vector2.Lerp(this.mRot, new Vector2(x, y), deltaTime * 5f);
		this.mTrans.localRotation = this.mStart * Quaternion.Euler(-this.mRot.y * this.degrees.y, this.mRot.x * this.degrees.x, 0f);
	}
}
