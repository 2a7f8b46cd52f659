using UnityEngine;
using JALVIBEXTools.Enums;

/// <summary>
/// Helper purely use to pass in information from the quest hut
/// to the quest manager, before the quest manager has been instantiated
/// and after the quest hut had been deleted in another scene. The information
/// isn't saved into databases, because it isn't wanted after the quest has been committed to once
/// (It can't be un-committed to).
/// </summary>
public class StartQuestInfo
{
    /// <summary>
    /// Plain data holder filled once by the constructor; nothing here validates the values, so
    /// callers must pass the final quest settings.
    /// </summary>
    public QuestTier m_Tier;
    public int m_Cost;
    public string m_ObjectiveType;
    public EPetSpecies m_PetSpecies;
    public EPlayerClass m_PlayerClass;
    public int m_PlayerLevel;
    public string m_EnvironmentName;
    public string m_QuestName;

    /// <summary>
    /// Arguments map one-to-one onto the public fields in the same order; a_eClass and a_Level
    /// become m_PlayerClass and m_PlayerLevel.
    /// </summary>
    public StartQuestInfo(
        QuestTier a_QuestTier, 
        int a_Cost, 
        string a_ObjectiveType, 
        EPetSpecies a_PetSpecies, 
        EPlayerClass a_eClass, 
        int a_Level, 
        string a_EnvironmentName,
        string a_QuestName)
    {
        m_Tier = a_QuestTier;
        m_Cost = a_Cost;
        m_ObjectiveType = a_ObjectiveType;
        m_PetSpecies = a_PetSpecies;
        m_PlayerClass = a_eClass;
        m_PlayerLevel = a_Level;
        m_EnvironmentName = a_EnvironmentName;
        m_QuestName = a_QuestName;
    }
}
