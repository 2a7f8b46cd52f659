using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class holds information about weapon components
/// </summary>
public class DatabaseWeaponComponent : DatabaseBaseObject
{
    /// <summary>
    /// The tag of the parent object in which we will add this to
    /// </summary>
    private string m_ParentObjectTag;

    /// <summary>
    /// Tag of this component 
    /// </summary>
    private string m_ComponentTag;

    /// <summary>
    /// The 3D asset tag 
    /// </summary>
    private string m_Asset3DTag;

    /// <summary>
    /// The locator tag object in our parent objects
    /// </summary>
    private string m_ParentLocatorTag;

    /// <summary>
    /// The locator tag object on this object
    /// </summary>
    private string m_ComponentLocatorTag;

    /// <summary>
    /// Constructor
    /// </summary>
    public DatabaseWeaponComponent()
    {
    }

    /// <summary>
    /// Parameterised constructor
    /// </summary>
    /// <param name="a_ParentTag"></param>
    /// <param name="a_ComponentTag"></param>
    /// <param name="a_ParentLocatorTag"></param>
    /// <param name="a_ComponentLocatorTag"></param>
    public DatabaseWeaponComponent(string a_ParentTag, string a_ComponentTag,
        string a_ParentLocatorTag, string a_ComponentLocatorTag)
    {
        m_ParentObjectTag = a_ParentTag;
        m_ComponentTag = a_ComponentTag;
        m_ParentLocatorTag = a_ParentLocatorTag;
        m_ComponentLocatorTag = a_ComponentLocatorTag;
    }

    /// <summary>
    /// Returns the parent tag
    /// </summary>
    public string GetParentTag()
    {
        return m_ParentObjectTag;
    }

    /// <summary>
    /// Returns the component tag
    /// </summary>
    public string GetComponentTag()
    {
        return m_ComponentTag;
    }

    /// <summary>
    /// Returns the parent locator tag
    /// </summary>
    public string GetParentLocatorTag()
    {
        return m_ParentLocatorTag;
    }

    /// <summary>
    /// Returns the component locator tag
    /// </summary>
    public string GetComponentLocatorTag()
    {
        return m_ComponentLocatorTag;
    }

    /// <summary>
    /// Gets the database 3d asset.
    /// </summary>
    /// <returns>Database3DAsset</returns>
    public Database3DAsset GetDatabase3DAsset()
    {
        // The 3D asset is looked up on every call and is not cached.
        return DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabase3DAsset(m_Asset3DTag);
    }

    /// <summary>
    /// Sets the parent tag
    /// </summary>
    public void SetParentTag(string a_ParentTag)
    {
        m_ParentObjectTag = a_ParentTag;
    }

    /// <summary>
    /// Sets the component tag
    /// </summary>
    public void SetComponentTag(string a_ComponentTag)
    {
        m_ComponentTag = a_ComponentTag;
    }

    /// <summary>
    /// Sets the parent locator tag
    /// </summary>
    public void SetParentLocatorTag(string a_ParentLocatorTag)
    {
        m_ParentLocatorTag = a_ParentLocatorTag;
    }

    /// <summary>
    /// Sets the component locator tag
    /// </summary>
    public void SetComponentLocatorTag(string a_ComponentLocatorTag)
    {
        m_ComponentLocatorTag = a_ComponentLocatorTag;
    }

    /// <summary>
    /// Override for ToString
    /// </summary>
    public override string ToString()
    {
        return "WeaponComponent - { ParentTag = " + m_ParentObjectTag +
                                ", ComponentTag = " + m_ComponentTag +
                                ", ParentLocator = " + m_ParentLocatorTag +
                                ", ComponentLocator = " + m_ComponentLocatorTag + " }";
    }

    /// <summary>
    /// Saves to dictionary.
    /// </summary>
    /// <returns><see cref="System.Collections.Generic.Dictionary&lt;System.String, System.Object&gt;"/>.</returns>
    public override Dictionary<string, object> SaveToDictionary()
    {
        // Get base class stats
        Dictionary<string, object> kDict = base.SaveToDictionary();

        kDict["parentTag"] = m_ParentObjectTag;
        kDict["componentTag"] = m_ComponentTag;
        kDict["parentLocatorTag"] = m_ParentLocatorTag;
        kDict["componentLocatorTag"] = m_ComponentLocatorTag;

        kDict["asset3DTag"] = m_Asset3DTag;

        return kDict;
    }

    /// <summary>
    /// Loads from dictionary.
    /// </summary>
    /// <param name="jsonDict">The <see cref="System.Collections.Generic.Dictionary&lt;System.String, System.Object&gt;"/> to load values form</param>
    /// <param name="mainThread">If set to <c>true</c> main thread.</param>
    public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
    {
        try
        {
            base.LoadFromDictionary(jsonDict, mainThread);

            // Missing tags load as empty strings. An empty parent tag marks a component that
            // attaches straight to the weapon root.
            m_ParentObjectTag = GetValueFromDict(jsonDict, "parentTag", string.Empty, true);
            m_ComponentTag = GetValueFromDict(jsonDict, "componentTag", string.Empty, true);
            m_ParentLocatorTag = GetValueFromDict(jsonDict, "parentLocatorTag", string.Empty, true);
            m_ComponentLocatorTag = GetValueFromDict(jsonDict, "componentLocatorTag", string.Empty, true);

            // Some duplicate models also contain the "asset3DTag" data, some use "componentTag" instead.
            m_Asset3DTag = GetValueFromDict(jsonDict, "asset3DTag", string.Empty, false);
            // The "componentTag" value is used only when "asset3DTag" is absent or empty.
            if (string.IsNullOrEmpty(m_Asset3DTag))
                m_Asset3DTag = m_ComponentTag;
        }
        catch (Exception kException)
        {
            Debug.LogWarning("Error parsing data from json dict for class [ " + ToString() + " ] with error:\n" + kException);
        }
    }
}
