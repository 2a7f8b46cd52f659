using UnityEngine;

/// <summary>
/// Class used to Generate the Dynamic daily Quests
/// </summary>
public class QuestGenerator : MonoBehaviour
{
    public void GenerateQuests()
    {
    }
}
