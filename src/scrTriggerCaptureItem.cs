using UnityEngine;

// This script allows a capturable item to be captured by a thing (pecking something)

public class scrTriggerCaptureItem : MonoBehaviour {
	
	public bool isCaptured;
	public bool isReturned;
	public string tagName;
	public GameObject item;
	public GameObject returnedTo;

	protected Interaction_Patrol aiControl;
	private Vector3 offset;
	private scrTimeKeeper sTK;
	private float spinFactor = 100f;
	private float bounceFactor = .75f;
	private float bounceSpeed = 1f;
	
	// Use this for initialization
	void Start () {
		isCaptured = false;
		isReturned = false;
		sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
		// The item's starting local position is the centre of the bob.
		offset = item.transform.localPosition;
	}
	
	void Update () {
		if (isCaptured) {
			// put the capture item onto that thing
			transform.position = aiControl.transform.position;
		} else {
			// Spin and bob use real time, so they keep moving while the game is paused.
			item.transform.Rotate(0, spinFactor * sTK.f_realDeltaTime, 0);
			// Bobs up and down by bounceFactor with a period of 2/bounceSpeed seconds.
			item.transform.localPosition = offset + new Vector3(0, bounceFactor * Mathf.Sin(sTK.f_realTime * Mathf.PI * bounceSpeed), 0);
		}
	}
	
	void OnTriggerEnter(Collider other) {
		// Only the first tagged entrant captures; later ones are ignored until ItemDropped.
		if (!isCaptured && other.gameObject.tag == tagName) {
			// attach the ai
			aiControl = other.gameObject.GetComponent("Interaction_Patrol") as Interaction_Patrol;
			isCaptured = true;
		}
	}
	
	/// <summary>
	/// Clears capture only; isReturned and returnedTo stay set.
	/// </summary>
	public void ItemDropped() {
		isCaptured = false;
	}
}
