/*
 * Loads, looks up, edits and saves localized strings for a Unity project, organised by language.
 * Each language has two files under Resources/I18n: a JSON keys file of serialized keys that each
 * name a tag, and a plain-text name=text tags file holding the translated text. At runtime an
 * optional cache copy of each file under persistentDataPath overrides entries by name.
 * LoadKeysAndTagsForLanguage fills the static key and tag lists that the lookup and
 * GetTranslatedString methods read, so it must run before lookups return anything but null or
 * placeholder strings. The editing methods load the resource files without the cache, change them,
 * and write them back for every language found, realigning each language's key-to-tag references
 * to a chosen reference language.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Holds no per-instance state. Every list and setting lives in static members, and the lazily
/// created instance only serves the underscore-prefixed lookup methods behind the static wrappers.
/// </summary>
public class I18nManager
{
	private static I18nManager m_Instance = null;
	/// <summary>
	/// Created on first access and reused afterwards.
	/// </summary>
	public static I18nManager Instance
	{
		get 
		{ 
			if(m_Instance == null)
			{
				m_Instance = new I18nManager();
			}
			
			return m_Instance;
		}
	}
	
	/// <summary>
	/// These pieces build every file path below. For locale en_US the keys resource path is
	/// I18n/i18n_en_US_keys, and the editor file is the data path plus
	/// /Resources/I18n/i18n_en_US_keys.txt.
	/// </summary>
	public const string RESOURCES_FOLDER = "/Resources/";
	public const string I18N_FOLDER_NAME = "I18n/";
	public const string JSON_EXTENSION = ".json";
	public const string TXT_EXTENSION = ".txt";
	
	public const string KEYS_FILE_NAME_PREFIX = "i18n_";
	public const string KEYS_FILE_NAME_SUFFIX = "_keys";
	public const string TAGS_FILE_NAME_PREFIX = "i18n_";
	public const string TAGS_FILE_NAME_SUFFIX = "_tags";
	public const string CACHED_FILE_NAME_SUFFIX = "_Cached";
	
	/// <summary>
	/// Placeholder strings returned by GetTranslatedString instead of null, so a missing key, tag
	/// or instance shows up visibly in the text. NULL_KEY_STRING marks a null key and
	/// NULL_TAG_STRING marks a tag that could not be found.
	/// </summary>
	public const string NULL_TAG_STRING = "I18N_NULL_TAG";
	public const string NULL_KEY_STRING = "I18N_NULL_KEY";
	public const string NULL_LANGUAGE_STRING = "I18N_NULL_LANG";
	public const string NULL_INSTANCE_STRING = "I18N_NULL_INST";
	
	/// <summary>
	/// Names of the two SecurePlayerPrefs entries that together persist the chosen language; both
	/// must exist for the saved choice to be used.
	/// </summary>
	private const string PLAYER_PREFS_LANGUAGE_KEY = "PprefsI18nLanguage";
	private const string PLAYER_PREFS_LOCALE_KEY = "PprefsI18nLocale";
	
	/// <summary>
	/// ReloadStrings is raised by ReloadStringsEvent. The two cache events fire after a cache file
	/// has been written, passing the language it belongs to.
	/// </summary>
	public static event Action ReloadStrings;
	public static event Action<I18nLanguage> OnKeysCached;
	public static event Action<I18nLanguage> OnTagsCached;
	
	/// <summary>
	/// The null check skips raising when nobody has subscribed, since invoking a null delegate
	/// throws.
	/// </summary>
	public static void ReloadStringsEvent()
	{	
		if(ReloadStrings != null)
			ReloadStrings();
	}
		
	private static void OnKeysCachedEvent(I18nLanguage a_Language)
	{
		if(OnKeysCached != null)
			OnKeysCached(a_Language);
	}
	
	private static void OnTagsCachedEvent(I18nLanguage a_Language)
	{
		if(OnTagsCached != null)
			OnTagsCached(a_Language);
	}
	
	
	/// <summary>
	/// Shared lists read by every lookup. They are null until LoadKeysAndTagsForLanguage runs, and
	/// each reload replaces them wholesale rather than merging.
	/// </summary>
	private static List<I18nKey> m_AllKeys = null;
	private static List<I18nTag> m_AllTags = null;
	
	/// <summary>
	/// Language the shared lists were loaded for, compared with != to decide whether a reload is
	/// needed.
	/// </summary>
	private static I18nLanguage m_LoadedLanguage = null;
	/// <summary>
	/// Reloads only when forced, when the language differs from the loaded one, when it is null, or
	/// when either list is missing; otherwise the call does nothing. Caching is off by default
	/// here, so only resource files are read unless a_UseCache is set. A null language makes
	/// LoadKeys and LoadTags log errors and return null, which leaves both lists null so the next
	/// call tries again.
	/// </summary>
	public static void LoadKeysAndTagsForLanguage(I18nLanguage a_Language, bool a_ForceReload = false, 
		bool a_UseCache = false)
	{
		if(a_ForceReload || a_Language != m_LoadedLanguage
			|| a_Language == null 
			|| m_AllKeys == null || m_AllTags == null)
		{
			m_AllKeys = LoadKeys(a_Language, a_UseCache);
			m_AllTags = LoadTags(a_Language, a_UseCache);
			m_LoadedLanguage = a_Language;
		}
	}
	
	/// <summary>
	/// Both getters load first if needed and then return the shared list itself, so changes the
	/// caller makes to it affect later lookups.
	/// </summary>
	public static List<I18nKey> GetAllKeysForLanguage(I18nLanguage a_Language)
	{
		LoadKeysAndTagsForLanguage(a_Language);
		return m_AllKeys;
	}
	public static List<I18nTag> GetAllTagsForLanguage(I18nLanguage a_Language)
	{
		LoadKeysAndTagsForLanguage(a_Language);
		return m_AllTags;
	}
	
	public static I18nKey GetI18nKey(string a_KeyName) { if(Instance != null) return Instance._GetI18nKey(a_KeyName); return null; }
	/// <summary>
	/// Linear scan returning the first key with that exact name, or null when nothing matches or
	/// nothing is loaded.
	/// </summary>
	private I18nKey _GetI18nKey(string a_KeyName)
	{
		if(m_AllKeys != null)
		{
			foreach(I18nKey key in m_AllKeys)
			{
				if(key.m_KeyName == a_KeyName)
				{
					return key;
				}
			}
		}
		return null;
	}
	
	public static I18nTag GetI18nTag(string a_TagName) { if(Instance != null) return Instance._GetI18nTag(a_TagName); return null; }
	/// <summary>
	/// Same first-match scan, over the shared tag list.
	/// </summary>
	private I18nTag _GetI18nTag(string a_TagName)
	{
		if(m_AllTags != null)
		{
			foreach(I18nTag tag in m_AllTags)
			{
				if(tag.m_TagName == a_TagName)
				{
					return tag;
				}
			}
		}
		return null;
	}
	
	public static string GetTranslatedString(I18nKey a_Key) { if(Instance != null) return Instance._GetTranslatedString(a_Key); return NULL_INSTANCE_STRING; }
	public static string GetTranslatedString(I18nTag a_Tag) { if(Instance != null) return Instance._GetTranslatedString(a_Tag); return NULL_INSTANCE_STRING; }
	public static string GetTranslatedString(I18nTag a_Tag, TextCase a_TextCase) { if(Instance != null) return Instance._GetTranslatedString(a_Tag, a_TextCase); return NULL_INSTANCE_STRING; }
	/// <summary>
	/// The string overloads take a tag name, not a key name, and resolve it against the loaded
	/// tags; an unknown name ends as NULL_TAG_STRING.
	/// </summary>
	public static string GetTranslatedString(string a_Tag) { if(Instance != null) return Instance._GetTranslatedString(Instance._GetI18nTag(a_Tag)); return NULL_INSTANCE_STRING; }
	public static string GetTranslatedString(string a_Tag, TextCase a_TextCase) { if(Instance != null) return Instance._GetTranslatedString(Instance._GetI18nTag(a_Tag), a_TextCase); return NULL_INSTANCE_STRING; }
	
	
	/// <summary>
	/// Resolves a key in two steps: its tag name selects the text, then the key's own text case is
	/// applied to that text. A key whose tag is not loaded yields NULL_TAG_STRING, not
	/// NULL_KEY_STRING.
	/// </summary>
	private string _GetTranslatedString(I18nKey a_Key)
	{
		if(a_Key == null)
		{
			return NULL_KEY_STRING;
		}
		
		I18nTag tag = _GetI18nTag(a_Key.m_TagName);
		return _GetTranslatedString(tag, a_Key.m_TextCase);
	}
	
	private string _GetTranslatedString(I18nTag a_Tag)
	{
		return _GetTranslatedString(a_Tag, TextCase.None);
	}
	
	private string _GetTranslatedString(I18nTag a_Tag, TextCase a_TextCase)
	{
		if(a_Tag == null)
		{
			return NULL_TAG_STRING;
		}
		
		return StringForCase(a_Tag.m_Text, a_TextCase);
	}
	
	/// <summary>
	/// Null passes through unchanged. UpperCase and LowerCase use the current culture, and
	/// CamelCase uses the current thread culture's ToTitleCase, so hello world becomes Hello World.
	/// Any other case, including None, returns the text as is.
	/// </summary>
	public static string StringForCase(string a_String, TextCase a_TextCase)
	{
		if(a_String == null)
		{
			return a_String;
		}
		
		switch(a_TextCase)
		{
		case TextCase.UpperCase:
			return a_String.ToUpper();
		case TextCase.LowerCase:
			return a_String.ToLower();
		case TextCase.CamelCase:
			return Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(a_String);
		}
		
		return a_String;
	}
	
	
	/// <summary>
	/// Resource paths have no extension and are relative to a Resources folder, as Resources.Load
	/// expects. The FilePath variants add the project data path and .txt to reach the same file on
	/// disk for writing.
	/// </summary>
	private static string KeysResourcesFilePath(I18nLanguage a_Language)
	{
		return I18N_FOLDER_NAME + KEYS_FILE_NAME_PREFIX + a_Language.m_Locale + KEYS_FILE_NAME_SUFFIX;
	}
	private static string TagsResourcesFilePath(I18nLanguage a_Language)
	{
		return I18N_FOLDER_NAME + KEYS_FILE_NAME_PREFIX + a_Language.m_Locale + TAGS_FILE_NAME_SUFFIX;
	}
	
	private static string KeysFilePath(I18nLanguage a_Language)
	{
		return Application.dataPath + RESOURCES_FOLDER + KeysResourcesFilePath(a_Language) + TXT_EXTENSION;
	}
	
	private static string TagsFilePath(I18nLanguage a_Language)
	{
		return Application.dataPath + RESOURCES_FOLDER + TagsResourcesFilePath(a_Language) + TXT_EXTENSION;
	}
	
	/// <summary>
	/// Cache files live under persistentDataPath so they can be written at runtime; for en_US the
	/// keys cache is I18n/i18n_en_US_keys_Cached.txt there.
	/// </summary>
	private static string KeysCacheFilePath(I18nLanguage a_Language)
	{
		return Application.persistentDataPath + "/" + I18N_FOLDER_NAME + KEYS_FILE_NAME_PREFIX + a_Language.m_Locale + KEYS_FILE_NAME_SUFFIX + CACHED_FILE_NAME_SUFFIX + TXT_EXTENSION;
	}
	
	private static string TagsCacheFilePath(I18nLanguage a_Language)
	{
		return Application.persistentDataPath + "/" + I18N_FOLDER_NAME + KEYS_FILE_NAME_PREFIX + a_Language.m_Locale + TAGS_FILE_NAME_SUFFIX + CACHED_FILE_NAME_SUFFIX + TXT_EXTENSION;
	}
	
	/// <summary>
	/// Builds a backup name stamped with local time as Year:Month:Day_Hour-Minute-Second, with no
	/// zero padding on any part.
	/// </summary>
	private static string KeysCacheBackupFilePath(I18nLanguage a_Language)
	{
		DateTime today = DateTime.Now;
		string dateString = today.Year + ":" + today.Month + ":" + today.Day
			+ "_" + today.Hour + "-" + today.Minute + "-" + today.Second;
		
		return Application.persistentDataPath + "/" + I18N_FOLDER_NAME 
			+ "Backup/" + KEYS_FILE_NAME_PREFIX + a_Language.m_Locale + 
				KEYS_FILE_NAME_SUFFIX + CACHED_FILE_NAME_SUFFIX + dateString + TXT_EXTENSION;
	}
	
	private static string TagsCacheBackupFilePath(I18nLanguage a_Language)
	{
		DateTime today = DateTime.Now;
		string dateString = today.Year + ":" + today.Month + ":" + today.Day
			+ "_" + today.Hour + "-" + today.Minute + "-" + today.Second;
		
		return Application.persistentDataPath + "/" + I18N_FOLDER_NAME 
			+ "Backup/" + TAGS_FILE_NAME_PREFIX + a_Language.m_Locale + 
				TAGS_FILE_NAME_SUFFIX + CACHED_FILE_NAME_SUFFIX + dateString + TXT_EXTENSION;
	}
	
	
	/// <summary>
	/// Writes the full key list for one language, then treats that list as the reference for tag
	/// names in every other language. The caller's list is sorted in place by key name and
	/// serialized as a pretty-printed object with language and keys entries.
	/// </summary>
	public static void SaveKeys(I18nLanguage a_Language, List<I18nKey> a_Keys, bool a_DoAssetRefresh = true)
	{
		if(a_Language == null || a_Language.IsEmptyLanguage || a_Keys == null)
		{
			Debug.LogError("Cannot save keys when language and / or keys is null! Language = [" 
				+ a_Language + "], keys = [" + a_Keys + "].");
			return;
		}
		
		a_Keys.Sort(SortI18nKeys);
		
		Dictionary<string, object> rootDict = new Dictionary<string, object>();
		rootDict["language"] = a_Language.ToJSON();
		Dictionary<string, object>[] tempKeysList = new Dictionary<string, object>[a_Keys.Count];
		
		for(int i = 0; i < a_Keys.Count; i++)
		{
			tempKeysList[i] = a_Keys[i].ToJSON();
		}
		
		rootDict["keys"] = tempKeysList;
		string json = SerializeJSONString(rootDict, true);
		
		string savePath = KeysFilePath(a_Language);
		EditorStorage.SaveString(savePath, json);
		
		// Each other language is reloaded from its resource file and rewritten so that keys with
		// the same name point at the same tags as a_Keys, while their other fields stay as loaded.
		List<I18nLanguage> allLanguages = I18nManager.GetAllAvailableLanguages();
		foreach(I18nLanguage language in allLanguages)
		{
			if(language == a_Language)
			{
				continue;
			}
			
			List<I18nKey> allKeys = I18nManager.LoadKeys(language, false); //Only process the files specifically, not the combined. 
			I18nManager.SaveKeysTagReferenceOnly(language, allKeys, a_Keys, a_DoAssetRefresh);
		}
	}
	
	/// <summary>
	/// Rewrites one language's keys, copying only the tag name from the reference key with the same
	/// name. Keys with no match keep their tag and log a warning, and reference keys absent from
	/// a_Keys are not added. Both lists are sorted in place and the entries of a_Keys are changed.
	/// </summary>
	public static void SaveKeysTagReferenceOnly(I18nLanguage a_Language, List<I18nKey> a_Keys, List<I18nKey> a_TagReferenceKeys, bool a_DoAssetRefresh = true)
	{
		if(a_Language == null || a_Language.IsEmptyLanguage || a_Keys == null || a_TagReferenceKeys == null)
		{
			Debug.LogError("Cannot save keys when language and / or keys is null! Language = [" 
				+ a_Language + "], keys = [" + a_Keys + "], tag ref keys = [" + a_TagReferenceKeys + "].");
			return;
		}
		
		a_Keys.Sort(SortI18nKeys);
		a_TagReferenceKeys.Sort(SortI18nKeys);
		
		Dictionary<string, object> rootDict = new Dictionary<string, object>();
		rootDict["language"] = a_Language.ToJSON();
		Dictionary<string, object>[] tempKeysList = new Dictionary<string, object>[a_Keys.Count];
		
		for(int i = 0; i < a_Keys.Count; i++)
		{
			I18nKey thisKey = a_Keys[i];
			
			I18nKey matchingKey = null;
			// Linear search by name for each key, so the cost grows with the product of the two
			// list sizes.
			foreach(I18nKey tempKey in a_TagReferenceKeys)
			{
				if(tempKey.m_KeyName == thisKey.m_KeyName)
				{
					matchingKey = tempKey;
					break;
				}
			}
			
			if(matchingKey != null)
			{
				thisKey.m_TagName = matchingKey.m_TagName;
			}
			else
			{
				Debug.LogWarning("Tag ref key is null! thisKey = [" + thisKey + "] for language [" + a_Language + "].");
			}
			
			tempKeysList[i] = thisKey.ToJSON();
		}
		
		rootDict["keys"] = tempKeysList;
		string json = SerializeJSONString(rootDict, true);
		
		string savePath = KeysFilePath(a_Language);
		EditorStorage.SaveString(savePath, json);
	}
	
	/// <summary>
	/// Builds the effective key list: the Resources keys file first, then, when a_UseCache is set,
	/// the cached file overrides entries by name. For example, resource keys A and B with cached
	/// keys B and C give A, B with its cached values, and C. A missing resource file yields an
	/// empty base list with a warning; null is returned only for a null or empty language.
	/// </summary>
	public static List<I18nKey> LoadKeys(I18nLanguage a_Language, bool a_UseCache = true)
	{
		if(a_Language == null || a_Language.IsEmptyLanguage)
		{
			Debug.LogError("Cannot load keys when language is null!");
			return null;
		}
		
		List<I18nKey> returnedKeys = new List<I18nKey>();
		
		//load normal #language#_keys.txt
		string languageKeysJSON = null;
		TextAsset languageKeysAsset = Resources.Load<TextAsset>(KeysResourcesFilePath(a_Language));
		if(languageKeysAsset != null)
		{
			languageKeysJSON = languageKeysAsset.text;
		}
		
		//load cached #language#_keys_Cached.txt
		string cachedJSON = GetCachedKeysFile(a_Language);
		
		//parse both files
		List<I18nKey> languageKeys = ParseKeysFromJSONString(languageKeysJSON, a_Language);
		List<I18nKey> cachedKeys = new List<I18nKey>();
		
		if(a_UseCache && !string.IsNullOrEmpty(cachedJSON))
		{
			cachedKeys = ParseKeysFromJSONString(cachedJSON, a_Language);
		}
		
		//add them all
		for(int i = 0; i < languageKeys.Count; i++)
		{
			returnedKeys.Add(languageKeys[i]);
		}
		
		//then loop through all the cached keys and replace what keys are there...
		//the values can be overridden, so use the cached version over the #language#_keys.txt version...
		if(a_UseCache)
		{
			for(int i = 0; i < cachedKeys.Count; i++)
			{
				bool foundRawKeyMatch = false;

				I18nKey cachedKey = cachedKeys[i];
				// There is no break after a match, so if the base list holds duplicate names, each
				// one is populated from the cached key.
				for(int j = 0; j < returnedKeys.Count; j++)
				{
					I18nKey rawKey = returnedKeys[j];
					if(cachedKey.m_KeyName == rawKey.m_KeyName)
					{
						foundRawKeyMatch = true;
						rawKey.PopulateFromKey(cachedKey);
					}
				}
				
				if(!foundRawKeyMatch)
				{
					returnedKeys.Add(cachedKey);
				}
			}
		}
		
		// Sorting by name makes the result order independent of file order and of where
		// cached-only keys were appended.
		returnedKeys.Sort(SortI18nKeys);
		
		return returnedKeys;
	}

	/// <summary>
	/// Expects a JSON object with a language object and a keys array. The language only serves a
	/// mismatch warning, and each key is built with a_Language regardless. Because GetValueFromDict
	/// type-checks with is, the keys entry must deserialize as an array of dictionaries or no keys
	/// are read.
	/// </summary>
	public static List<I18nKey> ParseKeysFromJSONString(string a_JSONKeysString, I18nLanguage a_Language)
	{
		List<I18nKey> foundKeys = new List<I18nKey>();
		
		if(!string.IsNullOrEmpty(a_JSONKeysString))
		{
			Dictionary<string, object> rootDict = JsonHelper.Deserialize<Dictionary<string, object>>(a_JSONKeysString);
			
			Dictionary<string, object> langDict = GetValueFromDict<Dictionary<string, object>>(rootDict, "language", null);
			if(langDict != null)
			{
				I18nLanguage lang = new I18nLanguage(langDict);
				if(lang != a_Language)
				{
					Debug.LogWarning("Language loaded is different from language requested! Loaded = [" + lang + "], requested = [" + a_Language + "].");
				}
			}
			else
			{
				Debug.LogWarning("Language dict is null from JSON dictionary! JsonString:\n" + a_JSONKeysString);
			}
			
			Dictionary<string, object>[] allKeys = GetValueFromDict<Dictionary<string, object>[]>(rootDict, "keys", null);
			if(allKeys != null)
			{
				for(int i = 0; i < allKeys.Length; i++)
				{	
					I18nKey newKey = new I18nKey(allKeys[i], a_Language);
					foundKeys.Add(newKey);
				}
			}
			else
			{
				Debug.LogWarning("Keys dict array is null from JSON dictionary! JsonString:\n" + a_JSONKeysString);
			}
		}
		else
		{
			Debug.LogWarning("KeysJSONString is null. Cannot parse any keys.");
		}
		
		return foundKeys;
	}

	/// <summary>
	/// Reads only the language object of a keys file; GetAllAvailableLanguages uses it to learn
	/// which language each file belongs to.
	/// </summary>
	public static I18nLanguage ParseLanguageFromJSONString(string a_JSONKeysString)
	{	
		if(!string.IsNullOrEmpty(a_JSONKeysString))
		{
			Dictionary<string, object> rootDict = JsonHelper.Deserialize<Dictionary<string, object>>(a_JSONKeysString);
			
			Dictionary<string, object> langDict = GetValueFromDict<Dictionary<string, object>>(rootDict, "language", null);
			if(langDict != null)
			{
				return new I18nLanguage(langDict);
			}
			else
			{
				Debug.LogWarning("Language dict is null from JSON dictionary! JsonString:\n" + a_JSONKeysString);
			}
		}
		else
		{
			Debug.LogWarning("KeysJSONString is null. Cannot parse a language.");
		}
		
		return null;
	}
	
	
	/// <summary>
	/// Writes tags as name=text lines joined by newlines, with no trailing newline. Any equals sign
	/// in the text is written as _EQ_, so the first equals sign on a line is the only separator
	/// ParseTagsFromTextString sees. Newlines inside text are written as is and come back as
	/// continuation lines.
	/// </summary>
	public static void SaveTags(I18nLanguage a_Language, List<I18nTag> a_Tags, bool a_DoAssetRefresh = true)
	{
		if(a_Language == null || a_Language.IsEmptyLanguage || a_Tags == null)
		{
			Debug.LogError("Cannot save tags when language and / or keys is null! Language = [" 
				+ a_Language + "], tags = [" + a_Tags + "].");
			return;
		}
		
		a_Tags.Sort(SortI18nTags);

		StringBuilder rootStr = new StringBuilder();
		for(int i = 0; i < a_Tags.Count; i++)
		{
			I18nTag tempTag = a_Tags[i];
			
			string tagText = tempTag.m_Text;
			string equalStr = "=" + string.Empty;
			tagText = tagText.Replace(equalStr, "_EQ_");
			
			rootStr.Append(tempTag.m_TagName).Append('=').Append(tagText);
			if(i < a_Tags.Count - 1)
			{
				rootStr.Append('\n');
			}
		}
		string savePath = TagsFilePath(a_Language); //TXT_EXTENSION
		EditorStorage.SaveString(savePath, rootStr.ToString());
	}
	
	/// <summary>
	/// Same override scheme as LoadKeys: resource tags first, then cached tags replace those with
	/// matching names and unmatched ones are appended, all sorted by name.
	/// </summary>
	public static List<I18nTag> LoadTags(I18nLanguage a_Language, bool a_UseCache = true)
	{
		if(a_Language == null || a_Language.IsEmptyLanguage)
		{
			Debug.LogError("Cannot load tags when language is null!");
			return null;
		}
		
		List<I18nTag> returnedTags = new List<I18nTag>();
		
		//load normal #language#_tags.txt
		string languageTagsTxt = null;
		TextAsset languageTagsAsset = Resources.Load<TextAsset>(TagsResourcesFilePath(a_Language));
		if(languageTagsAsset != null)
		{
			languageTagsTxt = languageTagsAsset.text;
		}
		
		//load cached #language#_tags_Cached.txt
		string cachedTxt = GetCachedTagsFile(a_Language);
		
		//parse both files
		List<I18nTag> languageTags = ParseTagsFromTextString(languageTagsTxt, a_Language);
		List<I18nTag> cachedTags = new List<I18nTag>();
		
		if(a_UseCache && !string.IsNullOrEmpty(cachedTxt))
		{
			cachedTags = ParseTagsFromTextString(cachedTxt, a_Language);
		}
		
		//add them all
		for(int i = 0; i < languageTags.Count; i++)
		{
			returnedTags.Add(languageTags[i]);
		}
		
		//then loop through all the cached tags and replace what tags are there...
		//the values can be overridden, so use the cached version over the #language#_tags.txt version...
		if(a_UseCache)
		{
			for(int i = 0; i < cachedTags.Count; i++)
			{
				bool foundRawTagMatch = false;

				I18nTag cachedTag = cachedTags[i];
				for(int j = 0; j < returnedTags.Count; j++)
				{
					I18nTag rawTag = returnedTags[j];
					if(cachedTag.m_TagName == rawTag.m_TagName)
					{
						foundRawTagMatch = true;
						rawTag.PopulateFromTag(cachedTag);
					}
				}
				
				if(!foundRawTagMatch)
				{
					returnedTags.Add(cachedTag);
				}
			}
		}
		
		returnedTags.Sort(SortI18nTags);
		
		return returnedTags;
	}
	
	/// <summary>
	/// Parses the name=text format line by line. A line with an equals sign starts a new tag named
	/// by the text before it; a line without one is appended to the current tag after a newline, so
	/// multi-line text and blank lines survive. Example: greet=Hi_EQ_there, then more, then bye=Bye
	/// gives greet with Hi=there and more on a second line, and bye with Bye. Lines without a
	/// separator before the first tag are logged and dropped.
	/// </summary>
	public static List<I18nTag> ParseTagsFromTextString(string a_TagsTextString, I18nLanguage a_Language)
	{
		List<I18nTag> foundTags = new List<I18nTag>();
		
		if(!string.IsNullOrEmpty(a_TagsTextString))
		{			
			string[] split = a_TagsTextString.Split('\n');
			I18nTag currentTag = null;
			for(int i = 0; i < split.Length; i++)
			{
				string[] lineSplit = split[i].Split('=');
				string equalStr = "=" + string.Empty;
				if(lineSplit.Length > 1)
				{
					if(currentTag != null)
					{
						foundTags.Add(currentTag);
					}
					
					currentTag = new I18nTag();
					// Each tag gets its own copy of the language rather than sharing a_Language.
					currentTag.m_Language = new I18nLanguage(a_Language.m_Language, a_Language.m_Locale);
					currentTag.m_TagName = lineSplit[0];
					currentTag.m_Text = string.Empty;
					
					// The pieces after the first equals sign are concatenated directly. Saved
					// files escape equals signs in text as _EQ_, so they hold one separator per
					// line.
					for(int j = 1; j < lineSplit.Length; j++)
					{
						string tagText = lineSplit[j];
						tagText = tagText.Replace("_EQ_", equalStr);
						currentTag.m_Text += tagText;
					}
				}
				else if(currentTag != null)
				{
					string tagText = lineSplit[0];
					tagText = tagText.Replace("_EQ_", equalStr);
					currentTag.m_Text += '\n' + tagText;
				}
				else
				{
					Debug.LogWarning("Current tag is null and this line has no separator char! Line = [" + lineSplit[0] + "].");
				}
			}
			
			// The last tag is added here, because every other tag is added only when the next one
			// starts.
			if(currentTag != null)
			{
				foundTags.Add(currentTag);
			}
		}
		else
		{
			Debug.LogWarning("TagsTextString is null. Cannot parse and tags.");
		}
		
		return foundTags;
	}
	
	/// <summary>
	/// Null entries sort first, and names are compared with String.Compare, which uses the current
	/// culture.
	/// </summary>
	private static int SortI18nKeys(I18nKey a, I18nKey b)
	{
		if(a == null)
		{
			if(b == null)
			{
				return 0;
			}
			return -1;
		}
		
		if(b == null)
		{
			return 1;
		}
		
		return String.Compare(a.m_KeyName, b.m_KeyName);
	}
	
	private static int SortI18nTags(I18nTag a, I18nTag b)
	{
		if(a == null)
		{
			if(b == null)
			{
				return 0;
			}
			return -1;
		}
		
		if(b == null)
		{
			return 1;
		}
		
		return String.Compare(a.m_TagName, b.m_TagName);
	}
	
	public static void AddNewKey(I18nKey a_NewKey)
	{
		List<I18nLanguage> allLang = GetAllAvailableLanguages();
		foreach(I18nLanguage language in allLang)
		{
			AddNewKey(a_NewKey, language);
		}
	}
	
	/// <summary>
	/// Appends the same key object to a language's resource key file. SaveKeys then realigns every
	/// other language's existing keys to this language's tag names, so after the first language is
	/// saved all others carry its tag names for shared keys.
	/// </summary>
	private static void AddNewKey(I18nKey a_NewKey, I18nLanguage a_Language)
	{
		List<I18nKey> allKeys = LoadKeys(a_Language, false); //Only process the files specifically, not the combined. 
		
		allKeys.Add(a_NewKey);
		SaveKeys(a_Language, allKeys);
	}
	
	/// <summary>
	/// Adds the tag object to every language's resource tag file, so each language starts with the
	/// same text. It then sets each language's key tag names to those in a_Language's keys, which
	/// are reloaded on every pass and so pick up rewrites from earlier passes.
	/// </summary>
	public static void AddNewTag(I18nTag a_NewTag, I18nLanguage a_Language, bool a_DoRefresh = true)
	{
		List<I18nLanguage> allLang = GetAllAvailableLanguages();
		foreach(I18nLanguage language in allLang)
		{
			//work through total tags first
			List<I18nTag> allTags = LoadTags(language, false);
			allTags.Add(a_NewTag);
			SaveTags(language, allTags, a_DoRefresh);
			
			//then work through added keys and change the tags to the default tag if this is the default language
			List<I18nKey> allKeys = LoadKeys(language, false);
			List<I18nKey> defTagKeys = LoadKeys(a_Language, false);
			SaveKeysTagReferenceOnly(language, allKeys, defTagKeys, a_DoRefresh);
		}
	}
	
	/// <summary>
	/// Requires the shared key list to be loaded, since Contains is called on m_AllKeys. The
	/// membership test uses the key object's equality, while the per-language removal matches by
	/// name.
	/// </summary>
	public static void DeleteKey(I18nKey a_KeyToDelete, bool a_DoAssetRefresh = true)
	{
		if(m_AllKeys.Contains(a_KeyToDelete))
		{
			List<I18nLanguage> allLang = GetAllAvailableLanguages();
			foreach(I18nLanguage language in allLang)
			{
				DeleteKey(a_KeyToDelete, language);
			}
		}
		else
		{
			Debug.LogError("Can't delete a key that doesn't exist.");
		}
	}
	
	/// <summary>
	/// Removes only the first key with that name; SaveKeys then rewrites the file and realigns the
	/// other languages' tag names to this one.
	/// </summary>
	private static void DeleteKey(I18nKey a_KeyToDelete, I18nLanguage a_Language)
	{
		List<I18nKey> allKeys = LoadKeys(a_Language, false); //Only process the files specifically, not the combined.
		
		int foundIndex = -1;
		for(int i = 0; i < allKeys.Count; i++)
		{
			if(allKeys[i].m_KeyName == a_KeyToDelete.m_KeyName)
			{
				foundIndex = i;
				break;
			}
		}
		
		if(foundIndex != -1)
		{
			allKeys.RemoveAt(foundIndex);
			SaveKeys(a_Language, allKeys);
		}
		else
		{
			Debug.LogError("Key not found for language: " + a_Language.m_Language);
		}
	}
	
	/// <summary>
	/// For each language, removes the first tag with the given name, repoints keys that used it to
	/// the first tag in the shared loaded tag list, and saves both files. Then, whether or not the
	/// tag was found, that language's keys are realigned to a_Language's saved keys, so a_Language
	/// decides the final tag names.
	/// </summary>
	public static void DeleteTag(I18nTag a_TagToDelete, I18nLanguage a_Language, bool a_DoAssetRefresh = true)
	{
		List<I18nLanguage> allLang = GetAllAvailableLanguages();
		foreach(I18nLanguage language in allLang)
		{
			List<I18nTag> allTags = LoadTags(language, false);
			List<I18nKey> allKeys = LoadKeys(language, false);
			
			int foundIndex = -1;
			for(int i = 0; i < allTags.Count; i++)
			{
				if(allTags[i].m_TagName == a_TagToDelete.m_TagName)
				{
					foundIndex = i;
					break;
				}
			}
			
			if(foundIndex != -1)
			{
				allTags.RemoveAt(foundIndex);
				SaveTags(language, allTags, true);
				
				for(int i = 0; i < allKeys.Count; i++)
				{
					if(allKeys[i].m_TagName == a_TagToDelete.m_TagName)
					{
						allKeys[i].m_TagName = m_AllTags[0].m_TagName;
					}
				}
				I18nManager.SaveKeysTagReferenceOnly(language, allKeys, allKeys, true);
			}
			else
			{
				Debug.LogError("Tag not found for language: " + language.m_Language);
			}
			
			List<I18nKey> savedKeys = LoadKeys(language, false);
			List<I18nKey> defTagKeys = LoadKeys(a_Language, false);
			I18nManager.SaveKeysTagReferenceOnly(language, savedKeys, defTagKeys, true);
		}
	}
    
    /// <summary>
    /// True only when both the language name and the locale were saved.
    /// </summary>
    public static bool HasLanguageSavedToPlayerPrefs
    {
        get
        {
            return SecurePlayerPrefs.HasKey(PLAYER_PREFS_LANGUAGE_KEY)
                && SecurePlayerPrefs.HasKey(PLAYER_PREFS_LOCALE_KEY);
        }
    }
	
	/// <summary>
	/// Prefers the live I18nMonoBehaviour's language. Without one, it rebuilds a language from the
	/// saved preferences, or English en_US when none were saved, returning a new object on each
	/// read.
	/// </summary>
	public static I18nLanguage StaticLanguage
	{
		get
		{
            if (I18nMonoBehaviour.m_Instance != null) 
            {
                return I18nMonoBehaviour.m_Instance.m_Language;
            }
            else
            {
                string tempLang;
                string tempLocale;

                if (HasLanguageSavedToPlayerPrefs)
                {
                    tempLang = SecurePlayerPrefs.GetString(PLAYER_PREFS_LANGUAGE_KEY, string.Empty, false);
                    tempLocale = SecurePlayerPrefs.GetString(PLAYER_PREFS_LOCALE_KEY, string.Empty, false);
                }
                else
                {
                    tempLang = "English";
                    tempLocale = "en_US";
                }

                return new I18nLanguage(tempLang, tempLocale);
            }
		}
		// Null clears both saved entries. In either case the live behaviour, if any, receives the
		// value, including null.
		set
		{
            if (value == null) 
            {
                SecurePlayerPrefs.DeleteKey(PLAYER_PREFS_LANGUAGE_KEY);
                SecurePlayerPrefs.DeleteKey(PLAYER_PREFS_LOCALE_KEY);
            }
            else 
            {
                SecurePlayerPrefs.SetString(PLAYER_PREFS_LANGUAGE_KEY, value.m_Language);
                SecurePlayerPrefs.SetString(PLAYER_PREFS_LOCALE_KEY, value.m_Locale);
            }			
            
            if(I18nMonoBehaviour.m_Instance != null)
			{
				I18nMonoBehaviour.m_Instance.m_Language = value;
			}
		}
	}
	
	/// <summary>
	/// In play mode or a build, only the live behaviour's language is returned, as a single entry.
	/// In the editor outside play mode it scans the Resources/I18n folder: the keys path for an
	/// empty language, ending in /Resources/I18n/i18n__keys.txt, is cut at its last slash to get
	/// the folder. Every .txt file whose path contains _keys then contributes the language read
	/// from its JSON.
	/// </summary>
	public static List<I18nLanguage> GetAllAvailableLanguages()
	{	
		List<I18nLanguage> allLang = new List<I18nLanguage>();
	    if (Application.isPlaying || !Application.isEditor)
        {
            if(Instance != null)
            {
                allLang.Add(I18nMonoBehaviour.m_Instance.m_Language);
            }
	    }
        else
		{
			I18nLanguage newLanguage = new I18nLanguage(string.Empty, string.Empty);
			string langPath = KeysFilePath(newLanguage);
			
			int lastIndex = langPath.LastIndexOf('/');
			langPath = langPath.Substring(0, lastIndex);
			
			string[] allFiles = EditorStorage.AllFilesAtPath(langPath, "*.txt");
			foreach(string file in allFiles)
			{
				if(file.Contains(KEYS_FILE_NAME_SUFFIX))
				{
					string langFile = EditorStorage.ReadString(file);
					
					I18nLanguage loadedLang = ParseLanguageFromJSONString(langFile);
					if(loadedLang != null)
					{
						allLang.Add(loadedLang);
					}
				}
			}
		}
		
		return allLang;
	}
	
	/// <summary>
	/// Copies the source language's resource keys and tags, without the cache, into new files for
	/// the added language. SaveKeys then realigns the other languages to these tag names, which
	/// match the source's.
	/// </summary>
	public static void AddNewLanguage(I18nLanguage a_LanguageToAdd, I18nLanguage a_LanguageToCopy)
	{
		List<I18nKey> currentKeys = LoadKeys(a_LanguageToCopy, false);
		List<I18nTag> currentTags = LoadTags(a_LanguageToCopy, false);
		
		SaveKeys(a_LanguageToAdd, currentKeys);
		SaveTags(a_LanguageToAdd, currentTags);
	}
	
	/// <summary>
	/// Expects a live I18nMonoBehaviour, which is dereferenced without a check; assigning
	/// StaticLanguage then persists the choice.
	/// </summary>
	public void SetLanguage(I18nLanguage a_NewLanguage)
	{
		I18nMonoBehaviour.m_Instance.m_Language = a_NewLanguage;
		StaticLanguage = a_NewLanguage;
	}
	
	
	
	/// <summary>
	/// Returns whatever LocalStorage reads from the cache path; LoadKeys treats null or empty as no
	/// cache.
	/// </summary>
	public static string GetCachedKeysFile(I18nLanguage a_Language)
	{
		if(a_Language == null || a_Language.IsEmptyLanguage)
		{
			Debug.LogError("Cannot load cached keys when language is null!");
			return null;
		}
		
		string jsonFilePath = KeysCacheFilePath(a_Language);
		string backupJsonText = LocalStorage.ReadString(jsonFilePath);
		
		return backupJsonText;
	}
	
	public static string GetCachedTagsFile(I18nLanguage a_Language)
	{
		if(a_Language == null || a_Language.IsEmptyLanguage)
		{
			Debug.LogError("Cannot load cached tags when language is null!");
			return null;
		}
		
		string jsonFilePath = TagsCacheFilePath(a_Language);
		string contents = LocalStorage.ReadString(jsonFilePath);
		
		return contents;
	}
	
	/// <summary>
	/// Stores the given content as the cache file that LoadKeys parses as keys JSON, then raises
	/// OnKeysCached. It does not refresh the shared lists; a later LoadKeysAndTagsForLanguage call
	/// with a_ForceReload and a_UseCache set reads the new content.
	/// </summary>
	public static void CacheKeysFile(I18nLanguage a_Language, string a_JSONKeysFileContents)
	{
		if(a_Language == null || a_Language.IsEmptyLanguage || string.IsNullOrEmpty(a_JSONKeysFileContents))
		{
			Debug.LogWarning("Cannot cache keys file when language / file contents are null / empty! Language = [" + a_Language 
				+ "], fileContents = [" + a_JSONKeysFileContents + "].");
			return;
		}
		
		string jsonFilePath = KeysCacheFilePath(a_Language);
		LocalStorage.SaveString(jsonFilePath, a_JSONKeysFileContents);

		OnKeysCachedEvent(a_Language);
	}
	
	/// <summary>
	/// Same as CacheKeysFile but for tags, whose cache content must use the name=text format that
	/// ParseTagsFromTextString reads.
	/// </summary>
	public static void CacheTagsFile(I18nLanguage a_Language, string a_TagsFileContents)
	{
		if(a_Language == null || a_Language.IsEmptyLanguage || string.IsNullOrEmpty(a_TagsFileContents))
		{
			Debug.LogWarning("Cannot cache tags file when language / file contents are null / empty! Language = [" + a_Language 
				+ "], fileContents = [" + a_TagsFileContents + "].");
			return;
		}
		
		string jsonFilePath = TagsCacheFilePath(a_Language);
		LocalStorage.SaveString(jsonFilePath, a_TagsFileContents);

		OnTagsCachedEvent(a_Language);
	}
	
	
	/// <summary>
	/// Thin wrapper so every save path serializes through the same JsonHelper call.
	/// </summary>
	public static string SerializeJSONString(object obj, bool a_Pretty = false)
	{
		return JsonHelper.Serialize(obj, a_Pretty);
	}
	
	/// <summary>
	/// Tries the value as double, then float, then int, because GetValueFromDict matches the boxed
	/// type exactly and a number may be stored as any of these. NaN and int.MinValue act as
	/// not-found markers, and a_DefaultValue is returned with a warning only when all three fail.
	/// </summary>
	public static float GetFloatValueFromDict(Dictionary<string, object> a_Dict, string a_Key, float a_DefaultValue)
	{
		double fetchedDouble = GetValueFromDict<double>(a_Dict, a_Key, double.NaN, false);
		if(double.IsNaN(fetchedDouble))
		{
			float fetchedFloat = GetValueFromDict<float>(a_Dict, a_Key, float.NaN, false);
			if(float.IsNaN(fetchedFloat))
			{
				int fetchedInt = GetValueFromDict<int>(a_Dict, a_Key, int.MinValue, false);
				if(fetchedInt == int.MinValue)
				{
					Debug.LogWarning("Dictionary does not have key [" + a_Key + "], returning default float value of [" 
						+ a_DefaultValue + "]...");
					return a_DefaultValue;
				}

				return (float)fetchedInt;
			}
			
			return fetchedFloat;
		}
		
		return (float)fetchedDouble;
	}
	
	/// <summary>
	/// Returns the default when the key is missing or the stored value is not of type T. No
	/// conversion is attempted, so a boxed long requested as int gives the default.
	/// </summary>
	public static T GetValueFromDict<T>(Dictionary<string, object> a_Dict, string a_Key, T a_DefaultValue, bool a_DoDebug = true)
	{
		if(a_Dict.ContainsKey(a_Key))
		{
			object value = a_Dict[a_Key];
			if(value is T)
			{
				return (T)value;
			}
		}
		
		if(a_DoDebug)
			Debug.LogWarning("Dictionary does not have key [" + a_Key + "], returning default value of [" + a_DefaultValue + "]...");
		
		return a_DefaultValue;
	}
}
