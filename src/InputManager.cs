using UnityEngine;

/// <summary>
/// Static actions for attack, skill slots and movement; GatherInput is empty, so nothing invokes
/// them here.
/// </summary>
public class InputManager : MonoBehaviour
{
    #region public methods
    public static System.Action BaseAttack;

    public static System.Action SkillSlot1;

    public static System.Action SkillSlot2;

    public static System.Action SkillSlot3;

    public static System.Action<Vector3> Movement;
    #endregion
    // Use this for initialization
    void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	    GatherInput();
	}

    void GatherInput()
    {
        
    }


}
