using System;
using System.Collections;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;
using fentatra.Analytics;

public class MerchantScript : MonoBehaviour
{
	public const string EXP_MULTIPLIER_ITEM_TAG = "ExpMultiplierItem";

	public enum MerchantTabs
	{
		None,
		Buy,
		Sell,
		IAP
	}

	public enum SecondaryFilter
	{
		LAIR = 0,
		OTHERS = 1,
		COUNT
	}

	public UIButtonPlayAnimation	m_PlayAnimation;
	public InvDatabase				m_ItemDatabase;
	public MerchantItemList			m_ItemStorage;
	public const int				BUY_COST_MULT = 4;
			float					m_TimeBetweenSaves = 8;
			float					m_TimeDoubleExp = 1;

	List<adv_Item>					m_ObjectsToBuy = new List<adv_Item>();
	List<adv_Item>					m_ObjectsToSell = new List<adv_Item>();
	List<adv_Item>					m_ObjectsInIAP = new List<adv_Item>();
	float							m_InitialDraggableX;
	Transform						m_DraggableTransform;
	MerchantItemDisplay				m_SelectedItem;
	MerchantTabs					m_ActiveTab = MerchantTabs.Buy;
	string							m_CurrentItemTypesToDisplay = "All Items";
	public string			Buy2SellAnimName;
	public string			Buy2IAPAnimName;
	public string			Sell2IAPAnimName;
	public UIPopupList				m_PopupList;
	public GameObject[] 			m_GameObjectsToHideWithPopupDisplay;
	public PopupDisplay				m_PopupDisplay;
	public SimplePopupDisplay		m_SimplePopup;
	public GameObject				m_RestockLoading;
	public UILabel					m_RestockButtonLabel;
	public UILabel					m_GoldLabel;
	public UILabel					m_TokensLabel;
	public GameObject				m_BuyButton;
	public GameObject				m_SellButton;
	public GameObject				m_SellAllButton;
	public QuickNavExpBar			expBar;

	string							m_NormalSprite;
	string							m_HoverSprite;
	string							m_PressedSprite;

	public UIImageButton			m_LairButton;
	public UIImageButton			m_OthersButton;
	public UILabel					m_AllFurnitureBought;
	public UILabel					m_NoMoreFurniture;

	public UILabel					m_TimeLeftLabel;

	public InventoryCountDisplay	m_InventoryCountDisplay;
	SecondaryFilter					m_SecondaryFilterType = SecondaryFilter.OTHERS;
	bool							m_SomethingToSave;
	float							m_TimeSinceLastTransaction;

	bool							m_IsOpening;
	bool							m_OpenedDBWhileOpening;

	float							lastScrollVal;

	// Pop up
	public AudioClip				m_BuySellSuccessSound;
	public AudioClip				m_MysteryBoxSound;
	public Texture					m_GreencloakTokenIcon;
	public GameObject				m_NotEnoughTokensPopup;
	public GameObject				m_PetRenderLayerTarget_Barber;
	public GameObject				m_PetRenderLayerTarget_DyeShop;

	Vector3							m_OriginalDescriptionSize;

	void Awake()
	{
		m_DraggableTransform = m_ItemStorage.transform.parent;
		m_InitialDraggableX = m_DraggableTransform.position.x;
		if (m_BuyButton != null)
		{
			var BuyButtonImageButton = m_BuyButton.GetComponent<UIImageButton>();
			m_NormalSprite = BuyButtonImageButton.normalSprite;
			m_HoverSprite = BuyButtonImageButton.hoverSprite;
			m_PressedSprite = BuyButtonImageButton.pressedSprite;

			m_NormalLairSprite = m_LairButton.normalSprite;
			m_HoverLairSprite = m_LairButton.hoverSprite;
			m_HitLairSprite = m_LairButton.pressedSprite;

			m_NormalOthersSprite = m_OthersButton.normalSprite;
			m_HoverOthersSprite = m_OthersButton.hoverSprite;
			m_HitOthersSprite = m_OthersButton.pressedSprite;
		}

		m_OriginalDescriptionSize = m_PopupDisplay.m_Description.transform.localScale;
		m_PopupDisplay.m_Description.transform.localScale = m_OriginalDescriptionSize * 1.5f;
	}

	void OnEnable()
	{
		if(!m_IsOpening)
		{
			StartCoroutine(OnEnableRoutine());
		}
	}

	IEnumerator OnEnableRoutine()
	{
		m_IsOpening = true;
		m_SomethingToSave = false;
		UpdateRestockButtonText();
		m_ObjectsToBuy.Clear ();
		m_ObjectsToSell.Clear ();
		m_ObjectsInIAP.Clear();
		bool _OpenedDB = false;
		if(!DatabaseManagerSpiritAnimals.IsDatabaseOpen())
		{
			_OpenedDB = true;
			m_OpenedDBWhileOpening = true;
			DatabaseManagerSpiritAnimals.OpenDatabase();
		}

		SpiritAnimalsDatabaseData _db = DatabaseManagerSpiritAnimals.m_DatabaseData;
		int[] equippedCounter = new int[PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems.Length];
		foreach (var container in adv_InventoryManager.m_InventManager.GetContainers())
		{
			foreach (var slotItem in container.m_ItemSlots)
			{
				// check to see if this is equipped. If it is, we need to store one copy in the inventory
				bool _isEquipped = false;
				
				for (int i = 0; i < PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems.Length; i++)
				{
					adv_Equipment _Equipment = PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[i];
					if (_Equipment != null)
					{
						if (_Equipment.m_ItemTag == slotItem.m_ItemTag)
						{
							// ok, so this thing is equipped, we need to store one in the inventory
							if (equippedCounter[i] == 0)
							{
								_isEquipped = true;
								equippedCounter[i]++;
							}
						}
					}
				}
				if(_isEquipped && slotItem.m_CurrentStack == 1)
					continue;

				if (!(slotItem is adv_Furniture))
				{
					if(slotItem is adv_Armour && (slotItem as adv_Armour).m_Slot == EquipmentSlot.TALISMAN)
					{
						continue;
					}
					
					for(int j = 0; j < slotItem.m_CurrentStack; ++j)
					{
						// equipped items should be kept in the inventory
						if( j == 0 && _isEquipped )
							continue;
						
						DatabaseItem _Item = _db.GetDatabaseItem(slotItem.m_ItemTag);
						if(_Item != null)
						{
							m_ObjectsToSell.Add(_Item.ToItem());
						}
					}
				}
			}
		}
		SortObjectsToSellList();

		yield return null;

		int _PlayerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		int _PlayerLevelCappedByMaxEquipmentLevelInDatabase = Mathf.Min(_PlayerLevel, 40);
		if (PersistentPlayerData.m_PlayerData.m_MerchData.GetLastRestockedTime() == DateTime.MinValue || 
				(DateTime.Now - PersistentPlayerData.m_PlayerData.m_MerchData.GetLastRestockedTime()).TotalHours >= _db.GetDatabaseConstant("RestockInterval_Merchant").GetFloatValue() ||
				_PlayerLevelCappedByMaxEquipmentLevelInDatabase != PersistentPlayerData.m_PlayerData.m_MerchData.m_StoredLevel)
		{
			m_RestockLoading.SetActive(true);
			yield return null;
			List<adv_Item> _CommonItemPool = new List<adv_Item>();
			List<adv_Item> _RareItemPool = new List<adv_Item>();
			List<adv_Item> _LegendaryItemPool = new List<adv_Item>();
			List<adv_Item> _UniqueItemPool = new List<adv_Item>();

			List<adv_Item> _CommonItemPoolA = new List<adv_Item>();
			List<adv_Item> _RareItemPoolA = new List<adv_Item>();
			List<adv_Item> _LegendaryItemPoolA = new List<adv_Item>();
			List<adv_Item> _UniqueItemPoolA = new List<adv_Item>();

			int levelRange_Common = _db.GetDatabaseConstant("CommonLevelRange_Merchant").GetIntValue();
			int levelRange_Rare = _db.GetDatabaseConstant("RareLevelRange_Merchant").GetIntValue();
			int levelRange_Legendary = _db.GetDatabaseConstant("LegendaryLevelRange_Merchant").GetIntValue();
			int levelRange_Unique = _db.GetDatabaseConstant("UniqueLevelRange_Merchant").GetIntValue();
			
			for (int i = 0; i < _db.m_ItemsDatabase.Count; i++)
			{
				adv_Item _DBItem = _db.m_ItemsDatabase[i].ToItem();
				if (!_DBItem.m_ItemTag.ToLower().Contains("coin") && !_DBItem.m_ItemTag.ToLower().Contains("xp_") && !PersistentPlayerData.m_PlayerData.m_FullInventory.HasItem(_DBItem.m_ItemTag) &&
					_DBItem.m_ItemValueBuy > 0 && _DBItem.m_Droppable)
				{
					if (_DBItem is adv_Equipment)
					{
						adv_Equipment _Equipment = (adv_Equipment)_DBItem;
						if(_Equipment.m_Level > 40)
							continue;
						if(_Equipment is adv_Armour)
						{
							adv_Armour _Armour = (adv_Armour)_Equipment;
							if(_Armour.m_PetRestriction != 3 && 
								_Armour.m_PetRestriction != PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex)
							{
								continue;
							}
						}
						if (_DBItem.m_Rarity == adv_ItemStructs.Rarity.COMMON)
						{
							if (_Equipment.m_Level >= _PlayerLevelCappedByMaxEquipmentLevelInDatabase - levelRange_Common &&
								_Equipment.m_Level <= _PlayerLevelCappedByMaxEquipmentLevelInDatabase + levelRange_Common)
							{
								if (_Equipment is adv_Weapon)
								{
									_CommonItemPool.Add(_DBItem);
								}
								else if ((_Equipment as adv_Armour).m_Level > 1)
								{
									_CommonItemPoolA.Add(_DBItem);
								}
							}
						}
						else if (_DBItem.m_Rarity == adv_ItemStructs.Rarity.RARE)
						{
							if (_Equipment.m_Level >= _PlayerLevelCappedByMaxEquipmentLevelInDatabase - levelRange_Rare &&
								_Equipment.m_Level <= _PlayerLevelCappedByMaxEquipmentLevelInDatabase + levelRange_Rare)
							{
								if (_Equipment is adv_Weapon)
								{
									_RareItemPool.Add(_DBItem);
								}
								else {
									_RareItemPoolA.Add(_DBItem);
								}
							}
						}
						else if ((_DBItem.m_Rarity == adv_ItemStructs.Rarity.LEGENDARY))
						{
							if (_Equipment.m_Level >= _PlayerLevelCappedByMaxEquipmentLevelInDatabase - levelRange_Legendary &&
								_Equipment.m_Level <= _PlayerLevelCappedByMaxEquipmentLevelInDatabase + levelRange_Legendary)
							{
								if (_Equipment is adv_Weapon)
								{
									_LegendaryItemPool.Add(_DBItem);
								}
								else {
									_LegendaryItemPoolA.Add(_DBItem);
								}
							}
						}
						else {
							if (_Equipment.m_Level >= _PlayerLevelCappedByMaxEquipmentLevelInDatabase - levelRange_Unique &&
								_Equipment.m_Level <= _PlayerLevelCappedByMaxEquipmentLevelInDatabase + levelRange_Unique)
							{
								if (_Equipment is adv_Weapon)
								{
									_UniqueItemPool.Add(_DBItem);
								}
								else {
									_UniqueItemPoolA.Add(_DBItem);
								}
							}
						}
					}
					else if (_DBItem is adv_Furniture)
					{
						adv_Furniture _Furniture = (adv_Furniture)_DBItem;
						if (_Furniture.m_LevelReq <= PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level)
						{
							if(_Furniture.m_FurnitureType == FurnitureType.PetSpecial)
							{
								Debug.LogError("[" + gameObject.name + "] ---- This needs to be updated to the new pet system!", this.gameObject);
								if (_Furniture.m_Name.Contains("Chew Bone") && PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex != 2)
								{
									continue;
								}
								if (_Furniture.m_Name.Contains("Ice Block") && PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex != 1)
								{
									continue;
								}
								if (_Furniture.m_Name.Contains("Scratching Post") && PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex != 0)
								{
									continue;
								}
								if (_Furniture.m_Name.Contains("Heat Stone") && PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex != 4)
								{
									continue;
								}
							}
							else
							{
								if(_Furniture.m_ItemTag == "FoodDish01")
								{
									continue;
								}
								else if(_Furniture.m_ItemTag == "AnimalToy01")
								{
									continue;
								}
							}
							AddItemToBuyList(_DBItem);
						}
					}
				}
			}

			float armourChance = _db.GetDatabaseConstant("ArmourPercent_Merchant").GetFloatValue();
			int maxUniques = _db.GetDatabaseConstant("MaxUniques_Merchant").GetIntValue();
			int maxRares = _db.GetDatabaseConstant("MaxRares_Merchant").GetIntValue();
			int maxLegendaries = _db.GetDatabaseConstant("MaxLegendaries_Merchant").GetIntValue();
			int maxCommons = _db.GetDatabaseConstant("MaxCommons_Merchant").GetIntValue();
			int maxAnimalArmours = _db.GetDatabaseConstant("MaxAnimalArmour_Merchant").GetIntValue();
			
			int _RangedWeaponPicked = 0;
			int _UniquePicked = 0;
			if (_UniqueItemPool.Count > 0 || _UniqueItemPoolA.Count > 0)
			{
				if (_UniquePicked < maxUniques && UnityEngine.Random.value <= (_db.GetDatabaseConstant("UniqueChance_Merchant").GetFloatValue() * 0.01f))
				{
					if ((UnityEngine.Random.value <= armourChance && _UniqueItemPoolA.Count > 0) || (_UniqueItemPool.Count == 0))
					{
						int rand = UnityEngine.Random.Range(0, _UniqueItemPoolA.Count);
						if (AddItemToBuyList(_UniqueItemPoolA[rand]))
						{
							_UniqueItemPoolA.RemoveAt(rand);
							_UniquePicked++;
						}
					}
					else if (_UniqueItemPool.Count > 0)
					{
						int rand = UnityEngine.Random.Range(0, _UniqueItemPool.Count);
						if (AddItemToBuyList(_UniqueItemPool[rand]))
						{
							WeaponClass type = (_UniqueItemPool[rand] as adv_Weapon).m_WeaponType;
							if (type == WeaponClass.BOW || type == WeaponClass.CROSSBOW)
							{
								_RangedWeaponPicked++;
							}
							_UniqueItemPool.RemoveAt(rand);
							_UniquePicked++;
						}
					}
				}
			}
			int _LegendaryPicked = 0;
			while ((_LegendaryItemPool.Count > 0 || _LegendaryItemPoolA.Count > 0) && _LegendaryPicked < maxLegendaries)
			{
				if ((UnityEngine.Random.value <= armourChance && _LegendaryItemPoolA.Count > 0) || (_LegendaryItemPool.Count == 0))
				{
					int rand = UnityEngine.Random.Range(0, _LegendaryItemPoolA.Count);
					if (AddItemToBuyList(_LegendaryItemPoolA[rand]))
					{
						_LegendaryItemPoolA.RemoveAt(rand);
						_LegendaryPicked++;
					}
				}
				else if (_LegendaryItemPool.Count > 0)
				{
					int rand = UnityEngine.Random.Range(0, _LegendaryItemPool.Count);
					if (AddItemToBuyList(_LegendaryItemPool[rand]))
					{
						WeaponClass type = (_LegendaryItemPool[rand] as adv_Weapon).m_WeaponType;
						if (type == WeaponClass.BOW || type == WeaponClass.CROSSBOW)
						{
							_RangedWeaponPicked++;
						}
						_LegendaryItemPool.RemoveAt(rand);
						_LegendaryPicked++;
					}
				}
			}
			int _RarePicked = 0;
			while ((_RareItemPool.Count > 0 || _RareItemPoolA.Count > 0) && _RarePicked < maxRares)
			{
				if ((UnityEngine.Random.value <= armourChance && _RareItemPoolA.Count > 0) || (_RareItemPool.Count == 0))
				{
					int rand = UnityEngine.Random.Range(0, _RareItemPoolA.Count);
					if (AddItemToBuyList(_RareItemPoolA[rand]))
					{
						_RareItemPoolA.RemoveAt(rand);
						_RarePicked++;
					}
				}
				else if (_RareItemPool.Count > 0)
				{
					int rand = UnityEngine.Random.Range(0, _RareItemPool.Count);
					if (AddItemToBuyList(_RareItemPool[rand]))
					{
						WeaponClass type = (_RareItemPool[rand] as adv_Weapon).m_WeaponType;
						if (type == WeaponClass.BOW || type == WeaponClass.CROSSBOW)
						{
							_RangedWeaponPicked++;
						}
						_RareItemPool.RemoveAt(rand);
						_RarePicked++;
					}
				}
			}
			int _CommonsPicked = 0;
			int _AnimalArmoursPicked = 0;
			while ((_CommonItemPool.Count > 0 || _CommonItemPoolA.Count > 0) && _CommonsPicked < maxCommons)
			{
				if ((UnityEngine.Random.value <= armourChance && _CommonItemPoolA.Count > 0) || (_CommonItemPool.Count == 0))
				{
					int rand = UnityEngine.Random.Range(0, _CommonItemPoolA.Count);
					adv_Item _Item = _CommonItemPoolA[rand];
					adv_Armour _Armour = _Item as adv_Armour;
					if(_Armour.m_Slot == EquipmentSlot.ANIMAL)
					{
						if(_AnimalArmoursPicked < maxAnimalArmours)
						{
							if(AddItemToBuyList(_Item))
							{
								_CommonItemPoolA.RemoveAt(rand);
								_CommonsPicked++;
								_AnimalArmoursPicked++;
							}
						}
						else
						{
							_CommonItemPoolA.RemoveAt(rand);
						}
					}
					else
					{
						if (AddItemToBuyList(_Item))
						{
							_CommonItemPoolA.RemoveAt(rand);
							_CommonsPicked++;
						}
					}
				}
				else if (_CommonItemPool.Count > 0)
				{
					int rand = UnityEngine.Random.Range(0, _CommonItemPool.Count);
					if (AddItemToBuyList(_CommonItemPool[rand]))
					{
						WeaponClass type = (_CommonItemPool[rand] as adv_Weapon).m_WeaponType;
						if (type == WeaponClass.BOW || type == WeaponClass.CROSSBOW)
						{
							_RangedWeaponPicked++;
						}
						_CommonItemPool.RemoveAt(rand);
						_CommonsPicked++;
					}
				}
			}
			//if we currently dont have a ranged weapon, y'know, just keep looking until we find one!
			while(_CommonItemPool.Count > 0 && _RangedWeaponPicked == 0)
			{
				int rand = UnityEngine.Random.Range(0, _CommonItemPool.Count);
				WeaponClass type = (_CommonItemPool[rand] as adv_Weapon).m_WeaponType;
				if (type == WeaponClass.BOW || type == WeaponClass.CROSSBOW)
				{
					if(AddItemToBuyList(_CommonItemPool[rand]))
					{
						_RangedWeaponPicked++;
						_CommonsPicked++;
					}
				}
				_CommonItemPool.RemoveAt(rand);
			}
			PersistentPlayerData.m_PlayerData.m_MerchData.SetLastRestockedTime(DateTime.Now);
			List<string> _ItemsList = new List<string>();
			foreach (adv_Item item in m_ObjectsToBuy)
			{
				_ItemsList.Add(item.m_ItemTag);
			}
			PersistentPlayerData.m_PlayerData.m_MerchData.m_CurrentlyStoredListing = _ItemsList.ToArray();
			PersistentPlayerData.m_PlayerData.m_MerchData.m_StoredLevel = _PlayerLevelCappedByMaxEquipmentLevelInDatabase;
			Debug.LogError("LEVEL CAP UPDATE: this is not referencing new level cap stuff in constants. Does it need to?");
			PersistentPlayerData.m_PlayerData.SaveToFile(true);
			m_RestockLoading.SetActive(false);
		}
		else {
			foreach (string _ItemTag in PersistentPlayerData.m_PlayerData.m_MerchData.m_CurrentlyStoredListing)
			{
				DatabaseItem _DatabaseItem = _db.GetDatabaseItem(_ItemTag);
				if (_DatabaseItem != null)
				{
					adv_Item _Equipment = _DatabaseItem.ToItem();
					if (_Equipment != null)
					{
						AddItemToBuyList(_Equipment);
					}
				}
			}
		}

		m_ObjectsToBuy.Sort(delegate (adv_Item p1, adv_Item p2)
		{
			if (p1.m_Rarity != p2.m_Rarity)
			{
				return ArmouryItemListManager.IsFirstRarer(p1.m_Rarity, p2.m_Rarity) ? 1 : -1;
			}
			if (p1.m_ItemValueSell > p2.m_ItemValueSell)
				return 1;
			else if (p1.m_ItemValueSell < p2.m_ItemValueSell)
				return -1;
			return 0;
		});
		yield return null;
		m_ItemStorage.SetMerchantScript(this);
		UpdateGoldLabel(PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold());
		UpdateTokensLabel(PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens());
		lastScrollVal = 0;
		RefreshTab();
		if (m_SecondaryFilterType == SecondaryFilter.OTHERS)
		{
			InitialiseButtonHighlights();
		}
		if(_OpenedDB)
		{
			DatabaseManagerSpiritAnimals.CloseDatabase();
			_OpenedDB = false;
			m_OpenedDBWhileOpening = false;
		}
		
		DoTimeCheck();
		#if !UNITY_WEBPLAYER
		EtceteraAndroid.hideProgressDialog ();
		#endif

		m_IsOpening = false;
	}

	void OnDisable()
	{
		if (m_IsOpening)
		{
			m_IsOpening = false;
			if (m_OpenedDBWhileOpening)
			{
				DatabaseManagerSpiritAnimals.CloseDatabase();
				m_OpenedDBWhileOpening = false;
			}
		}
		if (m_SomethingToSave)
		{
			SaveGame();
		}
	}

	void SaveGame()
	{
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.UpdateOnlyTotalGoldMedals();
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.UpdateOnlyTotalTokenMedals();
		PersistentPlayerData.m_PlayerData.SaveToFile(false);
	}

	void IHaveSomethingToSave()
	{
		m_TimeSinceLastTransaction = m_TimeBetweenSaves;
		m_SomethingToSave = true;
	}

	void SortObjectsToSellList()
	{
		m_ObjectsToSell.Sort(delegate (adv_Item p1, adv_Item p2)
		{
			if (p1.m_Rarity != p2.m_Rarity)
			{
				return ArmouryItemListManager.IsFirstRarer(p1.m_Rarity, p2.m_Rarity) ? -1 : 1;
			}
			if (p1.m_ItemValueSell > p2.m_ItemValueSell)
				return -1;
			else if (p1.m_ItemValueSell < p2.m_ItemValueSell)
				return 1;
			return 0;
		});
	}

	void Update()
	{
		if( m_SomethingToSave )
		{
			m_TimeSinceLastTransaction -= scrTimeKeeper.Instance.f_deltaTime;
			if( m_TimeSinceLastTransaction <= 0 )
			{
				SaveGame();
				m_SomethingToSave = false;
			}
		}
	}

	bool AddItemToBuyList(adv_Item a_Item)
	{
		// this item is equipped, it should NOT be bought
		foreach (adv_Equipment item in PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems)
		{
			if (item != null)
			{
				if (item.m_ItemTag == a_Item.m_ItemTag)
				{
					return false;
				}
			}
		}

		if (!m_PopupList.items.Contains(a_Item.m_Type.ToString()))
		{
			m_PopupList.items.Add(a_Item.m_Type.ToString());
		}
		m_ObjectsToBuy.Add(a_Item);
		return true;
	}

	void UpdateGoldLabel(int amount)
	{
		m_GoldLabel.text = amount.ToString();
	}

	void UpdateTokensLabel(int amount)
	{
		m_TokensLabel.text = amount.ToString();
	}

	public void RemoveItemFromList(adv_Item a_ItemToRemove)
	{
		switch (m_ActiveTab)
		{
			case MerchantTabs.Buy:
				m_ObjectsToBuy.Remove(a_ItemToRemove);
				if (a_ItemToRemove is adv_Furniture && NumFurnitureLeft() == 0 && m_SecondaryFilterType == SecondaryFilter.LAIR)
				{
					int _TotalNumFurniture = DatabaseManagerSpiritAnimals.m_DatabaseData.GetTotalNumberOfFurniture();
					int _NumFurnitureInPlayerPossession = adv_InventoryManager.m_InventManager.GetTotalNumFurniture();
					if(_NumFurnitureInPlayerPossession >= _TotalNumFurniture - 4 - 1)
					{
						m_AllFurnitureBought.gameObject.SetActive(true);
					}
					else
					{
						m_NoMoreFurniture.gameObject.SetActive(true);
					}
				}
				if (PersistentPlayerData.m_PlayerData.m_LoadedFromServer)
				{
					if (a_ItemToRemove.m_CostsTokens)
					{
						PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGreenheartTokens(a_ItemToRemove.m_ItemValueBuy * -1);
					}
					else
					{
						PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGold(a_ItemToRemove.m_ItemValueBuy * -1);
					}

					PersistentPlayerData.m_PlayerData.m_FullInventory.AddItem(a_ItemToRemove.m_ItemTag, 1, true);
					if (!(a_ItemToRemove is adv_Furniture) && adv_InventoryManager.m_InventManager.IsFull(string.Empty))
					{
						StartCoroutine(ShowPopupDelayed("Full Inventory", "[FFFFFF]Your inventory is now full. You will not be able to buy any more items from the Merchant or receive them from quests. Sell any unneeded items to Mustela to open up space.[-]", null, "Okay"));
					}
					MedalFramework.instance.GetMedal("SA_GAME_23", -1);
					if (a_ItemToRemove is adv_Furniture)
					{
						List<string> _MedalsNeeded = new List<string>();
						int _NumFurnitureInInventory = PersistentPlayerData.m_PlayerData.m_FullInventory.GetAllFurniture().Length;
						if (_NumFurnitureInInventory >= 30)
							MedalFramework.instance.GetMedal("SA_GAME_88", _NumFurnitureInInventory);
						_MedalsNeeded.Add("SA_GAME_88");
						if (_NumFurnitureInInventory >= 15)
							MedalFramework.instance.GetMedal("SA_GAME_87", _NumFurnitureInInventory);
						_MedalsNeeded.Add("SA_GAME_87");
						if (_NumFurnitureInInventory >= 5)
							MedalFramework.instance.GetMedal("SA_GAME_86", _NumFurnitureInInventory);
						_MedalsNeeded.Add("SA_GAME_86");
						if (_NumFurnitureInInventory >= 1)
							MedalFramework.instance.GetMedal("SA_GAME_85", -1);
						if (_MedalsNeeded.Count > 0)
						{
							if (!CorePersistent.Instance.IsGuestAccount)
							{
								JALVIBEXServerManager.StartMultiMedalPostRequest(_MedalsNeeded.ToArray(), _NumFurnitureInInventory);
							}
							else
							{
								JALVIBEXLocalSaveManager.StartMultiMedalPostRequest(_MedalsNeeded.ToArray(), _NumFurnitureInInventory);
							}
						}
					}
					else if (a_ItemToRemove.m_Rarity == adv_ItemStructs.Rarity.RARE)
					{
						if (((adv_Equipment)a_ItemToRemove).m_Slot == EquipmentSlot.MELEE_WEAPON)
						{
							MedalFramework.instance.GetMedal("SA_GAME_30", -1);
						}
						else if (((adv_Equipment)a_ItemToRemove).m_Slot == EquipmentSlot.RANGED_WEAPON)
						{
							MedalFramework.instance.GetMedal("SA_GAME_31", -1);
						}
					}
					else if (a_ItemToRemove.m_Rarity == adv_ItemStructs.Rarity.UNIQUE)
					{
						if (((adv_Equipment)a_ItemToRemove).m_Slot == EquipmentSlot.MELEE_WEAPON)
						{
							MedalFramework.instance.GetMedal("SA_GAME_32", -1);
						}
						else if (((adv_Equipment)a_ItemToRemove).m_Slot == EquipmentSlot.RANGED_WEAPON)
						{
							MedalFramework.instance.GetMedal("SA_GAME_33", -1);
						}
						else
						{
							MedalFramework.instance.GetMedal("SA_GAME_27", -1);
						}
					}
				}
				AppMeasurementBinding.SpiritAnimals_Merchant_ItemPurchased(a_ItemToRemove.m_ItemTag, a_ItemToRemove.m_CostsTokens ? 0 : a_ItemToRemove.m_ItemValueBuy, a_ItemToRemove.m_CostsTokens ? a_ItemToRemove.m_ItemValueBuy : 0);
				if (!(a_ItemToRemove is adv_Furniture))
				{
					m_ObjectsToSell.Add(a_ItemToRemove);
				}
				lastScrollVal = m_ItemStorage.m_Draggable.verticalScrollBar.scrollValue;
				ChangeToBuy(true);
				break;
			case MerchantTabs.Sell:
				if (PersistentPlayerData.m_PlayerData.m_LoadedFromServer)
				{
					if (adv_InventoryManager.m_InventManager.CountItem(a_ItemToRemove.m_ItemTag) == 1)
					{
						if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_DyeChoices.ContainsKey(a_ItemToRemove.m_ItemTag))
						{
							PersistentPlayerData.m_PlayerData.m_PlayerCombat.RemoveDyeChoice(a_ItemToRemove.m_ItemTag);
						}
					}
					PersistentPlayerData.m_PlayerData.m_FullInventory.RemoveItem(a_ItemToRemove.m_ItemTag);
					PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGold(a_ItemToRemove.m_ItemValueSell);
					MedalFramework.instance.GetMedal("SA_GAME_24", -1);
				}
				m_ObjectsToBuy.Add(a_ItemToRemove);
				m_ObjectsToSell.Remove(a_ItemToRemove);
				AppMeasurementBinding.SpiritAnimals_Merchant_ItemSold(a_ItemToRemove.m_ItemTag, a_ItemToRemove.m_ItemValueSell);
				lastScrollVal = m_ItemStorage.m_Draggable.verticalScrollBar.scrollValue;
				ChangeToSell(true);
				break;
			case MerchantTabs.IAP:
				m_ObjectsInIAP.Remove(a_ItemToRemove);
				ChangeToIAP(true);
				break;
		}
		List<string> _ItemsList = new List<string>();
		foreach (adv_Item item in m_ObjectsToBuy)
		{
			_ItemsList.Add(item.m_ItemTag);
		}
		PersistentPlayerData.m_PlayerData.m_MerchData.m_CurrentlyStoredListing = _ItemsList.ToArray();
		UpdateGoldLabel(PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold());
		UpdateTokensLabel(PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens());
	}
	
	public void ShowPopup(adv_Item a_Item, Texture a_Texture)
	{
		Debug.Log("Selected one");
		if (m_ActiveTab == MerchantTabs.Buy)
		{
			MerchantItemDisplay _ItemDisplay = m_ItemStorage.GetItem(a_Item.m_ItemTag);
			if (_ItemDisplay != null)
			{
				m_SelectedItem = _ItemDisplay;
				m_PopupDisplay.OnAcceptButtonClicked += OnItemBought;
				m_PopupDisplay.OnCancelButtonClicked += OnPopupClosed;
				ShowPopupWithStats(a_Item, "Buy Item", _ItemDisplay.m_Icon.mainTexture, true);
				SetAllPopupHideObjectsActive(false);
			}
		}
		else if (m_ActiveTab == MerchantTabs.Sell)
		{
			MerchantItemDisplay _ItemDisplay = m_ItemStorage.GetItem(a_Item.m_ItemTag);
			if (_ItemDisplay != null)
			{
				m_SelectedItem = _ItemDisplay;
				if (_ItemDisplay.m_Item.m_Rarity == adv_ItemStructs.Rarity.UNIQUE || _ItemDisplay.m_Item.m_Rarity == adv_ItemStructs.Rarity.CAPTAIN_EQUIPMENT)
				{
					m_PopupDisplay.OnAcceptButtonClicked += SellUniqueMakeSure;
					m_PopupDisplay.OnCancelButtonClicked += OnPopupClosed;
				}
				else
				{
					m_PopupDisplay.OnAcceptButtonClicked += OnItemSold;
					m_PopupDisplay.OnCancelButtonClicked += OnPopupClosed;
				}
				ShowPopupWithStats(a_Item, "Sell Item", _ItemDisplay.m_Icon.mainTexture);
				SetAllPopupHideObjectsActive(false);
			}
		}
		else if (m_ActiveTab == MerchantTabs.IAP)
		{
			MerchantItemDisplay _ItemDisplay = m_ItemStorage.GetItem(a_Item.m_ItemTag);
			if (_ItemDisplay != null)
			{
				m_SelectedItem = _ItemDisplay;
				m_PopupDisplay.OnAcceptButtonClicked += OnItemBought;
				m_PopupDisplay.OnCancelButtonClicked += OnPopupClosed;
				ShowPopupWithStats(a_Item, "Purchase Item", _ItemDisplay.m_Icon.mainTexture, true);
				SetAllPopupHideObjectsActive(false);
			}
		}
	}

	void ShowPopupWithStats(adv_Item a_Item, string a_ButtonText, Texture a_Texture, bool a_IsBuying = false)
	{
		string _StatString = a_Item.m_Description;
		string _RarityString = DatabaseBaseObject.ToCamelCase(a_Item.m_Rarity.ToString());
		string _ColourString = "[FFFFFF]";
		if (a_Item is adv_Equipment && PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level < ((adv_Equipment)a_Item).m_Level)
		{
			_ColourString = "[FF2222]";
		}

		if (a_Item is adv_Armour)
		{
			adv_Armour _Item = (adv_Armour)a_Item;
			_RarityString = "Armor";
			_StatString = _ColourString + "Required Level: " + _Item.m_Level +
				"[-]\nDefense: " + Mathf.CeilToInt(_Item.OverallArmour()).ToString("N0") +
				"\nSpeed Modifier: " + (_Item.m_SpeedModifier * 100).ToString("F0") + "%";
		}
		else if (a_Item is adv_Weapon)
		{
			adv_Weapon _Item = (adv_Weapon)a_Item;
			_RarityString = "Weapon";
			_StatString = _ColourString + "Required Level: " + _Item.m_Level +
				"[-]\nDamage: " + _Item.DamagePerHit.ToString("F0") +
				"\nAttack Speed: " + (100 / _Item.SwingDuration).ToString("N0") +
				"\nCritical Chance: " + (_Item.CalculateCriticalValue() * 100).ToString("F0") + "%" +
                "\nDPS: " + _Item.GetDPS().ToString("F2");
		}

		bool _HasEnoughCurrency;
		bool _CostsTokens = false;
		int _Cost;
		if (a_Item.m_CostsTokens && a_IsBuying)
		{
			_Cost = a_Item.m_ItemValueBuy;
			_HasEnoughCurrency = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens() < _Cost;
			_CostsTokens = true;
		}
		else
		{
			if(a_IsBuying)
			{
				_Cost = a_Item.m_ItemValueBuy;
			}
			else
			{
				_Cost = a_Item.m_ItemValueSell;
			}
			_HasEnoughCurrency = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold() < _Cost;
		}

		if (a_IsBuying && _HasEnoughCurrency)
		{
			QuickNavDialogueManager.instance.PlayMerchantBuyFailureVO(a_Item.m_CostsTokens == false);
			m_PopupDisplay.OnAcceptButtonClicked -= OnItemBought;
			m_PopupDisplay.InitNotEnoughCoins(a_Item.m_CostsTokens == false);
		}
		else
		{
			m_PopupDisplay.InitItemPopup(a_Item, a_Texture, a_ButtonText, _RarityString, _Cost.ToString(), _CostsTokens);
		}
	}

	IEnumerator ShowPopupDelayed(string a_Title, string a_Description, Texture a_DisplayImage = null, string a_ButtonText = "", string a_Type = "", string a_Cost = "")
	{
		yield return null;
		m_PopupDisplay.InitPopup(a_Title, a_Description, a_DisplayImage, a_ButtonText, a_Type, a_Cost);
	}

	void SetAllPopupHideObjectsActive(bool a_Active)
	{
		if (m_GameObjectsToHideWithPopupDisplay != null)
		{
			foreach (GameObject _ToHide in m_GameObjectsToHideWithPopupDisplay)
			{
				if (_ToHide != null)
				{
					_ToHide.SetActive(a_Active);
				}
			}
		}
	}

	void OnPopupClosed()
	{
		Debug.Log("Pop up closed");
		m_PopupDisplay.OnAcceptButtonClicked -= OnItemBought;
		m_PopupDisplay.OnAcceptButtonClicked -= OnItemSold;
		m_PopupDisplay.OnAcceptButtonClicked -= SellUniqueMakeSure;
		m_PopupDisplay.OnCancelButtonClicked -= OnPopupClosed;
		SetAllPopupHideObjectsActive(true);
	}

	void OnItemBought()
	{
		m_PopupDisplay.OnAcceptButtonClicked -= OnItemBought;
		m_PopupDisplay.OnCancelButtonClicked -= OnPopupClosed;
		if (!(m_SelectedItem.m_Item is adv_Furniture) &&
			adv_InventoryManager.m_InventManager.IsFull(string.Empty) &&
			m_SelectedItem.m_Item.m_ItemTag != EXP_MULTIPLIER_ITEM_TAG)
		{
			StartCoroutine(ShowPopupDelayed("Cannot Buy Item",
				"[FFFFFF]Your inventory is currently full! Sell items to make space and try purchasing again.[-]", null, "Okay"));
			Debug.Log("Could not buy item because inventory is full!");
			SetAllPopupHideObjectsActive(true);
		}
		else
		{
			Debug.Log("Item bought");
			if (m_SelectedItem.m_Item.m_ItemTag == MYSTERY_BOX_TAG)
			{
				if (!m_MysteryBoxRootCamera.activeInHierarchy)
				{
					PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGold(-1 * m_SelectedItem.m_Item.m_ItemValueBuy);
					Debug.Log("Mystery box bought for " + m_SelectedItem.m_Item.m_ItemValueBuy + " Gold!");
					OpenMysteryBox();
					UpdateGoldLabel(PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold());
				}
				SetAllPopupHideObjectsActive(true);
				QuickNavDialogueManager.instance.PlayMerchantBuySuccessVO(false);
			}
			else if (m_SelectedItem.m_Item.m_ItemTag == EXP_MULTIPLIER_ITEM_TAG)
			{
				if(PersistentPlayerData.m_PlayerData.m_ExperienceMultiplierItemTrackingData.HasExperienceDoublerActive())
				{
					Debug.LogError("Cannot buy experience doubler while it is already active!");
					SetAllPopupHideObjectsActive(true);
				}
				else 
				{
					if (!CorePersistent.Instance.IsGuestAccount)
					{
						JALVIBEXServerManager.GetServerTime(OnGetServerTimeResponse);
					}
					else
					{
						JALVIBEXLocalSaveManager.GetServerTime(OnGetServerTimeResponse);
					}
				}
			}
			else 
			{
				RemoveItemFromList(m_SelectedItem.m_Item);
				Debug.Log("Removed item from list and into inventory AND removed currency.");
				SetAllPopupHideObjectsActive(true);
				m_SelectedItem = null;
				QuickNavDialogueManager.instance.PlayMerchantBuySuccessVO(true);
			}
			IHaveSomethingToSave();
			NGUITools.PlaySound(m_BuySellSuccessSound);
		}
	}

	void SellUniqueMakeSure()
	{
		m_PopupDisplay.OnAcceptButtonClicked -= SellUniqueMakeSure;
		m_PopupDisplay.OnCancelButtonClicked -= OnPopupClosed;
		m_SimplePopup.InitPopup("Sell Unique Item", "Are you sure you want to sell this unique item?", "Sell Unique", "Cancel");
		m_SimplePopup.OnAcceptButtonClicked += OnItemSold;
		m_SimplePopup.OnCancelButtonClicked += OnSellingUniqueCancelled;
	}

	void OnSellingUniqueCancelled()
	{
		m_SimplePopup.OnAcceptButtonClicked -= OnItemSold;
		m_SimplePopup.OnCancelButtonClicked -= OnSellingUniqueCancelled;
		SetAllPopupHideObjectsActive(true);
	}

	void OnItemSold()
	{
		Debug.Log("Item sold");
		RemoveItemFromList(m_SelectedItem.m_Item);
		m_SelectedItem = null;
		m_PopupDisplay.OnAcceptButtonClicked -= OnItemSold;
		m_PopupDisplay.OnCancelButtonClicked -= OnPopupClosed;
		m_SimplePopup.OnAcceptButtonClicked -= OnItemSold;
		m_SimplePopup.OnCancelButtonClicked -= OnSellingUniqueCancelled;
		SetAllPopupHideObjectsActive(true);
		IHaveSomethingToSave();
		NGUITools.PlaySound(m_BuySellSuccessSound);
		QuickNavDialogueManager.instance.PlayMerchantSellVO();
	}

	void ChangeHighlight(MerchantTabs a_ChangeTo)
	{
		var buyButtonUIImageButton = m_BuyButton.GetComponent<UIImageButton>();
		var sellButtonUIImageButton = m_SellButton.GetComponent<UIImageButton>();
		switch (a_ChangeTo)
		{
			case MerchantTabs.Buy:
				buyButtonUIImageButton.normalSprite = m_PressedSprite;
				buyButtonUIImageButton.hoverSprite = m_PressedSprite;
				buyButtonUIImageButton.pressedSprite = m_PressedSprite;
				
				sellButtonUIImageButton.normalSprite = m_NormalSprite;
				sellButtonUIImageButton.hoverSprite = m_HoverSprite;
				sellButtonUIImageButton.pressedSprite = m_PressedSprite;
				break;
			case MerchantTabs.Sell:
				buyButtonUIImageButton.normalSprite = m_NormalSprite;
				buyButtonUIImageButton.hoverSprite = m_HoverSprite;
				buyButtonUIImageButton.pressedSprite = m_PressedSprite;
				
				sellButtonUIImageButton.normalSprite = m_PressedSprite;
				sellButtonUIImageButton.hoverSprite = m_PressedSprite;
				sellButtonUIImageButton.pressedSprite = m_PressedSprite;
				break;
			case MerchantTabs.IAP:
				break;
		}
		buyButtonUIImageButton.enabled = false;
		buyButtonUIImageButton.enabled = true;
		sellButtonUIImageButton.enabled = false;
		sellButtonUIImageButton.enabled = true;
	}

	void PlayRightAnimation(MerchantTabs a_ChangeTo)
	{
		switch (m_ActiveTab)
		{
			case MerchantTabs.Buy:
				if (a_ChangeTo == MerchantTabs.IAP)
				{
					m_PlayAnimation.clipName = Buy2IAPAnimName;
					m_PlayAnimation.playDirection = AnimationOrTween.Direction.Forward;
					m_PlayAnimation.SendMessage("OnClick");
				}
				else if (a_ChangeTo == MerchantTabs.Sell)
				{
					m_PlayAnimation.clipName = Buy2SellAnimName;
					m_PlayAnimation.playDirection = AnimationOrTween.Direction.Forward;
					m_PlayAnimation.SendMessage("OnClick");
				}
				break;
			case MerchantTabs.Sell:
				if (a_ChangeTo == MerchantTabs.IAP)
				{
					m_PlayAnimation.clipName = Sell2IAPAnimName;
					m_PlayAnimation.playDirection = AnimationOrTween.Direction.Forward;
					m_PlayAnimation.SendMessage("OnClick");
				}
				else if (a_ChangeTo == MerchantTabs.Buy)
				{
					m_PlayAnimation.clipName = Buy2SellAnimName;
					m_PlayAnimation.playDirection = AnimationOrTween.Direction.Reverse;
					m_PlayAnimation.SendMessage("OnClick");
				}
				break;
			case MerchantTabs.IAP:
				if (a_ChangeTo == MerchantTabs.Buy)
				{
					m_PlayAnimation.clipName = Buy2IAPAnimName;
					m_PlayAnimation.playDirection = AnimationOrTween.Direction.Reverse;
					m_PlayAnimation.SendMessage("OnClick");
				}
				else if (a_ChangeTo == MerchantTabs.Sell)
				{
					m_PlayAnimation.clipName = Sell2IAPAnimName;
					m_PlayAnimation.playDirection = AnimationOrTween.Direction.Reverse;
					m_PlayAnimation.SendMessage("OnClick");
				}
				break;
		}
	}

	void OnSelectionChange(string a_ItemType)
	{
		m_SecondaryFilterType = SecondaryFilter.OTHERS;
		if (a_ItemType == m_CurrentItemTypesToDisplay)
			return;
		m_CurrentItemTypesToDisplay = a_ItemType;
		Debug.Log("List Tag: " + a_ItemType);
		RestoreOthersButton();
		RestoreLairButton();
		RefreshTab();
	}

	public UILabel m_ItemsTitle;

	string m_NormalLairSprite;
	string m_HoverLairSprite;
	string m_HitLairSprite;
	void ShowLairItems()
	{
		if (m_SecondaryFilterType != SecondaryFilter.LAIR)
		{
			m_SecondaryFilterType = SecondaryFilter.LAIR;
			m_LairButton.normalSprite = m_HoverLairSprite;
			m_LairButton.hoverSprite = m_HoverLairSprite;
			m_LairButton.pressedSprite = m_HoverLairSprite;
			m_LairButton.enabled = false;
			m_LairButton.enabled = true;
			RestoreOthersButton();
			m_ActiveTab = MerchantTabs.Buy;
			RefreshTab();
			m_ItemsTitle.text = "Room Items";
			m_SellButton.SetActive(false);
		
			int _TotalNumFurniture = DatabaseManagerSpiritAnimals.m_DatabaseData.GetTotalNumberOfFurniture();
			int _NumFurnitureInPlayerPossession = adv_InventoryManager.m_InventManager.GetTotalNumFurniture();
			if (_NumFurnitureInPlayerPossession >= _TotalNumFurniture - 3 - 1)
			{
				m_AllFurnitureBought.gameObject.SetActive(true);
			}
			else if (NumFurnitureLeft() == 0)
			{
				m_NoMoreFurniture.gameObject.SetActive(true);
			}
		}
	}

	string m_NormalOthersSprite;
	string m_HoverOthersSprite;
	string m_HitOthersSprite;
	void InitialiseButtonHighlights()
	{
		m_SecondaryFilterType = SecondaryFilter.OTHERS;
		m_OthersButton.normalSprite = m_HoverOthersSprite;
		m_OthersButton.hoverSprite = m_HoverOthersSprite;
		m_OthersButton.pressedSprite = m_HoverOthersSprite;
		m_OthersButton.enabled = false;
		m_OthersButton.enabled = true;
		RestoreLairButton();
		m_ItemsTitle.text = "Equipment";
	}

	void ShowOtherItems()
	{
		if (m_SecondaryFilterType != SecondaryFilter.OTHERS)
		{
			m_SecondaryFilterType = SecondaryFilter.OTHERS;
			m_OthersButton.normalSprite = m_HoverOthersSprite;
			m_OthersButton.hoverSprite = m_HoverOthersSprite;
			m_OthersButton.pressedSprite = m_HoverOthersSprite;
			m_OthersButton.enabled = false;
			m_OthersButton.enabled = true;
			RestoreLairButton();
			m_AllFurnitureBought.gameObject.SetActive(false);
			m_NoMoreFurniture.gameObject.SetActive(false);
			RefreshTab();
			m_ItemsTitle.text = "Equipment";
			m_SellButton.SetActive(true);
		}
	}

	void RefreshTab()
	{
		switch (m_ActiveTab)
		{
			case MerchantTabs.Buy:
				ChangeToBuy(true);
				break;
			case MerchantTabs.Sell:
				ChangeToSell(true);
				break;
			case MerchantTabs.IAP:
				ChangeToIAP(true);
				break;
		}
	}

	void RestoreLairButton()
	{
		m_LairButton.normalSprite = m_NormalLairSprite;
		m_LairButton.hoverSprite = m_HoverLairSprite;
		m_LairButton.pressedSprite = m_HitLairSprite;
		m_LairButton.target.spriteName = m_NormalLairSprite;
	}

	void RestoreOthersButton()
	{
		m_OthersButton.normalSprite = m_NormalOthersSprite;
		m_OthersButton.hoverSprite = m_HoverOthersSprite;
		m_OthersButton.pressedSprite = m_HitOthersSprite;
		m_OthersButton.target.spriteName = m_NormalOthersSprite;
	}

	void ChangeToBuy()
	{
		lastScrollVal = 0;
		ChangeToBuy(false);
	}

	void ChangeToBuy(bool force)
	{
		ChangeHighlight(MerchantTabs.Buy);
		if (m_ActiveTab == MerchantTabs.Buy && !force)
			return;
		m_ActiveTab = MerchantTabs.Buy;
		ClearItemStorage();
		m_SellAllButton.SetActive(false);

		m_ObjectsToBuy.Sort(delegate (adv_Item p1, adv_Item p2)
		{
			if (p1.m_Rarity != p2.m_Rarity)
			{
				return ArmouryItemListManager.IsFirstRarer(p1.m_Rarity, p2.m_Rarity) ? 1 : -1;
			}
			if (p1.m_ItemValueSell > p2.m_ItemValueSell)
				return 1;
			else if (p1.m_ItemValueSell < p2.m_ItemValueSell)
				return -1;
			return 0;
		});
		if (m_SecondaryFilterType == SecondaryFilter.OTHERS)
		{
			var mysteryBox = GetMysteryBox();
			m_ItemStorage.Instantiate(mysteryBox, true);
			if (!PersistentPlayerData.m_PlayerData.m_ExperienceMultiplierItemTrackingData.HasExperienceDoublerActive() && 
				PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level < Constants.MAX_LEVEL)
			{
				var expItem = GetExperienceMultiplierItem();
				m_ItemStorage.Instantiate(expItem, true);
			}
		}
		for (int i = 0; i < m_ObjectsToBuy.Count; i++)
		{
			if (ItemThroughFilter(m_ObjectsToBuy[i]))
			{
				m_ItemStorage.Instantiate(m_ObjectsToBuy[i], true);
			}
		}
		StartCoroutine(DelayedRepositioning(m_ObjectsToBuy.Count));
		m_InventoryCountDisplay.OnEnable();
	}

	IEnumerator DelayedRepositioning(int count)
	{
		m_ItemStorage.gameObject.SetActive(false);
		yield return null;
		m_ItemStorage.gameObject.SetActive(true);
		m_ItemStorage.RepositionList();
		if (count > 5)
		{
			m_ItemStorage.m_Draggable.verticalScrollBar.scrollValue = lastScrollVal;
		}
		else {
			m_ItemStorage.m_Draggable.verticalScrollBar.scrollValue = 0;
		}
		Vector3 _Tmp = m_DraggableTransform.position;
		_Tmp.x = m_InitialDraggableX;
		m_DraggableTransform.position = _Tmp;
	}


	void ChangeToSell()
	{
		lastScrollVal = 0;
		ChangeToSell(false);
	}

	void ChangeToSell(bool force)
	{
		ChangeHighlight(MerchantTabs.Sell);
		if (m_ActiveTab == MerchantTabs.Sell && !force)
			return;
		m_ActiveTab = MerchantTabs.Sell;
		ClearItemStorage();
		if (m_ObjectsToSell.Count > 0 && !OnlyUniquesLeft())
		{
			m_SellAllButton.SetActive(true);
		}
		else
		{
			m_SellAllButton.SetActive(false);
		}
		SortObjectsToSellList();
		for (int i = 0; i < m_ObjectsToSell.Count; i++)
		{
			if (ItemThroughFilter(m_ObjectsToSell[i]))
			{
				m_ItemStorage.Instantiate(m_ObjectsToSell[i], false);
			}
		}
		StartCoroutine(DelayedRepositioning(m_ObjectsToSell.Count));
		m_InventoryCountDisplay.OnEnable();
	}

	bool ItemThroughFilter(adv_Item a_Item)
	{
		if (m_SecondaryFilterType == SecondaryFilter.LAIR && a_Item.m_Type == adv_ItemStructs.ItemType.FURNITURE
			|| m_SecondaryFilterType == SecondaryFilter.OTHERS && a_Item.m_Type != adv_ItemStructs.ItemType.FURNITURE)
		{
			return true;
		}
		return false;
	}

	void SellAllItems()
	{
		m_SimplePopup.OnCancelButtonClicked += SellAllItemsCancelled;
		m_SimplePopup.OnAcceptButtonClicked += DoSellAllItems;
		int _TotalSellPrice = 0;
		foreach (adv_Item _Item in m_ObjectsToSell)
		{
			if (_Item.m_Rarity != adv_ItemStructs.Rarity.UNIQUE && _Item.m_Rarity != adv_ItemStructs.Rarity.CAPTAIN_EQUIPMENT)
			{
				_TotalSellPrice += _Item.m_ItemValueSell;
			}
		}
		m_SimplePopup.InitPopup("Sell All Items?", "Are you sure you want to sell all your (non-unique) items for " + _TotalSellPrice.ToString("N0") + " gold?", "Yes", "Cancel");
	}

	void DoSellAllItems()
	{
		m_SimplePopup.OnCancelButtonClicked -= SellAllItemsCancelled;
		m_SimplePopup.OnAcceptButtonClicked -= DoSellAllItems;
		int _TotalSellPrice = 0;
		int _Index = 0;
		while (!OnlyUniquesLeft() && _Index < m_ObjectsToSell.Count)
		{
			if (m_ObjectsToSell[_Index].m_Rarity == adv_ItemStructs.Rarity.UNIQUE)
			{
				_Index++;
			}
			else if (m_ObjectsToSell[_Index].m_Rarity == adv_ItemStructs.Rarity.CAPTAIN_EQUIPMENT)
			{
				_Index++;
			}
			else
			{
				_TotalSellPrice += m_ObjectsToSell[_Index].m_ItemValueSell;
				m_ObjectsToBuy.Add(m_ObjectsToSell[_Index]);
				adv_InventoryManager.m_InventManager.RemoveItem(m_ObjectsToSell[_Index].m_ItemTag);
				AppMeasurementBinding.SpiritAnimals_Merchant_ItemSold(m_ObjectsToSell[_Index].m_ItemTag, m_ObjectsToSell[_Index].m_ItemValueSell);
				m_ObjectsToSell.RemoveAt(_Index);
			}
		}
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGold(_TotalSellPrice, true);
		UpdateGoldLabel(PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold());
		lastScrollVal = 0;
		MedalFramework.instance.GetMedal("SA_GAME_24", -1);
		ChangeToSell(true);
		PersistentPlayerData.m_PlayerData.SaveToFile(true);
		m_SomethingToSave = false;
	}

	bool OnlyUniquesLeft()
	{
		bool _OnlyUniquesLeft = true;
		foreach (adv_Item _Item in m_ObjectsToSell)
		{
			if (_Item.m_Rarity != adv_ItemStructs.Rarity.UNIQUE && _Item.m_Rarity != adv_ItemStructs.Rarity.CAPTAIN_EQUIPMENT)
			{
				_OnlyUniquesLeft = false;
				break;
			}
		}
		return _OnlyUniquesLeft;
	}

	void SellAllItemsCancelled()
	{
		m_SimplePopup.OnCancelButtonClicked -= SellAllItemsCancelled;
		m_SimplePopup.OnAcceptButtonClicked -= DoSellAllItems;
	}

	void ForceRestock()
	{
		int _RemainingRestocks = PersistentPlayerData.m_PlayerData.m_MerchData.m_RemainingRestocks;
		m_SimplePopup.OnCancelButtonClicked += CancelledRestockPopup;
		if (_RemainingRestocks <= 0)
		{
			if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens() >= 1)
			{
				m_SimplePopup.OnAcceptButtonClicked += Buy3Restocks;
				m_SimplePopup.InitPopup("Quick Restock", "Do you want to purchase 3 quick restocks for 1 greenheart token? Quick restocks allow you to change Mustela's inventory instantly.", "Yes", "Cancel");
			}
			else
			{
				m_SimplePopup.OnCancelButtonClicked -= CancelledRestockPopup;
				m_NotEnoughTokensPopup.SetActive(true);
				UIButtonMessage _ButtonMessage = m_NotEnoughTokensPopup.GetComponentInChildren<UIButtonMessage>();
				_ButtonMessage.target = this.gameObject;
				_ButtonMessage.functionName = "PopupDisabled";

			}
		}
		else
		{
			m_SimplePopup.OnAcceptButtonClicked += DoForceRestock;
			m_SimplePopup.InitPopup("Restock?", "Are you sure you want to restock the Merchant? (You have " + _RemainingRestocks.ToString() + " restocks remaining.)", "Yes", "Cancel");
		}
	}

	void PopupDisabled()
	{
		m_NotEnoughTokensPopup.SetActive(false);
	}

	void Buy3Restocks()
	{
		m_SimplePopup.OnAcceptButtonClicked -= Buy3Restocks;
		m_SimplePopup.OnCancelButtonClicked -= CancelledRestockPopup;
		PersistentPlayerData.m_PlayerData.m_MerchData.m_RemainingRestocks = 3;
		int _Cost = 1;
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGreenheartTokens(-_Cost);
		UpdateRestockButtonText();
		UpdateTokensLabel(PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens());
		AppMeasurementBinding.SpiritAnimals_Merchant_ItemPurchased("Restocking", 0, _Cost);
		IHaveSomethingToSave();
	}

	void DoForceRestock()
	{
		m_SimplePopup.OnAcceptButtonClicked -= DoForceRestock;
		m_SimplePopup.OnCancelButtonClicked -= CancelledRestockPopup;
		PersistentPlayerData.m_PlayerData.m_MerchData.m_RemainingRestocks--;
		AppMeasurementBinding.SpiritAnimals_Merchant_Restocking(3 - PersistentPlayerData.m_PlayerData.m_MerchData.m_RemainingRestocks);
		StartCoroutine(DelayedForceRestock());
	}

	IEnumerator DelayedForceRestock()
	{
		yield return null;
		yield return null;
		PersistentPlayerData.m_PlayerData.m_MerchData.SetLastRestockedTime(DateTime.MinValue);
		OnEnable();
	}

	void UpdateRestockButtonText()
	{
		int _RemainingRestocks = PersistentPlayerData.m_PlayerData.m_MerchData.m_RemainingRestocks;
		if (_RemainingRestocks <= 0)
		{
			m_RestockButtonLabel.text = "Quick Restock";
		}
		else
		{
			m_RestockButtonLabel.text = "Restock (" + _RemainingRestocks.ToString() + " left)";
		}
	}

	void CancelledRestockPopup()
	{
		m_SimplePopup.OnAcceptButtonClicked -= Buy3Restocks;
		m_SimplePopup.OnAcceptButtonClicked -= DoForceRestock;
		m_SimplePopup.OnCancelButtonClicked -= CancelledRestockPopup;
	}

	public int NumFurnitureLeft()
	{
		int _NumFurnitureLeft = 0;
		foreach (adv_Item _Item in m_ObjectsToBuy)
		{
			if (_Item is adv_Furniture)
			{
				_NumFurnitureLeft++;
			}
		}
		return _NumFurnitureLeft;
	}

	void ChangeToIAP()
	{
		ChangeToIAP(false);
	}

	void ChangeToIAP(bool force)
	{
		ChangeHighlight(MerchantTabs.IAP);
		if (m_ActiveTab == MerchantTabs.IAP && !force)
			return;
		m_ActiveTab = MerchantTabs.IAP;
		ClearItemStorage();
		for (int i = 0; i < m_ObjectsInIAP.Count; i++)
		{
			if (m_ObjectsInIAP[i].m_Type.ToString() == m_CurrentItemTypesToDisplay || m_CurrentItemTypesToDisplay == "All Items")
			{
				m_ItemStorage.Instantiate(m_ObjectsInIAP[i], true);
				m_ItemStorage.GetLastItem().m_Background.color = new Color(1.0f, 0.84f, 0.0f, 1.0f);
			}
		}
		StartCoroutine(DelayedRepositioning(m_ObjectsInIAP.Count));
	}

	void ClearItemStorage()
	{
		m_ItemStorage.ClearList();
	}

	void ClearRestOfItemStorage(int a_StartIndex)
	{
	}

	public void DoTimeCheck()
	{
		DateTime _RestockDue = DateTime.Now;
		TimeSpan _TimeLeft = PersistentPlayerData.m_PlayerData.m_MerchData.GetLastRestockedTime() + TimeSpan.FromHours(ConstantsHolder.instance.GetByTag("RestockInterval_Merchant").m_Float) - _RestockDue;
		string _HourText = string.Empty;
		int _Hours = Mathf.FloorToInt((float)_TimeLeft.TotalHours);
		if(_Hours > 0)
		{
			_HourText = _Hours.ToString();
			if(_Hours == 1)
			{
				_HourText += " hour and ";
			}
			else
			{
				_HourText += " hours and ";
			}
		}
		m_TimeLeftLabel.text = "Mustela's inventory will restock in [f3cb54]"
			+ _HourText + _TimeLeft.Minutes + " minutes[-].\nCheck back later for new items from across Erdas.";
	}

	#region -------------------------- Mystery Box
	public const string				MYSTERY_BOX_TAG = "MysteryBox";
	public Animation				m_MysteryBoxAnimation;
	public ParticleSystem			m_MysteryBoxParticles;
	public GameObject				m_MysteryBoxRootCamera;
	public Transform				m_RewardParent;
	public GameObject				m_Reward3DAsset;
	public GameObject				m_3DGreenheartTokenPrefab;
	public Camera					m_NGUICamera;
	float							m_ParticlesDelay = 1.65f;

	void OpenMysteryBox()
	{		
		float CommonChance = ConstantsHolder.instance.GetByTag("MYSTERY_BOX_COMMON_CHANCE").m_Float;
		float RareChance = ConstantsHolder.instance.GetByTag("MYSTERY_BOX_RARE_CHANCE").m_Float;
		float LegendaryChance = ConstantsHolder.instance.GetByTag("MYSTERY_BOX_LEGENDARY_CHANCE").m_Float;
		float UniqueChance = ConstantsHolder.instance.GetByTag("MYSTERY_BOX_UNIQUE_CHANCE").m_Float;
		float GHTChance = ConstantsHolder.instance.GetByTag("MYSTERY_BOX_GHT_CHANCE").m_Float;
		float _TotalChance = CommonChance + RareChance + LegendaryChance + UniqueChance + GHTChance;

		int _PlayerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		int _PlayerLevelCappedByMaxEquipmentLevelInDatabase = Mathf.Min(_PlayerLevel, 40);
		DatabaseEquipment _DatabaseEquipment = null;
		int _GHTPrize = 0;
		bool _Weapon = UnityEngine.Random.value < 0.5f;
		float _Rand = UnityEngine.Random.value * _TotalChance;
		
		if (_Rand <= CommonChance)
		{			
			List<DatabaseEquipment> _CommonRewards = new List<DatabaseEquipment>();
			foreach (DatabaseEquipment _Equipment in DatabaseManagerSpiritAnimals.m_DatabaseData.GetAllEquipment())
			{
				if(!_Equipment.GetItemDroppable())
				{
					continue;
				}
				if (_Equipment.GetItemRarity() == (int)adv_ItemStructs.Rarity.COMMON && _Equipment.GetEQLevel() == _PlayerLevelCappedByMaxEquipmentLevelInDatabase)
				{
					if ((_Weapon && _Equipment is DatabaseWeapon) ||
						(!_Weapon && _Equipment is DatabaseArmour))
					{
						_CommonRewards.Add(_Equipment);
					}
				}
			}
			if (_CommonRewards.Count == 0)
			{
				_GHTPrize = ConstantsHolder.instance.GetByTag("MYSTERY_BOX_GHT_PRIZE").m_Integer;
			}
			else
			{
				_DatabaseEquipment = _CommonRewards[UnityEngine.Random.Range(0, _CommonRewards.Count)];
			}
		}
		else if (_Rand <= CommonChance + RareChance)
		{
			List<DatabaseEquipment> _RareRewards = new List<DatabaseEquipment>();
			foreach (DatabaseEquipment _Equipment in DatabaseManagerSpiritAnimals.m_DatabaseData.GetAllEquipment())
			{
				if(!_Equipment.GetItemDroppable())
				{
					continue;
				}
				if (_Equipment.GetItemRarity() == (int)adv_ItemStructs.Rarity.RARE && _Equipment.GetEQLevel() == _PlayerLevelCappedByMaxEquipmentLevelInDatabase)
				{
					if ((_Weapon && _Equipment is DatabaseWeapon) ||
						(!_Weapon && _Equipment is DatabaseArmour))
					{
						_RareRewards.Add(_Equipment);
					}
				}
			}
			if (_RareRewards.Count == 0)
			{
				_GHTPrize = ConstantsHolder.instance.GetByTag("MYSTERY_BOX_GHT_PRIZE").m_Integer;
			}
			else
			{
				_DatabaseEquipment = _RareRewards[UnityEngine.Random.Range(0, _RareRewards.Count)];
				_DatabaseEquipment.FixRangedWeaponSlot();
				if (_DatabaseEquipment.GetEQSlot() == (int)EquipmentSlot.MELEE_WEAPON)
				{
					MedalFramework.instance.GetMedal("SA_GAME_30", -1);
				}
				else if (_DatabaseEquipment.GetEQSlot() == (int)EquipmentSlot.RANGED_WEAPON)
				{
					MedalFramework.instance.GetMedal("SA_GAME_31", -1);
				}
			}
		}
		else if (_Rand <= CommonChance + RareChance + LegendaryChance)
		{
			List<DatabaseEquipment> _LegendaryRewards = new List<DatabaseEquipment>();
			foreach (DatabaseEquipment _Equipment in DatabaseManagerSpiritAnimals.m_DatabaseData.GetAllEquipment())
			{
				if(!_Equipment.GetItemDroppable())
				{
					continue;
				}
				if (_Equipment.GetItemRarity() == (int)adv_ItemStructs.Rarity.LEGENDARY && _Equipment.GetEQLevel() == _PlayerLevelCappedByMaxEquipmentLevelInDatabase)
				{
					if ((_Weapon && _Equipment is DatabaseWeapon) ||
						(!_Weapon && _Equipment is DatabaseArmour))
					{
						_LegendaryRewards.Add(_Equipment);
					}
				}
			}
			if (_LegendaryRewards.Count == 0)
			{
				_GHTPrize = ConstantsHolder.instance.GetByTag("MYSTERY_BOX_GHT_PRIZE").m_Integer;
			}
			else {

				_DatabaseEquipment = _LegendaryRewards[UnityEngine.Random.Range(0, _LegendaryRewards.Count)];
			}
		}
		else if (_Rand <= (_TotalChance - UniqueChance))
		{
			_GHTPrize = ConstantsHolder.instance.GetByTag("MYSTERY_BOX_GHT_PRIZE").m_Integer;
		}
		else
		{
			List<DatabaseEquipment> _UniqueRewards = new List<DatabaseEquipment>();
			foreach (DatabaseEquipment _Equipment in DatabaseManagerSpiritAnimals.m_DatabaseData.GetAllEquipment())
			{
				if(!_Equipment.GetItemDroppable())
				{
					continue;
				}
				if (_Equipment.GetItemRarity() == (int)adv_ItemStructs.Rarity.UNIQUE && _Equipment.GetEQLevel() == _PlayerLevelCappedByMaxEquipmentLevelInDatabase)
				{
					_UniqueRewards.Add(_Equipment);
				}
			}
			if (_UniqueRewards.Count > 0)
			{
				_DatabaseEquipment = _UniqueRewards[UnityEngine.Random.Range(0, _UniqueRewards.Count)];
				_DatabaseEquipment.FixRangedWeaponSlot();
				if (_DatabaseEquipment.GetEQSlot() == (int)EquipmentSlot.MELEE_WEAPON)
				{
					MedalFramework.instance.GetMedal("SA_GAME_32", -1);
				}
				else if (_DatabaseEquipment.GetEQSlot() == (int)EquipmentSlot.RANGED_WEAPON)
				{
					MedalFramework.instance.GetMedal("SA_GAME_33", -1);
				}
				else
				{
					MedalFramework.instance.GetMedal("SA_GAME_27", -1);
				}
			}
			else
			{
				_GHTPrize = ConstantsHolder.instance.GetByTag("MYSTERY_BOX_GHT_PRIZE").m_Integer;
			}
		}

		adv_Item _Item = null;

		if (_GHTPrize > 0)
		{
			Debug.Log("Player received " + _GHTPrize + " Greenheart Tokens!");
			PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGreenheartTokens(_GHTPrize);
			StaticMono.GetInstance().StartCoroutine(ShowPopupDelayed("You've opened the Mystery Box!", "Inside you've found " + _GHTPrize + " Greenheart Token" + (_GHTPrize > 1 ? "s" : string.Empty) + "!", m_GreencloakTokenIcon, "Okay"));
			m_Reward3DAsset = GameObject.Instantiate(m_3DGreenheartTokenPrefab) as GameObject;
			AppMeasurementBinding.SpiritAnimals_Merchant_ItemPurchased("mysterybox-Greenheart Token", m_SelectedItem.m_Item.m_ItemValueBuy, 0);
		}
		else {
			Debug.Log("Player received Item: " + _DatabaseEquipment.GetItemTag() + ", with Name: " + _DatabaseEquipment.GetItemName() + "!");

			adv_InventoryManager.m_InventManager.AddItem(_DatabaseEquipment.GetItemTag());
			_Item = _DatabaseEquipment.ToItem();
			m_ObjectsToSell.Add(_Item);
			string _RarityString = DatabaseBaseObject.ToCamelCase(_Item.m_Rarity.ToString());
			if (_Item.m_Rarity == adv_ItemStructs.Rarity.RARE)
			{
				_RarityString = "[9CD2FF]" + _RarityString + "[-]";
			}
			else if (_Item.m_Rarity == adv_ItemStructs.Rarity.UNIQUE)
			{
				_RarityString = "[FFC000]" + _RarityString + "[-]";
			}
			Texture _Tex = bfsResources.Load(_Item.GetFormatted2DString()) as Texture;


			if (_Item is adv_Weapon)
			{
				adv_Weapon _Weapon_Item = _Item as adv_Weapon;
				if(_Weapon_Item.m_WeaponModularAsset != null)
				{
					var _WeaponModularAsset = _Weapon_Item.m_WeaponModularAsset;
					m_Reward3DAsset = new GameObject("Modular Weapon");
					_WeaponModularAsset.InstantiateModularWeapon(m_Reward3DAsset);
					
					if (_Weapon_Item.m_Slot == EquipmentSlot.MELEE_WEAPON)
					{
						PaperDollMaker.AddEnchantmentParticleEffect(m_Reward3DAsset, _Weapon_Item, PersistentPlayerData.m_PlayerData.m_PlayerCombat);
					}
					else {
						PaperDollMaker.AddRangedEnchantmentParticleEffect(m_Reward3DAsset, _Weapon_Item, PersistentPlayerData.m_PlayerData.m_PlayerCombat);
					}
				}
				else {
					var _UnmodularWeapon3DString = _Item.GetFormatted3DString();
					m_Reward3DAsset = GameObject.Instantiate((GameObject)(bfsResources.Load(_UnmodularWeapon3DString, typeof(GameObject)))) as GameObject;
				}
			}
			else
			{
				adv_Armour _Armour_Item = _Item as adv_Armour;
				var _Armour2DString = _Item.GetFormatted3DString();
				m_Reward3DAsset = GameObject.Instantiate((GameObject)(bfsResources.Load(_Armour2DString, typeof(GameObject)))) as GameObject;
				PaperDollMaker.UpdateArmourEffects(m_Reward3DAsset, _Armour_Item, PersistentPlayerData.m_PlayerData.m_PlayerCombat);
			}
			StaticMono.GetInstance().StartCoroutine(ShowPopupDelayed("You've opened the Mystery Box!", "Inside you've found " + _Item.m_Name + " (" + _RarityString + ")", _Tex, "Okay"));
			AppMeasurementBinding.SpiritAnimals_Merchant_ItemPurchased("mysterybox-" + _DatabaseEquipment.GetItemTag(), m_SelectedItem.m_Item.m_ItemValueBuy, 0);
		}
		m_Reward3DAsset.transform.parent = m_RewardParent;
		m_Reward3DAsset.transform.localPosition = Vector3.zero;
		m_Reward3DAsset.transform.localRotation = Quaternion.identity;
		Vector3 _TempRewardParentPos = m_RewardParent.localPosition;
		_TempRewardParentPos.y = 0.81f;
		if (_Item != null)
		{
			if (_Item is adv_Weapon)
			{
				adv_Weapon _RewardWeapon = _Item as adv_Weapon;
				WeaponClass _WeaponType = _RewardWeapon.m_WeaponType;
				if (_WeaponType == WeaponClass.BOW)
				{
					m_Reward3DAsset.transform.localEulerAngles = new Vector3(343, 106, 285);
				}
				else if (_WeaponType == WeaponClass.CROSSBOW)
				{
					m_Reward3DAsset.transform.localEulerAngles = new Vector3(310, 336, 95);
				}
				else
				{
					m_Reward3DAsset.transform.localEulerAngles = new Vector3(0, 90, 40);
					if (_WeaponType == WeaponClass.MACE || _WeaponType == WeaponClass.AXE)
					{
						m_Reward3DAsset.transform.localPosition = new Vector3(-0.34f, 0, 0);
					}
					else if (_WeaponType == WeaponClass.DAGGER)
					{
						m_Reward3DAsset.transform.localPosition = new Vector3(-0.13f, 0, 0);
					}
					else if (_WeaponType == WeaponClass.SWORD)
					{
						m_Reward3DAsset.transform.localPosition = new Vector3(-0.26f, 0, 0);
					}
				}
				_TempRewardParentPos.y = 0.9f;
			}
			else
			{
				adv_Armour _Armour = _Item as adv_Armour;
				if (_Armour.m_Slot == EquipmentSlot.FEET)
				{
					m_Reward3DAsset.transform.localPosition = new Vector3(0, 0.65f, 0);
				}
				else if (_Armour.m_Slot == EquipmentSlot.LEGS)
				{
					m_Reward3DAsset.transform.localPosition = new Vector3(0, 0.28f, 0);
				}
				else if (_Armour.m_Slot == EquipmentSlot.CAPE)
				{
					m_Reward3DAsset.transform.localEulerAngles = new Vector3(0, 180, 0);
				}
			}
		}
		m_RewardParent.localPosition = _TempRewardParentPos;
		m_NGUICamera.gameObject.SetActive(false);
		StaticMono.GetInstance().StartCoroutine(PlayMysteryBoxSequence(3.4f));
	}

	IEnumerator PlayMysteryBoxSequence(float a_TotalTime)
	{
		NGUITools.PlaySound(m_MysteryBoxSound);
		float _StartTime = scrTimeKeeper.Instance.f_realTime;
		while (_StartTime + a_TotalTime > scrTimeKeeper.Instance.f_realTime)
		{
			float _CurrTime = scrTimeKeeper.Instance.f_realTime;
			if (m_MysteryBoxRootCamera == null)
				yield break;
			if (!m_MysteryBoxRootCamera.activeInHierarchy)
			{
				m_MysteryBoxRootCamera.SetActive(true);
				m_MysteryBoxParticles.gameObject.SetActive(false);
				m_RewardParent.gameObject.SetActive(false);
				m_MysteryBoxAnimation.Play();
			}
			if (_CurrTime - _StartTime > m_ParticlesDelay)
			{
				m_MysteryBoxParticles.gameObject.SetActive(true);
				StaticMono.GetInstance().StartCoroutine(ShowRewardAfterDelay(0.10f));
			}
			yield return null;
		}
		// we can destroy the item here
		GameObject.Destroy(m_Reward3DAsset);
		m_Reward3DAsset = null;
		m_MysteryBoxRootCamera.SetActive(false);
		m_NGUICamera.gameObject.SetActive(true);
	}

	IEnumerator ShowRewardAfterDelay(float a_Delay)
	{
		yield return new WaitForSeconds(a_Delay);
		m_RewardParent.gameObject.SetActive(true);
	}

	IEnumerator ShowNGUICamera(bool a_Show)
	{
		yield return null;
		m_NGUICamera.gameObject.SetActive(a_Show);
	}

	int GetMysteryBoxCost()
	{
		float _TierTwoMultiplier = ConstantsHolder.instance.GetByTag("MYSTERY_BOX_QTIER2_MULT").m_Float;
		int _PlayerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		int _CappedLevel = Mathf.Min(_PlayerLevel, 40);
		int _Cost = Mathf.FloorToInt(30f * Mathf.Pow(_CappedLevel, 1.1f) * _TierTwoMultiplier);
		_Cost += _Cost * 20 / 100;
		return _Cost;
	}
	adv_Item GetMysteryBox()
	{
		return new adv_Item
		{
			m_ItemTag = MYSTERY_BOX_TAG,
			m_Name = "Mystery Box",
			m_ItemValue = GetMysteryBoxCost(),
			m_Description = "An intriguing box containing a surprise item. What could be inside?",
			m_Type = adv_ItemStructs.ItemType.CONSUMABLE,
			m_2DDataID = "Assets/Resources/2D-Assets/Items/Icon_MysteryBox.png",
			m_Rarity = adv_ItemStructs.Rarity.SPECIAL
		};
	}
	#endregion

	int GetExperienceMultiplierCost()
	{
		float _TierTwoMultiplier = ConstantsHolder.instance.GetByTag("MYSTERY_BOX_QTIER2_MULT").m_Float;
		int _PlayerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		int _CappedLevel = Mathf.Min(_PlayerLevel, 40);
		int _Cost = Mathf.FloorToInt(30f * Mathf.Pow(_CappedLevel, 1.1f) * _TierTwoMultiplier);
		return _Cost;
	}

	adv_Item GetExperienceMultiplierItem()
	{
		return new adv_Item
		{
			m_ItemTag = EXP_MULTIPLIER_ITEM_TAG,
			m_Name = "Experience Boost",
			m_ItemValue = 6,
			m_CostsTokens = true,
			m_Description = "A mysterious item that doubles the experience gained for one hour.",
			m_Type = adv_ItemStructs.ItemType.CONSUMABLE,
			m_2DDataID = "Assets/Resources/2D-Assets/Items/Icon_expX2.png",
			m_Rarity = adv_ItemStructs.Rarity.SPECIAL
		};
	}

	void OnGetServerTimeResponse(bool a_Success, ServerResponse a_Response)
	{
		// was success
		if (a_Success)
		{
			TimeReceivedBuyExp();
		}
		else
		{
			Debug.LogError("Error getting server time. Can't proceed. Trying again... Error: " + a_Response.m_Error);
			SetAllPopupHideObjectsActive(true);
		}
	}

	void OnGetServerTimeResponse(bool a_Success, DateTime a_Response)
	{
		// was success
		if (a_Success)
		{
			TimeReceivedBuyExp();
		}
		else
		{
			Debug.LogError("Error getting server time. Can't proceed. Trying again... Error: Unknown");
			SetAllPopupHideObjectsActive(true);
		}
	}

	void TimeReceivedBuyExp()
	{
		PersistentPlayerData.m_PlayerData.m_ExperienceMultiplierItemTrackingData.JustPurchasedMultiplier(m_TimeDoubleExp, 2f);
		expBar.activateDoubleXpBar();

		PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGreenheartTokens(-GetExperienceMultiplierItem().m_ItemValueBuy);
		UpdateTokensLabel(PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens());
		AppMeasurementBinding.SpiritAnimals_Merchant_ItemPurchased(EXP_MULTIPLIER_ITEM_TAG, 0, GetExperienceMultiplierItem().m_ItemValueBuy);
		SetAllPopupHideObjectsActive(true);
		m_SelectedItem = null;
		QuickNavDialogueManager.instance.PlayMerchantBuySuccessVO(true);
		RefreshTab();
	}

	public GameObject m_BarberParent;
	public void GoToBarberShop()
	{
		m_BarberParent.SetActive(true);
		transform.parent.gameObject.SetActive(false);
		if(m_PetRenderLayerTarget_Barber != null)
		{
			m_PetRenderLayerTarget_Barber.SetActive(false);
		}
	}

	public GameObject m_DyeShopParent;
	public void GoToDyeShop()
	{
		m_DyeShopParent.SetActive(true);
		transform.parent.gameObject.SetActive(false);
		if(m_PetRenderLayerTarget_DyeShop != null)
		{
			m_PetRenderLayerTarget_DyeShop.SetActive(false);
		}
	}

}
