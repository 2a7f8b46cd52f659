/*
 * Holds a quest reward: an item identified by tag, plus how many of it are given. Only the tag and
 * count are serialized and compared. The DatabaseItem reference is filled in by FullyPopulateData
 * from the database, or passed directly to the three-argument constructor.
 */
using System.Collections.Generic;

public class DatabaseQuestReward : DatabaseBaseObject
{
	//////////////////////////////////////
	//////// Start Public Members - MUST BE POPULATED BY parent ///////
	/////////////////////////////////////
	
	//////////////////////////////////////
	//////// Start Private Members ///////
	/////////////////////////////////////
	private DatabaseItem m_Item;
	
	private string m_ItemTag = string.Empty;
	/// <summary>
	/// Starts at 1 for new rewards, though loading data without a "count" key sets it to 0.
	/// </summary>
	private int m_Count = 1;
	
	//////////////////////////////////////
	//////// Start Public Methods  ///////
	/////////////////////////////////////
	public DatabaseQuestReward()
	: base()
	{
		
	}

	public DatabaseQuestReward( string a_Tag, int a_Quantity, DatabaseItem a_Item )
	{
		m_ItemTag = a_Tag;
		m_Count = a_Quantity;
		m_Item = a_Item;
	}
	
	public DatabaseQuestReward( DatabaseQuestReward other ) : base( other )
	{
		m_ItemTag = other.m_ItemTag;
		// The resolved m_Item is not copied, so the copy needs FullyPopulateData before GetItem
		// returns an item.
		m_Count = other.m_Count;
	}
	
	public override bool IsSameAs( DatabaseBaseObject baseOther )
	{
		DatabaseQuestReward other = baseOther as DatabaseQuestReward;
		if( other == null )
			return false;
		
		if( m_ItemTag != other.m_ItemTag )
			return false;
		if( m_Count != other.m_Count )
			return false;
			
		return base.IsSameAs(baseOther);
	}
	
	public override string ToString()
	{
		return "DatabaseQuestReward - {ItemTag = "+m_ItemTag+", Count = "+m_Count+"}";
	}
	
	public override System.Collections.Generic.Dictionary<string, object> SaveToDictionary()
	{
		// Starts from a new dictionary instead of the base class's output, so only "itemTag" and
		// "count" are written.
		System.Collections.Generic.Dictionary<string, object> JSONObject = new System.Collections.Generic.Dictionary<string, object>();
		
		JSONObject["itemTag"] = m_ItemTag;
		JSONObject["count"] = m_Count;
			
		return JSONObject;
	}
	
	public override void LoadFromDictionary(System.Collections.Generic.Dictionary<string, object> jsonDict, bool mainThread = false)
	{
		try
		{
			m_ItemTag = GetValueFromDict<string>(jsonDict, "itemTag", string.Empty);
			m_Count = GetValueFromDict<int>(jsonDict, "count", 0);
			
		}
		catch(System.Exception e)
		{
			UnityEngine.Debug.LogWarning("Error parsing data from json dict for class ["+ToString()+"] with error:\n"+e.ToString());
		}
	}
	
	//////////////////////////////////////
	//////// Start Non Serialized ////////
	//////////////////////////////////////
	public override void FullyPopulateData( SpiritAnimalsDatabaseData a_Database )
	{
		// pass in al that is done in both base classes
		base.FullyPopulateData( a_Database );
		
		// An unknown tag leaves m_Item null, and callers of GetItem must handle that.
		m_Item = a_Database.GetDatabaseItem( m_ItemTag );
		if( m_Item != null )
			m_Item.FullyPopulateData( a_Database );
	}
	
	//////////////////////////////////////
	//////// Start Get / Set /////////////
	//////////////////////////////////////
	public string GetItemTag()
	{ return m_ItemTag; }
	
	public int GetCount()
	{ return m_Count;}
	
	public DatabaseItem GetItem()
	{ return m_Item; }
	
	///////////////////////////////////////
	public void SetItemTag( string a_Tag )
	{ m_ItemTag = a_Tag; }
	
	public void SetCount( int a_Quantity )
	{ m_Count = a_Quantity; }
	
	public void SetItem(DatabaseItem a_Item)
	{ m_Item = a_Item; }
}
