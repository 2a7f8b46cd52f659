/*
 * Runs a developer cheat panel whose button handlers edit the persisted player data directly. The
 * panel opens from a button, which is shown only in builds with the CHEATS define, or when a
 * password is typed anywhere. Each handler reads or writes PersistentPlayerData.m_PlayerData, may
 * post a message through MessageManager, and reports the result through SetLogText. Opening the
 * panel in the dungeon or room scene pauses time through scrTimeKeeper, and CloseCheatMenu resumes
 * it in those same scenes. The item search, skill cheat and character override windows are plain
 * GameObjects shown and hidden here, and their own scripts reach back through the static instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheatManager : MonoBehaviour
{
    /// <summary>
    /// Button that opens the panel; it may be left unassigned, because Start checks it for null
    /// before touching it.
    /// </summary>
    public UIButton m_EnableCheatMenu;
    public GameObject m_CheatMenu;
    public UICheckbox m_GodModeButton;

    /// <summary>
    /// Static, so it outlives this component; it is set true in Start only for builds with the
    /// CHEATS define and is never reset in this class.
    /// </summary>
    public static bool m_IsEnabled = false;

    public UILabel m_LogLabel;
    /// <summary>
    /// Gold added per press of AddMoneyPressed; 10000 unless changed in the Inspector.
    /// </summary>
    public int m_GoldToGain = 10000;
    /// <summary>
    /// Greenheart tokens added per press of AddTokensPressed.
    /// </summary>
    public int m_TokensToGain = 100;
    /// <summary>
    /// Flipped by HighLootPressed; this class only toggles and reports it.
    /// </summary>
    public bool m_HighLootMode = false;
    public GameObject m_ItemSearchWindow;
    public GameObject m_SkillCheatsWindow;
    public GameObject m_CharacterOverrideWindow;
    /// <summary>
    /// Static flag toggled by ToggleCombatDebugging, which also writes it to SecurePlayerPrefs.
    /// </summary>
    public static bool m_DebugCombatInfo;

    /// <summary>
    /// The typed sequence that opens the panel from Update; it is matched case-sensitively against
    /// raw keyboard input.
    /// </summary>
    private const string CHEAT_PASSWORD = "IMJANEDOE";
    /// <summary>
    /// Keystrokes gathered since the last match or since the component was last disabled.
    /// </summary>
    private string m_CheatEnteredString;
    private static CheatManager _instance = null;

    /// <summary>
    /// Returns the instance recorded in Awake, or searches the scene if asked for before any Awake
    /// ran; it stays null if no CheatManager exists.
    /// </summary>
    public static CheatManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (CheatManager)FindObjectOfType(typeof(CheatManager));
            }
            return _instance;
        }
    }

    private void Awake()
    {
        // Each Awake overwrites the cached reference, so the most recently awakened manager wins.
        _instance = this;
    }

    private void Start()
    {
        // The panel always starts closed, whatever state the scene was saved in.
        m_CheatMenu.SetActive(false);
        if (m_EnableCheatMenu != null)
        {
            // Hidden by default; only builds with the CHEATS define show the open button and mark
            // cheats as enabled.
            m_EnableCheatMenu.gameObject.SetActive(false);
            if (jalvibexBuildHelper.HasDefine("CHEATS"))
            {
                m_IsEnabled = true;
                m_EnableCheatMenu.gameObject.SetActive(true);
            }
        }
    }

    private void OnDisable()
    {
        // Dropping partial input here means a password half-typed before a disable cannot be
        // finished after re-enabling.
        m_CheatEnteredString = string.Empty;
    }

    private void OnEnable()
    {
        if (m_CharacterOverrideWindow != null)
        {
            // The appearance override window is closed each time this component is enabled.
            m_CharacterOverrideWindow.SetActive(false);
        }
    }

    private void Update()
    {
        // Input.inputString holds the characters typed this frame, which may be several or none.
        string inputString = Input.inputString;
        if (!string.IsNullOrEmpty(inputString))
        {
            m_CheatEnteredString += inputString;
            // EndsWith lets any earlier keystrokes come before the password; for example, typing
            // abc and then the password still matches.
            if (m_CheatEnteredString.EndsWith(CHEAT_PASSWORD))
            {
                EnableCheatMenu();
                // Clearing starts matching from scratch, so the password must be typed in full
                // again to reopen the panel.
                m_CheatEnteredString = string.Empty;
            }
        }
    }

    public void EnableCheatMenu()
    {
        // Only the dungeon and room scenes are paused; in other scenes the panel opens over a
        // running game.
        if (JALVIBEXApplication.loadedLevelName == "scGameLevel_Dungeon" || JALVIBEXApplication.loadedLevelName == "scGameLevel_Room")
        {
            //Pause the player.       
            PlayerCombatant playController = FindObjectOfType(typeof(PlayerCombatant)) as PlayerCombatant;
            // Queued mouse orders are cancelled before time is paused.
            playController.CancelMouseInputOrders();

            //Pause the game.
            scrTimeKeeper.Instance.PauseTime();
        }

        m_CheatMenu.SetActive(true);
        // Resets the log label each time the panel opens.
        SetLogText("LOG:");
    }

    public void CloseCheatMenu()
    {
        // Resumes only in the same two scenes that EnableCheatMenu pauses, so pause and resume
        // stay paired as long as the scene has not changed while the panel was open.
        if (JALVIBEXApplication.loadedLevelName == "scGameLevel_Dungeon" || JALVIBEXApplication.loadedLevelName == "scGameLevel_Room")
        {
            scrTimeKeeper.Instance.ResumeTime();
        }

        m_CheatMenu.SetActive(false);
    }

    public void ToggleCombatDebugging()
    {
        m_DebugCombatInfo = !m_DebugCombatInfo;
        SetLogText("LOG: Combat debugging is now: " + m_DebugCombatInfo.ToString());
        // Stored as 1 for on and 0 for off.
        SecurePlayerPrefs.SetInt("CombatDebug", m_DebugCombatInfo ? 1 : 0);
    }

    //####################################################################################
    //###CHARACTER

    //CHANGE LEVEL
    public void AddMoneyPressed()
    {
        // Adds m_GoldToGain through AddGold rather than writing the field, then reports the same
        // amount on screen and in the log.
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGold(m_GoldToGain, true);

        // MessageManager.Instance() is tested first, so the on-screen message is skipped in scenes
        // without a message manager while the log line still appears.
        if (MessageManager.Instance())
            MessageManager.Instance().Submit("You have received " + m_GoldToGain +
            " gold for your efforts.", false);

        SetLogText("You have received " + m_GoldToGain + " gold for your efforts.");
    }

    public void HighLootPressed()
    {
        m_HighLootMode = !m_HighLootMode;
        if (MessageManager.Instance())
            MessageManager.Instance().Submit("Toggled High Loot to " + m_HighLootMode, false);

        SetLogText("Toggled High Loot to " + m_HighLootMode);
    }

    public void AddTokensPressed()
    {
        // Tokens go through AddGreenheartTokens in the same way that gold goes through AddGold.
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGreenheartTokens(m_TokensToGain, true);

        if (MessageManager.Instance())
            MessageManager.Instance().Submit("You have received " + m_TokensToGain +
            " tokens for your efforts.", false);

        SetLogText("You have received " + m_TokensToGain + " tokens for your efforts.");
    }

    public void AddLevelPressed()
    {
        int oldLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        // At or above Constants.MAX_LEVEL nothing is added, and only the log explains why.
        if (oldLevel >= Constants.MAX_LEVEL)
        {
            SetLogText("Sorry, I can't level you up any more, you're at (or greater than) the level cap of Level " +
                           oldLevel + "!");
        }
        else
        {
            int currLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
            // Adds one more than GetAdditionalExpToLevel reports for the current level; for
            // example, a reported 500 gives 501 EXP.
            int expToLevelUp = PlayerBaseCombatData.GetAdditionalExpToLevel(currLevel) + 1;
            PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddExp(expToLevelUp, true);
            // The new level is read back after AddExp rather than computed as oldLevel plus one,
            // so the message shows whatever level AddExp produced.
            int levelnow = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;

            if (MessageManager.Instance())
                MessageManager.Instance().Submit("You have levelled up from level " + oldLevel +
                " to level " + levelnow + "!", false);

            SetLogText("You have levelled up from level " + oldLevel + " to level " + levelnow + "!");
        }
    }

    public void DropLevelPressed()
    {
        int oldLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        // Level 1 is the floor, so there is no level to drop to.
        if (oldLevel == 1)
        {
            SetLogText("Sorry, I can't level you down any more, you're at level 1!");
        }
        else
        {
            // Writes the total EXP for the level below straight into m_CurrentEXP, bypassing
            // AddExp; for example, dropping from level 10 sets the EXP to GetTotalExpToLevel(9).
            int incEXP = PlayerBaseCombatData.GetTotalExpToLevel(oldLevel - 1);
            PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP = incEXP;
            // Read back right after the write, so the message reports m_Level as it stands at that
            // moment.
            int levelnow = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;

            if (MessageManager.Instance())
                MessageManager.Instance().Submit("You have levelled down from level " + oldLevel +
                " to level " + levelnow + "!", false);

            SetLogText("You have levelled down from level " + oldLevel + " to level " + levelnow + "!");
        }
    }

    public void AddExpToAlmostLevelUpPressed()
    {
        //Get exp required to level up
        int playerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetExactExpRequiredToLevelUp();

        // Despite its name, playerLevel holds the EXP still needed, not a level; adding one less
        // leaves the player one point short, so 250 needed means 249 added.
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddExp(playerLevel - 1, true);

        SetLogText("You have just set your EXP to 1 point away from levelling up!");
    }

    public void GodModeTriggered()
    {
        // God mode is passed on to ButtonInputManager only in the dungeon, the room, or any
        // multiplayer scene.
        if (JALVIBEXApplication.loadedLevelName == "scGameLevel_Dungeon" ||
            JALVIBEXApplication.loadedLevelName == "scGameLevel_Room" ||
            Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any)
            )
        {
            ButtonInputManager.OnGodModeTriggered();
        }
        else
            SetLogText("Cannot use this here.");
    }

    public void FinishQuestPressed()
    {
        // make sure main quest is loaded
        if ((JALVIBEXApplication.loadedLevelName == "scGameLevel_Dungeon" || JALVIBEXApplication.loadedLevelName == "scGameLevel_Room"))
        {
            QuestManager.m_Instance.GetMainQuest().CheatCompleteQuest();
            SetLogText("Quest completed!!! Well done laddy, give yerself a good pat on the ol' back!");
        }
        else
            SetLogText("Cannot use this here");
    }

    public void GiveLevelWeapon()
    {
        // Remembers whether this method opened the database, so it closes the database again only
        // in that case and leaves an already open one as it was.
        bool wasDBClosed = false;
        if (!DatabaseManagerSpiritAnimals.IsDatabaseOpen())
        {
            DatabaseManagerSpiritAnimals.OpenDatabase();
            wasDBClosed = true;
        }

        int level = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        // Weapons are chosen by exact equipment level, capped at 40; for example, a level 55
        // player gets a level 40 weapon and a level 12 player gets a level 12 one.
        int cappedLevelForWeapons = Mathf.Min(level, 40);

        List<DatabaseWeapon> allWeapons = DatabaseManagerSpiritAnimals.m_DatabaseData.GetAllWeapons();
        List<DatabaseWeapon> cappedLevelWeapons = new List<DatabaseWeapon>();
        foreach (DatabaseWeapon currWeapon in allWeapons)
        {
            if (currWeapon.GetEQLevel() == cappedLevelForWeapons)
            {
                cappedLevelWeapons.Add(currWeapon);
            }
        }

        // Random.Range with int arguments leaves out the upper bound, so the index is chosen from
        // within the filtered list's count.
        int index = Random.Range(0, cappedLevelWeapons.Count);

        DatabaseWeapon weaponToGive = cappedLevelWeapons[index];
        // The weapon is converted to an inventory item and added by its item tag.
        adv_InventoryManager.m_InventManager.AddItem(weaponToGive.ToItem().m_ItemTag);

        if (wasDBClosed)
            DatabaseManagerSpiritAnimals.CloseDatabase();

        SetLogText("Say hello to your new shiny weapon, the " +
                       weaponToGive.GetSingularName() + ", of level " + weaponToGive.GetEQLevel() + "!");
    }

    public void ResetDailyRewardTimer()
    {
        // DateTime.MinValue is the earliest time a DateTime can hold, so the stored last reward
        // time is as old as it can be.
        PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_LastDailyReward = System.DateTime.MinValue;
        SetLogText("Reset your Daily Reward time to the beginning of time!");
    }
    //CHANGE LEVEL

    //CHANGE CLASS
    private void SwitchPlayerClass_Up() { SwitchPlayerClass(1); }
    private void SwitchPlayerClass_Down() { SwitchPlayerClass(-1); }

    private void SwitchPlayerClass(int a_iDirection)
    {
        // Any direction is clamped to -1, 0 or 1, and zero changes nothing.
        int iClampedDirection = Mathf.Clamp(a_iDirection, -1, 1);
        if (iClampedDirection == 0)
        {
            return;
        }

        int iCurrentClass = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass;
        int iNewClass = iCurrentClass + iClampedDirection;
        // Wraps within 0 to 5: class 5 stepping up becomes 0, and class 0 stepping down gives -1,
        // which the next check turns into 5.
        if (iNewClass >= 6)
        {
            iNewClass = 0;
        }

        if (iNewClass < 0)
        {
            iNewClass = 5;
        }

        PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass = iNewClass;
        // The log names both classes by casting the indices to EPlayerClass.
        SetLogText(
            "Old Player Class: " + ((EPlayerClass)iCurrentClass).ToString() +
            "\nNew Player Class: " + ((EPlayerClass)iNewClass).ToString() +
            "\nWatch out for your skills!"
        );
    }

    //CHANGE CLASS

    //CHANGE SPIRIT ANIMAL
    private void SwitchSpiritAnimal_Up() { SwitchSpiritAnimal(1); }
    private void SwitchSpiritAnimal_Down() { SwitchSpiritAnimal(-1); }

    private void SwitchSpiritAnimal(int a_iDirection)
    {
        int iClampedDirection = Mathf.Clamp(a_iDirection, -1, 1);
        if (iClampedDirection == 0)
        {
            return;
        }

        int iCurrentSpirit = PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex;
        int iNewSpirit = iCurrentSpirit + iClampedDirection;
        // Index 3 is stepped over in the current direction before wrapping: going up from 2 lands
        // on 4, and going down from 4 lands on 2.
        if (iNewSpirit == 3)
        {
            iNewSpirit += iClampedDirection;
        }

        // Wraps within 0 to 32: 32 stepping up becomes 0, and 0 stepping down becomes 32.
        if (iNewSpirit >= 33)
        {
            iNewSpirit = 0;
        }

        if (iNewSpirit < 0)
        {
            iNewSpirit = 32;
        }

        PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex = iNewSpirit;
        SetLogText(
            "Old Spirit Animal: " + ((EPetSpecies)iCurrentSpirit).ToString() +
            "\nNew Spirit Animal: " + ((EPetSpecies)iNewSpirit).ToString() +
            "\n"
        );
    }
    //CHANGE SPIRIT ANIMAL

    //CHARACTER
    //####################################################################################

    //####################################################################################
    //###CHANGE CHARACTER APPEARANCE
    private void OpenCharacterOverrideWindow()
    {
        m_CharacterOverrideWindow.SetActive(true);
    }

    private void CloseCharacterOverrideWindow()
    {
        m_CharacterOverrideWindow.SetActive(false);
    }

    private void SwitchCharacterModelDefault() { SwitchCharacterModel(PlayerAppearanceData.CharacterModelOverride.None); }
    private void SwitchCharacterModelAbeke() { SwitchCharacterModel(PlayerAppearanceData.CharacterModelOverride.Abeke); }
    private void SwitchCharacterModelMeilin() { SwitchCharacterModel(PlayerAppearanceData.CharacterModelOverride.Meilin); }
    private void SwitchCharacterModelConor() { SwitchCharacterModel(PlayerAppearanceData.CharacterModelOverride.Conor); }
    private void SwitchCharacterModelRolan() { SwitchCharacterModel(PlayerAppearanceData.CharacterModelOverride.Rolan); }

    private void SwitchCharacterModel(PlayerAppearanceData.CharacterModelOverride a_Character)
    {
        Debug.LogError("SWITCHED CHARACTER MODEL TO " + a_Character.ToString());
        // The enum is stored as its int value, and the player data is saved to file straight away.
        PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerModelOverride = (int)a_Character;
        PersistentPlayerData.m_PlayerData.SaveToFile(true);
        // In the courtyard scene the player is also respawned through the multiplayer controller,
        // provided both the player instance and its controller exist.
        if (Helper.InCourtyardScene())
        {
            if (PlayerCombatant.m_Instance != null)
            {
                if (PlayerCombatant.m_Instance.m_MultiplayerController != null)
                    PlayerCombatant.m_Instance.m_MultiplayerController.RespawnPlayer();
            }
        }
    }
    //CHANGE CHARACTER APPEARANCE

    //####################################################################################
    //SYSTEM
    public void ClearPlayerPrefs()
    {
        // Deletes every key in Unity's PlayerPrefs and writes no log message.
        PlayerPrefs.DeleteAll();
    }

    private void EnableTaggingPressed()
    {
        // Clears the measurement binding's disabled flag; DisableTaggingPressed sets it again.
        AppMeasurementBinding.m_Disabled = false;
        SetLogText("Omniture Tagging Enabled!");
    }

    private void DisableTaggingPressed()
    {
        AppMeasurementBinding.m_Disabled = true;
        SetLogText("Omniture Tagging Disabled!");
    }
    //SYSTEM
    //####################################################################################


    private void IncreaseTier5CompleteCount()
    {
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted++;
        // The level shown is the Series 1 count plus 2; for example, 3 completed reports level 5.
        SetLogText("Next Tier5 Series1 quest will be for level [" + (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2) + "].");
    }

    private void DecreaseTier5CompleteCount()
    {
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted--;
        SetLogText("Next Tier5 Series1 quest will be for level [" + (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2) + "].");
    }

    private void IncreaseTier5CompleteCountSeries2()
    {
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompletedSeries2++;
        // Series 2 adds 1 instead of 2; for example, 3 completed reports level 4.
        SetLogText("Next Tier5 Series2 quest will be for level [" + (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompletedSeries2 + 1) + "].");
    }

    private void DecreaseTier5CompleteCountSeries2()
    {
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompletedSeries2--;
        SetLogText("Next Tier5 Series2 quest will be for level [" + (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompletedSeries2 + 1) + "].");
    }

    //####################################################################################
    //START -> SKILLS
    private void RewardASkill()
    {
        // The value is used as a zero-based skill level, which is why the log adds one: a value of
        // 0 is shown as Level 1.
        KeyValuePair<string, int> toGrant = SkillRewardsManager.instance.GetNextAvailableSkill();
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.SetAttainedSkill(toGrant.Key, toGrant.Value, true, false);
        SetLogText("Earned a new skill: " + toGrant.Key + " of Level " + (toGrant.Value + 1).ToString());
    }
    //END -> SKILLS
    //####################################################################################

    //####################################################################################
    //START -> ITEMS

    //ITEMS
    private void ShowItemSearch()
    {
        m_ItemSearchWindow.SetActive(true);
    }
    //END -> ITEMS
    //####################################################################################

    private void ShowSkillCheats()
    {
        m_SkillCheatsWindow.SetActive(true);
    }

    private void ResetCurrency()
    {
        // Uses the setters to set both currencies to zero rather than subtracting amounts.
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.SetGold(0);
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.SetGreenheartTokens(0);

        SetLogText("All gold & tokens reset to 0!");
    }

    private void SetLogText(string text)
    {
        // Every report from this class goes both to the console, as a warning, and to the panel's
        // log label.
        Debug.LogWarning(text);
        m_LogLabel.text = text;
    }

    private void ResetEventAwardData()
    {
        // Runs without writing anything to the log label.
        PersistentPlayerData.m_PlayerData.CharacterUniqueEventData.Cheat_ResetAllUniqueEventData();
    }
}
