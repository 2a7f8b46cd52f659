/*
 * Tracks what happens during one dungeon, wave or match and reports it through the
 * AppMeasurementBinding analytics calls. OnEnable snapshots the player's experience and level,
 * resets the counters, subscribes to inventory and enemy-death events and, outside multiplayer
 * scenes, sends the quest-start report; OnDisable unsubscribes again. During play, the event
 * handlers and public hooks add to per-run counters and to per-player dictionaries keyed by name,
 * and RefreshExpInfo redraws the experience bars. At the end, SubmitEndQuest,
 * SubmitMultiplayerWaveEnd or SubmitPVPMatchEnded reads those counters, while LogOutResultsOfWave
 * turns the per-player dictionaries into awards that GetRandomPlayerAward picks from. A static
 * instance and static carried totals let other code reach this state across scene loads.
 */
using UnityEngine;
using Prime31;
using System.Collections.Generic;
using System;

/// <summary>
/// For collecting state data via dungeon, pass data to Omniture accordingly
/// </summary>
public class DungeonStateManager : MonoBehaviour
{
    #region Local Variables
	// --- global variables
	public static int m_TotalPlayTime = 0;//in seconds
	/// <summary>
	/// Static, so it outlives this component and any scene load; GetTotalEnemiesDefeated adds it to
	/// m_DungeonEnemiesDefeated.
	/// </summary>
	public static int m_TotalEnemiesDefeated = 0;
	/// <summary>
	/// Running totals for this run, raised by the inventory handlers subscribed in OnEnable and
	/// read by the report methods; OnEnable doesn't zero them, while
	/// ResetMultiplayerOmnitureTracking zeroes the experience and gold ones.
	/// </summary>
	public 	int 				expGainedInDungeon = 0;
	public 	int 				goldGainedInDungeon = 0;
	public 	int 				tokensGainedInDungeon= 0;
	/// <summary>
	/// Experience and level snapshots taken in OnEnable; the bar maths and SubmitStartQuest measure
	/// from these rather than from the live player values.
	/// </summary>
	private int 				expAtStartDungeon = 0;
	private int 				lvlAtStartDungeon = 1;
	/// <summary>
	/// Times read from scrTimeKeeper in OnEnable and DungeonFinished; their difference is the
	/// dungeon length used by the time getters.
	/// </summary>
	private float 				m_DungeonStartTime = 0.0f;
	private float 				m_DungeonEndTime = 0.0f;
	public int 					m_DungeonEnemiesDefeated = 0;
	/// <summary>
	/// Static, so a caller can set it before this component is enabled; SubmitStartQuest copies it
	/// into the quest-start report.
	/// </summary>
	public static int 			m_ThisQuestCost = 0;
	// --- get from DungeonExpBars.cs
	public DungeonExpBars 		m_ExpBars = null;
	/// <summary>
	/// Bar state shared by OnEnable, OnLevelWasLoaded and RefreshExpInfo: progress into the level
	/// being shown, that level's span, and whether the run's experience has already pushed past it.
	/// Once m_WillLevel is set it is never cleared in this class.
	/// </summary>
	protected int 				currXpThisLevel = 0;
	protected int 				maxXpThisLevel = 0;
	protected bool				m_WillLevel = false;
	// --- this dungeon has been finished?
	public bool 				m_DungeonFinished = false;
	//It will have added things.
	public List<string> 		itemsInDungeon = new List<string>();
	/// <summary>
	/// Respawn count for the current wave or match; SubmitMultiplayerWaveEnd and
	/// SubmitPVPMatchEnded send it and set it back to 0.
	/// </summary>
	public int 			  		m_NumRespawns = 0;

	//multiplayer stuff
	private static DungeonStateManager _instance; // Singleton
	/// <summary>
	/// Per-player tallies keyed by player name, created in OnEnable and replaced by
	/// ResetTrackingForNextWave; LogOutResultsOfWave reads them to pick award winners. They are
	/// null until OnEnable runs, so the tracking methods need the component to have been enabled
	/// first.
	/// </summary>
	public Dictionary<string, int> 	m_PlayerDamage;
	public Dictionary<string, int> 	m_PlayerMeleeDamage;
	public Dictionary<string, int> 	m_PlayerRangedDamage;
	public Dictionary<string, int> 	m_PlayerRangeHits;
	public Dictionary<string, int>  m_PlayerNumberHeals;
	public Dictionary<string, int>  m_PlayerSkillsUsed;
	public Dictionary<string, int>  m_PlayerDamageReceived;
	public Dictionary<string, int>  m_PlayerKills;
	public Dictionary<string, int>  m_PlayerDistractions;
	public Dictionary<string, int>  m_PlayerPetDamage;
	public Dictionary<string, int>  m_PlayerBossDamage;
	public Dictionary<string, float>  m_PlayerDistanceRun;

	/// <summary>
	/// Built by SubmitStartQuest and reused by SubmitEndQuest, which changes only its level.
	/// </summary>
	private StartQuestInfo 		m_BasicQuestInfo;

	//aka left click attack, right click attack, etc...
	private int m_AttackClicks = 0;
	/// <summary>
	/// Skill use counters split by input: the a_Clicked argument of the skill methods picks the
	/// click or the press counter, and the reports send each pair's sum plus the totals across all
	/// four.
	/// </summary>
	private int m_AttackPresses = 0;
	private int m_DefenceClicks = 0;
	private int m_DefencePresses = 0;
	private int m_PotionClicks = 0;
	private int m_PotionPresses = 0;
	private int m_AnimalClicks = 0;
	private int m_AnimalPresses = 0;
	/// <summary>
	/// Local player's own attack counts and damage, raised by AttackDone and
	/// IGotHurtByPlayerNormalAttack.
	/// </summary>
	private int m_NumMeleeAtks = 0;
	private int m_NumRangedAtks = 0;
	/// <summary>
	/// Keyed by enemy tag: damage taken from each tag and local kills of each tag, filled by
	/// IGotHurtByEnemy and EnemyDied.
	/// </summary>
	private Dictionary<string, int> m_NumTimesHitByEnemy;
	private Dictionary<string, int> m_NumEnemiesFreed;
	private int m_TotalMeleeDamage;
	private int m_TotalRangedDamage;
	/// <summary>
	/// Sum of all player damage passed to IGotHurtByPlayer, whoever dealt it.
	/// </summary>
	private int m_TotalPlayerDamage;
	/// <summary>
	/// Tag of the latest enemy to hurt the local player; SubmitEndQuest replaces it with NA when
	/// the player is still alive.
	/// </summary>
	private string m_LastEnemyHurtBy;

	//awards given
	protected Dictionary<string, List<string>> m_PlayerTopAwards;

	
	//Multiplayer Awards
	public enum MultiplayerAwards
	{
		/// <summary>
		/// COUNT follows the last award, so its value equals the number of awards, 13.
		/// </summary>
		MOST_DAMAGE = 0,
		MOST_MELEE_DAMAGE,
		MOST_RANGED_DAMAGE,
		MOST_RANGED_HITS,
		MOST_HEALS,
		MOST_SKILLS,
		LEAST_DAMAGE_RECEIVED,
		MOST_DEFEATS,
		MOST_DISTRACTIONS,
		MOST_PET_DAMAGE,
		MOST_SKILL_DAMAGE,
		MOST_BOSS_DAMAGE,
		MOST_DISTANCE,
		COUNT
	};

	#endregion

	/// <summary>
	/// Static event for enemy deaths in multiplayer; handlers get the enemy tag, the killer's name
	/// and the dead combatant, which may be null.
	/// </summary>
	public static event Action<string, string, Combatant> EnemyDiedMP;

	public static void EnemyDiedMPEvent(string a_EnemyTag, string a_KillerName, Combatant a_KilledCombatant = null)
	{
		// Skips the call when nothing has subscribed, since invoking a null delegate throws.
		if (EnemyDiedMP != null)
		{
			EnemyDiedMP(a_EnemyTag, a_KillerName, a_KilledCombatant);
		}
	}

	#region Accessors
	//global variables
	public static DungeonStateManager instance
	{
		// Lazy lookup: when no instance is stored, searches the loaded scene for one. OnEnable
		// sets the field and OnDisable clears it, so after a disable the next read searches again
		// and returns null if no such component is found.
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(DungeonStateManager)) as DungeonStateManager;
			}

			return _instance;
		}
		set
		{
			_instance = value;
		}
	}
	
	public int ExpStartDungeon
	{
		get
		{
			return this.expAtStartDungeon;
		}
	}
	
	public int LvlStartDungeon
	{
		get
		{
			return this.lvlAtStartDungeon;
		}
	}
	#endregion

	#region Events
	/// <summary>
	/// Unity calls this after a scene load. A bar reference whose object was destroyed compares
	/// equal to null, so the bars from the new scene are found and redrawn from the stored state; a
	/// bar that already passed its level starts at 0.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		if (m_ExpBars == null)
		{
			m_ExpBars = FindObjectOfType(typeof(DungeonExpBars)) as DungeonExpBars;
			
			if (m_ExpBars != null)
			{
				if (m_WillLevel)
				{
					m_ExpBars.m_ExpBar.sliderValue = 0.0f;
				}
				else
				{
					m_ExpBars.m_ExpBar.sliderValue = (float)currXpThisLevel/(float)maxXpThisLevel;
				}
			
				// RefreshExpInfo then draws the gained experience on top of the base bar set just
				// above.
				RefreshExpInfo();
			}
		}
	}

	/// <summary>
	/// Zeroes the local counters, the item list, experience and gold for a new multiplayer round.
	/// The per-player dictionaries, tokens, m_LastEnemyHurtBy and m_NumRespawns are left as they
	/// are; ResetTrackingForNextWave and the wave and match reports reset some of those.
	/// </summary>
	public void ResetMultiplayerOmnitureTracking()
	{
		m_NumTimesHitByEnemy = new Dictionary<string, int>();
		m_NumEnemiesFreed = new Dictionary<string, int>();
		m_AttackClicks = 0;
		m_AttackPresses = 0;
		m_DefenceClicks = 0;
		m_DefencePresses = 0;
		m_PotionClicks = 0;
		m_PotionPresses = 0;
		m_AnimalClicks = 0;
		m_AnimalPresses = 0;
		m_NumMeleeAtks = 0;
		m_NumRangedAtks = 0;
		m_TotalMeleeDamage = 0;
		m_TotalRangedDamage = 0;
		m_TotalPlayerDamage = 0;
		itemsInDungeon.Clear();
		expGainedInDungeon = 0;
		goldGainedInDungeon = 0;
	}

	/// <summary>
	/// Start of a run, where order matters: the singleton and the experience snapshot come first,
	/// then the event hooks, start time, bars and counter resets, and last the quest-start report,
	/// which reads lvlAtStartDungeon set above.
	/// </summary>
	void OnEnable()
	{
		_instance = this;
		this.expAtStartDungeon = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP;
		this.lvlAtStartDungeon = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;

		// Each += here has a matching -= in OnDisable, so re-enabling doesn't stack duplicate
		// handlers.
		adv_InventoryManager.ExpGainedDelegate += OnExpGained;
		adv_InventoryManager.MoneyReceivedDelegate += OnGoldGained;
		adv_InventoryManager.ItemAddedDelegate += OnItemAdded;
		EnemyManager.EnemyStartedDeath += OnEnemyDefeated;

		m_DungeonStartTime = scrTimeKeeper.Instance.f_time;
		m_DungeonFinished = false;
		
		if (m_ExpBars == null)
		{
			m_ExpBars = FindObjectOfType(typeof(DungeonExpBars)) as DungeonExpBars;
		}

		// Below the level cap the bar shows progress within the current level. For example, if
		// GetTotalExpToLevel returned 300 for the start level and the player holds 350,
		// currXpThisLevel is 50; with a span of 200 from GetAdditionalExpToLevel the bar sits at
		// 0.25.
		if (this.lvlAtStartDungeon < Constants.MAX_LEVEL)
		{
			//do some light processing to see what XP bar should be at.
			currXpThisLevel = this.expAtStartDungeon - PlayerBaseCombatData.GetTotalExpToLevel (this.lvlAtStartDungeon);
			maxXpThisLevel = PlayerBaseCombatData.GetAdditionalExpToLevel (this.lvlAtStartDungeon);

			if (m_ExpBars != null)
			{
				// Both ints are cast to float before dividing, so 50 over 200 gives 0.25 rather
				// than integer 0.
				m_ExpBars.m_ExpBar.sliderValue = (float)currXpThisLevel/(float)maxXpThisLevel;
				
				//0 - out dynamic bar, 0 - out label
				m_ExpBars.m_DynamicExpBar.sliderValue = 0.0f;
				// The label shows expGainedInDungeon as it stands, which OnEnable itself doesn't
				// reset.
				m_ExpBars.m_ExpLabel.text = "Experience : " + currXpThisLevel.ToString () + " / " + maxXpThisLevel.ToString () + " (Gained " + expGainedInDungeon.ToString() + ")";
			}
		}
		else
		{
			//bars stay full. Also - level to max level!
			if (m_ExpBars != null)
			{
				// At or above the cap the bar is pinned full and the label names the cap; the
				// dynamic bar isn't touched.
				m_ExpBars.m_ExpBar.sliderValue = 1.0f;
				m_ExpBars.m_ExpLabel.text = "You have reached the maximum level of " + Constants.MAX_LEVEL.ToString();
			}
		}

		// Same counter reset as ResetMultiplayerOmnitureTracking, but here the item list,
		// experience and gold are kept and the per-player dictionaries below are created fresh.
		m_NumTimesHitByEnemy = new Dictionary<string, int>();
		m_NumEnemiesFreed = new Dictionary<string, int>();
		m_AttackClicks = 0;
		m_AttackPresses = 0;
		m_DefenceClicks = 0;
		m_DefencePresses = 0;
		m_PotionClicks = 0;
		m_PotionPresses = 0;
		m_AnimalClicks = 0;
		m_AnimalPresses = 0;
		m_NumMeleeAtks = 0;
		m_NumRangedAtks = 0;
		m_TotalMeleeDamage = 0;
		m_TotalRangedDamage = 0;
		m_TotalPlayerDamage = 0;

		m_PlayerDamage = new Dictionary<string, int>();
		m_PlayerMeleeDamage = new Dictionary<string, int>();
		m_PlayerRangedDamage = new Dictionary<string, int>();
		m_PlayerRangeHits = new Dictionary<string, int>();
		m_PlayerNumberHeals = new Dictionary<string, int>();
		m_PlayerSkillsUsed = new Dictionary<string, int>();
		m_PlayerDamageReceived = new Dictionary<string, int>();
		m_PlayerKills = new Dictionary<string, int>();
		m_PlayerDistractions = new Dictionary<string, int>();
		m_PlayerPetDamage = new Dictionary<string, int>();
		m_PlayerBossDamage = new Dictionary<string, int>();
		m_PlayerDistanceRun = new Dictionary<string, float>();

		// Multiplayer scenes skip the quest-start report, so m_BasicQuestInfo is only built for
		// single-player runs.
		if (!Helper.InMultiplayerScene())
		{
			//log to omniture
			SubmitStartQuest();
		}
	}

	/// <summary>
	/// Redraws the dynamic bar and label from the snapshot plus expGainedInDungeon. When the run's
	/// experience passes the level span, the bar swaps once to the next level: with 80 of 100 and
	/// 30 gained, 110 &gt; 100, so currXpThisLevel becomes -30 and the span becomes the next
	/// level's; the shown value is then 0 and grows with later gains, reaching 50 after 50 more.
	/// </summary>
	protected void RefreshExpInfo()
	{
		if (m_ExpBars != null)
		{
			//0.0 - 1.0
			if(this.lvlAtStartDungeon < Constants.MAX_LEVEL)
			{
				// The test is strict, so landing exactly on the span shows a full bar without
				// swapping; checking m_WillLevel keeps the swap to a single time.
				if(!m_WillLevel && currXpThisLevel + expGainedInDungeon > maxXpThisLevel)
				{
					//we want to swap over.
					currXpThisLevel = -(expGainedInDungeon);//offset by negative so it appears to start at 0 before increasing
					maxXpThisLevel = PlayerBaseCombatData.GetAdditionalExpToLevel (this.lvlAtStartDungeon + 1); //the next level's additional XP required! Or it'll look like you level-up at start!
					m_ExpBars.m_ExpBar.sliderValue = 0.0f;
					m_WillLevel = true;
				}
				
				// Capped at the span so the bar never reads above 1; the label shows the same
				// capped number.
				int xpToShow = Mathf.Min(maxXpThisLevel, currXpThisLevel + expGainedInDungeon);
				
				m_ExpBars.m_DynamicExpBar.sliderValue = (float)xpToShow/(float)maxXpThisLevel;
				
				if (m_WillLevel)
				{
					// A label that has swapped keeps this prefix on every later refresh.
					m_ExpBars.m_ExpLabel.text = "[A5FFCF]Will Level Up![-] ";
				}
				else
				{
					m_ExpBars.m_ExpLabel.text = string.Empty;
				}
				m_ExpBars.m_ExpLabel.text += "Experience : " + xpToShow.ToString () + " / " + maxXpThisLevel.ToString () + " (Gained " + expGainedInDungeon.ToString() + ")";
			}
			else
			{
				//bars stay full. Also - level to max level!
				m_ExpBars.m_ExpBar.sliderValue = 1.0f;
				m_ExpBars.m_ExpLabel.text = "You have reached the maximum level of " + Constants.MAX_LEVEL.ToString();
			}
		}
	}

	/// <summary>
	/// Call before the time getters, which measure up to the time stamped here.
	/// </summary>
	public void DungeonFinished()
	{
		m_DungeonEndTime = scrTimeKeeper.Instance.f_time;
		m_DungeonFinished = true;
	}

	/// <summary>
	/// Seconds between OnEnable and DungeonFinished; before DungeonFinished runs in this enable,
	/// the end time is 0 or an earlier run's, so the result is not this run's length.
	/// </summary>
	public float GetTotalDungeonTime()
	{
		return m_DungeonEndTime - m_DungeonStartTime;
	}

	/// <summary>
	/// Whole minutes, rounded down: 150 seconds gives 2.
	/// </summary>
	public int GetTotalDungeonTimeMinutes()
	{
		return Mathf.FloorToInt (GetTotalDungeonTime () / 60f);
	}

	/// <summary>
	/// Adds this dungeon's whole minutes to the static m_TotalPlayTime as stored; for example, 150
	/// seconds with 40 stored gives 42.
	/// </summary>
	public int GetTotalPlayTime()
	{
		float timeSec = GetTotalDungeonTime ();
		int secMin = Mathf.FloorToInt (timeSec / 60f);
		return (secMin + m_TotalPlayTime) ;
	}

	/// <summary>
	/// Each call is one defeat in this dungeon. The running total adds the count carried from
	/// earlier runs, so the medal thresholds test lifetime defeats. For example, 4990 earlier plus
	/// 10 here gives 5000, which reaches the 5000, 2500, 1000 and 100 thresholds. Once the dungeon
	/// is finished (a win hands its count to the carried one), a defeat adds to the carried count.
	/// </summary>
	private void OnEnemyDefeated(string a_SubSpeciesTag, AIController a_DeadAI)
	{
		if (m_DungeonFinished)
			m_TotalEnemiesDefeated += 1;
		else
			m_DungeonEnemiesDefeated += 1;
		// The total read here already includes the defeat just counted.
		int totalEnemiesDefeated = GetTotalEnemiesDefeated();

		// Every medal id is added whatever the total, while GetMedal runs only for the thresholds
		// reached; the post below therefore always runs and carries all five ids with the current
		// total.
		List<string> mmIds = new List<string>();
		if (totalEnemiesDefeated >= 10000)
		{
			MedalFramework.instance.GetMedal("SA_GAME_17", totalEnemiesDefeated);
		}
		mmIds.Add("SA_GAME_17");

		if (totalEnemiesDefeated >= 5000)
		{
			MedalFramework.instance.GetMedal("SA_GAME_16", totalEnemiesDefeated);
		}
		mmIds.Add("SA_GAME_16");
		if (totalEnemiesDefeated >= 2500)
		{
			MedalFramework.instance.GetMedal("SA_GAME_15", totalEnemiesDefeated);
		}
		mmIds.Add("SA_GAME_15");
		if (totalEnemiesDefeated >= 1000)
		{
			MedalFramework.instance.GetMedal("SA_GAME_14", totalEnemiesDefeated);
		}
		mmIds.Add("SA_GAME_14");

		if (totalEnemiesDefeated >= 100)
		{
			MedalFramework.instance.GetMedal("SA_GAME_13", totalEnemiesDefeated);
		}
		mmIds.Add("SA_GAME_13");




		
		if (mmIds.Count > 0)
		{
			// Guest accounts post to the local save manager and others to the server manager; both
			// get the same ids and total.
			if (!CorePersistent.Instance.IsGuestAccount)
				JALVIBEXServerManager.StartMultiMedalPostRequest(mmIds.ToArray(), totalEnemiesDefeated);
			else
				JALVIBEXLocalSaveManager.StartMultiMedalPostRequest(mmIds.ToArray(), totalEnemiesDefeated);
		}
	}
	
	/// <summary>
	/// This run's defeats plus the static carried count.
	/// </summary>
	public int GetTotalEnemiesDefeated()
	{
		return m_DungeonEnemiesDefeated + m_TotalEnemiesDefeated;
	}

	/// <summary>
	/// Clears the singleton and unhooks the handlers added in OnEnable, so a disabled manager gets
	/// no more inventory or enemy events.
	/// </summary>
	void OnDisable()
	{
		_instance = null;
		adv_InventoryManager.ExpGainedDelegate -= OnExpGained;
		adv_InventoryManager.MoneyReceivedDelegate -= OnGoldGained;
		adv_InventoryManager.ItemAddedDelegate -= OnItemAdded;
		EnemyManager.EnemyStartedDeath -= OnEnemyDefeated;
	}

	/// <summary>
	/// Each gain redraws the bars, so the label tracks experience as it arrives.
	/// </summary>
	protected void OnExpGained(int a_Count)
	{
		expGainedInDungeon += a_Count;
		RefreshExpInfo();
	}

	/// <summary>
	/// Gold only accumulates here; nothing is drawn.
	/// </summary>
	protected void OnGoldGained(int a_Count)
	{
		goldGainedInDungeon += a_Count;
	}

	/// <summary>
	/// Adds to the token total that SubmitEndQuest reports.
	/// </summary>
	protected void OnTokensGained(int a_Count)
	{
		tokensGainedInDungeon += a_Count;
	}

	/// <summary>
	/// Records one entry per add event, whatever the count. ToLower makes the collectable check
	/// case-insensitive, and such tags are never recorded; a null tag would throw on ToLower.
	/// </summary>
	protected void OnItemAdded(string itemTag, int count)
	{
		if (itemTag.ToLower ().Contains ("collectable"))
		{
			return;
		}

		itemsInDungeon.Add (itemTag);
	}

	/// <summary>
	/// Removes each recorded tag from the inventory once per entry, so a tag added twice is removed
	/// twice; the list itself is not cleared here.
	/// </summary>
	public void CleanUpInventory()
	{
		foreach (string currItemTag in itemsInDungeon)
		{
			adv_InventoryManager.m_InventManager.RemoveItem(currItemTag);
		}
	}

	/// <summary>
	/// The leading slash makes Find match only a root object named PersistentAll; if none exists,
	/// the parent is left unchanged.
	/// </summary>
	public void PersistThroughLoad()
	{
		GameObject go = GameObject.Find("/PersistentAll");
		if (go != null)
		{
			transform.parent = go.transform;
		}
	}

	/// <summary>
	/// Detaching puts this object back at the scene root.
	/// </summary>
	public void UnPersistThroughLoad()
	{
		transform.parent = null;
	}

	public string LastEnemyHurtBy
	{
		get { return m_LastEnemyHurtBy; }
	}
	#endregion

	#region Nielsen Ratings
	/// <summary>
	/// Builds the quest-start report from the main quest: an objective label from its type, a map
	/// label from its boss (tier 5) or its tileset, then the pet, class, start level and cost. Any
	/// type, boss or tileset not matched leaves its label empty.
	/// </summary>
	private void SubmitStartQuest()
	{
		// --- get data
		// --- determine quest type
		string l_ObjectiveType = string.Empty;
		DatabaseQuest l_Quest = QuestManager.m_Instance.GetMainQuest();
		DatabaseQuest.QuestType l_QuestType = DatabaseQuest.GetQuestType(l_Quest);

		if (l_QuestType == DatabaseQuest.QuestType.FREEING)
		{
			l_ObjectiveType = "Free Animals";
		}
		else
		if (l_QuestType == DatabaseQuest.QuestType.INTERACT)
		{
			l_ObjectiveType = "Interact";
		}
		else
		if (l_QuestType == DatabaseQuest.QuestType.BOSS)
		{
			l_ObjectiveType = "Boss";
		}
		else
		if (l_QuestType == DatabaseQuest.QuestType.COLLECT)
		{
			l_ObjectiveType = "Collect Items";
		}
		else
		if (l_QuestType == DatabaseQuest.QuestType.MULTISTEP)
		{
			l_ObjectiveType = "Multi-step";
		}

		// --- determine what map this is
		string l_MapName = string.Empty;
		// Tier 5 names the map after the boss: the Conqueror check uses m_SpeciesName and picks a
		// room by region tag, while the other bosses are matched on m_SubSpeciesName.
		if (l_Quest.GetActiveTier() == QuestTier.Tier5)
		{
			DatabaseEnemySubSpecies l_BossEnemy = l_Quest.BossSpeciesData();
			if (l_BossEnemy != null)
			{
				if (l_BossEnemy.m_SpeciesName == "Conqueror")
				{
					string l_Region = l_Quest.GetActiveRegionTag();
					if(l_Region == "EURA")
					{
						l_MapName = "Generic Eura Boss Room";
					}
					else
					if (l_Region == "NILO")
					{
						l_MapName = "Generic Nilo Boss Room";
					}
					else
					if (l_Region == "AMAYA")
					{
						l_MapName = "Generic Amaya Boss Room";
					}
					else
					if (l_Region == "ZHONG")
					{
						l_MapName = "Generic Zhong Boss Room";
					}
				}
				else
				if (l_BossEnemy.m_SubSpeciesName == "Scorpion")
				{
					l_MapName = "Scorpion Boss Room";
				}
				else
				if (l_BossEnemy.m_SubSpeciesName == "Salamander")
				{
					l_MapName = "Fire Salamander Boss Room";
				}
				else
				if (l_BossEnemy.m_SubSpeciesName == "Elephant")
				{
					l_MapName = "Elephant Boss Room";
				}
				else
				if (l_BossEnemy.m_SubSpeciesName == "Monkey")
				{
					l_MapName = "Howler Monkey Boss Room";
				}
				else
				if (l_BossEnemy.m_SubSpeciesName == "Rhino")
				{
					l_MapName = "Rhino Boss Room";
				}
				else
				if (l_BossEnemy.m_SubSpeciesName == "Devon")
				{
					l_MapName = "Devon Boss Room";
				}
				else
				if (l_BossEnemy.m_SubSpeciesName == "Drina")
				{
					l_MapName = "Drina Boss Room";
				}
			}
		}
		else
		{
			//use scene name
			string l_EnvTag = l_Quest.GetActiveTileSetTag();
			
			if (l_EnvTag == "EURA_PINE_BASIC")
			{
				l_MapName = "Eura Pine";
			}
			else
			if (l_EnvTag == "EURA_CLIFFS_BASIC")
			{
				l_MapName = "Eura Cliffs";
			}
			else
			if (l_EnvTag == "ZHONG_FOREST_BASIC")
			{
				l_MapName = "Zhong Bamboo Forest";
			}
			else
			if (l_EnvTag == "ZHONG_MOUNTAIN_BASIC")
			{
				l_MapName = "Zhong Mountains";
			}
			else
			if (l_EnvTag == "NILO_DESERT_BASIC")
			{
				l_MapName = "Nilo Desert";
			}
			else
			if (l_EnvTag == "NILO_SAVANNAH_BASIC")
			{
				l_MapName = "Nilo Savannah";
			}
			else
			if (l_EnvTag == "AMAYA_JUNGLE_BASIC")
			{
				l_MapName = "Amaya Jungle Ruins";
			}
			else
			if (l_EnvTag == "AMAYA_PATAGONIA_BASIC")
			{
				l_MapName = "Amaya Patagonia";
			}
			else
			if (l_EnvTag == "SADRE_UNDERGROUND_BASIC")
			{
				l_MapName = "Sadre Underground";
			}
			else
			{
				// An unmatched tileset is logged and the map label stays empty; the report is
				// still sent.
				Debug.LogWarning("Dungeon State Manager - Unknown tileset tag [" + l_EnvTag + "]");
			}
		}

		// --- submit
		m_BasicQuestInfo = new StartQuestInfo(l_Quest.GetActiveTier(),
		                                      m_ThisQuestCost, 
		                                      l_ObjectiveType, 
		                                      (EPetSpecies) PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex,
		                                      (EPlayerClass) PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass,
		                                      lvlAtStartDungeon,
		                                      l_MapName,
		                                      QuestManager.m_Instance.GetMainQuest().GetQuestName());

		// The report reads back from m_BasicQuestInfo, which SubmitEndQuest reuses, and adds the
		// A/B test name, index and bucket from DatabaseUpdater plus the character id.
		AppMeasurementBinding.SpiritAnimals_SinglePlayerQuestStart(m_BasicQuestInfo.m_Tier,
		                                                           m_BasicQuestInfo.m_Cost,
		                                                           m_BasicQuestInfo.m_ObjectiveType,
		                                                           m_BasicQuestInfo.m_PetSpecies,
		                                                           m_BasicQuestInfo.m_PlayerLevel,
		                                                           m_BasicQuestInfo.m_EnvironmentName,
                                                                   m_BasicQuestInfo.m_QuestName,
                                                                 DatabaseUpdater.GetDatabaseABTestName(),
                                                                 DatabaseUpdater.GetDatabaseABIndex(),
                                                                 DatabaseUpdater.GetDatabaseABBucketName(),
                                                                 PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId);
	}
  
	/// <summary>
	/// Sends the single-player quest-end report, reusing m_BasicQuestInfo from SubmitStartQuest, so
	/// it expects that to have run for this quest. a_Abandoned is passed straight through.
	/// m_EquippedSkills must hold at least four entries, as indices 0 to 3 are read.
	/// </summary>
	public void SubmitEndQuest(bool a_Abandoned = false)
	{
		// --- the only variable from the start that we need to update
		//     is the current player's level
		m_BasicQuestInfo.m_PlayerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		// Health is floored to an int, so a player at 0.5 health reports 0 and counts as not alive
		// for the check below.
		int currPlayerHealth = Mathf.FloorToInt(PlayerCombatant.m_Instance.CurrentHealth);

		string l_SkillOneTag = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[0];
		string l_SkillOneName = string.Empty;
		if(!string.IsNullOrEmpty(l_SkillOneTag))
		{
			// Each slot maps its tag to one of two names: the first on an exact match, the second
			// for any other non-empty tag. An empty or null tag reports the string 0. The same
			// mapping appears in the wave and match reports.
			l_SkillOneName = (l_SkillOneTag == "burst" ? "Burst" : "Charge");
		}
		else
		{
			l_SkillOneName = "0";
		}

		string l_SkillTwoTag = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[1];
		string l_SkillTwoName = string.Empty;
		if(!string.IsNullOrEmpty(l_SkillTwoTag))
		{
			l_SkillTwoName = (l_SkillTwoTag == "heal" ? "Heal" : "Decoy");
		}
		else
		{
			l_SkillTwoName = "0";
		}

		string l_SkillThreeTag = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[2];
		string l_SkillThreeName = string.Empty;
		if(!string.IsNullOrEmpty(l_SkillThreeTag))
		{
			l_SkillThreeName = (l_SkillThreeTag == "wot" ? "Thorns" : "Sticky Sap");
		}
		else
		{
			l_SkillThreeName = "0";
		}

		Debug.LogError("[" + gameObject.name + "] ---- This needs to be updated to the new pet system! (Skill names below have animal references, maybe don\'t change because it might break metrics gathering?)", gameObject);

		string l_SkillFourTag = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[3];
		string l_SkillFourName = string.Empty;
		if(!string.IsNullOrEmpty(l_SkillFourTag))
		{
			// Slot four depends on the class stored at quest start; a class not listed logs an
			// error and leaves the name empty.
			if(m_BasicQuestInfo.m_PlayerClass == EPlayerClass.BRAWLER)
			{
				l_SkillFourName = (l_SkillFourTag == "tigerclaw" ? "Tiger Claw" : "Tiger Ambush");
			}
			else
			if(m_BasicQuestInfo.m_PlayerClass == EPlayerClass.TRICKSTER)
			{
				l_SkillFourName = (l_SkillFourTag == "foxspeed" ? "Fox Frenzy" : "Fox Tail");
			}
			else
			if(m_BasicQuestInfo.m_PlayerClass == EPlayerClass.ICE_MYSTIC)
			{
				l_SkillFourName = (l_SkillFourTag == "cascade" ? "Penguin Avalanche" : "Penguin Iceberg");
			}
			else
			if(m_BasicQuestInfo.m_PlayerClass == EPlayerClass.REAVER)
			{
				l_SkillFourName = (l_SkillFourTag == "emberseed" ? "Komodo Dragon Ember Seed" : "Komodo Dragon Poison Chain");
			}
			else
			if(m_BasicQuestInfo.m_PlayerClass == EPlayerClass.HUNTER)
			{
				l_SkillFourName = (l_SkillFourTag == "aimedshot" ? "Aimed Shot" : "Snare");
			}
			else
			if(m_BasicQuestInfo.m_PlayerClass == EPlayerClass.RAIN_DANCER)
			{
				l_SkillFourName = (l_SkillFourTag == "thunderstorm" ? "Thunderstorm" : "Life Drain");
			}
			else
			{
				Debug.LogError("[" + gameObject.name + "] DungeonStateManager.SubmitEndQuest() : unknown class!", gameObject);
			}
		}
		else
		{
			l_SkillFourName = "0";
		}

		// Only a player at 0 health or below reports who hurt them last; a living player
		// overwrites the field with NA, and LastEnemyHurtBy returns NA until an enemy hits the
		// local player again.
		if(currPlayerHealth > 0)
		{
			m_LastEnemyHurtBy = "NA";
		}


		// Totals across the four skill slots, sent alongside the per-slot sums.
		int totalClicks = m_AttackClicks +  m_DefenceClicks + m_PotionClicks +  m_AnimalClicks;
		int totalPresses = m_AttackPresses + m_DefencePresses + m_PotionPresses + m_AnimalPresses;

		AppMeasurementBinding.SpiritAnimals_SinglePlayerQuestEnd(m_BasicQuestInfo.m_Tier,
		                                                         m_BasicQuestInfo.m_Cost, 
		                                                         m_BasicQuestInfo.m_ObjectiveType, 
		                                                         m_BasicQuestInfo.m_PetSpecies,
		                                                         m_BasicQuestInfo.m_PlayerLevel,
		                                                         m_BasicQuestInfo.m_EnvironmentName,
		                                                         currPlayerHealth,
		                                                         //attacks
		                                                         l_SkillOneName,
		                                                         m_AttackClicks + m_AttackPresses,
		                                                         l_SkillTwoName,
		                                                         m_DefenceClicks + m_DefencePresses,
		                                                         l_SkillThreeName,
		                                                         m_PotionClicks + m_PotionPresses,
		                                                         l_SkillFourName,
		                                                         m_AnimalClicks + m_AnimalPresses,
		                                                         //not sure what these are...
		                                                         totalClicks,
		                                                         totalPresses,
		                                                         //Globals dungeon loot
		                                                         goldGainedInDungeon,
		                                                         tokensGainedInDungeon, //always 0, not sure if we got tokens
		                                                         expGainedInDungeon,
		                                                         itemsInDungeon.ToArray (),
		                                                         //Combatant Data -- who hurt?
		                                                         m_NumTimesHitByEnemy,
		                                                         //Enemies freed
		                                                         m_NumEnemiesFreed,
		                                                         //last person to hit
		                                                         m_LastEnemyHurtBy,
		                                                         //global attacks
		                                                         m_NumMeleeAtks,
		                                                         m_NumRangedAtks,
		                                                         m_NumMeleeAtks + m_NumRangedAtks,
		                                                         m_TotalMeleeDamage,
		                                                         m_TotalRangedDamage,
		                                                         m_TotalPlayerDamage,
		                                                         //lvl
		                                                         m_BasicQuestInfo.m_PlayerLevel,
		                                                         //gold balance
		                                                         PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold(),
		                                                         PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens(),
                                                                 m_BasicQuestInfo.m_QuestName,
						                                         DatabaseUpdater.GetDatabaseABTestName(),
						                                         DatabaseUpdater.GetDatabaseABIndex(),
						                                         DatabaseUpdater.GetDatabaseABBucketName(),
                                                                 a_Abandoned,
                                                                 PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId);
	}
	#endregion
	
	#region Skill Skittle
	/// <summary>
	/// Called once per skill use; a_Clicked picks the click counter, otherwise the press counter.
	/// The other three skill methods follow the same rule for their slots.
	/// </summary>
	public void AttackSkillUsed(bool a_Clicked)
	{
		if(a_Clicked)
		{
			m_AttackClicks += 1;
		}
		else
		{
			m_AttackPresses += 1;
		}
	}
	
	public void DefenceSkillUsed(bool a_Clicked)
	{
		if(a_Clicked)
		{
			m_DefenceClicks += 1;
		}
		else
		{
			m_DefencePresses += 1;
		}
	}

	public void PotionsSkillUsed(bool a_Clicked)
	{
		if(a_Clicked)
		{
			m_PotionClicks += 1;
		}
		else
		{
			m_PotionPresses += 1;
		}
	}

	public void AnimalSkillUsed(bool a_Clicked)
	{
		if(a_Clicked)
		{
			m_AnimalClicks += 1;
		}
		else
		{
			m_AnimalPresses += 1;
		}
	}
	#endregion

	#region Multiplayer tracking
	/// <summary>
	/// Counts skills per player name, adding the key at 1 on first use.
	/// </summary>
	public void SkillUsedMultiplayer(string a_PlayerName)
	{
		if (m_PlayerSkillsUsed.ContainsKey(a_PlayerName))
		{
			m_PlayerSkillsUsed[a_PlayerName] += 1;
		}
		else
		{
			m_PlayerSkillsUsed.Add(a_PlayerName, 1);
		}
	}

	//attack - melee and ranged will be tracked in their respective timers
	public void AttackDone(bool a_Melee)
	{
		// Counts an attack for the local player; IGotHurtByPlayerNormalAttack also raises these
		// same counters for the local player.
		if (a_Melee)
		{
			m_NumMeleeAtks += 1;
		}
		else
		{
			m_NumRangedAtks += 1;
		}
	}

	/// <summary>
	/// Damage dealt to the tracked target by a player. The total always grows; per-player damage
	/// needs a non-empty name, a_DifferentAttacker adds one distraction per call and a_IsBoss also
	/// adds the damage to boss damage. A null name passes the empty-string test and reaches the
	/// dictionaries, which throw on a null key.
	/// </summary>
	public void IGotHurtByPlayer(int a_Damage, string a_PlayerName = "", string a_EnemySubSpecies = "", bool a_DifferentAttacker = false, bool a_IsBoss = false)
	{
		m_TotalPlayerDamage += a_Damage;

		if (a_PlayerName != string.Empty)
		{
			if (m_PlayerDamage.ContainsKey(a_PlayerName))
			{
				m_PlayerDamage[a_PlayerName] += a_Damage;
			}
			else
			{
				m_PlayerDamage.Add(a_PlayerName, a_Damage);
			}

			//distraction
			if (a_DifferentAttacker)
			{
				if (m_PlayerDistractions.ContainsKey(a_PlayerName))
				{
					m_PlayerDistractions[a_PlayerName]++;
				}
				else
				{
					m_PlayerDistractions.Add(a_PlayerName, 1);
				}
			}

			//damage against boss
			if (a_IsBoss)
			{
				if (m_PlayerBossDamage.ContainsKey(a_PlayerName))
				{
					m_PlayerBossDamage[a_PlayerName] += a_Damage;
				}
				else
				{
					m_PlayerBossDamage.Add(a_PlayerName, a_Damage);
				}
			}
		}
	}

	/// <summary>
	/// Pet damage is credited to the owning player's name; a null name is ignored, while an empty
	/// one is stored as its own key.
	/// </summary>
	public void IGotHurtByPet(int a_Damage, string a_PlayerName)
	{
		if (a_PlayerName == null)
		{
			return;
		}

		if (m_PlayerPetDamage.ContainsKey(a_PlayerName))
		{
			m_PlayerPetDamage[a_PlayerName] += a_Damage;
		}
		else
		{
			m_PlayerPetDamage.Add(a_PlayerName, a_Damage);
		}
	}
	
	/// <summary>
	/// Damage from a basic attack. When the name is empty or matches the local account, the local
	/// count and damage rise; any non-empty name, the local one included, also goes into the
	/// per-player tables, and a ranged call adds one to that player's hit count.
	/// </summary>
	public void IGotHurtByPlayerNormalAttack(bool a_IsMelee, int a_Damage, string a_PlayerName = "")
	{
		if (a_IsMelee)
		{
			if (a_PlayerName == string.Empty || a_PlayerName == PlayerCombatant.m_Instance.PlayerProfile.m_AccountName)
			{
				m_NumMeleeAtks += 1;
				m_TotalMeleeDamage += a_Damage;
			}
			
			if (a_PlayerName != string.Empty)
			{
				if (m_PlayerMeleeDamage.ContainsKey(a_PlayerName))
				{
					m_PlayerMeleeDamage[a_PlayerName] += a_Damage;
				}
				else
				{
					m_PlayerMeleeDamage.Add(a_PlayerName, a_Damage);
				}
			}
		}
		else
		{
			if (a_PlayerName == string.Empty || a_PlayerName == PlayerCombatant.m_Instance.PlayerProfile.m_AccountName)
			{
				m_NumRangedAtks += 1;
				m_TotalRangedDamage += a_Damage;
			}
			
			if (a_PlayerName != string.Empty)
			{
				if (m_PlayerRangedDamage.ContainsKey(a_PlayerName))
				{
					m_PlayerRangedDamage[a_PlayerName] += a_Damage;
				}
				else
				{
					m_PlayerRangedDamage.Add(a_PlayerName, a_Damage);
				}

				//ranged hits
				if (m_PlayerRangeHits.ContainsKey(a_PlayerName))
				{
					m_PlayerRangeHits[a_PlayerName] += 1;
				}
				else
				{
					m_PlayerRangeHits.Add(a_PlayerName, 1);
				}
			}
		}
	}


	/// <summary>
	/// Counts heals per healer name; each call is one heal, whatever its size.
	/// </summary>
	public void IGotHealedByAlly(string a_Healer)
	{
		if (m_PlayerNumberHeals.ContainsKey(a_Healer))
		{
			m_PlayerNumberHeals[a_Healer] += 1;
		}
		else
		{
			m_PlayerNumberHeals.Add(a_Healer, 1);
		}
	}

	/// <summary>
	/// For the local player (empty name or own account), adds the damage to that enemy tag's entry,
	/// so m_NumTimesHitByEnemy holds damage per tag, and records the tag as the last to hurt. Any
	/// non-empty name also adds to that player's damage received.
	/// </summary>
	public void IGotHurtByEnemy(int a_Damage, string a_EnemyTag, string a_PlayerName = "")
	{
		if (a_PlayerName == string.Empty || a_PlayerName == PlayerCombatant.m_Instance.PlayerProfile.m_AccountName)
		{
			if (m_NumTimesHitByEnemy.ContainsKey(a_EnemyTag))
			{
				m_NumTimesHitByEnemy[a_EnemyTag] += a_Damage;
			}
			else
			{
				m_NumTimesHitByEnemy.Add(a_EnemyTag, a_Damage);
			}
			
			m_LastEnemyHurtBy = a_EnemyTag;
		}

		if (a_PlayerName != string.Empty)
		{
			if (m_PlayerDamageReceived.ContainsKey(a_PlayerName))
			{
				m_PlayerDamageReceived[a_PlayerName] += a_Damage;
			}
			else
			{
				m_PlayerDamageReceived.Add(a_PlayerName, a_Damage);
			}
		}
	}

	/// <summary>
	/// Local kills count per enemy tag into m_NumEnemiesFreed; any named killer, the local one
	/// included, also gets a kill in m_PlayerKills.
	/// </summary>
	public void EnemyDied(string a_EnemyTag, string a_Killer = "")
	{
		if (a_Killer == string.Empty || a_Killer == PlayerCombatant.m_Instance.PlayerProfile.m_AccountName)
		{
			if (m_NumEnemiesFreed.ContainsKey(a_EnemyTag))
			{
				m_NumEnemiesFreed[a_EnemyTag] += 1;
			}
			else
			{
				m_NumEnemiesFreed.Add(a_EnemyTag, 1);
			}
		}

		//player kills
		if (a_Killer != string.Empty)
		{
			if (m_PlayerKills.ContainsKey(a_Killer))
			{
				m_PlayerKills[a_Killer] += 1;
			}
			else
			{
				m_PlayerKills.Add(a_Killer, 1);
			}
		}
	}

	/// <summary>
	/// Distance counts only while a multiplayer room exists and has started; calls before that are
	/// dropped.
	/// </summary>
	public void AddRunDistance(string a_PlayerName, float a_Distance)
	{
		if (MultiplayerRoomManager.Instance != null && MultiplayerRoomManager.Instance.m_Started)
		{
			if (m_PlayerDistanceRun.ContainsKey(a_PlayerName))
			{
				m_PlayerDistanceRun[a_PlayerName] += a_Distance;
			}
			else
			{
				m_PlayerDistanceRun.Add(a_PlayerName, a_Distance);
			}
		}
	}

	/// <summary>
	/// Replaces every per-player table with an empty one for the next wave; the local counters and
	/// the award table are left alone, so GetRandomPlayerAward still answers from the last wave.
	/// </summary>
	public void ResetTrackingForNextWave()
	{
		m_PlayerDamage = new Dictionary<string, int>();
		m_PlayerMeleeDamage = new Dictionary<string, int>();
		m_PlayerRangedDamage = new Dictionary<string, int>();
		m_PlayerRangeHits = new Dictionary<string, int>();
		m_PlayerNumberHeals = new Dictionary<string, int>();
		m_PlayerSkillsUsed = new Dictionary<string, int>();
		m_PlayerDamageReceived = new Dictionary<string, int>();
		m_PlayerKills = new Dictionary<string, int>();
		m_PlayerDistractions = new Dictionary<string, int>();
		m_PlayerPetDamage = new Dictionary<string, int>();
		m_PlayerBossDamage = new Dictionary<string, int>();
		m_PlayerDistanceRun = new Dictionary<string, float>();
	}

	/// <summary>
	/// Picks one winner per award from the per-player tables, logs it and files the award under
	/// that name; one player may collect several. Call it after the wave's tracking and before
	/// GetRandomPlayerAward, which returns Error until this has built the award table.
	/// </summary>
	public void LogOutResultsOfWave()
	{
		//set up our award dictionary
		m_PlayerTopAwards = new Dictionary<string, List<string>>();

		//damage done
		KeyValuePair<string, int> tempMax = FindMax(m_PlayerDamage);
		// A table that is empty or holds no positive value gives an empty name and 0, so the award
		// is then filed under the empty name.
		Debug.LogWarning("Player who did the most dmg: " + tempMax.Key + " for " + tempMax.Value + " dmg!");
		AddToPlayerAwards(tempMax.Key, "Damage Dealer");
		
		//melee dmg
		tempMax = FindMax(m_PlayerMeleeDamage);
		Debug.LogWarning("Player who did the most melee dmg: " + tempMax.Key + " for " + tempMax.Value + " dmg!");
		AddToPlayerAwards(tempMax.Key, "Melee Master");
		
		//ranged dmg
		tempMax = FindMax(m_PlayerRangedDamage);
		Debug.LogWarning("Player who did the most ranged dmg: " + tempMax.Key + " for " + tempMax.Value + " dmg!");
		AddToPlayerAwards(tempMax.Key, "Ace Archer");

		//ranged hits
		tempMax = FindMax(m_PlayerRangeHits);
		Debug.LogWarning("Player who had the most ranged hits: " + tempMax.Key + " for " + tempMax.Value + " hits!");
		AddToPlayerAwards(tempMax.Key, "Most Arrows Fired");
		
		//heals
		tempMax = FindMax(m_PlayerNumberHeals);
		Debug.LogWarning("Player who did the most heals: " + tempMax.Key + " with " + tempMax.Value + " heals reaching!");
		AddToPlayerAwards(tempMax.Key, "Healer");
		
		//skills
		tempMax = FindMax(m_PlayerSkillsUsed);
		Debug.LogWarning("Player who used the most skills: " + tempMax.Key + " with " + tempMax.Value + " skills used!");
		AddToPlayerAwards(tempMax.Key, "Skill User");
		
		//max dmg rec'd
		tempMax = FindMax(m_PlayerDamageReceived);
		Debug.LogWarning("Player with most dmg received: " + tempMax.Key + " with " + tempMax.Value + " dmg received!");
		AddToPlayerAwards(tempMax.Key, "Took Some Hits");
		
		//min dmg rec'd
		tempMax = FindMin(m_PlayerDamageReceived);
		// Only names present in the damage-received table are candidates, so a player never hit
		// can't win this; an empty table gives an empty name with int.MaxValue.
		Debug.LogWarning("Player with least dmg received: " + tempMax.Key + " with " + tempMax.Value + " dmg received!");
		AddToPlayerAwards(tempMax.Key, "Hardly a Scratch");
		
		//kills
		tempMax = FindMax(m_PlayerKills);
		Debug.LogWarning("Player with most kills: " + tempMax.Key + " with " + tempMax.Value + " kills!");
		AddToPlayerAwards(tempMax.Key, "Most Animals Freed");
		
		//distractions
		tempMax = FindMax(m_PlayerDistractions);
		Debug.LogWarning("Player with most distractions: " + tempMax.Key + " with " + tempMax.Value + " distractions!");
		// might not always be to ally
		AddToPlayerAwards(tempMax.Key, "Ally Rescuer");

		//pet dmg
		tempMax = FindMax(m_PlayerPetDamage);
		Debug.LogWarning("Player with most pet damage: " + tempMax.Key + " with " + tempMax.Value + " damage!");
		AddToPlayerAwards(tempMax.Key, "Fierce Spirit Animal");

		//skills dmg (dmg minus melee & ranged)
		Dictionary<string, int> tempSkillsTotal = new Dictionary<string, int>();
		// Skill damage is total damage minus melee and ranged: 500 total, 200 melee and 150 ranged
		// gives 150. Only players in m_PlayerDamage are considered.
		foreach (KeyValuePair<string, int> entry in m_PlayerDamage)
		{
			tempSkillsTotal.Add(entry.Key, entry.Value);
			if (m_PlayerMeleeDamage.ContainsKey(entry.Key))
			{
				tempSkillsTotal[entry.Key] -= m_PlayerMeleeDamage[entry.Key];
			}
			
			if (m_PlayerRangedDamage.ContainsKey(entry.Key))
			{
				tempSkillsTotal[entry.Key] -= m_PlayerRangedDamage[entry.Key];
			}
		}

		tempMax = FindMax(tempSkillsTotal);
		Debug.LogWarning("Player with most skills damage: " + tempMax.Key + " with " + tempMax.Value + " damage!");
		AddToPlayerAwards(tempMax.Key, "Dangerous Skills");

		//boss dmg
		tempMax = FindMax(m_PlayerBossDamage);
		Debug.LogWarning("Player with most damage to boss: " + tempMax.Key + " with " + tempMax.Value + " damage!");
		AddToPlayerAwards(tempMax.Key, "Boss Battler");

		//distance run
		KeyValuePair<string, float> tempMaxFloat = FindMaxFloat(m_PlayerDistanceRun);
		// Distance uses the float variant of the same search.
		Debug.LogWarning("Player with most distance run: " + tempMaxFloat.Key + " with " + tempMaxFloat.Value + " squared units!");
		AddToPlayerAwards(tempMaxFloat.Key, "Furthest Runner");
	}

	/// <summary>
	/// Creates the list on a name's first award and appends after that, so a stored list is never
	/// empty, which the random pick in GetRandomPlayerAward needs.
	/// </summary>
	protected void AddToPlayerAwards(string a_PlayerName, string a_AwardDescription)
	{
		if (m_PlayerTopAwards.ContainsKey(a_PlayerName))
		{
			m_PlayerTopAwards[a_PlayerName].Add(a_AwardDescription);
		}
		else
		{
			List<string> awards = new List<string>();
			awards.Add(a_AwardDescription);
			m_PlayerTopAwards.Add(a_PlayerName, awards);
		}
	}

	/// <summary>
	/// Linear scan keeping the first entry strictly above the best so far, starting from 0. Ties go
	/// to whichever entry the dictionary enumerates first, and that order isn't defined; values of
	/// 0 or below never win.
	/// </summary>
	public KeyValuePair<string, int> FindMax(Dictionary<string, int> a_Dictionary)
	{
		string player = string.Empty;
		int max = 0;
		
		foreach (KeyValuePair<string, int> entry in a_Dictionary)
		{
			if (entry.Value > max)
			{
				max = entry.Value;
				player = entry.Key;
			}
		}

		return (new KeyValuePair<string, int>(player, max));
	}

	/// <summary>
	/// Same scan for the smallest value, starting from int.MaxValue; an empty table returns an
	/// empty name with int.MaxValue.
	/// </summary>
	public KeyValuePair<string, int> FindMin(Dictionary<string, int> a_Dictionary)
	{
		string player = string.Empty;
		int min = int.MaxValue;
		
		foreach (KeyValuePair<string, int> entry in a_Dictionary)
		{
			if (entry.Value < min)
			{
				min = entry.Value;
				player = entry.Key;
			}
		}
		
		return (new KeyValuePair<string, int>(player, min));
	}

	/// <summary>
	/// Float version of FindMax with the same tie and zero rules.
	/// </summary>
	public KeyValuePair<string, float> FindMaxFloat(Dictionary<string, float> a_Dictionary)
	{
		string player = string.Empty;
		float max = 0;
		
		foreach (KeyValuePair<string, float> entry in a_Dictionary)
		{
			if (entry.Value > max)
			{
				max = entry.Value;
				player = entry.Key;
			}
		}
		
		return (new KeyValuePair<string, float>(player, max));
	}

	/// <summary>
	/// Picks one of the player's awards at random; the integer Random.Range excludes its upper
	/// bound, so the index runs from 0 to Count - 1. A name with no awards gets Reservist.
	/// </summary>
	public string GetRandomPlayerAward(string a_PlayerName)
	{
		if (m_PlayerTopAwards != null)
		{
			if (m_PlayerTopAwards.ContainsKey(a_PlayerName))
			{
				List<string> playerAwards = m_PlayerTopAwards[a_PlayerName];
				return playerAwards[UnityEngine.Random.Range(0, playerAwards.Count)];
			}
			else
			{
				return ("Reservist");
			}
		}
		else
		{
			Debug.LogError("Player Top Awards Dictionary not set up yet!");
			return "Error";
		}
	}

	/// <summary>
	/// Sends the wave report for the local player. The chat counters and m_NumRespawns are read and
	/// then zeroed before sending, so each report covers only the time since the last wave or match
	/// report. a_Failed picks the failure call, which adds the last enemy to hurt; otherwise the
	/// completion call is used, which adds a_TimeElapsed.
	/// </summary>
	public void SubmitMultiplayerWaveEnd(int a_TeamSize, int a_WaveNum, string a_WaveName, int a_HeroNumber, bool a_Failed = false, int a_TimeElapsed = 0)
	{
		// --- the only variable from the start that we need to update
		//     is the current player's level
		int playerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		int currPlayerGold = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold();

		string l_SkillOneTag = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[0];
		string l_SkillOneName = string.Empty;
		if(!string.IsNullOrEmpty(l_SkillOneTag))
		{
			l_SkillOneName = (l_SkillOneTag == "burst" ? "Burst" : "Charge");
		}
		else
		{
			l_SkillOneName = "0";
		}
		
		string l_SkillTwoTag = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[1];
		string l_SkillTwoName = string.Empty;
		if(!string.IsNullOrEmpty(l_SkillTwoTag))
		{
			l_SkillTwoName = (l_SkillTwoTag == "heal" ? "Heal" : "Decoy");
		}
		else
		{
			l_SkillTwoName = "0";
		}
		
		string l_SkillThreeTag = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[2];
		string l_SkillThreeName = string.Empty;
		if(!string.IsNullOrEmpty(l_SkillThreeTag))
		{
			l_SkillThreeName = (l_SkillThreeTag == "wot" ? "Thorns" : "Sticky Sap");
		}
		else
		{
			l_SkillThreeName = "0";
		}
		
		Debug.LogError("[" + gameObject.name + "] ---- This needs to be updated to the new pet system!", gameObject);

		string l_SkillFourTag = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[3];
		string l_SkillFourName = string.Empty;

		// Class comes from the live player data rather than m_BasicQuestInfo, which multiplayer
		// scenes never build; an unlisted class leaves slot four empty without logging.
		EPlayerClass myClass = (EPlayerClass) PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass;

		if(!string.IsNullOrEmpty(l_SkillFourTag))
		{
			if (myClass == EPlayerClass.BRAWLER)
			{
				l_SkillFourName = (l_SkillFourTag == "tigerclaw" ? "Tiger Claw" : "Tiger Ambush");
			}
			else if (myClass == EPlayerClass.TRICKSTER)
			{
				l_SkillFourName = (l_SkillFourTag == "foxspeed" ? "Fox Frenzy" : "Fox Tail");
			}
			else if (myClass == EPlayerClass.ICE_MYSTIC)
			{
				l_SkillFourName = (l_SkillFourTag == "cascade" ? "Penguin Avalanche" : "Penguin Iceberg");
			}
			else if (myClass == EPlayerClass.REAVER)
			{
				l_SkillFourName = (l_SkillFourTag == "emberseed" ? "Komodo Dragon Ember Seed" : "Komodo Dragon Poison Chain");
			}
			else if (myClass == EPlayerClass.HUNTER)
			{
				l_SkillFourName = (l_SkillFourTag == "aimedshot" ? "Aimed Shot" : "Snare");
			}
			else if (myClass == EPlayerClass.RAIN_DANCER)
			{
				l_SkillFourName = (l_SkillFourTag == "thunderstorm" ? "Thunderstorm" : "Life Drain");
			}
		}
		else
		{
			l_SkillFourName = "0";
		}


		int totalClicks = m_AttackClicks +  m_DefenceClicks + m_PotionClicks +  m_AnimalClicks;
		int totalPresses = m_AttackPresses + m_DefencePresses + m_PotionPresses + m_AnimalPresses;

		//packing up messages
		int msgSent = ChatMP.m_NumMessagesSent;
		// The chat counters are static, so zeroing them here resets them for every reader, not
		// just this report.
		int msgRejected = ChatMP.m_NumMessagesRejected;

		//reset
		ChatMP.m_NumMessagesSent = 0;
		ChatMP.m_NumMessagesRejected = 0;

		//packing up respawns
		int respawns = m_NumRespawns;
		m_NumRespawns = 0;


		if (a_Failed)
		{
			AppMeasurementBinding.SpiritAnimals_MultiplayerWaveFailed(a_TeamSize,
			                                                        a_WaveNum,
			                                                        a_WaveName,
			                                                        playerLevel,
			                                                        (EPetSpecies) PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex,
			                                                          //attacks
			                                                          l_SkillOneName,
			                                                          m_AttackClicks + m_AttackPresses,
			                                                          l_SkillTwoName,
			                                                          m_DefenceClicks + m_DefencePresses,
			                                                          l_SkillThreeName,
			                                                          m_PotionClicks + m_PotionPresses,
			                                                          l_SkillFourName,
			                                                          m_AnimalClicks + m_AnimalPresses,
			                                                          //not sure what these are...
			                                                          totalClicks,
			                                                          totalPresses,
			                                                          //Globals dungeon loot
			                                                          goldGainedInDungeon,
			                                                          expGainedInDungeon,
			                                                          itemsInDungeon.ToArray (),
			                                                          //Combatant Data -- who hurt?
			                                                          m_NumTimesHitByEnemy,
			                                                            //Enemies freed
			                                                            m_NumEnemiesFreed,
			                                                            //last person to hit
			                                                            m_LastEnemyHurtBy,
			                                                            //global attacks
			                                                            m_NumMeleeAtks,
			                                                            m_NumRangedAtks,
			                                                            m_NumMeleeAtks + m_NumRangedAtks,
			                                                            m_TotalMeleeDamage,
			                                                            m_TotalRangedDamage,
			                                                            m_TotalMeleeDamage + m_TotalRangedDamage,//only take in total damage with melee / ranged
			                                                          //lvl
			                                                          playerLevel,
			                                                          //gold balance
			                                                          currPlayerGold,
						                                              DatabaseUpdater.GetDatabaseABTestName(),
						                                              DatabaseUpdater.GetDatabaseABIndex(),
						                                              DatabaseUpdater.GetDatabaseABBucketName(),
						                                              a_HeroNumber,
                                                                    msgSent,
                                                                    msgRejected,
                                                                    respawns);
		}
		else
		{
			//send off message - sneek peek
			AppMeasurementBinding.SpiritAnimals_MultiplayerWaveCompleted(
			                                                            a_TeamSize,
			                                                            a_WaveNum,
			                                                            a_WaveName,
			                                                            a_TimeElapsed,
			                                                            playerLevel,
			                                                            (EPetSpecies) PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex,
			                                                            //attacks
			                                                            l_SkillOneName,
			                                                            m_AttackClicks + m_AttackPresses,
			                                                            l_SkillTwoName,
			                                                            m_DefenceClicks + m_DefencePresses,
			                                                            l_SkillThreeName,
			                                                            m_PotionClicks + m_PotionPresses,
			                                                            l_SkillFourName,
			                                                            m_AnimalClicks + m_AnimalPresses,
			                                                            //not sure what these are...
			                                                            totalClicks,
			                                                            totalPresses,
			                                                            //Globals dungeon loot
			                                                            goldGainedInDungeon,
			                                                            expGainedInDungeon,
			                                                            itemsInDungeon.ToArray (),
			                                                            //Combatant Data -- who hurt?
			                                                            m_NumTimesHitByEnemy,
			                                                            //Enemies freed
			                                                            m_NumEnemiesFreed,
			                                                            //global attacks
			                                                            m_NumMeleeAtks,
			                                                            m_NumRangedAtks,
			                                                            m_NumMeleeAtks + m_NumRangedAtks,
			                                                            m_TotalMeleeDamage,
			                                                            m_TotalRangedDamage,
			                                                            m_TotalMeleeDamage + m_TotalRangedDamage,//only take in total damage with melee / ranged
			                                                            //lvl
			                                                            playerLevel,
			                                                            //gold balance
			                                                            currPlayerGold,
						                                                DatabaseUpdater.GetDatabaseABTestName(),
						                                                DatabaseUpdater.GetDatabaseABIndex(),
						                                                DatabaseUpdater.GetDatabaseABBucketName(),
						                                                a_HeroNumber,
																		msgSent,
																		msgRejected,
																		respawns);
		}
	}

	/// <summary>
	/// Sends the versus match report with the result, faction, first phase and join status as
	/// given. Skill names, chat and respawn handling follow SubmitMultiplayerWaveEnd, including
	/// zeroing those counters before the send.
	/// </summary>
	public void SubmitPVPMatchEnded(bool a_WonGame, string a_Faction, string a_FirstPhase, string a_JoinStatus)
	{
		// --- the only variable from the start that we need to update
		//     is the current player's level
		int playerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		int currPlayerGold = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold();
		
		string l_SkillOneTag = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[0];
		string l_SkillOneName = string.Empty;
		if(!string.IsNullOrEmpty(l_SkillOneTag))
		{
			l_SkillOneName = (l_SkillOneTag == "burst" ? "Burst" : "Charge");
		}
		else
		{
			l_SkillOneName = "0";
		}
		
		string l_SkillTwoTag = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[1];
		string l_SkillTwoName = string.Empty;
		if(!string.IsNullOrEmpty(l_SkillTwoTag))
		{
			l_SkillTwoName = (l_SkillTwoTag == "heal" ? "Heal" : "Decoy");
		}
		else
		{
			l_SkillTwoName = "0";
		}
		
		string l_SkillThreeTag = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[2];
		string l_SkillThreeName = string.Empty;
		if(!string.IsNullOrEmpty(l_SkillThreeTag))
		{
			l_SkillThreeName = (l_SkillThreeTag == "wot" ? "Thorns" : "Sticky Sap");
		}
		else
		{
			l_SkillThreeName = "0";
		}
		
		Debug.LogError("[" + gameObject.name + "] ---- This needs to be updated to the new pet system!", gameObject);

		string l_SkillFourTag = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[3];
		string l_SkillFourName = string.Empty;
		
		EPlayerClass myClass = (EPlayerClass) PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_PlayerClass;

		if(!string.IsNullOrEmpty(l_SkillFourTag))
		{
			if (myClass == EPlayerClass.BRAWLER)
			{
				l_SkillFourName = (l_SkillFourTag == "tigerclaw" ? "Tiger Claw" : "Tiger Ambush");
			}
			else if (myClass == EPlayerClass.TRICKSTER)
			{
				l_SkillFourName = (l_SkillFourTag == "foxspeed" ? "Fox Frenzy" : "Fox Tail");
			}
			else if (myClass == EPlayerClass.ICE_MYSTIC)
			{
				l_SkillFourName = (l_SkillFourTag == "cascade" ? "Penguin Avalanche" : "Penguin Iceberg");
			}
			else if (myClass == EPlayerClass.REAVER)
			{
				l_SkillFourName = (l_SkillFourTag == "emberseed" ? "Komodo Dragon Ember Seed" : "Komodo Dragon Poison Chain");
			}
			else if (myClass == EPlayerClass.HUNTER)
			{
				l_SkillFourName = (l_SkillFourTag == "aimedshot" ? "Aimed Shot" : "Snare");
			}
			else if (myClass == EPlayerClass.RAIN_DANCER)
			{
				l_SkillFourName = (l_SkillFourTag == "thunderstorm" ? "Thunderstorm" : "Life Drain");
			}
		}
		else
		{
			l_SkillFourName = "0";
		}
		
		//packing up messages
		int msgSent = ChatMP.m_NumMessagesSent;
		int msgRejected = ChatMP.m_NumMessagesRejected;

		//reset
		ChatMP.m_NumMessagesSent = 0;
		ChatMP.m_NumMessagesRejected = 0;

		//packing up respawns
		int respawns = m_NumRespawns;
		m_NumRespawns = 0;

		// GetTeamCounts must assign its out arguments, so these -1 starting values never reach the
		// report.
		int numBlueTeam = -1;
		int numRedTeam = -1;
		Helper.GetTeamCounts(out numBlueTeam, out numRedTeam);
		
		AppMeasurementBinding.SpiritAnimals_PVP_VersusMatchCompleted( a_WonGame,
		                                                             numBlueTeam,
		                                                             numRedTeam,
		                                                             (EPetSpecies) PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex,
		                                                             playerLevel,
		                                                             a_Faction,
		                                                             a_FirstPhase,
		                                                             a_JoinStatus,
		                                                             //attacks
		                                                             l_SkillOneName,
		                                                             m_AttackClicks + m_AttackPresses,
		                                                             l_SkillTwoName,
		                                                             m_DefenceClicks + m_DefencePresses,
		                                                             l_SkillThreeName,
		                                                             m_PotionClicks + m_PotionPresses,
		                                                             l_SkillFourName,
		                                                             m_AnimalClicks + m_AnimalPresses,
		                                                             //Globals dungeon loot
		                                                             goldGainedInDungeon,
		                                                             expGainedInDungeon,
		                                                             itemsInDungeon.ToArray (),
		                                                             //Combatant Data -- who hurt?
		                                                             m_NumTimesHitByEnemy,
		                                                             //Enemies freed
		                                                             m_NumEnemiesFreed,
		                                                             //global attacks
		                                                             m_NumMeleeAtks,
		                                                             m_NumRangedAtks,
		                                                             m_NumMeleeAtks + m_NumRangedAtks,
		                                                             m_TotalMeleeDamage,
		                                                             m_TotalRangedDamage,
		                                                             m_TotalMeleeDamage + m_TotalRangedDamage,//only take in total damage with melee / ranged
		                                                             //lvl
		                                                             playerLevel,
		                                                             //gold balance
		                                                             currPlayerGold,
		                                                             msgSent,
		                                                             msgRejected,
		                                                             respawns);
	}
	#endregion

}
