/*
 * Common item type. The short constructor forwards to the full one with weight 1, durability 1,
 * not usable, droppable, value 1, not destroyed on use and empty prefab and texture names. The
 * full constructor always sets type and rarity to COMMON and the stack to 1.
 */
using UnityEngine;

public class adv_CommonItem : adv_Item
{
	
	public adv_CommonItem() : base()
	{

	}
	
	public adv_CommonItem(string a_ID, string a_Name, string a_Desc,
	                      int a_StacksIn) : this(a_ID, a_Name, a_Desc, 1f, 1, false, true, a_StacksIn, 1, false, "", "")
	{
		
	}
	
	public adv_CommonItem(string a_ID, string a_Name, string a_Desc,
	                      float a_Weight, int a_Dura,
	                      bool a_Usable, bool a_Droppable,
	                      int a_StacksIn,
	                      int a_Value, bool a_DestroyOnUse,
	                      string a_PrefabName, string a_TextureName)
	{
		m_Name = a_Name;
		m_Type = adv_ItemStructs.ItemType.COMMON;
		m_ItemTag = a_ID;
		m_Usable = a_Usable;
		m_StacksIn = a_StacksIn;
		m_ItemValue = a_Value;
		m_DestroyOnUse = a_DestroyOnUse;
		m_Rarity = adv_ItemStructs.Rarity.COMMON;
		m_Droppable = a_Droppable;
		m_Weight = a_Weight;
		m_CurrentStack = 1;
		m_Description = a_Desc;
		m_2DDataID = a_TextureName;
		m_3DDataID = a_PrefabName;
		m_Durability = a_Dura;
		// Current durability starts at 1 whatever a_Dura is.
		m_CurrentDurability = 1;
	}	
	
	/// <summary>
	/// Copy constructor.
	/// </summary>
	/// <param name='a_Copy'>
	/// A_ copy.
	/// </param>
	public adv_CommonItem(adv_CommonItem a_Copy) : base(a_Copy)
	{

	}
}
