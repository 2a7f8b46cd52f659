/*
 * Displays one skill in the cheat skill list and passes its up and down presses to
 * CheatManagerSkillGiver, refreshing the level label after each press. LoadUpSkill must run first,
 * because the click handlers use the skill and manager it stores.
 */
using UnityEngine;

public class SingleSkillCheatGUI : MonoBehaviour
{
    [HideInInspector]
    public CheatManagerSkillGiver m_SkillManager;
    public UISprite m_Icon;
    public UILabel m_LevelLabel;
    public UILabel m_NameLabel;

    protected DatabaseSkill m_Skill;

    private void ClickedUp()
    {
        m_SkillManager.LevelUpSkill(m_Skill.GetSkillTag());
        UpdateLevelLabel();
    }

    private void ClickedDown()
    {
        m_SkillManager.LevelDownSkill(m_Skill.GetSkillTag());
        UpdateLevelLabel();
    }

    public void LoadUpSkill(DatabaseSkill a_Skill, CheatManagerSkillGiver a_SkillManager)
    {
        m_Skill = a_Skill;
        m_SkillManager = a_SkillManager;

        m_NameLabel.text = a_Skill.GetSkillName();
        m_Icon.spriteName = a_Skill.Get2DIconName();
        UpdateLevelLabel();
    }

    private void UpdateLevelLabel()
    {
        if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_AttainedSkills.ContainsKey(m_Skill.GetSkillTag()))
        {
            // Stored levels are zero-based, so the label shows one more; an unattained skill shows
            // 0, so the label runs from 0 to 4.
            m_LevelLabel.text = (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_AttainedSkills[m_Skill.GetSkillTag()] + 1).ToString();
        }
        else
        {
            m_LevelLabel.text = "0";
        }
    }
}
