using UnityEngine;

/// <summary>
/// Holds references only; Start and Update do nothing.
/// </summary>
public class AnimationEventSystem : MonoBehaviour
{
    //Animations
    public Animation m_TargetAnim;

    public NavigationAgentComponent m_SteeringAgentComponent;

    //Use this for initialization
    void Start () {
	
	}
	
	//Update is called once per frame
	void Update () {
	}
}
