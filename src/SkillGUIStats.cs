/*
 * UI references for the skill tooltip, filled by HoverTooltip's InitSkill.
 */
using UnityEngine;

public class SkillGUIStats : MonoBehaviour
{
    public UILabel m_NameLabel;
    public UISprite m_SkillIcon;

    public UILabel m_LevelText;

    public UILabel m_Cost;
    public UILabel m_SkillType;
    public UILabel m_Description;
}
