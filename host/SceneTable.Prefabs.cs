// The prefab table: prefabs, like scenes, are engine assets that are not shipped. Each Resources path
// that the code loads and whose prefab must carry the game's components maps to its objects ("" is
// the prefab's root, "Child" or "Child/Grandchild" a part under it), in the scene table's format.
// Any other path stays a blank placeholder.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>Resources path -> the prefab's objects.</summary>
	public static readonly Dictionary<string, SceneObject[]> Prefabs = new Dictionary<string, SceneObject[]>
	{
		// The customiser's hair styles: a mesh playing the avatar's clips (CharacterCustomiser
		// colours its renderer and keeps its animation in step with the body).
		{ "AvatarCreator/HairStyle/M_hair1_prefab", Hair() }, { "AvatarCreator/HairStyle/M_hair2_prefab", Hair() },
		{ "AvatarCreator/HairStyle/F_hair1_prefab", Hair() }, { "AvatarCreator/HairStyle/F_hair2_prefab", Hair() },
		// The dungeons' enemies (DatabaseEnemySubSpecies' 3D asset), pooled by EnemyManager and given
		// their behaviours and stats by EnemyDatabaseManager.
		{ "3D-Assets/Enemies/Enemy_Badger", Hostile(Enemy()) }, { "3D-Assets/Enemies/Enemy_Adder", Hostile(Enemy()) },
		// The battle's marching units (AnD_RoomManager's two unit species); their path walker
		// (WayPointWanderBehaviour) comes with the species' behaviours, as EnemyDatabaseManager adds them;
		// no one has struck them yet (left unset, else the unit counts itself its attacker and never walks).
		{ "3D-Assets/Enemies/Enemy_Conqueror", Side(Unattacked(Enemy()), 1) }, { "3D-Assets/Enemies/Enemy_Greencloak", Side(Unattacked(Enemy()), 0) },
		// A quest's way out (the scene-transition objective's item), placed on the maze's last tile:
		// it acts when the hero comes within its range.
		{ "3D-Assets/Interactive/Portal_Exit", new[] { O("", "InteractiveObject").S("InteractiveObject.m_Range=2") } },
		// The health bar a fighter shows over its head (its own, or the enemies' one that the scene's
		// ScriptReferenceConnector holds): name, value, the bar, and the skulls of its archetype.
		{ "SceneTable/Combatant/m_HealthBarPrefab", HealthBar() },
		{ "SceneTable/ScriptReferenceConnector/m_EnemyHealthBarPrefab", HealthBar() },
		// A message on the screen (MessageManager copies it and gives each copy itself): its text on
		// its backing, which stay two seconds, then fade over one.
		{ "SceneTable/MessageManager/m_MessagesPrefab", new[] { O("", "Messages").S("Messages.fadeDelay=2", "Messages.fadeSpeed=1", "Messages.m_MessageManager=",
			"Messages.textLabel=@textLabel", "Messages.slicedSprite=@slicedSprite", "Messages.m_ObjectsToFade=@textLabel:UILabel,@slicedSprite:UISlicedSprite"),
			O("textLabel", "UILabel"), O("slicedSprite", "UISlicedSprite") } },
		// What a fallen enemy drops (LootManager copies it and DroppedItem loads the item's model
		// under it): on the loot layer, picked up when the hero walks into it.
		{ "SceneTable/LootManager/m_DroppedItemPrefab", new[] { O("", "DroppedItem", "SphereCollider").L("Loot").S("SphereCollider.isTrigger=true", "SphereCollider.radius=0.5") } },
		// The skills (DatabaseSkill's 3D asset): an object carrying the skill's script, which a
		// fighter takes as a child; a weapon skill with its phases (the enemies' bite, the hero's
		// bow and crossbow shots).
		{ "3D-Assets/Skills/Skill_enemy_melee", new[] { MeleeSkill("") } },
		{ "3D-Assets/Skills/Skill_ranged", new[] { RangedSkill("") } }, { "3D-Assets/Skills/Skill_heal", HealSkill() }, { "3D-Assets/Skills/Skill_ranged_xbow", new[] { RangedSkill("") } },
		// The hero's shot (RangedWeaponSkill_2.CreateProjectile): the projectile it reads the arrow's
		// speed and reach from, and the arrow that flies to the enemy aimed at (a mesh it fades).
		{ "SceneTable/RangedWeaponSkill_2/m_PrefabToInstantiate", new[] { O("", "LinearRangedSkillInstance").S("LinearRangedSkillInstance.m_MaxSpeed=15",
			"LinearRangedSkillInstance.m_MaximumTravelDistance=10") } },
		{ "SceneTable/RangedWeaponSkill_2/m_PlayerArrowEffectPrefab", new[] { O("", "MeshRenderer") } },
		// The hero's charge (his first equipped skill): he rushes at a foe, stunning and pushing it.
		// It is aimed with a line from him to the point chosen on the ground (the skill waits hidden
		// until aimed), then he rushes there (StartCharging) for the charge's time, and the skill ends;
		// it is ready again after its cooldown (a second, as the tutorial gives each skill).
		{ "3D-Assets/Skills/Skill_charge", new[] { O("", "ChargeSkill_2").S("ChargeSkill_2.m_SkillVisualData=@m_SkillVisualData", "ChargeSkill_2.m_Cooldown=1",
			"ChargeSkill_2.m_SkillPhases[0].m_PhaseTag=Fore", "ChargeSkill_2.m_SkillPhases[0].m_MethodsToCallOnStart=StartCharging",
			"ChargeSkill_2.m_SkillPhases[0].m_Duration=0.9", "ChargeSkill_2.m_SkillPhases[0].m_SoundsToPlay=", "ChargeSkill_2.m_SkillPhases[0].m_EffectsToSpawn=",
			"ChargeSkill_2.m_SkillPhases[1].m_PhaseTag=Back", "ChargeSkill_2.m_SkillPhases[1].m_MethodsToCallOnStart=", "ChargeSkill_2.m_SkillPhases[1].m_StartTime=1",
			"ChargeSkill_2.m_SkillPhases[1].m_Duration=0.1", "ChargeSkill_2.m_SkillPhases[1].m_SoundsToPlay=", "ChargeSkill_2.m_SkillPhases[1].m_EffectsToSpawn=",
			"ChargeSkill_2.m_SkillPhases[1].m_NotifySkillEnd=true", "ChargeSkill_2.m_SkillPhases[1].m_NotifyCooldown=true", "ChargeSkill_2.m_SkillPhases[1].m_CanInterruptSkill=true"),
			O("m_SkillVisualData", "ProjLineSVD").S("ProjLineSVD.enabled=false", "ProjLineSVD.m_LineLength=6", "ProjLineSVD.m_LineWidth=1",
				"ProjLineSVD.m_LineGraphic=@m_SkillVisualData/Line"),
			O("m_SkillVisualData/Line", "UISprite") } },
		// The hero's body as PaperDollMaker builds it: the eyes (a mesh that plays the body's clips)
		// and the head, whose Animation holds the hero's clips and whose skeleton carries the hands
		// the weapon holders follow (the combiner merges every part onto its renderer's bones).
		{ "AvatarCreator/EyeMesh/M_eyes_prefab", Eyes() }, { "AvatarCreator/EyeMesh/F_eyes_prefab", Eyes() },
		{ "AvatarCreator/HeadMesh/BoyHead_prefab", Head("BoyHead") }, { "AvatarCreator/HeadMesh/GirlHead_prefab", Head("GirlHead") },
		// The lair's furniture (LairCustomiser places it): the chair the merchant sells, each pet's own piece and the food dish.
		{ "3D-Assets/Furniture/Furniture_Chair", Furniture() },
		{ "3D-Assets/Furniture/Furniture_ScratchingPost", Furniture() }, { "3D-Assets/Furniture/Furniture_IceBlock", Furniture() },
		{ "3D-Assets/Furniture/Furniture_ChewBone", Furniture() }, { "3D-Assets/Furniture/Furniture_HeatStone", Furniture() }, { "3D-Assets/Furniture/FoodDish01", Furniture() },
	}.Concat(new[]
	{
		// The hero's fighting pets, one for each species PaperDollMaker.LoadPet names.
		"BearKermode", "BearGrizzly", "BearMoon", "BearBlue", "BirdHawk", "BirdOsprey", "BirdRaven", "Tiger", "FelinePanther", "FelineCheetah",
		"Fox", "CanineHusky", "CanineRedWolf", "HorseFell", "HorseZebra", "HorseMutstang", "HorseSabino", "Civet", "Racoon", "RedPanda",
		"Komodo", "BeardedDragon", "FireSalamander", "Gecko", "PenguinEmperor", "PenguinRoyal", "PenguinBlue",
	}.Select(pet => new KeyValuePair<string, SceneObject[]>("3D-Assets/Pets/" + pet + "_Prefab", Pet()))).Concat(GearModels())
		.Concat(CharacterModels.Select(name => new KeyValuePair<string, SceneObject[]>(CharacterModelPath + name, CharacterModel(name))))
		.ToDictionary(p => p.Key, p => p.Value);

	// The character models every paper doll lists (m_CharacterModelOverrides), one for each of the
	// cheat menu's overrides but None, built in place of the hero's own body when chosen.
	static IEnumerable<string> CharacterModels => System.Enum.GetNames(typeof(PlayerAppearanceData.CharacterModelOverride)).Skip(1);
	const string CharacterModelPath = "SceneTable/PaperDollMaker/m_CharacterModelOverrides/";
	static string CharacterModelOverrides => "PaperDollMaker.m_CharacterModelOverrides=" + string.Join(",", CharacterModels.Select(n => "@" + CharacterModelPath + n));

	// A character model: its character, the Animation holding the hero's clips, and the hands its
	// weapons follow.
	static SceneObject[] CharacterModel(string name)
	{
		return new[]
		{
			O("", "CharacterModelOverride", "Animation", "SkinnedMeshRenderer").S("CharacterModelOverride.m_Character=" + name, "CharacterModelOverride.m_Animation=@",
				"CharacterModelOverride.m_RightHandWeaponHolder=@RightHandEnd", "CharacterModelOverride.m_LeftHandWeaponHolder=@LeftHandEnd", "Animation.clips=" + HeroClips),
			O("RightHandEnd"), O("LeftHandEnd"),
		};
	}

	// A fighting pet: its body (collider, walker, fighter, AI) with the unit trigger sphere it sees
	// its foes through (AIDetection scales it to its range), and what it fights with and its model with
	// the clips it plays (PetFighter).
	static SceneObject[] Pet()
	{
		return new[]
		{
			O("", "CapsuleCollider", "Rigidbody", "NavigationAgentComponent", "PetCombatant", "AIDetection", "PetManager")
				.S("PetManager.m_Detection=@", "AIDetection.m_TriggerSphere=@Detection"),
			O("Detection", "SphereCollider", "TriggerSphere").S("SphereCollider.isTrigger=true", "SphereCollider.radius=1"),
		}.Concat(PetFighter("")).ToArray();
	}

	// A piece of armour: a skinned mesh with its Animation, which the doll merges and gives the body's
	// clips (a pet's harness plays the pet's).
	static SceneObject[] Armour()
	{
		return new[] { O("", "Animation", "SkinnedMeshRenderer") };
	}

	// A weapon: a mesh whose first child is the handle's end, and the locators the doll places it and
	// its enchantment glow by.
	static SceneObject[] Weapon()
	{
		return new[] { O("", "MeshRenderer"), O("handle_locator"), O("head_locator") };
	}

	// The clips the hero's body plays: idle, and the runner's run, sprint, jump and slide.
	const string HeroClips = "Idle,Runner-Run,Runner-FasterRun,Runner-Jump,Runner-Slide";

	static SceneObject[] Eyes()
	{
		return new[] { O("", "SkinnedMeshRenderer", "Animation").S("Animation.clips=" + HeroClips) };
	}

	static SceneObject[] Head(string model)
	{
		string spine = model + "/Root/Hips/Spine1/Spine2";
		var bones = new List<string> { model + "/Root", model + "/Root/Hips", model + "/Root/Hips/Spine1", spine };
		foreach (string side in new[] { "Left", "Right" })
		{
			string bone = spine + "/" + side + "Shoulder";
			bones.Add(bone);
			foreach (string next in new[] { "Arm", "ForeArm", "Hand", "HandEnd" })
				bones.Add(bone += "/" + side + next);
		}
		var objects = new List<SceneObject>
		{
			O("", "Animation", "SkinnedMeshRenderer").S("Animation.clips=" + HeroClips,
				"SkinnedMeshRenderer.bones=" + string.Join(",", bones.Select(b => "@" + b))),
		};
		objects.AddRange(bones.Select(b => O(b)));
		return objects.ToArray();
	}

	// A weapon skill's three phases, which the scripts retime from the weapon and the database
	// (MeleeWeaponSkill_2.SetSkillCoef and ReceiveOverrideDictionary, RangedWeaponSkill_2.ScaleAnimationSpeed):
	// the swing (the attack clip), the blow, and the recovery that ends the skill. Each phase calls
	// the script's steps named for it; the fighter gives the swing's and the hit's sounds.
	static SceneObject WeaponSkill(string path, string script, string swing, string blow, string recovery, params string[] settings)
	{
		string p = script + ".m_SkillPhases";
		string[] tags = { "Fore", "Process", "Back" }, steps = { swing, blow, recovery };
		var all = new List<string>();
		for (int i = 0; i < 3; i++)
			all.AddRange(new[] { p + "[" + i + "].m_PhaseTag=" + tags[i], p + "[" + i + "].m_MethodsToCallOnStart=" + steps[i],
				p + "[" + i + "].m_SoundsToPlay=", p + "[" + i + "].m_EffectsToSpawn=" });
		all.AddRange(new[] { p + "[0].m_Duration=0.8", p + "[0].m_InterruptAnimation=true", p + "[0].m_AnimationToPlay=attack",
			p + "[1].m_StartTime=0.4", p + "[2].m_StartTime=0.9", p + "[2].m_Duration=0.1",
			p + "[2].m_NotifySkillEnd=true", p + "[2].m_NotifyCooldown=true", p + "[2].m_CanInterruptSkill=true" });
		all.AddRange(settings);
		return O(path, script).S(all.ToArray());
	}

	// A melee weapon skill: the fighter turns to its target and swings; the blow hurts every foe in
	// reach in front of it (CheckDamage).
	static SceneObject MeleeSkill(string path, params string[] settings)
	{
		return WeaponSkill(path, "MeleeWeaponSkill_2", "PlayerFaceTarget,SwitchToMelee,SetWeaponAnimation,CheckSoundDelay", "CheckDamage", "",
			new[] { "MeleeWeaponSkill_2.m_AttackRange=1.5", "MeleeWeaponSkill_2.m_AngleOfEffect=120" }.Concat(settings).ToArray());
	}

	// A bow or crossbow shot: the fighter aims and draws, the arrow flies, the melee weapon comes back.
	static SceneObject RangedSkill(string path)
	{
		return WeaponSkill(path, "RangedWeaponSkill_2", "RotateToTargetPosition,SwitchToRange,ScaleAnimationSpeed", "CreateProjectile", "SwitchToMelee");
	}

	static SceneObject[] HealthBar()
	{
		return new[]
		{
			O("", "scrGui_BarGraph").S("scrGui_BarGraph.guiBar=@Bar", "scrGui_BarGraph.headingLabel=@Heading", "scrGui_BarGraph.valueLabel=@Value"),
			O("Heading", "UILabel"), O("Value", "UILabel"),
			O("Bar", "UISlider").S("UISlider.foreground=@Bar/Foreground"), O("Bar/Foreground", "UIFilledSprite"),
			O("1-skull"), O("2-skull"), O("3-skull"), O("4-boss"),
		};
	}

	// An enemy: its body (collider, walker, fighter, AI), and the selection ring round its feet
	// whose cylinder is what a click on the enemy hits (layer EnemyClickable); both stand on its feet.
	static SceneObject[] Enemy()
	{
		const string ring = "util_selectionRing_prefab";
		return new[]
		{
			// It plays its clips (its bite the attack clip) through its animation manager, and shows
			// where it is heading to its chasers (PositionPredictor). Its size, tainted and (as it
			// fades on its defeat) freed, is its model's own; no one has struck it yet. Its body's
			// capsule is raised by half its height, so that its bottom is at the feet.
			O("", "CapsuleCollider", "Rigidbody", "NavigationAgentComponent", "UnitController", "Combatant", "AIDetection", "AIManager", "AIController",
				"EnemyDatabaseManager", "CombatantSoundManager", "AnimationManager", "PositionPredictor").S("CapsuleCollider.center=0,1,0", "AIManager.m_SelectionRing=@" + ring, "AIManager.m_Detection=@",
				"AIDetection.m_TriggerSphere=@Detection", "Combatant.m_AnimManager=@", "AIManager.m_AnimationManager=@", "AnimationManager.m_AttackAnimations=attack",
				"AIManager.m_BileUnitScale=1", "AIManager.m_NormalUnitScale=1", "AIManager.m_LastAttackedBy="),
			// What the enemy sees: a trigger sphere round it (AIDetection sizes it to its range).
			O("Detection", "SphereCollider", "TriggerSphere").S("SphereCollider.isTrigger=true"),
			O("Body", "SkinnedMeshRenderer", "Animation").S("Animation.clips=idle,walk,run,attack,hit,death"),
			O(ring + "/Cylinder", "CapsuleCollider", "SelectionRingID").L("EnemyClickable").S("CapsuleCollider.center=0,1,0", "SelectionRingID.m_Combatant=@"),
			O(ring + "/util_selectionRing/circle", "MeshRenderer"), O(ring + "/util_selectionRing/glow1", "MeshRenderer"),
			O(ring + "/util_selectionRing/glow2", "MeshRenderer"),
		};
	}

	static SceneObject[] Unattacked(SceneObject[] enemy)
	{
		enemy[0].S(enemy[0].Settings.Append("AIManager.m_LastAttackedBy=").ToArray());
		return enemy;
	}

	static SceneObject[] Hair()
	{
		return new[] { O("", "SkinnedMeshRenderer", "Animation").S("Animation.clips=idle") };
	}

	/// <summary>Fills the placeholder prefab at a Resources path, as the asset would hold it.</summary>
	public static void BuildPrefab(string path, GameObject prefab)
	{
		if (!Prefabs.TryGetValue(path, out SceneObject[] objects))
			return;
		var byPath = new Dictionary<string, GameObject> { { "", prefab } };
		var listed = new List<Component>();
		foreach (SceneObject o in objects)
		{
			GameObject go = PrefabPart(o.Name, byPath);
			if (o.Tag != null)
				go.tag = o.Tag;
			if (o.Layer != null)
				go.layer = LayerMask.NameToLayer(o.Layer);
			foreach (string typeName in o.Components)
				listed.Add(go.AddComponent(TypeOf(typeName)));
		}
		foreach (SceneObject o in objects)
			foreach (string setting in o.Settings)
				Set(byPath[o.Name], setting, byPath);
		foreach (Component c in listed)
			Wire(c, FillDepth, listed);
		foreach (SceneObject o in objects)
			if (o.Inactive)
				byPath[o.Name].SetActive(false);
	}

	// A part of the prefab at a path under its root, made with its parents if new.
	static GameObject PrefabPart(string path, Dictionary<string, GameObject> byPath)
	{
		if (byPath.TryGetValue(path, out GameObject go))
			return go;
		int slash = path.LastIndexOf('/');
		go = new GameObject(path.Substring(slash + 1));
		go.transform.parent = PrefabPart(slash < 0 ? "" : path.Substring(0, slash), byPath).transform;
		byPath[path] = go;
		return go;
	}
}
