/*
 * Removes a debris piece once it has moved distThresh from its starting point. It waits dieDelay
 * seconds, shrinks to nothing over one second, then destroys itself.
 */
using UnityEngine;

public class scrCrumbleDebris2 : MonoBehaviour {
	
	
	public float dieDelay = 5f;
	public float distThresh = 0.5f;
	
	protected bool dying;
	protected float dieTimer;
	protected Vector3 originPos;
	protected Vector3 originScale;
	
	void Start () {
		originPos = this.transform.position;
		originScale = this.transform.localScale;
	}
	
	void Update () {
		if(!dying){
			if((originPos-this.transform.position).magnitude >= distThresh){
				dying = true;
			}
		} 
		
		if(dying){
			dieTimer += Time.deltaTime;
			if(dieTimer > dieDelay+1f){
				Destroy(this.gameObject);
			} else if(dieTimer > dieDelay){
				// With dieDelay 5, at 5.5 seconds the scale is half the original.
				float newScale = 1f-(dieTimer-dieDelay);
				this.transform.localScale = newScale*originScale;
			}
		}
	}
}
