// The scene table's data: for each scene name the code loads, the objects and components that the
// code implies the scene holds (the scripts that start its flow, the managers its scripts find by
// type, singleton, name or tag, its cameras and the buttons that call its scripts). A scene of the
// build list that isn't here (a dungeon tile or boss room, loaded additively) is a root named after
// the scene, as TileManager_2 and Large_Room_Loader find it.
using System.Collections.Generic;
using System.Linq;

public static partial class SceneTable
{
	// An NGUI screen: a UIRoot with its UI camera.
	static SceneObject[] UI(string root)
	{
		return new[] { O(root, "UIRoot").L("NGUI"), O(root + "/Camera", "Camera", "UICamera").L("NGUI") };
	}

	static SceneObject MainCamera()
	{
		return O("Main Camera", "Camera", "AudioListener").T("MainCamera");
	}

	// The camera of a level where the hero fights: above and behind the hero, looking down on him,
	// and following him.
	static SceneObject HeroCamera()
	{
		return O("Main Camera", "Camera", "AudioListener", "scrFollower_TransformOffset").T("MainCamera").S("Transform.eulerAngles=55,0,0",
			"scrFollower_TransformOffset.target=@Player", "scrFollower_TransformOffset.offset=0,12,-8.5");
	}

	// A button that sends its click to a function of a script on the target object (UIButtonMessage).
	static SceneObject Button(string path, string target, string function)
	{
		return O(path, "UIButtonMessage").L("NGUI").S("UIButtonMessage.target=@" + target, "UIButtonMessage.functionName=" + function);
	}

	// SingleButtonPopup: its parent is shown, and its button text sits on the accept button.
	static SceneObject[] Popup(string root)
	{
		string p = root + "/SingleButtonPopup";
		return new[]
		{
			O(p, "SingleButtonPopup").S("SingleButtonPopup.m_Parent=@" + p + "/Parent", "SingleButtonPopup.m_Title=@" + p + "/Parent/Title",
				"SingleButtonPopup.m_Description=@" + p + "/Parent/Description", "SingleButtonPopup.m_ButtonText=@" + p + "/Parent/AcceptButton/Text"),
			O(p + "/Parent").Off(), O(p + "/Parent/Title", "UILabel"), O(p + "/Parent/Description", "UILabel"),
			Button(p + "/Parent/AcceptButton", p, "OnAcceptButtonClick"), O(p + "/Parent/AcceptButton/Text", "UILabel"),
		};
	}

	// SimplePopupDisplay: a question with two buttons, each with its text on it.
	static SceneObject[] QuestionPopup(string p, string acceptButton, string cancelButton)
	{
		return new[]
		{
			O(p, "SimplePopupDisplay").Off().S("SimplePopupDisplay.m_Title=@" + p + "/Title", "SimplePopupDisplay.m_Description=@" + p + "/Description",
				"SimplePopupDisplay.m_ButtonText=@" + p + "/" + acceptButton + "/Text", "SimplePopupDisplay.m_CancelButtonText=@" + p + "/" + cancelButton + "/Text"),
			O(p + "/Title", "UILabel"), O(p + "/Description", "UILabel"),
			Button(p + "/" + acceptButton, p, "OnAcceptButtonClick"), O(p + "/" + acceptButton + "/Text", "UILabel"),
			Button(p + "/" + cancelButton, p, "OnCancelButtonClick"), O(p + "/" + cancelButton + "/Text", "UILabel"),
		};
	}

	// The loading screen with its hints (a PvP load shows hint 40, so there are 41).
	static SceneObject[] LoadingScreen(string path)
	{
		string[] hints = Enumerable.Range(0, 41).Select(i => path + "/Screen/Hints/Hint" + i.ToString("00")).ToArray();
		return new[] { O(path, "LoadingScreen").S("LoadingScreen.m_LoadingScreen=@" + path + "/Screen",
				"LoadingScreen.m_LoadingHints=" + string.Join(",", hints.Select(h => "@" + h))), O(path + "/Screen") }
			.Concat(hints.Select(h => O(h))).ToArray();
	}

	// The local hero and pet of a single-player scene (found by tag "Player", as "PetParent" and
	// through PlayerCombatant.m_Instance / PetManager.m_Instance).
	static SceneObject[] Hero()
	{
		return new[]
		{
			// Each walking at the heroes' speed; the hero swings his melee weapon with his weapon skill,
			// plays his clips through his animation manager and shows where he is heading to his
			// chasers (PositionPredictor). His body's capsule stands on his feet (raised by half its height).
			// His walk ends inside his melee reach of where he goes to strike from (not just short of it).
			O("Player", "CapsuleCollider", "Rigidbody", "NavigationAgentComponent", "PlayerCombatant", "PositionPredictor").T("Player").L("Player")
				.S("CapsuleCollider.center=0,1,0", "PlayerCombatant.m_MoveSpeed=3.5", "PlayerCombatant.m_WeaponSkills=@Player/MeleeSkill", "PlayerCombatant.m_AnimManager=@Player/Animations",
					"SteeringAgentComponent.m_arrivalDistance=0.25",
					// No chat bubble over a hero who plays alone (it names his multiplayer controller).
					"PlayerCombatant.m_PlayerGesturePopup="),
			MeleeSkill("Player/MeleeSkill", "MeleeWeaponSkill_2.m_SkillTag=melee"),
			O("Player/Animations", "AnimationManager").S("AnimationManager.m_AttackAnimations=Attack01,Attack02"),
			// His health bar on the screen (with his health in figures): its bar and the poisoned and
			// armoured effects.
			O("Player").S("PlayerCombatant.m_HealthBarInGame=@UI Root/HeroHealthBar"),
			O("UI Root/HeroHealthBar", "scrGui_BarGraph").S("scrGui_BarGraph.detailed=true"), O("UI Root/HeroHealthBar/Progress Bar", "UISlider"),
			O("UI Root/HeroHealthBar/Progress Bar/Foreground", "UISprite"), O("UI Root/HeroHealthBar/FX-poisioned"), O("UI Root/HeroHealthBar/FX-armoured"),
			O("PetParent"),
			// The pet sees its foes through a unit trigger sphere round it (its AIDetection, on its own
			// object, scales the sphere to its range).
			O("PetParent/Pet", "CapsuleCollider", "Rigidbody", "NavigationAgentComponent", "PetCombatant", "AIDetection", "PetManager")
				.S("PetCombatant.m_MoveSpeed=3.5", "PetManager.m_Detection=@PetParent/Pet", "AIDetection.m_TriggerSphere=@PetParent/Pet/Detection"),
			O("PetParent/Pet/Detection", "SphereCollider", "TriggerSphere").S("SphereCollider.isTrigger=true", "SphereCollider.radius=1"),
		}.Concat(PetFighter("PetParent/Pet")).ToArray();
	}

	// The hero as the network spawns it in the town (MultiplayerSceneHelper.m_NetworkPlayerToClone):
	// the controller with its view, the fighter, and the paper doll that builds his body.
	static SceneObject[] NetworkPlayer()
	{
		const string p = "prefab.NetworkPlayer", doll = p + "/Player/PaperDoll";
		return new[]
		{
			O(p, "PhotonView", "MultiplayerPlayerCharacter").S("MultiplayerPlayerCharacter.m_PhotonView=@" + p,
				"MultiplayerPlayerCharacter.m_PlayerCombatant=@" + p + "/Player", "MultiplayerPlayerCharacter.m_PaperDollMaker=@" + doll,
				"MultiplayerPlayerCharacter.m_AnimationManager=@" + p + "/Player/Animations"),
			O(p + "/Player", "CapsuleCollider", "Rigidbody", "NavigationAgentComponent", "PlayerCombatant", "CombatantSoundManager").T("Player").L("Player")
				.S("PlayerCombatant.m_AnimManager=@" + p + "/Player/Animations", "PlayerCombatant.m_HealthBarInGame=@" + p + "/Player/HealthBarInGame",
					"PlayerCombatant.m_CSoundManager=@" + p + "/Player", "PlayerCombatant.m_Joystick=", "SteeringAgentComponent.m_arrivalDistance=0.25",
					"PlayerCombatant.m_WeaponSkills=@" + p + "/Player/MeleeSkill",
					"PlayerCombatant.m_SkillButtons=" + string.Join(",", Enumerable.Range(1, 4).Select(i => "@" + p + "/Player/SkillBar/Skill" + i))),
			// He swings his melee weapon with his weapon skill; his four skills' buttons (icon,
			// cooldown, level) sit on his own skill bar.
			MeleeSkill(p + "/Player/MeleeSkill", "MeleeWeaponSkill_2.m_SkillTag=melee"),
			O(p + "/Player/SkillBar/Skill1", "SkillButtonManager"), O(p + "/Player/SkillBar/Skill2", "SkillButtonManager"),
			O(p + "/Player/SkillBar/Skill3", "SkillButtonManager"), O(p + "/Player/SkillBar/Skill4", "SkillButtonManager"),
			// The clips the body plays (an attack stands in for a gesture the art lacks).
			O(p + "/Player/Animations", "AnimationManager").S("AnimationManager.m_AttackAnimations=Attack01,Attack02"),
			O(doll, "PaperDollMaker").S("PaperDollMaker.m_Parent=@" + p + "/Player", "PaperDollMaker.m_Combatant=@" + p + "/Player",
				"PaperDollMaker.m_AnimationManager=@" + p + "/Player/Animations",
				"PaperDollMaker.m_LeftArmPieces=@" + doll + "/LeftArm,@" + doll + "/LeftForearm",
				"PaperDollMaker.m_RightArmPieces=@" + doll + "/RightArm,@" + doll + "/RightForearm",
				"PaperDollMaker.m_LegPieces=@" + doll + "/LeftLeg,@" + doll + "/RightLeg", "PaperDollMaker.m_DyeShopScript=@" + doll + "/NoDyeShop",
				"PaperDollMaker.m_HandPieceL=@" + doll + "/LeftHand", "PaperDollMaker.m_HandPieceR=@" + doll + "/RightHand",
				"PaperDollMaker.m_Combiner=@" + doll + "/Combiner", "PaperDollMaker.m_WeaponHolders=@" + doll + "/WeaponHolder",
				"PaperDollMaker.m_WeaponHolderLEFT=@" + doll + "/WeaponHolderLeft", "PaperDollMaker.m_IdleAnimationForArmourRepair=Idle", CharacterModelOverrides),
			// The dye shop is the merchant's: the doll's reference to it is an unused, hidden one.
			O(doll + "/NoDyeShop", "DyeShopScript").Off(),
			// The bare body's pieces (skinned meshes the skin texture colours), the hands, the mesh combiner
			// and the weapon holders.
			O(doll + "/LeftArm", "SkinnedMeshRenderer"), O(doll + "/LeftForearm", "SkinnedMeshRenderer"), O(doll + "/RightArm", "SkinnedMeshRenderer"),
			O(doll + "/RightForearm", "SkinnedMeshRenderer"), O(doll + "/LeftLeg", "SkinnedMeshRenderer"), O(doll + "/RightLeg", "SkinnedMeshRenderer"),
			O(doll + "/LeftHand", "SkinnedMeshRenderer"), O(doll + "/RightHand", "SkinnedMeshRenderer"), O(doll + "/Combiner", "SkinnedSingleMeshCombiner"),
			O(doll + "/WeaponHolder", "scrFollower_Transform"), O(doll + "/WeaponHolderLeft", "scrFollower_Transform"),
			// The hero's own health bar: its bar and the poisoned and armoured effects.
			O(p + "/Player/HealthBarInGame", "scrGui_BarGraph").S("scrGui_BarGraph.guiBar=@" + p + "/Player/HealthBarInGame/Progress Bar"),
			O(p + "/Player/HealthBarInGame/Progress Bar", "UISlider").S("UISlider.foreground=@" + p + "/Player/HealthBarInGame/Progress Bar/Foreground"),
			O(p + "/Player/HealthBarInGame/Progress Bar/Foreground", "UIFilledSprite"), O(p + "/Player/HealthBarInGame/FX-poisioned"),
			O(p + "/Player/HealthBarInGame/FX-armoured"),
		};
	}

	// The hero as the network spawns him in a multiplayer fight, with his pet beside him (the
	// raid revives and frees both), each walking at the speed the fight gives its heroes.
	static SceneObject[] NetworkPlayerWithPet()
	{
		const string p = "prefab.NetworkPlayer";
		return NetworkPlayer().Concat(new[] { O(p + "/Player").S("PlayerCombatant.m_MoveSpeed=3.5"), O(p + "/PetParent"),
			// The pet sees its foes through its trigger sphere, and fights as the dungeon's pet does.
			O(p + "/PetParent/Pet", "CapsuleCollider", "Rigidbody", "NavigationAgentComponent", "PetCombatant", "AIDetection", "PetManager").S("PetCombatant.m_MoveSpeed=3.5",
				"PetManager.m_Detection=@" + p + "/PetParent/Pet", "AIDetection.m_TriggerSphere=@" + p + "/PetParent/Pet/Detection"),
			O(p + "/PetParent/Pet/Detection", "SphereCollider", "TriggerSphere").S("SphereCollider.isTrigger=true", "SphereCollider.radius=1") })
			.Concat(PetFighter(p + "/PetParent/Pet")).ToArray();
	}

	// What a multiplayer level where the heroes fight holds: the clock, the enemy managers and the
	// enemies' health bars, the gestures wheel (six gestures), the chat; no quests.
	static SceneObject[] MultiplayerLevel()
	{
		string[] gestures = Enumerable.Range(1, 6).Select(i => "UI Root/MultiplayerGesturesManager/Wheel/Gesture" + i).ToArray();
		return new[]
		{
			O("scrTimeKeeper", "scrTimeKeeper").S("scrTimeKeeper.b_autoStart=true"),
			O("EnemyManager", "EnemyManager"),
			O("ScriptReferenceConnector", "ScriptReferenceConnector").S(new[] { "Grey", "Green", "Yellow", "Orange", "Red", "Lilac", "Purple" }
				.Select(c => "ScriptReferenceConnector.m_SelectionRingMaterial_" + c + "=SelectionRing_" + c).ToArray()),
			O("SceneSoundManager", "SceneSoundManager"),
			O("NotificationSystem", "NotificationSystem"),
			O("HealthBarHelper", "HealthBarHelper"),
			O("UI Root/HoverTooltip", "HoverTooltip"),
			O("UI Root/MultiplayerGesturesManager", "MultiplayerGesturesManager").S("MultiplayerGesturesManager.m_ChatWheelParent=@UI Root/MultiplayerGesturesManager/Wheel",
				"MultiplayerGesturesManager.m_GestureGUIOptions=" + string.Join(",", gestures.Select(g => "@" + g)),
				"MultiplayerGesturesManager.m_GestureButtons=" + string.Join(",", gestures.Select(g => "@" + g + "/Label"))),
			O("UI Root/MultiplayerGesturesManager/Wheel"),
			O("UI Root/ChatBoxManager", "ChatBoxManager"),
			// The chat box shows from the start, and its script holds it as shown (the first Enter hides it).
			O("UI Root/ChatInput", "UIInput", "ChatMP").S("ChatMP.m_IsVisible=true"),
			// The dialogue manager the hero asks before taking an order (no dialogue is spoken here),
			// and the tally of the hero's attacks and each wave's defeated enemies and gains.
			O("adv_DialogueManager", "adv_DialogueManager"),
			O("DungeonStateManager", "DungeonStateManager"),
			// The settings button opens the settings panel, whose "exit multiplayer" asks before the
			// player leaves the game for the courtyard.
			O("UI Root/PauseMenu", "PauseMenu").S("PauseMenu.m_SettingsPanel=@UI Root/SettingsPanel"),
			Button("UI Root/PauseMenu/SettingsButton", "UI Root/PauseMenu", "Settings"),
			O("UI Root/SettingsPanel", "SettingsPanel").Off().S("SettingsPanel.m_ExitMultiplayerButton=@UI Root/SettingsPanel/ExitMultiplayerButton",
				"SettingsPanel.m_SimplePopup=@UI Root/ExitQuestion"),
			Button("UI Root/SettingsPanel/ExitMultiplayerButton", "UI Root/SettingsPanel", "OnExitMultiplayer"),
		}.Concat(ItemTooltip()).Concat(SettingsPanel("UI Root/SettingsPanel", "UI Root/PauseMenu", "UnSettings")).Concat(QuestionPopup("UI Root/ExitQuestion", "ExitYesButton", "ExitNoButton")).Concat(RegisterGuestAccount()).Concat(gestures.SelectMany(g => new[] { O(g, "SingleGestureGUI").S("SingleGestureGUI.m_GestureLabel=@" + g + "/Label"), O(g + "/Label", "UILabel") })).Concat(PoolManager()).ToArray();
	}

	// The merchant's screen (shown by CourtyardNavManager.m_ShadyMerchantCam): the buy and sell tabs
	// and their filters, the gold, the list of items (a draggable panel whose grid takes a copy of
	// the item tile for each), and the item popup with its "buy"/"cancel" buttons. The "not enough
	// coins" panel sits beside the popup, so it stays when the popup closes. The tabs (with "sell
	// all", which the code shows and hides itself as it does the sell tab) sit in a group that the
	// code hides with the list while the popup shows. Beside them, the merchant's question (restock,
	// sell all, a unique item's sale) with its yes and cancel, in front of the screen (its collider
	// takes the clicks meant for what is behind it while it shows), and the "not enough tokens" panel
	// whose button the code points at the merchant to close it.
	static SceneObject[] Merchant(string cam)
	{
		string m = cam + "/Merchant", tabs = m + "/Tabs", popup = cam + "/ItemPopup", poor = cam + "/NotEnoughCoins", tile = "prefab.MerchantItem";
		string question = cam + "/MerchantQuestion", noTokens = cam + "/NotEnoughTokens";
		return new[]
		{
			O(cam).Off(),
			O(m, "MerchantScript").S("MerchantScript.m_ItemStorage=@" + m + "/Items/List", "MerchantScript.m_PopupDisplay=@" + popup,
				"MerchantScript.m_BuyButton=@" + tabs + "/BuyButton", "MerchantScript.m_SellButton=@" + tabs + "/SellButton",
				"MerchantScript.m_SellAllButton=@" + tabs + "/SellAllButton", "MerchantScript.m_LairButton=@" + tabs + "/LairButton",
				"MerchantScript.m_OthersButton=@" + tabs + "/OthersButton", "MerchantScript.m_GoldLabel=@" + m + "/GoldLabel",
				"MerchantScript.m_TokensLabel=@" + m + "/TokensLabel", "MerchantScript.m_GameObjectsToHideWithPopupDisplay=@" + tabs + ",@" + m + "/Items",
				"MerchantScript.m_SimplePopup=@" + question, "MerchantScript.m_NotEnoughTokensPopup=@" + noTokens),
			O(m + "/GoldLabel", "UILabel"), O(m + "/TokensLabel", "UILabel"),
			Tab(tabs + "/BuyButton", m, "ChangeToBuy", "Tab"), Tab(tabs + "/SellButton", m, "ChangeToSell", "Tab"),
			Button(tabs + "/SellAllButton", m, "SellAllItems"),
			Tab(tabs + "/LairButton", m, "ShowLairItems", "TabLair"), Tab(tabs + "/OthersButton", m, "ShowOtherItems", "TabOthers"),
			Button(m + "/RestockButton", m, "ForceRestock"),
			O(m + "/Items", "UIPanel", "UIDraggablePanel").S("UIDraggablePanel.verticalScrollBar=@" + m + "/ScrollBar"),
			O(m + "/ScrollBar", "UIScrollBar"),
			O(m + "/Items/List", "UIGrid", "MerchantItemList").S("MerchantItemList.m_Grid=@" + m + "/Items/List",
				"MerchantItemList.m_Draggable=@" + m + "/Items", "MerchantItemList.m_ItemPrefab=@" + tile),
			O(tile, "BoxCollider", "MerchantItemDisplay").L("NGUI").S("MerchantItemDisplay.m_Background=@" + tile + "/Background:UISprite"),
			O(tile + "/Background", "UISprite"),
			O(popup, "PopupDisplay").Off().S("PopupDisplay.m_ButtonText=@" + popup + "/PopupAcceptButton/Text",
				"PopupDisplay.m_NotEnoughQuestPanel=@" + poor, "PopupDisplay.m_NotEnoughGoldParent=@" + poor + "/Gold",
				"PopupDisplay.m_NotEnoughTokensParent=@" + poor + "/Tokens"),
			Button(popup + "/PopupAcceptButton", popup, "OnAcceptButtonClick"), O(popup + "/PopupAcceptButton/Text", "UILabel"),
			Button(popup + "/PopupCancelButton", popup, "OnCancelButtonClick"),
			O(poor, "UIPanel").Off(), O(poor + "/Gold"), O(poor + "/Tokens"),
			O(noTokens).Off(), O(noTokens + "/NotEnoughTokensOkayButton", "UIButtonMessage").L("NGUI"),
			O(question, "BoxCollider").L("NGUI").S("Transform.localPosition=0,0,-1", "BoxCollider.size=4000,4000,1"),
		}.Concat(QuestionPopup(question, "QuestionYesButton", "QuestionCancelButton")).ToArray();
	}

	// A tab button: its sprite changes as it is hovered, pressed or chosen.
	static SceneObject Tab(string path, string target, string function, string sprite)
	{
		return O(path, "UISprite", "UIImageButton", "UIButtonMessage").L("NGUI").S("UIImageButton.target=@" + path,
			"UIImageButton.normalSprite=" + sprite, "UIImageButton.hoverSprite=" + sprite + "Hover", "UIImageButton.pressedSprite=" + sprite + "Hit",
			"UIButtonMessage.target=@" + target, "UIButtonMessage.functionName=" + function);
	}

	// What a level where the hero fights holds: the clock, the enemy managers, the quest HUD.
	static SceneObject[] GameLevel()
	{
		return new[]
		{
			O("scrTimeKeeper", "scrTimeKeeper").S("scrTimeKeeper.b_autoStart=true"),
			O("EnemyManager", "EnemyManager"),
			O("EnemySpawnManager", "EnemySpawnManager"),
			O("SpawnManager", "SpawnManager"),
			O("InteractiveSpawnManager", "InteractiveSpawnManager"),
			// With the materials of the enemies' selection rings (a colour for each archetype) and the
			// settings panel, hidden until opened (the hero takes no orders while it shows).
			O("ScriptReferenceConnector", "ScriptReferenceConnector").S(new[] { "Grey", "Green", "Yellow", "Orange", "Red", "Lilac", "Purple" }
				.Select(c => "ScriptReferenceConnector.m_SelectionRingMaterial_" + c + "=SelectionRing_" + c)
				.Concat(new[] { "ScriptReferenceConnector.m_SettingsPanel=@UI Root/SettingsPanel" }).ToArray()),
			O("UI Root/SettingsPanel", "SettingsPanel").Off(),
			O("SceneSoundManager", "SceneSoundManager"),
			O("NotificationSystem", "NotificationSystem"),
			// The compass that points the hero to the objectives (its arrow sprite), and the arrow
			// that shows the way round the hero's feet.
			O("QuestArrowManager", "QuestArrowManager").S("QuestArrowManager.m_Owner=@Player", "QuestArrowManager.m_3DSpaceArrow=@QuestArrowManager/Arrow3D"),
			O("QuestArrowManager/Compass", "UISprite"),
			O("QuestArrowManager/Arrow3D", "UISprite", "scrFollower_TransformOffset").S("scrFollower_TransformOffset.target=@Player"),
			O("HealthBarHelper", "HealthBarHelper"),
			O("UI Root/HUD", "CurrentQuestsDisplay", "DungeonExpBars").S("CurrentQuestsDisplay.m_DropdownBox=@UI Root/HUD/QuestBox"),
			// The quest box's background, which grows with the lines of objectives.
			O("UI Root/HUD/QuestBox"), O("UI Root/HUD/QuestBox/Background", "UISprite"),
			O("UI Root/HoverTooltip", "HoverTooltip"),
			// The quests' dialogues (the hero takes no orders while one is spoken).
			O("adv_DialogueManager", "adv_DialogueManager"),
			// The messages shown on the screen (a quest's completion asks for them).
			O("UI Root/MessageParent", "UIPanel"),
			O("UI Root/MessageParent/MessageManager", "MessageManager"),
		}.Concat(WinScreen()).Concat(SinglePlayerPause()).Concat(ItemTooltip()).Concat(PathManager()).Concat(PoolManager()).Concat(RegisterGuestAccount()).ToArray();
	}

	// The screen the quest's end shows (WinMenu): its panel (hidden until then) with the title, the
	// quest's steps ticked off (a row copied for each), the rewards (a tile copied for each item),
	// the gold and experience gained, the level and its experience bar, the skill earned (or the
	// note that none was), the saving note, and the button that closes it for the courtyard.
	static SceneObject[] WinScreen()
	{
		const string w = "UI Root/WinMenu", panel = w + "/Panel", list = panel + "/Results", step = "prefab.QuestStepRow", tile = "prefab.WinRewardTile";
		string[] labels = { "Title", "QuestTitle", "Coins", "TotalGold", "Exp", "ExpTillNext", "Level" };
		return new[]
		{
			O(w, "WinMenu", "SkillRewardsManager").S("WinMenu.m_WinMenuPanel=@" + panel, "WinMenu.m_QuestItemList=@" + list,
				"WinMenu.m_SkillDisplay=@" + panel + "/SkillReward", "WinMenu.m_NoSkillReward=@" + panel + "/NoSkillReward",
				"WinMenu.m_ThingsToHide=@UI Root/HUD", "WinMenu.m_SavingMiniPopup=@" + w + "/SavingPopup"),
			O(panel).Off(), O(w + "/SavingPopup").Off(), O(panel + "/NoSkillReward").Off(),
			O(list, "QuestItemList").S("QuestItemList.m_WinScreenTitle=@" + panel + "/Title", "QuestItemList.m_QuestTitleLabel=@" + panel + "/QuestTitle",
				"QuestItemList.m_CoinsText=@" + panel + "/Coins", "QuestItemList.m_TotalGoldText=@" + panel + "/TotalGold",
				"QuestItemList.m_ExpText=@" + panel + "/Exp", "QuestItemList.m_ExpTillNextLabel=@" + panel + "/ExpTillNext",
				"QuestItemList.m_CurrentLevelLabel=@" + panel + "/Level", "QuestItemList.m_ExperienceBar=@" + panel + "/ExperienceBar",
				"QuestItemList.m_ProgressBarTransform=@" + panel + "/ExperienceBar/Progress Bar:Transform",
				"QuestItemList.m_UIDraggablePanel=@" + list + "/Steps", "QuestItemList.m_QuestListUIGrid=@" + list + "/Steps/Grid",
				"QuestItemList.m_RewardsDraggable=@" + list + "/Rewards", "QuestItemList.m_RewardsGrid=@" + list + "/Rewards/Grid",
				"QuestItemList.m_QuestStepPrefab=@" + step, "QuestItemList.m_RewardItemPrefab=@" + tile, "QuestItemList.m_LevelCapPopup=@" + panel + "/LevelCapPopup"),
			O(list + "/Steps", "UIPanel", "UIDraggablePanel"), O(list + "/Steps/Grid", "UIGrid"),
			O(list + "/Rewards", "UIPanel", "UIDraggablePanel"), O(list + "/Rewards/Grid", "UIGrid"),
			O(panel + "/ExperienceBar", "scrGui_BarGraph").S("scrGui_BarGraph.m_PlayerChatBubble=@" + panel + "/ExperienceBar/ChatBubble"),
			O(panel + "/ExperienceBar/Progress Bar", "UISlider"), O(panel + "/ExperienceBar/ChatBubble", "PlayerGesturePopup").Off(),
			O(panel + "/LevelCapPopup").Off(),
			O(panel + "/SkillReward", "SkillRewardDisplay").S("SkillRewardDisplay.m_SkillDescription=@" + panel + "/SkillReward/Description",
				"SkillRewardDisplay.m_Icon=@" + panel + "/SkillReward/Icon", "SkillRewardDisplay.m_Background=@" + panel + "/SkillReward/Background"),
			O(panel + "/SkillReward/Description", "UILabel"), O(panel + "/SkillReward/Icon", "UISprite"), O(panel + "/SkillReward/Background", "UISprite"),
			Button(panel + "/CloseWinScreenButton", w, "CloseWinScreen"),
			// A step's row (its text and tick) and a reward's tile (its name and icon).
			O(step, "QuestItemCheckmark").S("QuestItemCheckmark.m_Title=@" + step + "/Title", "QuestItemCheckmark.m_CheckmarkObject=@" + step + "/Tick",
				"QuestItemCheckmark.m_BackgroundToTint=@" + step + "/Background:UISlicedSprite"),
			O(step + "/Title", "UILabel"), O(step + "/Tick"), O(step + "/Background", "UISlicedSprite"),
			O(tile, "QuestRewardItem").S("QuestRewardItem.m_Background=@" + tile + "/Background:UISprite", "QuestRewardItem.m_ItemName=@" + tile + "/Name"),
			O(tile + "/Background", "UISprite"), O(tile + "/Name", "UILabel"),
		}.Concat(labels.Select(l => O(panel + "/" + l, "UILabel"))).ToArray();
	}

	// The quest master's board (shown when the quest master is chosen): a sign per offered quest
	// (title, description, cost), and the popup whose button begins the chosen quest.
	static SceneObject[] QuestBoard(string root)
	{
		string board = root + "/QuestMasterGUI", popup = root + "/QuestPopup";
		var objects = new List<SceneObject>
		{
			O(root).Off(),
			O(board, "UIGrid", "QuestMasterGUI").S("QuestMasterGUI.m_PopupDisplay=@" + popup, "QuestMasterGUI.m_QuestBoxesEnabled="
				+ string.Join(",", Enumerable.Range(0, 4).Select(i => "@" + board + "/QuestSign" + i))),
			O(popup, "PopupDisplay").Off().S("PopupDisplay.m_Title=@" + popup + "/Title", "PopupDisplay.m_Description=@" + popup + "/Description",
				"PopupDisplay.m_ButtonText=@" + popup + "/BeginQuestButton/Text", "PopupDisplay.m_Type=@" + popup + "/Difficulty",
				"PopupDisplay.m_Cost=@" + popup + "/Cost", "PopupDisplay.m_CoinIcon=@" + popup + "/CoinIcon"),
			O(popup + "/Title", "UILabel"), O(popup + "/Description", "UILabel"), O(popup + "/Difficulty", "UILabel"),
			O(popup + "/Cost", "UILabel"), O(popup + "/CoinIcon", "UISprite"),
			Button(popup + "/BeginQuestButton", popup, "OnAcceptButtonClick"), O(popup + "/BeginQuestButton/Text", "UILabel"),
			Button(popup + "/CancelQuestButton", popup, "OnCancelButtonClick"),
		};
		for (int i = 0; i < 4; i++)
		{
			string sign = board + "/QuestSign" + i;
			objects.Add(O(sign, "BoxCollider", "UIDragPanelContents", "QuestGUI").S("QuestGUI.m_QuestTitle=@" + sign + "/Title",
				"QuestGUI.m_QuestDescription=@" + sign + "/Description", "QuestGUI.m_QuestReward=@" + sign + "/Cost"));
			objects.AddRange(new[] { O(sign + "/Title", "UILabel"), O(sign + "/Description", "UILabel"), O(sign + "/Cost", "UILabel") });
		}
		return objects.ToArray();
	}

	// A name wheel: a clipped draggable panel (the view shows the centred name and its neighbours)
	// whose grid of name labels is centred on one.
	static SceneObject[] NameWheel(string path, string cellHeight)
	{
		return new[] { O(path, "UIPanel", "UIDraggablePanel").S("UIPanel.mClipping=SoftClip", "UIPanel.mClipRange=0,0,300,120"),
			O(path + "/Grid", "UIGrid", "UICenterOnChild").S("UIGrid.arrangement=Vertical", "UIGrid." + cellHeight) };
	}

	// The hero's avatar as the customiser shows it: male and female body parts (each a mesh with
	// the shared clips), the hair socket, and the choices of hair (prefabs, in the prefab table)
	// and colours (textures) by their Resources paths.
	static SceneObject[] Avatar(string root)
	{
		string[] parts = { "MaleHead", "MaleEyes", "MaleBoots", "MaleChest", "MalePants", "FemaleHead", "FemaleEyes", "FemaleBoots",
			"FemaleChest", "FemalePants", "FemaleLeftArm", "FemaleRightArm", "FemaleLegs" };
		var settings = new List<string>
		{
			"CharacterCustomiser.m_BaseAnimation=@" + root, "CharacterCustomiser.m_Parent=@" + root + "/HairParent",
			"CharacterCustomiser.m_Animations=idle", "CharacterCustomiser.m_NewPetAnimations=Idle",
			"CharacterCustomiser.m_GenderText=@UI Root/CustomiseMenu/GenderText", "CharacterCustomiser.m_NameLabel=@UI Root/CustomiseMenu/NameLabel",
			"CharacterCustomiser.m_NameMenu=@UI Root/NameMenu", "CharacterCustomiser.m_PetNameButton=@UI Root/CustomiseMenu/PetNameButton",
			"CharacterCustomiser.m_MaleHairOptions=AvatarCreator/HairStyle/M_hair1_prefab,AvatarCreator/HairStyle/M_hair2_prefab",
			"CharacterCustomiser.m_FemaleHairOptions=AvatarCreator/HairStyle/F_hair1_prefab,AvatarCreator/HairStyle/F_hair2_prefab",
			"CharacterCustomiser.m_MaleHeadMesh=AvatarCreator/HeadMesh/BoyHead_prefab", "CharacterCustomiser.m_MaleEyeMesh=AvatarCreator/EyeMesh/M_eyes_prefab",
			"CharacterCustomiser.m_FemaleHeadMesh=AvatarCreator/HeadMesh/GirlHead_prefab", "CharacterCustomiser.m_FemaleEyeMesh=AvatarCreator/EyeMesh/F_eyes_prefab",
			"CharacterCustomiser.m_HairColour.m_Renderers[0].m_Renderer=@" + root + "/MaleHead:SkinnedMeshRenderer",
			"CharacterCustomiser.m_SkinColour.m_Renderers[0].m_Renderer=@" + root + "/MaleHead:SkinnedMeshRenderer",
			"CharacterCustomiser.m_EyeColour.m_Renderers[0].m_Renderer=@" + root + "/MaleEyes:SkinnedMeshRenderer",
			"CharacterCustomiser.m_HairColour.m_GenderTextures.m_MaleTextures=" + Textures("HairColour/hairStraight_0", 3),
			"CharacterCustomiser.m_HairColour.m_GenderTextures.m_FemaleTextures=" + Textures("HairColour/hairStraight_0", 3),
			"CharacterCustomiser.m_SkinColour.m_GenderTextures.m_MaleTextures=" + Textures("SkinColour/BoyHead-0", 4),
			"CharacterCustomiser.m_SkinColour.m_GenderTextures.m_FemaleTextures=" + Textures("SkinColour/GirlHead-0", 4),
			"CharacterCustomiser.m_EyeColour.m_GenderTextures.m_MaleTextures=" + Textures("EyeColour/eyeColor-0", 4),
			"CharacterCustomiser.m_EyeColour.m_GenderTextures.m_FemaleTextures=" + Textures("EyeColour/eyeColor-0", 4),
		};
		settings.AddRange(parts.Select(p => "CharacterCustomiser.m_" + p + "=@" + root + "/" + p));
		return new[] { O(root, "Animation", "CharacterCustomiser").S(settings.Concat(new[] { "Animation.clips=idle" }).ToArray()), O(root + "/HairParent") }
			.Concat(parts.Select(p => O(root + "/" + p, "SkinnedMeshRenderer", "Animation").S("Animation.clips=idle")))
			.ToArray();
	}

	static string Textures(string prefix, int count)
	{
		return string.Join(",", Enumerable.Range(0, count).Select(i => "AvatarCreator/" + prefix + i));
	}

	// A maze tile in its plainest form: the whole tile is floor. Its baked footprint lists every one
	// of its 44 x 44 half-unit cells as walkable, and its colliders (which each tile that uses the
	// scene gets a copy of) are the ground the hero is sent over by a click.
	static SceneObject[] DungeonTile(string scene)
	{
		string colliders = scene + "/" + scene + "_ColliderParent";
		return new[] { O(scene),
			O(scene + "/Raster", "a_PreRasterSystem").S("a_PreRasterSystem.m_RasterCells=" + string.Join(",", Enumerable.Range(0, 44 * 44))),
			O(colliders), O(colliders + "/Ground", "BoxCollider").L("Ground").S("BoxCollider.center=0,-0.5,0", "BoxCollider.size=22,1,22") };
	}

	// A tile where enemies wait: its spawn point data lists an enemy spawn point a few steps from the
	// tile's centre, and a chest's (TileManager_2 copies the data onto each tile that uses the scene).
	static SceneObject[] DungeonTileWithEnemies(string scene)
	{
		string points = scene + "/SpawnPoints";
		return DungeonTile(scene).Concat(new[] { O(points, "TileSpawnPointData").S("TileSpawnPointData.m_SpawnPoints=@" + points + "/Enemy,@" + points + "/Chest"),
			O(points + "/Enemy", "SpawnPoint").S("SpawnPoint.m_SpawnLayer=Enemy", "Transform.localPosition=0,0,4"), ChestPoint(points) }).ToArray();
	}

	// The maze's last tile: enemies wait there too, and its transition spawn point is where the
	// quest's way out (its scene-transition objective) is placed.
	static SceneObject[] DungeonEndTile(string scene)
	{
		string points = scene + "/SpawnPoints";
		return DungeonTile(scene).Concat(new[] { O(points, "TileSpawnPointData").S("TileSpawnPointData.m_SpawnPoints=@" + points + "/Enemy,@" + points + "/Transition"),
			O(points + "/Enemy", "SpawnPoint").S("SpawnPoint.m_SpawnLayer=Enemy", "Transform.localPosition=0,0,4"),
			O(points + "/Transition", "SpawnPoint").S("SpawnPoint.m_SpawnLayer=Transition", "Transform.localPosition=0,0,-4") }).ToArray();
	}

	// One of the tutorial's dialogues: Olvan Lenori speaking it, its tree read from Resources/Tutorial.
	static SceneObject TutorialDialogue(string name)
	{
		return O("Dialogues/" + name, "adv_NonPlayerCharacter", "adv_DialogueTree").S("adv_NonPlayerCharacter.m_CharacterID=OlvanLenori",
			"adv_NonPlayerCharacter.m_DialogueTree=@Dialogues/" + name, "adv_DialogueTree.m_Dialogue=Tutorial/" + name, "adv_DialogueTree.m_Owner=@Dialogues/" + name);
	}

	// The animal creator's previews of the pets (its m_arrPetPrefabs is indexed by EPetSpecies): the
	// species a genus offers; the others (none here) are left empty.
	static string[] PetPreviewSpecies()
	{
		var offered = Enumerable.Range(0, 8).SelectMany(g => PetDataUtility.GetSpeciesListForGenus((EPetGenus)g)).ToList();
		return Enumerable.Range(0, (int)EPetSpecies.COUNT).Select(i => offered.Contains((EPetSpecies)i) ? ((EPetSpecies)i).ToString() : null).ToArray();
	}

	// Each preview waits, hidden, off screen until the creator shows it in its holder, standing.
	static SceneObject[] PetPreviews()
	{
		return new[] { O("PetPreviews") }.Concat(PetPreviewSpecies().Where(s => s != null).Select(s => O("PetPreviews/" + s, "Animation", "LairPetManager").Off()
			.S("Animation.clips=Stand,CombatIdle", "LairPetManager.m_eSpecies=" + s, "LairPetManager.m_PetAnimation=@PetPreviews/" + s + ":Animation",
				"LairPetManager.m_StandingAnim=Stand"))).ToArray();
	}

	// A bile animal of the tutorial, as the enemies' prefab is (the prefab table's Enemy): its body
	// and the selection ring that a click on it hits.
	static SceneObject[] TutorialEnemy(string name, string position)
	{
		const string ring = "util_selectionRing_prefab";
		return new[]
		{
			// Its model plays its clips through its animation manager (its bite the attack clip); it
			// shows where it is heading to its chasers (PositionPredictor); its size, tainted or freed,
			// is its model's own.
			O(name, "CapsuleCollider", "Rigidbody", "NavigationAgentComponent", "UnitController", "Combatant", "AIDetection", "AIManager", "AIController",
				"EnemyDatabaseManager", "CombatantSoundManager", "PositionPredictor").S("Transform.position=" + position, "AIManager.m_SelectionRing=@" + name + "/" + ring,
				"Combatant.m_AnimManager=@" + name + "/Body", "AIManager.m_AnimationManager=@" + name + "/Body",
				"AIManager.m_BileUnitScale=1", "AIManager.m_NormalUnitScale=1",
				"AIManager.m_Detection=@" + name, "AIDetection.m_TriggerSphere=@" + name + "/Detection",
				// Its own parts (the scene holds several walkers and fighters, so none is found by its type alone).
				"AIManager.m_Combatant=@" + name + ":Combatant", "AIManager.m_PathAgent=@" + name + ":PathAgentComponent",
				"AIManager.m_NavigationAgent=@" + name, "AIManager.m_SteeringAgent=@" + name + ":SteeringAgentComponent",
				"Combatant.m_NavAgent=@" + name, "Combatant.m_SteeringAgent=@" + name + ":SteeringAgentComponent", "Combatant.m_RigidBody=@" + name,
				"Combatant.m_CSoundManager=@" + name, "EnemyDatabaseManager.m_Combatant=@" + name + ":Combatant", "EnemyDatabaseManager.m_CSoundManager=@" + name),
			O(name + "/Detection", "SphereCollider", "TriggerSphere").S("SphereCollider.isTrigger=true"),
			O(name + "/Body", "SkinnedMeshRenderer", "Animation", "AnimationManager").S("Animation.clips=idle,walk,run,attack,hit,death",
				"AnimationManager.m_AttackAnimations=attack"),
			O(name + "/" + ring + "/Cylinder", "CapsuleCollider", "SelectionRingID").L("EnemyClickable").S("SelectionRingID.m_Combatant=@" + name),
			O(name + "/" + ring + "/util_selectionRing/circle", "MeshRenderer"), O(name + "/" + ring + "/util_selectionRing/glow1", "MeshRenderer"),
			O(name + "/" + ring + "/util_selectionRing/glow2", "MeshRenderer"),
		};
	}

	// The raid manager's settings: the two sections' objects (RaidSection) and its screens.
	static IEnumerable<string> RaidSections()
	{
		string[] sections = { "Section0", "Section1" };
		yield return "MultiplayerRoomManager.m_SectionStartPoints=" + string.Join(",", sections.Select(x => "@" + x));
		yield return "MultiplayerRoomManager.m_SectionForceFields=" + string.Join(",", sections.Select(x => "@" + x + "/ForceField"));
		for (int i = 0; i < sections.Length; i++)
		{
			yield return "MultiplayerRoomManager.m_SpawnPoints[" + i + "].m_SpawnPoints=@" + sections[i] + "/EnemySpawn";
			yield return "MultiplayerRoomManager.m_SectionPlayerStartPoints[" + i + "].m_PointsToGoTo=" + string.Join(",", Enumerable.Range(0, 4).Select(h => "@" + sections[i] + "/Hero" + h));
		}
		yield return "MultiplayerRoomManager.m_WaveStartParent=@UI Root/WaveBanner";
		yield return "MultiplayerRoomManager.m_WaveStartLabel=@UI Root/WaveBanner/Label";
		yield return "MultiplayerRoomManager.m_WaveNumberLabel=@UI Root/WaveNumber";
		yield return "MultiplayerRoomManager.m_GameOverScreen=@UI Root/GameOver";
		yield return "MultiplayerRoomManager.m_InterWaveMenu=@UI Root/InterWaveMenu";
		yield return "MultiplayerRoomManager.m_HealthBarParents=" + string.Join(",", Enumerable.Range(0, 4).Select(i => "@UI Root/HealthBars/Place" + i));
		yield return "MultiplayerRoomManager.m_PlayerHealthBars=" + string.Join(",", Enumerable.Range(0, 4).Select(i => "@UI Root/HealthBars/Place" + i + "/Bar"));
	}

	// The heroes' health bars at the top of the screen, a place for each of the room's four.
	static IEnumerable<SceneObject> RaidHealthBars()
	{
		for (int i = 0; i < 4; i++)
		{
			string place = "UI Root/HealthBars/Place" + i;
			yield return O(place, "MultiplayerHealthBarParent");
			yield return O(place + "/Bar", "MultiplayerPlayerHealth").S("MultiplayerPlayerHealth.m_ID=" + i);
		}
	}

	// The menu between waves: a box for each of the room's four heroes (name, pet icon, award), and
	// the "continue" buttons, shown until the hero is ready for the next wave.
	static IEnumerable<string> RaidWinMenuBoxes()
	{
		yield return "MultiplayerWinMenu.m_AcceptButtonParent=@UI Root/InterWaveMenu/AcceptButtons";
		yield return "MultiplayerWinMenu.m_RewardPrefab=@prefab.RewardTile";
		for (int i = 0; i < 4; i++)
		{
			string box = "UI Root/InterWaveMenu/Award" + i, p = "MultiplayerWinMenu.m_PlayerAwardBoxes[" + i + "].";
			yield return p + "m_Parent=@" + box;
			yield return p + "m_PlayerIcon=@" + box + "/Icon";
			yield return p + "m_PlayerName=@" + box + "/Name";
			yield return p + "m_Award=@" + box + "/Award";
			yield return p + "m_Colourables=@" + box + "/Name,@" + box + "/Award";
		}
	}

	static IEnumerable<SceneObject> RaidWinMenuParts()
	{
		yield return O("UI Root/InterWaveMenu/AcceptButtons");
		// A reward's tile (the grid takes a copy for each): its icon, name, value, type, background.
		yield return O("prefab.RewardTile", "QuestRewardItem").S("QuestRewardItem.m_Background=@prefab.RewardTile/Background");
		yield return O("prefab.RewardTile/Background", "UISprite");
		for (int i = 0; i < 4; i++)
		{
			string box = "UI Root/InterWaveMenu/Award" + i;
			yield return O(box);
			yield return O(box + "/Icon", "UITexture");
			yield return O(box + "/Name", "UILabel");
			yield return O(box + "/Award", "UILabel");
		}
	}

	// A raid section, 20 apart along z: the heroes' four places, its force field and where its
	// waves come from, ahead of them.
	static SceneObject[] RaidSection(int i)
	{
		string section = "Section" + i, z = (i * 20).ToString();
		var objects = new List<SceneObject> { O(section).S("Transform.position=0,0," + z), O(section + "/ForceField"),
			O(section + "/EnemySpawn", "SpawnPoint").S("SpawnPoint.m_SpawnLayer=Enemy", "Transform.localPosition=0,0,10") };
		objects.AddRange(Enumerable.Range(0, 4).Select(h => O(section + "/Hero" + h).S("Transform.localPosition=" + (2 * h - 3) + ",0,2")));
		return objects.ToArray();
	}

	// A marching units' path of the battle: its spawn point on its side (Greencloaks 0-3 at z -14,
	// Conquerors 4-5 at z 14), the short paths (even) straight across, the long ones (odd) round by
	// the side, ending at the other side's base.
	static SceneObject[] BattlePath(int i)
	{
		string path = "Paths/Path" + i;
		int side = i < 4 ? 1 : -1, wide = i % 2 == 0 ? 0 : 8;
		return new[]
		{
			O(path, "SpawnPoint", "PathKeeper").S("Transform.position=" + wide + ",0," + (-14 * side), "PathKeeper.m_Waypoints=@" + path + "/Way0,@" + path + "/Way1,@" + path + "/Way2"),
			O(path + "/Way0").S("Transform.position=" + wide + ",0," + (-6 * side)), O(path + "/Way1").S("Transform.position=" + wide + ",0," + (6 * side)),
			O(path + "/Way2").S("Transform.position=0,0," + (14 * side)),
		};
	}

	// A pet of the lair (a prefab PetMiniGameManager copies): it stands, sits, sleeps, wanders the
	// floor, eats, and fetches the thrown ball (its clips and the ball's play clip).
	static SceneObject[] LairPet(string name, string species)
	{
		string pet = "prefab.Pet_" + name;
		return new[]
		{
			O(pet, "Animation", "CapsuleCollider", "LairPetManager").S("Animation.clips=Stand,Sit,Sleep,SleepToStand,StandToSleep,Walk,Eat,Drink,"
					+ "StandFidget,SleepFidget,ReadyForBall,BallPlay",
				"LairPetManager.m_eSpecies=" + species, "LairPetManager.m_BallRef=@Ball", "LairPetManager.m_PetCollider=@" + pet + ":CapsuleCollider",
				"LairPetManager.m_PetAnimation=@" + pet + ":Animation", "LairPetManager.m_MainCamera=@Main Camera",
				"LairPetManager.m_StandingAnim=Stand", "LairPetManager.m_SittingAnim=Sit", "LairPetManager.m_SleepingAnim=Sleep",
				"LairPetManager.m_SleepToStand=SleepToStand", "LairPetManager.m_StandToSleep=StandToSleep", "LairPetManager.m_WalkAnim=Walk",
				"LairPetManager.m_EatAnim=Eat", "LairPetManager.m_DrinkAnim=Drink", "LairPetManager.m_StandingFidget=StandFidget",
				"LairPetManager.m_SleepingFidget=SleepFidget", "LairPetManager.m_ReadyForBallStandAnim=ReadyForBall",
				"LairPetManager.m_StandingBallPlayAnimations[0].m_PetAnimationClip=BallPlay",
				"LairPetManager.m_StandingBallPlayAnimations[0].m_BallAnimationClip=BallPlay",
				"LairPetManager.m_WalkSpeed=1", "LairPetManager.m_BehaviourRefreshRate=2",
				"LairPetManager.m_MinWalkBounds=-2,0,-2", "LairPetManager.m_MaxWalkBounds=2,0,2"),
		};
	}

	// The lair's pets, indexed by EPetSpecies: the first three, and each species the tutorial's
	// animal creator offers; any other index holds no pet (an object without one: the ball).
	static string LairPetPrefabs()
	{
		string[] first = { "Tiger", "Penguin", "Fox" };
		return string.Join(",", PetPreviewSpecies().Select((sp, i) => i < 3 ? "@prefab.Pet_" + first[i] : sp != null ? "@prefab.Pet_" + sp : "@Ball"));
	}

	// A pet of the runner's pool: its animation manager names the model's clips the runner plays.
	static SceneObject[] RunnerPet(string species)
	{
		string pet = "Runner/PetPool/" + species;
		return new[]
		{
			O(pet, "AnimationManager").S("AnimationManager.m_Model=@" + pet + "/" + species, "AnimationManager.m_AttackIdleAnimation=IdleCombat",
				"AnimationManager.m_RunAnimation=Run", "AnimationManager.m_JumpAnimation=Jump", "AnimationManager.m_DiveAnimation=Dive",
				"AnimationManager.m_StrafeLeftAnimation=StrafeLeft", "AnimationManager.m_StrafeRightAnimation=StrafeRight"),
			O(pet + "/" + species, "Animation", "SkinnedMeshRenderer").S("Animation.clips=IdleCombat,Run,Jump,Dive,StrafeLeft,StrafeRight"),
		};
	}

	static SceneObject[] Scene(params object[] parts)
	{
		return parts.SelectMany(p => p as SceneObject[] ?? new[] { (SceneObject)p }).ToArray();
	}

	public static readonly Dictionary<string, SceneObject[]> Scenes = new Dictionary<string, SceneObject[]>
	{
		// The game's start. The persistent managers live here (each keeps itself with DontDestroyOnLoad,
		// or sits under "PersistentAll", which CorePersistent keeps and DungeonStateManager parents to).
		{ "scPrePreMainMenu", Scene(
			O("I18nMonoBehaviour", "I18nMonoBehaviour"),
			O("PersistentAll", "CorePersistent").S("CorePersistent.m_WebBuildApiUrl=$CurrentApiUrl"),
			UI("PersistentAll/UI Root"),
			LoadingScreen("PersistentAll/UI Root/LoadingScreen"),
			// Its RPCs (spawning players, waves) go through a scene PhotonView on its own object.
			O("PersistentAll/MultiplayerPhotonManager", "PhotonView", "MultiplayerPhotonManager").S("PhotonView.viewID=1"),
			O("PersistentAll/PhotonChatManager", "PhotonChatManager"),
			O("PersistentAll/MultiplayerInvitesManager", "MultiplayerInvitesManager"),
			// A friend's invitation to a multiplayer game, in any scene (in front of its covers): the mail icon
			// slides in, a click on it shows who invites, and the invitation is accepted or declined.
			O("PersistentAll/UI Root/InvitationReceived", "InvitationReceivedPopup").S("Transform.localPosition=0,0,-1", "InvitationReceivedPopup.m_IncomingInvitationButton=@PersistentAll/UI Root/InvitationReceived/IncomingInvitationButton",
				"InvitationReceivedPopup.m_IncomingInvitationIcon=@PersistentAll/UI Root/InvitationReceived/IncomingInvitationButton/Icon",
				"InvitationReceivedPopup.m_InvitationNumberLabel=@PersistentAll/UI Root/InvitationReceived/IncomingInvitationButton/Number",
				"InvitationReceivedPopup.m_InvitationPopup=@PersistentAll/UI Root/InvitationReceived/InvitationPopup", "InvitationReceivedPopup.m_InvitationDetails=@PersistentAll/UI Root/InvitationReceived/InvitationPopup/Details",
				"InvitationReceivedPopup.m_CountdownLabel=@PersistentAll/UI Root/InvitationReceived/InvitationPopup/Countdown", "InvitationReceivedPopup.m_InvitesPendingLabel=@PersistentAll/UI Root/InvitationReceived/InvitationPopup/InvitesPending",
				"InvitationReceivedPopup.m_LoadingPopup=@PersistentAll/UI Root/InvitationReceived/LoadingPopup", "InvitationReceivedPopup.m_LoadingPopupLabel=@PersistentAll/UI Root/InvitationReceived/LoadingPopup/Label"),
			Button("PersistentAll/UI Root/InvitationReceived/IncomingInvitationButton", "PersistentAll/UI Root/InvitationReceived", "OpenInvitation").Off(),
			O("PersistentAll/UI Root/InvitationReceived/IncomingInvitationButton/Icon", "UISprite"), O("PersistentAll/UI Root/InvitationReceived/IncomingInvitationButton/Number", "UILabel"),
			O("PersistentAll/UI Root/InvitationReceived/InvitationPopup").Off(), O("PersistentAll/UI Root/InvitationReceived/InvitationPopup/Details", "UILabel"),
			O("PersistentAll/UI Root/InvitationReceived/InvitationPopup/Countdown", "UILabel"), O("PersistentAll/UI Root/InvitationReceived/InvitationPopup/InvitesPending", "UILabel"),
			Button("PersistentAll/UI Root/InvitationReceived/InvitationPopup/AcceptInvitationButton", "PersistentAll/UI Root/InvitationReceived", "AcceptInvitation"),
			Button("PersistentAll/UI Root/InvitationReceived/InvitationPopup/DeclineInvitationButton", "PersistentAll/UI Root/InvitationReceived", "DeclineInvitation"),
			O("PersistentAll/UI Root/InvitationReceived/LoadingPopup").Off(), O("PersistentAll/UI Root/InvitationReceived/LoadingPopup/Label", "UILabel"),
			O("PersistentAll/ConstantsHolder", "ConstantsHolder"),
			// Loads the account's heroes once after the first log-in, for the first entry to character
			// selection (which loads them itself on any later entry).
			O("PersistentAll/PreMainCharacterSelection", "PreMainCharacterSelection"),
			O("PersistentAll/MedalFramework", "MedalFramework"),
			O("PersistentAll/PlayerSettingsLoader", "PlayerSettingsLoader"),
			O("PersistentAll/LevelMusicManager", "AudioSource", "LevelMusicManager"),
			// The loot manager follows the save and the quest's start (from the town), so it lives here; a
			// dropped piece of gear shows the model of its slot (armour: one for each slot after the weapon's) or weapon class.
			O("PersistentAll/LootManager", "LootManager", "PseudoRandomDistributionManager").S("LootManager.m_ArmourDropPrefabPaths=" + string.Join(",", Enumerable.Repeat("3D-Assets/Loot/Loot_Armour", 10)),
				"LootManager.m_WeaponDropPrefabPaths=" + string.Join(",", Enumerable.Repeat("3D-Assets/Loot/Loot_Weapon", 8))),
			// So does the difficulty manager: the quest's start readies its curve and spawn waves in the
			// town, and the dungeon's spawner uses them.
			O("PersistentAll/DifficultyControlManager", "DifficultyControlManager"),
			O("PersistentAll/BaseStatsManager", "BaseStatsManager"),
			O("PersistentAll/InventoryManager", "adv_InventoryManager"),
			// The mouse cursor (its look follows the scene: set again as each level loads).
			O("PersistentAll/IngameCursor", "IngameCursor"),
			// The mouse's press, drag and release as the scripts read them (TouchInputManager's statics).
			O("PersistentAll/TouchInputManager", "TouchInputManager"),
			O("PersistentAll/UI Root/Cursor", "UICursor").L("NGUI"),
			// Shown when a save fails, in any scene (over the loading screen), in front of the scene's
			// own screens and covers (the town's connecting popup and its list of councils).
			O("PersistentAll/UI Root/GameSaveBrokenPopup", "GameSaveBrokenPopup").S("Transform.localPosition=0,0,-2", "GameSaveBrokenPopup.m_LoadingScreenParent=@PersistentAll/UI Root/LoadingScreen",
				"GameSaveBrokenPopup.m_PopupParent=@PersistentAll/UI Root/GameSaveBrokenPopup/Popup"),
			// Its buttons: save again, or play on without the save.
			O("PersistentAll/UI Root/GameSaveBrokenPopup/Popup"),
			Button("PersistentAll/UI Root/GameSaveBrokenPopup/Popup/RetrySaveButton", "PersistentAll/UI Root/GameSaveBrokenPopup", "RetrySaving"),
			Button("PersistentAll/UI Root/GameSaveBrokenPopup/Popup/ContinueAnywayButton", "PersistentAll/UI Root/GameSaveBrokenPopup", "ContinueAnyway"),
			PoolManager(),
			O("CurrentUser", "CurrentUser"),
			O("DatabaseUpdater", "DatabaseUpdater"),
			O("DatabaseManagerSpiritAnimals", "DatabaseManagerSpiritAnimals"),
			O("PersistentPlayerData", "PersistentPlayerData"),
			O("QuestManager", "QuestManager"),
			// The sounds play on copies of its audio source (kept in its pool).
			O("SoundManager", "SoundManager").S("SoundManager.m_AudioSourcePrefab=@prefab.AudioSource"),
			O("prefab.AudioSource", "AudioSource", "ManagedAudioSource").S("ManagedAudioSource.m_Target=@prefab.AudioSource"),
			O("jalvibexAssetBundleManager", "jalvibexAssetBundleManager"),
			O("DownloadURLGrabber", "DownloadURLGrabber"),
			PersistentCheatsAndQuality()) },

		// Every LoadLevelThroughBlank passes here: BlankSceneScript loads the target.
		{ "scBlank", Scene(
			O("scrTimeKeeper", "scrTimeKeeper").S("scrTimeKeeper.b_autoStart=true"),
			O("Camera", "Camera"),
			O("BlankSceneScript", "BlankSceneScript")) },

		// The database update and the splash video; both done, LoadMainMenuWhenReady loads the menu.
		{ "scPreMainMenu", Scene(
			UI("UI Root"),
			O("LoadMainMenuWhenReady", "LoadMainMenuWhenReady"),
			O("UI Root/Splash", "SplashAnimator").S("SplashAnimator.objectToCall=@LoadMainMenuWhenReady",
				"SplashAnimator.methodToCall=SplashVideoReady", "SplashAnimator.fadeTime=1"),
			O("UI Root/Splash/VideoSplashPlayer", "AudioSource", "MMT.MobileMovieTexture", "VideoSplashPlayer")
				.S("VideoSplashPlayer.splashVideoFilename=Splash.mp4")) },

		// Log-in, registration, guest play, then "play" goes to character selection.
		{ "scMainMenu", Scene(
			O("scrTimeKeeper", "scrTimeKeeper").S("scrTimeKeeper.b_autoStart=true"),
			UI("UI Root"),
			O("UI Root/MainMenu", "MainMenuManager").S("MainMenuManager.m_InitialScreen=@UI Root/MainMenu/InitialScreen",
				"MainMenuManager.m_LogOutButton=@UI Root/MainMenu/InitialScreen/LogOutButton",
				"MainMenuManager.m_UpgradeGuestAccountButton=@UI Root/MainMenu/InitialScreen/UpgradeGuestAccountButton"),
			O("UI Root/MainMenu/InitialScreen"),
			Button("UI Root/MainMenu/InitialScreen/PlayButton", "UI Root/MainMenu", "PlayPressed"),
			Button("UI Root/MainMenu/InitialScreen/UsernameButton", "UI Root/MainMenu", "UsernamePressed"),
			Button("UI Root/MainMenu/InitialScreen/LogOutButton", "UI Root/MainMenu", "LogOutPressed"),
			Button("UI Root/MainMenu/InitialScreen/UpgradeGuestAccountButton", "UI Root/MainMenu", "UpgradeGuestAccountPressed"),
			Button("UI Root/MainMenu/InitialScreen/QuitButton", "UI Root/MainMenu", "QuitGame"),
			O("UI Root/MainMenu/LogInScreen", "MMLogInScreen").Off(),
			Button("UI Root/MainMenu/LogInScreen/LogInButton", "UI Root/MainMenu/LogInScreen", "LogInPressed"),
			Button("UI Root/MainMenu/LogInScreen/GuestButton", "UI Root/MainMenu/LogInScreen", "ContinueAsGuest"),
			Button("UI Root/MainMenu/LogInScreen/RegisterButton", "UI Root/MainMenu/LogInScreen", "RegisterPressed"),
			Button("UI Root/MainMenu/LogInScreen/ForgotButton", "UI Root/MainMenu/LogInScreen", "ForgotPressed"),
			Button("UI Root/MainMenu/LogInScreen/CloseButton", "UI Root/MainMenu/LogInScreen", "ClosePressed"),
			O("UI Root/MainMenu/RegistrationScreen", "MMRegistrationScreen").Off()
				.S("MMRegistrationScreen.m_FirstScreen=@UI Root/MainMenu/RegistrationScreen/FirstScreen",
					"MMRegistrationScreen.m_SecondScreen=@UI Root/MainMenu/RegistrationScreen/SecondScreen",
					"MMRegistrationScreen.m_NewScollerParent=@UI Root/MainMenu/RegistrationScreen/NameWheels",
					"MMRegistrationScreen.m_CategoryDraggable=@UI Root/MainMenu/RegistrationScreen/NameWheels/CategoryPanel",
					"MMRegistrationScreen.m_CategoryGrid=@UI Root/MainMenu/RegistrationScreen/NameWheels/CategoryPanel/Grid",
					"MMRegistrationScreen.m_CategoryCentre=@UI Root/MainMenu/RegistrationScreen/NameWheels/CategoryPanel/Grid",
					"MMRegistrationScreen.m_WordDraggable=@UI Root/MainMenu/RegistrationScreen/NameWheels/WordPanel",
					"MMRegistrationScreen.m_WordGrid=@UI Root/MainMenu/RegistrationScreen/NameWheels/WordPanel/Grid",
					"MMRegistrationScreen.m_WordCentre=@UI Root/MainMenu/RegistrationScreen/NameWheels/WordPanel/Grid",
					"MMRegistrationScreen.m_PasswordInput=@UI Root/MainMenu/RegistrationScreen/SecondScreen/RegPasswordInput",
					"MMRegistrationScreen.m_PasswordConfirmationInput=@UI Root/MainMenu/RegistrationScreen/SecondScreen/RegPasswordConfirmInput",
					"MMRegistrationScreen.m_EmailInput=@UI Root/MainMenu/RegistrationScreen/SecondScreen/RegEmailInput"),
			// The username: two words chosen on wheels (a category wheel and its words), a number from the server.
			O("UI Root/MainMenu/RegistrationScreen/FirstScreen"),
			Button("UI Root/MainMenu/RegistrationScreen/FirstScreen/ChooseFirstWordButton", "UI Root/MainMenu/RegistrationScreen", "ChooseFirstWordPressed"),
			Button("UI Root/MainMenu/RegistrationScreen/FirstScreen/ChooseSecondWordButton", "UI Root/MainMenu/RegistrationScreen", "ChooseSecondWordPressed"),
			Button("UI Root/MainMenu/RegistrationScreen/FirstScreen/FirstNextButton", "UI Root/MainMenu/RegistrationScreen", "FirstNextPressed"),
			Button("UI Root/MainMenu/RegistrationScreen/FirstScreen/RegCloseButton", "UI Root/MainMenu/RegistrationScreen", "Close"),
			O("UI Root/MainMenu/RegistrationScreen/NameWheels").Off(),
			O("UI Root/MainMenu/RegistrationScreen/NameWheels/CategoryPanel", "UIPanel", "UIDraggablePanel"),
			O("UI Root/MainMenu/RegistrationScreen/NameWheels/CategoryPanel/Grid", "UIGrid", "UICenterOnChild")
				.S("UIGrid.arrangement=Vertical", "UIGrid.cellHeight=40"),
			O("UI Root/MainMenu/RegistrationScreen/NameWheels/WordPanel", "UIPanel", "UIDraggablePanel"),
			O("UI Root/MainMenu/RegistrationScreen/NameWheels/WordPanel/Grid", "UIGrid", "UICenterOnChild")
				.S("UIGrid.arrangement=Vertical", "UIGrid.cellHeight=40"),
			Button("UI Root/MainMenu/RegistrationScreen/NameWheels/AcceptWordButton", "UI Root/MainMenu/RegistrationScreen", "AcceptSelectionPressed"),
			O("UI Root/MainMenu/RegistrationScreen/SecondScreen").Off(),
			O("UI Root/MainMenu/RegistrationScreen/SecondScreen/RegPasswordInput", "UIInput"),
			O("UI Root/MainMenu/RegistrationScreen/SecondScreen/RegPasswordConfirmInput", "UIInput"),
			O("UI Root/MainMenu/RegistrationScreen/SecondScreen/RegEmailInput", "UIInput"),
			Button("UI Root/MainMenu/RegistrationScreen/SecondScreen/SecondNextButton", "UI Root/MainMenu/RegistrationScreen", "SecondNextPressed"),
			O("UI Root/MainMenu/ForgotPasswordScreen", "MMForgotPasswordScreen").Off(),
			O("UI Root/MainMenu/CodeEntryPanel", "MMCodeEntryPanel").Off(),
			O("UI Root/MainMenu/AgeChecker", "MMAgeChecker").Off(),
			// A guest asked to sign up (e.g. "play" with a saved hero): "sign up" or "not now".
			RegisterGuestAccount(),
			Popup("UI Root"), MainMenu(), MainMenuSettings()) },

		// The account's heroes as slots; play the selected one or create a new one.
		{ "scCharacterSelection", Scene(
			UI("UI Root"), MainCamera(),
			O("scrTimeKeeper", "scrTimeKeeper").S("scrTimeKeeper.b_autoStart=true"),
			O("UI Root/CharacterSelection", "CharacterSelection").S("CharacterSelection.m_SlotPrefab=@prefab.CharacterSlot",
				"CharacterSelection.m_Grid=@UI Root/CharacterSelection/Slots/Grid", "CharacterSelection.m_Draggable=@UI Root/CharacterSelection/Slots",
				"CharacterSelection.m_CharacterPetGroup=@CharacterPetGroup", "CharacterSelection.m_PaperDoll=@CharacterPetGroup/Stage/PaperDoll",
				"CharacterSelection.m_RightColumnHasChar=@UI Root/CharacterSelection/HasChar", "CharacterSelection.m_RightColumnNewChar=@UI Root/CharacterSelection/NewChar",
				"CharacterSelection.m_RightColumnDeleteButton=@UI Root/CharacterSelection/HasChar/DeleteButton",
				"CharacterSelection.m_RightPlayerName=@UI Root/CharacterSelection/HasChar/PlayerName", "CharacterSelection.m_RightPetType=@UI Root/CharacterSelection/HasChar/PetType",
				"CharacterSelection.m_DeletePopup=@UI Root/CharacterSelection/DeletePopup", "CharacterSelection.m_MainMenuButton=@UI Root/CharacterSelection/MainMenuButton"),
			// A slot: a hero (its name, level, last time online, avatars), a free slot or a locked one;
			// each group's background is what the slot's button tints.
			O("prefab.CharacterSlot", "UIImageButton", "UIButtonSound", "BoxCollider", "CharacterSlot").S("CharacterSlot.m_HasCharacterGroup=@prefab.CharacterSlot/HasCharacter",
				"CharacterSlot.m_FreeSlotGroup=@prefab.CharacterSlot/FreeSlot", "CharacterSlot.m_LockedSlotGroup=@prefab.CharacterSlot/Locked",
				"CharacterSlot.m_CharName=@prefab.CharacterSlot/HasCharacter/Name", "CharacterSlot.m_LevelLabel=@prefab.CharacterSlot/HasCharacter/Level",
				"CharacterSlot.m_LastOnlineLabel=@prefab.CharacterSlot/HasCharacter/LastOnline",
				"CharacterSlot.m_PlayerAvatar=@prefab.CharacterSlot/HasCharacter/PlayerAvatar", "CharacterSlot.m_PetAvatar=@prefab.CharacterSlot/HasCharacter/PetAvatar"),
			O("prefab.CharacterSlot/HasCharacter"), O("prefab.CharacterSlot/HasCharacter/Background", "UISprite"),
			O("prefab.CharacterSlot/HasCharacter/Name", "UILabel"), O("prefab.CharacterSlot/HasCharacter/Level", "UILabel"),
			O("prefab.CharacterSlot/HasCharacter/LastOnline", "UILabel"), O("prefab.CharacterSlot/HasCharacter/PlayerAvatar", "UITexture"),
			O("prefab.CharacterSlot/HasCharacter/PetAvatar", "UITexture"),
			O("prefab.CharacterSlot/FreeSlot"), O("prefab.CharacterSlot/FreeSlot/Background", "UISprite"), O("prefab.CharacterSlot/Locked"),
			O("UI Root/CharacterSelection/Slots", "UIPanel", "UIDraggablePanel"),
			O("UI Root/CharacterSelection/Slots/Grid", "UIGrid"),
			// The selected hero (name and level, pet), to play or delete; or "create" for a free slot.
			O("UI Root/CharacterSelection/HasChar").Off(),
			O("UI Root/CharacterSelection/HasChar/PlayerName", "UILabel"), O("UI Root/CharacterSelection/HasChar/PetType", "UILabel"),
			Button("UI Root/CharacterSelection/HasChar/PlayButton", "UI Root/CharacterSelection", "PlaySelectedChar"),
			Button("UI Root/CharacterSelection/HasChar/DeleteButton", "UI Root/CharacterSelection", "DeletePressed"),
			O("UI Root/CharacterSelection/NewChar").Off(),
			Button("UI Root/CharacterSelection/NewChar/CreateButton", "UI Root/CharacterSelection", "CreateNewChar"),
			Button("UI Root/CharacterSelection/MainMenuButton", "UI Root/CharacterSelection", "BackToMainMenu"),
			// Asked before a hero is deleted.
			O("UI Root/CharacterSelection/DeletePopup", "DeletePopup").Off().S("DeletePopup.m_Title=@UI Root/CharacterSelection/DeletePopup/Title",
				"DeletePopup.m_Description=@UI Root/CharacterSelection/DeletePopup/Description",
				"DeletePopup.m_ButtonText=@UI Root/CharacterSelection/DeletePopup/AcceptDeleteButton/Text"),
			O("UI Root/CharacterSelection/DeletePopup/Title", "UILabel"), O("UI Root/CharacterSelection/DeletePopup/Description", "UILabel"),
			Button("UI Root/CharacterSelection/DeletePopup/AcceptDeleteButton", "UI Root/CharacterSelection/DeletePopup", "OnAcceptButtonClick"),
			O("UI Root/CharacterSelection/DeletePopup/AcceptDeleteButton/Text", "UILabel"),
			Button("UI Root/CharacterSelection/DeletePopup/CancelDeleteButton", "UI Root/CharacterSelection/DeletePopup", "OnCancelButtonClick"),
			// The selected hero and his pet on a stage, as the paper doll builds them.
			O("CharacterPetGroup/Stage/PaperDoll", "PaperDollMaker").S("PaperDollMaker.m_Parent=@CharacterPetGroup/Stage/Hero",
				"PaperDollMaker.m_PetParent=@CharacterPetGroup/Stage/PetParent", "PaperDollMaker.m_AnimationManager=@CharacterPetGroup/Stage/Hero/Animations",
				"PaperDollMaker.m_LeftArmPieces=@CharacterPetGroup/Stage/PaperDoll/LeftArm,@CharacterPetGroup/Stage/PaperDoll/LeftForearm",
				"PaperDollMaker.m_RightArmPieces=@CharacterPetGroup/Stage/PaperDoll/RightArm,@CharacterPetGroup/Stage/PaperDoll/RightForearm",
				"PaperDollMaker.m_LegPieces=@CharacterPetGroup/Stage/PaperDoll/LeftLeg,@CharacterPetGroup/Stage/PaperDoll/RightLeg",
				"PaperDollMaker.m_HandPieceL=@CharacterPetGroup/Stage/PaperDoll/LeftHand", "PaperDollMaker.m_HandPieceR=@CharacterPetGroup/Stage/PaperDoll/RightHand",
				"PaperDollMaker.m_Combiner=@CharacterPetGroup/Stage/PaperDoll/Combiner",
				"PaperDollMaker.m_WeaponHolders=@CharacterPetGroup/Stage/PaperDoll/WeaponHolder",
				"PaperDollMaker.m_WeaponHolderLEFT=@CharacterPetGroup/Stage/PaperDoll/WeaponHolderLeft", "PaperDollMaker.m_IdleAnimationForArmourRepair=Idle",
				"PaperDollMaker.m_DyeShopScript=@CharacterPetGroup/Stage/PaperDoll/NoDyeShop", CharacterModelOverrides),
			// The dye shop is the town's: here the doll's reference to it is an unused, hidden one.
			O("CharacterPetGroup/Stage/PaperDoll/NoDyeShop", "DyeShopScript").Off(),
			// The bare body's pieces (skinned meshes the skin texture colours).
			O("CharacterPetGroup/Stage/PaperDoll/LeftArm", "SkinnedMeshRenderer"), O("CharacterPetGroup/Stage/PaperDoll/LeftForearm", "SkinnedMeshRenderer"),
			O("CharacterPetGroup/Stage/PaperDoll/RightArm", "SkinnedMeshRenderer"), O("CharacterPetGroup/Stage/PaperDoll/RightForearm", "SkinnedMeshRenderer"),
			O("CharacterPetGroup/Stage/PaperDoll/LeftLeg", "SkinnedMeshRenderer"), O("CharacterPetGroup/Stage/PaperDoll/RightLeg", "SkinnedMeshRenderer"),
			O("CharacterPetGroup/Stage/PaperDoll/LeftHand", "SkinnedMeshRenderer"), O("CharacterPetGroup/Stage/PaperDoll/RightHand", "SkinnedMeshRenderer"),
			O("CharacterPetGroup/Stage/PaperDoll/Combiner", "SkinnedSingleMeshCombiner"),
			O("CharacterPetGroup/Stage/PaperDoll/WeaponHolder", "scrFollower_Transform"), O("CharacterPetGroup/Stage/PaperDoll/WeaponHolderLeft", "scrFollower_Transform"),
			O("CharacterPetGroup/Stage/Hero"), O("CharacterPetGroup/Stage/Hero/Animations", "AnimationManager"),
			O("CharacterPetGroup/Stage/PetParent")) },

		// A new hero: looks, pet and names; saving starts the tutorial.
		{ "scCharacterCustomiser", Scene(
			UI("UI Root"), MainCamera(),
			O("scrTimeKeeper", "scrTimeKeeper").S("scrTimeKeeper.b_autoStart=true"),
			Avatar("Character"),
			// The customising menu (hidden while a name wheel is open): gender, hair, colours, name.
			O("UI Root/CustomiseMenu"),
			O("UI Root/CustomiseMenu/GenderText", "UILabel"),
			O("UI Root/CustomiseMenu/NameLabel", "UILabel"),
			Button("UI Root/CustomiseMenu/SaveButton", "Character", "SavePlayerData"),
			Button("UI Root/CustomiseMenu/RandomiseButton", "Character", "RandomiseAppearance"),
			Button("UI Root/CustomiseMenu/GenderButton", "Character", "ToggleGender"),
			Button("UI Root/CustomiseMenu/NextHairButton", "Character", "NextMeshHair"),
			Button("UI Root/CustomiseMenu/PrevHairButton", "Character", "PrevMeshHair"),
			Button("UI Root/CustomiseMenu/NextHairColourButton", "Character", "NextColourHair"),
			Button("UI Root/CustomiseMenu/PrevHairColourButton", "Character", "PrevColourHair"),
			Button("UI Root/CustomiseMenu/NextSkinButton", "Character", "NextColourSkin"),
			Button("UI Root/CustomiseMenu/PrevSkinButton", "Character", "PrevColourSkin"),
			Button("UI Root/CustomiseMenu/NextEyesButton", "Character", "NextColourEyes"),
			Button("UI Root/CustomiseMenu/PrevEyesButton", "Character", "PrevColourEyes"),
			Button("UI Root/CustomiseMenu/NameButton", "Character", "ShowNameMenu"),
			Button("UI Root/CustomiseMenu/PetNameButton", "Character", "ShowPetNameMenu"),
			// The name: first, middle and last name wheels (CharacterNameSelector fills them from
			// InitialDatabase/CharacterNames).
			O("UI Root/NameMenu", "CharacterNameSelector").Off().S("CharacterNameSelector.m_NameDisplay=@UI Root/CustomiseMenu/NameLabel",
				"CharacterNameSelector.m_MenuHidden=@UI Root/CustomiseMenu",
				"CharacterNameSelector.m_CenteredFirstName=@UI Root/NameMenu/FirstNames/Grid", "CharacterNameSelector.m_FirstNamePanel=@UI Root/NameMenu/FirstNames",
				"CharacterNameSelector.m_CenteredMiddleName=@UI Root/NameMenu/MiddleNames/Grid", "CharacterNameSelector.m_MiddleNamePanel=@UI Root/NameMenu/MiddleNames",
				"CharacterNameSelector.m_CenteredLastName=@UI Root/NameMenu/LastNames/Grid", "CharacterNameSelector.m_LastNamePanel=@UI Root/NameMenu/LastNames"),
			NameWheel("UI Root/NameMenu/FirstNames", "cellHeight=40"), NameWheel("UI Root/NameMenu/MiddleNames", "cellHeight=40"),
			NameWheel("UI Root/NameMenu/LastNames", "cellHeight=40"),
			Button("UI Root/NameMenu/FirstNameUpButton", "UI Root/NameMenu", "FirstNameUp"),
			Button("UI Root/NameMenu/FirstNameDownButton", "UI Root/NameMenu", "FirstNameDown"),
			Button("UI Root/NameMenu/MiddleNameUpButton", "UI Root/NameMenu", "MidNameUp"),
			Button("UI Root/NameMenu/MiddleNameDownButton", "UI Root/NameMenu", "MidNameDown"),
			Button("UI Root/NameMenu/LastNameUpButton", "UI Root/NameMenu", "LastNameUp"),
			Button("UI Root/NameMenu/LastNameDownButton", "UI Root/NameMenu", "LastNameDown"),
			Button("UI Root/NameMenu/NameAcceptButton", "UI Root/NameMenu", "AcceptName"),
			Button("UI Root/NameMenu/NameRandomButton", "UI Root/NameMenu", "RandomName"),
			// The pet's name wheel (its button is hidden while the tutorial is still to come).
			O("UI Root/PetNameMenu", "PetNameSelector").Off().S("PetNameSelector.m_NameDisplay=@UI Root/PetNameMenu/PetNameLabel",
				"PetNameSelector.m_MenuHidden=@UI Root/CustomiseMenu",
				"PetNameSelector.m_CenteredFirstName=@UI Root/PetNameMenu/PetNames/Grid", "PetNameSelector.m_FirstNamePanel=@UI Root/PetNameMenu/PetNames"),
			O("UI Root/PetNameMenu/PetNameLabel", "UILabel"),
			NameWheel("UI Root/PetNameMenu/PetNames", "cellHeight=60"),
			Button("UI Root/PetNameMenu/PetNameAcceptButton", "UI Root/PetNameMenu", "AcceptName"),
			Button("UI Root/PetNameMenu/PetNameRandomButton", "UI Root/PetNameMenu", "RandomName"),
			O("SceneSoundManager", "SceneSoundManager")) },

		// The tutorial quest: the hero, its pet and the first fights.
		// The tutorial: Olvan Lenori's dialogues (each an NPC with its tree, whose last nodes call
		// the TutorialManager's steps), the marker the hero walks to, the spirit animal's creator
		// and its name wheel, the weapons to pick up, the two bile animals, and the fade.
		{ "scTutorial", Scene(
			UI("UI Root"), HeroCamera(), Hero(), GameLevel(),
			O("Player").S("PlayerCombatant.m_MoveSpeed=3.5", "PlayerCombatant.m_AnimManager=@Player/Animations",
					"Combatant.m_NavAgent=@Player", "Combatant.m_SteeringAgent=@Player:SteeringAgentComponent", "Combatant.m_RigidBody=@Player",
					"PlayerCombatant.m_HealthBarInGame=@UI Root/HeroHealthBar", "PlayerCombatant.m_Joystick=@UI Root/Joystick"),
			// His sounds (struck, defeated, his weapons'), and his four skill buttons on the screen.
			O("Player", "CombatantSoundManager").S("Combatant.m_CSoundManager=@Player",
				"PlayerCombatant.m_SkillButtons=" + string.Join(",", Enumerable.Range(0, 4).Select(i => "@UI Root/SkillBar/Skill" + i))),
			O("UI Root/SkillBar/Skill0", "SkillButtonManager"), O("UI Root/SkillBar/Skill1", "SkillButtonManager"),
			O("UI Root/SkillBar/Skill2", "SkillButtonManager"), O("UI Root/SkillBar/Skill3", "SkillButtonManager"),
			// The touch joystick, hidden: the mouse moves the hero (shown, it would size its press
			// areas to the screen).
			O("UI Root/Joystick", "Joystick").Off(),
			// The paper doll that builds his body (and the pet's), under him as in the network player.
			O("Player/Animations", "AnimationManager").S("AnimationManager.m_AttackAnimations=Attack01,Attack02"),
			O("Player/PaperDoll", "PaperDollMaker").S("PaperDollMaker.m_Parent=@Player", "PaperDollMaker.m_PetParent=@PetParent", "PaperDollMaker.m_Combatant=@Player",
				"PaperDollMaker.m_AnimationManager=@Player/Animations",
				"PaperDollMaker.m_LeftArmPieces=@Player/PaperDoll/LeftArm,@Player/PaperDoll/LeftForearm",
				"PaperDollMaker.m_RightArmPieces=@Player/PaperDoll/RightArm,@Player/PaperDoll/RightForearm",
				"PaperDollMaker.m_LegPieces=@Player/PaperDoll/LeftLeg,@Player/PaperDoll/RightLeg", "PaperDollMaker.m_DyeShopScript=@Player/PaperDoll/NoDyeShop",
				"PaperDollMaker.m_HandPieceL=@Player/PaperDoll/LeftHand", "PaperDollMaker.m_HandPieceR=@Player/PaperDoll/RightHand",
				"PaperDollMaker.m_Combiner=@Player/PaperDoll/Combiner", "PaperDollMaker.m_WeaponHolders=@Player/PaperDoll/WeaponHolder",
				"PaperDollMaker.m_WeaponHolderLEFT=@Player/PaperDoll/WeaponHolderLeft", "PaperDollMaker.m_IdleAnimationForArmourRepair=Idle", CharacterModelOverrides),
			O("Player/PaperDoll/NoDyeShop", "DyeShopScript").Off(),
			O("Player/PaperDoll/LeftArm", "SkinnedMeshRenderer"), O("Player/PaperDoll/LeftForearm", "SkinnedMeshRenderer"), O("Player/PaperDoll/RightArm", "SkinnedMeshRenderer"),
			O("Player/PaperDoll/RightForearm", "SkinnedMeshRenderer"), O("Player/PaperDoll/LeftLeg", "SkinnedMeshRenderer"), O("Player/PaperDoll/RightLeg", "SkinnedMeshRenderer"),
			O("Player/PaperDoll/LeftHand", "SkinnedMeshRenderer"), O("Player/PaperDoll/RightHand", "SkinnedMeshRenderer"),
			O("Player/PaperDoll/Combiner", "SkinnedSingleMeshCombiner"),
			O("Player/PaperDoll/WeaponHolder", "scrFollower_Transform"), O("Player/PaperDoll/WeaponHolderLeft", "scrFollower_Transform"),
			// The hero's health bar on the screen: its bar and the poisoned and armoured effects.
			O("UI Root/HeroHealthBar", "scrGui_BarGraph"), O("UI Root/HeroHealthBar/Progress Bar", "UISlider"),
			O("UI Root/HeroHealthBar/Progress Bar/Foreground", "UISprite"), O("UI Root/HeroHealthBar/FX-poisioned"), O("UI Root/HeroHealthBar/FX-armoured"),
			O("Ground", "BoxCollider").L("Ground").S("BoxCollider.center=0,-0.5,0", "BoxCollider.size=40,1,40"),
			O("PathGrid", "PathGridComponent").S("Transform.position=-20,0,-20", "PathGridComponent.m_numberOfRows=40", "PathGridComponent.m_numberOfColumns=40"),
			O("adv_DialogueManager", "adv_DialogueManager").S("adv_DialogueManager.m_SpeechGUI=@UI Root/DialogueBox"),
			O("adv_CharacterManager", "adv_CharacterManager").S("adv_CharacterManager.m_Database=Tutorial/Characters"),
			// The speech box: the speaker's name and words (the narrator's words on a label of their own).
			O("UI Root/DialogueBox", "adv_DlgSpeechGUI").S("adv_DlgSpeechGUI.m_Text=@UI Root/DialogueBox/Text", "adv_DlgSpeechGUI.m_NameText=@UI Root/DialogueBox/Name",
				"adv_DlgSpeechGUI.m_NarratorText=@UI Root/DialogueBox/NarratorText"),
			O("UI Root/DialogueBox/Text", "UILabel"), O("UI Root/DialogueBox/Name", "UILabel"), O("UI Root/DialogueBox/NarratorText", "UILabel"),
			Button("UI Root/DialogueBox/ContinueButton", "UI Root/DialogueBox", "DefaultClose"),
			O("UI Root/SubtitleText", "UILabel"),
			O("UI Root/DialogueChoosingBox").Off(),
			Button("UI Root/DialogueChoosingBox/YesButton", "TutorialManager", "YesDialogueOptionChosen"),
			O("UI Root/FadeScreen", "FadeScreen").S("FadeScreen.m_BlackSprite=@UI Root/FadeScreen/Black", "FadeScreen.m_TweenColour=@UI Root/FadeScreen/Black"),
			O("UI Root/FadeScreen/Black", "UISprite", "TweenColor").Off(),
			O("UI Root/AnimalCreator", "Tutorial_AnimalCreator").Off().S("Tutorial_AnimalCreator.m_refTutorialManager=@TutorialManager",
				"Tutorial_AnimalCreator.m_goAnimalNameMenu=@UI Root/PetNameMenu", "Tutorial_AnimalCreator.m_AnimalScalarSlider=@UI Root/AnimalCreator/SizeSlider",
				"Tutorial_AnimalCreator.m_goUIPetHolder=@UI Root/AnimalCreator/PetHolder", "Tutorial_AnimalCreator.m_goOffscreenPetHolder=@PetPreviews",
				"Tutorial_AnimalCreator.m_arrPetPrefabs=" + string.Join(",", PetPreviewSpecies().Select(s => "@PetPreviews" + (s == null ? "" : "/" + s)))),
			O("UI Root/AnimalCreator/SizeSlider", "UISlider").S("UISlider.thumb=@UI Root/AnimalCreator/SizeSlider/Thumb"),
			O("UI Root/AnimalCreator/SizeSlider/Thumb", "UISprite"),
			O("UI Root/AnimalCreator/PetHolder"),
			PetPreviews(),
			Button("UI Root/AnimalCreator/GenusUpButton", "UI Root/AnimalCreator", "AnimalGenus_IterateUp"),
			Button("UI Root/AnimalCreator/GenusDownButton", "UI Root/AnimalCreator", "AnimalGenus_IterateDown"),
			Button("UI Root/AnimalCreator/SpeciesUpButton", "UI Root/AnimalCreator", "AnimalSpecies_IterateUp"),
			Button("UI Root/AnimalCreator/SpeciesDownButton", "UI Root/AnimalCreator", "AnimalSpecies_IterateDown"),
			Button("UI Root/AnimalCreator/PetNameButton", "UI Root/AnimalCreator", "AnimalName_OpenMenu"),
			Button("UI Root/AnimalCreator/ConfirmAnimalButton", "UI Root/AnimalCreator", "ConfirmSpiritAnimal"),
			O("UI Root/PetNameMenu", "PetNameSelector").Off().S("PetNameSelector.m_TutorialManager=@TutorialManager",
				"PetNameSelector.m_refAnimalCreator=@UI Root/AnimalCreator", "PetNameSelector.m_CenteredFirstName=@UI Root/PetNameMenu/Names/Grid",
				"PetNameSelector.m_FirstNamePanel=@UI Root/PetNameMenu/Names"),
			NameWheel("UI Root/PetNameMenu/Names", "cellHeight=40"),
			Button("UI Root/PetNameMenu/AcceptPetNameButton", "UI Root/PetNameMenu", "AcceptName"),
			Button("UI Root/PetNameMenu/NameUpButton", "UI Root/PetNameMenu", "NameUp"),
			Button("UI Root/PetNameMenu/NameDownButton", "UI Root/PetNameMenu", "NameDown"),
			O("UI Root/AfterChoosingPet").Off(),
			Button("UI Root/AfterChoosingPet/ConfirmPetButton", "TutorialManager", "ClassSelectedByPlayer"),
			O("OlvanLenori", "CapsuleCollider", "Rigidbody", "NavigationAgentComponent").S("Transform.position=-2,0,4"),
			O("MoveToTalkMarker", "SphereCollider", "CallFunctionOnPlayerCollision").L("Ground").S("Transform.position=0,0,8", "SphereCollider.isTrigger=true", "SphereCollider.radius=1",
				"CallFunctionOnPlayerCollision.m_TargetGameObject=@TutorialManager", "CallFunctionOnPlayerCollision.m_TargetFunction=TalkToOlvanLenori"),
			O("Positions/Entrance").S("Transform.position=0,0,2"), O("Positions/KeithEntrance").S("Transform.position=-2,0,6"),
			O("Positions/PlayerMoveTo").S("Transform.position=0,0,8"), O("Positions/PlayerLookAt").S("Transform.position=0,0,12"),
			O("Positions/BileAnimal1Target").S("Transform.position=0,0,10"),
			O("Positions/BileAnimal2Spawn1").S("Transform.position=10,0,8"), O("Positions/BileAnimal2Spawn2").S("Transform.position=-10,0,8"),
			O("Weapons"),
			O("Weapons/Sword", "SphereCollider", "DroppedItem").L("Ground").S("Transform.position=1,0,9", "SphereCollider.isTrigger=true"),
			O("Weapons/Bow", "SphereCollider", "DroppedItem").L("Ground").S("Transform.position=-1,0,9", "SphereCollider.isTrigger=true"),
			TutorialEnemy("BileAnimal1", "0,0,14"), TutorialEnemy("BileAnimal2", "0,0,16"),
			TutorialDialogue("Intro"), TutorialDialogue("TalkToOlvanLenori"), TutorialDialogue("AfterChoosingPart1"),
			TutorialDialogue("AfterChoosingPart3"), TutorialDialogue("AfterChoosingPart3d"), TutorialDialogue("AfterChoosingPart3e"),
			TutorialDialogue("AnotherBileAnimal"), TutorialDialogue("ChargeSkill"), TutorialDialogue("Ending"), TutorialPetDialogues(),
			O("TutorialManager", "TutorialManager").S("TutorialManager.m_IntroDialogue=@Dialogues/Intro",
				"TutorialManager.m_TalkToOlvanLenoriDialogue=@Dialogues/TalkToOlvanLenori", "TutorialManager.m_AfterChoosingSpiritAnimalDialoguePart1=@Dialogues/AfterChoosingPart1",
				"TutorialManager.m_AfterChoosingSpiritAnimalDialoguePart3=@Dialogues/AfterChoosingPart3", "TutorialManager.m_AfterChoosingSpiritAnimalDialoguePart3d=@Dialogues/AfterChoosingPart3d",
				"TutorialManager.m_AfterChoosingSpiritAnimalDialoguePart3e=@Dialogues/AfterChoosingPart3e", "TutorialManager.m_AnotherBileAnimalDialogue=@Dialogues/AnotherBileAnimal",
				"TutorialManager.m_ChargeSkillDialogue=@Dialogues/ChargeSkill", "TutorialManager.m_EndingDialogue=@Dialogues/Ending",
				"TutorialManager.m_MoveToTalkMarker=@MoveToTalkMarker", "TutorialManager.m_EntranceMoveToPosition=@Positions/Entrance",
				"TutorialManager.m_EntranceKeithMovePosition=@Positions/KeithEntrance", "TutorialManager.m_PlayerMoveToPosition=@Positions/PlayerMoveTo",
				"TutorialManager.m_PlayerLookAtPosition=@Positions/PlayerLookAt", "TutorialManager.m_KeithNavigationAgent=@OlvanLenori",
				"TutorialManager.m_WeaponsParent=@Weapons", "TutorialManager.m_BileAnimal1=@BileAnimal1", "TutorialManager.m_BileAnimal1TargetLocation=@Positions/BileAnimal1Target",
				"TutorialManager.m_BileAnimal2=@BileAnimal2", "TutorialManager.m_BileAnimal2AllSpawnLocations=@Positions/BileAnimal2Spawn1,@Positions/BileAnimal2Spawn2",
				"TutorialManager.m_PetParent=@PetParent", "TutorialManager.m_PlayerCombatant=@Player", "TutorialManager.m_PaperDoll=@Player/PaperDoll",
				"TutorialManager.m_DialogueChoosingBox=@UI Root/DialogueChoosingBox", "TutorialManager.m_DialogueBox=@UI Root/DialogueBox",
				"TutorialManager.m_EnableAfterChoosingPet=@UI Root/AfterChoosingPet", "TutorialManager.m_FadeScreen=@UI Root/FadeScreen",
				"TutorialManager.m_AnimalCreatorBox=@UI Root/AnimalCreator", "TutorialManager.m_PetNameSelector=@UI Root/PetNameMenu"),
			// The tutorial quest's objectives are interactions: their manager (the quest's end clears them through it).
			O("InteractiveObjectManager", "InteractiveObjectManager"),
			// The fight's tally (every attack and hit is counted in it), as in a dungeon.
			O("DungeonStateManager", "DungeonStateManager"),
			// The skill keys (1 to 4) and buttons, whose presses the hero takes as his skills.
			O("ButtonInputManager", "ButtonInputManager").S("ButtonInputManager.m_Joystick=@UI Root/Joystick"),
			O("DungeonTutorial", "DungeonTutorial"), SizeSliderInput()) },

		// The town: the menu of places (quest master, armoury, merchant, skills, lair), the room list
		// of the multiplayer lobby, friends and chat; players are spawned over the network.
		{ "scGreenCloak_Courtyard", Scene(
			UI("UI Root"), MainCamera(),
			O("scrTimeKeeper", "scrTimeKeeper").S("scrTimeKeeper.b_autoStart=true"),
			O("MultiplayerSceneHelper", "MultiplayerSceneHelper").S("MultiplayerSceneHelper.m_NetworkPlayerToClone=@prefab.NetworkPlayer"),
			NetworkPlayer(),
			O("CourtyardRoomManager", "CourtyardRoomManager"),
			O("CourtyardMapManager", "CourtyardMapManager"),
			O("SceneSoundManager", "SceneSoundManager"),
			O("HealthBarHelper", "HealthBarHelper"),
			O("UI Root/CourtyardNavManager", "CourtyardNavManager").S("CourtyardNavManager.m_QuestMasterCam=@UI Root/QuestMaster",
				"CourtyardNavManager.m_ShadyMerchantCam=@UI Root/ShadyMerchant",
				"CourtyardNavManager.m_MultiplayerSwitcher=@UI Root/QuestMaster/SoloOrMultiplayer", "CourtyardNavManager.m_LobbyManager=@UI Root/QuestMaster/MultiplayerLobby"),
			// The councils (courtyard rooms) to join, shown until the hero is in one: a new public
			// council or a private (offline) one. The list covers the town as a screen does (its
			// collider in front takes the clicks meant for the town behind it).
			O("UI Root/CourtyardLobbyManager", "CourtyardLobbyManager").S("CourtyardLobbyManager.m_RoomListParent=@UI Root/CourtyardLobbyManager/Councils",
				"CourtyardLobbyManager.m_CreatePublicRoomButton=@UI Root/CourtyardLobbyManager/Councils/CreatePublicCouncilButton",
				"CourtyardLobbyManager.m_PrivateRoomButton=@UI Root/CourtyardLobbyManager/Councils/PrivateCouncilButton"),
			O("UI Root/CourtyardLobbyManager/Councils", "BoxCollider").L("NGUI").Off().S("Transform.localPosition=0,0,-1", "BoxCollider.size=4000,4000,1"),
			Button("UI Root/CourtyardLobbyManager/Councils/CreatePublicCouncilButton", "UI Root/CourtyardLobbyManager", "CreatePublicCouncilClicked"),
			Button("UI Root/CourtyardLobbyManager/Councils/PrivateCouncilButton", "UI Root/CourtyardLobbyManager", "CreatePrivateCouncilOnClick"),
			O("UI Root/QuickNavDialogueManager", "QuickNavDialogueManager"),
			O("UI Root/QuickNavTutorial", "QuickNavTutorial"),
			QuestBoard("UI Root/QuestMaster"), QuestBoardNotEnoughCoins("UI Root/QuestMaster"), QuestBoardFullBag("UI Root/QuestMaster"),
			// On the quest board: solo quests, or a multiplayer game, the raid (co-op) or the battle
			// (versus), in the public queue or with friends. The lobby (MultiplayerLobbyManager, its
			// RPCs through its scene PhotonView) opens in the board's place.
			O("UI Root/QuestMaster/SoloOrMultiplayer", "QuestMultiplayerSelector").S("QuestMultiplayerSelector.m_QuestsParent=@UI Root/QuestMaster/SoloOrMultiplayer/Quests",
				"QuestMultiplayerSelector.m_MultiplayerLobbyManager=@UI Root/QuestMaster/MultiplayerLobby", "QuestMultiplayerSelector.m_QuestsSprite=@UI Root/QuestMaster/SoloOrMultiplayer/QuestsTab",
				"QuestMultiplayerSelector.m_MultiplayerSprite=@UI Root/QuestMaster/SoloOrMultiplayer/MultiplayerTab", "QuestMultiplayerSelector.m_SingleMultiGroup=@UI Root/QuestMaster/SoloOrMultiplayer/Choices"),
			O("UI Root/QuestMaster/SoloOrMultiplayer/Quests"),
			O("UI Root/QuestMaster/SoloOrMultiplayer/QuestsTab", "UISprite", "UIImageButton", "UIButtonMessage").L("NGUI").S("UIImageButton.target=@UI Root/QuestMaster/SoloOrMultiplayer/QuestsTab",
				"UIImageButton.normalSprite=TabQuests", "UIImageButton.hoverSprite=TabQuestsHover", "UIImageButton.pressedSprite=TabQuestsHit",
				"UIButtonMessage.target=@UI Root/QuestMaster/SoloOrMultiplayer", "UIButtonMessage.functionName=QuestsPressed"),
			O("UI Root/QuestMaster/SoloOrMultiplayer/MultiplayerTab", "UISprite", "UIImageButton").L("NGUI").S("UIImageButton.target=@UI Root/QuestMaster/SoloOrMultiplayer/MultiplayerTab",
				"UIImageButton.normalSprite=TabMultiplayer", "UIImageButton.hoverSprite=TabMultiplayerHover", "UIImageButton.pressedSprite=TabMultiplayerHit"),
			O("UI Root/QuestMaster/SoloOrMultiplayer/Choices"),
			Button("UI Root/QuestMaster/SoloOrMultiplayer/Choices/CoopQuickPlayButton", "UI Root/QuestMaster/SoloOrMultiplayer", "MultiplayerPressedPublic"),
			Button("UI Root/QuestMaster/SoloOrMultiplayer/Choices/CoopWithFriendsButton", "UI Root/QuestMaster/SoloOrMultiplayer", "MultiplayerPressedFriends"),
			Button("UI Root/QuestMaster/SoloOrMultiplayer/Choices/VersusQuickPlayButton", "UI Root/QuestMaster/SoloOrMultiplayer", "MultiplayerPvPPressedPublic"),
			Button("UI Root/QuestMaster/SoloOrMultiplayer/Choices/VersusJoinInProgressButton", "UI Root/QuestMaster/SoloOrMultiplayer", "MultiplayerPvPPressedJoinInProgress"),
			Button("UI Root/QuestMaster/SoloOrMultiplayer/Choices/VersusWithFriendsButton", "UI Root/QuestMaster/SoloOrMultiplayer", "MultiplayerPvPPressedFriends"),
			O("UI Root/QuestMaster/MultiplayerLobby", "PhotonView", "MultiplayerLobbyManager").Off().S("PhotonView.viewID=2",
				"MultiplayerLobbyManager.m_PhotonView=@UI Root/QuestMaster/MultiplayerLobby", "MultiplayerLobbyManager.m_MultiplayerGUIParent=@UI Root/QuestMaster/MultiplayerLobby",
				"MultiplayerLobbyManager.m_QuestMultiplayerSelector=@UI Root/QuestMaster/SoloOrMultiplayer", "MultiplayerLobbyManager.m_FriendsListGUI=@UI Root/QuestMaster/MultiplayerLobby/FriendsList",
				"MultiplayerLobbyManager.m_MultiplayerPublicLobbyParent=@UI Root/QuestMaster/MultiplayerLobby/CoopQueue",
				"MultiplayerLobbyManager.m_Multiplayer2PublicLobbyParent=@UI Root/QuestMaster/MultiplayerLobby/VersusQueue",
				"MultiplayerLobbyManager.m_MultiplayerFriendsLobbyParent=@UI Root/QuestMaster/MultiplayerLobby/FriendsLobby",
				"MultiplayerLobbyManager.m_FriendLobbyHostParent=@UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/Host",
				"MultiplayerLobbyManager.m_FriendLobbyNonHostParent=@UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/Guest",
				"MultiplayerLobbyManager.m_FriendsLobbyPlayerSlots=@UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/CoopSlot1,@UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/CoopSlot2,@UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/CoopSlot3,@UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/CoopSlot4", "MultiplayerLobbyManager.m_MP2FriendsLobbyPlayerSlots=@UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/VersusSlot1,@UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/VersusSlot2,@UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/VersusSlot3,@UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/VersusSlot4"),
			// The friends to invite into the lobby (a box each, made from its prefab), and the question
			// that sends the invitation.
			O("UI Root/QuestMaster/MultiplayerLobby/FriendsList", "FriendsListGUI").Off().S("FriendsListGUI.m_SimplePopup=@UI Root/QuestMaster/MultiplayerLobby/FriendsList/InviteQuestion"),
			QuestionPopup("UI Root/QuestMaster/MultiplayerLobby/FriendsList/InviteQuestion", "SendInviteButton", "CancelInviteButton"),
			O("UI Root/QuestMaster/MultiplayerLobby/CoopQueue"),
			Button("UI Root/QuestMaster/MultiplayerLobby/CoopQueue/LeaveCoopQueueButton", "UI Root/QuestMaster/MultiplayerLobby", "CancelPublicQueue"),
			O("UI Root/QuestMaster/MultiplayerLobby/VersusQueue"),
			Button("UI Root/QuestMaster/MultiplayerLobby/VersusQueue/LeaveVersusQueueButton", "UI Root/QuestMaster/MultiplayerLobby", "CancelPublicQueue"),
			Button("UI Root/QuestMaster/MultiplayerLobby/VersusQueue/SwitchTeamsButton", "UI Root/QuestMaster/MultiplayerLobby", "SwitchTeams"),
			O("UI Root/QuestMaster/MultiplayerLobby/FriendsLobby"),
			O("UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/Host"),
			Button("UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/Host/StartNowButton", "UI Root/QuestMaster/MultiplayerLobby", "FriendLobbyStartNow"),
			Button("UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/Host/EnterQueueButton", "UI Root/QuestMaster/MultiplayerLobby", "FriendLobbyJoinQueue"),
			Button("UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/Host/InviteFriendButton", "UI Root/QuestMaster/MultiplayerLobby", "InviteAFriend"),
			O("UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/Guest"),
			Button("UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/LeaveFriendsLobbyButton", "UI Root/QuestMaster/MultiplayerLobby", "FriendLobbyCancel"),
			O("UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/CoopSlot1", "MultiplayerLobbyPlayerSlot"),
			O("UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/CoopSlot2", "MultiplayerLobbyPlayerSlot"),
			O("UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/CoopSlot3", "MultiplayerLobbyPlayerSlot"),
			O("UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/CoopSlot4", "MultiplayerLobbyPlayerSlot"),
			O("UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/VersusSlot1", "MultiplayerLobbyPlayerSlot"),
			O("UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/VersusSlot2", "MultiplayerLobbyPlayerSlot"),
			O("UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/VersusSlot3", "MultiplayerLobbyPlayerSlot"),
			O("UI Root/QuestMaster/MultiplayerLobby/FriendsLobby/VersusSlot4", "MultiplayerLobbyPlayerSlot"),
			// The friends panel; its tabs are image buttons (a click on one goes to its collider).
			O("UI Root/CourtyardFriendsGUI", "CourtyardFriendsGUI").S("CourtyardFriendsGUI.m_FriendsTab=@UI Root/CourtyardFriendsGUI/FriendsTab", "CourtyardFriendsGUI.m_CouncilTab=@UI Root/CourtyardFriendsGUI/CouncilTab",
				"CourtyardFriendsGUI.m_AddFriendTab=@UI Root/CourtyardFriendsGUI/AddFriendTab", "CourtyardFriendsGUI.m_RequestsTab=@UI Root/CourtyardFriendsGUI/RequestsTab"),
			O("UI Root/CourtyardFriendsGUI/FriendsTab", "UISprite", "UIImageButton", "BoxCollider").L("NGUI").S("UIImageButton.target=@UI Root/CourtyardFriendsGUI/FriendsTab"),
			O("UI Root/CourtyardFriendsGUI/CouncilTab", "UISprite", "UIImageButton", "BoxCollider").L("NGUI").S("UIImageButton.target=@UI Root/CourtyardFriendsGUI/CouncilTab"),
			O("UI Root/CourtyardFriendsGUI/AddFriendTab", "UISprite", "UIImageButton", "BoxCollider").L("NGUI").S("UIImageButton.target=@UI Root/CourtyardFriendsGUI/AddFriendTab"),
			O("UI Root/CourtyardFriendsGUI/RequestsTab", "UISprite", "UIImageButton", "BoxCollider").L("NGUI").S("UIImageButton.target=@UI Root/CourtyardFriendsGUI/RequestsTab"),
			O("UI Root/ChatBoxManager", "ChatBoxManager"),
			O("UI Root/ChatInput", "UIInput", "ChatMP"),
			O("UI Root/MultiplayerGesturesManager", "MultiplayerGesturesManager"),
			O("UI Root/OptionsButtonPopup", "OptionsButtonPopup"),
			O("UI Root/SettingsPanel", "SettingsPanel").Off(),
			CourtyardSettings(), RegisterGuestAccount(),
			Tooltip("UI Root/HoverTooltip"),
			O("UI Root/DailyReward", "DailyRewardQuickNav"),
			Button("UI Root/CourtyardNavManager/QuestMasterButton", "UI Root/CourtyardNavManager", "SwitchToQuestMaster"),
			Button("UI Root/CourtyardNavManager/ArmouryButton", "UI Root/CourtyardNavManager", "SwitchToArmoury"),
			Button("UI Root/CourtyardNavManager/MerchantButton", "UI Root/CourtyardNavManager", "SwitchToShadyMerchant"),
			Button("UI Root/CourtyardNavManager/SkillsButton", "UI Root/CourtyardNavManager", "SwitchToSkills"),
			Button("UI Root/CourtyardNavManager/LairButton", "UI Root/CourtyardNavManager", "SwitchToLair"),
			Button("UI Root/CourtyardNavManager/BackButton", "UI Root/CourtyardNavManager", "LeaveNPC"),
			Button("UI Root/CourtyardNavManager/MainMenuButton", "UI Root/CourtyardNavManager", "GoToMainMenu"),
			Merchant("UI Root/ShadyMerchant"), HoverTooltipPanels("UI Root/HoverTooltip"),
			Popup("UI Root"), CourtyardPlaces(), CourtyardShops(), CourtyardSocial(), QuestBoard2(), TownMisc(), MatchLobby(), TownLoad()) },

		// The town as a menu window (treated as the courtyard by the code's scene checks).
		{ "scQuickNavWindow", Scene(
			UI("UI Root"), MainCamera(),
			O("scrTimeKeeper", "scrTimeKeeper").S("scrTimeKeeper.b_autoStart=true"),
			O("SceneSoundManager", "SceneSoundManager"),
			O("UI Root/QuickNavPopupManager", "QuickNavPopupManager"),
			O("UI Root/QuickNavDialogueManager", "QuickNavDialogueManager"),
			O("UI Root/QuickNavTutorial", "QuickNavTutorial"),
			O("UI Root/QuickNavExpBar", "QuickNavExpBar"),
			O("UI Root/QuickNavSaveBox", "QuickNavSaveBox"),
			O("UI Root/QuestMasterGUI", "QuestMasterGUI"),
			O("UI Root/DailyReward", "DailyRewardQuickNav"), DailyRewardPopup("UI Root/DailyReward"),
			O("UI Root/HoverTooltip", "HoverTooltip"),
			Button("UI Root/QuickNavPopupManager/QuestMasterButton", "UI Root/QuickNavPopupManager", "SwitchToQuestMaster"),
			Button("UI Root/QuickNavPopupManager/LibraryButton", "UI Root/QuickNavPopupManager", "SwitchToLibrary"),
			Button("UI Root/QuickNavPopupManager/ArmouryButton", "UI Root/QuickNavPopupManager", "SwitchToArmoury"),
			Button("UI Root/QuickNavPopupManager/MerchantButton", "UI Root/QuickNavPopupManager", "SwitchToShadyMerchant"),
			Button("UI Root/QuickNavPopupManager/SkillsButton", "UI Root/QuickNavPopupManager", "SwitchToSkills"),
			Button("UI Root/QuickNavPopupManager/LairButton", "UI Root/QuickNavPopupManager", "GoToLair"),
			Button("UI Root/QuickNavPopupManager/BackButton", "UI Root/QuickNavPopupManager", "SwitchToInitial"),
			Button("UI Root/QuickNavPopupManager/MainMenuButton", "UI Root/QuickNavPopupManager", "GoToMainMenu")) },

		// A quest's maze of tiles (DungeonManager runs here only; its tiles load additively).
		{ "scGameLevel_Dungeon", Scene(
			UI("UI Root"), HeroCamera(), Hero(), GameLevel(), HeroSkills(), Chests(), QuestStartHelp(), HeroDefeat(), DamagePopups(),
			O("DungeonManager", "DungeonManager").S("DungeonManager.m_TileManager_2=@TileManager"),
			// The dungeon's tally (attacks, enemies defeated, experience and loot gained), which
			// DungeonManager keeps through the load of the end room.
			O("DungeonStateManager", "DungeonStateManager"),
			O("TileManager", "TileManager_2").S("TileManager_2.m_Player=@Player", "TileManager_2.m_Pet=@PetParent",
				"TileManager_2.m_PlayerGrid=@TileManager/PlayerGrid"),
			// The walk grid round the hero's tile, and the tiles' footprints rasterised onto it.
			O("TileManager/PlayerGrid", "PathGridComponent", "a_PrebuiltGridComponent").S("PathGridComponent.m_numberOfRows=132",
				"PathGridComponent.m_numberOfColumns=132", "PathGridComponent.m_cellSize=0.5"),
			O("DungeonLevelGenerator", "DungeonLevelGenerator_2"),
			O("InteractiveObjectManager", "InteractiveObjectManager"),
			O("Large_Room_Loader", "Large_Room_Loader"),
			// The first quest's hints: the first hit taken and the first objective done each pause the
			// game until their button is pressed.
			O("UI Root/DungeonTutorial", "DungeonTutorial").S("DungeonTutorial.m_FirstDamageHelp=@UI Root/DungeonTutorial/FirstDamageHelp",
				"DungeonTutorial.m_FirstObjectiveHelp=@UI Root/DungeonTutorial/FirstObjectiveHelp"),
			O("UI Root/DungeonTutorial/FirstDamageHelp").Off(),
			Button("UI Root/DungeonTutorial/FirstDamageHelp/FirstDamageOkButton", "UI Root/DungeonTutorial", "FirstDamageShown"),
			O("UI Root/DungeonTutorial/FirstObjectiveHelp").Off(),
			Button("UI Root/DungeonTutorial/FirstObjectiveHelp/FirstObjectiveOkButton", "UI Root/DungeonTutorial", "FirstObjectiveCompletedShown")) },

		// The maze's tiles (loaded additively by TileManager_2): a root named after the scene, with the
		// tile's baked footprint (all floor) and its ground (DungeonTile).
		{ "EuraPine_Start_01", DungeonTile("EuraPine_Start_01") },
		{ "EuraPine_End_01", DungeonEndTile("EuraPine_End_01") },
		{ "EuraPine_Straight_01", DungeonTileWithEnemies("EuraPine_Straight_01") },
		{ "EuraPine_Corner_01", DungeonTileWithEnemies("EuraPine_Corner_01") },
		{ "EuraPine_3Way_01", DungeonTileWithEnemies("EuraPine_3Way_01") },
		{ "EuraPine_Deadend_01", DungeonTileWithEnemies("EuraPine_Deadend_01") },

		// A quest's end room (Large_Room_Loader runs here only; the room loads additively).
		{ "scGameLevel_Room", Scene(
			UI("UI Root"), MainCamera(), Hero(), GameLevel(),
			O("Large_Room_Loader", "Large_Room_Loader").S("Large_Room_Loader.m_PlayerGO=@Player", "Large_Room_Loader.m_PetGO=@PetParent"),
			O("RoomManager", "RoomManager"),
			O("InteractiveObjectManager", "InteractiveObjectManager"),
			O("DungeonManager", "DungeonManager")) },

		// The treasure room after a dungeon: chests to open, then the exit.
		// (Its helper wakes first: as it wakes it waits for the loading screen to hide, to show the room's
		// text, and the room's sound manager hides it as it wakes.)
		{ "TreasureRoom", Scene(
			O("TreasureRoomHelper", "TreasureRoomHelper"), UI("UI Root"), HeroCamera(), Hero(), GameLevel(), HeroSkills(), Chests(),
			TreasureRoom(), DamagePopups(), TreasureRoomFoundText()) },

		// The hero's room: furniture and the pet; training starts the runner mini-game (RunnerGameLoader,
		// a plain class made by PetMiniGameManager).
		{ "scPetLair", Scene(
			UI("UI Root"), MainCamera().S("Transform.position=0,1.5,-5"),
			O("scrTimeKeeper", "scrTimeKeeper").S("scrTimeKeeper.b_autoStart=true"),
			O("SceneSoundManager", "SceneSoundManager"),
			// LairCustomiser finds its PetMiniGameManager on its own object; the pet is made from the
			// prefab of the hero's species (m_PetPrefabs is indexed by EPetSpecies) and fetches the ball.
			O("PetMiniGameManager", "PetMiniGameManager", "LairCustomiser").S("PetMiniGameManager.m_LairCustomiser=@PetMiniGameManager",
				"PetMiniGameManager.m_PetPrefabs=" + LairPetPrefabs(),
				"PetMiniGameManager.m_BallRef=@Ball", "PetMiniGameManager.m_WorldCam=@Main Camera", "PetMiniGameManager.m_InGameToy=@InGameToy",
				"LairCustomiser.m_Manager=@PetMiniGameManager",
				"LairCustomiser.m_GoldAmountText=@UI Root/FurnitureGold/Amount", "PetMiniGameManager.m_BondBar=@UI Root/BondBar"),
			// The bond meter (its chat bubble, a health bar's part, stays hidden).
			O("UI Root/BondBar", "scrGui_BarGraph").S("scrGui_BarGraph.m_PlayerChatBubble=@UI Root/BondBar/ChatBubble"),
			O("UI Root/BondBar/ChatBubble", "PlayerGesturePopup").Off(),
			LairPet("Tiger", "TIGER"), LairPet("Penguin", "PENGUIN"), LairPet("Fox", "FOX"),
			PetPreviewSpecies().Skip(3).Where(sp => sp != null).SelectMany(sp => LairPet(sp, sp)).ToArray(),
			// The toy: thrown from the player's side of the room (z -4.5), it lands on the floor at the
			// far end between the walls, where the pet fetches it; the pet then plays with the
			// animated copy (the toy lying in the room is hidden while playing).
			O("Ball", "BallTossBehaviour").S("BallTossBehaviour.m_LaunchVelocity=5", "BallTossBehaviour.m_GroundY=0",
				"BallTossBehaviour.m_MinX=-3", "BallTossBehaviour.m_MaxX=3", "BallTossBehaviour.m_ZLimit=2",
				"BallTossBehaviour.m_RealToy=@Ball/RealToy", "BallTossBehaviour.m_RealToyForAnimation=@Ball/RealToyForAnimation",
				"BallTossBehaviour.m_Anim=@Ball/RealToyForAnimation", "BallTossBehaviour.m_InGameToy=@InGameToy"),
			O("Ball/RealToy", "MeshRenderer"), O("Ball/RealToyForAnimation", "MeshRenderer", "Animation").S("Animation.clips=BallPlay"),
			O("InGameToy", "MeshRenderer"),
			O("LairTutorial", "LairTutorial"),
			O("UI Root/MessageParent", "UIPanel"),
			O("UI Root/MessageParent/MessageManager", "MessageManager"),
			// The gold of the furniture, shown in furniture mode.
			O("UI Root/FurnitureGold"), O("UI Root/FurnitureGold/Amount", "UILabel"),
			Button("UI Root/FurnitureButton", "PetMiniGameManager", "FurnitureMode"),
			Button("UI Root/TrainButton", "PetMiniGameManager", "TrainButtonPressed"),
			// Play with the pet: the ball is thrown with a press, drag and release of the mouse.
			Button("UI Root/PlayBallButton", "PetMiniGameManager", "StartPlaying"),
			Button("UI Root/ExitButton", "PetMiniGameManager", "ExitGame"), LairParts()) },

		// The pet's runner mini-game: the track, the runner and its sounds.
		// The hero (its body built by the paper doll, which starts the run) rides with the pet along
		// the track; TrackGenerator copies the track pieces, scenery, obstacles, coins and power-ups.
		// A piece's ground and an obstacle's body are children (the code reads the collider's parent).
		{ "SARunnerGame", Scene(
			UI("UI Root"),
			O("Main Camera", "Camera", "AudioListener", "CameraFollow").T("MainCamera")
				.S("CameraFollow.target=@Runner", "CameraFollow.gameObjectTarget=@Runner/Hero"),
			O("scrTimeKeeper", "scrTimeKeeper").S("scrTimeKeeper.b_autoStart=true"),
			O("Runner", "PlayerController").S("PlayerController.player=@Runner/Hero", "PlayerController.animal=@Runner/Animal",
				"PlayerController.uImanager=@UI Root/RunnerHUD", "PlayerController.magnetPowerupCollider=@Runner/Hero/Magnet",
				"PlayerController.sprintSpeed=0.4", "PlayerController.sprintTime=5",
				"PlayerController.m_three=@UI Root/Countdown/Three", "PlayerController.m_two=@UI Root/Countdown/Two",
				"PlayerController.m_one=@UI Root/Countdown/One", "PlayerController.tutorialOverlay=@UI Root/TutorialOverlay",
				"PlayerController.m_MultiplierLabel=@UI Root/MultiplierLabel", "PlayerController.m_PowerupLabel=@UI Root/PowerupLabel"),
			O("Runner/Hero", "Rigidbody", "CapsuleCollider", "PlayerCollider").T("Player").L("Player")
				.S("CapsuleCollider.center=0,0.15,0", "CapsuleCollider.height=1.3", "CapsuleCollider.radius=0.3"),
			O("Runner/Hero/PaperDoll", "PaperDollMaker").S("PaperDollMaker.m_LeftArmPieces=@Runner/Hero/PaperDoll/LeftArm,@Runner/Hero/PaperDoll/LeftForearm",
				"PaperDollMaker.m_RightArmPieces=@Runner/Hero/PaperDoll/RightArm,@Runner/Hero/PaperDoll/RightForearm",
				"PaperDollMaker.m_LegPieces=@Runner/Hero/PaperDoll/LeftLeg,@Runner/Hero/PaperDoll/RightLeg",
				"PaperDollMaker.m_DyeShopScript=@Runner/Hero/PaperDoll/NoDyeShop",
				// The parts are built under the doll, whose clips the runner plays; the combiner
				// merges them; the weapons follow the hands; armour gets the idle clip.
				"PaperDollMaker.m_Parent=@Runner/Hero/PaperDoll", "PaperDollMaker.m_Combiner=@Runner/Hero/PaperDoll/Combiner",
				"PaperDollMaker.m_HandPieceL=@Runner/Hero/PaperDoll/LeftHand", "PaperDollMaker.m_HandPieceR=@Runner/Hero/PaperDoll/RightHand",
				"PaperDollMaker.m_WeaponHolders=@Runner/Hero/PaperDoll/WeaponHolder",
				"PaperDollMaker.m_WeaponHolderLEFT=@Runner/Hero/PaperDoll/WeaponHolderLeft", "PaperDollMaker.m_IdleAnimationForArmourRepair=Idle",
				CharacterModelOverrides),
			// The dye shop is the town's: here the doll's reference to it is an unused, hidden one.
			O("Runner/Hero/PaperDoll/NoDyeShop", "DyeShopScript").Off(),
			// The bare body's pieces (skinned meshes the skin texture colours).
			O("Runner/Hero/PaperDoll/LeftArm", "SkinnedMeshRenderer"), O("Runner/Hero/PaperDoll/LeftForearm", "SkinnedMeshRenderer"),
			O("Runner/Hero/PaperDoll/RightArm", "SkinnedMeshRenderer"), O("Runner/Hero/PaperDoll/RightForearm", "SkinnedMeshRenderer"),
			O("Runner/Hero/PaperDoll/LeftLeg", "SkinnedMeshRenderer"), O("Runner/Hero/PaperDoll/RightLeg", "SkinnedMeshRenderer"),
			O("Runner/Hero/PaperDoll/LeftHand", "SkinnedMeshRenderer"), O("Runner/Hero/PaperDoll/RightHand", "SkinnedMeshRenderer"),
			O("Runner/Hero/PaperDoll/Combiner", "SkinnedSingleMeshCombiner"),
			O("Runner/Hero/PaperDoll/WeaponHolder", "scrFollower_Transform"), O("Runner/Hero/PaperDoll/WeaponHolderLeft", "scrFollower_Transform"),
			O("Runner/Hero/Magnet", "SphereCollider", "MagnetPowerupCollider").S("SphereCollider.isTrigger=true", "SphereCollider.radius=4").Off(),
			O("Runner/Animal", "Rigidbody", "AnimalController"),
			// The pets the chooser picks from by species (m_arrPets is indexed by EPetSpecies),
			// each an animation manager over its model; the chosen one runs under the animal.
			O("Runner/Animal/PetChooser", "SimplePetChooser").S("SimplePetChooser.m_Controller=@Runner/Animal",
				"SimplePetChooser.m_PetHolder=@Runner/Animal", "SimplePetChooser.m_PetPoolHolder=@Runner/PetPool",
				"SimplePetChooser.m_arrPets=" + RunnerPetList()),
			RunnerPets(),
			O("TrackGenerator", "TrackGenerator").S(
				"TrackGenerator.trackSegmentPrefabs=@prefab.Road,@prefab.PitStart,@prefab.PitMiddle,@prefab.PitEnd,@prefab.BridgeStart,@prefab.BridgeMiddle,@prefab.BridgeEnd",
				"TrackGenerator.environmentPrefabs=@prefab.TreesLeft,@prefab.TreesRight",
				"TrackGenerator.backgroundPrefabs=@prefab.HillsLeft,@prefab.HillsRight",
				"TrackGenerator.obstaclePrefabs=@prefab.Barrel,@prefab.Log", "TrackGenerator.coinPrefab=@prefab.Coin",
				"TrackGenerator.powerupPrefabs=@prefab.BigCoin,@prefab.Magnet,@prefab.Shield"),
			O("prefab.Road", "TrackSegment").S("TrackSegment.Type=Road"),
			O("prefab.Road/Ground", "BoxCollider").L("TrackSegment").S("BoxCollider.center=0,-1,0", "BoxCollider.size=4.5,1,16"),
			O("prefab.PitStart", "TrackSegment").S("TrackSegment.Type=Pit", "TrackSegment.Layout=Center", "TrackSegment.Plot=Start"),
			O("prefab.PitStart/Ground", "BoxCollider").L("TrackSegment").S("BoxCollider.center=0,-1,0", "BoxCollider.size=4.5,1,16"),
			O("prefab.PitMiddle", "TrackSegment").S("TrackSegment.Type=Pit", "TrackSegment.Layout=Center", "TrackSegment.Plot=Middle"),
			O("prefab.PitMiddle/LeftGround", "BoxCollider").L("TrackSegment").S("BoxCollider.center=-1.3,-1,0", "BoxCollider.size=1.2,1,16"),
			O("prefab.PitMiddle/RightGround", "BoxCollider").L("TrackSegment").S("BoxCollider.center=1.3,-1,0", "BoxCollider.size=1.2,1,16"),
			O("prefab.PitEnd", "TrackSegment").S("TrackSegment.Type=Pit", "TrackSegment.Layout=Center", "TrackSegment.Plot=End"),
			O("prefab.PitEnd/Ground", "BoxCollider").L("TrackSegment").S("BoxCollider.center=0,-1,0", "BoxCollider.size=4.5,1,16"),
			O("prefab.BridgeStart", "TrackSegment").S("TrackSegment.Type=Bridge", "TrackSegment.Layout=Center", "TrackSegment.Plot=Start"),
			O("prefab.BridgeStart/Ground", "BoxCollider").L("TrackSegment").S("BoxCollider.center=0,-1,0", "BoxCollider.size=4.5,1,16"),
			O("prefab.BridgeMiddle", "TrackSegment").S("TrackSegment.Type=Bridge", "TrackSegment.Layout=Center", "TrackSegment.Plot=Middle"),
			O("prefab.BridgeMiddle/Ground", "BoxCollider").L("TrackSegment").S("BoxCollider.center=0,-1,0", "BoxCollider.size=1.2,1,16"),
			O("prefab.BridgeEnd", "TrackSegment").S("TrackSegment.Type=Bridge", "TrackSegment.Layout=Center", "TrackSegment.Plot=End"),
			O("prefab.BridgeEnd/Ground", "BoxCollider").L("TrackSegment").S("BoxCollider.center=0,-1,0", "BoxCollider.size=4.5,1,16"),
			O("prefab.TreesLeft", "Foreground").S("Foreground.type=LeftSide"),
			O("prefab.TreesRight", "Foreground").S("Foreground.type=RightSide"),
			O("prefab.HillsLeft", "Foreground").S("Foreground.type=LeftSide"),
			O("prefab.HillsRight", "Foreground").S("Foreground.type=RightSide"),
			O("prefab.Barrel", "Obstacle").S("Obstacle.Type=Destructible"),
			O("prefab.Barrel/Body", "BoxCollider").L("Obstacle").S("BoxCollider.isTrigger=true", "BoxCollider.center=0,0.5,0"),
			O("prefab.Log", "Obstacle").S("Obstacle.Type=Standalone"),
			O("prefab.Log/Body", "BoxCollider").L("Obstacle").S("BoxCollider.isTrigger=true", "BoxCollider.center=0,-0.5,0"),
			O("prefab.Coin", "MeshRenderer", "SphereCollider", "Coin").L("Coin").S("SphereCollider.isTrigger=true", "SphereCollider.radius=0.4"),
			O("prefab.BigCoin", "MeshRenderer", "SphereCollider", "CoinPowerup").L("PowerUp").S("SphereCollider.isTrigger=true", "CoinPowerup.type=BigCoin"),
			O("prefab.Magnet", "MeshRenderer", "SphereCollider", "MagnetPowerup").L("PowerUp").S("SphereCollider.isTrigger=true", "MagnetPowerup.type=Magnet"),
			O("prefab.Shield", "MeshRenderer", "SphereCollider", "Powerup").L("PowerUp").S("SphereCollider.isTrigger=true", "Powerup.type=Shield"),
			O("RunnerSoundManager", "AudioSource", "RunnerSoundManager").S("RunnerSoundManager.ambientSounds=barrel",
				"RunnerSoundManager.sfxSounds=Player_Coin,Player_DormantMode,Player_Fall_Pit,Player_Fall_Water,Player_Movement_Horizontal,"
				+ "Player_Movement_Jump,Player_Movement_Land,Player_Movement_Slide,Player_Powerup_Expired,Player_Powerup_Magnet,Player_Powerup_Shield,"
				+ "Player_SprintMode,Player_Footstep_1,Player_Footstep_2,UI_BuySell_Success,UI_Quest_Complete,Player_Open_Barrel_1,Player_Open_Barrel_2"),
			// The run's screen: the countdown, the readouts and pause button, the results box
			// (replay or exit) and the pause dialogue.
			O("UI Root/TutorialOverlay").Off(),
			O("UI Root/Countdown/Three", "UILabel", "Animation").Off(),
			O("UI Root/Countdown/Two", "UILabel", "Animation").Off(),
			O("UI Root/Countdown/One", "UILabel", "Animation").Off(),
			O("UI Root/MultiplierLabel", "UILabel", "Animation").Off(),
			O("UI Root/PowerupLabel", "UILabel", "Animation").Off(),
			O("UI Root/RunnerHUD", "UIManager").S("UIManager.PauseButton=@UI Root/RunnerHUD/PauseButton"),
			O("UI Root/RunnerHUD/PauseButton", "BoxCollider", "PauseButtonClick").L("NGUI"),
			O("UI Root/GameOver", "GenericDlgBox").S("GenericDlgBox.m_Distance=@UI Root/GameOver/Distance", "GenericDlgBox.m_Time=@UI Root/GameOver/Time",
				"GenericDlgBox.m_Gold=@UI Root/GameOver/Coins", "GenericDlgBox.m_ExperienceBar=@UI Root/GameOver/ExperienceBar", "GenericDlgBox.Caption=@UI Root/GameOver/Caption",
				"GenericDlgBox.m_GoldEarned=@UI Root/GameOver/GoldEarned", "GenericDlgBox.m_ExpEarned=@UI Root/GameOver/ExpEarned",
				"GenericDlgBox.DoublePositiveButton=@UI Root/GameOver/ReplayButton", "GenericDlgBox.DoubleNegativeButton=@UI Root/GameOver/ExitButton",
				"GenericDlgBox.DoublePositiveButtonText=@UI Root/GameOver/ReplayButton/Text", "GenericDlgBox.DoubleNegativeText=@UI Root/GameOver/ExitButton/Text"),
			// The experience bar the box counts up (its chat bubble, a health bar's part, stays hidden).
			O("UI Root/GameOver/ExperienceBar", "scrGui_BarGraph").S("scrGui_BarGraph.m_PlayerChatBubble=@UI Root/GameOver/ExperienceBar/ChatBubble"),
			O("UI Root/GameOver/ExperienceBar/ChatBubble", "PlayerGesturePopup").Off(),
			O("UI Root/GameOver/Caption", "UILabel"), O("UI Root/GameOver/Distance", "UILabel"), O("UI Root/GameOver/Time", "UILabel"),
			O("UI Root/GameOver/Coins", "UILabel"), O("UI Root/GameOver/GoldEarned", "UILabel"), O("UI Root/GameOver/ExpEarned", "UILabel"),
			O("UI Root/GameOver/ReplayButton", "UIButton", "BoxCollider", "UIButtonHandler").L("NGUI"), O("UI Root/GameOver/ReplayButton/Text", "UILabel"),
			O("UI Root/GameOver/ExitButton", "UIButton", "BoxCollider", "UIButtonHandler").L("NGUI"), O("UI Root/GameOver/ExitButton/Text", "UILabel"),
			O("UI Root/PauseDialogue", "PauseDialogue"), RunnerParts(), RunnerDollEvents()) },

		// The multiplayer raid: players spawned over the network, waves of enemies. The arena's two
		// sections along z, each with its heroes' places, its force field, its start point and the
		// spawn point of its waves, all on a walkable grid.
		{ "Multiplayer01", Scene(
			UI("UI Root"), MultiplayerLevel(), PathManager(), NetworkPlayerWithPet(),
			// The camera above and behind the local hero, following him once he is spawned.
			O("Main Camera", "Camera", "AudioListener", "scrFollower_TransformOffset").T("MainCamera").S("Transform.eulerAngles=55,0,0",
				"scrFollower_TransformOffset.offset=0,12,-8.5"),
			O("MultiplayerSceneHelper", "MultiplayerSceneHelper").S("MultiplayerSceneHelper.m_NetworkPlayerToClone=@prefab.NetworkPlayer",
				"MultiplayerSceneHelper.m_CameraFollowTransform=@Main Camera"),
			O("Ground", "PathGridComponent").S("Transform.position=-20,0,-10", "PathGridComponent.m_numberOfRows=60", "PathGridComponent.m_numberOfColumns=40"),
			MatchGround(40, 60),
			O("MultiplayerRoomManager", "MultiplayerRoomManager").S(RaidSections().ToArray()),
			RaidSectionBounds(),
			RaidDeadZone(),
			NoFriendsList("MultiplayerRoomManager"),
			O("MultiplayerSpawnManager", "MultiplayerSpawnManager"),
			O("UI Root/WaveBanner").Off(), O("UI Root/WaveBanner/Label", "UILabel"), O("UI Root/WaveNumber", "UILabel"),
			O("UI Root/GameOver", "MultiplayerGameOverScreen").Off(),
			// The menu between waves, which also offers a skill the hero's new level brings.
			O("UI Root/InterWaveMenu", "MultiplayerWinMenu", "SkillRewardsManager").Off().S(RaidWinMenuBoxes().ToArray()),
			Button("UI Root/InterWaveMenu/AcceptButtons/ContinueButton", "UI Root/InterWaveMenu", "ContinuePressed"))
			.Concat(Enumerable.Range(0, 2).SelectMany(RaidSection)).Concat(RaidHealthBars()).Concat(RaidWinMenuParts()).Concat(RaidRewards()).Concat(RaidGameOver()).ToArray() },

		// The multiplayer battle (attack and defend): towers, teams and their messages.
		{ "Multiplayer03", Scene(
			UI("UI Root"), MainCamera(), MultiplayerLevel(), PathManager(),
			O("MultiplayerSceneHelper", "MultiplayerSceneHelper").S("MultiplayerSceneHelper.m_NetworkPlayerToClone=@prefab.NetworkPlayer"),
			NetworkPlayerWithPet(),
			// Where each team's heroes start (a place for each of the room's four players); the two
			// bases the marching units make for, and where the units start: the Greencloaks' short
			// and long paths from their side (points 0 and 1), the Conquerors' from theirs (points 4
			// and 5: the code sends conquerors from the fifth point on), each with the waypoints of
			// its path to the other side's base.
			O("MultiplayerRoomManager", "AnD_RoomManager", "AnDBattleStatManager").S("AnD_RoomManager.m_StartPoints=@StartPoints/Greencloak1,@StartPoints/Greencloak2,@StartPoints/Greencloak3,@StartPoints/Greencloak4",
				"AnD_RoomManager.m_CQStartPoints=@StartPoints/Conqueror1,@StartPoints/Conqueror2,@StartPoints/Conqueror3,@StartPoints/Conqueror4",
				"AnD_RoomManager.m_GreencloakBase=@Bases/Greencloak", "AnD_RoomManager.m_ConquerorBase=@Bases/Conqueror",
				"AnD_RoomManager.m_UnitSpawnPoints=" + string.Join(",", Enumerable.Range(0, 6).Select(i => "@Paths/Path" + i)),
				// The two marching units' sub-species (the ones its defeat handler counts as units).
				"AnD_RoomManager.m_BlackConquerorTag=Conqueror Guard", "AnD_RoomManager.m_MarchingGreencloakTag=Greencloak"),
			// The ground the units plan their walk on, the whole field between the bases.
			O("Ground", "PathGridComponent").S("Transform.position=-20,0,-20", "PathGridComponent.m_numberOfRows=40", "PathGridComponent.m_numberOfColumns=40"),
			MatchGround(40, 40),
			O("Bases/Greencloak", "CapsuleCollider", "TowerCombatant").S("Transform.position=0,0,-16"),
			O("Bases/Conqueror", "CapsuleCollider", "TowerCombatant").S("Transform.position=0,0,16"),
			BattleBases(),
			BattleTowers(),
			Enumerable.Range(0, 6).SelectMany(BattlePath).ToArray(),
			O("StartPoints/Greencloak1").S("Transform.position=-3,0,-12"), O("StartPoints/Conqueror1").S("Transform.position=-3,0,12"),
			O("StartPoints/Greencloak2").S("Transform.position=-1,0,-12"), O("StartPoints/Conqueror2").S("Transform.position=-1,0,12"),
			O("StartPoints/Greencloak3").S("Transform.position=1,0,-12"), O("StartPoints/Conqueror3").S("Transform.position=1,0,12"),
			O("StartPoints/Greencloak4").S("Transform.position=3,0,-12"), O("StartPoints/Conqueror4").S("Transform.position=3,0,12"),
			O("MultiplayerSpawnManager", "MultiplayerSpawnManager2"),
			O("UI Root/GoalClock", "GoalClock"),
			O("UI Root/PvpMessageSystem", "PvpMessageSystem"),
			O("UI Root/WinScreen", "AnDWinScreenManager"), VersusEndScreen("UI Root/WinScreen"),
			O("UI Root/WinMenu", "MultiplayerWinMenu2").Off(), NoFriendsList("AnD_RoomManager"),
			// The after-images round a Conqueror hero: its camera and the quad it copies for each image.
			O("ConquerorAuraEffect", "ConquerorAuraEffect").S("ConquerorAuraEffect.m_RenderQuad=@ConquerorAuraEffect/RenderQuad"),
			O("ConquerorAuraEffect/RenderQuad", "MeshRenderer", "ConquerorAuraParticle").Off()) },

		// The particle tool scene (a name in Constants; nothing loads it).
		{ "scParticleMakerScene", Scene(
			MainCamera(),
			O("scrParticleEffectManager", "scrParticleEffectManager")) },
	};
}
