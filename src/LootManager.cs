/*
 * Turns enemy deaths and opened chests into pickups placed in the world: coin stacks, XP tokens
 * and equipment. RegisterWithDatabase loads the database constants once, sets the per-enemy gold
 * and XP base values, and sets up the gold, common and T3 rare chance entries in the
 * PseudoRandomDistributionManager. PrepareItemPoolValuesForLevel then sets the per-rarity gold
 * banks and the rare, legendary and unique chances from the player's level, capped at 40.
 * ResetItemDropsForNextQuest does the same and then refills the static rarity pools through
 * OnGotPossibleLootDrops, so the database must already be open before the pools are prepared.
 * Kills go through ProcessDrops, chests through ProcessDropsChest, and GetEndDungeonDrop returns a
 * tag instead of spawning; apart from the backup pool, every picked item is removed from its pool
 * and cannot repeat until the pools are refilled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reached through MonoBehaviourSingleton. The per-level banks and chest values are instance
/// fields, but the item pools and level-up award lists are static and so outlive any one instance.
/// </summary>
public class LootManager : MonoBehaviourSingleton<LootManager>
{

    /// <summary>
    /// Value budget for common drops, set per level by PrepareItemPoolValuesForLevel and lowered by
    /// each common item that drops. For example, a bank of 500 and a dropped item worth 200 leave
    /// 300, after which an item worth 300 no longer passes the strict `&lt;` check. It is -1 when
    /// the level has no bank constant.
    /// </summary>
    private int m_LevelGoldBankCommon;

    /// <summary>
    /// Budget for rare drops; it is filled and spent the same way as the common bank.
    /// </summary>
    private int m_LevelGoldBankRare;

    /// <summary>
    /// Not read from the database. It is set to the integer mean of the unique and rare banks.
    /// </summary>
    private int m_LevelGoldBankLegendary;

    /// <summary>
    /// Budget for unique drops, read from the level's bank constant as a string and parsed.
    /// </summary>
    private int m_LevelGoldBankUnique;

    // Balance values
    public int m_ChestItemGoldBank = 300;
    /// <summary>
    /// Static. SetMagicValue sets it to 1000 and Reset sets it to 100.
    /// </summary>
    private static int m_XPBank;
    /// <summary>
    /// Five entries, of which only index 4 is read, as the chest factor in SetMagicValue.
    /// </summary>
    public float[] m_ArchetypeFactors = new float[5];
    /// <summary>
    /// Fraction of the XP bank used when deriving m_BaseValueExp.
    /// </summary>
    public float m_InitialPoolPercentage = 0.75f;

    // Item Pools
    private static List<DroppableLoot> m_CommonDropItems = new List<DroppableLoot>();
    /// <summary>
    /// The four rarity pools are static lists shared by all callers. OnGotPossibleLootDrops clears
    /// and refills them, and they shrink as items drop or are found too costly for the remaining
    /// bank.
    /// </summary>
    private static List<DroppableLoot> m_RareDropItems = new List<DroppableLoot>();
    private static List<DroppableLoot> m_LegendaryDropItems = new List<DroppableLoot>();
    private static List<DroppableLoot> m_UniqueDropItems = new List<DroppableLoot>();
    /// <summary>
    /// Holds the same common items that pass the bank filter. It is never drained, so
    /// ProcessDropsChest can draw from it repeatedly when the chosen rarity pool is empty.
    /// </summary>
    private static List<DroppableLoot> m_BackupLoot = new List<DroppableLoot>();
    /// <summary>
    /// Item tags queued for level-up rewards. Null or empty tags are never added.
    /// </summary>
    private static List<string> m_LevelUpItemDropTagList = new List<string>();
    /// <summary>
    /// Token counts queued for level-up rewards. Only positive counts are stored.
    /// </summary>
    private static List<int> m_LevelUpTokenAwardsList = new List<int>();

    // Other
    protected int m_ChestQuantity;
    /// <summary>
    /// Copied from m_ArchetypeFactors[4] by SetMagicValue.
    /// </summary>
    protected float m_ChestFactor;
    /// <summary>
    /// Chest gold, the product of m_BaseValueGold and m_ChestFactor rounded to a whole number.
    /// </summary>
    protected int m_ChestMoney;
    private float m_ArchetypeGoldMult;
    private float m_ArchetypeXPMult;
    private float m_MagicValue;
    /// <summary>
    /// Becomes true once SetMagicValue has run.
    /// </summary>
    protected bool m_MagicValSet;
    protected float m_BaseValueGold;
    protected float m_BaseValueExp;

    // Assets
    public GameObject m_DroppedItemPrefab;
    /// <summary>
    /// Sampled in steps of 0.1 by GetItemValues to choose where the gold bank is split between
    /// items.
    /// </summary>
    public AnimationCurve m_LootChanceCurve;

    //Pseudo random distribution manager
    private PseudoRandomDistributionManager m_PseudoRandomDM;
    /// <summary>
    /// Ensures that RegisterWithDatabase loads the constants only on its first call.
    /// </summary>
    private bool m_FirstDBOpen = true;


    /// <summary>
    /// Set by OnPlayerLevelUp.
    /// </summary>
    private bool m_LevelledInLastDungeon = false;
    private bool m_LoadedFromSave;

    //database data
    private static float BaseCommonDropRate;
    /// <summary>
    /// Minimum capped player level at which each chance entry is set up; the rare, legendary and
    /// unique start levels follow below.
    /// </summary>
    private static int StartDropRareLevel;
    private static int StartDropLegendaryLevel;
    private static int StartDropUniqueLevel;
    /// <summary>
    /// Each rarity's chance is its base rate plus capped level times its increment. For example, a
    /// base of 0.02 with an increment of 0.001 gives 0.06 at level 40.
    /// </summary>
    private static float BaseRareDropRate;
    private static float BaseLegendaryDropRate;
    private static float BaseUniqueDropRate;
    private static float RareDropRateIncrement;
    private static float LegendaryDropRateIncrement;
    private static float UniqueDropRateIncremement;
    /// <summary>
    /// Relative weights rather than probabilities. ProcessDropsChest sums all four and rolls a
    /// value across the total.
    /// </summary>
    private static float ChestCommonDropChance;
    private static float ChestRareDropChance;
    private static float ChestLegendaryDropChance;
    private static float ChestUniqueDropChance;
    /// <summary>
    /// Gold per kill is BaseGoldDrop × GoldDropIncreaseFactor^(level−1), truncated to an int. For
    /// example, a base of 10 with a factor of 1.1 at level 3 gives 12.1, so 12.
    /// </summary>
    private static int BaseGoldDrop;
    private static float GoldDropIncreaseFactor;
    /// <summary>
    /// XP per kill uses the same formula with the XP base and factor.
    /// </summary>
    private static int BaseExpDrop;
    private static float ExpDropIncreaseFactor;
    /// <summary>
    /// Chance that a kill drops gold, passed to the "LootManager_GoldDrop" entry.
    /// </summary>
    private static float GoldDropRate;

    /// <summary>
    /// Armour paths are indexed by equipment slot value minus one, and weapon paths by weapon
    /// class.
    /// </summary>
    public string[] m_ArmourDropPrefabPaths;

    public string[] m_WeaponDropPrefabPaths;

    /// <summary>
    /// Filled by splitting a comma-separated database string. One name is picked at random for each
    /// non-coin drop.
    /// </summary>
    public string[] m_ItemDropSounds;

    /// <summary>
    /// Chosen from at random by PlayOpenChestSound.
    /// </summary>
    public string[] m_OpenChestSounds;
    
    
    //****************************************************************************************************
    // MonoBehaviour Methods
    //****************************************************************************************************
    protected override void Awake()
    {
        // Runs the singleton base setup before any subscriptions are made.
        base.Awake();

        // Enemy deaths drive all per-kill gold, XP and equipment drops.
        EnemyManager.EnemyStartedDeath += OnEnemyKilled;
        // Loads the constants now if the database is already open, otherwise when it opens.
        ListenForDatabaseOpenedEvent(this.RegisterWithDatabase);

        PersistentPlayerData.OnAboutToSave += OnAboutToSave;
        PersistentPlayerData.OnJustLoadedSaveGame += OnSaveLoaded;
        // Every chance roll in this class, and every entry set up in RegisterWithDatabase, goes
        // through this scene object.
        this.m_PseudoRandomDM = FindObjectOfType(typeof(PseudoRandomDistributionManager)) as PseudoRandomDistributionManager;
    }

    public void ListenForDatabaseOpenedEvent(Action a_ActionToCall)
    {
        // A null action is ignored rather than subscribed.
        if(a_ActionToCall == null)
        {
            return;
        }

        if (DatabaseManagerSpiritAnimals.IsDatabaseOpen())
        {
            a_ActionToCall.Invoke();
        }
        else
        {
            // The subscription stays in place until it is removed; OnDestroy removes the
            // RegisterWithDatabase handler.
            DatabaseManagerSpiritAnimals.OnDatabaseOpened += a_ActionToCall;
        }
    }

    //****************************************************************************************************
    //****************************************************************************************************
    void OnDestroy()
    {
        // These are static events that keep a reference to this instance, so they are removed here
        // to stop calls into a destroyed object.
        EnemyManager.EnemyStartedDeath -= OnEnemyKilled;
        DatabaseManagerSpiritAnimals.OnDatabaseOpened -= this.RegisterWithDatabase;

        // Player data may not exist yet when this object is destroyed.
        if (PersistentPlayerData.m_PlayerData != null)
        {
            PersistentPlayerData.m_PlayerData.m_PlayerCombat.OnLevelUp -= OnPlayerLevelUp;
        }

        PersistentPlayerData.OnAboutToSave -= OnAboutToSave;
        PersistentPlayerData.OnJustLoadedSaveGame -= OnSaveLoaded;
    }


    //****************************************************************************************************
    // Update
    //****************************************************************************************************
    void Update()
    {
    }


    //****************************************************************************************************
    // Public Methods
    //****************************************************************************************************
    public void SetMagicValue( float a_Value )
    {
        // Derives XP values from the given value. The division runs in float, so with m_XPBank
        // 1000, a value of 4 and a pool percentage of 0.75, m_BaseValueExp is (1000 / 4) × 0.75 =
        // 187.5. A value of zero yields infinity instead of throwing.
        m_MagicValue = a_Value;

        m_XPBank = 1000;

        // calculate the chest values:
        m_ChestQuantity = 3;
        // Index 4 is the last element of the five-entry array.
        m_ChestFactor = m_ArchetypeFactors[ 4 ];

        // this calculates the portion of XP that we give away via drops (this number is further diminished by global world multipliers)
        m_BaseValueExp = (m_XPBank / m_MagicValue) * m_InitialPoolPercentage;

        // Round the chest gold value for easy of bank counting.
        m_ChestMoney = Mathf.RoundToInt( m_BaseValueGold * m_ChestFactor );

        // Marks that the chest and XP values have been derived.
        m_MagicValSet = true;
    }


    //****************************************************************************************************
    //****************************************************************************************************
    public void Reset()
    {
        // Only the XP bank and the archetype multipliers are reset; the pools and gold banks are
        // left as they are. Unity also calls a MonoBehaviour method named Reset when the component
        // is reset in the editor.
        m_XPBank = 100;
        m_ArchetypeGoldMult = 0;
        m_ArchetypeXPMult = 0;
    }


    //****************************************************************************************************
    //****************************************************************************************************
    private void OnEnemyKilled( String a_EnemyTag, AIController a_AIController )
    {
        //Dont drop loot in tutorial
        if (JALVIBEXApplication.loadedLevelName == "scTutorial" || Helper.InMultiplayerScene())
        {
            // Tutorial and multiplayer scenes produce no drops of any kind.
            return;
        }

        // The killed enemy's level, not the player's, scales the gold and XP amounts.
        int levelBase = a_AIController.GetCombatant().m_Level;

        Vector3 dropPos = a_AIController.GetUnitController().GetTransform().position;

        // Gold drops only when the pseudo-random entry set up from GoldDropRate succeeds.
        if(m_PseudoRandomDM.GetEventOutcome("LootManager_GoldDrop"))
        {
            // Level 1 or below uses a multiplier of 1, and the cast truncates toward zero.
            int goldToDrop = (int)(BaseGoldDrop * (levelBase > 1 ? Mathf.Pow(GoldDropIncreaseFactor, levelBase - 1) : 1));
            // Keeps the stack at least 1 even if the base or factor rounds down to zero.
            goldToDrop = Mathf.Max(goldToDrop, 1);

            // don't spawn multiple entities, fewer resources to deal with

            int index = UnityEngine.Random.Range(0, 4);
            // Random.Range with int bounds excludes the upper bound, so this picks one of
            // COINSTACK_1 to COINSTACK_4. A single stack carries the whole amount.
            SpawnItem("COINSTACK_" + (index + 1), dropPos, goldToDrop);   
        }

        //XP
        int currentDungeonLevel = DungeonStateManager.instance.LvlStartDungeon;

        //check if player is going to level up in the dungeon, or if player is max level (300) then we need to reduce XP drops
        int mainQuestExpReward = QuestManager.m_Instance.GetMainQuest().GetQuestExpReward();

        // Same growth formula as gold, then scaled by the global experience multiplier, rounded,
        // and raised to at least 1.
        int expToGive = (int)(BaseExpDrop * (levelBase > 1 ? Mathf.Pow(ExpDropIncreaseFactor, levelBase - 1) : 1));
        expToGive = Mathf.RoundToInt(expToGive * GlobalExperienceMultiplier.GetGlobalExperienceMultiplier());
        expToGive = Mathf.Max(expToGive, 1);

        // BASICALLY: if the player is level 299 and needs 4 experience to get to level 300 while in the dungeon and
        // experienceAchieved + tokenExperience would turn their level to 300 or less, stop dropping more XP TOKENS
        if (currentDungeonLevel < Constants.MAX_LEVEL && PlayerBaseCombatData.GetTotalExpToLevel(currentDungeonLevel + 2) - PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP > DungeonStateManager.instance.expGainedInDungeon + mainQuestExpReward + expToGive)
        {
            //choose the type of XP token here :p
            int index = UnityEngine.Random.Range(0, 4);
            // Reached only if the dungeon's starting level is below MAX_LEVEL and the XP still
            // needed to reach the total for start level + 2 exceeds the XP gained in the dungeon
            // plus the main quest reward plus this token. For example, with 1000 XP needed, 600
            // gained and a quest reward of 300, a 50 XP token spawns (950 < 1000) but a 150 XP
            // token does not (1050). The "00" format produces XP_TOKEN_01 to XP_TOKEN_04.
            SpawnItem("XP_TOKEN_" + (index + 1).ToString("00"), dropPos, expToGive);
        }
                
        //drops lotsa items - especially at low level :O
        ProcessDrops(dropPos); 

    }


    //****************************************************************************************************
    //****************************************************************************************************
    private void ProcessDrops(Vector3 a_DropPos)
    {
        // Each of the four rarities is rolled independently, so a single kill can drop up to four
        // items. In high loot mode every available rarity is attempted.
        bool bItemDropped = false;

        //decide if common item drops
        if (m_CommonDropItems.Count > 0)
        {
            // Common drops always drop in high loot mode.(if available)
            if(m_PseudoRandomDM.GetEventOutcome("LootManager_CommonDrop") || (CheatManager.instance != null && CheatManager.instance.m_HighLootMode))
            {
                // The loop picks a random index and keeps the item only if its value is strictly
                // below the remaining bank; otherwise that item is removed from the pool for good.
                // For example, with a bank of 100 and values [150, 40], picking index 0 removes
                // 150, and the next pick can only be 40, which is kept. The loop ends when an
                // affordable item is found or the pool is empty.
                int itemRef = -1;
                // hi loot mode messes with this as it is not using the loot budget so it fails on it's check here and ends being a while(true) loop, so hacked a sane fail system in
                bool itemValuePresent = false;

                do
                {
                    itemRef = UnityEngine.Random.Range(0, m_CommonDropItems.Count);
                    if (m_CommonDropItems[itemRef].m_Value < m_LevelGoldBankCommon)
                    {
                        itemValuePresent = true;
                    }
                    else
                    {
                        m_CommonDropItems.RemoveAt(itemRef);
                    }
                } while (!itemValuePresent && m_CommonDropItems.Count > 0);

                // The loop can only leave with items remaining once an affordable item has been
                // found, so itemRef is valid here.
                if (m_CommonDropItems.Count > 0)
                {
                    DroppableLoot itemToDrop = m_CommonDropItems[itemRef];
                    m_CommonDropItems.RemoveAt(itemRef);
                    // Spending from the bank makes later common drops this level more restricted.
                    m_LevelGoldBankCommon -= itemToDrop.m_Value;

                    // Weapon slots look up their prefab by weapon class. Every other slot uses its
                    // enum value minus one, so the armour path array is ordered by slot value
                    // starting at 1.
                    string prefabPath = (itemToDrop.m_Slot == EquipmentSlot.MELEE_WEAPON || itemToDrop.m_Slot == EquipmentSlot.RANGED_WEAPON) ? m_WeaponDropPrefabPaths[(int)itemToDrop.m_WeapClass] : m_ArmourDropPrefabPaths[(int)itemToDrop.m_Slot-1];
                    SpawnItem(itemToDrop.m_ItemTag, a_DropPos, prefabPath);
                    bItemDropped = true;
                }
            }
        }

        // A rare drops on its own roll, or on an extra "LootManager_T3RareDrop" roll in the
        // TreasureRoom, or on that same extra roll elsewhere when the main quest's active tier is
        // Tier4. The extra entry's chance is 0.66 × the common rate; for example, 0.3 gives 0.198.
        if (m_RareDropItems.Count > 0)
        {
            // drops rarely. Beefs up rare chances for T3 quest complete
            if (m_PseudoRandomDM.GetEventOutcome("LootManager_RareDrop")
                // chance of another guarenteed rare from the main reward box
                || (JALVIBEXApplication.loadedLevelName == "TreasureRoom" && m_PseudoRandomDM.GetEventOutcome("LootManager_T3RareDrop")) 
                // chance of 2 guarenteed rares when in the normal dungeon content and tier 3 is active
                || ((JALVIBEXApplication.loadedLevelName != "TreasureRoom" && (QuestManager.m_Instance.GetMainQuest().GetActiveTier() == QuestTier.Tier4) && m_PseudoRandomDM.GetEventOutcome("LootManager_T3RareDrop")))
                || ((CheatManager.instance != null && CheatManager.instance.m_HighLootMode)))
            {
                int itemRef = -1;
                bool itemValuePresent = false;

                do
                {
                    itemRef = UnityEngine.Random.Range(0, m_RareDropItems.Count);
                    if (m_RareDropItems[itemRef].m_Value < m_LevelGoldBankRare)
                    {
                        itemValuePresent = true;
                    }
                    else
                    {
                        m_RareDropItems.RemoveAt(itemRef);
                    }
                } while (!itemValuePresent && m_RareDropItems.Count > 0);

                if (m_RareDropItems.Count > 0)
                {
                    // Same bank spending as the common branch.
                    DroppableLoot itemToDrop = m_RareDropItems[itemRef];
                    m_RareDropItems.RemoveAt(itemRef);
                    m_LevelGoldBankRare -= itemToDrop.m_Value;
                    string prefabPath = (itemToDrop.m_Slot == EquipmentSlot.MELEE_WEAPON || itemToDrop.m_Slot == EquipmentSlot.RANGED_WEAPON) ? m_WeaponDropPrefabPaths[(int)itemToDrop.m_WeapClass] : m_ArmourDropPrefabPaths[(int)itemToDrop.m_Slot-1];
                    // Rare melee and rare ranged weapons each award their own medal identifier;
                    // rare armour awards none.
                    if(itemToDrop.m_Slot == EquipmentSlot.MELEE_WEAPON)
                    {
                        MedalFramework.instance.GetMedal("SA_GAME_30");
                    }
                    else if(itemToDrop.m_Slot == EquipmentSlot.RANGED_WEAPON)
                    {
                        MedalFramework.instance.GetMedal("SA_GAME_31");
                    }
                    SpawnItem(itemToDrop.m_ItemTag, a_DropPos, prefabPath);
                    bItemDropped = true;
                }
            }
        }

        // Same pick-and-spend pattern against the legendary bank. Legendary drops award no medal.
        if (m_LegendaryDropItems.Count > 0)
        {
            if (m_PseudoRandomDM.GetEventOutcome("LootManager_LegendaryDrop") || (CheatManager.instance != null && CheatManager.instance.m_HighLootMode))
            {
                int itemRef = -1;
                bool itemValuePresent = false;

                do
                {
                    itemRef = UnityEngine.Random.Range(0, m_LegendaryDropItems.Count);
                    if (m_LegendaryDropItems[itemRef].m_Value < m_LevelGoldBankLegendary)
                    {
                        itemValuePresent = true;
                    }
                    else
                    {
                        m_LegendaryDropItems.RemoveAt(itemRef);
                    }
                } while (!itemValuePresent && m_LegendaryDropItems.Count > 0);

                if (m_LegendaryDropItems.Count > 0)
                {
                    DroppableLoot itemToDrop = m_LegendaryDropItems[itemRef];
                    m_LegendaryDropItems.RemoveAt(itemRef);
                    m_LevelGoldBankLegendary -= itemToDrop.m_Value;

                    string prefabPath = (itemToDrop.m_Slot == EquipmentSlot.MELEE_WEAPON || itemToDrop.m_Slot == EquipmentSlot.RANGED_WEAPON) ? m_WeaponDropPrefabPaths[(int)itemToDrop.m_WeapClass] : m_ArmourDropPrefabPaths[(int)itemToDrop.m_Slot-1];
                    SpawnItem(itemToDrop.m_ItemTag, a_DropPos, prefabPath);
                    bItemDropped = true;
                }
            }
        }

        // Unique drops use the unique bank, which is the only pool filtered against items the
        // player already owns.
        if (m_UniqueDropItems.Count > 0)
        {
            if (m_PseudoRandomDM.GetEventOutcome("LootManager_UniqueDrop") || (CheatManager.instance != null && CheatManager.instance.m_HighLootMode))
            {
                int itemRef = -1;
                bool itemValuePresent = false;

                do
                {
                    itemRef = UnityEngine.Random.Range(0, m_UniqueDropItems.Count);
                    if (m_UniqueDropItems[itemRef].m_Value < m_LevelGoldBankUnique)
                    {
                        itemValuePresent = true;
                    }
                    else
                    {
                        m_UniqueDropItems.RemoveAt(itemRef);
                    }
                } while (!itemValuePresent && m_UniqueDropItems.Count > 0);

                if (m_UniqueDropItems.Count > 0)
                {
                    // Removing the item from the pool keeps the same unique from dropping twice
                    // before the pools are refilled.
                    DroppableLoot itemToDrop = m_UniqueDropItems[itemRef];
                    m_UniqueDropItems.RemoveAt(itemRef);
                    m_LevelGoldBankUnique -= itemToDrop.m_Value;

                    string prefabPath = (itemToDrop.m_Slot == EquipmentSlot.MELEE_WEAPON || itemToDrop.m_Slot == EquipmentSlot.RANGED_WEAPON) ? m_WeaponDropPrefabPaths[(int)itemToDrop.m_WeapClass] : m_ArmourDropPrefabPaths[(int)itemToDrop.m_Slot-1];
                    // Unlike rares, every unique awards a medal: one for melee, one for ranged,
                    // and one for any other slot.
                    if (itemToDrop.m_Slot == EquipmentSlot.MELEE_WEAPON)
                    {
                        MedalFramework.instance.GetMedal("SA_GAME_32");
                    }
                    else if (itemToDrop.m_Slot == EquipmentSlot.RANGED_WEAPON)
                    {
                        MedalFramework.instance.GetMedal("SA_GAME_33");
                    }
                    else
                    {
                        MedalFramework.instance.GetMedal("SA_GAME_27");
                    }
                    SpawnItem(itemToDrop.m_ItemTag, a_DropPos, prefabPath);
                    bItemDropped = true;
                }
            }
        }
    }
    
    //****************************************************************************************************
    //****************************************************************************************************
    // Drop logic for END CHEST
    private void ProcessDropsChest(Vector3 a_DropPos)
    {
        // The loop runs once, and a single roll made before it decides the rarity band. No gold
        // bank is checked or spent here.
        int itemsToDrop = 1;
        bool bItemWasDropped = false;
        float totalChestDropChance = ChestCommonDropChance + ChestRareDropChance + ChestLegendaryDropChance + ChestUniqueDropChance;
        // Picks a point across the summed weights. For example, with weights 60, 25, 10 and 5 the
        // total is 100, and a roll of 70 lands in the rare band (60 to 85).
        float chestChancesRoll = UnityEngine.Random.value * totalChestDropChance;

        for (int i = 0; i < itemsToDrop; i++)
        {
            // If the chosen band's pool is empty, nothing drops in this pass, and the backup below
            // takes over.
            if (chestChancesRoll < ChestCommonDropChance)
            {
                if (m_CommonDropItems.Count > 0)
                {
                    int itemRef = UnityEngine.Random.Range(0, m_CommonDropItems.Count);
                    DroppableLoot itemToDrop = m_CommonDropItems[itemRef];
                    m_CommonDropItems.RemoveAt(itemRef);

                    string prefabPath = (itemToDrop.m_Slot == EquipmentSlot.MELEE_WEAPON || itemToDrop.m_Slot == EquipmentSlot.RANGED_WEAPON) ? m_WeaponDropPrefabPaths[(int)itemToDrop.m_WeapClass] : m_ArmourDropPrefabPaths[(int)itemToDrop.m_Slot-1];
                    SpawnItem(itemToDrop.m_ItemTag, a_DropPos, prefabPath);
                    bItemWasDropped = true;
                }
            }
            else if ( chestChancesRoll < ( ChestCommonDropChance + ChestRareDropChance ) )
            {
                if (m_RareDropItems.Count > 0)
                {
                    int itemRef = UnityEngine.Random.Range(0, m_RareDropItems.Count);
                    DroppableLoot itemToDrop = m_RareDropItems[itemRef];
                    m_RareDropItems.RemoveAt(itemRef);
                    string prefabPath = (itemToDrop.m_Slot == EquipmentSlot.MELEE_WEAPON || itemToDrop.m_Slot == EquipmentSlot.RANGED_WEAPON) ? m_WeaponDropPrefabPaths[(int)itemToDrop.m_WeapClass] : m_ArmourDropPrefabPaths[(int)itemToDrop.m_Slot-1];
                    if (itemToDrop.m_Slot == EquipmentSlot.MELEE_WEAPON)
                    {
                        MedalFramework.instance.GetMedal("SA_GAME_30");
                    }
                    else if (itemToDrop.m_Slot == EquipmentSlot.RANGED_WEAPON)
                    {
                        MedalFramework.instance.GetMedal("SA_GAME_31");
                    }
                    SpawnItem(itemToDrop.m_ItemTag, a_DropPos, prefabPath);
                    bItemWasDropped = true;
                }
            }
            else if (chestChancesRoll < ( ChestCommonDropChance + ChestRareDropChance + ChestLegendaryDropChance ) )
            {
                if (m_LegendaryDropItems.Count > 0)
                {
                    int itemRef = UnityEngine.Random.Range(0, m_LegendaryDropItems.Count);
                    DroppableLoot itemToDrop = m_LegendaryDropItems[itemRef];
                    m_LegendaryDropItems.RemoveAt(itemRef);
                    string prefabPath = (itemToDrop.m_Slot == EquipmentSlot.MELEE_WEAPON || itemToDrop.m_Slot == EquipmentSlot.RANGED_WEAPON) ? m_WeaponDropPrefabPaths[(int)itemToDrop.m_WeapClass] : m_ArmourDropPrefabPaths[(int)itemToDrop.m_Slot-1];
                    SpawnItem(itemToDrop.m_ItemTag, a_DropPos, prefabPath);
                    bItemWasDropped = true;
                }
            }
            else if ( m_UniqueDropItems.Count > 0 )
            {
                // Any roll past the common, rare and legendary bands falls here.
                int itemRef = UnityEngine.Random.Range(0, m_UniqueDropItems.Count);
                DroppableLoot itemToDrop = m_UniqueDropItems[itemRef];
                m_UniqueDropItems.RemoveAt(itemRef);
                string prefabPath = (itemToDrop.m_Slot == EquipmentSlot.MELEE_WEAPON || itemToDrop.m_Slot == EquipmentSlot.RANGED_WEAPON) ? m_WeaponDropPrefabPaths[(int)itemToDrop.m_WeapClass] : m_ArmourDropPrefabPaths[(int)itemToDrop.m_Slot-1];
                if (itemToDrop.m_Slot == EquipmentSlot.MELEE_WEAPON)
                {
                    MedalFramework.instance.GetMedal("SA_GAME_32");
                }
                else if (itemToDrop.m_Slot == EquipmentSlot.RANGED_WEAPON)
                {
                    MedalFramework.instance.GetMedal("SA_GAME_33");
                }
                else
                {
                    MedalFramework.instance.GetMedal("SA_GAME_27");
                }
                SpawnItem(itemToDrop.m_ItemTag, a_DropPos, prefabPath);
                bItemWasDropped = true;
            }
        }
        
        // If item hasn't been dropped:
        if (!bItemWasDropped )
        {
            // Backup items are not removed, so the same common item can come from several chests.
            int itemRef = -1;
            itemRef = UnityEngine.Random.Range( 0, m_BackupLoot.Count );
            if (m_BackupLoot.Count > 0)
            {
                DroppableLoot itemToDrop = m_BackupLoot[itemRef];
                string prefabPath = (itemToDrop.m_Slot == EquipmentSlot.MELEE_WEAPON || itemToDrop.m_Slot == EquipmentSlot.RANGED_WEAPON) ? m_WeaponDropPrefabPaths[(int)itemToDrop.m_WeapClass] : m_ArmourDropPrefabPaths[(int)itemToDrop.m_Slot-1];
                SpawnItem(itemToDrop.m_ItemTag, a_DropPos, prefabPath);
            }
            else
            {
                // Logged when neither the rolled pool nor the backup could supply an item, so the
                // chest gives no equipment.
                Debug.LogError("LOOTMANAGER::: Equipment Treasure Box::: m_BackupLoot has no items?? How can that be??");
            }
        }
    }

    public string GetTier3QReward()
    {
        // Ignores the pools and banks and queries the database directly for rares at the player's
        // level, capped at 40. It returns an empty string when there are none.
        int currentLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        int cappedLevel = Mathf.Min(currentLevel, 40);

        // this nightmare statement goes a little something like this:
        // put the loot tables array into a list (makes things easier to modify)
        // for each item in the list, if it isn't rare, take it out of the list and iterate again
        // when we have a list of rares let's randomly grab one for the player

        DroppableLoot[] levelAppropriateLoot = DatabaseManagerSpiritAnimals.m_DatabaseData.GetPossibleDrops( cappedLevel, 0, 1 );
        List<DroppableLoot> droppableItems = new List<DroppableLoot>();

        // add all the possible rare items in the database to the list
        foreach ( DroppableLoot item in levelAppropriateLoot )
        {
            if( item.m_Rarity == adv_ItemStructs.Rarity.RARE )
                droppableItems.Add( item );
        }

        if ( droppableItems.Count < 1 )
            return string.Empty;

        // get a random rare item
        int lootRoll = UnityEngine.Random.Range( 0, droppableItems.Count );
        // Weapon rewards award the same rare weapon medals as rare drops.
        if(droppableItems[lootRoll].m_Slot == EquipmentSlot.MELEE_WEAPON)
        {
            MedalFramework.instance.GetMedal("SA_GAME_30");
        }
        else if(droppableItems[lootRoll].m_Slot == EquipmentSlot.RANGED_WEAPON)
        {
            MedalFramework.instance.GetMedal("SA_GAME_31");
        }
        return droppableItems[lootRoll].m_ItemTag;
    }

    /// <summary>
    /// Returns a copy, so callers cannot change the queued list.
    /// </summary>
    public List<string> GetLevelUpItemDropTagsList() => new List<string>(m_LevelUpItemDropTagList); 
    public void ClearLevelUpItemDropTagsList() => m_LevelUpItemDropTagList.Clear();
    /// <summary>
    /// Null or empty tags from GetLevelUpItemDropTag are dropped by the string overload.
    /// </summary>
    public void AddLevelUpItemDropTagToList( int a_PlayerLevel )
    {
        string asset = GetLevelUpItemDropTag( a_PlayerLevel );
        AddLevelUpItemDropTagToList( asset );
    }

    public void AddLevelUpItemDropTagToList(string a_ItemTag)
    {
        if (String.IsNullOrEmpty(a_ItemTag))
            return;
                
        m_LevelUpItemDropTagList.Add(a_ItemTag);
    }

    /// <summary>
    /// Returns null for guest accounts, for levels up to 40 and when the inventory is full. It
    /// returns an empty string when the database has no legendary or unique item for the query.
    /// </summary>
    private string GetLevelUpItemDropTag( int a_PlayerLevel = -1 )
    {
        if ( CorePersistent.Instance.IsGuestAccount )
            return null;

        // no asset for level 1-40
        if ( a_PlayerLevel < 41 )
            return null;

        if ( adv_InventoryManager.m_InventManager.IsFull() )
            return null;

        // This line is reached only at level 41 or above, so the cap makes the query level 40 in
        // every case.
        int cappedLevel = Mathf.Min( a_PlayerLevel, 40 );

        DroppableLoot[] levelAppropriateLoot = DatabaseManagerSpiritAnimals.m_DatabaseData.GetPossibleDrops( cappedLevel, 0, 1 );
        List<DroppableLoot> droppableItems = new List<DroppableLoot>();

        // add all the possible legendary and unique items in the database to the list
        foreach ( DroppableLoot item in levelAppropriateLoot )
        {
            // Legendary and unique items are pooled together, and each has an equal chance of
            // being picked.
            if ( item.m_Rarity == adv_ItemStructs.Rarity.LEGENDARY )
            {
                droppableItems.Add( item );
            }
            else if( item.m_Rarity == adv_ItemStructs.Rarity.UNIQUE )
            {
                droppableItems.Add(item);
            }
        }

        if ( droppableItems == null || droppableItems.Count < 1 )
            return string.Empty;

        // get a random item
        int lootRoll = UnityEngine.Random.Range( 0, droppableItems.Count );
        DroppableLoot rolledItem = droppableItems[lootRoll];
        // A null entry in the database results is returned as an empty tag rather than read.
        if ( rolledItem == null )
                return string.Empty;
            
        if(rolledItem.m_Slot == EquipmentSlot.MELEE_WEAPON)
        {
            MedalFramework.instance.GetMedal("SA_GAME_30");
        }
        else if(rolledItem.m_Slot == EquipmentSlot.RANGED_WEAPON)
        {
            MedalFramework.instance.GetMedal("SA_GAME_31");
        }
        return rolledItem.m_ItemTag;
    }

    public List<int> GetLevelUpTokenAwardsList() => new List<int>(m_LevelUpTokenAwardsList);
    /// <summary>
    /// Zero and negative awards are ignored.
    /// </summary>
    public void AddLevelUpTokenAwardToList(int a_TokensToAward)
    {
        if(a_TokensToAward > 0)
        {
            m_LevelUpTokenAwardsList.Add(a_TokensToAward);
        }
    }
    public void ClearLevelUpTokenAwardsList() => m_LevelUpTokenAwardsList.Clear();

    /// <summary>
    /// Clears both queued level-up reward lists together.
    /// </summary>
    public void ClearAllLevelUpAwardLists()
    {
        ClearLevelUpItemDropTagsList();
        ClearLevelUpTokenAwardsList();
    }

    public string GetEndDungeonDrop()
    {
        // Tries unique, then legendary, then rare, then common, and returns the first tag that
        // succeeds. Nothing is spawned here; the caller uses the tag. An empty string means every
        // tier failed.
        if (m_UniqueDropItems.Count > 0)
        {

            // Because || short-circuits, the entry is rolled again only after a failure. That
            // gives up to three attempts for unique, legendary and rare, and two for common.
            if (m_PseudoRandomDM.GetEventOutcome("LootManager_UniqueDrop") || m_PseudoRandomDM.GetEventOutcome("LootManager_UniqueDrop") || m_PseudoRandomDM.GetEventOutcome("LootManager_UniqueDrop") )
            {
                int itemRef = -1;
                bool itemValuePresent = false;

                do
                {
                    itemRef = UnityEngine.Random.Range(0, m_UniqueDropItems.Count);
                    if (m_UniqueDropItems[itemRef].m_Value < m_LevelGoldBankUnique)
                    {
                        itemValuePresent = true;
                    }
                    else
                    {
                        m_UniqueDropItems.RemoveAt(itemRef);
                    }
                } while (!itemValuePresent && m_UniqueDropItems.Count > 0);

                if (m_UniqueDropItems.Count > 0)
                {
                    DroppableLoot itemToDrop = m_UniqueDropItems[itemRef];
                    m_UniqueDropItems.RemoveAt(itemRef);
                    // Spends the unique bank just as a kill drop would.
                    m_LevelGoldBankUnique -= itemToDrop.m_Value;
                    if (itemToDrop.m_Slot == EquipmentSlot.MELEE_WEAPON)
                    {
                        MedalFramework.instance.GetMedal("SA_GAME_32");
                    }
                    else if (itemToDrop.m_Slot == EquipmentSlot.RANGED_WEAPON)
                    {
                        MedalFramework.instance.GetMedal("SA_GAME_33");
                    }
                    else
                    {
                        MedalFramework.instance.GetMedal("SA_GAME_27");
                    }
                    return itemToDrop.m_ItemTag;
                }
            }
        }

        //drop a legend
        if (m_LegendaryDropItems.Count > 0)
        {
            if (m_PseudoRandomDM.GetEventOutcome("LootManager_LegendaryDrop") || m_PseudoRandomDM.GetEventOutcome("LootManager_LegendaryDrop") || m_PseudoRandomDM.GetEventOutcome("LootManager_LegendaryDrop")  )
            {
                int itemRef = -1;
                bool itemValuePresent = false;

                do
                {
                    itemRef = UnityEngine.Random.Range(0, m_LegendaryDropItems.Count);
                    if (m_LegendaryDropItems[itemRef].m_Value < m_LevelGoldBankLegendary)
                    {
                        itemValuePresent = true;
                    }
                    else
                    {
                        m_LegendaryDropItems.RemoveAt(itemRef);
                    }
                } while (!itemValuePresent && m_LegendaryDropItems.Count > 0);

                if (m_LegendaryDropItems.Count > 0)
                {
                    DroppableLoot itemToDrop = m_LegendaryDropItems[itemRef];
                    m_LegendaryDropItems.RemoveAt(itemRef);
                    m_LevelGoldBankLegendary -= itemToDrop.m_Value;


                    // Legendary end-of-dungeon drops award no medal.
                    return itemToDrop.m_ItemTag;
                }
            }
        }

        //a rare
        if (m_RareDropItems.Count > 0)
        {
            if (m_PseudoRandomDM.GetEventOutcome("LootManager_RareDrop") || m_PseudoRandomDM.GetEventOutcome("LootManager_RareDrop") || m_PseudoRandomDM.GetEventOutcome("LootManager_RareDrop") )
            {
                int itemRef = -1;
                bool itemValuePresent = false;

                do
                {
                    itemRef = UnityEngine.Random.Range(0, m_RareDropItems.Count);
                    if (m_RareDropItems[itemRef].m_Value < m_LevelGoldBankRare)
                    {
                        itemValuePresent = true;
                    }
                    else
                    {
                        m_RareDropItems.RemoveAt(itemRef);
                    }
                } while (!itemValuePresent && m_RareDropItems.Count > 0);

                if (m_RareDropItems.Count > 0)
                {
                    DroppableLoot itemToDrop = m_RareDropItems[itemRef];
                    m_RareDropItems.RemoveAt(itemRef);
                    m_LevelGoldBankRare -= itemToDrop.m_Value;
                    if (itemToDrop.m_Slot == EquipmentSlot.MELEE_WEAPON)
                    {
                        MedalFramework.instance.GetMedal("SA_GAME_30");
                    }
                    else if (itemToDrop.m_Slot == EquipmentSlot.RANGED_WEAPON)
                    {
                        MedalFramework.instance.GetMedal("SA_GAME_31");
                    }
                    // Rare weapons award the same medals as rare kill drops.
                    return itemToDrop.m_ItemTag;

                }
            }
        }

        //not getting anything better? have a common drop then
        if (m_CommonDropItems.Count > 0)
        {
            if (m_PseudoRandomDM.GetEventOutcome("LootManager_CommonDrop") || m_PseudoRandomDM.GetEventOutcome("LootManager_CommonDrop") )
            {
                int itemRef = -1;
                bool itemValuePresent = false;

                do
                {
                    itemRef = UnityEngine.Random.Range(0, m_CommonDropItems.Count);
                    if (m_CommonDropItems[itemRef].m_Value < m_LevelGoldBankCommon)
                    {
                        itemValuePresent = true;
                    }
                    else
                    {
                        m_CommonDropItems.RemoveAt(itemRef);
                    }
                } while (!itemValuePresent && m_CommonDropItems.Count > 0);

                if (m_CommonDropItems.Count > 0)
                {
                    DroppableLoot itemToDrop = m_CommonDropItems[itemRef];
                    m_CommonDropItems.RemoveAt(itemRef);
                    m_LevelGoldBankCommon -= itemToDrop.m_Value;

                    // Common drops award no medal.
                    return itemToDrop.m_ItemTag;
                }
            }
        
        }

        // Returned when every rarity is empty or failed all of its attempts.
        return string.Empty;
    }

    //****************************************************************************************************
    //****************************************************************************************************
    public void OnChestOpened( Vector3 a_ChestPosition, ChestType a_ChestType )
    {
        // A MegaChest grants gold, XP and equipment; each other chest type grants one of them.
        bool addGold = a_ChestType == ChestType.GoldOnly || a_ChestType == ChestType.MegaChest;
        bool addXP = a_ChestType == ChestType.XpOnly || a_ChestType == ChestType.MegaChest;
        bool addEquipment = a_ChestType == ChestType.EquipmentOnly || a_ChestType == ChestType.MegaChest;

        int currentLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        // Chest rewards scale with the player's level capped at 40, not with an enemy's level.
        int cappedLevel = Mathf.Min(currentLevel, 40);

        if(addGold)
        {
            // this is the exact number we're giving the player to spend, they won't see (most likely) any random amount' of gold!!
            int exactAmount = (int)(BaseGoldDrop * (cappedLevel > 1 ? Mathf.Pow(GoldDropIncreaseFactor, cappedLevel - 1) : 1));
            // A chest is worth three kills' gold at the capped level.
            exactAmount *= 3;

            // Two to four stacks. Rounding can change the total: 42 gold in 4 stacks is 10.5 each,
            // and Mathf.RoundToInt rounds halves to even, giving 10, so 40 in total.
            int moneyStacks = UnityEngine.Random.Range(2, 5);
            int goldToDrop = Mathf.RoundToInt((float)exactAmount / moneyStacks);
            goldToDrop = Mathf.Max(goldToDrop, 1); // stacks of 0 gold cause problems in Active_Inventory.cs

            for (int g = 0; g < moneyStacks; g++)
            {
                int index = UnityEngine.Random.Range(0, 4);
                SpawnItem("COINSTACK_" + (index + 1), a_ChestPosition, goldToDrop);
            }
        }

        if(addXP)
        {
            // Compares the capped level, not the actual level, against MAX_LEVEL.
            if(cappedLevel < Constants.MAX_LEVEL)
            {
                int expToGive = (int)(BaseExpDrop * (cappedLevel > 1 ? Mathf.Pow(ExpDropIncreaseFactor, cappedLevel - 1) : 1));
                expToGive = expToGive * 3;
                expToGive = Mathf.RoundToInt(expToGive * GlobalExperienceMultiplier.GetGlobalExperienceMultiplier());

                expToGive = Mathf.Max(expToGive, 1);

                // Two or three tokens. For example, 100 XP in 3 tokens gives 33 each, so 99 in
                // total.
                int tokens = UnityEngine.Random.Range(2, 4);
                int tokenAmount = Mathf.RoundToInt((float)expToGive / tokens);
                // Keeps each token at least 1 when a small total is split.
                if (tokenAmount == 0)
                {
                    tokenAmount = 1;
                }

                for (int g = 0; g < tokens; g++)
                {
                    //choose the type of XP token here :p
                    int index = UnityEngine.Random.Range(0, 4);
                    SpawnItem("XP_TOKEN_" + (index + 1).ToString("00"), a_ChestPosition, tokenAmount);
                }
            }
        }

        // Equipment comes from the weighted chest roll, with the backup pool as a fallback.
        if(addEquipment)
        {
            //drops lotsa items - especially at low level :O
            ProcessDropsChest(a_ChestPosition); 
        }
    }

    /// <summary>
    /// Overload for equipment, which spawns a count of 1 with an optional prefab path override.
    /// </summary>
    private void SpawnItem(string a_ItemTag, Vector3 a_StartPosition, string a_OverwriteAsset = "")
    {
        SpawnItem(a_ItemTag, a_StartPosition, 1, a_OverwriteAsset);
    }

    /// <summary>
    /// Overload for coin stacks and XP tokens, where the count carries the gold or XP amount.
    /// </summary>
    private void SpawnItem(string a_ItemTag, Vector3 a_StartPosition, int a_Count, string a_OverwriteAsset = "")
    {
        ReallySpawnItem(a_ItemTag, a_StartPosition, a_Count, a_OverwriteAsset);
    }

    public void ReallySpawnItem(string a_ItemTag, Vector3 a_StartPosition, int a_Count, string a_OverwriteAsset = "")
    {
        // The prefab must carry a DroppedItem component. Position is set before Spawn receives the
        // tag, count and asset override.
        DroppedItem droppedItem = (Instantiate(m_DroppedItemPrefab) as GameObject).GetComponent<DroppedItem>();
        droppedItem.transform.position = a_StartPosition;
        droppedItem.Spawn(a_ItemTag, a_Count, a_OverwriteAsset);
        // Coin stacks play no drop sound. Other drops play one name picked at random, when any
        // names are loaded.
        if (m_ItemDropSounds != null && m_ItemDropSounds.Length > 0 && !a_ItemTag.Contains("COINSTACK"))
        {
            SoundManager.Instance.PlaySound(this.m_ItemDropSounds[UnityEngine.Random.Range(0, this.m_ItemDropSounds.Length)], a_StartPosition, 0.0f, false);
        }
    }

    private void RegisterWithDatabase()
    {
        // Runs once. If any constant lookup throws, the catch ends the loading at that point:
        // later fields keep their previous values, and the flag is still cleared, so loading is
        // not retried.
        if (m_FirstDBOpen)
        {
            try {
                SpiritAnimalsDatabaseData dbData = DatabaseManagerSpiritAnimals.m_DatabaseData;

                BaseCommonDropRate = dbData.GetDatabaseConstant("Common_Drop_Rate").GetFloatValue();

                //for the rarer stuff - base and increment.
                BaseRareDropRate = dbData.GetDatabaseConstant("Base_Rare_Drop_Rate").GetFloatValue();
                BaseLegendaryDropRate = dbData.GetDatabaseConstant("Base_Legendary_Drop_Rate").GetFloatValue();
                BaseUniqueDropRate = dbData.GetDatabaseConstant("Base_Unique_Drop_Rate").GetFloatValue();

                RareDropRateIncrement = dbData.GetDatabaseConstant("Rare_Increment_Amount").GetFloatValue();
                LegendaryDropRateIncrement = dbData.GetDatabaseConstant("Legendary_Increment_Amount").GetFloatValue();
                UniqueDropRateIncremement = dbData.GetDatabaseConstant("Unique_Increment_Amount").GetFloatValue();

                StartDropRareLevel = dbData.GetDatabaseConstant("Rare_Start_Drop_Level").GetIntValue();
                StartDropLegendaryLevel = dbData.GetDatabaseConstant("Legendary_Start_Drop_Level").GetIntValue();
                StartDropUniqueLevel = dbData.GetDatabaseConstant("Unique_Start_Drop_Level").GetIntValue();
                
                //Chest drop chances
                ChestCommonDropChance = dbData.GetDatabaseConstant("ChestCommonDrop").GetFloatValue();
                ChestRareDropChance = dbData.GetDatabaseConstant("ChestRareDrop").GetFloatValue();
                ChestLegendaryDropChance = dbData.GetDatabaseConstant("ChestLegendaryDrop").GetFloatValue();
                ChestUniqueDropChance = dbData.GetDatabaseConstant("ChestUniqueDrop").GetFloatValue();
            

                //Enemy drop rates
                BaseGoldDrop = dbData.GetDatabaseConstant("Base_Gold_Per_Enemy").GetIntValue();
                GoldDropIncreaseFactor = dbData.GetDatabaseConstant("Base_Gold_Level_Mult").GetFloatValue();
                BaseExpDrop = dbData.GetDatabaseConstant("Base_XP_Per_Enemy").GetIntValue();
                ExpDropIncreaseFactor = dbData.GetDatabaseConstant("Base_XP_Level_Mult").GetFloatValue();
                GoldDropRate = dbData.GetDatabaseConstant("Gold_Drop_Rate").GetFloatValue();
                
                // Only the gold, common and T3 rare entries are set up here. The rare, legendary
                // and unique entries depend on level and are set in PrepareItemPoolValuesForLevel.
                m_PseudoRandomDM.SetupEntry("LootManager_GoldDrop", GoldDropRate);
                m_PseudoRandomDM.SetupEntry("LootManager_CommonDrop", BaseCommonDropRate);
                m_PseudoRandomDM.SetupEntry("LootManager_T3RareDrop", BaseCommonDropRate * 0.66f);
            
                // Both sound lists are comma-separated strings in the database.
                m_ItemDropSounds = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_LOOT_ITEM_DROP").GetStringValue().Split(',');
                m_OpenChestSounds = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_OPEN_CHEST").GetStringValue().Split(',');
            
            }catch(Exception) {
            }
            m_FirstDBOpen = false;
        }

    }

    private void OnPlayerLevelUp()
    {
        // Records that the player gained a level.
        m_LevelledInLastDungeon = true;
    }

    private void PrepareItemPoolValuesForLevel()
    {
                    
        // Levels above 40 use the level 40 constants.
        int _PlayerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        int _PlayerLevelCappedByMaxLootDropLevelInDatabase = Mathf.Min(_PlayerLevel, 40);

        // A rarity's entry is set up only once the capped level reaches its start level. For
        // example, a rare base of 0.05 with an increment of 0.002 gives 0.09 at level 20.
        if (_PlayerLevelCappedByMaxLootDropLevelInDatabase >= StartDropRareLevel)
        {
            m_PseudoRandomDM.SetupEntry("LootManager_RareDrop", BaseRareDropRate + (_PlayerLevelCappedByMaxLootDropLevelInDatabase * RareDropRateIncrement));
        }

        if (_PlayerLevelCappedByMaxLootDropLevelInDatabase >= StartDropLegendaryLevel)
        {
            m_PseudoRandomDM.SetupEntry("LootManager_LegendaryDrop", BaseLegendaryDropRate + (_PlayerLevelCappedByMaxLootDropLevelInDatabase * LegendaryDropRateIncrement));
        }

        if (_PlayerLevelCappedByMaxLootDropLevelInDatabase >= StartDropUniqueLevel)
        {
            m_PseudoRandomDM.SetupEntry("LootManager_UniqueDrop", BaseUniqueDropRate + (_PlayerLevelCappedByMaxLootDropLevelInDatabase * UniqueDropRateIncremement));
        }

        var dbData = DatabaseManagerSpiritAnimals.m_DatabaseData;

        // One "L<level>_Gold_Banks" constant supplies the unique, rare and common banks through
        // its string, float and int accessors; int.Parse throws if the string is not an integer.
        // The legendary bank is the integer mean of unique and rare: 900 and 300 give 600.
        if (dbData.GetDatabaseConstant("L" + _PlayerLevelCappedByMaxLootDropLevelInDatabase + "_Gold_Banks") != null)
        {
            this.m_LevelGoldBankUnique = int.Parse(dbData.GetDatabaseConstant("L" + _PlayerLevelCappedByMaxLootDropLevelInDatabase + "_Gold_Banks").GetStringValue());
            this.m_LevelGoldBankRare = (int)dbData.GetDatabaseConstant("L" + _PlayerLevelCappedByMaxLootDropLevelInDatabase + "_Gold_Banks").GetFloatValue();
            this.m_LevelGoldBankCommon = dbData.GetDatabaseConstant("L" + _PlayerLevelCappedByMaxLootDropLevelInDatabase + "_Gold_Banks").GetIntValue();

            this.m_LevelGoldBankLegendary = (m_LevelGoldBankUnique + m_LevelGoldBankRare) / 2;
        }
        else
        {
            // With every bank at -1, no item has a value low enough to pass either the pool filter
            // or the drop checks.
            this.m_LevelGoldBankUnique = -1;
            this.m_LevelGoldBankRare = -1;
            this.m_LevelGoldBankLegendary = -1;
            this.m_LevelGoldBankCommon = -1;
        }
    }

    public IEnumerator ResetItemDropsForNextQuest()
    {
        // The banks must be set first, because their maximum is passed to the database query as a
        // limit.
        this.PrepareItemPoolValuesForLevel();

        int _PlayerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        int _PlayerLevelCappedByMaxLootDropLevelInDatabase = Mathf.Min(_PlayerLevel, 40);

        // As a coroutine this does nothing unless the caller starts it or yields it. It waits
        // until the query finishes and OnGotPossibleLootDrops has refilled the pools.
        yield return StartCoroutine(DatabaseManagerSpiritAnimals.m_DatabaseData.GetPossibleDropsRoutine(_PlayerLevelCappedByMaxLootDropLevelInDatabase, 0, 1, Mathf.Max( m_LevelGoldBankCommon, m_LevelGoldBankRare, m_LevelGoldBankLegendary, m_LevelGoldBankUnique), OnGotPossibleLootDrops));
    }

    public void ResetItemDropsForTreasureRoom()
    {
        // Refreshes only the banks and chance entries; the current pools stay as they are.
        this.PrepareItemPoolValuesForLevel();
    }

    private void OnGotPossibleLootDrops(DroppableLoot[] a_Loot)
    {
        Debug.Log("GetItemDropsForDungeon  -raw data of length [" + a_Loot.Length + "] for level  [" + PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level + "]. with cost of [" + m_LevelGoldBankCommon + ", " + m_LevelGoldBankRare + ", " + m_LevelGoldBankUnique + "]");

        // All global lists are now cleared on LOW LOOT vs HIGH LOOT mode.
        m_CommonDropItems.Clear();
        // Clearing first means the pools hold only the results of this query.
        m_RareDropItems.Clear();
        m_LegendaryDropItems.Clear();
        m_UniqueDropItems.Clear();
        m_BackupLoot.Clear();

        // Pool entry uses <= against the bank, while drops use a strict <. An item valued exactly
        // at its bank therefore enters the pool but is removed on its first pick.
        foreach (DroppableLoot loot in a_Loot)
        {
            if (loot.m_Rarity == adv_ItemStructs.Rarity.COMMON)
            {
                if (loot.m_Value <= m_LevelGoldBankCommon)
                {
                    m_CommonDropItems.Add(loot);
                    // Each common item that passes the filter also goes into the backup pool for
                    // chests.
                    m_BackupLoot.Add(loot);
                }
            }
            else if (loot.m_Rarity == adv_ItemStructs.Rarity.RARE)
            {
                if (loot.m_Value <= m_LevelGoldBankRare)
                {
                    m_RareDropItems.Add(loot);
                }
            }
            else if (loot.m_Rarity == adv_ItemStructs.Rarity.LEGENDARY)
            {
                if (loot.m_Value <= m_LevelGoldBankLegendary)
                {
                    m_LegendaryDropItems.Add(loot);
                }
            }
            else if (loot.m_Rarity == adv_ItemStructs.Rarity.UNIQUE)
            {
                // increased filtering for unique item so players will not get already owned unique from the drop.
                if (!adv_InventoryManager.m_InventManager.HasItem(loot.m_ItemTag) && loot.m_Value <= m_LevelGoldBankUnique)
                {
                    // Uniques already in the player's inventory are left out.
                    m_UniqueDropItems.Add(loot);
                }
            }
        }
    }


    //****************************************************************************************************
    //****************************************************************************************************

    private void GetDataFromDatabase(string a_EnemyTag)
    {
    }

    //****************************************************************************************************
    //****************************************************************************************************
    public void PopulateEnemyList(string[] a_EnemyTags)
    {
        for (int i = 0; i < a_EnemyTags.Length; i++)
        {
            GetDataFromDatabase(a_EnemyTags[i]);
        }
        
        // Tells DatabaseManagerSpiritAnimals that this object has finished using the database once
        // every tag has been processed.
        DatabaseManagerSpiritAnimals.NotifyDatabaseUseComplete(this);
    }

    //****************************************************************************************************
    //****************************************************************************************************
    public float GetIntervalFromBasicCurve(float a_IntervalWidth, AnimationCurve a_Curve, float a_KeyValue)
    {
        // Splits [0,1] into round(1 / width) intervals, so a width of 0.1 gives 10. Each
        // interval's weight is the curve's value at its right edge.
        int numIntervals = Mathf.RoundToInt(1 / a_IntervalWidth);
        float[] values = new float[numIntervals];
        float totalValue = 0;
        for (int i = 0; i < numIntervals; i++)
        {
            values[i] = a_Curve.Evaluate(a_IntervalWidth * (i + 1));
            totalValue += values[i];
        }

        // Scales the key, expected in 0 to 1, across the total weight, then subtracts weights
        // until the remainder fits inside one interval. For example, with weights 1 and 3 (total
        // 4) and a key of 0.5, the target is 2; it exceeds 1, the remainder of 1 fits in 3, so
        // interval 2 is chosen.
        float curveValue = totalValue * a_KeyValue;
        int chosenInterval = -1;
        for (int i = 0; i < numIntervals; i++)
        {
            if (curveValue <= values[i])
            {
                chosenInterval = i + 1;
                break;
            }
            curveValue -= values[i];
        }

        //Every possible chosen interval failed... Force last interval
        if (chosenInterval == -1)
        {
            // Covers a target that float error or negative curve values leave past every interval.
            chosenInterval = numIntervals;
        }

        // Returns the chosen interval's right edge, a multiple of the width.
        return chosenInterval * a_IntervalWidth;
    }

    //****************************************************************************************************
    //****************************************************************************************************
    public int[] GetItemValues( int a_NumItems, int a_GoldBank)
    {
        // Get random points in interval [0,1], corresponding to the associated x values in the loot chance curve
        List<float> randomPoints = new List<float>();
        // Draws a_NumItems − 1 distinct split points. A duplicate decrements i, so the draw is
        // repeated; with a width of 0.1 the only possible points are 0.1 to 1.0.
        for (int i = 0; i < a_NumItems - 1; i++)
        {
            float newPoint = GetIntervalFromBasicCurve(0.1f, m_LootChanceCurve, UnityEngine.Random.Range(0.0f, 1.0f));

            // Dont generate the same item value twice
            if(!randomPoints.Contains(newPoint))
            {
                randomPoints.Add(newPoint);
            }
            else
            {
                i--;
            }
        }

        // Add bounds and sort ascending
        randomPoints.Add(0f);
        // Adding 0 and 1 as outer bounds gives a_NumItems intervals after sorting. If 1.0 was
        // drawn, 1 appears twice and one item gets a value of 0.
        randomPoints.Add(1);
        randomPoints.Sort();

        int[] values = new int[a_NumItems];


        for (int i = 0; i < a_NumItems; i++)
        {
            // Each item's value is its interval's share of the bank. For example, points 0, 0.3,
            // 0.7 and 1 with a bank of 1000 give 300, 400 and 300; rounding can make the sum
            // differ slightly from the bank.
            values[i] = Mathf.RoundToInt((randomPoints[i + 1] - randomPoints[i]) * a_GoldBank);
            Debug.Log("Item Value " + i + " = " + values[i]);
        }

        return values;
    }

    private void OnAboutToSave(PlayerData a_Data)  {}
    private void OnSaveLoaded(Dictionary<string, string> a_Data) {}

    public void PlayOpenChestSound(Vector3 soundOrigin)
    {
        // Does nothing when no chest sounds were loaded.
        if (m_OpenChestSounds != null && m_OpenChestSounds.Length > 0)
        {
            SoundManager.Instance.PlaySound(this.m_OpenChestSounds[UnityEngine.Random.Range(0, this.m_OpenChestSounds.Length)], soundOrigin, 0.0f, false);
        }
    }
    

}
