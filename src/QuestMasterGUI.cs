/*
 * Builds the quest board each time the object is enabled. It opens the quest database if needed,
 * picks quests with SelectQuests, then fills the fixed QuestGUI boxes with names, images,
 * generated region names and per-tier costs. SelectQuests draws one quest per non-Tier5 tier plus
 * an optional Tier5 quest, and SelectRandomQuest fixes each pick's region, tileset and tier. The
 * player's level, capped at 40, decides both which quests qualify and what they cost. Starting a
 * chosen quest goes through the static LoadNewQuests, which builds a quest from the pick and hands
 * it to QuestManager with its gold and token costs.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestMasterGUI : MonoBehaviour
{
    /// <summary>
    /// OnEnable does nothing at all while this is null, so the board is only built when it is
    /// assigned.
    /// </summary>
    public QuestGUI m_QuestGUIPrefab = null;
    public PopupDisplay m_PopupDisplay;
    
    /// <summary>
    /// Decides which quests qualify, how the Tier5 slot is chosen and which Tier5 message is shown.
    /// </summary>
    public QuestSeries m_QuestSeries = QuestSeries.Series1;


	/// <summary>
	/// Objects destroyed by OnDisable; while the list is null, OnDisable does nothing.
	/// </summary>
	private List<GameObject> m_QuestButtons = null;
	
	/// <summary>
	/// Found with FindObjectOfType on enable if not assigned, then passed to every QuestGUI box
	/// that gets a quest.
	/// </summary>
	public UIDraggablePanel  m_DraggablePanel;
	private UIGrid 			 m_UIGrid;

    /// <summary>
    /// Boxes filled in order by OnEnable; all are hidden first and only those given a quest are
    /// shown again. There must be at least one box per displayed quest, or the box lookup throws.
    /// </summary>
    public QuestGUI[]        m_QuestBoxesEnabled;
    public UILabel           m_Tier3InsufficientText;
    public UILabel           m_Tier4InsufficientText;
    public UILabel           m_Tier5InsufficientText;
    /// <summary>
    /// Quest images chosen by tileset tag in OnEnable; the underground tileset has no texture here,
    /// so its boxes get a null image.
    /// </summary>
    public Texture           m_EuraPine;
    public Texture           m_EuraCliffs;
    public Texture           m_ZhongMountains;
    public Texture           m_ZhongForest;
    public Texture           m_NiloDesert;
    public Texture           m_NiloSavannah;
    public Texture           m_AmayaJungle;
    public Texture           m_AmayaPatagonia;
    public Texture           m_SadreUnderground;

    /// <summary>
    /// Loaded from Resources on each enable that finds quests; its text is split on ';' into blobs,
    /// and each blob is split on ':' into name words.
    /// </summary>
    private TextAsset        m_NamesTextFile;

    public string m_ForceTier1Quest = string.Empty;

	/// <summary>
	/// Runs the whole board setup; SelectQuests reads the database, so it must come after the
	/// database is opened just above it.
	/// </summary>
	void OnEnable()
	{
        if(m_QuestGUIPrefab != null)
        {
			// cache ref to draggable panel.
			if(m_DraggablePanel == null)
			{
				m_DraggablePanel = (UIDraggablePanel)FindObjectOfType(typeof(UIDraggablePanel));
			}
			
			// cache ref for UIGrid script..
			if(m_UIGrid == null)
			{
				m_UIGrid = GetComponent<UIGrid>();
			}

        	// Opens the database only when it is closed, so re-enabling the board does not open it
        	// again.
        	if(!DatabaseManagerSpiritAnimals.IsDatabaseOpen())
            {
                Debug.LogWarning("QuestMasterGUI::Awake() - about to open the database");
				DatabaseManagerSpiritAnimals.OpenDatabase();
			}
            else
            {
                Debug.Log("Database is already open!");
            }

			// Each enable adds a subscription; DatabaseReadyToBeClosed removes one each time it
			// runs.
			DatabaseManagerSpiritAnimals.OnDatabaseReadyToBeClosed += DatabaseReadyToBeClosed;

            List<DatabaseQuest> quests = SelectQuests();

            // turn them all off
            foreach (QuestGUI questGUI in m_QuestBoxesEnabled)
            {
                questGUI.gameObject.SetActive(false);
            }

            // With no quests every box stays hidden and none of the labels change.
            if (quests.Count > 0)
            {
                int playerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
                // Caps the level at 40 for the cost formulas and the Tier5 message; SelectQuests
                // uses the same cap.
                int clampedLevel = Mathf.Min(playerLevel, 40);

                m_NamesTextFile = (TextAsset)Resources.Load("InitialDatabase/RegionLevelNames", typeof(TextAsset)); // load text file from resources
                m_NamesTextFile.text.Replace(System.Environment.NewLine, string.Empty);

                // initialise
                m_Tier3InsufficientText.gameObject.SetActive(false);
                m_Tier4InsufficientText.gameObject.SetActive(false);
                // The Tier5 message starts visible and is hidden later only when a Tier5 quest is
                // placed in a box.
                m_Tier5InsufficientText.gameObject.SetActive(true);

                // Each blob holds the candidate words for one half of a region name; the tileset
                // branches below pick two blobs by index.
                string[] nameBlobs = m_NamesTextFile.text.Split(';');

                int playerGold = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold();

                // For Series1 the message names the next level needed, so level 17 reads 'level
                // 18', and at the cap of 40 it congratulates instead. Series2 always
                // congratulates.
                if (m_QuestSeries == QuestSeries.Series1)
                {
                    int nextLevel = clampedLevel + 1;
                    if (clampedLevel == 40)
                    {
                        m_Tier5InsufficientText.text = "Congratulations on saving Greenhaven! Keep improving---Erdas still needs you.";
                    }
                    else
                    {
                        m_Tier5InsufficientText.text = "You need to be level " + nextLevel + " to unlock this Heroic quest.";
                    }
                }
                else if (m_QuestSeries == QuestSeries.Series2)
                {
                    m_Tier5InsufficientText.text = "Congratulations on saving Greenhaven! Keep improving---Erdas still needs you.";
                }

                // Quest 0 goes to box 0 and quest i goes to box i - 1 for i ≥ 2; quests[1] is
                // skipped and never shown. With five quests, entries 0, 2, 3 and 4 fill boxes 0 to
                // 3. If SelectQuests found nothing for some tier, later quests move up one place,
                // so the skipped entry belongs to a different tier.
                for (int i = 0; i < quests.Count; i++)
                {
                    int questBoxIndex = i;
                    if (i > 0)
                    {
                        questBoxIndex = i - 1;
                    }

                    if (i == 1)
                    {
                        continue;
                    }

                    DatabaseQuest databaseQuest = quests[i];
                    QuestGUI questGUI = m_QuestBoxesEnabled[questBoxIndex];
                    questGUI.gameObject.SetActive(true);
                    string questName = databaseQuest.GetQuestName();
                    
                    // set cost
                    float cost = 10;
                    string costString = string.Empty;
                    if (databaseQuest.GetActiveTier() == QuestTier.Tier1)
                    {
                        costString = "Free";
                    }
                    else if (databaseQuest.GetActiveTier() == QuestTier.Tier5)
                    {
                        // Series1 Tier5 shows the required level, which is completed Tier5 quests
                        // + 2; with 3 completed it reads 'Lvl 5'. Series2 leaves the cost text
                        // empty.
                        if (m_QuestSeries == QuestSeries.Series1)
                        {
                            costString = "Lvl " + (PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetTier5QuestsCompletedForSeries(databaseQuest.GetSeries()) + 2);
                        }

                        m_Tier5InsufficientText.gameObject.SetActive(false);
                    }
                    else if (databaseQuest.GetActiveTier() == QuestTier.Tier2)
                    {
                        // Tier2 gold is 20 × level^1.1, truncated; at level 20 that is 20 × 26.99
                        // ≈ 539.
                        cost = cost * 2; // double cost difference for each tier.
                        cost = cost * Mathf.Pow(clampedLevel, 1.1f);
                        costString = (int)cost + " [ffb100]G[-]";
                        questGUI.m_CostMonies = (int)cost;
                    }
                    else if (databaseQuest.GetActiveTier() == QuestTier.Tier3)
                    {
                        // Tier3 gold is 30 × level^1.1; at level 20 that is 30 × 26.99 ≈ 809,
                        // shown without the gold marker.
                        cost = cost * 3;
                        cost = cost * Mathf.Pow(clampedLevel, 1.1f);

                        costString = ((int)cost).ToString();
                        questGUI.m_CostMonies = (int)cost;
                    }
                    else if (databaseQuest.GetActiveTier() == QuestTier.Tier4)
                    {
                        // Tier4 uses the steeper exponent 1.3 and then a configured multiplier; at
                        // level 20 it is 30 × 49.13 ≈ 1474 before that multiplier.
                        cost = cost * 3;
                        cost = cost * Mathf.Pow(clampedLevel, 1.3f);
                        cost = cost * ConstantsHolder.instance.GetByTag("QUEST_TIER2_3_GOLD_MULT").m_Integer;

                        int tokens = 1;
                        // One token per started ten levels: level 20 costs 2, level 25 costs 3 and
                        // level 40 costs 4.
                        tokens = Mathf.CeilToInt(clampedLevel / 10f);
       
                        bool hasEnoughGold = true;
                        bool hasEnoughTokens = true;
                        if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold() < (int)cost)
                        {
                            hasEnoughGold = false;
                        }
                        if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens() < tokens)
                        {
                            hasEnoughTokens = false;
                        }

                        // Gold and tokens are shown as alternatives, each red when the player has
                        // too little and white otherwise; these checks only colour the text and
                        // block nothing here.
                        costString = (hasEnoughGold ? "[FFFFFF]" : "[FF2222]") + ((int)cost) + "[-]\n[F0D500]or[-]    " + (hasEnoughTokens ? "[FFFFFF]" : "[FF2222]") + tokens + "[-]";
                        questGUI.m_CostTokens = tokens;
                        questGUI.m_CostMonies = (int)cost;
                    }
                    Texture questImage = null;

                    string tileSetTag = databaseQuest.GetActiveTileSetTag();
                    int level1Index, level2Index;
                    // Each tileset selects a pair of blob indices for the region name and its
                    // image; an unknown tag logs a warning and falls back to the first pair and
                    // the pine image.
                    if (tileSetTag == "EURA_PINE_BASIC")
                    {
                        level1Index = 0;
                        level2Index = 1;
                        questImage = m_EuraPine;
                    }
                    else if (tileSetTag == "EURA_CLIFFS_BASIC")
                    {
                        level1Index = 2;
                        level2Index = 3;
                        questImage = m_EuraCliffs;
                    }
                    else if (tileSetTag == "ZHONG_FOREST_BASIC")
                    {
                        level1Index = 12;
                        level2Index = 13;
                        questImage = m_ZhongForest;
                    }
                    else if (tileSetTag == "ZHONG_MOUNTAIN_BASIC")
                    {
                        level1Index = 14;
                        level2Index = 15;
                        questImage = m_ZhongMountains;
                    }
                    else if (tileSetTag == "NILO_DESERT_BASIC")
                    {
                        level1Index = 8;
                        level2Index = 9;
                        questImage = m_NiloDesert;
                    }
                    else if (tileSetTag == "NILO_SAVANNAH_BASIC")
                    {
                        level1Index = 10;
                        level2Index = 11;
                        questImage = m_NiloSavannah;
                    }
                    else if (tileSetTag == "AMAYA_JUNGLE_BASIC")
                    {
                        level1Index = 4;
                        level2Index = 5;
                        questImage = m_AmayaJungle;
                    }
                    else if (tileSetTag == "AMAYA_PATAGONIA_BASIC")
                    {
                        level1Index = 6;
                        level2Index = 7;
                        questImage = m_AmayaPatagonia;
                    }
                    else if (tileSetTag == "SADRE_UNDERGROUND_BASIC")
                    {
                        level1Index = 16;
                        level2Index = 17;
                        questImage = null;
                    }
                    else
                    {
                        Debug.LogWarning("Quest Master GUI - Unknown tileset tag [" + tileSetTag + "]");
                        level1Index = 0;
                        level2Index = 1;
                        questImage = m_EuraPine;
                    }

                    // One random word from each blob is joined with a space; integer Random.Range
                    // excludes its upper bound, so every word can be picked.
                    string[] name1 = nameBlobs[level1Index].Split(':');
                    string[] name2 = nameBlobs[level2Index].Split(':');
                    databaseQuest.SetRegionLevelName(name1[Random.Range(0, name1.Length)] + " " + name2[Random.Range(0, name2.Length)]);

                    // The flagged level-40 quest always gets this fixed name, replacing the random
                    // one just set.
                    if (databaseQuest.GetIsDrinaLevel40Quest())
                    {
                        databaseQuest.SetRegionLevelName("Greenhaven");
                    }

                    // The description is the region tag and generated name in the highlight
                    // colour, a line break, then the quest's own description.
                    questGUI.InitQuest(questName, questImage, "[CD0070]" + databaseQuest.GetActiveRegionTag() + ": " + databaseQuest.GetRegionLevelName() + "[-]\n" + databaseQuest.GetQuestDescription(), costString, m_QuestSeries, m_DraggablePanel, databaseQuest, m_PopupDisplay);
                }
            }
        }
	}

	/// <summary>
	/// Destroys every tracked object from the front of the list until the list is empty.
	/// </summary>
	void OnDisable()
	{
		if(m_QuestButtons != null)
		{
			while(m_QuestButtons.Count > 0)
			{
				Destroy(m_QuestButtons[0]);
				m_QuestButtons.RemoveAt(0);
			}
		}
	}

    /// <summary>
    /// Only removes its own subscription, so it runs once for each subscription made in OnEnable.
    /// </summary>
    public void DatabaseReadyToBeClosed()
    {
        Debug.LogWarning("QuestMasterGUI::DatabaseReadyToBeClosed() - about to close the database");

        DatabaseManagerSpiritAnimals.OnDatabaseReadyToBeClosed -= DatabaseReadyToBeClosed;
    }

    // Starts the chosen quest
    public static void LoadNewQuests(DatabaseQuest a_Quest, int a_CostMonies, int a_CostTokens)
    {
		// Static, so it needs no board instance; without a QuestManager instance it only logs.
		if(QuestManager.m_Instance != null)
		{
            if (DatabaseManagerSpiritAnimals.m_DatabaseData.m_QuestsDatabase.Count > 0)
            {
                DatabaseQuest chosenQuestTemplate;
                // A null quest starts from the first database entry; otherwise a new DatabaseQuest
                // is built from the given one.
                if (a_Quest == null)
                {
                    // QUEST TIER 1
                    chosenQuestTemplate = new DatabaseQuest(DatabaseManagerSpiritAnimals.m_DatabaseData.m_QuestsDatabase[0]);
                }
                else
                {
                    // Use the paramater quest as the basis
                    chosenQuestTemplate = new DatabaseQuest(a_Quest);
                }

                if (a_Quest != null)
                {
                    // Difficulty, region and tileset are set again from the source quest, so the
                    // board's random picks carry over into the started quest.
                    chosenQuestTemplate.SetQuestDifficulty(a_Quest.GetQuestDifficulty());

                    chosenQuestTemplate.SetActiveRegionTag(a_Quest.GetActiveRegionTag());
                    chosenQuestTemplate.SetActiveTileSetTag(a_Quest.GetActiveTileSetTag());
                }

                // Populated against the loaded database before QuestManager receives it together
                // with both costs.
                chosenQuestTemplate.FullyPopulateData(DatabaseManagerSpiritAnimals.m_DatabaseData);

    			QuestManager.m_Instance.InitialiseLoadingIntoQuest(chosenQuestTemplate, a_CostMonies, a_CostTokens);
            }
            else

            {
                Debug.LogError("There aren't even any quests in the database. Makes me sad :(");
                // With an empty database the original argument is passed straight to StartDungeon.
                QuestManager.m_Instance.StartDungeon(a_Quest); // keep going, will crash but your fault!
            }
        }
        else
        {
            Debug.Log("QuestBoard::LoadNewQuest() - Unable to start dungeon: cannot find QuestManager object");
        }
    }

    /// <summary>
    /// Returns at most one quest per tier, in the order of DatabaseQuest.AllTiersExceptTier5,
    /// followed by the Tier5 quest if one was found. OnEnable relies on this order for its box
    /// mapping.
    /// </summary>
    private List<DatabaseQuest> SelectQuests()
    {
        List<DatabaseQuest> outList = new List<DatabaseQuest>();

        DatabaseQuest tier5Quest = null;

        int playerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;

        int clampedPlayerLevel = Mathf.Min(playerLevel, 40);

        List<DatabaseQuest> allTier5Candidates = new List<DatabaseQuest>();



        // Work out the level of the valid tier5 quest for the board.
        int questsCompleted = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetTier5QuestsCompletedForSeries(m_QuestSeries);
        // The Series1 Tier5 quest level is completed + 2, but only while the capped level minus
        // one exceeds completed. Level 10 with 3 completed gives 5; level 5 with 4 completed gives
        // 0, which leaves no Tier5 candidates.
        int questLevel = 0;
        if (m_QuestSeries == QuestSeries.Series1)
        {
            if ((clampedPlayerLevel - 1) > questsCompleted)
            {
                questLevel = (questsCompleted) + 2;
            }
        }
        else if (m_QuestSeries == QuestSeries.Series2)
        {
            if (questLevel < 0)
            {
                questLevel = 0;
            }
        }

        List<DatabaseQuest> validQuests = new List<DatabaseQuest>();

        // A quest of this series joins the normal pool when the capped level lies in its min–max
        // range. Separately, a Tier5-valid quest joins the Tier5 pool when its range holds
        // questLevel (Series1) or in every case (Series2).
        foreach (DatabaseQuest questTest in DatabaseManagerSpiritAnimals.m_DatabaseData.m_QuestsDatabase)
        {
            if (questTest.IsValidForSeries(m_QuestSeries))
            {
                if (questTest.GetLevelMin() <= clampedPlayerLevel && questTest.GetLevelMax() >= clampedPlayerLevel)
                {
                    validQuests.Add(DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseQuestFullyPopulated(questTest.GetQuestTag()));
                }

                if (questTest.IsValidForTier(QuestTier.Tier5))
                {
                    if (m_QuestSeries == QuestSeries.Series1 && questLevel > 0)
                    {
                        if (questTest.GetLevelMin() <= questLevel && questTest.GetLevelMax() >= questLevel)
                        {
                            allTier5Candidates.Add(DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseQuestFullyPopulated(questTest.GetQuestTag()));
                        }
                    }
                    else if (m_QuestSeries == QuestSeries.Series2)
                    {
                        allTier5Candidates.Add(DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseQuestFullyPopulated(questTest.GetQuestTag()));
                    }
                }
            }
        }

        // Select Tier5 quest
        if (allTier5Candidates.Count > 0)
        {
            // Series1 takes a random Tier5 candidate; Series2 takes the first candidate whose tag
            // starts with the tag for quest number completed + 1.
            if (m_QuestSeries == QuestSeries.Series1)
            {
                tier5Quest = SelectRandomQuest(allTier5Candidates, QuestTier.Tier5 );
                if(tier5Quest == null)
                {
                    Debug.LogWarning("Couldnt find a valid Tier5 quest for the player at level [" + playerLevel + "] for quest level [" + questLevel + "]!");
                }
            }
            else if (m_QuestSeries == QuestSeries.Series2)
            {
                string tag = Helper.GetSeries2HeroicQuestTagFromQuestNumber(questsCompleted + 1);
                foreach (DatabaseQuest quest in allTier5Candidates)
                {
                    if (quest.GetQuestTag().StartsWith(tag))
                    {
                        // Wrapped in a one-item list so SelectRandomQuest still assigns its
                        // region, tileset and tier.
                        tier5Quest = SelectRandomQuest(new List<DatabaseQuest> { quest }, QuestTier.Tier5);
                        break;
                    }
                }
            }
        }

        // Select non Tier5 quests
        QuestTier[] validTiers = DatabaseQuest.AllTiersExceptTier5;
        
        foreach (QuestTier questTier in validTiers)
        {
            List<DatabaseQuest> candidates = new List<DatabaseQuest>();

            foreach (DatabaseQuest validQuest in validQuests)
            {
                // A quest is skipped if it is the Tier5 pick, the same object as an earlier pick,
                // or has the same name as one, so names on the board do not repeat.
                bool isValidCandidate = validQuest.IsValidForTier(questTier);

                // SKIP if == the Tier5
                if (isValidCandidate && tier5Quest != validQuest)
                {
                    // SKIP if == any already selected in out list
                    foreach (DatabaseQuest questAlreadyChosen in outList)
                    {
                        if (questAlreadyChosen == validQuest)
                        {
                            isValidCandidate = false;
                            break;
                        }
                        else if (questAlreadyChosen != null && validQuest != null && questAlreadyChosen.GetQuestName() == validQuest.GetQuestName())
                        {
                            isValidCandidate = false;
                            break;
                        }
                    }

                    if (isValidCandidate)
                    {
                        candidates.Add(validQuest);
                    }
                }
            }

            // SelectRandomQuest removes its pick from this list, which is rebuilt for each tier
            // anyway.
            DatabaseQuest chosenQuest = SelectRandomQuest(candidates, questTier);
            if (chosenQuest != null)
            {
                outList.Add(chosenQuest);
            }
            else
            {
                Debug.LogWarning("Couldnt find any valid quests for tier [" + questTier + "] of series [" + m_QuestSeries + "] for player level [" + playerLevel + "].");
            }
        }

        // Add the tier5 quest to the end, to display it, as per design 
        if (tier5Quest != null)
        {
            // Tier5 goes last, so it lands in the last box OnEnable fills.
            outList.Add(tier5Quest);
        }

        if (outList.Count == 0)
        {
            Debug.LogError("Coundn't find any quests for any tiers of series [" + m_QuestSeries + "] for player at level [" + playerLevel + "]!");
        }

        return outList;
    }

    /// These are the final QuestTemplates we will use for initalising the quest board.
    /// Any quests with variable elements setup will be exhausted into a specific series here.
    DatabaseQuest SelectRandomQuest(List<DatabaseQuest> a_CandidatesIn, QuestTier a_QuestTier)
    {
        // Returns null for a null or empty list; otherwise it removes the pick from the caller's
        // list before setting it up.
        if(a_CandidatesIn != null && a_CandidatesIn.Count > 0)
        {
            int chosenIndex = PRNG.Range(0, a_CandidatesIn.Count);
            DatabaseQuest chosen = a_CandidatesIn[chosenIndex];
            a_CandidatesIn.RemoveAt(chosenIndex);

            // SELECT AN ENABLED REGION TAG (SELECTED & NOT DLC)
            if (string.IsNullOrEmpty(chosen.GetActiveRegionTag()))
            {
                // A region that is already set is kept; otherwise one of the quest's region tags
                // is chosen, or any database region when it lists none.
                List<string> enabledRegions = chosen.GetRegionTags();
                if (enabledRegions == null || enabledRegions.Count == 0)
                {
                    enabledRegions = new List<string>();
                    foreach (DatabaseRegion region in DatabaseManagerSpiritAnimals.m_DatabaseData.m_Regions)
                    {
                        enabledRegions.Add(region.GetRegionTag());
                    }
                }

                int regionIndex = PRNG.Range(0, enabledRegions.Count);
                chosen.SetActiveRegionTag(enabledRegions[regionIndex]);
            }

            // SELECT AN ENABLED TILESET (SELECTED & NOT DLC, in the valid active region)
            if (string.IsNullOrEmpty(chosen.GetActiveTileSetTag()))
            {
                // Keeps only the quest's tilesets that belong to the active region, walking
                // backwards so RemoveAt skips no entry. It falls back to every tileset of that
                // region, then to the database's first tileset with an error log.
                List<string> enabledTileSets = chosen.GetTileSetTags();
                if (enabledTileSets != null)
                {
                    for (int i = enabledTileSets.Count - 1; i >= 0; i--)
                    {
                        DatabaseTileSet tileSet = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseTileSet(enabledTileSets[i]);
                        if (tileSet.GetRegionTag() != chosen.GetActiveRegionTag())
                        {
                            enabledTileSets.RemoveAt(i);
                        }
                    }
                }


                if (enabledTileSets == null || enabledTileSets.Count == 0)
                {
                    enabledTileSets = new List<string>();
                    foreach (DatabaseTileSet tileSet in DatabaseManagerSpiritAnimals.m_DatabaseData.m_TileSetsDatabase)
                    {
                        if (tileSet.GetRegionTag() == chosen.GetActiveRegionTag())
                        {
                            enabledTileSets.Add(tileSet.GetTileSetTag());
                        }
                    }
                }

                if (enabledTileSets == null || enabledTileSets.Count == 0)
                {
                    Debug.LogError("Even after adding all possible tile sets for region [" + chosen.GetActiveRegionTag() + "], there were none! Defaulting to first availlable tile set...");
                    enabledTileSets = new List<string>();
                    enabledTileSets.Add(DatabaseManagerSpiritAnimals.m_DatabaseData.m_TileSetsDatabase[0].GetTileSetTag());
                }

                int tileSetIndex = PRNG.Range(0, enabledTileSets.Count);
                chosen.SetActiveTileSetTag(enabledTileSets[tileSetIndex]);
            }

            // SET TIER
            chosen.SetActiveTier(a_QuestTier);

            // The tier is set on each non-empty call, even when region and tileset were already
            // set.
            return chosen;
        }
        return null;
    }


    // DUNGEON MASTER DEMO ONLY!!!
    private List<DatabaseQuest> GIMMIEALLDEMQUESTS()
    {
        // Returns each database quest fully populated, with a region and tileset picked the same
        // way as in SelectRandomQuest, but with no tier set.
        List<DatabaseQuest> allQuests = new List<DatabaseQuest>();
        

        foreach (DatabaseQuest d in DatabaseManagerSpiritAnimals.m_DatabaseData.m_QuestsDatabase)
        {
            DatabaseQuest quest = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseQuestFullyPopulated(d.GetQuestTag());
        
        
        
            // SELECT AN ENABLED REGION TAG (SELECTED & NOT DLC)
            if (string.IsNullOrEmpty(quest.GetActiveRegionTag()))
            {
                List<string> enabledRegions = quest.GetRegionTags();
                if (enabledRegions == null || enabledRegions.Count == 0)
                {
                    enabledRegions = new List<string>();
                    foreach (DatabaseRegion region in DatabaseManagerSpiritAnimals.m_DatabaseData.m_Regions)
                    {
                        enabledRegions.Add(region.GetRegionTag());
                    }
                }

                int regionIndex = PRNG.Range(0, enabledRegions.Count);
                quest.SetActiveRegionTag(enabledRegions[regionIndex]);
            }

            // SELECT AN ENABLED TILESET (SELECTED & NOT DLC, in the valid active region)
            if (quest.GetActiveTileSetTag() == string.Empty)
            {
                // Here only an exactly empty tileset tag triggers selection, and an empty tag list
                // is logged as an error before the same fallbacks run.
                List<string> enabledTileSets = quest.GetTileSetTags();
                if (enabledTileSets == null || enabledTileSets.Count == 0)
                {
                    Debug.LogError("Quest [" + quest.GetQuestTag() + "] has no valid tile set tags for region [" + quest.GetActiveRegionTag() + "]! This region should not be enabled if no tile sets are enabled for it!");
                }

                if (enabledTileSets != null)
                {
                    for (int i = enabledTileSets.Count - 1; i >= 0; i--)
                    {
                        DatabaseTileSet tileSet = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseTileSet(enabledTileSets[i]);
                        if (tileSet.GetRegionTag() != quest.GetActiveRegionTag())
                        {
                            enabledTileSets.RemoveAt(i);
                        }
                    }
                }


                if (enabledTileSets == null || enabledTileSets.Count == 0)
                {
                    enabledTileSets = new List<string>();
                    foreach (DatabaseTileSet tileSet in DatabaseManagerSpiritAnimals.m_DatabaseData.m_TileSetsDatabase)
                    {
                        if (tileSet.GetRegionTag() == quest.GetActiveRegionTag())
                        {
                            enabledTileSets.Add(tileSet.GetTileSetTag());
                        }
                    }
                }

                if (enabledTileSets == null || enabledTileSets.Count == 0)
                {
                    Debug.LogError("Even after adding all possible tile sets for region [" + quest.GetActiveRegionTag() + "], there were none! Defaulting to first availlable tile set...");
                    enabledTileSets = new List<string>();
                    enabledTileSets.Add(DatabaseManagerSpiritAnimals.m_DatabaseData.m_TileSetsDatabase[0].GetTileSetTag());
                }

                int tileSetIndex = PRNG.Range(0, enabledTileSets.Count);
                quest.SetActiveTileSetTag(enabledTileSets[tileSetIndex]);
            }

            allQuests.Add(quest);
        }

        foreach (DatabaseQuest q in allQuests)
        {
            // Each quest then gets a difficulty from PRNG.Range(1, 6), cast to SpawnArchetype.
            q.SetQuestDifficulty((SpawnArchetype)PRNG.Range(1,6));
        }

        return allQuests;
    }
}
