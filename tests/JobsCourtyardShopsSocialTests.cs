// Job tests: the courtyard's merchant (mystery box, barber, dye shop), its friends panel between two
// accounts and its first-visit hints, from the start.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsCourtyardShopsSocialTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public JobsCourtyardShopsSocialTests(GameServerFixture server)
	{
		m_Server = server;
	}

	// A guest's new hero in the town (spawned in the private council), saved as the tutorial's end has it.
	static void GuestInTown()
	{
		Journey.CreateCharacter();
		Assert.True(World.StepUntil(() => !LoadingScreen.IsLoadingScreenActive, 300), "the tutorial never finished loading");
		Journey.Do("scene scGreenCloak_Courtyard");
		Journey.HeroInTown();
		PersistentPlayerData.m_PlayerData.m_LoadedFromServer = true;
	}

	// The town's merchant button: the merchant's screen, once the hero is at his stall.
	static void ToMerchant()
	{
		Journey.Do("click MerchantButton");
		Assert.True(World.StepUntil(() => Journey.OnScreen("ShadyMerchant/Merchant"), 120), "the merchant never opened");
	}

	static string Label(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void MysteryBoxChargesItsPriceOpensAndPutsItsItemInTheBag()
	{
		Fresh.Start(() =>
		{
			GuestInTown();
			PlayerBaseCombatData combat = PersistentPlayerData.m_PlayerData.m_PlayerCombat;
			combat.AddGold(100);
			int items = adv_InventoryManager.m_InventManager.NumItems();
			ToMerchant();
			Journey.Do("click OthersButton");
			MerchantItemDisplay box = null;
			Assert.True(World.StepUntil(() => (box = Object.FindObjectsOfType<MerchantItemDisplay>().FirstOrDefault(t => t.m_Item.m_ItemTag == MerchantScript.MYSTERY_BOX_TAG)) != null, 60));
			int price = box.m_Item.m_ItemValueBuy;
			UICamera.SimulateClick(box.gameObject);
			Journey.Do("click PopupAcceptButton");

			Assert.Equal(100 - price, combat.GetGold());
			Assert.Equal(items + 1, adv_InventoryManager.m_InventManager.NumItems());
			// The box's own view opens (the UI hidden meanwhile), then closes to the merchant.
			Assert.True(World.StepUntil(() => Journey.OnScreen("MysteryBox/RewardParent"), 90), "the box never showed its reward");
			Assert.True(World.StepUntil(() => !Journey.OnScreen("MysteryBox") && Journey.OnScreen("UI Root/Camera"), 150), "the box never closed");
			Assert.StartsWith("Inside you've found", Label("ItemPopup/m_Description"));
			// Its message closed, the merchant's tabs and list, hidden with his popup, are back.
			Journey.Do("click PopupAcceptButton");
			Assert.True(Journey.OnScreen("Merchant/Tabs") && Journey.OnScreen("Merchant/Items"), "the tabs or the list never came back");
		});
	}

	[Fact]
	public void BarberChargesTokensForANewHairStyleAndKeepsIt()
	{
		Fresh.Start(() =>
		{
			GuestInTown();
			PlayerBaseCombatData combat = PersistentPlayerData.m_PlayerData.m_PlayerCombat;
			combat.AddGreenheartTokens(3);
			string hair = PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairstyle;
			ToMerchant();
			Journey.Do("click BarberButton");
			Journey.Do("click NextHairStyleButton");
			Assert.Equal("2", Label("Barber/CostLabel"));

			Journey.Do("click BuyHairButton");
			Assert.Equal(1, combat.GetGreenheartTokens());
			Assert.NotEqual(hair, PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairstyle);
			Assert.False(Journey.OnScreen("Barber"));
			Assert.True(Journey.OnScreen("ShadyMerchant/Merchant"));
		});
	}

	[Fact]
	public void DyeShopChargesGoldAndDyesTheChosenPiece()
	{
		Fresh.Start(() =>
		{
			GuestInTown();
			// Rare gloves worn (as the armoury equips loot) and a dye in the bag (as a quest's reward
			// gives it), and the gold of a quest.
			PlayerData data = PersistentPlayerData.m_PlayerData;
			var gloves = (adv_Equipment)DatabaseManagerSpiritAnimals.m_DatabaseData.GetAllEquipment().First(e => e.GetItemTag() == "Gloves_Rare_01").ToItem();
			data.m_PlayerEquipment.m_EquippedItems[(int)EquipmentSlot.HANDS] = gloves;
			data.m_PlayerCombat.AddGold(100);
			ToMerchant();
			Journey.Do("click DyeShopButton");
			DyeShopScript shop = Object.FindObjectOfType<DyeShopScript>();
			DyeColours colour = shop.m_DyeShopSlots[(int)DyeShopScript.DyeSlot.HANDS].m_OriginalColour == DyeColours.RED ? DyeColours.BLUE : DyeColours.RED;
			data.m_PlayerCombat.AddDyeToInventory(colour, 1);

			Journey.Do("click SlotHANDS");
			// A colour not in the bag says so.
			Journey.Do("click Dye" + (colour == DyeColours.RED ? DyeColours.GREEN : DyeColours.RED));
			Assert.Equal("You don't have this dye yet.", Label("DyeShop/DyeLockedPopup/Label"));
			Assert.True(GameObject.Find("DyeShop/DyeLockedPopup/Label").GetComponent<UILabel>().enabled);
			Journey.Do("click Dye" + colour);
			int price = 2 * gloves.m_ItemValueSell;
			Assert.Equal(price.ToString(), Label("DyeShop/CostLabel"));
			// Paid in gold, which the analytics are told.
			string tracked = null;
			Application.RegisterLogCallback((text, stack, type) => tracked = text.Contains("Item Purchased") ? text : tracked);
			try
			{
				Journey.Do("click BuyDyeButton");
			}
			finally
			{
				Application.RegisterLogCallback(null);
			}
			Assert.Equal(100 - price, data.m_PlayerCombat.GetGold());
			Assert.Contains("|C:Gold:" + price, tracked);
			Assert.Equal((int)colour, data.m_PlayerCombat.m_DyeChoices["Gloves_Rare_01"]);
			Assert.False(Journey.OnScreen("DyeShop"));
			Assert.True(Journey.OnScreen("ShadyMerchant/Merchant"));
		});
	}

	[Fact]
	public void FriendRequestSentAcceptedAndListedAndAnUnknownNameRefused()
	{
		var shared = new Dictionary<string, string>();
		Fresh.Start(() =>
		{
			// The friend's account, then the player's, who asks for him from the friends panel.
			Journey.ToMainMenu(m_Server.Url);
			Journey.OpenLogIn();
			shared["friend"] = Journey.Register("secret12");
			Journey.RegisteredInCourtyard(m_Server.Url);
			shared["player"] = CorePersistent.Instance.m_WebUsername;
			// The list of councils covers the town: a council first.
			Journey.CreatePublicCouncil();
			Journey.Do("click FriendsButton");
			// No friend yet: the list says so, and each tab reads.
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("Friends/NoFriendsLabel")), "the empty list never showed");
			Assert.Equal("You have no friends yet.", Label("Friends/NoFriendsLabel"));
			Assert.Equal("Council", Label("CouncilTab/Label"));
			Assert.Equal("Add Friend", Label("AddFriendTab/Label"));
			Journey.Do("click AddFriendTab");
			Journey.Do("type FriendNameInput " + shared["friend"]);
			Journey.Do("click SendFriendRequestButton");
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("AddFriend/Information") && Label("AddFriend/Information") == "Friend Request successfully sent!"), "the request was never sent");

			Journey.Do("type FriendNameInput nobodyatall");
			Journey.Do("click SendFriendRequestButton");
			Assert.True(Journey.WaitFor(() => Label("AddFriend/Information").StartsWith("Error sending friend request.")), "an unknown name was not refused");
		});
		Fresh.Start(() =>
		{
			// The friend's start: the badge counts the request, which he accepts; both are then friends.
			Journey.LoggedInToTown(m_Server.Url, shared["friend"]);
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("FriendsButton/Badge")), "the request was never counted");
			Assert.Equal("1", Label("FriendsButton/Badge/Count"));
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("CreatePublicCouncilButton")), "the council list never came");
			Journey.CreatePublicCouncil();

			// The panel loads the friends and the requests (its tab counts them) before the tab is chosen.
			Journey.Do("click FriendsButton");
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("CourtyardFriendsGUI/Friends") && Label("RequestsTab/Label") == "Requests (1)"), "the panel never loaded");
			Journey.Do("click RequestsTab");
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("RequestBox(Clone)/Name")), "the request was never shown");
			Assert.Equal(shared["player"], Label("RequestBox(Clone)/Name"), true);
			Journey.Do("click AcceptRequestButton");
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("FriendBox(Clone)/Account")), "the friend was never listed");
			Assert.Equal(shared["player"], Label("FriendBox(Clone)/Account"), true);
			Assert.False(Journey.OnScreen("FriendsButton/Badge"));
		});
	}

	[Fact]
	public void FriendRequestBlockedFromTheRequestsTabBlocksItsSender()
	{
		var shared = new Dictionary<string, string>();
		Fresh.Start(() =>
		{
			// The friend's account, then the player's, who asks for him from the friends panel.
			Journey.ToMainMenu(m_Server.Url);
			Journey.OpenLogIn();
			shared["friend"] = Journey.Register("secret12");
			Journey.RegisteredInCourtyard(m_Server.Url);
			Journey.CreatePublicCouncil();
			Journey.Do("click FriendsButton");
			Journey.Do("click AddFriendTab");
			Journey.Do("type FriendNameInput " + shared["friend"]);
			Journey.Do("click SendFriendRequestButton");
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("AddFriend/Information") && Label("AddFriend/Information") == "Friend Request successfully sent!"), "the request was never sent");
		});
		Fresh.Start(() =>
		{
			// The friend blocks the request's sender from the requests tab, with no council member chosen.
			Journey.LoggedInToTown(m_Server.Url, shared["friend"]);
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("CreatePublicCouncilButton")), "the council list never came");
			Journey.CreatePublicCouncil();
			Journey.Do("click FriendsButton");
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("CourtyardFriendsGUI/Friends") && Label("RequestsTab/Label") == "Requests (1)"), "the panel never loaded");
			Journey.Do("click RequestsTab");
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("RequestBox(Clone)/Name")), "the request was never shown");
			int sender = Object.FindObjectOfType<SingleRequestBox>().m_RequestInfo.m_InvitedByUserId;
			Journey.Do("click BlockRequestButton");
			Journey.Do("click BlockYesButton");
			Assert.True(Journey.WaitFor(() => ChatBoxManager.Instance.BlockedProfiles.Exists(b => b.m_BlockedUserId == sender)), "the sender was never blocked");
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("CourtyardFriendsGUI/Friends")), "the panel never went back to the friends");
		});
	}

	[Fact]
	public void FriendsPanelWhoseListFailedOpensAgainAndAsksOnceMore()
	{
		// A server of its own, stopped in the town: the panel's friends list fails as it opens.
		using (var server = new GameServerFixture())
		{
			string url = server.Url;
			Fresh.Start(() =>
			{
				Journey.RegisteredInCourtyard(url);
				Journey.CreatePublicCouncil();
				server.Stop();
				Journey.Do("click FriendsButton");
				Assert.True(Journey.WaitFor(() => Journey.OnScreen("Friends/NoFriendsLabel")), "the failed list was never answered");
				Journey.Do("click CloseFriendsButton");
				Journey.Do("click FriendsButton");
				Assert.True(Journey.WaitFor(() => Journey.OnScreen("Friends/NoFriendsLabel")), "the panel opened again never asked for its list");
			});
		}
	}

	[Fact]
	public void CouncilLeftIsListedAndJoinedAgainFromTheList()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredInCourtyard(m_Server.Url);
			Journey.CreatePublicCouncil();
			string council = PhotonNetwork.room.name;
			Journey.Do("click LeaveCouncilButton");
			Journey.Do("click LeaveYesButton");
			// Listed once the client is back in the lobby.
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("Councils/List/998_000 Single Player Room") && PhotonNetwork.connectionStateDetailed == PeerState.JoinedLobby), "the council left was never listed");
			Assert.Equal("Rejoin " + council + " Council", Label("998_000 Single Player Room/Name"));

			Journey.Do("click 998_000 Single Player Room");
			Assert.True(Journey.WaitFor(() => PhotonNetwork.room != null && PhotonNetwork.room.name == council && !Journey.OnScreen("Councils")), "the listed council was never joined");
		});
	}

	[Fact]
	public void TownHintIsHiddenUntilItsPlaceOpensItAndItsButtonClosesIt()
	{
		Fresh.Start(() =>
		{
			GuestInTown();
			Assert.False(Journey.OnScreen("QuickNavTutorial/MerchantHelp"));
			ToMerchant();
			Assert.True(Journey.OnScreen("QuickNavTutorial/MerchantHelp"));
			Journey.Do("click CloseMerchantHelpButton");
			Assert.False(Journey.OnScreen("QuickNavTutorial/MerchantHelp"));
			Assert.True(PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstMerchant);
		});
	}
}
