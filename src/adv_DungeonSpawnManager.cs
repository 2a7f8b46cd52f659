/*
 * Holds per-dungeon spawn data. Awake registers the static instance, creates the dictionaries and
 * picks one of five difficulty curves at random. Start then totals the current-step objectives of
 * every active quest into counts of interactive objects and enemies to spawn, keyed by subject
 * tag.
 */
using UnityEngine;
using System.Collections.Generic;

public class adv_DungeonSpawnManager : MonoBehaviour
{
    public AnimationCurve m_DifficultyCurve;
    public AnimationCurve m_DifficultyCurve2;
    public AnimationCurve m_DifficultyCurve3;
    public AnimationCurve m_DifficultyCurve4;
    public AnimationCurve m_DifficultyCurve5;

    public string[] m_TrashMobs;

    /// <summary>
    /// This is set in Awake, so a later instance overwrites it.
    /// </summary>
    public static adv_DungeonSpawnManager m_DungeonSpawnManager;

    AnimationCurve m_CurrentCurve;

    float m_DungeonBaseLevel = 1.0f;

    string m_BossString;
    int m_NumTreasureChests = 0;

    public Dictionary<string, int> m_EnemiesToSpawn;

    public Dictionary<string, int> m_InteractiveObjectsToSpawn;
    Dictionary<int, string[]> m_SavedEnemySpawns;
    Dictionary<int, string[]> m_SavedObjectSpawns;
    float m_ProgressionOnCurve = 0.0f;


    int m_BossIndex = 0;
    int[] m_TreasureChestIndexes;
    void Awake()
    {
        m_DungeonSpawnManager = this;
        m_EnemiesToSpawn = new Dictionary<string, int>();
        m_InteractiveObjectsToSpawn = new Dictionary<string, int>();
        m_SavedEnemySpawns = new Dictionary<int, string[]>();
        m_SavedObjectSpawns = new Dictionary<int, string[]>();
        // Random.Range with ints excludes the maximum, so curveNum is 0 to 4 and each curve is
        // equally likely.
        int curveNum = Random.Range(0, 5);
        switch (curveNum)
        {
            case 0: m_CurrentCurve = m_DifficultyCurve; break;
            case 1: m_CurrentCurve = m_DifficultyCurve2; break;
            case 2: m_CurrentCurve = m_DifficultyCurve3; break;
            case 3: m_CurrentCurve = m_DifficultyCurve4; break;
            case 4: m_CurrentCurve = m_DifficultyCurve5; break;
        }
        
    }
    void Start()
    {
        PopulateArrays();
    }

    void PopulateArrays()
    {

        foreach (KeyValuePair<string, adv_Quest> q in adv_QuestManager.m_QuestManager.ActiveQuests)
        {
            // Only objectives of each quest's current step are counted; types other than interact
            // and kill are ignored.
            foreach (adv_QuestObjective obj in q.Value.m_QuestSteps[q.Value.GetCurrentStep()].m_Objectives)
            {
                switch (obj.m_Type)
                {
                    case adv_QuestStructs.ObjectiveTypes.INTERACT_OBJECT:
                        // Active objectives sharing a subject tag add their target numbers together.
                        m_InteractiveObjectsToSpawn[obj.m_SubjectTag] = (m_InteractiveObjectsToSpawn.ContainsKey(obj.m_SubjectTag) ? m_InteractiveObjectsToSpawn[obj.m_SubjectTag] : 0) + obj.m_TargetNumber;
                        break;
                    case adv_QuestStructs.ObjectiveTypes.KILL_ENEMY:
                        // Kill objectives are summed the same way: two objectives for one tag with
                        // targets 3 and 2 give 5.
                        m_EnemiesToSpawn[obj.m_SubjectTag] = (m_EnemiesToSpawn.ContainsKey(obj.m_SubjectTag) ? m_EnemiesToSpawn[obj.m_SubjectTag] : 0) + obj.m_TargetNumber;
                        break;
                }
            }
           
        }
    }
    public void SpawnEnemies(int a_TileIndex)
    {
    }

    private string GetNewEnemyID(float a_Rank, float a_Difficulty)
    {
        // The product of rank and difficulty picks the enemy. Below 0.7, for example rank 0.5 with
        // difficulty 1, gives the first id; 0.7 and above gives the second.
        if (a_Difficulty * a_Rank < 0.7f)
        {
            return "Scarab Beetle";
        }
        else
        {
            return "Skullen";
        }
    }

    public void UpdateSavedEnemySpawns(int a_TileIndex)
    {
    }
}
