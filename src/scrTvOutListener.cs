using UnityEngine;

public class scrTvOutListener : MonoBehaviour {

	public Camera[] cameras;

	protected float cy; 
	protected float ch;	// scale for scrubbing the bottom bar off
	 
	// Use this for initialization
	void Start () {
		
		cameras = gameObject.GetComponentsInChildren<Camera>(true);
		
		cy = .125f;
		ch = .75f;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnEnable() {
		#if UNITY_EDITOR
		#elif UNITY_IPHONE
		iOSTVOutController.screenMirroringDidStartEvent += screenMirroringDidStartEvent;
		iOSTVOutController.screenMirroringDidStopEvent += screenMirroringDidStopEvent;
		#endif
		
	}

	void OnDisable() {
		#if UNITY_EDITOR
		#elif UNITY_IPHONE
		iOSTVOutController.screenMirroringDidStartEvent -= screenMirroringDidStartEvent;
		iOSTVOutController.screenMirroringDidStopEvent -= screenMirroringDidStopEvent;
		#endif
	}

	private void screenMirroringDidStartEvent() {
		// Enable slider bars
		foreach (Camera cm in cameras) {
			cm.fieldOfView *= ch;
			cm.rect = new Rect(0, cy, 1, ch);
		}
	}
	
	private void screenMirroringDidStopEvent() {
		foreach (Camera cm in cameras) {
			cm.fieldOfView /= ch;
			cm.rect = new Rect(0, 0, 1, 1);
		}
	}
}
