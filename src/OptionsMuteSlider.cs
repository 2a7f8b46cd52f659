/*
 * Acts as a mute toggle for a slider. The checkbox method is swapped on each call, so clicks
 * alternate between muting and restoring the value kept in PlayerPrefs.
 */
using UnityEngine;

public class OptionsMuteSlider : MonoBehaviour 
{
    public string           m_SaveString;
    public float            m_SetTo;

    public UISlider         m_Slider;
    public UICheckbox       m_Checkbox;

    void Start()
    {
        if(PlayerPrefs.HasKey(m_SaveString))
        {
            m_Slider.sliderValue = PlayerPrefs.GetFloat(m_SaveString);
        }
        else
        {
            m_Slider.sliderValue = 1.0f;
        }
    }

    /// <summary>
    /// Saves the current value under m_SaveString before moving the slider to m_SetTo, so the next
    /// click can restore it.
    /// </summary>
    public void ResetSlider()
    {
        PlayerPrefs.SetFloat(m_SaveString, m_Slider.sliderValue);
        m_Slider.sliderValue = m_SetTo;
        m_Checkbox.functionName = "SetSlider";
    }
        
    /// <summary>
    /// Restores the saved value, or 1.0 if nothing was saved, and arms the checkbox to mute again.
    /// </summary>
    public void SetSlider()
    {
        if(PlayerPrefs.HasKey(m_SaveString))
        {
            m_Slider.sliderValue = PlayerPrefs.GetFloat(m_SaveString);
        }
        else
        {
            m_Slider.sliderValue = 1.0f;
        }
            
        m_Checkbox.functionName = "ResetSlider";
    }
}
