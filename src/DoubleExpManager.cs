/*
 * On start, checks whether the player's experience doubler is active. If so, it shows the
 * double-exp icon, swaps the three experience bar sprites to orange variants and sets the banner
 * text; otherwise it only clears the text. Later changes are not picked up.
 */
using UnityEngine;

public class DoubleExpManager : MonoBehaviour
{
    public GameObject m_doubleExpIcon;
    public UIFilledSprite m_ExpBarFinal;
    public UIFilledSprite m_ExpBarDynamic;
    public UIFilledSprite m_ExpBarStarting;
    public UILabel m_ExpDoubleText;

	// Use this for initialization
	void Start ()
    {
	    if(PersistentPlayerData.m_PlayerData.m_ExperienceMultiplierItemTrackingData.HasExperienceDoublerActive())
        {
            m_doubleExpIcon.SetActive(true);
            m_ExpBarFinal.spriteName = "Section_ExpBar_OrangeBar";
            m_ExpBarDynamic.spriteName = "Section_ExpBar_LightOrangeBar";
            m_ExpBarStarting.spriteName = "Section_ExpBar_OrangeBar";
            m_ExpDoubleText.text = "2x multiplier active!";
        }
        else
        {
            m_ExpDoubleText.text = string.Empty;
        }
	}
}
