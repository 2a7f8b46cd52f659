/*
 * Moves the camera each frame, after other updates, so it sits behind and above the player. Its x
 * and z follow the PlayerController's transform at a fixed distance, and its height eases toward a
 * separate target object's y plus an offset. Zoom switches between the full distance and 70
 * percent of it. Start needs both targets assigned.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
	public PlayerController target = null;
	public GameObject gameObjectTarget = null;
	protected Transform m_Transform = null;
	protected Transform m_TargetTransform = null;
	protected Transform m_GOTargetTransform = null;
	public float distance = 3.0f;
	public float height = 1.5f;
	public float heightDamping = 3.0f;
	public float distanceDamping = 10.0f;

	private bool isZoomed = false;

	void Start()
	{
		m_Transform = transform;
		m_TargetTransform = target.transform;
		m_GOTargetTransform = gameObjectTarget.transform;

		// Set Initial distance
		Vector3 v3Dist = m_TargetTransform.position - Vector3.forward * distance;
		m_Transform.position = v3Dist;
	}

	void LateUpdate()
	{
		if (!target || PlayerController.instance.GamePaused) {
			return;
		}

		// The lerp factor is heightDamping times deltaTime. At 3 and 60 fps, that closes about 5%
		// of the height gap each frame.
		float wantedHeight = m_GOTargetTransform.position.y + height;
		
		float currentHeight = m_Transform.position.y;
		
		// Damp the position's y angles
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

		float newDistance = distance * 0.7f;
		float currentDistance = m_TargetTransform.position.z - transform.position.z;
		
		// The switch is instant, with no easing. A distance of 3 becomes 2.1 when zoomed.
		if(isZoomed)
		{
			currentDistance = newDistance;
		}
		else
		{
			currentDistance = distance;
		}

		Vector3 newView = m_TargetTransform.position - Vector3.forward * currentDistance;
		newView.y = currentHeight;
		// Viewport fix
		newView.x -= 0.16f;
		m_Transform.position = newView;

	}

	public void Zoom(bool value)
	{
		isZoomed = value;
	}
}
