using UnityEngine;

/// <summary>
/// Armoury screen: lists the bag's equipment and what the hero wears, tracks the item being dragged
/// from the storage list to an equipment slot, shows the popup for a clicked item, and equips what
/// is dropped or accepted.
/// </summary>
public class ArmouryItemListManager : MonoBehaviour
{
	public PopupDisplay m_PopupDisplay;

	public UIItemListGUI m_ItemList;

	public UIDraggablePanel m_DraggablePanel;

	public UIEquipmentSlotGUI[] m_EquipmentSlots;

	public ArmouryStatsWindow m_StatsWindow;

	private static bool m_IsDragging = false;
	private static UIItemSlotGUI m_DraggedItem = null;

	private adv_Equipment m_SelectedItem;

	/// <summary>
	/// Order of rarities from least to most rare. Unique is rarer than legendary, as in the loot
	/// rolls, and captain equipment ranks above unique; any rarity not listed ranks below common.
	/// </summary>
	private static readonly adv_ItemStructs.Rarity[] RARITY_ORDER = new adv_ItemStructs.Rarity[]
	{
		adv_ItemStructs.Rarity.SPECIAL,
		adv_ItemStructs.Rarity.COMMON,
		adv_ItemStructs.Rarity.RARE,
		adv_ItemStructs.Rarity.LEGENDARY,
		adv_ItemStructs.Rarity.UNIQUE,
		adv_ItemStructs.Rarity.CAPTAIN_EQUIPMENT,
	};

	public static bool IsDragging
	{
		get { return m_IsDragging; }
	}

	public static UIItemSlotGUI DraggedItem
	{
		get { return m_DraggedItem; }
	}

	public static bool IsFirstRarer(adv_ItemStructs.Rarity a_First, adv_ItemStructs.Rarity a_Second)
	{
		return System.Array.IndexOf(RARITY_ORDER, a_First) > System.Array.IndexOf(RARITY_ORDER, a_Second);
	}

	private void OnEnable()
	{
		UIItemSlotBaseGUI.JustStartedItemDrag += OnItemDragStarted;
		UIItemSlotBaseGUI.JustSuccessfullyEndedItemDrag += OnItemDragSucceeded;
		UIItemSlotBaseGUI.JustFailedItemDrag += OnItemDragFailed;
		RefreshItemList();
	}

	/// <summary>
	/// The bag's equipment that the hero doesn't wear fills the list (a worn item keeps one copy in
	/// the bag), what he wears fills its slot, and the stats window shows the sum.
	/// </summary>
	private void RefreshItemList()
	{
		adv_Equipment[] equipped = PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems;
		bool[] wornCopyFound = new bool[equipped.Length];
		int index = 0;
		foreach (adv_Container bag in adv_InventoryManager.m_InventManager.GetContainers())
		{
			foreach (adv_Item item in bag.m_ItemSlots)
			{
				adv_Equipment equipment = item as adv_Equipment;
				if (equipment == null)
				{
					continue;
				}
				int slot = (int)equipment.m_Slot;
				for (int i = 0; i < equipment.m_CurrentStack; i++)
				{
					if (!wornCopyFound[slot] && equipped[slot] != null && equipped[slot].m_ItemTag == equipment.m_ItemTag)
					{
						wornCopyFound[slot] = true;
						continue;
					}
					m_ItemList.Replace(index++, equipment, m_DraggablePanel);
				}
			}
		}
		for (; index < m_ItemList.maxItemCount; index++)
		{
			m_ItemList.Replace(index, null, m_DraggablePanel);
		}
		foreach (UIEquipmentSlotGUI equipmentSlot in m_EquipmentSlots)
		{
			equipmentSlot.Replace(equipped[(int)equipmentSlot.slot]);
		}
		m_StatsWindow.UpdateStrings();
	}

	private void OnDisable()
	{
		UIItemSlotBaseGUI.JustStartedItemDrag -= OnItemDragStarted;
		UIItemSlotBaseGUI.JustSuccessfullyEndedItemDrag -= OnItemDragSucceeded;
		UIItemSlotBaseGUI.JustFailedItemDrag -= OnItemDragFailed;
		EndDrag();
	}

	private void OnItemDragStarted(UIItemSlotGUI a_Item)
	{
		m_IsDragging = true;
		m_DraggedItem = a_Item;
	}

	/// <summary>
	/// The slot already shows the dropped item; it is stored as equipped and the dragged list
	/// entry is marked so.
	/// </summary>
	private void OnItemDragSucceeded(UIEquipmentSlotGUI a_Slot)
	{
		Equip(a_Slot.Item);
		if (m_DraggedItem != null)
		{
			m_DraggedItem.ChangeState(UIItemSlotGUI.State.EQUIPPED);
		}
		m_IsDragging = false;
		m_DraggedItem = null;
		RefreshItemList();
	}

	private void OnItemDragFailed()
	{
		EndDrag();
	}

	private void EndDrag()
	{
		if (m_DraggedItem != null)
		{
			m_DraggedItem.Drop();
		}
		m_IsDragging = false;
		m_DraggedItem = null;
	}

	/// <summary>
	/// Shows the item in the popup; its accept button equips the item only when a_ShowEquipButton
	/// is true, otherwise it just closes.
	/// </summary>
	public void ShowPopup(UIItemSlotBaseGUI a_Slot, adv_Equipment a_Item, Texture a_Texture, bool a_ShowEquipButton)
	{
		if (m_PopupDisplay == null || a_Item == null)
		{
			return;
		}

		m_SelectedItem = a_ShowEquipButton ? a_Item : null;
		// Detached first, so showing the popup again does not attach the handlers twice.
		m_PopupDisplay.OnAcceptButtonClicked -= OnEquipAccepted;
		m_PopupDisplay.OnCancelButtonClicked -= OnPopupClosed;
		m_PopupDisplay.OnAcceptButtonClicked += OnEquipAccepted;
		m_PopupDisplay.OnCancelButtonClicked += OnPopupClosed;
		m_PopupDisplay.InitPopup(a_Item.m_Name, string.Empty, a_Texture, a_ShowEquipButton ? "Equip" : "Okay", DatabaseBaseObject.ToCamelCase(a_Item.m_Slot.ToString()), string.Empty);
	}

	private void OnEquipAccepted()
	{
		if (m_SelectedItem != null)
		{
			Equip(m_SelectedItem);
			RefreshItemList();
		}
		OnPopupClosed();
	}

	private void OnPopupClosed()
	{
		m_SelectedItem = null;
		m_PopupDisplay.OnAcceptButtonClicked -= OnEquipAccepted;
		m_PopupDisplay.OnCancelButtonClicked -= OnPopupClosed;
	}

	/// <summary>
	/// Puts the item in its slot of the saved equipment and saves the player.
	/// </summary>
	private static void Equip(adv_Equipment a_Item)
	{
		if (a_Item == null)
		{
			return;
		}
		PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[(int)a_Item.m_Slot] = a_Item;
		PersistentPlayerData.m_PlayerData.SaveToFile(true);
	}
}
