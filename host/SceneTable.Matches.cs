// Scene-table data: the item tooltip's panels, the quest board's "not enough coins" panel, and the match levels (sides, bases, the versus end screen).
using System.Collections.Generic;
using System.Linq;

public static partial class SceneTable
{
	// The item tooltip's panels, each kind under the parent the tooltip shows and hides: a hovered
	// weapon or armour compared with the one worn (two panels, as HoverTooltip.InitEqItem fills them),
	// or alone when it is the one worn; a general item; a skill.
	static SceneObject[] HoverTooltipPanels(string p)
	{
		return new[]
		{
			O(p).S("HoverTooltip.m_WeaponsHoverParent=@" + p + "/Weapons", "HoverTooltip.m_WeaponHovers=@" + p + "/Weapons/Weapon0,@" + p + "/Weapons/Weapon1",
				"HoverTooltip.m_ArmourHoverParent=@" + p + "/Armour", "HoverTooltip.m_ArmourHovers=@" + p + "/Armour/Armour0,@" + p + "/Armour/Armour1",
				"HoverTooltip.m_SingleWeaponsHoverParent=@" + p + "/SingleWeapon", "HoverTooltip.m_SingleWeaponHover=@" + p + "/SingleWeapon/Weapon",
				"HoverTooltip.m_SingleArmourHoverParent=@" + p + "/SingleArmour", "HoverTooltip.m_SingleArmourHover=@" + p + "/SingleArmour/Armour",
				"HoverTooltip.m_GeneralItemsHoverParent=@" + p + "/GeneralItem", "HoverTooltip.m_GeneralItemHover=@" + p + "/GeneralItem/Item",
				"HoverTooltip.m_SkillHoverParent=@" + p + "/Skill", "HoverTooltip.m_SkillHover=@" + p + "/Skill/Skill"),
			O(p + "/Weapons").Off(), O(p + "/Weapons/Weapon0", "WeaponGUIStats"), O(p + "/Weapons/Weapon1", "WeaponGUIStats"),
			O(p + "/Armour").Off(),
			O(p + "/SingleWeapon").Off(), O(p + "/SingleWeapon/Weapon", "WeaponGUIStats"),
			O(p + "/SingleArmour").Off(),
			O(p + "/GeneralItem").Off(), O(p + "/GeneralItem/Item", "ItemGUIStats"),
			O(p + "/Skill").Off(), O(p + "/Skill/Skill", "SkillGUIStats"),
		}.Concat(new[] { "/Armour/Armour0", "/Armour/Armour1", "/SingleArmour/Armour" }.SelectMany(a => ArmourStats(p + a))).ToArray();
	}

	// The quest board's "not enough coins" panel, beside its quest popup (which closes a frame after
	// showing it), as the merchant's is beside his item popup.
	static SceneObject[] QuestBoardNotEnoughCoins(string root)
	{
		string popup = root + "/QuestPopup", poor = root + "/NotEnoughCoins";
		return new[]
		{
			O(popup).S("PopupDisplay.m_NotEnoughQuestPanel=@" + poor, "PopupDisplay.m_NotEnoughGoldParent=@" + poor + "/Gold",
				"PopupDisplay.m_NotEnoughTokensParent=@" + poor + "/Tokens"),
			O(poor, "UIPanel").Off(), O(poor + "/Gold"), O(poor + "/Tokens"),
		};
	}

	// A match's room manager opens a friends list only from a button neither match scene holds:
	// the scene leaves its reference unset (a list made for it would have no slots or labels).
	static SceneObject NoFriendsList(string manager)
	{
		return O("MultiplayerRoomManager").S(manager + ".m_FriendsListGUI=");
	}

	// A battle unit's side (its prefab's allegiance): 0 the Greencloaks', 1 the Conquerors'.
	static SceneObject[] Side(SceneObject[] enemy, int allegiance)
	{
		enemy[0].S(enemy[0].Settings.Append("Combatant.m_Allegiance=" + allegiance).ToArray());
		// Its ring's colour, friend or foe, goes on the ring's own renderer ("circle", which the
		// ring's script finds when its reference is left unset).
		SceneObject ring = enemy.First(o => o.Name.EndsWith("/Cylinder"));
		ring.S(ring.Settings.Concat(new[] { "SelectionRingID.m_Ring=", "SelectionRingID.m_Pointer=" }).ToArray());
		return enemy;
	}

	// The battle's two bases, towers of the room manager as the path towers are (it registers them
	// with the match, so a fall is told to all), with a tower's health (AnD_RoomManager.TOWER_DEFAULT_HEALTH):
	// each on its side, seeing its attackers through a trigger sphere, struck down by the other side's units.
	static SceneObject[] BattleBases()
	{
		var objects = new List<SceneObject>
		{
			O("MultiplayerRoomManager").S("AnD_RoomManager.m_Towers=@Bases/Greencloak,@Bases/Conqueror," + string.Join(",", PathTowers.Select(t => "@" + t)), "AnD_RoomManager.m_MainCamera=@Main Camera"),
			// The camera follows the hero, and at the end the base that fell.
			O("Main Camera", "scrFollower_TransformOffset").S("Transform.eulerAngles=55,0,0", "scrFollower_TransformOffset.offset=0,12,-8.5"),
			O("MultiplayerSceneHelper").S("MultiplayerSceneHelper.m_CameraFollowTransform=@Main Camera"),
			// The heroes' health bars (as the raid's), and where each side's fallen heroes wait to
			// be revived, behind their base.
			O("MultiplayerRoomManager").S("AnD_RoomManager.m_HealthBarParents=" + string.Join(",", Enumerable.Range(0, 4).Select(i => "@UI Root/HealthBars/Place" + i)),
				"AnD_RoomManager.m_PlayerHealthBars=" + string.Join(",", Enumerable.Range(0, 4).Select(i => "@UI Root/HealthBars/Place" + i + "/Bar")),
				"AnD_RoomManager.m_DeadSpawnPoints=" + string.Join(",", Enumerable.Range(1, 4).Select(i => "@DeadZone/Greencloak" + i)),
				"AnD_RoomManager.m_CQDeadSpawnPoints=" + string.Join(",", Enumerable.Range(1, 4).Select(i => "@DeadZone/Conqueror" + i))),
		};
		objects.AddRange(RaidHealthBars());
		for (int i = 1; i <= 4; i++)
		{
			objects.Add(O("DeadZone/Greencloak" + i).S("Transform.position=" + (2 * i - 5) + ",0,-19"));
			objects.Add(O("DeadZone/Conqueror" + i).S("Transform.position=" + (2 * i - 5) + ",0,19"));
		}
		foreach (string side in new[] { "Greencloak", "Conqueror" })
		{
			string b = "Bases/" + side;
			objects.Add(O(b, "Rigidbody", "AIDetection").S("Rigidbody.isKinematic=true", "Combatant.m_Allegiance=" + (side == "Greencloak" ? 0 : 1), "AIDetection.m_TriggerSphere=@" + b + "/Detection",
				"Combatant.m_MaxHealth=21250", "Combatant.m_CurrentHealth=21250", "Combatant.m_LocalMaxHealth=21250", "Combatant.m_LocalCurrentHealth=21250",
				"Combatant.m_HealthBarParent=@" + b + "/HealthBar/Parent", "Combatant.m_AnimManager=@" + b + "/Model"));
			objects.Add(TowerModel(b));
			objects.AddRange(TowerRing(b));
			objects.Add(O(b + "/Detection", "SphereCollider", "TriggerSphere").S("SphereCollider.isTrigger=true"));
			// Its health bar's place: the set-up centres the place's holder on the base (a bar's
			// place straight under the base would move the base itself to the middle of the field).
			objects.Add(O(b + "/HealthBar/Parent"));
		}
		return objects.ToArray();
	}

	// The battle's end screen: the room's battle stats, and the victory or defeat window (shown by
	// its code) with the rewards of the round, a tile each, and the skill a level gained brings (its
	// SkillRewardsManager, as the raid's menu has).
	static SceneObject[] VersusEndScreen(string root)
	{
		string w = root + "/VictoryOrDefeat", p = w + "/Window", tile = "prefab.VersusRewardTile";
		return new[]
		{
			O(root).S("AnDWinScreenManager.m_VictoryOrDefeatManager=@" + w, "AnDWinScreenManager.m_BattleStatManager=@MultiplayerRoomManager"),
			O(w, "AnDVictoryOrDefeatmanager", "SkillRewardsManager").S("AnDVictoryOrDefeatmanager.m_Parent=@" + p, "AnDVictoryOrDefeatmanager.m_VictoryGroup=@" + p + "/Victory",
				"AnDVictoryOrDefeatmanager.m_DefeatGroup=@" + p + "/Defeat", "AnDVictoryOrDefeatmanager.m_RewardGrid=@" + p + "/Rewards",
				"AnDVictoryOrDefeatmanager.m_RewardPrefab=@" + tile),
			O(p).Off(), O(p + "/Victory"), O(p + "/Defeat"), O(p + "/Rewards", "UIGrid"),
			// The battle stats: a row for each of the room's four heroes (kills, award).
			O("MultiplayerRoomManager").S("AnDBattleStatManager.m_Parent=@" + root + "/BattleStats",
				"AnDBattleStatManager.m_PlayerUI=" + string.Join(",", Enumerable.Range(0, 4).Select(i => "@" + root + "/BattleStats/Player" + i))),
			O(root + "/BattleStats").Off(), O(root + "/BattleStats/Player0", "WinScreenPlayer"), O(root + "/BattleStats/Player1", "WinScreenPlayer"),
			O(root + "/BattleStats/Player2", "WinScreenPlayer"), O(root + "/BattleStats/Player3", "WinScreenPlayer"),
			O(tile, "QuestRewardItem").S("QuestRewardItem.m_Background=@" + tile + "/Background"), O(tile + "/Background", "UISprite"),
		};
	}

	// The raid's two sections' bounds along z (the raid manager's restrictions, which keep the heroes
	// and their pets in the wave's section): each from 2 units behind its heroes' places to 2 past
	// its enemies' spawn point.
	static SceneObject[] RaidSectionBounds()
	{
		var objects = new List<SceneObject>
		{
			O("MultiplayerRoomManager").S("MultiplayerRoomManager.m_SectionMinimumZRestriction=@Section0/MinimumZ,@Section1/MinimumZ",
				"MultiplayerRoomManager.m_SectionMaximumZRestriction=@Section0/MaximumZ,@Section1/MaximumZ"),
		};
		for (int i = 0; i < 2; i++)
		{
			objects.Add(O("Section" + i + "/MinimumZ").S("Transform.localPosition=0,0,0"));
			objects.Add(O("Section" + i + "/MaximumZ").S("Transform.localPosition=0,0,12"));
		}
		return objects.ToArray();
	}

	// The raid's dead zone, behind the first section: where the heroes are spawned and wait before
	// the first wave, and where a fallen hero waits to be revived (the scene helper's spawn
	// positions, a place for each of the room's four heroes), bounded along z by the room manager's
	// dead-zone restriction, short of the first section.
	static SceneObject[] RaidDeadZone()
	{
		var objects = new List<SceneObject>
		{
			O("MultiplayerSceneHelper").S("MultiplayerSceneHelper.m_PlayerSpawnPositions=" + string.Join(",", Enumerable.Range(0, 4).Select(i => "@DeadZone/Hero" + i))),
			O("MultiplayerRoomManager").S("MultiplayerRoomManager.m_DeadZoneMaximumZRestriction=@DeadZone/MaximumZ"),
			O("DeadZone/MaximumZ").S("Transform.position=0,0,-4"),
		};
		for (int i = 0; i < 4; i++)
			objects.Add(O("DeadZone/Hero" + i).S("Transform.position=" + (2 * i - 3) + ",0,-6"));
		return objects.ToArray();
	}

	// A match level's ground, walkable: a box on the ground layer (where the hero's click sends him)
	// over its path grid, which starts at the ground's own place (columns along x, rows along z).
	static SceneObject MatchGround(int columns, int rows)
	{
		return O("Ground", "BoxCollider").L("Ground").S("BoxCollider.center=" + columns / 2 + ",-0.5," + rows / 2, "BoxCollider.size=" + columns + ",1," + rows);
	}
}
