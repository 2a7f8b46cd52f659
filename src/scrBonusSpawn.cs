/*
 * Pulls a spawned bonus object toward this object, starting along the x axis and steering more
 * tightly toward it each frame. The bonus is destroyed five seconds after spawning. All timing
 * uses the time keeper's game clock rather than Unity's Time.
 */
using UnityEngine;

public class scrBonusSpawn : MonoBehaviour {
	
	protected GameObject bonus;
	protected float flySpeed = 10f;
	protected float startTime;
	protected Vector3 runDir;
	protected float smooth = 50f;
	protected float smoothCurr;
	
	private scrTimeKeeper sTK;
	private Camera mainCamera;
	
	void Start () {
		startTime = 0f;
		mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
	}
	
	public void SpawnBonus(GameObject ps){
		bonus = ps;
		startTime = sTK.f_time;
		// The initial heading keeps only the x part of the direction to this object, scaled to
		// length 4.
		runDir = (this.transform.position-bonus.transform.position);
		runDir.y = 0;
		runDir.z = 0;
		runDir = runDir.normalized*4f;
		smoothCurr = 0;
	}
	
	void Update () {
		// A startTime of zero means idle; SpawnBonus sets it to the current game time.
		if(startTime>0){
			// Movement stops within 0.3 units, but destruction still waits for the five-second
			// timer.
			if((bonus.transform.position-this.transform.position).magnitude > 0.3f){
				float currSpeed = runDir.magnitude;
				currSpeed = Mathf.Lerp (currSpeed, flySpeed, sTK.f_deltaTime*2f);
				smoothCurr = Mathf.Lerp (smoothCurr, smooth, sTK.f_deltaTime*2f);
				// Speed eases toward flySpeed while the turn rate eases from zero toward smooth,
				// so early frames curve gently and later ones home in sharply.
				runDir = Vector3.Slerp(runDir, this.transform.position-bonus.transform.position, sTK.f_deltaTime*smoothCurr);
				runDir = runDir.normalized * currSpeed;
				bonus.transform.Translate(runDir*sTK.f_deltaTime*4f);
			}
			if(sTK.f_time > startTime + 5f){
				startTime = 0;
				Destroy(bonus.gameObject);
			}
		}
	}
}
