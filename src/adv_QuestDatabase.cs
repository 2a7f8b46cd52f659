/*
 * Loads quest definitions from XML text assets into a dictionary keyed by quest tag and hands them
 * out through one static instance. Awake keeps the first instance, Start builds the dictionary,
 * and GetQuest runs Start itself when called first, so lookups work whichever runs first.
 * LoadQuestData gathers the files, LoadQuestFileInChain walks each file's quests element, and
 * ReadQuest and ReadQuestStep read child elements in the order the quest ToXML methods write them.
 * StepOut returns the reader to a known depth after each nested read so the next sibling search
 * starts at the right level.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.IO;
using System;

[AddComponentMenu( "Adventure Framework/Databases/Quest Database" )]
public class adv_QuestDatabase : MonoBehaviour
{

	/// <summary>
	/// Set by Awake; the JSON quest constructor reaches the database through this.
	/// </summary>
	public static adv_QuestDatabase m_QuestDatabase;

    bool m_LoadSuccessful = false;
    /// <summary>
    /// Null until Start runs; the null checks in Start and GetQuest make loading happen once.
    /// </summary>
    Dictionary<string, adv_Quest> m_QuestDB;

    /// <summary>
    /// When this is empty, LoadQuestData loads every TextAsset under m_QuestDirectory through
    /// Resources instead.
    /// </summary>
    public TextAsset[] m_QuestFiles;
    public string m_QuestDirectory = "AdventureFramework/XML/Quests";
    
    #region Setup
    void Awake()
    {
        // A later instance destroys its own GameObject, so the first one stays in m_QuestDatabase.
        if (m_QuestDatabase != null && m_QuestDatabase != this)
        {
            Destroy(gameObject);
            return;
        }
        m_QuestDatabase = this;
    }
	
    void Start()
    {
    	// Filled in Start, or earlier by GetQuest if it is called before this runs.
    	if (m_QuestDB != null)
    		return;
    	m_QuestDB = new Dictionary<string, adv_Quest>();
        LoadQuestData();
    }

    public adv_Quest GetQuest(string a_ID)
    {
        if (m_QuestDB == null)
            Start();
        if (m_QuestDB.ContainsKey(a_ID) == false)
        {
            Debug.LogError("Could not find Quest: " + a_ID);
            return null;
        }
        // Returns the stored instance itself, not a copy; the JSON quest constructor copies it
        // before restoring progress.
        return m_QuestDB[a_ID];
    }
    #endregion

	
	#region XML_LOAD
	void LoadQuestData()
	{
		var l_Quests = new TextAsset[0];
		
		//If editor hasn't been set up, then we'll load in all xmls from the directory above
		if(m_QuestFiles == null || m_QuestFiles.Length == 0) {
			var textObjects = Resources.LoadAll(m_QuestDirectory, typeof(TextAsset));
			Debug.Log("Found " + textObjects.Length + " Quest XML Files!");
			l_Quests = new TextAsset[textObjects.Length];
			
			for(int i = 0; i < textObjects.Length; i++) {
				l_Quests[i] = textObjects[i] as TextAsset;
			}
		}
		else {
			l_Quests = m_QuestFiles;
			Debug.Log("Loading files from TextAsset list");
		}
        
        for (int i = 0; i < l_Quests.Length; i++) {
			
			// A file that fails adds none of its quests, but the loop carries on with the
			// remaining files.
			var l_LoadedQuests = LoadQuestFileInChain(l_Quests[i]);
			
			if(l_LoadedQuests == null) {
				Debug.LogError("Quest File load failed.");
                m_LoadSuccessful = false;
			}
			else {
				foreach(var quest in l_LoadedQuests) {
					// Dictionary.Add throws on a tag already present, so tags must be unique
					// across all loaded files.
					m_QuestDB.Add(quest.m_QuestTag, quest);
				}
			}
        }
	}

	public static adv_Quest[] LoadQuestFileInChain( TextAsset a_TextAsset )
	{
        if (a_TextAsset == null)
        {
            Debug.LogError("No XML file!");
            return null;
        }
        
        using (XmlReader reader = new XmlTextReader( new StringReader(a_TextAsset.text)) { XmlResolver = null })
        {
            if (reader != null)
            {
                adv_Quest[] TempQuest = null;
                while( reader.Read() )
                {
                    // Only a quests element starts reading; if none is found TempQuest stays null
                    // and the file counts as failed.
                    if(reader.Name == "quests" )
                    {
						int numQuests;
						// The count attribute decides how many quest elements are read; extra ones
						// are ignored, and one failed quest fails the whole file.
						if(Int32.TryParse(reader.GetAttribute("count"), out numQuests)) {
							reader.ReadToDescendant("quest");
							// Depth of the quest elements, used by StepOut to return to their
							// level after each ReadQuest.
							int depth = reader.Depth;
                                                    
							TempQuest = new adv_Quest[numQuests];
							for( int i = 0; i < numQuests; i++ )
							{
								adv_Quest quest = ReadQuest( reader );
								if( quest == null ) {
                                    Debug.LogError("Failed to read quest: " + i + " in " + a_TextAsset.name);
                                    return null;
								}
								TempQuest[i] = quest;
								StepOut(reader, depth);
								reader.ReadToNextSibling( "quest" );
							}
						}
						else {
							Debug.LogError("Could not load number of Quests in " + a_TextAsset.name);
							return null;
						}
                    }
                }
                return TempQuest;
            }
        }
        return null;
	}
    /// <summary>
    /// Skips at least once, then keeps skipping until the reader is no deeper than a_Depth, so a
    /// following ReadToNextSibling searches among siblings at that level rather than inside the
    /// element just read.
    /// </summary>
    static void StepOut( XmlReader a_Reader, int a_Depth )
	{
        do
        {
            a_Reader.Skip();
        } while (a_Reader.Depth > a_Depth);
    }
    /// <summary>
    /// Reads the current quest element's children in fixed order; ReadToNextSibling only looks
    /// forward, so a reordered file makes later reads miss their elements.
    /// </summary>
    static adv_Quest ReadQuest( XmlReader _Reader )
    {
        _Reader.ReadToDescendant( "tag" );
        string l_Tag = _Reader.ReadElementString();
        _Reader.ReadToNextSibling( "title" );
		string l_Title = _Reader.ReadElementString();
        _Reader.ReadToNextSibling( "description" );
        string l_Desc = _Reader.ReadElementString();
        _Reader.ReadToNextSibling( "isSideQuest" );
        bool l_IsSideQuest = _Reader.ReadElementString() == "y";
        _Reader.ReadToNextSibling( "queststeps" );
        int stepCount;
        if(!Int32.TryParse(_Reader.GetAttribute("count"), out stepCount)) {
			Debug.LogError("Couldn't read Step Count in " + l_Title + " quest!");
			return null;
		}
        var l_Steps = new adv_QuestStep[stepCount];
		// Depth of queststeps, reused after the rewards loop because rewards sits at the same
		// level.
		int bookmark = _Reader.Depth;
		_Reader.ReadToDescendant("queststep");
		int stepD = _Reader.Depth;
		for(int i = 0; i < stepCount; i++) {
			l_Steps[i] = ReadQuestStep(_Reader, l_Tag);
			StepOut(_Reader, stepD);
            _Reader.ReadToNextSibling("queststep");
		}
		// Brings the reader back to the queststeps level so expgain is found as its sibling.
		StepOut(_Reader, bookmark);
        
        _Reader.ReadToNextSibling( "expgain" );
        // These values use Parse, so malformed text throws instead of returning null as a bad
        // count does.
        int l_EXPGain = int.Parse(_Reader.ReadElementString());
        _Reader.ReadToNextSibling("currencygain");
        int bronzeCurrencyGain = int.Parse(_Reader.GetAttribute("bronze"));
        int silverCurrencyGain = int.Parse(_Reader.GetAttribute("silver"));
        int goldCurrencyGain = int.Parse(_Reader.GetAttribute("gold"));
        
        _Reader.ReadToNextSibling( "rewards" );
        int l_RewardCount;
        if(!Int32.TryParse(_Reader.GetAttribute("count"), out l_RewardCount)) {
			Debug.LogError("Couldn't read Reward Count in " + l_Title + " quest!");
			return null;
		}
        var l_Reward = new adv_RewardStruct[l_RewardCount];
        _Reader.ReadToDescendant("reward");
        for( int i = 0; i < l_RewardCount; i++ )
        {
        	l_Reward[i] = new adv_RewardStruct(_Reader.GetAttribute("itemTag"), Int32.Parse(_Reader.GetAttribute("count")));
        	_Reader.ReadToNextSibling( "reward" );
        }
		StepOut(_Reader, bookmark);
       
        bool autoComp = false;
        string nextQuest = string.Empty;
        // autocomp and nextQuest are optional; without them the quest does not auto-complete and
        // has an empty next quest ID.
        if( _Reader.ReadToNextSibling( "autocomp" ) ) {
			autoComp = _Reader.ReadElementString() == "y";
			_Reader.ReadToNextSibling( "nextQuest" );
		   	nextQuest = _Reader.ReadElementString();
		}
        
        var newQuest = new adv_Quest();
        newQuest.Initialise(l_Tag, l_Title, l_Desc, l_Steps, l_EXPGain, bronzeCurrencyGain, silverCurrencyGain, goldCurrencyGain, l_Reward, autoComp, nextQuest, l_IsSideQuest);
        return newQuest;
    }
    /// <summary>
    /// Reads one queststep: its display and completion texts, the hide flag, and each objective's
    /// type, target count, subject tag, progress text and completion text.
    /// </summary>
    static adv_QuestStep ReadQuestStep( XmlReader _Reader, string _QuestID)
    {
    	_Reader.ReadToDescendant( "disptext" );
        string l_DispText = _Reader.ReadElementString();
        _Reader.ReadToNextSibling( "comptext" );
        string l_CompText = _Reader.ReadElementString();
        _Reader.ReadToNextSibling( "hide" );
        bool l_Hide = _Reader.ReadElementString() == "y";
        
        _Reader.ReadToNextSibling( "objectives" );
        int l_ObjectiveCount;
        if(!Int32.TryParse(_Reader.GetAttribute("count"), out l_ObjectiveCount)) {
			Debug.LogError("Couldn't read Objective Count in " + _QuestID + " quest!");
			return null;
		}
        var l_Objectives = new adv_QuestObjective[l_ObjectiveCount];
        _Reader.ReadToDescendant("objective");
        // Depth of the objective elements, so StepOut returns there after each objective's
        // children are read.
        int bookmark = _Reader.Depth;
        for(int i = 0; i < l_ObjectiveCount; i++) {
        	_Reader.ReadToDescendant("type");
			string l_Type = _Reader.ReadElementString();
			_Reader.ReadToNextSibling("count");
			int l_Count = int.Parse(_Reader.ReadElementString());
			_Reader.ReadToNextSibling("subjectTag");
			string l_SubjectTag = _Reader.ReadElementString();
			_Reader.ReadToNextSibling("context");
			string l_LogContext = _Reader.ReadElementString();
			_Reader.ReadToNextSibling("comptext");
			string l_ObjectiveCompText = _Reader.ReadElementString();
        	
			l_Objectives[i] = new adv_QuestObjective(_QuestID, l_Type, l_Count, l_SubjectTag, l_LogContext, l_ObjectiveCompText);
			StepOut(_Reader, bookmark);
			_Reader.ReadToNextSibling("objective");
        }
        
        adv_QuestStep newStep = new adv_QuestStep(_QuestID, l_DispText, l_CompText, l_Objectives, l_Hide);
        return newStep;
    }
    #endregion
}
