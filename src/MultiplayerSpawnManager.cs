using UnityEngine;
using System.Collections;

/// <summary>
/// A singleton class which determines the spawning of enemies in multiplayer.
/// Currently used in Multiplayer dungeon and Multiplayer courtyard.
/// </summary>
public class MultiplayerSpawnManager : MonoBehaviour
{

    //variables for keeping track of enemies in the scene
    public EnemyManager m_EnemyManager;
    private bool m_IsInRoom;

    //The current wave of enemies that is loaded
    public bool m_FinishedSpawningPools;
    public bool m_EnemiesLoaded;
    public bool m_HasSpawnedAnEnemy;

    /// <summary>
    /// Gets the singleton instance of the manager class.
    /// </summary>
    private static MultiplayerSpawnManager _instance;
    public static MultiplayerSpawnManager instance
    {
        get
        {
            if (_instance == null)
                _instance = (MultiplayerSpawnManager)FindObjectOfType(typeof(MultiplayerSpawnManager));

            return _instance;
        }
    }

    /// <summary>
    /// Gets the enemy manager.
    /// </summary>
    /// <returns>The enemy manager.</returns>
    public EnemyManager GetEnemyManager()
    {
        return m_EnemyManager;
    }



    /// <summary>
    /// Called when the instance is being loaded. 
    /// </summary>
    void Awake()
    {
        m_EnemiesLoaded = false;
        if (m_EnemyManager == null)
            m_EnemyManager = EnemyManager.m_Instance;

        MultiplayerRoomManager.Instance.OnMultiplayerGameOver += CleanUpEnemySpawnManager;
        _instance = this;
    }



    /// <summary>
    /// Called when this object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        //prevent errors on quit or scene exit
        if (MultiplayerRoomManager.Instance != null)
            MultiplayerRoomManager.Instance.OnMultiplayerGameOver -= CleanUpEnemySpawnManager;
    }

    /// <summary>
    /// Deletes the enemy pools
    /// </summary>
    public void CleanUpEnemySpawnManager()
    {
        m_EnemyManager.CleanUpEnemyManager(true);
    }

    /// <summary>
    /// Creates the subSpecies enemy pools for this wave if they have not been made already. 
    /// For enemy types with multiple subSpeices (red/yellow/green/white), it also destroys the enemy prefabs
    /// from previous waves to keep the memory saved.
    /// </summary>
    public void InitialiseNextEnemyPool(bool a_WithFrameDelay = true)
    {
        StartCoroutine(DestroyAndSpawnNewPools(a_WithFrameDelay));
    }

    /// <summary>
    /// Destroys and spawns new pools over time, collaborates with database manager.
    /// </summary>
    IEnumerator DestroyAndSpawnNewPools(bool a_WithFrameDelay)
    {
        // Pools are rebuilt in a fixed order: old pools and networked combatants are cleared
        // first, so no stale combatant survives into the new wave.
        Debug.LogWarning("Starting to destroy and spawn new pools. With Frame Delay = [" + a_WithFrameDelay + "].");

        //flag to prevent the wave from becoming active too soon
        m_FinishedSpawningPools = false;

		//destroy old pools
		CleanUpEnemySpawnManager ();
        MultiplayerPhotonManager.Instance.ClearNetworkedCombatants();


		//bring in pools
		DatabaseMultiplayerEnemySpecies speciesInfo = MultiplayerRoomManager.Instance.m_CurrentDBEnemySpecies;
		DatabaseMultiplayerWaveComposition waveCompo = MultiplayerRoomManager.Instance.m_CurrentDBWaveComposition; //to determine max alive units

        // With the frame delay each archetype pool finishes before the next starts. Without it all
        // pools are started at once, so the flags below are set before the pools have actually
        // finished building.
        if (a_WithFrameDelay)
        {
            //GREENS
            yield return StartCoroutine(SpawnArchetypePool(speciesInfo.GetGreenEnemySubSpecies(), waveCompo.GetMaxGreenUnitsAlive(), a_WithFrameDelay));


            //exclusively through green/grunt pool, create pools for enemies in this wave
                //WHITES
            yield return StartCoroutine(SpawnArchetypePool(speciesInfo.GetWhiteEnemySubSpecies(), waveCompo.GetMaxWhiteUnitsAlive(), a_WithFrameDelay));

                //YELLOWS
            yield return StartCoroutine(SpawnArchetypePool(speciesInfo.GetYellowEnemySubSpecies(), waveCompo.GetMaxYellowUnitsAlive(), a_WithFrameDelay));

                //ORANGES
            yield return StartCoroutine(SpawnArchetypePool(speciesInfo.GetOrangeEnemySubSpecies(), waveCompo.GetMaxOrangeUnitsAlive(), a_WithFrameDelay));

                //REDS
            yield return StartCoroutine(SpawnArchetypePool(speciesInfo.GetRedEnemySubSpecies(), waveCompo.GetMaxRedUnitsAlive(), a_WithFrameDelay));

                //BOSSES
            yield return StartCoroutine(SpawnArchetypePool(speciesInfo.GetBossEnemySubSpecies(), waveCompo.GetMaxBossUnitsAlive(), a_WithFrameDelay));
        }
        else
        {
                //GREENS
            StartCoroutine(SpawnArchetypePool(speciesInfo.GetGreenEnemySubSpecies(), waveCompo.GetMaxGreenUnitsAlive(), a_WithFrameDelay));


            //exclusively through green/grunt pool, create pools for enemies in this wave
                //WHITES
            StartCoroutine(SpawnArchetypePool(speciesInfo.GetWhiteEnemySubSpecies(), waveCompo.GetMaxWhiteUnitsAlive(), a_WithFrameDelay));

                //YELLOWS
            StartCoroutine(SpawnArchetypePool(speciesInfo.GetYellowEnemySubSpecies(), waveCompo.GetMaxYellowUnitsAlive(), a_WithFrameDelay));

                //ORANGES
            StartCoroutine(SpawnArchetypePool(speciesInfo.GetOrangeEnemySubSpecies(), waveCompo.GetMaxOrangeUnitsAlive(), a_WithFrameDelay));

                //REDS
            StartCoroutine(SpawnArchetypePool(speciesInfo.GetRedEnemySubSpecies(), waveCompo.GetMaxRedUnitsAlive(), a_WithFrameDelay));

                //BOSSES
            StartCoroutine(SpawnArchetypePool(speciesInfo.GetBossEnemySubSpecies(), waveCompo.GetMaxBossUnitsAlive(), a_WithFrameDelay));
        }


        //Enable this manager to spawn enemies (the wave can now become active)
        m_FinishedSpawningPools = true;
        // Other code waits on these flags; EnemyPoolsSetup is called only after they are set.
        m_EnemiesLoaded = true;
        Debug.LogWarning("Finished destroying and spawning new pools!");
        MultiplayerPhotonManager.Instance.EnemyPoolsSetup();
    }



    /// <summary>
    /// Spawns a group of units from a list of subspecies names
    /// </summary>
    /// <returns></returns>
    private IEnumerator SpawnArchetypePool(System.Collections.Generic.List<string> subSpeciesList, int number, bool a_WithFrameDelay)
    {
        //enemy subspecies (red/green/orange/etc)
        for (int i = 0; i < subSpeciesList.Count; i++)
        {
            // Each subspecies gets a pool sized to the archetype's max alive count, used as both
            // counts passed in.
            string subSpecies = subSpeciesList[i];

            //try to grab the prefab of the appropriate type
            DatabaseEnemySubSpecies enemy = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated(subSpecies);

            if (a_WithFrameDelay)
            {
                yield return StartCoroutine(m_EnemyManager.InstantiateSubSpeciesPoolCoroutine(enemy, enemy.m_3DAsset.Asset3DGameObject, false, number, number, a_WithFrameDelay));
                // Extra frame between subspecies spreads instantiation cost across frames.
                yield return null;
            }
            else
            {
                StartCoroutine(m_EnemyManager.InstantiateSubSpeciesPoolCoroutine(enemy, enemy.m_3DAsset.Asset3DGameObject, false, number, number, a_WithFrameDelay));
            }
        }
    }


    /// <summary>
    /// Spawns an enemy by subspecies type and archetype in waves.
    /// </summary>
    public void SpawnEnemy(DatabaseEnemySubSpecies a_SubSpecies, SpawnArchetype a_Archetype, SpawnPoint a_SpawnPoint)
    {
        // Only the host picks the enemy, position and rotation; other peers apply the result
        // through NetworkSpawnEnemy.
        if (MultiplayerPhotonManager.IsHost)
        {
            AIController enemy = m_EnemyManager.GetAvailableEnemyOfType(a_SubSpecies.m_SubSpeciesName);
            if (enemy != null)
            {
                // The offset uses the seeded PRNG, scaled by the spawn point radius, in the
                // horizontal plane.
                Vector3 spawnPosition = a_SpawnPoint.transform.position + new Vector3().FromVector2(PRNG.insideUnitCircle * a_SpawnPoint.GetRadius());
                Quaternion spawnRotation = a_SpawnPoint.transform.rotation;

                Combatant combatant = enemy.GetCombatant();
                MultiplayerPhotonManager.Instance.HostSpawnEnemy(combatant.m_MultiplayerCombatantID, spawnPosition, spawnRotation, a_SubSpecies.m_SubSpeciesName, (int)a_Archetype);
            }
            else
            {
                // Nothing is spawned when the pool has no free enemy of this subspecies.
                Debug.LogWarning("MultiplayerSpawnManager::SpawnNewEnemyWave() - could not spawn enemy of type [ " + a_SubSpecies.m_SubSpeciesName + " ]: no valid prefab found");
            }
        }
    }


    public void NetworkSpawnEnemy(Combatant a_CombatantToSpawn, Vector3 a_SpawnPosition, Quaternion a_SpawnRotation, string a_SubSpeciesName, SpawnArchetype a_SpawnArchetype)
    {
        // Set even when the combatant has no AIController, so it only records that a spawn was
        // attempted.
        m_HasSpawnedAnEnemy = true;

        AIController enemy = a_CombatantToSpawn.GetComponent<AIController>();
        if (enemy != null)
        {
            UnitController enemyUnitController = enemy.GetUnitController();
            if (enemyUnitController != null)
            {
                // Position and rotation are set before reactivation and reset so the enemy appears
                // at the spawn point, then stats are reapplied for the archetype.
                enemyUnitController.GetTransform().position = a_SpawnPosition;
                enemyUnitController.GetTransform().rotation = a_SpawnRotation;

                a_CombatantToSpawn.Reset();
                enemy.gameObject.SetActive(true);

                AIManager aiManager = enemy.GetComponent<AIManager>();
                if (aiManager != null)
                {
                    aiManager.Reset();
                }

                DatabaseEnemySubSpecies dbEnemyData = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpecies(a_SubSpeciesName);
                a_CombatantToSpawn.Reinitialise(dbEnemyData, a_SpawnArchetype);
            }

            // The boss intro runs only once all players are loaded: components are disabled at
            // once, an attack animation plays at 1.5 s, and everything is re-enabled at 8.5 s.
            if(a_SpawnArchetype == SpawnArchetype.BOSS && MultiplayerRoomManager.Instance.AllPlayersLoaded)
            {
                MultiplayerRoomManager.Instance.CameraEffectBossAppear(a_CombatantToSpawn.transform, 5f, 35f, true);

                MonoBehaviour[] bossComponents = a_CombatantToSpawn.gameObject.GetComponents<MonoBehaviour>();

                AIManager aiManager = a_CombatantToSpawn.gameObject.GetComponent<AIManager>();
                AnimationManager bossAnimationManager = a_CombatantToSpawn.gameObject.GetComponent<AnimationManager>();

                StartCoroutine(ActivateBoss(bossComponents, 0f, false, aiManager));
                StartCoroutine(PlayBossAnimation(bossAnimationManager, 1.5f));
                StartCoroutine(ActivateBoss(bossComponents, 8.5f, true, aiManager));
            }
        }
    }

    IEnumerator PlayBossAnimation(AnimationManager a_Animation, float a_Delay)
    {
        yield return new WaitForSeconds(a_Delay);
        a_Animation.PlayRandomAttackAnimation();
    }

    IEnumerator ActivateBoss(MonoBehaviour[] a_Components, float a_Delay, bool a_Activate, AIManager a_AIManager)
    {
        yield return new WaitForSeconds(a_Delay);
        // Disabling every MonoBehaviour also disables this manager's AI; the flag is set to match.
        a_AIManager.m_AllowDisableAI = a_Activate;
        foreach (MonoBehaviour mb in a_Components)
        {
            if (mb != null)
            {
                mb.enabled = a_Activate;
            }
        }
    }
}
