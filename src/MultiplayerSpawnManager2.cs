/*
 * Moves enemies from an enemy pool into play in a multiplayer room. SpawnSubSpeciesPool fills a
 * pool for a sub-species. SpawnEnemy takes a free pooled unit, picks its position, rotation and
 * path index, and passes them with the unit's multiplayer ID to
 * MultiplayerPhotonManager.HostSpawnEnemy2. NetworkSpawnEnemy applies such a spawn to a given
 * combatant: it places, resets and activates it, then takes waypoints, and in AnD rooms stats,
 * from whichever room manager exists. A static instance, set in Awake or found lazily, gives
 * global access.
 */
using UnityEngine;

public class MultiplayerSpawnManager2 : MonoBehaviour
{
    public EnemyManager m_EnemyManager;

    private bool m_IsInRoom = false;

    public bool m_FinishedSpawningPools = false;
    public bool m_EnemiesLoaded = false;

    public bool m_HasSpawnedAnEnemy = false;

    private static MultiplayerSpawnManager2 _instance = null;
    /// <summary>
    /// Searches the scene only while no instance is stored; Awake overwrites the stored value, so
    /// the most recently awakened manager wins.
    /// </summary>
    public static MultiplayerSpawnManager2 instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (MultiplayerSpawnManager2)GameObject.FindObjectOfType(typeof(MultiplayerSpawnManager2));
            }
            return _instance;
        }
    }

    public EnemyManager GetEnemyManager()
    {
        return m_EnemyManager;
    }

    void Awake()
    {
        m_EnemiesLoaded = false;
        // An inspector-assigned manager takes priority. The methods below use m_EnemyManager
        // without null checks, so it must be set by here.
        if (m_EnemyManager == null)
        {
            m_EnemyManager = EnemyManager.m_Instance;
        }
        _instance = this;
    }

    void OnDestroy()
    {
        if (MultiplayerRoomManager.Instance != null)
        {
        }
    }

    public void CleanUpEnemySpawnManager()
    {
        Debug.Log("MultiplayerSpawnManager2::CleanUpMultiplayerSpawnManager2() - cleaning up MultiplayerSpawnManager2");
        m_EnemyManager.CleanUpEnemyManager(true);
    }

    public void SpawnSubSpeciesPool(DatabaseEnemySubSpecies ssData, int min, int max)
    {
        m_EnemyManager.InstantiateSubSpeciesPool(ssData, ssData.m_3DAsset.Asset3DGameObject, false, min, max, false);
    }

    public void SpawnEnemy(DatabaseEnemySubSpecies a_SubSpecies, SpawnArchetype a_Archetype, SpawnPoint a_SpawnPoint, bool a_Conqueror = true, int a_Path = -1, bool a_UseRadiusForPosition = true) {
        // A null result means no free pooled unit of that sub-species name, so only the warning
        // below happens and nothing is sent.
        AIController tempAIController = m_EnemyManager.GetAvailableEnemyOfType(a_SubSpecies.m_SubSpeciesName);
        if (tempAIController != null) {

            Vector3 tempSpawnPosition;
            if (a_UseRadiusForPosition) {
                // Offsets the spawn randomly within the spawn point's radius; with radius 3 and a
                // unit-circle sample of (0.5, -0.2), the 2D offset is (1.5, -0.6) before
                // FromVector2 turns it into a Vector3.
                tempSpawnPosition = a_SpawnPoint.transform.position + default(Vector3).FromVector2(PRNG.insideUnitCircle * a_SpawnPoint.GetRadius(), true);
            } else {
                tempSpawnPosition = a_SpawnPoint.transform.position;
            }
            Quaternion tempSpawndRotation = a_SpawnPoint.transform.rotation;
            Combatant tempCombatant = tempAIController.GetCombatant();

            // Outside AnD rooms, non-conqueror spawns shift the path by 2, so 0 and 1 become 2 and
            // 3, the GC short and long branches in NetworkSpawnEnemy. In AnD rooms the index is
            // used unchanged as an index into m_UnitSpawnPoints.
            if(AnD_RoomManager.Instance == null) {
                a_Path += a_Conqueror ? 0 : 2;
            }
            MultiplayerPhotonManager.Instance.HostSpawnEnemy2(tempCombatant.m_MultiplayerCombatantID, tempSpawnPosition, tempSpawndRotation, a_SubSpecies.m_SubSpeciesName, (int)a_Archetype, a_Path);

        } else
        {
            Debug.LogWarning("MultiplayerSpawnManager2::SpawnNewEnemyWave() - could not spawn enemy of type [ " + a_SubSpecies.m_SubSpeciesName + " ]: no valid prefab found");
        }
    }

    public void NetworkSpawnEnemy(Combatant a_CombatantToSpawn, Vector3 a_SpawnPosition, Quaternion a_SpawnRotation, string a_SubSpeciesName, SpawnArchetype a_SpawnArchetype, int a_Path)
    {
        // Set before any check, so it is true even when the combatant has no AIController.
        m_HasSpawnedAnEnemy = true;
        AIController AIScript = a_CombatantToSpawn.GetComponent<AIController>();
        if (AIScript != null)
        {
            UnitController mUnitController = AIScript.GetUnitController();
            if (mUnitController != null)
            {
                // Position and rotation are applied before the resets and activation below.
                mUnitController.GetTransform().position = a_SpawnPosition;
                mUnitController.GetTransform().rotation = a_SpawnRotation;
                a_CombatantToSpawn.Reset();
                AIScript.gameObject.SetActive(true);
                AIManager AIMScript = AIScript.GetComponent<AIManager>();
                if (AIMScript != null)
                {
                    AIMScript.Reset();
                }

                DatabaseEnemySubSpecies tempSpecies = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpecies(a_SubSpeciesName);
                a_CombatantToSpawn.Reinitialise(tempSpecies, a_SpawnArchetype);
                if (a_CombatantToSpawn.gameObject.name.Contains("Gary")) {
                    a_CombatantToSpawn.m_ImmuneToDamage = true;
                }

                WayPointWanderBehaviour wander = a_CombatantToSpawn.GetComponent<WayPointWanderBehaviour>();
                if (wander != null)
                {
                    wander.Reset();
                    MultiplayerRoomManager_Base.Instance.AttachUnitIcon(a_CombatantToSpawn);
                    if (MultiplayerRoomManager2.Instance != null)
                    {
                        // Path values outside 0 to 3 leave the waypoints as they were before this
                        // spawn.
                        if (a_Path == 0)
                        {
                            wander.m_WayPoints = MultiplayerRoomManager2.Instance.m_ConqShortWaypoints;
                        }
                        else if (a_Path == 1)
                        {
                            wander.m_WayPoints = MultiplayerRoomManager2.Instance.m_ConqLongWaypoints;
                        } else if (a_Path == 2) {
                            wander.m_WayPoints = MultiplayerRoomManager2.Instance.m_GCShortWaypoints;
                        } else if (a_Path == 3) {
                            wander.m_WayPoints = MultiplayerRoomManager2.Instance.m_GCLongWaypoints;
                        }
                    }
                    else if (AnD_RoomManager.Instance != null)
                    {
                        // Besides taking waypoints, AnD rooms replace the unit's stats: with
                        // m_UnitHealthMod 1.5, both max health values and both current health
                        // values become 9000. With m_UnitDamageMod 2, m_DamageAdd becomes 800.
                        wander.m_WayPoints = AnD_RoomManager.Instance.m_UnitSpawnPoints[a_Path].GetComponent<PathKeeper>().m_Waypoints;
                        a_CombatantToSpawn.MaxHealth = 6000f * AnD_RoomManager.Instance.m_UnitHealthMod;
                        a_CombatantToSpawn.m_LocalMaxHealth = 6000f * AnD_RoomManager.Instance.m_UnitHealthMod;
                        a_CombatantToSpawn.CurrentHealth = a_CombatantToSpawn.MaxHealth;
                        a_CombatantToSpawn.m_CurrentHealth = a_CombatantToSpawn.m_LocalMaxHealth;
                        a_CombatantToSpawn.m_DamageAdd = 400f * AnD_RoomManager.Instance.m_UnitDamageMod;
                        a_CombatantToSpawn.UnitMaxHealthChanged(a_CombatantToSpawn.m_LocalMaxHealth, a_CombatantToSpawn.m_LocalMaxHealth);
                    }
                }
                // Clears the previous target and detection trigger, since pooled units are reused
                // from earlier spawns.
                a_CombatantToSpawn.AIDetection.CurrentEnemy = null;
                a_CombatantToSpawn.AIDetection.m_TriggerSphere.Reset();
            }
        }
        // Runs whether or not the AIController and UnitController were found.
        a_CombatantToSpawn.StartCoroutine(a_CombatantToSpawn.ToggleTargetable());
    }
}
