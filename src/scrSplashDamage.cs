/*
 * Each time the object is enabled, hits every AttackableObject overlapping its SphereCollider
 * once, passing no damage source; without a SphereCollider nothing happens.
 */
using UnityEngine;

public class scrSplashDamage : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	void OnEnable() {
		SphereCollider sp = GetComponent<SphereCollider>();
		if (sp != null) {
			ProcessUnits(sp);
		}
	}
	
	private void ProcessUnits(SphereCollider splash) {
		// The mask 1 << 18 limits the search to layer 18.
		Collider[] colliders = Physics.OverlapSphere(splash.transform.position, splash.radius, 1 << 18);
		if (colliders.Length == 0) { return; }
		
		foreach(Collider col in colliders) {
			// see if its an Attackable object
			AttackableObject attackableObj = col.GetComponent("AttackableObject") as AttackableObject;
			if (attackableObj != null) {
				Debug.Break();
				attackableObj.TakeHit(null);
			}
		}
	}
}
