/*
 * Stores the object's position in pos whenever the component is enabled.
 */
using UnityEngine;

public class scrMovePathEffect : MonoBehaviour {
	protected Vector3 pos; 
	protected Vector3 lastPos; 
	
	public LineRenderer line; 

	void OnEnable () {
		pos = transform.position;
	}
	
	void Update () {
	}
}
