using UnityEngine;

/// <summary>
/// Visual projectile flying from origin to destination along an arc over a fixed duration, then
/// self-destroying.
/// </summary>
public class BananaTossInstance : MonoBehaviour
{
	// Init Variables
	UnityEngine.Vector3 m_vOrigin		= UnityEngine.Vector3.zero;
	UnityEngine.Vector3 m_vDestination	= UnityEngine.Vector3.zero;
	float				m_fDuration		= 1.0f;

	// Internal variables
	float				m_fTimer;
	bool				m_bInitiated;

	// data variables
	public float		m_fThrowHeight = 1.0f;

	public bool InitiateEffect( Vector3 a_vOrigin, Vector3 a_vDestination, float a_fDuration)
	{
		// Do not double init
		if (m_bInitiated)
		{
			return false;
		}

		m_bInitiated		= true;
		m_vOrigin			= a_vOrigin;
		m_vDestination		= a_vDestination;
		m_fDuration			= a_fDuration;

		m_fTimer			= 0f;

		// The object lives exactly the flight time, so it vanishes on arrival.
		Destroy(gameObject, a_fDuration);

		return true;
	}

	void Update()
	{
		// Add delta time
		if (scrTimeKeeper.Instance != null)
		{
			// Prefers the game's own time keeper so the arc follows its scaled time.
			m_fTimer += scrTimeKeeper.Instance.f_deltaTime;
		}
		else
		{
			m_fTimer += UnityEngine.Time.deltaTime;
		}


		// Get standard lerped location
		float fLerpFactor = m_fTimer / m_fDuration;
		fLerpFactor = UnityEngine.Mathf.Clamp01 (fLerpFactor);

		Vector3 vOldScale = gameObject.transform.localScale;
		Vector3 vNewPos   = Vector3.Lerp (m_vOrigin, m_vDestination, fLerpFactor);

		// Arc up during the lerp
		// Get 0-1 as well
		float fHeightOffset = UnityEngine.Mathf.Sin(fLerpFactor * 3.14159265358979323846264338327950f);
		// Make sure its positively clamped, it could be be scaling using the delta time
		fHeightOffset = UnityEngine.Mathf.Clamp01(fHeightOffset);

		// Scale with throwheight value first
		fHeightOffset *= m_fThrowHeight * vOldScale.y;

		// Modify final position with the final height offset
		vNewPos.y += fHeightOffset;
		
		// Apply position
		gameObject.transform.position = vNewPos;
	}

}
