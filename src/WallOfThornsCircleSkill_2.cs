using UnityEngine;

/// <summary>
/// Variant that rings the caster with eight walls, each at m_Distance out along the facing
/// direction.
/// </summary>
public class WallOfThornsCircleSkill_2 : WallOfThornsSkill_2
{
	// Effects
	public GameObject m_DangerZoneGameObject;	// Special circle attack red explosion.

	protected void SpawnCircularWallMesh()
	{
		for (int i = 0; i < 8; i++)
		{
			// Spawn wall mesh
			// and Rotate by 45 degrees at a time
			SpawnThornWallMesh(false);
			// Turns the owner 45 degrees after each wall; eight turns make 360, so the owner ends
			// facing the way it started.
			m_Owner.m_Transform.rotation *= Quaternion.Euler(0,45,0);
		}
	}

	void CreateDangerZone()
	{
		// Positions at the owner as is.
		GameObject dangerZone =(GameObject) Instantiate(m_DangerZoneGameObject, m_Owner.transform.position, Quaternion.identity);
		Destroy(dangerZone, 5.0f);

		// This is if it needs to be scalable.
		m_DangerZoneGameObject.transform.position = new Vector3(m_DangerZoneGameObject.transform.position.x, 0.0f, m_DangerZoneGameObject.transform.position.z);

		// Default proper radius to 1.
		m_DangerZoneGameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}
}
