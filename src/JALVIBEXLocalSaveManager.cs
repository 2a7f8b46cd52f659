/*
 * Keeps one guest player's profile, medal counters and single character in a static LocalSaveData
 * object, and stores it as a versioned binary file under Application.persistentDataPath. Avatar
 * and lair images are kept as separate raw files beside it. LoadLocalSaveData fills the static
 * object from disk. Each mutating method edits that object and then calls SaveLocalSaveData, which
 * rewrites the whole file. UnitySerializer writes fields in a fixed order, so each Serialise and
 * its Deserialise must match exactly. Public methods take callbacks and invoke them synchronously
 * before returning; the friends, invitation and account methods only log and return false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
/// <summary>
/// Every member this class adds is static, so callers reach the save data through the class name
/// rather than through the persistent singleton instance.
/// </summary>
public class JALVIBEXLocalSaveManager : MonoBehaviourSingletonPersistent<JALVIBEXLocalSaveManager>
{
    /// <summary>
    /// Bare file names with no extension; the path properties further down join each one to
    /// Application.persistentDataPath with a forward slash.
    /// </summary>
    private const string SAVE_FILE_NAME                         = "SA_SaveFile";
    private const string AVATAR_FILE_NAME                       = "SA_LocalAvatar";
    private const string LAIR_IMAGE_FILE_NAME                   = "SA_LocalLairImage";

    private const bool DELETE_SAVE_FILE_ON_FAILURE_TO_LOAD_LOCAL_SAVE = false;



    /// <summary>
    /// Stores all save data locally
    /// </summary>
    public class LocalSaveData : ISerialisedData
    {
        /// <summary>
        /// Written as the first int of every save file. LocalSaveData.Deserialise accepts versions
        /// from 1 up to this value. CharacterData reads its trailing event-data string only when
        /// the version is 2 or higher. Raising this therefore needs a matching version-guarded read
        /// for any newly appended field.
        /// </summary>
        private const int SAVE_DATA_VERSION                     = 2;


        // Responsible for storing user profile data
        public class UserData : ISerialisedData
        {
            // Use this for data
            public JALVIBEXServerManager.GameStates GameStatus;
            /// <summary>
            /// Null by default, but Serialise writes null as an empty string, so after a save and
            /// reload this holds "" rather than null.
            /// </summary>
            public string GameSettings                          = null;
            /// <summary>
            /// MinValue until UpdateProfileLastReward sets it; it is stored through ToBinary, which
            /// keeps the DateTimeKind as well as the ticks.
            /// </summary>
            public DateTime LastBonusAt                         = DateTime.MinValue;
            public int ObstacleCourseHighScore                  = 0;
            
            /// <summary>
            /// AddCurrency applies the same delta to a balance and to its matching Total field,
            /// negative deltas included; nothing else in this class writes the currency fields.
            /// </summary>
            public int QuestCompletedTotal                      = 0;
            public int PlayTime                                 = 0;
            public int EnemiesDefeated                          = 0;
            public int CurrencyAmount_Gold                      = 0;
            public int CurrencyAmount_GreenheartTokens          = 0;
            public int CurrencyAmount_GoldTotal                 = 0;
            public int CurrencyAmount_GreenheartTokensTotal     = 0;




            /// <summary>
            /// Writes eleven values in this exact order, which differs from the field declaration
            /// order. Deserialise must read the same sequence and types: GameStatus as an int and
            /// LastBonusAt as a long. Always returns true.
            /// </summary>
            public bool Serialise(UnitySerializer a_US)
            {
                // The enum is stored by its numeric value, so renumbering GameStates members
                // changes what existing save files load as.
                a_US.Serialize((int)GameStatus);
                a_US.Serialize(GameSettings ?? string.Empty);
                a_US.Serialize(ObstacleCourseHighScore);
                a_US.Serialize(QuestCompletedTotal);
                a_US.Serialize(PlayTime);
                a_US.Serialize(EnemiesDefeated);
                a_US.Serialize(LastBonusAt.ToBinary());
                a_US.Serialize(CurrencyAmount_Gold);
                a_US.Serialize(CurrencyAmount_GreenheartTokens);
                a_US.Serialize(CurrencyAmount_GoldTotal);
                a_US.Serialize(CurrencyAmount_GreenheartTokensTotal);
                
                return true;
            }
            /// <summary>
            /// Reads the same layout for every save version, so the version argument is not
            /// consulted here.
            /// </summary>
            public bool Deserialise(UnitySerializer a_US, int a_SaveDataVersion)
            {
                try
                {
                    int m_GameStatusValue = a_US.DeserializeInt();
                    // A plain cast accepts any int, so a stored number with no matching GameStates
                    // member still loads without error.
                    this.GameStatus = (JALVIBEXServerManager.GameStates)m_GameStatusValue;
                    this.GameSettings = a_US.DeserializeString();
                    this.ObstacleCourseHighScore = a_US.DeserializeInt();
                    this.QuestCompletedTotal = a_US.DeserializeInt();
                    this.PlayTime = a_US.DeserializeInt();
                    this.EnemiesDefeated = a_US.DeserializeInt();
                    long m_LastBonusAtBinary = a_US.DeserializeLong();
                    this.LastBonusAt = DateTime.FromBinary(m_LastBonusAtBinary); 
                    this.CurrencyAmount_Gold = a_US.DeserializeInt();
                    this.CurrencyAmount_GreenheartTokens = a_US.DeserializeInt();
                    this.CurrencyAmount_GoldTotal = a_US.DeserializeInt();
                    this.CurrencyAmount_GreenheartTokensTotal = a_US.DeserializeInt();

                    return true;

                }
                catch (Exception m_E)
                {
                    // Any exception from the reads is logged and turned into false; fields
                    // assigned before the failing read keep their new values.
                    Debug.LogError("[JALVIBEXLocalSaveManager] Failed to deserialise locally stored user data from file! Exception message: " + m_E.Message);
                }
                return false;
            }
        }


        // Responsible for storing achievements data
        public class AchievementsData : Dictionary<string, int>, ISerialisedData
        {
            /// <summary>
            /// Returns null rather than an empty dictionary when there are no entries, which
            /// GetMedalsRequest passes straight to its callback. Otherwise it returns a new
            /// dictionary with each int boxed as object, so later changes to the medals are not
            /// reflected in it.
            /// </summary>
            public Dictionary<string, object> AsDictStringObject
            {
                get
                {
                    if (this.Count < 1)
                        return null;
                    Dictionary<string, object> m_Dictionary = new Dictionary<string, object>();
                    foreach (KeyValuePair<string, int> m_KPair in this)
                    {
                        m_Dictionary.Add(m_KPair.Key, m_KPair.Value);
                    }
                    return m_Dictionary;
                }
            }
        

            public bool Serialise(UnitySerializer a_US)
            {
                // Layout is the entry count followed by key/value pairs. For example, {"m1": 3} is
                // written as 1, "m1", 3, and pairs follow the dictionary's enumeration order.
                a_US.Serialize(this.Count);

                foreach (KeyValuePair<string, int> m_KPair in this)
                {
                    a_US.Serialize(m_KPair.Key);
                    a_US.Serialize(m_KPair.Value);
                }

                return true;
            }
            /// <summary>
            /// Entries are appended with Add, so they merge into whatever this instance already
            /// holds. A duplicate key throws, which the catch logs before returning false.
            /// </summary>
            public bool Deserialise(UnitySerializer a_US, int a_SaveDataVersion)
            {
                try
                {
                    int m_Count = a_US.DeserializeInt();
                    // A count of zero or a negative count reads no pairs and still succeeds.
                    if (m_Count > 0)
                    {
                        for (int i = 0; i < m_Count; i++)
                        {
                            string m_Key = a_US.DeserializeString();
                            int m_Value = a_US.DeserializeInt();

                            this.Add(m_Key, m_Value);
                        }
                    }
                    return true;

                }
                catch (Exception m_E)
                {
                    Debug.LogError("[JALVIBEXLocalSaveManager] Failed to deserialise locally stored achievements data from file! Exception message: " + m_E.Message);
                }
                return false;
            }
        }

        // Responsible for storing character data
        public class CharacterData : ISerialisedData
        {
            // Use this for data
            public string CharacterName;            public string PetName;
            /// <summary>
            /// Text and stat fields without an initializer start as null or 0.
            /// </summary>
            public string PetType;
            public float BondLevel;
            /// <summary>
            /// Level and the five speed, damage and movement multipliers start at 1, both for the
            /// parameterless constructor and for fields the other constructor does not set.
            /// </summary>
            public int Level                                    = 1;            public float WeaponDamage                           = 1f;
            public float WeaponSpeed                            = 1f;
            public float RangedDamage                           = 1f;
            public float RangedSpeed                            = 1f;            public float Movement                               = 1f;
            /// <summary>
            /// Not set by the long constructor, so a newly created character has 0 here until
            /// UpdateOnlyCharacterSave or UpdateProfileLastReward writes it.
            /// </summary>
            public float MaxBondLevel;
            public string SaveGame;
            public string Appearance;
            public string EquipmentSlots;
            public string PetEquipmentSlots;
            public string EquippedSkills;
            public string UnlockedSkills;
            public string Inventory;
            public string CharacterUniqueEventData;
            public int Fortitude;
            public int CriticalHit;
            public float Armor;
            

            /// <summary>
            /// Neither image array is written by Serialise. UploadAvatarImage and UploadLairImage
            /// keep the bytes here and write them to their own files. After LoadLocalSaveData both
            /// arrays are null, and the images are read back through LoadLocalAvatar and
            /// LoadLocalLairImage.
            /// </summary>
            public byte[] AvatarImageData                       = null;            
            /// <summary>
            /// Stamped with the current UTC time by SaveLocalSaveData just before each
            /// serialisation, so the file always carries the time of its own write.
            /// </summary>
            public byte[] LairImageData                         = null;            public DateTime LastUpdatedDateTime                 = DateTime.MinValue;


            /// <summary>
            /// Ctor
            /// </summary>
            public CharacterData()
            {
            }

            /// <summary>
            /// Ctor
            /// </summary>
            public CharacterData(string a_Name, string a_PetName, string a_PetType, float a_BondLevel, int a_Level, string a_SaveGame, string a_Appearance, string a_EquipmentSlots, string a_PetEquipmentSlots, string a_EquippedSkills, string a_UnlockedSkills, string a_Inventory, string a_CharacterUniqueEventData)
            {
                // Only names, pet fields, bond, level and the text blobs are taken from arguments.
                // MaxBondLevel, Fortitude, CriticalHit and Armor stay 0, the multipliers stay 1,
                // and LastUpdatedDateTime stays MinValue until the first save.
                this.CharacterName = a_Name;
                this.PetName = a_PetName;
                this.PetType = a_PetType;
                this.BondLevel = a_BondLevel;
                this.Level = a_Level;
                this.SaveGame = a_SaveGame;
                this.Appearance = a_Appearance;
                this.EquipmentSlots = a_EquipmentSlots;
                this.PetEquipmentSlots = a_PetEquipmentSlots;
                this.EquippedSkills = a_EquippedSkills;
                this.UnlockedSkills = a_UnlockedSkills;
                this.Inventory = a_Inventory;
                this.CharacterUniqueEventData = a_CharacterUniqueEventData;
            }


            /// <summary>
            /// Writes 23 values in this order and always returns true; null strings are written as
            /// empty, so they reload as "".
            /// </summary>
            public bool Serialise(UnitySerializer a_US)
            {
                a_US.Serialize(this.CharacterName ?? string.Empty);
                a_US.Serialize(this.PetName ?? string.Empty);
                a_US.Serialize(this.PetType ?? string.Empty);
                a_US.Serialize(this.BondLevel);
                a_US.Serialize(this.MaxBondLevel);
                a_US.Serialize(this.Level);
                a_US.Serialize(this.SaveGame ?? string.Empty);
                a_US.Serialize(this.Appearance ?? string.Empty);
                a_US.Serialize(this.EquipmentSlots ?? string.Empty);
                a_US.Serialize(this.PetEquipmentSlots ?? string.Empty);
                a_US.Serialize(this.EquippedSkills ?? string.Empty);
                a_US.Serialize(this.UnlockedSkills ?? string.Empty);
                a_US.Serialize(this.Inventory ?? string.Empty);
                a_US.Serialize(this.Fortitude);
                a_US.Serialize(this.WeaponDamage);
                a_US.Serialize(this.WeaponSpeed);
                a_US.Serialize(this.RangedDamage);
                a_US.Serialize(this.RangedSpeed);
                a_US.Serialize(this.CriticalHit);
                a_US.Serialize(this.Movement);
                a_US.Serialize(this.Armor);               
                a_US.Serialize(this.LastUpdatedDateTime.ToBinary());
                // Kept last so that a version-1 file, which ends before this value, can be read by
                // guarding only the final read in Deserialise.
                a_US.Serialize(this.CharacterUniqueEventData ?? string.Empty);
                return true;
            }
            /// <summary>
            /// Reads the same 23-value sequence as Serialise, except that the final event-data
            /// string depends on the version.
            /// </summary>
            public bool Deserialise(UnitySerializer a_US, int a_SaveDataVersion)
            {
                try
                {
                    this.CharacterName = a_US.DeserializeString();
                    this.PetName = a_US.DeserializeString();
                    this.PetType = a_US.DeserializeString();
                    this.BondLevel = a_US.DeserializeFloat();
                    this.MaxBondLevel = a_US.DeserializeFloat();
                    this.Level = a_US.DeserializeInt();
                    this.SaveGame = a_US.DeserializeString();
                    this.Appearance = a_US.DeserializeString();
                    this.EquipmentSlots = a_US.DeserializeString();
                    this.PetEquipmentSlots = a_US.DeserializeString();
                    this.EquippedSkills = a_US.DeserializeString();
                    this.UnlockedSkills = a_US.DeserializeString();                    this.Inventory = a_US.DeserializeString();                    
                    this.Fortitude = a_US.DeserializeInt();
                    this.WeaponDamage = a_US.DeserializeFloat();
                    this.WeaponSpeed = a_US.DeserializeFloat();
                    this.RangedDamage = a_US.DeserializeFloat();
                    this.RangedSpeed = a_US.DeserializeFloat();
                    this.CriticalHit = a_US.DeserializeInt();
                    this.Movement = a_US.DeserializeFloat();
                    this.Armor = a_US.DeserializeFloat();
                    long m_LastUpdatedBinary = a_US.DeserializeLong();
                    this.LastUpdatedDateTime = DateTime.FromBinary(m_LastUpdatedBinary);

                    // For a version-1 file this read is skipped, and CharacterUniqueEventData
                    // keeps its default of null.
                    if (a_SaveDataVersion >= 2)
                        this.CharacterUniqueEventData = a_US.DeserializeString();

                    return true;
                }
                catch (Exception m_E)
                {
                    Debug.LogError("[JALVIBEXLocalSaveManager] Failed to deserialise locally stored character data from file! Exception message: " + m_E.Message);
                }
                return false;
            }
        }


        /// <summary>
        /// Ctor
        /// </summary>
        public LocalSaveData()
        {
            // All three parts are created here, so Deserialise can call into them without null
            // checks and a newly created save holds default values.
            User = new UserData();
            Achievements = new AchievementsData();
            Character = new CharacterData();
        }


        // Fields
        public UserData User;
        public AchievementsData Achievements;
        public CharacterData Character;



        /// <summary>
        /// Serialises this object
        /// </summary>
        public bool Serialise(UnitySerializer a_US)
        {
            // If any part is null, nothing is written to the serializer and SaveLocalSaveData
            // reports false instead of writing a partial file.
            if (User == null)
                return false;
            if (Achievements == null)
                return false;
            if (Character == null)
                return false;

            // The version goes first so that Deserialise can reject unsupported files before
            // reading any section.
            a_US.Serialize(SAVE_DATA_VERSION);

            if (User.Serialise(a_US) == false)
                return false;
            if (Achievements.Serialise(a_US) == false)
                return false;
            if (Character.Serialise(a_US) == false)
                return false;

            return true;            
        }

        /// <summary>
        /// Deserialises this object
        /// </summary>
        public bool Deserialise(UnitySerializer a_US, int a_SaveFileDataVersion)
        {
            // Worked cases: a stored 2 is accepted, a stored 3 returns false as a future format,
            // and a stored 0 returns false.
            int m_LocalSaveDataVersion = a_US.DeserializeInt();

            if (m_LocalSaveDataVersion < 1)
                return false;
            if (m_LocalSaveDataVersion > SAVE_DATA_VERSION) // Cant load future version save data
                return false;

            // Stops at the first section that fails; LoadLocalSaveData then discards the whole
            // object, so a partly read save never replaces the current data.
            if (User.Deserialise(a_US, m_LocalSaveDataVersion) == false)
                return false;
            if (Achievements.Deserialise(a_US, m_LocalSaveDataVersion) == false)
                return false;
            if (Character.Deserialise(a_US, m_LocalSaveDataVersion) == false)
                return false;
            
            return true;
        }


        /// <summary>
        /// Builds a character record with a fixed id of -1 and primary set to true. Null text
        /// fields are passed through as null, unlike in Serialise. updated_at uses
        /// DateTime.ToString, so its format follows the current culture. The nested avatar url
        /// holds the bare file name constant, not the full path.
        /// </summary>
        public Dictionary<string, object> ToJsonDict()
        {
            Dictionary<string, object> m_Dictionary = new Dictionary<string, object>();
            m_Dictionary.Add("id", -1);
            m_Dictionary.Add("name", this.Character.CharacterName);
            m_Dictionary.Add("primary", true);
            m_Dictionary.Add("pet_name", this.Character.PetName);
            m_Dictionary.Add("pet_type", this.Character.PetType);
            m_Dictionary.Add("bond_level", this.Character.BondLevel);
            m_Dictionary.Add("max_bond_level", this.Character.MaxBondLevel);
            m_Dictionary.Add("level", this.Character.Level);
            m_Dictionary.Add("savegame", this.Character.SaveGame);
            m_Dictionary.Add("appearance", this.Character.Appearance);
            m_Dictionary.Add("equipment_slots", this.Character.EquipmentSlots);
            m_Dictionary.Add("pet_equipment_slots", this.Character.PetEquipmentSlots);
            m_Dictionary.Add("equipped_skills", this.Character.EquippedSkills);
            m_Dictionary.Add("unlocked_skills", this.Character.UnlockedSkills);
            m_Dictionary.Add("inventory", this.Character.Inventory);
            m_Dictionary.Add("unique_event_data", this.Character.CharacterUniqueEventData);
            m_Dictionary.Add("fortitude", this.Character.Fortitude);
            m_Dictionary.Add("weapon_damage", this.Character.WeaponDamage);
            m_Dictionary.Add("weapon_speed", this.Character.WeaponSpeed);
            m_Dictionary.Add("ranged_damage", this.Character.RangedDamage);
            m_Dictionary.Add("ranged_speed", this.Character.RangedSpeed);
            m_Dictionary.Add("critical_hit", this.Character.CriticalHit);
            m_Dictionary.Add("movement", this.Character.Movement);
            m_Dictionary.Add("armor", this.Character.Armor);
            m_Dictionary.Add("updated_at", this.Character.LastUpdatedDateTime.ToString());
            Dictionary<string, object> m_AvatarDictionary = new Dictionary<string, object>();
            m_AvatarDictionary.Add("url", AVATAR_FILE_NAME);
            m_Dictionary.Add("avatar", m_AvatarDictionary);
            return m_Dictionary;
        }
    }





    /// <summary>
    /// Full filepath and name of save file
    /// </summary>
    private static string SaveFileName
    {
        // Built on each access from Application.persistentDataPath, for example persistentDataPath
        // + "/SA_SaveFile".
        get { return Application.persistentDataPath + "/" + SAVE_FILE_NAME; }
    }
    private static string AvatarFileName
    {
        get { return Application.persistentDataPath + "/" + AVATAR_FILE_NAME; }
    }
    private static string LairImageFileName
    {
        get { return Application.persistentDataPath + "/" + LAIR_IMAGE_FILE_NAME; }
    }



    /// <summary>
    /// If the local system currently has a save file stored?
    /// </summary>
    public static bool HasLocalSaveData
    {
        // Reflects the in-memory data, not the file on disk. It becomes true after a successful
        // load, CreateCharacter or AddMedalProgress, and becomes false after DeleteCharacter.
        get { return m_LocalSaveData != null; }
    }

    /// <summary>
    /// If the local system currently has a save file stored and is returned as a dictionary?
    /// </summary>
    public static Dictionary<string, object> LocallySavedCharacterToJsonDict()
    {
        // Returns null when nothing is held in memory; otherwise builds a fresh dictionary on each
        // call.
        if (m_LocalSaveData == null)
            return null;
        return m_LocalSaveData.ToJsonDict();
    }



    // Local save data
    private static LocalSaveData m_LocalSaveData            = null;



    /// <summary>
    /// Gets the current UTC time, used in place of server time
    /// </summary>
    private static DateTime CurrentLocalServerDateTime
    {
        // UTC, so LastUpdatedDateTime is saved with DateTimeKind.Utc, and ToBinary keeps that kind
        // through a reload.
        get { return DateTime.UtcNow; }
    }

    /// <summary>
    /// Loads the applicaitons locally stored save data
    /// </summary>
    public static bool LoadLocalSaveData()
    {
        // Returns false when the file is missing or fails to deserialise. In both cases the
        // current in-memory data is left as it was.
        Debug.Log("[JALVIBEXLocalSaveManager] Attempting to load locally stored character data from file");

        string m_FileName = SaveFileName;
        Debug.LogError("Save file name: [" + m_FileName + "]");

        if (System.IO.File.Exists(m_FileName) == false)
        {
            return false;
        }

        UnitySerializer m_US = new UnitySerializer(System.IO.File.ReadAllBytes(m_FileName));
        // This local shadows the static field of the same name, which is why the assignment below
        // names the class explicitly.
        LocalSaveData m_LocalSaveData = new LocalSaveData();

        // The -1 version argument is not read; the version stored in the file decides how it is
        // parsed.
        if (m_LocalSaveData.Deserialise(m_US, -1) == false)
        {
            return false;
        }

        JALVIBEXLocalSaveManager.m_LocalSaveData = m_LocalSaveData;

        if (m_LocalSaveData == null)
            return false;
        
        // After a successful load, the profile is pushed to
        // CurrentUser.instance.OnGetProfileResponse. For a non-guest account, GetProfile calls
        // that handler with false and null instead.
        JALVIBEXLocalSaveManager.GetProfile(CurrentUser.instance.OnGetProfileResponse);

        return true;
    }

    /// <summary>
    /// Saves the applications local save data
    /// </summary>
    private static bool SaveLocalSaveData()
    {
        // Rewrites the whole save file from memory each time; it is called by every mutating
        // method except the two image uploads.
        Debug.Log("[JALVIBEXLocalSaveManager] Saving locally stored character data to file");

        if (m_LocalSaveData == null)
            return false;



        if (m_LocalSaveData.Character != null)
        {
            // Stamped before serialising so that the time goes into this write; the in-memory
            // stamp stays even if the write below fails.
            m_LocalSaveData.Character.LastUpdatedDateTime = CurrentLocalServerDateTime;
        }



        // A new, empty serializer per save; an empty result is refused below, so a zero-length
        // file is never written.
        UnitySerializer m_US = new UnitySerializer();

        if (m_LocalSaveData.Serialise(m_US) == false)
            return false;
        if (m_US.ByteArray == null)
            return false;
        if (m_US.ByteArray.Length < 1)
            return false;

        string m_FileName = SaveFileName;

        // Save
        File.WriteAllBytes(m_FileName, m_US.ByteArray);
        // Success is judged by the file existing after File.WriteAllBytes, which replaces any
        // earlier file completely.
        bool m_Result = System.IO.File.Exists(m_FileName);

        return m_Result;
    }

    /// <summary>
    /// Writes the avatar bytes exactly as given, with no format check. It returns false before
    /// touching the disk when there is no character or no image data.
    /// </summary>
    private static bool SaveLocalAvatar()
    {
        if (m_LocalSaveData == null)
            return false;
        if (m_LocalSaveData.Character == null)
            return false;
        if (m_LocalSaveData.Character.AvatarImageData == null)
            return false;

        string m_FileName = AvatarFileName;
        Debug.LogError("Avatar file name: [" + m_FileName + "]");

        File.WriteAllBytes(m_FileName, m_LocalSaveData.Character.AvatarImageData);
        bool m_Result = System.IO.File.Exists(m_FileName);

        return m_Result;
    }

    public static bool LoadLocalAvatar(out byte[] a_ByteData)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Attempting to load locally stored avatar from file");

        // Set before any check, so callers receive null whenever the file is missing.
        a_ByteData = null;

        string m_FileName = AvatarFileName;
        Debug.LogError("Avatar file name: [" + m_FileName + "]");

        if (System.IO.File.Exists(m_FileName) == false)
        {
            return false;
        }
        
        a_ByteData = File.ReadAllBytes(m_FileName);
        // Reads straight from disk whether or not save data is in memory. A zero-length file
        // yields an empty array and a false result.
        return (a_ByteData != null && a_ByteData.Length > 0);
    }

    /// <summary>
    /// Same flow as SaveLocalAvatar, using LairImageData and the lair image path.
    /// </summary>
    private static bool SaveLocalLairImage()
    {
        if (m_LocalSaveData == null)
            return false;
        if (m_LocalSaveData.Character == null)
            return false;
        if (m_LocalSaveData.Character.LairImageData == null)
            return false;

        string m_FileName = LairImageFileName;
        Debug.LogError("Lair image file name: [" + m_FileName + "]");

        File.WriteAllBytes(m_FileName, m_LocalSaveData.Character.LairImageData);
        bool m_Result = System.IO.File.Exists(m_FileName);

        return m_Result;
    }

    /// <summary>
    /// Same flow as LoadLocalAvatar: null output when the file is missing, and false for an empty
    /// file.
    /// </summary>
    public static bool LoadLocalLairImage(out byte[] a_ByteData)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Attempting to load locally stored lair image from file");

        a_ByteData = null;

        string m_FileName = LairImageFileName;
        Debug.LogError("Lair image file name: [" + m_FileName + "]");

        if (System.IO.File.Exists(m_FileName) == false)
        {
            return false;
        }

        a_ByteData = File.ReadAllBytes(m_FileName);
        return (a_ByteData != null && a_ByteData.Length > 0);
    }

    /// <summary>
    /// Deletes the local save files (assuming they are present)
    /// </summary>
    private static bool DeleteAllLocalCharacterSaveFiles()
    {
        // Each of the three files is deleted only if present, so a missing file is not an error
        // and the method always returns true.
        string m_FileName = SaveFileName;
        if (System.IO.File.Exists(m_FileName))
            File.Delete(m_FileName);

        m_FileName = AvatarFileName;
        if (System.IO.File.Exists(m_FileName))
            File.Delete(m_FileName);

        m_FileName = LairImageFileName;
        if (System.IO.File.Exists(m_FileName))
            File.Delete(m_FileName);


        return true;
    }

    #region BFSPHPPluginAPI Functions



    /// <summary>
    /// Answers at once with the local UTC time and success, invoking the callback before returning.
    /// </summary>
    public static bool GetServerTime(Action<bool, DateTime> a_Callback = null)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [GetServerTime]");

        if (a_Callback != null)
            a_Callback(true, CurrentLocalServerDateTime);

        return true;
    }



    #region BFSPHPPluginAPI Itemised Functions 

    /// <summary>
    /// Runs only for a guest account with loaded profile data; otherwise it calls back false and
    /// returns false. A zero delta is skipped. Other values, negative ones included, are added with
    /// no bound. For example, Gold 10 with a_Gold -15 gives Gold -5, and GoldTotal also drops by
    /// 15. After the guard, the return value is true, while the callback receives the save result.
    /// </summary>
    public static bool AddCurrency(int a_Gold, int a_Tokens = 0, Action<bool> a_Callback = null)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [AddCurrency]");

        if (CorePersistent.Instance.IsGuestAccount == false || m_LocalSaveData == null || m_LocalSaveData.User == null)
        {
            if (a_Callback != null)
                a_Callback(false);
            return false;
        }

        if (a_Gold != 0)
        {
            m_LocalSaveData.User.CurrencyAmount_Gold += a_Gold;
            m_LocalSaveData.User.CurrencyAmount_GoldTotal += a_Gold;
        }
        if (a_Tokens != 0)
        {
            m_LocalSaveData.User.CurrencyAmount_GreenheartTokens += a_Tokens;
            m_LocalSaveData.User.CurrencyAmount_GreenheartTokensTotal += a_Tokens;
        }

        bool m_Result = SaveLocalSaveData();

        if (a_Callback != null)
            a_Callback(m_Result);

        return true;
    }

    /// <summary>
    /// Runs only for a guest account. It creates a default save if none exists, then replaces any
    /// existing character wholesale with one built from the arguments. a_IsPrimary is not stored;
    /// ToJsonDict always reports primary as true. The callback receives the character dictionary
    /// even when the file write fails.
    /// </summary>
    public static bool CreateCharacter(string a_Name, bool a_IsPrimary, string a_PetName, string a_PetType, float a_BondLevel, 
                                        int a_Level, string a_SaveGame, string a_Appearance, string a_EquipmentSlots, string a_PetEquipmentSlots,
                                        string a_EquippedSkills, string a_UnlockedSkills, string a_Inventory, string a_CharacterUniqueEventData,
                                        Action<bool, Dictionary<string, object>> a_Callback = null)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [CreateCharacter]");

        if (CorePersistent.Instance.IsGuestAccount == false)
        {
            if (a_Callback != null)
                a_Callback(false, null);
            return false;
        }

        if (m_LocalSaveData == null)
            m_LocalSaveData = new LocalSaveData();


        m_LocalSaveData.Character = new LocalSaveData.CharacterData(a_Name, a_PetName, a_PetType, a_BondLevel, a_Level, a_SaveGame, a_Appearance, a_EquipmentSlots, a_PetEquipmentSlots, a_EquippedSkills, a_UnlockedSkills, a_Inventory, a_CharacterUniqueEventData);
        bool m_Result = SaveLocalSaveData();

        if (a_Callback != null)
            a_Callback(m_Result, m_LocalSaveData.ToJsonDict());

        return m_Result;
    }

    /// <summary>
    /// There is only one local character, so on success the callback receives that single
    /// character's dictionary rather than a collection.
    /// </summary>
    public static bool GetCharacters(Action<bool, Dictionary<string, object>> a_Callback = null)
    {        Debug.LogError("[JALVIBEXLocalSaveManager] Running function: [GetCharacters]");

        if (CorePersistent.Instance.IsGuestAccount == false || m_LocalSaveData == null || m_LocalSaveData.Character == null)
        {
            if (a_Callback != null)
                a_Callback(false, null);
            return false;
        }

        if (a_Callback != null)
            a_Callback(true, m_LocalSaveData.ToJsonDict());

        return true;
    }

    /// <summary>
    /// Has no guest-account check, and a_Id is not read because only one character exists. Every
    /// stat and text field is overwritten. Name, pet name, pet type and the image data are kept.
    /// With no character loaded, it returns false and calls back false without writing.
    /// </summary>
    public static bool UpdateOnlyCharacterSave(int a_Id, int a_Level, float a_BondLevel, float a_MaxBondLevel, int a_Fortitude,
                                                float a_WeaponDamage, float a_WeaponSpeed, float a_RangedDamage, float a_RangedSpeed,int a_CriticalHit,
                                                float a_Movement, float a_Armour, string a_SaveGame, string a_Appearance, string a_EquipmentSlots, string a_PetEquipmentSlots,
                                                string a_EquippedSkills, string a_UnlockedSkills, string a_Inventory, string a_CharacterUniqueEventData, Action<bool> a_Callback=null)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [UpdateOnlyCharacterSave]");

        bool m_Result = false;

        if (m_LocalSaveData != null && m_LocalSaveData.Character != null)
        {
            // Update save data
            m_LocalSaveData.Character.Level = a_Level;
            m_LocalSaveData.Character.BondLevel = a_BondLevel;
            m_LocalSaveData.Character.MaxBondLevel = a_MaxBondLevel;
            m_LocalSaveData.Character.Fortitude = a_Fortitude;
            m_LocalSaveData.Character.WeaponDamage = a_WeaponDamage;            m_LocalSaveData.Character.WeaponSpeed = a_WeaponSpeed;            m_LocalSaveData.Character.RangedDamage = a_RangedDamage;            m_LocalSaveData.Character.RangedSpeed = a_RangedSpeed;            m_LocalSaveData.Character.CriticalHit = a_CriticalHit;
            m_LocalSaveData.Character.Movement = a_Movement;            m_LocalSaveData.Character.Armor = a_Armour;
            m_LocalSaveData.Character.SaveGame = a_SaveGame;
            m_LocalSaveData.Character.Appearance = a_Appearance;
            m_LocalSaveData.Character.EquipmentSlots = a_EquipmentSlots;
            m_LocalSaveData.Character.PetEquipmentSlots = a_PetEquipmentSlots;
            m_LocalSaveData.Character.EquippedSkills = a_EquippedSkills;
            m_LocalSaveData.Character.UnlockedSkills = a_UnlockedSkills;
            m_LocalSaveData.Character.Inventory = a_Inventory;
            m_LocalSaveData.Character.CharacterUniqueEventData = a_CharacterUniqueEventData;

            m_Result = SaveLocalSaveData();
        }

        if (a_Callback != null)
            a_Callback(m_Result);

        return m_Result;
    }

    /// <summary>
    /// Makes no change, invokes no callback and always returns true.
    /// </summary>
    public static bool UpdateOnlyCharacterActiveStatus(int a_Id, Action<bool, ServerResponse> a_Callback=null)
	{
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [UpdateOnlyCharacterActiveStatus]");

		bool m_Result = true;

        return m_Result;
	}

	/// <summary>
	/// Replaces only the SaveGame string and rewrites the whole file; it fails without a loaded
	/// character.
	/// </summary>
	public static bool UpdateOnlyTutorialScreenSave(string a_SaveGame, Action<bool> a_Callback = null)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [UpdateOnlyTutorialScreenSave]");

        bool m_Result = false;

        if (m_LocalSaveData != null && m_LocalSaveData.Character != null)
        {
            m_LocalSaveData.Character.SaveGame = a_SaveGame;
            m_Result = SaveLocalSaveData();
        }

        if (a_Callback != null)
            a_Callback(m_Result);

        return m_Result;
    }

    public static bool DeleteCharacter(Action<bool, ServerResponse> a_Callback = null)
    {
        // Clears the whole in-memory record, profile and medals included, not only the character.
        // After this, guest-gated methods fail until CreateCharacter or AddMedalProgress creates
        // new data.
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [DeleteCharacter]");

        // Empty profile and character
        m_LocalSaveData = null;

        // Delete save files
        DeleteAllLocalCharacterSaveFiles();

        // Always reports success with a null response, whether or not any file existed.
        if (a_Callback != null)
            a_Callback(true, null);

        return true;
    }

    /// <summary>
    /// Runs only for a guest account with profile data. empty_character_slots is always 0 and id is
    /// always -1. The username entry holds the UserData object itself. ObstacleCourseHighScore and
    /// GameStatus are not part of the result. The dictionary is built only when a callback is
    /// given.
    /// </summary>
    public static bool GetProfile(Action<bool, Dictionary<string, object>> a_Callback = null)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [GetProfile]");

        if (CorePersistent.Instance.IsGuestAccount == false || m_LocalSaveData == null || m_LocalSaveData.User == null)
        {
            if (a_Callback != null)
                a_Callback(false, null);
            return false;
        }

        if (a_Callback != null)
        {
            Dictionary<string, object> m_Out = new Dictionary<string, object>();

            m_Out.Add("empty_character_slots", 0);
            m_Out.Add("gold_balance", m_LocalSaveData.User.CurrencyAmount_Gold);
            m_Out.Add("greenheart_tokens_balance", m_LocalSaveData.User.CurrencyAmount_GreenheartTokens);
            m_Out.Add("play_time", m_LocalSaveData.User.PlayTime);
            m_Out.Add("quests_completed_total", m_LocalSaveData.User.QuestCompletedTotal);
            m_Out.Add("greenheart_tokens_total", m_LocalSaveData.User.CurrencyAmount_GreenheartTokensTotal);
            m_Out.Add("gold_total", m_LocalSaveData.User.CurrencyAmount_GoldTotal);
            m_Out.Add("enemies_defeated", m_LocalSaveData.User.EnemiesDefeated);
            m_Out.Add("game_settings", m_LocalSaveData.User.GameSettings);
            // Current-culture text of the stored date, which is DateTime.MinValue if no reward has
            // been recorded.
            m_Out.Add("last_bonus_at", m_LocalSaveData.User.LastBonusAt.ToString());


            m_Out.Add("id", -1);
            m_Out.Add("username", m_LocalSaveData.User);


            a_Callback(true, m_Out);
        }

        return true;
    }

    /// <summary>
    /// Guest accounts only. The given score replaces the stored one without comparing, so a lower
    /// score overwrites a higher one.
    /// </summary>
    public static bool SetProfile(int a_ObstacleCourseHiScore, Action<bool> a_Callback = null)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [SetProfile]");

        if (CorePersistent.Instance.IsGuestAccount == false || m_LocalSaveData == null || m_LocalSaveData.User == null)
        {
            if (a_Callback != null)
                a_Callback(false);
            return false;
        }

        m_LocalSaveData.User.ObstacleCourseHighScore = a_ObstacleCourseHiScore;
        bool m_Result = SaveLocalSaveData();

        if (a_Callback != null)
            a_Callback(m_Result);

        return m_Result;
    }

    /// <summary>
    /// Has no guest check and recreates the profile if it is null. Enum.Parse is case-sensitive and
    /// also accepts numeric strings, so "3" stores value 3 even without a matching member. An
    /// unknown name or null throws inside the try, leaving the result false with no save.
    /// </summary>
    public static bool SetProfileGameStatus(string a_GameStatus, Action<bool> a_Callback = null)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [SetProfileGameStatus(string)]");

        bool m_Result = false;

        if (m_LocalSaveData != null)
        {
            if (m_LocalSaveData.User == null)
                m_LocalSaveData.User = new LocalSaveData.UserData();

            try
            {
                JALVIBEXServerManager.GameStates m_State = (JALVIBEXServerManager.GameStates)Enum.Parse(typeof(JALVIBEXServerManager.GameStates), a_GameStatus);

                m_LocalSaveData.User.GameStatus = m_State;
                m_Result = SaveLocalSaveData();
            }
            catch (Exception) { }
        }
        if (a_Callback != null)
            a_Callback(m_Result);

        return m_Result;
    }

    /// <summary>
    /// Same as the string overload without parsing; any enum value is stored as given and the file
    /// is rewritten.
    /// </summary>
    public static bool SetProfileGameStatus(JALVIBEXServerManager.GameStates a_GameStatus, Action<bool> a_Callback = null)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [SetProfileGameStatus(enum)]");

        bool m_Result = false;

        if (m_LocalSaveData != null)
        {
            if (m_LocalSaveData.User == null)
                m_LocalSaveData.User = new LocalSaveData.UserData();
            m_LocalSaveData.User.GameStatus = a_GameStatus;

            m_Result = SaveLocalSaveData();
        }

        if (a_Callback != null)
            a_Callback(m_Result);

        return m_Result;
    }

    /// <summary>
    /// These obsolete entry points log an error and return false without touching data or invoking
    /// the callback.
    /// </summary>
    [Obsolete("Depreciated", false)]
    public static bool SendQuestCompleted(int a_QuestCompleted, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [SendQuestCompleted]");
        return false;
    }

    /// <summary>
    /// The given values replace PlayTime and EnemiesDefeated instead of adding to them; there is no
    /// guest check.
    /// </summary>
    public static bool UpdateProfileDungeon(int a_PlayTime, int a_EnemiesDefeated, Action<bool> a_Callback = null)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [UpdateProfileDungeon]");

        bool m_Result = false;

        if (m_LocalSaveData != null && m_LocalSaveData.User != null)
        {
            m_LocalSaveData.User.PlayTime = a_PlayTime;
            m_LocalSaveData.User.EnemiesDefeated = a_EnemiesDefeated;

            m_Result = SaveLocalSaveData();
        }

        if (a_Callback != null)
            a_Callback(m_Result);

        return m_Result;
    }

    /// <summary>
    /// Recreates the profile if it is null and stores the settings string unchanged; a null string
    /// reloads as "".
    /// </summary>
    public static bool UpdateProfileSettings( string m_SettingsJsonString, Action<bool> a_Callback=null)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [UpdateProfileSettings]");

        bool m_Result = false;

        if (m_LocalSaveData != null)
        {
            if (m_LocalSaveData.User == null)
                m_LocalSaveData.User = new LocalSaveData.UserData();

            m_LocalSaveData.User.GameSettings = m_SettingsJsonString;
            m_Result = SaveLocalSaveData();
        }

        if (a_Callback != null)
            a_Callback(m_Result);

        return m_Result;
    }
 
    /// <summary>
    /// Needs a guest account plus both profile and character. The reward date goes to the profile,
    /// and the bond values go to the character, in a single save.
    /// </summary>
    public static bool UpdateProfileLastReward(DateTime a_LastDailyReward, float a_CurrentBond, float a_MaxBond, Action<bool> a_Callback=null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Running function: [UpdateProfileLastReward]");

        bool m_Result = false;

        if (CorePersistent.Instance.IsGuestAccount == true && m_LocalSaveData != null && m_LocalSaveData.User != null && m_LocalSaveData.Character != null)
        {
            m_LocalSaveData.User.LastBonusAt = a_LastDailyReward;
            m_LocalSaveData.Character.BondLevel = a_CurrentBond;
            m_LocalSaveData.Character.MaxBondLevel = a_MaxBond;

            m_Result = SaveLocalSaveData();
        }

        if (a_Callback != null)
            a_Callback(m_Result);

        return m_Result;
    }
	
	[Obsolete("Depreciated", false)]
	public static bool SetOnlineStatus(int a_Priority, string a_Description, Action<bool, ServerResponse> a_Callback = null)
	{
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [SetOnlineStatus]");
        return false;
    }

    [Obsolete("Depreciated", false)]
    public static bool StartSaveGetRequest(Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [StartSaveGetRequest]");
        return false;
    }

    [Obsolete("Depreciated", false)]
    public static bool StartSavePostRequest(string _SaveString, Action<bool,ServerResponse> a_Callback=null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [StartSavePostRequest]");
        return false;
    }

    /// <summary>
    /// a_CharacterId is not read. The bytes are kept on the character and written to the avatar
    /// file only; the main save file is not rewritten. Passing null stores null and results in
    /// false.
    /// </summary>
    public static bool UploadAvatarImage(byte[] a_AvatarImageData, int a_CharacterId, Action<bool> a_Callback=null)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [UploadAvatarImage]");

        bool m_Result = false;

        if (m_LocalSaveData != null && m_LocalSaveData.Character != null)
        {
            m_LocalSaveData.Character.AvatarImageData = a_AvatarImageData;
            m_Result = SaveLocalAvatar();
        }

        if (a_Callback != null)
            a_Callback(m_Result);

        return m_Result;
    }

    /// <summary>
    /// Same as UploadAvatarImage, using the lair image field and file.
    /// </summary>
    public static bool UploadLairImage(byte[] a_LairImageData, Action<bool> a_Callback=null)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [UploadLairImage]");

        bool m_Result = false;

        if (m_LocalSaveData != null && m_LocalSaveData.Character != null)
        {
            m_LocalSaveData.Character.LairImageData = a_LairImageData;
            m_Result = SaveLocalLairImage();
        }

        if (a_Callback != null)
            a_Callback(m_Result);

        return m_Result;
    }

    /// <summary>
    /// Always reports success. The callback receives null when there is no save data or no medal
    /// entries, and otherwise a copy of the medals.
    /// </summary>
    public static bool GetMedalsRequest(Action<bool, Dictionary<string, object>> a_Callback = null)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [GetMedalsRequest]");

        Dictionary<string, object> m_Dictionary = null;
        
        if (m_LocalSaveData != null && m_LocalSaveData.Achievements != null)
            m_Dictionary = m_LocalSaveData.Achievements.AsDictStringObject;

        if (a_Callback != null)
            a_Callback(true, m_Dictionary);

        return true;
    }

    public static bool StartMedalPostRequest(string a_MedalID, Action<bool> a_Callback = null)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [StartMedalPostRequest]");
        
        // -1 marks a medal with no progress amount; AddMedalProgress sets the entry to -1 instead
        // of adding. A rejected ID returns false before any save.
        bool m_Result = AddMedalProgress(a_MedalID, -1);
        if (m_Result == false)
            return false;

        m_Result = SaveLocalSaveData();
        return m_Result;
    }

    public static bool StartMedalPostRequest(string a_MedalID, int a_Progress, Action<bool> a_Callback=null)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [StartMedalPostRequest]");
        
        // Progress must be 1 or more; AddMedalProgress adds it to any existing count before the
        // whole file is rewritten.
        bool m_Result = AddMedalProgress(a_MedalID, a_Progress);
        if (m_Result == false)
            return false;

        m_Result = SaveLocalSaveData();
        return m_Result;
    }

    public static bool StartMultiMedalPostRequest(string[] a_MedalIDs, int a_Progress, Action<bool> a_Callback=null)
    {
        Debug.Log("[JALVIBEXLocalSaveManager] Running function: [StartMultiMedalPostRequest]");

        bool m_Result = true;

        // Every ID is attempted even after a failure. A null or empty array leaves the result true
        // and still rewrites the file.
        if (a_MedalIDs != null && a_MedalIDs.Length > 0)
        {
            for (int i = 0; i < a_MedalIDs.Length; i++)
            {
                if (AddMedalProgress(a_MedalIDs[i], a_Progress) == false)
                    m_Result = false;
            }
        }

        // One failed ID skips the save, but additions already made remain in memory and are
        // written by the next successful save.
        if (m_Result == true)
            m_Result = SaveLocalSaveData();

        return m_Result;
    }

    /// <summary>
    /// Has no guest check and creates default save data when none exists, so it can make
    /// HasLocalSaveData true on its own. Worked cases: a new ID with 4 stores 4; an entry at 3 plus
    /// 2 becomes 5; any entry given -1 becomes -1.
    /// </summary>
    private static bool AddMedalProgress(string a_MedalID, int a_Progress)
    {
        if (string.IsNullOrEmpty(a_MedalID))
            return false;
        // Accepts only -1 or values of 1 and up; 0, -2 and lower are rejected.
        if (a_Progress < 1 && a_Progress != -1)
            return false;

        // Ensure save data exists
        if (m_LocalSaveData == null)
            m_LocalSaveData = new LocalSaveData();
        if (m_LocalSaveData.Achievements == null)
            m_LocalSaveData.Achievements = new LocalSaveData.AchievementsData();

        if (m_LocalSaveData.Achievements.ContainsKey(a_MedalID) == false)
        {
            m_LocalSaveData.Achievements.Add(a_MedalID, a_Progress);
        }
        else
        {
            if (a_Progress == -1)
                m_LocalSaveData.Achievements[a_MedalID] = a_Progress;
            else
                m_LocalSaveData.Achievements[a_MedalID] += a_Progress;
        }
        return true;
    }

    /// <summary>
    /// This method and every method after it in the class log an error and return false without
    /// invoking their callback or touching the save data.
    /// </summary>
    public static bool GetFriendsList(int a_PageNumber = 1, Action<bool, ServerResponse> a_Callback = null, int a_PerPage = 20)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [GetFriendsList]");
        return false;
    }

    public static bool GetNumFriends(Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [GetNumFriends]");
        return false;
    }

    public static bool AddAsFriend(string a_UserName, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [AddAsFriend]");
        return false;
    }

    public static bool GetFriendRequests(Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [GetFriendRequests]");
        return false;
    }

    public static bool AcceptFriendInvitation(int a_RequestId, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [AcceptFriendInvitation]");
        return false;
    }

    public static bool RejectFriendInvitation(int a_RequestId, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [RejectFriendInvitation]");
        return false;
    }

    public static bool RemoveFriend(int a_UserId, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [RemoveFriend]");
        return false;
    }

    public static bool GetBlockedList(Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [GetBlockedList]");
        return false;
    }

    public static bool BlockUser(int a_UserId, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [BlockUser]");
        return false;
    }

    public static bool UnBlockUser(int a_UserId, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [UnBlockUser]");
        return false;
    }

    public static bool SendMultiplayerInvitation(int a_ReceiverId, string a_Message, string a_GameData, int a_TimeOut, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [SendMultiplayerInvitation]");
        return false;
    }

    public static bool GetMySentMultiplayerInvitations(Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [GetMySentMultiplayerInvitations]");
        return false;
    }
    public static bool GetMyReceivedMultiplayerInvitations(Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [GetMyReceivedMultiplayerInvitations]");
        return false;
    }
    public static bool AcceptMultiplayerInvitation(int a_InvitationId, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [AcceptMultiplayerInvitation]");
        return false;
    }

    public static bool DeclineMultiplayerInvitation(int a_InvitationId, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [DeclineMultiplayerInvitation]");
        return false;
    }

    public static bool GetGlobalWaitTime(Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [GetGlobalWaitTime]");
        return false;
    }

    public static bool SubmitWaitTime(int a_WaitTime, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [SubmitWaitTime]");
        return false;
    }

    public static bool GetUsernameCategories(Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [GetUsernameCategories]");

        return false;
    }

    public static bool GetUsernameNumber(string a_FirstWord, string a_SecondWord, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [GetUsernameNumber]");

        return false;
    }

    public static bool RegisterUser(string a_Word1, string a_Word2, string a_Word3, string a_Pass, string a_PassConfirm, string a_Email, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [RegisterUser]");

        return false;
    }

    public static bool ForgotMyPassword(string a_Username, string a_Email, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [ForgotMyPassword]");

        return false;
    }

    public static bool ForgotMyPasswordSecretQuestion(string a_Username, string a_Answer, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [ForgotMyPasswordSecretQuestion]");

        return false;
    }

    public static bool RedeemCode(string a_Code, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [RedeemCode(code)]");

        return false;
    }

    public static bool RedeemCode(string a_Code, int a_Fragment1ID, int a_Position1, int a_Fragment2ID, int a_Position2, string a_Word1, string a_Word2, string a_Signature, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [RedeemCode(extended args)]");

        return false;
    }

    public static bool RegisterForNewsletter(string a_Email, string a_ParentsEmail, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [RegisterForNewsletter]");

        return false;
    }
    public static bool CheckDigitizationStatus(Action<bool, ServerResponse> a_Callback = null)
	{
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [CheckDigitizationStatus]");
        return false;
    }

    public static bool CrispCheckContent(string a_ApiKey, string a_Sender, string a_Receiver, string a_Content, string a_Policy, Action<bool, ServerResponse> a_Callback)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [CrispCheckContent]");
        return false;
    }

    public static bool CrispReportPlayer(string a_ApiKey, string a_ThisUserID, string a_Offender, string a_Message, Action<bool, ServerResponse> a_Callback)
    {
        Debug.LogError("[JALVIBEXLocalSaveManager] Support not implemented for function: [CrispReportPlayer]");
        return false;
    }

    #endregion

    #endregion
}
