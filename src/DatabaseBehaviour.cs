/*
 * Defines one behaviour record in the game database: a tag, a name, a description, a list of skill
 * tags, the behaviour class it uses (an enum value) and a dictionary of tuning values. Records
 * round-trip through a string-keyed dictionary. SaveToDictionary adds these fields to the base
 * dictionary, and LoadFromDictionary runs the base loader first and then reads them back, keeping
 * the previous skill tags and values when those entries are missing or null. The enum is stored as
 * its integer value, and GetComponentNameString maps an enum value to a component type name.
 * IsSameAs, the copy constructor and CompareTo add field equality, duplication and ordering by tag
 * on top of the base class.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections.Generic;

[System.Serializable]
public class DatabaseBehaviour : DatabaseBaseObject
{
    // Enums
    //////////////////////////////
    public enum BehaviourClassNames
    {
        /// <summary>
        /// Values count up from zero in declaration order and are saved as integers, so a saved 6
        /// loads as CHARGE. Inserting a member in the middle shifts every later value and changes
        /// what existing saved data means, so new members belong just before COUNT.
        /// </summary>
        NONE = 0,
        FOLLOW,
        PET_MELEE_ATK,
        BOSS_MELEE_ATK,
        MOB_MELEE_ATK,
        RANGED_ATK,
        CHARGE,
        ELEPHANT_DUNK,
        HEAL_SELF,
        WANDER,
        WALL_THORNS,
        SALA_BREATH1,
        SALA_BREATH2,
        SALA_TRAIL,
        CONQ_SINK,
        SCORP_DUNK,
        MONKEY_SMALL_ROCK_TOSS,
        MONKEY_LARGE_ROCK_TOSS,
        MONKEY_CALL_OF_THE_WILD,
        MONKEY_ESCAPING_JUMP,
        RHINO_HORN_ATTACK,
        RHINO_CHARGE,
        BEAR_ROAR,
        KITTY_CAT_FURY,
        DRINA_POISON_ARROW,
        DEVIN_GENERIC,
        FIRE_TRAIL,
        CALL_WILD,
		WAYPOINT_WANDER,
		JUNGLE_IDLE,
        RANGED_ATK_GC,

        // Player Skills
        PLAYERSKILL_AIMED_SHOT,
        PLAYERSKILL_SNARE,
        PLAYERSKILL_BLIZZARD,
        PLAYERSKILL_SCORCH,
        PLAYERSKILL_FRENZY,
        PLAYERSKILL_SLY_ILLUSION,
        PLAYERSKILL_PROVOKE,
        PLAYERSKILL_ICE_PRISON,
        PLAYERSKILL_DRAIN_LIFE,
        PLAYERSKILL_POISON,
        PLAYERSKILL_THUNDERSTORM,
        PLAYERSKILL_WILD_SWING,
        PLAYERSKILL_WAR_CRY,
        PLAYERSKILL_CHARGE,
        PLAYERSKILL_DECOY,
        PLAYERSKILL_HEAL,
        PLAYERSKILL_STICKY_SAP,
        PLAYERSKILL_THORN_GROWTH,

        /// <summary>
        /// COUNT equals the number of real members before it (49 here, counting NONE). Like NONE
        /// and INVALID, it has no case in GetComponentNameString.
        /// </summary>
        COUNT,
        /// <summary>
        /// INVALID is set explicitly to -1, so it is never equal to any counted value or to COUNT.
        /// </summary>
        INVALID = -1,
    }

    // Member Vars
    //////////////////////////////
    private string m_BehaviourTag = string.Empty;

    /// <summary>
    /// Every string field starts as empty rather than null, so a new record can be saved, printed
    /// and compared before any setter runs.
    /// </summary>
    private string m_BehaviourDesc = string.Empty;

    private string m_BehaviourName = string.Empty;

    private List<string> m_SkillTags = new List<string>();

    /// <summary>
    /// Defaults to NONE (0) until it is set or loaded.
    /// </summary>
    private BehaviourClassNames m_ComponentName;

    /// <summary>
    /// Values are typed object and compared with object.Equals in IsSameAs, so the type each value
    /// has after loading affects equality.
    /// </summary>
    private Dictionary<string, object> m_BehaviourValues = new Dictionary<string, object>(); 

    //-----------
    // Constructors
    public DatabaseBehaviour() : base()
    {

    }

    /// <summary>
    /// Builds an independent copy of the strings, the enum and the skill-tag list. The values
    /// dictionary is a new dictionary, but its value objects are shared with the source.
    /// </summary>
    public DatabaseBehaviour(DatabaseBehaviour other) : base(other)
    {
        m_BehaviourTag = other.m_BehaviourTag;
        m_BehaviourName = other.m_BehaviourName;
        m_BehaviourDesc = other.m_BehaviourDesc;
        m_ComponentName = other.m_ComponentName;

        m_SkillTags = new List<string>();
        foreach (string tag in other.m_SkillTags)
        {
            // Each tag is rebuilt from its characters, so the copy's list holds new string
            // instances with the same text.
            m_SkillTags.Add(new string(tag.ToCharArray()));
        }

        // Adding or removing keys on the copy leaves the source alone, but a mutable value such as
        // an array is the same instance in both.
        m_BehaviourValues = new Dictionary<string, object>(other.m_BehaviourValues);
    }

    /// <summary>
    /// Returns false as soon as one field differs. Only when every field here matches does the
    /// result come from base.IsSameAs.
    /// </summary>
    public override bool IsSameAs(DatabaseBaseObject baseOther)
    {
        DatabaseBehaviour other = baseOther as DatabaseBehaviour;
        if (other == null)
        {
            return false;
        }
        if (m_BehaviourTag != other.m_BehaviourTag)
        {
            return false;
        }
        if (m_BehaviourName != other.m_BehaviourName)
        {
            return false;
        }
        if (m_BehaviourDesc != other.m_BehaviourDesc)
        {
            return false;
        }
        if (m_ComponentName != other.m_ComponentName)
        {
            return false;
        }
        // Skill tags must match in count and in order, so ["a","b"] and ["b","a"] are unequal.
        if (m_SkillTags.Count != other.m_SkillTags.Count)
        {
            return false;
        }
        for (int i = 0; i < m_SkillTags.Count; i++)
        {
            if (m_SkillTags[i] != other.m_SkillTags[i])
            {
                return false;
            }
        }

        // The key counts are checked first, so the loop below only needs to look one way: every
        // key here must exist in the other with an equal value.
        if (m_BehaviourValues.Count != other.m_BehaviourValues.Count)
        {
            return false;
        }
        foreach (var kvp in m_BehaviourValues)
        {
            object otherVal;
            if (other.m_BehaviourValues.TryGetValue(kvp.Key, out otherVal) == false)
            {
                return false;
            }
            // object.Equals falls back to reference equality for arrays and dictionaries, so two
            // separately loaded arrays with the same contents compare unequal.
            if (object.Equals(kvp.Value, otherVal) == false)
            {
                return false;
            }
        }

        return base.IsSameAs(baseOther);
    }

    /// <summary>
    /// The log warnings in LoadFromDictionary use this text, so it shows the tag and name as they
    /// were at the time of the warning.
    /// </summary>
    public override string ToString()
    {
        return "Behaviour - {Tag = " + m_BehaviourTag + ", Name = " + m_BehaviourName + "}";
    }

    /// <summary>
    /// Saves to dictionary.
    /// </summary>
    /// <returns>The to dictionary.</returns>
    public override Dictionary<string, object> SaveToDictionary()
    {
        // The base fields are written first and this record's keys are added to the same
        // dictionary. The key names must match the ones LoadFromDictionary reads.
        Dictionary<string, object> jsonDict = base.SaveToDictionary();

        // Save everything!
        jsonDict["behaviourTag"] = m_BehaviourTag;
        jsonDict["behaviourDesc"] = m_BehaviourDesc;
        jsonDict["behaviourName"] = m_BehaviourName;
        // The live list and dictionary are stored, not copies, so changes made through the
        // returned dictionary reach this record.
        jsonDict["skillTags"] = m_SkillTags;
        // The enum is stored as an int, which is why the declaration order of BehaviourClassNames
        // matters.
        jsonDict["componentName"] = (int)m_ComponentName;
        jsonDict["behaviourValues"] = m_BehaviourValues;

        return jsonDict;
    }

    /// <summary>
    /// Loads the from dictionary.
    /// </summary>
    /// <param name="jsonDict">Json dict.</param>
    public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
    {
        // Any exception is caught and logged. Fields assigned before the failure keep their new
        // values, and later fields keep their old ones.
        try
        {
            // Do base init
            base.LoadFromDictionary(jsonDict, mainThread);

            // Convert dictionary data to object data
            m_BehaviourTag = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "behaviourTag", string.Empty, true);
            m_BehaviourName = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "behaviourName", string.Empty, true);
            m_BehaviourDesc = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "behaviourDesc", string.Empty, true);
            int componentNameAsInt = DatabaseBaseObject.GetValueFromDict<int>(jsonDict, "componentName", (int)BehaviourClassNames.NONE, true);
            // The integer is cast without a range check. A value such as 99 becomes an enum value
            // with no name, and GetComponentNameString returns an empty string for it.
            m_ComponentName = (BehaviourClassNames)componentNameAsInt;

            // Without the key, the existing skill tags stay as they are.
            if (jsonDict.ContainsKey("skillTags"))
            {
                string[] skillTags = DatabaseBaseObject.GetValueFromDict<string[]>(jsonDict, "skillTags", new string[0], false);
                if (skillTags != null)
                {
                    // The old tags are cleared only once a non-null array has been read, so a
                    // failed or null read keeps the previous list.
                    m_SkillTags.Clear();
                    for (int i = 0; i < skillTags.Length; i++)
                    {
                        // Null entries are skipped with a warning, so the loaded list can be
                        // shorter than the saved array.
                        if (skillTags[i] != null)
                        {
                            m_SkillTags.Add(skillTags[i]);
                        }
                        else
                        {
                            Debug.LogWarning("Skill Tag [" + i + "] for skill [" + this.ToString() + "] is NOT a string array! It is [" + skillTags[i] + "].");
                        }
                    }
                }
            }
                
            // Unlike the fields above, a missing or null value leaves the current dictionary in
            // place.
            Dictionary<string, object> behaviourvalues = DatabaseBaseObject.GetValueFromDict<Dictionary<string, object>>(jsonDict, "behaviourValues", null, false);
            if (behaviourvalues != null)
            {
                // The loaded dictionary instance is adopted directly, so it is shared with whoever
                // owns the input dictionary.
                m_BehaviourValues = behaviourvalues;
            }
            
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning("Error parsing data from json dict for class [" + this.ToString() + "] with error:\n" + ex);
        }
    }

    //-----------
    // Methods
    public string GetBehaviourTag()
    {
        return m_BehaviourTag;
    }
    public string GetBehaviourName()
    {
        return m_BehaviourName;
    }
    public string GetBehaviourDesc()
    {
        return m_BehaviourDesc;
    }
    public List<string> GetSkillTags()
    {
        // Returns the live list. Edits made through it change this record, and so does
        // AddSkillTag.
        return m_SkillTags;
    }
    public BehaviourClassNames GetComponentName()
    {
        return m_ComponentName;
    }
    public Dictionary<string, object> GetBehaviourValues()
    {
        // Returns the live dictionary, the same instance that SaveToDictionary stores.
        return m_BehaviourValues;
    }

    public void SetBehaviourTag(string a_BehaviourTag)
    {
        m_BehaviourTag = a_BehaviourTag;
    }
    public void SetBehaviourDesc(string a_BehaviourDesc)
    {
        m_BehaviourDesc = a_BehaviourDesc;
    }
    public void SetBehaviourName(string a_BehaviourName)
    {
        m_BehaviourName = a_BehaviourName;
    }
    public void SetSkillTags(List<string> a_SkillTags)
    {
        // Stores the caller's list itself, so the caller's later edits show up here.
        m_SkillTags = a_SkillTags;
    }
    public void AddSkillTag(string a_SkillTag)
    {
        m_SkillTags.Add(a_SkillTag);
    }
    public void SetComponentName(BehaviourClassNames a_ComponentName)
    {
        m_ComponentName = a_ComponentName;
    }
    public void SetBehaviourValues(Dictionary<string, object> a_BehaviourValues)
    {
        // Keeps a reference to the caller's dictionary without copying it.
        m_BehaviourValues = a_BehaviourValues;
    }

    /// <summary>
    /// Maps each behaviour member to a type name string. NONE, COUNT, INVALID and any uncounted
    /// integer reach the default and return an empty string, so callers can check for empty to
    /// detect "no component".
    /// </summary>
    public static string GetComponentNameString(BehaviourClassNames a_ClassName)
    {
        switch (a_ClassName)
        {
            case BehaviourClassNames.BOSS_MELEE_ATK:
                return "BossMeleeAtkBehaviour";
            case BehaviourClassNames.CHARGE:
                return "ChargeBehaviour";
            case BehaviourClassNames.FOLLOW:
                return "FollowBehaviour";
            case BehaviourClassNames.HEAL_SELF:
                return "HealSelfBehaviour";
            case BehaviourClassNames.MOB_MELEE_ATK:
                return "MobMeleeAtkBehaviour";
            case BehaviourClassNames.PET_MELEE_ATK:
                return "PetMeleeAtkBehaviour";
            case BehaviourClassNames.RANGED_ATK:
                return "RangedAttackBehaviour";
            case BehaviourClassNames.WALL_THORNS:
                return "WallOfThornsBehaviour";
            case BehaviourClassNames.WANDER:
                return "WanderBehaviour";
            case BehaviourClassNames.ELEPHANT_DUNK:
                return "ElephantDunkBehaviour";
            case BehaviourClassNames.SALA_BREATH1:
                return "SalamanderBreath1Behaviour";
            case BehaviourClassNames.SALA_BREATH2:
                return "SalamanderBreath2Behaviour";
            case BehaviourClassNames.SALA_TRAIL:
                return "SalamanderTrailBehaviour";
            // FIRE_TRAIL and SALA_TRAIL return the same name, as do CALL_WILD and
            // MONKEY_CALL_OF_THE_WILD and the two ranged attack members below, so this mapping
            // can't be inverted uniquely.
            case BehaviourClassNames.FIRE_TRAIL:
                return "SalamanderTrailBehaviour";
            case BehaviourClassNames.CONQ_SINK:
                return "ConquerorGenericBehaviour";
            case BehaviourClassNames.SCORP_DUNK:
                return "ScorpionDunkBehaviour";
            case BehaviourClassNames.MONKEY_SMALL_ROCK_TOSS:
                return "MonkeySmallRockTossBehaviour";
            case BehaviourClassNames.MONKEY_LARGE_ROCK_TOSS:
                return "MonkeyLargeRockTossBehaviour";
            case BehaviourClassNames.CALL_WILD:
                return "MonkeyCallOfTheWildBehaviour";
            case BehaviourClassNames.MONKEY_CALL_OF_THE_WILD:
                return "MonkeyCallOfTheWildBehaviour";
			case BehaviourClassNames.MONKEY_ESCAPING_JUMP:
                return "MonkeyEscapingJumpBehaviour";
            case BehaviourClassNames.RHINO_HORN_ATTACK:
                return "RhinoHornAttackBehaviour";
            case BehaviourClassNames.RHINO_CHARGE:
                return "RhinoChargeBehaviour";
            case BehaviourClassNames.BEAR_ROAR:
                return "BearRoarBehaviour";
            case BehaviourClassNames.KITTY_CAT_FURY:
                return "CatFuryBehaviour";
            case BehaviourClassNames.DRINA_POISON_ARROW:
                return "DrinaRangedAttackBehaviour";
            case BehaviourClassNames.DEVIN_GENERIC:
                return "DevinGenericBehaviour";
			case BehaviourClassNames.WAYPOINT_WANDER:
				return "WayPointWanderBehaviour";
			case BehaviourClassNames.JUNGLE_IDLE:
				return "JungleIdleBehaviour";
            // Shares its name with RANGED_ATK.
            case BehaviourClassNames.RANGED_ATK_GC:
                return "RangedAttackBehaviour";


            case BehaviourClassNames.PLAYERSKILL_AIMED_SHOT:
                return "PlayerSkill_Aimed_Shot";
            case BehaviourClassNames.PLAYERSKILL_SNARE:
                return "PlayerSkill_Snare";
            case BehaviourClassNames.PLAYERSKILL_BLIZZARD:
                return "PlayerSkill_Blizzard";
            case BehaviourClassNames.PLAYERSKILL_SCORCH:
                return "PlayerSkill_Scorch";
            case BehaviourClassNames.PLAYERSKILL_FRENZY:
                return "PlayerSkill_Frenzy";
            case BehaviourClassNames.PLAYERSKILL_SLY_ILLUSION:
                return "PlayerSkill_Sly_Illusion";
            case BehaviourClassNames.PLAYERSKILL_PROVOKE:
                return "PlayerSkill_Provoke";
            case BehaviourClassNames.PLAYERSKILL_ICE_PRISON:
                return "PlayerSkill_Ice_Prison";
            case BehaviourClassNames.PLAYERSKILL_DRAIN_LIFE:
                return "PlayerSkill_Drain_Life";
            case BehaviourClassNames.PLAYERSKILL_POISON:
                return "PlayerSkill_Poison";
            case BehaviourClassNames.PLAYERSKILL_THUNDERSTORM:
                return "PlayerSkill_Thunderstorm";
            case BehaviourClassNames.PLAYERSKILL_WILD_SWING:
                return "PlayerSkill_Wild_Swing";
            case BehaviourClassNames.PLAYERSKILL_WAR_CRY:
                return "PlayerSkill_War_Cry";
            case BehaviourClassNames.PLAYERSKILL_CHARGE:
                return "PlayerSkill_Charge";
            case BehaviourClassNames.PLAYERSKILL_DECOY:
                return "PlayerSkill_Decoy";
            case BehaviourClassNames.PLAYERSKILL_HEAL:
                return "PlayerSkill_Heal";
            case BehaviourClassNames.PLAYERSKILL_STICKY_SAP:
                return "PlayerSkill_Sticky_Sap";
            case BehaviourClassNames.PLAYERSKILL_THORN_GROWTH:
                return "PlayerSkill_Thorn_Growth";

            // Breaking out instead of returning here leads to the single empty-string return
            // below.
            default:
                break;
        }

        return string.Empty;
    }

   /// <summary>
    /// Compare to the specified a_Other.
    /// </summary>
    /// <param name="a_Other">A other.</param>
    public override int CompareTo (object a_Other)
    {
        // Any object that isn't a DatabaseBehaviour, null included, gives 1, so this record sorts
        // after it.
        DatabaseBehaviour otherNode = a_Other as DatabaseBehaviour;
        if (otherNode == null)
        {
            return 1;
        }
        // Ordering is by tag only, using string.Compare, which places a null tag before any
        // non-null one. Records with equal tags compare as 0 even when the other fields differ.
        return string.Compare(m_BehaviourTag, otherNode.m_BehaviourTag);
    }

}
