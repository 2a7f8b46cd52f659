using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// The multiplayer win menu, shown at the end of a wave.
/// </summary>
public class MultiplayerWinMenu : MonoBehaviour
{
	public UILabel m_MainHeading; // Wave 1 - Venator Defeated!
	public UITexture m_BossIcon; // The boss icon of what enemy was just defeated.

	public PlayerAwardBox[] m_PlayerAwardBoxes;
	
	// These will be handled persistently through times, we will reset these with new rewards when the new
	// boss wave completes.
	// First will be map from rewards to UIDraggablePanel list
	public UIDraggablePanel m_Draggable;
	public UIGrid m_Grid;
	public QuestRewardItem m_RewardPrefab;
	
	public UILabel m_ExpGainedLabel; // How much experience you just gained from this wave.
	public UILabel m_ExpTillNextLvlLabel; // How much experience you need till the next level.

	public Texture m_TokenIconTexture;
	
	// Next Boss
	public UILabel m_NextUpHeading; // Wave 2/3/4 incoming
	public UITexture m_NextBossIcon; // The boss icon of the next wave.

	public UITexture m_GreenIcon;
	public UITexture m_WhiteIcon;
	public UITexture m_YellowIcon;
	public UITexture m_OrangeIcon;
	public UITexture m_RedIcon;

	public ParticleSystem m_LevelUpParticles;
	public AudioSource m_ExperienceGainAudioSource;

	public Texture m_TigerIcon;
	public Texture m_FoxIcon;
	public Texture m_PenguinIcon;
	public Texture m_KomodoIcon;

	public bool m_ToShowTimeRemaining = false;

	float m_TimeRemaining = 0;
	public UILabel m_TimeLeftLabel;

	public GameObject m_AcceptButtonParent;
	public GameObject m_ReadyParent;
	public GameObject m_LevelCapPopup;

	public GameObject[] m_ToHideWhenShown;

	public SimplePopupDisplay m_SimplePopup;

	public Transform m_ProgressBarTransform;

	public UILabel m_CurrentLevelLabel;

	private bool m_IsMaxLevel = false;

	private bool m_ReadySent = false;

	public float m_MinPitch = 1.0f; // These are just kind of nice to have in the inspector.
	public float m_MaxPitch = 3.0f;
	public float m_PitchSpeedGainTime = 2.0f;

	public float m_MinExperienceGainTime = 1.0f;
	public float m_MaxExperienceGainTime = 3.0f;

	public scrGui_BarGraph m_ExperienceBar;

	void Update()
	{
		// Show the time remaining
		if (m_TimeRemaining >= 0 && m_ToShowTimeRemaining)
		{
			// Counts down only while m_TimeRemaining is not negative; HideWinMenu sets it to -1,
			// which stops the countdown and blanks the label here.
			m_TimeRemaining -= Time.deltaTime;
			string niceTimeRemaining = GetNiceTimeRemaining(m_TimeRemaining);
			m_TimeLeftLabel.text = "Next wave: [FFFFFF]" + niceTimeRemaining + "[-]";
		}
		else
		{
			m_TimeLeftLabel.text = string.Empty;
		}
	}

	public void SetReward(string a_RewardName, int a_PlayerId)
	{
		// Award boxes follow the order of m_PlayerCombatants, so box i belongs to combatant i; at
		// most four slots are searched and the first Photon ID match wins.
		for (int i = 0; i < 4; i++)
		{
			if (i < MultiplayerPhotonManager.Instance.m_PlayerCombatants.Count)
			{
				PlayerCombatant p = MultiplayerPhotonManager.Instance.m_PlayerCombatants[i];

				if (p.m_MultiplayerController.m_PhotonPlayerOwner.ID == a_PlayerId)
				{
					m_PlayerAwardBoxes[i].m_Award.text = a_RewardName;
					break;
				}
			}
		}
	}

	string GetNiceTimeRemaining(float a_Time)
	{
		// Rounds up, so 2.3 seconds left shows as "3 seconds" and the label reads "0 seconds" only
		// once the time reaches exactly zero.
		return Mathf.CeilToInt(a_Time) + " seconds";
	}

	public void ShowWinMenu(int a_WaveNum, DatabaseMultiplayerEnemySpecies a_CurrentSpecies, DatabaseMultiplayerEnemySpecies a_NextSpecies)
	{
		Debug.LogError("Showing Win Menu");

		foreach (GameObject t in m_ToHideWhenShown)
		{
			t.SetActive(false);
		}


		// Show the UITextures of the Boss.
		DatabaseEnemySubSpecies subSpcBoss = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated(a_CurrentSpecies.GetBossEnemySubSpecies()[0]);
		// a_WaveNum is zero-based, so wave index 0 is shown as "Wave 1".
		m_MainHeading.text = "Wave " + (a_WaveNum + 1).ToString() + " - [FFFFFF]" + subSpcBoss.m_SubSpeciesName + "[-] Repelled!";
		if (m_BossIcon != null)
		{
			m_BossIcon.mainTexture = subSpcBoss.m_2DAsset.Asset2DTexture;
		}

		for (int j = 0; j < 4; ++j)
		{
			if (j < MultiplayerPhotonManager.Instance.m_PlayerCombatants.Count)
			{
				PlayerCombatant playerCombatant = MultiplayerPhotonManager.Instance.m_PlayerCombatants[j];

				string playerName = playerCombatant.AccountNameModelOverride;
				string initialAwardString = "Loading...";

				// Only the host rolls a random award and sends it to the others; other clients
				// keep "Loading..." until SetReward receives the host's choice.
				if (MultiplayerPhotonManager.IsHost)
				{
					initialAwardString = DungeonStateManager.instance.GetRandomPlayerAward(playerName);
					MultiplayerPhotonManager.Instance.NotifyOthersOfPlayerReward(initialAwardString, playerCombatant.m_MultiplayerController.m_PhotonPlayerOwner.ID);
				}

				m_PlayerAwardBoxes[j].m_Parent.SetActive(true);
				m_PlayerAwardBoxes[j].m_PlayerName.text = playerName;
				m_PlayerAwardBoxes[j].m_UserId = playerCombatant.PlayerProfile.m_UserId;
				m_PlayerAwardBoxes[j].m_PhotonId = playerCombatant.m_MultiplayerController.m_PhotonPlayerOwner.ID;
				m_PlayerAwardBoxes[j].m_Award.text = initialAwardString;
				m_PlayerAwardBoxes[j].m_PlayerIcon.mainTexture = playerCombatant.m_Selfie;

				// The colour comes from the player's Photon index rather than the box slot, so a
				// player keeps the same colour across screens; any index outside 0 to 3 stays
				// white.
				int photon_id = MultiplayerPhotonManager.GetPhotonPlayerIndex(playerCombatant.m_MultiplayerController.m_PhotonPlayerOwner);
				Color desiredColour = Color.white;

				// Determine the colour our name will render out using.
				switch (photon_id)
				{
					case 0:
						desiredColour = new Color().FromHex("#00E700");

						break;
					case 1:
						desiredColour = new Color().FromHex("#00D6FF");

						break;
					case 2:
						desiredColour = new Color().FromHex("#FFA500");

						break;
					case 3:
						desiredColour = new Color().FromHex("#D47AFF");

						break;
				}

				foreach (UIWidget widget in m_PlayerAwardBoxes[j].m_Colourables)
				{
					widget.color = desiredColour;
				}

				Texture targetIconMain = Texture2D.blackTexture;

				// This texture replaces the selfie set above, so the pet icon is what stays shown;
				// if the lookup fails, whatever the out parameter returned is shown.
				if (!PetDataUtility.GetGUIIconForSpecies((EPetSpecies)playerCombatant.m_MultiplayerController.m_CurrentPetData.m_PetIndex, out targetIconMain))
				{
					Debug.LogError("[" + gameObject.name + "] Unable to get pet GUI icon!", gameObject);
				}

				m_PlayerAwardBoxes[j].m_PlayerIcon.mainTexture = targetIconMain;
			}
			else
			{
				m_PlayerAwardBoxes[j].m_Parent.SetActive(false);
			}
		}

		// Clear out all existing items.
		foreach (Transform child in m_Grid.transform)
		{
			// Destroy only takes effect at the end of the frame, so old children are still under
			// the grid during this call; the extra Reposition in FixGridDelayed runs after they
			// are gone.
			Destroy(child.gameObject);
		}


		// Based on the current level, create a list of rewards for what the dungeon is of, and then populate this as rewards which
		// you would obtain from the boss. Trigger funtions to add them to the server inventory.


		// Reward calculated:
		DatabaseItem[] rewards = MultiplayerRoomManager.Instance.RewardsForCurrentWave();

		foreach (DatabaseItem rew in rewards)
		{
			// Greenheart tokens are not turned into items; they get a hand-built token tile and
			// are credited to the token counter instead of the inventory.
			if (rew.GetItemTag() != "Greenheart_Token")
			{
				adv_Item item = rew.ToItem();
				InstantiateQuestRewardItem(m_RewardPrefab, m_Grid.transform, item);

				// The only difference between these two AddItem calls is the last argument, which
				// is true just for UNIQUE items.
				if (item.m_Rarity == adv_ItemStructs.Rarity.UNIQUE)
				{
					adv_InventoryManager.m_InventManager.AddItem(item.m_ItemTag, 1, false,
						true);
				}
				else
				{
					adv_InventoryManager.m_InventManager.AddItem(item.m_ItemTag, 1, false,
					false);
				}
			}
			else
			{
				// Display the item here
				InstantiateTokenRewardItem();

				// Grant a Greenheart token reward.
				PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGreenheartTokens(1, true);
			}
		}

		if (MultiplayerRoomManager_Base.Instance != null)
		{
			MultiplayerRoomManager_Base.Instance.ApplyAnyPendingLevelUpRewards();
		}

		int expGained = 0;

		// If the player started this dungeon at 299 and is now at 300 or above, experience is
		// clamped to the level 300 total and the level cap popup is shown once; anyone already at
		// 300 just gets the clamp and the "Maximum Level" text.
		if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= Constants.MAX_LEVEL
				&& DungeonStateManager.instance.LvlStartDungeon == 299)
		{
			// Uncapped experience progress, after 300, so we level them back down to 300.

			PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP = PlayerBaseCombatData.GetTotalExpToLevel(Constants.MAX_LEVEL);
			
			// Show Level Cap Popup!
			m_LevelCapPopup.SetActive(true);
		}
		else if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= Constants.MAX_LEVEL)
		{
			PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP = PlayerBaseCombatData.GetTotalExpToLevel(Constants.MAX_LEVEL);
			
			m_ExperienceBar.valueLabel.text = "Maximum Level";
		}
		// We are below the level cap, our current exp should be concurrent with this.

		if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level < Constants.MAX_LEVEL)
		{

			// Do exp awarding.
			expGained = MultiplayerRoomManager.Instance.GetCurrentWaveExpReward();

			PlayerCombatant.m_Instance.ReInit_Perk_AllyBonusXP();
			// Example: 1000 base experience with a multiplier of 1.5 gives 1500; the result is
			// floored, so 1001 × 1.5 also gives 1501.
			expGained = Mathf.FloorToInt(expGained * GlobalExperienceMultiplier.GetGlobalExperienceMultiplier()); // Experience is amended by the global exp multiplier

			m_ExpGainedLabel.text = expGained.ToString("N0");

			// Now apply all experience, for up to the level cap.
			adv_InventoryManager.m_InventManager.AddItem("XP_TOKEN", expGained, true, false);
			PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddExp(expGained, true);
			// Read after AddExp, so this uses the level and experience after any level-up from
			// this gain.
			int expToNextLvl = PlayerBaseCombatData.GetTotalExpToLevel(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level + 1) - PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP;

			m_ExpTillNextLvlLabel.text = expToNextLvl.ToString("N0") + " Experience until the next level";
		}
		else
		{
			m_ExpGainedLabel.text = "0";
			m_ExpTillNextLvlLabel.text = "You are at the maximum level";
		}

		// Saved after all rewards and experience are applied, so a quit during the animation below
		// keeps the rewards.
		PersistentPlayerData.m_PlayerData.SaveToFile(false);

		// NextBoss Content
		DatabaseEnemySubSpecies nextBoss = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated(a_NextSpecies.GetBossEnemySubSpecies()[0]);

		// The next wave is a_WaveNum + 2 because a_WaveNum is zero-based and refers to the wave
		// just finished.
		m_NextUpHeading.text = "Wave " + (a_WaveNum + 2).ToString() + " incoming";
		m_NextBossIcon.mainTexture = nextBoss.m_2DAsset.Asset2DTexture;

		m_GreenIcon.mainTexture = Get2DAssetOfEnemy(a_NextSpecies.GetGreenEnemySubSpecies()[0]);
		m_WhiteIcon.mainTexture = Get2DAssetOfEnemy(a_NextSpecies.GetWhiteEnemySubSpecies()[0]);
		m_YellowIcon.mainTexture = Get2DAssetOfEnemy(a_NextSpecies.GetYellowEnemySubSpecies()[0]);
		m_OrangeIcon.mainTexture = Get2DAssetOfEnemy(a_NextSpecies.GetOrangeEnemySubSpecies()[0]);
		m_RedIcon.mainTexture = Get2DAssetOfEnemy(a_NextSpecies.GetRedEnemySubSpecies()[0]);

		m_AcceptButtonParent.SetActive(true);
		m_ReadyParent.SetActive(false);
		m_ReadySent = false;

		// The menu is activated before the grid is laid out, because NGUI repositions only active
		// children.
		gameObject.SetActive(true);

		m_Grid.Reposition();
		m_Draggable.ResetPosition();

		// Start a delayed coroutine as well.
		StartCoroutine(FixGridDelayed());

		// finalExp is the total experience after this wave's gain; the coroutine subtracts
		// expGained to find where the bar starts.
		int finalExp = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP;
		// The animation always takes 5 seconds; at level 300, expGained is 0.
		StartCoroutine(ShowExperienceGainCoroutine(5, expGained, finalExp));

		// When the win menu is shown, submit the wave end.
		int waveDurationTime = Mathf.FloorToInt(scrTimeKeeper.Instance.f_time - MultiplayerRoomManager.Instance.WaveStartTime);

		DungeonStateManager.instance.SubmitMultiplayerWaveEnd(MultiplayerPhotonManager.Instance.m_PlayerCombatants.Count,
			a_WaveNum + 1, MultiplayerRoomManager.Instance.CurrentSpawnWaveSpeciesData.m_BossSpecies[0].m_SubSpeciesName,
			PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId, false, waveDurationTime);

		DungeonStateManager.instance.ResetMultiplayerOmnitureTracking();
	}

	IEnumerator FixGridDelayed()
	{
		// Waits one frame so the children destroyed above are gone and the new reward tiles are
		// counted before the grid is laid out again.
		yield return null;

		m_Grid.Reposition();
		m_Draggable.ResetPosition();
	}

	protected Texture2D Get2DAssetOfEnemy(string a_SubSpecies)
	{
		DatabaseEnemySubSpecies subSpc = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated(a_SubSpecies);
		return subSpc.m_2DAsset.Asset2DTexture;
	}

	/// <summary>
	/// Show the time remaining text on the WinMenu
	/// </summary>
	/// <param name="a_TimeToShow"></param>
	public void ShowTimeRemaining(float a_TimeToShow)
	{
		m_TimeRemaining = a_TimeToShow;
	}

	public float GetTimeRemaining()
	{
		return m_TimeRemaining;
	}

	public void ContinuePressed()
	{
		m_AcceptButtonParent.SetActive(false);
		m_ReadyParent.SetActive(true);
		m_ReadySent = true;

		MultiplayerPhotonManager.Instance.PlayerClickedReadyForNextWave();
	}

	public void InterWaveQuitButtonPressed()
	{
		m_AcceptButtonParent.SetActive(false);
		m_ReadyParent.SetActive(false);

		// Make sure things are set up in the popup.
		m_SimplePopup.OnAcceptButtonClicked -= ReallyExitMultiplayer;
		m_SimplePopup.OnCancelButtonClicked -= CancelExitMultiplayer;

		m_SimplePopup.OnAcceptButtonClicked += ReallyExitMultiplayer;
		m_SimplePopup.OnCancelButtonClicked += CancelExitMultiplayer;
		if (Helper.InMultiplayerScene())
		{
			m_SimplePopup.InitPopup("Exit Multiplayer", "Are you sure you want to exit?\nYou will lose any [FFE26E]XP[-] you've gained from this Versus match.", "Yes", "Cancel");
		}
		else
		{
			m_SimplePopup.InitPopup("Exit Multiplayer", "Are you sure you want to exit multiplayer?", "Yes", "Cancel");
		}
	}

	public void ReallyExitMultiplayer()
	{
		m_SimplePopup.OnAcceptButtonClicked -= ReallyExitMultiplayer;
		m_SimplePopup.OnCancelButtonClicked -= CancelExitMultiplayer;

		if (Helper.InMultiplayerScene())
		{
			AppMeasurementBinding.SpiritAnimals_MultiplayerPlayerQuit(
				MultiplayerPhotonManager.Instance.m_PlayerCombatants.Count,
				MultiplayerRoomManager.Instance.CurrentWaveNum + 1,
				MultiplayerRoomManager.Instance.GetCurrentWaveName,
			PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level,
				DatabaseUpdater.GetDatabaseABTestName(),
				DatabaseUpdater.GetDatabaseABIndex(),
				DatabaseUpdater.GetDatabaseABBucketName(),
				PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId);
		}

		// In case it wasn't cleared when joining a hunt.
		CourtyardNavManager.m_ForceRoomJoin = false;

		if (PhotonNetwork.connected)
		{
			PhotonNetwork.LeaveRoom();
		}

		// Clear the enemy manager
		EnemyManager.m_Instance.CleanUpEnemyManager();

		Helper.LoadCourtyardScene();
	}

	public void CancelExitMultiplayer()
	{
		m_SimplePopup.OnAcceptButtonClicked -= ReallyExitMultiplayer;
		m_SimplePopup.OnCancelButtonClicked -= CancelExitMultiplayer;

		// Popup has hidden itself, we don't need to really cancel.
		m_AcceptButtonParent.SetActive(!m_ReadySent);
		m_ReadyParent.SetActive(m_ReadySent);
	}

	public void HideWinMenu()
	{
		foreach (GameObject t in m_ToHideWhenShown)
		{
			t.SetActive(true);
		}

		gameObject.SetActive(false);

		// -1 fails the >= 0 check in Update, so the countdown stops until ShowTimeRemaining is
		// called again.
		m_TimeRemaining = -1;

		m_TimeLeftLabel.text = string.Empty;

		HoverTooltip.instance.Hide(false);

		// If the popup is active, cancel it.
		if (m_SimplePopup.Active)
		{
			m_SimplePopup.OnAcceptButtonClicked -= ReallyExitMultiplayer;
			m_SimplePopup.OnCancelButtonClicked -= CancelExitMultiplayer;
			CancelExitMultiplayer();
		}
	}

	// Create a new QuestRewardItem prefab instance, attach it such that it exists under the hierarchy of the respective transform.
	// Populate this in the same way it was being done for dungeon win menu (perhaps simpler)


	private void InstantiateQuestRewardItem(QuestRewardItem a_Prefab, Transform a_GridTransform, adv_Item a_Item)
	{
		// Instantiate QuestRewardItem prefab.
		QuestRewardItem newItem = GameObject.Instantiate(a_Prefab);
		// Setting parent directly keeps the world transform, so scale and position are reset to
		// lay the tile out in grid space.
		newItem.transform.parent = a_GridTransform;
		newItem.transform.localScale = Vector3.one;
		newItem.transform.localPosition = Vector3.zero;

		newItem.SetItem(a_Item, false);
	}

	private void InstantiateTokenRewardItem()
	{
		// Instantiate QuestRewardItem prefab.
		QuestRewardItem newItem = GameObject.Instantiate(m_RewardPrefab);
		newItem.transform.parent = m_Grid.transform;
		newItem.transform.localScale = Vector3.one;
		newItem.transform.localPosition = Vector3.zero;

		newItem.m_BuffIcon.gameObject.SetActive(false);
		newItem.m_Icon.mainTexture = m_TokenIconTexture;
		newItem.m_Background.color = Color.white;

		newItem.m_ItemName.text = "1 Greenheart Token";

		newItem.m_Cost.text = "???";
		newItem.m_Type.text = "Special";
		newItem.m_IconColour.mainTexture = HoverTooltip.instance.m_CommonTexture;
		newItem.m_QuestIcon.SetActive(false);
	}

	/// <summary>
	/// Shows the experience being gained (+3540 for example), displaying the leveling up sound to the player as they gain
	/// Shows the EXP bar moving towards from the current EXP to the new EXP.
	/// </summary>
	/// <param name="expGained">How much new EXP the player is being given</param>
	/// <param name="finalExp">The GLOBAL amount of exp to calculate the progress bar from</param>
	private IEnumerator ShowExperienceGainCoroutine(float a_Duration, int expGained, int finalExp)
	{
		int levelAfter = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		int levelBefore = DungeonStateManager.instance.LvlStartDungeon;

		// Find the GLOBAL XP value of your current level
		float experienceAfter = finalExp - (PlayerBaseCombatData.GetTotalExpToLevel(levelAfter));
		// Both values are relative to the start of their own level. Example: level totals of 1000
		// at levelBefore and 1500 at levelAfter, with finalExp 1700 and expGained 600, give 200
		// after and 100 before.
		float experienceBefore = finalExp - expGained - (PlayerBaseCombatData.GetTotalExpToLevel(levelBefore));

		float maxXPAfter = PlayerBaseCombatData.GetAdditionalExpToLevel(levelAfter);
		float maxXPBefore = PlayerBaseCombatData.GetAdditionalExpToLevel(levelBefore);
		// minXPAfter is read only in the max-level branch, where it pins the bar at a fixed value.
		float minXPAfter = PlayerBaseCombatData.GetAdditionalExpToLevel(levelBefore);
		float minXPBefore = 0f;

		m_IsMaxLevel = (levelAfter == Constants.MAX_LEVEL);

		Vector3 localPos = Vector3.zero;        // cache for speedup
		localPos.x = m_ProgressBarTransform.localScale.x;             // set the scale value of the experience bar
		m_CurrentLevelLabel.text = levelBefore.ToString();          // set the starting level label

		bool showingLevelAfter = true;

		float currentPitch = m_MinPitch;
		float pitchPercentage = 0;
		float pitchDifference = m_MaxPitch - m_MinPitch;

		// At max level there is no looping sound, but the pitch is still updated below.
		if (!m_IsMaxLevel)
		{
			// Configure our sound to be played in a loop.
			m_ExperienceGainAudioSource.enabled = true;
			m_ExperienceGainAudioSource.pitch = currentPitch;
			m_ExperienceGainAudioSource.loop = true;
			m_ExperienceGainAudioSource.volume = AudioHelper.SFXVolume;
			m_ExperienceGainAudioSource.mute = (AudioHelper.SFXVolume == 0f);
			m_ExperienceGainAudioSource.Play();

		}

		// Set up the bounds of the xp range.
		m_ExperienceBar.rangeMin = 0;
		m_ExperienceBar.rangeMax = maxXPBefore - minXPBefore;
		m_ExperienceBar.CurrValue = experienceBefore - minXPBefore;

		if (levelAfter > levelBefore)
		{
			Debug.Log("You have levelled up over this experience gain!");

			WinMenu.LevelledUpSkillCheck(levelAfter);

			float experienceGainedOnBeforeLevel = maxXPBefore - experienceBefore;

			// This sets what share of the 5 seconds is spent filling the old level. It divides by
			// the experience gained in the whole dungeon rather than by expGained, so the split
			// depends on that total.
			float percentageOfExperienceGainedBeforeLevelUp = (experienceGainedOnBeforeLevel / DungeonStateManager.instance.expGainedInDungeon);
			float durationOfBeforeLevelUp = a_Duration * percentageOfExperienceGainedBeforeLevelUp;

			float timeElapsed = 0f;
			float totalPercentComplete = 0f;

			float percentCompleteBefore = 0f;
			float percentCompleteAfter = 0f;

			float shownExperience = experienceBefore;

			showingLevelAfter = false;

			while (timeElapsed < a_Duration)
			{
				totalPercentComplete = timeElapsed / a_Duration;

				// Display the before exp bar
				if (totalPercentComplete < percentageOfExperienceGainedBeforeLevelUp)
				{
					// Only reached while totalPercentComplete is below the before-share, so this
					// stays under 1 and the bar reaches maxXPBefore just as the switch happens.
					percentCompleteBefore = timeElapsed / durationOfBeforeLevelUp;

					shownExperience = Mathf.Lerp(experienceBefore, maxXPBefore, percentCompleteBefore);

					if (!m_IsMaxLevel)
					{
						// Make sure we're setting the new value, rather than an adjustment, so we don't end up with the
						// last known value being wrong.
						m_ExperienceBar.CurrValue = Mathf.RoundToInt(shownExperience);
					}
				}
				else
				{
					// Display the after exp bar
					if (!showingLevelAfter)
					{
						// Runs once, on the first frame past the level-up point, so the particles,
						// sound and label change fire once even when several levels were gained.
						if (!m_IsMaxLevel)
						{
							m_ExperienceBar.rangeMin = 0;
							m_ExperienceBar.rangeMax = maxXPAfter;
							m_ExperienceBar.CurrValue = 0;
						}

						Debug.Log("Bing! Levelled up!");
						m_LevelUpParticles.gameObject.SetActive(true);

						StartCoroutine(DelayedStopLevelUpParticles(3f));

						m_CurrentLevelLabel.text = levelAfter.ToString();

						// Play level up sound here.
						PlayerCombatant.m_Instance.PlayLevelUpSound();

						showingLevelAfter = true;

						if (m_IsMaxLevel)
						{
							m_ExperienceBar.rangeMin = minXPAfter;
							m_ExperienceBar.rangeMax = minXPAfter;
							m_ExperienceBar.CurrValue = minXPAfter;
						}
					}

					// The remaining time is rescaled to 0 to 1, so the new level's bar fills from
					// 0 to experienceAfter over what is left of the duration.
					percentCompleteAfter = ((timeElapsed - durationOfBeforeLevelUp) / (a_Duration - durationOfBeforeLevelUp));

					shownExperience = Mathf.Lerp(0, experienceAfter, percentCompleteAfter);
					if (!m_IsMaxLevel)
					{
						m_ExperienceBar.CurrValue = Mathf.RoundToInt(shownExperience);
					}

				}

				localPos.x = m_ProgressBarTransform.localScale.x;

				pitchPercentage = Mathf.Clamp01(timeElapsed / m_PitchSpeedGainTime);
				currentPitch = (m_MinPitch + (pitchPercentage * pitchDifference));

				m_ExperienceGainAudioSource.pitch = currentPitch;

				// Uses real delta time, so the animation still runs if game time is slowed or
				// paused.
				timeElapsed += scrTimeKeeper.Instance.f_realDeltaTime * 1;

				yield return null;
			}
		}
		else
		{
			float timeElapsedB = 0f;
			float percentCompleteB = 0f;

			while (timeElapsedB < a_Duration)
			{
				percentCompleteB = timeElapsedB / a_Duration;

				if (!m_IsMaxLevel)
				{
					m_ExperienceBar.CurrValue = Mathf.RoundToInt(Mathf.Lerp(experienceBefore, experienceAfter, percentCompleteB));
				}

				localPos.x = m_ProgressBarTransform.localScale.x;
				pitchPercentage = Mathf.Clamp01(timeElapsedB / m_PitchSpeedGainTime);
				currentPitch = (m_MinPitch + (pitchPercentage * pitchDifference));
				m_ExperienceGainAudioSource.pitch = currentPitch;

				timeElapsedB += scrTimeKeeper.Instance.f_realDeltaTime;
				yield return null;
			}
		}

		// Lock in the values regardless, in case they want to watch it a second time (won't be likely)
		// Don't show the sound loop anymore
		m_ExperienceGainAudioSource.loop = false;
		m_CurrentLevelLabel.text = levelAfter.ToString();

		// Set up the bounds of the xp range.

		if (!m_IsMaxLevel)
		{
			m_ExperienceBar.rangeMin = 0;
			m_ExperienceBar.rangeMax = maxXPAfter;
			// Sets the final value exactly, because the loops stop as soon as the elapsed time
			// passes the duration and so never reach 100%.
			m_ExperienceBar.CurrValue = Mathf.RoundToInt(experienceAfter);
		}
	}

	private IEnumerator DelayedStopLevelUpParticles(float a_Duration)
	{
		yield return new WaitForSeconds(a_Duration);

		m_LevelUpParticles.gameObject.SetActive(false);
	}
}

// Award: dynamically updated with the reward name.
[System.Serializable]
public class PlayerAwardBox
{
	public GameObject m_Parent;
	public UITexture m_PlayerIcon;
	public UILabel m_PlayerName;
	/// <summary>
	/// The user ID and Photon ID let award boxes be matched to players after they are filled in.
	/// </summary>
	public int m_UserId;
	public int m_PhotonId;
	public UILabel m_Award;
	public UILabel m_FriendAddText;
	public UIWidget[] m_Colourables;
	public UISprite m_ReplayTick;
	public UISprite m_QuitTick;
}
