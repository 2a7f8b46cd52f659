/*
 * Builds the end-of-dungeon quest screen. Reset finds the quest manager and player, destroys
 * earlier rows and calls PopulateQuestList, which adds one checkmark row per quest step. On a
 * victory screen it also grants the dungeon loot, gold, experience, quest rewards and level-up
 * drops, spawning a QuestRewardItem into the rewards grid for most item grants. Gold and
 * experience rewards are mostly credited twice over, as COINSTACK and XP_TOKEN inventory items and
 * as gold and exp on the persistent combat data. Last, an experience bar animation runs as a
 * coroutine on the StaticMono instance, and the ShowExperienceBarGainCoroutine property stops any
 * earlier run when a new one is assigned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestItemList : MonoBehaviour {
    /// <summary>
    /// Assigned in Reset. PopulateQuestList reads it for the main quest's tier when granting
    /// rewards, so Reset has to run before a reward-granting call.
    /// </summary>
    private QuestManager m_QuestManager;
    public UILabel m_WinScreenTitle;
    public UILabel m_QuestTitleLabel;
    public UIGrid m_QuestListUIGrid;
    public UIDraggablePanel m_UIDraggablePanel;
    public UILabel m_CoinsText;
    public UILabel m_TotalGoldText;
    public UILabel m_ExpText;
    public UILabel m_ExpTillNextLabel;
    public GameObject m_QuestHeaderPrefab;
    public GameObject m_QuestStepPrefab;
    public GameObject m_QuestObjectivePrefab;
	public UIDraggablePanel m_RewardsDraggable;
	public UIGrid m_RewardsGrid;
	public QuestRewardItem m_RewardItemPrefab;
	/// <summary>
	/// Found by Reset and used only for the quest-complete and level-up sounds.
	/// </summary>
	private PlayerCombatant m_PlayerCombatant;
    public PopupDisplay m_Popup;
    public GameObject m_LevelCapPopup;
	public SimplePopupDisplay m_SimplePopupDisplay;
	/// <summary>
	/// Looked up lazily on the first PopulateQuestList call and kept after that.
	/// </summary>
	private LootManager m_LootManager;

	/// <summary>
	/// Holds only the quest step rows made by InstantiateQuestItem, so ClearItems can destroy them.
	/// Reward items in the rewards grid are not tracked here.
	/// </summary>
	private List<GameObject> m_ListItems = new List<GameObject>();

	private Coroutine m_ShowExperienceBarGainCoroutine;

	/// <summary>
	/// Audio pitch rises linearly from m_MinPitch to m_MaxPitch over m_PitchSpeedGainTime seconds
	/// of the animation and then holds. With the defaults, at 1 second the pitch is 1 + 0.5 × 2 =
	/// 2.
	/// </summary>
	public float m_MinPitch = 1F;
	public float m_MaxPitch = 3F;
	public float m_PitchSpeedGainTime = 2F;

	public float m_MinExperienceGainTime = 1.0F;
	public float m_MaxExperienceGainTime = 3.0F;

	public ParticleSystem m_ExperienceGainParticleSystem;
	public ParticleSystem m_LevelUpParticles;
	public AudioSource m_ExperienceGainAudioSource;
	/// <summary>
	/// Each frame the particle emitter's local x is set to this transform's localScale.x, so the
	/// emitter follows the bar as it resizes.
	/// </summary>
	public Transform m_ProgressBarTransform; // Of the whole bar.
	public UILabel m_CurrentLevelLabel;
	/// <summary>
	/// Set at the start of each experience animation from the level after the dungeon. While it is
	/// true, the bar is not animated.
	/// </summary>
	private bool m_IsMaxLevel;
	public scrGui_BarGraph m_ExperienceBar;

	/// <summary>
	/// The getter is read before the field is overwritten, so the setter stops the old coroutine
	/// and not the new one.
	/// </summary>
	private Coroutine ShowExperienceBarGainCoroutine {
		get { return m_ShowExperienceBarGainCoroutine; }
		set {
			// Stop the running coroutine before replacing it, as long as StaticMono is available.
			StaticMono staticMono = StaticMono.GetInstance();
			if (staticMono != null && ShowExperienceBarGainCoroutine != null) {
				StaticMono.GetInstance().StopCoroutine(ShowExperienceBarGainCoroutine);
			}
			m_ShowExperienceBarGainCoroutine = value;
		}
	}

	/// <summary>
	/// The animation runs on StaticMono rather than on this component, so destroying this object
	/// would not end it by itself. Assigning null through the property stops it.
	/// </summary>
	void OnDestroy() {
		ShowExperienceBarGainCoroutine = null;
	}

	/// <summary>
	/// a_IsWinScreen is passed on as PopulateQuestList's a_DisplayRewards. When no QuestManager
	/// instance exists, nothing is cleared, built or retitled.
	/// </summary>
	public void Reset(bool a_IsWinScreen, bool a_IsDead) {

        // Store references.
        m_QuestManager = QuestManager.m_Instance;
		m_PlayerCombatant = FindObjectOfType(typeof(PlayerCombatant)) as PlayerCombatant;
		// Reset values.
		if (m_QuestManager != null) {
			if (m_ListItems != null) {
				ClearItems();
			}
			PopulateQuestList(m_QuestManager.GetQuests(), a_IsWinScreen, a_IsDead);
			if (a_IsWinScreen == true) {
				if (a_IsDead != true) {
					m_WinScreenTitle.text = I18nConstants.GetTranslatedText("Victory", TextCase.CamelCase);
				}
				else {
					m_WinScreenTitle.text = I18nConstants.GetTranslatedText("Defeated", TextCase.CamelCase);
				}
			}
		}
	}

	/// <summary>
	/// Row names get a running itemsCount prefix. With one quest of two steps, the quest bumps the
	/// count to 1 and the steps are named with 002 and 003. The count keeps rising as reward items
	/// are added.
	/// </summary>
	public void PopulateQuestList(List<DatabaseQuest> a_quests, bool a_DisplayRewards, bool a_IsDead = false) {
		if (m_LootManager == null) {
			m_LootManager = FindObjectOfType(typeof(LootManager)) as LootManager;
		}
        int itemsCount = 0;
        for (int i = 0; i < a_quests.Count; i++) {
            itemsCount++;
            DatabaseQuest l_quest = a_quests[i];

            // Overwritten for every quest, so the label ends up showing the last quest's name.
            m_QuestTitleLabel.text = l_quest.GetQuestName();

            List<DatabaseQuestStep> l_questSteps = l_quest.GetQuestSteps();
            for (int s = 0; s < l_questSteps.Count; s++) {
                itemsCount++;
                DatabaseQuestStep l_questStep = l_questSteps[s];
                InstantiateQuestItem(m_QuestStepPrefab, itemsCount, l_questStep.GetIsStepCompleted(), l_questStep.GetObjectiveDescrCombined());
            }

			// Rewards and gold and exp are granted once per call, while handling the last quest in
			// the list.
			if (a_DisplayRewards == true && a_IsDead == false && i == a_quests.Count - 1) {
				// The whole reward block runs only here, while handling the final quest, and only
				// on a won (not dead) display.
				m_PlayerCombatant.PlayQuestCompleteSound();
				// Quest rewards, items, gold and exp.
				bool l_WasDatabaseOpen = false;
				List<string> l_ItemsLooted = DungeonStateManager.instance.itemsInDungeon;
				if (l_ItemsLooted.Count > 0) { // Used to have a check for if the quest item didn't exist already. Now it assumes all quest items are not in the Player's inventory.
					if (DatabaseManagerSpiritAnimals.IsDatabaseOpen() == false) {
						l_WasDatabaseOpen = true;
						DatabaseManagerSpiritAnimals.OpenDatabase();
					}
					for (int index = 0; index < l_ItemsLooted.Count; index++) {
						// Dungeon loot is only displayed here. Passing true hides the quest marker
						// on these rows.
						adv_Item l_questItem = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem(l_ItemsLooted[index]).ToItem();
						InstantiateQuestRewardItem(m_RewardItemPrefab, m_RewardsGrid.transform, l_questItem, true);
					}
					if (l_WasDatabaseOpen == true) {
						DatabaseManagerSpiritAnimals.CloseDatabase();
					}
				}
                // The dungeon's own gold and exp go to the combat data only, with no inventory
                // item and no reward row.
                PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGold(DungeonStateManager.instance.goldGainedInDungeon, true);
				PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddExp(DungeonStateManager.instance.expGainedInDungeon, true);
				// Each quest's own rewards are still granted, here for every quest in the list.
				List<DatabaseQuestReward> l_questRewards = new List<DatabaseQuestReward>();
				foreach (DatabaseQuest l_EachQuest in a_quests) {
					l_questRewards.AddRange(l_EachQuest.GetQuestRewards());
				}

                for (int j = 0; j < l_questRewards.Count; j++) {
                    DatabaseQuestReward l_questRewardItem = l_questRewards[j];
                    DatabaseItem l_databaseItem = l_questRewardItem.GetItem();
                    // A tag containing either coin marker is granted as COINSTACK in the inventory
                    // and as gold, with no reward row, and then skips the generic item path.
                    if (l_questRewardItem.GetItemTag().Contains("COIN_TEMP") || l_questRewardItem.GetItemTag().Contains("COINSTACK")) {
                        adv_InventoryManager.m_InventManager.AddItem("COINSTACK", l_questRewardItem.GetCount(), true, false);
                        PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGold(l_questRewardItem.GetCount(), true);
                        continue;
                    } else if (l_questRewardItem.GetItemTag().Contains("XP_TOKEN")) {
                        int l_ExperienceCount = l_questRewardItem.GetCount();
                        // The global multiplier is applied before granting, for example 100 × 1.5
                        // rounds to 150.
                        l_ExperienceCount = Mathf.RoundToInt(l_ExperienceCount * GlobalExperienceMultiplier.GetGlobalExperienceMultiplier());
                        adv_InventoryManager.m_InventManager.AddItem("XP_TOKEN", l_ExperienceCount, true, false);
                        PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddExp(l_ExperienceCount, true);
                        continue;
                    } else if (l_questRewardItem.GetItemTag().StartsWith("DYE_")) {
                        // A tag of the form DYE_X yields X, which must exactly match a DyeColours
                        // member name. A match adds the dye, shows a reward row and flags the
                        // tutorial. A failed match only logs an error.
                        string dyeColourString = l_questRewardItem.GetItemTag().Substring("DYE_".Length);
                        if (System.Enum.IsDefined(typeof(DyeColours), dyeColourString)) {
                            DyeColours dyeColor = (DyeColours)System.Enum.Parse(typeof(DyeColours), dyeColourString);
                            PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddDyeToInventory(dyeColor, l_questRewardItem.GetCount());
                            itemsCount++;
                            InstantiateQuestRewardItem(m_RewardItemPrefab, m_RewardsGrid.transform, l_databaseItem.ToItem(), false);
                            PersistentPlayerData.m_PlayerData.m_TutorialData.m_NewDyeUnlocked = true;
                            PersistentPlayerData.m_PlayerData.m_TutorialData.m_NewDyeTag = l_questRewardItem.GetItemTag();
                        }
                        else {
                            Debug.LogError("Error giving dye reward for item tag: " + l_questRewardItem.GetItemTag() + ". Cannot parse tag into a valid Dye Color enum value!");
                        }
                        continue;
                    }
                    // Fullness is checked again for each reward, so rewards added earlier in this
                    // loop can fill the inventory and block later ones.
                    bool l_isFull = adv_InventoryManager.m_InventManager.IsFull(string.Empty);
                    var rarity = l_databaseItem.GetItemRarity();
                    bool l_isPrimal = rarity == (int)adv_ItemStructs.Rarity.UNIQUE;
                    bool l_isReward = ((l_databaseItem as DatabaseEquipment) != null) && ((l_databaseItem as DatabaseEquipment).GetEQSlot() == (int)EquipmentSlot.TALISMAN);
                    // When the inventory is full, only unique items or equipment in the
                    // talisman slot (both take no bag space) are still granted. Other rewards are silently dropped.
                    if (!l_isFull || (l_isFull && (l_isPrimal || l_isReward))) {
                        itemsCount++;
                        InstantiateQuestRewardItem(m_RewardItemPrefab, m_RewardsGrid.transform, l_databaseItem.ToItem(), false);
                        adv_InventoryManager.m_InventManager.AddItem(l_questRewardItem.GetItemTag(), l_questRewardItem.GetCount(), true, true);
                    }
                }

                // Captured once and used later by the gold and exp formula.
                QuestTier l_QuestTier = m_QuestManager.GetMainQuest().GetActiveTier();

                if (adv_InventoryManager.m_InventManager.IsFull(string.Empty) == false) {
                    // Only when the main quest's active tier is Tier4 is the loot manager's tier
                    // reward drawn. An empty tag means nothing is granted. The whole step is
                    // skipped if the inventory is full.
                    string l_dropTag = (m_QuestManager.GetMainQuest().GetActiveTier() == QuestTier.Tier4) ? m_LootManager.GetTier3QReward() : string.Empty;
                    if (l_dropTag != string.Empty) {
                        itemsCount++;
                        adv_Item l_rewardItem = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem(l_dropTag).ToItem();
                        InstantiateQuestRewardItem(m_RewardItemPrefab, m_RewardsGrid.transform, l_rewardItem, false);
                        adv_InventoryManager.m_InventManager.AddItem(l_dropTag, 1, true, false);
                    }
                }

                // A level-up means the current level is above the level recorded at dungeon start.
                // Only then are unique event rewards checked, and each returned tag is added with
                // a count of 1.
                bool l_hasLeveledUp = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level > DungeonStateManager.instance.LvlStartDungeon;
                if (l_hasLeveledUp) {
                    List<string> l_UniqueRewardList = null;
                    if (PersistentPlayerData.m_PlayerData.PerformUniqueEventCheck(out l_UniqueRewardList)) {
                        if (l_UniqueRewardList != null && l_UniqueRewardList.Count > 0) {
                            for (int n = 0; n < l_UniqueRewardList.Count; n++) {
                                Debug.LogError("---- Adding equip to inventory: [" + l_UniqueRewardList[n] + "]");
                                adv_Item l_rewardItem = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem(l_UniqueRewardList[n]).ToItem();
                                InstantiateQuestRewardItem(m_RewardItemPrefab, m_RewardsGrid.transform, l_rewardItem, false);
                                adv_InventoryManager.m_InventManager.AddItem(l_UniqueRewardList[n], 1, true, true);
                                itemsCount++;
                            }
                        }
                    }
                }

                // Each level-up drop is added only while the inventory has space. The list is
                // cleared afterwards either way, so drops skipped for a full inventory are not
                // kept.
                List<string> l_LevelUpDrops = m_LootManager.GetLevelUpItemDropTagsList();
                if (l_LevelUpDrops != null && l_LevelUpDrops.Count > 0) {
                    for (int j = 0; j < l_LevelUpDrops.Count; j++) {
                        if (adv_InventoryManager.m_InventManager.IsFull(string.Empty) == false) {
                            string l_levelUpDropTag = l_LevelUpDrops[j];
                            itemsCount++;
                            adv_Item l_rewardItem = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem(l_levelUpDropTag).ToItem();
                            InstantiateQuestRewardItem(m_RewardItemPrefab, m_RewardsGrid.transform, l_rewardItem, false);
                            adv_InventoryManager.m_InventManager.AddItem(l_levelUpDropTag, 1, true, true);
                        }
                    }
                    m_LootManager.ClearLevelUpItemDropTagsList();
                }
                // Token awards are summed and granted in one call, for example [2, 3] gives 5. The
                // list is cleared afterwards.
                List<int> l_LevelUpTokens = m_LootManager.GetLevelUpTokenAwardsList();
                if (l_LevelUpTokens != null && l_LevelUpTokens.Count > 0) {
                    int l_TokensToGive = 0;
                    for (int j = 0; j < l_LevelUpTokens.Count; j++) {
                        l_TokensToGive += l_LevelUpTokens[j];
                    }
                    if (l_TokensToGive > 0) {
                        PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGreenheartTokens(l_TokensToGive, true);
                    }
                    m_LootManager.ClearLevelUpTokenAwardsList();
                }

                if (adv_InventoryManager.m_InventManager.IsFull(string.Empty) == false) {
                    // The end-of-dungeon drop is granted only with free space, and only when its
                    // tag is not empty.
                    string l_EndOfDungeonDrop = m_LootManager.GetEndDungeonDrop();
                    if (l_EndOfDungeonDrop != string.Empty) {
                        itemsCount++;
                        adv_Item l_rewardItem = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem(l_EndOfDungeonDrop).ToItem();
                        InstantiateQuestRewardItem(m_RewardItemPrefab, m_RewardsGrid.transform, l_rewardItem, false);
                        adv_InventoryManager.m_InventManager.AddItem(l_EndOfDungeonDrop, 1, true, false);
                    }
                }

                // Gold and Exp reward lines.
                int l_Level = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
                int l_Level40Max = Mathf.Min(l_Level, 40); // Used to scale some rewards up to an understood max level. In SA, this is 40.
                // Stripping "Tier" from the enum name leaves the suffix, so Tier4 becomes 4, which
                // builds constant tags like Tier_4_VictoryMult.
                string l_Tier = l_QuestTier.ToString().Replace("Tier", string.Empty);

                // Special Tier 5 quest handling. Has separate rewards.
                if (l_QuestTier == QuestTier.Tier5) {
                    // Rewards are based on Tier 4 style rewards, but have an extra scaling factor on top to bump it up to or above Tier 4 levels.
                    l_Level40Max = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetTier5QuestsCompletedForSeries(m_QuestManager.GetMainQuest().GetSeries()) + 2; // Minimum Level for "Tier 4" = 2, other tiers can be one greater. 1 Tier 5 quest completed = 3.
                    l_Level40Max = Mathf.Min(l_Level40Max, 40); // Clamped to 40 as we don't want rewards to keep rising.
                    int l_TotalExp = 0;
                    int l_TotalGold = 0;

                    // The formula is base × levelMult^(L−1) for L above 1, otherwise just base,
                    // and the cast truncates. For example, base 10, mult 1.1 and L 3 give 10 ×
                    // 1.21 = 12.1, which becomes 12.
                    int l_Tier4ExpReward = (int)(ConstantsHolder.instance.GetByTag("Base_XP_Per_Enemy").m_Integer * ((l_Level40Max > 1) ? Mathf.Pow(ConstantsHolder.instance.GetByTag("Base_XP_Level_Mult").m_Float, l_Level40Max - 1) : 1));
                    int l_Tier4GoldReward = (int)(ConstantsHolder.instance.GetByTag("Base_Gold_Per_Enemy").m_Integer * ((l_Level40Max > 1) ? Mathf.Pow(ConstantsHolder.instance.GetByTag("Base_Gold_Level_Mult").m_Float, l_Level40Max - 1) : 1));
                    float l_Tier5RewardMult = ConstantsHolder.instance.GetByTag("Tier_" + l_Tier + "_VictoryMult").m_Float;

                    // Tier 5 quests have extra gold and exp, to boost the rewards to be close to level 40 style rewards.
                    int l_Tier5GoldReward = ConstantsHolder.instance.GetByTag("Base_Gold_Per_Enemy").m_Integer * 10;
                    int l_Tier5ExpReward = ConstantsHolder.instance.GetByTag("Base_XP_Per_Enemy").m_Integer * 10;
                    // The ramp is raised to L itself, not L−1, and the exp total reuses this gold
                    // ramp. For example, Tier-4 gold 12, victory mult 2, base gold 10 (×10 = 100),
                    // ramp 1.1 and L 3 give 12 × 2 + 100 × 1.331 = 157.1, which truncates to 157.
                    float l_Tier5GoldRampUp = Mathf.Pow(ConstantsHolder.instance.GetByTag("Tier_4_Reward_Ramp").m_Float, l_Level40Max);
                    l_TotalGold = (int)(l_Tier4GoldReward * l_Tier5RewardMult + l_Tier5GoldReward * l_Tier5GoldRampUp);
                    l_TotalExp = (int)(l_Tier4ExpReward * l_Tier5RewardMult + l_Tier5ExpReward * l_Tier5GoldRampUp);

                    // Only experience is scaled by the global multiplier, and only after the tier
                    // total has been truncated. Gold is granted as computed.
                    l_TotalExp = Mathf.RoundToInt(l_TotalExp * GlobalExperienceMultiplier.GetGlobalExperienceMultiplier());
                    adv_InventoryManager.m_InventManager.AddItem("COINSTACK", l_TotalGold, true, false);
                    adv_InventoryManager.m_InventManager.AddItem("XP_TOKEN", l_TotalExp, true, false);
                    PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGold(l_TotalGold, true);
                    PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddExp(l_TotalExp, true);
                }
                else {
                    int l_TotalExp = 0;
                    int l_TotalGold = 0;

                    // Same level curve as the Tier-5 branch, but L is the player level capped at
                    // 40. The result is scaled only by the tier's victory multiplier.
                    int l_StandardExpReward = (int)(ConstantsHolder.instance.GetByTag("Base_XP_Per_Enemy").m_Integer * ((l_Level40Max > 1) ? Mathf.Pow(ConstantsHolder.instance.GetByTag("Base_XP_Level_Mult").m_Float, l_Level40Max - 1) : 1));
                    int l_StandardGoldReward = (int)(ConstantsHolder.instance.GetByTag("Base_Gold_Per_Enemy").m_Integer * ((l_Level40Max > 1) ? Mathf.Pow(ConstantsHolder.instance.GetByTag("Base_Gold_Level_Mult").m_Float, l_Level40Max - 1) : 1));
                    float l_TierRewardMult = ConstantsHolder.instance.GetByTag("Tier_" + l_Tier + "_VictoryMult").m_Float;
                    l_TotalGold = (int)(l_StandardGoldReward * l_TierRewardMult);
                    l_TotalExp = (int)(l_StandardExpReward * l_TierRewardMult);

                    l_TotalExp = Mathf.RoundToInt(l_TotalExp * GlobalExperienceMultiplier.GetGlobalExperienceMultiplier());
                    adv_InventoryManager.m_InventManager.AddItem("COINSTACK", l_TotalGold, true, false);
                    adv_InventoryManager.m_InventManager.AddItem("XP_TOKEN", l_TotalExp, true, false);
                    PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGold(l_TotalGold, true);
                    PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddExp(l_TotalExp, true);
                }

				// The labels show only the dungeon-earned gold and exp, not the quest and tier
				// bonuses granted above.
				int l_CurrentGold = DungeonStateManager.instance.goldGainedInDungeon;
				m_CoinsText.text = l_CurrentGold.ToString("N0");
				m_ExpText.text = DungeonStateManager.instance.expGainedInDungeon.ToString("N0");

			}
			else if (a_DisplayRewards == true && a_IsDead == true) {
				// On defeat nothing is granted. Only the level label is set, and the gold and exp
				// labels read zero.
				m_CurrentLevelLabel.text = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level.ToString();
				m_CoinsText.text = "0";
			    m_ExpText.text = "0";
			}
		}
		if (a_DisplayRewards == true) {
            // Remaining exp is the cumulative total needed for the next level minus the current
            // cumulative exp. For example, 1000 needed and 850 held gives "150 exp. until the next
            // level".
            int l_ExpRemaining = PlayerBaseCombatData.GetTotalExpToLevel(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level + 1) - PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP;
			string l_LevelChange = (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level + 1).ToString();
			m_ExpTillNextLabel.text = l_ExpRemaining.ToString("N0") + " exp. until the next level";
			m_TotalGoldText.text = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold().ToString("N0") + " G";
            
            // At or above MAX_LEVEL, the current exp is clamped to the total needed for MAX_LEVEL.
            // Only when the dungeon-start level equals 299 is the level cap popup shown. Otherwise
            // the exp label and bar text are replaced.
            if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= Constants.MAX_LEVEL && DungeonStateManager.instance.LvlStartDungeon == 299) {
                PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP = PlayerBaseCombatData.GetTotalExpToLevel(Constants.MAX_LEVEL);
                m_ExpTillNextLabel.text = "Max Level reached!";
                m_LevelCapPopup.SetActive(true);
            } else if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= Constants.MAX_LEVEL) {
				PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP = PlayerBaseCombatData.GetTotalExpToLevel(Constants.MAX_LEVEL);
                m_ExpTillNextLabel.text = "Max Level reached!";
                m_ExpText.text = "0";
                
                if (m_ExperienceBar != null) {
                    m_ExperienceBar.valueLabel.text = "Maximum Level";
                }
            }

			// The grid is repositioned after every reward row exists, then the scroll is reset and
			// nudged down 20 units.
			m_RewardsGrid.Reposition();
			m_RewardsDraggable.ResetPosition();
			m_RewardsDraggable.MoveRelative(new Vector3(0f, -20f, 0f));

			// StartCoroutine runs the animation right away up to its first yield, so its reads of
			// start level, start exp and dungeon exp happen before SubmitEndQuest is called on the
			// next lines.
			ShowExperienceBarGainCoroutine = StaticMono.GetInstance().StartCoroutine(ShowExperienceGainCoroutine(5.0F));
			if (a_DisplayRewards == true) {
				DungeonStateManager.instance.SubmitEndQuest(false);
			}
		}

		// This runs for every call, rewards or not, because the step rows were added above.
		m_QuestListUIGrid.Reposition();
        m_UIDraggablePanel.ResetPosition();
        m_UIDraggablePanel.MoveRelative(new Vector3(0f, -20f, 0f));
    }

	/// <summary>
	/// The new item is parented to the grid with unit scale and zero position so the grid's
	/// Reposition lays it out. a_IsLoot is inverted for SetItem, so loot rows hide the quest marker
	/// and all other rewards show it.
	/// </summary>
	private void InstantiateQuestRewardItem(QuestRewardItem a_Prefab, Transform a_GridTransform, adv_Item a_Item, bool a_IsLoot = false) {
		QuestRewardItem l_NewQuestItem = GameObject.Instantiate(a_Prefab) as QuestRewardItem;
		l_NewQuestItem.transform.parent = a_GridTransform;
		l_NewQuestItem.transform.localScale = Vector3.one;
		l_NewQuestItem.transform.localPosition = Vector3.zero;
		l_NewQuestItem.SetItem(a_Item, !a_IsLoot);
	}

    /// <summary>
    /// The row is named with a three-digit count prefix (7 becomes "007 "). A zero a_rewardCount
    /// sets up a checkmark row, tinted white when active and grey otherwise. Any other count sets
    /// up a WinScreenRewardsButton. Every row is recorded in m_ListItems.
    /// </summary>
    private void InstantiateQuestItem(GameObject a_prefab, int a_itemsCount, bool a_Completed, string a_name, int a_rewardCount = 0, bool a_Active = true) {
		GameObject l_NewUIQuestItem;
		l_NewUIQuestItem = NGUITools.AddChild(m_QuestListUIGrid.gameObject, a_prefab);
        l_NewUIQuestItem.transform.localPosition = new Vector3(0f, 0f, 0f);
        l_NewUIQuestItem.name = a_itemsCount.ToString("000") + " " + l_NewUIQuestItem.name;
        if (a_rewardCount == 0) {
            QuestItemCheckmark l_ItemCheck = l_NewUIQuestItem.GetComponent<QuestItemCheckmark>();
            l_ItemCheck.InitiateItem(a_Completed, a_name);
			if(a_Active == true) {
				l_ItemCheck.m_BackgroundToTint.color = Color.white;
			}
			else {
                l_ItemCheck.m_BackgroundToTint.color = Color.grey;
            }
        } else {
            WinScreenRewardsButton l_RewardButton = l_NewUIQuestItem.GetComponent<WinScreenRewardsButton>();
            l_RewardButton.InitRewardButton(a_name, a_rewardCount.ToString(), this);
        }
        m_ListItems.Add(l_NewUIQuestItem);
    }

    /// <summary>
    /// Destroys each tracked step row and empties the list. Items in the rewards grid are left as
    /// they are.
    /// </summary>
    public void ClearItems() {
        foreach (GameObject l_item in m_ListItems) {
            GameObject.Destroy(l_item);
        }
        m_ListItems.Clear();
    }

    public void ShowItemPopUp() {
    }

	/// <summary>
	/// Bar values are progress within a level: cumulative exp minus the total needed to reach that
	/// level. For example, if reaching level 5 takes 1000 in total and level 5 needs 500 more, 1300
	/// exp shows as 300 out of 500. The animation lasts a_Duration seconds.
	/// </summary>
	private IEnumerator ShowExperienceGainCoroutine(float a_Duration) {
		int levelAfter = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		int levelBefore = DungeonStateManager.instance.LvlStartDungeon;
		float experienceAfter = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP - PlayerBaseCombatData.GetTotalExpToLevel(levelAfter);
		float experienceBefore = DungeonStateManager.instance.ExpStartDungeon - PlayerBaseCombatData.GetTotalExpToLevel(levelBefore);
		float maxXPAfter = PlayerBaseCombatData.GetAdditionalExpToLevel(levelAfter);
		float maxXPBefore = PlayerBaseCombatData.GetAdditionalExpToLevel(levelBefore);

		// Used only for the bar when the player ends at the maximum level.
		float minXPAfter = PlayerBaseCombatData.GetAdditionalExpToLevel(levelBefore);
		float minXPBefore = 0;

		Vector3 localPos = m_ExperienceGainParticleSystem.transform.localPosition;

		m_IsMaxLevel = (levelAfter == Constants.MAX_LEVEL);

		// start position
		localPos.x = m_ProgressBarTransform.localScale.x;
		m_ExperienceGainParticleSystem.transform.localPosition = localPos;

		// Update starting level.
		m_CurrentLevelLabel.text = levelBefore.ToString();

		bool showingLevelAfter = true;

		float currentPitch = m_MinPitch;
		float pitchPercentage = 0;
		float pitchDifference = m_MaxPitch - m_MinPitch;

		// The looping sound and emission start only below the maximum level. Pitch is still
		// updated every frame either way.
		if (!m_IsMaxLevel) {
			// Setting up particle systems and sound.
			m_ExperienceGainAudioSource.enabled = true;
			m_ExperienceGainAudioSource.pitch = currentPitch;
			m_ExperienceGainAudioSource.loop = true;
			m_ExperienceGainAudioSource.volume = AudioHelper.SFXVolume;
			// The source is muted outright when the SFX volume is zero.
			m_ExperienceGainAudioSource.mute = AudioHelper.SFXVolume == 0f;
			m_ExperienceGainAudioSource.Play();
			m_ExperienceGainParticleSystem.enableEmission = true;
		}

		if (m_ExperienceBar != null) {
			m_ExperienceBar.rangeMin = 0.0F;
			m_ExperienceBar.rangeMax = maxXPBefore - minXPBefore;
			m_ExperienceBar.CurrValue = experienceBefore - minXPBefore;
		}

		// In case we're gaining a minimum amount of experience, such that more than just the incremental level is displayed, process levelling up.
		if (levelAfter > levelBefore) {
			Debug.Log("You have levelled up over this experience gain!");
			float experienceGainedOnBeforeLevel = maxXPBefore - experienceBefore;
			float percentageOfExperienceGainedBeforeLevelUp = experienceGainedOnBeforeLevel / DungeonStateManager.instance.expGainedInDungeon;
			float durationOfBeforeLevelUp = a_Duration * percentageOfExperienceGainedBeforeLevelUp;

			// Interpolate from one grey state (still partially filled pre-level-up) to another grey state, then resetting to being filled with blue and showing the partial progress from that.
			// TimeElapsed can be thought of as representing the progress bar displaying var value, and the before and after values are the normalised values.
			float timeElapsed = 0;
			float totalPercentComplete = 0;

			float percentCompleteBefore = 0;
			float percentCompleteAfter = 0;

			float shownExperience = experienceBefore;

			showingLevelAfter = false;

			while (timeElapsed < a_Duration) {
				totalPercentComplete = timeElapsed / a_Duration;
				if (totalPercentComplete < percentageOfExperienceGainedBeforeLevelUp) {
					percentCompleteBefore = timeElapsed / durationOfBeforeLevelUp;
					shownExperience = Mathf.Lerp(experienceBefore, maxXPBefore, percentCompleteBefore);
					if (m_ExperienceBar != null && !m_IsMaxLevel) {
						m_ExperienceBar.CurrValue = Mathf.RoundToInt(shownExperience);
					}
				} else {
					// This runs once, on the first frame past the split. It switches the bar to
					// the new level's range and starts the level-up effects.
					if (showingLevelAfter == false) {
						// Bing!
						if (m_ExperienceBar != null && !m_IsMaxLevel) {
							m_ExperienceBar.rangeMin = 0.0F;
							m_ExperienceBar.rangeMax = maxXPAfter;
							m_ExperienceBar.CurrValue = 0;
						}
						Debug.Log("Bing! Levelled up!");
						// Time is resumed here. DelayedStopLevelUpParticles pauses it again 3
						// seconds later.
						scrTimeKeeper.Instance.ResumeTime();
						m_LevelUpParticles.gameObject.SetActive(true);
						// Started on this component rather than on StaticMono, so it ends early if
						// this object is destroyed or deactivated.
						StartCoroutine(DelayedStopLevelUpParticles(3.0F));
						
						m_CurrentLevelLabel.text = levelAfter.ToString();
						m_PlayerCombatant.PlayLevelUpSound();
						showingLevelAfter = true;
						
						if (m_ExperienceBar != null && m_IsMaxLevel) {
							m_ExperienceBar.rangeMin = minXPAfter;
							m_ExperienceBar.rangeMax = minXPAfter;
							m_ExperienceBar.CurrValue = minXPAfter;
						}
					}
					// The remaining time maps onto the new level. Continuing the example, at 3.75
					// s, (3.75 − 2.5) / 2.5 = 0.5, so half of experienceAfter is shown.
					percentCompleteAfter = (timeElapsed - durationOfBeforeLevelUp) / (a_Duration - durationOfBeforeLevelUp);
					shownExperience = Mathf.Lerp(0f, experienceAfter, percentCompleteAfter);
					if (m_ExperienceBar != null && !m_IsMaxLevel) {
						m_ExperienceBar.CurrValue = Mathf.RoundToInt(shownExperience);
					}
				}
				// Set pos on the fly to ensure it resizes.
				localPos.x = m_ProgressBarTransform.localScale.x;
				m_ExperienceGainParticleSystem.transform.localPosition = localPos;

				// Calculate pitch;
				pitchPercentage = Mathf.Clamp01(timeElapsed / m_PitchSpeedGainTime);
				currentPitch = m_MinPitch + (pitchPercentage * pitchDifference);
				m_ExperienceGainAudioSource.pitch = currentPitch;

				// Advanced by scrTimeKeeper's f_realDeltaTime rather than Unity's Time.deltaTime.
				timeElapsed += scrTimeKeeper.Instance.f_realDeltaTime;

				yield return null;
			}
		} else {
			// Simplified, regular, no-level-up case.
			float timeElapsed = 0;
			float percentComplete = 0;
			while (timeElapsed < a_Duration) {
				// If this is ever null or destroyed somehow, immediately stop updating. This is just a safety case for error prevention.
				if (this == null || m_ProgressBarTransform == null) {
					yield break;
				}

				percentComplete = timeElapsed / a_Duration;
				if (m_ExperienceBar != null && !m_IsMaxLevel) {
					m_ExperienceBar.CurrValue = Mathf.RoundToInt(Mathf.Lerp(experienceBefore, experienceAfter, percentComplete));
				}

				// Set pos on the fly to ensure it resizes.
				localPos.x = m_ProgressBarTransform.localScale.x;
				m_ExperienceGainParticleSystem.transform.localPosition = localPos;

				// Calculate pitch;
				pitchPercentage = Mathf.Clamp01(timeElapsed / m_PitchSpeedGainTime);
				currentPitch = m_MinPitch + (pitchPercentage * pitchDifference);
				m_ExperienceGainAudioSource.pitch = currentPitch;

				timeElapsed += scrTimeKeeper.Instance.f_realDeltaTime;

				yield return null;
			}
		}

		// The current clip finishes instead of repeating.
		m_ExperienceGainAudioSource.loop = false;

		// Ensure to set the final gui after all rewards given. Occasionally misses the end point if the UI gets closed early by the player, so we set it explicitly once levelling and experience processing is finished.
		m_CurrentLevelLabel.text = levelAfter.ToString();
		// The loops stop once elapsed time reaches the duration, so the last fraction shown is
		// below 1. These lines set the exact final values.
		if (m_ExperienceBar != null && !m_IsMaxLevel) {
			m_ExperienceBar.rangeMin = 0.0F;
			m_ExperienceBar.rangeMax = maxXPAfter;
			m_ExperienceBar.CurrValue = Mathf.RoundToInt(experienceAfter);
		}

		// Fade particle effects out at end.
		m_ExperienceGainParticleSystem.enableEmission = false;

	}

	/// <summary>
	/// WaitForSeconds counts scaled game time. Afterwards the level-up particles are hidden and the
	/// time that was resumed at level-up is paused again.
	/// </summary>
	private IEnumerator DelayedStopLevelUpParticles(float a_Duration) {
		yield return new WaitForSeconds(a_Duration);
		m_LevelUpParticles.gameObject.SetActive(false);
		scrTimeKeeper.Instance.PauseTime();
	}
}
