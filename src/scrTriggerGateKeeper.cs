using UnityEngine;

public class scrTriggerGateKeeper : MonoBehaviour {

	public AttackableObject m_TargetAttackableUnit;
	public string tagName; // tag this for any other AI control that needs

	// Use this for initialization
	void Start () {
	
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == tagName) {
		}
	}
	
	/// <summary>
	/// Runs every physics step while something stays in the trigger.
	/// </summary>
	void OnTriggerStay(Collider other) {
		if (m_TargetAttackableUnit.CurrentHealth == 0) {
		}
	}
}
