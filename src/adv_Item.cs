using System.Collections.Generic;
using System;
using System.Collections;
using System.Linq;

using UnityEngine;

/// <summary>
/// Base item shared by every item kind: holds stack, durability, value and asset path data, prices
/// items for the shop and round-trips through JSON by item tag.
/// </summary>
[System.Serializable]
public class adv_Item
{
	public adv_Item ()
	{
		
	}
	
	/// <summary>
	/// Copies every base field, including the private value, so subclass copy constructors can
	/// chain here. New base fields must be added here too, or copies will silently drop them.
	/// </summary>
	public adv_Item(adv_Item a_Copy)
	{
		m_Name = a_Copy.m_Name;
		m_Type = a_Copy.m_Type;
		m_ItemTag = a_Copy.m_ItemTag;
		m_Usable = a_Copy.m_Usable;
		m_StacksIn = a_Copy.m_StacksIn;
		m_ItemVal = a_Copy.m_ItemVal;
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
		m_CostsTokens = a_Copy.m_CostsTokens;
	}
	
	public adv_ItemStructs.ItemType m_Type;
	
	public string m_ItemTag;
	public string m_Name;                    //what the item is called
	public string m_Description;             //item's description, give obvious name to stats
	
	public float m_Weight;					//how much does it weigh. Can be used with mining and hinders?
	
	public int m_CurrentDurability;			//How many times can you use this tool
	public int m_Durability;					//The number of times you can use the tool before its throw away. Used for armour to calculate base armour value.
	public bool m_Usable;                    //Can the item be consumed or equipped or otherwise manipulated?
	public bool m_Droppable;                 //Can the item be dropped from the player's inventory?
	/// <summary>
	/// Zero or below means the stack is unlimited. StackFull, CanFitInStack and AddToStack all
	/// treat it that way.
	/// </summary>
	public int m_StacksIn;                     //Can only stack. Currently stack limit is 99 but it can be changed int he code for EACH item that wants to increase the stack limit.   
	public int m_CurrentStack;                 //Collection of items in inventory slot

	private int  m_ItemVal;
	
	public bool m_DestroyOnUse;
	public adv_ItemStructs.Rarity m_Rarity;
	
	public string m_3DDataID;                  //name that the prefab to reference is named
	public string m_2DDataID;                  //name that the png to reference is named?  
	
	public bool m_CostsTokens; // Does it cost tokens when in the shop, or gold?

	public int m_ItemValue
	{
		get
		{
			return m_ItemVal;
		}
		set
		{
			m_ItemVal = value;
		}
	}

	public const int GOLD_TO_TOKENS_RATIO = 60;
	
	/// <summary>
	/// Buy price. Gold prices use value times type multiplier times the level factor, times 5. For
	/// example, a weapon worth 10 at level 20 costs 10 * 3 * 1.2 * 5 = 180 gold.
	/// </summary>
	public int m_ItemValueBuy
	{
		get
		{
			// Mystery boxes skip every multiplier and charge their raw value, whether in gold or
			// tokens.
			if (m_ItemTag == "MysteryBox")
				return m_ItemVal;
			
			float baseCost = 1f;
			
			adv_Equipment eq = this as adv_Equipment;
			if (eq != null)
				baseCost = 1f + eq.m_Level * PER_LEVEL_ADDMULTIPLIER;
			
			float newCost = 0f;
			if (this.m_Type == adv_ItemStructs.ItemType.ARMOR)
			{
				newCost = (float) m_ItemVal * ARMOR_MULTIPLIER;
			}
			else if (this.m_Type == adv_ItemStructs.ItemType.WEAPON)
			{
				newCost = (float) m_ItemVal * WEAPON_MULTIPLIER;
			}
			else if (this.m_Type == adv_ItemStructs.ItemType.FURNITURE)
			{
				newCost = (float) m_ItemVal * FURNITURE_MULTIPLIER;
			}
			else
			{
				newCost = (float) m_ItemVal;
			}
			
			newCost = newCost * baseCost;
			// Token-priced equipment ignores the computed cost. It charges its level, at least 1,
			// and legendary equipment charges double that.
			if(m_CostsTokens)
			{
				if (eq != null)
				{
					if (eq.m_Rarity == adv_ItemStructs.Rarity.LEGENDARY)
					{
						return 2 * Mathf.Max(1, eq.m_Level);
					}
					else 
					{
						return Mathf.Max(1, eq.m_Level);
					}  
				}
				else 
				{
					if(m_Rarity == adv_ItemStructs.Rarity.SPECIAL)
						return m_ItemVal;
					else 
						return UnityEngine.Mathf.CeilToInt(newCost / GOLD_TO_TOKENS_RATIO); 
				}
			}
			else
				return (int)(newCost * BUY_COST_MULT);
		}
	}
	
	/// <summary>
	/// Sell price: value times the type multiplier, times 1, truncated to an int. Unlike buying,
	/// level and rarity play no part.
	/// </summary>
	public int m_ItemValueSell
	{
		get
		{
			float newCost = 0f;
			
			{
				if(m_CostsTokens)
				{
					if (this.m_Type == adv_ItemStructs.ItemType.ARMOR)
					{
						newCost = (float) m_ItemVal * ARMOR_MULTIPLIER;
					}
					else if (this.m_Type == adv_ItemStructs.ItemType.WEAPON)
					{
						newCost = (float) m_ItemVal * WEAPON_MULTIPLIER;
					}
					else if (this.m_Type == adv_ItemStructs.ItemType.FURNITURE)
					{
						newCost = (float) m_ItemVal * FURNITURE_MULTIPLIER;
					}
					else
					{
						newCost = (float) m_ItemVal;
					}
				}
				else
				{
					if (this.m_Type == adv_ItemStructs.ItemType.ARMOR)
					{
						newCost = (float) m_ItemVal * ARMOR_MULTIPLIER;
					}
					else if (this.m_Type == adv_ItemStructs.ItemType.WEAPON)
					{
						newCost = (float) m_ItemVal * WEAPON_MULTIPLIER;
					}
					else if (this.m_Type == adv_ItemStructs.ItemType.FURNITURE)
					{
						newCost = (float) m_ItemVal * FURNITURE_MULTIPLIER;
					}
					else
					{
						newCost = (float) m_ItemVal;
					}
				}
			}

			// The cast truncates, so furniture worth 1 sells for 0.
			return (int)(newCost * SELL_COST_MULT);
		}
	}
	
 	public const float WEAPON_MULTIPLIER = 3f;
	public const float ARMOR_MULTIPLIER = 1f;	
	public const float FURNITURE_MULTIPLIER = 0.75f;	
	public const float BUY_COST_MULT = 5f;	
	public const float SELL_COST_MULT = 1f;	
	public const float PER_LEVEL_ADDMULTIPLIER = 0.01f;
	
	/// <summary>
	/// Activate this item to try and perform the item's use case.
	/// </summary>
	/// <returns>True if the item was used, false if not. Will be false if the item should not be consumed/destroyed/removed from counts.</returns>
	public virtual bool Activate()
	{
		return false;
	}
	
	/// <summary>
	/// Checks whether this item is filled in its stack
	/// </summary>
	public bool StackFull()
	{
		if(m_StacksIn > 0 && m_StacksIn <= m_CurrentStack)
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Returns how many more units fit in this stack, or int.MaxValue when the stack is unlimited.
	/// The result is negative if the stack is already over its limit.
	/// </summary>
	public int CanFitInStack()
	{
		if (m_StacksIn <= 0)
			return int.MaxValue;
		else
		{
			return m_StacksIn - m_CurrentStack;
		}
	}
	
	/// <summary>
	/// Checks if a stack will be empty and needs to be removed
	/// </summary>
	/// <returns></returns>
	public bool DestroyIfDecreaseStack()
	{
		return m_CurrentStack < 2?true:false;
	}
	
	/// <summary>
	/// Adds to the stack
	/// </summary>
	public void AddToStack(int a_Count = 1)
	{
		if(m_CurrentStack + a_Count > m_StacksIn && m_StacksIn > 0)
		{
			Debug.LogError("Trying to add more items to a stack than is allowed!");
		}
		
		m_CurrentStack += a_Count;
	}
	
	/// <summary>
	/// Removes from the stack
	/// </summary>
	/// <returns></returns>
	public void RemoveFromStack(int a_Count = 1)
	{
		if(m_CurrentStack - a_Count < 0)
		{
			Debug.LogError("Trying to remove more items from a stack than is allowed!");
		}
		else if (m_CurrentStack - a_Count == 0)
		{
			Debug.LogWarning("The item stack is now zero and should be deleted in most cases.");
		}
		
		m_CurrentStack -= a_Count;
	}
	
	/// <summary>
	/// Get the Current Stack count of the item
	/// </summary>
	/// <returns></returns>
	public int GetCurrentStack()
	{
		return m_CurrentStack;
	}
	
	/// <summary>
	/// Strips the Resources folder prefixes and the image extension, giving the path form Unity's
	/// Resources.Load expects.
	/// </summary>
	public string GetFormatted2DString()
	{
		return m_2DDataID.Replace("Assets/Resources/", string.Empty).Replace("Assets/ResourcesNotUsedInBuild/", string.Empty).Replace(".png", string.Empty).Replace(".jpg", string.Empty);
	}
	
	public string GetFormatted3DString()
	{
		return m_3DDataID.Replace("Assets/Resources/", string.Empty).Replace("Assets/ResourcesNotUsedInBuild/", string.Empty).Replace(".prefab", string.Empty);
	}
	
	public static adv_Item GetFromJSON(string a_JSON)
	{
		return LoadFromDictionary(JsonHelper.Deserialize<Dictionary<string, object>>(a_JSON));
	}
	
	public string ToJSON()
	{
		return JsonHelper.Serialize(SaveToDictionary(), false);
	}
	
	/// <summary>
	/// Only the tag, current durability and stack count are saved. Every other field is rebuilt
	/// from the database when the item is loaded.
	/// </summary>
	public virtual Dictionary<string, object> SaveToDictionary()
	{
		Dictionary<string, object> result = new Dictionary<string, object>() 
		{
			{ "itemTag", m_ItemTag }, 
			{ "currentDurability", m_CurrentDurability }, 
			{ "currentStack", m_CurrentStack }
		};

		return result;
	}

	/// <summary>
	/// Returns null if parsing fails or if the database type has no copy branch below. When the tag
	/// is unknown, it returns a bare adv_Item that carries only the saved fields, so that entry is
	/// kept.
	/// </summary>
	public static adv_Item LoadFromDictionary(Dictionary<string, object> a_JsonDict)
	{
		string ItemTag = string.Empty;
		int CurrentDurability = 0, CurrentStack = 0;
		
		try
		{
			ItemTag = DatabaseBaseObject.GetValueFromDict<string>(a_JsonDict, "itemTag", string.Empty, false);
			CurrentDurability = DatabaseBaseObject.GetValueFromDict<int>(a_JsonDict, "currentDurability", 0, false);
			// A missing stack count defaults to 1, not 0, so older saves still load at least one
			// unit.
			CurrentStack = DatabaseBaseObject.GetValueFromDict<int>(a_JsonDict, "currentStack", 1, false);
		}
		catch(Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for class [ adv_Item ] with error:\n" + e.ToString());
			return null;
		}
		
		DatabaseItem databaseItem = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem(ItemTag);
		
		if (databaseItem != null)
		{
			// The database item is copied, not used directly, so that setting durability and stack
			// below does not change the shared template.
			adv_Item loadedItem = databaseItem.ToItem();
			adv_Item actualNewItem = null;
			
			// Unfortunately we can't have multiple LoadFromDictionary in the child classes since this one is static.
			// So manually import stuff and new types of items we create here...
			if (loadedItem is adv_Armour)
			{
				actualNewItem = new adv_Armour(loadedItem as adv_Armour);
			}
			else if (loadedItem is adv_Weapon)
			{
				actualNewItem = new adv_Weapon(loadedItem as adv_Weapon);
			}
			else if (loadedItem is adv_Furniture)
			{
				actualNewItem = new adv_Furniture(loadedItem as adv_Furniture);
			}
			else if (loadedItem is adv_CommonItem)
			{
				actualNewItem = new adv_CommonItem(loadedItem as adv_CommonItem);
			}
			
			if (actualNewItem != null)
			{
				actualNewItem.m_CurrentDurability = CurrentDurability;
				actualNewItem.m_CurrentStack = CurrentStack;
			}
			
			return actualNewItem;
		}
		else
		{
			Debug.LogError("Couldn't find database item for tag [" + ItemTag + "].");
			
			adv_Item item = new adv_Item();
			item.m_ItemTag = ItemTag;
			item.m_CurrentDurability = CurrentDurability;
			item.m_CurrentStack = CurrentStack;
			
			return item;
		}
	}
}
