using UnityEngine;

// Used to trigger an animation on one global item - legacy

public class scrTriggerAnimWithTag : MonoBehaviour {

	public string tagName;
	public string animName;
	public Animation animObject;
	
	private int count;
	public int triggerCount = 1;
	
	void Start () {
		count = 0;
	}

	void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == tagName) {
			count++;
			// Fires on every triggerCount-th matching entry, then counts from zero again.
			if (count == triggerCount) {
				animObject.Play(animName);
				count = 0;
			}
		}
	}
}
