/*
 * Runs the two-step sign-up screen: the player builds a username from two words picked on
 * scrolling category and word wheels, then enters a password and email to register. Initialise
 * fetches the categories. Accepting both words asks the server for a third username part, which
 * unlocks the second step. Registering stores the returned token and credentials, waits a second,
 * then logs in. After a successful login, a guest migration recreates the locally saved character
 * on the server, uploads its images and adds its currency before loading character selection. All
 * of these steps are driven by server callbacks that share this component's fields.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;
using JALVIBEXCore;

public class MMRegistrationScreen : MonoBehaviour {

    public MMLogInScreen m_LogInScreen = null;

    public GameObject 	m_FirstScreen 		= null;
    public UILabel		m_ErrorLabel1 		= null;
    public UILabel 		m_Word1SelectedLabel = null;
    public UILabel 		m_Word2SelectedLabel = null;
    public UILabel 		m_ExampleNameDisplay = null;

    /// <summary>
    /// Set only by a successful username-number response; FirstNextPressed will not leave the first
    /// step until it is true, and only Initialise clears it.
    /// </summary>
    private bool						m_UsernameConfirmed		= false;
    private string 						m_SelectedWord1			= null;
    private string 						m_SelectedWord2			= null;
    private string 						m_SelectedWord3			= null;
    /// <summary>
    /// Category name to its word list, rebuilt from each categories response; CheckWords indexes it
    /// with the text of the centred category label, so those labels must match its keys.
    /// </summary>
    private Dictionary<string,string[]> m_CategoriesAndWords	= null;
    private bool						m_Word1Selected			= false;
    private bool						m_Word2Selected			= false;
    /// <summary>
    /// Chooses which word slot the shared scroller fills, which saved scroll values are restored,
    /// and which selected flag gates the random spin.
    /// </summary>
    private bool						m_NextSelectionIsFirstWord	= true;

    public GameObject	m_NewScollerParent	= null;
    public UILabel 		m_ScrollerTitle		= null;

    public UIDraggablePanel m_CategoryDraggable 	= null;
    public UIGrid 			m_CategoryGrid 			= null;
    public UICenterOnChild	m_CategoryCentre        = null;
    /// <summary>
    /// Category names in the order the server dictionary enumerated them. They fill the category
    /// wheel, which sorts and de-duplicates its own copy.
    /// </summary>
    private List<string> 	m_Categories            = new List<string>();
    public UIDraggablePanel m_WordDraggable 		= null;
    public UIGrid 			m_WordGrid 				= null;
    public UICenterOnChild	m_WordCentre            = null;

    public UILabel 			m_WordPrefab 			= null;
    public AudioClip		m_NameWheelAudio		= null;

    public UIScrollBar		m_CategoryScrollBar		= null;
    public UIScrollBar		m_WordScrollBar			= null;
    /// <summary>
    /// Category whose words are currently in the word wheel; CheckWords rebuilds the words only
    /// when the centred category differs from this.
    /// </summary>
    private string          m_LastCategorySelected	= null;
    /// <summary>
    /// Local y of the label each wheel would centre on, as seen in the previous frame; Update
    /// compares against these to decide when to play the tick sound.
    /// </summary>
    private float			m_LastCategoryValue;
    private float			m_LastWordValue;
    /// <summary>
    /// Scroll bar positions saved on accept for each word slot and written back when the scroller
    /// is reopened for that slot, so the wheels return to the earlier pick.
    /// </summary>
    private float			m_Cat1Value;
    private float			m_Word1Value;
    private float			m_Cat2Value;
    private float			m_Word2Value;

    public GameObject m_SecondScreen = null;

    public UIInput      m_PasswordInput = null;
    public UIInput      m_PasswordConfirmationInput = null;
    public UIInput      m_EmailInput = null;
    public UILabel      m_ErrorLabel2 = null;
    public UILabel      m_ErrorLabel3 = null;

    /// <summary>
    /// Should only be set to true if the user is registering a "real" account because of a migration from a guest account.
    /// </summary>
    bool m_IsMigratingGuestAccount = false;
    /// <summary>
    /// The order matters: Initialise clears m_IsMigratingGuestAccount, so the flag has to be set
    /// after that call. The guest override is turned off first so the registration requests run
    /// against a real account.
    /// </summary>
    public void InitialiseToMigrateGuestAccount()
    {
        Debug.Log("Showing register account for migrating a guest account!");
        CorePersistent.EnableGuestAccountOverride(false);
        Initialise();
        m_IsMigratingGuestAccount = true;
    }

    /// <summary>
    /// Attempt counter shared by the character-creation and currency phases of migration; each
    /// phase starts it from zero.
    /// </summary>
    int m_NumMigrationAttempts = 0;
    /// <summary>
    /// Set when registration fails, so a later successful login through this screen also saves the
    /// username and password to SecurePlayerPrefs.
    /// </summary>
    bool m_LoginFromFailedRegister = false;
    public NewsletterSubscribe m_NewsletterWindow = null;

    /// <summary>
    /// Resets the screen and requests the categories; the screen object itself is only activated
    /// when that request succeeds. The chosen words and the saved wheel positions are not cleared
    /// here.
    /// </summary>
    public void Initialise() {
        m_IsMigratingGuestAccount = false;
        AppMeasurementBinding.SpiritAnimals_Mobile_RegistrationStart();
        m_UsernameConfirmed     = false;
        MainMenuManager.Instance.m_LoadingPopup.Initialise("Loading","Loading, please wait...");
        // Asynchronous; m_Categories is cleared further down before the response can append to it,
        // so the wheel receives only the newest category set.
        JALVIBEXServerManager.GetUsernameCategories(OnGetUsernameCategoriesResponse);

        m_FirstScreen.SetActive ( true );
        m_SecondScreen.SetActive ( false );

        m_ErrorLabel1.gameObject.SetActive      ( false );
        m_ErrorLabel2.gameObject.SetActive      ( false );
        m_ErrorLabel3.gameObject.SetActive      ( false );
        m_ExampleNameDisplay.gameObject.SetActive ( false );
        m_Word1SelectedLabel.text               = "Choose 1st Word";
        m_Word2SelectedLabel.text               = "Choose 2nd Word";
        m_Word1Selected                         = false;
        m_Word2Selected                         = false;
        m_LoginFromFailedRegister               = false;

        m_PasswordInput.ClearInput();
        m_PasswordConfirmationInput.ClearInput();
        m_EmailInput.ClearInput();
        m_Categories.Clear();
    }

    /// <summary>
    /// While the username is unconfirmed, the error label shows the first missing requirement. If
    /// both words are chosen, it shows a waiting message, because the number request from
    /// AcceptSelectionPressed is still pending.
    /// </summary>
    public void FirstNextPressed()
    {
        if ( m_UsernameConfirmed ) {
            AppMeasurementBinding.SpiritAnimals_Mobile_RegistrationStep2();
            m_FirstScreen.SetActive ( false );
            m_SecondScreen.SetActive ( true );
        }
        else {
            if ( !m_Word1Selected ) {
                m_ErrorLabel1.text = "You need to select the first word of your username.";
            }
            else if ( !m_Word2Selected ) {
                m_ErrorLabel1.text = "You need to select the second word of your username.";
            }
            else {
                m_ErrorLabel1.text = "Verifying details...";
            }
            m_ErrorLabel1.gameObject.SetActive ( true );
        }
    }

    /// <summary>
    /// The branches run in this order: empty password, then mismatch, then registration if an email
    /// is present. The email check after them runs on its own, so an empty email shows its error
    /// next to any password error and never registers.
    /// </summary>
    public void SecondNextPressed()
    {
        m_ErrorLabel2.gameObject.SetActive ( false );
        m_ErrorLabel3.gameObject.SetActive ( false );

        if ( String.IsNullOrEmpty ( m_PasswordInput.text ) ) {
            m_ErrorLabel2.text = "You need to enter a password.";
            m_ErrorLabel2.gameObject.SetActive ( true );
        }
        else if ( m_PasswordInput.text != m_PasswordConfirmationInput.text ) {
            m_ErrorLabel2.text = "The passwords you have entered do not match.";
            m_ErrorLabel2.gameObject.SetActive ( true );
        }
        else if ( !String.IsNullOrEmpty ( m_EmailInput.text ) ) {
            MainMenuManager.Instance.m_LoadingPopup.Initialise("Registering","Registering new Spirit Animals account, please wait...");
            // The third word comes from the username-number response; the server callback takes
            // over from here.
            JALVIBEXServerManager.RegisterUser ( m_SelectedWord1, m_SelectedWord2, m_SelectedWord3, m_PasswordInput.text, m_PasswordConfirmationInput.text, m_EmailInput.text, OnRegisterUserResponse );
        }

        if ( String.IsNullOrEmpty ( m_EmailInput.text ) ) {
            m_ErrorLabel3.text = "You need to enter an email address.";
            m_ErrorLabel3.gameObject.SetActive ( true );
        }
    }

    /// <summary>
    /// Turns off the guest override, hides both steps and the loading popup, and shows the initial
    /// menu screen again unless registration began from the About the Books flow.
    /// </summary>
    public void Close()
    {
        CorePersistent.DisableGuestAccountOverride();
        gameObject.SetActive(false);
        m_FirstScreen.SetActive( false );
        m_SecondScreen.SetActive( false );
        MainMenuManager.Instance.HideLoadingPopup();

        if ( AboutTheBooks.m_IsRegisteringFromAboutTheBooks ) {
        }
        else {
            MainMenuManager.Instance.m_InitialScreen.SetActive ( true );
        }

        m_ExampleNameDisplay.text = String.Empty;
    }

    /// <summary>
    /// On success the loading popup closes and the screen is shown even if parsing throws. In that
    /// case only the categories added before the exception appear in the wheel.
    /// </summary>
    private void OnGetUsernameCategoriesResponse(bool a_Success, ServerResponse a_Response) {

        if ( a_Success ) {
            MainMenuManager.Instance.HideLoadingPopup();
            m_ExampleNameDisplay.text = String.Empty;

            try {
                // Each category value is cast straight to string[], so any other value type throws
                // inside the try block and is only logged.
                Dictionary<string,object>	l_Categories = DatabaseBaseObject.GetValueFromDict<Dictionary<string,object>>(a_Response.m_ResponseDict, "categories", null, false);
                                            
                m_CategoriesAndWords	 	 = new Dictionary<string,string[]>();
                                           
                foreach(KeyValuePair<string,object> currentCategory in l_Categories)
                {
                    m_Categories.Add( currentCategory.Key );
                    m_CategoriesAndWords.Add( currentCategory.Key, (string[])currentCategory.Value );
                }
            }
            catch(Exception) {
                Debug.LogError("Error parsing username categories respones dictionary");
            }

            // The registration screen replaces the login screen only after categories arrive; on
            // failure the login screen stays and a popup is shown.
            gameObject.SetActive(true);
            m_LogInScreen.gameObject.SetActive(false);
        }
        else {
            MainMenuManager.Instance.HideLoadingPopup();
            SingleButtonPopup.Instance.InitPopup("Error getting information","There was an error getting the required information. Please try again later.", "Okay");
        }
    }

    /// <summary>
    /// Called once both words have been accepted. A response without "screenname" still confirms
    /// the username but leaves m_SelectedWord3 at its previous value and keeps the example name
    /// hidden.
    /// </summary>
    private void OnGetUsernameNumberResponse(bool a_Success, ServerResponse a_Response)
    {
        if ( a_Success ) {
            MainMenuManager.Instance.HideLoadingPopup();
            if ( a_Response.m_ResponseDict.ContainsKey("screenname" ) ) {
                Dictionary<string, object> screennameObj = DatabaseBaseObject.GetValueFromDict<Dictionary<string,object> >(a_Response.m_ResponseDict, "screenname", null, false);
                // The displayed name is the three parts joined with no separator; for example
                // "Blue", "Fox" and "42" show as "BlueFox42".
                m_SelectedWord3 = screennameObj["username_word_3"].ToString();

                m_ExampleNameDisplay.text = m_SelectedWord1 + m_SelectedWord2 + m_SelectedWord3;
                m_ExampleNameDisplay.gameObject.SetActive( true );
            }
            
            m_UsernameConfirmed = true;      
            m_ErrorLabel1.gameObject.SetActive ( false );
        }
        else {
            MainMenuManager.Instance.HideLoadingPopup();
            SingleButtonPopup.Instance.InitPopup("Error getting information","There was an error getting the required information. Please try again later.", "Okay");

            // On failure the flow returns to the login screen, so the player has to start
            // registering again.
            m_LogInScreen.gameObject.SetActive(true);
            gameObject.SetActive(false);

            Debug.LogError ( "Error getting username number. Error: " + a_Response.m_Error );
        }
    }

    /// <summary>
    /// Each of the token, user id and user fields is stored only if its key is present. Login
    /// starts only when "user" is present, because the stored username and password come from it.
    /// </summary>
    private void OnRegisterUserResponse(bool a_Success, ServerResponse a_Response)
    {
        if ( a_Success ) {
            AppMeasurementBinding.SpiritAnimals_Mobile_RegistrationComplete();
            if ( a_Response.m_ResponseDict.ContainsKey( "token" ) )
            {
                CorePersistent.Instance.SetToken( a_Response.m_ResponseDict["token"].ToString() );
            }
            if ( a_Response.m_ResponseDict.ContainsKey( "user_id" ) )
            {
                CorePersistent.Instance.SetUserID( a_Response.m_ResponseDict["user_id"].ToString() );
            }
            if ( a_Response.m_ResponseDict.ContainsKey( "user" ) )
            {
                Dictionary<string, object> l_User = DatabaseBaseObject.GetValueFromDict<Dictionary<string, object> >( a_Response.m_ResponseDict, "user", null, false );
                CorePersistent.Instance.m_WebBuildPassword = l_User["password"].ToString();
                CorePersistent.Instance.SetUsername( l_User["username"].ToString() );
                
                // These keys are also written after a login that follows a failed registration, so
                // both paths save credentials under the same names.
                SecurePlayerPrefs.SetString("iOSUserName",CorePersistent.Instance.m_WebUsername);
                SecurePlayerPrefs.SetString("iOSPassWord",CorePersistent.Instance.m_WebBuildPassword);

                StartLogIn();
            }
        }
        else {
            Debug.LogError ( "Error registering account. Error: " + a_Response.m_Error );

            // HTML is stripped first so the host-resolution text can be found, and it is then
            // replaced with a readable connection message.
            string l_Error = Helper.StripHTMLTagsFromString(a_Response.m_Error);
            if(l_Error.IndexOf("Unable to resolve host") != -1 || l_Error.IndexOf("Couldn't resolve host") != -1)
            {
                l_Error = "Connection with the server has been lost.\nPlease check your internet connection and try again.";
            }

            // Leaves the screen open with the entered details, so the player can retry after
            // dismissing the popup.
            m_LoginFromFailedRegister = true;
            MainMenuManager.Instance.HideLoadingPopup();
            SingleButtonPopup.Instance.InitPopup("Error Registering Account", l_Error, "Okay");
        }
    }

    /// <summary>
    /// Starts the log in.
    /// </summary>
    public void StartLogIn()
    {
        // Uses the credentials just stored in CorePersistent by OnRegisterUserResponse, not the
        // text typed into the password field.
        StartCoroutine( StartLoginRequestDelayed(CorePersistent.Instance.m_WebUsername, CorePersistent.Instance.m_WebBuildPassword) );
    }

    private IEnumerator StartLoginRequestDelayed( string a_Username, string a_Password) {

        // The login request goes out one second after registration succeeds.
        yield return new WaitForSeconds(1.0f);

        ServerRequest l_Request = JALVIBEXServerManager.LoginRequest(a_Username, a_Password, OnLoginResponse);
        // RetryCount is set on the request after LoginRequest returns it.
        l_Request.RetryCount = 3;
    }

    /// <summary>
    /// Success copies the logged-in user's name, id and token into CorePersistent. It then takes
    /// one of three routes: guest migration, loading character selection, or just hiding this
    /// screen when the login screen forbids a scene change.
    /// </summary>
    private void OnLoginResponse(bool a_Success, ServerResponse a_Response) {
        if ( a_Success ) {
            
            // At this point in the log in process, the CurrentUser should be instantiated.
            CurrentUser.instance.OnLoginSuccessHandler( a_Response.m_ResponseDict );

            Debug.Log ( "Finished getting your login details for login! Details are: [" + CurrentUser.instance.Username + "], id = [" + CurrentUser.instance.Id + "]." );

            CorePersistent.Instance.SetUsername( CurrentUser.instance.Username );
            CorePersistent.Instance.SetUserID( CurrentUser.instance.Id );
            CorePersistent.Instance.SetToken( CurrentUser.instance.Token );
            CorePersistent.Instance.m_iOSLoggedIn = true;

            MainMenuManager.Instance.SetupUserInfo();

            // Because of the if / else if chain, migration replaces the direct scene load; the
            // migration callbacks load character selection themselves.
            if(m_IsMigratingGuestAccount) // Started registration by migrating guest account? Migrate data and take us to character selection.
            {
                Debug.LogError ( "TODO migrate guest data over to the new account, then proceed to character selection screen!");

                MigrateGuestAccountData();
            }
            else if ( !MainMenuManager.Instance.m_LogInScreen.m_PreventSceneChange )
            {
                JALVIBEXApplication.LoadLevelThroughBlank("scCharacterSelection");
            }
            else  {

                gameObject.SetActive ( false );
                MainMenuManager.Instance.HideLoadingPopup();
            }

            // When AudioHelper reports non-conforming volume, the player settings are saved to the
            // server for a real account and locally for a guest.
            if(AudioHelper.IsVolumeNonConform)
            {
                if(!CorePersistent.Instance.IsGuestAccount)
                {
                    JALVIBEXServerManager.UpdateProfileSettings(PlayerSettingsLoader.instance.SettingsToJSON(), null);
                }
                else
                {
                    JALVIBEXLocalSaveManager.UpdateProfileSettings(PlayerSettingsLoader.instance.SettingsToJSON(), null);
                }
            }

            if ( m_LoginFromFailedRegister ) {
                SecurePlayerPrefs.SetString("iOSUserName",CorePersistent.Instance.m_WebUsername);
                SecurePlayerPrefs.SetString("iOSPassWord",CorePersistent.Instance.m_WebBuildPassword);
            }
            m_LoginFromFailedRegister = false;
        }
        else {

            // On failure the server's error text replaces the default message whenever it is
            // non-empty, and Close takes the player back to the menu.
            CorePersistent.DisableGuestAccountOverride();
            string message = "Your account has been registered, but there was a problem logging you in. Please try again.";
            
            if ( !String.IsNullOrEmpty ( a_Response.m_Error ) ) {
                message = a_Response.m_Error;
            }

            SingleButtonPopup.Instance.InitPopup("Error logging in", message, "Okay");

            Close();
        }
    }

    /// <summary>
    /// Runs the migration from the component's context menu in the editor, without logging in
    /// first.
    /// </summary>
    [ContextMenu("Test migration lols")]
    public void TestMigrationLols() {
        MigrateGuestAccountData();
    }

    #region Migrate Guest Account Methods
    /// <summary>
    /// Resets the shared attempt counter so character creation gets its full five tries.
    /// </summary>
    private void MigrateGuestAccountData() {  
        m_NumMigrationAttempts = 0;
        Migration_CreateCharacterOnServer();
    }
    

    /// <summary>
    /// Builds a server character from the locally saved guest character. Any exception, including
    /// missing dictionary keys, bad casts or an unparsable "updated_at", goes straight to the
    /// failure handler without a retry; only failed server responses are retried.
    /// </summary>
    private void Migration_CreateCharacterOnServer() {

        try
        {
            //Collect parameters from dict to send to create character
            var characterDict = JALVIBEXLocalSaveManager.LocallySavedCharacterToJsonDict();
            
            int l_CharacterId = DatabaseBaseObject.GetValueFromDict<int>( characterDict, "id",-1,true);
            string l_Name = DatabaseBaseObject.GetValueFromDict<string>(characterDict, "name", "", false);
            bool l_IsPrimaryCharacter = (DatabaseBaseObject.GetValueFromDict<int>(characterDict, "primary", 0, false) == 1) ? true : false;
            int l_CharacterLevel = DatabaseBaseObject.GetValueFromDict<int>(characterDict, "level", -99, false);
            string l_PetName = DatabaseBaseObject.GetValueFromDict<string>(characterDict, "pet_name", "", false);
            string l_PetTypeString = DatabaseBaseObject.GetValueFromDict<string>(characterDict, "pet_type", "", false);
            
            // The avatar entry below is read with the dictionary indexer rather than
            // GetValueFromDict, so a character without "avatar" throws and ends the migration.
            int l_BondLevel = DatabaseBaseObject.GetValueFromDict<int>(characterDict, "bond_level", -1, false);

            //Parse avatar for the url
            Dictionary<string,object> avatarObj = characterDict["avatar"] as Dictionary<string,object>;
            string l_Avatar = DatabaseBaseObject.GetValueFromDict<string>(avatarObj, "url", "", false);

            int l_Fortitude = DatabaseBaseObject.GetValueFromDict<int>(characterDict, "fortitude", -1, false);
            int l_WeaponDamage = DatabaseBaseObject.GetValueFromDict<int>(characterDict, "weapon_damage", -1, false);
            int l_CriticalHit = DatabaseBaseObject.GetValueFromDict<int>(characterDict, "critical_hit", -1, false);
            int l_Movement = DatabaseBaseObject.GetValueFromDict<int>(characterDict, "movement", -1, false);
            int l_Armor = DatabaseBaseObject.GetValueFromDict<int>(characterDict, "armor", -1, false);
            
            
            // The indexer throws if a key is absent; a key that is present with a null value
            // passes here and reaches the check below.
            object l_SaveGame = characterDict["savegame"];
            object l_Appearance = characterDict["appearance"];
            object l_EquipmentSlots = characterDict["equipment_slots"];
            object l_PetEquipmentSlots = characterDict["pet_equipment_slots"];
            object l_EquippedSkills = characterDict["equipped_skills"];
            object l_UnlockedSkills = characterDict["unlocked_skills"];
            object l_Inventory = characterDict["inventory"];

            object l_UniqueEventData = characterDict["unique_event_data"];

            // Sanity check
            if(l_SaveGame == null || l_Appearance == null || l_EquipmentSlots == null || l_EquippedSkills == null || l_UnlockedSkills == null || l_Inventory == null)
            {
                Debug.LogError("********************************************************************************************\nSome character information is null! This must be an old test character, going to delete it!\n*********************************************************************************************");

                // Only a character that already has an id throws. One with the default id of -1
                // continues past the check with its null fields.
                if(l_CharacterId != -1) // It was saved before, so we should be able to derive the id from here
                {
                    throw new Exception("Invalid character data!");
                }
            }
            
            // Save last updated time
            string lastUpdatedTimestampString = DatabaseBaseObject.GetValueFromDict<string>(characterDict, "updated_at", "", false);
            // DateTime.Parse throws for an empty or malformed timestamp, which sends the migration
            // to the failure handler.
            DateTime lastUpdate = System.DateTime.Parse(lastUpdatedTimestampString);

            // Save World Region
            string l_WorldRegionName = DatabaseBaseObject.GetValueFromDict<string>(characterDict, "region_name", "", false);
            
            // Four names are matched ignoring case; anything else tries an exact Enum.Parse, then
            // a case-insensitive scan of enum values 0 to 32, and logs if none matches.
            EPetSpecies l_PetType = EPetSpecies.INVALID;
            if(l_PetTypeString.ToLower() == "penguin")
            {
                l_PetType = EPetSpecies.PENGUIN;
            }
            else if(l_PetTypeString.ToLower() == "tiger")
            {
                l_PetType = EPetSpecies.TIGER;
            }
            else if(l_PetTypeString.ToLower() == "fox")
            {
                l_PetType = EPetSpecies.FOX;
            }
            else if(l_PetTypeString.ToLower() == "komodo")
            {
                l_PetType = EPetSpecies.KOMODO;
            }
            else
            {
                try
                {
                    EPetSpecies STUPID_PARSE = (EPetSpecies) Enum.Parse(typeof(EPetSpecies), l_PetTypeString);
                    l_PetType = STUPID_PARSE;
                }
                catch
                {
                    //Check to see if the value matches any of the enum values IGNORING CASE, this solves the problem of the server sending different case values.
                    for(int i = 0; i < 33; i++)
                    {
                        // The scan covers the integers 0 to 32 cast to EPetSpecies and compares
                        // their names in lower case; for example "Wolf" would match a value named
                        // WOLF.
                        EPetSpecies currentPetType = (EPetSpecies) i;
                        if(l_PetTypeString.ToLower() == currentPetType.ToString().ToLower())
                        {
                            l_PetType = currentPetType;
                            break;
                        }
                    }
                    
                    if(l_PetType == EPetSpecies.INVALID)
                    {
                        Debug.LogError("[" + gameObject.name + "] CharacterSelection.WaitForServerTimeThenDisplay() : Unable to parse string [" + l_PetTypeString + "] to EPetSpecies value", gameObject);
                    }
                }
            }

            // Built only when unlocked skills exist; CreateCharacter is sent the raw JSON string
            // either way.
            PlayerBaseCombatData l_LockSkills = null;
            if(l_UnlockedSkills != null)
            {
                l_LockSkills = new PlayerBaseCombatData();
                l_LockSkills.ServerSetUnlockedSkillsFromJSON(l_UnlockedSkills.ToString());
            }

            // The guest override is turned off just before the request so it goes to the newly
            // registered account.
            CorePersistent.EnableGuestAccountOverride(false);
            // Each JSON field is cast with (string), so a value of another type throws here and is
            // caught below. The pet type is sent as the original string, and the primary flag is
            // always true.
            JALVIBEXServerManager.CreateCharacter(l_Name, true, l_PetName, l_PetTypeString, l_BondLevel, l_CharacterLevel, (string)l_SaveGame, (string)l_Appearance, (string)l_EquipmentSlots, (string)l_PetEquipmentSlots, (string)l_EquippedSkills, (string)l_UnlockedSkills, (string)l_Inventory, (string)l_UniqueEventData, Migration_OnCreateCharacterResponse);

        }
        catch(Exception excep)
        {
            Debug.LogError("Migration exception creating character [" + excep + "].");
            Migration_OnGuestAccountMigrationFailure();
        }
    }

    #region Server Responses

    /// <summary>
    /// Failure increments the counter and repeats the whole local read and request while the count
    /// is below 5. The count goes 1, 2, 3 and 4 with a retry each time and gives up at 5, so there
    /// are five attempts in total.
    /// </summary>
    private void Migration_OnCreateCharacterResponse(bool a_Success, ServerResponse a_Response)
    {
        if(a_Success)
        {
            Debug.Log("Migration Create Character Successful!");

            CurrentUser.instance.CreateCharacterSuccessHandler( a_Response.m_ResponseDict );

            Migration_OnCharacterCreated(a_Response.m_ResponseDict);
        }
        else
        {
            m_NumMigrationAttempts++;
            if(m_NumMigrationAttempts < 5) // Keep retrying until number of attempts is 5
            {
                Debug.LogError("Failed creating character on server for guest migration. Trying again... Error: " + a_Response.m_Error + "].");
                Migration_CreateCharacterOnServer();
            }
            else
            {
                Debug.LogError ( "Failed creating character on server for guest migration. Giving up. Error: " + a_Response.m_Error + "].");
                Migration_OnGuestAccountMigrationFailure();
            }
        }
    }

    #endregion
    
    /// <summary>
    /// Applies the new character to the in-memory player data, then toggles the guest override. It
    /// is on while reading each local image file and off while uploading it. Finally the account is
    /// marked non-guest and the currency is sent.
    /// </summary>
    private void Migration_OnCharacterCreated(Dictionary<string, object> a_CharacterData)
    {
        // The inventory comes from the server response, and the new server id becomes the
        // profile's character id, which both image uploads use.
        PersistentPlayerData.m_PlayerData.m_LoadedFromServer = true;

        PersistentPlayerData.m_PlayerData.ServerInventoryFromJSON(a_CharacterData["inventory"].ToString());
        
        int l_CharacterId = DatabaseBaseObject.GetValueFromDict<int>(a_CharacterData, "id", -1, true);
        PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId = l_CharacterId;
        
        // We created a character
        CurrentUser.instance.m_NumEmptyCharSlots --;
        
        // The image uploads are fire-and-forget: their callbacks only log, and the currency step
        // starts right away without waiting for them.
        byte[] l_AvatarTexBytes = null;
        CorePersistent.EnableGuestAccountOverride(true);
        bool loadedAvatar = JALVIBEXLocalSaveManager.LoadLocalAvatar(out l_AvatarTexBytes);
        
        if(loadedAvatar)
        {
            CorePersistent.EnableGuestAccountOverride(false);
            ServerRequest request = JALVIBEXServerManager.UploadAvatarImage(l_AvatarTexBytes, PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId, Migration_UploadAvatarImageResponse);
            request.RetryCount = 3;
        }
        
        byte[] l_LairTexBytes = null;
        CorePersistent.EnableGuestAccountOverride(true);
        bool loadedLair = JALVIBEXLocalSaveManager.LoadLocalLairImage(out l_LairTexBytes);
        
        if(loadedLair)
        {
            CorePersistent.EnableGuestAccountOverride(false);
            ServerRequest request = JALVIBEXServerManager.UploadLairImage(l_LairTexBytes, PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId, Migration_UploadLairImageResponse);
            request.RetryCount = 3;
        }
        
        // After both reads, the override is turned off and the account is flagged non-guest,
        // whether or not any image was found.
        CorePersistent.DisableGuestAccountOverride();
        CorePersistent.Instance.SetGuestAccountStatus(false);
        
        // Gold and tokens from the local player data are added to the new account. Character
        // selection loads after this succeeds or its attempts run out.
        m_NumMigrationAttempts = 0;
        // The attempt counter is reset to zero just above, so the currency phase gets its own five
        // attempts.
        JALVIBEXServerManager.AddCurrency( PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold(), PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens(), Migration_OnCurrencyUpdated );
    }

    #region Server Responses

    /// <summary>
    /// Character selection loads on success and also after the last failed attempt, so a currency
    /// failure does not stop the player from continuing.
    /// </summary>
    private void Migration_OnCurrencyUpdated(bool a_Success, ServerResponse a_Response) 
    {
        if(a_Success)
        {
            JALVIBEXApplication.LoadLevelThroughBlank("scCharacterSelection");
        }
        else
        {
            // Retries with the same amounts on failure, up to five attempts in total.
            m_NumMigrationAttempts++;
            if(m_NumMigrationAttempts < 5)
            {
                JALVIBEXServerManager.AddCurrency( PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold(), PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens(), Migration_OnCurrencyUpdated );
            }
            else
            {
                Debug.LogError ( "Failed adding currency for guest migration. Giving up. Error: " + a_Response.m_Error + "].");
                Migration_OnGuestAccountMigrationFailure();
                // Loads the scene after the failure handler, which only logs.
                JALVIBEXApplication.LoadLevelThroughBlank("scCharacterSelection");
            }
        }
    }
    
    /// <summary>
    /// Only logs; nothing in the migration waits on this result or retries beyond the request's own
    /// RetryCount.
    /// </summary>
    private void Migration_UploadAvatarImageResponse(bool a_Success, ServerResponse a_Response)
    {
        if(a_Success)
        {
            Debug.Log("Migration Avatar Image upload succeeded!");
        }
        else
        {
            Debug.LogError("Migration Avatar Image upload failed. Error: " + a_Response.m_Error);
        }
    }
    
    private void Migration_UploadLairImageResponse(bool a_Success, ServerResponse a_Response)
    {
        if(a_Success)
        {
            Debug.Log("Migration Lair Image upload succeeded!");
        }
        else
        {
            Debug.LogError("Migration Lair Image upload failed. Error: " + a_Response.m_Error);
        }
    }

    #endregion

    /// <summary>
    /// The migration's failure paths all end here, and it only logs; the calling paths decide what
    /// to load next.
    /// </summary>
    private void Migration_OnGuestAccountMigrationFailure() {
        Debug.LogError("Guest account migration failed! Oh noes!");
    }
    #endregion

#region Username generator
    
    /// <summary>
    /// Opens the scroller for the first word. It spins to a random category only when no first word
    /// has been accepted yet, so reopening keeps the earlier pick.
    /// </summary>
    public void ChooseFirstWordPressed()
    {
        m_NextSelectionIsFirstWord = true;
        InitialiseScrollerSelection();
        
        if(!m_Word1Selected)
        {
            RandomCategorySelection();
        }
    }
    
    public void ChooseSecondWordPressed()
    {
        m_NextSelectionIsFirstWord = false;
        InitialiseScrollerSelection();
        
        if(!m_Word2Selected)
        {
            RandomCategorySelection();
        }
    }
    
    /// <summary>
    /// Every open rebuilds the category wheel from m_Categories and hooks
    /// OnCategoriesSettingFinished. That handler restores the saved category position, then hooks
    /// the word handler, which restores the word position once the word wheel finishes centring.
    /// </summary>
    private void InitialiseScrollerSelection() {

        if( m_NextSelectionIsFirstWord ){
            m_ScrollerTitle.text = "CHOOSE FIRST WORD";
        }
        else {
            m_ScrollerTitle.text = "CHOOSE SECOND WORD";
        }
        
        // Both centring components get a strength of 999 each time the scroller opens.
        m_CategoryCentre.m_CentreStrength = 999.0f;
        m_WordCentre.m_CentreStrength 	= 999.0f;
        
        // The handler removes itself when it runs, so each opening triggers it once.
        m_CategoryCentre.onFinished 	+= OnCategoriesSettingFinished;
        
        m_NewScollerParent.SetActive( true );
        FillDraggableList( m_CategoryDraggable, m_CategoryGrid, m_Categories.ToArray() );          
    }
    
    private void OnCategoriesSettingFinished()
    {
        m_CategoryCentre.onFinished -= OnCategoriesSettingFinished;
        // The saved values start at 0 for a slot that has never been accepted.
        m_CategoryScrollBar.scrollValue = (m_NextSelectionIsFirstWord)?	m_Cat1Value:	m_Cat2Value;
        m_WordCentre.onFinished 	+= OnWordsSettingFinished;
    }
    
    /// <summary>
    /// The last link of the chain: it unhooks itself after restoring the word wheel, so later
    /// centring does not overwrite the player's scrolling.
    /// </summary>
    private void OnWordsSettingFinished()
    {
        m_WordCentre.onFinished -= OnWordsSettingFinished;
        m_WordScrollBar.scrollValue = (m_NextSelectionIsFirstWord)?		m_Word1Value:	m_Word2Value;
    }

    /// <summary>
    /// Rebuilds a wheel: clears the grid's children, drops nulls and duplicates, sorts the rest
    /// with String.Compare, and adds one label per word. For example, ["b", null, "a", "b"] becomes
    /// the two labels "a" and "b".
    /// </summary>
    public void FillDraggableList(UIDraggablePanel a_Drag, UIGrid a_Grid, string[] a_Words) {
        
        int l_ChildCount = a_Grid.transform.childCount;
        for(int i = 0; i < l_ChildCount; ++i)
        {
            // The index is always 0 because DestroyImmediate detaches the child at once, moving
            // the next child to index 0; the loop runs once for each child counted before it
            // starts.
            GameObject.DestroyImmediate(a_Grid.transform.GetChild(0).gameObject);
        }
        
        HashSet<string> l_Added = new HashSet<string>();
        for(int i = 0; i < a_Words.Length; ++i)
        {
            if(a_Words[i] != null)
            {
                l_Added.Add(a_Words[i]);
            }
        }
        
        // HashSet enumeration order is not defined, which is why the pair-swapping sort below puts
        // the words into ascending order.
        a_Words = new String[l_Added.Count];
        l_Added.CopyTo(a_Words);
        
        for(int i = 0; i < a_Words.Length - 1; ++i)
        {
            for(int k = i+1; k < a_Words.Length; ++k)
            {
                if(String.Compare(a_Words[i], a_Words[k]) > 0)
                {
                    string l_Temp = a_Words[i];
                    a_Words[i] = a_Words[k];
                    a_Words[k] = l_Temp;
                }
            }
        }
        
        foreach(string l_Word in a_Words) 
        {
            // Each label is reset to the grid's origin, scaled by 35 and named after its word;
            // Reposition then lays them out and ResetPosition scrolls the panel back.
            UILabel l_Label = GameObject.Instantiate(m_WordPrefab) as UILabel;
            l_Label.transform.parent = a_Grid.transform;
            l_Label.transform.localPosition = Vector3.zero;
            l_Label.transform.localScale = Vector3.one * 35;
            l_Label.text = l_Word;
            l_Label.name = l_Label.text;
        }
        
        a_Grid.Reposition();
        a_Drag.ResetPosition();  
    }
    
    private void RandomWordSelection()
    {
        StartCoroutine(RandomWordSelectionCoRoutine());
    }
    
    /// <summary>
    /// Waits one frame, then moves the word wheel a random number of cells. Random.Range with ints
    /// excludes the maximum, so the offset is from -3 up to one less than the panel's widget count.
    /// </summary>
    private IEnumerator RandomWordSelectionCoRoutine()
    {
        yield return null;
        
        int r_word = UnityEngine.Random.Range( -3, m_WordDraggable.gameObject.GetComponent<UIPanel>().widgets.size);
        MoveNameByDistance(m_WordCentre, m_WordDraggable, r_word);
    }
    
    private void RandomCategorySelection()
    {
        StartCoroutine(RandomCategorySelectionCoRoutine());
    }
    
    private IEnumerator RandomCategorySelectionCoRoutine()
    {
        yield return null;
        
        int r_categoy = UnityEngine.Random.Range( -3, m_CategoryDraggable.gameObject.GetComponent<UIPanel>().widgets.size );
        MoveNameByDistance(m_CategoryCentre, m_CategoryDraggable, r_categoy);
    }
    
    /// <summary>
    /// Moves the panel by f_move grid cells and re-centres. For example, a cellHeight of 40.4
    /// rounds to 40, so f_move = 5 moves the panel up by 200 units and f_move = -3 moves it down by
    /// 120.
    /// </summary>
    private void MoveNameByDistance(UICenterOnChild a_CenteredName, UIDraggablePanel a_NamePanel, int f_move)
    {
        // The cell height is read from a UIGrid on the centring component's own object.
        int l_NameStep = Mathf.RoundToInt(a_CenteredName.gameObject.GetComponent<UIGrid>().cellHeight);
        int l_Moves = (f_move)*(l_NameStep);
        a_NamePanel.MoveRelative(new Vector3(0, l_Moves, 0));	
        a_CenteredName.Recenter();
    }
    
    /// <summary>
    /// One-cell step: moving up is a -1 offset. With a 40-unit cell, up moves the panel by -40 and
    /// down by 40 before re-centring.
    /// </summary>
    private void MoveName(UICenterOnChild a_CenteredName, UIDraggablePanel a_NamePanel, bool a_MoveUp)
    {
        int l_NameStep = Mathf.RoundToInt(a_CenteredName.gameObject.GetComponent<UIGrid>().cellHeight);
        int l_Moves = ((a_MoveUp)?(-1):(1))*(l_NameStep);
        a_NamePanel.MoveRelative(new Vector3(0, l_Moves, 0));	
        a_CenteredName.Recenter();
    }
    
    void CategoryUp()
    {
        MoveName(m_CategoryCentre, m_CategoryDraggable, true);
    }
    
    void CategoryDown()
    {
        MoveName(m_CategoryCentre, m_CategoryDraggable, false);
    }
    
    void WordUp()
    {
        MoveName(m_WordCentre, m_WordDraggable, true);
    }
    
    void WordDown()
    {
        MoveName(m_WordCentre, m_WordDraggable, false);
    }
    
    /// <summary>
    /// While the scroller is open, each frame keeps the word wheel matched to the centred category
    /// and plays the wheel sound when the label either wheel would centre on changes position.
    /// </summary>
    private void Update() {
        
        if(m_NewScollerParent.activeInHierarchy)
        {
            CheckWords();
            
            float l_CatVal = 0.0f;
            float l_WordVal = 0.0f;
            
            // IfIWereToCenter gives the label the wheel would settle on now; a null result counts
            // as position 0.
            Transform l_Trans = m_CategoryCentre.IfIWereToCenter();
            if(l_Trans != null)
            {
                l_CatVal = l_Trans.localPosition.y;
            }
            
            l_Trans = m_WordCentre.IfIWereToCenter();
            if(l_Trans != null)
            {
                l_WordVal =  l_Trans.localPosition.y;
            }
            
            // The else means at most one sound plays per frame, even when both wheels moved.
            if(m_LastCategoryValue != l_CatVal)
            {
                NGUITools.PlaySound(m_NameWheelAudio);
            }
            else if(m_LastWordValue != l_WordVal)
            {
                NGUITools.PlaySound(m_NameWheelAudio);
            }
            
            // Both positions are stored every frame, so the sound plays once per change, not every
            // frame.
            m_LastCategoryValue = l_CatVal;
            m_LastWordValue = l_WordVal;
        }
    }
    
    /// <summary>
    /// Runs every frame from Update, but only rebuilds the word list when the centred category
    /// changes, and only spins randomly for a word slot that has not been accepted yet.
    /// </summary>
    private void CheckWords()
    {   
        if( m_CategoryCentre.centeredObject != null ) {
            string l_Cat = m_CategoryCentre.centeredObject.GetComponent<UILabel>().text;
            
            if( l_Cat != m_LastCategorySelected ) {
                // Indexes the dictionary by label text, so a category label without a matching key
                // throws here.
                FillDraggableList( m_WordDraggable, m_WordGrid, m_CategoriesAndWords[l_Cat]);
                m_WordCentre.Recenter();              
                m_LastCategorySelected = l_Cat;
                
                if(m_NextSelectionIsFirstWord)
                {
                    if(!m_Word1Selected)
                    {
                        RandomWordSelection();
                    }
                }
                else if( (m_NextSelectionIsFirstWord == false) && (!m_Word2Selected) )
                {
                    RandomWordSelection();
                }
            }
        }
    }
    
    /// <summary>
    /// Reads the centred word, closes the scroller and stores the word and both wheel positions for
    /// the active slot. Once both slots are filled, it asks the server for the username number.
    /// Re-accepting either word later sends the request again.
    /// </summary>
    public void AcceptSelectionPressed() {
        
        // Assumes the word wheel has a centred label; the scroller has to be open long enough for
        // centring to pick one.
        string l_Word = m_WordCentre.centeredObject.GetComponent<UILabel>().text;
    
        m_NewScollerParent.SetActive(false);
        
        if(m_NextSelectionIsFirstWord)
        {
            m_Cat1Value = m_CategoryScrollBar.scrollValue;
            m_Word1Value = m_WordScrollBar.scrollValue;
            
            m_SelectedWord1 = l_Word;      
            m_Word1SelectedLabel.text = m_SelectedWord1;
            m_Word1Selected = true;

            // The number request is only sent once the other word is also chosen, whichever order
            // the two are picked in.
            if(m_Word2Selected) {
                MainMenuManager.Instance.m_LoadingPopup.Initialise("Checking", "Checking availability of user name");
                JALVIBEXServerManager.GetUsernameNumber( m_SelectedWord1, m_SelectedWord2, OnGetUsernameNumberResponse );
            }
        }
        else
        {
            m_Cat2Value = m_CategoryScrollBar.scrollValue;
            m_Word2Value = m_WordScrollBar.scrollValue;

            m_SelectedWord2 = l_Word;
            m_Word2SelectedLabel.text = m_SelectedWord2;
            m_Word2Selected = true;

            if(m_Word1Selected) {
                MainMenuManager.Instance.m_LoadingPopup.Initialise("Checking", "Checking availability of user name");
                JALVIBEXServerManager.GetUsernameNumber( m_SelectedWord1, m_SelectedWord2, OnGetUsernameNumberResponse );
            }
        }
    }

#endregion
}
