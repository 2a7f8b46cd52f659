/*
 * Collects analytics values into one shared static dictionary and sends them through the ADBMobile
 * API as either a tracked state (a page view) or a tracked action. Each reporting method first
 * calls Initialise, which clears m_DataDict and writes the context keys every hit carries. It then
 * adds its own event, eVar, prop, hierarchy or list values through the private setters and ends
 * with TrackState or TrackAction, which passes the dictionary to ADBMobile. Because all reports
 * share one dictionary, the order Initialise, setters, track call must hold inside a method, and a
 * method that sends two hits must call Initialise again between them. The larger game reports
 * flatten statistics into pipe-separated "CODE:value" strings stored under list1, and those
 * reports return early while m_Disabled is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Static, so the dictionary and both flags are process-wide. Callers invoke the reporting methods
/// directly and never hold an instance.
/// </summary>
public static class AppMeasurementBinding
{
    /// <summary>
    /// Passes the identifier straight to ADBMobile.SetUserIdentifier and never touches m_DataDict,
    /// so it can be called at any time relative to the reporting methods.
    /// </summary>
    public static void SetVisitorID(string visitorID)
    {
        com.adobe.mobile.ADBMobile.SetUserIdentifier(visitorID);
    }

    /// <summary>
    /// The event setters are public, but every reporting method begins with Initialise, which
    /// clears the dictionary. A value set from outside before a reporting method runs is therefore
    /// discarded and never reaches that method's hit.
    /// </summary>
    public static void SetEvent1(string evt)
    {
        // Each setter writes one fixed "cx."-prefixed key. Calling the same setter twice inside
        // one report hits the duplicate-key branch in AddValueToDict, and the second value wins.
        AddValueToDict("cx.event1", evt);
    }

    /// <summary>
    /// event2 is written only by the first hit of the registration-complete report.
    /// </summary>
    public static void SetEvent2(string evt)
    {
        AddValueToDict("cx.event2", evt);
    }

    public static void SetEvent16(string evt)
    {
        AddValueToDict("cx.event16", evt);
    }

    /// <summary>
    /// event93 is written only by the popup impression report; the popup click report uses event16
    /// instead.
    /// </summary>
    public static void SetEvent93(string evt)
    {
        AddValueToDict("cx.event93", evt);
    }

    /// <summary>
    /// The eVar, prop, hier and list setters are private, so only the report methods of this class
    /// can fill those keys. Every one of them goes through AddValueToDict and shares its duplicate
    /// handling.
    /// </summary>
    private static void SetEVar16(string eVar16)
    {
        AddValueToDict("cx.eVar16", eVar16);
    }

    /// <summary>
    /// eVar17 has no caller in the shown code, so no hit built here carries it.
    /// </summary>
    private static void SetEVar17(string eVar17)
    {
        AddValueToDict("cx.eVar17", eVar17);
    }

    private static void SetEVar40(string eVar40)
    {
        AddValueToDict("cx.eVar40", eVar40);
    }

    private static void SetEVar41(string eVar41)
    {
        AddValueToDict("cx.eVar41", eVar41);
    }

    private static void SetEVar42(string eVar42)
    {
        AddValueToDict("cx.eVar42", eVar42);
    }

    /// <summary>
    /// In the state reports, prop3 holds a page path that either equals the TrackState name or is
    /// its prefix. For example, prop3 "SpiritAnimals:Registration" goes with the state
    /// "SpiritAnimals:Registration:Step 2".
    /// </summary>
    private static void SetProp3(string prop3)
    {
        AddValueToDict("cx.prop3", prop3);
    }

    /// <summary>
    /// prop13 and prop14 are written only by SetSharedLoggedInStatus, so they appear only on hits
    /// built after a default Initialise() or after an explicit call to that method.
    /// </summary>
    private static void SetProp13(string prop13)
    {
        AddValueToDict("cx.prop13", prop13);
    }

    private static void SetProp14(string prop14)
    {
        AddValueToDict("cx.prop14", prop14);
    }

    private static void SetProp17(string prop17)
    {
        AddValueToDict("cx.prop17", prop17);
    }

    private static void SetProp27(string prop27)
    {
        AddValueToDict("cx.prop27", prop27);
    }

    private static void SetProp29(string prop29)
    {
        AddValueToDict("cx.prop29", prop29);
    }

    private static void SetProp42(string prop42)
    {
        AddValueToDict("cx.prop42", prop42);
    }

    /// <summary>
    /// Initialise writes a default hierarchy here. The versus match reports call this setter again
    /// with a deeper path, which replaces that default for their hit.
    /// </summary>
    private static void SetHier1(string hier1)
    {
        AddValueToDict("cx.hier1", hier1);
    }

    private static void SetHier3(string hier3)
    {
        AddValueToDict("cx.hier3", hier3);
    }

    /// <summary>
    /// list1 carries the long pipe-delimited segment strings built by the quest, treasure,
    /// obstacle, multiplayer and versus reports.
    /// </summary>
    private static void SetList1(string list1)
    {
        AddValueToDict("cx.list1", list1);
    }

    /// <summary>
    /// Writes through the dictionary indexer rather than Dictionary.Add, so a repeated key logs an
    /// error but never throws, and the later value replaces the earlier one. For example,
    /// SetEVar40("A") followed by SetEVar40("B") in the same report logs once and sends "B".
    /// </summary>
    private static void AddValueToDict(string key, string value)
    {
        // A key already present within one report means something was set twice since the last
        // Initialise. The message names the key so the offending setter can be found.
        if (m_DataDict.ContainsKey(key))
        {
            Debug.LogError("Analytics dictionary already contains an entry for " + key + "! Make sure you call Clear() on the dictionary before each new analytics call.");
        }

        m_DataDict[key] = value;
    }

    /// <summary>
    /// Sends whatever m_DataDict currently holds under the given state name. The dictionary is not
    /// cleared here, so its entries stay until the next Initialise.
    /// </summary>
    private static void TrackState(string state)
    {
        com.adobe.mobile.ADBMobile.TrackState(state, m_DataDict);
    }

    /// <summary>
    /// Same as TrackState but reports an action. In every shown report, a TrackAction is preceded
    /// by Initialise(false), so action hits carry no prop13 or prop14.
    /// </summary>
    private static void TrackAction(string action)
    {
        com.adobe.mobile.ADBMobile.TrackAction(action, m_DataDict);
    }

    /// <summary>
    /// Must run at the start of every report, before any setter. With the default true, the
    /// logged-in props are also added; the state reports use that form, while the action reports
    /// pass false.
    /// </summary>
    public static void Initialise(bool a_InitialiseLoggedInStatus = true)
    {
        // The static flag makes lifecycle collection and ADBMobile debug logging start once per
        // process. Every later call skips straight to clearing the dictionary.
        if (!m_HasDoneFirstTimeInit)
        {
            com.adobe.mobile.ADBMobile.CollectLifecycleData();
            com.adobe.mobile.ADBMobile.SetDebugLogging(true);
            m_HasDoneFirstTimeInit = true;
        }

        // Clearing first drops every key from the previous hit, including any entries outside code
        // added directly to the public m_DataDict. Without it, each setter below would take the
        // duplicate-key path on every report after the first, and earlier report values would leak
        // into later hits.
        m_DataDict.Clear();

        // These five context values are identical on every hit. Because they are written right
        // after the clear, they are already present when a report's own setters run.
        SetEVar16("SpiritAnimals_Android");
        SetHier1("Main|Kids|Trade|SpiritAnimals");
        SetProp17("1.6.6");
        SetProp27("Kids");
        SetProp42("Kids:Trade:SpiritAnimals");

        // Action reports pass false, so their hits omit the login props.
        if (a_InitialiseLoggedInStatus)
        {
            SetSharedLoggedInStatus();
        }
    }

    /// <summary>
    /// Only adds to the dictionary of the current report. A second call without an Initialise in
    /// between takes the duplicate-key path for both prop13 and prop14.
    /// </summary>
    public static void SetSharedLoggedInStatus()
    {
        // A missing CorePersistent instance is treated as logged out. So prop13 here is always one
        // of two fixed labels, and prop14 is either the stored web user id or an empty string.
        if ((CorePersistent.Instance != null) && CorePersistent.Instance.m_iOSLoggedIn)
        {
            SetProp13("Logged In");
            SetProp14(CorePersistent.Instance.m_WebUserID);
        }
        else
        {
            SetProp13("Not Logged In");
            SetProp14(string.Empty);
        }
    }

    /// <summary>
    /// The plain state-report pattern: full Initialise including login status, the page path in
    /// prop3, then TrackState under the same name.
    /// </summary>
    public static void SpiritAnimals_Mobile_MainMenu()
    {
        Initialise();
        SetProp3("SpiritAnimals:Main Menu");
        TrackState("SpiritAnimals:Main Menu");
    }

    /// <summary>
    /// The action-report pattern most methods below repeat: Initialise(false), event16 set to "1",
    /// eVar40 naming the source screen, eVar41 extending it with the control used, then
    /// TrackAction. The literal prefixes mix "Spirit Animals" and "SpiritAnimals" and are sent
    /// exactly as written.
    /// </summary>
    public static void SpiritAnimals_Mobile_PlayTheGame()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("Spirit Animals:Main Menu");
        SetEVar41("Spirit Animals:Main Menu Mobile:Play the Game");
        TrackAction("Play The Game");
    }

    /// <summary>
    /// Sends two hits in sequence: a state hit for the books page, then a "Read the Books" action.
    /// </summary>
    public static void SpiritAnimals_Mobile_AboutTheBooks()
    {
        Initialise();
        SetProp3("SpiritAnimals:About The Books");
        TrackState("SpiritAnimals:About The Books");

        // Resets the dictionary before the second hit. Without this, the state hit's prop3, prop13
        // and prop14 would still be in the dictionary and would go out with the action.
        Initialise(false);
        SetEvent16("1");
        SetEVar40("Spirit Animals:Main Menu");
        SetEVar41("Spirit Animals:Main Menu Mobile:Read the Books");
        TrackAction("Read the Books");
    }

    /// <summary>
    /// Same action layout as PlayTheGame; only the last eVar41 segment and the action name differ.
    /// The same holds for the books, settings and add-book reports that follow.
    /// </summary>
    public static void SpiritAnimals_Mobile_PrivacyPolicy()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("Spirit Animals:Main Menu");
        SetEVar41("Spirit Animals:Main Menu Mobile:Privacy Policy");
        TrackAction("Privacy Policy");
    }

    public static void SpiritAnimals_Mobile_BooksAndApps()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("Spirit Animals:Main Menu");
        SetEVar41("Spirit Animals:Main Menu Mobile:Books & Apps");
        TrackAction("Books & Apps");
    }

    public static void SpiritAnimals_Mobile_Settings()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("Spirit Animals:Main Menu");
        SetEVar41("Spirit Animals:Main Menu Mobile:Settings");
        TrackAction("Settings");
    }

    /// <summary>
    /// Unlike the main-menu actions above, eVar40 here names the About The Books page as the
    /// source.
    /// </summary>
    public static void SpiritAnimals_Mobile_AddBook()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("Spirit Animals:About The Books");
        SetEVar41("Spirit Animals:About The Books:Add Book");
        TrackAction("Add Book");
    }

    /// <summary>
    /// The code the player typed is appended unchanged to eVar42 after a colon. An empty or null
    /// code concatenates as nothing, leaving the value ending in "Submit Book Code:".
    /// </summary>
    public static void SpiritAnimals_Mobile_BookCodeEntered(string a_CodeEntered)
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Site Navigation:Enter Book Code");
        SetEVar41("SpiritAnimals:Site Navigation:Enter Book Code:Submit Book Code");
        SetEVar42("SpiritAnimals:Site Navigation:Enter Book Code:Submit Book Code:" + a_CodeEntered);
        TrackAction("Book Code Entered");
    }

    /// <summary>
    /// The book number goes into both eVar41 and eVar42. For book 3 and code "ABC", eVar41 becomes
    /// "SpiritAnimals:Site Navigation:Enter Book Code:Book 3:Complete" and eVar42 is that string
    /// followed by ":ABC".
    /// </summary>
    public static void SpiritAnimals_Mobile_BookCodeSuccess(int a_BookNumber, string a_CodeEntered)
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Site Navigation:Enter Book Code");
        SetEVar41("SpiritAnimals:Site Navigation:Enter Book Code:Book " + a_BookNumber + ":Complete");
        SetEVar42("SpiritAnimals:Site Navigation:Enter Book Code:Book " + a_BookNumber + ":Complete:" + a_CodeEntered);
        TrackAction("Book Code Successfully Submitted");
    }

    /// <summary>
    /// Same layout as the book-code success, with the fixed segment "Marketing Code" where the book
    /// number would be.
    /// </summary>
    public static void SpiritAnimals_Mobile_MarketingCodeSuccess(string a_CodeEntered)
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Site Navigation:Enter Book Code");
        SetEVar41("SpiritAnimals:Site Navigation:Enter Book Code:Marketing Code:Complete");
        SetEVar42("SpiritAnimals:Site Navigation:Enter Book Code:Marketing Code:Complete:" + a_CodeEntered);
        TrackAction("Marketing Code Successfully Submitted");
    }

    /// <summary>
    /// The book number is the last eVar41 segment: book 2 gives "Spirit Animals:About The
    /// Books:Book Link:Book 2".
    /// </summary>
    public static void SpiritAnimals_Mobile_BookLinkToiBooks(int a_BookNumber)
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("Spirit Animals:About The Books");
        SetEVar41("Spirit Animals:About The Books:Book Link:Book " + a_BookNumber);
        TrackAction("Book Links to iBooks");
    }

    public static void SpiritAnimals_Mobile_DownloadOnIBooks()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("Spirit Animals:About The Books");
        SetEVar41("Spirit Animals:About The Books:Download on iBooks");
        TrackAction("Download on iBook");
    }

    /// <summary>
    /// Two hits like the books report: a Sign In state, then a Log In action. The action carries
    /// event1 instead of the event16 most actions use.
    /// </summary>
    public static void SpiritAnimals_Mobile_SignInPage()
    {
        Initialise();
        SetProp3("SpiritAnimals:Sign In");
        TrackState("SpiritAnimals:Sign In");

        // Clears the state hit's keys so the Log In action starts from the bare context values.
        Initialise(false);
        SetEvent1("1");
        SetEVar40("SpiritAnimals:Mobile");
        SetEVar41("SpiritAnimals:Mobile:Login");
        TrackAction("Log In");
    }

    /// <summary>
    /// Both registration screens share prop3 "SpiritAnimals:Registration"; only the TrackState name
    /// tells Start from Step 2.
    /// </summary>
    public static void SpiritAnimals_Mobile_RegistrationStart()
    {
        Initialise();
        SetProp3("SpiritAnimals:Registration");
        TrackState("SpiritAnimals:Registration:Start");
    }

    public static void SpiritAnimals_Mobile_RegistrationStep2()
    {
        Initialise();
        SetProp3("SpiritAnimals:Registration");
        TrackState("SpiritAnimals:Registration:Step 2");
    }

    /// <summary>
    /// Sends two actions under the same name "Registration Completed". Only the first carries
    /// event2. Each hit has its own Initialise(false), so event16, eVar40 and eVar41 are written
    /// fresh for the second hit instead of taking the duplicate-key path.
    /// </summary>
    public static void SpiritAnimals_Mobile_RegistrationComplete()
    {
        Initialise(false);
        SetEvent2("1");
        SetEvent16("1");
        SetEVar40("Kids Registration");
        SetEVar41("SpiritAnimals:Registration:Complete");
        TrackAction("Registration Completed");

        // The second hit replaces the first hit's eVars with the new-user path.
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Registration:LoggedIn New User");
        SetEVar41("SpiritAnimals:Registration:LoggedIn New User:Plus");
        TrackAction("Registration Completed");
    }

    /// <summary>
    /// The popup's alt text becomes the last eVar41 segment. For alt text "Offer", eVar41 is
    /// "SpiritAnimals:Global Pop Up:Offer". Impressions use event93, while the click report below
    /// uses event16 with the same eVar layout.
    /// </summary>
    public static void SpiritAnimals_Mobile_GlobalPopup_Impression(string a_PopupAltText)
    {
        Initialise(false);
        SetEvent93("1");
        SetEVar40("SpiritAnimals:Global Pop Up");
        SetEVar41("SpiritAnimals:Global Pop Up:" + a_PopupAltText);
        TrackAction("Global Popup Impression");
    }

    public static void SpiritAnimals_Mobile_GlobalPopup_Click(string a_PopupAltText)
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Global Pop Up");
        SetEVar41("SpiritAnimals:Global Pop Up:" + a_PopupAltText);
        TrackAction("Global Popup Click");
    }

    /// <summary>
    /// The three council reports share eVar40 and differ only in the last eVar41 segment and the
    /// action name.
    /// </summary>
    public static void SpiritAnimals_Council_Joined()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Council Selection");
        SetEVar41("SpiritAnimals:Game:Council Selection:Council Joined");
        TrackAction("Pre-existing Council Joined");
    }

    public static void SpiritAnimals_Council_PublicCreated()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Council Selection");
        SetEVar41("SpiritAnimals:Game:Council Selection:Public Council Created");
        TrackAction("Public Council Created");
    }

    public static void SpiritAnimals_Council_PrivateCreated()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Council Selection");
        SetEVar41("SpiritAnimals:Game:Council Selection:Private Council Created");
        TrackAction("Private Council Created");
    }

    /// <summary>
    /// The checkbox state is encoded in the last eVar41 segment, "Checked" here and "Unchecked" in
    /// the report below.
    /// </summary>
    public static void SpiritAnimals_ChatSettings_EnabledChat()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Settings:Chat Checkbox");
        SetEVar41("SpiritAnimals:Game:Settings:Chat Checkbox:Checked");
        TrackAction("Player has checked chat box");
    }

    public static void SpiritAnimals_ChatSettings_DisabledChat()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Settings:Chat Checkbox");
        SetEVar41("SpiritAnimals:Game:Settings:Chat Checkbox:Unchecked");
        TrackAction("Player has unchecked chat box");
    }

    /// <summary>
    /// The six friend reports share eVar40 "SpiritAnimals:Game:Friends". Each appends its own verb
    /// to eVar41 and uses a descriptive sentence as the action name.
    /// </summary>
    public static void SpiritAnimals_Friends_Add()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Friends");
        SetEVar41("SpiritAnimals:Game:Friends:Add");
        TrackAction("Player has added friend");
    }

    public static void SpiritAnimals_Friends_Report()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Friends");
        SetEVar41("SpiritAnimals:Game:Friends:Report");
        TrackAction("Player has reported another player");
    }

    public static void SpiritAnimals_Friends_Block()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Friends");
        SetEVar41("SpiritAnimals:Game:Friends:Block");
        TrackAction("Player has blocked another player");
    }

    public static void SpiritAnimals_Friends_Unblock()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Friends");
        SetEVar41("SpiritAnimals:Game:Friends:Unblock");
        TrackAction("Player has unblocked another player");
    }

    public static void SpiritAnimals_Friends_Accept()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Friends");
        SetEVar41("SpiritAnimals:Game:Friends:Accept");
        TrackAction("Player has accepted a friend request");
    }

    public static void SpiritAnimals_Friends_Remove()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Friends");
        SetEVar41("SpiritAnimals:Game:Friends:Remove");
        TrackAction("Player has removed a friend request from requests list");
    }

    /// <summary>
    /// The chat reports follow the same scheme under "SpiritAnimals:Game:Chat".
    /// </summary>
    public static void SpiritAnimals_Chat_First()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Chat");
        SetEVar41("SpiritAnimals:Game:Chat:First");
        TrackAction("Player has chatted for first time in courtyard page view");
    }

    public static void SpiritAnimals_Chat_Report()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Chat");
        SetEVar41("SpiritAnimals:Game:Chat:Report");
        TrackAction("Player has reported person in chat log action menu");
    }

    public static void SpiritAnimals_Chat_Block()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Chat");
        SetEVar41("SpiritAnimals:Game:Chat:Block");
        TrackAction("Player has blocked person in chat log action menu");
    }

    /// <summary>
    /// The in-game screen reports are plain state hits: default Initialise with login status, the
    /// page path in prop3, and TrackState under the same path.
    /// </summary>
    public static void SpiritAnimals_Game_SelectCouncil()
    {
        Initialise();
        SetProp3("SpiritAnimals:Game:Select Council");
        TrackState("SpiritAnimals:Game:Select Council");
    }

    public static void SpiritAnimals_Game_Courtyard()
    {
        Initialise();
        SetProp3("SpiritAnimals:Game:Courtyard");
        TrackState("SpiritAnimals:Game:Courtyard");
    }

    public static void SpiritAnimals_Game_YourRoom()
    {
        Initialise();
        SetProp3("SpiritAnimals:Game:Your Room");
        TrackState("SpiritAnimals:Game:Your Room");
    }

    public static void SpiritAnimals_Game_Merchant()
    {
        Initialise();
        SetProp3("SpiritAnimals:Game:Merchant");
        TrackState("SpiritAnimals:Game:Merchant");
    }

    public static void SpiritAnimals_Game_Armory()
    {
        Initialise();
        SetProp3("SpiritAnimals:Game:Armory");
        TrackState("SpiritAnimals:Game:Armory");
    }

    public static void SpiritAnimals_Game_Skills()
    {
        Initialise();
        SetProp3("SpiritAnimals:Game:Skills");
        TrackState("SpiritAnimals:Game:Skills");
    }

    public static void SpiritAnimals_Game_Quest()
    {
        Initialise();
        SetProp3("SpiritAnimals:Game:Quest Board");
        TrackState("SpiritAnimals:Game:Quest Board");
    }

    /// <summary>
    /// The four friends tabs share prop3 "SpiritAnimals:Game:Friends"; the tab name appears only in
    /// the TrackState name.
    /// </summary>
    public static void SpiritAnimals_Game_Friends_Online()
    {
        Initialise();
        SetProp3("SpiritAnimals:Game:Friends");
        TrackState("SpiritAnimals:Game:Friends:Your Friends Online");
    }

    public static void SpiritAnimals_Game_Friends_CouncilMembers()
    {
        Initialise();
        SetProp3("SpiritAnimals:Game:Friends");
        TrackState("SpiritAnimals:Game:Friends:Council Members");
    }

    public static void SpiritAnimals_Game_Friends_AddFriend()
    {
        Initialise();
        SetProp3("SpiritAnimals:Game:Friends");
        TrackState("SpiritAnimals:Game:Friends:Add Friend");
    }

    public static void SpiritAnimals_Game_Friends_Requests()
    {
        Initialise();
        SetProp3("SpiritAnimals:Game:Friends");
        TrackState("SpiritAnimals:Game:Friends:Requests");
    }

    public static void SpiritAnimals_QuestBoard_SoloQuest()
    {
    }

    public static void SpiritAnimals_QuestBoard_QuickPlay()
    {
    }

    public static void SpiritAnimals_QuestBoard_InviteFriends()
    {
    }

    public static void SpiritAnimals_MainMenu_Loaded()
    {
    }

    public static void SpiritAnimals_MainMenu_NewGame()
    {
    }

    public static void SpiritAnimals_MainMenu_ReturnGame(bool a_IsBoy)
    {
    }

    public static void SpiritAnimals_MainMenu_Merchant()
    {
    }

    public static void SpiritAnimals_MainMenu_QuestBoard()
    {
    }

    public static void SpiritAnimals_MainMenu_Lair()
    {
    }

    public static void SpiritAnimals_MainMenu_SkillsMenu()
    {
    }

    public static void SpiritAnimals_MainMenu_Armory()
    {
    }

    /// <summary>
    /// The character-creation actions share eVar40 "SpiritAnimals:Character Creation"; each names
    /// its step in the last eVar41 segment.
    /// </summary>
    public static void SpiritAnimals_CharacterCreation_Started()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Character Creation");
        SetEVar41("SpiritAnimals:Character Creation:Start");
        TrackAction("Character Creation Started");
    }

    /// <summary>
    /// a_IsBoy true gives "SpiritAnimals:Character Creation:Boy", and false gives "...:Girl".
    /// </summary>
    public static void SpiritAnimals_CharacterCreation_GenderChosen(bool a_IsBoy)
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Character Creation");
        SetEVar41("SpiritAnimals:Character Creation:" + (a_IsBoy ? "Boy" : "Girl"));
        TrackAction("Character Creation Gender Chosen");
    }

    /// <summary>
    /// The species name comes from PetDataUtility and is passed through
    /// BinaryStringUtility.ToProperCase. A null or empty result is replaced with "Unknown pet
    /// species!", so eVar41 always has a non-empty last segment.
    /// </summary>
    public static void SpiritAnimals_CharacterCreation_SpiritAnimalChosen(EPetSpecies a_ChosenPet)
    {
        string stringToUse = BinaryStringUtility.ToProperCase(PetDataUtility.GetNameOfSpecies(a_ChosenPet));
        if (string.IsNullOrEmpty(stringToUse))
        {
            stringToUse = "Unknown pet species!";
        }

        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Character Creation");
        SetEVar41("SpiritAnimals:Character Creation:" + stringToUse);
        TrackAction("Character Creation Animal Chosen");
    }

    public static void SpiritAnimals_CharacterCreation_TutorialSkipped()
    {
    }

    /// <summary>
    /// Each tutorial step sends its own action, so a player who finishes all four steps and
    /// completes produces five separate hits.
    /// </summary>
    public static void SpiritAnimals_CharacterCreation_TutorialStep1Movement()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Character Creation");
        SetEVar41("SpiritAnimals:Character Creation:Movement Tutorial");
        TrackAction("Character Creation Step 1 Movement");
    }

    public static void SpiritAnimals_CharacterCreation_TutorialStep2Melee()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Character Creation");
        SetEVar41("SpiritAnimals:Character Creation:Melee Tutorial");
        TrackAction("Character Creation Step 2 Melee");
    }

    public static void SpiritAnimals_CharacterCreation_TutorialStep3Ranged()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Character Creation");
        SetEVar41("SpiritAnimals:Character Creation:Ranged Tutorial");
        TrackAction("Character Creation Step 3 Ranged");
    }

    public static void SpiritAnimals_CharacterCreation_TutorialStep4Skill()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Character Creation");
        SetEVar41("SpiritAnimals:Character Creation:Skill Tutorial");
        TrackAction("Character Creation Step 4 Skill");
    }

    public static void SpiritAnimals_CharacterCreation_TutorialCompleted()
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Character Creation");
        SetEVar41("SpiritAnimals:Character Creation:Completed");
        TrackAction("Character Creation Completed");
    }

    /// <summary>
    /// All three values are packed into eVar41. For level 12, label "Tiger" and time 3600, the
    /// result is "SpiritAnimals:Game:Character Deletion: L:12: A:Tiger: GPT:3600". This method
    /// falls back to "Unknown pet type" rather than the "Unknown pet species!" used elsewhere.
    /// </summary>
    public static void SpiritAnimals_CharacterDeletion_CharacterDeleted(int a_LevelReached, EPetSpecies a_Pet, int a_GameTimeAccrued)
    {
        string petLabel = BinaryStringUtility.ToProperCase(PetDataUtility.GetNameOfSpecies(a_Pet));
        if (string.IsNullOrEmpty(petLabel))
        {
            petLabel = "Unknown pet type";
        }

        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Character Deletion");
        SetEVar41("SpiritAnimals:Game:Character Deletion: L:" + a_LevelReached + ": A:" + petLabel + ": GPT:" + a_GameTimeAccrued);
        TrackAction("Character Deletion");
    }

    /// <summary>
    /// Builds a state hit for a quest start. It maps the tier to a label and a cost description,
    /// derives the animal label and character level, then packs them with the environment,
    /// objective, test details and hero number into list1.
    /// </summary>
    public static void SpiritAnimals_SinglePlayerQuestStart(
        QuestTier a_Tier,
        int a_Cost,
        string a_ObjectiveType,
        EPetSpecies a_AnimalUsed,
        int a_PlayerLevel,
        string a_Environment,
        string a_QuestName,
        string a_ABTestName,
        int a_ABTestBucket,
        string a_ABTestBucketDescription,
        int a_HeroNumber)
    {
        // Returns before Initialise, so nothing is cleared or sent while reporting is disabled.
        if (m_Disabled)
        {
            return;
        }

        // Defaults cover tiers not matched below: such a tier reports "Tier 0" with currency "0".
        // Tier1 keeps currency "0", because only Tier2 through Tier4 set a cost.
        string currencyToUse = "0";
        string questLevel = "Tier 0";
        if (a_Tier == QuestTier.Tier1)
        {
            questLevel = "Tier 1";
        }
        else if (a_Tier == QuestTier.Tier3 || a_Tier == QuestTier.Tier2)
        {
            currencyToUse = "Coins: " + a_Cost.ToString();
            questLevel = "Tier 2";
        }
        else if (a_Tier == QuestTier.Tier4)
        {
            // The cost alone picks the currency for Tier4. Cost 5 gives "Gold: 5", while cost 4 or
            // less, including 0 or negatives, gives "Tokens: 4" and so on.
            if (a_Cost > 4)
            {
                currencyToUse = "Gold: " + a_Cost.ToString();
            }
            else
            {
                currencyToUse = "Tokens: " + a_Cost.ToString();
            }

            questLevel = "Tier 3";
        }
        else if (a_Tier == QuestTier.Tier5)
        {
            questLevel = "Tier 4";
        }

        // The label is built from the enum member name through DatabaseBaseObject.ToCamelCase, not
        // through PetDataUtility as in the other reports. Inside the "scTutorial" level it is
        // always "None".
        string animalLabel = DatabaseBaseObject.ToCamelCase(a_AnimalUsed.ToString());
        if (JALVIBEXApplication.loadedLevelName == "scTutorial")
        {
            animalLabel = "None";
        }

        // The L segment uses the persistent player's combat level, read at the moment the report
        // runs.
        int characterLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;

        // A state hit that, unlike the screen reports, also carries event16 and the eVars; full
        // Initialise adds the login props too.
        Initialise();
        SetProp3("SpiritAnimals:Game:Quest Start");
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Quest Start");
        SetEVar41("SpiritAnimals:Game:Quest Start: T:" + questLevel);
        // Segments appear in a fixed order. For example, a Tier1 start at level 5 begins "T:Tier
        // 1|L:5|E:" followed by the environment, then "|A:", "|C:0", and so on.
        SetList1("T:" + questLevel
                 + "|L:" + characterLevel
                 + "|E:" + a_Environment
                 + "|A:" + animalLabel
                 + "|C:" + currencyToUse
                 + "|O:" + a_ObjectiveType
                 + "|TN:" + a_ABTestName
                 + "|TC:" + a_ABTestBucket
                 + "|TCD:" + a_ABTestBucketDescription
                 + "|H:" + a_HeroNumber);
        // The objective type is appended to the state name: objective "Collect" gives
        // "SpiritAnimals:Game:Quest Start:Collect".
        TrackState("SpiritAnimals:Game:Quest Start:" + a_ObjectiveType);
    }

    /// <summary>
    /// Builds the quest-complete state hit. It uses the same tier and currency mapping as the quest
    /// start and adds flattened item, damage-source and freed-enemy strings. It also adds the XP
    /// with a doubler marker, rounded max health, and per-skill and attack counters, all packed
    /// into one list1 string.
    /// </summary>
    public static void SpiritAnimals_SinglePlayerQuestEnd(
        QuestTier a_Tier,
        int a_Cost,
        string a_ObjectiveType,
        EPetSpecies a_AnimalUsed,
        int a_PlayerLevel,
        string a_Environment,
        int a_RemainingHP,
        string a_AttackSkill,
        int a_AttackSkillUses,
        string a_DefenceSkill,
        int a_DefenceSkillUses,
        string a_PotionSkill,
        int a_PotionSkillUses,
        string a_AnimalSkill,
        int a_AnimalSkillUses,
        int a_SkillClicks,
        int a_SkillPresses,
        int a_EarnedGold,
        int a_EarnedTokens,
        int a_EarnedXP,
        string[] a_ItemsGained,
        Dictionary<string, int> a_DamageSources,
        Dictionary<string, int> a_FreedEnemies,
        string a_Killer,
        int a_NumMelee,
        int a_NumRanged,
        int a_TotalAttacks,
        int a_MeleeDamage,
        int a_RangedDamage,
        int a_TotalPlayerDamage,
        int a_GainedLevel,
        int a_GoldAfterQuest,
        int a_TokensAfterQuest,
        string a_QuestName,
        string a_ABTestName,
        int a_ABTestBucket,
        string a_ABTestBucketDescription,
        bool a_Abandoned,
        int a_HeroNumber)
    {
        // Returns before any dictionary work while reporting is disabled.
        if (m_Disabled)
        {
            return;
        }

        string currencyToUse = "0";
        string questLevel = "Tier 0";
        if (a_Tier == QuestTier.Tier1)
        {
            questLevel = "Tier 1";
        }
        else if (a_Tier == QuestTier.Tier3 || a_Tier == QuestTier.Tier2)
        {
            currencyToUse = "Coins: " + a_Cost.ToString();
            questLevel = "Tier 2";
        }
        else if (a_Tier == QuestTier.Tier4)
        {
            if (a_Cost > 4)
            {
                currencyToUse = "Gold: " + a_Cost.ToString();
            }
            else
            {
                currencyToUse = "Tokens: " + a_Cost.ToString();
            }

            questLevel = "Tier 3";
        }
        else if (a_Tier == QuestTier.Tier5)
        {
            questLevel = "Tier 4";
        }

        string gainedQuestItems = string.Empty;
        // Item tags are joined with "-": ["Sword","Shield"] gives "Sword-Shield". An empty array
        // joins to an empty string and is reported as "0". string.Join throws
        // ArgumentNullException for a null array.
        gainedQuestItems = string.Join("-", a_ItemsGained);
        if (gainedQuestItems == string.Empty)
        {
            gainedQuestItems = "0";
        }

        // Each pair becomes "key-value", and the pairs are joined with "-" as well, so
        // {"Spider":30,"Fall":5} gives "Spider-30-Fall-5". Order follows the dictionary's
        // enumeration, and an empty dictionary reports "0".
        string damageSourcesOutput = string.Empty;
        List<string> damageSourcesList = new List<string>();
        foreach (KeyValuePair<string, int> itemPair in a_DamageSources)
        {
            damageSourcesList.Add(itemPair.Key + "-" + itemPair.Value);
        }

        damageSourcesOutput = string.Join("-", damageSourcesList.ToArray());
        if (damageSourcesOutput == string.Empty)
        {
            damageSourcesOutput = "0";
        }

        // Freed enemies use the same key-value flattening and the same "0" fallback. The result
        // fills both eVar40's DT suffix and the DT segment of list1.
        string freedEnemiesOutput = string.Empty;
        List<string> freedEnemiesList = new List<string>();
        foreach (KeyValuePair<string, int> itemPair in a_FreedEnemies)
        {
            freedEnemiesList.Add(itemPair.Key + "-" + itemPair.Value);
        }

        freedEnemiesOutput = string.Join("-", freedEnemiesList.ToArray());
        if (freedEnemiesOutput == string.Empty)
        {
            freedEnemiesOutput = "0";
        }

        // With the experience doubler active, an XP of 250 is reported as "250 (2X)"; otherwise it
        // is just "250".
        string xpString = a_EarnedXP.ToString();
        if (PersistentPlayerData.m_PlayerData.m_ExperienceMultiplierItemTrackingData.HasExperienceDoublerActive())
        {
            xpString += " (2X)";
        }

        // Same animal label rule as the quest start, including "None" in the tutorial level.
        string animalLabel = DatabaseBaseObject.ToCamelCase(a_AnimalUsed.ToString());
        if (JALVIBEXApplication.loadedLevelName == "scTutorial")
        {
            animalLabel = "None";
        }

        int characterLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        // The F segment holds the rounded maximum health, not the current health: a max of 123.4
        // is reported as 123.
        int characterHealth = Mathf.RoundToInt(PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetPlayerHealthMax());

        Initialise();
        SetProp3("SpiritAnimals:Game:Quest Complete");
        SetEvent16("1");
        // eVar40 embeds the whole freed-enemy string, so its length grows with the number of enemy
        // types freed.
        SetEVar40("SpiritAnimals:Game:Quest Complete:DT:" + freedEnemiesOutput);
        SetEVar41("SpiritAnimals:Game:Quest Complete: T:" + questLevel);
        // Segment order is fixed and starts with DT and EQE; changing the order changes every
        // reported value. Each segment takes the argument or local value shown beside its code,
        // for example GE from a_EarnedGold and EE from xpString.
        SetList1("DT:" + freedEnemiesOutput + "|EQE:" + gainedQuestItems + "|T:" + questLevel + "|L:" + characterLevel
                 + "|E:" + a_Environment
                 + "|A:" + animalLabel
                 + "|C:" + currencyToUse
                 + "|O:" + a_ObjectiveType
                 + "|DS:" + damageSourcesOutput
                 + "|LG:" + a_GainedLevel
                 + "|GB:" + a_GoldAfterQuest
                 + "|GHB:" + a_TokensAfterQuest
                 + "|TN:" + a_ABTestName
                 + "|TC:" + a_ABTestBucket
                 + "|TCD:" + a_ABTestBucketDescription
                 + "|H:" + a_HeroNumber
                 + "|F:" + characterHealth + "|OE:" + a_AttackSkill + "|OU:" + a_AttackSkillUses + "|DE:" + a_DefenceSkill
                 + "|DU:" + a_DefenceSkillUses + "|PE:" + a_PotionSkill + "|PU:" + a_PotionSkillUses + "|AE:" + a_AnimalSkill
                 + "|AU:" + a_AnimalSkillUses + "|SC:" + a_SkillClicks
                 + "|SK:" + a_SkillPresses + "|GE:" + a_EarnedGold + "|GHE:" + a_EarnedTokens + "|EE:" + xpString
                 + "|ED:" + a_Killer
                 + "|MA:" + a_NumMelee + "|RA:" + a_NumRanged + "|TA:" + a_TotalAttacks + "|MD:" + a_MeleeDamage + "|RD:"
                 + a_RangedDamage + "|TD:" + a_TotalPlayerDamage);
        // As with the start report, the objective type is appended to the state name.
        TrackState("SpiritAnimals:Game:Quest Complete:" + a_ObjectiveType);
    }

    /// <summary>
    /// Sends a treasure-room action with the tier label, player level, joined item tags and gold
    /// gained in list1. Unlike the quest reports, it maps the tier without any currency.
    /// </summary>
    public static void SpiritAnimals_TreasureRoom(
        int a_PlayerLevel,
        QuestTier a_QuestTier,
        string[] a_ItemsGained,
        int a_GoldGained,
        int a_ExpGained)
    {
        string questLevel = "Tier 0";

        // The join runs before m_Disabled is checked, so it executes even when reporting is
        // disabled.
        string gainedQuestItems = string.Join("-", a_ItemsGained);

        if (!m_Disabled)
        {
            // Same tier labels as the quest reports: Tier2 and Tier3 both become "Tier 2", and
            // unmatched tiers stay "Tier 0".
            if (a_QuestTier == QuestTier.Tier1)
            {
                questLevel = "Tier 1";
            }
            else if (a_QuestTier == QuestTier.Tier3 || a_QuestTier == QuestTier.Tier2)
            {
                questLevel = "Tier 2";
            }
            else if (a_QuestTier == QuestTier.Tier4)
            {
                questLevel = "Tier 3";
            }
            else if (a_QuestTier == QuestTier.Tier5)
            {
                questLevel = "Tier 4";
            }

            if (gainedQuestItems == string.Empty)
            {
                gainedQuestItems = "0";
            }
        }
        else
        {
            return;
        }

        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Treasure Room");
        SetEVar41("SpiritAnimals:Game:Treasure Room: T:" + questLevel);
        // The level comes from the argument here, not from persistent data. For level 8, Tier1, no
        // items and 40 gold, list1 is "L:8|T:Tier 1|EQE:0|GE:40".
        SetList1("L:" + a_PlayerLevel + "|T:" + questLevel + "|EQE:" + gainedQuestItems + "|GE:" + a_GoldGained);
        TrackAction("Treasure Room Completed");
    }

    /// <summary>
    /// Only the reached level is reported, as the last eVar41 segment: level 7 gives
    /// "SpiritAnimals:Game:Level Data Update:7".
    /// </summary>
    public static void SpiritAnimals_LevelledUp(
        int a_LevelReached,
        int a_GoldGainedDuringLevel,
        int a_GoldSpentDuringLevel,
        int a_GreenheartGainedDuringLevel,
        int a_GreenheartSpentDuringLevel,
        int a_HeroNumber,
        int a_TimePlayed)
    {
        if (!m_Disabled)
        {
            Initialise(false);
            SetEvent16("1");
            SetEVar40("SpiritAnimals:Game:Level Data Update");
            SetEVar41("SpiritAnimals:Game:Level Data Update:" + a_LevelReached);
            TrackAction("Player Leveled Up");
        }
    }

    /// <summary>
    /// eVar41 always ends in the fixed segment "Greenhaven", whatever course is passed. list1 holds
    /// the run figures: time 42, distance 300, gold 10 and exp 25 give
    /// "Time:42|Distance:300|GE:10|EE:25".
    /// </summary>
    public static void SpiritAnimals_ObstacleCourseComplete(string a_CourseName, bool a_RunCompleted, int a_TimeRun, int a_DistanceRun, int a_GoldEarned,
                                                            int a_ExpEarned)
    {
        if (!m_Disabled)
        {
            Initialise(false);
            SetEvent16("1");
            SetEVar40("SpiritAnimals:Obstacle Course");
            SetEVar41("SpiritAnimals:Game:Obstacle Course:Greenhaven");
            SetList1("Time:" + a_TimeRun + "|Distance:" + a_DistanceRun + "|GE:" + a_GoldEarned + "|EE:" + a_ExpEarned);
            TrackAction("Obstacle Course Complete");
        }
    }

    public static void SpiritAnimals_Lair_DailyBonusGoldEarned(int a_GoldEarned)
    {
    }

    public static void SpiritAnimals_Lair_DailyBonusGreenheartEarned(int a_GreenheartEarned)
    {
    }

    /// <summary>
    /// Both amounts go into eVar41: gold 50 and greenheart 2 give "SpiritAnimals:Game:Daily
    /// Bonus:GE:50:GHE:2".
    /// </summary>
    public static void SpiritAnimals_Lair_DailyBonusEarned(int a_GoldEarned, int a_GreenheartEarned)
    {
        if (!m_Disabled)
        {
            Initialise(false);
            SetEvent16("1");
            SetEVar40("SpiritAnimals:Game:Daily Bonus");
            SetEVar41("SpiritAnimals:Game:Daily Bonus:GE:" + a_GoldEarned + ":GHE:" + a_GreenheartEarned);
            TrackAction("Lair Bonus");
        }
    }

# pragma warning disable 0219

    private static void SpiritAnimals_Merchant_Transation(string a_PurchasedItemTag, int a_PurchasedGoldCost, int a_PurchasedGreenheartCost, string a_SoldItemTag, int a_SoldItemCost)
    {
    }

    /// <summary>
    /// A gold cost above zero selects gold; otherwise the greenheart cost is reported under the
    /// label "Tokens". Tag "Sword" with gold 0 and greenheart 15 gives eVar42 "Merchant
    /// Transaction:Sword|C:Tokens:15", and gold 20 gives "...|C:Gold:20".
    /// </summary>
    public static void SpiritAnimals_Merchant_ItemPurchased(string a_ItemTag, int a_ItemGoldCost, int a_ItemGreenheartCost)
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Merchant Transaction");
        SetEVar41("SpiritAnimals:Game:Merchant Transaction:Purchase");
        SetEVar42("Merchant Transaction:" + a_ItemTag + "|C:" + (a_ItemGoldCost > 0 ? "Gold" : "Tokens") + ":" + (a_ItemGoldCost > 0 ? a_ItemGoldCost : a_ItemGreenheartCost));
        TrackAction("Item Purchased");
    }

    /// <summary>
    /// Sales use a shorter eVar42 layout: tag "Sword" sold for 8 gives "S:Sword|SA:8".
    /// </summary>
    public static void SpiritAnimals_Merchant_ItemSold(string a_ItemTag, int a_ItemGoldCost)
    {
        Initialise(false);
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Merchant Transaction");
        SetEVar41("SpiritAnimals:Game:Merchant Transaction:Sell");
        SetEVar42("S:" + a_ItemTag + "|SA:" + a_ItemGoldCost);
        TrackAction("Item Sold");
    }

# pragma warning restore

    /// <summary>
    /// The restock count is the last eVar41 segment: 3 gives "SpiritAnimals:Game:Merchant
    /// Transaction:Restock Use:3".
    /// </summary>
    public static void SpiritAnimals_Merchant_Restocking(int a_RestockNumber)
    {
        if (!m_Disabled)
        {
            Initialise(false);
            SetEvent16("1");
            SetEVar40("SpiritAnimals:Game:Merchant Transaction");
            SetEVar41("SpiritAnimals:Game:Merchant Transaction:Restock Use:" + a_RestockNumber);
            TrackAction("Restock");
        }
    }

    public static void SpiritAnimals_MultiplayerLobby_LobbyType(bool a_PublicLobby)
    {
    }

    public static void SpiritAnimals_MultiplayerLobby_InvitedFriend()
    {
    }

    public static void SpiritAnimals_MultiplayerLobby_AcceptedInvite()
    {
    }

    public static void SpiritAnimals_MultiplayerLobby_LeftLobby()
    {
    }

    public static void SpiritAnimals_MultiplayerPlayerDeath(
        string a_CauseOfDeath,
        int a_WaveNumber,
        int a_PlayerLevel,
        int a_NumberOfPlayers)
    {
    }

    /// <summary>
    /// Builds a multiplayer match-start state hit. The species label uses the same PetDataUtility
    /// lookup and fallback as character creation; team size, level, test details and hero number
    /// are packed into list1, starting with "WP:".
    /// </summary>
    public static void SpiritAnimals_MultiplayerMatchStart(
        int a_TeamSize,
        EPetSpecies a_SpiritAnimal,
        int a_PlayerLevel,
        string a_TestName,
        int a_TestCell,
        string a_TestCellDescription,
        int a_HeroNumber)
    {
        // Returns before Initialise, so a disabled call leaves the dictionary as it was.
        if (m_Disabled)
        {
            return;
        }

        string stringToUse = BinaryStringUtility.ToProperCase(PetDataUtility.GetNameOfSpecies(a_SpiritAnimal));
        if (string.IsNullOrEmpty(stringToUse))
        {
            stringToUse = "Unknown pet species!";
        }

        Initialise();
        SetProp3("SpiritAnimals:Game:Multiplayer:Match Start");
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Multiplayer:Match Start");
        SetList1("WP:" + a_TeamSize + "|A:" + stringToUse + "|L:" + a_PlayerLevel + "|TN:" + a_TestName + "|TC:"
                 + a_TestCell + "|TCD:" + a_TestCellDescription + "|H:" + a_HeroNumber);
        TrackState("SpiritAnimals:Game:Multiplayer:Match Start");
    }

    /// <summary>
    /// Same as the match start, with the wave name (WNN) and wave number (WN) inserted after the
    /// team size.
    /// </summary>
    public static void SpiritAnimals_MultiplayerWaveStart(
        int a_TeamSize,
        EPetSpecies a_SpiritAnimal,
        int a_PlayerLevel,
        string a_TestName,
        int a_TestCell,
        string a_TestCellDescription,
        int a_HeroNumber,
        int a_WaveNumber,
        string a_WaveName)
    {
        if (m_Disabled)
        {
            return;
        }

        string stringToUse = BinaryStringUtility.ToProperCase(PetDataUtility.GetNameOfSpecies(a_SpiritAnimal));
        if (string.IsNullOrEmpty(stringToUse))
        {
            stringToUse = "Unknown pet species!";
        }

        Initialise();
        SetProp3("SpiritAnimals:Game:Multiplayer:Wave Start");
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Multiplayer:Wave Start");
        SetList1("WP:" + a_TeamSize + "|WNN:" + a_WaveName + "|WN:" + a_WaveNumber + "|A:" + stringToUse + "|L:"
                 + a_PlayerLevel + "|TN:" + a_TestName + "|TC:" + a_TestCell + "|TCD:" + a_TestCellDescription + "|H:"
                 + a_HeroNumber);
        TrackState("SpiritAnimals:Game:Multiplayer:Wave Start");
    }

    /// <summary>
    /// Builds the wave-failed state hit with the same item, damage-source, freed-enemy and XP
    /// flattening as the quest-complete report. The GPL segment is the fixed literal "0", and L
    /// comes from the a_PlayerLevel argument rather than persistent data.
    /// </summary>
    public static void SpiritAnimals_MultiplayerWaveFailed(
        int a_TeamSize,
        int a_WaveNumber,
        string a_WaveName,
        int a_PlayerLevel,
        EPetSpecies a_SpiritAnimal,
        string a_AttackSkill,
        int a_AttackSkillUses,
        string a_DefenceSkill,
        int a_DefenceSkillUses,
        string a_PotionSkill,
        int a_PotionSkillUses,
        string a_AnimalSkill,
        int a_AnimalSkillUses,
        int a_SkillClicks,
        int a_SkillPresses,
        int a_EarnedGold,
        int a_EarnedXP,
        string[] a_ItemsGained,
        Dictionary<string, int> a_DamageSources,
        Dictionary<string, int> a_FreedEnemies,
        string a_Killer,
        int a_NumMelee,
        int a_NumRanged,
        int a_TotalAttacks,
        int a_MeleeDamage,
        int a_RangedDamage,
        int a_TotalPlayerDamage,
        int a_GainedLevel,
        int a_GoldAfterQuest,
        string a_TestName,
        int a_TestCell,
        string a_TestCellDescription,
        int a_HeroNumber,
        int a_NumMessagesSent,
        int a_NumMessagesRejected,
        int a_NumRespawns)
    {
        if (m_Disabled)
        {
            return;
        }

        string stringToUse = BinaryStringUtility.ToProperCase(PetDataUtility.GetNameOfSpecies(a_SpiritAnimal));
        if (string.IsNullOrEmpty(stringToUse))
        {
            stringToUse = "Unknown pet species!";
        }

        // Empty item arrays and empty dictionaries each report "0", as in the quest-complete
        // report. A null array or dictionary throws before anything is sent.
        string gainedQuestItems = string.Empty;
        gainedQuestItems = string.Join("-", a_ItemsGained);
        if (gainedQuestItems == string.Empty)
        {
            gainedQuestItems = "0";
        }

        string damageSourcesOutput = string.Empty;
        List<string> damageSourcesList = new List<string>();
        foreach (KeyValuePair<string, int> itemPair in a_DamageSources)
        {
            damageSourcesList.Add(itemPair.Key + "-" + itemPair.Value);
        }

        damageSourcesOutput = string.Join("-", damageSourcesList.ToArray());
        if (damageSourcesOutput == string.Empty)
        {
            damageSourcesOutput = "0";
        }

        string freedEnemiesOutput = string.Empty;
        List<string> freedEnemiesList = new List<string>();
        foreach (KeyValuePair<string, int> itemPair in a_FreedEnemies)
        {
            freedEnemiesList.Add(itemPair.Key + "-" + itemPair.Value);
        }

        freedEnemiesOutput = string.Join("-", freedEnemiesList.ToArray());
        if (freedEnemiesOutput == string.Empty)
        {
            freedEnemiesOutput = "0";
        }

        // The " (2X)" marker depends on the persistent doubler state when the report runs, not on
        // when the XP was earned.
        string xpString = a_EarnedXP.ToString();
        if (PersistentPlayerData.m_PlayerData.m_ExperienceMultiplierItemTrackingData.HasExperienceDoublerActive())
        {
            xpString += " (2X)";
        }

        Initialise();
        SetProp3("SpiritAnimals:Game:Multiplayer:Wave Failed");
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Multiplayer:Wave Failed");
        // The segment order matches the wave-complete report exactly, so both can be read with the
        // same layout; the MS, MR and RS chat and respawn counters close the string.
        SetList1("DT:" + freedEnemiesOutput + "|EQE:" + gainedQuestItems + "|WP:" + a_TeamSize + "|WNN:" + a_WaveName
                 + "|WN:" + a_WaveNumber + "|GPL:0|A:" + stringToUse + "|L:" + a_PlayerLevel + "|DS:" + damageSourcesOutput + "|LG:"
                 + a_GainedLevel + "|GB:" + a_GoldAfterQuest + "|TN:" + a_TestName + "|TC:" + a_TestCell + "|TCD:"
                 + a_TestCellDescription + "|H:" + a_HeroNumber + "|OE:" + a_AttackSkill + "|OU:" + a_AttackSkillUses
                 + "|DE:" + a_DefenceSkill + "|DU:" + a_DefenceSkillUses + "|PE:" + a_PotionSkill + "|PU:" + a_PotionSkillUses
                 + "|AE:" + a_AnimalSkill + "|AU:" + a_AnimalSkillUses + "|SC:" + a_SkillClicks + "|SK:" + a_SkillPresses
                 + "|GE:" + a_EarnedGold + "|EE:" + xpString + "|MA:" + a_NumMelee + "|RA:" + a_NumRanged + "|TA:" + a_TotalAttacks + "|MD:"
                 + a_MeleeDamage + "|RD:" + a_RangedDamage + "|TD:" + a_TotalPlayerDamage + "|MS:" + a_NumMessagesSent + "|MR:"
                 + a_NumMessagesRejected + "|RS:" + a_NumRespawns);
        TrackState("SpiritAnimals:Game:Multiplayer:Wave Failed");
    }

    /// <summary>
    /// Identical in layout to the wave-failed report. Only the prop3, eVar40 and state names
    /// differ, and there is no killer argument.
    /// </summary>
    public static void SpiritAnimals_MultiplayerWaveCompleted(
        int a_TeamSize,
        int a_WaveNumber,
        string a_WaveName,
        int a_TimeElapsed,
        int a_PlayerLevel,
        EPetSpecies a_SpiritAnimal,
        string a_AttackSkill,
        int a_AttackSkillUses,
        string a_DefenceSkill,
        int a_DefenceSkillUses,
        string a_PotionSkill,
        int a_PotionSkillUses,
        string a_AnimalSkill,
        int a_AnimalSkillUses,
        int a_SkillClicks,
        int a_SkillPresses,
        int a_EarnedGold,
        int a_EarnedXP,
        string[] a_ItemsGained,
        Dictionary<string, int> a_DamageSources,
        Dictionary<string, int> a_FreedEnemies,
        int a_NumMelee,
        int a_NumRanged,
        int a_TotalAttacks,
        int a_MeleeDamage,
        int a_RangedDamage,
        int a_TotalPlayerDamage,
        int a_GainedLevel,
        int a_GoldAfterQuest,
        string a_TestName,
        int a_TestCell,
        string a_TestCellDescription,
        int a_HeroNumber,
        int a_NumMessagesSent,
        int a_NumMessagesRejected,
        int a_NumRespawns)
    {
        if (m_Disabled)
        {
            return;
        }

        string stringToUse = BinaryStringUtility.ToProperCase(PetDataUtility.GetNameOfSpecies(a_SpiritAnimal));
        if (string.IsNullOrEmpty(stringToUse))
        {
            stringToUse = "Unknown pet species!";
        }

        string gainedQuestItems = string.Empty;
        gainedQuestItems = string.Join("-", a_ItemsGained);
        if (gainedQuestItems == string.Empty)
        {
            gainedQuestItems = "0";
        }

        string damageSourcesOutput = string.Empty;
        List<string> damageSourcesList = new List<string>();
        foreach (KeyValuePair<string, int> itemPair in a_DamageSources)
        {
            damageSourcesList.Add(itemPair.Key + "-" + itemPair.Value);
        }

        damageSourcesOutput = string.Join("-", damageSourcesList.ToArray());
        if (damageSourcesOutput == string.Empty)
        {
            damageSourcesOutput = "0";
        }

        string freedEnemiesOutput = string.Empty;
        List<string> freedEnemiesList = new List<string>();
        foreach (KeyValuePair<string, int> itemPair in a_FreedEnemies)
        {
            freedEnemiesList.Add(itemPair.Key + "-" + itemPair.Value);
        }

        freedEnemiesOutput = string.Join("-", freedEnemiesList.ToArray());
        if (freedEnemiesOutput == string.Empty)
        {
            freedEnemiesOutput = "0";
        }

        string xpString = a_EarnedXP.ToString();
        if (PersistentPlayerData.m_PlayerData.m_ExperienceMultiplierItemTrackingData.HasExperienceDoublerActive())
        {
            xpString += " (2X)";
        }

        // Full Initialise adds the login props to this state hit.
        Initialise();
        SetProp3("SpiritAnimals:Game:Multiplayer:Wave Complete");
        SetEvent16("1");
        SetEVar40("SpiritAnimals:Game:Multiplayer:Wave Complete");
        SetList1("DT:" + freedEnemiesOutput + "|EQE:" + gainedQuestItems + "|WP:" + a_TeamSize + "|WNN:" + a_WaveName
                 + "|WN:" + a_WaveNumber + "|GPL:0|A:" + stringToUse + "|L:" + a_PlayerLevel + "|DS:" + damageSourcesOutput + "|LG:"
                 + a_GainedLevel + "|GB:" + a_GoldAfterQuest + "|TN:" + a_TestName + "|TC:" + a_TestCell + "|TCD:"
                 + a_TestCellDescription + "|H:" + a_HeroNumber + "|OE:" + a_AttackSkill + "|OU:" + a_AttackSkillUses
                 + "|DE:" + a_DefenceSkill + "|DU:" + a_DefenceSkillUses + "|PE:" + a_PotionSkill + "|PU:" + a_PotionSkillUses
                 + "|AE:" + a_AnimalSkill + "|AU:" + a_AnimalSkillUses + "|SC:" + a_SkillClicks + "|SK:" + a_SkillPresses
                 + "|GE:" + a_EarnedGold + "|EE:" + xpString + "|MA:" + a_NumMelee + "|RA:" + a_NumRanged + "|TA:" + a_TotalAttacks + "|MD:"
                 + a_MeleeDamage + "|RD:" + a_RangedDamage + "|TD:" + a_TotalPlayerDamage + "|MS:" + a_NumMessagesSent + "|MR:"
                 + a_NumMessagesRejected + "|RS:" + a_NumRespawns);
        TrackState("SpiritAnimals:Game:Multiplayer:Wave Complete");
    }

    public static void SpiritAnimals_MultiplayerPlayerQuit(
        int a_NumPlayers,
        int a_WaveNumber,
        string a_WaveName,
        int a_PlayerLevel,
        string a_TestName,
        int a_TestCell,
        string a_TestCellDescription,
        int a_HeroNumber)
    {
    }

    public static void SpiritAnimals_MultiplayerPlayerDisconnected(
        int a_NumPlayers,
        int a_WaveNumber,
        string a_WaveName,
        int a_PlayerLevel,
        string a_TestName,
        int a_TestCell,
        string a_TestCellDescription,
        int a_HeroNumber)
    {
    }

    /// <summary>
    /// Shared body of the versus-lobby reports. The label becomes the last segment of both eVar40
    /// and the action name: "Left Lobby" gives eVar40 "SpiritAnimals:Game:Versus:Lobby:Left Lobby"
    /// and action "Versus Lobby:Left Lobby".
    /// </summary>
    private static void SpiritAnimals_PVP_VersusLobby_CallFunction(string a_Action)
    {
        if (!m_Disabled)
        {
            Initialise(false);
            SetEvent16("1");
            SetEVar40("SpiritAnimals:Game:Versus:Lobby:" + a_Action);
            TrackAction("Versus Lobby:" + a_Action);
        }
    }

    /// <summary>
    /// a_IsFriendsLobby true reports "Friend Lobby", and false reports "Random Lobby".
    /// </summary>
    public static void SpiritAnimals_PVP_VersusLobby_Joined(bool a_IsFriendsLobby)
    {
        string lobbyType = "Random Lobby";
        if (a_IsFriendsLobby)
        {
            lobbyType = "Friend Lobby";
        }

        SpiritAnimals_PVP_VersusLobby_CallFunction(lobbyType);
    }

    public static void SpiritAnimals_PVP_VersusLobby_InvitedFriend()
    {
        SpiritAnimals_PVP_VersusLobby_CallFunction("Friend Invited");
    }

    public static void SpiritAnimals_PVP_VersusLobby_AcceptedInvite()
    {
        SpiritAnimals_PVP_VersusLobby_CallFunction("Accepted Invite");
    }

    public static void SpiritAnimals_PVP_VersusLobby_LeftLobby()
    {
        SpiritAnimals_PVP_VersusLobby_CallFunction("Left Lobby");
    }

    /// <summary>
    /// Packs the cause of death, level and both team sizes into list1: cause "Arrow", level 9,
    /// sizes 2 and 3 give "DC:Arrow|L:9|VP:2|OP:3".
    /// </summary>
    public static void SpiritAnimals_PVP_VersusDeath(
        string a_CauseOfDeath,
        int a_PlayerLevel,
        int a_TeamSize,
        int a_EnemyTeamSize
        )
    {
        if (!m_Disabled)
        {
            Debug.LogError("---- This needs to be updated to the new pet system!");
            Initialise(false);
            SetEvent16("1");
            SetEVar40("SpiritAnimals:Game:Versus:Death");
            SetList1("DC:" + a_CauseOfDeath + "|L:" + a_PlayerLevel + "|VP:" + a_TeamSize + "|OP:" + a_EnemyTeamSize);
            TrackAction("Versus Death");
        }
    }

    /// <summary>
    /// The A/B test name, index and bucket come from DatabaseUpdater, and the hero number from the
    /// persistent profile's character id, instead of from arguments. The remaining segments come
    /// from the arguments.
    /// </summary>
    public static void SpiritAnimals_PVP_VersusMatchStart(
        int a_NumberOfPlayers,
        EPetSpecies a_Animal,
        int a_PlayerLevel,
        string a_TeamFaction,
        string a_FirstPhase,
        string a_JoinStatus)
    {
        if (!m_Disabled)
        {
            string stringToUse = BinaryStringUtility.ToProperCase(PetDataUtility.GetNameOfSpecies(a_Animal));
            if (string.IsNullOrEmpty(stringToUse))
            {
                stringToUse = "Unknown pet species!";
            }

            Initialise();
            SetEvent16("1");
            SetProp3("SpiritAnimals:Game:Versus:Match Start");
            SetProp29("SpiritAnimals");
            // Overwrites the hier1 default Initialise stored just before, so this hit carries the
            // versus match path. prop29 and hier3 are set only by the versus match reports.
            SetHier1("Kids|Trade|SpiritAnimals|Versus|Match Start");
            SetHier3("Kids|Trade|SpiritAnimals");
            SetEVar40("SpiritAnimals:Game:Versus:Match Start");
            SetList1("VP:" + a_NumberOfPlayers + "|A:" + stringToUse + "|L:" + a_PlayerLevel + "|TF:" + a_TeamFaction + "|FP:" + a_FirstPhase + "|JS:" + a_JoinStatus + "|TN:" + DatabaseUpdater.GetDatabaseABTestName() + "|TC:" + DatabaseUpdater.GetDatabaseABIndex() + "|TCD:" + DatabaseUpdater.GetDatabaseABBucketName() + "|H:" + PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId);
            TrackState("SpiritAnimals:Game:Versus:Match Start");
        }
    }

    /// <summary>
    /// Builds the versus match-complete state hit. The result is Win or Loss, the species label
    /// uses the shared fallback, and items are joined as in the quest reports. The test details and
    /// hero number are read from DatabaseUpdater and the persistent profile.
    /// </summary>
    public static void SpiritAnimals_PVP_VersusMatchCompleted(
        bool a_WonGame,
        int a_TeamSize,
        int a_EnemyTeamSize,
        EPetSpecies a_eAnimalSpecies,
        int a_PlayerLevel,
        string a_TeamFaction,
        string a_FirstPhase,
        string a_JoinStatus,
        string a_AttackSkill,
        int a_AttackSkillUses,
        string a_DefenceSkill,
        int a_DefenceSkillUses,
        string a_PotionSkill,
        int a_PotionSkillUses,
        string a_AnimalSkill,
        int a_AnimalSkillUses,
        int a_GoldEarned,
        int a_ExperienceEarned,
        string[] a_ItemsGained,
        Dictionary<string, int> a_DamageSources,
        Dictionary<string, int> a_FreedEnemies,
        int a_MeleeAttacksMade,
        int a_RangedAttacksMade,
        int a_TotalAttacksMade,
        int a_MeleeDamageDone,
        int a_RangedDamageDone,
        int a_TotalDamageDone,
        int a_GainedLevel,
        int a_GoldBalance,
        int a_ChatMessagesSent,
        int a_ChatMessagesRejected,
        int a_NumRespawns)
    {
        if (!m_Disabled)
        {
            // a_WonGame true reports "VR:Win", and false reports "VR:Loss".
            string isWinner = "Win";
            if (!a_WonGame)
            {
                isWinner = "Loss";
            }

            string stringToUse = BinaryStringUtility.ToProperCase(PetDataUtility.GetNameOfSpecies(a_eAnimalSpecies));
            if (string.IsNullOrEmpty(stringToUse))
            {
                stringToUse = "Unknown pet species!";
            }

            // Empty item arrays report "EQE:0"; a null array throws from string.Join.
            string gainedQuestItems = string.Empty;
            gainedQuestItems = string.Join("-", a_ItemsGained);
            if (gainedQuestItems == string.Empty)
            {
                gainedQuestItems = "0";
            }

            string damageSourcesOutput = string.Empty;
            List<string> damageSourcesList = new List<string>();
            foreach (KeyValuePair<string, int> itemPair in a_DamageSources)
            {
                damageSourcesList.Add(itemPair.Key + "-" + itemPair.Value);
            }

            damageSourcesOutput = string.Join("-", damageSourcesList.ToArray());
            if (damageSourcesOutput == string.Empty)
            {
                damageSourcesOutput = "0";
            }

            string freedEnemiesOutput = string.Empty;
            List<string> freedEnemiesList = new List<string>();
            foreach (KeyValuePair<string, int> itemPair in a_FreedEnemies)
            {
                freedEnemiesList.Add(itemPair.Key + "-" + itemPair.Value);
            }

            freedEnemiesOutput = string.Join("-", freedEnemiesList.ToArray());
            if (freedEnemiesOutput == string.Empty)
            {
                freedEnemiesOutput = "0";
            }

            Initialise();
            SetEvent16("1");
            SetProp3("SpiritAnimals:Game:Versus:Match Complete");
            SetProp29("SpiritAnimals");
            // Replaces the default hier1 with the match-complete path for this hit only; the next
            // Initialise restores the default.
            SetHier1("Kids|Trade|SpiritAnimals|Versus|Match Complete");
            SetHier3("Kids|Trade|SpiritAnimals");
            SetEVar40("SpiritAnimals:Game:Versus:Match Complete");
            SetList1("VR:" + isWinner + "|VP:" + a_TeamSize + "|OP:" + a_EnemyTeamSize + "|A:" + stringToUse + "|L:" + a_PlayerLevel + "|TF:" + a_TeamFaction + "|FP:" + a_FirstPhase + "|JS:" + a_JoinStatus + "|OE:" + a_AttackSkill + "|OU:" + a_AttackSkillUses + "|DE:" + a_DefenceSkill + "|DU:" + a_DefenceSkillUses + "|PE:" + a_PotionSkill + "|PU:" + a_PotionSkillUses + "|AE:" + a_AnimalSkill + "|AU:" + a_AnimalSkillUses + "|GE:" + a_GoldEarned + "|EQE:" + gainedQuestItems + "|MA:" + a_MeleeAttacksMade + "|RA:" + a_RangedAttacksMade + "|TA:" + a_TotalAttacksMade + "|MD:" + a_MeleeDamageDone + "|RD:" + a_RangedDamageDone + "|TD:" + a_TotalDamageDone + "|LG:" + a_GainedLevel + "|GB:" + a_GoldBalance + "|TN:" + DatabaseUpdater.GetDatabaseABTestName() + "|TC:" + DatabaseUpdater.GetDatabaseABIndex() + "|TCD:" + DatabaseUpdater.GetDatabaseABBucketName() + "|H:" + PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId + "|MS:" + a_ChatMessagesSent + "|MR:" + a_ChatMessagesRejected + "|RS:" + a_NumRespawns);
            TrackState("SpiritAnimals:Game:Versus:Match Complete");
        }
    }

    /// <summary>
    /// list1 holds the team size, level, A/B test details and character id, all read when the
    /// report runs.
    /// </summary>
    public static void SpiritAnimals_PVP_VersusQuit(int a_PlayerLevel, int a_TeamSize, int a_EnemyTeamSize)
    {
        if (!m_Disabled)
        {
            Initialise(false);
            SetEvent16("1");
            SetEVar40("SpiritAnimals:Game:Versus:Quit");
            SetList1("VP:" + a_TeamSize + "|L:" + a_PlayerLevel + "|TN:" + DatabaseUpdater.GetDatabaseABTestName() + "|TC:" + DatabaseUpdater.GetDatabaseABIndex() + "|TCD:" + DatabaseUpdater.GetDatabaseABBucketName() + "|H:" + PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId);
            TrackAction("Versus Quit");
        }
    }

    /// <summary>
    /// Same list1 layout as the quit report, under the Disconnect eVar40 and action name.
    /// </summary>
    public static void SpiritAnimals_PVP_VersusDisconnect(int a_PlayerLevel, int a_TeamSize, int a_EnemyTeamSize)
    {
        if (!m_Disabled)
        {
            Initialise(false);
            SetEvent16("1");
            SetEVar40("SpiritAnimals:Game:Versus:Disconnect");
            SetList1("VP:" + a_TeamSize + "|L:" + a_PlayerLevel + "|TN:" + DatabaseUpdater.GetDatabaseABTestName() + "|TC:" + DatabaseUpdater.GetDatabaseABIndex() + "|TCD:" + DatabaseUpdater.GetDatabaseABBucketName() + "|H:" + PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId);
            TrackAction("Versus Disconnect");
        }
    }

    /// <summary>
    /// When true, every method that tests it returns before calling Initialise, so nothing is
    /// cleared or sent. The simple screen and action reports do not test it.
    /// </summary>
    public static bool m_Disabled = false;

    /// <summary>
    /// Set by the first Initialise and never cleared in this class, so lifecycle collection starts
    /// at most once per process.
    /// </summary>
    private static bool m_HasDoneFirstTimeInit = false;

    /// <summary>
    /// The single dictionary every report fills and passes to ADBMobile; Initialise clears it at
    /// the start of each report. It is public and typed object, though the setters here store only
    /// strings.
    /// </summary>
    public static Dictionary<string, object> m_DataDict = new Dictionary<string, object>();
}
