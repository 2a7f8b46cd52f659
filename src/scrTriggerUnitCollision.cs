/*
 * When an enemy-tagged unit enters the trigger and both units are alive, goMyself and that unit
 * each take one hit; goMyself entering its own trigger is ignored.
 */
using UnityEngine;

public class scrTriggerUnitCollision : MonoBehaviour {

	public GameObject goMyself;
	public string enemyTag;
	
	protected AttackableObject m_MyAttackableUnit;
	protected AttackableObject m_TargetAttackableUnit;
	
	// Use this for initialization
	void Start () {
		if (goMyself != null) {
			// Found once here; OnTriggerEnter relies on it for the health check.
			m_MyAttackableUnit = goMyself.GetComponent("AttackableObject") as AttackableObject;
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.gameObject != goMyself && other.gameObject.tag == enemyTag) {
			
			if (m_MyAttackableUnit.CurrentHealth <= 0) { return; }	// make sure only the live ones are checked
			
			m_TargetAttackableUnit = other.gameObject.GetComponent("AttackableObject") as AttackableObject;
			// The target is checked as well, so a dead or non-attackable enemy costs goMyself
			// nothing.
			if (m_TargetAttackableUnit != null && m_TargetAttackableUnit.CurrentHealth > 0) {
				m_MyAttackableUnit.TakeHit(null);
				m_TargetAttackableUnit.TakeHit(null);
			}
		}
	}
}
