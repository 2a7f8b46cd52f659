/*
 * Shakes the scene's orbit camera whenever this component or its object is disabled.
 */
using UnityEngine;

public class scrCameraShakeOnDisable : MonoBehaviour {
	
	void OnDisable () {
		scrOrbitCameraController oCC = FindObjectOfType(typeof(scrOrbitCameraController)) as scrOrbitCameraController;
		oCC.Shake();
	}
}
