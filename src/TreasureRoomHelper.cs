using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// When this gets loaded, it spawns the treasure chests, sets them to the treasure chest layer and moves the player to the treasure room start position.
public class TreasureRoomHelper : MonoBehaviour
{
	public List<SpawnPoint> m_TreasureSpawnPoints;
	public SpawnPoint m_SuperTreasureSpawnPoint;
	public InteractiveObject m_ExitTransitionPoint;
	
	private bool m_ExitingTreasureRoom = false;
	
	public int m_TreasureChestLayer = 28;
	
	public GameObject m_TreasureRoomFoundText;
    public const float m_TreasureRoomFoundFadeSpeed = 1.5f;

	protected bool m_didRepositionPlayer = false;
	
	public List<string> itemsInTreasureRoom = new List<string>();
	public int expGainedInTreasureRoom = 0;
	public int goldGainedInTreasureRoom = 0;

	void Awake()
    {
		
		// These handlers are static events, so they must be removed in OnDestroy or a dead helper
		// keeps counting.
		adv_InventoryManager.ExpGainedDelegate += OnExpGained;
        adv_InventoryManager.MoneyReceivedDelegate += OnGoldGained;
        adv_InventoryManager.ItemAddedDelegate += OnItemAdded;
		
		// Removed in ShowTreasureRoomText, so the text shows only the first time the loading
		// screen hides.
		LoadingScreen.OnLoadingScreenHidden += ShowTreasureRoomText;
    }
	
	void OnDestroy()
	{
		adv_InventoryManager.ExpGainedDelegate -= OnExpGained;
        adv_InventoryManager.MoneyReceivedDelegate -= OnGoldGained;
        adv_InventoryManager.ItemAddedDelegate -= OnItemAdded;
	}
	
	void ShowTreasureRoomText()
	{
		LoadingScreen.OnLoadingScreenHidden -= ShowTreasureRoomText;
		StartCoroutine(ShowTreasureRoomFoundText());
	}
	
	IEnumerator ShowTreasureRoomFoundText()
	{
		// Short pause so the text appears after the loading screen has cleared.
		yield return new WaitForSeconds(0.5f);
		
		m_TreasureRoomFoundText.SetActive(true);
		
		UIWidget[] widgets = m_TreasureRoomFoundText.GetComponentsInChildren<UIWidget>();
        if (widgets != null)
        {
			float alpha = 0;
			
			while(alpha < 1f)
			{
            	// The fade uses the game's own time keeper, so at speed 1.5 it takes about two
            	// thirds of a second each way.
            	alpha += scrTimeKeeper.Instance.f_deltaTime * m_TreasureRoomFoundFadeSpeed;
            	foreach (UIWidget widget in widgets)
			    {
        			// The last step can push alpha slightly past 1 or below 0 before the loop
        			// ends.
        			widget.color = SetWidgetAlpha(widget, alpha);
    			}
				
				yield return null;
			}
			
			yield return new WaitForSeconds(2);
			
			alpha = 1f;
			while(alpha > 0)
			{
            	alpha -= scrTimeKeeper.Instance.f_deltaTime * m_TreasureRoomFoundFadeSpeed;
            	foreach (UIWidget widget in widgets)
			    {
        			widget.color = SetWidgetAlpha(widget, alpha);
    			}
				
				yield return null;
			}
			
			m_TreasureRoomFoundText.SetActive(false);
		}
    }
	
	protected Color SetWidgetAlpha(UIWidget widget, float alpha)
    {
        Color tempAlpha = widget.color;
        tempAlpha.a = alpha;
        return tempAlpha;
    }
	
	protected void OnExpGained(int a_Count)
    {
		expGainedInTreasureRoom += a_Count;
    }
	
	protected void OnGoldGained(int a_Count)
    {
        goldGainedInTreasureRoom += a_Count;
    }

	// itemTag is the item.m_InventoryName
    protected void OnItemAdded(string itemTag, int count)
	{
		// Case-insensitive substring test, so any tag containing "collectable" is skipped.
		if(itemTag.ToLower().Contains("collectable"))
		{
			// Collectables are not counted as treasure room items
			return;
		}
		
        // Duplicate tags are kept, one entry per add, and the count argument is ignored.
        itemsInTreasureRoom.Add(itemTag);
	}

    void Start()
    {
		// The exit is marked finished spawning up front so it is usable straight away.
		m_ExitTransitionPoint.SetIsFinishedSpawning(true);
		
        InteractiveSpawnManager _IS = FindObjectOfType(typeof(InteractiveSpawnManager)) as InteractiveSpawnManager;
        if (_IS != null)
        {
			// Spawn a random number of treasure chests, 5 if the limits are not set
			int treasureCount = 5;
			adv_Constant minTreasure = ConstantsHolder.instance.GetByTag("TreasureRoomMinChests");
        	adv_Constant maxTreasure = ConstantsHolder.instance.GetByTag("TreasureRoomMaxChests");
        	if (minTreasure != null && maxTreasure != null)
        	{
            	// Random.Range with ints excludes the maximum, so min 3 and max 6 gives 3 to 5
            	// chests.
            	treasureCount = Random.Range(minTreasure.m_Integer, maxTreasure.m_Integer);
        	}
			
			if (m_SuperTreasureSpawnPoint != null)
        	{
				DestructibleObject spawnedSuperTreasureChest = _IS.SpawnTreasureRoomSuperChest(m_SuperTreasureSpawnPoint);
            	// Chests are moved to the treasure chest layer, 28 by default.
            	Helper.SetLayerRecursively(spawnedSuperTreasureChest.transform, m_TreasureChestLayer);
			}
			
			List<DestructibleObject> spawnedChests = _IS.SpawnTreasureRoomChests(m_TreasureSpawnPoints, treasureCount);
			
            foreach(DestructibleObject chest in spawnedChests)
            {
				Helper.SetLayerRecursively(chest.transform, m_TreasureChestLayer);
            }
		}
		else
        {
            Debug.LogError("Interactive spawn manager is null in treasure room! Cant spawn treasure chests!");
        }
		
		// The DungeonStateManager was kept alive through the level load, so release it now
		if(DungeonStateManager.instance != null)
		{
			// Pairs with PersistThroughLoad in EnterTreasureRoom; once the room is loaded the
			// manager may go again.
			DungeonStateManager.instance.UnPersistThroughLoad();
		}
    }

	/// <summary>
	/// Static, so it survives the level load and is read both when deciding and when reporting on
	/// exit.
	/// </summary>
	static QuestTier m_LastQuestTier = QuestTier.Tier1;
    public static void SetCurrentQuestTier(QuestTier a_QuestTier)
    {
        m_LastQuestTier = a_QuestTier;
    }
	
	public static bool IsEnteringTreasureRoom()
	{
		// Defaults used when the constants table lacks an entry.
		float tier1Chance = 0.2f;
		float tier2Chance = 0.4f;
		float tier3Chance = 1f;
		float tier4Chance = 0f;
		adv_Constant chanceOfTier1 = ConstantsHolder.instance.GetByTag("TreasureChanceTier1");
        adv_Constant chanceOfTier2 = ConstantsHolder.instance.GetByTag("TreasureChanceTier2");
		adv_Constant chanceOfTier3 = ConstantsHolder.instance.GetByTag("TreasureChanceTier3");
        adv_Constant chanceOfTier4 = ConstantsHolder.instance.GetByTag("TreasureChanceTier4");
        if(chanceOfTier1 != null)
		{
			tier1Chance = chanceOfTier1.m_Float;
		}
		
		if(chanceOfTier2 != null)
		{
			tier2Chance = chanceOfTier2.m_Float;
		}
		
		if(chanceOfTier3 != null)
		{
			tier3Chance = chanceOfTier3.m_Float;
		}
		
		if(chanceOfTier4 != null)
		{
			tier4Chance = chanceOfTier4.m_Float;
		}
		
		float chanceToUse = 0f;
		// The table names map one step off the tier enum: Tier3 uses the second chance, Tier4 the
		// third, Tier5 the fourth. Tier2 and any other tier get zero.
		if(m_LastQuestTier == QuestTier.Tier1)
		{
			chanceToUse = tier1Chance;
		}
		else if(m_LastQuestTier == QuestTier.Tier3)
		{
			chanceToUse = tier2Chance;
		}
		else if(m_LastQuestTier == QuestTier.Tier4)
		{
			chanceToUse = tier3Chance;
		}
		else if(m_LastQuestTier == QuestTier.Tier5)
		{
			chanceToUse = tier4Chance;
		}
		
		// A chance of zero never enters; a chance of 1 always does, since Random.value never
		// exceeds 1.
		if(chanceToUse > 0 && Random.value <= chanceToUse)
		{
			Debug.LogWarning("Now going to enter the treasure room! Last quest was tier ["+m_LastQuestTier+"], chance was ["+chanceToUse+"]!");
			// Entering starts the load as a side effect, so callers must not show the quest popup
			// when this returns true.
			EnterTreasureRoom();
			return true;
		}
		else
		{
			Debug.Log("Not going to enter the treasure room this time. Last quest was tier ["+m_LastQuestTier+"], chance was ["+chanceToUse+"]! Showing the quest popup instead.");
			return false;
		}
	}
	
	public static void EnterTreasureRoom()
    {
		// Make sure the player health max is recalculated for the player's level before entering the treasure room. Note that the player level cannot go beyond LEVEL_CAP
		int playersCurrentLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		
		// Calculate what the updated health should be, based on the "real" level.
		int adjustedLevel = Mathf.Min(playersCurrentLevel, 40);
		float baseMaxHealth = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("BASE_PLAYER_HEALTH").GetFloatValue();
        float modifierLevel = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("MODIFIER_PLAYER_HEALTH_LEVEL").GetFloatValue();
        float scaling = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("MODIFIER_PLAYER_HEALTH_SCALING").GetFloatValue();
        int levelCap = ConstantsHolder.instance.GetByTag("LEVEL_CAP").m_Integer;
        // With base 100, level modifier 1.1, scaling 1, cap 40 and level 3: 100 × 1.1² × 1 = 121.
        float playerMaxHealth = baseMaxHealth * Mathf.Pow(modifierLevel, adjustedLevel - 1) * Mathf.Pow(scaling, levelCap - adjustedLevel);
		
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.SetPlayerHealthMax(playerMaxHealth);

		if(DungeonStateManager.instance != null)
		{
			// We need to reset the DungeonStateManager so that things (like door guardians) work in the new treasure room. We use persistThroughLoad to make sure it keeps its instance through the next few level loads...
			DungeonStateManager.instance.PersistThroughLoad();
		}
		
		// We also want to reset the item drop chances so that it is balanced for the treasure room
		MonoBehaviourSingleton<LootManager>.Instance.ResetItemDropsForTreasureRoom();
		
		// A static method cannot start a coroutine itself, so it runs on a shared MonoBehaviour.
		StaticMono.GetInstance().StartCoroutine(LoadTreasureRoomDelayed());
	}
	static IEnumerator LoadTreasureRoomDelayed()
    {
        int _LoadingScreenID = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.DownloadingFiles, null, null);
		
		// Let it start showing loading screen before hitting this level load...
		yield return null;
		// Two frames let the loading screen draw before the blocking load begins.
		yield return null;
		
		JALVIBEXApplication.LoadLevelThroughBlank("TreasureRoom");
        // Tell loading screen its ok to hide.  Internally handles the case if it has outlived its usefulness.
        LoadingScreen.NotifyLoadingComplete(_LoadingScreenID);
	}

    void Update()
    {
		// After it has spawned the chests, we can relocate the player to be correctly positioned with the items
		if(!m_didRepositionPlayer)
		{
			// Runs once, on the first Update, after Start has spawned the chests.
			m_didRepositionPlayer = true;
			
			PlayerCombatant m_Player = PlayerCombatant.m_Instance;
			
			Transform playerParent = m_Player.m_Transform.parent;
			// The parent is moved, not the player, so children keep their local offsets.
			playerParent.position = new Vector3(0.1055847f, 0, -17.66012f);
			
			// Snap the interpolated position to the new real position
			m_Player.m_Transform.GetComponentInChildren<PlayerMovementInterpolator>().SnapToRealPosition();
		}
		
        // If we havent entered the treasure room to exit, check for that collision :S
		if(!m_ExitingTreasureRoom)
		{
			// The flag means the exit fires once; after that the check is skipped.
			if(m_ExitTransitionPoint.IsObjectClose(PlayerCombatant.m_Instance.m_Transform.position))
			{
				ExitTreasureRoom();
			}
		}
	}
	
	void ExitTreasureRoom()
	{
		m_ExitingTreasureRoom = true;
		
		// The reported level is read on exit, after any level gained in the room.
		AppMeasurementBinding.SpiritAnimals_TreasureRoom(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level, m_LastQuestTier, itemsInTreasureRoom.ToArray(), goldGainedInTreasureRoom, expGainedInTreasureRoom);
		
		QuestManager.m_Instance.ShowWinScreenForEndOfQuest();
	}
}
