/*
 * Holds game-wide settings as compile-time constants plus a few static members: scene names,
 * preference and tag keys, sprite names, level caps, colours and store links. Only the
 * download-URL members contain logic. GetDownloadUrlInEditor picks one of three download hosts
 * from an API address. GetActualDownloadURL swaps the $DOWNLOADURL$ token for the shared, mutable
 * DownloadURL field. Changing a const value needs the code that reads it to be recompiled, because
 * C# copies const values into the calling code.
 */
using UnityEngine;

public class Constants
{
	#region Scene Names

	/// <summary>
	/// Most scene values carry the 'sc' prefix, but the last four values in this group do not, so
	/// scene names here cannot be built by adding a prefix.
	/// </summary>
	public const string SCENE_PRE_PRE_MAIN_MENU = "scPrePreMainMenu";
	public const string SCENE_PRE_MAIN_MENU = "scPreMainMenu";
	public const string SCENE_MAIN_MENU = "scMainMenu";
	public const string SCENE_QUICK_NAV = "scQuickNavWindow";
	public const string SCENE_COURTYARD = "scGreenCloak_Courtyard";
	public const string SCENE_CHARACTER_CUSTOMISER = "scCharacterCustomiser";
	public const string SCENE_CHARACTER_SELECTION = "scCharacterSelection";
	public const string SCENE_GAME_LEVEL_DUNGEON = "scGameLevel_Dungeon";
	public const string SCENE_GAME_LEVEL_ROOM = "scGameLevel_Room";
	public const string SCENE_PET_LAIR = "scPetLair";
	public const string SCENE_PARTICLE_MAKER = "scParticleMakerScene";
	public const string SCENE_BLANK = "scBlank";
	public const string SCENE_TUTORIAL = "scTutorial";
	public const string SCENE_TREASURE_ROOM = "TreasureRoom";
	public const string SCENE_MULTIPLAYER_01 = "Multiplayer01";
	public const string SCENE_MULTIPLAYER_02 = "Multiplayer03";
	public const string SCENE_MINIGAME_SARUNNER = "SARunnerGame";

	/// <summary>
	/// These two flags are static readonly rather than const, so they are read from this class at
	/// run time instead of being copied into calling code.
	/// </summary>
	public static readonly bool LOAD_DATABASE_ASYNCHRONOUSLY = true;
	public static readonly bool LOAD_DATABASE_ON_MULTIPLE_THREADS = true;

	public const string HEROIC_VOICEOVER_ASSET_BUNDLE = "022_VoiceOvers_StoryQuests";

	// VERSION FILE CONTROL  /////////////////////////
	public const string VERSION_FILE_URL = "/bucket_Shared/VersionInfo.txt";
	public const string PLATFORM_VERSION_KEY = "androidVersion";

	/// <summary>
	/// A const false, the opposite of the two database loading flags above, and unlike them fixed
	/// when the calling code is compiled.
	/// </summary>
	public const bool USE_EMBEDDED_DATABASE = false;

	/// <summary>
	/// Both are plain multipliers, one below 1 and one above: a base value of 4.0 becomes 1.4 with
	/// 0.35 and 5.0 with 1.25.
	/// </summary>
	public const float TUTORIAL_SPEED_MULTIPLIER = 0.35f;
	public const float COURTYARD_SPEED_MULTIPLIER = 1.25f;


	// chat alt1
	public const string CHAT_URL_SANDBOX = "stage1.dc1.rmf.crispthinking.com";
	public const string CHAT_API_KEY_SANDBOX = "YOUR_CHAT_SANDBOX_API_KEY";

	// chat alt2
	public const string CHAT_API_KEY = "YOUR_CHAT_API_KEY";

	#region Download URLs
	/// <summary>
	/// GetActualDownloadURL replaces this token with DownloadURL; string.Replace compares
	/// ordinally, so the token must match exactly, case included.
	/// </summary>
	public const string DOWNLOAD_URL_REPLACE_STRING = "$DOWNLOADURL$";

	/// <summary>
	/// GetDownloadUrlInEditor looks for these substrings in the API address. The QA check runs
	/// before the dev check, so an address containing both selects the QA host.
	/// </summary>
	public const string DOWNLOAD_QA_URL_CHECK = ".qa";
	public const string DOWNLOAD_DEV_URL_CHECK = ".dev";

	/// <summary>
	/// These are the three hosts GetDownloadUrlInEditor can return; the live host is its default
	/// when neither check matches.
	/// </summary>
	public const string DOWNLOAD_QA_URL = "http://s3.qa.gameportal.example";
	public const string DOWNLOAD_DEV_URL = "https://s3.amazonaws.com/s3.dev6.gameportal.example";
	public const string DOWNLOAD_LIVE_URL = "http://cdn.gameportal.example";

	/// <summary>
	/// A mutable static shared by every caller of GetActualDownloadURL; this class only reads it.
	/// While it is null, Replace removes the token and leaves the rest of the URL.
	/// </summary>
	public static string DownloadURL;
	
	/// <summary>
	/// Starts from the live host and a built-in dev API address, and uses
	/// CorePersistent.Instance.m_WebBuildApiUrl instead when an instance exists. It then maps the
	/// API address to a download host by substring. With no instance, the fallback address contains
	/// '.dev', so the result is DOWNLOAD_DEV_URL, not the live host. A null m_WebBuildApiUrl throws
	/// at the Contains call.
	/// </summary>
	public static string GetDownloadUrlInEditor()
	{
		string returnURL = DOWNLOAD_LIVE_URL;
		string apiURL = "http://api.dev5.gameportal.example/";

		if (CorePersistent.Instance != null)
		{
			apiURL = CorePersistent.Instance.m_WebBuildApiUrl;
		}

		// Contains is case-sensitive, so an address with '.QA' in capitals falls through to the
		// dev check and then to the live default.
		if (apiURL.Contains(DOWNLOAD_QA_URL_CHECK))
		{
			returnURL = DOWNLOAD_QA_URL;
		}
		else if (apiURL.Contains(DOWNLOAD_DEV_URL_CHECK))
		{
			returnURL = DOWNLOAD_DEV_URL;
		}
		
		return returnURL;
	}

	/// <summary>
	/// Replaces every occurrence of the token, not just the first. Example: with DownloadURL
	/// holding the live host, "$DOWNLOADURL$/bundles/a" becomes the live host followed by
	/// "/bundles/a". A URL without the token comes back unchanged, and a null a_URL throws
	/// NullReferenceException.
	/// </summary>
	public static string GetActualDownloadURL(string a_URL)
	{
		return a_URL.Replace(DOWNLOAD_URL_REPLACE_STRING, DownloadURL);
	}
	#endregion

	#endregion


	/// <summary>
	/// This property always returns true; callers read it at run time rather than having the value
	/// copied in, as happens with the const members.
	/// </summary>
	public static bool EnforceStatusCode200
	{
		get { return true; }
	}

	/// <summary>
	/// The build_ enable_ uniques.
	/// </summary>
	public const string BUILD_ENABLE_UNIQUES = "ENABLE_UNIQUES";

	/// <summary>
	/// The force load mainmenu.
	/// </summary>
	public const bool FORCE_LOAD_MAINMENU = true;

	/// <summary>
	/// The USER name_ PLAYE r_ PREF s_ KEY.
	/// </summary>
	public const string USERNAME_PLAYER_PREFS_KEY = "iOSUserName";

	/// <summary>
	/// The PASSWOR d_ PLAYE r_ PREF s_ KEY.
	/// </summary>
	public const string PASSWORD_PLAYER_PREFS_KEY = "iOSPassWord";

	/// <summary>
	/// The MUSI c_ VOLUM e_ PREF s_ KEY.
	/// </summary>
	public const string MUSIC_VOLUME_PREFS_KEY = "MusicVolumeKey";

	/// <summary>
	/// The SF x_ VOLUM e_ PREF s_ KEY.
	/// </summary>
	public const string SFX_VOLUME_PREFS_KEY = "SfxVolumeKey";

	/// <summary>
	/// The DIALOGU e_ VOLUM e_ PREF s_ KEY.
	/// </summary>
	public const string DIALOGUE_VOLUME_PREFS_KEY = "DialogueVolumeKey";

	/// <summary>
	/// The DISPLA y_ NOTIFICATION s_ KEY.
	/// </summary>
	public const string DISPLAY_NOTIFICATIONS_KEY = "MessageNotifications";

	/// <summary>
	/// These four keys have no doc comment; the QUEST3DARROW_KEY value starts with a digit, while
	/// the other three are camel-case words.
	/// </summary>
	public const string QUICKQUICKNAV_KEY = "QuickQuickNav";

	public const string ENABLECHAT_KEY = "EnableChat";

	public const string QUEST3DARROW_KEY = "3DQuestArrow";

	public const string SAVEDCOUNCIL_KEY = "SavedCouncil";

	/// <summary>
	/// The PV p_ CALCULATE d_ B y_ ATTACKER.
	/// </summary>
	public const bool PVP_CALCULATED_BY_ATTACKER = true;


	#region Tips Keys

	/// <summary>
	/// Every tip key value starts with 'Tut'.
	/// </summary>
	public const string TUT_GREENHAVEN = "TutGreenhaven";
	public const string TUT_MERCHANT = "TutMerchant";
	public const string TUT_ARMOURY = "TutArmoury";
	public const string TUT_QUESTMASTER = "TutQuestMaster";
	public const string TUT_QUESTMASTER_2 = "TutQuestMaster_2";
	public const string TUT_SKILLS = "TutSkills";
	public const string TUT_LAIR = "TutLair";
	public const string TUT_LAIR_GOLD = "TutLairGold";
	public const string TUT_DUNGEONQUEST = "TutDungeonQuest";
	public const string TUT_FIRSTDMG = "TutFirstDamage";
	public const string TUT_FIRSTOBJ = "TutFirstObjective";
	public const string TUT_TREASUREROOM = "TutTreasureRoom";
	public const string TUT_LOGINAFTERVERSION2UPDATE = "TutFirstLoginAfterv2Update";
	#endregion

	#region Vouchers Keys
	public const string POP_QNDRINA = "QuickNavDrina";
	#endregion

	#region Quick Nav Popup Keys
	/// <summary>
	/// All Quick Nav popup keys start with 'QuickNav', as does POP_QNDRINA in the group above.
	/// </summary>
	public const string POP_NEWSKILL = "QuickNavNewSkill";
	public const string POP_SKILLTAG = "QuickNavNewSkillTag";
	public const string POP_SKILLLEVEL = "QuickNavNewSkillLevel";
	public const string POP_SKILLUPGRADED = "QuickNavSkillUpgrade";
	public const string POP_LEGENDARYGOT = "QuickNavLegendary";
	public const string POP_NEWDYE = "QuickNavNewDye";
	public const string POP_DYETAG = "QuickNavNewDyeTag";
	#endregion

	#region Tileset Tags
	/// <summary>
	/// Every tileset tag is upper case and ends with '_BASIC'. The part before the first underscore
	/// matches the region word in the constant name.
	/// </summary>
	public const string TILESET_TAG_EURA_PINE = "EURA_PINE_BASIC";
	public const string TILESET_TAG_EURA_CLIFFS = "EURA_CLIFFS_BASIC";
	public const string TILESET_TAG_ZHONG_FOREST = "ZHONG_FOREST_BASIC";
	public const string TILESET_TAG_ZHONG_MOUNTAINS = "ZHONG_MOUNTAIN_BASIC";
	public const string TILESET_TAG_NILO_DESERT = "NILO_DESERT_BASIC";
	public const string TILESET_TAG_NILO_SAVANNAH = "NILO_SAVANNAH_BASIC";
	public const string TILESET_TAG_AMAYA_JUNGLE = "AMAYA_JUNGLE_BASIC";
	public const string TILESET_TAG_AMAYA_PATAGONIA = "AMAYA_PATAGONIA_BASIC";
	public const string TILESET_TAG_SADRE_UNDERGROUND = "SADRE_UNDERGROUND_BASIC";
	#endregion

	#region MP2 Playerpref Keys
	public const string MP2_HELP_ACTIVE = "MP2HelpActive";
	#endregion

	#region PER SPIRIT ANIMAL CONSTANTS

	/// <summary>
	/// The scale bounds sit 0.15 either side of 1.0, giving a range from 0.85 to 1.15, a spread of
	/// 0.30.
	/// </summary>
	public const float SPIRITANIMAL_MINSCALE = 0.85f;

	public const float SPIRITANIMAL_MAXSCALE = 1.15f;

	/// <summary>
	/// Each of these three values equals its own constant name.
	/// </summary>
	public const string NORMAL_SWING_SOUND_DELAY = "NORMAL_SWING_SOUND_DELAY";
	public const string SWORD_SOUND_DELAY = "SWORD_SOUND_DELAY";
	public const string DAGGER_SOUND_DELAY = "DAGGER_SOUND_DELAY";

	#endregion

	// player out of combat period
	public const float OUT_OF_COMBAT_TIME = 10.0f;

	// damage reduction in pvp
	public const float PVP_DAMAGE_REDUCTION = 0.1f;

	public const string RESOURCES_VOICEOVERS_FOLDER = "VoiceOvers";

	public const int EPISODE_NUMBER = 1;

	public const string TAG_WEAPON_MODULAR_ASSET_BUNDLE = "BASE_MODULAR_WEAPONS";

	public const string TUTORIAL_QUEST_TAG = "TutorialQuest";

	/// <summary>
	/// The series2 heroic quests tag prefix.
	/// </summary>
	public const string SERIES2_HEROIC_QUESTS_TAG_PREFIX = "Story_Series2_Boss";

	/// <summary>
	/// The number of series 2 heroic quests.
	/// </summary>
	public const int MAX_SERIES2_HEROIC_QUESTS = 11;

	#region LEVEL CAP

	/// <summary>
	/// The maximum player level.
	/// </summary>
	public const int MAX_LEVEL = 300;

	/// <summary>
	/// Equals the 40 used by PLAYER_LEVEL_IN_MULTIPLAYER_SCENES and by every
	/// MAX_DEFINED_..._IN_DATABASE constant, and sits far below MAX_LEVEL of 300.
	/// </summary>
	public const int MAX_LEVEL_FOR_GUEST_ACCOUNT = 40;

	/// <summary>
	/// Holds the same value as MAX_LEVEL, 300, but is a separate constant, so editing one leaves
	/// the other unchanged.
	/// </summary>
	public const int LEVEL_CAP = 300;

	/// <summary>
	/// The player_ level_ in_ multiplayer_ scenes.
	/// </summary>
	public const int PLAYER_LEVEL_IN_MULTIPLAYER_SCENES = 40;
	#endregion

	#region SKILL LEVEL CAP

	/// <summary>
	/// The maximum skill level.
	/// </summary>
	public const int MAX_SKILL_LEVEL = 3;
	#endregion

	#region ITEM LEVEL CAP

	/// <summary>
	/// The database maxima for equipment, quests, loot, skill upgrades, stat calculation, merchant
	/// fees and enemies are all 40. Nothing in this class ties them together, so each must be
	/// edited on its own.
	/// </summary>
	public const int MAX_DEFINED_EQUIPMENT_LEVEL_IN_DATABASE = 40;

	#endregion

	#region QUEST LEVEL CAP

	public const int MAX_DEFINED_QUEST_LEVEL_IN_DATABASE = 40;
	#endregion

	#region LOOT DROP

	public const int MAX_DEFINED_LOOT_DROP_LEVEL_IN_DATABASE = 40;
	#endregion

	#region SKILL UPGRADE

	public const int MAX_DEFINED_SKILL_UPGRADES_LEVEL_IN_DATABASE = 40;
	#endregion

	#region STAT MODIFIER

	public const int MAX_DEFINED_STAT_CALCULATION_LEVEL_IN_DATABASE = 40;
	#endregion

	#region MERCHANT '%' FEE

	public const int MAX_DEFINED_MERCHANT_FEE_LEVEL_IN_DATABASE = 40;
	#endregion

	#region EXP ADJUSTMENTS

	/// <summary>
	/// The level at which diminishing returns apply for Exp.
	/// </summary>
	public const int EXP_DIMINISHING_RETURNS_APPLIED_AT_LEVEL = 41;

	/// <summary>
	/// Represents the modifier for the exp diminishing
	/// returns quest award cap.
	/// </summary>
	public const float EXP_DIMINISHING_RETURNS_QUEST_AWARD_CAP_MODIFIER = 5.0f;
	#endregion

	#region STAT ADJUSTMENT

	/// <summary>
	/// The DAMAG e_ STA t_ MODIFIE r_ A t_ LEVE l_ CAP.
	/// </summary>
	public const float DAMAGE_STAT_MODIFIER_AT_LEVEL_CAP = (0.2f);

	/// <summary>
	/// The SKIL l_ DURATIO n_ STA t_ MODIFIE r_ A t_ LEVE l_ CAP.
	/// </summary>
	public const float SKILL_DURATION_STAT_MODIFIER_AT_LEVEL_CAP = (0.2f);

	/// <summary>
	/// The HEA l_ STA t_ MODIFIE r_ A t_ LEVE l_ CAP.
	/// </summary>
	public const float HEAL_STAT_MODIFIER_AT_LEVEL_CAP = (0.2f);

	/// <summary>
	/// The ARMO r_ STA t_ MODIFIE r_ A t_ LEVE l_ CAP.
	/// </summary>
	public const float ARMOR_STAT_MODIFIER_AT_LEVEL_CAP = (0.2f);

	/// <summary>
	/// The HITPOIN t_ STA t_ MODIFIE r_ A t_ LEVE l_ CAP.
	/// </summary>
	public const float HITPOINT_STAT_MODIFIER_AT_LEVEL_CAP = (0.2f);
	#endregion

	#region CAPTAIN

	/// <summary>
	/// The SHO w_ PLAYE r_ CAPTAI n_ BADG e_ A t_ LEVEL .
	/// </summary>
	public const int SHOW_PLAYER_CAPTAIN_BADGE_AT_LEVEL = 50;
	#endregion

	#region LEVEL UP REWARD POPUP

	/// <summary>
	/// The LEVE l_ U p_ REWAR d_ MINIMU m_ LEVE l_ LEGENDAR y_ O r_ UNIQU e_ ITEM.
	/// </summary>
	public const int LEVEL_UP_REWARD_MINIMUM_LEVEL_LEGENDARY_OR_UNIQUE_ITEM = 41;

	/// <summary>
	/// The level up reward minimum level for greenheart tokens.
	/// </summary>
	public const int LEVEL_UP_REWARD_MINIMUM_LEVEL_GREENHEART_TOKENS = 41;

	/// <summary>
	/// The level up reward greenheart tokens amount.
	/// </summary>
	public const int LEVEL_UP_REWARD_GREENHEART_TOKENS_AMOUNT = 3;
	#endregion


	#region ENEMY LEVEL INFO

	/// <summary>
	/// This is 40 like the other database maxima above. The exp diminishing-returns level and both
	/// level-up reward minimums are 41, one level past these tables.
	/// </summary>
	public const int MAX_DEFINED_ENEMY_LEVEL_IN_DATABASE = 40;

	#endregion

	/// <summary>
	/// The QUES t_ TEX t_ REPLAC e_ WIT h_ REGION.
	/// </summary>
	public const string QUEST_TEXT_REPLACE_WITH_REGION = "$REGION$";

	#region UI ICONS

	/// <summary>
	/// Sprite names do not share one prefix: buffs and perks use 'Icon_', comparisons 'Item_',
	/// armour weights 'armourWeight' and direction arrows 'Ingame_'.
	/// </summary>
	public const string SPRITE_COIN = "Icon_Coin";

	public const string SPRITE_TOKEN = "Icon_GreenToken";

	public const string SPRITE_COMPARISON_UP = "Item_BetterIcon";

	public const string SPRITE_COMPARISON_DOWN = "Item_WorseIcon";

	public const string SPRITE_COMPARISON_SAME = "Item_EqualIcon";

	public const string SPRITE_ARMOUR_LIGHT = "armourWeightLite";

	public const string SPRITE_ARMOUR_HEAVY = "armourWeightHeavy";

	public const string SPRITE_BUFF_ARMOUR = "Icon_Armor";
	
	public const string SPRITE_BUFF_CRIT = "Icon_Crit";

	public const string SPRITE_BUFF_HEALTH = "Icon_Health";

	public const string SPRITE_BUFF_MOVESPEED = "Icon_MoveSpeed";

	public const string SPRITE_BUFF_DAMAGE = "Icon_WeapDmg";

	public const string SPRITE_BUFF_SPEED = "Icon_WeapSpeed";

	public const string SPRITE_BUFF_RDAMAGE = "Icon_RangeDmg";

	public const string SPRITE_BUFF_RSPEED = "Icon_RangeSpeed";

	public const string SPRITE_PERK_ALLYHP = "Icon_AllyBonusHP";

	public const string SPRITE_PERK_ALLYXP = "Icon_AllyBonusXP";

	public const string SPRITE_PERK_FOOTPRINTS = "Icon_BurningFootprints";

	public const string SPRITE_PERK_DMGATKERS = "Icon_DamageAttackers";

	public const string SPRITE_PERK_EXPLODE = "Icon_ExplodeEnemiesOnKill";

	public const string SPRITE_PERK_LOWHEALTH = "Icon_LowHealthMoreDamage";

	public const string SPRITE_PERK_MOREENEMIES = "Icon_MoreEnemiesMoreDamage";

	public const string SPRITE_PERK_REFLECT = "Icon_ReflectProjectile";

	public const string SPRITE_PERK_HPPET = "Icon_RegenHPOnPetAttack";

	public const string SPRITE_PERK_SAMETARGETDMG = "Icon_SameTargetDamageAccumulate";

	public const string SPRITE_PERK_SEEKERARROW = "Icon_SeekerArrow";

	public const string SPRITE_PERK_SPIRITARROW = "Icon_SpiritArrow";

	public const string SPRITE_PERK_TELEPORT = "Icon_TeleportAttackers";

	public const string SPRITE_PERK_TRIPLEARROW = "Icon_TripleArrow";

	public const string SPRITE_PERK_WEAKENTARGET = "Icon_WeakenTargetForAllies";

	public const string SPRITE_PLAYER_ARROW_GREEN = "Ingame_playerdirectiongreen_icon";

	public const string SPRITE_PLAYER_ARROW_TEAL = "Ingame_playerdirectionteal_icon";

	public const string SPRITE_PLAYER_ARROW_ORANGE = "Ingame_playerdirectionorange_icon";

	public const string SPRITE_PLAYER_ARROW_PURPLE = "Ingame_playerdirectionpurple_icon";

	/// <summary>
	/// Clan sprite names use lower case and hyphens, unlike the other sprite names here.
	/// </summary>
	public const string SPRITE_CLAN_AMAYA = "clanIcon-amaya";
	public const string SPRITE_CLAN_EURA = "clanIcon-eura";
	public const string SPRITE_CLAN_NILO = "clanIcon-nilo";
	public const string SPRITE_CLAN_ZHONG = "clanIcon-zhong";
	#endregion

	#region Rewards Scene Constants
	/// <summary>
	/// The reward amounts are 3 tokens, the same count as LEVEL_UP_REWARD_GREENHEART_TOKENS_AMOUNT,
	/// and 200 gold.
	/// </summary>
	public const int REWARD_TOKENS_COUNT = 3;
	public const int REWARD_GOLD_COUNT = 200;
	public const string REWARD_POPUP_SEEN_KEY = "quickNavRewardsPopup";
	public const string REWARD_POPUP_QUICKNAV_COUNT = "quickNavEntryCount";
	#endregion

	#region Bond Scene Constants
	public const string BOND_SUBTRACTED_KEY = "bondWasSubtracted";
	#endregion

	/// <summary>
	/// The ALLO W_ ENEM y_ RESPAWN s_ IMMEDIATELY.
	/// </summary>
	public const bool ALLOW_ENEMY_RESPAWNS_IMMEDIATELY = false;

	#region Skill Tags
	/// <summary>
	/// Skill tag values are lower-case single words and need not match the constant names. For
	/// example, SKILL_TAG_PENGUIN_AVALANCHE holds "cascade" and SKILL_TAG_TIGER_AMBUSH holds
	/// "getoverhere".
	/// </summary>
	public const string SKILL_TAG_BURST = "burst";
	public const string SKILL_TAG_CHARGE = "charge";
	public const string SKILL_TAG_HEAL = "heal";
	public const string SKILL_TAG_THORNS = "wot";
	public const string SKILL_TAG_SAP = "stickysap";
	public const string SKILL_TAG_DECOY = "decoy";
	public const string SKILL_TAG_FOX_FRENZY = "foxspeed";
	public const string SKILL_TAG_FOX_TAIL = "foxtail";
	public const string SKILL_TAG_TIGER_AMBUSH = "getoverhere";
	public const string SKILL_TAG_TIGER_CLAW = "tigerclaw";
	public const string SKILL_TAG_PENGUIN_AVALANCHE = "cascade";
	public const string SKILL_TAG_PENGUIN_ICEBERG = "iceberg";
	public const string SKILL_TAG_KOMODO_EMBERSEED = "emberseed";
	public const string SKILL_TAG_KOMODO_POISON = "poisonchain";

	//Series 2 Skills
	public const string SKILL_TAG_AIMED_SHOT = "aimedshot";
	public const string SKILL_TAG_THUNDERSTORM = "thunderstorm";
	public const string SKILL_TAG_BANANA_TOSS = "bananatoss";
	public const string SKILL_TAG_LIFE_LEECH = "lifeleech";

	#endregion

	#region Mystery Box Tags
	/// <summary>
	/// As with the sound-delay keys, every value here equals its constant name.
	/// </summary>
	public const string MYSTERY_BOX_QTIER2_MULT = "MYSTERY_BOX_QTIER2_MULT";
	public const string MYSTERY_BOX_COMMON_CHANCE = "MYSTERY_BOX_COMMON_CHANCE";
	public const string MYSTERY_BOX_RARE_CHANCE = "MYSTERY_BOX_RARE_CHANCE";
	public const string MYSTERY_BOX_LEGENDARY_CHANCE = "MYSTERY_BOX_LEGENDARY_CHANCE";
	public const string MYSTERY_BOX_UNIQUE_CHANCE = "MYSTERY_BOX_UNIQUE_CHANCE";
	public const string MYSTERY_BOX_GHT_CHANCE = "MYSTERY_BOX_GHT_CHANCE";
	public const string MYSTERY_BOX_GHT_PRIZE = "MYSTERY_BOX_GHT_PRIZE";
	#endregion

	#region Multiplayer Colours
	/// <summary>
	/// The colours are '#RRGGBB' hex strings, one per player slot from 1 to 7.
	/// </summary>
	public const string MULTI_PLAYER_1_COLOUR = "#00E700";
	public const string MULTI_PLAYER_2_COLOUR = "#00D6FF";
	public const string MULTI_PLAYER_3_COLOUR = "#FFA500";
	public const string MULTI_PLAYER_4_COLOUR = "#D47AFF";
	public const string MULTI_PLAYER_5_COLOUR = "#FFD700";
	public const string MULTI_PLAYER_6_COLOUR = "#FF0059";
	public const string MULTI_PLAYER_7_COLOUR = "#000000";

	// Multiplayer 2.0
	public const string PUBLIC_GREENCLOAK_TEAM_COLOUR = "#41CB41";
	public const string PUBLIC_CONQUERORS_TEAM_COLOUR = "#BF50E9";
	public const string FRIEND_GREENCLOAK_TEAM_COLOUR = "#004900";
	public const string FRIEND_CONQUERORS_TEAM_COLOUR = "#600084";
	public const string FRIEND_NORMAL_NAME_COLOUR = "#840000";
	/// <summary>
	/// Both multiplayer modes use the same limit of 4.
	/// </summary>
	public const int MP_1_PLAYER_LIMIT = 4;
	public const int MP_2_PLAYER_LIMIT = 4;
	
	#endregion

	#region MULTIPLAYER
	public const bool ALLOW_CANCEL_FRIEND_INVITE_TO_MULTIPLAYER = false;
	#endregion

	#region COURTYARD

	/// <summary>
	/// All three courtyard switches are const true, so changing one requires rebuilding the code
	/// that reads it.
	/// </summary>
	public const bool LOAD_NEW_COURTYARD = true;
	public const bool USE_PHOTON_CHAT_IN_COURTYARD = true;

	public const bool USE_INTEREST_ZONES_IN_COURTYARD = true;

	public const string PHOTON_OFFLINE_ROOM_NAME = "Private Council";

	/// <summary>
	/// The courtyard icons share the 'MainMenu_Icon_' prefix; only the armoury name ends with a
	/// '2'.
	/// </summary>
	public const string CY_HOME_ICON = "MainMenu_Icon_Home";
	public const string CY_ARMOURY_ICON = "MainMenu_Icon_Armoury2";
	public const string CY_MERCHANT_ICON = "MainMenu_Icon_Merchant";
	public const string CY_QUESTS_ICON = "MainMenu_Icon_Quest";
	public const string CY_SKILLS_ICON = "MainMenu_Icon_Skills";
	public const string CY_LAIR_ICON = "MainMenu_Icon_Lair";

	#endregion

	#region IBOOKS

	public const string IBOOKS_BOOK_1_LINK = "https://itunes.apple.com/book/id763690325?mt=11";
	public const string IBOOKS_BOOK_2_LINK = "https://itunes.apple.com/book/id784461327?mt=11";
	public const string IBOOKS_BOOK_3_LINK = "https://itunes.apple.com/book/id784461347?mt=11";
	public const string IBOOKS_BOOK_4_LINK = "https://itunes.apple.com/book/id804529251?mt=11";
	public const string IBOOKS_BOOK_5_LINK = "https://itunes.apple.com/book/id824854471?mt=11";
	public const string IBOOKS_BOOK_6_LINK = "https://itunes.apple.com/book/id881609413?mt=11";
	public const string IBOOKS_BOOK_7_LINK = "https://itunes.apple.com/book/id913333816?mt=11";

	/// <summary>
	/// Each ID repeats the number inside the matching IBOOKS_BOOK_n_LINK, so a link and its ID must
	/// be changed together. APPLE_APPID is separate from the seven books.
	/// </summary>
	public const string IBOOKS_BOOK1_ID = "763690325";
	public const string IBOOKS_BOOK2_ID = "784461327";
	public const string IBOOKS_BOOK3_ID = "784461347";
	public const string IBOOKS_BOOK4_ID = "804529251";
	public const string IBOOKS_BOOK5_ID = "824854471";
	public const string IBOOKS_BOOK6_ID = "881609413";
	public const string IBOOKS_BOOK7_ID = "913333816";
	public const string APPLE_APPID = "914043165";

	#endregion

	#region GOOGLE PLAY BOOKS

	/// <summary>
	/// Each link carries the book's store id in its 'id' query parameter; links 6 and 7 also add a
	/// language parameter.
	/// </summary>
	public const string GOOGLE_BOOK_1_LINK = "https://play.google.com/store/books/details/Brandon_Mull_Spirit_Animals_Book_1_Wild_Born?id=YrIS5GbfC5AC";
	public const string GOOGLE_BOOK_2_LINK = "https://play.google.com/store/books/details/Maggie_Stiefvater_Spirit_Animals_Book_2_Hunted?id=XYOxAAAAQBAJ";
	public const string GOOGLE_BOOK_3_LINK = "https://play.google.com/store/books/details/Garth_Nix_Spirit_Animals_Book_3_Blood_Ties?id=3YEpAgAAQBAJ";
	public const string GOOGLE_BOOK_4_LINK = "https://play.google.com/store/books/details/Shannon_Hale_Spirit_Animals_Book_4_Fire_and_Ice?id=d77pAgAAQBAJ";
	public const string GOOGLE_BOOK_5_LINK = "https://play.google.com/store/books/details/Tui_T_Sutherland_Spirit_Animals_Book_5_Against_the?id=RYNzAwAAQBAJ";
	public const string GOOGLE_BOOK_6_LINK = "https://play.google.com/store/books/details/Eliot_Schrefer_Spirit_Animals_Book_6_Rise_and_Fall?id=SFH2AwAAQBAJ&hl=en";
	public const string GOOGLE_BOOK_7_LINK = "https://play.google.com/store/books/details/Marie_Lu_Spirit_Animals_Book_7_The_Evertree?id=53XCBAAAQBAJ&hl=en";

	#endregion

	#region MOBILE SCRIPTS

	public const string TOUCH_TUTE_DONE_KEY = "ppQuestTouchTute";

	public const string NEWSLETTER_MEDAL_KEY = "SA_WEB_6";

	public const string PPREFS_PHOTOSAFTERSAVE = "_PhotosAfterSave";

	#endregion

	#region UNITY CLOUD BUILD REQUIRED FILES

	/// <summary>
	/// Both folder names begin with '/', so they can be appended straight to a path that has no
	/// trailing slash.
	/// </summary>
	public const string ASSET_BUNDLE_BUILD_TOOL_FOLDER = "/BuildToolAssetBundles";
	public const string ASSET_BUNDLE_DATABASE_TOOL_FOLDER = "/DatabaseToolAssetBundles";

	#endregion

	#region GRAPHICS QUALITY CHANGES

	public const bool APPLY_GRAPHICS_QUALITY_CHANGE_IMMEDIATELY = true;

	#endregion

	#region PIN EVENTS
	public const bool ALLOW_MULTIPLE_UNIQUE_EVENT_AWARDS_AT_QUEST_COMPLETION = false;
	/// <summary>
	/// Award levels rise by 5, from 55 to 75, and each level is paired with the item tag on the
	/// line below it. All of them lie above SHOW_PLAYER_CAPTAIN_BADGE_AT_LEVEL, which is 50.
	/// </summary>
	public const int UNIQUE_EVENT__AWARD_CAPTAIN_GLOVES_AT_LEVEL = 55;
	public const string UNIQUE_EVENT_AWARD_ITEM_TAG__CAPTAIN_GLOVES = "Captains_Plate_Gauntlets";

	public const int UNIQUE_EVENT__AWARD_CAPTAIN_BOOTS_AT_LEVEL = 60;
	public const string UNIQUE_EVENT_AWARD_ITEM_TAG__CAPTAIN_BOOTS = "Captains_Plate_Sabatons";

	public const int UNIQUE_EVENT__AWARD_CAPTAIN_PANTS_AT_LEVEL = 65;
	public const string UNIQUE_EVENT_AWARD_ITEM_TAG__CAPTAIN_PANTS = "Captains_Plate_Greaves";

	public const int UNIQUE_EVENT__AWARD_CAPTAIN_CHEST_AT_LEVEL = 70;
	public const string UNIQUE_EVENT_AWARD_ITEM_TAG__CAPTAIN_CHEST = "Captains_Platemail";

	public const int UNIQUE_EVENT__AWARD_CAPTAIN_CLOAK_AT_LEVEL = 75;
	public const string UNIQUE_EVENT_AWARD_ITEM_TAG__CAPTAIN_CLOAK = "Captains_Cloak";
	#endregion

}
