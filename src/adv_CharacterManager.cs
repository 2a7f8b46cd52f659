/*
 * Loads character records (ID, name, material) from an XML TextAsset into a dictionary keyed by ID
 * and an ordered list of IDs, and serves lookups through a static instance. In play mode Awake
 * loads the data, and later instances leave the static alone. In edit mode the first Update calls
 * ExecuteInEdit, which reloads and sets the flag that SaveCharacter requires. Records saved in the
 * editor go into the dictionary, and ToXML writes that dictionary back out as a root element
 * wrapping each record's own XML.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;

[AddComponentMenu("Adventure Framework/Managers/Character Manager")]
[ExecuteInEditMode]
public class adv_CharacterManager : MonoBehaviour
{
    /// <summary>
    /// Shared instance. Awake sets it only for the first instance, ExecuteInEdit always overwrites
    /// it, and GetSingle searches the scene for one when it is null.
    /// </summary>
    public static adv_CharacterManager m_CharManager;
    public TextAsset m_Database;
    public string m_PortraitFolder;
    private string m_DatabasePath;
    private Dictionary<string, adv_CharacterData> m_CharacterDictionary;
    [HideInInspector]
    public List<string> m_CharacterList;
    /// <summary>
    /// Set once by ExecuteInEdit. It stops Update from reloading on every editor frame and is the
    /// gate that SaveCharacter checks.
    /// </summary>
    private bool m_AwakeInEdit;
    private bool m_LoadedCorrectly;


    void Awake()
    {
        // If an adv_CharacterManager has already been initialised, then don't initialise another.
        if (m_CharManager != null && m_CharManager != this)
        {
            // A later instance returns here without building its own dictionary or list.
            return;
        }

        m_CharManager               = this;
        m_CharacterDictionary       = new Dictionary<string, adv_CharacterData>();
        m_CharacterList             = new List<string>();
        m_LoadedCorrectly           = Load();

        if (m_LoadedCorrectly)
        {
            Debug.Log("Character Manager loaded correctly!");
        }
        else
        {
            Debug.LogError("Character Manager loaded incorrectly.");
        }
    }

    void Update()
    {
        // Runs only in the editor outside play mode, and only until ExecuteInEdit has set
        // m_AwakeInEdit.
        if (Application.isEditor && !Application.isPlaying && !m_AwakeInEdit)
        {
            ExecuteInEdit();
        }
    }

    public adv_CharacterData GetCharData(string a_ID)
    {
        adv_CharacterData data;
        // A missing ID logs an error and yields null. A null ID makes Dictionary throw
        // ArgumentNullException.
        if (m_CharacterDictionary.TryGetValue(a_ID, out data))
        {
            return data;
        }
        else
        {
            Debug.LogError("Could not find Tag " + a_ID + " in Dictionary. Try Saving it again!");
            return null;
        }
    }

    public string GetCharName(string a_ID)
    {
        // Same missing-ID handling as GetCharData, but returns only the name field.
        if (m_CharacterDictionary.ContainsKey(a_ID))
        {
            return m_CharacterDictionary[a_ID].m_CharacterName;
        }
        else
        {
            Debug.LogError("Could not find Tag " + a_ID + " in Dictionary. Try Saving it again!");
            return null;
        }
    }

    bool Load()
    {
        bool cDatabaseSuccess = LoadXML();

        return cDatabaseSuccess;
    }

    public Texture GetPortrait(string a_MaterialName)
    {
        // The folder and name are joined with no separator, so m_PortraitFolder needs its own
        // trailing slash: "Portraits/" + "Hero" gives "Portraits/Hero". A missing asset, or one
        // that isn't a Texture, gives null.
        return Resources.Load(m_PortraitFolder + a_MaterialName) as Texture;
    }

    public adv_CharacterData GetPlayerData()
    {
        // Index 0 is the first unique CharData in the file. An empty list makes this throw
        // ArgumentOutOfRangeException.
        return GetCharData(m_CharacterList[0]);
    }

    bool LoadXML()
    {
        // If we don't have a source file, return false.
        if (m_Database == null)
            return false;

        XmlTextReader xRead = new XmlTextReader(new StringReader(m_Database.text));
        // With no resolver, external entities and DTDs referenced by the text are not fetched.
        xRead.XmlResolver = null;
        xRead.Read();

        if (xRead.ReadToDescendant("CharData"))
        {
            // Depth of a CharData element. The inner reads go deeper, and the skip loop below
            // climbs back to this depth before looking for the next sibling.
            int startingDepth = xRead.Depth;
            do
            {
                // Read all elements in the CharData element as a character. (Assumes this node has no other closing tags (such as spell root not closed).)
                // ID
                xRead.ReadToDescendant("id");
                // ReadToNextSibling only moves forward, so each record must list id, then name,
                // then material. An element missed by this order ends up as an empty string.
                string id = xRead.ReadElementString();
                // Name
                xRead.ReadToNextSibling("name");
                string name = xRead.ReadElementString();
                //Material
                xRead.ReadToNextSibling("material");
                string material = xRead.ReadElementString();
                adv_CharacterData newData = new adv_CharacterData(id, name, material);

                if (!m_CharacterDictionary.ContainsKey(id))
                {
                    // A duplicate ID keeps the first record, and its later copy is skipped with a
                    // warning.
                    m_CharacterDictionary.Add(id, newData);
                    m_CharacterList.Add(id);
                }
                else
                {
                    Debug.LogWarning("ID: " + id + " found in Character Database twice! Only first version was loaded.");
                }

                // Skip to end of CharData element.
                while (xRead.Depth > startingDepth)
                {
                    // Skips whatever follows material inside the record until the reader stands on
                    // the CharData end tag at startingDepth.
                    xRead.Skip();
                }
            }
            while (xRead.ReadToNextSibling("CharData"));
        }

        // Returns true even when no CharData element exists. False comes only from a missing
        // TextAsset.
        return true;
    }

    public string ToXML()
    {
        // Start file with root node.
        string retValue = "<root>\n";

        foreach (KeyValuePair<string, adv_CharacterData> data in m_CharacterDictionary)
        {
            // Add character data to the XML file as an element of CharData.
            retValue += data.Value.ToXML();
        }
        retValue += "</root>";
        return retValue;
    }

    public void SaveCharacter(string a_ID, adv_CharacterData a_Data)
    {
        if (m_AwakeInEdit)
        {
            if (m_CharacterDictionary.ContainsKey(a_ID))
            {
                Debug.Log("Saving over previous data!");
                // Remove followed by Add replaces the entry. m_CharacterList is not touched.
                m_CharacterDictionary.Remove(a_ID);
            }
            m_CharacterDictionary.Add(a_ID, a_Data);
        }
        else
        {
            Debug.LogError("This function only works in Edit Mode!");
        }
    }

    public void ExecuteInEdit()
    {
        m_CharManager               = this;
        m_CharacterDictionary       = new Dictionary<string, adv_CharacterData>();
        m_CharacterList             = new List<string>();
        m_LoadedCorrectly           = LoadXML();
        m_AwakeInEdit               = true;
    }

    static public adv_CharacterManager GetSingle()
    {
        if (m_CharManager == null)
        {
            m_CharManager = (adv_CharacterManager)FindObjectOfType(typeof(adv_CharacterManager));
        }

        return m_CharManager;
    }
}
