/*
 * A singleton pause panel wires its four buttons to method names on given behaviours, which
 * UIButtonHandler invokes on release. Awake registers the instance and hides it. Initialise binds
 * the buttons, loads the three volume sliders from AudioHelper's current values, and shows the
 * panel. Close and DefaultClose only hide it.
 */
using UnityEngine;

public class PauseDialogue : MonoBehaviour
{
    public static PauseDialogue m_PauseDialogue;
    public UILabel Caption;
    public UIButtonHandler ResumeButton ;
    public UIButtonHandler RestartButton;
    public UIButtonHandler HelpButton;
    public UIButtonHandler ExitButton;
    
    public UISlider volumeSFX;
    public UISlider volumeMusic;
	public UISlider volumeVO;
	
    // Use this for initialization
    public void Awake()
    {
        // A duplicate only logs an error; the newer instance still becomes the static reference.
        if (m_PauseDialogue != null)
        {
            if (m_PauseDialogue != this)
            {
                Debug.LogError("Mutltiple instances of " + GetType() + " " + m_PauseDialogue.name + " and " + name);
            }
        }
        m_PauseDialogue = this;
        // The panel starts hidden until Initialise is called.
        Close();
    }

    public void Initialise(string resumeMethodToInvoke, MonoBehaviour resumeBehavior,
                           string restartMethodToInvoke, MonoBehaviour restartBehavior,
                            string helpMethodToInvoke, MonoBehaviour helpBehavior, 
                            string exitMethodToInvoke, MonoBehaviour exitBehavior)
    {
        // Writes go to the registered instance, not necessarily the component this is called on.
        if (m_PauseDialogue != null)
        {

            //Connect pause buttons to given methods and behaviors
            m_PauseDialogue.ResumeButton.scriptWithMethodToInvoke = resumeBehavior;
            m_PauseDialogue.ResumeButton.methodToInvoke = resumeMethodToInvoke;

            m_PauseDialogue.RestartButton.scriptWithMethodToInvoke = restartBehavior;
            m_PauseDialogue.RestartButton.methodToInvoke = restartMethodToInvoke;

            m_PauseDialogue.HelpButton.methodToInvoke = helpMethodToInvoke;
            m_PauseDialogue.HelpButton.scriptWithMethodToInvoke = helpBehavior;

            m_PauseDialogue.ExitButton.methodToInvoke = exitMethodToInvoke;
            m_PauseDialogue.ExitButton.scriptWithMethodToInvoke = exitBehavior;

            // Sliders are re-seeded each time the panel opens, so they show the current volumes;
            // nothing here writes slider changes back.
            m_PauseDialogue.volumeMusic.sliderValue = AudioHelper.MusicVolume;
            m_PauseDialogue.volumeSFX.sliderValue = AudioHelper.SFXVolume;
            m_PauseDialogue.volumeVO.sliderValue = AudioHelper.DialogueVolume;

            //let us see
            m_PauseDialogue.gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Static so callers need no reference; it does nothing if no instance has registered.
    /// </summary>
    public static void Close()
    {
        if (m_PauseDialogue != null)
        {
            m_PauseDialogue.gameObject.SetActive(false);
        }
    }

    public void DefaultClose()
    {
        gameObject.SetActive(false);
    }
}
