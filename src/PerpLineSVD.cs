/*
 * Places a line marker at the tapped ground point, turned toward this object, with an optional
 * range circle, and feeds that point into the base confirm flow. OnEnable shows and sizes the
 * graphics, caches the line's transform and runs one Update. That Update raycasts the Ground layer
 * and repositions the line through FacePoint.
 */
using UnityEngine;
using Json = JsonFx.Json;

public class PerpLineSVD : SkillVisualData
{
    public float m_TargettingRange;
    public float m_LineLength;
    public float m_LineWidth;
	public UISprite m_LineGraphic;
	public UISprite m_RangeCircleGraphic;
	
	// CACHE, don't serialise
	private Transform m_LineGraphicTransform;
		
    public override void OnEnable() {
        base.OnEnable();
		
        m_LineGraphic.gameObject.SetActive(true);
		if (m_RangeCircleGraphic != null) {
			m_RangeCircleGraphic.gameObject.SetActive(true);
		}
		// Must be set before the Update call below, since FacePoint reads it.
		m_LineGraphicTransform = m_LineGraphic.transform;
		if (m_RangeCircleGraphic != null) {
			// The diameter is twice the line length: length 3 gives scale (6,6,1).
			m_RangeCircleGraphic.transform.localScale = new Vector3(m_LineLength * 2, m_LineLength * 2, 1);
		}
		m_LineGraphicTransform.localScale = new Vector3(m_LineWidth, m_LineLength, 1);
			
        Update();
    }

    public override void Update() {
        TouchInputManager.InputState a_InputState = new TouchInputManager.InputState();
		
		if (m_RangeCircleGraphic != null) {
			// Pitch 90 lays the circle flat; its yaw is the negated local yaw of this object's
			// parent.
			m_RangeCircleGraphic.transform.localEulerAngles = new Vector3(90, -transform.parent.localEulerAngles.y, 0);
		}
		
        int iGroundLayerMask = 1 << LayerMask.NameToLayer("Ground");
        if (TouchInputManager.GetDown(out a_InputState, true, iGroundLayerMask, true)) {
			if (a_InputState.Hit != null) {
				m_SkillInput.m_TargetedPostion = a_InputState.RayHitData.point;
				m_TargetPosSet = true;
				
				if (!m_OniOS) {
					Confirm();
				}
			}
        }

        FacePoint(a_InputState.RayHitData.point);
		
		// Now check for iOS style firing otherwise
		if (m_OniOS && m_TargetPosSet) {
			if (TouchInputManager.JustUp()) {
				Confirm();
			}
		}
    }

    void FacePoint(Vector3 a_Position) {
        m_LineGraphicTransform.position = a_Position;
        
        Vector3 vLocalPos = m_LineGraphicTransform.localPosition;
        // Dropping local y keeps the line at its parent's level rather than at the hit height.
        vLocalPos.y = 0;
        m_LineGraphicTransform.localPosition = vLocalPos;

        m_LineGraphicTransform.LookAt(transform.position);
        m_LineGraphicTransform.Rotate(Vector3.up, 90); // Change to landscape
        m_LineGraphicTransform.Rotate(Vector3.right, 90); // Lay onto the floor
    }

    public override void Disable() {
        m_LineGraphic.gameObject.SetActive(false);
		if (m_RangeCircleGraphic != null) {
			m_RangeCircleGraphic.gameObject.SetActive(false);
		}
        base.Disable();
    }
}
