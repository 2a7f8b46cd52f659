/*
 * Draws a line from this object toward the tapped ground point, with an optional range circle, and
 * feeds that point into the base confirm flow. OnEnable shows and sizes the graphics, resets the
 * line's rotation and the set-point flag, and runs one Update. That Update pins the line above
 * this object and swings it toward the ray point.
 */
using UnityEngine;
using Json = JsonFx.Json;

public class ProjLineSVD : SkillVisualData
{
    public float m_LineLength;
    public float m_LineWidth;
    public UISprite m_LineGraphic;
    public UISprite m_RangeCircleGraphic;
		
    public override void OnEnable() {
        base.OnEnable();

        m_LineGraphic.gameObject.SetActive(true);
        if (m_RangeCircleGraphic != null) {
            m_RangeCircleGraphic.gameObject.SetActive(true);
        }
        // Length is negated on y, flipping the sprite along its long axis.
        m_LineGraphic.transform.localScale = new Vector3(m_LineWidth, -m_LineLength, 1);

        if (m_RangeCircleGraphic != null) {
            m_RangeCircleGraphic.transform.localScale = new Vector3(m_LineLength * 2, m_LineLength * 2, 1);
        }

        m_LineGraphic.transform.rotation = Quaternion.identity;
        m_TargetPosSet = false;
			
        Update();
    }

    public override void Update() {
        // Re-pinned 0.2 above this object every frame.
        m_LineGraphic.transform.position = transform.position + Vector3.up * 0.2f;
        if (m_RangeCircleGraphic != null) {
            m_RangeCircleGraphic.transform.localEulerAngles = new Vector3(90, -transform.parent.localEulerAngles.y, 0);
        }

        TouchInputManager.InputState a_InputState = new TouchInputManager.InputState();
        int iGroundLayerMask = 1 << LayerMask.NameToLayer("Ground");
        // There is no Hit check here: any true result from GetDown records the ray point.
        if (TouchInputManager.GetDown(out a_InputState, true, iGroundLayerMask, true)){
			m_SkillInput.m_TargetedPostion = a_InputState.RayHitData.point;
			m_TargetPosSet = true;
			
			if (!m_OniOS) {
				Confirm();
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
        Vector3 vDir = a_Position - transform.position;

        Debug.DrawLine(a_Position, transform.position, Color.red);

        Quaternion q = new Quaternion();
        // Angle in the ground plane measured from +x: direction (1,0,1) gives 45 degrees about z
        // before the two fixed turns.
        q = Quaternion.Euler(0f, 0f, Mathf.Rad2Deg * Mathf.Atan2(vDir.z, vDir.x));

        m_LineGraphic.transform.rotation = q;
        m_LineGraphic.transform.Rotate(Vector3.up, -90);
        m_LineGraphic.transform.Rotate(Vector3.forward, 90);
    }

    public override void Disable() {
        m_LineGraphic.gameObject.SetActive(false);
        if (m_RangeCircleGraphic != null) {
            m_RangeCircleGraphic.gameObject.SetActive(false);
        }

        base.Disable();
    }
}
