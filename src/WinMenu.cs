/*
 * Ends a dungeon run. ShowWinScreen pauses time, stops player movement and marks the dungeon
 * finished. On death it opens a retry-or-abandon popup; on success it awards quest medals, grants
 * skill rewards by level, hides the listed objects, posts playtime and kills, and saves.
 * UpdateAndSave shows a saving popup that a coroutine hides once the server manager has no pending
 * requests. The defeat handlers show a loading screen, resume time and unhook themselves before
 * retrying or going to the courtyard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WinMenu : MonoBehaviour
{
    /// <summary>
    /// Objects hidden on success and shown again by UnPause.
    /// </summary>
    public List<GameObject> m_ThingsToHide;
    public GameObject m_WinMenuPanel;
    public QuestItemList m_QuestItemList;
    public SkillRewardDisplay m_SkillDisplay;
    public GameObject m_NoSkillReward;

    /// <summary>
    /// Raised through WinScreenClosedEvent, both by CloseWinScreen and by abandoning the quest
    /// after defeat.
    /// </summary>
    public event System.Action WinScreenClosed;

    public GameObject m_SavingMiniPopup;

    /// <summary>
    /// Both start hidden; ShowWinScreen shows the panel, and only a found skill reward shows the
    /// skill display.
    /// </summary>
    void Start()
    {
        m_SkillDisplay.gameObject.SetActive(false);
        m_WinMenuPanel.SetActive(false);
    }

	public void ShowWinScreen(bool isDead)
    {
        // Time is paused for both outcomes; it is resumed in CloseWinScreen or in the defeat
        // handlers.
        scrTimeKeeper.Instance.PauseTime();
        // Movement is stopped only if a PlayerCombatant is found in the scene.
        PlayerCombatant _PlayerCombatant = FindObjectOfType(typeof(PlayerCombatant)) as PlayerCombatant;
        if(_PlayerCombatant != null)
        {
            _PlayerCombatant.ToggleMovement(false, true);
        }
        DungeonStateManager.instance.DungeonFinished();

        if (isDead)
        {
            // Failed level for MEDAL1_8
            MedalFramework.instance.GetMedal("SA_GAME_2");
            
            // On death the rest of this method does not run: there are no rewards and no save from
            // here.
            ShowRetryPopup();
        }
        else
        {
            Debug.LogWarning("Quest Completed - trying to send out medal requests");

            PersistentPlayerData.m_PlayerData.m_PlayerCombat.QuestCompleted();

            int level = DungeonStateManager.instance.LvlStartDungeon;

            m_WinMenuPanel.SetActive(true);
            m_QuestItemList.Reset(true, isDead);

            MedalFramework.instance.GetMedal("SA_GAME_4");
            // Exactly one tier medal per win: one for Tier5, one for Tier4 and a third for every
            // other tier.
            if (QuestManager.m_Instance.GetMainQuest().GetActiveTier() == QuestTier.Tier5)
            {
                MedalFramework.instance.GetMedal("SA_GAME_7");
            }
            else if (QuestManager.m_Instance.GetMainQuest().GetActiveTier() == QuestTier.Tier4)
            {
                MedalFramework.instance.GetMedal("SA_GAME_6");
            }
            else
            {
                MedalFramework.instance.GetMedal("SA_GAME_5");
            }

            DatabaseQuest _MainQuest = QuestManager.m_Instance.GetMainQuest();
            // Stored Tier 5 completions for this series plus two, capped at 40 on the next line.
            // For example, 8 stored completions give 10.
            int _QuestsCompleted = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetTier5QuestsCompletedForSeries(_MainQuest.GetSeries()) + 2; //Add two more for the two we didn't have logic for at the start
            int _MaxTier5QuestsCompleted = Mathf.Min(_QuestsCompleted, 40);
            if (_MainQuest.GetActiveTier() == QuestTier.Tier5)
            {
                // Now sending this when player gets to level 38
                if (_MaxTier5QuestsCompleted >= 38)
                {
                    // The medal framework gets this medal only from 38 upward, but the account
                    // post below is sent on every Tier 5 win; both carry the capped count minus
                    // two, for example 10 becomes 8.
                    MedalFramework.instance.GetMedal("SA_GAME_18", _MaxTier5QuestsCompleted - 2);
                }
                // Send cheevo to account
                if (!CorePersistent.Instance.IsGuestAccount) {
                    JALVIBEXServerManager.StartMedalPostRequest ("SA_GAME_18", _MaxTier5QuestsCompleted - 2);
                } else {
                    JALVIBEXLocalSaveManager.StartMedalPostRequest ("SA_GAME_18", _MaxTier5QuestsCompleted - 2);
                }
            }

            // Milestone medals are given at 10, 15 and so on up to 40 in steps of five; 5 is
            // excluded by the > 5 test, and other counts get nothing. For example, 8 stored
            // completions give 10, which yields SA_GAME_34.
            if (_MainQuest.GetActiveTier() == QuestTier.Tier5 && _MaxTier5QuestsCompleted % 5 == 0 && _MaxTier5QuestsCompleted > 5)
            {
                if(_MaxTier5QuestsCompleted == 10)
                {
                    MedalFramework.instance.GetMedal("SA_GAME_34");
                }
                else if (_MaxTier5QuestsCompleted == 15)
                {
                    MedalFramework.instance.GetMedal("SA_GAME_35");
                }
                else if (_MaxTier5QuestsCompleted == 20)
                {
                    MedalFramework.instance.GetMedal("SA_GAME_36");
                }
                else if (_MaxTier5QuestsCompleted == 25)
                {
                    MedalFramework.instance.GetMedal("SA_GAME_37");
                }
                else if (_MaxTier5QuestsCompleted == 30)
                {
                    MedalFramework.instance.GetMedal("SA_GAME_38");
                }
                else if (_MaxTier5QuestsCompleted == 35)
                {
                    MedalFramework.instance.GetMedal("SA_GAME_39");
                }
                else if (_MaxTier5QuestsCompleted == 40)
                {
                    MedalFramework.instance.GetMedal("SA_GAME_40");
                }
            }

            // From here on, both variables hold the player's level capped at 40, not quest counts.
            _QuestsCompleted = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
            _MaxTier5QuestsCompleted = Mathf.Min(_QuestsCompleted, 40);
            // A level-up means the current level is above the level recorded when the dungeon
            // started.
            bool _DidLevelUp = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level > DungeonStateManager.instance.LvlStartDungeon;
            bool hasAllSkills = true;
            // At capped level 39 with exactly 31 skills unlocked, no skill is granted; the flow
            // falls through to the level-up branch that sets m_LegendaryUnlocked.
            if (_MaxTier5QuestsCompleted == 39 && PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetNumSkillsWeHaveUnlocked() == 31)
            {
                hasAllSkills = false;
            }
            if (_DidLevelUp && hasAllSkills)
            {
                // Level 5 and any level that is not a multiple of 5 earn a skill; 10, 15 and so on
                // up to 40 get the legendary unlock instead. Because the level is capped at 40,
                // any higher level also lands in the else branch.
                if (_MaxTier5QuestsCompleted == 5 || _MaxTier5QuestsCompleted % 5 != 0)
                {
                    int _NumOfSkillsWeShouldHave = 0;
                    // Counts the skill-earning levels from 2 up to, but not including, the current
                    // level. For example, level 12 counts 2 to 9 and 11, giving 9; level 5 counts
                    // 2 to 4, giving 3.
                    for (int i = 2; i < _MaxTier5QuestsCompleted; i++) //current level is less than, but play ends on exactly the level.
                    {
                        if (i == 5 || i % 5 != 0) //order of & matters.  Hopefully we never try to call the function with the level zero.
                        {
                            _NumOfSkillsWeShouldHave++;
                        }
                    }

                    // An empty Key means no skill is available, so the display stays hidden and no
                    // medal is given; the top-up loop below still runs.
                    var _SkillFound = SkillRewardsManager.instance.GetNextAvailableSkill();
                    if(!string.IsNullOrEmpty(_SkillFound.Key))
                    {
                        m_NoSkillReward.SetActive(false);
                        m_SkillDisplay.gameObject.SetActive(true);
                        Debug.LogWarning("New Skill OBTAINED = " + _SkillFound.Key + ", Level = level " + (_SkillFound.Value + 1).ToString());
                        // Unlocks the skill at the returned level index; the label shows that
                        // index plus one.
                        PersistentPlayerData.m_PlayerData.m_PlayerCombat.SetAttainedSkill(_SkillFound.Key, _SkillFound.Value, true);
                        m_SkillDisplay.m_SkillDescription.text = SkillRewardsManager.instance.GetSkillNameFromTag(_SkillFound.Key) + ": Level " + (_SkillFound.Value + 1).ToString();
                        m_SkillDisplay.m_Icon.spriteName = SkillRewardsManager.instance.GetSpriteNameFromTag(_SkillFound.Key);
                        m_SkillDisplay.m_Icon.depth = 5;
                        //Equip the new ability if its slot is empty
                        m_SkillDisplay.m_DBSkill = DatabaseManagerSpiritAnimals.m_DatabaseData.GetSkillByTag(_SkillFound.Key);
                        // The skill type's integer value indexes m_EquippedSkills, giving one slot
                        // per type. The new skill fills that slot only if it is empty, and is then
                        // removed from the not-yet-equipped list.
                        int skillType = (int)m_SkillDisplay.m_DBSkill.GetSkillType();
                        if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[skillType] == string.Empty) {
                            PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[skillType] = _SkillFound.Key;
                            if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains(_SkillFound.Key))
                                PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Remove(_SkillFound.Key);
                        }
                        // Grab proper medal when skill is obtained
                        if(m_SkillDisplay.m_DBSkill.GetSkillType() == DatabaseSkill.SkillType.ANIMAL)
                        {
                            MedalFramework.instance.GetMedal("SA_GAME_22");
                        }
                        else if (m_SkillDisplay.m_DBSkill.GetSkillType() == DatabaseSkill.SkillType.DEFENSIVE)
                        {
                            MedalFramework.instance.GetMedal("SA_GAME_20");
                        }
                        else if (m_SkillDisplay.m_DBSkill.GetSkillType() == DatabaseSkill.SkillType.OFFENSIVE)
                        {
                            MedalFramework.instance.GetMedal("SA_GAME_19");
                        }
                        else if (m_SkillDisplay.m_DBSkill.GetSkillType() == DatabaseSkill.SkillType.POTION)
                        {
                            MedalFramework.instance.GetMedal("SA_GAME_21");
                        }
                        else
                        {
                            Debug.LogError("[" + gameObject.name + "] : WinMenu.ShowWinScreen() : Can not get medal for unknown skill type!", gameObject);
                        }
                    }

                    //Second Loop & Adding a skill if we were missing some
                    int _LocalNumOfSkillsCurrent = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetNumSkillsWeHaveUnlocked();

                    //start from the current number of skills, as we've already unlocked one above
                    for (int i = _LocalNumOfSkillsCurrent; i < _NumOfSkillsWeShouldHave; i++)
                    {
                        // Top-up loop that runs once per missing skill, from the unlocked count
                        // (which already includes the skill above) up to the expected count. For
                        // example, 9 expected with 7 unlocked makes two more calls. A call that
                        // returns an empty Key grants nothing but still uses up an iteration.
                        var _SkillFoundLocal = SkillRewardsManager.instance.GetNextAvailableSkill();
                        if (!string.IsNullOrEmpty(_SkillFoundLocal.Key))
                            PersistentPlayerData.m_PlayerData.m_PlayerCombat.SetAttainedSkill(_SkillFoundLocal.Key, _SkillFoundLocal.Value, true);
                    }
                }
                else
                {
                    // Milestone level: no skill is given; the legendary flag is set and the
                    // no-reward marker shown instead.
                    PersistentPlayerData.m_PlayerData.m_TutorialData.m_LegendaryUnlocked = true;
                    m_NoSkillReward.SetActive(true);
                }
            }
            else if(_DidLevelUp)
            {
                // Reached on a level-up only when skill granting was blocked by the level 39 with
                // 31 skills case.
                PersistentPlayerData.m_PlayerData.m_TutorialData.m_LegendaryUnlocked = true;
                m_NoSkillReward.SetActive(true);
            }
            else
            {
                // No level was gained this run, so there is no reward.
                m_NoSkillReward.SetActive(true);
            }

            // Null entries are skipped while hiding.
            foreach(GameObject go in m_ThingsToHide)
            {
                if (go != null)
                {
                    go.SetActive(false);
                }
            }

            // Saving happens only on the success path.
            UpdateAndSave();
        }
    }

    protected void UpdateAndSave()
    {
        // Increments the Tier 5 completion count for the main quest's series before saving, so the
        // next ShowWinScreen reads the updated count.
        if (QuestManager.m_Instance.GetIsMainQuestCompleted() && QuestManager.m_Instance.GetMainQuest().GetActiveTier() == QuestTier.Tier5)
        {
            Debug.LogWarning("QuestManager::OnDungeonDestroyed() - just completed tier 5 quest");
            PersistentPlayerData.m_PlayerData.m_PlayerCombat.IncreaseTier5QuestCompleted(QuestManager.m_Instance.GetMainQuest().GetSeries());
        }

        //increase the total playtime and total kills
        if (Helper.IsUsingServer)
        {
            DungeonStateManager _DungeonStateManager = DungeonStateManager.instance;

            // Guests post to the local save manager and other accounts to the server manager; both
            // use the response callback below.
            if (!CorePersistent.Instance.IsGuestAccount) {
                JALVIBEXServerManager.UpdateProfileDungeon(_DungeonStateManager.GetTotalPlayTime(), _DungeonStateManager.GetTotalEnemiesDefeated(), OnUpdateProfileDungeonResponse);
            } else {
                JALVIBEXLocalSaveManager.UpdateProfileDungeon(_DungeonStateManager.GetTotalPlayTime(), _DungeonStateManager.GetTotalEnemiesDefeated(), OnUpdateProfileDungeonResponse);
            }
            // The totals posted are the ones the next quest of the session adds to; this quest's count
            // is handed to them, so a foe falling after the win counts once.
            DungeonStateManager.m_TotalPlayTime = _DungeonStateManager.GetTotalPlayTime();
            DungeonStateManager.m_TotalEnemiesDefeated = _DungeonStateManager.GetTotalEnemiesDefeated();
            _DungeonStateManager.m_DungeonEnemiesDefeated = 0;

            //record local times played before the save happens
            PersistentPlayerData.m_PlayerData.m_CharacterStatTrackingData.m_TimePlayedInMinutes += _DungeonStateManager.GetTotalDungeonTimeMinutes();
        }

        // Saves after the dungeon minutes have been added above, so this save includes them.
        PersistentPlayerData.m_PlayerData.SaveToFile(true);

		if (null != m_SavingMiniPopup)
		{
			m_SavingMiniPopup.SetActive(true);
		}

		// The popup stays up until CheckDoneSaving finds no pending server requests.
		StartCoroutine(CheckDoneSaving());
    }

	/// <summary>
	/// The two overloads let one name serve callbacks with and without a ServerResponse; C# picks
	/// the overload that matches each save manager's delegate type. Success needs no action, and
	/// failure is only logged.
	/// </summary>
	void OnUpdateProfileDungeonResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
		}
		else
		{
			Debug.LogError("Update Profile Dungeon call failed. Error: " + a_Response.m_Error);
		}
	}

    void OnUpdateProfileDungeonResponse(bool a_Success)
    {
        if (a_Success)
        {
        }
        else
        {
            Debug.LogError("Update Profile Dungeon call failed. Error: Unknown");
        }
    }

    // Function to check if the player leveled past a point where we need to give a skill in the multiplayer modes.
    public static void LevelledUpSkillCheck(int a_CurrentLevel)
    {
        // Same level rules as the win screen, but without the display, the medals or the level-up
        // check. At a skill-earning level, one skill is granted and any shortfall is topped up; at
        // a multiple of 5 other than 5, including any level of 40 or more, the legendary flag is
        // set instead. For example, level 12 expects 9 skills.
        int _MaxTier5QuestsCompleted = Mathf.Min(a_CurrentLevel, 40);
        if (_MaxTier5QuestsCompleted == 5 || _MaxTier5QuestsCompleted % 5 != 0)
        {
            int _NumOfSkillsWeShouldHave = 0;
            for (int i = 2; i < _MaxTier5QuestsCompleted; i++) //current level is less than, but play ends on exactly the level.
            {
                if (i == 5 || i % 5 != 0) //order of & matters.  Hopefully we never try to call the function with the level zero.
                {
                    _NumOfSkillsWeShouldHave++;
                }
            }

            // Read before the grant and incremented only if a skill is found, so the top-up loop
            // starts from the actual count. For example, 7 unlocked plus one found gives 8, so
            // with 9 expected one more call is made.
            int _LocalNumOfSkillsCurrent = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetNumSkillsWeHaveUnlocked();

            var _SkillFound = SkillRewardsManager.instance.GetNextAvailableSkill();
            if (!string.IsNullOrEmpty(_SkillFound.Key))
            {
                PersistentPlayerData.m_PlayerData.m_PlayerCombat.SetAttainedSkill(_SkillFound.Key, _SkillFound.Value, true);
                _LocalNumOfSkillsCurrent++;
            }

            for (int i = _LocalNumOfSkillsCurrent; i < _NumOfSkillsWeShouldHave; i++)
            {
                var _SkillFoundLocal = SkillRewardsManager.instance.GetNextAvailableSkill();
                if (!string.IsNullOrEmpty(_SkillFoundLocal.Key))
                    PersistentPlayerData.m_PlayerData.m_PlayerCombat.SetAttainedSkill(_SkillFoundLocal.Key, _SkillFoundLocal.Value, true);
            }
        }
        else
        {
            PersistentPlayerData.m_PlayerData.m_TutorialData.m_LegendaryUnlocked = true;
        }
    }

    private void ShowRetryPopup()
    {
        // Skipped while the popup is already showing, so the end-quest submission and the handler
        // subscriptions are not repeated.
        if(!m_QuestItemList.m_SimplePopupDisplay.gameObject.activeInHierarchy)
        {
            DungeonStateManager.instance.SubmitEndQuest(false);
        
            m_QuestItemList.m_SimplePopupDisplay.InitPopup("Quest Failed","Your health is dwindling and you must retreat!","Retry","Abandon Quest");
            m_QuestItemList.m_SimplePopupDisplay.OnAcceptButtonClicked += OnDefeatedAccept;
            m_QuestItemList.m_SimplePopupDisplay.OnCancelButtonClicked += OnDefeatedCancel;
        }
    }

    private void OnDefeatedAccept()
    {
        StartCoroutine(OnDefeatedAcceptDelayed());
    }

    private IEnumerator OnDefeatedAcceptDelayed()
    {
        // The loading screen is shown first, and two frames are yielded before time resumes and
        // the retry starts; NotifyLoadingComplete closes it using the same ID.
        int _LoadingScreenID = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.DownloadingFiles);

        yield return null;
        yield return null;

        scrTimeKeeper.Instance.ResumeTime();
        // Both handlers are removed, whichever button was pressed.
        m_QuestItemList.m_SimplePopupDisplay.OnAcceptButtonClicked -= OnDefeatedAccept;
        m_QuestItemList.m_SimplePopupDisplay.OnCancelButtonClicked -= OnDefeatedCancel;
        QuestManager.m_Instance.RetryDungeon();

        LoadingScreen.NotifyLoadingComplete(_LoadingScreenID);
    }

    private void OnDefeatedCancel()
    {
        StartCoroutine(OnDefeatedCancelDelayed());
    }

    /// <summary>
    /// Abandon path: like the retry path, but it raises WinScreenClosed and loads the courtyard
    /// instead of retrying.
    /// </summary>
    private IEnumerator OnDefeatedCancelDelayed()
    {
        int _LoadingScreenID = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.DownloadingFiles);

        yield return null;
        yield return null;

        scrTimeKeeper.Instance.ResumeTime();
        m_QuestItemList.m_SimplePopupDisplay.OnAcceptButtonClicked -= OnDefeatedAccept;
        m_QuestItemList.m_SimplePopupDisplay.OnCancelButtonClicked -= OnDefeatedCancel;
        WinScreenClosedEvent();
        Helper.LoadCourtyardScene();

        LoadingScreen.NotifyLoadingComplete(_LoadingScreenID);
    }

    /// <summary>
    /// Undoes the success display: every listed object is shown again, the panel is hidden and the
    /// quest item list is cleared; time is not resumed here.
    /// </summary>
    public void UnPause()
    {
        foreach(GameObject _GameObject in m_ThingsToHide)
        {
            _GameObject.SetActive(true);
        }

        m_WinMenuPanel.SetActive(false);
        m_QuestItemList.ClearItems();
    }

    private IEnumerator CheckDoneSaving()
    {
        // Polls once per frame until the server manager reports no pending requests.
        while (JALVIBEXServerManager.HasPendingServerRequests())
        {
            yield return null;
        }

        if (null != m_SavingMiniPopup)
		{
			m_SavingMiniPopup.SetActive(false);
		}
    }

    /// <summary>
    /// Listeners are notified first; then time resumes, the dialogue speak count is reset and the
    /// courtyard loads.
    /// </summary>
    public void CloseWinScreen()
    {
        WinScreenClosedEvent();
        scrTimeKeeper.Instance.ResumeTime();
        adv_DialogueManager.ResetSpeakCount();
        Helper.LoadCourtyardScene();
    }

    public void WinScreenClosedEvent()
    {

        // The null check avoids invoking the event when nothing has subscribed.
        if (WinScreenClosed != null)
        {
            WinScreenClosed();
        }
    }
}
