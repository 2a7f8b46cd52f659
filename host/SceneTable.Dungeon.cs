// The scene table's data for the dungeon and its fights: the fighting pet's parts (the hero's, and
// the pets' prefabs), and what the dungeon's scenes add to the hero's level.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class SceneTable
{
	// What a fighting pet (its object at the path; "" for a prefab's root) fights with: its bite, a
	// melee weapon skill (the hit's sounds the fighter gives from its species), and its behaviours,
	// following its owner and biting the foe it sees; its AI drives its own fighter. It shows no
	// health bar of its own (PetCombatant.SetupHealthBar makes none), and its size is its model's
	// own (the AI sets the pet's scale to these); its body (PetBody).
	static SceneObject[] PetFighter(string pet)
	{
		string skill = pet.Length == 0 ? "MeleeSkill" : pet + "/MeleeSkill";
		return new[]
		{
			O(pet, "FollowBehaviour", "PetMeleeAtkBehaviour").S("PetCombatant.m_WeaponSkills=@" + skill, "PetCombatant.m_HealthBarPrefab=", "PetManager.m_Combatant=@" + pet + ":PetCombatant",
				"PetManager.m_Behaviours=@" + pet + ":FollowBehaviour,@" + pet + ":PetMeleeAtkBehaviour", "PetManager.m_BileUnitScale=1", "PetManager.m_NormalUnitScale=1"),
			MeleeSkill(skill, "MeleeWeaponSkill_2.m_SkillTag=pet_melee"),
		}.Concat(PetBody(pet)).ToArray();
	}

	// What the hero of a dungeon level fights with besides his weapon, as in the tutorial: his sounds
	// (struck, defeated, his weapons'), his four skill buttons on the screen, and the skill keys (1
	// to 4) and buttons, whose presses he takes as his skills; the touch joystick is hidden (the
	// mouse moves him).
	static SceneObject[] HeroSkills()
	{
		return new[]
		{
			O("Player", "CombatantSoundManager").S("Combatant.m_CSoundManager=@Player", "PlayerCombatant.m_Joystick=@UI Root/Joystick",
				"PlayerCombatant.m_SkillButtons=" + string.Join(",", Enumerable.Range(0, 4).Select(i => "@UI Root/SkillBar/Skill" + i))),
			O("UI Root/SkillBar/Skill0", "SkillButtonManager"), O("UI Root/SkillBar/Skill1", "SkillButtonManager"),
			O("UI Root/SkillBar/Skill2", "SkillButtonManager"), O("UI Root/SkillBar/Skill3", "SkillButtonManager"),
			O("UI Root/Joystick", "Joystick").Off(),
			O("ButtonInputManager", "ButtonInputManager").S("ButtonInputManager.m_Joystick=@UI Root/Joystick"),
		};
	}

	// The hero's heal (the skill earned at level 2): not aimed (no visual to aim it with), he heals
	// himself at once (StartHeal gives him its heal condition: a buff that restores his health in one
	// tick, at once), and the skill ends; it is ready again after its cooldown (a second, as the
	// tutorial gives each skill).
	static SceneObject[] HealSkill()
	{
		const string p = "HealSkill_2.m_SkillPhases", c = "HealSkill_2.m_HealCondition.";
		return new[] { O("", "HealSkill_2").S("HealSkill_2.m_SkillVisualData=", "HealSkill_2.m_Cooldown=1", c + "m_ConditionID=Heal", c + "m_IsBuff=true", c + "m_TickNumber=1",
			c + "m_TickAtTimeZero=true", c + "m_ChanceToOccur=1", p + "[0].m_PhaseTag=Fore", p + "[0].m_MethodsToCallOnStart=StartHeal", p + "[0].m_Duration=0.5",
			p + "[0].m_SoundsToPlay=", p + "[0].m_EffectsToSpawn=", p + "[1].m_PhaseTag=Back", p + "[1].m_MethodsToCallOnStart=", p + "[1].m_StartTime=0.5",
			p + "[1].m_Duration=0.1", p + "[1].m_SoundsToPlay=", p + "[1].m_EffectsToSpawn=", p + "[1].m_NotifySkillEnd=true", p + "[1].m_NotifyCooldown=true",
			p + "[1].m_CanInterruptSkill=true") };
	}

	// The loot chests InteractiveSpawnManager copies (a gold, an experience, an equipment and a mega
	// chest): each a DestructibleObject of its type that the hero's blows open (its collider is what
	// a swing reaches; it is not on the hero's side, whose blows spare their own; a body, as it is put
	// a unit above its place and falls to the ground of its tile once the tile is loaded), and the part
	// round it on the clickable layer, so a click on it sends
	// the hero to strike it (PlayerCombatant takes the clicked part's parent as the chest: the part
	// encloses the chest's own box, which the treasure room puts on the same layer). Opened,
	// it hands its type to the loot manager, which drops the loot where it stood, and its clickable
	// part and the chest itself are turned off (the opened chest is no more a thing to strike, and its own
	// box, on the clickable layer in the treasure room, no more covers its loot from a click).
	static SceneObject[] Chests()
	{
		string[] types = { "GoldOnly", "XpOnly", "EquipmentOnly", "MegaChest" }, fields = { "GoldOnly", "XPOnly", "Equipment", "Mega" };
		var objects = new List<SceneObject> { O("InteractiveSpawnManager").S(fields.Select(f => "InteractiveSpawnManager.m_" + f + "Chest=@prefab." + f + "Chest").ToArray()) };
		for (int i = 0; i < types.Length; i++)
		{
			string chest = "prefab." + fields[i] + "Chest";
			objects.Add(O(chest, "BoxCollider", "DestructibleObject", "Rigidbody").S("DestructibleObject.m_ChestType=" + types[i], "DestructibleObject.m_Allegiance=1",
				"DestructibleObject.m_TurnOffOnDeath=@" + chest + "/Clickable", "DestructibleObject.m_DeactivateOnDeath=true", "BoxCollider.center=0,0.5,0", "BoxCollider.size=1,1,1"));
			objects.Add(O(chest + "/Clickable", "BoxCollider").L("EnemyClickable").S("BoxCollider.center=0,0.6,0", "BoxCollider.size=1.2,1.2,1.2"));
		}
		return objects.ToArray();
	}

	// A chest's place on a maze tile (InteractiveSpawnManager puts a chest in each third of the maze,
	// on a tile that has one).
	static SceneObject ChestPoint(string points)
	{
		return O(points + "/Chest", "SpawnPoint").S("SpawnPoint.m_SpawnLayer=Chest", "SpawnPoint.m_Radius=1", "Transform.localPosition=-5,0,-5");
	}

	// The treasure room: its floor and walk grid; the hero under a parent (TreasureRoomHelper moves
	// the parent to the room's start, at the south end, and snaps his body's interpolator there);
	// the chests' places and the great chest's ahead of him (the chests are put on the clickable
	// layer, as in the maze, so a click sends him to strike one), and the way out beyond them; the text
	// that tells of the room found; and the first-time hint, which pauses the room until its button.
	static SceneObject[] TreasureRoom()
	{
		const string hint = "UI Root/DungeonTutorial", points = "TreasurePoints/";
		return new[]
		{
			O("HeroParent"), O("Player").S("Transform.parent=@HeroParent"), O("Player/Interpolator", "PlayerMovementInterpolator"),
			O("Ground", "BoxCollider").L("Ground").S("BoxCollider.center=0,-0.5,0", "BoxCollider.size=50,1,50"),
			O("PathGrid", "PathGridComponent").S("Transform.position=-25,0,-25", "PathGridComponent.m_numberOfRows=50", "PathGridComponent.m_numberOfColumns=50"),
			O("TreasureRoomHelper").S("TreasureRoomHelper.m_TreasureSpawnPoints=@" + points + "Chest0,@" + points + "Chest1,@" + points + "Chest2",
				"TreasureRoomHelper.m_SuperTreasureSpawnPoint=@" + points + "GreatChest", "TreasureRoomHelper.m_ExitTransitionPoint=@Exit",
				"TreasureRoomHelper.m_TreasureRoomFoundText=@UI Root/TreasureRoomFound", "TreasureRoomHelper.m_TreasureChestLayer=" + LayerMask.NameToLayer("EnemyClickable")),
			O(points + "Chest0", "SpawnPoint").S("SpawnPoint.m_SpawnLayer=Chest", "SpawnPoint.m_Radius=0", "Transform.position=-4,0,-12"),
			O(points + "Chest1", "SpawnPoint").S("SpawnPoint.m_SpawnLayer=Chest", "SpawnPoint.m_Radius=0", "Transform.position=0,0,-12"),
			O(points + "Chest2", "SpawnPoint").S("SpawnPoint.m_SpawnLayer=Chest", "SpawnPoint.m_Radius=0", "Transform.position=4,0,-12"),
			O(points + "GreatChest", "SpawnPoint").S("SpawnPoint.m_SpawnLayer=Chest", "SpawnPoint.m_Radius=0", "Transform.position=0,0,-7"),
			O("Exit", "InteractiveObject").S("InteractiveObject.m_Range=2", "InteractiveObject.m_SpawnLayer=Transition", "Transform.position=0,0,0"),
			O("UI Root/TreasureRoomFound").Off(), O("UI Root/TreasureRoomFound/Label", "UILabel"),
			O(hint, "DungeonTutorial").S("DungeonTutorial.m_FirstTreasureRoomHelp=@" + hint + "/FirstTreasureRoomHelp"),
			O(hint + "/FirstTreasureRoomHelp").Off(),
			Button(hint + "/FirstTreasureRoomHelp/FirstTreasureRoomOkButton", hint, "FirstTreasureRoomShown"),
		};
	}

	// The first quest's starting hint in the dungeon, closed by its button.
	static SceneObject[] QuestStartHelp()
	{
		const string hint = "UI Root/DungeonTutorial";
		return new[] { O(hint).S("DungeonTutorial.m_QuestStartHelp=@" + hint + "/QuestStartHelp"), O(hint + "/QuestStartHelp").Off(),
			Button(hint + "/QuestStartHelp/QuestStartOkButton", hint, "FirstDamageShown") };
	}

	// The hero's defeat in the dungeon: the screen fades to black (DungeonManager's fade, its words
	// on it), then the win menu asks, on its popup beside the hidden panel, whether to retry the
	// quest or abandon it.
	static SceneObject[] HeroDefeat()
	{
		return new[]
		{
			O("DungeonManager").S("DungeonManager.m_FadeScreen=@UI Root/FadeScreen"),
			O("UI Root/FadeScreen", "FadeScreen").S("FadeScreen.m_BlackSprite=@UI Root/FadeScreen/Black", "FadeScreen.m_TweenColour=@UI Root/FadeScreen/Black",
				"FadeScreen.m_FadeLabel=@UI Root/FadeScreen/Text"),
			O("UI Root/FadeScreen/Black", "UISprite", "TweenColor").Off(), O("UI Root/FadeScreen/Text", "UILabel"),
			O("UI Root/WinMenu/Panel/Results").S("QuestItemList.m_SimplePopupDisplay=@UI Root/WinMenu/RetryPopup"),
		}.Concat(QuestionPopup("UI Root/WinMenu/RetryPopup", "RetryButton", "AbandonButton")).ToArray();
	}

	// An enemy of the dungeons and the raid, on the enemies' side in its asset: its trigger sphere
	// takes that side in Awake (before Reinitialise sets it again), so it sees the hero and his pet
	// as its foes.
	static SceneObject[] Hostile(SceneObject[] enemy)
	{
		enemy[0].S(enemy[0].Settings.Append("Combatant.m_Allegiance=1").ToArray());
		return enemy;
	}
}
