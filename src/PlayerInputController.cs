/*
 * Player input controller exposing joystick, skill and interact entry points, each of which checks
 * the inherited suspend flag.
 */
using UnityEngine;

public class PlayerInputController : InputController
{  
    private void Start()
    {               
    }

    private void Update()
    {        
    }

    public Vector3 GetJoyStickInput()
    {
        // While input is suspended, movement is reported as zero.
        if (this.m_InputSuspended)
        {
            return Vector3.zero;
        }

        return Vector3.zero;
    }

    public void UseSkill1()
    {
        UseSkill("Skill1");
    }

    public void UseSkill2()
    {
        UseSkill("Skill1");
    }

    public void UseSkill3()
    {
        UseSkill("Skill1");
    }

    public void UseSkill4()
    {
        UseSkill("Skill1");
    }

    public void InteractButton()
    {
        // While input is suspended, the interact button does nothing.
        if (this.m_InputSuspended)
        {
            return;
        }
    }
}
