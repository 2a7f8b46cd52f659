/*
 * Sets up a boss room: Awake publishes the instance and opens a loading screen, and the Start
 * coroutine spreads setup over several frames before closing it. The boss species comes from the
 * first boss defeat objective in an uncompleted quest step, and IsConquerorQuest compares its name
 * to choose the regular boss with an optional buddy, or the conqueror and pet as linked partners
 * sharing health. That choice also decides which combatants are hidden, which sounds load and what
 * the quest arrow targets. Each combatant is initialised, then spawned a frame later. Dialogue
 * helpers toggle the speech portrait and shift its text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoomHelper : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no room helper is alive.
    /// </summary>
    public static RoomHelper m_Instance = null;

    public Transform m_PlayerStartPosition;
    public Combatant m_BossCombatant;
    public Combatant m_BossBuddyCombatant;
    public string m_BossBuddyCombatantSubSpeciesName;

    public Combatant m_ConquererCombatant;
    public Combatant m_ConquererPetCombatant;

    /// <summary>
    /// Looked up in Start with GetDatabaseEnemySubSpecies, not the fully populated Bosses lookup
    /// that the buddy name goes through.
    /// </summary>
    public string m_ConquererPetSubSpeciesName = "Enslaved Brown Bear Shaman";
    
    /// <summary>
    /// -1 means no loading screen is held; it is set in Awake and reset once NotifyLoadingComplete
    /// has been called.
    /// </summary>
    private int m_LoadingScreenID = -1;
    private float m_WaitTimeElapsed;
    /// <summary>
    /// Stays at -1 until the final wait in Start, so LoadingProgressRoomWait adds nothing to the
    /// progress before then.
    /// </summary>
    private float m_TotalWaitTime = -1.0f;

    /// <summary>
    /// Cache for BossSpeciesData; once set it is never recomputed, but while no boss objective is
    /// found it stays null and every read rescans all quests.
    /// </summary>
    DatabaseEnemySubSpecies m_BossSpeciesPrivate = null;

    //This checks all quest objectives currently available to the player. If they are on a boss quest step, 
    //it will return its subspecies object. This is basically how we decide what enemy the boss room will spawn in.
    private DatabaseEnemySubSpecies BossSpeciesData
    {
        get
        {
            // Scan order is quest, then each uncompleted step, then objective, so the result is
            // the first boss defeat objective in that order, not necessarily one in the first
            // uncompleted step.
            if (m_BossSpeciesPrivate == null)
            {
                foreach (DatabaseQuest item in QuestManager.m_Instance.GetQuests())
                {
                    foreach (DatabaseQuestStep itemStep in item.GetQuestSteps())
                    {
                        if (!itemStep.GetIsStepCompleted())
                        {
                            foreach (DatabaseQuestObjective itemObjective in itemStep.GetObjectives())
                            {
                                if (itemObjective is DatabaseQuestObjectiveDefeat)
                                {
                                    DatabaseQuestObjectiveDefeat itemBossObjective = itemObjective as DatabaseQuestObjectiveDefeat;
                                    if (itemBossObjective.IsBossObjective())
                                    {
                                        //HACKED IN PLACE: This will break badly if there is more than one boss!
                                        m_BossSpeciesPrivate = itemBossObjective.GetAllValidSubSpecies()[0];
                                        // This break only leaves the objective loop; the two null
                                        // checks below carry the exit out through the step and
                                        // quest loops.
                                        break;
                                    }
                                }
                            }

                            //double break here so we only get the first uncompleted boss quest > first bosss step
                            if (m_BossSpeciesPrivate != null)
                            {
                                break;
                            }
                        }
                    }

                    //double break here so we only get the first uncompleted boss quest > first bosss step
                    if (m_BossSpeciesPrivate != null)
                    {
                        break;
                    }
                }
            }

            return m_BossSpeciesPrivate;
        }
    }

    /// <summary>
    /// Not cached: each read repeats the Bosses lookup by name, and a null or empty name gives null
    /// without touching the database.
    /// </summary>
    private DatabaseEnemySubSpecies BossBuddySpeciesData
    {
        get
        {
            DatabaseEnemySubSpecies dbBuddy = null;

            if (!string.IsNullOrEmpty(m_BossBuddyCombatantSubSpeciesName))
            {
                dbBuddy = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated("Bosses", m_BossBuddyCombatantSubSpeciesName);

            }
            return dbBuddy;
        }
    }

    /// <summary>
    /// The loading screen opened here stays up until the end of the Start coroutine, which hands
    /// this ID back.
    /// </summary>
    void Awake()
    {
        m_Instance = this;

        m_LoadingScreenID = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.LoadingGameSetup, null, null);
    }

    void OnDestroy()
    {
        m_Instance = null;
    }

    /// <summary>
    /// Order matters: hide the unused combatants, place the player, initialise, wait a frame,
    /// spawn, wait a frame, point the arrow, then run a one second wait before hiding the loading
    /// screen.
    /// </summary>
    IEnumerator Start()
    {
        // After this yield the Start methods of the other objects in the scene have run.
        yield return null;

        //Make sure we are showing the right boss cutscene rooms for our quest
        if (IsConquerorQuest())
        {
            // m_BossCombatant is used without a null check here, and the conqueror pair in the
            // other branch, so all of them must be assigned in the scene.
            m_BossCombatant.gameObject.SetActive(false);
            if (m_BossBuddyCombatant != null)
            {
                m_BossBuddyCombatant.gameObject.SetActive(false);
            }
        }
        else
        {
            m_ConquererCombatant.gameObject.SetActive(false);
            m_ConquererPetCombatant.gameObject.SetActive(false);
        }

        if (PlayerCombatant.m_Instance != null)
        {
            // The player is moved only if a player combatant exists; the start marker itself is
            // not null-checked.
            PlayerCombatant.m_Instance.transform.position = m_PlayerStartPosition.transform.position;
        }

        //Make sure our pet is set to the correct mode
        if (PetManager.m_Instance != null)
        {
            PetManager.m_Instance.ReturnToPlayersSide();
        }

        //Make sure we aren't persisting celebration particles through areas!
        if (DungeonStateManager.instance != null)
        {
            DungeonStateManager.instance.UnPersistThroughLoad();
        }

        CurrentQuestsDisplay.UpdateQuestText();

        yield return null;

        if (IsConquerorQuest())
        {
            // The pet's species is found by name, independent of the quest data that picks the
            // conqueror's species.
            DatabaseEnemySubSpecies petSpeciesData = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpecies(m_ConquererPetSubSpeciesName);

            //Initialise combatant info as a valid first step
            InitialiseCombatant(m_ConquererCombatant, BossSpeciesData, SpawnArchetype.BOSS);
            // The pet is initialised as BOSS but spawned below as VERY_HARD; SpawnCombatant's
            // Reinitialise call is the later one.
            InitialiseCombatant(m_ConquererPetCombatant, petSpeciesData, SpawnArchetype.BOSS);

            // One frame separates initialisation from spawning, matching the non-conqueror path.
            yield return null;

            SpawnCombatant(m_ConquererCombatant, BossSpeciesData, SpawnArchetype.BOSS);
            SpawnCombatant(m_ConquererPetCombatant, petSpeciesData, SpawnArchetype.VERY_HARD);
            // Each partner points at the other, so the link runs both ways.
            m_ConquererCombatant.m_DoubleBossFightPartner = m_ConquererPetCombatant;
            m_ConquererPetCombatant.m_DoubleBossFightPartner = m_ConquererCombatant;

            // These run after both spawns, so the pet's max and current health are copied from the
            // conqueror after both have been reinitialised.
            m_ConquererPetCombatant.HealthOverrideHack(m_ConquererCombatant.m_MaxHealth);
            m_ConquererPetCombatant.MaxHealth = m_ConquererCombatant.MaxHealth;
            m_ConquererPetCombatant.CurrentHealth = m_ConquererCombatant.CurrentHealth;

            // GetComponent results are not null-checked, so both conqueror objects need an
            // AIDetection component; both get identical detection values.
            AIDetection conqAId = m_ConquererCombatant.m_GameObject.GetComponent<AIDetection>();
            conqAId.m_CertainDetectRadius = 7.0f;
            conqAId.m_DetectionRange = 9.0f;
            conqAId.m_PreferPetOverPlayer = 0.0f;

            conqAId = m_ConquererPetCombatant.m_GameObject.GetComponent<AIDetection>();
            conqAId.m_CertainDetectRadius = 7.0f;
            conqAId.m_DetectionRange = 9.0f;
            conqAId.m_PreferPetOverPlayer = 0.0f;
        }
        else
        {
            //Initialise combatant info as a valid first step
            InitialiseBossEnemy();
            
            yield return null;

            //Check boss spawn condition here
            SpawnBossEnemy();
        }

        yield return null;

        //Point at the boss enemy
        PointQuestArrowToBoss();

        //Point quest arrow at us
        if (QuestArrowManager.m_Instance != null)
        {
            QuestArrowManager.m_Instance.RefreshQuestArrow();
        }

        // Setting a positive total here switches on LoadingProgressRoomWait's contribution; the
        // loop then counts frame time until one second has passed.
        m_WaitTimeElapsed = 0.0f;
        m_TotalWaitTime = 1.0f;
        LoadingScreen.LoadingProgress += LoadingProgressRoomWait;
        while (m_WaitTimeElapsed < m_TotalWaitTime)
        {
            m_WaitTimeElapsed += Time.deltaTime;
            yield return null;
        }
        //Hide loading screen here
        LoadingScreen.NotifyLoadingComplete(m_LoadingScreenID);
        // Marks that no loading screen is held any more.
        m_LoadingScreenID = -1;
    }

    /// <summary>
    /// Each subscriber adds its own share to the shared ref totals; for example 0.25 seconds into
    /// the one second wait this adds 0.25 to progressComplete and 1 to totalAmount. On the final
    /// frame elapsed can pass the total by one deltaTime, giving a share slightly over 1.
    /// </summary>
    private void LoadingProgressRoomWait(ref float progressComplete, ref float totalAmount)
    {
        if (m_TotalWaitTime > 0.0f)
        {
            progressComplete += m_WaitTimeElapsed / m_TotalWaitTime;
            totalAmount += 1.0f;
        }
    }


    //This is simple but I fear is brittle any time soon the conquere boss enemy is renamed
    public bool IsConquerorQuest()
    {
        if (BossSpeciesData != null && BossSpeciesData.m_SpeciesName == "Conqueror")
        {
            return true;
        }
        return false;
    }

    #region Enemy Spawning/Population

    //Setup species data and feed it to the combatant so it is a Boss enemy
    //and can be spawned in the next stage (temporary solution)
    private void InitialiseBossEnemy()
    {
        // If the boss species is null, InitialiseCombatant only logs an error and leaves the boss
        // unchanged.
        InitialiseCombatant(m_BossCombatant, BossSpeciesData, SpawnArchetype.BOSS);

        //Allow for an optional boss buddy too
        if (m_BossBuddyCombatant != null)
        {
            // When the buddy's species cannot be found it is logged and deactivated;
            // SpawnBossEnemy later repeats the lookup, gets null again and skips it.
            DatabaseEnemySubSpecies dbBuddy = BossBuddySpeciesData;
            if (dbBuddy != null)
            {
                InitialiseCombatant(m_BossBuddyCombatant, dbBuddy, SpawnArchetype.BOSS);
            }
            else
            {
                Debug.LogError("Couldnt find database species for boss buddy!");
                m_BossBuddyCombatant.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Initialises the given combatant with the room's boss species as BOSS and returns the buddy
    /// species, which is null when the buddy name is empty or the lookup finds nothing.
    /// </summary>
    public DatabaseEnemySubSpecies InitialiseBossHelper(Combatant a_Combatant)
    {
        InitialiseCombatant(a_Combatant, BossSpeciesData, SpawnArchetype.BOSS);
        return BossBuddySpeciesData;
    }

    //Setup species data and feed it to the combatant so it is a Boss enemy
    //and can be spawned in the next stage (temporary solution)
    private void InitialiseCombatant(Combatant a_Combatant, DatabaseEnemySubSpecies a_Dbess, SpawnArchetype a_Archetype = SpawnArchetype.BOSS)
    {
        if (a_Combatant != null)
        {
            if (a_Dbess == null)
            {
                Debug.LogError("Unknown BOSS DBESS for Room! Cannot spawn the boss!");
                return;
            }
            else
            {
                Debug.Log("Found BOSS DBESS of [" + a_Dbess.GetSingularName() + "].");
            }

            a_Combatant.m_Allegiance = Allegiance.ENEMY;

            AIController cont = a_Combatant.GetComponent<AIController>();
            if (cont != null)
            {
                cont.SetUnitTag(a_Dbess.m_SubSpeciesName);
            }

            a_Combatant.Reinitialise(a_Dbess, a_Archetype);

            EnemyDatabaseManager dbManager = a_Combatant.GetComponent<EnemyDatabaseManager>();
            if (dbManager != null)
            {
                dbManager.Init(a_Dbess);
            }
        }
        else
        {
            Debug.LogError("Cannot initialise boss enemy as it is not hooked up in the editor!");
        }
    }

    /// <summary>
    /// The buddy spawns only if it is assigned and its species lookup succeeds again here.
    /// </summary>
    private void SpawnBossEnemy()
    {
        //Spawn the boss!
        SpawnCombatant(m_BossCombatant, BossSpeciesData, SpawnArchetype.BOSS);

        //Allow for an optional boss buddy too
        if (m_BossBuddyCombatant != null)
        {
            DatabaseEnemySubSpecies dbBuddy = BossBuddySpeciesData;
            if (dbBuddy != null)
            {
                SpawnCombatant(m_BossBuddyCombatant, dbBuddy, SpawnArchetype.BOSS);
            }
        }
    }

    /// <summary>
    /// Does nothing, silently, if either argument is null. Sounds are queued on every call, so each
    /// spawned combatant queues the room's sound set again. Reset runs before activation and
    /// Reinitialise, and the AI manager is reset last so it works from the reinitialised combatant.
    /// </summary>
    private void SpawnCombatant(Combatant a_Combatant, DatabaseEnemySubSpecies a_Dbess, SpawnArchetype a_Archetype = SpawnArchetype.BOSS)
    {
        if (a_Combatant != null && a_Dbess != null)
        {
            LoadBossSounds();
            a_Combatant.Reset();
            a_Combatant.m_GameObject.SetActive(true);
            a_Combatant.Reinitialise(a_Dbess, a_Archetype);

            //Reset AI for boss to make sure all of the darn loadouts and weight stuff is correct!
            AIManager aiMgr = a_Combatant.GetComponent<AIManager>();
            if (aiMgr != null)
            {
                aiMgr.Reset();
            }
        }
    }

    #endregion

    /// <summary>
    /// Queues skill sounds for loading; names whose database asset is missing or tagged "none" are
    /// skipped.
    /// </summary>
    private void LoadBossSounds()
    {
        if (IsConquerorQuest())
        {
            if (m_ConquererCombatant != null)
            {
                List<SoundClip> bossSoundsToAdd = new List<SoundClip>();
                // In the conqueror branch the conqueror's and the pet's sounds go into one list,
                // with Contains keeping one clip per distinct value, and are queued in a single
                // call.
                string[] bossSkillSoundNames = m_ConquererCombatant.GetAllCombatantSkillSounds();

                foreach (string item in bossSkillSoundNames)
                {
                    DatabaseSoundAsset bossDbSoundAsset = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset(item);
                    if (bossDbSoundAsset != null && bossDbSoundAsset.GetSoundAssetTag() != "none" && bossSoundsToAdd.Contains(bossDbSoundAsset.ToSoundClip()) == false)
                    {
                        bossSoundsToAdd.Add(bossDbSoundAsset.ToSoundClip());
                    }
                }

                //Load up pet sounds too!
                bossSkillSoundNames = m_ConquererPetCombatant.GetAllCombatantSkillSounds();

                foreach (string item in bossSkillSoundNames)
                {
                    DatabaseSoundAsset bossDbSoundAsset = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset(item);
                    if (bossDbSoundAsset != null && bossDbSoundAsset.GetSoundAssetTag() != "none" && bossSoundsToAdd.Contains(bossDbSoundAsset.ToSoundClip()) == false)
                    {
                        bossSoundsToAdd.Add(bossDbSoundAsset.ToSoundClip());
                    }
                }

                // No call is made when nothing was found to load.
                if (bossSoundsToAdd != null && bossSoundsToAdd.Count > 0)
                {
                    SoundManager.Instance.AddSoundsToLoad(bossSoundsToAdd.ToArray());
                }
            }
        }
        else
        {
            //Load up combat sounds here (exact sound names, might do wildcard Resource folder load instead)
            if (m_BossCombatant != null)
            {
                // In this branch boss and buddy sounds are queued in separate calls and duplicates
                // are not filtered.
                string[] bossSkillSoundNames = m_BossCombatant.GetAllCombatantSkillSounds();
                List<SoundClip> bossSoundsToAdd = new List<SoundClip>();

                foreach (string item in bossSkillSoundNames)
                {
                    DatabaseSoundAsset bossDbSoundAsset = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset(item);
                    if (bossDbSoundAsset != null && bossDbSoundAsset.GetSoundAssetTag() != "none")
                    {
                        bossSoundsToAdd.Add(bossDbSoundAsset.ToSoundClip());
                    }
                }

                if (bossSoundsToAdd != null && bossSoundsToAdd.Count > 0)
                {
                    SoundManager.Instance.AddSoundsToLoad(bossSoundsToAdd.ToArray());
                }
            }

            //Load up combat sounds here (exact sound names, might do wildcard Resource folder load instead)
            if (m_BossBuddyCombatant != null)
            {
                string[] bossSkillSoundNames = m_BossBuddyCombatant.GetAllCombatantSkillSounds();
                List<SoundClip> bossSoundsToAdd = new List<SoundClip>();

                foreach (string item in bossSkillSoundNames)
                {
                    DatabaseSoundAsset bossDbSoundAsset = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset(item);
                    if (bossDbSoundAsset != null && bossDbSoundAsset.GetSoundAssetTag() != "none")
                    {
                        bossSoundsToAdd.Add(bossDbSoundAsset.ToSoundClip());
                    }
                }

                if (bossSoundsToAdd != null && bossSoundsToAdd.Count > 0)
                {
                    SoundManager.Instance.AddSoundsToLoad(bossSoundsToAdd.ToArray());
                }
            }
        }
    }

    private void PointQuestArrowToBoss()
    {
        // Walks the quests in the same order as BossSpeciesData, but is not cached; it stops at
        // the first boss defeat objective and does nothing if there is none.
        List<DatabaseQuest> questList = QuestManager.m_Instance.GetQuests();
        foreach (DatabaseQuest item in questList)
        {
            foreach (DatabaseQuestStep itemStep in item.GetQuestSteps())
            {
                if (!itemStep.GetIsStepCompleted())
                {
                    foreach (DatabaseQuestObjective itemObjective in itemStep.GetObjectives())
                    {
                        if (itemObjective is DatabaseQuestObjectiveDefeat)
                        {
                            DatabaseQuestObjectiveDefeat itemBossObjective = itemObjective as DatabaseQuestObjectiveDefeat;
                            if (itemBossObjective.IsBossObjective())
                            {
                                //The boss target has to be added to the list here
                                if (IsConquerorQuest())
                                {
                                    // The transform added is the conqueror's or the boss's,
                                    // following the same IsConquerorQuest choice used in Start.
                                    itemBossObjective.AddObjectiveTransform(m_ConquererCombatant.m_Transform);
                                }
                                else
                                {
                                    itemBossObjective.AddObjectiveTransform(m_BossCombatant.m_Transform);
                                }
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    #region DialogueAlterations
    /// <summary>
    /// Static cache filled on first read from the dialogue manager's speech GUI; being static, it
    /// outlives this room helper and is shared by all instances.
    /// </summary>
    static adv_DlgSpeechGUI m_DialogueGUI = null;
    static private adv_DlgSpeechGUI DialogueGUI
    {
        get
        {
            if (m_DialogueGUI == null)
            {
                m_DialogueGUI = adv_DialogueManager.m_DialogueManager.m_SpeechGUI;
            }
            return m_DialogueGUI;
        }
    }

    /// <summary>
    /// HidePortraitAndMoveText shifts the text left by this amount and widens its lines by it, and
    /// SwitchToCharacterDialogue undoes both, so the two must be called in pairs or the offset
    /// builds up by 75 each time.
    /// </summary>
    private const float TEXT_MOVE_AMOUNT = 75.0f;
    private void SwitchToPlayerDialogue()
    {
        HidePortraitAndMoveText();
    }

    private void SwitchToPlayerDialogueWahoo()
    {
        HidePortraitAndMoveText();
        //Convoluted way to get the dialogue button for END convoette
        UIButtonMessage dlgButton = Helper.GetComponentInHierarchyDown<UIButtonMessage>(DialogueGUI.gameObject);
        if (dlgButton != null)
        {
            UILabel lblButton = Helper.GetComponentInHierarchyDown<UILabel>(dlgButton.gameObject);
            if (lblButton != null)
            {
                lblButton.text = "Wahoo!";
            }
        }
    }

    /// <summary>
    /// Static cache for the portrait frame, found by the child name "PortraitFrame" among the
    /// speech GUI's direct children only.
    /// </summary>
    static GameObject m_DialoguePortraitFrame = null;

    /// <summary>
    /// The frame, portrait and name text are switched off now and again one frame later through
    /// DisableGameObjectDelayed.
    /// </summary>
    private void HidePortraitAndMoveText()
    {
        if (m_DialoguePortraitFrame == null)
        {
            foreach (Transform item in DialogueGUI.transform)
            {
                if (item.name == "PortraitFrame")
                {
                    m_DialoguePortraitFrame = item.gameObject;
                    break;
                }
            }
        }

        if (m_DialoguePortraitFrame != null)
        {
            m_DialoguePortraitFrame.SetActive(false);
            DisableGameObjectDelayed(m_DialoguePortraitFrame);
        }

        DialogueGUI.m_CharPortrait.gameObject.SetActive(false);
        DisableGameObjectDelayed(DialogueGUI.m_CharPortrait.gameObject);

        DialogueGUI.m_NameText.gameObject.SetActive(false);
        DisableGameObjectDelayed(DialogueGUI.m_NameText.gameObject);

        //We also need to move the text more left!
        Vector3 pos = DialogueGUI.m_Text.transform.localPosition;
        pos.x -= TEXT_MOVE_AMOUNT;
        DialogueGUI.m_Text.transform.localPosition = pos;
        // The same 75 units are added to the line width, cast to int, so the text fills the space
        // freed by the hidden portrait.
        DialogueGUI.m_Text.lineWidth += (int)TEXT_MOVE_AMOUNT;
    }

    /// <summary>
    /// Reverses HidePortraitAndMoveText: it shows the frame, portrait and name again and moves the
    /// text 75 units right with a narrower line width. It repeats the frame search so it also works
    /// when the frame has not been cached yet.
    /// </summary>
    private void SwitchToCharacterDialogue()
    {
        if (m_DialoguePortraitFrame == null)
        {
            foreach (Transform item in DialogueGUI.transform)
            {
                if (item.name == "PortraitFrame")
                {
                    m_DialoguePortraitFrame = item.gameObject;
                    break;
                }
            }
        }

        if (m_DialoguePortraitFrame != null)
        {
            m_DialoguePortraitFrame.SetActive(true);
        }

        DialogueGUI.m_CharPortrait.gameObject.SetActive(true);
        DialogueGUI.m_NameText.gameObject.SetActive(true);

        //We also need to move the text back right!
        Vector3 pos = DialogueGUI.m_Text.transform.localPosition;
        pos.x += TEXT_MOVE_AMOUNT;
        DialogueGUI.m_Text.transform.localPosition = pos;
        DialogueGUI.m_Text.lineWidth -= (int)TEXT_MOVE_AMOUNT;
    }

    private void DisableGameObjectDelayed(GameObject a_GameObject)
    {
        StartCoroutine(DisableGameObjectDelayedCoroutine(a_GameObject));
    }

    /// <summary>
    /// The null check covers an object destroyed during the frame waited on.
    /// </summary>
    private IEnumerator DisableGameObjectDelayedCoroutine(GameObject a_GameObject)
    {
        yield return null;
        if (a_GameObject != null)
        {
            a_GameObject.SetActive(false);
        }
    }
    #endregion
}
