/*
 * Defines a skill record whose text fields, type, bestowal flag and sound-tag lists are saved to
 * and loaded from the base dictionary format. The 3D asset object itself is not stored.
 * FullyPopulateData resolves it from a database by m_3DAssetTag, and GetAllRequiredAssetBundleTags
 * runs that lookup itself before reading the asset's bundle tag. IsSameAs compares the stored
 * fields and sound tags but not the resolved asset, and CompareTo sorts by skill tag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class DatabaseSkill : DatabaseBaseObject
{
    /// <summary>
    /// Saved as its int value, so reordering or inserting members changes the meaning of stored
    /// data; NULL is the value a new instance starts with.
    /// </summary>
    public enum SkillType
    {
        OFFENSIVE = 0,
        DEFENSIVE,
        POTION,
        ANIMAL,
        CLASS_SKILL,
        NULL,
        COUNT
    }

    private string m_SkillTag = string.Empty;

    private string m_SkillDesc = string.Empty;

    private string m_SkillName = string.Empty;

    private string m_3DAssetTag = string.Empty;

    private string m_2DIconName = string.Empty;

    private SkillType m_SkillType = SkillType.NULL;

    private bool m_IsBestowal = false;

    /// <summary>
    /// Not saved, copied or compared; it is assigned only by FullyPopulateData or Set3DAsset.
    /// </summary>
    private Database3DAsset m_3DAsset = null;

    /// <summary>
    /// Maps a tag to an ordered list of sound tags; AddSoundTag needs the key to exist already.
    /// </summary>
    private Dictionary<string, List<string>> m_SoundTags = new Dictionary<string, List<string>>();


    public DatabaseSkill()
    {
    }


    public DatabaseSkill(DatabaseSkill other) : base(other)
    {
        m_SkillTag = other.m_SkillTag;
        m_SkillType = other.m_SkillType;
        m_SkillName = other.m_SkillName;
        m_3DAssetTag = other.m_3DAssetTag;
        m_2DIconName = other.m_2DIconName;
        m_SkillDesc = other.m_SkillDesc;
        m_IsBestowal = other.m_IsBestowal;
        // The dictionary is new, but its List values are the source's objects, so adding a sound
        // tag through either skill changes both. m_3DAsset is not copied and stays null until
        // populated.
        m_SoundTags = new Dictionary<string, List<string>>(other.m_SoundTags);
    }


    public override bool IsSameAs(DatabaseBaseObject baseOther)
    {
        DatabaseSkill other = baseOther as DatabaseSkill;
        if (other == null)
        {
            return false;
        }

        if (m_SkillTag != other.m_SkillTag)
        {
            return false;
        }

        if (m_SkillDesc != other.m_SkillDesc)
        {
            return false;
        }

        if (m_SkillName != other.m_SkillName)
        {
            return false;
        }

        if (m_3DAssetTag != other.m_3DAssetTag)
        {
            return false;
        }

        if (m_2DIconName != other.m_2DIconName)
        {
            return false;
        }

        if (m_SkillType != other.m_SkillType)
        {
            return false;
        }

        if (m_IsBestowal != other.m_IsBestowal)
        {
            return false;
        }

        // Equal counts plus every key of other being present here means the key sets match; each
        // list must then match element by element, in order.
        if (m_SoundTags.Count != other.m_SoundTags.Count)
        {
            return false;
        }

        foreach (KeyValuePair<string, List<string>> kvp in other.m_SoundTags)
        {
            if (!m_SoundTags.ContainsKey(kvp.Key))
            {
                return false;
            }

            if (m_SoundTags[kvp.Key].Count != other.m_SoundTags[kvp.Key].Count)
            {
                return false;
            }

            for (int i = 0; i < m_SoundTags[kvp.Key].Count; i++)
            {
                if (m_SoundTags[kvp.Key][i] != other.m_SoundTags[kvp.Key][i])
                {
                    return false;
                }
            }
        }

        return base.IsSameAs(baseOther);
    }

    /// <summary>
    /// The text starts with "Item" and also names this object in LoadFromDictionary's warning.
    /// </summary>
    public override string ToString()
    {
        return "Item - {Tag = " + m_SkillTag + ", Name = " + m_SkillName + ", 3D Asset = " + m_3DAssetTag + "}";
    }

    public Database3DAsset Get3DAsset()
    {
        return m_3DAsset;
    }

    public void Set3DAsset(Database3DAsset a_3DAsset)
    {
        m_3DAsset = a_3DAsset;
    }

    public override Dictionary<string, object> SaveToDictionary()
    {
        Dictionary<string, object> baseDict = base.SaveToDictionary();

        baseDict["skillTag"] = m_SkillTag;
        baseDict["skillDesc"] = m_SkillDesc;
        baseDict["skillName"] = m_SkillName;
        baseDict["asset3D"] = m_3DAssetTag;
        baseDict["iconName"] = m_2DIconName;
        baseDict["skillType"] = (int)m_SkillType;
        baseDict["isBestowal"] = m_IsBestowal;
        // Stores the live dictionary, so changes made to m_SoundTags before serialization appear
        // in the output.
        baseDict["soundTags"] = m_SoundTags;

        return baseDict;
    }

    public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
    {
        try
        {
            base.LoadFromDictionary(jsonDict, mainThread);

            m_SkillTag = GetValueFromDict<string>(jsonDict, "skillTag", string.Empty, true);
            m_SkillName = GetValueFromDict<string>(jsonDict, "skillName", string.Empty, true);
            m_3DAssetTag = GetValueFromDict<string>(jsonDict, "asset3D", string.Empty, true);
            m_2DIconName = GetValueFromDict<string>(jsonDict, "iconName", string.Empty, true);
            m_SkillDesc = GetValueFromDict<string>(jsonDict, "skillDesc", string.Empty, true);
            // The fallback passed here is 0, which maps to OFFENSIVE, not the NULL value a new
            // instance starts with.
            m_SkillType = (SkillType)GetValueFromDict<int>(jsonDict, "skillType", 0, true);
            m_IsBestowal = GetValueFromDict<bool>(jsonDict, "isBestowal", false, true);

            // Sound tags are replaced only when the key is present and holds a dictionary;
            // otherwise the previous m_SoundTags are kept.
            if (jsonDict.ContainsKey("soundTags") == true)
            {
                Dictionary<string, object> soundTagDict = GetValueFromDict<Dictionary<string, object>>(jsonDict, "soundTags", null, false);
                if (soundTagDict != null)
                {
                    m_SoundTags.Clear();

                    foreach (KeyValuePair<string, object> kvp in soundTagDict)
                    {
                        // Each value may arrive as a string[] or a List<string>; anything else,
                        // null included, becomes an empty list for that key.
                        string[] soundTags = kvp.Value as string[];
                        if (soundTags == null)
                        {
                            List<string> tagList = kvp.Value as List<string>;
                            if (tagList != null)
                            {
                                soundTags = tagList.ToArray();
                            }
                            else
                            {
                                soundTags = new string[] { };
                            }
                        }

                        m_SoundTags[kvp.Key] = new List<string>(soundTags);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("Error parsing data from json dict for class [" + this.ToString() + "] with error:\n" + e.ToString());
        }
    }

    public string GetSkillTag()
    {
        return m_SkillTag;
    }

    public string GetSkillName()
    {
        return m_SkillName;
    }

    public string Get3DAssetTag()
    {
        return m_3DAssetTag;
    }

    public string Get2DIconName()
    {
        return m_2DIconName;
    }

    public SkillType GetSkillType()
    {
        return m_SkillType;
    }

    public string GetSkillDesc()
    {
        return m_SkillDesc;
    }

    public bool GetIsBestowal()
    {
        return m_IsBestowal;
    }

    public Dictionary<string, List<string>> GetSoundTags()
    {
        return m_SoundTags;
    }

    public void SetSkillTag(string a_SkillTag)
    {
        m_SkillTag = a_SkillTag;
    }

    public void SetSkillDesc(string a_SkillDesc)
    {
        m_SkillDesc = a_SkillDesc;
    }

    public void SetSkillName(string a_SkillName)
    {
        m_SkillName = a_SkillName;
    }

    public void Set3DAssetTag(string a_3DAssetTag)
    {
        m_3DAssetTag = a_3DAssetTag;
    }

    public void Set2DIconName(string a_2DIconName)
    {
        m_2DIconName = a_2DIconName;
    }

    public void SetSkillType(SkillType a_Type)
    {
        m_SkillType = a_Type;
    }

    public void SetIsBestowal(bool a_IsBestowal)
    {
        m_IsBestowal = a_IsBestowal;
    }

    /// <summary>
    /// Keeps the caller's dictionary itself, so later edits by the caller change this skill.
    /// </summary>
    public void SetSoundTags(Dictionary<string, List<string>> a_SoundTags)
    {
        m_SoundTags = a_SoundTags;
    }

    /// <summary>
    /// The key must already exist; on a missing key the dictionary indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public void AddSoundTag(string a_PhaseTag, string a_SoundTag)
    {
        m_SoundTags[a_PhaseTag].Add(a_SoundTag);
    }

    /// <summary>
    /// Resolves the 3D asset from DatabaseManagerSpiritAnimals.m_DatabaseData before reading it, so
    /// no prior FullyPopulateData call is needed. If no asset is found for m_3DAssetTag, an error
    /// is logged and only the base tags are returned.
    /// </summary>
    public override List<string> GetAllRequiredAssetBundleTags()
    {
        FullyPopulateData(DatabaseManagerSpiritAnimals.m_DatabaseData);

        List<string> returnList = base.GetAllRequiredAssetBundleTags();
        
        if (m_3DAsset != null)
        {
            returnList.Add(m_3DAsset.GetBelongsToAssetBundleTag());
        }
        else
        {
            Debug.LogError("Item does not have a populated 3D asset! Cant get asset bundle tag!");
        }

        return returnList;
    }

    public override void FullyPopulateData(SpiritAnimalsDatabaseData a_Database)
    {
        base.FullyPopulateData(a_Database);

        // Looked up again on every call, so a changed m_3DAssetTag picks up its new asset (or
        // null). A found asset then gets the same FullyPopulateData pass with this database.
        m_3DAsset = a_Database.GetDatabase3DAsset(m_3DAssetTag);
        if (m_3DAsset != null)
        {
            m_3DAsset.FullyPopulateData(a_Database);
        }
    }

    /// <summary>
    /// Other types and null return 1; skills otherwise sort by string.Compare on their tags.
    /// </summary>
    public override int CompareTo(object a_Other)
    {
        DatabaseSkill otherSelf = a_Other as DatabaseSkill;

        if (otherSelf == null)
        {
            return 1;
        }

        return string.Compare(m_SkillTag, otherSelf.m_SkillTag);
    }
}
