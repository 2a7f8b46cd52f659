/*
 * Runs the character selection screen. On entry it shows a loading screen and gets the account's
 * character records from the server, from a local save for guest accounts, or from the data
 * PreMainCharacterSelection has already loaded. Once server time is known, and the database is
 * open when it loads asynchronously, it builds one grid slot per character, then empty slots and a
 * locked slot. Selecting a slot fills the right column and paper doll from stored save data.
 * Playing copies that data into PersistentPlayerData, reduces bond for time offline and loads the
 * courtyard scene. Deleting needs a popup confirmation and a server call, after which Start is run
 * again to rebuild the list, so the static flags decide which path Start takes.
 */
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PelneRex;

public class CharacterSelection : MonoBehaviour
{
	public GameObject m_LoadingScreen;
	public UISlider m_LoadingSliderForDatabase;
	public PopupDisplay m_Popup;
	public DeletePopup m_DeletePopup;
	public UIDraggablePanel m_Draggable;
	
	public UIGrid m_Grid;
	public CharacterSlot m_SlotPrefab;
	/// <summary>
	/// Static count of the slots built in this pass: characters plus empty slots, never the locked
	/// one. It is reset to zero before each rebuild and compared with MAX_CHARACTER_SLOTS to decide
	/// whether a locked slot is shown.
	/// </summary>
	public static int m_TotalSlots;
	
	public GameObject m_CharacterPetGroup;
	public PaperDollMaker m_PaperDoll;
	public GameObject m_RightColumnHasChar;
	public GameObject m_RightColumnNewChar;
	public GameObject m_RightColumnDeleteButton;
	public UILabel m_RightPlayerName;
	public UILabel m_RightPetType;

    /// <summary>
    /// Next number handed to an empty slot. InstantiateCharacterSlot post-decrements it, so three
    /// empty slots receive -5, -6 and -7. Start resets it before a fresh fetch.
    /// </summary>
    private int m_EmptyCount = -5;
	/// <summary>
	/// Medal tags this instance has already awarded, so GetMedal is called at most once per tag.
	/// </summary>
	private List<string> m_AwardsAlreadyGiven = new List<string>();
	
	/// <summary>
	/// Indexes into m_CharSaveGames. COUNT is not a category; it sizes that array at four.
	/// </summary>
	private enum SaveArray
	{
		SAVEGAME,
		EQUIPPED_SKILLS,
		UNLOCKED_SKILLS,
		INVENTORY,
        
		COUNT
	}

	/// <summary>
	/// Four dictionaries keyed by player name, one per SaveArray entry, holding each character's
	/// raw save, equipped skills, unlocked skills and inventory objects as received. They are
	/// rebuilt on each display pass and read by Selected, PlaySelectedChar and OnCharacterDelete
	/// through the selected character's name.
	/// </summary>
	private Dictionary<string, object>[] m_CharSaveGames;
	/// <summary>
	/// Set only when a slot that has a character is selected. Save data is looked up through its
	/// m_Name.
	/// </summary>
	private CharacterSlotDisplayInfo m_SelectedCharacter;
	private List<CharacterSlot> m_CharacterSlots;
	/// <summary>
	/// The single locked slot, kept out of m_CharacterSlots so Selected never recolours it. It must
	/// be destroyed on its own after a delete.
	/// </summary>
	private CharacterSlot m_UnlockMessageSlot;
	/// <summary>
	/// Static, so it stays false after the first visit to this screen. Later visits by non-guests
	/// take the refetch branch of Start instead of reusing PreMain data.
	/// </summary>
	private static bool m_FirstEntry = true;
    public const int MAX_CHARACTER_SLOTS = 8;
    public GameObject m_MainMenuButton;
    private string m_NormalSprite;
    private string m_HoverSprite;
    private string m_PressedSprite;
    /// <summary>
    /// Per-instance guard so SubtractBond applies offline bond loss only once, even when play is
    /// pressed again or the subtraction threw.
    /// </summary>
    private bool m_BondSubtracted = false;
    /// <summary>
    /// Set after a successful delete so that the Start call made from OnDeleteCharacterResponse
    /// takes the reset-and-refetch branch.
    /// </summary>
    private bool m_ForceNextStart = false;
    /// <summary>
    /// When true, Start resets the screen and fetches characters again for a non-guest account,
    /// then clears it.
    /// </summary>
    public static bool loggedOutSinceStartingApp = false;
    /// <summary>
    /// Server time used as "now" for the last-online text and for bond loss. m_DateTimeReady is set
    /// together with it and holds WaitForServerTimeThenDisplay until it is true.
    /// </summary>
    public static DateTime m_ServerTime;
    public static bool m_DateTimeReady = false;
    public bool m_WaitingForPreMain = false;

	private static CharacterSelection _instance;
	
	/// <summary>
	/// Returns the instance registered in Awake; if none is set yet, it searches the scene with
	/// FindObjectOfType, which gives null when no such object exists.
	/// </summary>
	public static CharacterSelection instance
	{
		get 
		{
            if (_instance == null)
			{
				_instance = ((CharacterSelection)UnityEngine.Object.FindObjectOfType(typeof(CharacterSelection)));
			}
			
			return _instance;
		}
	}
	
	/// <summary>
	/// Registers this object before any Start runs, so other objects reading instance during their
	/// own Start get this one.
	/// </summary>
	void Awake()
	{
		_instance = this;
		m_MainMenuButton.SetActive(true);
	}
	
    void Start()
    {
        // Reset-and-refetch path: taken by non-guest accounts on any visit after the first, after
        // a logout, or after a delete. Guests always fall through to the PreMain path below.
        if (m_ForceNextStart || !m_FirstEntry || loggedOutSinceStartingApp)
        {
            if (!CorePersistent.Instance.IsGuestAccount)
            {
                loggedOutSinceStartingApp = false;
                m_ForceNextStart = false;
                // Statics are reset so the display coroutine waits for a fresh server time and
                // counts slots from zero.
                m_TotalSlots = 0;
                m_DateTimeReady = false;
                m_EmptyCount = -5;
                m_LoadingScreen.SetActive(true);
                if (m_LoadingSliderForDatabase != null)
                {
                    m_LoadingSliderForDatabase.gameObject.SetActive(true);
                }
                // WaitForLogIn requests both server time and characters. The character reply
                // reaches OnGetCharactersSuccessHandler, which starts the display.
                StartCoroutine(WaitForLogIn());
                m_CharacterSlots = new List<CharacterSlot>();
                m_FirstEntry = false;
                return;
            }
        }

        m_LoadingScreen.SetActive(true);
        if(m_LoadingSliderForDatabase != null)
        {
            m_LoadingSliderForDatabase.gameObject.SetActive(true);
        }
        if (CorePersistent.Instance.IsGuestAccount)
        {
            // Guests get time and character data through JALVIBEXLocalSaveManager. The local save
            // is passed to PreMainCharacterSelection's handler rather than displayed here
            // directly.
            JALVIBEXLocalSaveManager.GetServerTime(OnGetServerTimeResponse);

            if (JALVIBEXLocalSaveManager.HasLocalSaveData)
            {
                Dictionary<string, object> localSaveDict = JALVIBEXLocalSaveManager.LocallySavedCharacterToJsonDict();

                PreMainCharacterSelection.instance.OnGetCharactersSuccessHandler(localSaveDict);
            }
        }

        // If PreMain has not finished loading, nothing is shown from here; the slots then appear
        // only once PreMain hands over its data, which it does only to a screen waiting for it.
        m_WaitingForPreMain = !PreMainCharacterSelection.m_CharacterDataLoaded;
        if (PreMainCharacterSelection.m_CharacterDataLoaded)
        {
            // For example, a guest with no local save goes to the customiser even if PreMain holds
            // data. A non-guest goes there only when PreMain's m_CharData is null or empty.
            // Otherwise PreMain's array is displayed.
            if ((CorePersistent.Instance.IsGuestAccount && !JALVIBEXLocalSaveManager.HasLocalSaveData) || (PreMainCharacterSelection.m_CharData == null || PreMainCharacterSelection.m_CharData.Length < 1))
            {
                CreateNewChar();
            }
            else
            {
                LoadDataFromPreMain();
            }
        }

        // Cleared on both paths, so the next visit takes the refetch branch for non-guests.
        m_FirstEntry = false;
    }

    void Update()
    {
        // Tracks the async database load progress only while the loading screen is visible. A
        // delete hides the slider, so it is skipped then.
        if (m_LoadingSliderForDatabase != null && m_LoadingScreen.activeInHierarchy)
        {
            m_LoadingSliderForDatabase.sliderValue = SpiritAnimalsDatabaseData.GetAsyncDatabaseLoadingProgress();
        }
    }
	
	/// <summary>
	/// Polls once per frame until the user is logged in. It then requests server time and the
	/// character list from the server or, for guests, from local save; both replies come back
	/// through the overloaded handlers below.
	/// </summary>
	private IEnumerator WaitForLogIn()
	{
		while (!CurrentUser.instance.isLoggedIn())
		{
			yield return null;
		}

        if (!CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXServerManager.GetServerTime(OnGetServerTimeResponse);

            // Call server to get characters
            JALVIBEXServerManager.GetCharacters(OnGetCharactersResponse);
        }
        else
        {
            JALVIBEXLocalSaveManager.GetServerTime(OnGetServerTimeResponse);

            // Call local save to get characters
            JALVIBEXLocalSaveManager.GetCharacters(OnGetCharactersResponse);
        }
    }

	/// <summary>
	/// Clears all persistent / static data.
	/// </summary>
	private void ClearAllPersistentData()
	{
		// Empties the shared inventory manager so no items from a previously loaded character
		// remain while slots are rebuilt.
		adv_InventoryManager.m_InventManager.ClearInventory();
	}
	
	/// <summary>
	/// Shows a confirmation popup naming the selected character and level. Only the accept button
	/// leads on to OnCharacterDelete.
	/// </summary>
	private void DeletePressed()
	{
		m_DeletePopup.InitPopup(
			"Do you want to delete\n" + 
			m_SelectedCharacter.m_Name
			+ " (Level " + m_SelectedCharacter.m_Level + ")?", 
			"Are you sure you want to delete this hero? You will not be able to retrieve it if you do.", 
			"Delete"
		);

		// The handler is removed again in OnCharacterDelete, and first here (a cancelled popup keeps
		// it), so that reopening the popup does not delete twice.
		m_DeletePopup.OnAcceptButtonClicked -= OnCharacterDelete;
		m_DeletePopup.OnAcceptButtonClicked += OnCharacterDelete;
	}

    /// <summary>
    /// Runs on accept. It unhooks itself at once and shows the loading screen without the database
    /// slider. It then reports the deletion to analytics and asks the server to delete by id; the
    /// rebuild happens in OnDeleteCharacterResponse.
    /// </summary>
    void OnCharacterDelete()
	{
		m_DeletePopup.OnAcceptButtonClicked -= OnCharacterDelete;

        m_LoadingScreen.SetActive(true);
        if (m_LoadingSliderForDatabase != null)
        {
            m_LoadingSliderForDatabase.gameObject.SetActive(false);
        }
		
		// Index 0 is SaveArray.SAVEGAME. The raw save is parsed into a throwaway PlayerData only
		// to read the level and time played for the analytics event.
		object characterjson = m_CharSaveGames[0][m_SelectedCharacter.m_Name];

        PlayerData characterData = new PlayerData();
        characterData.FromServerSerialised(characterjson.ToString());

		AppMeasurementBinding.SpiritAnimals_CharacterDeletion_CharacterDeleted(
			characterData.m_PlayerCombat.m_Level,
			(EPetSpecies)m_PaperDoll.m_CurrentPetData.m_PetIndex,
			characterData.m_CharacterStatTrackingData.m_TimePlayedInMinutes);

        // Always goes to the server manager, never the local save; Selected hides the delete
        // button for guest accounts.
        JALVIBEXServerManager.DeleteCharacter(m_SelectedCharacter.m_Id, OnDeleteCharacterResponse);
    }

    /// <summary>
    /// On success, every character and empty slot and the locked slot are destroyed, and Start runs
    /// again with m_ForceNextStart set so the list is fetched anew. On failure the loading screen
    /// is removed and, if a popup is linked, an error is shown.
    /// </summary>
    void OnDeleteCharacterResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
            for (int i = 0; i < m_CharacterSlots.Count; ++i)
            {
                Destroy(m_CharacterSlots[i].gameObject);
            }
            if (m_UnlockMessageSlot != null)
            {
                Destroy(m_UnlockMessageSlot.gameObject);
            }
            m_UnlockMessageSlot = null;
            // Counted up locally, so the freed slot is included in the value
            // ShowEmptyAndLockedSlots reads on the rebuild.
            CurrentUser.instance.m_NumEmptyCharSlots++;
            m_ForceNextStart = true;
            Start();
        }
        else
        {
            m_LoadingScreen.SetActive(false);

            if (m_Popup != null)
            {
                m_Popup.InitPopup("Could not delete character", "Error: Could not delete character for some reason, please try again", null);
            }
        }
    }

    /// <summary>
    /// Deletes a record found incomplete during display. Its reply ignores success and refetches
    /// characters either way, which starts a new display pass on whatever records remain.
    /// </summary>
    void DeleteCorruptedChracter(int a_CharID)
    {
        JALVIBEXServerManager.DeleteCharacter(a_CharID, OnDeleteCorruptedCharacterResponse);
    }

    /// <summary>
    /// Adapts the ServerResponse callback shape to the bool-only handler.
    /// </summary>
    void OnDeleteCorruptedCharacterResponse(bool a_Success, ServerResponse a_Response)
    {
        OnDeleteCorruptedCharacterResponse(a_Success);
    }

    void OnDeleteCorruptedCharacterResponse(bool a_Success)
    {
        if (!CorePersistent.Instance.IsGuestAccount)
        {
            // Call server to get characters
            JALVIBEXServerManager.GetCharacters(OnGetCharactersResponse);
        }
        else
        {
            // Call local save to get characters
            JALVIBEXLocalSaveManager.GetCharacters(OnGetCharactersResponse);
        }
    }

    /// <summary>
    /// Waits for server time, then, when Constants.LOAD_DATABASE_ASYNCHRONOUSLY is set, for the
    /// database to open. It then rebuilds every slot from scratch, so it can run again after a
    /// delete or refetch without leaving old slots behind.
    /// </summary>
    private IEnumerator WaitForServerTimeThenDisplay(Dictionary<string, object>[] charData)
    {
        while (!m_DateTimeReady)
        {
            yield return null;
        }

        if (Constants.LOAD_DATABASE_ASYNCHRONOUSLY)
        {
            while (!DatabaseManagerSpiritAnimals.IsDatabaseOpen())
            {
                yield return null;
            }
        }

		//Reset total slots
		m_TotalSlots = 0;
        if (m_CharacterSlots != null)
        {
            if (m_CharacterSlots.Count > 0)
            {
                // The predicate destroys each slot's GameObject and returns true, so every entry
                // is removed as it is destroyed.
                m_CharacterSlots.RemoveAll(
                    delegate(CharacterSlot _Component)
                    {
                        Destroy(_Component.gameObject);
                        return (true);
                    }
                    );

            }
        }
        m_CharacterSlots = new List<CharacterSlot>();

		ClearAllPersistentData();
		
		// used to select only one new item
		bool selected = false;
		
		// An empty array sends the player straight to the customiser and leaves the loading screen
		// up. Otherwise four fresh dictionaries replace the previous save data before any record
		// is read.
		if (charData.Length == 0)
		{
			JALVIBEXApplication.LoadLevelThroughBlank("scCharacterCustomiser");
		}
		else
		{
            // Save game info
            m_CharSaveGames = new Dictionary<string, object>[(int)SaveArray.COUNT] { new Dictionary<string, object>(), new Dictionary<string, object>(), new Dictionary<string, object>(), new Dictionary<string, object>() };
			
            // Loop through characters
            foreach (Dictionary<string, object> dict in charData)
			{
				// Null entries are skipped and add nothing to m_TotalSlots.
				if (dict == null)
				{
					continue;
				}

                // Missing values fall back to defaults: id -1, empty names, level -99 and bond -1.
                // Primary is true only when it is stored as 1.
                int m_CharId = DatabaseBaseObject.GetValueFromDict(dict, "id", -1, true);
                string player_name = DatabaseBaseObject.GetValueFromDict(dict, "name", string.Empty);
                bool player_primary = DatabaseBaseObject.GetValueFromDict(dict, "primary", 0) == 1 ? true : false;
                int player_level = DatabaseBaseObject.GetValueFromDict(dict, "level", -99);
                string pet_name = DatabaseBaseObject.GetValueFromDict(dict, "pet_name", string.Empty);
                string pet_type = DatabaseBaseObject.GetValueFromDict(dict, "pet_type", string.Empty);
                int bond_level = DatabaseBaseObject.GetValueFromDict(dict, "bond_level", -1);

                if (dict["avatar"] != null)
				{
                	// Get avatar for images
                    Dictionary<string, object> avatarJSONDict = dict["avatar"] as Dictionary<string, object>;
                    string m_UrlForCharThumb = DatabaseBaseObject.GetValueFromDict(avatarJSONDict, "url", string.Empty);
				}

                int combat = -1, damage = -1, crit_hit = -1, movement = -1, armor = -1;
                combat = DatabaseBaseObject.GetValueFromDict(dict, "fortitude", -1);
                damage = DatabaseBaseObject.GetValueFromDict(dict, "weapon_damage", -1);
                crit_hit = DatabaseBaseObject.GetValueFromDict(dict, "critical_hit", -1);
                movement = DatabaseBaseObject.GetValueFromDict(dict, "movement", -1);
                armor = DatabaseBaseObject.GetValueFromDict(dict, "armor", -1);

                // Check required fields
                object savegame = dict["savegame"];
                object appearance = dict["appearance"];
                object equipment_slots = dict["equipment_slots"];
                object pet_equipment_slots = dict["pet_equipment_slots"];
                object equipped_skills = dict["equipped_skills"];
                object unlocked_skills = dict["unlocked_skills"];
                object inventory = dict["inventory"];
                
                // A record lacking any of these six fields is deleted on the server if it has an
                // id. With id -1 it cannot be deleted and still goes on to build a slot.
                if (savegame == null
                    || appearance == null
                    || equipment_slots == null
                    || equipped_skills == null
                    || unlocked_skills == null
                    || inventory == null)
                {
                    Debug.LogError("********************************************************************************************\nSome character information is null! This must be an old test character, going to delete it!\n*********************************************************************************************");

                    if (m_CharId != -1)
                    {
                        DeleteCorruptedChracter(m_CharId);
                        // Ends this whole pass, including slots already built. The delete reply
                        // refetches, and the next pass destroys those slots.
                        yield break; // We deleted a character so stop evaluating dicts!
                    }
                }

                // set display time
                string updatedAt = DatabaseBaseObject.GetValueFromDict(dict, "updated_at", string.Empty);
                // updated_at is compared with m_ServerTime to build the last-online text, and the
                // same variable is then reused to hold that text.
                DateTime lastUpdatedDateTime = DateTime.Parse(updatedAt);
                string regionName = DatabaseBaseObject.GetValueFromDict(dict, "region_name", string.Empty);

                TimeSpan timeDifference = m_ServerTime - lastUpdatedDateTime;

                // Days
                int daysDifference = Mathf.FloorToInt((float)timeDifference.TotalDays);
                // Units are chosen from the largest down. For example, 50 hours gives TotalDays
                // 2.08, floored to 2, so "2 days ago". 20 hours gives 0 days, so hours are used:
                // "20 hours ago". 40 seconds gives "0 minutes ago".
                if (daysDifference == 1)
                {
                    updatedAt = "Last online 1 day ago";
                }
                else if (daysDifference > 1)
                {
                    updatedAt = "Last online " + daysDifference + " days ago";
                }
                else
                {
                    // Hours
                    int hoursDifference = Mathf.FloorToInt((float)timeDifference.TotalHours);
                    if (hoursDifference == 1)
                    {
                        updatedAt = "Last online 1 hour ago";
                    }
                    else if (hoursDifference > 1)
                    {
                        updatedAt = "Last online " + hoursDifference + " hours ago";
                    }
                    else
                    {
                        // Minutes
                        int minsDifference = Mathf.FloorToInt((float)timeDifference.TotalMinutes);
                        if (minsDifference == 1)
                        {
                            updatedAt = "Last online 1 minute ago";
                        }
                        else
                        {
                            updatedAt = "Last online " + minsDifference + " minutes ago";
                        }
                    }
                }
                
                // Four names match regardless of case. Any other name must match an enum name
                // exactly through Enum.Parse; if that throws, the lowercase names of enum values 0
                // to 32 are compared. With no match the species stays INVALID and an error is
                // logged, but the slot is still built.
                EPetSpecies tmpPetSpec = EPetSpecies.INVALID;
                if (pet_type.ToLower() == "penguin")
                {
                    tmpPetSpec = EPetSpecies.PENGUIN;
                }
                else if (pet_type.ToLower() == "tiger")
                {
                    tmpPetSpec = EPetSpecies.TIGER;
                }
                else if (pet_type.ToLower() == "fox")
                {
                    tmpPetSpec = EPetSpecies.FOX;
                }
                else if (pet_type.ToLower() == "komodo")
                {
                    tmpPetSpec = EPetSpecies.KOMODO;
                }
                else
                {
                    try
                    {
                        tmpPetSpec = (EPetSpecies)Enum.Parse(typeof(EPetSpecies), pet_type);
                    }
                    catch
                    {
                        for (int i = 0; i < 33; ++i)
                        {
                            EPetSpecies enumItem = (EPetSpecies)i;
                            if (pet_type.ToLower() == enumItem.ToString().ToLower())
                            {
                                tmpPetSpec = enumItem;
                                break;
                            }
                        }
                        if (tmpPetSpec == EPetSpecies.INVALID)
                        {
                            Debug.LogError("[" + gameObject.name + "] CharacterSelection.WaitForServerTimeThenDisplay() : Unable to parse string [" + pet_type + "] to EPetSpecies value", gameObject);
                        }
                    }
                }

                // Appearance and equipment slots are kept unparsed here; Selected parses them when
                // this slot is picked.
                CharacterSlotDisplayInfo charDisplayInfo = new CharacterSlotDisplayInfo(m_CharId, player_name, player_primary, player_level, pet_name, tmpPetSpec, appearance, equipment_slots, lastUpdatedDateTime, regionName);

                Texture petTexture;
                // A species without a GUI icon is only logged; the slot uses whatever texture the
                // out parameter was given.
                if (!PetDataUtility.GetGUIIconForSpecies(tmpPetSpec, out petTexture))
                {
                    Debug.LogError("[" + gameObject.name + "] ---- Don't forget to link new GUI icons!", gameObject);
                }
                // Unlocked skills are parsed here only to read the player class for the slot
                // label.
                PlayerBaseCombatData combatData = null;
                if (unlocked_skills != null)
                {
                    combatData = new PlayerBaseCombatData();
                    combatData.ServerSetUnlockedSkillsFromJSON(unlocked_skills.ToString());
                }

                CharacterSlot loadedChar = InstantiateCharacterSlot(
                    CharacterSlotType.HAS_CHAR,
                    player_name,
                    "Level " + player_level.ToString(),
                    (EPlayerClass)combatData.m_PlayerClass,
                    updatedAt,
                    null,
                    petTexture,
                    m_CharId,
                    charDisplayInfo);

                // Keyed by player name, so two characters with the same name make Add throw and
                // end this pass.
                m_CharSaveGames[0].Add(player_name, savegame);
                m_CharSaveGames[1].Add(player_name, equipped_skills);
                m_CharSaveGames[2].Add(player_name, unlocked_skills);
                m_CharSaveGames[3].Add(player_name, inventory);
                
                // get the slot colours
                if (string.IsNullOrEmpty(m_NormalSprite))
                {
                    // Sprite names are taken from the first built slot's button, before any click,
                    // so Selected can later restore the normal, hover and pressed looks when
                    // recolouring.
                    UIImageButton uiImgButton = loadedChar.GetComponent<UIImageButton>();
                    if (uiImgButton != null)
                    {
                        m_NormalSprite = uiImgButton.normalSprite;
                        m_HoverSprite = uiImgButton.hoverSprite;
                        m_PressedSprite = uiImgButton.pressedSprite;
                    }
                }
                
                m_CharacterSlots.Add(loadedChar);
				
				// Only the first valid character is clicked, which makes it the initial selection.
				if (!selected)
				{
					selected = true;				
					loadedChar.OnClick();
				}
				
				m_TotalSlots++;
			}
			
			// Empty and locked slots depend on CurrentUser's m_NumEmptyCharSlots, so they wait
			// until the user data is loaded. The loading screen stays up until then.
			while (!CurrentUser.instance.m_IsLoaded)
			{
				yield return null;
			}
			
			ShowEmptyAndLockedSlots();
			m_LoadingScreen.SetActive(false);
		}
	}

	/// <summary>
	/// Gives a medal only if this instance has not given that tag before, then remembers the tag.
	/// </summary>
	void AwardMedalIfNotAlreadyGiven(string a_MedalTag)
	{
		if( !m_AwardsAlreadyGiven.Contains(a_MedalTag) )
		{
			// Award this medal.
			MedalFramework.instance.GetMedal(a_MedalTag);
			
			// Add it to the list of already given medals.
			m_AwardsAlreadyGiven.Add(a_MedalTag);					
		}
	}
	
	/// <summary>
	/// This awards medals already earned since before medals were introduced.
	/// </summary>
	void AwardMedalsBacklog(object a_Inventory)
	{
		// Get the inventory.
		adv_InventoryManager inventoryMgr = adv_InventoryManager.m_InventManager;
		// The shared inventory manager is cleared, filled from this character's serialised
		// inventory and scanned, then cleared again at the end, so it is left empty.
		inventoryMgr.ClearInventory();
		inventoryMgr.FromSerialized(a_Inventory.ToString());
		
		// First, check for each award.
		List<adv_Container> containers = inventoryMgr.GetContainers();

		for (int containerIndex = 0; containerIndex < containers.Count; ++containerIndex)			
		{
			for (int ssIndex = 0; ssIndex < containers[containerIndex].m_ItemSlots.Count; ++ssIndex)
			{						
				adv_Item inventoryItem = containers[containerIndex].m_ItemSlots[ssIndex];
					
				if( inventoryItem != null && inventoryItem is adv_Equipment )
				{
					adv_Equipment inventoryEquip = inventoryItem as adv_Equipment;

					// Five medal tags: rare weapon, rare ranged weapon, unique weapon, unique
					// ranged weapon, and any other unique equipment. Rare items in other slots and
					// all other rarities award nothing.
					if (inventoryEquip.m_Rarity == adv_ItemStructs.Rarity.RARE)
					{
						if (inventoryEquip.m_Slot == EquipmentSlot.WEAPON)
						{
							AwardMedalIfNotAlreadyGiven("SA_GAME_30");
						}
						else if( inventoryEquip.m_Slot == EquipmentSlot.RANGED_WEAPON )
						{
							AwardMedalIfNotAlreadyGiven("SA_GAME_31");
						}
					}                            
					else if (inventoryEquip.m_Rarity == adv_ItemStructs.Rarity.UNIQUE)
					{
						if (inventoryEquip.m_Slot == EquipmentSlot.WEAPON)
						{
							AwardMedalIfNotAlreadyGiven("SA_GAME_32");
						}
						else if( inventoryEquip.m_Slot == EquipmentSlot.RANGED_WEAPON )
						{
							AwardMedalIfNotAlreadyGiven("SA_GAME_33");
						}
						else
						{
							AwardMedalIfNotAlreadyGiven("SA_GAME_27");
						}
					}
				}
			}
		}
	
		// Make sure we don't accidentally overwrite the loaded save.
		inventoryMgr.ClearInventory();
	}
	
    /// <summary>
    /// Server reply. On success the response dictionary becomes a character array and is displayed.
    /// A parse exception or a failed call both go to OnCharactersGetFailed, which asks again.
    /// </summary>
    void OnGetCharactersResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
            try
            {
                Dictionary<string, object>[] charData = JALVIBEXServerManager.GetArrayOfDictFromResponseDict(a_Response.m_ResponseDict);
                Debug.Log("Get Characters Successful!");

                OnGetCharactersSuccessHandler(charData);
            }
            catch (Exception e)
            {
                Debug.LogError("An exception occured trying to parse Get Characters response. Exception: " + e.Message);

                OnCharactersGetFailed();
            }
        }
        else
        {
            Debug.LogError("Failed to get character data. Error: " + a_Response.m_Error);

            OnCharactersGetFailed();
        }
    }

    /// <summary>
    /// Same flow for the local-save reply, which carries a bare dictionary and no error text.
    /// </summary>
    void OnGetCharactersResponse(bool a_Success, Dictionary<string, object> a_ResponseDict)
    {
        if (a_Success)
        {
            try
            {
                Dictionary<string, object>[] charData = JALVIBEXServerManager.GetArrayOfDictFromResponseDict(a_ResponseDict);
                Debug.Log("Get Characters Successful!");

                OnGetCharactersSuccessHandler(charData);
            }
            catch (Exception e)
            {
                Debug.LogError("An exception occured trying to parse Get Characters response. Exception: " + e.Message);

                OnCharactersGetFailed();
            }
        }
        else
        {
            Debug.LogError("Failed to get character data. Error: Unknown");

            OnCharactersGetFailed();
        }
    }
	
    /// <summary>
    /// Public entry for a character array obtained elsewhere. Clearing m_WaitingForPreMain marks
    /// that the data has arrived before the display coroutine starts.
    /// </summary>
    public void OnGetCharactersSuccessHandler(Dictionary<string,object>[] charData)
    {
        m_WaitingForPreMain = false;
        StartCoroutine(WaitForServerTimeThenDisplay(charData));
    }

    /// <summary>
    /// Retries at once from the same source with the same callback and no attempt limit, while the
    /// loading screen stays up.
    /// </summary>
    void OnCharactersGetFailed()
    {
        Debug.LogError("OnCharactersGetFailed! Retrying...");

        // Retry if we failed to get characters
        if (!CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXServerManager.GetCharacters(OnGetCharactersResponse);
        }
        else
        {
            JALVIBEXLocalSaveManager.GetCharacters(OnGetCharactersResponse);
        }
    }
	
	void OnGetServerTimeResponse(bool a_Success, ServerResponse a_Response)
	{
        // Parse response.
        DateTime serverResponseDateTime = DateTime.MinValue;
		// On failure the time stays DateTime.MinValue and is discarded downstream; only the error
		// text matters then.
		if (a_Success)
		{
            serverResponseDateTime = JALVIBEXServerManager.ParseServerTimeFromResponseDict(a_Response.m_ResponseDict);
		}

		DoOnGetServerTimeResponse(a_Success, serverResponseDateTime, a_Response.m_Error);
	}

	/// <summary>
	/// Local-save form of the time reply, which already carries a parsed DateTime.
	/// </summary>
	void OnGetServerTimeResponse(bool a_Success, DateTime a_ResponseDateTime)
	{
		DoOnGetServerTimeResponse(a_Success, a_ResponseDateTime);
	}

	/// <summary>
	/// Shared by both time replies. Success stores the time and releases the waiting display
	/// coroutine. Failure logs and requests again from the same source, with no limit.
	/// </summary>
	void DoOnGetServerTimeResponse(bool a_Success, DateTime a_ResponseDateTime, string a_Error = null)
    {
        // Success.
        if (a_Success)
        {
            m_ServerTime = a_ResponseDateTime;
            m_DateTimeReady = true;
        }
        else
        {
			Debug.LogError("Error getting datetime from server. Retrying... Error: " + (a_Error ?? "Unknown"));
            if (!CorePersistent.Instance.IsGuestAccount)
            {
				// Retry.
                JALVIBEXServerManager.GetServerTime(OnGetServerTimeResponse);
            }
            else
            {
				// Retry.
                JALVIBEXLocalSaveManager.GetServerTime(OnGetServerTimeResponse);
            }
        }
    }

    /// <summary>
    /// Adds one empty slot per m_NumEmptyCharSlots, then a single locked slot only while the total
    /// stays below MAX_CHARACTER_SLOTS. For example, 3 characters and 2 empty slots make 5, so a
    /// locked slot follows; 6 and 2 make 8, so none does.
    /// </summary>
    void ShowEmptyAndLockedSlots()
	{
		Debug.Log("CHARACTERSELECTION: This account has " + CurrentUser.instance.m_NumEmptyCharSlots + " empty character slots!");
		Debug.Log("CHARACTERSELECTION: This account has " + m_TotalSlots + " used character slots!");
		for (int i = 0; i < CurrentUser.instance.m_NumEmptyCharSlots; ++i)
		{
			m_TotalSlots++;
			m_CharacterSlots.Add(InstantiateCharacterSlot(CharacterSlotType.EMPTY));
		}

        if (m_TotalSlots < MAX_CHARACTER_SLOTS)
        {
		    m_UnlockMessageSlot = InstantiateCharacterSlot(CharacterSlotType.LOCKED);
        }

		// Runs after all children are added, so the new slots are laid out and the panel starts at
		// its first slot.
		m_Grid.Reposition();
		m_Draggable.ResetPosition();
	}

    /// <summary>
    /// Clones the prefab under the grid at the local origin with unit scale, then initialises it by
    /// type. Only empty and character slots get m_CSelection, so a locked slot has no link back to
    /// this screen.
    /// </summary>
    CharacterSlot InstantiateCharacterSlot(CharacterSlotType a_Type, string a_Name = "", string a_Level = "", EPlayerClass a_ePlayerClass = EPlayerClass.INVALID, string a_LastOnline = "", Texture a_PlayerAvatar = null, Texture a_PetAvatar = null, int charId = -1, CharacterSlotDisplayInfo a_DisplayInfo = null)
    {
        CharacterSlot loadedChar = (CharacterSlot)GameObject.Instantiate(m_SlotPrefab);
        loadedChar.gameObject.SetActive(true);
        loadedChar.transform.parent = m_Grid.transform;
        loadedChar.transform.localPosition = Vector3.zero;
        loadedChar.transform.localScale = Vector3.one;

        if (a_Type == CharacterSlotType.LOCKED)
        {
            loadedChar.InitLocked();
        }
        else if (a_Type == CharacterSlotType.EMPTY)
        {
            loadedChar.InitEmpty(m_EmptyCount--);
            loadedChar.m_CSelection = this;
        }
        else
        {
            loadedChar.InitHasCharacter(a_PlayerAvatar, a_PetAvatar, a_Name, a_Level, a_ePlayerClass, a_LastOnline, charId);
            loadedChar.m_DisplayInfo = a_DisplayInfo;
            loadedChar.m_CSelection = this;
        }

        return loadedChar;
    }

    /// <summary>
    /// For an empty slot it shows the create prompt. For a character it loads the stored
    /// appearance, equipment and the save's CombatInfo entry into the paper doll and refreshes it.
    /// In both cases every slot is recoloured by comparing its CharId with a_DisplayInfo.m_Id.
    /// </summary>
    public void Selected(CharacterSlotDisplayInfo a_DisplayInfo, bool a_HasCharacter = true)
    {
        // The paper doll's holder is hidden first and shown again only after a character's data is
        // set, so selecting an empty slot leaves it hidden.
        m_PaperDoll.transform.parent.parent.gameObject.SetActive(false);

        if (!a_HasCharacter)
        {
            m_RightColumnNewChar.SetActive(true);
            m_RightColumnHasChar.SetActive(false);
            m_RightPlayerName.text = "Create New Character";
            m_RightPetType.text = string.Empty;
        }
        else
        {
            m_RightColumnHasChar.SetActive(true);
            m_RightColumnNewChar.SetActive(false);

            if (CorePersistent.Instance.IsGuestAccount)
            {
                m_RightColumnDeleteButton.SetActive(false);
            }
            else
            {
                m_RightColumnDeleteButton.SetActive(true);
            }

            m_RightPlayerName.text = a_DisplayInfo.m_Name + " - Level " + a_DisplayInfo.m_Level;
            m_RightPetType.text = a_DisplayInfo.m_PetName + " the " + BinaryStringUtility.ToProperCase(PetDataUtility.GetNameOfSpecies(a_DisplayInfo.m_PetType) + string.Empty);

            // The save is read as a JSON object of string values. Its CombatInfo entry must exist,
            // or the lookup below throws.
            string fullData = (string)m_CharSaveGames[(int)SaveArray.SAVEGAME][a_DisplayInfo.m_Name];

            Dictionary<string, string> settings = JsonHelper.Deserialize<Dictionary<string, string>>(fullData);
            
            m_PaperDoll.transform.parent.parent.gameObject.SetActive(true);

            m_PaperDoll.m_CurrentAppearance = PlayerAppearanceData.GetFromJSON(a_DisplayInfo.m_Appearance.ToString());
            m_PaperDoll.m_PlayerEquipment = PlayerEquipmentData.GetFromJSON(a_DisplayInfo.m_EquipSlots.ToString());
            m_PaperDoll.m_PlayerCombat = PlayerBaseCombatData.ServerGetFromJSON(settings["CombatInfo"]);
            m_PaperDoll.m_CurrentPetData = new CurrentPetData();
            // The species enum value is stored as the pet index.
            m_PaperDoll.m_CurrentPetData.m_PetIndex = (int)a_DisplayInfo.m_PetType;
            m_PaperDoll.m_CurrentAppearance.m_PetScalar = a_DisplayInfo.m_PetScale;

            // A non-zero model override replaces the character name in the heading with the
            // override's enum name.
            if (m_PaperDoll.m_CurrentAppearance.m_PlayerModelOverride != 0)
            {
                string playerModelType = ((PlayerAppearanceData.CharacterModelOverride)m_PaperDoll.m_CurrentAppearance.m_PlayerModelOverride).ToString();
                m_RightPlayerName.text = playerModelType + " - Level " + a_DisplayInfo.m_Level;
            }

            m_PaperDoll.Refresh();

            this.m_SelectedCharacter = a_DisplayInfo;

            // Idle animations are started by a coroutine that waits for the paper doll to report
            // it has refreshed.
            StartCoroutine(PlayIdleAnimsWhenReady());
        }

        // re-colour slots
        foreach (CharacterSlot _Component in this.m_CharacterSlots)
        {
            UIImageButton uiImgBtn = _Component.GetComponent<UIImageButton>();

            if (uiImgBtn != null)
            {
                // The matching slot looks held down: hover sprite for all states, full opacity,
                // and collider off so it cannot be clicked again. The others return to the
                // captured sprites at 0.8 alpha and accept clicks.
                if (_Component.CharId == a_DisplayInfo.m_Id)
                {
                    uiImgBtn.normalSprite = m_HoverSprite;
                    uiImgBtn.hoverSprite = m_HoverSprite;
                    uiImgBtn.pressedSprite = m_HoverSprite;
                    uiImgBtn.target.color = Color.white;
                    uiImgBtn.GetComponent<Collider>().enabled = false;
                }
                else
                {
                    uiImgBtn.normalSprite = m_NormalSprite;
                    uiImgBtn.hoverSprite = m_HoverSprite;
                    uiImgBtn.pressedSprite = m_PressedSprite;
                    uiImgBtn.target.color = new Color(1, 1, 1, 0.8f);
                    uiImgBtn.GetComponent<Collider>().enabled = true;
                }

                // force an update
                uiImgBtn.enabled = false;
                uiImgBtn.enabled = true;
            }
        }
    }

    /// <summary>
    /// Waits each frame until the paper doll has refreshed, then plays the player and pet idle
    /// animations only if both names are non-empty.
    /// </summary>
    private IEnumerator PlayIdleAnimsWhenReady()
    {
        while (!m_PaperDoll.m_bRefreshed)
        {
            yield return null;
        }

        string strPlayerIdleAnim = m_PaperDoll.GetIdleAnimName_Player();
        string strPetIdleAnim = m_PaperDoll.GetIdleAnimName_Pet();

        if (!string.IsNullOrEmpty(strPlayerIdleAnim) && !string.IsNullOrEmpty(strPetIdleAnim))
        {
            m_PaperDoll.PlayAnim(strPlayerIdleAnim, strPetIdleAnim);
        }
    }

    /// <summary>
    /// Order matters. FromServerSerialised runs first; then the appearance, pet scale and equipment
    /// from the paper doll overwrite what it read; then skills and inventory are set. The profile
    /// is filled before SubtractBond, which measures offline time from m_LastLoggedIn.
    /// </summary>
    public void PlaySelectedChar()
	{
		object charData = m_CharSaveGames[(int)SaveArray.SAVEGAME][m_SelectedCharacter.m_Name];
        object equippedSkillData = m_CharSaveGames[(int)SaveArray.EQUIPPED_SKILLS][m_SelectedCharacter.m_Name];
        object unlockedSkillsData = m_CharSaveGames[(int)SaveArray.UNLOCKED_SKILLS][m_SelectedCharacter.m_Name];
		object inventoryData = m_CharSaveGames[(int)SaveArray.INVENTORY][m_SelectedCharacter.m_Name];

        PlayerData playerData = PersistentPlayerData.m_PlayerData;
        playerData.m_CurrentPet = m_PaperDoll.m_CurrentPetData;
        playerData.FromServerSerialised(charData.ToString());
        
        // appearance, needs to get set again, as unique visible appearance is saved in playerprefs and gets read-in last
        playerData.m_PlayerAppearance = m_PaperDoll.m_CurrentAppearance;
        // The selected character's pet scale is written to both the player data and the paper doll
        // appearance.
        playerData.m_PlayerAppearance.m_PetScalar = m_PaperDoll.m_CurrentAppearance.m_PetScalar = m_SelectedCharacter.m_PetScale;
        
        playerData.m_PlayerEquipment = m_PaperDoll.m_PlayerEquipment;

        if (equippedSkillData != null)
        {
            playerData.m_PlayerCombat.ServerSetEquippedSkillsFromJSON(equippedSkillData.ToString());
        }

        if (unlockedSkillsData != null)
        {
            playerData.m_PlayerCombat.ServerSetUnlockedSkillsFromJSON(unlockedSkillsData.ToString());
        }

        // Inventory is converted without a null check, unlike the two skill sets above.
        playerData.ServerInventoryFromJSON(inventoryData.ToString());

        // set up profile
        PlayerProfileData m_Profile = playerData.m_PlayerProfile;
        // A profile created here when missing is attached to playerData below.
        if (m_Profile == null)
        {
            m_Profile = new PlayerProfileData();
        }

        m_Profile.m_AccountName = CurrentUser.instance.Username;
        m_Profile.m_PetName = m_SelectedCharacter.m_PetName;
        m_Profile.m_PlayerName = m_SelectedCharacter.m_Name;
        m_Profile.m_CharacterId = m_SelectedCharacter.m_Id;
        m_Profile.m_LastLoggedIn = m_SelectedCharacter.m_LastUpdated;
        m_Profile.m_Region = m_SelectedCharacter.m_Region;
        playerData.m_PlayerProfile = m_Profile;
        playerData.m_LoadedFromServer = true;
        playerData.ConfirmVersionConsistency();

        // Guest accounts fire a local time request with no callback.
        if (CorePersistent.Instance.IsGuestAccount)
        {
            // Get server time
            JALVIBEXLocalSaveManager.GetServerTime(null);
        }

        SubtractBond();

		AppMeasurementBinding.SpiritAnimals_MainMenu_ReturnGame(m_PaperDoll.m_CurrentAppearance.m_PlayerIsMale);

        // Update char as active
        JALVIBEXServerManager.UpdateOnlyCharacterActiveStatus(m_Profile.m_CharacterId, OnUpdateCharacterStatusResponse);

        // The status update reply is only logged; the scene load does not wait for it.
        Helper.LoadCourtyardScene();
	}

    public void OnUpdateCharacterStatusResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
            Debug.Log("Update Character Status Successful!");
        }
        else
        {
            Debug.LogError("Failed to update character status. Error: " + a_Response.m_Error);
        }
    }

    /// <summary>
    /// Bond falls linearly with hours offline over TOTAL_BOND_LOSS_OVER_HOURS and is clamped at
    /// zero. For example, with that variable at 48 and 12 hours offline, a bond of 80 becomes 80 ×
    /// (1 − 12/48) = 60; 48 hours or more gives 0. Any exception skips the change, yet the guard is
    /// still set.
    /// </summary>
    private void SubtractBond()
    {
        if (!m_BondSubtracted)
        {
            try
            {
                TimeSpan timediff = m_ServerTime - PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_LastLoggedIn;
                float losthours = (float)timediff.TotalHours;
                float bondLossHours = (float)StaticVarAccessor.GetVariable("TOTAL_BOND_LOSS_OVER_HOURS");
                PersistentPlayerData.m_PlayerData.m_LairData.m_BondAmount *= 1.0f - (losthours / bondLossHours);
                PersistentPlayerData.m_PlayerData.m_LairData.m_BondAmount = Mathf.Max(0f, PersistentPlayerData.m_PlayerData.m_LairData.m_BondAmount);
            }
            catch (Exception)
            {
            }
            m_BondSubtracted = true;
        }
    }

    public void CreateNewChar()
	{
		JALVIBEXApplication.LoadLevelThroughBlank("scCharacterCustomiser");
	}

	void BackToMainMenu()
	{
		JALVIBEXApplication.LoadLevelThroughBlank("scMainMenu");
	}
	
	/// <summary>
	/// Same display path as a fetched list, fed with the array PreMainCharacterSelection holds.
	/// </summary>
	void LoadDataFromPreMain()
    {
        StartCoroutine(WaitForServerTimeThenDisplay(PreMainCharacterSelection.m_CharData));
	}
}
