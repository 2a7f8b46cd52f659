using UnityEngine;

public class SpawnOnDestroy : MonoBehaviour 
{
	public GameObject m_ThingToSpawn;
	public float m_AutoDestroyThingAfterSeconds = 0f;
	

	protected void OnDestroy()
	{
		// spawn a new one and destroy it after the timer is done
		Destroy(Instantiate(m_ThingToSpawn, transform.position, Quaternion.identity), m_AutoDestroyThingAfterSeconds);
	}
}
