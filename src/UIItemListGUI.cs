/*
 * Builds a grid of item slots from a template each time the object is enabled, with the slot count
 * taken from the inventory size minus the equipped items. Callers then fill, swap or clear slots
 * by index. Slots start inactive: Replace activates a slot when given an item and hides it when
 * given null. GetItem and SlotIsValid report a slot only while it is active and below
 * maxItemCount.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/UI Item Storage")]
public class UIItemListGUI : MonoBehaviour
{
	public GameObject template;
	public UIWidget background;
	public int maxItemCount = 8;
	public int maxRows = 4;
	public int maxColumns = 4;
	public bool scaleBackground = true;
	public int spacing = 128;
	public int padding = 10;

	UIItemSlotGUI[] m_Items = new UIItemSlotGUI[0];
    bool[] m_ItemIsActive = new bool[0];

	public bool SlotIsValid(int slot)
	{
		// The length check comes first, so the active-flag array is only indexed when the slot is
		// in range.
		return (slot < m_Items.Length) && m_ItemIsActive[slot] && (slot < maxItemCount);
	}

	public UIItemSlotGUI GetItem(int slot)
	{
		return ((slot < m_Items.Length) && m_ItemIsActive[slot] && (slot < maxItemCount)) ? m_Items[slot] : null;
	}

	public void Replace(int slot, adv_Equipment item, UIDraggablePanel m_Draggable)
	{
		if((slot < maxItemCount) && (slot < m_Items.Length))
		{
			// implicitly add a draggable component for UIDraggablePanel to this guy
			if(m_Items[slot].GetComponent<UIDragPanelContents>() == null)
			{
				UIDragPanelContents dragPanelContents = m_Items[slot].gameObject.AddComponent<UIDragPanelContents>();
				dragPanelContents.draggablePanel = m_Draggable;
			}

			// There are four cases: an active slot with an item is refreshed, an active slot with
			// null is hidden, an inactive slot with an item is shown, and an inactive slot with
			// null is left alone.
			if(m_ItemIsActive[slot])
			{
                if(item != null)
                {
                    m_Items[slot].Replace(item);
                }
                else
                {
                    m_Items[slot].gameObject.SetActiveRecursively(false);
                    m_ItemIsActive[slot] = false;
                }
			}
			else if(item != null)
			{
                // The slot is activated before Replace because enabling it runs the slot's
                // OnEnable, which hides the icon and extras. Replace then turns them back on.
                m_Items[slot].gameObject.SetActiveRecursively(true);
                m_Items[slot].Replace(item);
                m_ItemIsActive[slot] = true;
			}
		}
	}

	//-----------------------------------------------------------------------------
	// Name: OnEnable()
	//-----------------------------------------------------------------------------
	void OnEnable()
	{
		// destroy all children
		while(transform.childCount > 0)
		{
			// DestroyImmediate is needed here, since a deferred Destroy would leave childCount
			// unchanged and the loop would never end.
			DestroyImmediate(transform.GetChild(0).gameObject);
		}

		int equippedCount = 0;
		foreach(adv_Equipment equipped in PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems)
		{
			if(equipped != null)
				equippedCount++;
		}
		// There is one slot per unequipped item plus one, and one row per slot. For example, 10
		// items with 3 equipped gives 8 slots, and with 4 columns the loop returns after the
		// second row.
		maxRows = maxItemCount = adv_InventoryManager.m_InventManager.NumItems() - equippedCount + 1;
		//attach all the new stuff

		m_Items = new UIItemSlotGUI[maxItemCount];
		m_ItemIsActive = new bool[maxItemCount];

		if(template != null)
		{
			int count	    = 0;
			Bounds myBounds = new Bounds();

			for(int rt = 0; rt < maxRows; ++rt)
			{
				for(int cl = 0; cl < maxColumns; ++cl)
				{
					GameObject go = NGUITools.AddChild(gameObject, template);
					Transform t = go.transform;
					t.localPosition = new Vector3(padding + (cl + 0.5f) * spacing, -padding - (rt + 0.5f) * spacing, 0f);

					UIItemSlotGUI item = go.GetComponent<UIItemSlotGUI>();

					if(item != null)
					{
						m_Items[count] = item;
						m_ItemIsActive[count] = false;
                        go.SetActiveRecursively(false);
                    }

					// Grows the bounds out to the slot's outer corner. With padding 10 and spacing
					// 128, row 1 column 3 gives (532, -276), so the background is scaled to 532 by
					// 276.
					myBounds.Encapsulate(new Vector3(padding * 2f + (cl + 1) * spacing, -padding * 2f - (rt + 1) * spacing, 0f));
					if(++count >= maxItemCount)
					{
						if((background != null) && scaleBackground)
							background.transform.localScale = myBounds.size;
						return; // all items created
					}

				}
			}

			if((background != null) && scaleBackground)
					background.transform.localScale = myBounds.size;

		}
	}
}
