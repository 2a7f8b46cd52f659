// Scene-table data: the battle's path towers (AnD_RoomManager's towers of each side's short and long
// path), which shoot the other side's units marching past them on their way to the base.
using System.Collections.Generic;
using System.Linq;

public static partial class SceneTable
{
	// A tower for each side's half of each path (the short path straight across at x 0, the long one
	// round by the side at x 8), beside it, about halfway between the field's middle and the side's base.
	static string[] PathTowers => new[] { "Towers/GreencloakShort", "Towers/GreencloakLong", "Towers/ConquerorShort", "Towers/ConquerorLong" };

	static SceneObject[] BattleTowers()
	{
		var objects = new List<SceneObject>
		{
			O("MultiplayerRoomManager").S("AnD_RoomManager.m_ShortPathGCTowers=@Towers/GreencloakShort", "AnD_RoomManager.m_LongPathGCTowers=@Towers/GreencloakLong",
				"AnD_RoomManager.m_ShortPathConqTowers=@Towers/ConquerorShort", "AnD_RoomManager.m_LongPathConqTowers=@Towers/ConquerorLong",
				"AnD_RoomManager.m_DeadTowerPrefab=@prefab.DeadTower"),
			// The skulls left where a tower fell.
			O("Towers"), O("prefab.DeadTower"),
			// A tower's shot: an arrow that follows the unit aimed at (its hit the skill's attack, of
			// the tower's damage), drawn as the arrow effect it carries.
			O("prefab.TowerArrow", "FollowTargetRangedSkillInstance", "MeshRenderer"),
			O("prefab.TowerArrowEffect", "MeshRenderer"),
		};
		foreach (string tower in PathTowers)
		{
			bool greencloak = tower.Contains("Greencloak");
			string x = tower.EndsWith("Short") ? "-2" : "6", z = greencloak ? "-7" : "7";
			// It stands (kinematic), sees the units coming through its trigger sphere, and shoots the
			// nearest foe in reach with its skill (RangedAttackBehaviour); its health bar's place under
			// a holder, as the bases'; its icons (normal, attacked, fallen) under a holder that stays
			// shown where it stood when it falls.
			objects.Add(O(tower, "CapsuleCollider", "Rigidbody", "NavigationAgentComponent", "TowerCombatant", "AIDetection", "AIManager", "RangedAttackBehaviour").S(
				"Transform.position=" + x + ",0," + z, "Rigidbody.isKinematic=true", "Combatant.m_Allegiance=" + (greencloak ? 0 : 1),
				"Combatant.m_MaxHealth=21250", "Combatant.m_CurrentHealth=21250", "Combatant.m_LocalMaxHealth=21250", "Combatant.m_LocalCurrentHealth=21250",
				"Combatant.m_HealthBarParent=@" + tower + "/HealthBar/Parent", "Combatant.m_RangedWeaponSkills=@" + tower + "/Bow",
				"AIDetection.m_TriggerSphere=@" + tower + "/Detection",
				"AIManager.m_Combatant=@" + tower + ":TowerCombatant", "AIManager.m_Detection=@" + tower, "AIManager.m_Behaviours=@" + tower + ":RangedAttackBehaviour",
				"AIManager.m_PathAgent=@" + tower + ":PathAgentComponent", "AIManager.m_NavigationAgent=@" + tower, "AIManager.m_SteeringAgent=@" + tower + ":SteeringAgentComponent",
				"AIManager.m_AnimationManager=@" + tower + "/Model", "Combatant.m_AnimManager=@" + tower + "/Model",
				"Combatant.m_NavAgent=@" + tower, "Combatant.m_SteeringAgent=@" + tower + ":SteeringAgentComponent", "Combatant.m_RigidBody=@" + tower,
				"AIManager.m_SelectionRing=@" + tower + "/util_selectionRing_prefab", "AIManager.m_BileUnitScale=1", "AIManager.m_NormalUnitScale=1", "AIManager.m_LastAttackedBy=",
				"RangedAttackBehaviour.m_SkillTag=TowerShot",
				"TowerCombatant.m_IconNormal=@" + tower + "/Icons/Normal", "TowerCombatant.m_IconAttacked=@" + tower + "/Icons/Attacked", "TowerCombatant.m_IconDead=@" + tower + "/Icons/Dead"));
			objects.Add(O(tower + "/Detection", "SphereCollider", "TriggerSphere").S("SphereCollider.isTrigger=true"));
			objects.Add(TowerModel(tower));
			objects.AddRange(TowerRing(tower));
			objects.Add(O(tower + "/HealthBar/Parent"));
			objects.Add(O(tower + "/Icons"));
			objects.Add(O(tower + "/Icons/Normal", "UISprite"));
			objects.Add(O(tower + "/Icons/Attacked", "UISprite").Off());
			objects.Add(O(tower + "/Icons/Dead", "UISprite").Off());
			// Its bow: it turns to the foe and the arrow flies.
			objects.Add(WeaponSkill(tower + "/Bow", "RangedWeaponSkill_2", "RotateToTargetPosition", "CreateProjectile", "", "RangedWeaponSkill_2.m_SkillTag=TowerShot",
				"RangedWeaponSkill_2.m_PrefabToInstantiate=@prefab.TowerArrow", "RangedWeaponSkill_2.m_PlayerArrowEffectPrefab=@prefab.TowerArrowEffect",
				"RangedWeaponSkill_2.m_SkillPhases[0].m_InterruptAnimation=false"));
		}
		return objects.ToArray();
	}

	// A tower's selection ring (the bases' too), round its foot: a click on it (layer EnemyClickable)
	// sends the hero at the tower; coloured friend or foe by the tower's own renderer ("circle").
	static SceneObject[] TowerRing(string tower)
	{
		string ring = tower + "/util_selectionRing_prefab";
		return new[]
		{
			O(ring + "/Cylinder", "CapsuleCollider", "SelectionRingID").L("EnemyClickable").S("SelectionRingID.m_Combatant=@" + tower, "SelectionRingID.m_Ring=", "SelectionRingID.m_Pointer="),
			O(ring + "/util_selectionRing/circle", "MeshRenderer"), O(ring + "/util_selectionRing/glow1", "MeshRenderer"), O(ring + "/util_selectionRing/glow2", "MeshRenderer"),
		};
	}

	// A tower's model (the bases' too), playing its clips through its animation manager.
	static SceneObject TowerModel(string tower)
	{
		return O(tower + "/Model", "Animation", "AnimationManager").S("Animation.clips=idle,attack", "AnimationManager.m_AttackAnimations=attack");
	}
}
