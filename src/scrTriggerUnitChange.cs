/*
 * When an object tagged enemyTag enters this trigger, spawns a copy of goChangeTo placed like the
 * template (same parent and local position), not at the entering object.
 */
using UnityEngine;

public class scrTriggerUnitChange : MonoBehaviour {

	public GameObject goChangeTo;
	public string enemyTag;
	
	// Use this for initialization
	void Start () {
	
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == enemyTag) {
			SpawnNewUnit(1);
			Interaction_Patrol ai = other.gameObject.GetComponent("Interaction_Patrol") as Interaction_Patrol;
		}
	}
		
	/// <summary>
	/// Scales the copy's SteeringAgentComponent.m_maxSpeed; the trigger passes 1, which leaves it
	/// unchanged.
	/// </summary>
	private void SpawnNewUnit(float speedModifier) {
		if (goChangeTo != null) {
			GameObject newUnit = (GameObject)GameObject.Instantiate(goChangeTo);
			newUnit.transform.parent = goChangeTo.transform.parent;
			newUnit.transform.localPosition = goChangeTo.transform.localPosition;
			Interaction_Patrol ai = newUnit.GetComponentInChildren<Interaction_Patrol>();
			SteeringAgentComponent steering = ai.GetComponent("SteeringAgentComponent") as SteeringAgentComponent;
			steering.m_maxSpeed *= speedModifier;
		}
	}
}
