/*
 * Fills the skill cheat rows with the unlockable skills and changes the player's stored skill
 * levels when a row's buttons are pressed. Levels in m_AttainedSkills run from 0 to 3, and a
 * missing key means the skill is not attained; SingleSkillCheatGUI shows each level one higher.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheatManagerSkillGiver : MonoBehaviour
{
    public SingleSkillCheatGUI[] m_SkillGUI;

    private void OnEnable()
    {
        List<DatabaseSkill> availableSkills = SkillRewardsManager.instance.GetAllUnlockableSkills(false);
        // Rows are filled in list order, so m_SkillGUI needs at least as many entries as there are
        // unlockable skills.
        for (int i = 0; i < availableSkills.Count; ++i)
        {
            m_SkillGUI[i].LoadUpSkill(availableSkills[i], this);
        }
    }

    public void LevelUpSkill(string a_SkillTag)
    {
        // An unattained skill is added at level 0; an attained one goes up by one until level 3,
        // after which presses do nothing.
        if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_AttainedSkills.ContainsKey(a_SkillTag))
        {
            if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_AttainedSkills[a_SkillTag] < 3)
            {
                PersistentPlayerData.m_PlayerData.m_PlayerCombat.SetAttainedSkill(a_SkillTag, PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_AttainedSkills[a_SkillTag] + 1, false, false);
            }
        }
        else
        {
            PersistentPlayerData.m_PlayerData.m_PlayerCombat.SetAttainedSkill(a_SkillTag, 0, false, false);
        }
    }

    public void LevelDownSkill(string a_SkillTag)
    {
        if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_AttainedSkills.ContainsKey(a_SkillTag))
        {
            // Above 0 the level drops by one; at 0 the skill is removed and the first of the four
            // equipped slots holding it is emptied; an unattained skill is left alone.
            if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_AttainedSkills[a_SkillTag] > 0)
            {
                PersistentPlayerData.m_PlayerData.m_PlayerCombat.SetAttainedSkill(a_SkillTag, PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_AttainedSkills[a_SkillTag] - 1, false, true);
            }
            else
            {
                PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_AttainedSkills.Remove(a_SkillTag);
                for (int i = 0; i < 4; ++i)
                {
                    if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[i] == a_SkillTag)
                    {
                        PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[i] = string.Empty;
                        break;
                    }
                }
            }
        }
    }

    private void Close()
    {
        gameObject.SetActive(false);
    }
}
