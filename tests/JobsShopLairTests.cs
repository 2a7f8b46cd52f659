// Job tests: the shop, the pet's lair and its runner mini-game, from the start as a guest (the quick restocks' save
// as a registered account, through the game-server stand-in).
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsShopLairTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public JobsShopLairTests(GameServerFixture server)
	{
		m_Server = server;
	}

	// A guest's new hero with a tiger as its pet, put together in the town (in the private council). The tutorial's pet choice is not
	// walked here: its species is stored as the tutorial's animal creator stores it.
	static void NewHeroInTown()
	{
		Journey.CreateCharacter();
		Assert.True(World.StepUntil(() => !LoadingScreen.IsLoadingScreenActive, 300), "the tutorial never finished loading");
		PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex = (int)EPetSpecies.TIGER;
		Journey.Do("scene scGreenCloak_Courtyard");
		Journey.HeroInTown();
	}

	[Fact]
	public void LairMakesTheHerosPetAndTrainingLoadsTheRunner()
	{
		Fresh.Start(() =>
		{
			NewHeroInTown();
			Journey.Do("click LairButton");
			Assert.True(World.StepUntil(() => Object.FindObjectsOfType<LairPetManager>()
				.Any(p => p.m_eSpecies == EPetSpecies.TIGER && p.m_Manager != null && p.gameObject.activeInHierarchy), 300), "no pet in the lair: " + Application.loadedLevelName);
			Assert.Equal(PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold().ToString(), Object.FindObjectOfType<PetMiniGameManager>().m_GoldLabel.text);

			// Training saves the room and loads the runner, whose controller waits for the hero's paper doll.
			Journey.Do("click TrainButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "SARunnerGame" && PlayerController.instance != null, 300), "the runner never loaded");
		});
	}

	[Fact]
	public void MerchantSellsAnItemForGoldAndRefusesOneTheHeroCannotAfford()
	{
		Fresh.Start(() =>
		{
			NewHeroInTown();
			// As the tutorial's end has it once the hero is saved (TutorialManager.OnCharacterCreated).
			PersistentPlayerData.m_PlayerData.m_LoadedFromServer = true;
			Journey.Do("click MerchantButton");
			MerchantItemDisplay[] tiles = null;
			Assert.True(World.StepUntil(() => (tiles = Object.FindObjectsOfType<MerchantItemDisplay>()
				.Where(t => t.m_Item is adv_Equipment && !t.m_Item.m_CostsTokens && t.gameObject.activeInHierarchy).OrderBy(t => t.m_Item.m_ItemValueBuy).ToArray()).Length > 1, 120), "the merchant shows no equipment");
			adv_Item cheap = tiles.First().m_Item, dear = tiles.Last().m_Item;
			// An armour piece hovered after one of a slot the hero wears: against his empty slot the compared panel
			// shows only its "none equipped" words.
			adv_Equipment[] worn = PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems;
			foreach (bool wears in new[] { true, false })
			{
				GameObject armour = tiles.First(t => t.m_Item is adv_Armour a && (worn[(int)a.m_Slot] != null) == wears).gameObject;
				UICamera.SimulateMove(armour, armour.transform.position);
				World.Frames(15);
			}
			Assert.Equal(new[] { "None equipped" }, HoverTooltip.instance.m_ArmourHovers[1].GetComponentsInChildren<UILabel>().Select(l => l.text));
			// A weapon hovered beside the one the hero wears: its attack speed is the one it has once worn (equipping
			// loads its base stats).
			MerchantItemDisplay weapon = tiles.First(t => t.m_Item is adv_Weapon w && worn[(int)w.m_Slot].m_ItemTag != w.m_ItemTag);
			adv_Weapon equipped = new adv_Weapon((adv_Weapon)weapon.m_Item);
			BaseStatsManager.instance.LoadInWeaponBaseStat(equipped);
			UICamera.SimulateMove(weapon.gameObject, weapon.transform.position);
			World.Frames(15);
			Assert.Equal("Attack Spd: [FFFFFF]" + (100f / equipped.m_AttackSpeed).ToString("N0") + "[-]", HoverTooltip.instance.m_WeaponHovers[0].m_AttackSpeed.text);
			PlayerBaseCombatData combat = PersistentPlayerData.m_PlayerData.m_PlayerCombat;
			// The gold of a quest: enough for the cheapest item only.
			combat.AddGold(cheap.m_ItemValueBuy - combat.GetGold());

			// While the item's popup shows, the tabs and the list behind it are hidden; they come back with its close.
			UICamera.SimulateClick(tiles.First().gameObject);
			Assert.False(Journey.OnScreen("Merchant/Tabs/SellButton") || Journey.OnScreen("Merchant/Items"), "the tabs or the list show behind the popup");
			Journey.Do("click PopupAcceptButton");
			Assert.True(Journey.OnScreen("Merchant/Tabs/SellButton") && Journey.OnScreen("Merchant/Items"), "the tabs or the list never came back");
			Assert.Equal(0, combat.GetGold());
			Assert.Equal("0", Object.FindObjectOfType<MerchantScript>().m_GoldLabel.text);
			Assert.True(PersistentPlayerData.m_PlayerData.m_FullInventory.HasItem(cheap.m_ItemTag));

			// Too little gold: the "not enough coins" panel, and nothing changes hands.
			World.Frames(3);
			UICamera.SimulateClick(Object.FindObjectsOfType<MerchantItemDisplay>().First(t => t.m_Item.m_ItemTag == dear.m_ItemTag).gameObject);
			Assert.True(Journey.OnScreen("NotEnoughCoins/Gold"), "no \"not enough coins\" panel");
			World.Frames(3);
			Assert.False(Journey.OnScreen("PopupAcceptButton"));
			Assert.False(PersistentPlayerData.m_PlayerData.m_FullInventory.HasItem(dear.m_ItemTag));

			// The cheap item sold back from the sell tab, with no exception: its gold paid and the popup closed.
			int exceptions = 0;
			Application.RegisterLogCallback((text, stack, type) => exceptions += type == LogType.Exception ? 1 : 0);
			Journey.Do("click Merchant/Tabs/SellButton");
			World.Frames(3);
			UICamera.SimulateClick(Object.FindObjectsOfType<MerchantItemDisplay>().First(t => t.m_Item.m_ItemTag == cheap.m_ItemTag && t.gameObject.activeInHierarchy).gameObject);
			Assert.False(Journey.OnScreen("Merchant/Tabs/BuyButton"));
			Journey.Do("click PopupAcceptButton");
			Application.RegisterLogCallback(null);
			Assert.Equal(0, exceptions);
			Assert.Equal(cheap.m_ItemValueSell, combat.GetGold());
			Assert.False(Journey.OnScreen("PopupAcceptButton"));
			Assert.True(Journey.OnScreen("Merchant/Tabs/BuyButton"));
		});
	}

	[Fact]
	public void MerchantLeftWhileOpeningShowsHisStockWhenOpenedAgain()
	{
		Fresh.Start(() =>
		{
			NewHeroInTown();
			PersistentPlayerData.m_PlayerData.m_LoadedFromServer = true;
			// Left at once, before his list is made.
			Journey.Do("click MerchantButton");
			Assert.True(World.StepUntil(() => Journey.OnScreen("ShadyMerchant/Merchant"), 120), "the merchant never opened");
			Journey.Do("click CourtyardNavManager/BackButton");
			Assert.False(Journey.OnScreen("ShadyMerchant/Merchant"));
			World.Frames(30);
			Journey.Do("click MerchantButton");
			Assert.True(World.StepUntil(() => Object.FindObjectsOfType<MerchantItemDisplay>()
				.Any(t => t.m_Item is adv_Equipment && t.gameObject.activeInHierarchy), 120), "the merchant shows no equipment");
		});
	}

	[Fact]
	public void MerchantAboveLevelFortyKeepsHisStockWhenOpenedAgain()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			Journey.Do("click PrivateCouncilButton");
			Journey.HeroInTown();
			// The experience of a hero above level 40, as his quests give it.
			PlayerBaseCombatData combat = PersistentPlayerData.m_PlayerData.m_PlayerCombat;
			combat.AddExp(PlayerBaseCombatData.GetTotalExpToLevel(45) - combat.m_CurrentEXP);
			Assert.True(combat.m_Level > 40);
			MerchantSaveData stock = PersistentPlayerData.m_PlayerData.m_MerchData;
			Journey.Do("click MerchantButton");
			World.Frames(30);
			System.DateTime restocked = stock.GetLastRestockedTime();
			Assert.NotEqual(System.DateTime.MinValue, restocked);
			Journey.Do("click CourtyardNavManager/BackButton");
			World.Frames(30);
			Journey.Do("click MerchantButton");
			World.Frames(30);
			Assert.Equal(restocked, stock.GetLastRestockedTime());
		});
	}

	[Fact]
	public void MerchantAsksBeforeRestockingAndSellingAndTakesEitherAnswer()
	{
		Fresh.Start(() =>
		{
			NewHeroInTown();
			PersistentPlayerData.m_PlayerData.m_LoadedFromServer = true;
			// What quests and the mystery box give: a sword to sell, and unique gloves.
			adv_InventoryManager.m_InventManager.AddItem("Weapon_Sword_02");
			adv_InventoryManager.m_InventManager.AddItem("Gloves_Unique_01");
			PlayerBaseCombatData combat = PersistentPlayerData.m_PlayerData.m_PlayerCombat;
			MerchantSaveData stock = PersistentPlayerData.m_PlayerData.m_MerchData;
			Journey.Do("click MerchantButton");
			World.Frames(30);
			MerchantScript merchant = Object.FindObjectOfType<MerchantScript>();
			// The button's question, its title checked, answered yes or cancel: it closes, and the tabs show.
			System.Action<string, string, bool> ask = (button, title, yes) =>
			{
				Journey.Do("click " + button);
				Assert.Equal(title, Journey.OnScreen("MerchantQuestion") ? GameObject.Find("MerchantQuestion/Title").GetComponent<UILabel>().text : null);
				Journey.Do(yes ? "click QuestionYesButton" : "click QuestionCancelButton");
				Assert.False(Journey.OnScreen("MerchantQuestion"));
				Assert.True(Journey.OnScreen("Merchant/Tabs/SellButton") && Journey.OnScreen("Merchant/Items"), "the tabs or the list never came back");
			};

			// No restock left and no token: the "not enough tokens" panel, closed by its button.
			Journey.Do("click RestockButton");
			Assert.True(Journey.OnScreen("NotEnoughTokens/NotEnoughTokensOkayButton"), "no \"not enough tokens\" panel");
			Journey.Do("click NotEnoughTokensOkayButton");
			Assert.False(Journey.OnScreen("NotEnoughTokens"));

			// A token (as the lair's daily bonus pays it) buys three restocks; each restock asks too.
			combat.AddGreenheartTokens(1);
			ask("RestockButton", "Quick Restock", false);
			Assert.Equal((1, 0), (combat.GetGreenheartTokens(), stock.m_RemainingRestocks));
			ask("RestockButton", "Quick Restock", true);
			Assert.Equal((0, 3, "0"), (combat.GetGreenheartTokens(), stock.m_RemainingRestocks, merchant.m_TokensLabel.text));
			ask("RestockButton", "Restock?", false);
			Assert.Equal(3, stock.m_RemainingRestocks);
			ask("RestockButton", "Restock?", true);
			Assert.Equal(2, stock.m_RemainingRestocks);

			// Sell all, refused then accepted: all but the unique gloves sold, for the gold it said.
			World.Frames(30);
			Journey.Do("click Merchant/Tabs/SellButton");
			World.Frames(3);
			int gold = combat.GetGold(), sale = Object.FindObjectsOfType<MerchantItemDisplay>()
				.Where(t => t.gameObject.activeInHierarchy && t.m_Item.m_Rarity != adv_ItemStructs.Rarity.UNIQUE).Sum(t => t.m_Item.m_ItemValueSell);
			ask("SellAllButton", "Sell All Items?", false);
			Assert.Equal(gold, combat.GetGold());
			ask("SellAllButton", "Sell All Items?", true);
			Assert.Equal(gold += sale, combat.GetGold());
			Assert.False(PersistentPlayerData.m_PlayerData.m_FullInventory.HasItem("Weapon_Sword_02"));

			// The gloves' sale, asked again after the item's popup: kept, then sold.
			foreach (bool yes in new[] { false, true })
			{
				World.Frames(3);
				Journey.Do("click MerchantItem(Clone)");
				ask("PopupAcceptButton", "Sell Unique Item", yes);
				Assert.Equal(!yes, PersistentPlayerData.m_PlayerData.m_FullInventory.HasItem("Gloves_Unique_01"));
			}
			gold += DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem("Gloves_Unique_01").ToItem().m_ItemValueSell;
			Assert.Equal((gold, gold.ToString()), (combat.GetGold(), merchant.m_GoldLabel.text));
		});
	}

	[Fact]
	public void QuickRestocksAskedTwiceCostOneTokenAndAreThereAtTheNextStart()
	{
		string[] data = new string[1];
		Fresh.Start(() =>
		{
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			Journey.Do("click PrivateCouncilButton");
			Journey.HeroInTown();
			// A token, as the lair's daily bonus pays it.
			PlayerBaseCombatData combat = PersistentPlayerData.m_PlayerData.m_PlayerCombat;
			combat.AddGreenheartTokens(1);
			Journey.Do("click MerchantButton");
			World.Frames(30);
			// Restock clicked again behind its question: the question takes that click, and one yes buys once.
			Journey.Do("click RestockButton");
			Journey.Do("click RestockButton");
			Journey.Do("click QuestionYesButton");
			Assert.Equal((0, 3), (combat.GetGreenheartTokens(), PersistentPlayerData.m_PlayerData.m_MerchData.m_RemainingRestocks));
			// Back to the town, and the game closed once its requests are answered.
			Journey.Do("click CourtyardNavManager/BackButton");
			Assert.True(Journey.WaitFor(() => WWW.InFlight == 0));
			data[0] = EngineLoop.DataFolder;
		});
		Fresh.Start(() =>
		{
			Journey.NextStartOnServer(data[0], m_Server.Url);
			Assert.True(Journey.WaitFor(() => CurrentUser.instance.isLoggedIn()), "the saved account never logged itself in");
			Journey.Do("click PlayButton");
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("HasChar/PlayButton")), "character selection never showed the hero");
			Journey.Do("click HasChar/PlayButton");
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("PrivateCouncilButton")), "the council list never came");
			Journey.Do("click PrivateCouncilButton");
			Journey.HeroInTown();
			Journey.Do("click MerchantButton");
			World.Frames(30);
			Assert.Equal("Restock (3 left)", Object.FindObjectOfType<MerchantScript>().m_RestockButtonLabel.text);
		});
	}

	[Fact]
	public void LairTabSellsTheChairAndThePetsPieceThenSaysAllIsBoughtAndThePieceIsPlaced()
	{
		Fresh.Start(() =>
		{
			NewHeroInTown();
			PersistentPlayerData.m_PlayerData.m_LoadedFromServer = true;
			PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGold(200);
			Journey.Do("click MerchantButton");
			World.Frames(30);
			Journey.Do("click Merchant/Tabs/LairButton");
			World.Frames(5);
			// The chair and the tiger's own piece; the other pets' pieces and the food dish are not sold.
			MerchantItemDisplay[] tiles = Object.FindObjectsOfType<MerchantItemDisplay>().Where(t => t.gameObject.activeInHierarchy).ToArray();
			Assert.Equal(new[] { "Chair", "Scratching Post" }, tiles.Select(t => t.m_Item.m_Name).OrderBy(n => n));
			Assert.False(Journey.OnScreen("Merchant/AllFurnitureBought"));
			for (int i = 0; i < tiles.Length; i++)
			{
				Journey.Do("click MerchantItem(Clone)");
				Journey.Do("click PopupAcceptButton");
				World.Frames(3);
			}
			Assert.True(Journey.OnScreen("Merchant/AllFurnitureBought"), "no \"all bought\" message");
			Assert.Equal("You have bought all the furniture!", GameObject.Find("Merchant/AllFurnitureBought").GetComponent<UILabel>().text);

			// The tiger's piece placed in the lair, as the chair is.
			Journey.Do("click CourtyardNavManager/BackButton");
			World.Frames(30);
			Journey.Do("click CourtyardNavManager/LairButton");
			Assert.True(World.StepUntil(() => Journey.OnScreen("TrainButton"), 600), "the lair never came");
			World.Frames(30);
			Journey.Do("click CloseLairHelpButton");
			Journey.Do("click UI Root/FurnitureButton");
			World.Frames(60);
			Journey.Do("press 0 0 1");
			Journey.Do("click FurnitureButton(Clone)#2");
			Journey.Do("move 1 0 2");
			Journey.Do("move 2 0 2.5");
			Journey.Do("release");
			World.Frames(2);
			Assert.Equal("Furniture_ScratchingPost", Object.FindObjectOfType<LairCustomiser>().m_Furniture.Single().m_FurnitureId);
		});
	}
}
