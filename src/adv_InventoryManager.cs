using UnityEngine;
using System;
using System.Collections.Generic;
#if ADVENTURE_FRAMEWORK_DIALOGUE
using UnityEngine.UI;
#endif

[AddComponentMenu("Adventure Framework/Managers/Inventory Manager")]
public class adv_InventoryManager : adv_DialogueInterfaceType 
{
    // Delegates for item quantity changes.
    public static event System.Action<string, int> ItemAddedDelegate;
    public static event System.Action<string, int> ItemAddFailedDelegate;
    public static event System.Action<string, int> ItemRemovedDelegate;
    public static event System.Action<string, int> ItemRemoveFailedDelegate;
    public static event System.Action<int> MoneyReceivedDelegate;
    public static event System.Action<int> MoneyReceiveFailedDelegate;
    public static event System.Action<int> ExpGainedDelegate;
    public static event System.Action<int> ExpGainFailedDelegate;
    public static event System.Action<string> ItemUsedDelegate;

    // Item tags.
    public const string GOLD_COIN = "COINSTACK";
    public const string EXP = "XP_TOKEN";

    public static adv_InventoryManager m_InventManager;
    List<adv_Container> m_Containers;
    int m_MaximumContainerCount;

    PlayerCombatant m_Player;
    public PlayerCombatant Player
    {
        get
        {
            if (m_Player == null)
            {
                m_Player = (PlayerCombatant)GameObject.FindObjectOfType(typeof(PlayerCombatant));
            }
            return m_Player;
        }
    }

#region Server Integration

    /// <summary>
    /// Variable names for reference.
    /// </summary>
    public const string PLAYER_GOLD    = "playerGold";
    public const string PLAYER_EXP     = "playerExp";
    public const string INVENTORY      = "inventory";

#endregion

    // Use this for initialization
    void Awake()
    {
        if ((m_InventManager != null) && (m_InventManager != this))
        {
            return;
        }
        m_InventManager = this;

        m_Containers = new List<adv_Container>();

        adv_InventoryDialogueInterface.m_InventInterface = new adv_InventoryDialogueInterface();

        ListenForDatabaseOpenedEvent(LoadInventoryFromServer);

        InteractiveObjectManager.InteractionFound += ObjectFound;
    }

    void OnDestroy()
    {
        if (m_InventManager == this)
        {
            m_InventManager = null;
        }

        InteractiveObjectManager.InteractionFound -= ObjectFound;
        DatabaseManagerSpiritAnimals.OnDatabaseOpened -= LoadInventoryFromServer;
    }

    public void ListenForDatabaseOpenedEvent(System.Action a_ActionToCall)
    {
        if (a_ActionToCall == null)
            return;

        if (DatabaseManagerSpiritAnimals.IsDatabaseOpen())
        {
            a_ActionToCall();
        }
        else
        {
            DatabaseManagerSpiritAnimals.OnDatabaseOpened += a_ActionToCall;
        }
    }
    
#region events
    static void ItemAddedEvent(string a_ItemID, int a_Count)
    {
        if (ItemAddedDelegate != null)
        {
            ItemAddedDelegate(a_ItemID, a_Count);
        }
    }

    static void ItemAddFailedEvent(string a_ItemID, int a_Count)
    {
        if (ItemAddFailedDelegate != null)
        {
            ItemAddFailedDelegate(a_ItemID, a_Count);
        }
    }

	static void ItemRemovedEvent(string a_ItemID, int a_Count)
    {
        if (ItemRemovedDelegate != null)
        {
            ItemRemovedDelegate(a_ItemID, a_Count);
        }
    }

    static void ItemRemoveFailedEvent(string a_ItemID, int a_Count)
    {
        if (ItemRemoveFailedDelegate != null)
        {
            ItemRemoveFailedDelegate(a_ItemID, a_Count);
        }
    }

    static void MoneyReceivedEvent(int a_Count)
    {
        if (MoneyReceivedDelegate != null)
        {
            MoneyReceivedDelegate(a_Count);
        }
    }

    static void MoneyReceiveFailedEvent(int a_Count)
    {
        if (MoneyReceiveFailedDelegate != null)
        {
            MoneyReceiveFailedDelegate(a_Count);
        }
    }


    static void ExpGainedEvent(int a_Count)
    {
        if (ExpGainedDelegate != null)
        {
            ExpGainedDelegate(a_Count);
        }
    }

    static void ExpGainFailedEvent(int a_Count)
    {
        if (ExpGainFailedDelegate != null)
        {
            ExpGainFailedDelegate(a_Count);
        }
    }

    static void ItemUsedEvent(string a_ItemID)
    {
        if (ItemUsedDelegate != null)
        {
            ItemUsedDelegate(a_ItemID);
        }
    }
#endregion

#region public inventory methods
    public void AddItem(string a_ItemID)
    {
        AddItem(a_ItemID, 1);
    }

    public void AddItem(string a_ItemID, int a_Count, bool a_GameEnd = false, bool a_Force = false)
    {
        if (m_Player == null)
        {
            m_Player = (PlayerCombatant)GameObject.FindObjectOfType(typeof(PlayerCombatant));
        }

        // test for it being gold first
        if (a_ItemID.Contains(GOLD_COIN))
        {
            MoneyReceivedEvent(a_Count);
            if(!a_GameEnd && m_Player != null)
                PopupTextManager.ShowMessage("+" + a_Count + " Gold!", Color.yellow, PopupTextType.FLOATUP, m_Player.m_Transform.position + Vector3.up, 1.0f);
            if (m_Player != null)
            {
                m_Player.PlayGoldPickupSound();
            }
        }
        // then test for XP.
        else if (a_ItemID.Contains(EXP))
        {
            ExpGainedEvent(a_Count);
            if (!a_GameEnd && m_Player != null)
                PopupTextManager.ShowMessage("+" + a_Count + " Exp!", Color.cyan, PopupTextType.FLOATUP, m_Player.m_Transform.position + Vector3.up, 1.0f);
            if (m_Player != null)
            {
                m_Player.PlayXPPickupSound();
            }
        }
        else
        {
            bool success = false;


            int remainder = a_Count;

            for (int i = 0; i < m_Containers.Count; ++i)
            {
                remainder = m_Containers[i].AddItem(a_ItemID, remainder, a_Force); // put the item as a reward

                if (remainder == 0)
                    break;
            }

            success = remainder <= 0;

            if (success)
            {

				if (m_Player != null)
				{
					m_Player.PlayItemPickupSound();
				}

                ItemAddedEvent(a_ItemID, a_Count);
            }
            else
            {
                ItemAddFailedEvent(a_ItemID, remainder);
            }
        }
    }

    public void RemoveItem(string a_ItemID)
    {
        RemoveItem(a_ItemID, 1);
    }

    public void RemoveItem(string a_ItemID, int a_Count)
    {
        bool success = false;

        int remainder = a_Count;

        for(int i = 0; i < m_Containers.Count; ++i)
        {
            remainder = m_Containers[i].RemoveItem(a_ItemID, remainder);

            if(remainder == 0)
                break;
        }

        success = remainder <= 0;
        if (success)
        {
            ItemRemovedEvent(a_ItemID, a_Count);
        }
        else
        {
            ItemRemoveFailedEvent(a_ItemID, remainder);
        }
    }

    public void ObjectFound(InteractiveObject a_Object, int a_Count)
    {
        Debug.Log("adv_InventoryManager::ObjectFound() - found object [ " + a_Object.GetInteractiveObjectTag() + " ]");
        if (a_Object.GetInteractionType() == InteractionTypes.COLLECTABLE_OBJECT)
        {
            ItemAddedEvent(a_Object.GetInteractiveObjectTag(), a_Count);
            a_Object.Destroy();
        }
        else if (a_Object.GetInteractionType() == InteractionTypes.LOOTABLE_OBJECT)
        {
            AddItem(a_Object.GetInteractiveObjectTag(), a_Count);
        }
    }

    /// <summary>
    /// Returns all furniture in the player's inventory as a list of adv_Furniture.
    /// </summary>
    /// <returns>An adv_Furniture array of the furniture in the player's inventory.</returns>
    public adv_Furniture[] GetAllFurniture()
    {
        List<adv_Furniture> furnList = new List<adv_Furniture>();

        foreach (adv_Container bag in m_Containers)
        {
            foreach (var item in bag.m_ItemSlots)
            {
                if (item is adv_Furniture)
                {
                    furnList.Add(item as adv_Furniture);
                }
            }
        }

        return furnList.ToArray();
    }

    public int NumItems()
    {
        int count = 0;

        foreach (adv_Container bag in m_Containers)
        {
            foreach (var item in bag.m_ItemSlots)
            {
                if ((item != null) && !(item is adv_Furniture))
                {
                  count += item.m_CurrentStack;
                }
            }
        }

        return count;
    }

    public int NumItemsNoSpecials()
    {
        int count = 0;

        foreach (adv_Container bag in m_Containers)
        {
            count += bag.GetCountNoSpecials();
        }

        return count;
    }

    public int NumSpecialItems()
    {
        int count = 0;

        foreach (adv_Container bag in m_Containers)
        {
            count += bag.GetSpecialsCount();
        }

        return count;
    }

    public bool IsFull(string _Empty = "")
    {
        foreach (adv_Container bag in m_Containers)
        {
            if (!bag.IsFull())
                return false;
        }

        return true;
    }

    public int GetTotalNumFurniture()
    {
        int count = 0;

        foreach (adv_Container bag in m_Containers)
        {
            foreach (var item in bag.m_ItemSlots)
            {
                if (item is adv_Furniture)
                {
                    count += 1;
                }
            }
        }

        return count;
    }

    public adv_Item GetItem(adv_ItemSlot a_Slot)
    {
        return GetItem(a_Slot.m_ContainerIndex, a_Slot.m_SlotIndex);
    }
#endregion


    public List<adv_Container> GetContainers()
    {
        return m_Containers;
    }

    public void ClearInventory()
    {
        m_Containers = new List<adv_Container>();
    }

    public adv_Item GetItem(int a_ContainerIndex, int a_SlotIndex)
    {
        return m_Containers[a_ContainerIndex].GetSlot(a_SlotIndex);
    }

    public bool HasItem(string a_ItemID)
    {
        for (int i = 0; i < m_Containers.Count; ++i)
        {
            if (m_Containers[i].HasItem(a_ItemID))
            {
                return true;
            }
        }

        return false;
    }

    public void AddBag(PlayerAppearanceData a_Irrelevant, string a_AlsoIrrelevant)
    {
        var containerSize = ConstantsHolder.instance.GetByTag("Initial_Container_Size").m_Integer;

        m_Containers.Add(new adv_Container(containerSize));
    }

    public string ToJSON(bool a_Pretty = false)
    {
        // create a main json dictionary
        Dictionary<string, object> savedDict = new Dictionary<string, object>();

        // store the containers in a list of list of strings.
        List<string>[] tmpList = new List<string>[m_Containers.Count];
        for (int i = 0; i < m_Containers.Count; ++i)
        {
            tmpList[i] = m_Containers[i].SaveToDictionary();
        }

        // dump into the main Dictionary
        savedDict["Containers"] = tmpList;

        // dump the dictionary as a Json String.
        return JsonHelper.Serialize(savedDict, a_Pretty);
    }

    public void FromSerialized(string a_JSON)
    {
        try
        {
            Dictionary<string, object> savedDict = JsonHelper.Deserialize<Dictionary<string, object>>(a_JSON);

            object[] containersJson = savedDict["Containers"] as object[];
            Debug.Log("ContainersJson = " + containersJson);
            if (containersJson != null)
            {
                bool wasOpen = false;
                if (!DatabaseManagerSpiritAnimals.IsDatabaseOpen())
                {
                    DatabaseManagerSpiritAnimals.OpenDatabase();
                    wasOpen = true;
                }

                for (int i = 0; i < containersJson.Length; ++i)
                {
                    if (containersJson[i] is string[])
                    {
                        var containerSize = ConstantsHolder.instance.GetByTag("Initial_Container_Size").m_Integer;

                        adv_Container container = new adv_Container(containerSize);
                        container.LoadFromDictionary(new List<string>(containersJson[i] as string[]));

                        var items = container.m_ItemSlots.ToArray();
                    
                        m_Containers.Add(container);
                    }
                    else
                    {
                        Debug.LogWarning("Containers [" + i + "] for adv_Inventory [" + this.ToString() + "] is NOT a dictionary! It is [" + containersJson[i] + "].");
                    }
                }

                if (wasOpen)
                {
                    DatabaseManagerSpiritAnimals.CloseDatabase();
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception loading the containers for adv_Inventory [" + this.ToString() + "]! Exception was [" + e + "].");
        }

        if (m_Containers == null)
        {
            Debug.LogError("Containers is null! Creating a new empty list.");
            m_Containers = new List<adv_Container>();
        }

        if ((m_Containers == null) || (m_Containers.Count == 0)) // still nothing?
        {
            Debug.LogError("Containers is empty! Going to add one empty container!");
            var containerSize = ConstantsHolder.instance.GetByTag("Initial_Container_Size").m_Integer;
            adv_Container container = new adv_Container(containerSize);

            // pre-equip the used equipment because the container didn't exist to hold it.
            adv_Equipment[] equipment = PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems;
            for (int i = 0; i < equipment.Length; ++i)
            {
                if (equipment[i] != null)
                {
                    container.m_ItemSlots.Add(equipment[i]);
                }
            }

            m_Containers.Add(container);
        }
    }
    
	public void UseItem(adv_ItemSlot a_Slot)
	{
		adv_Item item = GetItem(a_Slot);
		
		if (item != null)
		{
			if (item.Activate())
			{
                ItemUsedEvent(item.m_ItemTag);
			}
            else
            {
                Debug.LogWarning("Failed to use item " + item.m_Name);
            }
		}
    }

    public int CountItem(string a_ItemID)
    {
        int count = 0;

        foreach (adv_Container bag in m_Containers)
        {
            count += bag.CountItem(a_ItemID);
        }

        return count;
    }

    public void SendInventoryToServer()
    {
    }

    public void LoadInventoryFromServer()
    {
    }
}
