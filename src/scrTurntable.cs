using UnityEngine;

public class scrTurntable : MonoBehaviour {

	protected scrTimeKeeper sTK;
	public float spinFactor = 30f;
	
	// Use this for initialization
	void Start () {
		sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
	}
	
	// Update is called once per frame
	void Update () {
		// Real delta keeps turning while the game is paused.
		transform.Rotate(0, spinFactor * sTK.f_realDeltaTime, 0);
	}
}
