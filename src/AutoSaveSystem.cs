/*
 * Saves game progress as one text file per user in the persistent data folder. A single scene
 * instance, published through a static field, gathers inventory, quest and dialogue state into a
 * JSON dictionary. It writes that file on a timer and whenever a dialogue completes, unless saving
 * is blocked, a dialogue is running or the current level is not listed. Loading reads the file
 * back into the same three managers, and can first replace it with a bundled save chosen by index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SampleApp;

public class AutoSaveSystem : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before the first instance wakes and
	/// after it is destroyed.
	/// </summary>
	public static AutoSaveSystem m_Autosave;
	
	public string[] m_LevelsThatCanSave;
	
	/// <summary>
	/// Used only as a set of level names that may save, and every value is null. Duplicate names in
	/// m_LevelsThatCanSave make Add in Awake throw.
	/// </summary>
	public Dictionary<string, string> m_Set;
	
	public float m_SaveInterval;
	private float m_SaveTimer;
	private float m_CustomTimer;
	
	/// <summary>
	/// Index into m_SaveFiles; -1 means no bundled save is forced.
	/// </summary>
	public int m_DesiredSaveIndex = -1;
	private bool m_Block;
	
	public TextAsset[] m_SaveFiles;

	void Awake()
	{
		m_Autosave = this;
		
		m_Set = new Dictionary<string,string>();
		for (int i = 0; i < m_LevelsThatCanSave.Length; i++)
			m_Set.Add(m_LevelsThatCanSave[i],null);
		
		if (m_DesiredSaveIndex < 0)
		{
			// A value handed over through PlayerPrefs is used once, because the key is deleted so
			// a later scene load does not apply it again.
			m_DesiredSaveIndex = PlayerPrefs.GetInt("LevelIndex", -1);
			PlayerPrefs.DeleteKey("LevelIndex");
		}		
	
	}

	void Start()
	{
	}

	void OnEnable()
	{
		adv_DialogueManager.DialogueCompleteDelegate += OnDialogueComplete;
	}
	
	void OnDisable()
	{
		adv_DialogueManager.DialogueCompleteDelegate -= OnDialogueComplete;
	}
	
	void OnDialogueComplete(adv_DialogueTree a_Dialogue)
	{
		Save();
	}

	void OnDestroy()
	{
		m_Autosave = null;
	}

	void Update()
	{
		// Wall-clock time is measured instead of scaled game time, so saving keeps its schedule
		// when Time.timeScale is 0. On the first frame m_CustomTimer is 0, so the whole time since
		// startup counts.
		float elapsedSinceLastUpdate = Time.realtimeSinceStartup - m_CustomTimer;
		m_SaveTimer += elapsedSinceLastUpdate;
		// The timer resets only inside Save, and only when a file is written. In a level that is
		// not listed, Save is retried every frame once the interval has passed.
		if (m_SaveTimer >= m_SaveInterval)
			Save();
		
		m_CustomTimer = Time.realtimeSinceStartup;
	}
	
	string GetFormattedUsername()
	{
		if(CurrentUser.instance != null)
		{
			return CurrentUser.instance.FormattedUsername;
		}
		else
		{
			return "Guest";
		}
	}
	
	public string GetSaveString()
	{
		Dictionary<string, object> saveVariables = new Dictionary<string, object>()
		{
			{"TimeStamp", DateTime.Now},
			{"Inventory", adv_InventoryManager.m_InventManager.ToJSON()},
			{"Quests", adv_QuestManager.m_QuestManager.ReturnSaveJSONString()},
			{"DialogueCounts", adv_DialogueManager.m_DialogueManager.CharSpeakDataToJSON()}
		};

		return JsonHelper.Serialize(saveVariables);
	}
	
	/// <summary>
	/// Passing true skips the block flag and the dialogue checks, but a save still needs the loaded
	/// level to be in m_Set.
	/// </summary>
	public void Save(bool a_OverrideBlock = false)
	{
		if(a_OverrideBlock)
		{
			Debug.Log("Override Saving Game...");
		}
		if(a_OverrideBlock || (!m_Block
		   && adv_DialogueManager.m_DialogueManager != null
		   && !adv_DialogueManager.m_DialogueManager.m_InDialogue))
		{
			if (m_Set.ContainsKey(JALVIBEXApplication.loadedLevelName))
			{
				Debug.Log("Saving...");
				SetSaveGame(GetFormattedUsername(), GetSaveString());
				m_SaveTimer = 0;
				PlayerPrefs.SetString(GetFormattedUsername() + "_PhotosAfterSave", string.Empty);
			}
		}
		
	}

	public bool HasSavedGame()
	{
		string output = string.Empty;
		string filePath = Application.persistentDataPath + "/" + GetFormattedUsername() + "_Save.xml";
		if (File.Exists(filePath))
		{
			output = File.ReadAllText(filePath);
		}

		// A missing file, an empty file and the literal text null all count as no save, and
		// RestartGame writes null to end a game.
		return output != string.Empty && output != "null";
	}
	
	public bool HasSavedGame(out string a_SaveFile)
	{
		a_SaveFile = string.Empty;
		string filePath = Application.persistentDataPath + "/" + GetFormattedUsername() + "_Save.xml";
		if (File.Exists(filePath))
		{
			a_SaveFile = File.ReadAllText(filePath);
		}

		return a_SaveFile != string.Empty && a_SaveFile != "null";
	}
	
	public static bool HasSavedGame(string a_UserName)
	{
		string output = string.Empty;
		string filePath = Application.persistentDataPath + "/" + a_UserName + "_Save.xml";
		if (File.Exists(filePath))
		{
			output = File.ReadAllText(filePath);
		}

		return output != string.Empty && output != "null";
	}

	public static bool HasSavedGame(string a_UserName, out string a_SaveFile)
	{
		a_SaveFile = string.Empty;
		string filePath = Application.persistentDataPath + "/" + a_UserName + "_Save.xml";
		if (File.Exists(filePath))
		{
			a_SaveFile = File.ReadAllText(filePath);
		}

		return a_SaveFile != string.Empty && a_SaveFile != "null";
	}
	
	public DateTime GetTimeStampFromSave(string a_SaveText)
	{
		Dictionary<string,object> tempInventoryDeserialized = JsonHelper.Deserialize<Dictionary<string,object>>(a_SaveText);
		return (DateTime)tempInventoryDeserialized["TimeStamp"];
	}
	
	public bool LoadSavedData()
	{
		Debug.Log("AutoSaveSystem::LoadSavedData() - top");

		// The bundled save overwrites the user's file at most once per CorePersistent instance. An
		// index outside m_SaveFiles is skipped, and the existing file is loaded instead.
		if (m_DesiredSaveIndex != -1 && !CorePersistent.Instance.m_HasLoadedCheatSave)
		{
			if (m_DesiredSaveIndex > -1 && m_DesiredSaveIndex < m_SaveFiles.Length)
			{
				Debug.Log("AutoSaveSystem::LoadSavedData() - loading saveIndex: " + m_DesiredSaveIndex);
				SetSaveGame(GetFormattedUsername(), m_SaveFiles[m_DesiredSaveIndex].text);

				CorePersistent.Instance.m_HasLoadedCheatSave = true;
			}
		}
		
		string saveText = string.Empty;
		if (!HasSavedGame(out saveText))
		{
			return false;
		}
		else
		{
			// All three keys must be present: every lookup runs before any manager is loaded, so a
			// missing key throws and no manager is changed.
			Dictionary<string,object> deserializedSaveData = JsonHelper.Deserialize<Dictionary<string,object>>(saveText);
			
			string tempInventory = deserializedSaveData["Inventory"].ToString();
			string tempQuest = deserializedSaveData["Quests"].ToString();
			string tempDialogueChar = deserializedSaveData["DialogueCounts"].ToString();
			
			adv_InventoryManager.m_InventManager.FromSerialized(tempInventory);
			adv_QuestManager.m_QuestManager.LoadFromSaveJSON(tempQuest);
			adv_DialogueManager.m_DialogueManager.LoadCharSpeakDataFromJSON(tempDialogueChar);
		}
		
		return true;
	}

	public void BlockSave()
	{
		m_Block = true;
	}

	public void EndBlock()
	{
		m_Block = false;
	}
	
	public void DeleteGames()
	{
	}

	public void WipeGame()
	{
		CorePersistent.Instance.GlobalLoadLevel("PreMainMenu");
	}
	
	public void RestartGame()
	{
		if(CurrentUser.instance == null || !CurrentUser.instance.isLoggedIn())
		{
			PlayerPrefs.SetInt("PPREFS_GUEST_JUST_FINISHED_GAME", 1);
		}
		// Writing null instead of deleting the file makes HasSavedGame report no save for this
		// user.
		SetSaveGame(GetFormattedUsername(), "null");
		
		Time.timeScale = 1f;
		DeletePersistent();
	}
	
	public void DeletePersistent()
	{
		GameObject toBeDestroyed = GameObject.Find("Persistent");
		if (toBeDestroyed != null)
			DestroyImmediate(toBeDestroyed);
	}

	public static void SetSaveGame(string a_Username, string a_SaveString)
	{
		string filePath = Application.persistentDataPath + "/" + a_Username + "_Save.xml";
		File.WriteAllText(filePath, a_SaveString);
	}
	
	public static void DeleteGame(string a_Username)
	{
		string filePath = Application.persistentDataPath + "/" + a_Username + "_Save.xml";
		File.Delete(filePath);
	}
}
