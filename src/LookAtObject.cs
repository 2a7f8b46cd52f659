using UnityEngine;

public class LookAtObject : MonoBehaviour {

	public Transform m_TransformToLookAt;

	// Update is called once per frame
	void Update () {

		// Turns the object so it faces the target's back direction, which copies the target's
		// orientation rotated 180° about its up axis, not toward its position.
		transform.LookAt( transform.position + ( m_TransformToLookAt.rotation * Vector3.back ), m_TransformToLookAt.rotation * Vector3.up );
	}
}
