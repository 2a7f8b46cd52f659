using UnityEngine;

// This script allows a capturable item to be returned to an item return area, for a ranch

public class scrTriggerCaptureItemReturned : MonoBehaviour {

	private scrTriggerCaptureItem item;

	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {}
	
	void OnTriggerEnter(Collider other) {
		// check the monster that entered
		if ((item = other.GetComponent("scrTriggerCaptureItem") as scrTriggerCaptureItem) != null) {
			// the item entered, see if its does an item
			if (item.isCaptured) {
				item.isReturned = true;
				item.returnedTo = this.gameObject;
			}
		}
	}
}
