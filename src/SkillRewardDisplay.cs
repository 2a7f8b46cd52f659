/*
 * Shows the skill tooltip while the pointer is over the reward, the background is visible in its
 * panel and a skill is set; leaving the reward, or a hidden background, requests a delayed hide.
 */
using UnityEngine;

public class SkillRewardDisplay : MonoBehaviour
{
    // Variables
    public UILabel m_SkillDescription;
    public UISprite m_Icon;
    public UIWidget m_Background;
    [HideInInspector]
    public DatabaseSkill m_DBSkill;

    // Functions
    void OnHover(bool isOver)
    {
        if (isOver && m_Background.panel.IsVisible(m_Background))
        {
            if(m_DBSkill != null)
                HoverTooltip.instance.InitSkill(m_DBSkill);
        }
        else
        {
            HoverTooltip.instance.HideDelayed();
        }
    }
}
