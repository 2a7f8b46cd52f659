/*
 * An equipment slot that accepts an item dragged from the armoury list when the slot type fits and
 * the player's level is high enough, and can tint or swap its background to mark valid or invalid
 * targets.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlotGUI : UIItemSlotBaseGUI
{
	public EquipmentSlot slot;

	private string m_NormalSlotSpriteName = "ItemBox_Brown";

	private string m_ValidSlotSpriteName = "ItemBox_Highlight";

	private void OnDrop(GameObject go)
	{
		if (!draggable || !ArmouryItemListManager.IsDragging)
		{
			return;
		}
		int level = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		// A COUNT slot takes any slot type; e.g. a level 12 item fails for a level 10 player.
		bool canEquip = (ArmouryItemListManager.DraggedItem.Item.m_Slot == slot || slot == EquipmentSlot.COUNT) && ArmouryItemListManager.DraggedItem.Item.m_Level <= level;
		if (canEquip)
		{
			UIItemSlotGUI draggedItem = ArmouryItemListManager.DraggedItem;
			Replace(draggedItem.Item);
			JustSuccessfullyEndedItemDragEvent(this);
		}
		else
		{
			JustFailedItemDragEvent();
		}
	}

	public void ShowInvalid()
	{
		background.color = Color.grey;
		icon.color = Color.grey;
	}

	public void ShowValid()
	{
		background.color = Color.white;
		icon.color = Color.white;
		if (background is UISprite)
		{
			(background as UISprite).spriteName = m_ValidSlotSpriteName;
		}
	}

	public void ResetInvalid()
	{
		background.color = Color.white;
		icon.color = Color.white;
		if (background is UISprite)
		{
			(background as UISprite).spriteName = m_NormalSlotSpriteName;
		}
	}
}
