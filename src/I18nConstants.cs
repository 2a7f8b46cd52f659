/// <summary>
/// Holds the tag names used to look up translated strings, and maps equipment slots and skill types
/// to their translated labels. Each lookup turns a tag name into a tag through the manager, then
/// asks the manager for that tag's string in the requested case. Both mapping methods always ask
/// for CamelCase.
/// </summary>
public class I18nConstants  
{
	public const string I18N_TAG_NAVIGATION = "Greenhaven"; 
	/// <summary>
	/// This constant and the next both hold "Quests", so they resolve to the same tag.
	/// </summary>
	public const string I18N_TAG_QUESTMASTER = "Quests";
	public const string I18N_TAG_QUESTMASTER2 = "Quests";
	public const string I18N_TAG_MYARMOURY = "MyArmoury";
	public const string I18N_TAG_MYSKILLS = "MySkills";
	public const string I18N_TAG_COURTYARD = "Courtyard";
	public const string I18N_TAG_MERCHANT = "Merchant";
	public const string I18N_TAG_LIBRARY = "Library";
	public const string I18N_TAG_MAINMENU = "MainMenu";

	public const string I18N_TAG_WEAPON = "MeleeWeapons";
	public const string I18N_TAG_HEAD = "Head";
	public const string I18N_TAG_HANDS = "Hands";
	public const string I18N_TAG_FEET = "Feet";
	public const string I18N_TAG_CHEST = "Chest";
	public const string I18N_TAG_LEGS = "Legs";
	public const string I18N_TAG_CLOAK = "Cloak";
	public const string I18N_TAG_PETBODY = "PetBody";
	public const string I18N_TAG_PETHEAD = "PetHead";
	/// <summary>
	/// Used for the ANIMAL equipment slot and for the ANIMAL skill type, so both show the same
	/// label.
	/// </summary>
	public const string I18N_TAG_ANIMAL = "AnimalArmor";
	public const string I18N_TAG_RANGED_WEAP = "RangedWeapons";
	public const string I18N_TAG_TALISMAN = "Talismans";

	public const string I18N_TAG_CLASSSKILL = "ClassSkill";
	public const string I18N_TAG_VICTORY = "Victory";
	public const string I18N_TAG_DUNGEONCOMPLETE = "DungeonComplete";
	public const string I18N_TAG_DEFEATED = "Defeated";

	public const string I18N_TAG_ATTACK = "Attack";
	/// <summary>
	/// The DEFENSIVE skill type looks up the tag spelled "Defense".
	/// </summary>
	public const string I18N_TAG_DEFENCE = "Defense";
	public const string I18N_TAG_POTIONS = "Potions";

	/// <summary>
	/// a_TextCase defaults to None. The result is whatever string the manager returns for the tag
	/// that GetI18nTag finds under this name.
	/// </summary>
	public static string GetTranslatedText(string a_Constant, TextCase a_TextCase = TextCase.None)
	{
		I18nTag tag = I18nManager.GetI18nTag(a_Constant);
		return I18nManager.GetTranslatedString(tag, a_TextCase);
	}

	/// <summary>
	/// Each listed slot maps to exactly one tag constant; WEAPON, for example, becomes the
	/// CamelCase text of MeleeWeapons.
	/// </summary>
	public static string GetTranslatedTextEquipmentEnum(EquipmentSlot a_Slot)
	{
		switch(a_Slot)
		{
			case EquipmentSlot.WEAPON: 
				return GetTranslatedText(I18N_TAG_WEAPON, TextCase.CamelCase);
			case EquipmentSlot.HANDS:
				return GetTranslatedText(I18N_TAG_HANDS, TextCase.CamelCase);
			case EquipmentSlot.FEET:
				return GetTranslatedText(I18N_TAG_FEET, TextCase.CamelCase);
			case EquipmentSlot.CHEST:
				return GetTranslatedText(I18N_TAG_CHEST, TextCase.CamelCase);
			case EquipmentSlot.LEGS:
				return GetTranslatedText(I18N_TAG_LEGS, TextCase.CamelCase);
			case EquipmentSlot.CAPE:
				return GetTranslatedText(I18N_TAG_CLOAK, TextCase.CamelCase);
			case EquipmentSlot.ANIMAL:
				return GetTranslatedText(I18N_TAG_ANIMAL, TextCase.CamelCase);
			case EquipmentSlot.RANGED_WEAPON:
				return GetTranslatedText(I18N_TAG_RANGED_WEAP, TextCase.CamelCase);
			case EquipmentSlot.TALISMAN:
				return GetTranslatedText(I18N_TAG_TALISMAN, TextCase.CamelCase);
		}
		
		// Any slot not listed above gives blank text rather than a translated label.
		return string.Empty;
	}

	/// <summary>
	/// An unlisted skill type falls back to the generic MySkills label instead of an empty string,
	/// unlike the slot mapping above.
	/// </summary>
	public static string GetTranslatedSkillType(DatabaseSkill.SkillType a_Type)
	{
		switch(a_Type)
		{
			case DatabaseSkill.SkillType.OFFENSIVE:
				return GetTranslatedText(I18N_TAG_ATTACK, TextCase.CamelCase);
			case DatabaseSkill.SkillType.DEFENSIVE:
				return GetTranslatedText(I18N_TAG_DEFENCE, TextCase.CamelCase);
			case DatabaseSkill.SkillType.POTION:
				return GetTranslatedText(I18N_TAG_POTIONS, TextCase.CamelCase);
			case DatabaseSkill.SkillType.ANIMAL:
				return GetTranslatedText(I18N_TAG_ANIMAL, TextCase.CamelCase);
			case DatabaseSkill.SkillType.CLASS_SKILL:
				return GetTranslatedText(I18N_TAG_CLASSSKILL, TextCase.CamelCase);
		}
		
		return GetTranslatedText(I18N_TAG_MYSKILLS, TextCase.CamelCase);
	}
}
