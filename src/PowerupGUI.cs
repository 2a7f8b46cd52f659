/*
 * One powerup slot: StartBuff shows the sprite and timer, Update counts down with Time.deltaTime
 * and shows whole seconds, and EndBuff hides the slot when time runs out. Hovering shows the buff
 * description.
 */
using UnityEngine;

public class PowerupGUI : MonoBehaviour 
{
    public UISprite m_GUISprite;
    public UILabel m_TimerLabel;
    public UILabel m_PowerupDescLabel;

    public string m_BuffDescription;

    public float m_Timer;
	
	// Update is called once per frame
	void Update () 
	{
        // A timer of zero or less means idle; EndBuff sets -1.
        if( m_Timer <= 0 )
            return;

        m_Timer -= Time.deltaTime;

        // Truncates toward zero, so 2.7 shows "2" and the last second shows "0".
        m_TimerLabel.text = ((int)m_Timer).ToString();

        if( m_Timer <= 0 )
        {
            EndBuff();
        }
	}

    public void StartBuff(string a_Description, float a_Duration )
    {
        // A new buff replaces a running one by ending it first. A duration of zero or less shows
        // the slot, but Update never counts it down or hides it.
        if( m_Timer > 0.0f )
        {
            EndBuff();
        }

        m_GUISprite.gameObject.SetActive(true);
        m_TimerLabel.gameObject.SetActive(true);
        
        m_BuffDescription = a_Description;
        m_Timer = a_Duration;
    }

    public void EndBuff()
    {
        m_BuffDescription = string.Empty;
        m_Timer = -1.0f;

        m_GUISprite.gameObject.SetActive(false);
        m_TimerLabel.gameObject.SetActive(false);
    }

    public void OnHover(bool isOver)
    {
        if(isOver)
        {
            m_PowerupDescLabel.text = m_BuffDescription;
            m_PowerupDescLabel.gameObject.SetActive(true);
        }
        else
        {
            m_PowerupDescLabel.text = string.Empty;
            m_PowerupDescLabel.gameObject.SetActive(false);
        }
    }
}
