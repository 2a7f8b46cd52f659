// The scene table's courtyard shops: the merchant's mystery box (the 3D view where the box opens
// and shows its reward), the barber and the dye shop that the merchant's buttons open.
using System.Linq;

public static partial class SceneTable
{
	static SceneObject[] CourtyardShops()
	{
		string m = "UI Root/ShadyMerchant/Merchant", box = "MysteryBox";
		return new[]
		{
			// The box's own camera with the box (its opening animation), the particles and the place
			// of the reward, shown by the box's sequence while the UI camera is off.
			O(m).S("MerchantScript.m_MysteryBoxRootCamera=@" + box, "MerchantScript.m_MysteryBoxAnimation=@" + box + "/Box",
				"MerchantScript.m_MysteryBoxParticles=@" + box + "/Particles", "MerchantScript.m_RewardParent=@" + box + "/RewardParent",
				"MerchantScript.m_NGUICamera=@UI Root/Camera"),
			O(box, "Camera").Off(),
			O(box + "/Box", "Animation").S("Animation.clips=Open"),
			O(box + "/Particles", "ParticleSystem"),
			O(box + "/RewardParent"),
			// The merchant's ways to the barber and the dye shop.
			O(m).S("MerchantScript.m_BarberParent=@UI Root/Barber", "MerchantScript.m_DyeShopParent=@UI Root/DyeShop"),
			Button(m + "/BarberButton", m, "GoToBarberShop"), Button(m + "/DyeShopButton", m, "GoToDyeShop"),
		}.Concat(ShopStage()).Concat(Barber()).Concat(DyeShop()).ToArray();
	}

	// The hero and his pet on a stage of their own, as the paper doll builds them from the hero's
	// data, with the barber's and the dye shop's cameras on them; shown by either shop.
	const string Stage = "ShopStage", StageDoll = Stage + "/PaperDoll";

	static SceneObject[] ShopStage()
	{
		string d = StageDoll;
		return new[]
		{
			O(Stage).Off(),
			O(d, "PaperDollMaker").S("PaperDollMaker.m_Parent=@" + Stage + "/Hero", "PaperDollMaker.m_PetParent=@" + Stage + "/PetParent",
				"PaperDollMaker.m_AnimationManager=@" + Stage + "/Hero/Animations", "PaperDollMaker.m_PlayerCamera=@" + Stage + "/DollCamera",
				"PaperDollMaker.m_LeftArmPieces=@" + d + "/LeftArm,@" + d + "/LeftForearm", "PaperDollMaker.m_RightArmPieces=@" + d + "/RightArm,@" + d + "/RightForearm",
				"PaperDollMaker.m_LegPieces=@" + d + "/LeftLeg,@" + d + "/RightLeg", "PaperDollMaker.m_HandPieceL=@" + d + "/LeftHand", "PaperDollMaker.m_HandPieceR=@" + d + "/RightHand",
				"PaperDollMaker.m_Combiner=@" + d + "/Combiner", "PaperDollMaker.m_WeaponHolders=@" + d + "/WeaponHolder",
				"PaperDollMaker.m_WeaponHolderLEFT=@" + d + "/WeaponHolderLeft", "PaperDollMaker.m_IdleAnimationForArmourRepair=Idle", "PaperDollMaker.m_Combatant=",
				"PaperDollMaker.m_DyeShopScript=@UI Root/DyeShop", CharacterModelOverrides),
			// The bare body's pieces (skinned meshes the skin texture colours).
			O(d + "/LeftArm", "SkinnedMeshRenderer"), O(d + "/LeftForearm", "SkinnedMeshRenderer"), O(d + "/RightArm", "SkinnedMeshRenderer"),
			O(d + "/RightForearm", "SkinnedMeshRenderer"), O(d + "/LeftLeg", "SkinnedMeshRenderer"), O(d + "/RightLeg", "SkinnedMeshRenderer"),
			O(d + "/LeftHand", "SkinnedMeshRenderer"), O(d + "/RightHand", "SkinnedMeshRenderer"),
			O(d + "/Combiner", "SkinnedSingleMeshCombiner"), O(d + "/WeaponHolder", "scrFollower_Transform"), O(d + "/WeaponHolderLeft", "scrFollower_Transform"),
			// The dye shop's customer turns the hero round by dragging him.
			O(Stage + "/Hero", "CapsuleCollider", "RotateAvatar"), O(Stage + "/Hero/Animations", "AnimationManager"),
			O(Stage + "/PetParent"),
			O(Stage + "/DollCamera", "Camera").Off(), O(Stage + "/BarberCamera", "Camera").Off(), O(Stage + "/DyeShopCamera", "Camera").Off(),
		};
	}

	// The barber: the hero's hair style (the customiser's styles for his gender) and colour, each
	// to the next or the one before, its price in tokens, buy or cancel; "not enough tokens" with
	// its button (which the code points back at the barber).
	static SceneObject[] Barber()
	{
		string b = "UI Root/Barber";
		return new[]
		{
			O(b, "BarberScript").Off().S("BarberScript.m_MerchantParent=@UI Root/ShadyMerchant", "BarberScript.m_PlayerPetParent=@" + Stage,
				"BarberScript.m_BarberCamera=@" + Stage + "/BarberCamera", "BarberScript.m_PaperDollRef=@" + StageDoll, "BarberScript.m_CostLabel=@" + b + "/CostLabel",
				"BarberScript.m_MaleHairStylePaths=AvatarCreator/HairStyle/M_hair1_prefab,AvatarCreator/HairStyle/M_hair2_prefab",
				"BarberScript.m_FemaleHairStylePaths=AvatarCreator/HairStyle/F_hair1_prefab,AvatarCreator/HairStyle/F_hair2_prefab",
				"BarberScript.m_HairColourPaths=" + Textures("HairColour/hairStraight_0", 3),
				"BarberScript.m_NotEnoughTokensPopup=@" + b + "/NotEnoughTokens", "BarberScript.m_PlayerParent=@" + Stage + "/Hero",
				"BarberScript.m_PetParent=@" + Stage + "/PetParent"),
			O(b + "/CostLabel", "UILabel"),
			Button(b + "/NextHairStyleButton", b, "ChangeHairStyle"), Button(b + "/PrevHairStyleButton", b, "PrevHairStyle"),
			Button(b + "/NextHairColourButton", b, "ChangeHairColour"), Button(b + "/PrevHairColourButton", b, "PrevHairColour"),
			Button(b + "/BuyHairButton", b, "BuyHairChanges"), Button(b + "/CancelHairButton", b, "CancelHairChanges"),
			O(b + "/NotEnoughTokens").Off(), O(b + "/NotEnoughTokens/NotEnoughTokensOkayButton", "UIButtonMessage").L("NGUI"),
		};
	}

	// The dye shop: a slot for each dyeable piece the hero wears (chest, hands, legs, feet, melee and
	// ranged weapon) and a button for each dye colour (those DyeShopScript.GetColour knows), the price in gold, buy (enabled only when the
	// change can be bought) or cancel, and "not enough gold" with its button.
	static SceneObject[] DyeShop()
	{
		string s = "UI Root/DyeShop";
		string[] slots = { "CHEST", "HANDS", "LEGS", "FEET", "WEAPON", "RANGED_WEAPON" };
		string[] colours = { "RED", "BLUE", "GREEN", "YELLOW", "CYAN", "PINK", "WHITE", "BLACK", "BROWN", "PURPLE" };
		return new[]
		{
			O(s, "DyeShopScript").Off().S(new[] { "DyeShopScript.m_MerchantParent=@UI Root/ShadyMerchant", "DyeShopScript.m_PlayerPetParent=@" + Stage,
				"DyeShopScript.m_DyeShopCamera=@" + Stage + "/DyeShopCamera", "DyeShopScript.m_RotateAvatar=@" + Stage + "/Hero",
				"DyeShopScript.m_PaperDollRef=@" + StageDoll, "DyeShopScript.m_BuyButton=@" + s + "/BuyDyeButton", "DyeShopScript.m_CostLabel=@" + s + "/CostLabel",
				"DyeShopScript.m_DyeButtons=" + string.Join(",", colours.Select(c => "@" + s + "/Dyes/Dye" + c)),
				"DyeShopScript.m_DyeButtonBlocker=@" + s + "/Dyes/DyeButtonBlocker",
				"DyeShopScript.m_NotEnoughTokensPopup=@" + s + "/NotEnoughGold", "DyeShopScript.m_PlayerParent=@" + Stage + "/Hero",
				"DyeShopScript.m_PetParent=@" + Stage + "/PetParent", "DyeShopScript.m_DyeLockedPopupBackground=@" + s + "/DyeLockedPopup",
				"DyeShopScript.m_DyeLockedPopupLabel=@" + s + "/DyeLockedPopup/Label" }
				.Concat(slots.Select((slot, i) => "DyeShopScript.m_DyeShopSlots[" + i + "].m_Button=@" + s + "/Slot" + slot)).ToArray()),
			O(s + "/CostLabel", "UILabel"),
			// The message a colour not in the bag shows (the shop turns it on and fades it out).
			O(s + "/DyeLockedPopup", "UISprite"), O(s + "/DyeLockedPopup/Label", "UILabel").S("UILabel.text=You don't have this dye yet."),
			O(s + "/BuyDyeButton", "BoxCollider", "UIButton", "UIButtonMessage").L("NGUI").S("UIButtonMessage.target=@" + s, "UIButtonMessage.functionName=BuyDyeChanges"),
			Button(s + "/CancelDyeButton", s, "CancelDyeChanges"),
			O(s + "/NotEnoughGold").Off(), O(s + "/NotEnoughGold/NotEnoughGoldOkayButton", "UIButtonMessage").L("NGUI"),
			// The colours sit below the slots; while no slot is chosen the blocker in front of them
			// takes their clicks.
			O(s + "/Dyes").S("Transform.localPosition=0,-200,0"),
			O(s + "/Dyes/DyeButtonBlocker", "BoxCollider").L("NGUI").S("Transform.localPosition=0,0,-1", "BoxCollider.size=10,10,1"),
		}.Concat(slots.Select(slot => O(s + "/Slot" + slot, "BoxCollider", "DyeEqSlot").L("NGUI").S("DyeEqSlot.m_Slot=" + slot, "DyeEqSlot.m_DyeShop=@" + s)))
		.Concat(colours.Select(c => O(s + "/Dyes/Dye" + c, "BoxCollider", "DyeColourButton").L("NGUI").S("DyeColourButton.m_DyeColour=" + c,
			"DyeColourButton.m_DyeShop=@" + s, "DyeColourButton.m_LockedSprite=@" + s + "/Dyes/Dye" + c + "/Locked"))
			.SelectMany(o => new[] { o, O(o.Name + "/Locked", "UISprite") })).ToArray();
	}
}
