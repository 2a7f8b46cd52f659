using System;
using UnityEngine;


/// <summary>
/// All strings and constant information used for database information in the game.
/// </summary>
public class DatabaseConstants
{
    public const string DATABASE_DEBUG_GROUP = "DATABASE";
    public const string JSON_FILE_EXTENSION = ".json";
    public const string TXT_FILE_EXTENSION = ".txt";
    public const string ASSET_BUNDLE_FILE_EXTENSION = "";

    public const string ROOM_ASSET_BUNDLE_PREFIX = "ROOM_";
    public const string TILE_ASSET_BUNDLE_PREFIX = "TILE_";
    public const string TILE_SET_ASSET_BUNDLE_PREFIX = "TILESET_";

    public const string SHARED_RESOURCES_ASSET_BUNDLE_SUFFIX = "_SHARED_RESOURCES";

    public static string MASTER_TILESET_ASSET_BUNDLE_NAME { get { return "MASTER_TILESET_" + SHARED_RESOURCES_ASSET_BUNDLE_SUFFIX; } }

    /// <summary>
    /// If true, the game will use the embedded database in the Resources folder, ignoring
    /// any downloaded databases.
    /// 
    /// NOTE: This will also ignore any existing AssetBundles, and instead will refer to
    /// asset names directly to load assets from the Resources folder.
    /// </summary>
    public const bool USE_EMBEDDED_DATABASE_ONLY = true;

    public const string PLAYER_DAGGER_SWING = "PLAYER_DAGGER_SWING";
    public const string PLAYER_DAGGER_HIT = "PLAYER_DAGGER_HIT";
    public const string PLAYER_AXE_SWING = "PLAYER_AXE_SWING";
    public const string PLAYER_AXE_HIT = "PLAYER_AXE_HIT";
    public const string PLAYER_MACE_SWING = "PLAYER_MACE_SWING";
    public const string PLAYER_MACE_HIT = "PLAYER_MACE_HIT";
    public const string PLAYER_SPEAR_SWING = "PLAYER_SPEAR_SWING";
    public const string PLAYER_SPEAR_HIT = "PLAYER_SPEAR_HIT";
    public const string PLAYER_STAFF_SWING = "PLAYER_STAFF_SWING";
    public const string PLAYER_STAFF_HIT = "PLAYER_STAFF_HIT";
    public const string PLAYER_SWORD_SWING = "PLAYER_SWORD_SWING";
    public const string PLAYER_SWORD_HIT = "PLAYER_SWORD_HIT";
    public const string PLAYER_BOW_FIRE = "PLAYER_BOW_FIRE";
    public const string PLAYER_BOW_HIT = "PLAYER_BOW_HIT";
    public const string PLAYER_XBOW_FIRE = "PLAYER_XBOW_FIRE";
    public const string PLAYER_XBOW_HIT = "PLAYER_XBOW_HIT";

    public const string PLAYER_SKILL_BURST = "PLAYER_SKILL_BURST";
    public const string PLAYER_SKILL_CHARGE = "PLAYER_SKILL_CHARGE";
    public const string PLAYER_SKILL_THORNS = "PLAYER_SKILL_THORNS";
    public const string PLAYER_SKILL_HEAL = "PLAYER_SKILL_HEAL";
    public const string PLAYER_SKILL_SAP = "PLAYER_SKILL_SAP";
    public const string PLAYER_SKILL_DECOY = "PLAYER_SKILL_DECOY";
    public const string PLAYER_SKILL_FFRENZY = "PLAYER_SKILL_FFRENZY";
    public const string PLAYER_SKILL_FTAIL = "PLAYER_SKILL_FTAIL";
    public const string PLAYER_SKILL_PAVALANCHE = "PLAYER_SKILL_PAVALANCHE";
    public const string PLAYER_SKILL_PICEBERG = "PLAYER_SKILL_ICEBERG";
    public const string PLAYER_SKILL_TAMBUSH = "PLAYER_SKILL_TAMBUSH";
    public const string PLAYER_SKILL_TCLAW = "PLAYER_SKILL_TCLAW";
    public const string PLAYER_SKILL_KDEMBER = "PLAYER_SKILL_KDEMBER";
    public const string PLAYER_SKILL_KDPOISON = "PLAYER_SKILL_KDPOISON";
    public const string PLAYER_SKILL_THUNDERSTORM = "PLAYER_SKILL_THUNDERSTORM";
    public const string PLAYER_SKILL_BANANATOSS = "PLAYER_SKILL_BANANATOSS";
    public const string PLAYER_SKILL_LIFELEECH = "PLAYER_SKILL_LIFELEECH";
    public const string PLAYER_SKILL_AIMEDSHOT = "PLAYER_SKILL_AIMEDSHOT";
    public const string PLAYER_ONHIT = "PLAYER_ONHIT";
    public const string PLAYER_ONDEFEAT = "PLAYER_ONDEFEAT";

    public const string PLAYER_LOOT_GOLD = "PLAYER_LOOT_GOLD";
    public const string PLAYER_LOOT_EXP = "PLAYER_LOOT_EXP";
    public const string PLAYER_LOOT_ITEM_PICKUP = "PLAYER_LOOT_ITEM_PICKUP";
    public const string PLAYER_LOOT_ITEM_DROP = "PLAYER_LOOT_ITEM_DROP";
    public const string PLAYER_OPEN_CHEST = "PLAYER_OPEN_CHEST";

    public const string UI_NAMEWHEEL = "UI_NAMEWHEEL";
    public const string UI_EQUIP_SUCCESS = "UI_EQUIP_SUCCESS";
    public const string UI_EQUIP_FAIL = "UI_EQUIP_FAIL";
    public const string UI_BUYSELL_SUCCESS = "UI_BUYSELL_SUCCESS";
    public const string DUN_QUEST_UPDATE = "DUN_QUEST_UPDATE";
    public const string DUN_QUEST_COMPLETE = "DUN_QUEST_COMPLETE";
    public const string DUN_QUEST_FAILURE = "DUN_QUEST_FAILURE";
    public const string PLAYER_LEVEL_UP = "PLAYER_LEVEL_UP";

    public const string PLAYER_FOOTSTEP_1 = "PLAYER_FOOTSTEP_1";
    public const string PLAYER_FOOTSTEP_2 = "PLAYER_FOOTSTEP_2";

    public const string FOX_ATTACK = "FOX_ATTACK";
    public const string FOX_VOCAL = "FOX_VOCAL";
    public const string FOX_SUMMONED = "FOX_SUMMONED";

    public const string TIGER_ATTACK = "TIGER_ATTACK";
    public const string TIGER_VOCAL = "TIGER_VOCAL";
    public const string TIGER_SUMMONED = "TIGER_SUMMONED";

    public const string PENGUIN_ATTACK = "PENGUIN_ATTACK";
    public const string PENGUIN_VOCAL = "PENGUIN_VOCAL";
    public const string PENGUIN_SUMMONED = "PENGUIN_SUMMONED";

    public const string KOMODO_ATTACK = "KOMODO_ATTACK";
    public const string KOMODO_VOCAL = "KOMODO_VOCAL";
    public const string KOMODO_SUMMONED = "KOMODO_SUMMONED";

    // new pets
    public const string BEAR_ATTACK = "BEAR_ATTACK";
    public const string BEAR_VOCAL = "BEAR_VOCAL";
    public const string BEAR_SUMMONED = "BEAR_SUMMONED";

    public const string BIRD_ATTACK = "BIRD_ATTACK";
    public const string BIRD_VOCAL = "BIRD_VOCAL";
    public const string BIRD_SUMMONED = "BIRD_SUMMONED";

    public const string FELINE_ATTACK = "FELINE_ATTACK";
    public const string FELINE_VOCAL = "FELINE_VOCAL";
    public const string FELINE_SUMMONED = "FELINE_SUMMONED";

    public const string LYNX_ATTACK = "LYNX_ATTACK";
    public const string LYNX_VOCAL = "LYNX_VOCAL";
    public const string LYNX_SUMMONED = "LYNX_SUMMONED";

    public const string CANINE_ATTACK = "CANINE_ATTACK";
    public const string CANINE_VOCAL = "CANINE_VOCAL";
    public const string CANINE_SUMMONED = "CANINE_SUMMONED";

    public const string EQUINE_ATTACK = "EQUINE_ATTACK";
    public const string EQUINE_VOCAL = "EQUINE_VOCAL";
    public const string EQUINE_SUMMONED = "EQUINE_SUMMONED";

    public const string POLECAT_ATTACK = "POLECAT_ATTACK";
    public const string POLECAT_VOCAL = "POLECAT_VOCAL";
    public const string POLECAT_SUMMONED = "POLECAT_SUMMONED";

    public const string RACCOON_ATTACK = "RACCOON_ATTACK";
    public const string RACCOON_VOCAL = "RACCOON_VOCAL";
    public const string RACCOON_SUMMONED = "RACCOON_SUMMONED";

    public const string LIZARD_ATTACK = "LIZARD_ATTACK";
    public const string LIZARD_VOCAL = "LIZARD_VOCAL";
    public const string LIZARD_SUMMONED = "LIZARD_SUMMONED";

    //Numeric Tags
    public const string DATABASE_LEVEL_CAP = "LEVEL_CAP";
    public const string DATABASE_BASE_PLAYER_HEALTH = "BASE_PLAYER_HEALTH";
    public const string DATABASE_MODIFIER_PLAYER_HEALTH_LEVEL = "MODIFIER_PLAYER_HEALTH_LEVEL";
    public const string DATABASE_MODIFIER_PLAYER_HEALTH_SCALING = "MODIFIER_PLAYER_HEALTH_SCALING";
    public const string DATABASE_MODIFIER_PLAYER_DAMAGE_LEVEL = "MODIFIER_PLAYER_DAMAGE_LEVEL";
    public const string DATABASE_MODIFIER_PLAYER_DAMAGE_SCALING = "MODIFIER_PLAYER_DAMAGE_SCALING";
    public const string DATABASE_MODIFIER_PLAYER_ARMOUR_LEVEL = "MODIFIER_PLAYER_ARMOUR_LEVEL";
    public const string DATABASE_MODIFIER_PLAYER_ARMOUR_SCALING = "MODIFIER_PLAYER_ARMOUR_SCALING";
    public const string DATABASE_BASE_ENEMY_HEALTH = "BASE_ENEMY_HEALTH";
    public const string DATABASE_MODIFIER_ENEMY_HEALTH_LEVEL = "MODIFIER_ENEMY_HEALTH_LEVEL";
    public const string DATABASE_MODIFIER_ENEMY_HEALTH_SCALING = "MODIFIER_ENEMY_HEALTH_SCALING";
    public const string DATABASE_BASE_ENEMY_DAMAGE = "BASE_ENEMY_DAMAGE";
    public const string DATABASE_MODIFIER_ENEMY_DAMAGE_LEVEL = "MODIFIER_ENEMY_DAMAGE_LEVEL";
    public const string DATABASE_MODIFIER_ENEMY_DAMAGE_SCALING = "MODIFIER_ENEMY_DAMAGE_SCALING";

    public const string DATABASE_TIER1_ENEMY_HP_MULT = "Tier_1_EnemyHPMult";
    public const string DATABASE_TIER1_ENEMY_ATK_MULT = "Tier_1_EnemyAtkMult";
    public const string DATABASE_TIER2_ENEMY_HP_MULT = "Tier_2_EnemyHPMult";
    public const string DATABASE_TIER2_ENEMY_ATK_MULT = "Tier_2_EnemyAtkMult";
    public const string DATABASE_TIER3_ENEMY_HP_MULT = "Tier_3_EnemyHPMult";
    public const string DATABASE_TIER3_ENEMY_ATK_MULT = "Tier_3_EnemyAtkMult";
    public const string DATABASE_TIER4_ENEMY_HP_MULT = "Tier_4_EnemyHPMult";
    public const string DATABASE_TIER4_ENEMY_ATK_MULT = "Tier_4_EnemyAtkMult";

    public const string DATABASE_MULTI_ENEMY_HP_MULT = "Multiplayer_EnemyHPMult";
    public const string DATABASE_MULTI_ENEMY_ATK_MULT = "Multiplayer_EnemyAtkMult";
    public const string DATABASE_MULTI_WAVE_HP_INCREASE = "Multiplayer_HP_Wave_Increase";
    public const string DATABASE_MULTI_WAVE_ATK_INCREASE = "Multiplayer_ATK_Wave_Increase";

    // Player Save File Tags
    public const string DATABASE_PLAYER_PREFS_TIER_5 = "T-5_count";

    //Database Tags
    public const string DATABASE_STATUS = "DatabaseStatus";
    public const string DATABASE_NAME = "main_database";
    public const string DATABASE_ITEMS = "Items";
    public const string DATABASE_ENEMY = "Enemy";
    public const string DATABASE_LOOT_TABLES = "LootTables";
    public const string DATABASE_2D_ASSETS = "Assets2D";
    public const string DATABASE_3D_ASSETS = "Assets3D";
    public const string DATABASE_MEDALS = "Medals";
    public const string DATABASE_TEXT_ASSETS = "AssetsText";
    public const string DATABASE_SOUND_ASSETS = "Sounds";
    public const string DATABASE_SKILLS = "Skills";
    public const string DATABASE_BEHAVIOURS = "Behaviours";
    public const string DATABASE_REGIONS = "Regions";
    public const string DATABASE_QUESTS = "Quests";
    public const string DATABASE_QUEST_STEPS = "QuestSteps";
    public const string DATABASE_QUEST_OBJECTIVES = "QuestObjectives";
    public const string DATABASE_QUEST_OBJECTIVE_DEFEAT = "QuestObjectiveDefeat";
    public const string DATABASE_QUEST_OBJECTIVE_COLLECT = "QuestObjectiveCollect";
    public const string DATABASE_QUEST_OBJECTIVE_CLEAR = "QuestObjectiveClear";
    public const string DATABASE_QUEST_OBJECTIVE_INTERACT = "QuestObjectiveInteract";
    public const string DATABASE_QUEST_OBJECTIVE_SURVIVE = "QuestObjectiveSurvive";
    public const string DATABASE_TILE_SETS = "TileSets";
    public const string DATABASE_TILES = "Tiles";
    public const string DATABASE_TILE_UNIT_ASSOCIATIONS = "TileUnitAssociations";
    public const string DATABASE_REGION_UNIT_ASSOCIATONS = "RegionUnitAssociatons";
    public const string DATABASE_ACTIONS = "Actions";
    public const string DATABASE_QUEST_GENERATOR = "QuestGenerator";
    public const string DATABASE_QUEST_GENERATOR_OBJECTIVES = "QuestGeneratorObjectives";
    public const string DATABASE_QUEST_GENERATOR_STEPS = "QuestGeneratorSteps";
    public const string DATABASE_QUEST_GENERATOR_QUESTS = "QuestGeneratorQuests";
    public const string DATABASE_QUEST_TIER2_3_GOLD_MULT = "QUEST_TIER2_3_GOLD_MULT";


    //Random Database Stuff
    public const string DATABASE_DIFFICULTY_SYSTEM = "DifficultySystem";
    public const string DATABASE_DIFFICULTY_CURVE_EDITOR = "DifficultyCurveEditor";
    public const string DATABASE_DIFFICULTY_WAVE_EDITOR = "DifficultyWaveEditor";
    public const string DATABASE_GOLD_ONLY_CHEST_WEIGHT = "GoldOnlyChestWeight";
    public const string DATABASE_XP_ONLY_CHEST_WEIGHT = "XPOnlyChestWeight";
    public const string DATABASE_EQUIPMENT_ONLY_CHEST_WEIGHT = "EquipmentOnlyChestWeight";
    public const string DATABASE_MEGA_CHEST_WEIGHT = "MegaChestWeight";
    public const string DATABASE_MODULAR_WEAPON_ASSET_GENERATOR = "ModularWeaponAssetGenerator";

    // All of the file paths for the Weapon resources, used in the offline / online flow
    public const string DATABASE_WEAPON_COMPONENT_PATH = "3D-Assets/Weapons/Components";

    public const string DATABASE_WEAPON_COMPONENT_CAP_PATH = DATABASE_WEAPON_COMPONENT_PATH + "/Caps";
    public const string DATABASE_WEAPON_COMPONENT_CAP_GENERIC_PATH = DATABASE_WEAPON_COMPONENT_CAP_PATH + "/Caps_Generic";
    public const string DATABASE_WEAPON_COMPONENT_CAP_AXES_PATH = DATABASE_WEAPON_COMPONENT_CAP_PATH + "/Caps_Axes";

    public const string DATABASE_WEAPON_COMPONENT_HANDLE_PATH = DATABASE_WEAPON_COMPONENT_PATH + "/Handles";
    public const string DATABASE_WEAPON_COMPONENT_HANDLE_GENERIC_PATH = DATABASE_WEAPON_COMPONENT_HANDLE_PATH + "/Handles_Generic";
    public const string DATABASE_WEAPON_COMPONENT_HANDLE_SWORDS_PATH = DATABASE_WEAPON_COMPONENT_HANDLE_PATH + "/Handles_Swords";
    public const string DATABASE_WEAPON_COMPONENT_HANDLE_DAGGERS_PATH = DATABASE_WEAPON_COMPONENT_HANDLE_PATH + "/Handles_Daggers";
    public const string DATABASE_WEAPON_COMPONENT_HANDLE_BOWS_PATH = DATABASE_WEAPON_COMPONENT_HANDLE_PATH + "/Handles_Bows";

    public const string DATABASE_WEAPON_COMPONENT_HEAD_PATH = DATABASE_WEAPON_COMPONENT_PATH + "/Heads";
    public const string DATABASE_WEAPON_COMPONENT_HEAD_AXES_PATH = DATABASE_WEAPON_COMPONENT_HEAD_PATH + "/Heads_Axes";
    public const string DATABASE_WEAPON_COMPONENT_HEAD_AXES_LEFT_PATH = DATABASE_WEAPON_COMPONENT_HEAD_AXES_PATH + "/Heads_Axes_Left";
    public const string DATABASE_WEAPON_COMPONENT_HEAD_AXES_RIGHT_PATH = DATABASE_WEAPON_COMPONENT_HEAD_AXES_PATH + "/Heads_Axes_Right";
    public const string DATABASE_WEAPON_COMPONENT_HEAD_MACES_PATH = DATABASE_WEAPON_COMPONENT_HEAD_PATH + "/Heads_Maces";
    public const string DATABASE_WEAPON_COMPONENT_HEAD_STAVES_PATH = DATABASE_WEAPON_COMPONENT_HEAD_PATH + "/Heads_Staves";
    public const string DATABASE_WEAPON_COMPONENT_HEAD_SWORDS_PATH = DATABASE_WEAPON_COMPONENT_HEAD_PATH + "/Heads_Swords";
    public const string DATABASE_WEAPON_COMPONENT_HEAD_DAGGERS_PATH = DATABASE_WEAPON_COMPONENT_HEAD_PATH + "/Heads_Daggers";
    public const string DATABASE_WEAPON_COMPONENT_HEAD_SPEARS_PATH = DATABASE_WEAPON_COMPONENT_HEAD_PATH + "/Heads_Spears";
    public const string DATABASE_WEAPON_COMPONENT_HEAD_CROSSBOWS_PATH = DATABASE_WEAPON_COMPONENT_HEAD_PATH + "/Heads_CrossBows";

    public const string DATABASE_WEAPON_COMPONENT_GUARD_PATH = DATABASE_WEAPON_COMPONENT_PATH + "/Guards";
    public const string DATABASE_WEAPON_COMPONENT_GUARD_SWORDS_PATH = DATABASE_WEAPON_COMPONENT_GUARD_PATH + "/Guards_Swords";
    public const string DATABASE_WEAPON_COMPONENT_GUARD_DAGGERS_PATH = DATABASE_WEAPON_COMPONENT_GUARD_PATH + "/Guards_Daggers";

    public const string DATABASE_WEAPON_COMPONENT_SHAFT_PATH = DATABASE_WEAPON_COMPONENT_PATH + "/Shafts";
    public const string DATABASE_WEAPON_COMPONENT_SHAFT_GENERIC_PATH = DATABASE_WEAPON_COMPONENT_SHAFT_PATH + "/Shafts_Generic";
    public const string DATABASE_WEAPON_COMPONENT_SHAFT_STAVES_PATH = DATABASE_WEAPON_COMPONENT_SHAFT_PATH + "/Shafts_Staves";
    public const string DATABASE_WEAPON_COMPONENT_SHAFT_SPEARS_PATH = DATABASE_WEAPON_COMPONENT_SHAFT_PATH + "/Shafts_Spears";

    public const string DATABASE_WEAPON_COMPONENT_POMMEL_PATH = DATABASE_WEAPON_COMPONENT_PATH + "/Pommels";
    public const string DATABASE_WEAPON_COMPONENT_POMMEL_SWORDS_PATH = DATABASE_WEAPON_COMPONENT_POMMEL_PATH + "/Pommels_Swords";
    public const string DATABASE_WEAPON_COMPONENT_POMMEL_DAGGERS_PATH = DATABASE_WEAPON_COMPONENT_POMMEL_PATH + "/Pommels_Daggers";
    public const string DATABASE_WEAPON_COMPONENT_POMMEL_SPEARS_PATH = DATABASE_WEAPON_COMPONENT_POMMEL_PATH + "/Pommels_Spears";

    public const string DATABASE_WEAPON_COMPONENT_DECORATION_PATH = DATABASE_WEAPON_COMPONENT_PATH + "/Decorations";
    public const string DATABASE_WEAPON_COMPONENT_DECORATION_SWORDS_PATH = DATABASE_WEAPON_COMPONENT_DECORATION_PATH + "/Decorations_Swords";
    public const string DATABASE_WEAPON_COMPONENT_DECORATION_DAGGERS_PATH = DATABASE_WEAPON_COMPONENT_DECORATION_PATH + "/Decorations_Daggers";
    public const string DATABASE_WEAPON_COMPONENT_DECORATION_SPEARS_PATH = DATABASE_WEAPON_COMPONENT_DECORATION_PATH + "/Decorations_Spears";

    public const string DATABASE_WEAPON_COMPONENT_ARMS_PATH = DATABASE_WEAPON_COMPONENT_PATH + "/Arms";
    public const string DATABASE_WEAPON_COMPONENT_ARMS_BOWS_PATH = DATABASE_WEAPON_COMPONENT_ARMS_PATH + "/Arms_Bows";

    public const string DATABASE_WEAPON_COMPONENT_SIGHTS_PATH = DATABASE_WEAPON_COMPONENT_PATH + "/Sights";
    public const string DATABASE_WEAPON_COMPONENT_SIGHTS_CROSSBOWS_PATH = DATABASE_WEAPON_COMPONENT_SIGHTS_PATH + "/Sights_Crossbows";

    public const string DATABASE_WEAPON_COMPONENT_BODIES_PATH = DATABASE_WEAPON_COMPONENT_PATH + "/Bodies";
    public const string DATABASE_WEAPON_COMPONENT_BODIES_CROSSBOWS_PATH = DATABASE_WEAPON_COMPONENT_BODIES_PATH + "/Bodies_Crossbows";

    //Embedded Database
    public static string EMBEDDED_DATABASE_UPDATE_FILE_RESOURCES_LOCATION
    {
        get { return "InitialDatabase/DatabaseUpdate"; }
    }

    static string EMBEDDED_DATABASE_UPDATE_FILE_URL_PREFIX
    {
        get { return Application.dataPath + "/Resources/InitialDatabase"; }
    }

    //Server Database
    static string SERVER_DATABASE_UPDATE_FILE_URL_PREFIX
    {
        get 
        {
            return Constants.GetActualDownloadURL("$DOWNLOADURL$") + "/"; 
        }
    }

    /// <summary>
    /// This needs to be added on to the end of any file directory
    /// when uploading / downloading an AssetBundle for a particular platform
    /// 
    /// BucketSubFolderForPlatform
    /// "/android"
    /// Or
    /// "/ios"
    /// </summary>
    public static string BucketSubFolderForPlatform
    {
        get 
        { 
            #if UNITY_ANDROID
            return "/android";
            #elif UNITY_IOS
            return "/ios";
            #else
            return "/desktop";
            #endif
        }
    }
         

    static string GetEmbeddedDatabaseUpdateFileForABIndex(int a_DatabaseABIndex)
    {
        return GetEmbeddedDatabaseUpdateDirectoryForABIndex(a_DatabaseABIndex) + "/" + DatabaseUpdateDetails.UpdateFileName;
    }

    public static string GetEmbeddedDatabaseUpdateDirectoryForABIndex(int a_DatabaseABIndex)
    {
        return EMBEDDED_DATABASE_UPDATE_FILE_URL_PREFIX;
    }

    public static string GetServerDatabaseUpdateFileForABIndex(int a_DatabaseABIndex)
    {
        return SERVER_DATABASE_UPDATE_FILE_URL_PREFIX + "bucket_" + a_DatabaseABIndex + BucketSubFolderForPlatform + "/" + DatabaseUpdateDetails.UpdateFileName;
    }

    //Local Database
    public static string LOCAL_DATABASE_UPDATE_FILE
    {
        get { return Application.persistentDataPath + "/DatabaseStatus.json"; }
    }

    public static string LOCAL_DATABASE_SPLIT_RESOURCES_FOLDER
    {
        get { return "InitialDatabase/Split"; }
    }

    public static string LOCAL_DATABASE_STORAGE_FOLDER
    {
        get { return Application.persistentDataPath + "/LocalDatabaseSplit/"; }
    }

    //Editor Database

    public static string EDITOR_DATABASE_JSON_OUTPUT_SAVE_FOLDER
    {
        get { return Application.dataPath + "/EditorResources/JALVIBEXDatabaseTool/Databases/Output/"; }
    }

    /// <summary>
    /// The name of the file that contains the list of split file names in a
    /// folder.
    /// 
    /// This is necessary because of trouble reading file names directly from
    /// Android assets.
    /// </summary>
    public static string DATABASE_SPLIT_CONTAINS_FILE_NAME
    {
        get { return "DatabaseSplitFiles.txt"; }
    }

    public static string EDITOR_DATABASE_SPLIT_STORAGE_PATH
    {
        get { return Application.dataPath + "/EditorResources/JALVIBEXDatabaseTool/Databases/Split/"; }
    }

    /// <summary>
    /// The actual directory path that the split files are placed into, using
    /// relative paths.
    /// 
    /// This places the actual split files inside of the "Resources" directory
    /// of the game.
    /// </summary>
    public static string EDITOR_DATABASE_SPLIT_FULL_RESOURCES_PATH
    {
        get { return Application.dataPath + "/Resources/" + LOCAL_DATABASE_SPLIT_RESOURCES_FOLDER + "/"; }
    }

    /// <summary>
    /// A directory where the Editor will save all of the editor resource asset
    /// bundles that represent static content within the game.
    /// </summary>
    public static string EDITOR_DATABASE_RESOURCES_ASSET_BUNDLE_SAVE_DIRECTORY
    {
        get { return Application.dataPath + "/EditorResources/JALVIBEXDatabaseTool/ResourceAssetBundles/"; }
    }

    /// <summary>
    /// A directory where the Editor will save all of the scene asset bundles.
    /// </summary>
    public static string EDITOR_DATABASE_SCENE_ASSET_BUNDLE_SAVE_DIRECTORY
    {
        get { return Application.dataPath + "/EditorResources/JALVIBEXDatabaseTool/SceneAssetBundles/"; }
    }

    public static string EDITOR_DATABASE_ASSET_BUNDLE_CREATE_DIRECTORY
    {
        get 
        { 
            string asset_bundle_folder = Application.dataPath;
            asset_bundle_folder = asset_bundle_folder.Replace("/Assets", "/AssetBundles/");
            return asset_bundle_folder;
        }
    }

    /// <summary>
    /// Get the string reference to a weapon class sound event, depending on if we want a swing or hit sound.
    /// </summary>
    /// <param name="a_WeaponClass"></param>
    /// <param name="a_SwingSounds"></param>
    /// <returns></returns>
    public static string GetWeaponClassSound(WeaponClass a_WeaponClass, bool a_SwingSounds)
    {
        if (a_WeaponClass == WeaponClass.AXE)
        {
            if (a_SwingSounds)
            {
                return PLAYER_AXE_SWING;
            }
            else
            {
                return PLAYER_AXE_HIT;
            }
        }
        else if (a_WeaponClass == WeaponClass.DAGGER)
        {
            if (a_SwingSounds)
            {
                return PLAYER_DAGGER_SWING;
            }
            else
            {
                return PLAYER_DAGGER_HIT;
            }
        }
        else if (a_WeaponClass == WeaponClass.MACE)
        {
            if (a_SwingSounds)
            {
                return PLAYER_MACE_SWING;
            }
            else
            {
                return PLAYER_MACE_HIT;
            }
        }
        else if (a_WeaponClass == WeaponClass.SPEAR)
        {
            if (a_SwingSounds)
            {
                return PLAYER_SPEAR_SWING;
            }
            else
            {
                return PLAYER_SPEAR_HIT;
            }
        }
        else if (a_WeaponClass == WeaponClass.STAFF)
        {
            if (a_SwingSounds)
            {
                return PLAYER_STAFF_SWING;
            }
            else
            {
                return PLAYER_STAFF_HIT;
            }
        }
        else if (a_WeaponClass == WeaponClass.SWORD)
        {
            if (a_SwingSounds)
            {
                return PLAYER_SWORD_SWING;
            }
            else
            {
                return PLAYER_SWORD_HIT;
            }
        }
        else if (a_WeaponClass == WeaponClass.BOW)
        {
            if (a_SwingSounds)
            {
                return PLAYER_BOW_FIRE;
            }
            else
            {
                return PLAYER_BOW_HIT;
            }
        }
        else if (a_WeaponClass == WeaponClass.CROSSBOW)
        {
            if (a_SwingSounds)
            {
                return PLAYER_XBOW_FIRE;
            }
            else
            {
                return PLAYER_XBOW_HIT;
            }
        }
        return null;
    }
}
