/// <summary>
/// String constants naming the fields of saved player and server data, grouped by constant-name
/// prefix into server time, user, account, currency, character, website status and achievement
/// keys. Every value is distinct, so each string maps back to exactly one constant. Being const,
/// the values are fixed at compile time and copied into any code that uses them, so changing a
/// string requires rebuilding those callers.
/// </summary>
public sealed class SaveDataFieldKeys
{
	/// <summary>
	/// Holds no state; members are reached through the type name, so an instance is never needed.
	/// </summary>
	public SaveDataFieldKeys() {}

	public const string KEY_SERVER_TIME = "server_time";
	
	/// <summary>
	/// The prefix lives only in the constant names; the strings themselves are bare, such as "user"
	/// or "play_time".
	/// </summary>
	public const string KEY_USER_ROOT = "user";
	public const string KEY_USER_GAME_STATUS = "game_status";
	public const string KEY_USER_GAME_SETTINGS = "game_settings";
	public const string KEY_USER_OBSTACLE_COURSE_HIGH_SCORE = "obstacle_course_high_score";
	public const string KEY_USER_QUESTS_COMPLETED_TOTAL = "quests_completed_total";
	public const string KEY_USER_PLAY_TIME = "play_time";
	public const string KEY_USER_ENEMIES_DEFEATED = "enemies_defeated";
	public const string KEY_USER_LAST_BONUS_AT = "last_bonus_at";
	
	public const string KEY_ACCOUNT_DATA_USER_NAME = "username";
	public const string KEY_ACCOUNT_DATA_USER_PASSWORD = "password";
	
	public const string KEY_CURRENCY_AMOUNT_GOLD = "gold_amount";
	public const string KEY_CURRENCY_AMOUNT_GREENHEART_TOKENS = "greenheart_tokens_amount";
	public const string KEY_CHARACTER_ROOT = "character";
	public const string KEY_CHARACTER_ACTIVE_FLAG = "active";
	public const string KEY_CHARACTER_LAST_UPDATED_DATETIME = "updated_at";
	public const string KEY_CHARACTER_ID = "id";
	public const string KEY_CHARACTER_NAME = "name";
	public const string KEY_CHARACTER_PRIMARY_FLAG = "primary";
	public const string KEY_CHARACTER_PET_NAME = "pet_name";
	public const string KEY_CHARACTER_PET_TYPE = "pet_type";
	public const string KEY_CHARACTER_BOND_LEVEL = "bond_level";
	public const string KEY_CHARACTER_MAX_BOND_LEVEL = "max_bond_level";
	public const string KEY_CHARACTER_LEVEL = "level";
	/// <summary>
	/// Two separate strings, "savegame" and "data"; swapping these constants reads a different
	/// field.
	/// </summary>
	public const string KEY_CHARACTER_SAVEGAME = "savegame";
	public const string KEY_CHARACTER_SAVE_GAME_DATA = "data";
	public const string KEY_CHARACTER_APPEARANCE = "appearance";
	public const string KEY_CHARACTER_EQUIPMENT_SLOTS = "equipment_slots";
	public const string KEY_CHARACTER_PET_EQUIPMENT_SLOTS = "pet_equipment_slots";
	public const string KEY_CHARACTER_EQUIPPED_SKILLS = "equipped_skills";
	public const string KEY_CHARACTER_UNLOCKED_SKILLS = "unlocked_skills";
	public const string KEY_CHARACTER_INVENTORY = "inventory";
	public const string KEY_CHARACTER_FORTITUDE = "fortitude";
	public const string KEY_CHARACTER_WEAPON_DAMAGE = "weapon_damage";
	public const string KEY_CHARACTER_WEAPON_SPEED = "weapon_speed";
	public const string KEY_CHARACTER_RANGED_DAMAGE = "ranged_damage";
	public const string KEY_CHARACTER_RANGED_SPEED = "ranged_speed";
	public const string KEY_CHARACTER_CRITICAL_HIT = "critical_hit";
	public const string KEY_CHARACTER_MOVEMENT = "movement";
	public const string KEY_CHARACTER_ARMOR = "armor";
	public const string KEY_CHARACTER_AVATAR_ROOT = "avatar";
	public const string KEY_CHARACTER_AVATAR_URL = "url";
	public const string KEY_CHARACTER_UNIQUE_EVENT_DATA = "unique_event_data";
	
	public const string KEY_WEBSITE_STATUS_ROOT = "website_status";
	public const string KEY_WEBSITE_STATUS_PRIORITY = "priority";
	public const string KEY_WEBSITE_STATUS_DESCRIPTION = "description"; 
	
	/// <summary>
	/// These values differ only by a trailing s, so using one constant in place of the other still
	/// compiles.
	/// </summary>
	public const string KEY_ACHIEVEMENT_ROOT = "achievement";
	public const string KEY_ACHIEVEMENT_MULTIMEDAL_ROOT = "achievements";
	
	/// <summary>
	/// The value is "achievable_id", which the constant name does not spell out.
	/// </summary>
	public const string KEY_ACHIEVEMENT_ID = "achievable_id";
	public const string KEY_ACHIEVEMENT_PROGRESS = "progress";
}
