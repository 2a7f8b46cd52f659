/*
 * Shows a stun countdown. TriggerStun activates m_Parent and sets both times; Update then drains
 * m_Duration by frame time, shows the remaining fraction on both bars and hides m_Parent when it
 * reaches zero.
 */
using UnityEngine;

public class StunMeter : MonoBehaviour
{
    public GameObject m_Parent;
    public UISlider m_LeftBar;
    public UISlider m_RightBar;
    public static StunMeter m_Instance;
    public float m_TotalTime;
    public float m_Duration;

    public void TriggerStun(float a_Duration)
    {
        m_Parent.SetActive(true);
        m_TotalTime = a_Duration;
        m_Duration = a_Duration;
    }

    void Awake()
    {
        m_Instance = this;
    }

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (m_Duration != 0)
        {
            // The clamp stops at exactly 0, which ends the countdown. For example, after
            // TriggerStun(2), 0.5 s later both bars read 0.75.
            m_Duration = Mathf.Clamp(m_Duration - Time.deltaTime, 0, 999);
            m_LeftBar.sliderValue = (m_Duration / m_TotalTime);
            m_RightBar.sliderValue = (m_Duration / m_TotalTime);
            if (m_Duration == 0)
                m_Parent.SetActive(false);
        }
	}
}
