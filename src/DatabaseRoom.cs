/*
 * Describes a room by its tag and the name of its scene, carrying both through copy, dictionary
 * save and load, equality and sort order on top of the base class. Equality needs both fields to
 * match, while ordering looks at the room tag only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class DatabaseRoom : DatabaseBaseObject
{
    private string m_RoomTag = string.Empty;

    private string m_SceneName = string.Empty;



    public DatabaseRoom()
    {
    }


    public DatabaseRoom(DatabaseRoom other) : base(other)
    {
        m_RoomTag = other.m_RoomTag;
        m_SceneName = other.m_SceneName;
    }


    public override bool IsSameAs(DatabaseBaseObject baseOther)
    {
        DatabaseRoom other = baseOther as DatabaseRoom;
        if (other == null)
        {
            return false;
        }

        // The scene name is checked before the tag, and both before base.IsSameAs; any mismatch
        // returns false at once.
        if (m_SceneName != other.m_SceneName)
        {
            return false;
        }

        if (m_RoomTag != other.m_RoomTag)
        {
            return false;
        }

        return base.IsSameAs(baseOther);
    }

    public string GetRoomTag()
    {
        return m_RoomTag;
    }

    public string GetSceneName()
    {
        return m_SceneName;
    }

    public void SetRoomTag(string a_Tag)
    {
        m_RoomTag = a_Tag;
    }

    public void SetSceneName(string a_SceneName)
    {
        m_SceneName = a_SceneName;
    }


    public override Dictionary<string, object> SaveToDictionary()
    {
        Dictionary<string, object> baseDict = base.SaveToDictionary();

        baseDict["roomTag"] = m_RoomTag;
        baseDict["sceneName"] = m_SceneName;

        return baseDict;
    }


    public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
    {
        try
        {
            base.LoadFromDictionary(jsonDict, mainThread);

            m_RoomTag = GetValueFromDict<string>(jsonDict, "roomTag", string.Empty, true);
            // If reading roomTag throws, the catch logs a warning and the scene name keeps its
            // previous value.
            m_SceneName = GetValueFromDict<string>(jsonDict, "sceneName", string.Empty, true);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Error parsing data from json dict for class [" + this.ToString() + "] with error:\n" + e.ToString());
        }
    }


    /// <summary>
    /// Returns the base list unchanged; a room adds no bundle tags of its own.
    /// </summary>
    public override List<string> GetAllRequiredAssetBundleTags()
    {
        List<string> returnData = base.GetAllRequiredAssetBundleTags();


        return returnData;
    }


    /// <summary>
    /// Only the room tag decides order, so two rooms with the same tag but different scenes compare
    /// as 0 even though IsSameAs calls them different. Other types and null return 1.
    /// </summary>
    public override int CompareTo(object a_Other)
    {
        DatabaseRoom otherSelf = a_Other as DatabaseRoom;

        if (otherSelf == null)
        {
            return 1;
        }

        return string.Compare(m_RoomTag, otherSelf.m_RoomTag);
    }
}
