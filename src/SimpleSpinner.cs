/*
 * Rotates about Z by m_SpinSpeed times scrTimeKeeper.Instance.f_realDeltaTime every frame.
 */
using UnityEngine;

public class SimpleSpinner : MonoBehaviour
{
	public float m_SpinSpeed = 250f;

	void Update ()
	{
		transform.Rotate( new Vector3( 0f, 0f, m_SpinSpeed * scrTimeKeeper.Instance.f_realDeltaTime ) );
	}
}
