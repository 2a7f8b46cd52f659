/*
 * Sets up a boss room. Awake raises a loading screen. Start then runs as a coroutine across
 * several frames: it hides the NPC and cutscene objects and reads the boss sub-species and count
 * from the first unfinished boss defeat objective. It then moves the player to the start point,
 * spawns that many bosses at random spawn points, queues their skill sounds and points the quest
 * arrow at them. Finally it holds the loading screen for one more second before closing it. The
 * Series2 tier 5 quest in progress then picks what follows: one NPC appears on quest 9, a cutscene
 * dialogue starts on quest 10, and on quest 11 another NPC appears and the first boss's health
 * drives staged summons, which are killed when the boss dies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomHelperSadre : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it refers to the most recently awakened room
    /// helper.
    /// </summary>
    public static RoomHelperSadre m_Instance = null;

    public Transform m_PlayerStartPosition = null;
    /// <summary>
    /// Spawn points are consumed at runtime: SpawnBossEnemy removes each one it uses, so no more
    /// bosses can spawn than there were entries.
    /// </summary>
    public List<Transform> m_BossSpawnLocations = null;

    private PlayerCombatant m_Player = null;
    /// <summary>
    /// Lazily resolves the player from the static instance, then by a scene search, and caches the
    /// first non-null result; if both fail it returns null and tries again on the next access.
    /// </summary>
    private PlayerCombatant Player
    {
        get
        {
            if (m_Player == null)
                m_Player = PlayerCombatant.m_Instance;

            if (m_Player == null)
                m_Player = FindObjectOfType<PlayerCombatant>();

            return m_Player;
        }
    }

    /// <summary>
    /// Filled by SpawnBossEnemy; index 0 is treated as the main boss by the final fight and by
    /// summon placement.
    /// </summary>
    [HideInInspector] public List<Combatant> m_BossCombatants = new List<Combatant>();
    /// <summary>
    /// Summons created during the final fight, kept so DestroyAllSummons can kill them when the
    /// boss dies.
    /// </summary>
    private List<Combatant> m_SpawnedBossSummons = new List<Combatant>();

    /// <summary>
    /// Stays -1 until the post-load wait starts; LoadingProgressRoomWait contributes nothing while
    /// this is not positive.
    /// </summary>
    private float m_TotalWaitTime = -1;
    /// <summary>
    /// Handle returned by the loading screen in Awake; it is passed back to NotifyLoadingComplete
    /// and then reset to -1.
    /// </summary>
    private int m_LoadingScreenID = -1;

    /// <summary>
    /// Only set by CheckBossSpeciesForQuest; it stays null if no unfinished boss objective is
    /// found, and then SpawnBossEnemy spawns nothing.
    /// </summary>
    private DatabaseEnemySubSpecies m_BossSpeciesPrivate = null;
    private DatabaseEnemySubSpecies BossSpeciesData
    {
        get
        {
            return m_BossSpeciesPrivate;
        }
    }

    /// <summary>
    /// Quota taken from the boss objective; at 0 the spawn loop does not run.
    /// </summary>
    private int m_BossQuantity = 0;

    // worthy
    public RedCloakNPC m_WorthyNPC = null;
    // talon
    public RedCloakNPC m_TalonNPC = null;

    // cutscene
    public GameObject m_CutsceneParent = null;
    public adv_NonPlayerCharacter m_MaddoxCutsceneDialogue = null;
    public Transform m_CutsceneWalkawayLocation = null;
    public RedCloakNPC m_WorthyCutsceneNPC = null;
    public RedCloakNPC m_TalonCutsceneNPC = null;
    public AIManager m_MaddoxCusceneNPC = null;

    // summoning animals
    public List<BossSummonData> m_MaddoxSummons = new List<BossSummonData>();

    /// <summary>
    /// The loading screen is raised here, before Start, so all the room setup in Start happens
    /// behind it.
    /// </summary>
    private void Awake()
    {
        m_Instance = this;

        m_LoadingScreenID = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.LoadingGameSetup, null, null);
    }

    private void OnDestroy()
    {
        m_Instance = null;
    }

    /// <summary>
    /// The order of steps matters: the species and quota must be read before spawning, and the
    /// bosses must exist before their skill sounds are gathered and before the quest arrow is
    /// pointed at their transforms.
    /// </summary>
    private IEnumerator Start()
    {
        m_WorthyNPC.gameObject.SetActive(false);
        m_TalonNPC.gameObject.SetActive(false);

        m_CutsceneParent.gameObject.SetActive(false);
        m_WorthyCutsceneNPC.gameObject.SetActive(false);
        m_TalonCutsceneNPC.gameObject.SetActive(false);
        m_MaddoxCusceneNPC.gameObject.SetActive(false);

        yield return null;

        CheckBossSpeciesForQuest();

        if (PlayerCombatant.m_Instance != null)
        {
            // The player is moved only if the static instance exists; otherwise it is left where
            // it is.
            PlayerCombatant.m_Instance.transform.position = m_PlayerStartPosition.transform.position;
        }

        if (PetManager.m_Instance != null)
        {
            PetManager.m_Instance.ReturnToPlayersSide();
        }

        if (DungeonStateManager.instance != null)
        {
            DungeonStateManager.instance.UnPersistThroughLoad();
        }

        CurrentQuestsDisplay.UpdateQuestText();

        yield return null;

        // Now spawn the boss
        SpawnAndInitialiseBossEnemies();

        // clone new sounds needed
        LoadSoundClips();

        yield return null;

        // Point the quest arrow at them.
        PointQuestArrowToBoss();
        if (QuestArrowManager.m_Instance != null)
        {
            QuestArrowManager.m_Instance.RefreshQuestArrow();
        }

        // Configure the loading screen to wait for a couple of seconds after everything else is loaded, so
        // that we get a little bit more time to see that things are loaded (it's practically instantaneous)
        // and everything has been properly initialised without shenanigans going on in the background

        m_WaitTimeElapsed = 0f;
        // With a one second wait, the progress handler reports elapsed over total; after 0.5 s it
        // adds 0.5 complete out of 1 total.
        m_TotalWaitTime = 1f;
        LoadingScreen.LoadingProgress += LoadingProgressRoomWait;

        // Counted with Time.deltaTime, so the wait follows Unity's time scale.
        while (m_WaitTimeElapsed < m_TotalWaitTime)
        {
            m_WaitTimeElapsed += Time.deltaTime;
            yield return null;
        }

        // Tell the loading screen that we're done loading the Boss Battle Room. This will deal with fading
        // out the loading screen and presenting the gameplay to the player.
        LoadingScreen.NotifyLoadingComplete(m_LoadingScreenID);
        m_LoadingScreenID = -1;

        // Completed quests plus one is the quest in progress; for example, 8 completed gives quest
        // 9 and shows the NPC. Each branch tests a different number, so at most one of them runs.
        int questNumberCompleted = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetTier5QuestsCompletedForSeries(QuestSeries.Series2);
        int questNumber = questNumberCompleted + 1;
        if (questNumber == 9)
        {
            SpawnWorthyNPC();
        }
        if (questNumber == 10)
        {
            StartMaddoxCutsceneDialogue();
        }
        // IsFinalBoss repeats the same count and is true only for quest 11.
        if (IsFinalBoss())
        {
            StartMaddoxBossFight();
        }
    }

    /// <summary>
    /// Draws a yellow sphere of radius 0.2 at each non-null spawn point in the editor; points
    /// consumed at runtime stop being drawn.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (m_BossSpawnLocations != null
            && m_BossSpawnLocations.Count > 0)
        {
            Gizmos.color = Color.yellow;

            for (int i = 0; i < m_BossSpawnLocations.Count; ++i)
            {
                if (m_BossSpawnLocations[i] != null)
                {
                    Gizmos.DrawSphere(m_BossSpawnLocations[i].position, 0.2f);
                }
            }
        }
    }

    private float m_WaitTimeElapsed = 0f;

    /// <summary>
    /// Hooked into the loading screen's progress event; it adds to both ref values rather than
    /// overwriting them, so its share is combined with that of any other handlers.
    /// </summary>
    private void LoadingProgressRoomWait(ref float progressComplete, ref float totalAmount)
    {
        if (m_TotalWaitTime > 0)
        {
            progressComplete += (m_WaitTimeElapsed / m_TotalWaitTime);
            totalAmount += 1f;
        }
    }

    // BOSSES ---------------------------------------------------------------------------------------------------------------

    private void CheckBossSpeciesForQuest()
    {
        // Walks every quest, every step and, for unfinished steps only, every objective, stopping
        // at the first defeat objective that reports itself as a boss objective. When several
        // quests match, the order of GetQuests decides which one wins.
        for (int i = 0; i < QuestManager.m_Instance.GetQuests().Count; i++)
        {
            DatabaseQuest quest = QuestManager.m_Instance.GetQuests()[i];

            for (int j = 0; j < quest.GetQuestSteps().Count; j++)
            {
                DatabaseQuestStep questStep = quest.GetQuestSteps()[j];

                if (!questStep.GetIsStepCompleted())
                {
                    for (int k = 0; k < questStep.GetObjectives().Count; k++)
                    {
                        if (questStep.GetObjectives()[k] is DatabaseQuestObjectiveDefeat)
                        {
                            DatabaseQuestObjectiveDefeat questObjective = questStep.GetObjectives()[k] as DatabaseQuestObjectiveDefeat;

                            if (questObjective.IsBossObjective(null))
                            {
                                // Only the first valid sub-species is used; any others on the
                                // objective are ignored.
                                m_BossSpeciesPrivate = questObjective.GetAllValidSubSpecies()[0];
                                m_BossQuantity = questObjective.GetQuotaRequired();

                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    private bool IsFinalBoss()
    {
        int questNumberCompleted = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetTier5QuestsCompletedForSeries(QuestSeries.Series2);
        int questNumber = questNumberCompleted + 1;
        return questNumber == 11;
    }

    /// <summary>
    /// Each pass spawns one boss. A null result (missing asset or no spawn points left) skips
    /// setup, but the loop goes on, so fewer bosses than the quota can appear.
    /// </summary>
    private void SpawnAndInitialiseBossEnemies()
    {
        for (int i = 0; i < m_BossQuantity; ++i)
        {
            Combatant bossCombatant = SpawnBossEnemy();

            if (bossCombatant != null)
            {
                InitialiseBossEnemy(bossCombatant);
            }
        }
    }

    /// <summary>
    /// Initialisation sets allegiance, unit tag and database data; spawning then resets and
    /// activates the combatant. Reinitialise runs in both steps with the same data.
    /// </summary>
    private void InitialiseBossEnemy(Combatant a_Combatant)
    {
        InitialiseCombatant(a_Combatant, BossSpeciesData, SpawnArchetype.BOSS);
        SpawnCombatant(a_Combatant, BossSpeciesData, SpawnArchetype.BOSS);
    }

    /// <summary>
    /// Shared by bosses and summons; the archetype decides how Reinitialise configures the
    /// combatant. A missing sub-species is only logged here and does not stop the steps that
    /// follow.
    /// </summary>
    private void InitialiseCombatant(
        Combatant a_Combatant,
        DatabaseEnemySubSpecies a_Dbess,
        SpawnArchetype a_Archetype = SpawnArchetype.BOSS)
    {
        if (a_Combatant != null)
        {
            if (a_Dbess == null)
            {
                Debug.LogError("Unknown BOSS DBESS for Room! Cannot spawn the boss!");
            }
            else
            {
                Debug.Log("Found BOSS DBESS of [" + a_Dbess.GetSingularName() + "].");
            }

            // Make boss an enemy
            a_Combatant.m_Allegiance = Allegiance.ENEMY;

            // We need to set a unitTag on this AIController otherwise this boss will be seen by itself as an
            // extraUnit when it is spawned properly again further down this method. (e.g. killing it does not
            // trigger the complete call.)
            AIController aiController = a_Combatant.GetComponent<AIController>();
            if (aiController != null)
            {
                aiController.SetUnitTag(a_Dbess.m_SubSpeciesName);
            }

            // Runs before EnemyDatabaseManager.Init, so the combatant is reinitialised before its
            // database component gets the same sub-species.
            a_Combatant.Reinitialise(a_Dbess, a_Archetype);
            EnemyDatabaseManager enemyDatabaseManager = a_Combatant.GetComponent<EnemyDatabaseManager>();
            if (enemyDatabaseManager != null)
            {
                enemyDatabaseManager.Init(a_Dbess);
            }
        }
        else
        {
            Debug.LogError("Cannot initialise boss enemy as it is not hooked up in the editor!");
        }
    }

    /// <summary>
    /// Returns null when there is no species data, no 3D asset or no free spawn point. The
    /// instantiated object is added to m_BossCombatants only if it has a Combatant, but it is
    /// positioned either way.
    /// </summary>
    private Combatant SpawnBossEnemy()
    {
        if (BossSpeciesData != null)
        {
            if (BossSpeciesData.m_3DAsset == null)
            {
                Debug.LogError("Cannot spawn Boss enemy - 3dAsset is null!!");
                return null;
            }
            if (BossSpeciesData.m_3DAsset.Asset3DGameObject == null)
            {
                Debug.LogError("Cannot spawn Boss enemy - 3dAsset is null!!");
                return null;
            }

            if (m_BossSpawnLocations.Count == 0)
            {
                Debug.LogError("Trying to spawn a Boss enemy but no free spawn locations exist!");
                return null;
            }

            GameObject combatantObject = Instantiate(BossSpeciesData.m_3DAsset.Asset3DGameObject) as GameObject;
            Combatant combatant = combatantObject.GetComponent<Combatant>();

            if (combatant != null)
            {
                m_BossCombatants.Add(combatant);
            }

            // Find a position for the boss (remove it from the list so we cannot spawn twice in the same
            // position - this will occur if the player goes back past the doors and reenters the room).
            int spawnIndex = Random.Range(0, m_BossSpawnLocations.Count);
            // Integer Random.Range excludes the upper bound, so with 3 points spawnIndex is 0, 1
            // or 2; that entry is then removed from the list.
            Transform spawnTrans = m_BossSpawnLocations[spawnIndex];
            m_BossSpawnLocations.RemoveAt(spawnIndex);

            combatantObject.transform.position = spawnTrans.position;

            return combatant;
        }

        return null;
    }

    // gen combatants

    private void SpawnCombatant(
        Combatant a_Combatant,
        DatabaseEnemySubSpecies a_Dbess,
        SpawnArchetype a_Archetype = SpawnArchetype.BOSS)
    {
        // Resets the combatant, activates its object and reinitialises it, then resets its
        // AIManager if it has one.
        if (a_Combatant != null)
        {
            a_Combatant.Reset();
            a_Combatant.m_GameObject.SetActive(true);

            a_Combatant.Reinitialise(a_Dbess, a_Archetype);

            AIManager aiManager = a_Combatant.GetComponent<AIManager>();
            if (aiManager != null)
            {
                aiManager.Reset();
            }
        }
    }

    // Sounds

    private void LoadSoundClips()
    {
        // Gathers each distinct sound clip used by the bosses' skills and, for the final fight, by
        // the summon templates. Tags that resolve to a "none" asset are skipped, and Contains
        // keeps out duplicates.
        List<SoundClip> newSoundClips = new List<SoundClip>();

        // Double Check boss skills sound clip
        if (m_BossCombatants.Count > 0)
        {
            for (int i = 0; i < m_BossCombatants.Count; ++i)
            {
                string[] soundClipTags = m_BossCombatants[i].GetAllCombatantSkillSounds();

                foreach (string soundClipTag in soundClipTags)
                {
                    DatabaseSoundAsset dbSoundAsset = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset(soundClipTag);

                    if (dbSoundAsset != null)
                    {
                        if (dbSoundAsset.GetSoundAssetTag() != "none")
                        {
                            if (!newSoundClips.Contains(dbSoundAsset.ToSoundClip()))
                            {
                                newSoundClips.Add(dbSoundAsset.ToSoundClip());
                            }
                        }
                    }
                }
            }
        }

        // Triple check summon skills sound clip -> only double checked the boss itself before!
        if (IsFinalBoss())
        {
            // Summon sounds are queued now, although summons only appear later in the fight;
            // templates without a combatant are skipped.
            for (int i = 0; i < m_MaddoxSummons.Count; ++i)
            {
                if (m_MaddoxSummons[i].m_Combatant != null)
                {

                    string[] soundClipTags = m_MaddoxSummons[i].m_Combatant.GetAllCombatantSkillSounds();

                    foreach (string soundClipTag in soundClipTags)
                    {
                        DatabaseSoundAsset dbSoundAsset = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset(soundClipTag);

                        if (dbSoundAsset != null)
                        {
                            if (dbSoundAsset.GetSoundAssetTag() != "none")
                            {
                                if (!newSoundClips.Contains(dbSoundAsset.ToSoundClip()))
                                {
                                    newSoundClips.Add(dbSoundAsset.ToSoundClip());
                                }
                            }
                        }
                    }
                }
            }
        }

        // SoundManager is called only when at least one clip was found.
        if (newSoundClips != null && newSoundClips.Count > 0)
        {
            SoundManager.Instance.AddSoundsToLoad(newSoundClips.ToArray());
        }
    }

    // Quest arrows

    private void PointQuestArrowToBoss()
    {
        // Repeats the objective search of CheckBossSpeciesForQuest, so it reaches the same boss
        // objective. It then attaches each spawned boss transform to it and must run after
        // spawning, or there is nothing to add.
        for (int i = 0; i < QuestManager.m_Instance.GetQuests().Count; i++)
        {
            DatabaseQuest quest = QuestManager.m_Instance.GetQuests()[i];

            for (int j = 0; j < quest.GetQuestSteps().Count; j++)
            {
                DatabaseQuestStep questStep = quest.GetQuestSteps()[j];

                if (!questStep.GetIsStepCompleted())
                {
                    for (int k = 0; k < questStep.GetObjectives().Count; k++)
                    {
                        if (questStep.GetObjectives()[k] is DatabaseQuestObjectiveDefeat)
                        {
                            DatabaseQuestObjectiveDefeat questObjective = questStep.GetObjectives()[k] as DatabaseQuestObjectiveDefeat;

                            if (questObjective.IsBossObjective(null))
                            {
                                for (int boss = 0; boss < m_BossCombatants.Count; boss++)
                                {
                                    questObjective.AddObjectiveTransform(m_BossCombatants[boss].m_Transform);
                                }

                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    // NPCS

    public void SpawnWorthyNPC()
    {
        // Called from Start on quest 9.
        m_WorthyNPC.gameObject.SetActive(true);
    }

    public void SpawnTalonNPC()
    {
        // Called when the final fight starts.
        m_TalonNPC.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the cutscene parent and two cutscene NPCs, turns the Maddox NPC to face the player,
    /// and starts its dialogue.
    /// </summary>
    public void StartMaddoxCutsceneDialogue()
    {
        m_CutsceneParent.gameObject.SetActive(true);

        m_WorthyCutsceneNPC.gameObject.SetActive(true);
        m_MaddoxCusceneNPC.gameObject.SetActive(true);

        // Normalised direction from the NPC to the player, assigned as its forward vector.
        m_MaddoxCusceneNPC.transform.forward = (Player.transform.position - m_MaddoxCusceneNPC.transform.position).normalized;

        m_MaddoxCutsceneDialogue.Talk();
    }

    public void FinishedMaddoxCutsceneDialogue()
    {
        // Public entry for the end of the cutscene dialogue; it starts the walk-away routine.
        StartCoroutine(MaddoxCutsceneRoutine());
    }

    /// <summary>
    /// Waits a frame, freezes player movement and sends the Maddox NPC to the walk-away point. It
    /// keeps updating the Worthy cutscene NPC's facing for 2.5 s, then sends that NPC off too,
    /// waits 5 s, hides the cutscene NPCs and gives movement back.
    /// </summary>
    private IEnumerator MaddoxCutsceneRoutine()
    {
        yield return null;
        Player.ToggleMovement(false, true);

        // move the nps away then delete
        m_MaddoxCusceneNPC.m_NavigationAgent.MoveToPosition(m_CutsceneWalkawayLocation.position, 1.0f);

        // also face the npc to the maddox
        float time = 2.5f;
        while (time > 0f)
        {
            m_WorthyCutsceneNPC.transform.forward = (m_WorthyNPC.transform.position - m_MaddoxCusceneNPC.transform.position).normalized;
            // This countdown uses scrTimeKeeper's delta time, while the 5 s wait below uses
            // WaitForSeconds, which follows Unity's scaled time.
            time -= scrTimeKeeper.Instance.f_deltaTime;
            yield return null;
        }

        // also move the worthy cutscene guy along
        m_WorthyCutsceneNPC.m_NavAgent.MoveToPosition(m_CutsceneWalkawayLocation.position, 1.0f);

        // wait a bit
        yield return new WaitForSeconds(5.0f);

        // delete these gameobjects so we don't see them again
        m_WorthyCutsceneNPC.gameObject.SetActive(false);
        m_TalonCutsceneNPC.gameObject.SetActive(false);
        m_MaddoxCusceneNPC.gameObject.SetActive(false);

        Player.ToggleMovement(true, true);
    }

    // Boss battle

    private void StartMaddoxBossFight()
    {
        // spawn talon
        SpawnTalonNPC();

        // Add OnHealthChangedCallback
        Combatant bossCombatant = m_BossCombatants[0];
        // Requires at least one spawned boss; index 0 is the boss whose health drives the summons.
        bossCombatant.CurrentHealthChanged += HandleMaddoxBossHealthChanged;
    }

    /// <summary>
    /// On each health change, a dead boss triggers the killing of all summons and ends the handler.
    /// Otherwise health as a fraction of max fires every summon whose threshold has been reached
    /// and that has not fired yet. For example, at 450 of 1000 (0.45), thresholds of 0.75 and 0.5
    /// both fire on that hit, while 0.25 waits.
    /// </summary>
    private void HandleMaddoxBossHealthChanged(float a_PreviousHealth, float a_NewHealth)
    {
        Combatant bossCombatant = m_BossCombatants[0];
        if (bossCombatant != null)
        {
            if (bossCombatant.IsDead())
            {
                // On boss dying, make sure the other harry animals leave too.
                DestroyAllSummons();
                return;
            }

            float percent = bossCombatant.CurrentHealth / bossCombatant.MaxHealth;

            for (int i = 0; i < m_MaddoxSummons.Count; i++)
            {
                BossSummonData summon = m_MaddoxSummons[i];
                if (!summon.m_HasBeenSummoned && percent <= summon.m_RequiredHealthPercentage)
                {
                    SummonMaddoxAnimal(summon);
                    summon.m_HasBeenSummoned = true;
                }
            }
        }
    }

    /// <summary>
    /// Picks the derived sub-species with the smallest level maximum strictly above the player's
    /// level, capped at 40. For example, at level 12 with maxima 10, 15 and 20 it picks 15. If none
    /// qualifies, it picks one at random. It then spawns m_Quantity copies around the first boss
    /// with the summon's difficulty archetype.
    /// </summary>
    private void SummonMaddoxAnimal(BossSummonData a_AnimalSummon)
    {
        DatabaseEnemySubSpecies summonSpecies = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySpecies(a_AnimalSummon.m_SpeciesName);

        if (summonSpecies == null)
        {
            Debug.LogError("SADRE ROOM HELPER: Cannot spawn boss summon! Species name not found [" + a_AnimalSummon.m_SpeciesName + "]");
            return;
        }

        int closestLevel = int.MaxValue;
        DatabaseEnemySubSpecies subSpecies = null;

        // With the cap, a player at level 45 is treated as level 40, so a sub-species needs a
        // maximum above 40 to qualify.
        int playerLevel = Mathf.Min(Player.m_Level, 40);

        foreach (DatabaseEnemySubSpecies currSpecies in summonSpecies.m_DerivedSubSpecies)
        {
            // looking level above only
            if (currSpecies.m_LevelMaximum > playerLevel
                && currSpecies.m_LevelMaximum < closestLevel)
            {
                closestLevel = currSpecies.m_LevelMaximum;
                subSpecies = currSpecies;
            }
        }

        if (subSpecies == null)
        {
            Debug.LogError("SADRE ROOM HELPER: Couldn't find any sub species for [" + a_AnimalSummon.m_SpeciesName + "] that matched the players level. Just going to pick one at random");
            subSpecies = summonSpecies.m_DerivedSubSpecies[Random.Range(0, summonSpecies.m_DerivedSubSpecies.Count)];
        }

        for (int i = 0; i < a_AnimalSummon.m_Quantity; ++i)
        {
            // If the asset is still missing after repopulating the data, the method returns and
            // any remaining copies are not spawned.
            if (subSpecies.m_3DAsset == null)
            {
                Debug.LogError("3D Asset for subspecies [" + subSpecies.m_SubSpeciesName + "] is null, trying to fully populate data now...");

                subSpecies.FullyPopulateData(DatabaseManagerSpiritAnimals.m_DatabaseData);

                if (subSpecies.m_3DAsset == null)
                {
                    Debug.LogError("3D Asset for subspecies [" + subSpecies.m_SubSpeciesName + "] is STILL null, giving up!");
                    return;
                }
            }

            // Instantiate game object
            GameObject combatantObject = Instantiate(subSpecies.m_3DAsset.Asset3DGameObject) as GameObject;
            Combatant combatant = combatantObject.GetComponent<Combatant>();

            // spawn around it
            Vector2 randomPos = Random.insideUnitCircle.normalized;
            // A normalised point inside the unit circle lies on its edge, so each summon appears 1
            // unit from the boss on the horizontal plane.
            combatantObject.transform.position = m_BossCombatants[0].transform.position + new Vector3(randomPos.x, 0f, randomPos.y);

            // Hide it until everything's ready
            StartCoroutine(DelayedSummonAppear(combatantObject.gameObject, 0.75f));

            // init and spawn
            InitialiseCombatant(combatant, subSpecies, a_AnimalSummon.m_Difficulty);
            SpawnCombatant(combatant, subSpecies, a_AnimalSummon.m_Difficulty);

            // Tracked for DestroyAllSummons. The object is then deactivated and is turned back on
            // after 0.75 s by the DelayedSummonAppear coroutine started above, while the arrival
            // effect plays.
            m_SpawnedBossSummons.Add(combatant);

            // Invisible until the nice whistle effect is finished
            combatantObject.SetActive(false);

            // Awesome pet effect
            GameObject petJoinEffect = Instantiate(ScriptReferenceConnector.Instance.m_PetArriveEffect, combatantObject.transform.position, Quaternion.identity);
            // The arrival effect object is destroyed after 3 seconds.
            Destroy(petJoinEffect, 3.0f);
        }
    }

    private IEnumerator DelayedSummonAppear(GameObject a_GO, float a_Delay)
    {
        yield return new WaitForSeconds(a_Delay);
        // The object is re-enabled once the delay has passed.
        a_GO.SetActive(true);
    }

    private void DestroyAllSummons()
    {
        if (m_SpawnedBossSummons == null)
        {
            return;
        }

        foreach (Combatant summon in m_SpawnedBossSummons)
        {
            // Each summon is killed by dealing float.MaxValue damage; entries stay in the list
            // afterwards.
            summon.TakeDamage(float.MaxValue, false);
        }
    }
}
