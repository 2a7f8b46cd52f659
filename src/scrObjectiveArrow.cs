/*
 * Shows a spinning, bouncing arrow over an objective while in game and not over, either before the
 * start or when paused, and while the objective is absent or still has health. Activate and
 * Deactivate restore or zero the arrow's scale.
 */
using UnityEngine;

public class scrObjectiveArrow : MonoBehaviour {
	private Vector3 offset;
	private Vector3 savedScale;
	private float spinFactor = 100;
	private float bounceFactor = 2.0f;
	private float bounceSpeed = 1.0f;
	public GameObject arrow;
	public AttackableObject objective;
	protected scrTimeKeeper sTK;

	void Start () {
		offset = transform.position;	
		savedScale = arrow.transform.localScale;
		sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
		arrow.active = false;
	}
	
	void Update () {
		if(((objective != null && objective.CurrentHealth > 0.0f) || objective == null) && sTK.b_inGame && !sTK.b_gameOver && (!sTK.b_gameStarted || sTK.b_paused)) {
			arrow.active = true;
			arrow.transform.Rotate(0.0f,spinFactor*sTK.f_realDeltaTime,0.0f);
			// Uses real time so the arrow keeps bouncing while paused; with bounceSpeed 1, one
			// bounce cycle takes two seconds.
			arrow.transform.localPosition = new Vector3(0.0f,bounceFactor*Mathf.Sin(sTK.f_realTime*Mathf.PI*bounceSpeed),0.0f);
		} else {
			arrow.active = false;
		}
	}
	
	public void Activate() {
		arrow.transform.localScale = savedScale;
	}
	
	public void Deactivate() {
		arrow.transform.localScale = Vector3.zero;
	}
}
