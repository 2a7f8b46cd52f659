using System.Collections.Generic;
using System;

using UnityEngine;

public class adv_ItemStructs
{
	/// <summary>
	/// The kinds of items in the game.
	/// </summary>
	public enum ItemType
	{
		COMMON, //Things like potions/crafting ingredients that disappear or change based on player use only.
		CONTAINER, //something that can hold other items
		WEAPON,
		ARMOR,
		CONSUMABLE, // Means the item is destroyed at Use.
		FURNITURE,
		COUNT
	}
	
	/// <summary>
	/// How "good" an item is which denotes how powerful it is.
	/// </summary>
	public enum Rarity
	{
		COMMON = 0, //Most items fall into this category
		RARE = 1,
		UNIQUE = 2,
		LEGENDARY = 3, //This value must be updated with new enums if more are added!
		FAKE_COUNT = 4, 
		SPECIAL = 5, // Non-equipment misc. items
		CAPTAIN_EQUIPMENT = 6, 
		REAL_COUNT = 7,
		DEVELOPMENT = 8, // Development-only items, after the counts
	}

	/// <summary>
	/// The stat an enchantment raises; DatabaseArmour names common armour after it.
	/// </summary>
	public enum StatType
	{
		STR,
		DEX,
		INT,
		AGI,
		WIS,
		VIT,
		SPD,
		LUCK
	}
	
	/// <summary>
	/// Built lazily on first request and cached from then on. This is not guarded against
	/// concurrent first calls.
	/// </summary>
	private static Dictionary<string, ItemType> m_TypeDictionary = null;
	
	public static Dictionary<string,ItemType> GetTypeDictionary()
	{
		if (m_TypeDictionary == null)
		{
			m_TypeDictionary = new Dictionary<string,ItemType>();
			// Maps each enum name to its value, stopping before COUNT, so every type declared
			// before COUNT is included.
			for (int Index = 0; Index < (int)ItemType.COUNT; Index++)
			{
				m_TypeDictionary.Add(((ItemType)Index).ToString("f"), (ItemType)Index);
			}
		}
		
		return m_TypeDictionary;
	}
	
	private static Dictionary<string, Rarity> m_RarityDictionary = null;
	
	public static Dictionary<string,Rarity> GetRarityDictionary()
	{
		if (m_RarityDictionary == null)
		{
			m_RarityDictionary = new Dictionary<string,Rarity>();
			// Stops at FAKE_COUNT, so SPECIAL and CAPTAIN_EQUIPMENT never appear in this lookup.
			for (int Index = 0; Index < (int)Rarity.FAKE_COUNT; Index++)
			{
				m_RarityDictionary.Add(((Rarity)Index).ToString("f"), (Rarity)Index);
			}
		}
		
		return m_RarityDictionary;
	}
}
