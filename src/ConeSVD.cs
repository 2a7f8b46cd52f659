/*
 * Draws a cone indicator at the caster and turns it toward the pointer's hit point on the Ground
 * layer, storing that point as the skill's target. OnEnable sets the cone's fill and size, and
 * Update keeps the cone just above the caster every frame.
 */
using UnityEngine;

public class ConeSVD : SkillVisualData
{

	public float m_ConeRange;
	public float m_ConeAngle;
	public UISlider m_ConeGraphic;

	public override void OnEnable()
	{
		base.OnEnable();
		m_ConeGraphic.gameObject.SetActive(true);
		// The fill is a fraction of a full circle, so a 90-degree cone gives 0.25.
		m_ConeGraphic.sliderValue = m_ConeAngle / 360.0f;
		
		m_ConeGraphic.transform.GetChild(0).localScale = new Vector3(m_ConeRange * 2, m_ConeRange * 2, m_ConeRange * 2);
		m_ConeGraphic.transform.rotation = Quaternion.identity;
		m_ConeGraphic.transform.GetChild(0).rotation = Quaternion.identity;
		// Offsets the fill by half its angle from 180 degrees; a 90-degree cone rotates the child
		// by 135.
		m_ConeGraphic.transform.GetChild(0).Rotate(Vector3.forward, 180.0f - (m_ConeAngle * 0.5f));
		
		Update();
	}

	public override void Update()
	{
		m_ConeGraphic.gameObject.transform.position = transform.position + (Vector3.up * 0.1f);
		
		TouchInputManager.InputState touch = new TouchInputManager.InputState();
		int layerMask = 1 << LayerMask.NameToLayer("Ground");
		
		if(TouchInputManager.GetDown(out touch, true, layerMask, true)) {

			m_SkillInput.m_TargetedPostion = touch.RayHitData.point;
			m_TargetPosSet = true;
			if(!m_OniOS ) Confirm(); //auto confirm on pc
		}

		FacePoint(touch.RayHitData.point);
		if(m_OniOS && m_TargetPosSet && TouchInputManager.JustUp()) {
			Confirm();
		}
	}
	
	private void FacePoint(Vector3 a_Position) {
		
		Vector3 v = a_Position - transform.position;
		Debug.DrawLine(a_Position, transform.position, Color.red);
		
		Quaternion yRotation = new Quaternion();
		// Atan2 of -z and x gives the yaw in degrees: a point along +x gives 0 and one along +z
		// gives -90. Two world-space turns then orient the graphic.
		yRotation = Quaternion.Euler(0.0f, 0.0f, 180.0f / Mathf.PI * Mathf.Atan2(-v.z, v.x));
		m_ConeGraphic.transform.rotation = yRotation;

		m_ConeGraphic.transform.Rotate(Vector3.up, 90.0f, Space.World);
		m_ConeGraphic.transform.Rotate(Vector3.forward, 90.0f, Space.World);
	}
	
	public override void Disable()
	{
		m_ConeGraphic.gameObject.SetActive(false);
		base.Disable();
	}
}
