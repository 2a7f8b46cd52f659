using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Persistent per-session holder of the signed-in player's identity, token and currency balances;
/// only the first enabled instance survives scene loads.
/// </summary>
public class CurrentUser : MonoBehaviour
{
    // static singleton property
    public static CurrentUser instance = null;
    public static event System.Action< CurrentUser > OnLoginSuccessLate;
    public static event System.Action< CurrentUser > OnCurrentUserChanged;
    public static event System.Action OnCheckDigitizationStatus;

    /// <summary>
    /// Empty or null token means the user cannot reach the server; IsVaultReadOnly and
    /// isLoggedInOnline both key off this.
    /// </summary>
    private string token;             // The user's login token
    private string username;          // The username
    private string password;          // The user's password
    private string id;                // The user's ID
    public static int m_GoldBalance;  // Our current gold balance
    public static int m_TokensBalance;// Our current tokens balance
    /// <summary>
    /// Guards UpdateCurrency so deltas are never computed against balances that were not loaded
    /// yet.
    /// </summary>
    private static bool m_CurrencySet;// True iff we have set our balances from the server
    private bool book1Digitized;      // Set to true when the user is book 1 digitized
    private static bool created = false;

    public int m_NumEmptyCharSlots = 0; // Num of character slots the player has.
    public bool m_IsLoaded = false;     // True when the player data is fully loaded.

    void Awake() 
    {

    }

    void OnDestroy() 
    {

    }

    /**@brief The first function that gets called, this is where we subscribe to requests */
    void OnEnable() 
    {
        // Singleton gate: the first enabled copy becomes the instance and persists, any later copy
        // destroys itself before broadcasting a change.
        if (instance != this)
        {
            // create the persistent script if necessary
            if (!created)
            {
                if (Application.isWebPlayer)
                    Debug.Log("CURRENT USER JUST SET UP INSTANCE");

                DontDestroyOnLoad(transform.gameObject);
                created = true;
                instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }
        }

        // Runs on every enable of the surviving instance, so listeners get a change event even
        // without a login.
        DispatchCurrentUserChanged();
    }

    void OnDisable()
    {

    }

    /* @brief Return true if user is logged in. */
    public bool isLoggedIn()
    {
        return Username != null && Username != string.Empty;
    }

    /* @brief Return true if the user is logged in AND they have a token so can connect to the server. */
    public bool isLoggedInOnline()
    {
        // Online needs both a username and a token; an offline login sets a username but no token,
        // so it passes isLoggedIn but not this.
        bool isOnline = (Username != null && Username != string.Empty) && 
                        (token != null && token != string.Empty);

        if (!isOnline && Application.isWebPlayer)
        {
            if (Username == null || Username == string.Empty)
                Debug.LogWarning("User has no Username in Web build");
            else if (Token == null || Token == string.Empty)
                Debug.LogWarning("User has no Token in Web build");
        }

        return isOnline;
    }

    /* @brief Resets our instance to default state. */
    public void ResetInstance()
    {
        // Clears identity but marks currency as set and the player as loaded, so UpdateCurrency
        // works from zero balances afterwards.
        Token = null;
        username = null;
        password = null;
        id = null;
        m_GoldBalance = 0;
        m_TokensBalance = 0;
        m_CurrencySet = true;

        book1Digitized = false;

        // Resetting this lets a later OnEnable adopt a new instance, while the old one stays
        // referenced in instance.
        created = false;
        m_NumEmptyCharSlots = 0;
        m_IsLoaded = true;
    }

    /* @brief Getters and Setters */
    public string Token
    {
        get { return token; }
        set { token = value; }
    }

    public bool IsVaultReadOnly
    {
        get 
        {
            // Whitespace-only tokens count as missing, unlike isLoggedInOnline which only checks
            // for null or empty.
            bool isReadOnly = Token == null || 
                              Token.Trim().Length == 0;

            if (isReadOnly)
                Debug.Log("!!!! Vault is read only!");

            return isReadOnly; 
        }
    }

    /// <summary>
    /// Never returns null; stored names are lowercased, so comparisons against raw server names
    /// must be case-insensitive.
    /// </summary>
    public string Username 
    {
        get 
        { 
            if (username != null)
                return username;
            
            return string.Empty;
        }
        set 
        {
            if (value == null)
                username = string.Empty;
            else
                username = value.ToLower();
        }
    }

    public string FormattedUsername 
    {
        get 
        { 
             return string.IsNullOrEmpty(Username) ? "Guest" : Username;
        }

    }

    public string Id
    {
        get { return id; }
        set { id = value; }
    }

    public string Password 
    {
        get { return password; }
        set { password = value; }
    }

    public bool Book1Digitized
    {
        get { return book1Digitized; }
        set { book1Digitized = value; }
    }

    /**@brief Common callback for when the user is logged out. */
    void OnLogoutHandler()
    {
        // Password is kept on logout and the change event is raised after the fields are cleared.
        token = null;
        username = null;
        id = null;

        DispatchCurrentUserChanged();
    }

    /**@brief This deals with the essential updates to the current user object following a successful login. */
    public void OnLoginSuccessHandler( Dictionary<string, object> loginData )
    {
        // Throws if "user", "id" or "username" is absent; only the token is optional.
        Dictionary<string, object> userDict = loginData[ "user" ] as Dictionary<string, object>;

        // Set former user data members in persitant data
        id = userDict[ "id" ].ToString();
        Username = userDict[ "username" ].ToString();

        if (loginData.ContainsKey( "token" ))
            token = loginData[ "token" ].ToString();
        else
            Debug.LogWarning( "Login data does not have a token! Maybe vault read-only account?" );

        // Inform any subscribers of the current user update
        if (OnCurrentUserChanged != null)
            OnCurrentUserChanged( this );

        // Listener order matters: user-changed first, then the digitization check, then the late
        // login hook.
        if (isLoggedIn() && OnCheckDigitizationStatus != null)
            OnCheckDigitizationStatus();

        if (OnLoginSuccessLate != null)
            OnLoginSuccessLate(this);
        // Cleared after login; OnGetProfileSuccessHandler sets it back once the profile arrives.
        m_IsLoaded = false;
    }

    private void DispatchCurrentUserChanged()
    {
        if (OnCurrentUserChanged != null)
            OnCurrentUserChanged( this );
    }


    private void OnUnlockedInfoResponseHandler( bool digitized )
    {
        book1Digitized = digitized;
    }

    private void OnDigitizationStatusResponseHandler( bool digitized )
    {
        book1Digitized = digitized;
    }

    /** @brief This deals with the essential updates to the current user object following a successful
     * get profile done by calling the backend. */
    public void OnGetProfileSuccessHandler( Dictionary<string, object> profileData )
    {
        Dictionary<string, object> dict = profileData;

        Debug.Log("Number of Empty Character Slots: " + dict[ "empty_character_slots" ].ToString());

        // Read directly and parsed, so a missing or non-numeric "empty_character_slots" throws
        // before any balance is set.
        m_NumEmptyCharSlots = int.Parse( dict[ "empty_character_slots" ].ToString());

        // Set up our persistent player data
        PersistentPlayerData.Initialise();

        // Currency
        m_GoldBalance = GetValueFromDict<int>( dict, "gold_balance", 0 );
        // The cached balance and the combat data start equal, so UpdateCurrency sees a zero delta
        // until gameplay changes the gold.
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.SetGold( m_GoldBalance );

        m_TokensBalance = GetValueFromDict<int>( dict, "greenheart_tokens_balance", 0 );
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.SetGreenheartTokens( m_TokensBalance );

        Debug.Log("Player has gold = " + m_GoldBalance + ", and tokens = " + m_TokensBalance);

        // From here on UpdateCurrency is allowed to send deltas.
        m_CurrencySet = true;

        // Total Stats
        // Do not show PlayTime as we cannot guarantee its correctness.
        DungeonStateManager.m_TotalPlayTime = GetValueFromDict<int>( dict, "play_time", 0 );

        PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_TotalCompletedQuests = GetValueFromDict<int>( dict, "quests_completed_total", 0 );
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_TotalTokensGained = GetValueFromDict<int>( dict, "greenheart_tokens_total", 0 );
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_TotalGoldGained = GetValueFromDict<int>( dict, "gold_total", 0 );
        Debug.Log("Player has accumulated: " + PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_TotalCompletedQuests + " comp Quests, " + PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_TotalTokensGained + " tokens," +
                  PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_TotalGoldGained + " gold.");
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_hasSetTotals = true;

        DungeonStateManager.m_TotalEnemiesDefeated = GetValueFromDict<int>( dict, "enemies_defeated", 0 );
        Debug.Log("Play time = " + DungeonStateManager.m_TotalPlayTime + ", Enemies Defeated = " + DungeonStateManager.m_TotalEnemiesDefeated);

        // Get settings JSON when using the server or in the web players
        if (Helper.IsUsingServer || Application.platform == UnityEngine.RuntimePlatform.OSXWebPlayer ||
            Application.platform == UnityEngine.RuntimePlatform.WindowsWebPlayer)
        {
            PlayerSettingsLoader.instance.SettingsFromJSON(
                GetValueFromDict<string>( dict, "game_settings", string.Empty ) );
        }

        // user profile data
        PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_LastDailyReward = 
            System.DateTime.Parse( GetValueFromDict<string>( dict, "last_bonus_at", System.DateTime.MinValue.ToString() ) );

		// Throws if "id" is missing or not numeric, unlike the defaulted fields above.
		PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_UserId = int.Parse( dict[ "id" ].ToString() );
        PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName = dict[ "username" ].ToString();

        // Read analytics segment data
        int abTestSegmentNumber = (int)DatabaseBaseObject.GetLongValueFromDict( dict, "segment_number", -1, false );
        // -1 marks a missing segment number; it falls back to segment 1 unless the analytics block
        // supplies one.
        if (abTestSegmentNumber == -1)
        {
            abTestSegmentNumber = 1; // Default to being in segment 1
        }

        Dictionary<string, object> analyticsDict = DatabaseBaseObject.GetValueFromDict<Dictionary<string, object>>( dict, "analytics" );
        string abTestName = "Control";
        string abTestBucket = "Control";
        if (analyticsDict != null)
        {
            abTestName = DatabaseBaseObject.GetValueFromDict<string>( analyticsDict, "test_name", abTestName );

            // Get the segment number
            Dictionary<string, object> analyticsSegmentDict = DatabaseBaseObject.GetValueFromDict<Dictionary<string, object>>( analyticsDict, "segment" );

            if (analyticsSegmentDict != null)
            {
                abTestBucket = DatabaseBaseObject.GetValueFromDict<string>( analyticsSegmentDict, "name", abTestBucket );
                // The nested segment number wins over the top-level one, which acts as its
                // fallback.
                abTestSegmentNumber = (int)DatabaseBaseObject.GetLongValueFromDict( analyticsSegmentDict, "number",
                                                                                    abTestSegmentNumber );
            }
        }

        // Defaults are "Control" for name and bucket when the server sends no analytics block.
        DatabaseUpdater.SetDatabaseABTestName(abTestName);
        DatabaseUpdater.SetDatabaseABIndex(abTestSegmentNumber);
        DatabaseUpdater.SetDatabaseABBucketName(abTestBucket);

        // Set last so the player only counts as loaded once every field above has been applied.
        m_IsLoaded = true;
        
    }


    /// <summary>
    /// Reads the new character's fields into locals only; nothing is stored on this object.
    /// </summary>
    public void CreateCharacterSuccessHandler( Dictionary<string, object> newCharData )
    {
        // Populate character info
        int charID = GetValueFromDict<int>( newCharData, "id", -1 );
        string charName = GetValueFromDict<string>( newCharData, "name", string.Empty );
        bool isPrimaryChar = GetValueFromDict<int>( newCharData, "primary", 0 ) == 1 ? true : false;
        int charLevel = GetValueFromDict<int>( newCharData, "level", -1 );
        string petName = GetValueFromDict<string>( newCharData, "pet_name", string.Empty );
        string petType = GetValueFromDict<string>( newCharData, "pet_type", string.Empty );
        int bondLevel = GetValueFromDict<int>( newCharData, "bond_level", -1 );

        // character model
        if (newCharData.ContainsKey( "avatar" ))
        {
            Dictionary<string, object> characterAvatarDict = newCharData[ "avatar" ] as Dictionary<string, object>;
            if (characterAvatarDict != null && characterAvatarDict.ContainsKey( "url" ))
            {
                string characterAvatarURL = GetValueFromDict<string>( characterAvatarDict, "url", string.Empty );
            }
        }

        int charFortitude = GetValueFromDict<int>( newCharData, "fortitude", -1 );
        int charWeaponDamage = GetValueFromDict<int>( newCharData, "weapon_damage", -1 );
        int charCriticalHit = GetValueFromDict<int>( newCharData, "critical_hit", -1 );
        int charMovement = GetValueFromDict<int>( newCharData, "movement", -1 );
        int charArmor = GetValueFromDict<int>( newCharData, "armor", -1 );

        // dictionaries that need deserialising
        object inventorySlot;
        // These indexers throw if a key is missing, while "inventory" alone is optional.
        object saveGame = newCharData[ "savegame" ];
        object appearance = newCharData[ "appearance" ];
        object equipmentSlots = newCharData[ "equipment_slots" ];
        object petEquipmentSlots = newCharData[ "pet_equipment_slots" ];
        object equippedSkills = newCharData[ "equipped_skills" ];
        object unlockedSkills = newCharData[ "unlocked_skills" ];

        if (newCharData.ContainsKey( "inventory" ))
            inventorySlot = newCharData[ "inventory" ];
    }

    /* @brief This deals with the essential updates to the current user object following a successful
     * get all characters done by calling the backend. */
    public void OnGetCharactersSuccessHandler( string[] charData )
    {
        foreach (string characterJsonString in charData)
        {
            // Each entry is a separate JSON string; a missing "avatar" makes the dictionary null
            // and the lookup below fails.
            Dictionary<string, object> characterDict = JsonHelper.Deserialize<Dictionary<string, object>>( characterJsonString );

            // Populate character info
            int charID = GetValueFromDict<int>( characterDict, "id", -1 );
            string charName = GetValueFromDict<string>( characterDict, "name", string.Empty );
            bool isPrimaryChar = GetValueFromDict<int>( characterDict, "primary", 0 ) == 1 ? true : false;
            int charLevel = GetValueFromDict<int>( characterDict, "level", -1 );
            string petName = GetValueFromDict<string>( characterDict, "pet_name", string.Empty );
            string petType = GetValueFromDict<string>( characterDict, "pet_type", string.Empty );
            int bondLevel = GetValueFromDict<int>( characterDict, "bond_level", -1 );

            // character model
            Dictionary<string, object> characterAvatarDict = characterDict[ "avatar" ] as Dictionary<string, object>;
            string characterAvatarURL = GetValueFromDict<string>( characterAvatarDict, "url", string.Empty );

            int charFortitude = GetValueFromDict<int>( characterDict, "fortitude", -1 );
            int charWeaponDamage = GetValueFromDict<int>( characterDict, "weapon_damage", -1 );
            int charCriticalHit = GetValueFromDict<int>( characterDict, "critical_hit", -1 );
            int charMovement = GetValueFromDict<int>( characterDict, "movement", -1 );
            int charArmor = GetValueFromDict<int>( characterDict, "armor", -1 );

            // dictionaries that need deserialising
            object saveGame = characterDict[ "savegame" ];
            object appearance = characterDict[ "appearance" ];
            object equipmentSlots = characterDict[ "equipment_slots" ];
            object petEquipmentSlots = characterDict[ "pet_equipment_slots" ];
            object equippedSkills = characterDict[ "equipped_skills" ];
            object unlockedSkills = characterDict[ "unlocked_skills" ];
            object inventorySlot = characterDict[ "inventory" ];
        }
    }

    /* @brief This deals with the essential updates to the current user object following a successful
     * get character call done by calling the backend. */
    public void OnGetCertainCharSuccessHandler( Dictionary<string, object> charData )
    {
        // Populate character info
        int charID = GetValueFromDict<int>( charData, "id", -1 );
        string charName = GetValueFromDict<string>( charData, "name", string.Empty );
        bool isPrimaryChar = GetValueFromDict<int>( charData, "primary", 0 ) == 1 ? true : false;
        int charLevel = GetValueFromDict<int>( charData, "level", -1 );
        string petName = GetValueFromDict<string>( charData, "pet_name", string.Empty );
        string petType = GetValueFromDict<string>( charData, "pet_type", string.Empty );
        int bondLevel = GetValueFromDict<int>( charData, "bond_level", -1 );

        // character model
        Dictionary<string, object> characterAvatarDict = charData[ "avatar" ] as Dictionary<string, object>;
        string characterAvatarURL = GetValueFromDict<string>( characterAvatarDict, "url", string.Empty );

        int charFortitude = GetValueFromDict<int>( charData, "fortitude", -1 );
        int charWeaponDamage = GetValueFromDict<int>( charData, "weapon_damage", -1 );
        int charCriticalHit = GetValueFromDict<int>( charData, "critical_hit", -1 );
        int charMovement = GetValueFromDict<int>( charData, "movement", -1 );
        int charArmor = GetValueFromDict<int>( charData, "armor", -1 );

        // dictionaries that need deserialising
        object saveGame = charData[ "savegame" ];
        object appearance = charData[ "appearance" ];
        object equipmentSlots = charData[ "equipment_slots" ];
        object petEquipmentSlots = charData[ "pet_equipment_slots" ];
        object equippedSkills = charData[ "equipped_skills" ];
        object unlockedSkills = charData[ "unlocked_skills" ];
        object inventorySlot = charData[ "inventory" ];
    }

    /**@brief This deals with the essential updates to the current user object following a successful
     * login on the web - so we can set it up without the C# code ever having been run. */
    public void WebLogin( string a_Username, string a_ID, string a_Token, bool a_Digitized )
    {
        Debug.Log("CALLING WEB LOGIN");
        id = a_ID;
        Username = a_Username;
        token = a_Token;

        // Inform any subscribers of the current user update
        if (OnCurrentUserChanged != null)
            OnCurrentUserChanged( this );

        book1Digitized = a_Digitized;
        Debug.Log("Digitized: " + a_Digitized);

        if (OnLoginSuccessLate != null)
            OnLoginSuccessLate( this );
    }

    /*@brief Offline login. */
    public void LoginOffline(string a_Username, string a_Password)
    {
        // No token is stored, so this user is logged in but never online.
        password = a_Password;
        Username = a_Username;

        // Inform any subscribers of the current user update
        if (OnCurrentUserChanged != null)
            OnCurrentUserChanged(this);

        if (OnLoginSuccessLate != null)
            OnLoginSuccessLate(this);
    }

    // Added to handle where we need to update player currency balance from the back-end
    public void OnGetProfileResponse( bool a_Success, ServerResponse a_Response )
    {
        if (a_Success)
        {
            Debug.Log("Get profile call successful.");

            OnGetProfileSuccessHandler( a_Response.m_ResponseDict );
        }
        else 
        {
            Debug.LogError("Get Profile call failed. Error: " + a_Response.m_Error);
        }
    }

    public void OnGetProfileResponse( bool a_Success, Dictionary<string,object> a_ResponseDict )
    {
        if (a_Success)
        {
            Debug.Log("Get profile call successful.");

            OnGetProfileSuccessHandler( a_ResponseDict );
        }
        else 
        {
            Debug.LogError("Get Profile call failed. Error: Unknown");
        }
    }

    /* @brief Method used to try and get a value from a dictionary given its key, if the 
     * it does not exist use the supplied default value. */
    public static T GetValueFromDict<T>( Dictionary<string, object> a_Dict, string a_Key, T a_DefaultValue, bool a_DoDebug = true )
    {
        // A key holding a different type also yields the default, e.g. a long 5 asked for as int
        // returns the default.
        if (a_Dict.ContainsKey( a_Key ))
        {
            object tempObj = a_Dict[ a_Key ];
            if (tempObj is T)
                return (T)tempObj;
        }

        if (a_DoDebug)
            Debug.LogWarning("Dictionary does not have key [" + a_Key + "], returning default value of [" + a_DefaultValue + "]...");

        return a_DefaultValue;
    }

    /* @brief Used to update our currency to what we currently have. */
	public static void UpdateCurrency()
	{
		if ( !m_CurrencySet )
		{
			Debug.LogError( "Trying to update your currency BEFORE the initial currency has been set! Skipping it..." );
			return;
		}

		int amountToAddGold   = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold() - m_GoldBalance;
		int amountToAddTokens = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens() - m_TokensBalance;

		// Make sure the currencies are different
		if ((amountToAddGold == 0) && (amountToAddTokens == 0))
            Debug.Log("Not going to update currency, because of no changes.");

		// Write to server unless we are in guest mode
		else if (!CorePersistent.Instance.IsGuestAccount)
		{
            JALVIBEXServerManager.AddCurrency( amountToAddGold, amountToAddTokens, ( a_Success, a_Response ) =>
            {
                if (!a_Success)
                {
                    m_GoldBalance -= amountToAddGold;
                    m_TokensBalance -= amountToAddTokens;
                }
                OnUpdateCurrencyResponse( a_Success, a_Response );
            } );
		}

		// If we are in guest mode, save to local file
		else
		{
            JALVIBEXLocalSaveManager.AddCurrency( amountToAddGold, amountToAddTokens, OnUpdateCurrencyResponse );
		}

		// The cache is updated right away; a failed server request rolls its delta back so it is
		// sent again on the next call.
		m_GoldBalance = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold();
		m_TokensBalance = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens();
	}

    /* @brief Our callback for when a currency add request has completed. */
    private static void OnUpdateCurrencyResponse( bool a_Success, ServerResponse a_Response )
    {
        if (a_Success)
        {
            Debug.Log("Currency UPDATE Success! Player has gold = " + m_GoldBalance 
                + ", and tokens = " + m_TokensBalance);
        }
        else
        {
            Debug.LogError("Failed to update currency! Error: " + a_Response.m_Error );
        }
    }

    /* @brief Used when the guest account gets updated with gold/tokens. */
    private static void OnUpdateCurrencyResponse( bool a_Success )
	{
		if ( a_Success )
		{
			Debug.Log( "Currency UPDATE Success! Player has gold = " + m_GoldBalance
				+ ", and tokens = " + m_TokensBalance );
		}
		else
		{
			Debug.LogError( "Failed to update currency! Error: Unknown" );
		}
	}
}
