using System.Collections.Generic;
using System;
using System.Collections;
using System.Linq;

using UnityEngine;

/// <summary>
/// Slot-based inventory. m_SlotNumber is the capacity, and m_ItemSlots holds one stack per entry,
/// appended at the end.
/// </summary>
public class adv_Container : adv_Item 
{
	public adv_Container () : base()
	{	
		m_SlotNumber = 1;
		m_Name = string.Empty;
		m_Type = adv_ItemStructs.ItemType.CONTAINER;
		m_ItemTag = string.Empty;
		m_Usable = false;
		m_StacksIn = 1;
		m_ItemValue = 0;
		m_DestroyOnUse = false;
		m_Rarity = adv_ItemStructs.Rarity.COMMON;
		m_Droppable = false;
		m_Weight = 1f;
		m_CurrentStack = 0;
		m_Description = string.Empty;
		m_2DDataID = string.Empty;
		m_3DDataID = string.Empty;
		m_Durability = 1;
		m_CurrentDurability = 1;
	}
	
	public adv_Container (int a_SlotNumber) 
	{
		m_SlotNumber = a_SlotNumber;
		m_Name = string.Empty;
		m_Type = adv_ItemStructs.ItemType.CONTAINER;
		m_ItemTag = string.Empty;
		m_Usable = false;
		m_StacksIn = 1;
		m_ItemValue = 0;
		m_DestroyOnUse = false;
		m_Rarity = adv_ItemStructs.Rarity.COMMON;
		m_Droppable = false;
		m_Weight = 1f;
		m_CurrentStack = 0;
		m_Description = string.Empty;
		m_2DDataID = string.Empty;
		m_3DDataID = string.Empty;
		m_Durability = 1;
		m_CurrentDurability = 1;
	}

	/// <summary>
	/// This copies the item fields and slot count only. The item list is not copied, so the copy
	/// starts empty.
	/// </summary>
	public adv_Container(adv_Container a_Copy)
	{
		m_SlotNumber = a_Copy.m_SlotNumber;
		m_Name = a_Copy.m_Name;
		m_Type = a_Copy.m_Type;
		m_ItemTag = a_Copy.m_ItemTag;
		m_Usable = a_Copy.m_Usable;
		m_StacksIn = a_Copy.m_StacksIn;
		m_ItemValue = a_Copy.m_ItemValue;
		m_DestroyOnUse = a_Copy.m_DestroyOnUse;
		m_Rarity = a_Copy.m_Rarity;
		m_Droppable = a_Copy.m_Droppable;
		m_Weight = a_Copy.m_Weight;
		m_CurrentStack = a_Copy.m_CurrentStack;
		m_Description = a_Copy.m_Description;
		m_2DDataID = a_Copy.m_2DDataID;
		m_3DDataID = a_Copy.m_3DDataID;
		m_Durability = a_Copy.m_Durability;
		m_CurrentDurability = a_Copy.m_CurrentDurability;
	}
	
	/// <summary>
	/// Activate this container.
	/// NOTE: Containers can't be activated right now since that is them opening themselves in the UI - where this would be called if invalid.
	/// </summary>
	/// <returns>
	/// True if the item was used, false if not. Will be false if the item should not be consumed/destroyed/removed from counts.
	/// </returns>
	public override bool Activate()
	{
		bool Ret = false;
		
		return Ret;
	}
	
	private adv_Item[] GetItem (string a_ItemID)
	{
		return m_ItemSlots.FindAll(delegate(adv_Item obj) 
		       {
			return (obj).m_ItemTag == a_ItemID;
		}).ToArray<adv_Item>();
	}
	
	/// <summary>
	/// Gets the items slots based on their tag
	/// </summary>
	/// <returns></returns>
	private int[] GetItemSlots(string a_ItemID)
	{
		List<int> foundSlots = new List<int>();
		
		for (int i = 0; i < m_ItemSlots.Count; ++i)
		{
			adv_Item item = m_ItemSlots[i];
			
			if (item.m_ItemTag == a_ItemID)
				foundSlots.Add(i);
		}
		
		return foundSlots.ToArray();
	}
	
	public adv_Item GetSlot(int a_Slot)
	{
		return m_ItemSlots[a_Slot];	
	}
	
	public int GetCapacity()
	{
		return m_SlotNumber;
	}
	
	/// <summary>
	/// Sets the capacity, removing slots as necessary.
	/// </summary>
	/// <param name='a_SlotNumber'>
	/// A_ slot number.
	/// </param>
	public void SetCapacity(int a_SlotNumber)
	{
		if (a_SlotNumber < m_SlotNumber)
		{
			// Removal starts at the new capacity and drops the entries beyond it.
			if (a_SlotNumber < m_ItemSlots.Count)
				m_ItemSlots.RemoveRange(a_SlotNumber, m_ItemSlots.Count - a_SlotNumber);
		}
		
		m_SlotNumber = a_SlotNumber;
	}
	
	/// <summary>
	/// Only regular equipment units count toward capacity. Common items, unique and captain
	/// equipment, and talismans take no space. A capacity of 0 or less is never full.
	/// </summary>
	public bool IsFull()
	{
		int count = 0;
		foreach(adv_Item item in m_ItemSlots)
		{
			if ((item is adv_Equipment
				&& (item as adv_Equipment).m_Rarity != adv_ItemStructs.Rarity.UNIQUE
				&& (item as adv_Equipment).m_Rarity != adv_ItemStructs.Rarity.CAPTAIN_EQUIPMENT
				&& (item as adv_Equipment).m_Slot != EquipmentSlot.TALISMAN))
			{
				count += item.m_CurrentStack;
			}
		}
		
		return count >= m_SlotNumber && m_SlotNumber > 0;
	}
	
	public int GetCountNoSpecials()
	{
		int count = 0;
		foreach(adv_Item item in m_ItemSlots)
		{
			// Unlike IsFull, this count includes captain equipment.
			if ((item is adv_Equipment
			     	&& (item as adv_Equipment).m_Rarity != adv_ItemStructs.Rarity.UNIQUE
			     	&& (item as adv_Equipment).m_Slot != EquipmentSlot.TALISMAN))
			{
				count += item.m_CurrentStack;
			}
		}
		
		return count;
	}

	public int GetSpecialsCount()
	{
		int count = 0;
		foreach(adv_Item item in m_ItemSlots)
		{
			if(item is adv_Equipment)
			{
				if((item as adv_Equipment).m_Rarity == adv_ItemStructs.Rarity.UNIQUE
					|| (item as adv_Equipment).m_Rarity == adv_ItemStructs.Rarity.CAPTAIN_EQUIPMENT
				   	|| (item as adv_Equipment).m_Slot == EquipmentSlot.TALISMAN)
				{
					count += item.m_CurrentStack;
				}
			}
		}

		return count;
	}
	
	public int GetCurrentCapacity()
	{
		return m_ItemSlots.Count;
	}
	
	/// <summary>
	/// Removes all items from a slot based on its index.
	/// Index starts from zero.
	/// </summary>
	/// <returns></returns>
	public bool RemoveAllItemsAtSlot(int a_Slot)
	{
		if (a_Slot < 0 || a_Slot >= m_ItemSlots.Count)
		{
			return false;
		}
		
		m_ItemSlots.RemoveAt(a_Slot);
		return true;
	}

	/// <summary>
	/// Removes the item's count from the inventory and returns amount remaining to remove.
	/// </summary>
	public int RemoveItem(string a_ItemID, int a_Count = 1)
	{
		// Find all items with the ID.
		List<adv_Item> foundItemIDs = m_ItemSlots.FindAll(delegate(adv_Item obj) 
		                                                  {
															return (obj).m_ItemTag == a_ItemID;
														  });

		// If there are some, remove the count from them...
		if (foundItemIDs.Count > 0)
		{
			for (int Index = 0; Index < foundItemIDs.Count; Index++)
			{
				// This drains stacks in slot order, taking up to the remaining count from each.
				int removedCount = Mathf.Min(foundItemIDs[Index].m_CurrentStack, a_Count);
				a_Count -= removedCount;
				foundItemIDs[Index].m_CurrentStack -= removedCount;
				
				if (a_Count <= 0)
					break;
			}
		}
		
		// Clear out any slots that are now empty.
		for (int Index = m_ItemSlots.Count - 1; Index >= 0; Index--)
		{
			if (m_ItemSlots[Index].m_CurrentStack < 1)
			{
				RemoveAllItemsAtSlot(Index);
			}
		}
		
		// Returns what could not be removed. 0 means the full count was taken.
		return a_Count;
	}
	
	/// <summary>
	/// Adds an item to the container if there's an empty slot or existing stack.
	/// </summary>
	/// <returns></returns>
	/// <param name="a_ItemID">
	/// The ID of the item to look for and add.
	/// </param>
	/// <param name="a_Count">
	/// The amount of items to add.
	/// </param>
	public int AddItem(string a_ItemID, int a_Count = 1, bool a_Force = false)
	{
		//Find all the items of the requested name
		List<adv_Item> foundItemIDs = m_ItemSlots.FindAll(delegate(adv_Item obj) 
		{
			return (obj).m_ItemTag == a_ItemID;
		});
		
		bool spaceLeftForNewItems = false;
		
		// Add to the found item stacks first.
		if (foundItemIDs.Count > 0)
		{
			for (int Index = 0; Index < foundItemIDs.Count; Index++)
			{
				// With an unlimited stack, CanFitInStack returns int.MaxValue, so the whole
				// remaining count goes into the first match.
				int canCount = Mathf.Min(foundItemIDs[Index].CanFitInStack(), a_Count);
				a_Count -= canCount;
				foundItemIDs[Index].AddToStack(canCount);
				
				if (a_Count <= 0)
				{
					break;
				}
			}

			if (a_Count > 0)
			{
				spaceLeftForNewItems = true;
			}
		}
		else
		{
			// No items existing...
			spaceLeftForNewItems = true;
		}

		// Build out a new stack in a slot if we need to (or force is true)...
		if (spaceLeftForNewItems)
		{
			while ((a_Force || !IsFull()) && a_Count > 0)
			{
				// Get the free slot/add the new item (at the end).
				int Index = AddItemInstanceToSlots(a_ItemID);
				m_ItemSlots[Index].m_CurrentStack = 0;
				int canFill = 0;
				
				// We have somewhere to put items now... do so.
				if (m_ItemSlots[Index].m_StacksIn > 0)
				{
					// New stacks are copied from the database item and start from an empty
					// stack. AddToStack then adds the filled count.
					canFill = Mathf.Min(a_Count, m_ItemSlots[Index].m_StacksIn);
				}
				else // Stack count means infinite
				{
					canFill = a_Count;
				}
				
				m_ItemSlots[Index].AddToStack(canFill);
				a_Count -= canFill;
			}
		}
		
		return a_Count;
	}
	
	private int AddItemInstanceToSlots(string a_ItemID)
	{
		// We need an instantiated item, and we need its type before we can get the instance.
		switch (adv_ItemDatabaseInterface.GetItemType(a_ItemID))
		{
			case adv_ItemStructs.ItemType.COMMON:
				adv_Item newItem = new adv_CommonItem(adv_ItemDatabaseInterface.GetItem(a_ItemID) as adv_CommonItem);
				m_ItemSlots.Add(newItem);
				break;
			case adv_ItemStructs.ItemType.CONSUMABLE:
				adv_Item newConsumable = new adv_CommonItem(adv_ItemDatabaseInterface.GetItem(a_ItemID) as adv_CommonItem);
				m_ItemSlots.Add(newConsumable);
				break;
			case adv_ItemStructs.ItemType.WEAPON:
				adv_Item newWeapon = new adv_Weapon(adv_ItemDatabaseInterface.GetItem(a_ItemID) as adv_Weapon);
				m_ItemSlots.Add(newWeapon);
				break;
			case adv_ItemStructs.ItemType.ARMOR:
				adv_Item newArmour = new adv_Armour(adv_ItemDatabaseInterface.GetItem(a_ItemID) as adv_Armour);
				m_ItemSlots.Add(newArmour);			
				break;
			case adv_ItemStructs.ItemType.FURNITURE:
				adv_Item newFurniture = new adv_Furniture(adv_ItemDatabaseInterface.GetItem(a_ItemID) as adv_Furniture);
				m_ItemSlots.Add(newFurniture);
				break;
		}
		
		return m_ItemSlots.Count - 1;//returns index location of inserted item.
	}
	
	/// <summary>
	/// Determines whether this instance contains an item in its slots.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance has item on slots a_ItemID; otherwise, <c>false</c>.
	/// </returns>
	public bool HasItem(string a_ItemID)
	{
		return m_ItemSlots.FindIndex(delegate(adv_Item obj) {
			return (obj).m_ItemTag == a_ItemID;
		}) > -1;
	}

	/// <summary>
	/// Gets the current stack count of an item with the specified ID, aggregating over all stacks.
	/// </summary>
	public int CountItem(string a_ItemID)
	{
		// Find all items with the ID.
		List<adv_Item> foundItemIDs = m_ItemSlots.FindAll(delegate(adv_Item obj) 
		                                                  {
			return (obj).m_ItemTag == a_ItemID;
		});
		
		int cnt = 0;
		
		// Sum the stack counts of the found items.
		foreach (adv_Item item in foundItemIDs)
		{
			cnt += item.GetCurrentStack();			
		}
		
		return cnt;
	}

	#region save load methods
	
	/// <summary>
	/// Each slot is written as its own JSON string. A slot that fails to serialize is logged and
	/// skipped, so indexes are not preserved.
	/// </summary>
	public List<string> SaveToDictionary()
	{
		List<string> itemShowcaseArray = new List<string>();
		for (int i = 0; i < m_ItemSlots.Count; ++i)
		{
			try
			{
				string itemString = m_ItemSlots[i].ToJSON();
				itemShowcaseArray.Add(itemString);
			}
			catch(Exception e)
			{
				Debug.LogError("Exception trying to put an item to JSON! Index [" + i + " / " + m_ItemSlots.Count + "]. Exception was [" + e + "].");
			}
		}
		return itemShowcaseArray;
	}
	
	/// <summary>
	/// Loaded items are appended to any existing slots without checking capacity. Entries that fail
	/// to parse are dropped.
	/// </summary>
	public void LoadFromDictionary(List<string> a_ItemSlotsArray)
	{
		//Load item array
		if (a_ItemSlotsArray != null)
		{
			for (int i = 0; i < a_ItemSlotsArray.Count; ++i)
			{
				adv_Item item = adv_Item.GetFromJSON(a_ItemSlotsArray[i]);

				if (item != null)
					m_ItemSlots.Add(item);
			}
		}
	}

	#endregion

	#region variables


	public int m_SlotNumber;

	public List<adv_Item> m_ItemSlots = new List<adv_Item>();


	#endregion
}
