/*
 * Holds the skill database list and chooses the next skill reward for the player. Awake registers
 * the instance and waits for the database to open, then fills m_DatabaseSkills and m_SkillTags
 * from it. GetNextAvailableSkill reads the player's attained skills (a tag-to-level dictionary)
 * and returns a tag and level pair. The first four rewards are fixed or per-class picks, and later
 * rewards are random choices of new skills or one-level upgrades. The tag lookups and
 * GetAllUnlockableSkills scan m_DatabaseSkills, so they depend on the database having opened
 * first.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillRewardsManager : MonoBehaviour
{
    /// <summary>
    /// Filled in the same order as m_DatabaseSkills, one tag per skill.
    /// </summary>
    public string[] m_SkillTags;
    public List<DatabaseSkill> m_DatabaseSkills;

    private static SkillRewardsManager _instance;

    /// <summary>
    /// Returns the instance set in Awake, or searches the scene if accessed earlier; it stays null
    /// when no such component exists.
    /// </summary>
    public static SkillRewardsManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (SkillRewardsManager)FindObjectOfType(typeof(SkillRewardsManager));
            }

            return _instance;
        }
    }

    void Awake()
    {
        // Overwrites any earlier instance, so the last one to wake is used.
        _instance = this;

        ListenForDatabaseOpenedEvent(OnDatabaseOpened);
    }

    /// <summary>
    /// Runs the action at once if the database is already open, otherwise subscribes it to the
    /// static open event; a null action is ignored.
    /// </summary>
    public void ListenForDatabaseOpenedEvent(System.Action a_ActionToCall)
    {
        if (a_ActionToCall == null)
        {
            return;
        }

        if (DatabaseManagerSpiritAnimals.IsDatabaseOpen())
        {
            a_ActionToCall();
        }
        else
        {
            DatabaseManagerSpiritAnimals.OnDatabaseOpened += a_ActionToCall;
        }
    }

    private void OnDatabaseOpened()
    {
        // Holds the database's list reference rather than building a new list.
        m_DatabaseSkills = DatabaseManagerSpiritAnimals.m_DatabaseData.m_SkillsDatabase;
        m_SkillTags = new string[m_DatabaseSkills.Count];

        for (int it = 0; it < m_SkillTags.Length; it++)
        {
            m_SkillTags[it] = m_DatabaseSkills[it].GetSkillTag();
        }
    }

    public KeyValuePair<string, int> GetNextAvailableSkill()
    {
        // Default pair with a null key and value 0; it is returned unchanged if the class check
        // below finds no match.
        KeyValuePair<string, int> skillToAdd = new KeyValuePair<string, int>();
        Dictionary<string, int> alreadyAttainedSkills = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_AttainedSkills;

        // The fixed order by count is: 0 gives charge, 1 gives heal, 2 gives a class animal skill
        // and 3 gives stickysap, all at level 0.
        if (alreadyAttainedSkills.Count == 0)
        {
            //AKA Level 1 Tutorial
            Debug.LogError("Error giving charge skill again? It should've been given in tutorial, unless the specs changed...");
            skillToAdd = new KeyValuePair<string, int>("charge", 0);
        }
        else if (alreadyAttainedSkills.Count == 1)
        {
            //Present Heal skill
            skillToAdd = new KeyValuePair<string, int>("heal", 0);
        }
        else if (alreadyAttainedSkills.Count == 2)
        {
            //Present Animal skill. We can use the player class to use the right animal skill
            int coinFlip = UnityEngine.Random.Range(0, 2);
            // coinFlip is 0 or 1 because the integer Random.Range excludes 2, and it chooses
            // between the class's two animal skills.
            if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.TRICKSTER)
            {
                if (coinFlip == 0)
                {
                    //Give Foxspeed
                    skillToAdd = new KeyValuePair<string, int>("foxspeed", 0);
                }
                else
                {
                    //Give Foxtail
                    skillToAdd = new KeyValuePair<string, int>("foxtail", 0);
                }
            }
            else if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.BRAWLER)
            {
                if (coinFlip == 0)
                {
                    //Give tigerclaw
                    skillToAdd = new KeyValuePair<string, int>("tigerclaw", 0);
                }
                else
                {
                    skillToAdd = new KeyValuePair<string, int>("getoverhere", 0);
                }
            }
            else if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.ICE_MYSTIC)
            {
                if (coinFlip == 0)
                {
                    //Give cascade
                    skillToAdd = new KeyValuePair<string, int>("cascade", 0);
                }
                else
                {
                    //Give iceberg
                    skillToAdd = new KeyValuePair<string, int>("iceberg", 0);
                }
            }
            else if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.REAVER)
            {
                if (coinFlip == 0)
                {
                    //Give poisonchain
                    skillToAdd = new KeyValuePair<string, int>("poisonchain", 0);
                }
                else
                {
                    //Give emberseed
                    skillToAdd = new KeyValuePair<string, int>("emberseed", 0);
                }
            }
            else if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.HUNTER)
            {
                if (coinFlip == 0)
                {
                    //Give aimedshot
                    skillToAdd = new KeyValuePair<string, int>("aimedshot", 0);
                }
                else
                {
                    //Give bananatoss
                    skillToAdd = new KeyValuePair<string, int>("bananatoss", 0);
                }
            }
            else if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.RAIN_DANCER)
            {
                if (coinFlip == 0)
                {
                    //Give thunderstorm
                    skillToAdd = new KeyValuePair<string, int>("thunderstorm", 0);
                }
                else
                {
                    //Give lifeleech
                    skillToAdd = new KeyValuePair<string, int>("lifeleech", 0);
                }
            }
            else
            {
                // For an unknown class the method returns the default pair (null key, level 0).
                Debug.LogError("[" + gameObject.name + "] ---- Unknown player class, cannot add additional skills!", gameObject);
            }
        }
        else if (alreadyAttainedSkills.Count == 3)
        {
            //Present StickySap since its the natural tutorial progression for 8-skill tutorial level
            skillToAdd = new KeyValuePair<string, int>("stickysap", 0);
        }
        else
        {

            //Find the current skill level (the highest level among the attained skills).
            int currentSkillLevel = -1;
            // Finds the highest attained level; the -1 start lets the first pair set it.
            foreach (var pair in alreadyAttainedSkills)
            {
                if (currentSkillLevel == -1 || pair.Value > currentSkillLevel)
                {
                    currentSkillLevel = pair.Value;
                }
            }

            //Add available skills from currentSkillLevel to list of available skills
            //Traverse through generic skill list instead of the databaseasset (to make sure they're available for us yet)
            //Prioritise current skill level, then traverse through database+ to get more skills from previous rows
            List<string> availableSkillTags = new List<string>();
            // At top level 0 with fewer than 8 skills, this offers every bestowal skill not yet
            // owned. Animal skills are limited to the player class's pair, and an unknown class
            // gets no animal skills.
            if (currentSkillLevel == 0 && alreadyAttainedSkills.Count < 8)
            {
                foreach (DatabaseSkill skill in m_DatabaseSkills)
                {
                    // Skills that are not bestowals are never offered.
                    if (skill.GetIsBestowal())
                    {
                        if (skill.GetSkillType() == DatabaseSkill.SkillType.ANIMAL)
                        {
                            if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.BRAWLER)
                            {
                                if (skill.GetSkillTag() != "getoverhere" && skill.GetSkillTag() != "tigerclaw")
                                {
                                    continue;
                                }
                            }
                            else if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.ICE_MYSTIC)
                            {
                                if (skill.GetSkillTag() != "cascade" && skill.GetSkillTag() != "iceberg")
                                {
                                    continue;
                                }
                            }
                            else if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.TRICKSTER)
                            {
                                if (skill.GetSkillTag() != "foxspeed" && skill.GetSkillTag() != "foxtail")
                                {
                                    continue;
                                }
                            }
                            else if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.REAVER)
                            {
                                if (skill.GetSkillTag() != "emberseed" && skill.GetSkillTag() != "poisonchain")
                                {
                                    continue;
                                }
                            }
                            else if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.HUNTER)
                            {
                                if (skill.GetSkillTag() != "aimedshot" && skill.GetSkillTag() != "bananatoss")
                                {
                                    continue;
                                }
                            }
                            else if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.RAIN_DANCER)
                            {
                                if (skill.GetSkillTag() != "thunderstorm" && skill.GetSkillTag() != "lifeleech")
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }

                        // Skills that are not animal skills reach this ownership check directly.
                        if (!alreadyAttainedSkills.ContainsKey(skill.GetSkillTag()))
                        {
                            availableSkillTags.Add(skill.GetSkillTag());
                        }
                    }
                }
            }

            //If all the skills in the playerdata dictionary are level X, then the next skillLevel (X+1) can be given out.
            bool areAllSkillsCurrentLevel = true;
            // A level-up needs exactly 8 skills, all at the top level. Example: 8 skills all at
            // level 1 raise currentSkillLevel to 2, and the loop below then offers those level-1
            // skills at level 2.
            if (alreadyAttainedSkills.Count == 8)
            {
                foreach (var pair in alreadyAttainedSkills)
                {
                    if (pair.Value != currentSkillLevel)
                    {
                        areAllSkillsCurrentLevel = false;
                    }
                }
            }
            else
            {
                areAllSkillsCurrentLevel = false;
            }
            if (areAllSkillsCurrentLevel)
            {
                currentSkillLevel++;
            }


            //Get from previous tiers if our current level is > 0
            if (currentSkillLevel != 0)
            {
                // Adds every skill one level below currentSkillLevel; returned with
                // currentSkillLevel, each one is a one-level upgrade. Example: levels {2, 2, 1, 1,
                // ...} offer the level-1 skills at level 2.
                foreach (var pair in alreadyAttainedSkills)
                {
                    if (pair.Value == currentSkillLevel - 1)
                    {
                        availableSkillTags.Add(pair.Key);
                    }
                }
            }

            //Get the lowest actually available level if both the above attempt came up with nothing...
            if (availableSkillTags.Count == 0)
            {
                // Fallback when nothing was found: 10 is only a start marker and is replaced by
                // the first pair. Example: levels {3, 1, 1, ...} find no level-2 skills, so the
                // level-1 skills are offered at level 2.
                int lowestAvailableSkillLevel = 10;
                foreach (var pair in alreadyAttainedSkills)
                {
                    if (lowestAvailableSkillLevel == 10 || pair.Value < lowestAvailableSkillLevel)
                    {
                        lowestAvailableSkillLevel = pair.Value;
                    }
                }
                foreach (var pair in alreadyAttainedSkills)
                {
                    if (pair.Value == lowestAvailableSkillLevel)
                    {
                        availableSkillTags.Add(pair.Key);
                    }
                }
                // This overrides the level worked out above, so the pick is always one above the
                // lowest level.
                currentSkillLevel = lowestAvailableSkillLevel + 1;
            }

            // The list has at least one entry here, because with four or more attained skills the
            // fallback adds the lowest-level ones whenever the earlier steps found nothing.
            int randomChoice = UnityEngine.Random.Range(0, availableSkillTags.Count);
            skillToAdd = new KeyValuePair<string, int>(availableSkillTags[randomChoice], currentSkillLevel);
        }

        return skillToAdd;
    }

    /// <summary>
    /// Linear scan of the database; returns string.Empty when no skill has the tag.
    /// </summary>
    public string GetSpriteNameFromTag(string a_Tag)
    {
        foreach (DatabaseSkill skill in m_DatabaseSkills)
        {
            if (a_Tag == skill.GetSkillTag())
            {
                return skill.Get2DIconName();
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Falls back to the tag itself when no skill matches.
    /// </summary>
    public string GetSkillNameFromTag(string a_Tag)
    {
        foreach (DatabaseSkill skill in m_DatabaseSkills)
        {
            if (a_Tag == skill.GetSkillTag())
            {
                return skill.GetSkillName();
            }
        }

        return a_Tag;
    }

    /// <summary>
    /// Uses the same bestowal and class-animal filter as the level-0 pass of GetNextAvailableSkill,
    /// but returns the skill objects. Passing false includes skills the player already owns.
    /// </summary>
    public List<DatabaseSkill> GetAllUnlockableSkills(bool a_HideAttained = true)
    {
        Dictionary<string, int> alreadyAttainedSkills = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_AttainedSkills;
        List<DatabaseSkill> skillsList = new List<DatabaseSkill>();

        foreach (DatabaseSkill skill in m_DatabaseSkills)
        {
            if (skill.GetIsBestowal())
            {
                if (skill.GetSkillType() == DatabaseSkill.SkillType.ANIMAL)
                {
                    if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.BRAWLER)
                    {
                        if (skill.GetSkillTag() != "getoverhere" && skill.GetSkillTag() != "tigerclaw")
                        {
                            continue;
                        }
                    }
                    else if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.ICE_MYSTIC)
                    {
                        if (skill.GetSkillTag() != "cascade" && skill.GetSkillTag() != "iceberg")
                        {
                            continue;
                        }
                    }
                    else if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.TRICKSTER)
                    {
                        if (skill.GetSkillTag() != "foxspeed" && skill.GetSkillTag() != "foxtail")
                        {
                            continue;
                        }
                    }
                    else if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.REAVER)
                    {
                        if (skill.GetSkillTag() != "emberseed" && skill.GetSkillTag() != "poisonchain")
                        {
                            continue;
                        }
                    }
                    else if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.HUNTER)
                    {
                        if (skill.GetSkillTag() != "aimedshot" && skill.GetSkillTag() != "bananatoss")
                        {
                            continue;
                        }
                    }
                    else if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass == (int)EPlayerClass.RAIN_DANCER)
                    {
                        if (skill.GetSkillTag() != "thunderstorm" && skill.GetSkillTag() != "lifeleech")
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }

                // This amounts to keeping the skill when attained skills are shown or when the
                // skill is not owned.
                if (!a_HideAttained ||
                    (a_HideAttained && !alreadyAttainedSkills.ContainsKey(skill.GetSkillTag())))
                {
                    skillsList.Add(skill);
                }
            }
        }
        return skillsList;
    }
}
