using UnityEngine;

public class SnowballMovement : MonoBehaviour
{
	private float m_RotateVelocity = 100.0f;
	
	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{
		// Spins in place about the diagonal axis at 100 degrees per second.
		this.transform.RotateAround( this.transform.position, new Vector3( 1.0f, 1.0f, 1.0f ), m_RotateVelocity*Time.deltaTime);	
	}
}
