using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class manages all the steps and actions in the player's tutorial.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	public float m_BileAnimal2DistanceFromPlayer = 6.0f;

	[Header("Uploading Profile Picture Popup")]
	/// <summary>
	/// The popup that appears when the user is sharing a screenshot on Facebook.
	/// </summary>
	public GameObject m_UploadingAvatarPopup;
	
	[Header("Trigger Dialogues")]
	/// <summary>
	/// The adv_NonPlayerCharacter that has the character dialogue that is shown when the player enters the scene.
	/// </summary>
	public adv_NonPlayerCharacter m_IntroDialogue;
	/// <summary>
	/// The adv_NonPlayerCharacter that has the character dialogue that is shown after the player moves near to talk to Olvan Lenori.
	/// </summary>
	public adv_NonPlayerCharacter m_TalkToOlvanLenoriDialogue;
	/// <summary>
	/// The adv_NonPlayerCharacter that has the character dialogue that is shown after the player has selected their Spirit Animal.
	/// </summary>
	public adv_NonPlayerCharacter m_AfterChoosingSpiritAnimalDialoguePart1;
	/// <summary>
	/// The adv_NonPlayerCharacter that has the character dialogue that is shown after the player has selected their Spirit Animal - Fox.
	/// </summary>
	public adv_NonPlayerCharacter m_AfterChoosingSpiritAnimalDialoguePart2Fox;
	/// <summary>
	/// The adv_NonPlayerCharacter that has the character dialogue that is shown after the player has selected their Spirit Animal - Tiger.
	/// </summary>
	public adv_NonPlayerCharacter m_AfterChoosingSpiritAnimalDialoguePart2Tiger;
	/// <summary>
	/// The adv_NonPlayerCharacter that has the character dialogue that is shown after the player has selected their Spirit Animal - Penguin.
	/// </summary>
	public adv_NonPlayerCharacter m_AfterChoosingSpiritAnimalDialoguePart2Penguin;
	/// <summary>
	/// The adv_NonPlayerCharacter that has the character dialogue that is shown after the player has selected their Spirit Animal - Dragon.
	/// </summary>
	public adv_NonPlayerCharacter m_AfterChoosingSpiritAnimalDialoguePart2Dragon;
	/// <summary>
	/// The adv_NonPlayerCharacter that has the character dialogue that is shown after the player has selected their Spirit Animal.
	/// </summary>
	public adv_NonPlayerCharacter m_AfterChoosingSpiritAnimalDialoguePart3;
	/// <summary>
	/// The adv_NonPlayerCharacter that has the character dialogue that is shown after the player has selected their Spirit Animal.
	/// </summary>
	public adv_NonPlayerCharacter m_AfterChoosingSpiritAnimalDialoguePart3d;
	/// <summary>
	/// The adv_NonPlayerCharacter that has the character dialogue that is shown after the player has selected their Spirit Animal.
	/// </summary>
	public adv_NonPlayerCharacter m_AfterChoosingSpiritAnimalDialoguePart3e;
	/// <summary>
	/// The adv_NonPlayerCharacter that has the character dialogue that is shown when the spawn the second Bile Animal.
	/// </summary>
	public adv_NonPlayerCharacter m_AnotherBileAnimalDialogue;
	/// <summary>
	/// The adv_NonPlayerCharacter that has the character dialogue that is shown when the player fires their first arrow at a Bile Animal.
	/// </summary>
	public adv_NonPlayerCharacter m_ChargeSkillDialogue;
	/// <summary>
	/// The adv_NonPlayerCharacter that has the character dialogue shown at the end of the tutorial when the last bile animal has died.
	/// </summary>
	public adv_NonPlayerCharacter m_EndingDialogue;
	
	[Header("Trigger Interactions")]
	/// <summary>
	/// The move to talk marker that will appear on the spot the player needs to walk to to trigger the a_TalkToOlvanLenoriDialogue
	/// </summary>
	public GameObject m_MoveToTalkMarker;
	/// <summary>
	/// The position the player has to walk to in order to trigger the intro dialogue.
	/// </summary>
	public GameObject m_EntranceMoveToPosition;
	/// <summary>
	/// The position where the player has to drag Keith (OlvanLenori) to back when triggering the a_TalkToOlvanLenoriDialogue.
	/// </summary>
	public GameObject m_EntranceKeithMovePosition;
	/// <summary>
	/// The position the player moves to in order to conversate with Olvan Lenori.
	/// </summary>
	public GameObject m_PlayerMoveToPosition;
	/// <summary>
	/// The position that the player will look at after they have moved to converse with Olvan.
	/// </summary>
	public GameObject m_PlayerLookAtPosition;

	[Header("Tutorial Instruction Boxes")]
	/// <summary>
	/// The background for the tutorial instructions to display on top of.
	/// </summary>
	public GameObject m_InstructionTextBackgrond;
	/// <summary>
	/// A UI element that tells the player to left click to move around.
	/// </summary>
	public GameObject m_LeftClickToMoveInstructions;
	/// <summary>
	/// A UI element that tells the player to left click to pick up weapons.
	/// </summary>
	public GameObject m_LeftClickPickupWeapons;
	/// <summary>
	/// A UI element that tells the player to left click to attack.
	/// </summary>
	public GameObject m_LeftClickToAttack;
	/// <summary>
	/// A UI element that tells the player to right click to attack with a ranged attack.
	/// </summary>
	public GameObject m_RightClickToRangedAttack;
	/// <summary>
	/// A UI element that tells the player to press 1 to use a charge skill.
	/// </summary>
	public GameObject m_PressOneToCharge;

	[Header("Tutorial Objects")]
	/// <summary>
	/// Olvan Lenori's navigation agent that is used to move him away now.
	/// </summary>
	public NavigationAgentComponent m_KeithNavigationAgent;
	/// <summary>
	/// The parent GameObject of the weapons that can be dropped.
	/// </summary>
	public GameObject m_WeaponsParent;
	/// <summary>
	/// The first Bile Animal spawned in that the player can attack.
	/// </summary>
	public GameObject m_BileAnimal1;
	private NavigationAgentComponent m_BileAnimal1Navigation;
	/// <summary>
	/// The location the first bile animal will head towards after waking up.
	/// </summary>
	public GameObject m_BileAnimal1TargetLocation;
	private Rigidbody m_BileAnimal1Rigidbody;
	/// <summary>
	/// The second Bile Animal spawned in that the player will attack with a ranged attack.
	/// </summary>
	public GameObject m_BileAnimal2;
	private NavigationAgentComponent m_BileAnimal2Navigation;
	/// <summary>
	/// The array of positions that the second Bile Animal can teleport to to avoid hitting walls.
	/// </summary>
	public Transform[] m_BileAnimal2AllSpawnLocations;
	private Rigidbody m_BileAnimal2Rigidbody;
	/// <summary>
	/// The GameObject that contains the pet that will be used in the tutorial.
	/// </summary>
	public GameObject m_PetParent;
	/// <summary>
	/// The Player Combatant that will use the weapons and pet in the tutorial.
	/// </summary>
	public PlayerCombatant m_PlayerCombatant = null;
	/// <summary>
	/// A reference to the Pet Paper doll maker used to select and summon the pet.
	/// </summary>
	public PaperDollMaker m_PaperDoll = null;
	/// <summary>
	/// A reference to the currently active Pet.
	/// </summary>
	private GameObject m_ActivePet = null;
	/// <summary>
	/// The GameObject that contains all the Dialogue Choice buttons to choose from to get the player to go and talk to people.
	/// </summary>
	public GameObject m_DialogueChoosingBox;
	/// <summary>
	/// The GameObject that contains the standard dialogue box.
	/// </summary>
	public GameObject m_DialogueBox;
	/// <summary>
	/// The GameObject that is enabled once the player has made their pet.
	/// </summary>
	public GameObject m_EnableAfterChoosingPet;
	/// <summary>
	/// The GameObject that is enabled once the player has made their character.
	/// </summary>
	public GameObject m_EnableAfterChoosingSkills;
	/// <summary>
	/// The only fade screen in the tutorial.
	/// </summary>
	public FadeScreen m_FadeScreen;
	/// <summary>
	/// The box that is visible after a Spirit Animal is chosen.
	/// </summary>
	public GameObject m_AnimalChoosingBox;
	/// <summary>
	/// The box that shows the Pet customisation options.
	/// </summary>
	public GameObject m_AnimalCreatorBox;
	/// <summary>
	/// The weapon holder for the player's back.
	/// </summary>
	public GameObject m_WeaponHolder;
	/// <summary>
	/// The weapon holder for the player's hand.
	/// </summary>
	public GameObject m_WeaponHolderLeft;
	/// <summary>
	/// The gameobjects that need to be hidden at the start of the tutorial.
	/// </summary>
	public GameObject[] m_GameObjectsToHideForTutorial;
	/// <summary>
	/// The component that handles naming of pets.
	/// </summary>
	public PetNameSelector m_PetNameSelector;
	
	/// <summary>
	/// An array of weapons that have been dropped. Used to determine when the weapons have all been picked up.
	/// </summary>
	private GameObject[] m_DroppedItems = null;
	/// <summary>
	/// A flag used to test if the player has defeated the first Bile Animal yet or not.
	/// </summary>
	private bool m_DefeatedFirstEnemy = false;
	/// <summary>
	/// The loading popup that appears when making a character.
	/// </summary>
	public LoadingPopup m_GenericLoadingPopup = null;
	/// <summary>
	/// The popup that shows to the player if their character was not saved on the server.
	/// </summary>
	public SimplePopupDisplay m_CharacterNotSavedPopup = null;
	/// <summary>
	/// The number of times the game has tried to save the character.
	/// </summary>
	int m_NumAttempsToSaveChar = 0;
	/// <summary>
	/// A dictionary of the database sound assets.
	/// </summary>
	Dictionary<string, DatabaseSoundAsset> dbSoundAssets;

	/// <summary>
	/// The charge skill gained by the player in the tutorial.
	/// </summary>
	private KeyValuePair<string, int> m_ChargeSkill = new KeyValuePair<string, int>("charge", 0);
	int m_LoadingScreenID = -1;
	EPetSpecies m_ChosenPet = EPetSpecies.INVALID;

	/// <summary>
	/// A private function to get the Badger Bile enemy.
	/// </summary>
	private DatabaseEnemySubSpecies BileEnemySubSpecies1
	{
		get
		{
			return DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpecies("Badger", "Tainted Badger");
		}
	}

	/// <summary>
	/// A private function to get the Adder Bile enemy.
	/// </summary>
	private DatabaseEnemySubSpecies BileEnemySubSpecies2
	{
		get
		{
			return DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpecies("Adder", "Tainted Adder");
		}
	}

	private void Awake()
	{
		// Hide some instructions and elements that will be used in the tutorial.
		HideLeftClickToMove();
		HideLeftClickPickupWeapons();
		HideLeftClickToAttack();
		HideRightClickToRangedAttack();
		HidePressOneToCharge();
		m_MoveToTalkMarker.SetActive(false);
		m_WeaponsParent.SetActive(false);
		m_PetParent.SetActive(false);
		foreach (GameObject go in m_GameObjectsToHideForTutorial)
		{
			if (go != null)
				go.SetActive(false);
		}

		// Listen for when an enemy is defeated.
		EnemyManager.EnemyStartedDeath += OnEnemyDefeated;
		LoadingScreen.OnLoadingScreenHidden += OnLoadingScreenHidden;
		// The ID is kept so Start can report loading complete. A negative ID means there is
		// nothing to notify.
		m_LoadingScreenID = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.LoadingGameSetup);
	}

	/// <summary>
	/// Resets the players health so that they cant die.
	/// </summary>
	/// <returns>IEnumerator</returns>
	IEnumerator ResetPlayerHealth()
	{
		// The first wait of 1 second lets Start finish its own 1-second wait before health refills
		// begin.
		yield return new WaitForSeconds(1);

		// Health is refilled every second for as long as the combatant exists, so the player
		// cannot be killed in the tutorial. Both the property and the field are set.
		while (m_PlayerCombatant != null)
		{
			m_PlayerCombatant.CurrentHealth = m_PlayerCombatant.MaxHealth;
			m_PlayerCombatant.m_CurrentHealth = m_PlayerCombatant.MaxHealth;
			yield return new WaitForSeconds(1);
		}
	}

	private void OnDestroy()
	{
		EnemyManager.EnemyStartedDeath -= OnEnemyDefeated;
		LoadingScreen.OnLoadingScreenHidden -= OnLoadingScreenHidden;
	}

	private IEnumerator Start()
	{
		InitialiseBileEnemy(m_BileAnimal1, BileEnemySubSpecies1);
		InitialiseBileEnemy(m_BileAnimal2, BileEnemySubSpecies2);

		// The references are taken before the enemies are deactivated. GetComponentInChildren
		// skips inactive children by default, so it would return null afterwards.
		m_BileAnimal1Navigation = m_BileAnimal1.GetComponentInChildren<NavigationAgentComponent>();
		m_BileAnimal2Navigation = m_BileAnimal2.GetComponentInChildren<NavigationAgentComponent>();
		m_BileAnimal1Rigidbody = m_BileAnimal1.GetComponent<Rigidbody>();
		m_BileAnimal2Rigidbody = m_BileAnimal2.GetComponent<Rigidbody>();

		// The enemies stay hidden until SpawnFirstBileAnimal and SpawnSecondBileAnimal turn them
		// on.
		m_BileAnimal1.SetActive(false);
		m_BileAnimal2.SetActive(false);
		
		InitialiseQuestMarkers();
		
		// Force the quest arrow to update.
		if (QuestArrowManager.m_Instance != null)
		{
			QuestArrowManager.m_Instance.RefreshQuestArrow();
		}
		
		yield return new WaitForSeconds(1);
		InitialisePlayerSounds();

		// Every attack type is locked at the start and unlocked step by step: melee after the
		// weapons are picked up, ranged in ShowRightClickToRangedAttack, and the skill in
		// ShowPressOneToCharge.
		m_PlayerCombatant.m_CanDoMeleeAttack = false;
		m_PlayerCombatant.m_CanDoRangedAttack = false;
		m_PlayerCombatant.m_CanDoSkill = false;
		HideWeaponOnPlayer();

		// The loading screen is released only after the enemies, sounds and attack locks are
		// ready.
		if (m_LoadingScreenID >= 0)
		{
			LoadingScreen.NotifyLoadingComplete(m_LoadingScreenID);
		}

		StartCoroutine(ResetPlayerHealth());
	}

	private void OnLoadingScreenHidden()
	{
		// The handler unsubscribes itself, so the intro sequence runs only once even if the
		// loading screen is hidden again.
		LoadingScreen.OnLoadingScreenHidden -= OnLoadingScreenHidden;

		QuestManager.m_Instance.OnDungeonWasLoaded();

		// Lets the player move the character around
		m_PlayerCombatant.ToggleMovement(true, true);
		// Mouse movement stays off while the scripted walk runs. StartIntroDialogue re-enables
		// cancelling the movement afterwards.
		m_PlayerCombatant.m_CanMoveWithMouse = false;
		CancelMovementIfPressed.m_IsEnabled = false;

		// Move the player to a new position
		m_PlayerCombatant.m_NavAgent.OnNavigationRequestSucceeded += StartIntroDialogue;
		m_PlayerCombatant.m_NavAgent.OnNavigationRequestFailed += StartIntroDialogue;
		MovePlayerToPosition(m_EntranceMoveToPosition.transform.position);
		m_KeithNavigationAgent.MoveToPosition(m_EntranceKeithMovePosition.transform.position, 0.1f);

		MedalFramework.instance.GetMedal("SA_GAME_1");

		HideWeaponOnPlayer();
	}
	
	/// <summary>
	/// Initialises all the quest markers to the correct positions.
	/// </summary>
	private void InitialiseQuestMarkers()
	{
		DatabaseQuest databaseQuest = QuestManager.m_Instance.GetMainQuest();
		List<DatabaseQuestStep> questSteps = databaseQuest.GetQuestSteps();
		// The steps are indexed up to 5 below, so fewer than six steps would throw. Returning
		// early leaves the markers without transforms instead.
		if (questSteps == null || questSteps.Count < 6)
		{
			Debug.LogError("Couldnt get steps or steps not big enough! Steps = [" + questSteps + "].");
			return;
		}
		
		// Going to arrow
		SetTransformForQuestStep(questSteps[0], m_PlayerMoveToPosition.transform);

		// Dropped Items
		SetTransformForQuestStep(questSteps[2], m_WeaponsParent.transform);
		
		// Bile animal 1
		SetTransformForQuestStep(questSteps[3], m_BileAnimal1.transform);

		// Bile animals 2
		SetTransformForQuestStep(questSteps[4], m_BileAnimal2.transform);
		SetTransformForQuestStep(questSteps[5], m_BileAnimal2.transform);
	}

	/// <summary>
	/// Initialises the player attack sounds to be played during the tutorial.
	/// </summary>
	public void InitialisePlayerSounds()
	{
		string[] playerSounds = m_PlayerCombatant.GetAllCombatantSkillSounds();
		List<SoundClip> soundsToLoad = new List<SoundClip>();
		foreach (string str in playerSounds)
		{
			DatabaseSoundAsset tempSoundAsset = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset(str);
			// Missing assets and assets tagged "none" are skipped, so only real clips are queued
			// for preloading.
			if (tempSoundAsset != null && tempSoundAsset.GetSoundAssetTag() != "none")
			{
				soundsToLoad.Add(tempSoundAsset.ToSoundClip());
			}
		}
		SoundManager.Instance.AddSoundsToLoad(soundsToLoad.ToArray());
	}
	
	/// <summary>
	/// Completes the current quest objective.
	/// </summary>
	private void CompleteCurrentQuestObjective()
	{
		DatabaseQuest databaseQuest = QuestManager.m_Instance.GetMainQuest();
		foreach (DatabaseQuestStep databaseQuestStep in databaseQuest.GetQuestSteps())
		{
			// Only the first active, unfinished step is completed. Calling this again moves on to
			// the next step.
			if (databaseQuestStep.GetIsStepActive() && !databaseQuestStep.GetIsStepCompleted())
			{
				List<DatabaseQuestObjective> stepObjectives = databaseQuestStep.GetObjectives();
				foreach (DatabaseQuestObjective objective in stepObjectives)
				{
					objective.TutorialCompleteObjective();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Sets the transform of a quest step to the provided transform.
	/// </summary>
	/// <param name="a_Step"></param>
	/// <param name="a_Transform"></param>
	private void SetTransformForQuestStep(DatabaseQuestStep a_Step, Transform a_Transform)
	{
		if (a_Step != null && a_Transform != null)
		{
			foreach (DatabaseQuestObjective objective in a_Step.GetObjectives())
			{
				objective.AddObjectiveTransform(a_Transform);
			}
		}
	}

	/// <summary>
	/// Moves the player to a new specified position.
	/// </summary>
	/// <param name="a_Position"></param>
	private void MovePlayerToPosition(Vector3 a_Position)
	{
		m_PlayerCombatant.m_NavAgent.MoveToPosition(a_Position, 0.1f);
		m_PlayerCombatant.m_CurrTargetPos = a_Position;
	}

	/// <summary>
	/// Starts the introduction dialogue.
	/// </summary>
	private void StartIntroDialogue()
	{
		// Both handlers are removed first so a later navigation request does not restart the
		// intro.
		m_PlayerCombatant.m_NavAgent.OnNavigationRequestSucceeded -= StartIntroDialogue;
		m_PlayerCombatant.m_NavAgent.OnNavigationRequestFailed -= StartIntroDialogue;
		m_PlayerCombatant.m_CurrTarget = m_KeithNavigationAgent.gameObject;
		m_PlayerCombatant.TurnToFaceCurrTarget();
		m_IntroDialogue.Talk();
		CancelMovementIfPressed.m_IsEnabled = true;
	}

	// Update is called once per frame
	private void Update()
	{
		// WAKE UP RIGIDBODIES!!
		if (m_DroppedItems != null)
		{
			// The array is treated as finished once every entry is null. Destroyed Unity objects
			// compare equal to null, so picked-up weapons count as gone.
			bool allWeaponsPickedUp = true;
			foreach (var obj in m_DroppedItems)
			{
				if (obj != null)
				{
					allWeaponsPickedUp = false;
					break;
				}
			}
		
			if (allWeaponsPickedUp)
			{
				// The array is cleared first so this completion block runs only once.
				m_DroppedItems = null;
				m_PlayerCombatant.PlayItemPickupSound();
				m_PlayerCombatant.m_CanDoMeleeAttack = true;
				HideLeftClickPickupWeapons();
				m_AfterChoosingSpiritAnimalDialoguePart3e.Talk();
			}
		}

		// The rigidbodies are woken every frame so they never sleep while active and keep
		// responding to physics.
		if (m_BileAnimal1.activeInHierarchy && m_BileAnimal1Rigidbody != null)
		{
			m_BileAnimal1Rigidbody.WakeUp();
		}

		if (m_BileAnimal2.activeInHierarchy && m_BileAnimal2Rigidbody != null)
		{
			m_BileAnimal2Rigidbody.WakeUp();
		}
	}
	
	/// <summary>
	/// Loads the snake sounds so that the player can attack with less lag later.
	/// </summary>
	private void LoadSnakeSounds()
	{
		// The sounds come from bile animal 1 only and are loaded before it spawns, to reduce lag
		// on its first attack.
		Combatant bileAnimal1Cbt = m_BileAnimal1.GetComponent<Combatant>();
		if (bileAnimal1Cbt != null)
		{
			string[] animalSounds = bileAnimal1Cbt.GetAllCombatantSkillSounds();
			List<SoundClip> soundsToLoad = new List<SoundClip>();
			foreach (string str in animalSounds)
			{
				DatabaseSoundAsset tempSoundAsset = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset(str);
				if (tempSoundAsset != null && tempSoundAsset.GetSoundAssetTag() != "none")
				{
					soundsToLoad.Add(tempSoundAsset.ToSoundClip());
				}
			}
			SoundManager.Instance.AddSoundsToLoad(soundsToLoad.ToArray());
		}
	}

	/// <summary>
	/// Initialises the Bile enemy.
	/// </summary>
	/// <param name="a_BileEnemy"></param>
	/// <param name="a_SubSpec"></param>
	private void InitialiseBileEnemy(GameObject a_BileEnemy, DatabaseEnemySubSpecies a_SubSpec)
	{
		AIController aiController = a_BileEnemy.GetComponent<AIController>();
		if (aiController != null)
		{
			aiController.SetUnitTag(a_SubSpec.m_SubSpeciesName);
			aiController.GetCombatant().m_Allegiance = Allegiance.ENEMY;
		}

		EnemyDatabaseManager enemyDBMgr = a_BileEnemy.GetComponent<EnemyDatabaseManager>();
		if (enemyDBMgr != null)
		{
			enemyDBMgr.Init(a_SubSpec);
		}

		Combatant selectedCombatant = a_BileEnemy.GetComponent<Combatant>();
		if (selectedCombatant != null)
		{
			// The sub-species is fully populated before its 2D asset is read. Without this,
			// m_2DAsset may not be set.
			a_SubSpec.FullyPopulateData(DatabaseManagerSpiritAnimals.m_DatabaseData);
			selectedCombatant.MyTexture = a_SubSpec.m_2DAsset.Asset2DTexture;
		}
	}

	/// <summary>
	/// Gets called whenever an enemy is defeated.
	/// </summary>
	/// <param name="a_EnemyTag"></param>
	/// <param name="a_Enemy"></param>
	private void OnEnemyDefeated(string a_EnemyTag, AIController a_Enemy)
	{
		// Every enemy death is counted, regardless of tag. The first death is treated as bile
		// animal 1 and the second as bile animal 2.
		StartCoroutine(DelayedEnemyDeath(a_EnemyTag, a_Enemy));
	}

	/// <summary>
	/// Delays the enemy death to give time for the particle effects to play.
	/// </summary>
	/// <param name="a_EnemyTag"></param>
	/// <param name="a_Enemy"></param>
	/// <returns></returns>
	private IEnumerator DelayedEnemyDeath(string a_EnemyTag, AIController a_Enemy)
	{
		// Wait for the skull to disappear
		yield return new WaitForSeconds(1.5f);

		Debug.Log("Disable enemy [" + a_Enemy.gameObject.name + "].", a_Enemy);
		// The enemy is disabled after the 1.5 second delay. An enemy destroyed during that wait
		// would make a_Enemy.gameObject throw.
		a_Enemy.gameObject.SetActive(false);

		// This flag is set on the first death, so this branch handles the second death and ends
		// the combat section.
		if (m_DefeatedFirstEnemy)
		{
			HidePressOneToCharge();
			AppMeasurementBinding.SpiritAnimals_CharacterCreation_TutorialStep4Skill();

			m_PlayerCombatant.m_CanDoSkill = false;
			CompleteCurrentQuestObjective();

			m_PlayerCombatant.ToggleMovement(true, true);
			m_PlayerCombatant.m_CanMoveWithMouse = false;
			
			// Set up the end dialogue
			m_PlayerCombatant.m_NavAgent.OnNavigationRequestSucceeded += DoEndDialogue;
			m_PlayerCombatant.m_NavAgent.OnNavigationRequestFailed += DoEndDialogue;
			MovePlayerToPosition(m_PlayerMoveToPosition.transform.position);
		}
		else
		{
			m_DefeatedFirstEnemy = true;
			
			HideLeftClickToAttack();
			SpawnSecondBileAnimal();
			
			AppMeasurementBinding.SpiritAnimals_CharacterCreation_TutorialStep2Melee();

			CompleteCurrentQuestObjective();

			m_AnotherBileAnimalDialogue.Talk();
		}
	}

	/// <summary>
	/// Activated after the second enemy is defeated. Ends the tutorial.
	/// </summary>
	private void DoEndDialogue()
	{
		m_PlayerCombatant.m_NavAgent.OnNavigationRequestSucceeded -= DoEndDialogue;
		m_PlayerCombatant.m_NavAgent.OnNavigationRequestFailed -= DoEndDialogue;
		m_PlayerCombatant.m_CurrTarget = m_PlayerLookAtPosition;
		m_PlayerCombatant.TurnToFaceCurrTarget();
		m_EndingDialogue.Talk();
	}

	/// <summary>
	/// Triggers the the player to move to Olvan Lenori and talk to him.
	/// </summary>
	public void TalkToOlvanLenori()
	{
		m_PlayerCombatant.m_NavAgent.OnNavigationRequestSucceeded += BeginOlvanLenoriDialogue;
		m_PlayerCombatant.m_NavAgent.OnNavigationRequestFailed += BeginOlvanLenoriDialogue;
		m_PlayerCombatant.ToggleMovement(true, true);
		m_PlayerCombatant.m_CanMoveWithMouse = false;
		MovePlayerToPosition(m_PlayerMoveToPosition.transform.position);
	}

	/// <summary>
	/// Begins the Olvan Lenori dialogue.
	/// </summary>
	private void BeginOlvanLenoriDialogue()
	{
		m_PlayerCombatant.m_NavAgent.OnNavigationRequestSucceeded -= BeginOlvanLenoriDialogue;
		m_PlayerCombatant.m_NavAgent.OnNavigationRequestFailed -= BeginOlvanLenoriDialogue;

		m_PlayerCombatant.m_CanMoveWithMouse = true;
		m_PlayerCombatant.ToggleMovement(false, true);
		m_PlayerCombatant.m_CurrTarget = m_PlayerLookAtPosition;
		m_PlayerCombatant.TurnToFaceCurrTarget();
		HideLeftClickToMove();
		AppMeasurementBinding.SpiritAnimals_CharacterCreation_TutorialStep1Movement();

		m_KeithNavigationAgent.OnNavigationRequestFailed += StartOlvanLenoriDialogue;
		m_KeithNavigationAgent.OnNavigationRequestSucceeded += StartOlvanLenoriDialogue;
		// Keith is sent 1.5 units along negative X from the player so he stands beside them.
		m_KeithNavigationAgent.MoveToPosition(m_PlayerCombatant.m_Transform.position - new Vector3(1.5f, 0, 0), 0.1f);

		CompleteCurrentQuestObjective();
	}
	
	/// <summary>
	/// Disables Olvan Lenori's movement and starts his dialogue.
	/// </summary>
	public void StartOlvanLenoriDialogue()
	{
		m_KeithNavigationAgent.OnNavigationRequestFailed -= StartOlvanLenoriDialogue;
		m_KeithNavigationAgent.OnNavigationRequestSucceeded -= StartOlvanLenoriDialogue;
		m_TalkToOlvanLenoriDialogue.Talk();
	}

	/// <summary>
	/// A function to stop the player playing all the talking sounds.
	/// </summary>
	private void StopPlayerDialogueVoiceovers()
	{
		if (adv_DialogueManager.m_DialogueManager != null)
		{
			if (adv_DialogueManager.m_DialogueManager.m_AudioSource != null)
			{
				adv_DialogueManager.m_DialogueManager.m_AudioSource.Stop();
			}
		}
	}

	/// <summary>
	/// Moves Keith away past the hiding screen.
	/// </summary>
	private void MoveKeithAway()
	{
		StopPlayerDialogueVoiceovers();
		
		m_KeithNavigationAgent.OnNavigationRequestFailed += DisableKeith;
		m_KeithNavigationAgent.OnNavigationRequestSucceeded += DisableKeith;
		// Keith walks to the world origin. The tolerance is 0.2 here, while the other moves use
		// 0.1.
		m_KeithNavigationAgent.MoveToPosition(new Vector3(0, 0, 0), 0.2f);
	}

	/// <summary>
	/// Sets the keith object to false after he leaves the screen.
	/// </summary>
	private void DisableKeith()
	{
		m_KeithNavigationAgent.OnNavigationRequestFailed -= DisableKeith;
		m_KeithNavigationAgent.OnNavigationRequestSucceeded -= DisableKeith;
		m_KeithNavigationAgent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows that the player needs to left click to move.
	/// </summary>
	public void ShowLeftClickToMove()
	{
		ShowInstructionTextBackground();
		m_LeftClickToMoveInstructions.SetActive(true);
		m_MoveToTalkMarker.SetActive(true);
		
		// Movement
		m_PlayerCombatant.ToggleMovement(true, true);
		m_PlayerCombatant.m_CanMoveWithMouse = true;
	}

	/// <summary>
	/// Hides the left click to move instruction board.
	/// </summary>
	public void HideLeftClickToMove()
	{
		HideInstructionTextBackground();
		m_LeftClickToMoveInstructions.SetActive(false);
		m_MoveToTalkMarker.SetActive(false);
	}

	/// <summary>
	/// Hides the instruction text background.
	/// </summary>
	private void HideInstructionTextBackground()
	{
		m_InstructionTextBackgrond.SetActive(false);
	}

	/// <summary>
	/// Shows the instruction text background.
	/// </summary>
	private void ShowInstructionTextBackground()
	{
		m_InstructionTextBackgrond.SetActive(true);
	}

	/// <summary>
	/// Spawns the first bile animal.
	/// </summary>
	public void SpawnFirstBileAnimal()
	{
		StopPlayerDialogueVoiceovers();
		LoadSnakeSounds();
		// Reset is called before the null check below, so a missing Combatant throws here.
		Combatant snake1 = m_BileAnimal1.GetComponent<Combatant>();
		snake1.Reset();
		m_BileAnimal1.SetActive(true);

		if (snake1 != null)
		{
			SpawnArchetype currArch = SpawnArchetype.VERY_EASY;
			snake1.Reinitialise(BileEnemySubSpecies1, currArch);
			snake1.m_Level = -1;
			snake1.TutorialReloadHealthBar();
		}

		AIManager ai1 = m_BileAnimal1.GetComponent<AIManager>();
		if (ai1 != null)
		{
			ai1.Reset();
		}

		ChargeBehaviour charge1 = m_BileAnimal1.GetComponent<ChargeBehaviour>();
		if (charge1 != null)
		{
			// The charge, wall and wander behaviours are destroyed so the enemy only approaches
			// and attacks.
			Destroy(charge1);
		}

		WallOfThornsBehaviour wall1 = m_BileAnimal1.GetComponent<WallOfThornsBehaviour>();
		if (wall1 != null)
		{
			Destroy(wall1);
		}

		WanderBehaviour wander1 = m_BileAnimal1.GetComponent<WanderBehaviour>();
		if (wander1 != null)
		{
			Destroy(wander1);
		}

		// A fixed damage of 0.1 with no range, and half the move speed, keep the tutorial enemy
		// weak.
		snake1.m_DamageAdd = 0.1f;
		snake1.m_DamageRange = 0.0f;
		snake1.m_MoveSpeed /= 2.0f;

		// The Y position is only frozen one frame later in MoveBileAnimal1Delayed, which lets the
		// freshly activated body settle before navigation begins.
		m_BileAnimal1Rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
		StartCoroutine(MoveBileAnimal1Delayed());
	}
	
	/// <summary>
	/// A delayed function to walk the first bile animal towards to the second position.
	/// </summary>
	/// <returns>IEnumerator</returns>
	private IEnumerator MoveBileAnimal1Delayed()
	{
		yield return null;
		m_BileAnimal1Rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
		m_BileAnimal1Navigation.MoveToPosition(m_BileAnimal1TargetLocation.transform.position, 0.1f);
	}

	/// <summary>
	/// Tells the player they need to attack the first bile animal.
	/// </summary>
	public void AttackFirstBileAnimal()
	{
		HideInstructionTextBackground();
		ShowLeftClickToAttack();
		CompleteCurrentQuestObjective();
	}
	
	/// <summary>
	/// Spawns the second Bile animal.
	/// </summary>
	public void SpawnSecondBileAnimal()
	{
		// Move the Adder to just behind the player
		Vector3 playerPos = m_PlayerCombatant.m_Transform.position;
		Vector3 destination = Vector3.zero;
		// The loop picks the spawn location farthest from the player, using the squared distance.
		// If there are no valid locations, destination stays at zero.
		float distance = float.MinValue;
		foreach (Transform loc in m_BileAnimal2AllSpawnLocations)
		{
			if (loc != null)
			{
				float newDist = (loc.position - playerPos).sqrMagnitude;
				if (newDist > distance)
				{
					distance = newDist;
					destination = loc.position;
				}
			}
		}

		// Only the direction to the chosen location is used. Example: player at (0,0,0), farthest
		// point at (20,0,0), distance 6 gives (6,0,0). The height is then forced to 0.
		Vector3 dir = destination - playerPos;
		// If the destination equals the player position, normalizing gives zero, and the enemy
		// spawns on the player.
		dir.Normalize();
		destination = playerPos + (dir * m_BileAnimal2DistanceFromPlayer);
		destination.y = 0;
		
		m_BileAnimal2.transform.position = destination;
		
		Combatant snake2 = m_BileAnimal2.GetComponent<Combatant>();
		snake2.Reset();
		m_BileAnimal2.SetActive(true);
		if (snake2 != null)
		{
			SpawnArchetype currArch = SpawnArchetype.VERY_EASY;
			snake2.Reinitialise(BileEnemySubSpecies2, currArch);
			snake2.m_Level = -1;
			snake2.TutorialReloadHealthBar();
		}

		AIManager ai2 = m_BileAnimal2.GetComponent<AIManager>();
		if (ai2 != null)
		{
			ai2.Reset();
		}

		ChargeBehaviour charge2 = m_BileAnimal2.GetComponent<ChargeBehaviour>();
		if (charge2 != null)
		{
			Destroy(charge2);
		}

		WallOfThornsBehaviour wall2 = m_BileAnimal2.GetComponent<WallOfThornsBehaviour>();
		if (wall2 != null)
		{
			Destroy(wall2);
		}

		WanderBehaviour wander2 = m_BileAnimal2.GetComponent<WanderBehaviour>();
		if (wander2 != null)
		{
			Destroy(wander2);
		}

		snake2.m_DamageAdd = 0.1f;
		snake2.m_DamageRange = 0.0f;
		snake2.m_MoveSpeed /= 2.0f;

		m_BileAnimal2Rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
		StartCoroutine(MoveBileAnimal2Delayed());

		// This subscription is removed on the first drop in health, so Animal2HitWithArrow runs
		// only once.
		snake2.CurrentHealthChanged += Animal2HealthChanged;
	}
	
	/// <summary>
	/// A delayed function to walk the second bile animal towards the player.
	/// </summary>
	/// <returns>IEnumerator</returns>
	private IEnumerator MoveBileAnimal2Delayed()
	{
		yield return null;
		m_BileAnimal2Rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
		m_BileAnimal2Navigation.MoveToPosition(m_PlayerCombatant.m_Transform.position, 0.1f);
	}

	/// <summary>
	/// Shows that the player needs to left click to pick up weapons.
	/// </summary>
	public void ShowLeftClickPickupWeapons()
	{
		CompleteCurrentQuestObjective();
		
		ShowInstructionTextBackground();
		m_LeftClickPickupWeapons.SetActive(true);
		m_WeaponsParent.SetActive(true);
		DroppedItem[] weapons = m_WeaponsParent.GetComponentsInChildren<DroppedItem>();

		foreach (DroppedItem item in weapons)
		{
			item.JustPlaySpawnAnimation();
		}

		m_DroppedItems = new GameObject[weapons.Length];
		for (int i = 0; i < weapons.Length; i++)
		{
			m_DroppedItems[i] = weapons[i].gameObject;
		}
		m_PlayerCombatant.ToggleMovement(true, true);
	}
	
	/// <summary>
	/// Hides the left click to pick up weapons.
	/// </summary>
	public void HideLeftClickPickupWeapons()
	{
		HideInstructionTextBackground();
		m_LeftClickPickupWeapons.SetActive(false);
		ShowWeaponOnPlayer();
		
		CompleteCurrentQuestObjective();
	}

	/// <summary>
	/// Shows the left click to attack.
	/// </summary>
	public void ShowLeftClickToAttack()
	{
		ShowInstructionTextBackground();
		m_LeftClickToAttack.SetActive(true);
	}

	/// <summary>
	/// Hides the left click to attack.
	/// </summary>
	public void HideLeftClickToAttack()
	{
		HideInstructionTextBackground();
		m_LeftClickToAttack.SetActive(false);
	}

	/// <summary>
	/// Shows right click to ranged attack.
	/// </summary>
	public void ShowRightClickToRangedAttack()
	{
		ShowInstructionTextBackground();
		
		m_RightClickToRangedAttack.SetActive(true);
		m_PlayerCombatant.m_CanDoMeleeAttack = false;
		m_PlayerCombatant.m_CanDoRangedAttack = true;

		// The steering agent is turned off while the player learns the ranged attack.
		m_PlayerCombatant.m_SteeringAgent.enabled = false;
	}

	/// <summary>
	/// Hides the right click to ranged attack.
	/// </summary>
	public void HideRightClickToRangedAttack()
	{
		m_RightClickToRangedAttack.SetActive(false);
	}

	/// <summary>
	/// Shows that the player can now press 1 to perform a charge skill.
	/// </summary>
	public void ShowPressOneToCharge()
	{
		m_PlayerCombatant.m_CanDoSkill = true;
		MedalFramework.instance.GetMedal("SA_GAME_19");
		ShowInstructionTextBackground();
		CompleteCurrentQuestObjective();
		m_PlayerCombatant.m_CanDoMeleeAttack = false;
		m_PlayerCombatant.m_CanDoRangedAttack = false;
		// The charge skill is loaded only when the current dialogue box closes. LoadChargeSkill
		// then removes its own subscription.
		m_DialogueBox.GetComponent<adv_DlgSpeechGUI>().m_OnClosed += LoadChargeSkill;
		HideRightClickToRangedAttack();
		m_PlayerCombatant.ToggleMovement(true, true);
		m_PressOneToCharge.SetActive(true);
	}
	
	/// <summary>
	/// Loads the Charge skill into the player's inventory.
	/// </summary>
	public void LoadChargeSkill()
	{
		// The skill is added only if it is missing, because adding a duplicate key to a Dictionary
		// throws.
		if (!PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_AttainedSkills.ContainsKey(m_ChargeSkill.Key))
		{
			PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_AttainedSkills.Add(m_ChargeSkill.Key, m_ChargeSkill.Value);
		}
		// The charge skill takes slot 0, which is key 1. The other three slots are empty.
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills = new string[4] { m_ChargeSkill.Key, string.Empty, string.Empty, string.Empty };
		m_PlayerCombatant.LoadInSkillsInGame();

		// Let the player press "1" without actually working.
		foreach (Skill_2 sk in m_PlayerCombatant.m_Skills)
		{
			// A cooldown of 1 second is forced on every loaded skill for the tutorial.
			sk.m_Cooldown = 1.0f;
		}

		m_DialogueBox.GetComponent<adv_DlgSpeechGUI>().m_OnClosed -= LoadChargeSkill;
	}

	/// <summary>
	/// Hides the instruction that informs the player to press 1 to charge.
	/// </summary>
	public void HidePressOneToCharge()
	{
		HideInstructionTextBackground();
		m_PressOneToCharge.SetActive(false);
	}

	/// <summary>
	/// Hides the wepaon on the player to stop them firing without a bow model.
	/// </summary>
	public void HideWeaponOnPlayer()
	{
		m_WeaponHolder.SetActive(false);
		m_WeaponHolderLeft.SetActive(false);
	}

	/// <summary>
	/// Shows the player weapon once out of the combat.
	/// </summary>
	public void ShowWeaponOnPlayer()
	{
		m_WeaponHolder.SetActive(true);
		m_WeaponHolderLeft.SetActive(true);
	}

	/// <summary>
	/// Animal2's health has changed.
	/// </summary>
	/// <param name="a_PrevHP"></param>
	/// <param name="a_NewHP"></param>
	public void Animal2HealthChanged(float a_PrevHP, float a_NewHP)
	{
		// Only damage counts. Healing or the health refill does not trigger the arrow step.
		if (a_NewHP < a_PrevHP)
		{
			Animal2HitWithArrow();
			Combatant snake2 = m_BileAnimal2.GetComponent<Combatant>();
			if (snake2 != null)
			{
				snake2.CurrentHealthChanged -= Animal2HealthChanged;
			}
		}
	}

	/// <summary>
	/// Animal2 was hit with an arrow.
	/// </summary>
	public void Animal2HitWithArrow()
	{
		AppMeasurementBinding.SpiritAnimals_CharacterCreation_TutorialStep3Ranged();
		
		HideRightClickToRangedAttack();

		// The second enemy is stopped after the first hit so the player can practise the charge
		// skill on it.
		m_BileAnimal2.GetComponent<Combatant>().m_MoveSpeed = 0;
		m_ChargeSkillDialogue.Talk();
	}

	/// <summary>
	/// Called to make the player play the "Drink Nectar" fade screen.
	/// </summary>
	public void DrinkNectar()
	{
		m_PlayerCombatant.ToggleMovement(false, true);
		// The fade calls FadeFinished by name through the given game object, so renaming that
		// method breaks the callback.
		m_FadeScreen.InitFadeScreen(0, 3, string.Empty, gameObject, "FadeFinished");
		// Movement is turned off again one frame later, so changes made in the same frame do not
		// override it.
		StartCoroutine(ToggleMovementDelayed(false));
	}

	/// <summary>
	/// Toggles the player's ToggleCombatCC function after a delay.
	/// </summary>
	/// <param name="a_Toggle"></param>
	/// <returns></returns>
	private IEnumerator ToggleMovementDelayed(bool a_Toggle)
	{
		yield return null;
		m_PlayerCombatant.ToggleMovement(a_Toggle, true);
	}

	public void FadeFinished()
	{
		m_AnimalCreatorBox.SetActive(true);
		m_DialogueBox.SetActive(false);
	}
	
	public void EndTutorial()
	{
		m_PlayerCombatant.ToggleMovement(false, true);

		// This must run before CreateCharServer reads the equipped skills and the combat data.
		UpdatePlayerLevelAndSkills();

		// Online, the fade does nothing when it finishes and the scene change waits for the save
		// callback. Offline, the fade itself loads QuickNav without saving.
		if (Helper.IsUsingServer)
		{
			m_FadeScreen.InitFadeScreen(0, 3, string.Empty, gameObject, "DoNothing");
			m_GenericLoadingPopup.Initialise("Creating Character", "Saving your character. Please wait...");
			CreateCharServer();
		}
		else
		{
			m_FadeScreen.InitFadeScreen(0, 3, string.Empty, gameObject, "LoadQuickNav");
		}
	}

	/// <summary>
	/// Creates the tutorial character on the server.
	/// </summary>
	private void CreateCharServer()
	{
		// The new character is the primary one only when the total slot count is exactly 1.
		bool a_IsPrimary = CharacterSelection.m_TotalSlots == 1 ? true : false;

		float a_BondAmount = PersistentPlayerData.m_PlayerData.m_LairData.m_BondAmount;
		string a_Name = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_PlayerName;
		int animal = PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex;
		string a_PlayerCombatJSON = PersistentPlayerData.m_PlayerData.GetSaveStringForServer();

		string a_AppearanceJSON = PersistentPlayerData.m_PlayerData.m_PlayerAppearance.ToJSON();
		string a_EquipmentJSON = PersistentPlayerData.m_PlayerData.m_PlayerEquipment.ToJSON();
		string a_AdventureUpgradesJSON = null; // No Advebture upgrades in the tutorial.
		string a_EquippedSkillsJSON = PersistentPlayerData.m_PlayerData.m_PlayerCombat.ServerEquippedSkillsToJSON();
		string a_UnlockedSkillsJSON = PersistentPlayerData.m_PlayerData.m_PlayerCombat.ServerUnlockedSkillsToJSON();
		string a_InventoryJSON = PersistentPlayerData.m_PlayerData.ServerInventoryToJSON();
		string a_UniqueEventsJSON = PersistentPlayerData.m_PlayerData.CharacterUniqueEventData.ToCSVString() ?? string.Empty;

		int a_PlayerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		
		if (!CorePersistent.Instance.IsGuestAccount)
		{
			JALVIBEXServerManager.CreateCharacter(a_Name, a_IsPrimary, m_PetNameSelector.m_PetName, ((EPetSpecies)animal).ToString(), 
				Mathf.RoundToInt(a_BondAmount), a_PlayerLevel, a_PlayerCombatJSON, a_AppearanceJSON, a_EquipmentJSON, a_AdventureUpgradesJSON, 
				a_EquippedSkillsJSON, a_UnlockedSkillsJSON, a_InventoryJSON, a_UniqueEventsJSON, 
				OnCreateCharacterResponse);
			// The counter only goes up on the online path. A failed response calls
			// CreateCharServer again, so the attempt is retried until the count reaches 5.
			m_NumAttempsToSaveChar++;
		}
		else
		{
			JALVIBEXLocalSaveManager.CreateCharacter(a_Name, a_IsPrimary, m_PetNameSelector.m_PetName, ((EPetSpecies)animal).ToString(),
				Mathf.RoundToInt(a_BondAmount), a_PlayerLevel, a_PlayerCombatJSON, a_AppearanceJSON, a_EquipmentJSON, a_AdventureUpgradesJSON,
				a_EquippedSkillsJSON, a_UnlockedSkillsJSON, a_InventoryJSON, a_UniqueEventsJSON, 
				OnCreateLocallySavedCharacter);
		}
	}

	/// <summary>
	/// Callback from creating a character on the server with a response from the server.
	/// </summary>
	/// <param name="a_Success">A flag indicating if the creation of the character was a success or not.</param>
	/// <param name="a_Response">The response from the server.</param>
	private void OnCreateCharacterResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
			Debug.Log("Create Character Successful!");
			CurrentUser.instance.CreateCharacterSuccessHandler(a_Response.m_ResponseDict);
			OnCharacterCreated(a_Response.m_ResponseDict);
		}
		else
		{
			// Each retry increments the count before the next response arrives, so there are at
			// most 5 server attempts before the error popup appears.
			if (m_NumAttempsToSaveChar < 5)
			{
				Debug.LogError("Error creating character. Going to try again... Error: " + a_Response.m_Error);
				CreateCharServer();
			}
			else
			{
				Debug.LogError("Error creating character. Giving up... Error: " + a_Response.m_Error);
				m_GenericLoadingPopup.Close();
				ShowSaveCharacterErrorPopup();
			}
		}
	}

	/// <summary>
	/// The callback when a character is told to be saved locally. Artificial response pretending to be what the server would send.
	/// </summary>
	/// <param name="a_Result"></param>
	/// <param name="a_ResponseDict"></param>
	private void OnCreateLocallySavedCharacter(bool a_Result, Dictionary<string, object> a_ResponseDict)
	{
		if (a_Result)
		{
			Debug.Log("Create Character Successful!");
			CurrentUser.instance.CreateCharacterSuccessHandler(a_ResponseDict);
			OnCharacterCreated(a_ResponseDict);
		}
		else
		{
			ShowSaveCharacterErrorPopup();
		}
	}
	
	/// <summary>
	/// A function that is run once the character has sucessfully been created
	/// </summary>
	/// <param name="a_CharacterData"></param>
	private void OnCharacterCreated(System.Collections.Generic.Dictionary<string, object> a_CharacterData)
	{
		PersistentPlayerData.m_PlayerData.m_LoadedFromServer = true;
		// This throws if the response dictionary has no "inventory" entry.
		PersistentPlayerData.m_PlayerData.ServerInventoryFromJSON(a_CharacterData["inventory"].ToString());

		// If the response has no "id" key, the character id becomes -1, and the avatar upload then
		// uses -1.
		int characterId = DatabaseBaseObject.GetValueFromDict(a_CharacterData, "id", -1);
		PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId = characterId;
		m_GenericLoadingPopup.Close();
		
		if (!CorePersistent.Instance.IsGuestAccount)
		{
			// The upload is started and LoadQuickNav runs straight after without waiting for it.
			// The upload callbacks only log and clear the bytes.
			UploadScreenShot();
		}
		LoadQuickNav();

		// The slot count is reduced only after a successful creation, either online or local.
		CurrentUser.instance.m_NumEmptyCharSlots -= 1;
	}

	/// <summary>
	/// Shows the save character error popup.
	/// </summary>
	private void ShowSaveCharacterErrorPopup()
	{
		string popupBody = "There was an error creating your character. Please make sure you have an active internet connection and try again.";
		m_CharacterNotSavedPopup.OnAcceptButtonClicked += ReturnToMainMenu;
		m_CharacterNotSavedPopup.OnCancelButtonClicked += ReturnToMainMenu;
		m_CharacterNotSavedPopup.InitPopup("Character Not Saved", popupBody, "Okay", string.Empty);
	}
	
	/// <summary>
	/// Returns the player back to the main menu.
	/// </summary>
	private void ReturnToMainMenu()
	{
		Helper.LoadMainMenu();
	}

	/// <summary>
	/// Uploads the screenshot to the server.
	/// </summary>
	private void UploadScreenShot()
	{
		// Nothing is uploaded when no screenshot was stored in m_TutorialScreenshotBytes.
		if (m_TutorialScreenshotBytes != null)
		{
			if (!CorePersistent.Instance.IsGuestAccount)
			{
				var request = JALVIBEXServerManager.UploadAvatarImage(m_TutorialScreenshotBytes, PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId, UploadAvatarImageResponse);
				// The retry count is set on the returned request after the call, so it applies to
				// retries that happen later.
				request.RetryCount = 3;
			}
			else
			{
				JALVIBEXLocalSaveManager.UploadAvatarImage(m_TutorialScreenshotBytes, PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId, UploadAvatarImageResponse);
			}
		}
	}
	
	/// <summary>
	/// The callback called by the server when the avatar image upload has finished.
	/// </summary>
	/// <param name="a_Success"></param>
	/// <param name="a_Response"></param>
	private void UploadAvatarImageResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
			Debug.Log("Image upload succeeded!");
		}
		else
		{
			Debug.LogError("Image upload failed. Error: " + a_Response.m_Error);
		}

		// The static bytes are cleared whether the upload succeeded or failed, so a second upload
		// sends nothing.
		m_TutorialScreenshotBytes = null;
	}

	/// <summary>
	/// The callback called when the locally saved avatar image upload has finished.
	/// </summary>
	/// <param name="a_Success"></param>
	private void UploadAvatarImageResponse(bool a_Success)
	{
		if (a_Success)
		{
			Debug.Log("Image upload succeeded!");
		}
		else
		{
			Debug.LogError("Image upload failed. Error: Unknown");
		}

		m_TutorialScreenshotBytes = null;
	}

	/// <summary>
	/// Called by the server response when the image has successfully been uploaded.
	/// </summary>
	/// <param name="a_Dict"></param>
	private void ImageUploadSuccess(Dictionary<string, object> a_Dict)
	{
		Debug.Log("Tutorial Image upload succeeded! Dict = [" + a_Dict + "].");
		LoadQuickNav();
	}

	/// <summary>
	/// Called by the server response when the image failed to upload.
	/// </summary>
	/// <param name="a_Failed"></param>
	private void ImageUploadFailed(bool a_Failed)
	{
		Debug.LogError("Tutorial Image upload failed with Failed = [" + a_Failed + "].");
		LoadQuickNav();
	}

	/// <summary>
	/// Called to do nothing while an action is being played - waiting for another call to pass.
	/// </summary>
	private void DoNothing()
	{ }

	/// <summary>
	/// Updates the player level and skills at the end of the tutorial.
	/// </summary>
	private void UpdatePlayerLevelAndSkills()
	{
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted = 0;
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompletedSeries2 = 0;
		
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.SetAttainedSkill(m_ChargeSkill.Key, m_ChargeSkill.Value, false, false);

		PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills = new string[4] { m_ChargeSkill.Key, string.Empty, string.Empty, string.Empty };

		QuestManager.m_Instance.ResetQuestsAfterTutorial();
	}

	/// <summary>
	/// Calls to load the QuickNav scene through the "blank" scene.
	/// </summary>
	public void LoadQuickNav()
	{
		AppMeasurementBinding.SpiritAnimals_CharacterCreation_TutorialCompleted();
		Helper.LoadCourtyardScene();
	}

	/// <summary>
	/// A delayed function to wait for the animals and players to move to their correct positions.
	/// </summary>
	/// <returns>IEnumerator</returns>
	private IEnumerator AfterChoosingDialogueDelayed()
	{
		// The dialogue waits two frames so the player and the pet have reached their places.
		yield return null;
		yield return null;
		m_AfterChoosingSpiritAnimalDialoguePart1.Talk();
	}

	/// <summary>
	/// Shows after choosing spirit animal dialogue part 3.
	/// </summary>
	private void ShowAfterChoosingSpiritAnimalDialoguePart3()
	{
		StartCoroutine(ShowAfterChoosingSpiritAnimalDialoguePart3Coroutine());
	}

	/// <summary>
	/// Show after choosing dialogue coroutine
	/// </summary>
	/// <returns></returns>
	private IEnumerator ShowAfterChoosingSpiritAnimalDialoguePart3Coroutine()
	{
		yield return null;
		m_AfterChoosingSpiritAnimalDialoguePart3.Talk();
	}
	
	/// <summary>
	/// Shows the yes dialogue box and option.
	/// </summary>
	private void ShowYesDialogueChoice()
	{
		m_DialogueChoosingBox.SetActive(true);
	}

	/// <summary>
	/// The yes dialogue option has been chosen by the player.
	/// </summary>
	private void YesDialogueOptionChosen()
	{
		m_DialogueChoosingBox.SetActive(false);
		m_AfterChoosingSpiritAnimalDialoguePart3d.Talk();
	}

	/// <summary>
	/// A method designed to move to the stage where you can name your pet.
	/// </summary>
	private void ShowPetNameBox()
	{
		m_AnimalCreatorBox.SetActive(false);
		m_PetNameSelector.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Called when a player has created and completed a pet.
	/// </summary>
	public void PetCreatedByPlayer()
	{
		// If the character was sent here with a pet already chosen, dont allow the Tutorial to continue.
		if (m_EnableAfterChoosingPet == null) 
		{
			return;
		}

		// The doll's own pet data is the one its scene serialised: it loads the pet just chosen.
		m_PaperDoll.m_CurrentPetData = PersistentPlayerData.m_PlayerData.m_CurrentPet;
		m_ActivePet = m_PaperDoll.LoadPet(false);
		// The pet stays hidden until FadebackDone turns on its parent.
		m_ActivePet.SetActive(false);
		m_AnimalCreatorBox.SetActive(false);
		m_EnableAfterChoosingPet.SetActive(true);
	}
	
	/// <summary>
	/// Called when a player has pressed the button to say they have finished making changes with their character.
	/// </summary>
	public void ClassSelectedByPlayer()
	{
		m_EnableAfterChoosingSkills.SetActive(true);
		m_EnableAfterChoosingPet.SetActive(false);
		ConfirmNewCharacter();
		m_PlayerCombatant.DisableSlowEffectInTutorial();
	}

	/// <summary>
	/// A method that is called so the pet paper doll closes and the player is back in place.
	/// </summary>
	private void ConfirmNewCharacter()
	{
		m_PlayerCombatant.ToggleMovement(false, true);
		// The fade calls FadebackDone by name when it finishes.
		m_FadeScreen.InitFadeback(0, 1, string.Empty, gameObject, "FadebackDone");
		m_PetNameSelector.gameObject.SetActive(false);

		EPetSpecies petSpecies = ((EPetSpecies)PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex);
		AppMeasurementBinding.SpiritAnimals_CharacterCreation_SpiritAnimalChosen(petSpecies);
	}

	/// <summary>
	/// The fade screen has finished fading back in so the pet is added.
	/// </summary>
	public void FadebackDone()
	{
		// Summon the pet
		LoadPetSummonSound();
		m_PetParent.SetActive(true);
		var petManager = m_ActivePet.GetComponent<PetManager>();
		petManager.m_PetOwner = m_PlayerCombatant;
		// The pet is marked as not rezzed so that PetSkillReady runs its summon and melee path.
		petManager.SetPetIsRezzed(false); // So the melee attack happens...
		petManager.PetSkillReady();
		var petSkillComp = m_PetParent.GetComponentInChildren<PetMeleeAtkBehaviour>();
		// Any melee behaviour found under the pet parent is removed, so the pet does not attack in
		// the tutorial.
		if (petSkillComp != null) // No melee attacks in the tutorial.
		{
			Destroy(petSkillComp);
		}

		StartCoroutine(AfterChoosingDialogueDelayed());
	}

	/// <summary>
	/// Loads the pet summon sound.
	/// </summary>
	protected void LoadPetSummonSound()
	{
		string[] petPowerSounds;
		EPetSpecies petSpecies = (EPetSpecies)PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex;
		EPetGenus petGenus = PetDataUtility.GetGenusOfSpecies(petSpecies);

		// Specific species are checked before genus, so the fox, tiger, komodo, lynx and the two
		// polecat species get their own summon sounds. Any genus not listed falls back to the
		// penguin sounds.
		if (petSpecies == EPetSpecies.FOX)
		{
			// Each constant holds a comma-separated list of sound tags. A missing tag makes
			// GetByTag's result null, and this line throws.
			petPowerSounds = ConstantsHolder.instance.GetByTag("FOX_SUMMONED").m_String.Split(',');
		}
		else if (petSpecies == EPetSpecies.TIGER)
		{
			petPowerSounds = ConstantsHolder.instance.GetByTag("TIGER_SUMMONED").m_String.Split(',');
		}
		else if (petSpecies == EPetSpecies.KOMODO)
		{
			petPowerSounds = ConstantsHolder.instance.GetByTag("KOMODO_SUMMONED").m_String.Split(',');
		}
		else if (petSpecies == EPetSpecies.FELINE_LYNX)
		{
			petPowerSounds = ConstantsHolder.instance.GetByTag("LYNX_SUMMONED").m_String.Split(',');
		}
		else if (petSpecies == EPetSpecies.POLECAT_CIVET ||
				 petSpecies == EPetSpecies.POLECAT_MARTEN)
		{
			petPowerSounds = ConstantsHolder.instance.GetByTag("POLECAT_SUMMONED").m_String.Split(',');
		}

		else if (petGenus == EPetGenus.URSINE)
		{
			petPowerSounds = ConstantsHolder.instance.GetByTag("BEAR_SUMMONED").m_String.Split(',');
		}
		else if (petGenus == EPetGenus.AVIAN)
		{
			petPowerSounds = ConstantsHolder.instance.GetByTag("BIRD_SUMMONED").m_String.Split(',');
		}
		else if (petGenus == EPetGenus.FELINE)
		{
			petPowerSounds = ConstantsHolder.instance.GetByTag("FELINE_SUMMONED").m_String.Split(',');
		}
		else if (petGenus == EPetGenus.CANINE)
		{
			petPowerSounds = ConstantsHolder.instance.GetByTag("CANINE_SUMMONED").m_String.Split(',');
		}
		else if (petGenus == EPetGenus.EQUINE)
		{
			petPowerSounds = ConstantsHolder.instance.GetByTag("EQUINE_SUMMONED").m_String.Split(',');
		}
		else if (petGenus == EPetGenus.POLECAT)
		{
			petPowerSounds = ConstantsHolder.instance.GetByTag("POLECAT_SUMMONED").m_String.Split(',');
		}
		else if (petGenus == EPetGenus.LIZARD)
		{
			petPowerSounds = ConstantsHolder.instance.GetByTag("LIZARD_SUMMONED").m_String.Split(',');
		}
		else
		{
			petPowerSounds = ConstantsHolder.instance.GetByTag("PENGUIN_SUMMONED").m_String.Split(',');
		}

		m_ActivePet.GetComponent<PetCombatant>().m_PetSummonedSounds = petPowerSounds;
		List<SoundClip> soundsToLoad = new List<SoundClip>();
		foreach (string str in petPowerSounds)
		{
			DatabaseSoundAsset tempSoundAsset = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset(str);
			if (tempSoundAsset != null && tempSoundAsset.GetSoundAssetTag() != "none")
			{
				soundsToLoad.Add(tempSoundAsset.ToSoundClip());
			}
		}

		SoundManager.Instance.AddSoundsToLoad(soundsToLoad.ToArray());
	}

	/// <summary>
	/// A method to initialise the tutorial quest.
	/// </summary>
	public static void InitialiseTutorial()
	{
		// QUEST
		DatabaseQuest tutorialQuest = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseQuest("TutorialQuest");
		InitialiseTutorialQuest(tutorialQuest);

		// Go to the tutorial!
		JALVIBEXApplication.LoadLevelThroughBlank("scTutorial");
	}

	/// <summary>
	/// A method to initialise the tutorial quest.
	/// </summary>
	/// <param name="a_TutorialQuest">The (tutorial) quest to initialise</param>
	private static void InitialiseTutorialQuest(DatabaseQuest a_TutorialQuest)
	{
		foreach (DatabaseRegion tempRegion in DatabaseManagerSpiritAnimals.m_DatabaseData.m_Regions)
		{
			// The first region whose tag contains "eura", ignoring case, becomes the active
			// region. If none matches, the quest keeps its existing region tag.
			if (tempRegion.GetRegionTag().ToLower().Contains("eura"))
			{
				a_TutorialQuest.SetActiveRegionTag(tempRegion.GetRegionTag());
				break;
			}
		}

		QuestManager questManager = QuestManager.m_Instance;
		// Existing quests are cleared so the tutorial quest is the only one, which lets
		// GetMainQuest and the step indices in InitialiseQuestMarkers refer to it.
		questManager.GetQuests().Clear();
		// The quest is copied before it is populated, so the database entry returned by
		// GetDatabaseQuest is not the object the quest manager holds and changes.
		a_TutorialQuest = new DatabaseQuest(a_TutorialQuest);
		a_TutorialQuest.FullyPopulateData(DatabaseManagerSpiritAnimals.m_DatabaseData);

		int charLvl = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		// Clamping to 40 keeps the exponent baseLvl - 1 at 39 or less, so a character above level
		// 40 is built as if it were level 40.
		int baseLvl = Mathf.Min(charLvl, 40);

		questManager.SetPlayerLevelInitial(charLvl);

		float basePlayerHealth = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("BASE_PLAYER_HEALTH").GetFloatValue();
		float modPlayerHealthLevel = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("MODIFIER_PLAYER_HEALTH_LEVEL").GetFloatValue();
		float modPlayerHealthScaling = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("MODIFIER_PLAYER_HEALTH_SCALING").GetFloatValue();
		int levelCap = ConstantsHolder.instance.GetByTag("LEVEL_CAP").m_Integer;
		// Health scales by level and distance from the cap, with the level clamped to 40 first.
		// Example: base 100, level modifier 1.1, scaling 1.0, level 3 gives 100 * 1.1^2 *
		// 1.0^(cap-3) = 121.
		float modPlayerHealth = basePlayerHealth * Mathf.Pow(modPlayerHealthLevel, baseLvl - 1) * Mathf.Pow(modPlayerHealthScaling, levelCap - baseLvl);
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.SetPlayerHealthMax(modPlayerHealth);

		a_TutorialQuest.SetQuestDifficulty(SpawnArchetype.VERY_EASY);
		questManager.AddQuest(a_TutorialQuest);

		questManager.LinkAndSortQuestComponents();
	}

	/// <summary>
	/// This is static, so the screenshot survives scene loads until an upload callback clears it.
	/// </summary>
	public static byte[] m_TutorialScreenshotBytes = null;
}
