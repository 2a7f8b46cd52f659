/// <summary>
/// Holds build settings as constants and static arrays: version strings, the bundle identifier, the
/// target group, the debug level, extra defines and the names of the scenes in the build. The const
/// values are fixed when the code is compiled. The static arrays are neither readonly nor copied,
/// so any code can change their entries at run time.
/// </summary>
public class jalvibexBuildInfo
{
/// <summary>
/// Because this is a const bool, a branch that tests it is settled when compiling, and the other
/// branch never runs.
/// </summary>
public const bool SHOW_DEBUG = true;
	
/// <summary>
/// FULL_BUILD_VERSION is this three-part version with a fourth part added.
/// </summary>
public const string BUNDLE_VERSION = "1.6.6";
public const string FULL_BUILD_VERSION = "1.6.6.1";
public const string BUNDLE_IDENTIFIER = "com.example.spiritanimals";
public const string BUILD_TARGET_GROUP_STRING = "Android";
public const string PHOTON_VERSION = "1.9.0";
public const string VERSION_CONTROL_REVISION = "fdd7493f";
/// <summary>
/// Stored as a string, so a caller that needs the number must parse it first.
/// </summary>
public const string ANDROID_BUNDLE_VERSION_CODE = "10600601";
public const int DEBUG_LEVEL = 10;
public const IAPDefineType IAP_TYPE = IAPDefineType.iOS;
/// <summary>
/// Empty, so any loop over the debug groups does nothing.
/// </summary>
public static string[] DEBUG_GROUPS = new string[]
{
};
/// <summary>
/// Holds a single extra define.
/// </summary>
public static string[] OTHER_DEFINES = new string[]
{
	"FULL_BUILD",
};
/// <summary>
/// Holds bare scene names, with no paths or file extensions. Letter case varies between entries, as
/// in niloDesertBoss next to NiloDesert_3Way_01, so any lookup must match case exactly. Most
/// regional pieces follow a Region_Shape_Number pattern, and some add an L or R before the number.
/// </summary>
public static string[] SCENES_IN_BUILD = new string[]
{
	"scAndroidOBBLoader",
	"scPreMainMenu",
	"scMainMenu",
	"scBlank",
	"scGameLevel_Dungeon",
	"scGameLevel_Room",
	"scCharacterCustomiser",
	"scCharacterSelection",
	"scGreenCloak_Courtyard",
	"scPetLair",
	"scTutorial",
	"Multiplayer01",
	"Multiplayer02",
	"Multiplayer03",
	"TreasureRoom",
	"niloDesertBossForScorpion",
	"amayaJungleBoss",
	"euraCliffBoss",
	"euraPineBoss",
	"niloDesertBoss",
	"zhongForestBoss",
	"euraCourtyardBoss",
	"SARunnerGame",
	"AmayaJungle_3Way_L_01",
	"AmayaJungle_3Way_R_01",
	"AmayaJungle_3Way_R_02",
	"AmayaJungle_Corner_L_01",
	"AmayaJungle_Corner_R_01",
	"AmayaJungle_Corner_R_02",
	"AmayaJungle_Deadend_L_01",
	"AmayaJungle_Deadend_R_01",
	"AmayaJungle_End_L_01",
	"AmayaJungle_End_R_01",
	"AmayaJungle_Start_01",
	"AmayaJungle_Straight_01",
	"AmayaJungle_Straight_02",
	"AmayaPatagonia_3Way_01",
	"AmayaPatagonia_3Way_02",
	"AmayaPatagonia_Corner_01",
	"AmayaPatagonia_Corner_02",
	"AmayaPatagonia_Deadend_01",
	"AmayaPatagonia_Deadend_02",
	"AmayaPatagonia_End_01",
	"AmayaPatagonia_End_02",
	"AmayaPatagonia_Start_01",
	"AmayaPatagonia_Straight_01",
	"AmayaPatagonia_Straight_02",
	"EuraCliffs_3Way_L_01",
	"EuraCliffs_3Way_R_01",
	"EuraCliffs_3Way_R_02",
	"EuraCliffs_Corner_L_01",
	"EuraCliffs_Corner_R_01",
	"EuraCliffs_Corner_R_02",
	"EuraCliffs_Deadend_L_01",
	"EuraCliffs_Deadend_L_02",
	"EuraCliffs_Deadend_R_01",
	"EuraCliffs_End_L_01",
	"EuraCliffs_End_L_02",
	"EuraCliffs_Start_01",
	"EuraCliffs_Start_02",
	"EuraCliffs_Straight_01",
	"EuraCliffs_Straight_02",
	"EuraPine_3Way_01",
	"EuraPine_3Way_02",
	"EuraPine_3Way_03",
	"EuraPine_Corner_01",
	"EuraPine_Corner_02",
	"EuraPine_Corner_03",
	"EuraPine_Deadend_01",
	"EuraPine_Deadend_02",
	"EuraPine_End_01",
	"EuraPine_Start_01",
	"EuraPine_Start_02",
	"EuraPine_Straight_01",
	"EuraPine_Straight_02",
	"EuraPine_Straight_03",
	"NiloDesert_3Way_01",
	"NiloDesert_3Way_02",
	"NiloDesert_Corner_01",
	"NiloDesert_Corner_02",
	"NiloDesert_Deadend_01",
	"NiloDesert_Deadend_02",
	"NiloDesert_End_01",
	"NiloDesert_End_02",
	"NiloDesert_Start_01",
	"NiloDesert_Straight_01",
	"NiloDesert_Straight_02",
	"NiloSavannah_3Way_01",
	"NiloSavannah_3Way_02",
	"NiloSavannah_Corner_01",
	"NiloSavannah_Corner_02",
	"NiloSavannah_Deadend_01",
	"NiloSavannah_Deadend_02",
	"NiloSavannah_End_01",
	"NiloSavannah_End_02",
	"NiloSavannah_Start_01",
	"NiloSavannah_Straight_01",
	"NiloSavannah_Straight_02",
	"ZhongForest_3Way_01",
	"ZhongForest_3Way_02",
	"ZhongForest_Corner_01",
	"ZhongForest_Corner_02",
	"ZhongForest_Deadend_01",
	"ZhongForest_Deadend_02",
	"ZhongForest_End_01",
	"ZhongForest_End_02",
	"ZhongForest_Start_01",
	"ZhongForest_Straight_01",
	"ZhongForest_Straight_02",
	"ZhongMountain_3Way_01",
	"ZhongMountain_Corner_01",
	"ZhongMountain_Corner_02",
	"ZhongMountain_Deadend_01",
	"ZhongMountain_End_01",
	"ZhongMountain_Start_01",
	"ZhongMountain_Start_02",
	"ZhongMountain_Straight_01",
	"niloWildebeestBoss",
	"sadreUndergroundBoss",
	"SadreUnderground_3Way_L_01",
	"SadreUnderground_3Way_L_02",
	"SadreUnderground_3Way_R_01",
	"SadreUnderground_3Way_R_02",
	"SadreUnderground_Corner_L_01",
	"SadreUnderground_Corner_L_02",
	"SadreUnderground_Corner_R_01",
	"SadreUnderground_Corner_R_02",
	"SadreUnderground_Deadend_L_01",
	"SadreUnderground_Deadend_L_02",
	"SadreUnderground_Deadend_R_01",
	"SadreUnderground_Deadend_R_02",
	"SadreUnderground_End_L_01",
	"SadreUnderground_End_R_01",
	"SadreUnderground_Start_01",
	"SadreUnderground_Straight_01",
	"SadreUnderground_Straight_02",
	"SadreUnderground_Straight_03",
};
}
