/*
 * Drives the victory or defeat panel shown at match end: it grants item and token rewards and
 * experience, saves, and then animates the experience bar. ToggleWinWindow is the entry point. It
 * runs LoadRewards and then AddExperience, which sets the labels, writes experience to
 * PersistentPlayerData, saves and starts ShowExperienceGainCoroutine. The coroutine reads the
 * level before the match from DungeonStateManager.LvlStartDungeon and the level after from the
 * player data, so AddExp must have run before it starts. Rewards and wave experience come from
 * MultiplayerRoomManager2 when it exists, and otherwise from AnD_RoomManager.
 */
using UnityEngine;
using System.Collections;

public class AnDVictoryOrDefeatmanager : MonoBehaviour 
{
	public GameObject m_Parent;
	public GameObject m_VictoryGroup;
	public GameObject m_DefeatGroup;
    public UILabel m_Award;
	public UILabel m_ExpGained;
	public UILabel m_GoldGained;
	public UILabel m_TotalGold;
	public UILabel m_TotalExperience;
	public QuestRewardItem m_RewardPrefab;
	public UIGrid m_RewardGrid;
	public scrGui_BarGraph m_ExpBar;
	public ParticleSystem m_LevelUpParticles;
	public ParticleSystem m_RankParticles;
	public AudioSource m_ExperienceGainAudioSource;
	public Transform m_ProgressBarTransform;
	public UILabel m_CurrentLevelLabel;
	/// <summary>
	/// Set by the coroutine when the level after the gain equals MAX_LEVEL; the bar is then frozen
	/// and no gain sound is started.
	/// </summary>
	private bool m_IsMaxLevel = false;
	public Texture2D m_TokenIconTexture;
	public GameObject m_LevelCapPopup;
	
	/// <summary>
	/// The pitch of the gain sound rises linearly from m_MinPitch to m_MaxPitch over
	/// m_PitchSpeedGainTime seconds and then holds; with the defaults it is 2 after one second.
	/// </summary>
	public float m_MinPitch = 1.0f;
	public float m_MaxPitch = 3.0f;
	public float m_PitchSpeedGainTime = 2f;
	public float m_MinExperienceGainTime = 1f;
	public float m_MaxExperienceGainTime = 3f;


    public void ToggleWinWindow(bool a_Victory, string a_Award, int a_ExpGained, int a_GoldGained)
	{
		m_Parent.SetActive(true);
		m_VictoryGroup.SetActive(a_Victory);
		m_DefeatGroup.SetActive(!a_Victory);
        m_Award.text = a_Award;
		// AddExperience later rewrites this label with the experience actually granted.
		m_ExpGained.text = a_ExpGained.ToString();
		m_GoldGained.text = a_GoldGained.ToString();
		LoadRewards();
		AddExperience(a_Victory);
	}

	public void AddExperience(bool a_Victory)
	{
		// Calculate exp based on wave reached and proportionally based on victory or defeat
		int expGained = 0;
		
		// At or above MAX_LEVEL, current experience is pinned to the total for MAX_LEVEL. The
		// level-cap popup shows only when the dungeon start level is also 299; otherwise the bar
		// label reads Maximum Level.
		if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= Constants.MAX_LEVEL && DungeonStateManager.instance.LvlStartDungeon == 299){
			PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP = PlayerBaseCombatData.GetTotalExpToLevel(Constants.MAX_LEVEL);
			m_LevelCapPopup.SetActive(true);
		}else if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= Constants.MAX_LEVEL){
			PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP = PlayerBaseCombatData.GetTotalExpToLevel(Constants.MAX_LEVEL);
			m_ExpBar.valueLabel.text = "Maximum Level";
		}
		
		if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level < Constants.MAX_LEVEL)
		{
			// The wave reward comes from MultiplayerRoomManager2 if present, else from
			// AnD_RoomManager; with neither, expGained stays 0.
			if (MultiplayerRoomManager2.Instance != null)
            {
                expGained = MultiplayerRoomManager2.Instance.GetCurrentWaveExpReward(a_Victory);
            }
			//I would check for ARk specifically, but its AnyDungeon used for Dark Embers and all the other non-free from grinch stuff, so...
			else if (AnD_RoomManager.Instance != null)
            {
                expGained = AnD_RoomManager.Instance.GetCurrentWaveExpReward(a_Victory);
            }
			
			PlayerCombatant.m_Instance.ReInit_Perk_AllyBonusXP();
			// Scaled and floored: 1234 experience with a 1.5 multiplier gives 1851.
			expGained = Mathf.FloorToInt(expGained * GlobalExperienceMultiplier.GetGlobalExperienceMultiplier());

			m_ExpGained.text = expGained.ToString("N0");
			// The same amount is both added as XP_TOKEN items and added to the combat data.
			adv_InventoryManager.m_InventManager.AddItem("XP_TOKEN", expGained, true, false);
			PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddExp(expGained, true);
			
			// Experience left until the next level: with a total of 5,000 needed for the next
			// level and 4,200 current, the label reads 800.
			int expToGo = PlayerBaseCombatData.GetTotalExpToLevel(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level + 1) - PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP;
			m_TotalExperience.text = expToGo.ToString("N0") + " Experience until the next level";
		}
		else
		{
			// Max level.
			m_ExpGained.text = 0.ToString();
			m_TotalExperience.text = "You are at the maximum level";
		}
		
		m_TotalGold.text = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold().ToString();
		// Saved before the animation starts, so the granted experience and items are written
		// first.
		PersistentPlayerData.m_PlayerData.SaveToFile(false);
		
		// At max level expGained is 0 and finalExp is the pinned total.
		int finalExp = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP;
		StartCoroutine(ShowExperienceGainCoroutine(5f, expGained, finalExp));
	}

	IEnumerator ShowExperienceGainCoroutine(float a_Duration, int expGained, int finalExp)
	{
		// Bar values are progress within a level, that is, total experience minus
		// GetTotalExpToLevel of that level, with GetAdditionalExpToLevel as the bar's full width.
		int levelAfter = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		int levelBefore = DungeonStateManager.instance.LvlStartDungeon;
		float experienceAfter = finalExp - PlayerBaseCombatData.GetTotalExpToLevel(levelAfter);
		// Example: finalExp 1300, expGained 400 and a start level whose total threshold is 600
		// give an experienceBefore of 300.
		float experienceBefore = finalExp - expGained - PlayerBaseCombatData.GetTotalExpToLevel(levelBefore);

		float maxXPAfter = PlayerBaseCombatData.GetAdditionalExpToLevel(levelAfter);
		float maxXPBefore = PlayerBaseCombatData.GetAdditionalExpToLevel(levelBefore);

		// minXPAfter is used only for the frozen bar when the new level is MAX_LEVEL.
		float minXPAfter = PlayerBaseCombatData.GetAdditionalExpToLevel(levelBefore);
		float minXPBefore = 0;

		m_IsMaxLevel = (levelAfter == Constants.MAX_LEVEL);

		Vector3 localPos = new Vector3();
		localPos.x = m_ProgressBarTransform.localScale.x;
		m_CurrentLevelLabel.text = levelBefore.ToString();
		bool showingLevelAfter = true;
		
		// Set up audio source for loop
		float currentPitch = m_MinPitch;
		float pitchPercentage = 0;
		float pitchDifference = m_MaxPitch - m_MinPitch;
		// The looping gain sound starts only below MAX_LEVEL; its volume follows the SFX setting,
		// and it is muted when that setting is zero.
		if( m_IsMaxLevel == false )
		{
			m_ExperienceGainAudioSource.enabled = true;
			m_ExperienceGainAudioSource.pitch = currentPitch;
			m_ExperienceGainAudioSource.loop = true;
			m_ExperienceGainAudioSource.volume = AudioHelper.SFXVolume;
			m_ExperienceGainAudioSource.mute = AudioHelper.SFXVolume == 0;
			m_ExperienceGainAudioSource.Play();
		}

		// The bar starts at the progress before the gain.
		m_ExpBar.rangeMin = 0;
		m_ExpBar.rangeMax = maxXPBefore - minXPBefore;
		m_ExpBar.CurrValue = (experienceBefore - minXPBefore);
			
		// A level-up splits the duration: the old level's bar fills first, then the new level's
		// bar fills from zero.
		if (levelAfter > levelBefore)
		{
			// If levelled up during this exp gain, we need to do it in a series of stages
			Debug.Log("You have levelled up over this experience gain!");
			
			// Check for skill unlock rewards
			WinMenu.LevelledUpSkillCheck(levelAfter);
			
			float experienceGainedOnBeforeLevel = (maxXPBefore) - experienceBefore;
			// The share of time spent on the old level is the experience still needed for it
			// divided by DungeonStateManager.expGainedInDungeon. With 100 needed out of 400, that
			// is 0.25 of 5 seconds, so the bar switches after 1.25 seconds.
			float percentageOfExperienceGainedBeforeLevelUp = (experienceGainedOnBeforeLevel) / DungeonStateManager.instance.expGainedInDungeon;
			
			float durationOfBeforeLevelUp = a_Duration * percentageOfExperienceGainedBeforeLevelUp;
			
			// increase bar first
			float timeElapsed = 0;
			float totalPercentComplete = 0;
			float percentCompleteBefore = 0 ;
			float percentCompleteAfter = 0 ;
			float shownExperience = experienceBefore;
			showingLevelAfter = false;
			while( timeElapsed < a_Duration )
			{
				totalPercentComplete = timeElapsed / a_Duration;

				if (totalPercentComplete < percentageOfExperienceGainedBeforeLevelUp)
				{
					// Animate gain before level up
					percentCompleteBefore = timeElapsed / durationOfBeforeLevelUp;
					
					shownExperience = Mathf.Lerp(experienceBefore, maxXPBefore, percentCompleteBefore);
					if( m_IsMaxLevel == false )
					{
						m_ExpBar.CurrValue = Mathf.RoundToInt(shownExperience);
					}
				}
				else
				{
					// After bar reaches max amount, level has changed, it changes to the new level bar
					if (showingLevelAfter == false)
					{
						if( m_IsMaxLevel == false )
						{
							m_ExpBar.rangeMin = 0;
							m_ExpBar.rangeMax = maxXPAfter;
							m_ExpBar.CurrValue = 0;
						}
		
						Debug.Log("Bing! Levelled up!");
						m_LevelUpParticles.gameObject.SetActive(true);
						StartCoroutine(DelayedStopLevelUpParticles(3));
						m_CurrentLevelLabel.text = levelAfter.ToString();
						PlayerCombatant.m_Instance.PlayLevelUpSound();
						showingLevelAfter = true;
						// At MAX_LEVEL the bar range collapses to a single value, so the bar shows
						// as frozen.
						if( m_IsMaxLevel )
						{
							m_ExpBar.rangeMin = minXPAfter;
							m_ExpBar.rangeMax = minXPAfter;
							m_ExpBar.CurrValue = minXPAfter;
						}
					}
					
					// Progress through the remaining time: at 3.125 seconds in the example, (3.125
					// - 1.25) / 3.75 = 0.5, so the bar shows half of experienceAfter.
					percentCompleteAfter = (timeElapsed - durationOfBeforeLevelUp) / (a_Duration - durationOfBeforeLevelUp);
					shownExperience = Mathf.Lerp(0, experienceAfter, percentCompleteAfter);
					if( m_IsMaxLevel == false )
					{
						m_ExpBar.CurrValue = Mathf.RoundToInt(shownExperience);
					}
				}
				localPos.x = m_ProgressBarTransform.localScale.x;
				pitchPercentage = Mathf.Clamp01(timeElapsed / m_PitchSpeedGainTime);
				currentPitch = m_MinPitch + pitchPercentage * pitchDifference;
				m_ExperienceGainAudioSource.pitch = currentPitch;
				
				// Time advances by scrTimeKeeper's f_realDeltaTime, not the f_deltaTime that
				// AnDBattleStatManager.Update uses.
				timeElapsed += scrTimeKeeper.Instance.f_realDeltaTime;
				yield return(null);
			}
		}
		else
		{
			
			// if no new level reached, just animate a quicker bar increase
			float timeElapsedB = 0;
			float percentCompleteB = 0;
			while (timeElapsedB < a_Duration)
			{
				percentCompleteB = timeElapsedB / a_Duration;
				if( m_IsMaxLevel == false )
				{
					m_ExpBar.CurrValue = Mathf.RoundToInt(Mathf.Lerp(experienceBefore, experienceAfter, percentCompleteB));
				}
				localPos.x = m_ProgressBarTransform.localScale.x;
				pitchPercentage = Mathf.Clamp01(timeElapsedB / m_PitchSpeedGainTime);
				currentPitch = m_MinPitch + pitchPercentage * pitchDifference;
				m_ExperienceGainAudioSource.pitch = currentPitch;
				
				timeElapsedB += scrTimeKeeper.Instance.f_realDeltaTime;
				yield return(null);
			}
		}
		
		// Turning loop off lets the current play of the clip finish instead of repeating.
		m_ExperienceGainAudioSource.loop = false;
		m_CurrentLevelLabel.text = levelAfter.ToString();
		// Snaps the bar to its final value, since the last frame of the loop can stop short of it.
		if( m_IsMaxLevel == false )
		{
			m_ExpBar.rangeMin = 0;
			m_ExpBar.rangeMax = maxXPAfter;
			m_ExpBar.CurrValue = Mathf.RoundToInt(experienceAfter);
		}
	}

	IEnumerator DelayedStopLevelUpParticles(float a_Duration)
	{
		// WaitForSeconds counts scaled time, so with Time.timeScale at zero the particles stay on.
		yield return new WaitForSeconds(a_Duration);
		
		m_LevelUpParticles.gameObject.SetActive(false);
	}

	public void LoadRewards()
	{
		// unload
		foreach (Transform child in m_RewardGrid.transform)
			GameObject.Destroy(child.gameObject);

		// The goal type defaults to GOLD when there is no GoalClock.
		var goalType = MpGoal.GoalType.GOLD;
		
		if (GoalClock.Instance != null)
			goalType = GoalClock.Instance.GetCurrentGoal().m_GoalType;

		DatabaseItem[] rewards = null;
        if (MultiplayerRoomManager2.Instance != null)
        {
            rewards = MultiplayerRoomManager2.Instance.RewardsForCurrentGame(goalType);
        }
		//I would check for ARk specifically, but its AnyDungeon used for Dark Embers and all the other non-free from grinch stuff, so...
		else
        {
            rewards = AnD_RoomManager.Instance.RewardsForCurrentGame(goalType);
        }



        foreach (DatabaseItem reward in rewards)
        {
            // Greenheart_Token rewards get a token card and one token each instead of an inventory
            // item.
            if (reward.GetItemTag() != "Greenheart_Token")
            {
                adv_Item rewardItem = reward.ToItem();

                InstantiateQuestRewardItem(m_RewardPrefab, m_RewardGrid.transform, rewardItem);

                //unique items can only be won once by each player
                if (rewardItem.m_Rarity == adv_ItemStructs.Rarity.UNIQUE)
					adv_InventoryManager.m_InventManager.AddItem(rewardItem.m_ItemTag, 1, false, true); //get the decorative Version.
                else
					adv_InventoryManager.m_InventManager.AddItem(rewardItem.m_ItemTag, 1, false, false);
            }
            else
            {
                InstantiateTokenRewardItem();
				PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGreenheartTokens(1, true);
            }
        }
	}


	void InstantiateQuestRewardItem(QuestRewardItem a_Prefab, Transform a_GridTransform, adv_Item a_Item)
	{
		// The card is reparented under the grid and its local scale and position are reset, since
		// setting transform.parent keeps the world transform.
		QuestRewardItem rewardItem = (QuestRewardItem) Instantiate(a_Prefab);
		rewardItem.transform.parent = a_GridTransform;
		rewardItem.transform.localScale = Vector3.one;
		rewardItem.transform.localPosition = Vector3.zero;
		rewardItem.SetItem(a_Item, false);
	}

	void InstantiateTokenRewardItem()
	{
		QuestRewardItem rewardItem = (QuestRewardItem) Instantiate(m_RewardPrefab);
		rewardItem.transform.parent = m_RewardGrid.transform;
		rewardItem.transform.localScale = Vector3.one;
		rewardItem.transform.localPosition = Vector3.zero;

		// The token card reuses the item prefab with fixed texts and with the buff and quest icons
		// hidden.
		rewardItem.m_BuffIcon.gameObject.SetActive(false);

		rewardItem.m_Icon.mainTexture = m_TokenIconTexture;
		rewardItem.m_Background.color = Color.white;
		rewardItem.m_ItemName.text = "1 Greenheart Token";
		rewardItem.m_Cost.text = "???";
		rewardItem.m_Type.text = "Special";
		rewardItem.m_IconColour.mainTexture = HoverTooltip.instance.m_CommonTexture;

		rewardItem.m_QuestIcon.SetActive(false);
	}
}
