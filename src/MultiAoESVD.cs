/*
 * Shows a set of ground markers for an area skill around the cursor's ground point, and feeds the
 * chosen point into the base confirm flow. OnEnable shows the active markers, reapplies the radius
 * and runs one Update so they appear in place at once. Only the first m_iActiveTargets entries of
 * m_TargetPoints are shown, moved or reported.
 */
using UnityEngine;
using Json = JsonFx.Json;

public class MultiAoESVD : SkillVisualData {
	[System.Serializable]
	public class AoETargetPoint {
		public UISprite m_AoEGraphic;
		public Vector3 m_vOffsetFromTarget = Vector3.zero;
		
		public void SetActive(bool a_bState) { m_AoEGraphic.gameObject.SetActive(a_bState); }
		public void SetRadius(float a_fRadius) { m_AoEGraphic.gameObject.transform.localScale = Vector3.one * a_fRadius; }
		
		public void UpdateWorldPosition(Vector3 a_vTarget, Vector3 a_vLookTarget, Quaternion a_qRotation) {
			// The offset is rotated before being added: a 90-degree yaw turns offset (1,0,0) into
			// target plus (0,0,-1).
			m_AoEGraphic.gameObject.transform.position = ((a_qRotation * m_vOffsetFromTarget) + a_vTarget);
			m_AoEGraphic.gameObject.transform.rotation = a_qRotation;
			
			// Only the height is zeroed, so LookAt aims at that point on the y=0 plane.
			Vector3 vDir = a_vLookTarget; vDir.y = 0f;
			m_AoEGraphic.gameObject.transform.LookAt(vDir); // Make graphic face where the cursor is
			m_AoEGraphic.gameObject.transform.Rotate(Vector3.up, 90); // Change to landscape
			m_AoEGraphic.gameObject.transform.Rotate(Vector3.right, 90); // Lay onto the floor
		}
	}
	
	public MultiAoESVD.AoETargetPoint[] m_TargetPoints;
	public float m_AoERadius;
	
	private Vector3 m_InputTarget;
	private int m_iActiveTargets = 1;
	
	public void SetInputTarget(Vector3 a_InputTarget) { m_InputTarget = a_InputTarget; }
	
	public void SetRadius(float a_fRadius) {
		if (a_fRadius < 0) {
			Debug.LogError("["+gameObject.name+"] MultiAoESVD.SetRadius() : Sorry, no imaginary radii are permitted in this establishment. "+
							"Passed value was ["+a_fRadius+"]", gameObject);
		}
		
		// Negative input is logged and then clamped: -2 gives radius 0, and every marker is scaled
		// to nothing.
		m_AoERadius = Mathf.Clamp(a_fRadius, 0, float.MaxValue);
		// Resizes every non-null entry, including those past the active count.
		for (int zz = 0; zz < m_TargetPoints.Length; zz++) {
			if (m_TargetPoints[zz] != null) {
				m_TargetPoints[zz].SetRadius(m_AoERadius);
			}
		}
	}
	
	public System.Collections.Generic.List<Vector3> GetActiveTargetPoints() {
		System.Collections.Generic.List<Vector3> vOutput = new System.Collections.Generic.List<Vector3>();
		
		// With three active and two entries, two are visited; null entries are skipped, so the
		// list can be shorter than the active count.
		int iMax = Mathf.Min(m_iActiveTargets, m_TargetPoints.Length);
		for (int zz = 0; zz < iMax; ++zz) {
			if (m_TargetPoints[zz] == null) {
				continue;
			}
			
			// Repositions each marker with this object's own rotation, not the cursor-facing one
			// that FacePosition uses.
			m_TargetPoints[zz].UpdateWorldPosition(m_InputTarget, transform.position, transform.rotation);
			vOutput.Add(m_TargetPoints[zz].m_AoEGraphic.gameObject.transform.position);
		}
		
		return vOutput;
	}
	
	// Returns false if a_iCount is invalid, else returns true.
	public bool SetGraphicCount(int a_iCount) {
		// Valid counts run from 1 to the array length; marker visibility is not changed here.
		if (a_iCount < 1) {
			return false;
		} else if (a_iCount > m_TargetPoints.Length) {
			return false;
		}
		
		m_iActiveTargets = a_iCount;
		return true;
	}
	
	public override void OnEnable() {
		base.OnEnable();
		
		SetGraphicStates(true);
		
		SetRadius(m_AoERadius);
		
		Update();
	}
	
	public override void Update() {
		TouchInputManager.InputState a_InputState = new TouchInputManager.InputState();
		int iGroundLayerMask = 1 << LayerMask.NameToLayer("Ground");
		if (TouchInputManager.GetDown(out a_InputState, true, iGroundLayerMask, true)) {
			if (a_InputState.Hit != null) {
				m_SkillInput.m_TargetedPostion = a_InputState.RayHitData.point;
				m_TargetPosSet = true;
				
				// Off iOS a press confirms at once; on iOS it waits for the release below.
				if (!m_OniOS) {
					Confirm();
				}
			}
		}
		
		FacePosition(a_InputState.RayHitData.point);
		
		// Now check for iOS style firing otherwise
		if (m_OniOS && m_TargetPosSet) {
			if (TouchInputManager.JustUp()) {
				Confirm();
			}
		}
	}
	
	private void FacePosition(Vector3 a_Position) {
		m_InputTarget = a_Position;
		
		int iMax = Mathf.Min(m_iActiveTargets, m_TargetPoints.Length);
		// Flattened so the turn is about the vertical only: a cursor straight along +z gives the
		// identity rotation, and offsets stay as authored.
		Vector3 vDir = m_InputTarget - transform.position; vDir.y = 0f;
		Quaternion qDir = Quaternion.FromToRotation(Vector3.forward, vDir);
		
		for (int zz = 0; zz < iMax; ++zz) {
			if (m_TargetPoints[zz] != null) {
				m_TargetPoints[zz].UpdateWorldPosition(m_InputTarget, transform.position, qDir);
			}
		}
	}
	
	private void SetGraphicStates(bool a_bState) {
		int iMax = Mathf.Min(m_iActiveTargets, m_TargetPoints.Length);
		for (int zz = 0; zz < iMax; ++zz) {
			if (m_TargetPoints[zz] != null) {
				m_TargetPoints[zz].SetActive(a_bState);
			}
		}
	}
	
	public override void Disable() { SetGraphicStates(false); base.Disable(); }
}
