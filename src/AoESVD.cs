/*
 * Shows a ground-targeting marker for an area skill and moves it to wherever the pointer ray hits
 * the Ground layer, storing each pressed point as the skill's target. OnEnable sizes the marker
 * from m_AoERadius and then runs Update once, so the marker is placed straight away.
 */
using UnityEngine;

public class AoESVD : SkillVisualData
{
	public float m_TargettingRange;
	public float m_AoERadius;
	public UISprite m_AoEGraphic;
	
	public override void OnEnable()
	{
		base.OnEnable();
		m_AoEGraphic.gameObject.SetActive(true);
		
		m_AoEGraphic.gameObject.transform.localScale = new Vector3(m_AoERadius, m_AoERadius, m_AoERadius);
		
		// Rotate is relative, so this guard keeps repeated enables from stacking the two 90-degree
		// turns.
		if(m_Initialised == false) {
			m_AoEGraphic.transform.Rotate(Vector3.up, 90.0f);
			m_AoEGraphic.transform.Rotate(Vector3.right, 90.0f);

			m_Initialised = true;
		}

		Update();
	}
	
	public override void Update()
	{

		TouchInputManager.InputState touch = new TouchInputManager.InputState();

		int layerMask = 1 << LayerMask.NameToLayer("Ground");
		
		if(TouchInputManager.GetDown(out touch, true, layerMask, true) && touch.Hit != null) {

			m_SkillInput.m_TargetedPostion = touch.RayHitData.point;
			m_TargetPosSet = true;


			if(!m_OniOS) Confirm(); //if we are not on ios auto confirm actives on input
		}

		FacePosition(touch.RayHitData.point);

		// With m_OniOS set, confirmation waits for the touch to lift after a target was chosen;
		// otherwise the press itself already confirmed.
		if(m_OniOS && m_TargetPosSet && TouchInputManager.JustUp()) {
			Confirm();
		}
	}
	
	private void FacePosition(Vector3 a_Position) {
		
		m_AoEGraphic.gameObject.transform.position = a_Position;
	}
	
	public override void Disable()
	{
		m_AoEGraphic.gameObject.SetActive(false);
		base.Disable();
	}
}
