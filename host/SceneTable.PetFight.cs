// The scene table's data for a pet's fight as the player sees it: the pet's own body and the clips it
// plays (PetFighter adds it to each fighting pet), and the figures that rise from a fighter whose
// health changes (added to the dungeon and the treasure room in SceneTable.Scenes.cs).
public static partial class SceneTable
{
	// A fighting pet's body (its object at the path; "" for a prefab's root): on the hero's layer, as
	// he is (the code keeps the hero's side on one layer); its model with the clips it plays (its bite
	// the attack clip, as its weapon skill and GetOverHereSkill_g name it), through its own animation
	// manager, which its fighter and its AI both drive (not the hero's, the scene's other one).
	static SceneObject[] PetBody(string pet)
	{
		string body = pet.Length == 0 ? "Body" : pet + "/Body";
		return new[]
		{
			O(pet, "AnimationManager").L("Player").S("PetCombatant.m_AnimManager=@" + pet, "PetManager.m_AnimationManager=@" + pet,
				"PetManager.m_CapsuleCollider=@" + pet, "AnimationManager.m_AttackAnimations=attack", "AnimationManager.m_IdleAnimation=idle",
				"AnimationManager.m_RunAnimation=run", "AnimationManager.m_Model=@" + body, "PetManager.m_BodyMesh=@" + body + ":SkinnedMeshRenderer"),
			O(body, "SkinnedMeshRenderer", "Animation").S("Animation.clips=idle,run,attack"),
		};
	}

	// The figures of health lost or gained that bounce or float from a fighter (Combatant's health
	// changes; "CRITICAL!", "Immune!" and the conditions taken too): PopupTextManager's ring of copies
	// of its popup, a label (PopupText) shown for a moment where the fighter stands.
	static SceneObject[] DamagePopups()
	{
		const string popup = "prefab.PopupText";
		return new[]
		{
			O("PopupTextManager", "PopupTextManager").S("PopupTextManager.m_PopupTextPrefab=@" + popup),
			O(popup, "UILabel", "PopupText").S("PopupText.m_UILabel=@" + popup),
		};
	}
}
